/*
 * Derives from the generic RibbonToolProxy closed over RibbonDateTimeEditor, adding only an empty
 * public constructor.
 */
using Infragistics.Windows.Ribbon.Internal;

namespace PRIVARA.Controls
{
    public class RibbonDateTimeEditorProxy : RibbonToolProxy<RibbonDateTimeEditor>
    {
        public RibbonDateTimeEditorProxy()
        {
        }
    }
}
