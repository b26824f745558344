/*
 * Read-only description of a form view: control id, form type, label, description and XAML text.
 */
using PRIVARA.Common;
using System;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDocumentViewInfo
    {
        Int32 ControlId { get; }
        FormTypeEnum FormType { get; }
        String Label { get; }
        String Description { get; }
        String FormXaml { get; }
    }
}
