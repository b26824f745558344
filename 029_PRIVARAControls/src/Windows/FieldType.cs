/*
 * Pairs a display description with a Type.
 */
using System;

namespace PRIVARA.Controls.Windows
{
    public class FieldType
    {
        public string Description { get; set; }
        public Type Type { get; set; }
    }
}
