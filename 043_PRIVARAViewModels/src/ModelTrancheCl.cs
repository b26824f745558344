/*
 * Wraps a tranche record and its list of segment records as a bindable object, and keeps the
 * record, its segment wrappers and the shared tranche work list in step. Instances come from the
 * explicit cast from the record, which builds the Segments collection, gives each segment a
 * back-reference to its tranche and attaches the change handlers. A segment property edit or an
 * added segment marks the tranche as changed, saves it and pushes the record to the EcoEngine case
 * instance. Save re-reads the record by id and rebuilds Segments, so wrappers held from before a
 * save may no longer be the ones in the collection. While the shared Loading counter is above
 * zero, segment property edits are not saved.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Utilities.Extensions;
using EcoEngine = PRIVARA.PHD.EcoEngine;
using LOG = PRIVARA.Constants.LogCl;

#endregion Using

namespace PRIVARA.ViewModels
{
    public class ModelTrancheCl
        : PhdBaseCl<ModelTrancheCl>, IComparer<ModelTrancheCl>, IModelTraunche
    {
        /// <summary>
        /// Backing record for every property; it stays null only when the constructor runs in
        /// design mode, which is why Status and Dirty test it for null.
        /// </summary>
        private ModelTrancheStruc _workStruc;
        public bool IsParentRecord { get { return true; } }
        public int ModelTrancheId
        {
            get { return this._workStruc.ModelTrancheId; }
            set
            {
                if (this._workStruc.ModelTrancheId == value) return;
                this._workStruc.ModelTrancheId = value;
                this.Dirty = RecordStatus.Change;
                this.RaisePropertyChanged(nameof(this.ModelTrancheId));
            }
        }
        public string Label
        {
            get { return this._workStruc.Label; }
            set
            {
                // Spaces become underscores before the comparison, so setting "Tranche A" when
                // "Tranche_A" is stored changes nothing and raises no event.
                string newValue = value.Replace(" ", "_");  // no spaces in called name
                if (this._workStruc.Label == newValue) return;
                this._workStruc.Label = newValue;
                this.Dirty = RecordStatus.Change;
                this.RaisePropertyChanged(nameof(this.Label));
            }
        }
        public SortableObservableCollection<ModelTrancheSegmentCl> Segments { get; set; }
        public ICommand NewSegmentCommand { get; set; }
        public ModelTrancheSegmentCl SelectedItem { get; set; }

        public int ModelCashTemplateId
        {
            get { return _workStruc.ModelCashTemplateId; }
            set
            {
                if (_workStruc.ModelCashTemplateId == value) return;
                _workStruc.ModelCashTemplateId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(ModelCashTemplateId));
            }
        }

        /// <summary>
        /// Builds a new list on each read, so adding to the returned list does not change Segments.
        /// </summary>
        public IList<IModelTrancheSegment> TrancheSegmentsInterface => Segments.Cast<IModelTrancheSegment>().ToList();
        /// <summary>
        /// Hides the base Status and behaves the same as Dirty: when a record is present, its
        /// Status is the value that counts, and the base flag is first brought back in line with
        /// it.
        /// </summary>
        public new RecordStatus Status
        {
            get
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                return _workStruc != null ? _workStruc.Status : base.Dirty;
            }
            set
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                base.Dirty = value;
                if (_workStruc != null)
                {
                    _workStruc.Status = base.Dirty;
                }
            }
        }
        /// <summary>
        /// Reads and writes go through the record's Status, so a status set directly on the record,
        /// for example by the work list, is what this property returns; without a record the base
        /// flag alone is used.
        /// </summary>
        public override RecordStatus Dirty
        {
            get
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                return _workStruc != null ? _workStruc.Status : base.Dirty;
            }
            set
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                base.Dirty = value;
                if (_workStruc != null)
                {
                    _workStruc.Status = base.Dirty;
                }
            }
        }

        /// <summary>
        /// In design mode no record or commands are created. Segments is not created here; it is
        /// set by the explicit cast or by NewTranche.
        /// </summary>
        public ModelTrancheCl()
        {
            if (IsDesignMode()) return;
            _workStruc = new ModelTrancheStruc { TrancheSegments = new phdBaseListCl<ModelTrancheSegmentStruc>() };
            DeleteTrancheCommand = new DelegateCommand<ModelTrancheCl>(DeleteTrancheExecuted, DeleteTrancheCanExecute);
            NewSegmentCommand = new DelegateCommand(AddSegmentExecuted);
        }
        /// <summary>
        /// The order is needed: the parent must be Change and the child Delete before Save, and the
        /// record is only pushed to the engine once the segment struct is gone from the reloaded
        /// record.
        /// </summary>
        public void DeleteSegment(ModelTrancheSegmentCl segment)
        {
            this.Dirty = RecordStatus.Change;                         // parent edited
            segment.Dirty = RecordStatus.Delete;            // delete child only
            this.Save();
            // Runs after Save, which has already replaced _workStruc with the record returned by
            // setById, so the removal acts on that record.
            this._workStruc.TrancheSegments.Remove((ModelTrancheSegmentStruc)segment);         // remove local reference
            // A failed engine update is logged at debug level; nothing is undone.
            if (!EcoEngine.CaseEco.Instance.UpdateTemplateTranches(this._workStruc, EcoEngine.ActionType.Update))
            {
                LOG.Instance.GuiLogError(EcoEngine.CaseEco.Instance.LastError, true, LogSubsysEnum.EcoEngine, LogLevelEnum.Debug, 0, 0, nameof(DeleteSegment));
            }
        }
        protected override void Dispose(bool native)
        {
            // The handler is detached before disposal so the static SegmentsCollectionChanged no
            // longer runs for this collection.
            if (this.Segments != null)
            {
                this.Segments.CollectionChanged -= SegmentsCollectionChanged;
                this.Segments?.Dispose();
            }
            base.Dispose(native);
        }
        /// <summary>
        /// The new segment record is added to the tranche record before the wrapper goes into
        /// Segments, so the Contains test in SegmentsCollectionChanged finds it and does not add it
        /// again.
        /// </summary>
        private void AddSegmentExecuted()
        {
            var ndx = new ModelTrancheSegmentStruc
            {
                ModelTrancheId = ModelTrancheId,
                Status = RecordStatus.Insert
            };
            _workStruc.TrancheSegments.Add(ndx);
            var newSeg = (ModelTrancheSegmentCl)ndx;
            newSeg.Tranche = this;
            Dirty = RecordStatus.Change;
            Segments.Add(newSeg);
            this.Save();
        }
        /// <summary>
        /// A null record is rejected with InvalidOperationException. Each segment record is cast to
        /// its wrapper and given this tranche as parent before the handlers are attached, so
        /// filling the list fires none of them.
        /// </summary>
        public static explicit operator ModelTrancheCl(ModelTrancheStruc x)
        {
            if (x is null) throw new InvalidOperationException();
            var retCl = new ModelTrancheCl { _workStruc = x, Segments = new SortableObservableCollection<ModelTrancheSegmentCl>() };
            foreach (var seg in x.TrancheSegments.Select(seg => (ModelTrancheSegmentCl)seg))
            {
                seg.Tranche = retCl;
                retCl.Segments.Add(seg);
            }
            // Gives a parent to any segment that raises a change while still lacking one.
            retCl.Segments.AddHandler((s, e) =>
           {
               if (((ModelTrancheSegmentCl)s).Tranche is null)
               {
                   ((ModelTrancheSegmentCl)s).Tranche = retCl;
               }
           });
            retCl.Segments.AddHandler(SegListChanged);
            retCl.Segments.CollectionChanged += SegmentsCollectionChanged;
            return retCl;
        }
        /// <summary>
        /// Static handler shared by all tranches; it finds the tranche through the segment's
        /// Tranche reference.
        /// </summary>
        private static void SegListChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Loading > 0) return;
            // Changes to these three properties only mark state or layout, so they cause no save;
            // any other property change saves the whole tranche.
            if (e.PropertyName == "Dirty" || e.PropertyName == "IsExpanded"
                || e.PropertyName == "BaseClass") return;
            if (!(sender is ModelTrancheSegmentCl seg)) return;
            if (seg.Tranche is null) return;
            seg.Tranche.Dirty = RecordStatus.Change;
            seg.Tranche.Save();
            if (!EcoEngine.CaseEco.Instance.UpdateTemplateTranches(seg.Tranche._workStruc, EcoEngine.ActionType.Update))
            {
                LOG.Instance.GuiLogError(EcoEngine.CaseEco.Instance.LastError, true, LogSubsysEnum.EcoEngine, LogLevelEnum.Debug, 0, 0, nameof(SegListChanged));
            }
        }
        /// <summary>
        /// Acts only on additions. The sender is wrapped into a sequence and its first element is
        /// taken as the segment collection, with its first segment supplying the tranche and id for
        /// the new ones.
        /// </summary>
        private static void SegmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add) return;
            var senderList = sender.WrapInEnumerable().ToList();
            if (!senderList.Any()) return;
            if (senderList.First() is not IEnumerable<ModelTrancheSegmentCl> theseSegs) return;
            var segs = theseSegs.ToList();
            var seg = segs.First();
            // The highest sequence already in the list is the base for numbering, and it includes
            // the newly added items.
            var nextSeq = segs.Max(x => x.Sequence);
            if (seg is null) return;
            if (seg.ModelTrancheId != seg.Tranche.ModelTrancheId)
            {
                seg.ModelTrancheId = seg.Tranche.ModelTrancheId;
            }
            for (var i = 0; i < e.NewItems.Count; i++)
            {
                if (e.NewItems[i] is not ModelTrancheSegmentCl newSeg) continue;
                // Only segments not already tied to a saved tranche, or not yet given an id, are
                // renumbered and appended to the struct when missing from it, so segments arriving
                // with valid links are left as they are.
                if (newSeg.ModelTrancheId <= 0 || newSeg.Tranche is null || newSeg.ModelTrancheSegmentId == 0)
                {
                    // Example: if the highest sequence is 2, the first new segment gets sequence 3
                    // and a temporary id of -3, the next gets 4 and -4; a negative id marks a row
                    // that has not been stored yet.
                    newSeg.Sequence = ++nextSeq;
                    newSeg.ModelTrancheSegmentId = newSeg.Sequence * -1;
                    newSeg.Dirty = RecordStatus.Insert;
                    newSeg.Tranche = seg.Tranche;
                    newSeg.ModelTrancheId = seg.ModelTrancheId;
                    if (!seg.Tranche._workStruc.TrancheSegments.Contains((ModelTrancheSegmentStruc)newSeg))
                        seg.Tranche._workStruc.TrancheSegments.Add((ModelTrancheSegmentStruc)newSeg);
                }
            }
        }
        /// <summary>
        /// Returns the wrapped record itself, so changes made through it show up in this object.
        /// </summary>
        public static explicit operator ModelTrancheStruc(ModelTrancheCl x)
        {
            if (x is null) throw new InvalidOperationException();
            return x._workStruc;
        }
        /// <summary>
        /// The Loading counter is raised for the whole load, so SegListChanged ignores the property
        /// changes the cast and the Clean reset cause, and the finally block lowers it again even
        /// when getAll throws.
        /// </summary>
        public override void LoadList(SortableObservableCollection<ModelTrancheCl> pList)
        {
            IncLoading();

            try
            {
                pList.Clear();
                ModelTrancheClass.ModelTrancheClassInstance.getAll();
                // Keeps only tranches whose template is linked to the current case; each one is
                // marked Clean because it has just been loaded.
                foreach (var x in ModelTrancheClass.ModelTrancheClassInstance.WorkList
                    .Where(workClass =>
                        CurrentCaseCl.Instance.TemplateIsLinked(workClass.ModelCashTemplateId))
                    .Select(workClass => (ModelTrancheCl)workClass))
                {
                    x.ParentTrancheVm = this.ParentTrancheVm;
                    x.Dirty = RecordStatus.Clean;
                    pList.Add(x);
                }
            }
            catch (Exception ex)
            {
                LOG.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Loads the tranches of one template only; unlike the other overload, items keep whatever
        /// status the record carries.
        /// </summary>
        public void LoadList(SortableObservableCollection<ModelTrancheCl> pList, int pModelTemplateId)
        {
            PhdBaseCl<ModelTrancheCl>.IncrementLoading();

            try
            {
                pList.Clear();
                ModelTrancheClass.ModelTrancheClassInstance.getAll(pModelTemplateId);
                foreach (var x in ModelTrancheClass.ModelTrancheClassInstance.WorkList
                    .Where(x => x.ModelCashTemplateId == pModelTemplateId).Select(x => (ModelTrancheCl)x))
                {
                    x.ParentTrancheVm = this.ParentTrancheVm;
                    pList.Add(x);
                }
            }
            catch (Exception ex)
            {
                LOG.Instance.GuiLogError(ex);
            }
            finally
            {
                PhdBaseCl<ModelTrancheCl>.DecrementLoading();
            }
        }
        /// <summary>
        /// Goes backwards because deleted items are removed from pList during the loop, and going
        /// forwards would skip the next item.
        /// </summary>
        public override void Save(SortableObservableCollection<ModelTrancheCl> pList)
        {
            try
            {
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var pExc = pList[i];

                    // Every item's record is first put into the work list, replacing an equal
                    // entry or adding a new one, so the later IndexOf calls find it.
                    if (ModelTrancheClass.ModelTrancheClassInstance.WorkList.Contains((ModelTrancheStruc)pExc))
                    {
                        ModelTrancheClass.ModelTrancheClassInstance.WorkList[
                            ModelTrancheClass.ModelTrancheClassInstance.WorkList.IndexOf((ModelTrancheStruc)pExc)] = (ModelTrancheStruc)pExc;
                    }
                    else
                    {
                        ModelTrancheClass.ModelTrancheClassInstance.WorkList.Add((ModelTrancheStruc)pExc);
                    }
                    if (pExc.Dirty == RecordStatus.Delete)
                    {
                        // A deleted tranche that was still Insert has never been stored, so it is
                        // taken out of the work list entirely; in every Delete case it leaves
                        // pList.
                        if (ModelTrancheClass.ModelTrancheClassInstance.WorkList[
                            ModelTrancheClass.ModelTrancheClassInstance.WorkList.IndexOf((ModelTrancheStruc)pExc)].Status == RecordStatus.Insert)
                        {
                            ModelTrancheClass.ModelTrancheClassInstance.WorkList.Remove(
                                ModelTrancheClass.ModelTrancheClassInstance.WorkList[
                                    ModelTrancheClass.ModelTrancheClassInstance.WorkList.IndexOf((ModelTrancheStruc)pExc)]);
                        }
                        pList.Remove(pExc);
                    }
                }
                // Called once after all items have been merged, whether or not any item changed.
                ModelTrancheClass.ModelTrancheClassInstance.setAll();
            }
            catch (Exception ex)
            {
                LOG.Instance.GuiLogError(ex);
            }
        }
        /// <summary>
        /// Errors are logged and not rethrown, so a caller cannot tell whether the save worked.
        /// </summary>
        public override void Save()
        {
            try
            {
                var workStruc = (ModelTrancheStruc)this;

                switch (Dirty)
                {
                    // A new tranche is added to the work list, and any segment wrapper whose
                    // record is not yet in the tranche record is copied into it.
                    case RecordStatus.Insert:
                        {
                            ModelTrancheClass.ModelTrancheClassInstance.WorkList.Add(workStruc);

                            foreach (var seg in Segments.Select(seg => (ModelTrancheSegmentStruc)seg).Where(seg =>
                                !_workStruc.TrancheSegments.Contains(seg)))
                            {
                                _workStruc.TrancheSegments.Add(seg);
                            }

                            break;
                        }
                    case RecordStatus.Delete:
                        {
                            // setById returns the stored entry that matches this record, and that
                            // entry is the one removed; the work list's deleted list is then
                            // emptied.
                            ModelTrancheClass.ModelTrancheClassInstance.WorkList.Remove(ModelTrancheClass.ModelTrancheClassInstance.setById(workStruc));
                            ModelTrancheClass.ModelTrancheClassInstance.WorkList.DeletedList.Clear();
                            break;
                        }
                }
                // For any status other than Clean, including Change, the record is re-fetched by
                // id and Segments is rebuilt from it with fresh wrappers pointing back to this
                // tranche. A Clean tranche is left untouched.
                if (Dirty != RecordStatus.Clean)
                {
                    _workStruc = ModelTrancheClass.ModelTrancheClassInstance.setById((ModelTrancheStruc)this);
                    Segments.Clear();
                    foreach (var seg in _workStruc.TrancheSegments.Select(seg => (ModelTrancheSegmentCl)seg ))
                    {
                        seg.Tranche = this;
                        Segments.Add(seg);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Instance.GuiLogError(ex);
            }
        }
        /// <summary>
        /// Orders by ModelTrancheId with null before any tranche; two nulls are equal.
        /// </summary>
        public int Compare(ModelTrancheCl x, ModelTrancheCl y)
        {
            if (x is not null)
            {
                if (y is not null)
                {
                    return x.ModelTrancheId.CompareTo(y.ModelTrancheId);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (y is not null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Orders by id, so new tranches, which carry negative ids, sort before stored ones.
        /// </summary>
        public override int CompareTo(ModelTrancheCl other)
        {
            return this.ModelTrancheId.CompareTo(other.ModelTrancheId);
        }
        /// <summary>
        /// Only the id is copied, which is what identifies the tranche in the work list.
        /// </summary>
        public void PrimeUnique(ref ModelTrancheStruc workStruc, ModelTrancheCl cv)
        {
            workStruc.ModelTrancheId = cv.ModelTrancheId;
        }
        public void RemoveTranche(ModelTrancheCl pTranche)
        {
            // Only a tranche that was never stored is taken out of the work list here; any other
            // status leaves the list unchanged.
            if (pTranche.Dirty == RecordStatus.Insert)
            {
                ModelTrancheClass.ModelTrancheClassInstance.WorkList.Remove(_workStruc);
            }
        }
        public void DeleteTranche()
        {
            // The selection is cleared first so the view does not keep showing a tranche that is
            // about to leave the list.
            if (ReferenceEquals(ParentTrancheVm.SelectedTranche, this))
            {
                ParentTrancheVm.SelectedTranche = null;
            }
            // An unsaved tranche is just dropped from both lists and set to Clean, so the
            // following Save does nothing for it; a stored tranche is marked Delete so Save
            // removes it from the work list.
            if (Dirty == RecordStatus.Insert)
            {
                ParentTrancheVm.WorkList.Remove(this);
                ModelTrancheClass.ModelTrancheClassInstance.WorkList.Remove(_workStruc);
                Dirty = RecordStatus.Clean;
            }
            else
            {
                Dirty = RecordStatus.Delete;
                ParentTrancheVm.WorkList.Remove(this);
            }
            this.Save();
            ParentTrancheVm.ListChanged();
        }
        public ModelTrancheCl NewTranche(int modelCashTemplateId)
        {
            // The label is made from the time of day in milliseconds with the decimal point
            // removed, so 45296123.4 ms gives "Tranche_452961234".
            string label = "Tranche_" + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", "");
            // The temporary id is the negated next auto-increment value: with LastAutoInc at 41
            // the new tranche gets -42.
            ModelTrancheStruc ndx = new ModelTrancheStruc
            {
                ModelTrancheId = (ModelTrancheClass.ModelTrancheClassInstance.LastAutoInc + 1) * (-1),
                Label = label,
                Status = RecordStatus.Insert,
                ModelCashTemplateId = modelCashTemplateId,
                TrancheSegments = new phdBaseListCl<ModelTrancheSegmentStruc>()
            };
            ModelTrancheClass.ModelTrancheClassInstance.WorkList.Add(ndx);
            // The cast already gives the tranche a segment collection with handlers; that
            // collection is replaced just below, so the handlers are attached to the new one
            // again.
            var newTranche = (ModelTrancheCl)ndx;
            newTranche.ParentTrancheVm = this.ParentTrancheVm;
            newTranche.Segments = new SortableObservableCollection<ModelTrancheSegmentCl>();
            // Every new tranche starts with one segment whose sequence, threshold and value are
            // zero.
            var newSeg = new ModelTrancheSegmentStruc
            {
                ModelTrancheId = ndx.ModelTrancheId,
                Sequence = 0,
                Threshold = 0,
                Value = 0,
                Status = RecordStatus.Insert
            };
            // The segment record is added to the tranche record before the wrapper goes into
            // Segments, and the wrapper is added before any handler is attached, so no save runs
            // during setup.
            ndx.TrancheSegments.Add(newSeg);
            // Segments property follows
            var newSegCl = (ModelTrancheSegmentCl)newSeg;
            newSegCl.Tranche = newTranche;
            newTranche.Segments.Add(newSegCl);
            newTranche.Segments.AddHandler((s, e) =>
            {
                if (((ModelTrancheSegmentCl)s).Tranche is null)
                {
                    ((ModelTrancheSegmentCl)s).Tranche = newTranche;
                }
            });
            newTranche.Segments.AddHandler(SegListChanged);
            newTranche.Segments.CollectionChanged += SegmentsCollectionChanged;
            // Parent relationships next
            newTranche.ParentTrancheVm = this.ParentTrancheVm;
            ParentTrancheVm.ListChanged();
            return newTranche;
        }
        public ICommand DeleteTrancheCommand { get; set; }
        public ModelTrancheViewModel ParentTrancheVm { get; set; }
        /// <summary>
        /// The delete command is enabled only while the tranche is in its parent view-model's work
        /// list.
        /// </summary>
        static private bool DeleteTrancheCanExecute(ModelTrancheCl mt)
        {
            if (mt is null || mt.ParentTrancheVm == null || mt.ParentTrancheVm.WorkList == null) return false;
            return mt.ParentTrancheVm.WorkList.Contains(mt);
        }
        static private void DeleteTrancheExecuted(ModelTrancheCl mt)
        {
            mt.ParentTrancheVm.DeleteTranche(mt);
        }
        /// <summary>
        /// Writes the record directly, so unlike the ModelCashTemplateId setter it sets no Change
        /// status and raises no event.
        /// </summary>
        public void UpdateTemplateId(int fmModelCashTemplateId) => _workStruc.ModelCashTemplateId = fmModelCashTemplateId;
        /// <summary>
        /// Swaps the backing record without rebuilding Segments or changing handlers.
        /// </summary>
        public void UpdateStruct(ModelTrancheStruc bs) => _workStruc = bs;
        /// <summary>
        /// Attaches the same handlers as the explicit cast to the current Segments collection;
        /// meant to be called after Segments has been replaced.
        /// </summary>
        public void UpdateHandlers()
        {
            Segments.AddHandler((s, e) =>
            {
                if (((ModelTrancheSegmentCl)s).Tranche is null)
                {
                    ((ModelTrancheSegmentCl)s).Tranche = this;
                }
            });
            Segments.AddHandler(SegListChanged);
            Segments.CollectionChanged += SegmentsCollectionChanged;
        }
    }
}
