/*
 * Holds one shared, lazily created store of report definitions and turns it into lists and a tree
 * for the UI. LoadDefinitions caches the definition list from the report-names store, and the
 * existence checks, categories and option list all read that cache, so it must run first;
 * GetDefinitions reloads it on every call. Year and month choices are fixed tables of integer keys
 * and labels, and the parse helpers map between label and key in both directions, with -2 as the
 * failure value. Expanded tree groups are saved as a semicolon-joined string and read back by
 * splitting it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Reports
{
    public class ReportDefinitionData
    {
        #region Public Fields
        /// <summary>
        /// Returned by the key parsers on failure; any value above it, including -1 and 0, counts
        /// as valid.
        /// </summary>
        public const int InvalidResultValue = -2;
        #endregion

        #region Private Fields
        /// <summary>
        /// Read and written under StopLock; Dispose sets it to null so the next Instance call
        /// builds a fresh object.
        /// </summary>
        private static volatile ReportDefinitionData _rptDefData;
        private static readonly object StopLock = new object();


        private const string NoMonthlyString = "No Monthly";
        private const string AllMonthlyString = "All Monthly";
        private const string OneLinerString = "One Liner";
        private const string AllYearsString = "All Years";
        private readonly ReportNamesClass _data;
        private readonly Dictionary<int, string> _monthOptions;
        private readonly Dictionary<int, string> _yearOptions;
        /// <summary>
        /// Null until LoadDefinitions runs; DefinitionExists and DefinitionReportNameExists throw
        /// while it is null, and GetCategories returns an empty list.
        /// </summary>
        private IList<ReportNamesStruc> _definitions;
        #endregion

        #region Public Properties
        public static ReportDefinitionData Instance
        {
            get
            {
                // The lock is taken on every read, not just on creation, so two threads can never
                // both see null and build two instances.
                lock (StopLock)
                {
                    if (_rptDefData == null)
                    {
                        _rptDefData = new ReportDefinitionData();
                    }
                    return _rptDefData;
                }
            }
        }
        #endregion

        #region Private Constructors
        private ReportDefinitionData()
        {
            _data = new ReportNamesClass("PhdReports", "PhdReports");
            _monthOptions = CreateMonthOptions();
            _yearOptions = CreateYearOptions();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clears the loaded report data. The year and month option tables are left as they are,
        /// since other holders of the old instance may still be reading them.
        /// </summary>
        public void Dispose()
        {
            _data.Clear();
            lock (StopLock)
            {
                _rptDefData = null;
            }
        }

        public void LoadDefinitions()
        {
            _definitions = _data.getAll();
        }

        public ObservableCollection<StringHierarchyViewModel> GetDefinitions()
        {
            // Reloads from the store on each call, so the tree reflects current saved data and the
            // cache used by the other queries is refreshed too.
            LoadDefinitions();
            return GetDefinitionTree(_definitions);
        }

        public ReportNamesStruc GetDefinition(int id)
        {
            // Id -1 asks for a blank definition, built locally with id -1 instead of being looked
            // up in the store.
            return id == -1 ? new ReportNamesStruc() { ReportNamesId = -1 } : _data.getById(id);
        }

        public IList<ReportNamesStruc> GetDefinitionOptions()
        {
            return _definitions;
        }

        public void SaveDefinition(ReportNamesStruc struc)
        {
            if (struc == null)
            {
                return;
            }

            _data.setById(struc);
        }

        public ReportNamesStruc SaveDefinition(ReportNamesStruc struc, IEnumerable<string> rptFiles)
        {
            // A null definition returns null without touching the store; otherwise the report file
            // names are copied to an array and the store's saved result is returned.
            return struc == null ? null : _data.setById(struc, rptFiles.ToArray());
        }

        public bool DefinitionExists(string label)
        {
            return _definitions == null
                ? throw new Exception("Definitions have not been loaded.")
                : _definitions.Any(struc => struc.Label.Trim() == label);
        }

        public bool DefinitionReportNameExists(string reportName)
        {
            return _definitions == null
                ? throw new Exception("Definitions have not been loaded.")
                : _definitions.Any(struc => struc.ReportName == reportName);
        }

        public IEnumerable<string> GetCategories()
        {
            if (_definitions == null || _definitions.Count == 0)
            {
                return new List<string>();
            }

            // Distinct group labels sorted with the default string comparer, so Sales, Audit,
            // Sales gives Audit, Sales.
            var cats = _definitions.Select(def => def.GroupLabel).Distinct().ToList();
            cats.Sort();
            return cats;
        }

        public IEnumerable<string> GetFormats()
        {
            return ReportOptionsLists.RptTypeOptions.Select(ro => ro.Label).ToList();
        }

        public int GetYearValue(string yearString)
        {
            return ParseOptionKeyFromValue(_yearOptions, yearString);
        }

        public bool YearValueIsValid(int yearValue)
        {
            return yearValue > InvalidResultValue;
        }

        public bool MonthValueIsValid(int monthValue)
        {
            return monthValue > InvalidResultValue;
        }

        public string GetYearString(int yearValue)
        {
            return ParseOptionValueFromKey(_yearOptions, yearValue);
        }

        public int GetMonthValue(string monthString)
        {
            return ParseOptionKeyFromValue(_monthOptions, monthString);
        }

        public string GetMonthString(int monthValue)
        {
            return ParseOptionValueFromKey(_monthOptions, monthValue);
        }

        public IEnumerable<string> GetValidMonths(int yearId)
        {
            // Year -1 (all years) offers every month option.
            if (yearId == -1)
            {
                return _monthOptions.Select(option => option.Value).ToList();
            }

            // Year 0 is the one-liner entry, which only allows the no-monthly choice.
            if (yearId == 0)
            {
                return _monthOptions.Where(option => option.Key == 0).Select(option => option.Value).ToList();
            }

            // Otherwise keys up to the year count are allowed, which always takes in 0 and -1; for
            // yearId 5 that is No Monthly, All Monthly and 1 to 5.
            return _monthOptions.Where(option => option.Key <= yearId).Select(option => option.Value).ToList();
        }

        public IEnumerable<string> GetYears()
        {
            return _yearOptions.Select(option => option.Value).ToList();
        }

        public IEnumerable<OutputTablesStruc> GetReportTables()
        {
            return _data.OutTables;
        }

        public void ClearReportTables()
        {
            ((List<OutputTablesStruc>)_data.OutTables).Clear();
        }

        public IEnumerable<ReportSpecialTablesStruc> GetSpecialFeatures()
        {
            return _data.SpecialTables;
        }

        /// <summary>
        /// Keeps each distinct non-blank header text once and adds a semicolon after each, so
        /// headers A, B, A give "A;B;"; GetExpandedCustomizations reads this format back.
        /// </summary>
        public string GetExpandedDefinitionGroupString(IList<StringHierarchyViewModel> expandedDefinitionGroups)
        {
            if (expandedDefinitionGroups == null || expandedDefinitionGroups.Count == 0)
            {
                return string.Empty;
            }

            var expandedDefinitions = new List<string>();
            foreach (var groupHeader in expandedDefinitionGroups)
            {
                if (!string.IsNullOrWhiteSpace(groupHeader.Text) && !expandedDefinitions.Contains(groupHeader.Text))
                {
                    expandedDefinitions.Add(groupHeader.Text);
                }
            }

            var sb = new StringBuilder();
            foreach (var definition in expandedDefinitions)
            {
                sb.Append(definition + ";");
            }

            return sb.ToString();
        }

        public List<string> GetExpandedCustomizations(string customizationString)
        {
            var customizations = new List<string>();
            if (string.IsNullOrWhiteSpace(customizationString))
            {
                return customizations;
            }

            // Empty entries from the trailing semicolon are dropped and repeats removed, so
            // "A;B;;A;" gives A and B.
            var customizationList = customizationString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Distinct();

            customizations.AddRange(customizationList);

            return customizations;
        }

        public bool IsOneLinerKey(int key)
        {
            // Key 0 is the One Liner entry in the year table.
            return key == 0;
        }
        #endregion

        #region Private Methods
        private ObservableCollection<StringHierarchyViewModel> GetDefinitionTree(IEnumerable<ReportNamesStruc> definitions)
        {
            // A single root node, labelled from resources with underscores shown as spaces, holds
            // every category node.
            var tree = new ObservableCollection<StringHierarchyViewModel>
            {
                new StringHierarchyViewModel
                {
                    Text = UIResources.ReportDefinitionsAllDefinitionsLabel.Replace("_", " "),
                    Children = new SortableObservableCollection<object>()
                }
            };

            // One category node per GroupLabel, in the order each label first appears; each
            // definition node gets its category node as Parent.
            foreach (var grouping in definitions.GroupBy(struc => struc.GroupLabel).Select(grouping => grouping))
            {
                var categoryNode = new StringHierarchyViewModel()
                {
                    Text = grouping.Key.Replace("_", " "),
                    Children = new SortableObservableCollection<object>()
                };

                foreach (ReportNamesStruc def in grouping)
                {
                    var node = new ReportDefinitionViewModel(def)
                    {
                        Parent = categoryNode
                    };
                    categoryNode.Children.Add(node);
                }

                tree[0].Children.Add(categoryNode);
            }

            return tree;
        }

        /// <summary>
        /// Key -1 stands for all years and 0 for one liner; every other key equals its numeric
        /// label.
        /// </summary>
        private Dictionary<int, string> CreateYearOptions()
        {
            return new Dictionary<int, string>
            {
                { -1, AllYearsString},
                { 0, OneLinerString},
                { 1, "1"},
                { 2, "2"},
                { 3, "3"},
                { 4, "4"},
                { 5, "5"},
                { 10, "10"},
                { 15, "15"},
                { 20, "20"},
                { 25, "25"},
                { 50, "50"},
                { 100, "100"}
            };
        }

        private Dictionary<int, string> CreateMonthOptions()
        {
            // Unlike the year table, here 0 is no monthly output and -1 is all monthly.
            return new Dictionary<int, string>
            {
                {0, NoMonthlyString},
                {-1, AllMonthlyString},
                {1, "1"},
                {2, "2"},
                {3, "3"},
                {4, "4"},
                {5, "5"},
                {10, "10"},
                {15, "15"},
                {20, "20"},
                {25, "25"},
                {50, "50"},
                {100, "100"}
            };
        }

        private int ParseOptionKeyFromValue(ICollection<KeyValuePair<int, string>> options, string value)
        {
            if (string.IsNullOrEmpty(value) || options == null || options.Count == 0)
            {
                return InvalidResultValue;
            }

            // Labels match case-insensitively; with no match FirstOrDefault gives a default pair
            // whose Value is null, which the next check catches.
            KeyValuePair<int, string> matchPair = options.FirstOrDefault(pair => value.ToLower().Equals(pair.Value.ToLower()));

            if (!string.IsNullOrWhiteSpace(matchPair.Value))
            {
                return matchPair.Key;
            }

            // A value not in the table is still accepted if it is numeric, so "7" gives 7 and
            // "abc" gives -2.
            if (!int.TryParse(value, out int key))
            {
                return InvalidResultValue;
            }

            return key;
        }

        private string ParseOptionValueFromKey(IDictionary<int, string> options, int key)
        {
            if (options == null || options.Count == 0 || key == InvalidResultValue)
            {
                return string.Empty;
            }
            // Known keys give their label, others their invariant-culture digits; for the year
            // table key 0 gives One Liner, 7 gives "7", and -2 gives an empty string.
            return options.ContainsKey(key) ? options[key] : key.ToString(CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
