/*
 * Lists scenarios for report selection and holds fixed lookup tables that turn scenario setting
 * codes into display text. Load hands the inherited work list to a SelectScenarioCl instance,
 * which clears and fills it. The tables are static, built on first read and shared by all
 * instances and by the conversion in SelectScenarioCl. Changing the filter text also re-raises
 * ClearScenariosFilterVisible, which is true for any non-empty text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using static System.String;

namespace PRIVARA.ViewModels.ViewModels.Reports
{
    public class SelectScenarioViewModel : PhdBaseViewModel<SelectScenarioCl>
    {
        private string _scenariosFilterText;

        public string ScenariosFilterText
        {
            get => _scenariosFilterText;
            set
            {
                if (_scenariosFilterText == value)
                {
                    return;
                }

                _scenariosFilterText = value;
                OnPropertyChanged(nameof(ScenariosFilterText));
                OnPropertyChanged(nameof(ClearScenariosFilterVisible));
            }
        }

        public bool ClearScenariosFilterVisible => !IsNullOrEmpty(_scenariosFilterText);

        private static IList<KeyValuePair<int, string>> _reportingPeriods;

        public static IList<KeyValuePair<int, string>> ReportingPeriods
        {
            // Built on first read and cached; the empty-list fallback applies only if the loader
            // returns null, which the loader here never does.
            get => _reportingPeriods ?? (_reportingPeriods = LoadReportingPeriods()) ?? new List<KeyValuePair<int, string>>();
            private set => _reportingPeriods = value;
        }

        private static Dictionary<int, string> _discountingMethods;

        public static Dictionary<int, string> DiscountingMethods
        {
            get => _discountingMethods ?? (_discountingMethods = LoadDiscountingMethods()) ?? new Dictionary<int, string>();
            private set => _discountingMethods = value;
        }

        private static Dictionary<int, string> _cashAccruals;

        public static Dictionary<int, string> CashAccruals
        {
            get => _cashAccruals ?? (_cashAccruals = LoadCashAccruals()) ?? new Dictionary<int, string>();
            private set => _cashAccruals = value;
        }

        /// <summary>
        /// Redeclared with new but forwarded to the base event and method, so subscribing here or
        /// on the base reaches the same handlers.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged { add => base.PropertyChanged += value; remove => base.PropertyChanged -= value; }
        protected new void OnPropertyChanged([CallerMemberName] string propertyName = null) { base.OnPropertyChanged(propertyName); }

        public SelectScenarioViewModel()
        {
            // This instance only serves to call LoadList and is not itself one of the listed rows.
            WorkStruct     = new SelectScenarioCl();
            ViewModelName = "SelectScenario";
        }

        public override void Load() { WorkStruct.LoadList(_workList); }

        private static IList<KeyValuePair<int, string>> LoadReportingPeriods() { return new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(1, "Calendar"), new KeyValuePair<int, string>(2, "Fiscal") }; }

        private static Dictionary<int, string> LoadDiscountingMethods() { return new Dictionary<int, string> { { 1, "n Times per Year" }, { 2, "Continuously" } }; }

        /// <summary>
        /// Key 2 maps to End of Month and key 1 to Mid-Month; lookups search by key, so entry order
        /// does not matter.
        /// </summary>
        private static Dictionary<int, string> LoadCashAccruals() { return new Dictionary<int, string> { { 2, "End of Month" }, { 1, "Mid-Month" } }; }

        /// <summary>
        /// An unknown code matches no pair, and the default pair has a null Value, so the result is
        /// null. Example: code 2 gives "Fiscal".
        /// </summary>
        public static string TranslateFromReportingPeriod(EconomicBasisEnum reportingPeriod) { return ReportingPeriods.FirstOrDefault(period => period.Key == (int)reportingPeriod).Value; }

        public static string TranslateFromCashAccrual(CashAccrualEnum cashAccrual) { return CashAccruals.FirstOrDefault(accrual => accrual.Key == (int)cashAccrual).Value; }

        public static string TranslateFromDiscountingMethod(DiscountingTypeEnum discountingMethod) { return DiscountingMethods.FirstOrDefault(method => method.Key == (int)discountingMethod).Value; }
    }
}
