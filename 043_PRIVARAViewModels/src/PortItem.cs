using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace PRIVARA.ViewModels
{
    /// <remarks>
    /// Need this class here so it can be exposed as dll-visible through
    /// CaseFilesInfoViewModel to the PHDWin app to obtain location of all
    /// required files.
    /// </remarks>
    [SuppressMessage("ReSharper", "once InconsistentNaming")]
    public class PortItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Used both as the display text and as ToString.
        /// </summary>
        public string Label { get; set; }
        public override string ToString()
        {
            return Label;
        }
        /// <summary>
        /// Label does not raise this event; only subclasses calling RaisePropertyChanged do.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }//PortItem
}//PRIVARA.ViewModels
