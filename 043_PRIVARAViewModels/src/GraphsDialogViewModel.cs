/*
 * Drives the dialog that adds a graph, optionally into a numbered slot, in one of two modes chosen
 * from the main window: picking a graph template, with two unsaved defaults ahead of the stored
 * ones, or picking a product for a normalized-curve graph. Choosing a template or product proposes
 * a label made unique against existing graphs and, in template mode, a graph type. The Apply
 * command's can-execute check and the IDataErrorInfo indexer apply the same name rules. Apply
 * hands the choice to the main window's graph loader and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources.Properties;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.ViewModels
{
    public class GraphsDialogViewModel : DialogViewModel, IDataErrorInfo
    {
        #region Constructor

        public GraphsDialogViewModel(int slotNumber = -1)
        {
            // If the main window doesn't implement IGraphLoader, the flag stays false and template
            // mode is used.
            var graphLoader = System.Windows.Application.Current.MainWindow as IGraphLoader;
            if (graphLoader != null)
                _showNormalizedCurveGraphOptions = graphLoader.InNormalizedCurveGraphsMode();

            GraphTemplatesList = new ObservableCollection<GraphTemplateCl>();
            // Both list flags come from the same field, so exactly one of template mode and
            // product mode is on.
            ShowGraphTemplatesList = !_showNormalizedCurveGraphOptions;

            ProductsList = new ObservableCollection<RibbonProduct>();
            ShowGraphProductsList = _showNormalizedCurveGraphOptions;

            DialogTitle = UIResources.GraphsDialogTitle;
            // The slot is shown one-based, so slot 0 displays as "Slot 1"; a negative slot means
            // no slot and an empty right title.
            if (slotNumber >= 0)
                DialogRightTitle = string.Format("Slot {0}", slotNumber + 1);
            else
                DialogRightTitle = string.Empty;
            _slotNumber = slotNumber;

            CanResize = true;

            DefaultHeight = 161;
            MinimumHeight = 161;
            DefaultWidth = 400;
            MinimumWidth = 380;
            // The commands are created before any selection can change, because the
            // GraphTemplateSelected and SelectedProductIndex setters call
            // ApplyCommand.RaiseCanExecuteChanged.
            InitializeCommands();

            if (ShowGraphTemplatesList)
            {
                ListLabel = UIResources.GraphAddNewDialogLabel;

                var graphTemplateList = GraphTemplateClass.GraphTemplateClassInstance.getAll();

                ProdDates prodDates;
                // If the case's production dates can't be read, the error is logged and the
                // constructor returns here, leaving the template list empty and
                // GraphTypesCollection unset.
                if (!CaseEco.Instance.GetProdDates(CurrentCaseCl.Instance.CaseId, CurrentUserClass.Instance.ScenarioId, 0,
                    CurrentCaseCl.Instance.MajorPhase, false, out prodDates))
                {
                    LogCl.Instance.DbgError(LogSubsysEnum.Graphics, "GraphTemplateCl.IsEnabled",
                        CaseEco.Instance.LastError);
                    return;
                }
                // History graphs are enabled only when the earliest history date is later than the
                // user's default date.
                var enableHistoryGraph = prodDates.minHistDate > CurrentUser.DefaultDate;
                List<GraphTemplateStruc> newWorkItems;
                // The two built-in new graphs go in first, so in template mode indexes 0 and 1
                // hold the unsaved Rate Time and Rate Cum defaults, followed by the stored
                // templates in loaded order.
                if (CreateNewDefaultGraphs(ref graphTemplateList, out newWorkItems))
                {
                    foreach (
                        var graphWorkItem in
                            newWorkItems)
                    {
                        var vm = new GraphTemplateCl(graphWorkItem, enableHistoryGraph);
                        GraphTemplatesList.Add(vm);
                    }
                }

                foreach (
                    var graphWorkItem in
                        graphTemplateList)
                {
                    var vm = new GraphTemplateCl(graphWorkItem, enableHistoryGraph);
                    GraphTemplatesList.Add(vm);
                }
            }
            else if (ShowGraphProductsList)
            {
                var products = CurrentCaseClass.CurrentCaseClassInstance.RibbonProductsList;
                if (products != null)
                {
                    if (_showNormalizedCurveGraphOptions)
                    {
                        ListLabel = "Normalized Product";
                        // Add all mdc or mbc products to the available products list.
                        foreach (var prod in products)
                        {
                            // Products with id 4 are never offered, whatever their type.
                            if (prod.ProductId == 4)
                                continue;

                            // Normalized mode offers only Non_Gas and Pseudo products.
                            if (prod.TypeOf == Product_TypesEnum.Non_Gas 
                                || prod.TypeOf == Product_TypesEnum.Pseudo)
                            {
                                ProductsList.Add(prod);
                            }
                        }
                    }
                    else
                    {
                        ListLabel = "Product";
                        foreach (var prod in products)
                        {
                            if (prod.ProductId == 4)
                                continue;

                            if (prod.TypeOf == Product_TypesEnum.Non_Gas 
                                || prod.TypeOf == Product_TypesEnum.Pseudo
                                ||
                                prod.TypeOf == Product_TypesEnum.Gas)
                            {
                                ProductsList.Add(prod);
                            }
                        }
                    }
                }
            }

            GraphTypesCollection = new List<string>() { "Rate Time", "Rate Cum" };
            GraphTypeIndex = -1;
        }

        /// <summary>
        /// Builds the two unsaved default templates, each with GraphTemplateId -1, which the
        /// selection setter reads as a new graph, and an empty start/end list. Pass 0 makes a
        /// rate-time graph with a months-offset X axis; pass 1 makes a rate-cum graph whose X
        /// product is the case's major phase id. The method always returns true.
        /// </summary>
        private bool CreateNewDefaultGraphs(ref phdBaseListCl<GraphTemplateStruc> dalTemplateList, out List<GraphTemplateStruc> graphTemplateStrucs)
        {
            graphTemplateStrucs = new List<GraphTemplateStruc>();

            #region Rate Time

            var graphTemplateWorkItem = new GraphTemplateStruc();

            for (var i = 0; i < 2; i++)
            {
                graphTemplateWorkItem = new GraphTemplateStruc();
                graphTemplateWorkItem.GraphTemplateId = -1;
                graphTemplateWorkItem.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
                var tempStartEndStruc = new GraphStartEndStruc();
                if (i == 0)
                {
                    graphTemplateWorkItem.RTAxisStyle = RTXAxisStyleEnum.MonthsOfs;
                    graphTemplateWorkItem.GraphStyle = (int)GraphStyleEnum.rateTime;

                    graphTemplateWorkItem.GraphLabel = "New Rate Time";
                    graphTemplateWorkItem.Label = "New Rate Time";
                }
                else
                {
                    graphTemplateWorkItem.XProd = CurrentCaseCl.Instance.ModelPhaseConfig.MajorPhaseId;
                    graphTemplateWorkItem.GraphStyle = (int)GraphStyleEnum.rateCum;

                    graphTemplateWorkItem.GraphLabel = "New Rate Cum";
                    graphTemplateWorkItem.Label = "New Rate Cum";
                }
                graphTemplateStrucs.Add(graphTemplateWorkItem);
            }
            #endregion Rate Time
            return true;
        }
        #endregion Constructor

        #region Properties



        public String NewGraphLabel
        {
            get { return _newGraphLabel; }
            set
            {
                _newGraphLabel = value;
                OnPropertyChanged(nameof(NewGraphLabel));
            }
        }

        public bool CanEditGraphLabel
        {
            get
            {
                if (ShowGraphTemplatesList)
                {
                    return GraphTemplateSelected >= 0;
                }
                return ShowGraphProductsList && SelectedProductIndex >= 0;
            }
        }

        /// <summary>
        /// Half opacity dims the label box while nothing is picked in the active mode and the label
        /// can't be edited.
        /// </summary>
        public double NewGraphLabelTextboxOpacity
        {
            get
            {
                if (!CanEditGraphLabel)
                    return .5d;

                return 1;
            }
        }

        /// <summary>
        /// The prompt shows in template mode until a template is chosen, that is, while the index
        /// is below 0.
        /// </summary>
        public bool ShowGraphTemplatePrompt
        {
            get
            {
                return ShowGraphTemplatesList && GraphTemplateSelected < 0;
            }
        }

        public ObservableCollection<GraphTemplateCl> GraphTemplatesList { get; set; }

    #endregion Properties
        #region Commands

        #endregion Commands


        #region Graph Type
        //This List is used to show full names in the List Template
        public List<string> GraphTypesCollection { get; private set; }

        /// <summary>
        /// SelectedGraphType is also raised because it is computed from this index; -1 means no
        /// type is chosen.
        /// </summary>
        public int GraphTypeIndex
        {
            get { return _graphTypeSelected; }
            set
            {
                _graphTypeSelected = value;
                OnPropertyChanged(nameof(GraphTypeIndex));
                OnPropertyChanged(nameof(SelectedGraphType));
            }
        }

        public Visibility GraphTypeLabelVisibility
        {
            get { return _graphTypeLabelVisibility; }
            set
            {
                _graphTypeLabelVisibility = value;
                OnPropertyChanged(nameof(GraphTypeLabelVisibility));
            }
        }

        /// <summary>
        /// Reading this also sets GraphTypeLabelVisibility: index 0 gives "Rate Time" and index 1
        /// gives "Rate Cum", both with a visible label, while -1 or any other out-of-range index
        /// gives an empty string and a collapsed label.
        /// </summary>
        public string SelectedGraphType
        {
            get
            {
                if (GraphTypeIndex >= 0 && GraphTypeIndex < GraphTypesCollection.Count)
                {
                    GraphTypeLabelVisibility = Visibility.Visible;
                    return GraphTypesCollection[GraphTypeIndex];
                }
                GraphTypeLabelVisibility = Visibility.Collapsed;
                return string.Empty;
            }
        }
        #endregion Graph Type

        #region Graph Template
        public int GraphTemplateSelected
        {
            get { return _graphTemplateSelected; }
            // Every property computed from the selection is notified and Apply is re-evaluated
            // before the template's details are loaded.
            set
            {
                _graphTemplateSelected = value;
                OnPropertyChanged(nameof(GraphTemplateSelected));
                OnPropertyChanged(nameof(CanEditGraphLabel));
                OnPropertyChanged(nameof(NewGraphLabelTextboxOpacity));
                OnPropertyChanged(nameof(ShowGraphTemplatePrompt));
                ApplyCommand.RaiseCanExecuteChanged();
                // An out-of-range index, such as -1 after clearing, only sends notifications and
                // keeps the previous label and type. IsNewGraph must be set before
                // CheckForUniqueName, which reads it to decide whether template names must also be
                // unique.
                if (value >= 0 && value < GraphTemplatesList.Count)
                {
                    var item = GraphTemplatesList[value];
                    IsNewGraph = (item.WorkItem.GraphTemplateId == -1);
                    NewGraphLabel = CheckForUniqueName(item.GraphLabel);
                    // Any style other than rate-time maps to index 1, Rate Cum.
                    GraphTypeIndex = item.GraphStyle == (int)GraphStyleEnum.rateTime ? 0 : 1;
                }
            }
        }
        #endregion Graph Template

        #region New Graphs
        private string _newGraphLabel;
        private readonly int _slotNumber;
        private int _graphTemplateSelected = -1;
        private int _selectedProductIndex = -1;
        private Visibility _graphTypeLabelVisibility;
        private readonly bool _showNormalizedCurveGraphOptions;
        private int _graphTypeSelected;

        #endregion New Graphs
        #region Properties
        /// <summary>
        /// This field is static, so its value is shared by every instance of this dialog and
        /// carries over to the next one opened.
        /// </summary>
        private static bool _isNewGraph;
        public bool IsNewGraph
        {
            get => _isNewGraph;
            set
            {
                if (_isNewGraph != value)
                {
                    _isNewGraph = value;
                    OnPropertyChanged(nameof(IsNewGraph));

                }
            }
        }
        private bool _saveNewGraphAsTemplateIsChecked;
        public bool SaveNewGraphAsTemplateIsChecked
        {
            get { return _saveNewGraphAsTemplateIsChecked; }
            set
            {
                if (_saveNewGraphAsTemplateIsChecked != value)
                {
                    _saveNewGraphAsTemplateIsChecked = value;
                }

                // Re-raising NewGraphLabel makes the binding query this[NewGraphLabel] again, so
                // the template-name clash check runs after the box is checked.
                if (_saveNewGraphAsTemplateIsChecked)
                    OnPropertyChanged(nameof(NewGraphLabel));
            }
        }
        #endregion Properties
        #region Methods

        /// <summary>
        /// First makes the name unique among existing graphs. When the graph is new and will be
        /// saved as a template, the method keeps raising the trailing number from GetNameNumber
        /// until no template label matches. It then checks the graphs again, because the bumped
        /// name could now clash with one. Example: if the name splits into a base and 2 and a
        /// template already has that name, the next candidates are "base 3", "base 4" and so on.
        /// </summary>
        private string CheckForUniqueName(string graphName)
        {
            graphName = ValidateGraphName(graphName, -999);
            if (SaveNewGraphAsTemplateIsChecked && IsNewGraph)
            {
                var (nameStr, num) = graphName.GetNameNumber();

                while (GraphTemplatesList.Any(t => t.GraphLabel.Trim() == graphName))
                    graphName = string.Format("{0} {1}", nameStr, ++num);
            }

            graphName = ValidateGraphName(graphName, -999);
            return graphName;
        }

        /// <summary>
        /// Returns the trimmed name when the graph with graphId already has it, so a graph can keep
        /// its own name. Otherwise the method appends increasing numbers to the base until no
        /// trimmed graph label matches. With the default id -999, the first branch applies only if
        /// some graph carries that id.
        /// </summary>
        public static string ValidateGraphName(string graphName, int graphId = -999 )
        {
            var (nameStr, num) = graphName.SafeTrim().GetNameNumber();
            if (CurrentGraphClass.CurrentGraphClassInstance.GraphList.FirstOrDefault(g => g.GraphId == graphId).Label.SafeTrim() == graphName.SafeTrim())
            {
                return graphName.SafeTrim();
            }
            else
            {
                while (CurrentGraphClass.CurrentGraphClassInstance.GraphList.Any(g => g.Label.Trim() == graphName))
                    graphName = string.Format("{0} {1}", nameStr, ++num);

                return graphName;
            }
        }
        
        #endregion Methods

        #region Product List
        private string _listLabel;
        private bool _showGraphTemplatesList;
        private bool _showGraphProductsList;
        #region Properties
        public string ListLabel
        {
            get { return _listLabel; }
            set
            {
                _listLabel = value;
                OnPropertyChanged(nameof(ListLabel));
            }
        }

        public bool ShowGraphTemplatesList
        {
            get { return _showGraphTemplatesList; }
            set
            {
                _showGraphTemplatesList = value;
                OnPropertyChanged(nameof(ShowGraphTemplatesList));
            }
        }

        public bool ShowGraphProductsList
        {
            get { return _showGraphProductsList; }
            set
            {
                _showGraphProductsList = value;
                OnPropertyChanged(nameof(ShowGraphProductsList));
            }
        }
        public bool ShowGraphProductPrompt
        {
            get
            {
                return ShowGraphProductsList && SelectedProductIndex < 0;
            }
        }
        public ObservableCollection<RibbonProduct> ProductsList { get; }

        public int SelectedProductIndex
        {
            get { return _selectedProductIndex; }
            set
            {
                _selectedProductIndex = value;
                OnPropertyChanged(nameof(SelectedProductIndex));

                OnPropertyChanged(nameof(CanEditGraphLabel));
                OnPropertyChanged(nameof(NewGraphLabelTextboxOpacity));
                OnPropertyChanged(nameof(ShowGraphProductPrompt));
                ApplyCommand.RaiseCanExecuteChanged();

                // A product graph is labelled "Normalized " plus the product label, made unique.
                // The type is reset to -1 because ApplyCanExecute checks the type only in template
                // mode.
                if (value >= 0 && value < ProductsList.Count)
                {
                    var item = ProductsList[value];
                    const string str = "Normalized ";
                    NewGraphLabel = CheckForUniqueName(str + item.Label);
                    GraphTypeIndex = -1;
                }
            }
        }
        #endregion Properties
        #endregion Product List
        #region Dialog Buttons
        public DelegateCommand ApplyCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Both branches index the lists directly, relying on ApplyCanExecute having required a
        /// selection in the active mode.
        /// </summary>
        private void ApplyExecute()
        {
            var graphLoader = System.Windows.Application.Current.MainWindow as IGraphLoader;
            if (graphLoader != null)
            {
                try
                {
                    if (_showNormalizedCurveGraphOptions)
                    {
                        var prodId = ProductsList[SelectedProductIndex].ProductId;
                        graphLoader.NewNormalizedCurveGraph(NewGraphLabel, prodId, _slotNumber);
                    }
                    else
                    {
                        // Type index 0 maps to rate-time, and every other value maps to rate-cum.
                        var graphType = GraphTypeIndex == 0 ? GraphStyleEnum.rateTime : GraphStyleEnum.rateCum;
                        var graphTemplate = GraphTemplatesList[GraphTemplateSelected].WorkItem;
                        graphLoader.NewTemplatedGraph(graphType, graphTemplate.GraphTemplateId, NewGraphLabel, _slotNumber, SaveNewGraphAsTemplateIsChecked);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and shown as a warning, but the dialog still closes with
                    // Yes, as it also does when the main window isn't an IGraphLoader.
                    LogCl.Instance.LogMsg(LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0, "GraphDialogViewManager", -1, ex);
                    DialogService.Instance.ShowMessage("There was an error saving the new graph.", "Error", false, null, null, PrivaraMessageBoxModes.Warning, null);
                }
            }

            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private bool ApplyCanExecute()
        {
            // Checks run in this order: a current graph object must exist, and the label must be
            // non-blank and unlike every graph label. When a new graph is being saved as a
            // template, no template may share the trimmed label. After that, template mode needs a
            // type and a template, and product mode needs a product. The indexer reports the same
            // name rules as messages.
            if (CurrentGraphClass.CurrentGraphClassInstance == null || String.IsNullOrWhiteSpace(NewGraphLabel) || CurrentGraphClass.CurrentGraphClassInstance.GraphList.Any(g => g.Label == NewGraphLabel.Trim()))
                return false;

            if (SaveNewGraphAsTemplateIsChecked && IsNewGraph && GraphTemplatesList.Any(t => t.GraphLabel.Trim() == NewGraphLabel.Trim()))
                return false;

            if (ShowGraphTemplatesList)
            {
                if (GraphTypeIndex < 0)
                    return false;

                return (GraphTemplateSelected >= 0);
            }

            return ShowGraphProductsList && SelectedProductIndex >= 0;
        }

        private void CancelExecute()
        {
            DialogResult = PrivaraDialogResults.Cancel;

            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private void InitializeCommands()
        {
            ApplyCommand = new DelegateCommand(ApplyExecute, ApplyCanExecute);
            CancelCommand = new DelegateCommand(CancelExecute);
        }

        #endregion Dialog Buttons

        #region Data Validation
        
        /// <summary>
        /// Holds at most one message per property name; 20 is only the initial capacity.
        /// </summary>
        private Dictionary<string, string> UIErrorList = new Dictionary<string, string>(20);

        public int GetErrorCount()
        {
            return (UIErrorList.Count);
        }

        public bool HasError(ref String columnName)
        {
            if (UIErrorList.ContainsKey(columnName))
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }

        private void RemoveError(ref String columnName)
        {
            if (UIErrorList.ContainsKey(columnName))
            {
                UIErrorList.Remove(columnName);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present, so the old entry must be removed first,
        /// as the indexer does.
        /// </summary>
        private void AddError(ref String columnName, ref String errorstr)
        {
            UIErrorList.Add(columnName, errorstr);
        }


        public string Error
        {
            // Always empty, so no object-level error is reported and errors exist only per
            // property.
            get { return String.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                string validationMessage = null;

                // Clearing the previous entry first keeps AddError from throwing and drops a stale
                // error once the label becomes valid.
                RemoveError(ref columnName);

                // Only NewGraphLabel is validated, and only while it is editable; any other name
                // returns null, meaning no error. The checks run in order, so an empty name
                // reports only the empty-name message.
                if (columnName == nameof(NewGraphLabel) && CanEditGraphLabel)
                {
                    if (String.IsNullOrWhiteSpace(NewGraphLabel))
                    {
                        validationMessage = "The graph name cannot be empty";
                        AddError(ref columnName, ref validationMessage);
                    }
                    else if (CurrentGraphClass.CurrentGraphClassInstance.GraphList.Any(g => g.Label == NewGraphLabel.Trim()))
                    {
                        validationMessage = "The graph name is already in use. Please select a new name.";
                        AddError(ref columnName, ref validationMessage);
                    }
                    else if (SaveNewGraphAsTemplateIsChecked && IsNewGraph && GraphTemplatesList.Any(t => t.GraphLabel.Trim() == NewGraphLabel.Trim()))
                    {
                        validationMessage = "A template with this name is already in use. Please select a new name.";
                        AddError(ref columnName, ref validationMessage);
                    }
                }

                return validationMessage;

            }
        }
        #endregion
    }
}
