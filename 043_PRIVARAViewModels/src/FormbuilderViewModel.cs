using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The form builder dialog: the form being edited (null for a new one), whether it is a
    /// cash (fiscal) template form, and the model template it belongs to.
    /// </summary>
    public class FormbuilderViewModel : DialogViewModel
    {
        public static FormbuilderViewModel Instance { get; } = new FormbuilderViewModel();

        public ViewFormsCl Form { get; set; }

        public bool IsCashTemplate { get; set; }

        public int ModelTemplateId { get; set; }
    }
}
