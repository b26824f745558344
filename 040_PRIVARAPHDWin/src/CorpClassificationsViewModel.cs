using System.Windows;
using System.Windows.Input;
using PRIVARA.Controls.Controls;
using PRIVARA.Core;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Opens the editor of the company's classification categories.
    /// </summary>
    public class CorpClassificationsViewModel
    {
        private CorpClassificationsViewModel()
        {
            EditClassificationsCommand = new DelegateCommand(EditClassifications);
        }

        public static CorpClassificationsViewModel Instance { get; } = new CorpClassificationsViewModel();

        public ICommand EditClassificationsCommand { get; }

        private static void EditClassifications()
        {
            var control = new UcClassificationsEdit
            {
                DataContext = new CorpClassificationsEditViewModel(),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            DialogService.Instance.Show(control, "Classifications", double.NaN, double.NaN, true, 400, 500);
        }
    }
}
