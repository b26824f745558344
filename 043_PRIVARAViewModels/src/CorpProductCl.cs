using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Product row of the product catalogue: wraps a CorpProductStruc and saves through CorpProductClass.
    /// </summary>
    public class CorpProductCl : PhdBaseCl<CorpProductCl>
    {
        /// <summary>Pseudo product ids a cash formula can reference (exported as "Reference" and "Investment").</summary>
        public const int ReferenceId = -3;
        public const int InvestmentId = -2;

        private CorpProductStruc _workStruc;
        private bool _isEnabled = true;
        private bool _expanded;
        private SortableObservableCollection<CorpProductDisplayCl> _displayAttributes;

        public CorpProductCl() : this(new CorpProductStruc()) { }

        public CorpProductCl(CorpProductStruc struc)
        {
            _workStruc = struc;
        }

        public static implicit operator CorpProductCl(CorpProductStruc x) => new CorpProductCl(x);

        public static implicit operator CorpProductStruc(CorpProductCl x) => x._workStruc;

        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                _workStruc.Status = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public int CorpProductId
        {
            get => _workStruc.CorpProductId;
            set { _workStruc.CorpProductId = value; Changed("CorpProductId"); }
        }

        public string Label
        {
            get => ProductsFunc.ProductDisplayLabel(_workStruc.Label);
            set
            {
                // A blank label is refused; the editor reads the flag before it closes.
                if (string.IsNullOrWhiteSpace(value))
                {
                    CheckProductsAreValidOnClose = false;
                    RaisePropertyChanged("Label");
                    return;
                }
                _workStruc.Label = ProductsFunc.ProductDatabaseLabel(value); Changed("Label");
            }
        }

        /// <summary>Set by the product editor before closing; cleared when a label edit is refused.</summary>
        public static bool CheckProductsAreValidOnClose { get; set; }

        /// <summary>The display attribute rows of this product (shared with the display attribute list).</summary>
        public SortableObservableCollection<CorpProductDisplayCl> DisplayAttributes
        {
            get
            {
                if (_displayAttributes == null)
                {
                    _displayAttributes = new SortableObservableCollection<CorpProductDisplayCl>();
                    foreach (var row in CorpProductDisplayViewModel.Instance.WorkList.Where(d => d.CorpProductId == CorpProductId))
                        _displayAttributes.Add(row);
                }
                return _displayAttributes;
            }
        }

        /// <summary>The label in the form the database and the engine hold it.</summary>
        public string CorrectedLabel => ProductsFunc.ProductDatabaseLabel(Label);

        public int TypeOf
        {
            get => (int)_workStruc.TypeOf;
            set { _workStruc.TypeOf = (Product_TypesEnum)value; Changed("TypeOf"); }
        }

        public string TypeOfLabel
        {
            get => _workStruc.TypeOfLabel ?? "";
            set { _workStruc.TypeOfLabel = value; RaisePropertyChanged("TypeOfLabel"); }
        }

        public int DoNotDelete => _workStruc.DoNotDelete;

        public bool IsEnabled
        {
            get => _isEnabled;
            set { _isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }

        public bool Expanded
        {
            get => _expanded;
            set { _expanded = value; RaisePropertyChanged("Expanded"); }
        }

        public void RefreshVisibility()
        {
            RaisePropertyChanged("IsEnabled");
            RaisePropertyChanged("Expanded");
            RaisePropertyChanged("TypeOf");
        }

        private void Changed(string propertyName)
        {
            if (Loading == 0 && Dirty == RecordStatus.Clean)
            {
                Dirty = RecordStatus.Change;
            }
            RaisePropertyChanged(propertyName);
        }

        /// <summary>Every product except the Case product (id 0).</summary>
        public override void LoadList(SortableObservableCollection<CorpProductCl> pList)
        {
            Fill(pList, false);
        }

        /// <summary>Every product including the Case product (id 0).</summary>
        public SortableObservableCollection<CorpProductCl> LoadListIncludeCase()
        {
            var list = new SortableObservableCollection<CorpProductCl>();
            Fill(list, true);
            return list;
        }

        private void Fill(SortableObservableCollection<CorpProductCl> pList, bool includeCase)
        {
            IncLoading();
            try
            {
                pList.Clear();
                foreach (var struc in CorpProductClass.CorpProductClassInstance.getAll())
                {
                    if (!includeCase && struc.CorpProductId == 0) continue;
                    var row = new CorpProductCl(struc);
                    row.Dirty = RecordStatus.Clean;
                    pList.Add(row);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }
        }

        public override void Save()
        {
            SaveChanges(false);
        }

        /// <summary>Writes every row of the list that is not clean.</summary>
        public override void Save(SortableObservableCollection<CorpProductCl> pList)
        {
            foreach (var product in pList)
                product.SaveChanges(false);
        }

        /// <summary>
        /// Writes the row when it is not clean; returns false when the write fails (logged, and
        /// shown when <paramref name="showError"/> is set).
        /// </summary>
        public bool SaveChanges(bool showError)
        {
            if (_displayAttributes != null && _displayAttributes.Any(d => d.Dirty != RecordStatus.Clean))
                new CorpProductDisplayCl().Save(_displayAttributes);
            if (Dirty == RecordStatus.Clean) return true;
            try
            {
                _workStruc = CorpProductClass.CorpProductClassInstance.setById(_workStruc);
                RaisePropertyChanged("CorpProductId");
                return true;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, showError);
                return false;
            }
        }

        public override int CompareTo(CorpProductCl other)
        {
            return CorpProductId.CompareTo(other.CorpProductId);
        }

        /// <summary>
        /// Gives back a product label not held by any product or static variable, adding or
        /// raising a "_n" suffix. An empty label or one with symbols gives back
        /// <paramref name="invalidLabel"/> when it is set, else "Untitled Product" made unique.
        /// </summary>
        public static string GetUniquelabel(string newLabel, string invalidLabel)
        {
            char[] allowed = { '/', '#', '_', ' ' };
            if (string.IsNullOrWhiteSpace(newLabel) || newLabel.Any(c => !allowed.Contains(c) && (char.IsPunctuation(c) || char.IsSymbol(c))))
            {
                if (invalidLabel != null) return invalidLabel;
                newLabel = "Untitled Product";
            }
            var baseLabel = ProductsFunc.ProductDatabaseLabel(newLabel);
            var label = baseLabel;
            var suffix = 1;
            while (CorpProductClass.CorpProductClassInstance.getByLabel(new CorpProductStruc { Label = label }).Any()
                   || CorpStaticVarClass.CorpStaticVarClassInstance.getByLabel(new CorpStaticVariableStruc { Label = label }).Any())
            {
                label = baseLabel + "_" + suffix++;
            }
            return ProductsFunc.ProductDisplayLabel(label);
        }
    }
}
