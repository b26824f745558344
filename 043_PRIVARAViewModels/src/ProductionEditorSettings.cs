using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Resources.Properties;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Per-editor-type selection state, shared through a static cache so it outlives each editor
    /// instance until ClearSettings runs.
    /// </summary>
    public class ProductionEditorSettings
    {
        /// <summary>
        /// Option field
        /// </summary>
        public bool Option { get; set; }
        /// <summary>
        /// IsInitialized field
        /// </summary>
        public bool IsInitialized { get; set; }
        /// <summary>
        /// EditorType field
        /// </summary>
        public ProductionEditorTypeEnum EditorType { get;  }
        /// <summary>
        /// SelectedProducts field
        /// </summary>
        public ObservableCollection<Tuple<int, string>> SelectedProducts { get; private set; }
       
        /// <summary>
        /// OrderedProducts field
        /// </summary>
        public List<string> OrderedProducts { get; set; }

        /// <summary>
        /// Cached instance per editor type
        /// </summary>
        /// <param name="editorType"></param>
        /// <returns></returns>
        public static ProductionEditorSettings GetSettings(ProductionEditorTypeEnum editorType)
        {
            // The Test editor type always gets a ProductionEditorTestSettings so completions can
            // be tracked; callers may cast the result for that type.
            ProductionEditorSettings result;
            if (CachedSettings.ContainsKey(editorType))
            {
                result = CachedSettings[editorType];
            }
            else
            {
                // The cache is a plain Dictionary with no locking, so it is meant to be used from
                // one thread.
                result = editorType == ProductionEditorTypeEnum.Test ? new ProductionEditorTestSettings() : new ProductionEditorSettings(editorType);
                CachedSettings.Add(editorType, result);
            }

            return result;
        }

        /// <summary>
        /// Clear cached settings
        /// </summary>
        public static void ClearSettings()
        {
            CachedSettings.Clear();
        }

        protected ProductionEditorSettings(ProductionEditorTypeEnum editorType)
        {
            EditorType      = editorType;
            IsInitialized   = false;
        }

        /// <summary>
        /// Add specified product on to the selected list
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="label"></param>
        public void AddProduct(int productId, string label)
        {
            // The collection is created lazily; a duplicate is an exact match on both id and
            // label, so the same id with another label is added as a separate entry.
            if (SelectedProducts == null)
                SelectedProducts = new ObservableCollection<Tuple<int, string>>();
            else if (SelectedProducts.Any(t => t.Item1 == productId && t.Item2 == label))
                return;

            SelectedProducts.Add(new Tuple<int, string>(productId, label));
            // IsInitialized becomes true only once a product is actually added, not on duplicates.
            IsInitialized = true;
        }

        /// <summary>
        /// Add product from Tuple
        /// </summary>
        /// <param name="product"></param>
        public void AddProduct(Tuple<int, string> product)
        {
            // A null tuple is ignored; the tuple instance itself is stored, not copied.
            if (product == null) return;
            if (SelectedProducts == null)
                SelectedProducts = new ObservableCollection<Tuple<int, string>>();
            else if (SelectedProducts.Any(t => t.Item1 == product.Item1 && t.Item2 == product.Item2))
                return;

            SelectedProducts.Add(product);
            IsInitialized = true;
        }

        /// <summary>
        /// Remove specified product from the list
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="label"></param>
        public void RemoveProduct(int productId, string label)
        {
            if (SelectedProducts == null) return;

            // Removes only the first match, which is the only one since AddProduct rejects
            // duplicates.
            var result = SelectedProducts.FirstOrDefault(t => t.Item1 == productId && t.Item2 == label);
            if (result != null) SelectedProducts.Remove(result);
        }

        /// <summary>
        /// Check if a specified product is included in the list
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        public bool HasProduct(int productId, string label)
        {
            return SelectedProducts != null && SelectedProducts.Any(t => t.Item1 == productId && t.Item2 == label);
        }

        /// <summary>
        /// Reset selected products
        /// </summary>
        public void ResetSelectedProducts()
        {
            // Replaces the collection instead of clearing it, so bindings on the old instance keep
            // the old items; IsInitialized is left unchanged.
            SelectedProducts = new BindableCollection<Tuple<int, string>>();
        }
        
        /// <summary>
        /// Cached settings
        /// </summary>
        private static readonly Dictionary<ProductionEditorTypeEnum, ProductionEditorSettings> CachedSettings = new Dictionary<ProductionEditorTypeEnum, ProductionEditorSettings>();
    }
}
