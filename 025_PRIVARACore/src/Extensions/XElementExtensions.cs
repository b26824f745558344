/*
 * Reads a named attribute or child element and converts its text with Convert.ChangeType. A
 * missing or empty node gives default(T). Conversion uses the current culture, and text that
 * cannot convert throws.
 */
using System;
using System.Xml.Linq;

namespace PRIVARA.Core.Extensions
{
    public static class XElementExtensions
    {
        public static T GetAttributeAs<T>(this XElement xml, string attributeName)
        {
            var attr = xml.Attribute(attributeName);
            if (attr.IsNull() || attr.Value.IsEmpty())
            {
                return default(T);
            }
            return (T)Convert.ChangeType(attr.Value, typeof(T));
        }

        public static T GetElementAs<T>(this XElement xml, string elementName)
        {
            var element = xml.Element(elementName);
            // XElement.IsEmpty is true only when the element has no content. An attribute, by
            // contrast, is tested by its string value.
            if (element.IsNull() || element.IsEmpty)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(element.Value, typeof(T));
        }
    }
}
