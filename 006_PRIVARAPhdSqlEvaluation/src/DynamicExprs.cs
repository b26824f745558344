using System;
using Flee.PublicTypes;
namespace PRIVARA.PhdSql.Evaluation
{
    /// <summary>
    /// Holds one rule: its label, its source text, and its compiled form once compiled.
    /// </summary>
    class DynamicExprs
    {
        internal string exprLabel;                      // Label used to hold dynamic expression (to find)
        internal string funcLabel;                      // The expression to compile into an idynamic dynamic expression
        internal IDynamicExpression IDynExpr;           // The compiled expression into a dynamic expression (func has no paramters)  

        public string ExprLabel
        {
            get { return exprLabel; }
            set
            {
                if (value == null)
                {
                    throw new System.NullReferenceException
                       ("DynamicExpr Classes, Expression label cannot be null.");
                }
                // Labels are stored upper-case so lookups ignore case; FindExpression upper-cases
                // the search label to match, so "Tax" and "TAX" are the same rule.
                exprLabel = value.ToUpper();
            }
        }
        public string FuncLabel
        {
            get { return funcLabel; }
            set
            {
                if (value == null)
                {
                    throw new System.NullReferenceException
                    ("DynamicExpr Classes, Function label cannot be null.");
                }

                funcLabel = value;
            }
        }

        internal DynamicExprs(string label, string formula)
        {
            ExprLabel = label;
            FuncLabel = formula;
            // Null means not compiled yet; CompileExpression compiles only when this is null.
            IDynExpr = null;
        }

    }
}
