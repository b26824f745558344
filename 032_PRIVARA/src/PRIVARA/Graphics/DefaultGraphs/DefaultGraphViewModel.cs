/*
 * Wraps one stored graph record for a default-graphs list, keeping an edited name and slot number
 * apart from the record's Label and GraphOrder. Renames go through a callback supplied by the
 * owner, and its return value becomes the stored name. The change checks compare the edits with
 * the record. GetUpdatedGraphStruc copies the edits into the record it returns when any of them
 * differ.
 */
using System;
using PRIVARA.ViewModels;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.Graphics.DefaultGraphs
{
    public class DefaultGraphViewModel : NotifiableDataViewModel
    {
        private GraphStruc _workItem;
        private string _graphName = string.Empty;
        private int _slotNumber = -1;


        /// <summary>
        /// The callback receives this item and the requested name, and returns the name to keep.
        /// </summary>
        public DefaultGraphViewModel(GraphStruc workItem, Func<DefaultGraphViewModel, String, String> renameGraphAction)
        {
            _workItem = workItem;
            RenameGraph = renameGraphAction;

            _graphName = GetOriginalGraphLabel();
            _slotNumber = _workItem.GraphOrder;

        }

        public GraphStruc WorkItem
        {
            get { return _workItem; }
            // Assigning a new record drops any pending name or slot edit and reads both again from
            // that record.
            set
            {
                _workItem = value;
                _graphName = GetOriginalGraphLabel();
                _slotNumber = _workItem.GraphOrder;
                OnPropertyChanged("GraphName");
                OnPropertyChanged("SlotNumber");
                OnPropertyChanged("SlotNumberString");
                OnPropertyChanged("GraphType");
            }
        }

        public string GraphName
        {
            get => _graphName;
            set
            {
                // The callback's result is what gets stored, so the owner can adjust or refuse a
                // rename by returning a different name.
                _graphName = RenameGraph(this, value);    
                OnPropertyChanged();
            }
        }

        public int SlotNumber
        {
            get => _slotNumber;
            set
            {
                _slotNumber = value;
                OnPropertyChanged();
                RaisePropertyChanged("SlotNumberString");
            }
        }

        /// <summary>
        /// Slots are zero-based but shown one-based after a space: slot 0 reads " 1", and a
        /// negative slot shows nothing.
        /// </summary>
        public string SlotNumberString
        {
            get
            {
                if (SlotNumber < 0)
                    return string.Empty;
                return string.Format(" {0}", SlotNumber + 1);
            }
        }

        /// <summary>
        /// Any style other than the three listed maps to an empty string.
        /// </summary>
        public string GraphType => GetGraphStyleName((GraphStyleEnum)WorkItem.GraphStyle);

        private Func<DefaultGraphViewModel, String, String> RenameGraph { get; }

        /// <summary>
        /// Translate graph style to displayable string
        /// </summary>
        /// <param name="graphStyle"></param>
        /// <returns></returns>
        private static string GetGraphStyleName(GraphStyleEnum graphStyle)
        {
            switch (graphStyle)
            {
                case GraphStyleEnum.rateTime:
                    return "Rate Time";
                case GraphStyleEnum.rateCum:
                    return "Rate Cum";
                case GraphStyleEnum.spaghettiPlot:
                    return "Normalized Curve";
                default:
                    return string.Empty;
            }
        }

        public string GetOriginalGraphLabel()
        {
            if (string.IsNullOrWhiteSpace(_workItem.Label))
                return string.Empty;
            return _workItem.Label.Trim();
        }

        /// <summary>
        /// Blank or whitespace-only names count as empty, so NameHasChanged treats "  " and "" as
        /// the same name.
        /// </summary>
        public string GetCurrentGraphLabel()
        {
            if (string.IsNullOrWhiteSpace(GraphName))
                return string.Empty;
            return GraphName.Trim();
        }

        /// <summary>
        /// Check if graph position has been changed.
        /// </summary>
        /// <returns></returns>
        public bool SlotNumberIsChanged()
        {
            return _slotNumber != _workItem.GraphOrder;
        }

        /// <summary>
        /// Check if graph name has been changed.
        /// </summary>
        /// <returns></returns>
        public bool NameHasChanged()
        {
            var oldName = GetOriginalGraphLabel();
            return GetCurrentGraphLabel() != oldName;
        }

        /// <summary>
        /// Get structure updated with changed data.
        /// </summary>
        /// <returns></returns>
        public GraphStruc GetUpdatedGraphStruc(bool validateStruct = false)
        {
            //To prevent database save error
            if (SlotNumberIsChanged()
                || NameHasChanged()
                || (validateStruct && WorkItem.GraphStartEndList == null)
            )
            {
                // The record gets the edited order and the trimmed name. When validation is
                // requested, a missing GraphStartEndList alone is enough to reach this branch, and
                // in every case a missing list is replaced with an empty one.
                GraphStruc returnStruc = WorkItem;
                returnStruc.GraphOrder = _slotNumber;
                returnStruc.Label = GetCurrentGraphLabel();
                //Ensure that a graph struc has a non-null GraphStartEndList, if required.

                if (returnStruc.GraphStartEndList == null)
                {
                    returnStruc.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
                }
                return returnStruc;
            }

            // When nothing has changed, the record is returned as stored.
            return WorkItem;
        }

        public bool IsMatch(string graphName)
        {
            // Matching ignores case and uses the invariant culture; an empty argument or an empty
            // current name never matches.
            return !string.IsNullOrEmpty(graphName) && !string.IsNullOrEmpty(GraphName) && GraphName.Equals(graphName, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
