/*
 * A user control that binds at run time to the CurrentUserClass singleton. It implements
 * IFormBuilderComponent with empty Dispose and OnFormDeactivated, and its Template passes straight
 * through to the control's own template.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using PRIVARA.Common;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcCurrentUser.xaml
    /// </summary>
    public partial class UcCurrentUser : UserControl, IFormBuilderComponent
    {
        public UcCurrentUser()
        {
            InitializeComponent();

            // In the designer the singleton is not touched and no DataContext is set.
            if (!((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue))
            {
                this.DataContext = CurrentUserClass.Instance;
            }
        }


        #region IFormBuilderComponent Members

        #region IDisposableComponent Members
        public void Dispose()
        {
        }
        #endregion

        #region IPhdComponent Members
        public void OnFormDeactivated()
        {
        }
        /// <summary>
        /// The explicit implementation routes to base.Template, so setting it through the interface
        /// changes the template the control renders.
        /// </summary>
        ControlTemplate IFormBuilderComponent.Template
        {
            get
            {
                return base.Template;
            }
            set
            {
                base.Template = value;
            }
        }

        #endregion
        #endregion    

    }
}
