/*
 * Presents a list of result messages in a resizable dialog backed by one shared instance.
 * ResultsList is filled either by parsing a results file or from items the caller supplies.
 * ResultsCollectionView filters that list through FilterResults and is refreshed whenever
 * FilterText changes. ShowResults then lets ShowResultsDialog choose what the user sees: nothing
 * for an empty list, a message box for one item, or a prompt that opens the full dialog. Opening
 * the dialog is queued through Dispatcher.BeginInvoke at Normal priority rather than run inline.
 */
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    public class ResultsListViewModel : DialogViewModel
    {
        // ResultsListViewModel is a singleton because only one instance will ever be needed
        private static ResultsListViewModel _instance;
        /// <summary>
        /// Text typed by the user to filter the list; null or whitespace shows every item.
        /// </summary>
        private string _filterText;

        public static ResultsListViewModel Instance
        {
            get { return _instance ?? (_instance = new ResultsListViewModel()); }
        }

        private ResultsListViewModel()
        {
            DialogTitle = "Results Report";
            CanResize = true;
            DefaultHeight = 540;
            DefaultWidth = 720;
            MinimumHeight = 240;
            MinimumWidth = 440;
            ResultsList = new ObservableCollection<ResultItem>();
            // The view wraps ResultsList itself, so items added there or cleared from it show up
            // in the view with the filter applied.
            ResultsCollectionView = new ListCollectionView(ResultsList) { Filter = FilterResults };
            InitializeCommands();
        }

        public ObservableCollection<ResultItem> ResultsList { get; private set; }
        public ListCollectionView ResultsCollectionView { get; set; }
        public ICommand CloseCommand { get; private set; }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // Skipping an unchanged value avoids a refresh, which would rerun FilterResults on
                // every item.
                if (_filterText == value)
                    return;
                _filterText = value;
                OnPropertyChanged("FilterText");
                ResultsCollectionView.Refresh();
            }
        }

        public string Title { get; private set; }

        public void ShowResults(string errorsFilePath, string title)
        {
            // Title is set before loading because a failed load logs its message with Title.
            Title = title;
            DialogTitle = Title + @" Results Report";
            LoadResultsList(errorsFilePath);
            ShowResultsDialog();
        }

        public void ShowResults(string title, List<ResultItem> resultItems, bool showResultsDialogOnly)
        {
            Title = title;
            DialogTitle = Title + @" Results Report";
            // Unlike the file overload, this one keeps the current filter in force.
            ResultsList.Clear();
            foreach (ResultItem item in resultItems)
            {
                ResultsList.Add(item);
            }

            ShowResultsDialog(showResultsDialogOnly);
        }

        /// <summary>
        /// Builds a warning that lists each duplicate on its own line, such as "Well A (12)". When
        /// ShowMessage returns true, the dialog opens with whatever ResultsList already holds,
        /// because this overload does not change the list.
        /// </summary>
        public void ShowResults(List<duplicateGrpCases> duplicates)
        {
            string message = "This group contains duplicate cases.";
            foreach (var dup in duplicates)
            {
                message += Environment.NewLine + dup.caseName + $" ({dup.caseId})";
            }
            // Show pop up
            if (DialogService.Instance.ShowMessage(message, @"Can't save type change", false, "Close", null,
                PrivaraMessageBoxModes.Warning, null))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Show results dialog
                    DialogService.Instance.Show(this, null, false);
                }), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// showResultsDialogOnly skips both message boxes and opens the dialog directly, but an
        /// empty list still shows nothing.
        /// </summary>
        private void ShowResultsDialog(bool showResultsDialogOnly = false)
        {
            if (ResultsList.Count == 0)
                return;

            if (showResultsDialogOnly)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Show results dialog
                    DialogService.Instance.Show(this, null, false);
                }), DispatcherPriority.Normal);
                return;
            }

            // A single item is shown as a message box instead of the dialog. Example: Detail "Rate
            // missing", CaseName "Well A" and CaseId "12" give "Rate missing", a new line, then
            // "Case 12: Well A"; with no CaseId the second line reads "Case: Well A".
            if (ResultsList.Count == 1)
            {
                string errorString;
                var resultItem = ResultsList.First();
                errorString = resultItem.Detail;
                if (!string.IsNullOrEmpty(resultItem.CaseName))
                {
                    string idNumber = string.IsNullOrEmpty(resultItem.CaseId) ? string.Empty : " " + resultItem.CaseId;
                    errorString += Environment.NewLine + "Case" + idNumber + ": " + resultItem.CaseName;
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Show pop up
                    DialogService.Instance.ShowMessage(errorString, 
                        Title + @" Error", 
                        false, 
                        null, 
                        null, 
                        PrivaraMessageBoxModes.Warning);
                }), DispatcherPriority.Normal);
                return;
            }

            // For two or more items, the prompt offers to open the report, and the dialog opens
            // only when ShowMessage returns true.
            string message = Title + " Results Contain Errors";
            string options = "Show " + Title + " Report";
            // Show pop up
            if (DialogService.Instance.ShowMessage(message, Title + @" Results", true, options, "Close",
                PrivaraMessageBoxModes.Warning, null))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Show results dialog
                    DialogService.Instance.Show(this, null, false);
                }), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Returns true when at least one item has a non-empty case id; this method and the one
        /// below are both false for an empty list.
        /// </summary>
        public bool ResultsContainCaseIds()
        {
            return ResultsList.Any(r => !string.IsNullOrEmpty(r.CaseId));
        }

        public bool ResultsContainCaseNames()
        {
            return ResultsList.Any(r => !string.IsNullOrEmpty(r.CaseName));
        }

        /// <summary>
        /// Matching ignores case for CaseName and Detail by lower-casing both sides. CaseId holds
        /// only digits or nothing, so it is compared as it is. Example: the filter "WELL" matches
        /// CaseName "Well A".
        /// </summary>
        private bool FilterResults(object item)
        {
            if (string.IsNullOrWhiteSpace(FilterText))
                return true;

            var record = item as ResultItem;
            if (record == null)
                return false;

            string filter = FilterText.ToLower();
            if (!string.IsNullOrEmpty(record.CaseId) && record.CaseId.Contains(filter))
                return true;
            if (!string.IsNullOrEmpty(record.CaseName) && record.CaseName.ToLower().Contains(filter))
                return true;
            if (!string.IsNullOrEmpty(record.Detail) && record.Detail.ToLower().Contains(filter))
                return true;

            return false;
        }

        /// <summary>
        /// Clearing the filter first means a new file is never shown through a leftover filter;
        /// ClearFilter assigns FilterText, which refreshes the view. A missing or unnamed file
        /// leaves the list empty.
        /// </summary>
        private void LoadResultsList(string resultsFile)
        {
            ResultsList.Clear();
            ClearFilter();
            if (string.IsNullOrEmpty(resultsFile) || !File.Exists(resultsFile))
                return;

            try
            {
                string[] text = File.ReadAllLines(resultsFile);
                string resultItem = string.Empty;
                foreach (string errorLine in text)
                {
                    // Skip duplicates that can come from multiple threads logging at the same time
                    if (string.IsNullOrEmpty(errorLine) || errorLine.Equals(resultItem))
                        continue;

                    // resultItem keeps the last non-empty line, and only repeats of that line are
                    // skipped; a blank line between two identical lines does not stop the second
                    // one being dropped.
                    resultItem = errorLine;

                    int id = 0;
                    bool idIsNumeric = false;
                    string parsedResultItem = errorLine.Trim();
                    // A leading integer before the first space becomes the case id and is cut off.
                    // Example: "42 Well A   Rate missing" gives id 42 and leaves "Well A   Rate
                    // missing". If the first word is not a number, the whole line is kept and no
                    // id is used.
                    int firstspace = parsedResultItem.IndexOf(' ');
                    if (firstspace > 0)
                    {
                        idIsNumeric = int.TryParse(parsedResultItem.Substring(0, firstspace), out id);
                        if (idIsNumeric)
                            parsedResultItem = parsedResultItem.Substring(firstspace + 1);
                    }

                    // Fields are separated by runs of three spaces. One field is a detail with no
                    // case, and any id is dropped. Two or more fields give the case name and then
                    // the detail, and further fields are ignored, so the example above gives case
                    // "Well A" and detail "Rate missing".
                    var lines = parsedResultItem.Split(new[] { "   " }, StringSplitOptions.RemoveEmptyEntries);
                    if (lines.Length == 1 && !string.IsNullOrWhiteSpace(lines[0]))
                    {
                        ResultsList.Add(new ResultItem(lines[0].Trim()));
                    }
                    else if (lines.Length > 1)
                    {
                        string caseName = lines[0].Trim();
                        string detail = lines[1].Trim();

                        // A line whose detail is empty after trimming adds nothing.
                        if (!string.IsNullOrEmpty(detail))
                        {
                            if (detail.Contains(@"General Info."))
                            {
                                detail = detail.Replace(@"General Info.", @"General Info");
                            }

                            ResultsList.Add(new ResultItem(detail, caseName, idIsNumeric ? id : null));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read or parse failure empties the list, so no partial result is shown, and
                // the error is then logged.
                ResultsList.Clear();
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, @"Loading " + Title + @" Results",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        protected void InitializeCommands()
        {
            CloseCommand = new DelegateCommand(CloseExecute);
        }

        private void CloseExecute()
        {
            // Closes the dialog opened for this instance through DialogService.
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private void ClearFilter()
        {
            FilterText = string.Empty;
        }

        public class ResultItem
        {
            /// <summary>
            /// A missing case name becomes an empty string. An id becomes CaseId text only when it
            /// is above zero, so an id of 0 or less leaves CaseId empty, which the filter and the
            /// single-item message treat as having no id.
            /// </summary>
            public ResultItem(string detail, string caseName = null, int? id = null)
            {
                Detail = detail;
                CaseName = string.IsNullOrEmpty(caseName) ? string.Empty : caseName;
                CaseId = id != null && id > 0 ? id.ToString() : string.Empty;
            }

            public string CaseId { get; private set; }
            public string CaseName { get; private set; }
            public string Detail { get; private set; }
        }
    }
}
