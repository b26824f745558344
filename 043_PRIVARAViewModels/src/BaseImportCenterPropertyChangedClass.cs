using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRIVARA.ViewModels
{

    /// <summary>
    /// Shared INotifyPropertyChanged base for import-center types.
    /// </summary>
    public class BaseImportCenterPropertyChangedClass : INotifyPropertyChanged
    {
        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Rasie event for the property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call for the raising the property changed event
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            // With no argument the caller's member name is used, so setters may call
            // OnPropertyChanged() bare.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
    }
}
