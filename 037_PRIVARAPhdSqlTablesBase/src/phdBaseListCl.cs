/*
 * A generic list that raises add, change and delete events through the shared event manager and
 * records removed elements in a deleted list, so callers can later act on what was removed. Event
 * labels come from the element type name; for example, GraphSegmentInfoStruc gives
 * GraphSegmentInfoListAdded, GraphSegmentInfoListChanged and GraphSegmentInfoListDeleted. Add,
 * Insert, the indexers and the Remove methods fire events unless the matching EventsOff flag is
 * set, and each fired event sets ListDirty. Lookups by element and the NoDuplicates check use
 * BinarySearch, so they rely on the list being kept sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;


namespace PRIVARA.PhdSql.Tables.Base
{
    public class phdBaseListCl<t> : List<t>
    {

        PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;

        private int nextInsertedId = 0;
        private List<t> deletedList = null;
        /// <summary>
        /// Holds the element most recently recorded by saveToDeleted(int).
        /// </summary>
        private t deletedHolder;

        private string  typeLabel;

        public IComparer<t> iComp { get; set; }

        /// <summary>
        /// Public so a caller can replace the labels that buildEvents sets; events are fired under
        /// whatever label is current.
        /// </summary>
        public string AddEvLabel = null;
        public string ChangeEvLabel = null;
        public string DeleteEvLabel = null;

        public bool IsClone { get; set; }
        public bool NoDuplicates { get; set; }

        public bool AddEventsOff { get; set; }
        public bool ChangeEventsOff { get; set; }
        public bool DeleteEventsOff { get; set; }

        public Boolean ListDirty { get; set; }

        public phdBaseListCl()
            : base()
        {
            deletedList = new List<t>();
            buildEvents();

            NoDuplicates = false;
            IsClone = false;
        }

        public phdBaseListCl(int maxCapacity)
            : base(maxCapacity)
        {
            deletedList = new phdBaseListCl<t>();
            buildEvents();

            NoDuplicates = false;
            IsClone = false;
        }

        public phdBaseListCl(IComparer<t> ic)
            : base()
        {
            iComp = ic;
            deletedList = new phdBaseListCl<t>();
            buildEvents();

            NoDuplicates = false;
            IsClone = false;
        }

        /// <summary>
        /// Copies through Add, so each copied element fires an add event under this list's label
        /// and sets ListDirty. NoDuplicates is still false during the copy, so duplicates are
        /// copied too.
        /// </summary>
        public phdBaseListCl(phdBaseListCl<t> currentList)
        {
            t tempStruc = default(t);

            deletedList = new phdBaseListCl<t>();
            buildEvents();

            for( int i = 0; i < currentList.Count; i ++ )
            {
                tempStruc = currentList[i];
                this.Add(tempStruc);
            }
            IsClone = false;
            NoDuplicates = false;

        }

        /// <summary>
        /// Empties the list through the base class: no delete events, no entries in the deleted
        /// list, and IsClone is left as it is.
        /// </summary>
        public void clearDeckSegments()
        {
            base.Clear();
        }

        public void clearSchedSegments()
        {
            base.Clear();
        }

        /// <summary>
        /// Only a list whose runtime type is exactly phdBaseListCl of GraphSegmentInfoStruc removes
        /// its elements one at a time, so each goes to the deleted list and raises a delete event.
        /// A derived list type does not match the string. Every other list empties at once with no
        /// events and also empties its deleted list.
        /// </summary>
        public new void Clear()
        {
            IsClone = false;
            if (GetType().ToString() == "PRIVARA.PhdSql.Tables.Base.phdBaseListCl`1[PRIVARA.PhdSql.Tables.GraphSegmentInfoStruc]")
            {
                for (int i = Count - 1; i >= 0; i--)
                    RemoveAt(i);
            }
            else
            {
                base.Clear();
                if (deletedList != null)
                    deletedList.Clear();
            }
        }

        /// <summary>
        /// Removes from the last index down, so each RemoveAt sees a valid index and no later
        /// elements shift. Every element is recorded as deleted and raises a delete event when
        /// those are on.
        /// </summary>
        public void ClearList()
        {
            for (int i = Count - 1; i >= 0; i--)
                RemoveAt(i);
        }

        public List<t> DeletedList
        {
            get { return deletedList; }
            set { deletedList = value; }
        }

        /// <summary>
        /// Reading increments before returning: after setting 0, the reads give 1, 2, 3; after
        /// setting 10, the next read gives 11.
        /// </summary>
        public int NextInsertedId
        {
            get { nextInsertedId++; return nextInsertedId; }
            set { nextInsertedId = value; }
        }


        /*
         * Index
         * index property override
         */
        new public t this[int index]
        {
            // Send index to the collection's default property.
            get { return base[index]; }

            // Call the OnChangeEvent event, update value.
            set { base[index] = value; OnChangeEvent(index); }
        }

        /// <summary>
        /// The element is located with BinarySearch, so the list must already be sorted by IComp.
        /// The setter overwrites the found element with the assigned value.
        /// </summary>
        public t this[t index, IComparer<t> IComp]
        {
            get
            {
                int ndx;

                if (IComp == null)   //comparitor is null.
                    throw new NullReferenceException("IComparer Instance used as parameter is null, method Getter.");

                ndx = BinarySearch(index, IComp);
                if (ndx < 0)      //ndx not found.
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx, "Element was not found in the current list, method Getter.");

                return this[ndx];
            }

            set
            {
                int ndx;

                if (IComp == null)   //comparitor is null.
                    throw new NullReferenceException("IComparer Instance used as parameter is null, method Setter.");

                ndx = BinarySearch(index, IComp);
                if (ndx < 0)      //ndx not found.
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx, "Element was not found in the current list, method Setter.");

                this[ndx] = value;
                OnChangeEvent(ndx);
                return;
            }
        }

        /*
         * index override using BinarySearch replacing integer with t
         */
        public t this[t index]
        {
            get
            {
                int ndx;

                // Uses the default comparer for t, so t must be comparable and the list sorted in
                // that order; a miss throws with the negative search result in the message.
                ndx = BinarySearch(index);
                if (ndx < 0)      //ndx not found.
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx, "Element was not found in the current list, method Getter.");

                return this[ndx];
            }

            set
            {
                int ndx;

                ndx = BinarySearch(index);
                if (ndx < 0)      //ndx not found.
                    throw new ArgumentOutOfRangeException("Index, Value " + ndx, "Element was not found in the current list, method Setter.");

                this[ndx] = value;
                OnChangeEvent(ndx);
            }

        }

        /*
         * Add
         * add to list override 
         */

        public virtual new void Add(t item)
        {
            // The duplicate check is a binary search with the default comparer; a found duplicate
            // throws, and nothing is added or fired.
            if( NoDuplicates )
            {
                if (IsInList(item) == false)
                {
                    base.Add(item);
                    // The new element sits at Count - 1, and OnAddEvent may replace it with the
                    // DbData a handler leaves in the event arguments.
                    OnAddEvent(Count - 1);
                }
                else
                    throw new Exception("Attempt to add a Duplicate Record.");
            }
            else
            {
                base.Add(item);
                OnAddEvent(Count - 1);
            }
        }

        /*
         * AddFromRead
         * add to list, no event fired
         */
        public virtual void AddFromRead(t item)
        {
            // Used when loading rows: no event is fired and ListDirty is not set, but NoDuplicates
            // still applies.
            if (NoDuplicates)
            {
                if (IsInList(item) == false)
                    base.Add(item);
                else
                    throw new Exception("Attempt to add a Duplicate Record.");
            }
            else
                base.Add(item); 
        }

        /*
         * IsInList
         */
        private bool IsInList(  t item  )
        {
            bool tf;

           if( BinarySearch(item) >= 0 )
                tf = true;
           else
                tf = false;

           return tf;
        }
        /*
         * Insert
         * insert to list override
         */
        public new void Insert(int ndx, t item)
        {
            // Only an index out of range is translated here; a duplicate raises the plain
            // Exception above unchanged.
            try
            {
                if (NoDuplicates)
                {
                    if (IsInList(item))
                        throw new Exception("Attempt to add a duplicate row.");
                    else
                    {
                        base.Insert(ndx, item);
                        OnAddEvent(ndx);
                    }

                }

                else
                {
                    base.Insert(ndx, item);
                    OnAddEvent(ndx);
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new ArgumentOutOfRangeException("Index, Value " + ndx, "Insert called with an invalid index. RemoveAt");
            }
        }


        /*
         * findIndex
         * locates an item in the current list, returns the index.
         */

        public int findIndex( t item )
        {
            // Returns the element's index, or a negative number when the default-comparer search
            // does not find it.
            return BinarySearch(item);
        }

         /*
         * Remove
         * remove to list override
         * Save the struc to delete on commit.
         */
        public new void Remove(t item)
        {
            // The item is recorded and the delete event fired even when base.Remove finds no equal
            // element to remove.
            saveToDeleted(item);
            base.Remove(item);
            OnDeleteEvent(item);
        }

        public void deleteElement(t item)
        {
            // Removes without recording the element in the deleted list and without an event.
            base.Remove(item);
        }
        /*
         * RemoveAt
         * remove to list override
         * Save the struc to delete on commit.
         */
        public new void RemoveAt(int ndx)
        {
            try
            {
                // Recording first means an invalid index throws before anything is removed or
                // fired.
                saveToDeleted(ndx);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new ArgumentOutOfRangeException("Index, Value " + ndx, "Remove At called with an invalid index. saveToDeleted");
            }


            // The delete event is raised while the element is still in the list, and the element
            // is removed only afterwards.
            OnDeleteEvent(this[ndx]);
            base.RemoveAt(ndx);
        }

         /*
         * RemoveRange
         * remove a range to list override
         * Save the struc to delete on commit.
         */
        public new void RemoveRange(int startNdx, int numberToRemove)
        {

            // An empty list returns at once; this is what makes RemoveAll on an empty list, which
            // passes -1 as the end, do nothing.
            if (Count <= 0)
                return;

            try
            {
                // numberToRemove is the inclusive end index, as RemoveAll passes Count - 1.
                for (int i = startNdx; i <= numberToRemove; i++)
                {
                    saveToDeleted(i);
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new ArgumentOutOfRangeException("Index, Value " + startNdx, "Remove At called with an invalid index. RemoveRange");
            }
 
            try
            {
                // Only one delete event is raised for a range, carrying the element at the end
                // index. For RemoveRange(2, 4), indexes 2, 3 and 4 are recorded, one event carries
                // element 4, and three elements are removed.
                OnDeleteEvent(this[numberToRemove]);
                base.RemoveRange(startNdx, numberToRemove - startNdx + 1);
            }
            catch (Exception ex)
            {
                // Any failure here surfaces as PhdDbException carrying the original message.
                throw new PhdDbException(ex.Message);
            }
        }

        public void RemoveAll()
        {
             // Delete events are turned off for the bulk removal and the caller's setting is put
             // back afterwards; every element is still recorded in the deleted list.
             bool currDelState = DeleteEventsOff;
             DeleteEventsOff = true;
             RemoveRange(0, Count-1);
             DeleteEventsOff = currDelState;
        }

         /*
         * saveDeleted
         * for each item removed that is not an insert.
         */


        public void saveToDeleted(t item)
        {
            // Public so a caller can record an element as deleted without removing it from this
            // list.
            deletedList.Add(item);
        }

        private void saveToDeleted(int ndx)
        {  
            deletedHolder = this[ndx];
            deletedList.Add(deletedHolder);
        }

        /*
         * Add List Event
         */
        protected virtual void OnAddEvent(int ndx)
        {
            if (AddEventsOff == true)
                return;

            bool  changeOff;

            // Handlers receive the element and the label and may change DbData, which is then
            // written back into the list at the same index.
            PhdDbEventArgs<t> addEb = new PhdDbEventArgs<t>(this[ndx], AddEvLabel);
            evMgr.Fire<PhdDbEventArgs<t>>(AddEvLabel, this, addEb);
            //Assume there is a change event on an Add.
            changeOff = ChangeEventsOff;
            // Change events are turned off for the write-back, so storing DbData does not also
            // raise a change event, and are then restored.
            ChangeEventsOff = true;
            this[ndx] = addEb.DbData;       //should update the indexed value.
            ChangeEventsOff = changeOff;
            ListDirty = true;
        }

        /* 
         * Change List Event
         */

        protected void OnChangeEvent(int ndx)
        {
            if (ChangeEventsOff == true)
                return;

            bool  changeOff;

            PhdDbEventArgs<t> changeEb = new PhdDbEventArgs<t>(this[ndx], ChangeEvLabel);
            evMgr.Fire<PhdDbEventArgs<t>>(ChangeEvLabel, this, changeEb);
            // The guard above returned if change events were off, so changeOff is false here.
            // Because the write-back runs with change events off, it cannot call this method
            // again.
            changeOff = ChangeEventsOff;
            ChangeEventsOff = true;
            this[ndx] = changeEb.DbData;
            ChangeEventsOff = changeOff;
            ListDirty = true;
        }

        /*
         * Delete List Event
         */
        protected void OnDeleteEvent(t struc)
        {
            if (DeleteEventsOff == true)
                return;

            // No write-back is done, since the element has left the list or is about to.
            PhdDbEventArgs<t> deleteEb = new PhdDbEventArgs<t>(struc, DeleteEvLabel);
            evMgr.Fire<PhdDbEventArgs<t>>(DeleteEvLabel, this, deleteEb);

            ListDirty = true;
        }

        /*
         *    Event Labels
         */

        private void buildEvents()
        {
            // Builds the labels from the type's simple name, the text after the last dot. A name
            // containing Struc loses its last five characters, and any other name loses its last
            // character, so a name ending in s drops the s. ListAdded, ListChanged and ListDeleted
            // are then appended.
            typeLabel = typeof(t).ToString();
            int loc = typeLabel.LastIndexOf(".");
        
            //Remove namespace
            typeLabel = typeLabel.Remove(0, loc + 1);

            if (typeLabel.Contains("Struc"))
            {
                //Remove Struc from the label
              typeLabel = typeLabel.Substring(0,   typeLabel.Length - 5);
            }
            else
            {
                loc = typeLabel.LastIndexOf(".");
                typeLabel = typeLabel.Substring(0, typeLabel.Length - 1);
            }

  
            AddEvLabel =  typeLabel.Trim() + "ListAdded";
            ChangeEvLabel = typeLabel.Trim() + "ListChanged";
            DeleteEvLabel = typeLabel.Trim() + "ListDeleted";
        }



    }
}
