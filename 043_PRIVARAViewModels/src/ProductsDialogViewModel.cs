/*
 * Creates a new corporate product from a dialog. The constructor fills the type dictionary from
 * the products held by the CorpProductViewModel singleton, falling back to a fixed list,
 * preselects Non_Gas when present and proposes a default label. Apply checks the label, adds the
 * product through the singleton and, on failure, deletes it again and restores the previous
 * selection. On success it updates CaseEco, fires NewProductAdded and closes with Yes, while
 * Cancel closes with Cancel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Resources.Properties;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.Core;
using PRIVARA.Constants;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
    public class ProductsDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Pair of product type and its display label, bound to the type picker and copied into the
        /// new product on Apply.
        /// </summary>
        private KeyValuePair<Product_TypesEnum, string> _productTypeSelected;
        private string _productLabel;
        /// <summary>
        /// Computed once in the constructor; every rejected Apply resets ProductLabel back to it.
        /// </summary>
        private readonly string _defaultProductLabel;
        private bool _productTypeEnabled = true;

        public ProductsDialogViewModel()
        {
            DialogTitle = UIResources.ProductsDialogTitle;
            CanResize  = false;
            DefaultHeight = double.NaN;
            DefaultWidth = 380;
            
            InitializeCommands();

            ProductTypesCollection = new Dictionary<Product_TypesEnum, string>();
            try
            {
                // Distinct compares the anonymous type by both TypeOf and TypeOfLabel, so one type
                // with two different labels survives and the second Add throws on the duplicate
                // key, landing in the catch below. The order is alphabetical by label.
                var items = CorpProductViewModel.Instance.ProductsView.Cast<CorpProductCl>().Select(x => new { x.TypeOf, x.TypeOfLabel }).Distinct().OrderBy(s => s.TypeOfLabel).ToList();
                foreach (var item in items)
                    ProductTypesCollection.Add((Product_TypesEnum)item.TypeOf, item.TypeOfLabel);
            }
            catch
            {
                // A partly filled dictionary is emptied so the fixed fallback list is used instead
                // of an incomplete set.
                ProductTypesCollection.Clear();
            }

            // Also reached when the query succeeds but no products exist.
            if (!ProductTypesCollection.Any())
            {
                ProductTypesCollection.Add(Product_TypesEnum.Cash, "Cash Formula");
                ProductTypesCollection.Add(Product_TypesEnum.Cumable_Scalar, "Cumable Scalar");
                ProductTypesCollection.Add(Product_TypesEnum.Gas, "Gases");
                ProductTypesCollection.Add(Product_TypesEnum.Non_Gas, "Fluids/Solids");
                ProductTypesCollection.Add(Product_TypesEnum.Pseudo, "Pseudo");
                ProductTypesCollection.Add(Product_TypesEnum.Ratio, "Ratio");
                ProductTypesCollection.Add(Product_TypesEnum.Scalar, "Scalar");
                ProductTypesCollection.Add(Product_TypesEnum.TestProduct, "Test Product");
                ProductTypesCollection.Add(Product_TypesEnum.Well_Count, "Well Count");
            }

            // The dictionary is never empty at this point, so First cannot throw; Non_Gas wins
            // when present.
            if (ProductTypesCollection.Any(p => p.Key == Product_TypesEnum.Non_Gas))
                ProductTypeSelected = ProductTypesCollection.FirstOrDefault(p => p.Key == Product_TypesEnum.Non_Gas);
            else
                ProductTypeSelected = ProductTypesCollection.First();

            // Label comes from GetUniquelabel with a null fallback, then gets the same
            // underscore-to-space display rule as the editor columns.
            _defaultProductLabel = CorpProductCl.GetUniquelabel("New Product", null);
            _defaultProductLabel = _defaultProductLabel.Replace("_", " ");
            ProductLabel = _defaultProductLabel;
        }

        /// <summary>
        /// ProductLabel field
        /// </summary>
        public string ProductLabel
        {
            get => _productLabel;
            set
            {
                _productLabel = value;
                OnPropertyChanged(nameof(ProductLabel));
            }
        }
    
        /// <summary>
        /// ProductTypesCollection field
        /// </summary>
        public Dictionary<Product_TypesEnum, string> ProductTypesCollection { get; set; }

        /// <summary>
        /// ProductTypeSelected field
        /// </summary>
        public KeyValuePair<Product_TypesEnum, string> ProductTypeSelected
        {
            get => _productTypeSelected;
            set
            {
                _productTypeSelected = value;
                OnPropertyChanged(nameof(ProductTypeSelected));
            }
        }

        /// <summary>
        /// ProductTypeEnabled field
        /// </summary>
        public bool ProductTypeEnabled
        {
            get => _productTypeEnabled;
            set
            {
                _productTypeEnabled = value;
                OnPropertyChanged(nameof(ProductTypeEnabled));
            }
        }

        /// <summary>
        /// Apply command object
        /// </summary>
        public DelegateCommand ApplyCommand { get; private set; }

        /// <summary>
        /// Cancel command object
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Executes ApplyCommand.  Checks for unique name before adding the product.
        /// </summary>
        private void ApplyExecute()
        {
            // Sentinel passed as the fallback; getting it back means the entered label was
            // rejected, and the default label is restored without any message.
            var invalidLabel = "***INVALID_NAME***";
            var validatedProductLabel = CorpProductCl.GetUniquelabel(ProductLabel, invalidLabel);

            if (validatedProductLabel == invalidLabel)
            {
                ProductLabel = _defaultProductLabel;
                return;
            }

            var newProduct = new CorpProductCl
            {
                Label = validatedProductLabel,
                TypeOfLabel = ProductTypeSelected.Value,
                TypeOf = (int)ProductTypeSelected.Key
            };

            // Kept so the selection can be put back if adding fails.
            var prevSelected = CorpProductViewModel.Instance.SelectedProduct;
            var result = CorpProductViewModel.Instance.AddProduct(newProduct);
            // On failure the half-added product is deleted, any error from that is only logged,
            // and the previous selection, a warning and the default label follow.
            if (result == false)
            {
                try
                {
                    CorpProductViewModel.Instance.DeleteProduct(newProduct, false);
                }
                catch (Exception exc)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsDialogViewModel.ApplyExecute", new StackFrame(0, true).GetFileLineNumber(), exc.ExceptionInfo(true));
                }
                CorpProductViewModel.Instance.SelectedProduct = prevSelected;
                DialogService.Instance.ShowMessage("The name must be unique and cannot match existing products, cash formulas, static variables or tokens.", "ERROR", false, null, null, PrivaraMessageBoxModes.Warning, null);
                ProductLabel = _defaultProductLabel;
                return;
            }

            // Runs only after a successful add, and the event fires after the CaseEco update, with
            // the new product as its payload.
            CaseEco.Instance.UpdateCorpProduct(newProduct.CorpProductId, (Product_TypesEnum)newProduct.TypeOf, newProduct.CorrectedLabel, ActionType.Add);
            var args = new PhdEventArgs<CorpProductCl>(EventList.CorpProducts.NewProductAdded, newProduct);
            EventMgr.Fire(EventList.CorpProducts.NewProductAdded, this, args);

            // Set before closing so a caller reading DialogResult afterwards sees Yes.
            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        /// <summary>
        /// Evaluates whether a product label has been entered.
        /// </summary>
        /// <returns></returns>
        private bool ApplyCanExecute()
        {
            // A label of only spaces passes this check; only null or empty disables Apply.
            return !string.IsNullOrEmpty(ProductLabel);
        }

        private void CancelExecute()
        {
            DialogResult = PrivaraDialogResults.Cancel;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        /// <summary>
        /// Initialize DelegateCommands
        /// </summary>
        private void InitializeCommands()
        {
            // Apply is gated by ApplyCanExecute; Cancel has no predicate and is always available.
            ApplyCommand = new DelegateCommand(ApplyExecute, ApplyCanExecute);
            CancelCommand = new DelegateCommand(CancelExecute);
        }
    }

    public struct ProductLabelTypeStruc
    {
        public string Label { get; set; }
        public Product_TypesEnum Type { get; set; }
    }
}
