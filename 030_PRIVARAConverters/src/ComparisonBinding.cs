/*
 * A Binding subclass that resolves its property path on the target element itself and attaches a
 * ComparisonConverter built around this binding, which carries the operator and the comparand for
 * the conversion.
 */
using System;
using System.Windows.Data;

namespace PRIVARA.Converters
{
    public class ComparisonBinding : Binding
    {
        public ComparisonOperators Operator { get; set; }
        public object Comparand { get; set; }

        public ComparisonBinding(string path, ComparisonOperators op, object comparand)
            : base(path)
        {
            // Self makes the path resolve against the element the binding is set on, not its
            // DataContext.
            this.RelativeSource = RelativeSource.Self;
            this.Comparand = comparand;
            this.Operator = op;
            // The converter is given this binding after Operator and Comparand are already set.
            this.Converter = new ComparisonConverter(this);
        }

        /// <summary>
        /// Only the given binding's Path is copied; its source, converter and other settings are
        /// not.
        /// </summary>
        public ComparisonBinding(Binding path, ComparisonOperators op, object comparand)
            : base(path.Path.ToString())
        {
            this.RelativeSource = RelativeSource.Self;
            this.Comparand = comparand;
            this.Operator = op;
            this.Converter = new ComparisonConverter(this);
        }
    }
}
