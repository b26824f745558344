/*
 * ICommand that runs IFormula.Validate. It is enabled only while the formula has text and is not
 * yet validated.
 */
using System;
using System.Windows.Input;

namespace PRIVARA.ViewModels;

public class ValidateFormulaCommand : ICommand
{
    private readonly IFormula _formula;

    public ValidateFormulaCommand(IFormula pForm)
    {
        _formula = pForm;
    }

    public bool CanExecute(object? parameter)
    {
        if (_formula.Validated)
        {
            return false;
        }
        if (string.IsNullOrEmpty(_formula.Formula))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hooks WPF's CommandManager.RequerySuggested, so CanExecute is re-evaluated on input and
    /// focus changes.
    /// </summary>
    public event EventHandler? CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    public void Execute(object? parameter)
    {
        _formula.Validate();
    }
}
