/*
 * Builds the autofit options view, then uses a Background-priority dispatcher call to move
 * keyboard focus to the data combo box after higher-priority queued work.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PRIVARA.Graphics.AutofitOptions
{
    public partial class UcAutofitOptions
    {
        public UcAutofitOptions()
        {
            InitializeComponent();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Action) (() => DataComboBox.Focus()));
        }
    }
}
