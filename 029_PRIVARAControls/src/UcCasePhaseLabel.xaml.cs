/*
 * Binds the case phase label to the shared CurrentCaseCl instance, except in the designer.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using System.ComponentModel;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcCasePhaseLabel.xaml
    /// </summary>
    public partial class UcCasePhaseLabel
    {
        public UcCasePhaseLabel()
        {
            InitializeComponent();
            // In design mode the label keeps no DataContext.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            DataContext = CurrentCaseCl.Instance;
        }

        public override void Dispose()
        {
            // Clearing DataContext drops the bindings to the shared case instance.
            DataContext = null;
        }
    }
}
