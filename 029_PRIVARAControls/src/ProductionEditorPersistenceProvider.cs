/*
 * Saves and restores which products are selected in a production editor, as a single persisted
 * setting. The constructor registers this provider for the editor with PersistenceHelper, and Save
 * asks PersistenceHelper to save all settings for that editor. ReadSettingsFromControl writes the
 * view model's SelectedProducts as comma-separated id/column pairs, or as "None" when nothing is
 * selected. ApplySettingsToControl parses that string, sets IsSelected on each product and
 * rebuilds SelectedProducts. After DetachEvents clears both references, applying does nothing and
 * reading returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Controls.Persistence;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public class ProductionEditorPersistenceProvider : ElementPersistenceProvider
    {
        private UcProductionEditor _editor;
        private ProductionEditorViewModel _viewModel;

        public ProductionEditorPersistenceProvider(UcProductionEditor editor, ProductionEditorViewModel viewModel)
        {
            _editor = editor;
            _viewModel = viewModel;
            PersistenceHelper.AddPersistenceProvider(editor, this);
        }

        public override Type ElementType => _editor.GetType();
        public override string ElementId => ElementType.Name;

        public override bool LoadGlobalEventHandler => false;

        /// <summary>
        /// The element's runtime type name is used as its name, and ElementId is the fallback when
        /// the element is null.
        /// </summary>
        public override string GetElementName(DependencyObject element, int? controlNumber = null)
        {
            var name = string.Empty;
            if (element != null)
                name += element.GetType().Name;
            if (string.IsNullOrEmpty(name))
                name = ElementId;
            return name;
        }

        /// <summary>
        /// Once both references are null, ApplySettingsToControl returns at once and
        /// ReadSettingsFromControl returns null.
        /// </summary>
        public override void DetachEvents(DependencyObject element)
        {
            _editor = null;
            _viewModel = null;
        }

        public void Save()
        {
            PersistenceHelper.SaveAllSettings(_editor);
        }

        private const string PropertyInfoName = "SelectedProducts";
        private const string NoProducts = "None";
        private const char PropertySplitChar = ',';

        public override void ApplySettingsToControl(DependencyObject element, IEnumerable<PersistenceSettingsStruc> settings)
        {
            if (_viewModel == null)
                return;
            if (_viewModel.SelectedProducts == null)
                return;
            var setting = settings.FirstOrDefault(p => p.ProviderType == ProviderId && p.PropertyInfo == PropertyInfoName);
            // An absent or empty setting leaves the current selection as it is.
            if (setting == null || string.IsNullOrEmpty(setting.Value))
                return;
            _viewModel.SelectedProducts.Clear();
            var list = new List<(int, string)>();
            // A stored "None" leaves the list empty, so the loop below deselects every product.
            if (setting.Value != NoProducts)
            {
                var parts = setting.Value.Split(new[] {PropertySplitChar}, StringSplitOptions.RemoveEmptyEntries);
                if (parts == null || !parts.Any())
                    return;
                // Even positions hold ids and odd positions hold column names. For example,
                // "5,Oil,7,Gas," splits into [5, Oil, 7, Gas] and gives (5, Oil) and (7, Gas). A
                // last id with no column is ignored, and a pair whose id is not an integer is
                // skipped.
                for (var i = 1; i < parts.Length; i += 2)
                {
                    var column = parts[i];
                    var id = parts[i - 1];
                    if (string.IsNullOrWhiteSpace(column) || string.IsNullOrWhiteSpace(id) || !int.TryParse(id, out var pid))
                        continue;
                    list.Add((pid, column));
                }
            }

            // A product is selected only if it is in Products and its id and column name both
            // match a parsed pair. Pairs with no matching product are dropped, and
            // SelectedProducts is rebuilt in the order of Products.
            foreach (var product in _viewModel.Products)
            {
                product.IsSelected = list.Any(p => p.Item1 == product.ProductId && p.Item2 == product.ColumnName);
                if (product.IsSelected)
                {
                    _viewModel.SelectedProducts.Add(new Tuple<int, string>(product.ProductId, product.ColumnName));
                }
            }
        }

        public override List<PersistenceSettingsStruc> ReadSettingsFromControl(DependencyObject element)
        {
            if (_viewModel == null)
                return null;
            var result = new List<PersistenceSettingsStruc>();
            var value = string.Empty;
            if (_viewModel.SelectedProducts.Any())
            {
                foreach (var product in _viewModel.SelectedProducts)
                {
                    // Each pair ends with a comma, so (5, Oil) and (7, Gas) give "5,Oil,7,Gas,".
                    // RemoveEmptyEntries drops the trailing empty piece when the string is loaded.
                    value += $"{product.Item1},{product.Item2},";
                }
            }
            else
            {
                // "None" is written instead of an empty string because an empty value is ignored
                // on load, so an empty string could not restore an empty selection.
                value = NoProducts;
            }
            result.Add(DataService.CreateSettingsStruc(PropertyInfoName, value, ProviderId));
            return result;
        }

    }
}
