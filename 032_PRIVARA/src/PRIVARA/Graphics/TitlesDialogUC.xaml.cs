/*
 * Lets the user drag title lines from the ChoiceList grid onto six drop fields, and each drop
 * hands the first dragged line and the field index 0 to 5 to the shared TitlesDialogVM. The
 * control attaches itself to that singleton view model on construction and on load, and detaches
 * on unload. During a drag, AdornerDataCls shows a semi-transparent label that follows the pointer
 * across the control and cancels the drag once the pointer leaves it. SetUpAdorner must run before
 * DoDragDrop and CloseDownAdorner after it, since the latter undoes the state the former saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Infragistics.Windows.DataPresenter;

using PRIVARA.Constants;
using PRIVARA.Controls;


namespace PRIVARA.Graphics
{
    /// <summary>
    /// Interaction logic for TitlesDialogUC.xaml
    /// </summary>
    public partial class TitlesDialogUC : UserControl
    {
        TitlesDialogVM _vm;
        AdornerDataCls adornerDataCls = new AdornerDataCls();

        public TitlesDialogUC(TitlesLocationEnum titlesLocation, GraphLevelTitlesDataCls graphLevelTitlesDataCls, GraphTitlesViewModel parentVm)
        {
            // The view model is a single shared instance, so it is pointed at this control and
            // given this dialog's titles data before the XAML is built and bound.
            _vm = TitlesDialogVM.TitlesDialogViewModelInstance;
            _vm.SetUserControl(this);

            _vm.SetTitlesData(titlesLocation, graphLevelTitlesDataCls);

            _vm.parentVm = parentVm;

            InitializeComponent();

            DataContext = _vm;
        }

        private void GraphTitleCancelButtonClick(object sender, RoutedEventArgs e)
        {
            _vm.Close(false);
        }

        #region Event Handlers For Form Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-attached on every load because unload clears the link, so a control that is
            // reloaded into the visual tree becomes the view model's control again.
            _vm.SetUserControl(this);
            _vm.Loaded();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _vm.SetUserControl(null);
        }
        #endregion

        #region Event Handlers for Context Menu Options

        private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (ChoiceList == null || ChoiceList.Records.Count <= 0)
            {
                return;
            }
            ChoiceList.Records.ExpandAll(true);
        }

        private void ContractMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (ChoiceList == null || ChoiceList.Records.Count <= 0)
            {
                return;
            }
            ChoiceList.Records.CollapseAll(true);
        }



        #endregion

        #region DragDrop handlers
        private void StartDragging(object sender, MouseButtonEventArgs e)
        {
            // Ignores the second click of a double-click so that it does not start a drag.
            if (e.ClickCount > 1)
            {
                return;
            }
            // Deferred at Render priority so the grid can process the click's selection change
            // before the selected records are read.
            Dispatcher.BeginInvoke(
            DispatcherPriority.Render, new Action(() =>
            {
                if (ChoiceList.SelectedItems.Records.Count <= 0)
                {
                    return;
                }

                // Records that are not DataRecord are skipped, and a record whose DataItem is not
                // a TitleLineCl becomes a null entry.
                List<TitleLineCl> selectedLines =
                    ChoiceList.SelectedItems.Records.OfType<DataRecord>().Select(rec => rec.DataItem as TitleLineCl).ToList();
                if (selectedLines.Count < 1)
                {
                    return;
                }

                TextBlock displayTextBlock = new TextBlock();
                displayTextBlock.Foreground = (Brush)System.Windows.Application.Current.Resources["MainRibbonTextForegroundBrush"];
                // Only the first selected line's label is shown beside the pointer, though the
                // whole list is the drag payload.
                displayTextBlock.Text = selectedLines[0].TokenLabel;
                adornerDataCls.SetUpAdorner(ChoiceList, (FrameworkElement)Content, displayTextBlock, 0.7);
                // DoDragDrop blocks until the drop completes or is cancelled, so the adorner is
                // torn down only after the drag ends.
                DragDrop.DoDragDrop((DependencyObject)sender, selectedLines, DragDropEffects.Copy);
                adornerDataCls.CloseDownAdorner(ChoiceList);
            }));          
        }

        private void Field_Drop(int idx, ref DragEventArgs e)
        {
            try
            {
                // A List<TitleLineCl> placed in a DataObject is stored under its type's full name,
                // which is the first format here; anything else is rejected by the type test.
                object item = e.Data.GetData(e.Data.GetFormats()[0]);
                if (!(item is List<TitleLineCl> ls))
                {
                    return;
                }
                if (ls.Count < 1)
                {
                    return;
                }
                TitleLineCl titleCl = ls[0];
                // Only the first line of a multi-line drag is used.
                _vm.TakeDrop(idx, ref titleCl);
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Graphics, LogLevelEnum.Debug, 0, 0, $"{nameof(TitlesDialogUC)}.{nameof(Field_Drop)}", 0, ex);
            }
            // Reached only after TakeDrop or a caught exception; the early returns leave the event
            // unhandled.
            e.Handled = true;
        }


        /// <summary>
        /// Each of the six drop fields has its own handler that fixes the slot index, 0 through 5.
        /// </summary>
        private void Field_0_Drop(object sender, DragEventArgs e)
        {
            Field_Drop(0, ref e);
        }

        private void Field_1_Drop(object sender, DragEventArgs e)
        {
            Field_Drop(1, ref e);
        }

        private void Field_2_Drop(object sender, DragEventArgs e)
        {
            Field_Drop(2, ref e);
        }

        private void Field_3_Drop(object sender, DragEventArgs e)
        {
            Field_Drop(3, ref e);
        }

        private void Field_4_Drop(object sender, DragEventArgs e)
        {
            Field_Drop(4, ref e);
        }

        private void Field_5_Drop(object sender, DragEventArgs e)
        {
            Field_Drop(5, ref e);
        }






        private void Field_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Accepts only data whose first format name contains TitleLineCl in any letter
                // case, which holds for the generic list type name produced by StartDragging.
                if (!e.Data.GetFormats()[0].ToUpper().Contains("TITLELINECL"))
                {
                    e.Effects = DragDropEffects.None;
                }
                else
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }
            catch
            {
                // Any failure, such as data with no formats making the index throw, refuses the
                // drop.
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }
        #endregion
    }

    /// <summary>
    /// Shows a floating copy of an element over a drag scope for the length of one drag, and
    /// cancels the drag if the pointer leaves that scope. One instance serves one drag at a time,
    /// because each SetUpAdorner call overwrites the saved state.
    /// </summary>
    public class AdornerDataCls
    {
        UIElementAdorner Adorner;
        AdornerLayer Layer;

        bool PreviousAllowDrop;
        bool DragHasLeftScope;

        /// <summary>
        /// Handlers are kept in fields so CloseDownAdorner can unsubscribe the very same delegates.
        /// </summary>
        GiveFeedbackEventHandler Feedbackhandler;
        DragEventHandler Draghandler;
        DragEventHandler DragScope_DragEnterHandler;
        DragEventHandler Dragleavehandler;
        QueryContinueDragEventHandler Queryhandler;

        FrameworkElement _dragScope;
        FrameworkElement DragScope
        {
            get => _dragScope;
            set => _dragScope = value;
        }

        public void SetUpAdorner(FrameworkElement dragSource, FrameworkElement dragScope, UIElement UIElementToShow, double opacity)
        {
            DragScope = dragScope;
            // AllowDrop is saved and forced on so that drag events fire over the whole scope;
            // CloseDownAdorner restores the saved value.
            PreviousAllowDrop = DragScope.AllowDrop;
            DragScope.AllowDrop = true;

            Feedbackhandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
            dragSource.GiveFeedback += Feedbackhandler;

            DragScope_DragEnterHandler = new DragEventHandler(DragScope_DragEnter);
            DragScope.PreviewDragEnter += DragScope_DragEnterHandler;
            Draghandler = new DragEventHandler(DragScope_DragOver);
            DragScope.PreviewDragOver += Draghandler;

            Dragleavehandler = new DragEventHandler(DragScope_DragLeave);
            DragScope.DragLeave += Dragleavehandler;

            Queryhandler = new QueryContinueDragEventHandler(DragScope_QueryContinueDrag);
            DragScope.QueryContinueDrag += Queryhandler;




            Adorner = new UIElementAdorner(DragScope, UIElementToShow, opacity, false, 1.0, 1.0);

            Layer = AdornerLayer.GetAdornerLayer(DragScope);
            Layer.Add(Adorner);

            // Cleared for each drag so that a previous drag which left the scope does not cancel
            // this one.
            DragHasLeftScope = false;
        }

        public void CloseDownAdorner(FrameworkElement dragSource)
        {
            // Uses DragScope and the handler fields set by SetUpAdorner, so it must follow a
            // matching SetUpAdorner call with the same source.
            DragScope.AllowDrop = PreviousAllowDrop;

            AdornerLayer.GetAdornerLayer(DragScope).Remove(Adorner);

            // Nulling the adorner stops any late drag-over event from moving it.
            Adorner = null;

            dragSource.GiveFeedback -= Feedbackhandler;
            DragScope.DragLeave -= Dragleavehandler;
            DragScope.QueryContinueDrag -= Queryhandler;

            DragScope.PreviewDragOver -= Draghandler;
            DragScope.PreviewDragEnter -= DragScope_DragEnterHandler;
        }



        private void DragScope_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Polled by WPF during the drag; once DragLeave has flagged an exit, the drag is
            // cancelled instead of continued.
            if (DragHasLeftScope)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        private void DragScope_DragLeave(object sender, DragEventArgs e)
        {
            // DragLeave bubbles up from children as the pointer moves between them, so only leaves
            // raised by the scope itself, with the pointer outside its content bounds, count as
            // exits.
            if (e.OriginalSource == DragScope)
            {
                Point p = e.GetPosition(DragScope);
                Rect r = VisualTreeHelper.GetContentBounds(DragScope);
                if (!r.Contains(p))
                {
                    DragHasLeftScope = true;
                    e.Handled = true;
                }
            }
        }

        private void DragScope_DragEnter(object sender, DragEventArgs args)
        {
            // Tunnelling handler: the effect is set to None and the event is marked handled at the
            // scope before any element inside sees it.
            args.Effects = DragDropEffects.None;
            args.Handled = true;
        }
        private void DragScope_DragOver(object sender, DragEventArgs args)
        {
            // The effect is set to None on the tunnelling pass, and the adorner offsets then
            // follow the pointer position relative to the scope; for example, a pointer at (120,
            // 40) sets LeftOffset to 120 and TopOffset to 40.
            args.Effects = DragDropEffects.None;
            if (Adorner != null)
            {
                Adorner.LeftOffset = args.GetPosition(DragScope).X;
                Adorner.TopOffset = args.GetPosition(DragScope).Y;
            }
        }

        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Keeps the system drag cursors rather than custom ones.
            e.UseDefaultCursors = true;
            e.Handled = true;
        }
    }
}
