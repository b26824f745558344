/*
 * Pairs a DataView of editable rows with an untyped configuration object.
 */
using System.Data;

namespace PRIVARA.ViewModels.GridEditor
{
    public class GridEditorEditData
    {
        public DataView EditData { get; set; }
        public object ConfigurationData { get; set; }
    }
}
