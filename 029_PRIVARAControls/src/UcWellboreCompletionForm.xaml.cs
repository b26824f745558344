/*
 * Shows the current case's wellbore completions in a list box whose look follows the control's
 * width and each item's expanded state. The constructor opens a mouse transaction and binds the
 * DataContext to the case's WellboreCompletions; the transaction is closed when the list box
 * loads, which is also when a visible-item behavior is attached to the list's scroll viewer.
 * Unloading a form with unsaved changes asks whether to save; Dispose then detaches the behaviors,
 * disposes the view model and clears the case flag for loading wellbore completions.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;

using PRIVARA.ViewModels;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Core;

using PRIVARA.Resources.Properties;


namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcWellboreCompletionForm.xaml
    /// </summary>
    public partial class UcWellboreCompletionForm : FormBuilderClass
    {

        #region Constructors

        public UcWellboreCompletionForm()
        {
            MouseManager.StartTransactionND();
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            CheckListBoxItemLayout(this.ActualWidth);
            this.SetBinding(FrameworkElement.DataContextProperty, new System.Windows.Data.Binding("WellboreCompletions")
            {
                Source = CurrentCaseCl.Instance
            });
        }


        #endregion Constructors


        #region Properties

        /// <summary>
        /// Walks the list box's visual tree: its first child, then that child's second child, cast
        /// to ScrollViewer. Any failure (template not applied yet, wrong type, too few children) is
        /// swallowed and yields null. The tree is walked again on every get.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get
            {
                ScrollViewer viewer = null;
                try
                {
                    viewer = (ScrollViewer)VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(CompletionListBox, 0), 1);
                }
                catch
                {
                    // we may not have loaded the list yet, or we're in design mode; do nothing
                }
                return viewer;
            }
        }

        #endregion Properties


        #region Methods

        public override void Dispose()
        {
            // Behaviors are detached before the view model is disposed, so the scroll behavior
            // stops reacting to the list before its data is released.
            if (ScrollViewer != null)
            {
                BehaviorCollection coll = Interaction.GetBehaviors(ScrollViewer);
                foreach (Behavior behavior in coll)
                {
                    behavior.Detach();
                }
            }

            if (this.DataContext is WellboreCompletionViewModel)
            {
                ((WellboreCompletionViewModel)this.DataContext).Dispose();
            }
            PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.LoadWellboreCompletions = false;
        }

        #endregion Methods
        #region Control Events

        private void WellboreCompletion_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as WellboreCompletionViewModel;
            if (vm == null) return;
            // Only a record status other than Clean raises the prompt and leads to Dispose; a
            // clean view model returns here with nothing else done.
            if (vm.Dirty != RecordStatus.Clean)
            {
                switch (ViewModels.Classes.DialogService.Instance.ShowConfirmationDialog(
                    UIResources.WellboreCompletionClosingConfirm, UIResources.DialogConfirmationTitle, 
                    ViewModels.Classes.PrivaraMessageBoxButtons.YesNo, 
                    ViewModels.Classes.PrivaraMessageBoxModes.Warning))
                {
                    // Yes saves the whole case and then disposes; No disposes without saving. Any
                    // other dialog result leaves the form undisposed.
                    case ViewModels.Classes.PrivaraDialogResults.Yes:
                        CurrentCaseCl.Instance.Save(false, false, true);
                        Dispose();
                        break;
                    case ViewModels.Classes.PrivaraDialogResults.No:
                        Dispose();
                        break;
                }
            }
        }

        #endregion Control Events

        private void OnListBoxLoaded(object sender, RoutedEventArgs e)
        {
            if (this.ScrollViewer != null)
            {
                VisibleListBoxItemBehavior behavior = new VisibleListBoxItemBehavior();
                Interaction.GetBehaviors(this.ScrollViewer).Add(behavior);
            }
            // Closes the mouse transaction opened in the constructor, whether or not a scroll
            // viewer was found.
            MouseManager.EndTransaction(true);
        }

        private void OnListBoxSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Height-only changes are ignored, since only width decides the layout.
            if (e.WidthChanged)
            {
                CheckListBoxItemLayout(e.NewSize.Width);
            }
        }

        private void CheckListBoxItemLayout(double width)
        {
            var vm = this.DataContext as WellboreCompletionViewModel;
            if (vm == null) return;
            // The 966 threshold is strict: a width of 965.5 gives a compact layout, while exactly
            // 966 gives the full one. Without a WellboreCompletionViewModel as DataContext,
            // nothing changes.
            vm.IsCompact = width < 966;
        }
    }

    /// <summary>
    /// Class to decide which template to apply for an item in the WellboreCompletions list box.
    /// </summary>
    public class WellboreCompletionDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // The item must be a WellboreCompletionCl; any other type throws here.
            var itemAsModel = (WellboreCompletionCl)item;
            if (itemAsModel.IsExpanded)
            {
                // FindResource searches upward from the item container, so both template keys must
                // be reachable from the list box's resources or above.
                return element.FindResource("WellboreCompletion") as DataTemplate;
            }
            return element.FindResource("CollapsedWellboreCompletion") as DataTemplate;
        }
    }
}
