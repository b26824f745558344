/*
 * Base for database, schema, table, constraint and column models: each one gets its own
 * EntityAlias when created, and Clone is shallow, so a clone shares that alias object with its
 * source.
 */
namespace VisualQueryBuilder.Entities
{
    using System;
    using Enums;

    public abstract class EntityModel : ICloneable
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public EntityAlias Alias { get; set; }

        protected EntityModel()
        {
            Alias = new EntityAlias();
        }

        public abstract EntityType EntityType { get; }

        public virtual string EntityKey => "";

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
