using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Keeps Status in step with edits. Rows added through this list become Inserted, and rows
    /// replaced by index become Updated unless already Inserted.
    /// </summary>
    public class IdLabelsList : phdBaseListCl<CorpIdCodesStruc>
    {
        public override void Add(CorpIdCodesStruc item)
        {
            // user has toggled the status to Insert
            item.Status = RecordStatus.Insert;
            // The struct argument is a copy, so the status change reaches the list only through
            // this call.
            base.Add(item);
        }
        public void Insert(int ndx, CorpIdCodesStruc item)
        {
            item.Status = RecordStatus.Insert;
            base.Insert(ndx, item);
        }
        public new CorpIdCodesStruc this[int index]
        {
            get
            {
                CorpIdCodesStruc retVal = base[index];
                return (retVal);
            }
            set
            {
                // this is not a new row, that is handled by the Add() or Insert routines - that should be an Edit
                if (value.Status != RecordStatus.Insert){value.Status = RecordStatus.Change;}
                base[index] = value;
            }
        }
        /// <summary>
        /// Indexer for getting w/o having to end up wherever the element was 
        /// after binarysearch
        /// </summary>
        /// <param name="index">row in the collection tocheck</param>
        /// <param name="struc">the structure to compare against</param>
        /// <returns>structure that was passed in in the param list</returns>
        public CorpIdCodesStruc this[int index,CorpIdCodesStruc struc]
        {
            // Plain positional access. The getter ignores the struc argument, and the setter
            // stores the assigned value without touching Status.
            get
            {
                return (base[index]);
            }
            set
            {
                base[index] = value;
            }
        }
        public CorpIdCodesStruc this[CorpIdCodesStruc index]
        {
            get
            {
                // Relies on the list being in CorpIdCodeId order, the key
                // CorpIdCodesStruc.CompareTo uses.
                int ndx = base.BinarySearch(index);
                return (this[ndx]);
            }
            set
            {
                bool found = false;
                if (index.Status != RecordStatus.Insert)
                {
                    index.Status = RecordStatus.Change;
                }
                // Linear scan by id. The match is stored through the int indexer, which keeps an
                // Inserted status, and no match throws.
                for (int i = 0; i < base.Count; i++)
                {
                    if (this[i].CorpIdCodeId == index.CorpIdCodeId)
                    {
                        this[i] = value;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    throw new Exception("Attempt to update a list element that does not exist.");
                }
            }
        }
    }
}
