/*
 * Wraps a cash template record for editing, with every value stored on the wrapped struc. Public
 * setters write to the struc and go through Changed, which can mark the record as changed. The
 * constructor builds the formula collection from the struc's formula list, converting each entry
 * to ModelCashFormulaCl, and implicit conversions run both ways between struc and wrapper.
 * LoadList refills a list from the shared template table, switching that table to load formulas
 * and restoring its previous setting afterwards. The explicit interface members pass straight
 * through to the struc and never mark the record changed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Cash template row: wraps a ModelCashTemplateStruc; its formulas are held as ModelCashFormulaCl.
    /// </summary>
    public class ModelCashTemplateCl : PhdBaseCl<ModelCashTemplateCl>, IModelCashTemplate
    {
        private ModelCashTemplateStruc _workStruc;
        private bool _isLinked;

        public ModelCashTemplateCl() : this(new ModelCashTemplateStruc()) { }

        public ModelCashTemplateCl(ModelCashTemplateStruc struc)
        {
            // A null struc is replaced by an empty one, so every getter can read _workStruc
            // without a null check.
            _workStruc = struc ?? new ModelCashTemplateStruc();
            // The formula list must exist before it is projected below, or the Select would throw
            // on null.
            if (_workStruc.FormulaList == null)
            {
                _workStruc.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
            }
            CashFormulaList = new SortableObservableCollection<ModelCashFormulaCl>(_workStruc.FormulaList.Select(f => (ModelCashFormulaCl)f));
        }

        public static implicit operator ModelCashTemplateCl(ModelCashTemplateStruc x) => new ModelCashTemplateCl(x);

        /// <summary>
        /// A null wrapper converts to null instead of throwing.
        /// </summary>
        public static implicit operator ModelCashTemplateStruc(ModelCashTemplateCl x) => x?._workStruc;

        /// <summary>
        /// The record status lives on the struc's Status, so it is part of what the struc
        /// conversion hands out.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                _workStruc.Status = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public SortableObservableCollection<ModelCashFormulaCl> CashFormulaList { get; private set; }

        public int ModelCashTemplateId { get => _workStruc.ModelCashTemplateId; set { _workStruc.ModelCashTemplateId = value; Changed("ModelCashTemplateId"); } }
        public string Label { get => _workStruc.Label; set { _workStruc.Label = value; Changed("Label"); } }
        public bool IsPublished { get => _workStruc.IsPublished; set { _workStruc.IsPublished = value; Changed("IsPublished"); } }

        /// <summary>True when the current case uses this template.</summary>
        public bool IsLinked
        {
            // IsLinked is held only on the wrapper, never on the struc, and setting it does not
            // mark the record changed.
            get => _isLinked;
            set { _isLinked = value; RaisePropertyChanged("IsLinked"); }
        }

        public override void LoadList(SortableObservableCollection<ModelCashTemplateCl> pList)
        {
            // The base override loads every template, published or not.
            LoadList(pList, false);
        }

        /// <summary>Every template with its formulas; only the published ones when publishedOnly.</summary>
        public void LoadList(SortableObservableCollection<ModelCashTemplateCl> pList, bool publishedOnly)
        {
            var table = ModelCashTemplateClass.ModelCashTemplateClassInstance;
            // The table is a shared instance, so its current WithFormulas flag is saved here and
            // restored in the finally block.
            bool withFormulas = table.WithFormulas;
            IncLoading();
            try
            {
                // If getAll throws, the list stays cleared or partly filled, while the finally
                // block still restores the flag and the loading count.
                pList.Clear();
                table.WithFormulas = true;
                foreach (var struc in table.getAll())
                {
                    // With publishedOnly false every row is added; with true, unpublished rows are
                    // skipped.
                    if (publishedOnly && !struc.IsPublished) continue;
                    pList.Add(new ModelCashTemplateCl(struc));
                }
            }
            finally
            {
                table.WithFormulas = withFormulas;
                DecLoading();
            }
        }

        /// <summary>The engine reads the template through the struc it wraps.</summary>
        int IModelCashTemplate.parentId { get => _workStruc.parentId; set => _workStruc.parentId = value; }
        /// <summary>
        /// These members write to the struc without calling Changed, so edits through the interface
        /// leave Dirty as it was.
        /// </summary>
        string IModelCashTemplate.TreePath { get => _workStruc.TreePath; set => _workStruc.TreePath = value; }
        string IModelCashTemplate.Abbr { get => _workStruc.Abbr; set => _workStruc.Abbr = value; }
        bool IModelCashTemplate.DoNotDelete { get => _workStruc.DoNotDelete; set => _workStruc.DoNotDelete = value; }
        string IModelCashTemplate.Notes { get => _workStruc.Notes; set => _workStruc.Notes = value; }
        int IModelCashTemplate.NodeLevel { get => _workStruc.NodeLevel; set => _workStruc.NodeLevel = value; }
        IList<IModelCashFormula> IModelCashTemplate.FormulaListInterface => _workStruc.FormulaListInterface;
        bool IModelCashTemplate.EventsOff { get => _workStruc.EventsOff; set => _workStruc.EventsOff = value; }
        RecordStatus IModelCashTemplate.FolderStatus { get => _workStruc.FolderStatus; set => _workStruc.FolderStatus = value; }
        /// <summary>
        /// This is the same struc field that Dirty uses, but setting it here raises no
        /// property-changed event.
        /// </summary>
        RecordStatus IModelCashTemplate.Status { get => _workStruc.Status; set => _workStruc.Status = value; }

        /// <summary>
        /// Only a Clean record becomes Change; Insert or Delete is kept, and nothing is marked
        /// while Loading is nonzero, though the event is still raised.
        /// </summary>
        private void Changed(string propertyName)
        {
            if (Loading == 0 && Dirty == RecordStatus.Clean)
            {
                Dirty = RecordStatus.Change;
            }
            RaisePropertyChanged(propertyName);
        }
    }
}
