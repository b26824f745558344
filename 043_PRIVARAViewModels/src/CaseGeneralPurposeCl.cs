/*
 * Wraps one case-level row of general-purpose well data (coordinates, location, gradient, tubing
 * diameter, depth, azimuth, gather names, area) as a bindable object that tracks its own changes.
 * Each property setter raises PropertyChanged and marks the object Dirty. The explicit casts and
 * copy methods move the eleven fields between this class and CaseGeneralPurposeStruc. LoadList and
 * Refresh fill a SortableObservableCollection from workCl.WorkList, Update stages pending edits
 * into that work list by Dirty status, and Save also sends them through workCl.setById, with rows
 * matched by CaseCaseId.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Also acts as its own IComparer, ordering by CaseCaseId with null first; CompareTo gives the
    /// same order for non-null values.
    /// </summary>
    public class CaseGeneralPurposeCl : PhdBaseCl<CaseGeneralPurposeCl>, System.Collections.Generic.IComparer<CaseGeneralPurposeCl>
    {

        #region Properties

        /// <summary>
        /// Every setter below follows one pattern. A value equal to the stored one changes nothing.
        /// A new value is stored, raises PropertyChanged with the property's name and sets Dirty to
        /// Change, overwriting whatever status was there, Insert and Delete included. For example,
        /// setting Latitude to 2.0 when it holds 1.5 raises "Latitude" and marks Change, while
        /// setting 1.5 again does nothing.
        /// </summary>
        private int _caseCaseId;
        public int CaseCaseId
        {
            get { return _caseCaseId; }
            set
            {
                if (_caseCaseId != value)
                {
                    _caseCaseId = value;
                    RaisePropertyChanged("CaseCaseId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private double _latitude;
        public double Latitude
        {
            get { return _latitude; }
            set
            {
                if (_latitude != value)
                {
                    _latitude = value;
                    RaisePropertyChanged("Latitude");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private double _longitude;
        public double Longitude
        {
            get { return _longitude; }
            set
            {
                if (_longitude != value)
                {
                    _longitude = value;
                    RaisePropertyChanged("Longitude");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Strings compare by value with !=, so assigning an equal but separate string is not a
        /// change, while null and empty count as different.
        /// </summary>
        private string _location;
        public string Location
        {
            get { return _location; }
            set
            {
                if (_location != value)
                {
                    _location = value;
                    RaisePropertyChanged("Location");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private double _gradient;
        public double Gradient
        {
            get { return _gradient; }
            set
            {
                if (_gradient != value)
                {
                    _gradient = value;
                    RaisePropertyChanged("Gradient");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private double _tubingInnerDiameter;
        public double TubingInnerDiameter
        {
            get { return _tubingInnerDiameter; }
            set
            {
                if (_tubingInnerDiameter != value)
                {
                    _tubingInnerDiameter = value;
                    RaisePropertyChanged("TubingInnerDiameter");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private double _totalDepth;
        public double TotalDepth
        {
            get { return _totalDepth; }
            set
            {
                if (_totalDepth != value)
                {
                    _totalDepth = value;
                    RaisePropertyChanged("TotalDepth");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private double _azimuth;
        public double Azimuth
        {
            get { return _azimuth; }
            set
            {
                if (_azimuth != value)
                {
                    _azimuth = value;
                    RaisePropertyChanged("Azimuth");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private string _gasGather;
        public string GasGather
        {
            get { return _gasGather; }
            set
            {
                if (_gasGather != value)
                {
                    _gasGather = value;
                    RaisePropertyChanged("GasGather");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private string _oilGather;
        public string OilGather
        {
            get { return _oilGather; }
            set
            {
                if (_oilGather != value)
                {
                    _oilGather = value;
                    RaisePropertyChanged("OilGather");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        private double _area;
        public double Area
        {
            get { return _area; }
            set
            {
                if (_area != value)
                {
                    _area = value;
                    RaisePropertyChanged("Area");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Data-access object behind WorkList, getAll, setById and NextInsertedId; every load,
        /// refresh, update and save method below goes through it.
        /// </summary>
        private CaseGeneralPurposeClass workCl;

        public CaseGeneralPurposeCl()
        {
            if (IsDesignMode() == false)
            {
                workCl = CaseGeneralPurposeClass.CaseGeneralPurposeClassInstance;
            }
        }

        /// <summary>
        /// Public entry points for the private copy methods: the first fills an existing object
        /// from a struct, the second writes an object's fields into a struct passed by ref.
        /// </summary>
        public void CopyData(CaseGeneralPurposeStruc pFrom, CaseGeneralPurposeCl pTo)
        {
            CopyToLocal(pFrom, pTo);
        }

        public void CopyData(CaseGeneralPurposeCl pFrom, ref CaseGeneralPurposeStruc pTo)
        {
            CopyToDB(pFrom, ref pTo);
        }

        #endregion Constructors

        #region Copy Methods

        /// <summary>
        /// Assigns through the property setters, so each value that differs from pTo's current one
        /// raises PropertyChanged and marks pTo as Change; callers that load stored data set Dirty
        /// back to Clean afterwards.
        /// </summary>
        private void CopyToLocal(CaseGeneralPurposeStruc pFrom, CaseGeneralPurposeCl pTo)
        {
            pTo.CaseCaseId = pFrom.CaseCaseId;
            pTo.Latitude = pFrom.Latitude;
            pTo.Longitude = pFrom.Longitude;
            pTo.Location = pFrom.Location;
            pTo.Gradient = pFrom.Gradient;
            pTo.TubingInnerDiameter = pFrom.TubingInnerDiameter;
            pTo.TotalDepth = pFrom.TotalDepth;
            pTo.Azimuth = pFrom.Azimuth;
            pTo.GasGather = pFrom.GasGather;
            pTo.OilGather = pFrom.OilGather;
            pTo.Area = pFrom.Area;
        }

        /// <summary>
        /// Writes only the eleven data fields, so other members of pTo, such as Status or
        /// NextInsertedId, keep the values they had; Update() relies on this when it copies onto a
        /// row already taken from WorkList.
        /// </summary>
        private void CopyToDB(CaseGeneralPurposeCl pFrom, ref CaseGeneralPurposeStruc pTo)
        {
            pTo.CaseCaseId = pFrom.CaseCaseId;
            pTo.Latitude = pFrom.Latitude;
            pTo.Longitude = pFrom.Longitude;
            pTo.Location = pFrom.Location;
            pTo.Gradient = pFrom.Gradient;
            pTo.TubingInnerDiameter = pFrom.TubingInnerDiameter;
            pTo.TotalDepth = pFrom.TotalDepth;
            pTo.Azimuth = pFrom.Azimuth;
            pTo.GasGather = pFrom.GasGather;
            pTo.OilGather = pFrom.OilGather;
            pTo.Area = pFrom.Area;
        }

        #endregion Copy Methods

        // INTERNAL CASTING METHODS

        #region Casting Methods

        public static explicit operator CaseGeneralPurposeCl(CaseGeneralPurposeStruc x)
        {

            // A null source throws InvalidOperationException rather than yielding a null object.
            if ((object)x == null) throw new InvalidOperationException();

            // The object initializer runs the setters, so the new object comes out with Dirty set
            // to Change whenever any field differs from its default; LoadList and Refresh reset it
            // to Clean after the cast.
            return new CaseGeneralPurposeCl
            {
                CaseCaseId = x.CaseCaseId,
                Latitude = x.Latitude,
                Longitude = x.Longitude,
                Location = x.Location,
                Gradient = x.Gradient,
                TubingInnerDiameter = x.TubingInnerDiameter,
                TotalDepth = x.TotalDepth,
                Azimuth = x.Azimuth,
                GasGather = x.GasGather,
                OilGather = x.OilGather,
                Area = x.Area
            };
        }



        public static explicit operator CaseGeneralPurposeStruc(CaseGeneralPurposeCl x)
        {

            if (x == null) throw new InvalidOperationException();

            // Builds a fresh struct from the eleven fields only, so other members start at their
            // defaults and callers set Status and NextInsertedId afterwards.
            return new CaseGeneralPurposeStruc
            {
                CaseCaseId = x.CaseCaseId,
                Latitude = x.Latitude,
                Longitude = x.Longitude,
                Location = x.Location,
                Gradient = x.Gradient,
                TubingInnerDiameter = x.TubingInnerDiameter,
                TotalDepth = x.TotalDepth,
                Azimuth = x.Azimuth,
                GasGather = x.GasGather,
                OilGather = x.OilGather,
                Area = x.Area
            };
        }



        #endregion Casting Methods

        // REFRESH, SAVE AND UPDATE METHODS

        #region Methods

        #region Load
        public override void LoadList(SortableObservableCollection<CaseGeneralPurposeCl> pList)
        {

            // The loading counter is raised before the list is cleared and lowered in finally, so
            // it stays balanced even when getAll or a cast throws.
            IncrementLoading();
            try
            {
                // Clearing comes first; if a later step throws, the error is only logged and the
                // caller is left with an empty or partly filled list.
                pList.Clear();

                workCl.getAll();
                foreach (CaseGeneralPurposeStruc doWork in workCl.WorkList)
                {
                    var ciNew = (CaseGeneralPurposeCl)doWork;
                    ciNew.Dirty = RecordStatus.Clean;

                    pList.Add(ciNew); // add at end of current list
                }



            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
            finally
            {
                DecrementLoading();
            }
            return;

        }
        #endregion Load

        #region Refresh
        /// <summary>
        /// Rebuilds pList from the rows already held in WorkList without calling getAll and without
        /// touching the loading counter, so rows staged there by Update appear without a reload.
        /// </summary>
        public override void Refresh(SortableObservableCollection<CaseGeneralPurposeCl> pList)
        {

            try
            {
                pList.Clear();

                foreach (CaseGeneralPurposeStruc doWork in workCl.WorkList)
                {
                    var ciNew = (CaseGeneralPurposeCl)doWork;
                    ciNew.Dirty = RecordStatus.Clean;

                    pList.Add(ciNew); // add at end of current list
                }

            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }

            return;

        }



        public override void Refresh()
        {
            try
            {
                CaseGeneralPurposeStruc pku = new CaseGeneralPurposeStruc();
                // PrimeUnique sets only CaseCaseId on the fresh struct, so the WorkList lookup on
                // the next line is keyed by that id alone.
                PrimeUnique(ref pku, this);
                pku = workCl.WorkList[pku];
                // CopyToLocal goes through the setters and marks the object Change, which is why
                // Dirty is reset right after.
                CopyToLocal(pku, this);
                Dirty = RecordStatus.Clean;
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }

        }
        #endregion Refresh

        #region Update

        /// <summary>
        /// Stages every non-Clean item of pList into WorkList without calling setById; Save(list)
        /// is the form that also writes. It walks from the last index down, the same as Save(list).
        /// </summary>
        public override void Update(SortableObservableCollection<CaseGeneralPurposeCl> pList)
        {
            try
            {
                for (int i = (pList.Count - 1); i >= 0; i--)
                {
                    var vw = pList[i];
                    if (vw.Dirty != RecordStatus.Clean)
                    {
                        CaseGeneralPurposeStruc pku = new CaseGeneralPurposeStruc();
                        PrimeUnique(ref pku, vw);
                        if (vw.Dirty == RecordStatus.Change)
                        {
                            // The stored row found here is replaced by a fresh cast of the view
                            // item, so its other members are not carried over; the new struct is
                            // stored back under the same key with Change status.
                            pku = workCl.WorkList[pku];
                            pku = (CaseGeneralPurposeStruc)vw;
                            pku.Status = RecordStatus.Change;
                            workCl.WorkList[pku] = pku;
                        }
                        else if (vw.Dirty == RecordStatus.Insert)
                        {
                            // New rows get the next inserted id from workCl and are appended to
                            // WorkList with Insert status.
                            pku = (CaseGeneralPurposeStruc)vw;
                            pku.NextInsertedId = workCl.NextInsertedId;
                            pku.Status = RecordStatus.Insert;
                            workCl.WorkList.Add(pku);
                        }
                        if (vw.Dirty == RecordStatus.Delete)
                        {
                            // Deleted items stay in WorkList and pList here; the stored row found
                            // for the key gets Delete status on the value returned.
                            pku = (CaseGeneralPurposeStruc)vw;
                            pku = workCl.WorkList[pku];
                            pku.Status = RecordStatus.Delete;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }

        }

        /// <summary>
        /// Single-object Update. For a change it also sends the row through setById and stores the
        /// result. Inserts are only staged in WorkList. Deletes are removed from WorkList.
        /// </summary>
        public override void Update()
        {

            try
            {
                CaseGeneralPurposeStruc pku = new CaseGeneralPurposeStruc();
                PrimeUnique(ref pku, this);
                if (Dirty == RecordStatus.Change)
                {
                    // The stored row is fetched first and CopyToDB writes only the data fields
                    // onto it, so members such as NextInsertedId are kept; the row is then sent
                    // through setById and the returned struct replaces the stored one.
                    pku = workCl.WorkList[pku];
                    CopyToDB(this, ref pku);
                    pku.Status = RecordStatus.Change;
                    workCl.WorkList[pku] = workCl.setById(pku);

                }
                else if (Dirty == RecordStatus.Insert)
                {
                    CopyToDB(this, ref pku);
                    pku.NextInsertedId = workCl.NextInsertedId;
                    pku.Status = RecordStatus.Insert;
                    workCl.WorkList.Add(pku);
                }
                if (Dirty == RecordStatus.Delete)
                {
                    // Here the key comes from a full cast of this object; the matching stored row
                    // is marked Delete and then removed from WorkList.
                    pku = (CaseGeneralPurposeStruc)this;
                    pku = workCl.WorkList[pku];
                    pku.Status = RecordStatus.Delete;
                    workCl.WorkList.Remove(pku);
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }

        }
        #endregion Update

        #region Save

        /// <summary>
        /// Writes every non-Clean item of pList through workCl.setById and keeps WorkList in step:
        /// changed rows are stored back under their key, inserted rows are sent with the next
        /// inserted id, and deleted rows leave both WorkList and pList.
        /// </summary>
        public override void Save(SortableObservableCollection<CaseGeneralPurposeCl> pList)
        {
             
            try
            {
                // Walking from the last index down keeps the indices of items not yet visited
                // valid when pList.Remove drops a deleted item below.
                for (int i = (pList.Count - 1); i >= 0; i--)
                {
                    var vw = pList[i];
                    if (vw.Dirty != RecordStatus.Clean)
                    {
                        CaseGeneralPurposeStruc pku = new CaseGeneralPurposeStruc();
                        PrimeUnique(ref pku, vw);
                        if (vw.Dirty == RecordStatus.Change)
                        {
                            pku = workCl.WorkList[pku];
                            pku = (CaseGeneralPurposeStruc)vw;
                            pku.Status = RecordStatus.Change;
                            // The struct returned by setById, not the one sent, is what gets
                            // stored in WorkList.
                            pku = workCl.setById(pku);
                            workCl.WorkList[pku] = pku;
                        }
                        else if (vw.Dirty == RecordStatus.Insert)
                        {
                            pku = (CaseGeneralPurposeStruc)vw;
                            pku.NextInsertedId = workCl.NextInsertedId;
                            pku.Status = RecordStatus.Insert;
                            // The returned struct stays only in pku; this branch does not add it
                            // to WorkList.
                            pku = workCl.setById(pku);
                        }
                        if (vw.Dirty == RecordStatus.Delete)
                        {
                            pku = (CaseGeneralPurposeStruc)vw;
                            pku.Status = RecordStatus.Delete;
                            pku = workCl.setById(pku);
                            // After the delete is sent, the row leaves WorkList, DeletedList is
                            // emptied and the view item is dropped from pList.
                            workCl.WorkList.Remove(pku);
                            workCl.WorkList.DeletedList.Clear();
                            pList.Remove(vw);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }


        }
        public override void Save()
        {
            try
            {
                if (Dirty != RecordStatus.Clean)
                {
                    // Update does not change Dirty, so the branches below act on the same status
                    // Update has just handled.
                    Update();
                    CaseGeneralPurposeStruc pku = new CaseGeneralPurposeStruc();
                    PrimeUnique(ref pku, this);
                    if (Dirty == RecordStatus.Change)
                    {
                        pku = workCl.WorkList[pku];

                        pku = (CaseGeneralPurposeStruc)this;
                        pku.Status = RecordStatus.Change;
                        // The row is sent through setById and the returned struct is stored back
                        // under its key.
                        pku = workCl.setById(pku);
                        workCl.WorkList[pku] = pku;
                    }
                    else if (Dirty == RecordStatus.Insert)
                    {
                        pku = (CaseGeneralPurposeStruc)this;
                        pku.NextInsertedId = workCl.NextInsertedId;
                        pku.Status = RecordStatus.Insert;
                        // New rows are sent with the next inserted id, and the returned struct is
                        // appended to WorkList.
                        pku = workCl.setById(pku);
                        workCl.WorkList.Add(pku);
                    }
                    if (Dirty == RecordStatus.Delete)
                    {

                        // Update has already taken the row out of WorkList, so it is sent as it stands.
                        pku = (CaseGeneralPurposeStruc)this;
                        pku.Status = RecordStatus.Delete;
                        pku = workCl.setById(pku);
                        workCl.WorkList.Remove(pku);
                        workCl.WorkList.DeletedList.Clear();
                    }

                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
        }

        // COMPARISON METHODS

        #endregion Save
        #endregion Methods
        #region Comparer
        public int Compare(PRIVARA.ViewModels.CaseGeneralPurposeCl x, PRIVARA.ViewModels.CaseGeneralPurposeCl y)
        {
            // Null sorts before any object and two nulls compare equal; otherwise the ids decide,
            // so ids 3 and 7 give a negative result.
            if (x == null)
            {
                if (y == null)
                {
                    // If x is null and y is null, they're equal.
                    return 0;
                }
                // If x is null and y is not null, y is greater.
                return -1;
            }
            // If x is not null...
            if (y == null)
            // ...and y is null, x is greater.
                return 1;
            return x.CaseCaseId.CompareTo(y.CaseCaseId);
        }
        #endregion Comparer
        #region IComparable Members
        public override int CompareTo(CaseGeneralPurposeCl other)
        {
            return CaseCaseId.CompareTo(other.CaseCaseId);
        }
        #endregion
        #region PrimeUnique
        /// <summary>
        /// Only CaseCaseId is copied, so the struct carries the unique key and nothing else; the
        /// refresh and change lookups in this class are primed this way.
        /// </summary>
        public void PrimeUnique(ref CaseGeneralPurposeStruc workStruc, CaseGeneralPurposeCl cv)
        {
            /* prime the unique index values here */
            workStruc.CaseCaseId = cv.CaseCaseId;
        }
        #endregion
    }
}
