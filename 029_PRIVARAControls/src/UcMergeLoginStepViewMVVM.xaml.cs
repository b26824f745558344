/*
 * Merge login step view whose constructor, after loading its XAML, queues a request to focus the
 * database combo box on the application dispatcher. The finalizer calls Dispose.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace PRIVARA.Controls
{
    #region "UcMergeLoginStepView"
    /// <summary>
    ///	Login Screen for MERGE Utility
    ///	</summary>
    public partial class UcMergeLoginStepViewMVVM : IDisposable
    {
        #region "Constructors"

        /// <SUMMARY>
        ///	Constructor for the dialog.
        ///	</SUMMARY>
        public UcMergeLoginStepViewMVVM()
        {
            InitializeComponent();
            // Queued at Background priority so focus is set after higher-priority work such as
            // loading and layout, once the combo box can accept focus.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
            {
                DataBaseComboBox.Focus();
            }));
        }

        #endregion // constructor

        ~UcMergeLoginStepViewMVVM()
        {
            Dispose();
        }

        public void Dispose()
        {
        }
    }
    #endregion

}
