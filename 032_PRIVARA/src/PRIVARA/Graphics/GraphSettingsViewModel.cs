using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// The user's graph settings: report date and ECL lines, forecast truncation at the ECL
    /// (stored per user), how much daily and test history is plotted and the grid line darkness.
    /// </summary>
    public class GraphSettingsViewModel : NotifiableDataViewModel
    {
        private static GraphSettingsViewModel _instance;
        private GraphSettingsStruc _settings;
        private DailyRangeItem _dailyItem = new DailyRangeItem(0, "All");
        private int _testMonths;
        private int _gridLineDarknessPercentage;

        /// <summary>
        /// A daily history range: the number of months plotted (0 = all) and its text.
        /// </summary>
        public class DailyRangeItem
        {
            public DailyRangeItem(int id, string label)
            {
                Id = id;
                Label = label;
            }

            public int Id { get; }

            public string Label { get; }
        }

        public static GraphSettingsViewModel Instance => _instance ?? (_instance = new GraphSettingsViewModel());

        /// <summary>
        /// Reads the current user's stored settings.
        /// </summary>
        public void ReadSettings()
        {
            _settings = new GraphSettings().ReadGraphSettings();
            OnPropertyChanged(nameof(DispRptECLIsChecked));
            OnPropertyChanged(nameof(TruncateAtECLIsChecked));
        }

        /// <summary>
        /// Always draw the report date and ECL lines.
        /// </summary>
        public bool DispRptECLIsChecked
        {
            get => _settings?.AlwaysDispRptDtAndEclLines ?? false;
            set
            {
                if (_settings == null || _settings.AlwaysDispRptDtAndEclLines == value)
                    return;
                _settings.AlwaysDispRptDtAndEclLines = value;
                new GraphSettings().WriteGraphSettingValues(_settings);
                OnPropertyChanged(nameof(DispRptECLIsChecked));
            }
        }

        /// <summary>
        /// End the plotted forecast at the economic limit.
        /// </summary>
        public bool TruncateAtECLIsChecked
        {
            get => _settings?.TruncForecastAtECL ?? false;
            set
            {
                if (_settings == null || _settings.TruncForecastAtECL == value)
                    return;
                _settings.TruncForecastAtECL = value;
                new GraphSettings().WriteGraphSettingValues(_settings);
                OnPropertyChanged(nameof(TruncateAtECLIsChecked));
            }
        }

        /// <summary>
        /// The daily history range plotted.
        /// </summary>
        public DailyRangeItem DailyItem
        {
            get => _dailyItem;
            set
            {
                _dailyItem = value ?? new DailyRangeItem(0, "All");
                OnPropertyChanged(nameof(DailyItem));
                OnPropertyChanged(nameof(DailyMonths));
            }
        }

        /// <summary>
        /// Months of daily history plotted before the last daily value (0 = all).
        /// </summary>
        public int DailyMonths => DailyItem.Id;

        /// <summary>
        /// Months of test history plotted before the last test (0 = all).
        /// </summary>
        public int TestMonths
        {
            get => _testMonths;
            set
            {
                _testMonths = value;
                OnPropertyChanged(nameof(TestMonths));
            }
        }

        public int GridLineDarknessPercentage
        {
            get => _gridLineDarknessPercentage;
            set
            {
                _gridLineDarknessPercentage = value;
                OnPropertyChanged(nameof(GridLineDarknessPercentage));
            }
        }
    }
}
