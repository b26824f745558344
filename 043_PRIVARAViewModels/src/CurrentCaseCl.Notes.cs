using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The current case's memos, the monthly production editor, the volume-multiplier and cutoff
    /// deletes, and the values the status bar and the field/reservoir selection follow.
    /// </summary>
    public partial class CurrentCaseCl
    {
        private SortableObservableCollection<CaseNotesCl> _caseNotes;
        private ProductionEditorViewModel _monthlyProduction;

        public ICommand AddCaseMemoCommand { get; private set; }

        public ICommand DeleteMemoCommand { get; private set; }

        /// <summary>The case's memos, newest edits kept until the case is saved.</summary>
        public SortableObservableCollection<CaseNotesCl> CaseNotes
        {
            get
            {
                if (_caseNotes == null && CaseId > 0)
                    UpdateNotes(_workCl.CaseNotesList);
                return _caseNotes ?? (_caseNotes = new SortableObservableCollection<CaseNotesCl>());
            }
        }

        public ProductionEditorViewModel MonthlyProduction =>
            _monthlyProduction ?? (_monthlyProduction = new ProductionEditorViewModel(ProductionEditorTypeEnum.Monthly));

        /// <summary>The economic results shown in the status bar.</summary>
        public EcoStatusStruct StatusBarValues => _ecoStatusStruct;

        /// <summary>The scenario's economic life in years (50 when the case has no scenario row).</summary>
        public int MaxEcoYears => CaseScenarioStruc?.MaxEcoYears ?? 50;

        /// <summary>
        /// Adds an empty memo dated now, and asks the memo grid to open it for editing.
        /// </summary>
        private void AddCaseMemoExecute()
        {
            var struc = new CaseNotesStruc { CaseCaseId = CaseId, NoteDate = DateTime.Now, Note = string.Empty, Status = RecordStatus.Insert };
            _workCl.CaseNotesList.Add(struc);
            var note = (CaseNotesCl)struc;
            CaseNotes.Add(note);
            caseNoteAdded = true;
            Dirty = RecordStatus.Change;
            EventMgr.Fire("SelectNote", this, new PhdEventArgs<string>("SelectNote", note));
        }

        /// <summary>
        /// A memo never stored is dropped; a stored one is marked for delete on the next save.
        /// </summary>
        private void DeleteMemo(CaseNotesCl note)
        {
            if (note == null) return;
            var struc = (CaseNotesStruc)note;
            if (note.Dirty == RecordStatus.Insert)
                _workCl.CaseNotesList.deleteElement(struc);
            else
            {
                note.Dirty = RecordStatus.Delete;
                _workCl.CaseNotesList.ListDirty = true;
            }
            CaseNotes.Remove(note);
            Dirty = RecordStatus.Change;
        }

        /// <summary>
        /// Rebuilds the memo list from the case's stored memos, leaving out those marked for delete.
        /// </summary>
        private void UpdateNotes(phdBaseListCl<CaseNotesStruc> notes)
        {
            var list = new SortableObservableCollection<CaseNotesCl>();
            if (notes != null)
            {
                foreach (var struc in notes.Where(n => n.Status != RecordStatus.Delete))
                    list.Add((CaseNotesCl)struc);
            }
            list.AddHandler(NoteChanged);
            _caseNotes = list;
            RaisePropertyChanged(nameof(CaseNotes));
        }

        /// <summary>
        /// An edited memo marks the memo list and the case changed, so the next save writes it.
        /// </summary>
        private void NoteChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_workCl.CaseNotesList != null) _workCl.CaseNotesList.ListDirty = true;
            ListChanged(sender, e);
        }

        /// <summary>
        /// A new volume multiplier is dropped; a stored one is marked for delete on the next save.
        /// </summary>
        public void DeleteAdjVolume(CaseVolumeMultiCl volume)
        {
            if (volume == null) return;
            var list = _workCl.VolumeMultiplierList;
            var struc = (caseVolumeMultiStruc)volume;
            int ndx = list.IndexOf(struc);
            if (ndx < 0) return;
            if (struc.Status == RecordStatus.Insert)
                list.deleteElement(struc);
            else
            {
                struc.Status = RecordStatus.Delete;
                list[ndx] = struc;
            }
            list.ListDirty = true;
            Dirty = RecordStatus.Change;
        }

        /// <summary>
        /// A new cutoff is dropped; a stored one is marked for delete on the next save.
        /// </summary>
        public void DeleteCutOff(CaseCutOffCl cutOff)
        {
            if (cutOff == null) return;
            var list = _workCl.CaseCutoffList;
            var struc = (CaseCutOffsStruc)cutOff;
            int ndx = list.IndexOf(struc);
            if (ndx < 0) return;
            if (struc.Status == RecordStatus.Insert)
                list.deleteElement(struc);
            else
            {
                struc.Status = RecordStatus.Delete;
                list[ndx] = struc;
            }
            list.ListDirty = true;
            Dirty = RecordStatus.Change;
        }

        /// <summary>
        /// Points the field and reservoir selection at the loaded case's field and reservoir,
        /// matching labels ignoring case and surrounding spaces.
        /// </summary>
        private void FixReservoir()
        {
            var fields = CaseFieldsViewModel.Instance;
            var field = fields.WorkList.FirstOrDefault(f => SameLabel(f.Label, Field));
            if (field == null) return;
            fields.SetField(field);
            var reservoir = fields.Reservoirs.FirstOrDefault(r => SameLabel(r.Label, Reservoir));
            if (reservoir != null)
                fields.SetReservoir(reservoir);
        }

        private static bool SameLabel(string a, string b) =>
            string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        private void UpdateMaxEcoYears()
        {
            RaisePropertyChanged(nameof(MaxEcoYears));
        }
    }
}
