/*
 * Creates a multi-segment static variable control and, when a property map is supplied, fills it
 * from the "StaticVariableClass" entry and the shared form-builder view model. Id, label and model
 * template id are each written twice, once as an invariant-culture string attached property and
 * once as a typed control property. Updating an existing control throws NotSupportedException.
 */
namespace PRIVARA.Controls.Windows.ControlsFactory
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;

    using PRIVARA.Core.Extensions;
    using PRIVARA.ViewModels;

    /// <summary>
    /// Control factory for multi-segment static variable controls.
    /// </summary>
    public class MultiSegStatVarFactory : IControlFactory
    {
        /// <inheritdoc />
        public UIElement NewControl(Dictionary<string, object> properties = null)
        {
            var control = new UcMultiSegStatVar();
            // With null properties the control is returned bare, with only the tab flag set.
            if (properties != null)
            {
                // The dictionary indexer throws KeyNotFoundException if this key is absent.
                var staticVarClass = properties["StaticVariableClass"].As<StaticVariableDeckCl>();
                // The attached string and the typed property below carry the same id and must stay
                // in sync.
                StaticVarEx.SetCorpStaticVariableId(control, staticVarClass.CorpStaticVariableId.ToString(CultureInfo.InvariantCulture));
                control.CorpStaticVariableId = staticVarClass.CorpStaticVariableId;
                control.StatVar = new CaseOverStaticVarCl(staticVarClass);
                StaticVarEx.SetLabel(control, staticVarClass.Label.ToString(CultureInfo.InvariantCulture));
                control.Label = staticVarClass.Label.ToString(CultureInfo.InvariantCulture);

                // The template id is read from the singleton at creation time, not from the
                // properties.
                var mtId = FormbuilderViewModel.Instance.ModelTemplateId.ToString(CultureInfo.InvariantCulture);
                control.ModelTemplateId = FormbuilderViewModel.Instance.ModelTemplateId;
                FiscalFormEx.SetModelTemplateId(control, mtId);
            }

            // Applied whether or not properties were given.
            DesignTime.SetCanBeTabbed(control, true);
            return control;
        }

        /// <inheritdoc />
        public void SetControlProperties(UIElement element, Dictionary<string, object> properties) => throw new NotSupportedException();
    }
}
