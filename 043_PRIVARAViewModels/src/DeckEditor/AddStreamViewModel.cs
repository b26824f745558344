using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.DeckEditor
{
    /// <summary>
    /// Enables the Add Stream menu whenever at least one menu item is enabled.
    /// </summary>
    public class AddStreamViewModel : PhdBaseViewModel
    {
        #region - [Members]

        /// <summary>
        /// Monitors changes to the menu items of the Add Stream menu view.
        /// </summary>
        private readonly CollectionMonitor<ObservableCollection<MenuItemViewModel>> _itemMonitor;
        /// <summary>
        /// Value indicating whether or not the add stream menu is enabled.
        /// </summary>
        private bool _isEnabled;

        #endregion


        #region - [Initialization and Destruction]

        /// <summary>
        /// Initializes a new instance of the <see cref="AddStreamViewModel"/> class.
        /// </summary>
        public AddStreamViewModel()
        {
            _itemMonitor = new CollectionMonitor<ObservableCollection<MenuItemViewModel>>
            {
                MonitorPropertyChanged = true
            };
            _itemMonitor.PropertyChanged += ItemMonitorPropertyChanged;
        }

        #endregion


        #region - [Properties]

        /// <summary>
        /// Gets/sets the collection of Add Stream menu view models; for each corporation.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> MenuItems
        {
            get
            {
                return _itemMonitor.Collection;
            }

            set
            {
                _itemMonitor.Collection = value;
                OnPropertyChanged(nameof(MenuItems));
                // Recomputed on assignment because the new collection may differ in enabled items
                // without any item raising a change.
                UpdateIsEnabled();
            }
        }

        /// <summary>
        /// Gets/sets value indicating whether or not the Add Stream menu is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }

            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        #endregion


        #region - [Event Handling]

        /// <summary>
        /// Called when a property changes in the menu items collection monitor.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments containing the property name.</param>
        private void ItemMonitorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsEnabled")
            {
                return;
            }

            // A menu item's "IsEnabled" flag has changed, so check all of the menu items to whether
            // or not the overall Add Stream menu can be enabled.
            UpdateIsEnabled();
        }

        #endregion


        #region - [Helpers]

        /// <summary>
        /// Updates <see cref="IsEnabled"/> by determining whether or not any of the menu items
        /// are enabled.
        /// </summary>
        private void UpdateIsEnabled()
        {
            // Throws if MenuItems is null; an empty collection disables the menu.
            IsEnabled = MenuItems.Any(menuItem => menuItem.IsEnabled);
        }

        #endregion
    }
}
