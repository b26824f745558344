using System;
using System.Collections.Generic;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Production record for one month of a case product. Compare orders records by ProductionMonth
    /// only, so two records in the same month compare as equal whatever their other fields.
    /// </summary>
    public class MonthProductionStruc : IComparer<MonthProductionStruc>, Common.Interfaces.IMonthProduction
    {
        private RecordStatus status;
        private DateTime productionMonth;
        private double productionAmount;

        #region Properties
        public int CaseId { get; set; }
        public int CorpProductId { get; set; }

        internal int DefaultDay { get; set; }

        /// <summary>
        /// Get and set the production month. If the defaultDay is valid (not 0),
        /// then use the defaultDay with year and month portion passed in.
        /// If the defaultday is 0, then use the day passed in.
        /// </summary>
        public DateTime ProductionMonth
        {
            get { return productionMonth; }
            set
            {
                // With the default DefaultDay of 15, setting any date in March 2020 stores 15
                // March 2020, so every record in a month lands on one day. A DefaultDay above the
                // month's length, such as 31 in February, makes the DateTime constructor throw.
                if (DefaultDay > 0)
                    productionMonth = new DateTime(value.Year, value.Month, DefaultDay);
                else
                    productionMonth = new DateTime(value.Year, value.Month, value.Day);
            }
        }
        public int CorpScenarioId { get; set; }
        /// <summary>
        /// get and set production amount. When value set, the CumToDate amount is updated with the 
        /// change.
        /// </summary>
        public double ProductionAmount
        {
            get { return productionAmount; }
            set
            {
                // CumToDate moves by the difference between the new and old amount: going from 100
                // to 130 adds 30, and going from 130 to 90 subtracts 40. Setting the same value
                // leaves it unchanged.
                if (value > productionAmount)
                    CumToDate += (value - productionAmount);
                else if (value < productionAmount)
                    CumToDate -= (productionAmount - value);
                // The field is assigned after the adjustment because the adjustment reads the old
                // amount. Setting CumToDate first and then ProductionAmount adds the amount on top
                // of it.
                productionAmount = value;
            }
        }
        public double CumToDate { get; set; }
        /// <summary>
        /// Gets and sets the record status. Once the status is Added it is kept.
        /// The EventManager fires events based on the value being set.
        /// The status Add is currently being ignored because it must be hanlded by Parent monthly list class.
        /// </summary>
        public RecordStatus Status
        {
            get { return status; }
            set
            {
                // Once a record is Added it stays Added, so a later Changed or Deleted does not
                // hide that the row is new. The event below still fires for the requested value.
                if (status != RecordStatus.Insert)
                    status = value;

                EventManager.PhdDbEventArgs<MonthProductionStruc> e = new PRIVARA.EventManager.PhdDbEventArgs<MonthProductionStruc>(this,
                    "ProductionList");
                string type = "Missing";

                // Events are chosen from the value passed in, not the stored status. Deleting an
                // Added record therefore fires the delete event while the status remains Added.
                switch (value)
                {
                    case RecordStatus.Change:
                        type = "MonthProductionListChanged";
                        EventManager.PhdEventMgrCl.EventManager.Fire<EventManager.PhdDbEventArgs<MonthProductionStruc>>(type, this, e);
                        break;
                    case RecordStatus.Delete:
                        type = "MonthProductionListDeleted";
                        EventManager.PhdEventMgrCl.EventManager.Fire<EventManager.PhdDbEventArgs<MonthProductionStruc>>(type, this, e);
                        break;
                    // Added and any other status raise no event here.
                    default:
                        break;
                } // end switch
            } // end set
        }
        /// <summary>
        /// Gets or sets the current row index of this struc in a PRIVARA Datagrid. This value is not nullable.
        /// If no value is applicable, set equal to -1
        /// </summary>
        public int RowIndex { get; set; }
        /// <summary>
        /// Gets or sets the current column name of this struc in a PRIVARA datagrid. This value is not nullable.
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// Gets or sets the state telling wh ethe monthly Production Struc is a forecast projection
        /// which effects the cell editing and formating in a datagrid.
        /// </summary>
        public bool IsForecastCell { get; set; }

        #endregion

        public MonthProductionStruc()
        {
            // The parameterless constructor pins dates to the 15th. Pass 0 to the other
            // constructor to keep the day that is supplied.
            DefaultDay = 15;
        }

        public MonthProductionStruc(int defDay)
        {
            this.DefaultDay = defDay;
        } // end constructor

        public int Compare(MonthProductionStruc ls, MonthProductionStruc rs)
        {
            return ls.ProductionMonth.CompareTo(rs.ProductionMonth);
        }
    } // end MonthProductionStruc

    public class CaseAdjOwnershipList : phdBaseListCl<CaseAdjOwnershipStruc>
    {
        /// <summary>
        /// New rows get ids -1, -2, -3 and so on, which keeps them apart from positive database
        /// ids. The sequence belongs to this list instance only.
        /// </summary>
        private SequenceGenerator sg = new SequenceGenerator(-1, -1);

        #region Methods
        /// <summary>
        /// Changes inherited method add by changing the newly adding structures adjussted ownership ID to a new
        /// negative value for a new record. In addition, status is set to added. Method must be used when inserting an
        /// item in the list.
        /// </summary>
        /// <param name="item">CaseAdjOwnershipStruc to be added to the list</param>
        public void Add(CaseAdjOwnershipStruc item)
        {
            // Each Add uses up one negative id, even for a struc that already has an id. This
            // overwrites any id a row loaded from the database already had.
            item.CaseAdjOwnershipId = this.sg.NextValue;
            item.Status = RecordStatus.Insert;
            base.Add(item);
        } // end public void Add()

        /// <summary>
        /// Same as the Add method but for a collection instead of one item.
        /// </summary>
        /// <param name="items">Generic enumerable list of CaseAdjOwnershipStructs</param>
        public void AddRange(IEnumerable<CaseAdjOwnershipStruc> items)
        {
            foreach (CaseAdjOwnershipStruc cols in items)
                Add(cols);

        } // end public void AddRange()    
        /// <summary>
        /// Same as Add, but for insert of individual items.
        /// </summary>
        /// <param name="index">Index where to insert the passed in struc.</param>
        /// <param name="item">The struc to be inserted.</param>
        public void Insert(int ndx, CaseAdjOwnershipStruc item)
        {
            item.CaseAdjOwnershipId = this.sg.NextValue;
            item.Status = RecordStatus.Insert;
            base.Insert(ndx, item);
        } // end public void Insert()

        /// <summary>
        /// Same as AddRange, but for insert for collections.
        /// </summary>
        /// <param name="ndx">Index to start inserting the passed in collection.</param>
        /// <param name="items">The collection to insert at the passed in index.</param>
        public void InsertRange(int ndx, IEnumerable<CaseAdjOwnershipStruc> items)
        {
            // items is enumerated twice, once here and once by base.InsertRange, so it must yield
            // the same objects both times. A lazily built sequence that creates new objects would
            // insert rows with no id or status.
            foreach (CaseAdjOwnershipStruc cols in items)
            {
                cols.CaseAdjOwnershipId = this.sg.NextValue;
                cols.Status = RecordStatus.Insert;
            } // end foreach
            base.InsertRange(ndx, items);
        } // end public void InsertRange()

        #endregion
        public new CaseAdjOwnershipStruc this[int ndx]
        {
            get { return base[ndx]; }
            set
            {
                // Setting by position marks the row Changed unless it is Added, which keeps an
                // insert from turning into an update.
                if (value.Status != RecordStatus.Insert)
                    value.Status = RecordStatus.Change;
                base[ndx] = value;
            }
        } // end indexer Rowstatus

        /// <summary>
        /// Indexers to return or set a case adjusted ownership struc found by a binary search of the list.
        /// </summary>
        public CaseAdjOwnershipStruc this[CaseAdjOwnershipStruc index]
        {
            get
            {
                // This search only works if the list is sorted by the struc's default comparison.
                // A negative result means not found and is thrown rather than returned.
                int ndx = this.BinarySearch(index);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Getter.");
                return this[ndx];
            } // end Getter
            set
            {
                int ndx = this.BinarySearch(index);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Setter.");
                // This goes through the int indexer, so the Added and Changed status rules apply
                // here too.
                this[ndx] = value;
            } // end Setter
        } // end Indexer Entity type

        /// <summary>
        /// Overloaded indexer to pass in an index struc and an IComparer<CaseAdjOwnershipStruc> parameter to do the binary search. Used 
        /// if the passed in index struc has different key fields the list was sortered by.
        /// </summary>
        /// <param name="index">Index struc used to search list.</param>
        /// <param name="IComp">IComparer used to make the comparison.</param>
        /// <returns>The index into the list where this item is located.</returns>
        public CaseAdjOwnershipStruc this[CaseAdjOwnershipStruc index, IComparer<CaseAdjOwnershipStruc> IComp]
        {
            get
            {
                // A null comparer is checked here and reported as NullReferenceException rather
                // than ArgumentNullException.
                if (IComp == null)
                    throw new NullReferenceException("IComparer Instance used as parameter is null, method Getter.");
                // The list must already be sorted by IComp, or the binary search can miss existing
                // rows.
                int ndx = this.BinarySearch(index, IComp);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Getter.");
                return this[ndx];
            } // end Getter
            set
            {
                if (IComp == null)
                    throw new NullReferenceException("IComparer Instance used as parameter is null, method Setter.");
                int ndx = this.BinarySearch(index, IComp);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Setter.");
                this[ndx] = value;
            } // end Setter
        } // end indexer


    } // end class AdjCaseOwnershipList

    public class CaseOwnershipListCl : phdBaseListCl<CaseOwnershipStruc>
    {

        /// <summary>
        /// The ids here are independent of CaseAdjOwnershipList, so both lists can hand out -1.
        /// </summary>
        private SequenceGenerator sg = new SequenceGenerator(-1, -1);

        #region Methods
        /// <summary>
        /// Changes inherited method add by changing the newly adding structures case ownership ID to a new
        /// negative value for a new record. In addition, status is set to added. Method must be used when
        /// inserting an item into the list.
        /// </summary>
        /// <param name="item">CaseOwnershipStruc to be added to the list</param>
        public void Add(CaseOwnershipStruc item)
        {
            item.CaseOwnershipId = this.sg.NextValue;
            item.Status = RecordStatus.Insert;
            base.Add(item);
        } // end public void Add()

        /// <summary>
        /// Same as the Add Method but for a collection instead of individual elements.
        /// </summary>
        /// <param name="items">Generic enumerable list of CaseOwnershipStructs</param>
        public void AddRange(IEnumerable<CaseOwnershipStruc> items)
        {
            foreach (CaseOwnershipStruc cols in items)
                Add(cols);

        } // end public void AddRange() 
        /// <summary>
        /// Same as Add, but for use when inserting individual items into the list.
        /// </summary>
        /// <param name="index">index to insert the item</param>
        /// <param name="item">CaseOwnershipStruc tp insert in the list at index.</param>
        public void Insert(int ndx, CaseOwnershipStruc item)
        {
            item.CaseOwnershipId = this.sg.NextValue;
            item.Status = RecordStatus.Insert;
            base.Insert(ndx, item);
        } // end public void Insert()

        /// <summary>
        /// Same as AddRange() but for use when inserting a collection.
        /// </summary>
        /// <param name="ndx">Index where to insert the collection.</param>
        /// <param name="items">CaseOwnership structs to be inserted into the list.</param>
        public void InsertRange(int ndx, IEnumerable<CaseOwnershipStruc> items)
        {
            foreach (CaseOwnershipStruc cols in items)
            {
                cols.CaseOwnershipId = this.sg.NextValue;
                cols.Status = RecordStatus.Insert;
            } // end foreach
            base.InsertRange(ndx, items);
        } // end public void InsertRange()
        #endregion

        public new CaseOwnershipStruc this[int ndx]
        {
            get { return base[ndx]; }
            set
            {
                // Unlike the adjusted list, this marks the whole list dirty instead of changing
                // the row's status.
                base[ndx] = value;
                base.ListDirty = true;
            }
        } // end indexer Rowstatus

        /// <summary>
        /// Indexers to return or set a case ownership struc found by a binary search of the list.
        /// </summary>
        public CaseOwnershipStruc this[CaseOwnershipStruc index]
        {
            get
            {
                int ndx = this.BinarySearch(index);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Getter.");
                return this[ndx];
            } // end Getter
            set
            {
                int ndx = this.BinarySearch(index);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Setter.");
                this[ndx] = value;
                // ListDirty is set again after the int indexer has already set it; the result is
                // the same.
                base.ListDirty = true;
            } // end Setter
        } // end Indexer Entity type

        /// <summary>
        /// Overloaded indexer to pass in an index struc and an IComparer<CaseOwnershipStruc> parameter to do the binary search. Used 
        /// if the passed in index struc has different key fields the list was sortered by.
        /// </summary>
        /// <param name="index">Index struc used to search list.</param>
        /// <param name="IComp">IComparer used to make the comparison.</param>
        /// <returns>The index into the list where this item is located.</returns>
        public CaseOwnershipStruc this[CaseOwnershipStruc index, IComparer<CaseOwnershipStruc> IComp]
        {
            get
            {
                if (IComp == null)
                    throw new NullReferenceException("IComparer Instance used as parameter is null, method Getter.");
                int ndx = this.BinarySearch(index, IComp);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Getter.");
                return this[ndx];
            } // end Getter
            set
            {
                if (IComp == null)
                    throw new NullReferenceException("IComparer Instance used as parameter is null, method Setter.");
                int ndx = this.BinarySearch(index, IComp);
                if (ndx < 0)
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(), "Element was not found in the current list, method Setter.");
                this[ndx] = value;
                base.ListDirty = true;
            } // end Setter
        } // end indexer
    } // end class CaseOwnershipListCl

}
