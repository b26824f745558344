using System;
using Flee.PublicTypes;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.PhdSql.Evaluation
{
    /// <summary>
    /// Used to evaluate database rules, based upon code from Flee class to evaluate dynamic expressions (string) 
    /// This class can have its expression imported from anything that can be contained in a simple string
    /// This offers a method, AddExpressionAndCompile, to add and compile a litteral expression.
    /// These expressions exist as a list DynamicExprs. This contains the name of the expression to retrieve and the expression.
    /// All the expressions share the same parameters.
    /// Note: there are restriction on the expressions construction since the Flee only evaluates "C-Sharp" type equations; logicalOp, unary etc.
    /// 1 -> This uses the Flee Syntax System to evaluate expressions saved to the database or other data source (in a string), see documentation for restrictions
    /// </summary>
    public class FleeEvaluate
    {
        #region privVariables
        private ExpressionContext context;
        private List<DynamicExprs> IDynExprs;
        /// <summary>
        /// List.Find takes a predicate with one argument, so the label being searched for is kept
        /// here for FindLabel to read.
        /// </summary>
        private string compareLabel { get; set; }             // To aid predicate comparison for find
        #endregion

        #region privMethods
        /// <summary>
        /// Predicate for List.Find; compares against compareLabel, which FindExpression sets in
        /// upper case just before the search.
        /// </summary>
        bool FindLabel(DynamicExprs dyn)
        {
            bool labelFound = false;
            if (dyn.ExprLabel == compareLabel)
                labelFound = true;
            return labelFound;
        }
        #endregion

        #region pubVariables  // None
        #endregion

        #region pubMethods

        // Constructors
        public FleeEvaluate()
        {
            context = new ExpressionContext();
            IDynExprs = new List<DynamicExprs>();
        }

        /// <summary>
        /// This will include the Type staticClass in the context.Imports class
        /// The expressions can access any values/methods in the class
        /// A complicated, idynamic dynamic expression, can still use parameters. These parameters must be added using the AddVariables functions!!!
        /// </summary>
        /// <param name="staticClass"> The Type of class to be used.</param>
        public FleeEvaluate(Type staticClass) : this()
        {
            // Public static members of the imported type can be called by name inside every
            // expression compiled by this context.
            context.Imports.AddType(staticClass);
        }

        /// <summary>
        /// Clear all the parameters from the dynamic expression(s)
        /// </summary>
        public void clearParameters()
        {
            // Variables live on the shared context, so clearing them affects every expression,
            // compiled or not.
            context.Variables.Clear();
        }

        /// <summary>
        /// Clear all the expressions
        /// </summary>
        public void clearExpressions()
        {
            // Also drops compiled forms, and ids returned earlier no longer point at the same
            // expressions.
            IDynExprs.Clear();
        }

        /// <summary>
        /// Clears all the expressions and the parameters
        /// </summary>
        public void Clear()
        {
            clearExpressions();
            clearParameters();
        }
        
        /// <summary>
        /// Add a parameter to all the dynamic expressions
        /// the user can specify the variable name, however duplicate variables will be ignored.
        /// </summary>
        /// <typeparam name="t">The data type of the parameter to add</typeparam>
        /// <param name="varName">The name of the variable (recomended if used in a complicated expression)</param>
        /// <param name="varValue">The value of the variable</param>
        public void AddVariables<t>(string varName, t varValue)
        {
            // An existing name keeps its old value and type; use AddOrUpdateVariables or
            // UpdateParameter to change it.
            if (!this.context.Variables.ContainsKey(varName))
            {
                this.context.Variables.Add(varName, varValue);
            }
        }

        /// <summary>
        /// Add a parameter to all the dynamic expressions.
        /// If the parameterLabel exists the current value will be updated with what was entered.
        /// </summary>
        /// <typeparam name="t">The data type of the parameter to add</typeparam>
        /// <param name="varName">The name of the variable</param>
        /// <param name="varValue">The value of the variable</param>
        public void AddOrUpdateVariables<t>(string varName, t varValue)
        {
            if (!this.context.Variables.ContainsKey(varName))
            {
                this.context.Variables.Add(varName, varValue);
                return;
            }
            // An existing name is assigned through the indexer, so the new value should have the
            // type the variable already holds.
            this.UpdateParameter(varName, varValue);
        }

        /// <summary>
        /// Add a variable, the user can specify the parameter name, duplicate will be ignored. 
        /// The label will be assigned in the order it is entered so the order of use is important.
        /// </summary>
        /// <typeparam name="t">the data type of the parameter to add</typeparam>
        /// <param name="varValue">The data in the parameter</param>
        public void AddVariables<t>(t varValue)
        {
            // The name comes from the current variable count, so the first unnamed value is Var0,
            // then Var1. Mixing named and unnamed adds shifts the numbers: after one named
            // variable, the next unnamed one is Var1.
            AddVariables("Var" + (this.context.Variables.Count), varValue);
        }

        public void AddVariables<t, y>(string tName, t tValue, string yName, y yValue)
        {
            AddVariables(tName, tValue);
            AddVariables(yName, yValue);
        }

        public void AddVariables<t, y>(t tValue, y yValue)
        {
            // The count is read again before each add, so the two values become consecutive names
            // such as Var0 and Var1. If a generated name already exists, that value is skipped.
            AddVariables("Var" + context.Variables.Count, tValue);
            AddVariables("Var" + context.Variables.Count, yValue);           
        }

        public void AddVariables<t, y, z>(string tName, t tValue, string yName, y yValue, string zName, z zValue)
        {
            AddVariables(tName, tValue);
            AddVariables(yName, yValue);
            AddVariables(zName, zValue);
        }

        public void AddVariables<t, y, z>(t tValue, y yValue, z zValue)
        {
            // Same scheme as above for three values, for example Var0, Var1 and Var2 on an empty
            // context.
            AddVariables("Var" + context.Variables.Count, tValue);
            AddVariables("Var" + context.Variables.Count, yValue);
            AddVariables("Var" + context.Variables.Count, zValue);
        }

        /// <summary>
        /// Update the parameters to a new value.
        /// The type must be the same type as the existing type!
        /// </summary>
        /// <typeparam name="t">The data type of the parameter to update</typeparam>
        /// <param name="label">The parameter to update by name</param>
        /// <param name="tValue">The current context variable value</param>
        public void UpdateParameter<t>(string label, t tValue)
        {
            // Every expression compiled against this context reads variables from it, so later
            // evaluations see the new value without recompiling.
            context.Variables[label] = tValue;
        }

        /// <summary>
        /// Add an expression to the list of expression for the parsing
        /// </summary>
        /// <param name="formula"></param>
        /// <returns>id of expression</returns>
        public int AddExpression(string formula)
        {
            // The default label is built from the list position, so the third expression added is
            // EXPR2 after upper-casing. The returned id is that same position.
            this.IDynExprs.Add(new DynamicExprs("Expr" + this.IDynExprs.Count, formula));
            return this.IDynExprs.Count - 1;
        }


        /// <summary>
        ///  Add an expression with an associated label to the expression list for the parsin
        /// </summary>
        /// <param name="label">The name for the expression</param>
        /// <param name="formula">The expression to save as a string</param>
        /// <returns>id of expression</returns>
        public int addExpression(string label, string formula)
        {
            // Duplicate labels are accepted; a label lookup returns the first match in the list.
            this.IDynExprs.Add(new DynamicExprs(label, formula));
            return this.IDynExprs.Count - 1;
        }

        /// <summary>
        /// Add an expression to the list of expression ready for evaluation
        /// </summary>
        /// <param name="formula"></param>
        /// <returns>id of expression</returns>
        public int AddExpressionAndCompile(string formula)
        {
            DynamicExprs dynEx= new DynamicExprs("Expr" + this.IDynExprs.Count, formula);
            // Compiles before adding, so if compilation throws, nothing is added to the list.
            // Variables the formula uses must already be in the context.
            dynEx.IDynExpr= context.CompileDynamic(formula);
            IDynExprs.Add(dynEx);
            return this.IDynExprs.Count - 1;
        }


        /// <summary>
        /// Add an expression to the list of expression ready for evaluation
        /// With a label (name) for the expression
        /// </summary>
        /// <param name="label">The name for the expression</param>
        /// <param name="formula">The expression to save as a string</param>
        /// <returns>index of the expression added to the IDynExprs list</returns>
        public int AddExpressionAndCompile(string label, string formula)
        {
            DynamicExprs dynEx = new DynamicExprs(label, formula);
            // Compiled against the variables present now; variables added later are not part of
            // this compilation.
            dynEx.IDynExpr = context.CompileDynamic(formula);
            IDynExprs.Add(dynEx);
            return this.IDynExprs.Count - 1;
        }

        /// <summary>
        /// compile string to dynamic expression to evaluate later.
        /// For manual add of expressions (rather than a list)
        /// </summary>
        /// <param name="label">The label of the expression to compile</param>
        public void CompileExpression(string label)
        {
            DynamicExprs dynEx = FindExpression(label);
            dynEx = IDynExprs.Find(FindLabel);
            // An expression that is already compiled is left as it is.
            if (dynEx.IDynExpr == null)
            {
                dynEx.IDynExpr = context.CompileDynamic(dynEx.FuncLabel);
            }
        }


        /// <summary>
        /// Evaluate the expression and return the object. This assumes that the formula is compiled, however, there is some issue is function evaluting non dynamic expression
        /// When nothing is specified, the first item in the list (index 0) is evaluated
        /// </summary>
        /// <typeparam name="t">The type of value to return</typeparam>
        /// <returns>the evaluated expression</returns>
        public t Evaluate<t>()
        {
            // Uses the expression at index 0, which is the first one added since the last
            // clearExpressions. Expressions added without compiling have no compiled form until
            // CompileExpression runs.
            return (t)IDynExprs[0].IDynExpr.Evaluate();
        }

        /// <summary>
        /// Evaluate the expression and return the object. This assumes that the formula is compiled, 
        /// however, there is some issue is function evaluting non dynamic expression
        /// </summary>
        /// <typeparam name="t">The type of value to return</typeparam>
        /// <param name="label"></param>
        /// <returns></returns>
        public t Evaluate<t>(string label)
        {
            // The lookup ignores case. The cast needs the result's runtime type to match t exactly
            // for value types; a boxed int cannot be unboxed as a double.
            return (t)FindExpression(label).IDynExpr.Evaluate();
        }

        /// <summary>
        /// Evaluate the expression and return the object. This assumes that the formula is compiled, 
        /// however, there is some issue is function evaluting non dynamic expression
        /// </summary>
        /// <typeparam name="t">The type of value to return</typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public t Evaluate<t>(int id)
        {
            // id is the value returned when the expression was added, and it stays valid only
            // until the list is cleared.
            return (t)IDynExprs[id].IDynExpr.Evaluate();
        }
       
        /// <summary>
        /// Find the particular expression in the list.
        /// </summary>
        /// <param name="label">The label of the expression to find</param>
        /// <returns>Either the found expression or null</returns>
        private DynamicExprs FindExpression(string label)
        {
            // Upper-cased to match how ExprLabel stores labels. Returns null when no label
            // matches.
            compareLabel = label.ToUpper();
            return IDynExprs.Find(FindLabel);
        }

        #endregion


    }
}
