/*
 * Loads metadata into, and saves metadata from, a database entity.
 */
using VisualQueryBuilder.Entities;

namespace VisualQueryBuilder.Interfaces
{
    public interface IMetadataManager
    {
        void LoadMetadata(DataBaseEntity database);
        void SaveMetadata(DataBaseEntity database);

    }
}
