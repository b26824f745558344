/*
 * Builds the read-only text for a formula-box segment editor, choosing a message from resources or
 * a product formula instead of offering editable values. The constructor, or a later call to the
 * public InitializeSegmentData, stores the segment and fills FormulaBoxText. It fills the text
 * from a product view model: first the segment's graph product, then the forecast editor's
 * selected product. Every assignment to FormulaBoxText raises binding notifications and asks the
 * shared ForecastEditorViewModel.Instance to refresh its selected segment index and both autofit
 * commands. Most other editor members do nothing or return fixed values.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

#endregion

namespace PRIVARA.Graphics.Projections
{
    public class FormulaSegmentEditorViewModel : NotifiableDataViewModel, ISegmentEditor
    {
        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the FormulaSegmentEditorViewModel class.
        /// </summary>
        public FormulaSegmentEditorViewModel(SegmentViewModel segment)
        {
            InitializeSegmentData(segment);
        }

        public void InitializeSegmentData(SegmentViewModel segment)
        {
            // On re-initialization the previous text and segment are cleared first, and
            // IsInitialized stays false while the new text is built.
            if (IsInitialized)
            {
                ClearSegmentData();
            }

            IsInitialized = false;
            Segment = segment;
            InitializeSegmentData();
            IsInitialized = true;
        }

        public void ClearSegmentData()
        {            
            // Assigning through the property rather than the field also raises the notifications
            // and forecast editor refreshes in its setter.
            FormulaBoxText = string.Empty;
            Segment = null;
        }

        #endregion        

        #region Properties

        public SegmentViewModel Segment { get; private set; }
        public ProjectionSegmentEditorType EditorType { get { return ProjectionSegmentEditorType.FormulaBox; } }        

        public bool IsInitialized { get; private set; }

        public bool UpdatingSegment { get; set; }

        public Func<object, ValueEditor, bool> ValidateQiHandler { get; private set; }

        public Func<object, ValueEditor, bool> ValidateQfHandler { get; private set; }

        public bool HasChanges { get { return false; } }

        public ProjectionBasisEnum ProjectionBasis { get { return ProjectionBasisEnum.None; } }        

        #endregion

        #region Methods

        public void UpdateScaledValues()
        {

        }

        public void SaveChanges(string propertyName = null, bool recalculate = true)
        {
            
        }
       
        public void SyncLinkDateWithDal()
        {
            
        }

        public void OnEurFlagChanged()
        {

        }

        public void OnGraphModified()
        {
            
        }

        public List<int> PasteValues(List<string[]> data, int? startIndex)
        {
            return null;            
        }

        public void UpdateLinkedDate()
        {

        }

        #endregion

        #region Disabled Members

        public bool FormulaBoxIsEnabled
        {
            // True in every graph mode except Walk; the mode is read from GraphManager each time,
            // but bindings are only told to re-read it when FormulaBoxText is set.
            get { return GraphManager.GraphMode != GraphModeEnum.Walk; }
        }

        private string _formulaBoxText;
        public string FormulaBoxText 
        {
            get { return _formulaBoxText; }
            set
            {
                // The field is stored before notifying, so bindings and the forecast editor see
                // the new text when they react.
                _formulaBoxText = value;
                OnPropertyChanged("FormulaBoxText");
                OnPropertyChanged("FormulaBoxIsEnabled");
                ForecastEditorViewModel.Instance.RaiseSelectedSegmentIndexChanged();
                ForecastEditorViewModel.Instance.AutofitCommand.RaiseCanExecuteChanged();
                ForecastEditorViewModel.Instance.MultiPointAutofitCommand.RaiseCanExecuteChanged();
            } 
        }

        /// <summary>
        /// Resets the text, then picks a product: a segment on the graph wins, otherwise the
        /// selected product is used only if it is a GraphProductViewModel, and any other forecast
        /// product falls to the final branch.
        /// </summary>
        private void InitializeSegmentData()
        {
            FormulaBoxText = string.Empty;
            
            GraphProductViewModel vm = null;

            if (Segment != null && Segment.IsSegmentOnGraph)
            {
                vm = Segment.GraphProduct; // use the segment instead of SelectedProduct
            }
            else if (ForecastEditorViewModel.Instance.SelectedProduct is GraphProductViewModel)
            {
                vm = (GraphProductViewModel)ForecastEditorViewModel.Instance.SelectedProduct;
            }            
            
            if (vm != null)
            {            
                // Normalized, non-base and cumulative products each get a fixed message plus the
                // label and return without a formula lookup; checks run in this order, so a
                // normalized cumulative product shows the normalized message.
                if (vm.IsNormalized)
                {
                    FormulaBoxText = string.Format("{0} {1}", Properties.Resources.NonMoveableNormalized, vm.Label);
                    return;
                }

                if (vm.IsNonBaseProduct)
                {
                    FormulaBoxText = string.Format("{0} {1}", Properties.Resources.NonMoveable, vm.Label);
                    return;
                }
                
                if (vm.ProductDataType == GraphProdTypeEnum.Cum)
                {
                    //this is a cumulative so project like this
                    FormulaBoxText = string.Format("{0}{1}.", Properties.Resources.NonMoveableCum, vm.Label);                    
                    return;
                }                
            
                string formula = string.Empty;  

                // A false return and an exception are treated alike: the formula becomes empty and
                // only the header text is shown.
                try
                {
                    bool retVal;
                    var caseEco = GraphManager.CaseEcoInstance;
                    // BOE builds its formula locally from the oil equivalence list instead of
                    // asking the case eco instance.
                    if (vm.ProductId == (int) ProductIdEnum.BOE)
                    {
                        retVal = GetBOEFormulaText(ref formula);
                    }
                    else
                    {
                        retVal = caseEco.GetFormula(vm.CaseId, vm.ScenarioId, vm.ProductId, out formula);
                    }
                    
                    if (!retVal)
                    {
                        formula = string.Empty;
                    }
                }
                catch
                {
                    formula = string.Empty;
                }

                // Header first; a non-empty formula follows after a blank line, so header H and
                // formula F give H, newline, newline, F.
                FormulaBoxText = Properties.Resources.NonMoveableFormula;

                if (!string.IsNullOrEmpty(formula))
                {
                    FormulaBoxText =  FormulaBoxText + Environment.NewLine + Environment.NewLine + formula;
                }
            }
            else if (ForecastEditorViewModel.Instance.IsForecastProduct && ForecastEditorViewModel.Instance.SelectedProduct != null)
            {
                // Reached only when no graph product was found; cumulable scalar products get the
                // cumulative message and no formula.
                if (ForecastEditorViewModel.Instance.SelectedProduct.ProductType == Product_TypesEnum.Cumable_Scalar)
                {
                    //this is a cumulative so project like this
                    FormulaBoxText = string.Format("{0}{1}.", Properties.Resources.NonMoveableCum,
                        ForecastEditorViewModel.Instance.SelectedProduct.Label);
                    return;
                }

                // this selectedproduct is not a graphproduct or segment yet it is still a forecast product, get the formula 

                string formula = null;

                try
                {
                    bool retVal = false;

                    // Unlike the graph branch, this path uses the current user's case and scenario
                    // and checks for a missing eco instance and a case id above zero; if either
                    // check fails, retVal stays false and the formula is empty.
                    if (GraphManager.CaseEcoInstance != null)
                    {
                        var caseEco = GraphManager.CaseEcoInstance;
                        if (CurrentUserClass.Instance.CurrentCaseId > 0)
                        {
                            if (ForecastEditorViewModel.Instance.SelectedProduct.ProductId ==
                                (int) ProductIdEnum.BOE)
                            {
                                retVal = GetBOEFormulaText(ref formula);
                            }
                            else
                            {
                                retVal = caseEco.GetFormula(CurrentUserClass.Instance.CurrentCaseId,
                                    CurrentUserClass.Instance.ScenarioId, ForecastEditorViewModel.Instance.SelectedProduct.ProductId,
                                    out formula);
                            }
                        }
                    }

                    if (!retVal)
                    {
                        formula = string.Empty;
                    }
                }
                catch
                {
                    formula = string.Empty;
                }

                FormulaBoxText = Properties.Resources.NonMoveableFormula;

                if (!string.IsNullOrEmpty(formula))
                {
                    FormulaBoxText = FormulaBoxText + Environment.NewLine + Environment.NewLine + formula;
                }
            }
        }

        /// <summary>
        /// Builds a sum that starts with Oil and appends " + label" for each non-oil entry, adding
        /// "/value" to two decimals when the value is not 1; for example, entries A at 1 and B at
        /// 6.5 give "Oil + A + B/6.50". An empty list yields empty text, and the method returns
        /// true in every case.
        /// </summary>
        private bool GetBOEFormulaText(ref string formulaText)
        {
            // A new OilEquivalenceViewModel is created on every call, so the list is loaded afresh
            // each time the text is built.
            var model = new OilEquivalenceViewModel();
            if (model.WorkList.Count == 0)
            {
                formulaText = string.Empty;
            }
            else
            {
                formulaText = "Oil";
                SortableObservableCollection<OilEquivalenceCl> equivs = SortWorklist(model.WorkList);
                for (int i = 0; i < equivs.Count; i++)
                {
                    var eq = equivs[i];
                    if (eq.ProductId == (int)e_Prod.Oil)
                        continue;

                    // Starts a new line before entries whose index is a nonzero multiple of 4; the
                    // index also counts skipped oil entries, so lines may hold fewer than four
                    // terms.
                    if (i > 0 && i % 4 == 0)
                    {
                        formulaText += Environment.NewLine;
                    }
                    
                    string equiv = Utils.NumberEquals(eq.EquivValue, 1D) ? string.Empty : "/" + eq.EquivValue.ToString("N2");
                    formulaText += " + " + Utils.SafeTrim(eq.ProductLabel) + equiv;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Reorders the given collection in place so that entries whose value equals 1 come first,
        /// and returns that same instance. OrderByDescending is a stable sort, so each group keeps
        /// its original order.
        /// </summary>
        private SortableObservableCollection<OilEquivalenceCl> SortWorklist(SortableObservableCollection<OilEquivalenceCl> workList)
        {
            // The ordered copy is materialized with ToList before Clear, because the lazy query
            // reads from the collection that is about to be emptied.
            var orderedItems = workList.OrderByDescending(p => Utils.NumberEquals(p.EquivValue, 1D)).ToList();
            workList.Clear();
            foreach (var item in orderedItems)
            {
                workList.Add(item);     
            }           
            return workList;
        }

        #endregion
        #region Unused Methods
        public bool RemoveInputError { get; set; }

        public Action<int, bool> InputErrorCallback { get; private set; }        

        public PropertyChangedEventHandler LinkDatePropertyChangedEventHandler { get; private set; }

        public void ValidateCheckFields(){ }

        public void UpdateSegmentVolume(double volume) { }
        #endregion
    }
}
