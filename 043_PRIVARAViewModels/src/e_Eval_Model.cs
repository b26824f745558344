/*
 * Five evaluation models, numbered from zero in declaration order.
 */
namespace PRIVARA.ViewModels
{
    public enum e_Eval_Model
    {
        Decline_Analysis,
        Volumetrics,
        Material_Balance,
        Decline_TypeCurve,
        Other
    }
}
