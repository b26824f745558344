using System;

namespace VisualQueryBuilder.Enums
{
    /// <summary>
    /// Text shown for an enum member in place of its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
    }
}
