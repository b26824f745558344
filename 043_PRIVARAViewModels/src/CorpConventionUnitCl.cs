/*
 * Wraps one convention-unit record (CorpConventionUnitStruc) as a bindable row. Most property
 * setters write into the wrapped record in _workStruc, raise a change notification and set Dirty.
 * Dirty is stored in the record's Status and reported to the owning CorpConventionCl through
 * BaseChanged. Explicit conversions move data between record and row. LoadList fills a collection
 * from the shared CorpConventionUnitClass instance after getAll, and the Save overloads push
 * Insert and Delete rows back into its WorkList and call setAll. The NUnitId and DUnitId setters
 * look up labels in Parent.UnitList, so Parent must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class CorpConventionUnitCl : PhdBaseCl<CorpConventionUnitCl>, IComparer<CorpConventionUnitCl>
    {
        #region Properties

        /// <summary>
        /// Holds every persisted field of the row, including its status, and is the value handed
        /// out by the conversion operator. ConvId, ConvUnitId and the two base-unit labels are kept
        /// outside it.
        /// </summary>
        private CorpConventionUnitStruc _workStruc;

        private CorpConventionCl _parent;
        /// <summary>
        /// The owning convention. Its UnitList is searched by the NUnitId and DUnitId setters, and
        /// it is told of changes through Dirty. The setter raises a notification only when the
        /// reference changes.
        /// </summary>
        public CorpConventionCl Parent
        {
            get => _parent;
            set
            {
                if(_parent == value) return;
                _parent = value;
                RaisePropertyChanged("Parent");
            }
        }

        private int _convId;
        /// <summary>
        /// Kept in a class field, not in _workStruc, so it is not part of the record that is
        /// converted and saved. Its setter does not mark the row dirty.
        /// </summary>
        [Bindable(true)]
        public int ConvId
        {
            get => _convId;
            set
            {
                if (_convId != value)
                {
                    _convId = value;
                    RaisePropertyChanged("ConvId");
                }
            }
        }

        private int _convUnitId;
        /// <summary>
        /// Also kept outside _workStruc. It is the key that the NUnitId and DUnitId setters match
        /// against in Parent.UnitList.
        /// </summary>
        [Bindable(true)]
        public int ConvUnitId
        {
            get => _convUnitId;
            set
            {
                if (_convUnitId != value)
                {
                    _convUnitId = value;
                    RaisePropertyChanged("ConvUnitId");
                }
            }
        }

        /// <summary>
        /// The setter resolves the base-unit label in two steps. It finds the UnitList row whose
        /// ConvUnitId equals the new value, then takes the NUnitLabel of the row whose ConvUnitId
        /// equals that row's NBaseUnitId. Example: setting 7 finds row 7, whose NBaseUnitId is 2,
        /// and row 2's NUnitLabel becomes NBaseUnitLabel. If no row 7 exists, the old label stays;
        /// if no row 2 exists, the label becomes null. Both this row and the parent are marked
        /// Change.
        /// </summary>
        [Bindable(true)]
        public int NUnitId
        {
            get => _workStruc.NUnitId;
            set
            {
                if (_workStruc.NUnitId == value) return;
                _workStruc.NUnitId = value;
                var unit = (from CorpConventionUnitCl u in Parent.UnitList where u.ConvUnitId == value select u).FirstOrDefault();
                if (unit != null)
                {
                    NBaseUnitLabel = Parent.UnitList.FirstOrDefault(u=> u.ConvUnitId == unit.NBaseUnitId)?.NUnitLabel;
                }
                RaisePropertyChanged("NUnitId");
                Dirty = RecordStatus.Change;
                _parent.Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// True when the row has a non-empty denominator label. The DUnitId setter raises its
        /// change notification.
        /// </summary>
        public bool IsRatioProduct => !string.IsNullOrEmpty(DUnitLabel);


        /// <summary>
        /// Plain auto-properties outside _workStruc with no change notification. They are filled
        /// only by the lookups in the NUnitId and DUnitId setters.
        /// </summary>
        public string NBaseUnitLabel { get; set; }
        public string DBaseUnitLabel { get; set; }
        #endregion Properties



        /// <summary>
        /// Reads the default of the design-mode metadata for DependencyObject. It is static so that
        /// the static GetConventionUnit can test design mode without an instance.
        /// </summary>
        public static bool StatDesignMode()
        {
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }

        /// <summary>
        /// In design mode it returns before storing the parent, so Parent stays null.
        /// </summary>
        public CorpConventionUnitCl(CorpConventionCl parent)
        {
            if (IsDesignMode()) return;
            _parent = parent;
            _workStruc = default(CorpConventionUnitStruc);
        }

        /// <summary>
        /// The base class is disposed first, then LclEvent if it exists.
        /// </summary>
        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            this.LclEvent?.Dispose();
        }

        /// <summary>
        /// Loads records filtered by x's convention and product ids, then returns the first
        /// WorkList entry matching both ids, wrapped as a new row with no Parent. It returns null
        /// in design mode, when nothing matches, or after logging an exception.
        /// </summary>
        public static CorpConventionUnitCl GetConventionUnit(CorpConventionUnitCl x)
        {
            if (StatDesignMode()) return null;
            var convUnit = CorpConventionUnitClass.CorpConventionUnitClassInstance;
            {
                try
                {
                    convUnit.getAll(new CorpConventionUnitStruc
                    {
                        CorpConventionId = x.CorpConventionId,
                        CorpProductId = x.CorpProductId
                    });
                    // The loop returns on its first match, so it acts as a first-or-null search.
                    foreach (var pItem in convUnit.WorkList.Where(workClass =>
                        workClass.CorpConventionId == x.CorpConventionId &&
                        workClass.CorpProductId == x.CorpProductId).Select(workClass => (CorpConventionUnitCl)workClass))
                    {
                        return pItem;
                    }
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogError(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Exposes the wrapped record held by the row.
        /// </summary>
        public CorpConventionUnitStruc WorkStruc => _workStruc;  



        /// <summary>
        /// The key used by Compare, CompareTo, PrimeUnique and the view model indexer. Changing it
        /// marks only this row, not the parent.
        /// </summary>
        public int CorpConventionUnitId
        {
            get
            {
                return _workStruc.CorpConventionUnitId;
            }
            set
            {
                if (_workStruc.CorpConventionUnitId != value)
                {
                    _workStruc.CorpConventionUnitId = value;
                    RaisePropertyChanged("CorpConventionUnitId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpConventionId
        {
            get
            {
                return _workStruc.CorpConventionId;
            }
            set
            {
                if (_workStruc.CorpConventionId != value)
                {
                    _workStruc.CorpConventionId = value;
                    RaisePropertyChanged("CorpConventionId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpProductId
        {
            get
            {
                return _workStruc.CorpProductId;
            }
            set
            {
                if (_workStruc.CorpProductId != value)
                {
                    _workStruc.CorpProductId = value;
                    RaisePropertyChanged("CorpProductId");
                    Dirty = RecordStatus.Change;
                }
            }
        }        

        /// <summary>
        /// The setter runs a nested lookup. It finds the UnitList row whose ConvUnitId is the new
        /// value, takes its DBaseUnitId, finds the row with that ConvUnitId and takes its
        /// NUnitLabel. DBaseUnitLabel is overwritten only when that label is non-empty, so an
        /// unmatched id keeps the previous label. The parent still learns of the change through the
        /// Dirty setter's BaseChanged call.
        /// </summary>
        public int DUnitId
        {
            get
            {
                return _workStruc.DUnitId;
            }
            set
            {
                if (_workStruc.DUnitId == value) return;
                _workStruc.DUnitId = value;
                var dbaseLabel = Parent.UnitList.FirstOrDefault(u => u.ConvUnitId == Parent.UnitList.FirstOrDefault(u2 => u2.ConvUnitId == value)
                    ?.DBaseUnitId)?.NUnitLabel;
                if (!string.IsNullOrEmpty(dbaseLabel)) DBaseUnitLabel = dbaseLabel;
                RaisePropertyChanged("DUnitId");
                // DBaseUnitLabel follows the denominator; IsRatioProduct is raised because it
                // depends on the denominator.
                RaisePropertyChanged("DBaseUnitLabel");
                RaisePropertyChanged("IsRatioProduct");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Values from 0 to 8 are stored as given; anything else is stored as 3. Example: 12
        /// becomes 3, and so does -1. The equality test uses the raw value, so setting 12 while 3
        /// is stored still writes 3, marks the row Change and raises the notification.
        /// </summary>
        public int DisplayDecPlaces
        {
            get
            {
                return _workStruc.DisplayDecPlaces;
            }
            set
            {
                if (_workStruc.DisplayDecPlaces != value)
                {
                    if ((value >= 0) && (value <= 8))
                    {
                        _workStruc.DisplayDecPlaces = value;
                    }
                    else
                    {
                        _workStruc.DisplayDecPlaces = 3;
                    }
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("DisplayDecPlaces");
                }
            }
        }

        /// <summary>
        /// Marks both this row and the parent Change, like NUnitId. The other id setters mark only
        /// the row.
        /// </summary>
        public int NBaseUnitId
        {
            get
            {
                return _workStruc.NBaseUnitId;
            }
            set
            {
                if (_workStruc.NBaseUnitId != value)
                {
                    _workStruc.NBaseUnitId = value;
                    RaisePropertyChanged("NBaseUnitId");
                    Dirty = RecordStatus.Change;
                    _parent.Dirty = RecordStatus.Change;
                }
            }
        }

        public int DBaseUnitId
        {
            get
            {
                return _workStruc.DBaseUnitId;
            }
            set
            {
                if (_workStruc.DBaseUnitId != value)
                {
                    _workStruc.DBaseUnitId = value;
                    RaisePropertyChanged("DBaseUnitId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// The label is stored in database form and returned in display form. The change test
        /// compares database forms, so a display label that converts to the stored value changes
        /// nothing.
        /// </summary>
        public string ProductLabel
        {
            get
            {
                return ProductsFunc.ProductDisplayLabel(_workStruc.ProductLabel);
            }
            set
            {
                if (_workStruc.ProductLabel != ProductsFunc.ProductDatabaseLabel(value))
                {
                    _workStruc.ProductLabel = ProductsFunc.ProductDatabaseLabel(value);
                    RaisePropertyChanged("ProductLabel");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public string NUnitLabel
        {
            get
            {
                return _workStruc.NUnitLabel;
            }
            set
            {
                if (_workStruc.NUnitLabel != value)
                {
                    _workStruc.NUnitLabel = value;
                    RaisePropertyChanged("NUnitLabel");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public string DUnitLabel
        {
            get
            {
                return _workStruc.DUnitLabel;
            }
            set
            {
                if (_workStruc.DUnitLabel != value)
                {
                    _workStruc.DUnitLabel = value;
                    RaisePropertyChanged("DUnitLabel");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Reads from and writes to the record's Status, so the status travels with the record into
        /// WorkList and setAll. The value first passes through base.Dirty, and whatever the base
        /// keeps is what is stored. Each assignment, including Clean during loading, calls
        /// Parent.BaseChanged when a parent is set.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
                Parent?.BaseChanged();
            }
        }


        /// <summary>
        /// Leaves _workStruc at its default and Parent null. The conversion operator and the view
        /// model use this constructor.
        /// </summary>
        public CorpConventionUnitCl()
        {
            if (IsDesignMode()) return;
        }

        /// <summary>
        /// Throws InvalidOperationException for null. Otherwise it wraps x itself as the row's
        /// record, with no parent.
        /// </summary>
        public static explicit operator CorpConventionUnitCl(CorpConventionUnitStruc x)
        {
            if (x == null) throw new InvalidOperationException();
            return new CorpConventionUnitCl()
            {
                _workStruc = x,
            };
        }
        /// <summary>
        /// Throws InvalidOperationException for null, otherwise returns the row's wrapped record.
        /// </summary>
        public static explicit operator CorpConventionUnitStruc(CorpConventionUnitCl x)
        {
            if (x == null) throw new InvalidOperationException();
            return x._workStruc;
        }

        /// <summary>
        /// Disposes and clears the existing rows, reloads every record and wraps each one as a
        /// Clean row. An exception is logged and can leave the list partly filled. The loading
        /// counter is decremented in finally.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CorpConventionUnitCl> pList)
        {
            IncrementLoading();
            if (IsDesignMode()) return;

            try
            {
                pList.ForEach(p=>p.Dispose());
                pList.Clear();
                CorpConventionUnitClass.CorpConventionUnitClassInstance.getAll();
                foreach (var corpConventionUnitStruc in CorpConventionUnitClass.CorpConventionUnitClassInstance.WorkList)
                {
                    var convUnitCpUnit = (CorpConventionUnitCl) corpConventionUnitStruc;
                    convUnitCpUnit.Dirty = RecordStatus.Clean;
                    pList.Add(convUnitCpUnit);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Walks the list backwards so that removing a Delete row does not shift rows still to be
        /// visited. Insert rows are added to WorkList; Delete rows are removed from pList only. Any
        /// other non-clean status goes straight to setAll, which runs once per non-clean row.
        /// Exceptions are logged and end the loop.
        /// </summary>
        public override void Save(SortableObservableCollection<CorpConventionUnitCl> pList)
        {
            if (IsDesignMode()) return;

            try
            {
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var item = pList[i];
                    if (item.Dirty == RecordStatus.Clean) continue;
                    var workStruc = (CorpConventionUnitStruc) item;
                    switch (item.Dirty)
                    {
                        case RecordStatus.Insert:
                                CorpConventionUnitClass.CorpConventionUnitClassInstance.WorkList.Add(workStruc);
                            break;
                        case RecordStatus.Delete:
                            pList.Remove(item);
                            break; 
                    }
                    CorpConventionUnitClass.CorpConventionUnitClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Insert adds this row's record to WorkList. Delete removes the entry returned by setById
        /// and then clears DeletedList. setAll runs for any status other than Clean.
        /// </summary>
        public override void Save()
        {
            if (IsDesignMode()) return;

            try
            {
                var workStruc = (CorpConventionUnitStruc) this;
                switch (Dirty)
                {
                    case RecordStatus.Insert:                        
                        CorpConventionUnitClass.CorpConventionUnitClassInstance.WorkList.Add(workStruc);
                        break;
                    case RecordStatus.Delete:
                        CorpConventionUnitClass.CorpConventionUnitClassInstance.WorkList.Remove(
                            CorpConventionUnitClass.CorpConventionUnitClassInstance.setById(workStruc));
                        CorpConventionUnitClass.CorpConventionUnitClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
                if (Dirty != RecordStatus.Clean) CorpConventionUnitClass.CorpConventionUnitClassInstance.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Orders rows by CorpConventionUnitId. A null sorts before any row, and two nulls compare
        /// equal.
        /// </summary>
        public int Compare(CorpConventionUnitCl x, CorpConventionUnitCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.CorpConventionUnitId.CompareTo(y.CorpConventionUnitId);
                }
                return 1;
            }
            if (y != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Uses the same ordering by CorpConventionUnitId as Compare, for the non-null case.
        /// </summary>
        public override int CompareTo(CorpConventionUnitCl other)
        {
            return CorpConventionUnitId.CompareTo(other.CorpConventionUnitId);
        }


        /// <summary>
        /// Copies cv's CorpConventionUnitId into the record passed by reference, leaving its other
        /// fields as they are.
        /// </summary>
        public void PrimeUnique(ref CorpConventionUnitStruc workStruc, CorpConventionUnitCl cv)
        {
            workStruc.CorpConventionUnitId = cv.CorpConventionUnitId;
        }

    }
}
