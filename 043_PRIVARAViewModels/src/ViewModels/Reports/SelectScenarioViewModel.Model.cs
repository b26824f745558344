/*
 * Wraps a ScenarioStruc as a selectable, editable scenario row for report setup. Most setters
 * write into the record's settings, clamp numbers to the limits declared here, skip unchanged
 * values and notify through this class's own PropertyChanged event. Reporting period, discounting
 * method and cash accrual are display strings. They are filled when a record is cast to a row, by
 * looking up its settings codes in SelectScenarioViewModel's tables, and setting them later does
 * not write back to the record. LoadList fills a collection from every scenario in ScenarioClass
 * and flags the first DoNotDelete scenario as the default.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels.ViewModels.Reports
{
    // ReSharper disable once InconsistentNaming
    public class SelectScenarioCl : PhdBaseCl<SelectScenarioCl>
    {
        public const int DiscountsPerYearMinimum = 1;
        public const int DiscountsPerYearMaximum = 365;
        public const int MaxEcoLifeMaximum       = 300;
        public const int MaxEcoLifeMinimum       = 0;

        public const string LabelPropertyName = "Label";

        #region Properties

        private bool                   _isParentLink;
        private bool                   _isInLinks;
        private string                 _reportingPeriod;
        private string                 _discountingMethod;
        private string                 _cashAccrual;
        private bool                   _isReadOnly;
        private bool                   _isSelected;
        private ScenarioRpt            _scenarioRpt;
        private ScenarioStruc          _workStruc;
        public  DataRow[]              AddedRows;
        public  DataRow[]              DeletedRows;
        private DataTable              _scenarioCases;
        private bool                   _startOfReportingPeriodEnabled;
        private bool                   _discountsPerYearEnabled;

        public DataTable ScenarioCases
        {
            get => _scenarioCases;
            set
            {
                _scenarioCases = value;
                OnPropertyChanged(nameof(ScenarioCases));
            }
        }

        public int  CaseCount { get; set; }
        public bool AllCases  { get; set; }

        /// <summary>
        /// Holds the same record as _workStruc once built by the cast; every settings-backed
        /// property reads and writes through it.
        /// </summary>
        public ScenarioStruc Model { get; private set; }

        public bool IsDefault { get; set; }

        public int Id => Model.CorpScenarioId;

        public bool IsParentLink
        {
            get => _isParentLink;
            set
            {
                if (_isParentLink == value)
                {
                    return;
                }

                _isParentLink = value;
                OnPropertyChanged(nameof(IsParentLink));
            }
        }

        public bool IsInLinks
        {
            get => _isInLinks;
            set
            {
                if (_isInLinks == value)
                {
                    return;
                }

                _isInLinks = value;
                OnPropertyChanged(nameof(IsInLinks));
            }
        }

        public bool DoNotDelete => Model.DoNotDelete;

        public string Label
        {
            // Adds " (Default)" for the default scenario unless the stored label already has it.
            // Example: a stored "Base" with IsDefault true reads "Base (Default)".
            get => IsDefault && !Model.Label.Contains("(Default)") ? $"{Model.Label} (Default)" : Model.Label;
            set
            {
                // Blank or whitespace values are ignored, so this setter can never clear the
                // label.
                if (Model.Label == value || string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                // Keeps the name from before this edit for LastLabel.
                LastLabel = Model.Label;
                // For the default scenario the suffix is stored in the record itself: setting
                // "Base" stores "Base (Default)".
                Model.Label = IsDefault && !value.Contains("(Default)") ? $"{value} (Default)" : value;
                OnPropertyChanged(LabelPropertyName);
            }
        }

        public string Abbreviation
        {
            get => Model.Abbr;
            set
            {
                if (Model.Abbr == value)
                {
                    return;
                }

                Model.Abbr = value;
                OnPropertyChanged(nameof(Abbreviation));
            }
        }

        public string InflationModel
        {
            // Always reads "<None>"; the setter discards the value and only raises a change.
            get => "<None>";
            set => OnPropertyChanged(nameof(InflationModel));
        }

        private string _lastLabel;
        public string LastLabel
        {
            // Captures the current label on first read, so before any rename LastLabel equals the
            // label.
            get => _lastLabel ?? (_lastLabel = Model.Label);
            private set => _lastLabel = value;
        }

        public DateTime ReportDate
        {
            get => Model.settings.ReportDate;
            set
            {
                if (Model.settings.ReportDate == value)
                {
                    return;
                }

                Model.settings.ReportDate = value;
                OnPropertyChanged(nameof(ReportDate));
            }
        }

        public string ReportingPeriod
        {
            get => _reportingPeriod;
            set
            {
                if (_reportingPeriod == value)
                {
                    return;
                }

                _reportingPeriod = value;
                OnPropertyChanged(nameof(ReportingPeriod));
            }
        }

        private void EnableDisableStartOfPeriod(int matchingPeriodKey) { }

        public bool StartOfReportingPeriodEnabled
        {
            get => _startOfReportingPeriodEnabled;
            set
            {
                if (_startOfReportingPeriodEnabled == value)
                {
                    return;
                }

                _startOfReportingPeriodEnabled = value;
                OnPropertyChanged(nameof(StartOfReportingPeriodEnabled));
            }
        }

        public int MaxEcoLife
        {
            get => Model.settings.MaxEcoYears;
            set
            {
                // Clamped to 0..300 before the equality check. For example, 500 stores 300 and -5
                // stores 0, and a value that clamps to the stored one raises nothing.
                if (value > MaxEcoLifeMaximum)
                {
                    value = MaxEcoLifeMaximum;
                }

                if (value < 0)
                {
                    value = 0;
                }

                if (Model.settings.MaxEcoYears == value)
                {
                    return;
                }

                Model.settings.MaxEcoYears = value;
                OnPropertyChanged(nameof(MaxEcoLife));
            }
        }

        public DateTime DiscountDate
        {
            get => Model.settings.DiscountDate;
            set
            {
                if (Model.settings.DiscountDate == value)
                {
                    return;
                }

                Model.settings.DiscountDate = value;
                OnPropertyChanged(nameof(DiscountDate));
            }
        }

        public double DiscountFactor
        {
            // Shown as a percent but stored as a fraction: a stored 0.1 reads as 10, and setting
            // 12.5 stores 0.125.
            get => Model.settings.PrimaryDiscount * 100;
            set
            {
                var newDiscount = value / 100;
                // double.Epsilon is the smallest positive double, so only an exactly equal
                // fraction is skipped.
                if (Math.Abs(Model.settings.PrimaryDiscount - newDiscount) < double.Epsilon)
                {
                    return;
                }

                Model.settings.PrimaryDiscount = newDiscount;
                OnPropertyChanged(nameof(DiscountFactor));
            }
        }

        public string DiscountingMethod
        {
            get => _discountingMethod;
            set
            {
                if (_discountingMethod == value)
                {
                    return;
                }

                _discountingMethod = value;
                OnPropertyChanged(nameof(DiscountingMethod));
            }
        }

        private void EnableDisableDiscountsPerYear(int matchingMethodKey) { }

        public bool DiscountsPerYearEnabled
        {
            get => _discountsPerYearEnabled;
            set
            {
                if (_discountsPerYearEnabled == value)
                {
                    return;
                }

                _discountsPerYearEnabled = value;
                OnPropertyChanged(nameof(DiscountsPerYearEnabled));
            }
        }

        public int DiscountsPerYear
        {
            get => Model.settings.DiscountsPerYear;
            set
            {
                // Clamped to 1..365 first, so 0 stores 1 and 400 stores 365.
                if (value < DiscountsPerYearMinimum)
                {
                    value = DiscountsPerYearMinimum;
                }

                if (value > DiscountsPerYearMaximum)
                {
                    value = DiscountsPerYearMaximum;
                }

                if (Model.settings.DiscountsPerYear == value)
                {
                    return;
                }

                Model.settings.DiscountsPerYear = value;
                OnPropertyChanged(nameof(DiscountsPerYear));
            }
        }

        public string CashAccrual
        {
            get => _cashAccrual;
            set
            {
                if (_cashAccrual == value)
                {
                    return;
                }

                _cashAccrual = value;
                OnPropertyChanged(nameof(CashAccrual));
            }
        }

        public string ReportHeaderBlock
        {
            get => Model.settings.ReportNotes;
            set
            {
                if (Model.settings.ReportNotes == value)
                {
                    return;
                }

                Model.settings.ReportNotes = value;
                OnPropertyChanged(nameof(ReportHeaderBlock));
            }
        }

        public string ScenarioNotes
        {
            get => Model.settings.ScenarioNotes;
            set
            {
                if (Model.settings.ScenarioNotes == value)
                {
                    return;
                }

                Model.settings.ScenarioNotes = value;
                OnPropertyChanged(nameof(ScenarioNotes));
            }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                // Raises a change on every assignment, even an unchanged one.
                _isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public double Multiplier
        {
            // Reads the per-report ScenarioRpt, not the scenario record; a row built by the cast
            // starts at 1.
            get => _scenarioRpt.Multiplier;
            set
            {
                _scenarioRpt.Multiplier = value;
                OnPropertyChanged(nameof(Multiplier));
            }
        }

        public ScenarioRpt ScenarioRpt
        {
            get => _scenarioRpt;
            set => _scenarioRpt = value;
        }

        /// <summary>
        /// A plain integer cast, so a number that matches no named enum member passes through
        /// unchanged.
        /// </summary>
        public CashAccrualEnum TranslateToCashAccrual(int value) => (CashAccrualEnum)value;

        #endregion

        #region Interface Methods

        /// <summary>
        /// Puts the same record in _workStruc and Model, creates a fresh ScenarioRpt for this
        /// scenario and fills the display strings from the settings; a null record throws
        /// InvalidOperationException.
        /// </summary>
        public static explicit operator SelectScenarioCl(ScenarioStruc x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // IsSelected is true only when the id equals CurrentUser.ScenarioId; a settings code
            // missing from a lookup table gives a null display string.
            return new SelectScenarioCl
            {
                 _scenarioRpt =
                     new ScenarioRpt
                     {
                         ScenarioId = x.CorpScenarioId
                       , Multiplier = 1
                     }
               , _workStruc   = x
               , IsSelected   = x.CorpScenarioId == CurrentUser.ScenarioId
               , Model = x
               , ReportingPeriod = SelectScenarioViewModel.TranslateFromReportingPeriod(x.settings.ReportingPeriod)
               , CashAccrual = SelectScenarioViewModel.TranslateFromCashAccrual(x.settings.CashAccrual)
               , DiscountingMethod = SelectScenarioViewModel.TranslateFromDiscountingMethod(x.settings.DiscountingMethod)
            };
        }


        /// <summary>
        /// Returns the wrapped record with the settings edits already in it; the display strings
        /// are not written back.
        /// </summary>
        public static explicit operator ScenarioStruc(SelectScenarioCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }

        /// <summary>
        /// Clears the list first so a reload does not duplicate rows; an exception is logged
        /// through LogCl and the list keeps the rows added before it.
        /// </summary>
        public void LoadList(SortableObservableCollection<SelectScenarioCl> pList)
        {
            try
            {
                pList.Clear();
                // Refreshes ScenarioClass's work list, then converts each entry with the explicit
                // cast.
                ScenarioClass.ScenarioClassInstance.getAll();
                foreach (var workClass in ScenarioClass.ScenarioClassInstance.WorkList.Select(workClass => (SelectScenarioCl)workClass))
                {
                    pList.Add(workClass);
                }

                // Only the first DoNotDelete scenario is flagged; if there is none, no row is the
                // default.
                var defaultVM = pList.FirstOrDefault(viewModel => viewModel.DoNotDelete);

                if (defaultVM != null)
                {
                    defaultVM.IsDefault = true;
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
        }

        /// <summary>
        /// Every setter in this class notifies through this event via OnPropertyChanged; with no
        /// subscribers the call does nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is passed, but the setters
        /// here pass theirs explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        #endregion
    }
}
