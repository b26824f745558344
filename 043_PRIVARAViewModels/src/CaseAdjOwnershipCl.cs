/*
 * Wraps one per-product adjustment record of a case ownership so screens can bind to its Ri, Orri,
 * Nri and Wi shares. Each share setter writes straight into the wrapped record, raises its
 * property notice and marks the record changed. The Dirty setter leaves the status alone while a
 * load runs. BuildList turns a stored list of records into a bindable collection with one wrapper
 * per record, optionally passing a change handler to it.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// A per-product adjustment of a case ownership: wraps a CaseAdjOwnershipStruc held in the
    /// parent ownership's adjOwnership list.
    /// </summary>
    public class CaseAdjOwnershipCl : PhdBaseCl<CaseAdjOwnershipCl>
    {
        private readonly CaseAdjOwnershipStruc _workStruc;

        public CaseAdjOwnershipCl(CaseAdjOwnershipStruc struc)
        {
            _workStruc = struc;
        }

        /// <summary>
        /// A new adjustment of the given product under the given ownership.
        /// </summary>
        public CaseAdjOwnershipCl(QualifiedProductCl product, CaseOwnershipCl parent)
            : this(new CaseAdjOwnershipStruc
            {
                CaseOwnershipId = parent.CaseOwnershipId,
                CorpProductId = product.CorpProductId,
                ProductLabel = product.ProductLabel,
                ProductType = product.ProductType
            })
        {
            // Only this constructor sets the parent and the delete command; a wrapper built from a
            // stored record by BuildList leaves both null.
            ParentOwnership = parent;
            DeleteAdjOwnershipCommand = new DeleteAdjOwnCommand(parent, this);
        }

        public static explicit operator CaseAdjOwnershipStruc(CaseAdjOwnershipCl x) => x._workStruc;

        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                // While Loading is above zero a status write is dropped, so share values set
                // during a load do not mark the record as changed.
                if (Loading > 0) return;
                _workStruc.Status = value;
            }
        }

        public CaseOwnershipCl ParentOwnership { get; set; }

        public ICommand DeleteAdjOwnershipCommand { get; set; }

        public int CaseAdjOwnershipId => _workStruc.CaseAdjOwnershipId;

        public int CorpProductId => _workStruc.CorpProductId;

        public string ProductLabel => _workStruc.ProductLabel;

        public Product_TypesEnum ProductType => _workStruc.ProductType;

        public double Ri
        {
            get { return _workStruc.Ri; }
            set { SetValue(_workStruc.Ri, value, v => _workStruc.Ri = v, "Ri"); }
        }

        public double Orri
        {
            get { return _workStruc.Orri; }
            set { SetValue(_workStruc.Orri, value, v => _workStruc.Orri = v, "Orri"); }
        }

        public double Nri
        {
            get { return _workStruc.Nri; }
            set { SetValue(_workStruc.Nri, value, v => _workStruc.Nri = v, "Nri"); }
        }

        public double Wi
        {
            get { return _workStruc.Wi; }
            set { SetValue(_workStruc.Wi, value, v => _workStruc.Wi = v, "Wi"); }
        }

        private void SetValue(double oldValue, double value, Action<double> set, string propertyName)
        {
            // double.Epsilon is the smallest positive double, so only an identical value returns
            // here: 0.25 to 0.25 does nothing, while 0.25 to 0.2500001 writes and notifies.
            if (Math.Abs(oldValue - value) < double.Epsilon) return;
            set(value);
            RaisePropertyChanged(propertyName);
            // A record already at Insert stays Insert; any other status becomes Change, unless a
            // load is running and the Dirty setter drops the write.
            if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change;
        }

        /// <summary>
        /// The adjustments of one ownership, each raising its changes to the case's handler.
        /// </summary>
        public static SortableObservableCollection<CaseAdjOwnershipCl> BuildList(phdBaseListCl<CaseAdjOwnershipStruc> pAdjOwnership, PropertyChangedEventHandler pHandler)
        {
            // Builds the wrappers first, then passes pHandler to the collection's AddHandler; a
            // null handler is skipped.
            var collect = BuildList(pAdjOwnership);
            if (pHandler != null) collect.AddHandler(pHandler);
            return collect;
        }

        /// <summary>
        /// The adjustments of one ownership read under a qualifier, without a change handler.
        /// </summary>
        public static SortableObservableCollection<CaseAdjOwnershipCl> BuildList(phdBaseListCl<CaseAdjOwnershipStruc> pAdjOwnership, QualifierStatusBarCl qual)
        {
            return BuildList(pAdjOwnership);
        }

        private static SortableObservableCollection<CaseAdjOwnershipCl> BuildList(phdBaseListCl<CaseAdjOwnershipStruc> pAdjOwnership)
        {
            var collect = new SortableObservableCollection<CaseAdjOwnershipCl>();
            // A null source list gives an empty collection rather than null.
            if (pAdjOwnership == null) return collect;
            foreach (var x in pAdjOwnership)
            {
                collect.Add(new CaseAdjOwnershipCl(x));
            }
            return collect;
        }
    }
}
