/*
 * Keeps a list of report entries ordered by report id so that they can be found by binary search.
 * Add appends an entry and re-sorts the list. Remove, both update overloads and getElement build a
 * probe element that holds only a report id and search for it, which works because comparison
 * looks at reportId alone. The update that changes a report id re-sorts afterwards, because a
 * binary search is only meaningful on a sorted list. With exactly one entry, the remove, update
 * and lookup methods act on that entry without searching.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// Entries are ordered by reportId alone, for both List.Sort and BinarySearch, so two entries
    /// with equal ids compare as equal whatever their guids.
    /// </summary>
    class ReportIdClass : IComparable<ReportIdClass>, IComparer<ReportIdClass>
    {
        internal string guid;
        internal string readerGuid;
        internal int reportId;
        internal int reportNamesId;
        internal PhdWaitHandle rptWait;

        public int CompareTo(ReportIdClass struc)
        {
            return reportId.CompareTo(struc.reportId);
        }

        public int Compare(ReportIdClass ls, ReportIdClass rs)
        {
            return ls.reportId.CompareTo(rs.reportId);
        }
    }


    public class ReportIdList
    {
        private List<ReportIdClass> idList;


        internal ReportIdList () 
        {
            idList = new List<ReportIdClass>();
        }

        internal int Count 
        {
            get 
            {
                return idList.Count;
            }
        }

        /// <summary>
        /// Returns the new entry's index after sorting; for example, adding id 7 to ids 3 and 9
        /// returns 1. If another entry already has the same id, BinarySearch may return that
        /// entry's index instead.
        /// </summary>
        internal int Add (int reportId, int rptNamesId, string guid, string readerGuid)
        {
            ReportIdClass idElem = new ReportIdClass();
            idElem.guid = guid;
            idElem.reportId = reportId;
            idElem.reportNamesId = rptNamesId;
            idElem.readerGuid = readerGuid;

            idList.Add(idElem);

            idList.Sort();

            int ndx;
            if (idList.Count > 0)
            {
                ndx = idList.BinarySearch(idElem);
            }
            else 
            { 
                ndx = 0;
            }

            return ndx;
        }
        
        /// <summary>
        /// Returns the removed index. With a single entry, that entry is removed whatever its id
        /// and 0 is returned; otherwise an id not in the list throws.
        /// </summary>
        internal int remove (int reportId)
        {
            ReportIdClass idElem = new ReportIdClass();

            int ndx = 0;
            idElem.reportId = reportId;
            if (idList.Count == 1)
            {
                idList.RemoveAt(0);
            }
            else 
            {
                ndx = idList.BinarySearch(idElem);
                if (ndx < 0)
                {
                    throw new Exception ("Report Id was not found.");
                }
                idList.RemoveAt(ndx);
            }
            return ndx;
        }

        internal int update(int oldId, int reportId, int rptNamesId)
        {          
            ReportIdClass idElem;
            int ndx;

            // With a single entry it is rewritten without checking oldId. Otherwise the list is
            // re-sorted after reportId changes so later binary searches stay valid.
            if (idList.Count == 1)
            {
                idList[0].reportId = reportId;
                idList[0].reportNamesId = rptNamesId;
                ndx = 0;
            }
            else
            {
                idElem = new ReportIdClass();
                idElem.reportId = oldId;
                ndx = idList.BinarySearch(idElem);
                idList[ndx].reportId = reportId;
                idList[ndx].reportNamesId = rptNamesId;
                idList.Sort();
            }

            return ndx;
        }

        /// <summary>
        /// Only attaches the wait handle to the entry with this reportId; the list is not re-sorted
        /// because no id changes.
        /// </summary>
        internal int update (int reportId, PhdWaitHandle rptWait)
        {
            ReportIdClass idElem;
            int ndx;

            if (idList.Count == 1)
            {
                idList[0].rptWait = rptWait;
                ndx = 0;
            }
            else
            {
                idElem = new ReportIdClass();
                idElem.reportId = reportId;
                ndx = idList.BinarySearch(idElem);
                idList[ndx].rptWait = rptWait;
            }

            return ndx;
        }

        /// <summary>
        /// When nothing matches, including an empty list where BinarySearch returns -1, the probe
        /// is returned with only reportId set and its guid fields null. A single entry is returned
        /// whatever its id.
        /// </summary>
        internal ReportIdClass getElement (int reportId)
        {
            ReportIdClass idElem = new ReportIdClass();
            string guid = string.Empty;

            idElem.reportId = reportId;

            if (idList.Count == 1)
            {
                idElem = idList[0];
            }
            else
            { 
                int ndx = idList.BinarySearch(idElem);
                if (ndx >= 0)
                {
                    idElem = idList[ndx];
                }
            }
            return idElem;
        }

        /// <summary>
        /// Gives access by position in report id order; an index at or past Count yields null.
        /// </summary>
        internal ReportIdClass getElementByIndex (int ndx)
        {
            string guid = string.Empty;
            ReportIdClass rptClass;

            if (ndx >= idList.Count)
            {
                return null;
            }
            else
            { 
                rptClass = idList[ndx];
            }

            return rptClass;
        }
    }
}
