/*
 * Wraps one unit record held in _workStruc so a WPF view can bind to it. Each property setter
 * writes through to that record, raises PropertyChanged and marks the object as changed. The Load
 * overloads ask the shared CorpUnitClass instance to fetch by id and then read its WorkList. One
 * overload adopts the matching record into this object; the other wraps every fetched record into
 * a supplied collection. Explicit conversions let the rest of the class hand the record to the
 * data layer and back.
 */
using System;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using Application = System.Windows.Application;

namespace PRIVARA.ViewModels
{
    public partial class CorpUnitCl : PhdBaseCl<CorpUnitCl>
    {
        #region public routines

        /// <summary>
        /// Adopts the first WorkList entry whose CorpUnitId equals unitId and marks the object
        /// Clean. If nothing matches, _workStruc keeps its previous contents and only Label has
        /// been cleared.
        /// </summary>
        public void Load(int unitId)
        {
            IncrementLoading();
            try
            {
                // Clearing Label goes through its setter, so unless Label was already empty this
                // marks the object as changed. The Clean status set below replaces that only when
                // a match is found.
                Label = "";
                CorpUnitClass.CorpUnitClassInstance.getById(new CorpUnitStruc { CorpUnitId = unitId });

                if (CorpUnitClass.CorpUnitClassInstance == null ||
                    CorpUnitClass.CorpUnitClassInstance.WorkList == null)
                {
                    return;
                }

                for (int i = 0; i < CorpUnitClass.CorpUnitClassInstance.WorkList.Count; i++)
                {
                    CorpUnitStruc pId = CorpUnitClass.CorpUnitClassInstance.WorkList[i];
                    if (pId.CorpUnitId == unitId)
                    {
                        _workStruc = pId;
                        Dirty = RecordStatus.Clean;
                        break;
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so callers see only the log.
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Replaces the contents of pList with one Clean wrapper per entry that getById leaves in
        /// WorkList. Unlike the single-record overload, it does not filter by unitId after the
        /// fetch.
        /// </summary>
        public void Load(SortableObservableCollection<CorpUnitCl> pList, int unitId)
        {
            IncLoading();
            try
            {
                // The list is emptied before the fetch, so a failed fetch leaves the caller with
                // an empty list.
                pList.Clear();
                CorpUnitClass.CorpUnitClassInstance.getById(new CorpUnitStruc { CorpUnitId = unitId });
                for (int i = 0; i < CorpUnitClass.CorpUnitClassInstance.WorkList.Count; i++)
                {
                    var pId = (CorpUnitCl)CorpUnitClass.CorpUnitClassInstance.WorkList[i];
                    pId.Dirty = RecordStatus.Clean;
                    pList.Add(pId);
                }
                return;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                DecrementLoading();
            }
        }

        #endregion

        #region additional properties

        /// <summary>
        /// Each setter returns early when the value is unchanged, so assigning the same value
        /// neither raises PropertyChanged nor marks the record as changed.
        /// </summary>
        public int CorpUnitId
        {
            get { return _workStruc.CorpUnitId; }

            set
            {
                if (_workStruc.CorpUnitId == value) return;
                _workStruc.CorpUnitId = value;
                RaisePropertyChanged("CorpUnitId");
                Dirty = RecordStatus.Change;
            }
        }

        public string Label
        {
            get { return _workStruc.Label; }

            set
            {
                if (_workStruc.Label == value) return;
                _workStruc.Label = value;
                RaisePropertyChanged("Label");
                Dirty = RecordStatus.Change;
            }
        }

        public int CorpBaseUnitId
        {
            get { return _workStruc.CorpBaseUnitId; }

            set
            {
                if (_workStruc.CorpBaseUnitId == value) return;
                _workStruc.CorpBaseUnitId = value;
                RaisePropertyChanged("CorpBaseUnitId");
                Dirty = RecordStatus.Change;
            }
        }

        public double Scale
        {
            get { return _workStruc.Scale; }

            set
            {
                // double.Epsilon is the smallest positive double, so only an identical value is
                // skipped. For example, going from 1.0 to 1.0000001 still counts as a change.
                if (Math.Abs(_workStruc.Scale - value) < double.Epsilon) return;
                _workStruc.Scale = value;
                RaisePropertyChanged("Scale");
                Dirty = RecordStatus.Change;
            }
        }

        public int DoNotDelete
        {
            get { return _workStruc.DoNotDelete; }

            set
            {
                if (_workStruc.DoNotDelete == value) return;
                _workStruc.DoNotDelete = value;
                RaisePropertyChanged("DoNotDelete");
                Dirty = RecordStatus.Change;
            }
        }

        public int CorpConvertId
        {
            get { return _workStruc.CorpConvertId; }

            set
            {
                if (_workStruc.CorpConvertId == value) return;
                _workStruc.CorpConvertId = value;
                RaisePropertyChanged("CorpConvertId");
                Dirty = RecordStatus.Change;
            }
        }

        public string BaseLabel
        {
            get { return _workStruc.BaseLabel; }

            set
            {
                if (_workStruc.BaseLabel == value) return;
                _workStruc.BaseLabel = value;
                RaisePropertyChanged("BaseLabel");
                Dirty = RecordStatus.Change;
            }
        }

        #endregion

        /// <summary>
        /// In the designer, no record is created and _workStruc stays null.
        /// </summary>
        public CorpUnitCl()
        {
            if (IsDesignMode()) return;
            _workStruc = new CorpUnitStruc();
        }

        private CorpUnitStruc _workStruc;

        /// <summary>
        /// Assigns the given record to _workStruc, replacing the empty one the constructor made. A
        /// null record throws InvalidOperationException.
        /// </summary>
        public static explicit operator CorpUnitCl(CorpUnitStruc x)
        {
            if (x == null) throw new InvalidOperationException();
            return new CorpUnitCl { _workStruc = x };
        }

        public static explicit operator CorpUnitStruc(CorpUnitCl x)
        {
            if (x == null) throw new InvalidOperationException();
            return x._workStruc;
        }
    }
}
