/*
 * Wraps one stored unit convention so an editor can bind to it. Its units are mirrored as a
 * collection of unit rows whose Parent is the convention. Edits to the id or label mark the row
 * changed unless a load is running. Before any write, SyncUnits copies the rows' strucs back into
 * the convention struc. Save() then writes the row with setById, Save(list) puts every non-clean
 * row into the table's work list and writes them with one setAll, and Delete goes through Save().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One unit convention: wraps a CorpConventionStruc and keeps its units as CorpConventionUnitCl
    /// rows; saves through CorpConventionClass.
    /// </summary>
    public class CorpConventionCl : PhdBaseCl<CorpConventionCl>
    {
        private CorpConventionStruc _workStruc;
        private SortableObservableCollection<CorpConventionUnitCl> _unitList = new SortableObservableCollection<CorpConventionUnitCl>();

        public CorpConventionCl() : this(new CorpConventionStruc()) { }

        public CorpConventionCl(CorpConventionViewModel parent) : this()
        {
            Parent = parent;
        }

        public CorpConventionCl(CorpConventionStruc struc)
        {
            _workStruc = struc ?? new CorpConventionStruc();
            // A struc without a unit list gets an empty one, so the loop below and SyncUnits never
            // meet null.
            if (_workStruc.ConventionUnits == null)
            {
                _workStruc.ConventionUnits = new phdBaseListCl<CorpConventionUnitStruc>();
            }
            // UnitList starts with the stored units in stored order, each pointing back to this
            // convention.
            foreach (var unit in _workStruc.ConventionUnits)
            {
                var row = (CorpConventionUnitCl)unit;
                row.Parent = this;
                _unitList.Add(row);
            }
        }

        public static implicit operator CorpConventionCl(CorpConventionStruc x) => new CorpConventionCl(x);

        /// <summary>
        /// A null row converts to a null struc rather than throwing.
        /// </summary>
        public static implicit operator CorpConventionStruc(CorpConventionCl x) => x?.WorkStruc;

        public CorpConventionViewModel Parent { get; set; }

        /// <summary>The wrapped struc; its unit list is refreshed from UnitList on each save.</summary>
        public CorpConventionStruc WorkStruc
        {
            get
            {
                return _workStruc;
            }
        }

        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                _workStruc.Status = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public int CorpConventionId
        {
            get => _workStruc.CorpConventionId;
            set { _workStruc.CorpConventionId = value; Changed("CorpConventionId"); }
        }

        public string Label
        {
            get => _workStruc.Label;
            set { _workStruc.Label = value; Changed("Label"); }
        }

        /// <summary>
        /// Like CorpDefault, this setter only notifies and does not mark the row for saving.
        /// </summary>
        public int DoNotDelete
        {
            get => _workStruc.DoNotDelete;
            set { _workStruc.DoNotDelete = value; RaisePropertyChanged("DoNotDelete"); }
        }

        public bool InUse => _workStruc.InUse;

        public int CorpDefault
        {
            get => _workStruc.CorpDefault;
            set { _workStruc.CorpDefault = value; RaisePropertyChanged("CorpDefault"); }
        }

        public SortableObservableCollection<CorpConventionUnitCl> UnitList
        {
            get => _unitList;
            // A null assignment becomes an empty collection, so SyncUnits can always enumerate it.
            set { _unitList = value ?? new SortableObservableCollection<CorpConventionUnitCl>(); RaisePropertyChanged("UnitList"); }
        }

        /// <summary>
        /// Only a Clean row moves to Change, so a New or Delete status is kept. While Loading is
        /// above zero nothing is flagged. For example, setting Label on a loaded clean row gives
        /// Change, while a row whose status is New stays New.
        /// </summary>
        private void Changed(string propertyName)
        {
            if (Loading == 0 && Dirty == RecordStatus.Clean)
            {
                Dirty = RecordStatus.Change;
            }
            RaisePropertyChanged(propertyName);
        }

        /// <summary>Copies the unit rows' strucs back into the convention struc before a write.</summary>
        private void SyncUnits()
        {
            _workStruc.ConventionUnits.Clear();
            foreach (var unit in _unitList)
            {
                _workStruc.ConventionUnits.Add(unit.WorkStruc);
            }
        }

        /// <summary>Fills <paramref name="pList"/> with every stored convention.</summary>
        public void Load(List<CorpConventionCl> pList)
        {
            // The loading counter is raised for the whole read and lowered in finally, even when
            // getAll throws; the error is only logged, and pList keeps whatever rows were added
            // before it.
            IncLoading();
            try
            {
                pList.Clear();
                CorpConventionClass.CorpConventionClassInstance.MarkUnitsInUse = true;
                foreach (var struc in CorpConventionClass.CorpConventionClassInstance.getAll())
                {
                    // Each loaded row takes this object's Parent, so all rows share one view
                    // model.
                    var row = new CorpConventionCl(struc) { Parent = Parent };
                    pList.Add(row);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }
        }

        /// <summary>Puts each changed, new or deleted convention into the table's list and writes them with one setAll.</summary>
        public override void Save(SortableObservableCollection<CorpConventionCl> pList)
        {
            try
            {
                var table = CorpConventionClass.CorpConventionClassInstance;
                foreach (var row in pList.Where(r => r.Dirty != RecordStatus.Clean))
                {
                    // The units are copied back first, so the struc handed to the table carries
                    // the current unit rows.
                    row.SyncUnits();
                    // Rows are matched by CorpConventionId. A matching entry in the table's list
                    // is replaced, and a row with no match is appended.
                    var index = table.WorkList.FindIndex(s => s.CorpConventionId == row.CorpConventionId);
                    if (index >= 0)
                        table.WorkList[index] = row._workStruc;
                    else
                        table.WorkList.Add(row._workStruc);
                }
                table.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        public override void Save()
        {
            // A clean row is not written at all.
            if (Dirty == RecordStatus.Clean) return;
            try
            {
                SyncUnits();
                // The struc returned by setById replaces the working one, so values it sets, such
                // as the stored id, are seen by the getters.
                _workStruc = CorpConventionClass.CorpConventionClassInstance.setById(_workStruc);
                Dirty = RecordStatus.Clean;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>Deletes the convention from the database now.</summary>
        public void Delete()
        {
            // Because the status is Delete and not Clean, Save goes on to write, and afterwards
            // marks the row Clean.
            Dirty = RecordStatus.Delete;
            Save();
        }

        /// <summary>Makes this the corporate default convention.</summary>
        public void SetAsDefault()
        {
            try
            {
                // CorpDefault is set to 1 only after the database update returns. The CorpDefault
                // values of other conventions held in memory are not changed here.
                CorpConventionClass.CorpConventionClassInstance.updateCorpDefault(_workStruc);
                CorpDefault = 1;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        public override int CompareTo(CorpConventionCl other)
        {
            // Lists sort by ascending convention id.
            return CorpConventionId.CompareTo(other.CorpConventionId);
        }
    }
}
