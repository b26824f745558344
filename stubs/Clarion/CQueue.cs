// Stands in for the Clarion.NET runtime: CQueue, the Clarion QUEUE. The queue holds copies of
// its record buffer (m_rec); RTLProcs.ADD/GET/PUT/DELETE/SORT/FREE/RECORDS work on it the way
// Clarion does: positions are 1-based and the pointer is the entry last added or read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Clarion
{
    public class CQueue : IClaClass, IEnumerable
    {
        protected CGroup m_rec;
        internal readonly List<IQRecord> entries = new List<IQRecord>();
        internal int pointer;

        public CGroup __GetRecord() { return m_rec; }

        /// <summary>Takes over the entries and the pointer of grpFrom (copies of its entries).</summary>
        public virtual void __CLA_CopyFrom(object grpFrom)
        {
            CQueue q = (CQueue)grpFrom;
            entries.Clear();
            foreach (IQRecord r in q.entries) entries.Add(r.__CLA___Clone());
            pointer = q.pointer;
        }

        public virtual PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return TypeDescriptor.GetProperties(tp);
        }

        public IEnumerator GetEnumerator() { return entries.GetEnumerator(); }

        internal IQRecord Buffer { get { return (IQRecord)m_rec; } }

        internal void Load(int pos)
        {
            pointer = pos;
            Buffer.__CLA___CopyFrom(entries[pos - 1]);
        }

        /// <summary>Compares two records on the 1-based field numbers of keys (negative: descending).</summary>
        internal static int Compare(IQRecord a, IQRecord b, int[] keys)
        {
            foreach (int k in keys)
            {
                int c = a.__CLA___Compare(b, Math.Abs(k) - 1);
                if (c != 0) return k < 0 ? -c : c;
            }
            return 0;
        }
    }
}
