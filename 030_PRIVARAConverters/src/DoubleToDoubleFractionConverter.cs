namespace PRIVARA.Converters
{
    using System;
    using System.CodeDom.Compiler;
    using System.Globalization;
    using System.Text;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Scales a double by a factor given as a C# expression in ConverterParameter, for example 0.5
    /// or 1.0/3.
    /// </summary>
    public class DoubleToDoubleFractionConverter : MarkupExtension, IValueConverter
    {
        #region Instance creation

        /// <summary>
        /// Shared instance returned from ProvideValue.
        /// </summary>
        static DoubleToDoubleFractionConverter _converter;

        /// <summary>
        /// Static method to implement the singleton pattern.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>a singleton instance of the converter</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new DoubleToDoubleFractionConverter();
            }
            return _converter;
        }

        #endregion

        /// <summary>
        /// Multiplies the double value by the expression passed in as the parameter
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null,  the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double and the parameter a string. Other types throw
            // InvalidCastException. The expression is compiled again on every conversion.
            return ((double)value) * EvaluateDoubleExpression((string)parameter);
        }

        /// <summary>
        /// ConvertBack not implemented for converter
        /// </summary>
        /// <param name="value">he value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter</param>
        /// <returns>not implemented</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("The Double to Double Fraction converter is just meant to be used one way");
        }

        /// <summary>
        /// Evaluates the double expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>the results as a double</returns>
        protected double EvaluateDoubleExpression(string expression)
        {
            // 1 is the fallback factor: if the expression fails to compile, the value passes
            // through unchanged.
            double results = 1;

            CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp");

            CompilerParameters parameters = new CompilerParameters();
            // Only System is referenced, so the expression can use types from that assembly only.
            parameters.ReferencedAssemblies.Add("system.dll");
            parameters.CompilerOptions = "/t:library";
            parameters.GenerateInMemory = true;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("using System;\n");
            sb.AppendLine("namespace EvaluateDoubleExpressionNamespace");
            sb.AppendLine("{");
            sb.AppendLine("  public class EvaluateDoubleExpression");
            sb.AppendLine("  {");
            sb.AppendLine("    public double Evaluate()");
            sb.AppendLine("    {");
            // The expression is cast to double only after it has been evaluated with C# rules.
            // "1/4" is integer division giving 0, so 200 becomes 0, while "1.0/4" gives 0.25 and
            // 200 becomes 50.
            sb.AppendLine("       return (double) (" + expression + ");");
            sb.AppendLine("    }");
            sb.AppendLine("  }");
            sb.AppendLine("}");

            CompilerResults compilerResult = provider.CompileAssemblyFromSource(parameters, sb.ToString());
            // Any compile error leaves the factor at 1.
            if (compilerResult.Errors.Count == 0)
            {
                object instance = compilerResult.CompiledAssembly.CreateInstance("EvaluateDoubleExpressionNamespace.EvaluateDoubleExpression");
                // The generated method returns a boxed double, which is unboxed here.
                results = (double)instance.GetType().GetMethod("Evaluate").Invoke(instance, null);
            }

            return results;
        }
    }
}
