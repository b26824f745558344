/*
 * Lists the three kinds of formula that IFormula reports through Type.
 */
namespace PRIVARA.ViewModels.Classes
{
    public enum FormulaType
    {
        Product,
        Cash,
        StaticVariable
    }
}
