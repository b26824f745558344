using System.Collections.ObjectModel;
using System.Windows.Input;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One entry of a bound menu: its text, the command it runs with its parameter, and
    /// sub-entries.
    /// </summary>
    public class MenuItemViewModel : NotifyPropertyChangedBase, System.IDisposable
    {
        /// <summary>
        /// Entries start enabled.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Only IsEnabled raises PropertyChanged; the other entry properties are plain.
        /// </summary>
        public string Description { get; set; }

        public int Value { get; set; }

        public string ToolTip { get; set; }

        public string HotKey { get; set; }

        public int Sequence { get; set; }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public ObservableCollection<MenuItemViewModel> Items { get; } = new ObservableCollection<MenuItemViewModel>();

        public void Dispose()
        {
            Command = null;
            CommandParameter = null;
            // Sub-entries are disposed first, so the whole tree below is released; the list is
            // cleared after the loop, since it cannot change while being enumerated.
            foreach (var item in Items)
            {
                item.Dispose();
            }
            Items.Clear();
        }
    }
}
