/*
 * Models a named table constraint; its key is the owning table's key plus its own name, or empty
 * when no table is set.
 */
using VisualQueryBuilder.Enums;

namespace VisualQueryBuilder.Entities
{
    public class ConstraintEntity : EntityModel
    {
        public string Schema { get; set; }
        private string ChildTable { get; set; }
        private string FKeyCol { get; set; }
        private string RefKeyCol { get; set; }

        public TableEntity Table { get; set; }

        public override EntityType EntityType => EntityType.Constraint;
        public override string EntityKey => Table != null ? $"{Table.EntityKey}.{Name}" : string.Empty;
    }
}
