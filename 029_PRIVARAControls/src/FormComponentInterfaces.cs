using System.Windows.Controls;
using PRIVARA.Common;

namespace PRIVARA.Controls
{
    /// <summary>
    /// A form or panel hosted by the main window; told when its form stops being the active one.
    /// </summary>
    public interface IPhdComponent
    {
        void OnFormDeactivated();
    }

    /// <summary>
    /// A control the form builder can place on a form; its template can be swapped through the interface.
    /// </summary>
    public interface IFormBuilderComponent : IDisposableComponent, IPhdComponent
    {
        ControlTemplate Template { get; set; }
    }

    /// <summary>
    /// A form whose search box Ctrl+F activates.
    /// </summary>
    public interface ISearchableFormComponent : ISearchableComponent, IPhdComponent
    {
    }

    /// <summary>
    /// A form builder component that shows the values of one fiscal model template.
    /// </summary>
    public interface IFiscalFormComponent
    {
        int ModelTemplateId { get; set; }
    }
}
