/*
 * Code-behind for the case-phase control; it binds to the current case instance at runtime, not in
 * the designer, and Dispose detaches it.
 */
using System.Windows.Controls;
using System.ComponentModel;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucCasePhase.xaml
    /// </summary>
    public partial class ucCasePhase
    {
#region "Constructors"

        public ucCasePhase()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            DataContext = CurrentCaseCl.Instance;
        }

#endregion //End of Constructors

#region "Public Methdos"

        public override void Dispose()
        {
            // Dropping the DataContext cuts the bindings to the shared case instance.
            DataContext = null;
        }
		#endregion //End of Public Methdos    
	}
}
