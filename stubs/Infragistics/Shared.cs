// Stands in for the Infragistics WPF v21.2 core library: shared notifier base classes and xmlns mappings.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]
[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter.Calculations")]
[assembly: XmlnsDefinition("http://infragistics.com/Editors", "Infragistics.Windows.Editors")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Editors")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Interactions")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Calculations")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Menus")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.DragDrop")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml/wpf", "Infragistics.Windows.DataPresenter")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml/wpf", "Infragistics.Windows.Editors")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml/wpf", "Infragistics.Windows.Controls")]

namespace Infragistics
{
    /// <summary>Plain INotifyPropertyChanged base for the non-visual data objects.</summary>
    public abstract class PropertyChangeNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return false;
            field = value;
            RaisePropertyChangedEvent(propertyName);
            return true;
        }
    }
}

namespace Infragistics.Windows
{
    /// <summary>DependencyObject that also reports changes of its dependency properties through INotifyPropertyChanged.</summary>
    public abstract class DependencyObjectNotifier : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            RaisePropertyChangedEvent(e.Property.Name);
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
