/*
 * Holds a user-editable short and long description for an entity, serialized under the element
 * name CartItem without its Id. Identity rests on Id: each new alias gets a fresh Guid, and Clone
 * copies it, so a clone compares equal to its source.
 */
namespace VisualQueryBuilder.Entities
{
    using System;
    using System.Xml.Serialization;

    [XmlRoot("CartItem")]
    public class EntityAlias : ICloneable
    {
        [XmlIgnore]
        public Guid Id { get; set; }

        public string Description { get; set; }

        public string LongDescription { get; set; }

        public string EntityKey { get; set; }

        [XmlIgnore]
        public bool HasValue =>
            !string.IsNullOrEmpty(Description) ||
            !string.IsNullOrEmpty(LongDescription);

        public void ClearData()
        {
            Description = string.Empty;
            LongDescription = string.Empty;
        }

        public void ApplyData(EntityAlias alias)
        {
            // Copies only the two descriptions; Id and EntityKey keep their current values.
            Description = alias.Description;
            LongDescription = alias.LongDescription;
        }

        public EntityAlias()
        {
            Id = Guid.NewGuid();
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public bool Equals(EntityAlias other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (GetType() != other.GetType()) return false;
            // Two different aliases that both carry an empty Id never compare equal.
            if (Id == Guid.Empty && other.Id == Guid.Empty)
            {
                return false;
            }
            return other.Id.Equals(Id);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (GetType() != obj.GetType()) return false;
            return Equals((EntityAlias)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The static object.Equals handles null on either side before calling the override, so two
        /// null aliases compare equal.
        /// </summary>
        public static bool operator ==(EntityAlias left, EntityAlias right) => Equals(left, right);

        public static bool operator !=(EntityAlias left, EntityAlias right) => !Equals(left, right);
    }
}
