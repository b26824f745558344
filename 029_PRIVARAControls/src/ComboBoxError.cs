/*
 * Validation rule that fails a binding when the selected DisplayPhaseConfig's major phase differs
 * from the current case's phase. Any other value, including null, passes.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;

public class ComboBoxError : ValidationRule
{
    public static string PhaseMismatch = "Current Phase Configuration does not match selected Major Phase";

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        DisplayPhaseConfig temporaryPhaseConfiguration = value as DisplayPhaseConfig;

        if (temporaryPhaseConfiguration != null) // We only want to check if selected item is a DisplayPhaseConfig
        {
            // CurrentCaseCl.Instance is read on each validation, so the result follows the case's
            // phase at the moment the binding validates.
            if (temporaryPhaseConfiguration.MajorPhaseId != CurrentCaseCl.Instance.CasePhaseId)
            {
                return new ValidationResult(false, PhaseMismatch);
            }
        }
        else
        {
            return new ValidationResult(true, null);
        }
        return new ValidationResult(true, null);
    }
}
