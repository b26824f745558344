/*
 * Keeps a labelled collection of deck types and exposes a filtered view of it for binding. Setting
 * FilterText stores the text, raises a change notification and refreshes the view, and the refresh
 * runs DeckTypeFilter on each deck type. An item stays visible if the trimmed, case-insensitive
 * text appears in one of its product labels, then one of its deck labels, then its own label. A
 * match also expands the item.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.ProjectsProspects;
using PRIVARA.Utilities;

namespace PRIVARA.ViewModels.ModelEditor
{
    public class ModelViewModel : INotifyPropertyChanged
    {
        private string _filterText;
        public SortableObservableCollection<ModelDeckTypeCl> _deckTypes;

        public ModelViewModel(string label)
        {
            this.Label = label;
            _deckTypes = new SortableObservableCollection<ModelDeckTypeCl>();
            // The filter reads _filterText, which starts as null, so every item passes until text
            // is set.
            _deckTypes.CollectionView.Filter = DeckTypeFilter;
        }

        public string FilterText
        {
            get
            {
                return _filterText;
            }

            set
            {
                _filterText = value;
                OnPropertyChanged("FilterText");
                // Refresh must come after the field is assigned, because the filter reads the
                // field and not the property.
                DeckTypes.Refresh();
            }
        }

        private bool DeckTypeFilter(object item)
        {
            if (!(item is ModelDeckTypeCl model))
            {
                return false;
            }

            // The text goes on every deck type, including when it is empty, so the item always
            // holds the current value.
            model.FilterText = _filterText;

            if (string.IsNullOrEmpty(_filterText))
            {
                return true;
            }

            // Test product label
            foreach (ModelProductViewModel product in model.Products)
            {
                // For example, a filter of " ab " becomes "AB", which matches a product labelled
                // "Slab".
                if (product.ProductLabel.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))
                {
                    model.IsExpanded = true;
                    product.FilterText = _filterText;
                    // The loop stops at the first product that matches, so the deck and deck type
                    // labels are not tested for this item.
                    return true;
                }
                else
                {
                    // Products that do not match get their FilterText cleared.
                    product.FilterText = string.Empty;
                }
            }

            // Test deck name
            foreach (ModelDeckModelsCl deck in model.ModelDeckList)
            {
                if (deck.Label.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))
                {
                    model.IsExpanded = true;
                    return true;
                }
            }

            // Test deck type name
            if (model.ModelDeckLabel.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))
            {
                model.IsExpanded = true;
                return true;
            }

            return false;
        }        

        public string Label { get; }

        public ListCollectionView DeckTypes
        {
            get
            {
                return _deckTypes.CollectionView;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // When the value is unchanged, the field is left as it is and no event is raised.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
