using System.Windows.Controls;
using System.Windows.Data;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The tool tip of a qualified product row: shows the row's data item, which the tool tip
    /// behavior sets as DataContext when the pointer enters the row.
    /// </summary>
    public class UcQualProductToolTip : ToolTip
    {
        public UcQualProductToolTip()
        {
            SetBinding(ContentProperty, new Binding());
        }
    }
}
