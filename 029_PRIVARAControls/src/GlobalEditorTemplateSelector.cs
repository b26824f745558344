/*
 * Picks the DataTemplate for an editor row from its step type, and for some step types also from
 * its FunctionType string. The chosen key is looked up through the container's resource chain. The
 * result is null when the container is not a FrameworkElement, when the item is not an
 * EditorViewModel, or when no matching template resource is found.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.GlobalEditor;
using PRIVARA.ViewModels.GlobalEditor;

namespace PRIVARA.Controls
{
    public class GlobalEditorTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each key must match a DataTemplate resource key reachable from the container, or the
        /// lookup gives null.
        /// </summary>
        private const string DateTemplateKey = "DateTemplate";
        private const string EcoOptionsStartDateTemplateKey = "EcoOptionsStartDateTemplate";
        private const string EcoOptionsDateTemplateKey = "EcoOptionsDateTemplate";
        private const string ProjectionsDateTemplateKey = "ProjectionsDateTemplate";
        private const string DateEntryTemplateKey = "DateEntryTemplate";
        private const string DateSpinTemplateKey = "DateSpinTemplate";
        private const string DropListTemplateKey = "DropListTemplate";
        private const string MultilineEntryTemplateKey = "MultilineTemplate";
        private const string NumericEntryTemplateKey = "NumericEntryTemplate";
        private const string NumericOperatorsTemplateKey = "NumericOperatorsTemplate";
        private const string NumericSpinTemplateKey = "NumericSpinTemplate";
        private const string PercentageEntryTemplateKey = "PercentageTemplate";
        private const string StaticTextTemplateKey = "StaticTextTemplate";
        private const string StringOperatorsTemplateKey = "StringOperatorsTemplate";
        private const string TextEntryTemplateKey = "TextEntryTemplate";
        private const string CaseIdEntryTemplateKey = "CaseIdEntryTemplate";

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var control = container as FrameworkElement;
            // Resource lookup needs a FrameworkElement, so any other container gets no template.
            if (control == null)
            {
                return null;
            }

            var data = item as EditorViewModel;
            // Items of any other type also get no template.
            if (data == null)
            {
                return null;
            }

            string resourceKey;
            switch (data.StepType)
            {
                case ActionStepTypeEnum.DateEntry:
                {
                    // Date entries are split further by exact, case-sensitive FunctionType
                    // matches. For example, "SetStartDate" picks EcoOptionsStartDateTemplate,
                    // while "setstartdate" falls through to DateTemplate.
                    if (data.FunctionType == "setKillDate")
                    {
                        resourceKey = EcoOptionsDateTemplateKey;
                    }
                    else if (data.FunctionType == "SetStartDate")
                    {
                        resourceKey = EcoOptionsStartDateTemplateKey;
                    }
                    else if (data.FunctionType == "ForceStartDate")
                    {
                        resourceKey = ProjectionsDateTemplateKey;
                    }
                    else
                    {
                        resourceKey = DateTemplateKey;
                    }

                    break;
                }
                case ActionStepTypeEnum.DropList:
                resourceKey = DropListTemplateKey;
                break;
                case ActionStepTypeEnum.Date:
                resourceKey = DateEntryTemplateKey;
                break;
                case ActionStepTypeEnum.DateSpin:
                resourceKey = DateSpinTemplateKey;
                break;
                // LinkDate uses the same drop-list template as DropList.
                case ActionStepTypeEnum.LinkDate:
                resourceKey = DropListTemplateKey;
                break;
                case ActionStepTypeEnum.MultiLineEntry:
                resourceKey = MultilineEntryTemplateKey;
                break;
                case ActionStepTypeEnum.NumericEntry:
                // These four copy function types go to CaseIdEntryTemplate. Any other
                // FunctionType, including null, keeps the plain numeric entry template.
                if (data.FunctionType == "CopyOwnership" || data.FunctionType == "CopyInvenstment" || data.FunctionType == "CopyProjections" || data.FunctionType == "CopyFromNormCurve")
                {
                    resourceKey = CaseIdEntryTemplateKey;
                }
                else
                {
                    resourceKey = NumericEntryTemplateKey;
                }                 
                break;
                case ActionStepTypeEnum.NumericOperators:
                resourceKey = NumericOperatorsTemplateKey;
                break;
                case ActionStepTypeEnum.NumericSpin:
                resourceKey = NumericSpinTemplateKey;
                break;
                case ActionStepTypeEnum.Percentage:
                resourceKey = PercentageEntryTemplateKey;
                break;
                case ActionStepTypeEnum.StringOperators:
                resourceKey = StringOperatorsTemplateKey;
                break;
                case ActionStepTypeEnum.TextEntry:
                resourceKey = TextEntryTemplateKey;
                break;
                // Any step type not listed here, including enum values added later, is shown with
                // the static text template.
                default:
                resourceKey = StaticTextTemplateKey;
                break;
            }

            // TryFindResource returns null instead of throwing when the key is missing. The
            // as-cast also gives null if the resource is not a DataTemplate.
            return control.TryFindResource(resourceKey) as DataTemplate;
        }
    }
}
