/*
 * WPF commands bound to one CaseOwnershipCl. Some show its product list, some delete ownership
 * records, and three recompute one of Ri, Nri and Wi from the other two through Ri = Nri × Wi.
 * Each command's CanExecuteChanged forwards to CommandManager.RequerySuggested, so WPF re-queries
 * CanExecute after input rather than when a property changes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhaseConfig.Matching;
using PRIVARA.PhdSql.Tables;


namespace PRIVARA.ViewModels
{
    public class AddAdjOwnCommand : ICommand
    {
        private readonly CaseOwnershipCl _ownership;
        public AddAdjOwnCommand(CaseOwnershipCl pOwn)
        {
            _ownership = pOwn;
        }
        public bool CanExecute(object parameter)
        {
            // Enabled only while there is more than one cumulative product and the product list is
            // hidden; executing shows the list, which then disables the command.
            return (_ownership.CumProductsCount > 1) && (_ownership.ShowProdList == false);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _ownership.ShowProdList = true;
        }
    }
    /* For Ownership */
    public class DeleteOwnCommand : ICommand
    {
        private readonly CaseOwnershipCl _ownership;
        public DeleteOwnCommand(CaseOwnershipCl pOwn)
        {
            _ownership = pOwn;
        }
        public bool CanExecute(object parameter)
        {
            return (true);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Deletion goes through the current case, which receives the ownership object held
            // since construction.
            CurrentCaseCl.Instance.DeleteOwnership(_ownership);
        }
    }
    /* For Adjusted Ownership */
    public class DeleteAdjOwnCommand : ICommand
    {
        private readonly CaseOwnershipCl _ownership;
        private readonly CaseAdjOwnershipCl _adjOwn;
        public DeleteAdjOwnCommand(CaseOwnershipCl pOwn, CaseAdjOwnershipCl pAdjOwn)
        {
            _adjOwn = pAdjOwn;
            _ownership = pOwn;
        }
        public bool CanExecute(object parameter)
        {
            return (true);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // The adjusted record is removed through its parent ownership object, which is why
            // both are held.
            _ownership.DeleteAdjOwn(_adjOwn);

        }
    }
    public class CalcRevIntCommand : ICommand
    {
        private readonly CaseOwnershipCl _ownership;
        public CalcRevIntCommand(CaseOwnershipCl pOwn)
        {
            _ownership = pOwn;
        }
        public bool CanExecute(object parameter)
        {
            // Both sides are rounded to 8 places, so any remaining difference, however small,
            // enables the command; Ri 0.4 with Nri 0.8 and Wi 0.5 matches, so the command is
            // disabled.
            return (Math.Abs((Math.Round (_ownership.Ri, 8)) - (Math.Round(Math.Round(_ownership.Nri, 8) * Math.Round(_ownership.Wi, 8), 8))) > double.Epsilon);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Recomputes at 9 places and caps the result at 1: Nri 0.8 and Wi 0.5 give Ri 0.4.
            _ownership.Ri = Math.Round(Math.Round(_ownership.Nri, 9) * Math.Round(_ownership.Wi, 9), 9);
            if (_ownership.Ri > 1)
            {
                _ownership.Ri = 1;
            }
        }
    }
    public class CalcLseNriCommand : ICommand
    {
        private readonly CaseOwnershipCl _ownership;
        public CalcLseNriCommand(CaseOwnershipCl pOwn)
        {
            _ownership = pOwn;
        }
        public bool CanExecute(object parameter)
        {
            return (Math.Abs((Math.Round(_ownership.Nri, 8)) - (Math.Round(Math.Round(_ownership.Ri, 8) / Math.Round(_ownership.Wi, 8), 8))) > double.Epsilon);

        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Nri = Ri / Wi at 9 places, capped at 1: Ri 0.4 and Wi 0.5 give 0.8, and Wi 0 with a
            // positive Ri gives infinity, which the cap turns into 1.
            _ownership.Nri = Math.Round(Math.Round(_ownership.Ri, 9) / Math.Round(_ownership.Wi, 9), 9);
            if (_ownership.Nri > 1)
            {
                _ownership.Nri = 1;
            }
        }
    }
    public class CalcWiCommand : ICommand
    {
        private readonly CaseOwnershipCl _ownership;
        public CalcWiCommand(CaseOwnershipCl pOwn)
        {
            _ownership = pOwn;
        }
        public bool CanExecute(object parameter)
        {
            // When Ri and Nri are both 0 the quotient is NaN, the comparison is false and the
            // command stays disabled.
            return (Math.Abs((Math.Round(_ownership.Wi, 8)) - (Math.Round(Math.Round(_ownership.Ri, 8) / Math.Round(_ownership.Nri, 8), 8))) > double.Epsilon);

        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Wi = Ri / Nri at 9 places, capped at 1: Ri 0.3 and Nri 0.6 give 0.5.
            _ownership.Wi = Math.Round(Math.Round(_ownership.Ri, 9) / Math.Round(_ownership.Nri, 9), 9);
            if (_ownership.Wi > 1)
            {
                _ownership.Wi = 1;
            }
        }
    }
    public class CalcNpiCommand : ICommand
    {
        private readonly CaseOwnershipCl _ownership;
        public CalcNpiCommand(CaseOwnershipCl pOwn)
        {
            _ownership = pOwn;
        }
        public bool CanExecute(object parameter)
        {
            // Always enabled, and executing only shows the product list, as AddAdjOwnCommand does
            // without its guard.
            return (true);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _ownership.ShowProdList = true;
        }
    }
}
