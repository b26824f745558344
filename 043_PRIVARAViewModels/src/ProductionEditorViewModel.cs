using System;
using PRIVARA.Common;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    public class ProductionEditorViewModel : PhdBaseViewModel
    {
        public ProductionEditorViewModel(ProductionEditorTypeEnum editorType)
        {
            EditorType = editorType;
        }

        public ProductionEditorTypeEnum EditorType { get; }

        /// <summary>Set by the editor while it is shown.</summary>
        public bool FormIsOpen { get; set; }

        /// <summary>
        /// Raised when the editor's rows must be read again; the argument says whether the
        /// forecasts are read again too.
        /// </summary>
        public event EventHandler<bool> DataRebuilding;

        public void RebuildData(bool reloadForecasts = false)
        {
            DataRebuilding?.Invoke(this, reloadForecasts);
        }
    }
}
