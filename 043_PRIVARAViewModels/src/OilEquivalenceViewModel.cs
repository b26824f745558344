using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Classes;
using System.Windows.Input;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    public class OilEquivalenceViewModel : PhdBaseViewModel<OilEquivalenceCl>
    {
        public OilEquivalenceViewModel()
        {
            // Each command pairs its action with a check, so callers can run the action only when
            // the check says the item is valid for this list.
            RemoveProductCommand = new DelegateCommand<OilEquivalenceCl>(RemoveProduct, CanRemoveProduct);
            DropProductCommand = new DelegateCommand<DropCommandParameterNew>(DropProductExecute, DropProductCanExecute);

            WorkStruct = new OilEquivalenceCl();
            // Fills WorkList from the loaded data, which the view built below then wraps.
            WorkStruct.LoadList(WorkList);

            // The default view is the one shared by every binding to WorkList, so the filter set
            // next applies to all of them.
            DataCollection = CollectionViewSource.GetDefaultView(WorkList);
            // Rows flagged for deletion stay in WorkList but are hidden from the view.
            DataCollection.Filter = ProductFilter;
        }

        #region Properties

        public ICollectionView DataCollection { get; }

        #endregion Properties

        #region Commands

        public ICommand RemoveProductCommand { get; }
        public ICommand DropProductCommand { get; }

        #endregion Commands

        #region Functions

        /// <summary>
        /// Runs the same checks as CanAddProduct, so a refused product, including a null one from a
        /// failed drop, adds nothing.
        /// </summary>
        public void AddProduct(CorpProductCl product)
        {
            if (!CanAddProduct(product))
            {
                return;
            }

            // A new entry starts with an equivalence value of 1 and no unit label, and is marked
            // as an insert.
            var newStruct = new OilEquivStruc
            {
                CorpProductId = product.CorpProductId,
                ProductLabel = product.Label,
                UnitLabel = string.Empty,
                EquivValue = 1,
                Status = RecordStatus.Insert
            };

            WorkList.Add(newStruct);
        }

        /// <summary>
        /// A product already in the list is refused, which keeps one entry per product. Null,
        /// disabled and water products are refused too, as is any product that is not a liquid
        /// volume (Non_Gas) product, such as gas.
        /// </summary>
        public bool CanAddProduct(CorpProductCl product)
        {
            return  product != null
                    && product.IsEnabled
                    && product.CorpProductId != (int)e_Prod.Water
                    && product.TypeOf == (int)Product_TypesEnum.Non_Gas
                    && !WorkList.Any(p => p.ProductId == product.CorpProductId);
        }

        /// <summary>
        /// Accepts either one product or a list of dropped items, and takes only the first item of
        /// a list; it returns null when there is no drop target or no product is found.
        /// </summary>
        private CorpProductCl GetProductFromDropParameter(DropCommandParameterNew parameter)
        {
            if (parameter.TargetObject == null)
            {
                return null;
            }

            CorpProductCl product = null;

            // Any other data type, or a list whose first item is not a product, leaves the result
            // null.
            if (parameter.Data is CorpProductCl)
            {
                product = parameter.Data as CorpProductCl;
            }
            else if (parameter.Data is System.Collections.Generic.IList<object>)
            {
                var typedData = parameter.Data as System.Collections.Generic.IList<object>;
                if (typedData != null && typedData.Any())
                {
                    var data = typedData.First();

                    if (data is CorpProductCl)
                    {
                        product = (CorpProductCl)data;
                    }
                }
            }

            return product;
        }

        /// <summary>
        /// The drop is allowed only when the dragged product would pass CanAddProduct.
        /// </summary>
        private bool DropProductCanExecute(DropCommandParameterNew parameter)
        {
            var product = GetProductFromDropParameter(parameter);

            return CanAddProduct(product);
        }

        private void DropProductExecute(DropCommandParameterNew parameter)
        {
            var product = GetProductFromDropParameter(parameter);

            AddProduct(product);
        }

        private bool CanRemoveProduct(OilEquivalenceCl product)
        {
            // Zero or negative ids are refused as well.
            return product != null
                        && product.ProductId > 0
                        && product.ProductId != 1; // Should not be able to remove OIL
        }

        /// <summary>
        /// An entry added in this session is removed outright, while an existing entry is only
        /// flagged for deletion.
        /// </summary>
        private void RemoveProduct(OilEquivalenceCl product)
        {
            if(product == null)
            {
                return;
            }

            // If the given entry is not in WorkList, nothing changes.
            var stru = WorkList.FirstOrDefault(p => p == product);
            if (stru != null)
            {
                if(stru.Dirty == RecordStatus.Insert)
                {
                    WorkList.Remove(stru);
                }
                else
                {
                    stru.Dirty = RecordStatus.Delete;
                    // Changing the flag on an item does not re-run the view's filter, so the
                    // refresh is needed to hide the row now.
                    DataCollection.Refresh();
                }
            }
        }

        /// <summary>
        /// Items that are not OilEquivalenceCl are hidden as well.
        /// </summary>
        private bool ProductFilter(object item)
        {
            var product = item as OilEquivalenceCl;

            return product != null && product.Dirty != RecordStatus.Delete;
        }

        #endregion Functions
    }
}
