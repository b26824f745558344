/*
 * Data holder pairing a docked content pane with its form type, model id and control id.
 */
using Infragistics.Windows.DockManager;
using PRIVARA.Common;
using PRIVARA.Resources;

namespace PRIVARA.ViewModels;

public class DockablePane
{
    public ContentPane Pane { get; set; }

    public FormTypeEnum AddedType { get; set; }

    public int ModelId { get; set; }

    public int ControlId { get; set; }
}
