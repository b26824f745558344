/*
 * Wraps one oil equivalence struc; only the equivalence value can be edited, and the record status
 * is kept on the struc. LoadList clears the shared table instance and refills the list from
 * getAll. Save clears that instance again, loads every wrapper's struc into its work list and
 * writes them all with setAll. Items marked Delete are noted before the write and removed from the
 * list afterwards.
 */
using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One oil equivalence ratio: a product and the factor that turns its volume into barrels of
    /// oil equivalent (Corp.OilEquivalence row).
    /// </summary>
    public class OilEquivalenceCl : PhdBaseCl<OilEquivalenceCl>
    {
        private readonly OilEquivStruc _workStruc;

        /// <summary>
        /// The default struc gets an empty product label, so ProductLabel never reads null on a new
        /// item.
        /// </summary>
        public OilEquivalenceCl() : this(new OilEquivStruc { ProductLabel = string.Empty }) { }

        public OilEquivalenceCl(OilEquivStruc struc)
        {
            _workStruc = struc;
        }

        public static implicit operator OilEquivalenceCl(OilEquivStruc x) => new OilEquivalenceCl(x);

        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                _workStruc.Status = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public int ProductId => _workStruc.CorpProductId;

        public string ProductLabel => _workStruc.ProductLabel;

        public string UnitLabel => _workStruc.UnitLabel;

        public double EquivValue
        {
            get => _workStruc.EquivValue;
            set
            {
                _workStruc.EquivValue = value;
                // Only a Clean record becomes Change, and nothing is marked while Loading is
                // nonzero; Insert and Delete are kept.
                if (Loading == 0 && Dirty == RecordStatus.Clean) Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(EquivValue));
            }
        }

        public override void LoadList(SortableObservableCollection<OilEquivalenceCl> pList)
        {
            pList.Clear();
            // The shared instance is cleared before getAll, the same way Save clears it before
            // filling its work list.
            OilEquivCl.Instance.Clear();
            foreach (OilEquivStruc struc in OilEquivCl.Instance.getAll())
            {
                pList.Add(new OilEquivalenceCl(struc));
            }
        }

        /// <summary>
        /// Writes the changed, added and deleted ratios; deleted ones then leave the list.
        /// </summary>
        public override void Save(SortableObservableCollection<OilEquivalenceCl> pList)
        {
            // Deleted items are collected before setAll and removed only afterwards, so they are
            // still handed to the table for the write.
            var deleted = pList.Where(p => p.Dirty == RecordStatus.Delete).ToList();
            OilEquivCl.Instance.Clear();
            foreach (var item in pList)
            {
                // Every item is passed on whatever its status, Clean ones included.
                OilEquivCl.Instance.WorkList.AddFromRead(item._workStruc);
            }
            OilEquivCl.Instance.setAll();
            foreach (var item in deleted)
            {
                pList.Remove(item);
            }
        }
    }
}
