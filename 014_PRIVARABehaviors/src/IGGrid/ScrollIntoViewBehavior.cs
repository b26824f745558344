/*
 * Scrolls the grid to whatever object is bound to DataItem each time that property changes. The
 * change callback calls BringItemIntoView, which ignores null, asks the grid to bring the item's
 * record into view, and logs any exception instead of letting it propagate.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using System.Windows.Interactivity;
using PRIVARA.Constants;


namespace PRIVARA.Behaviors.IGGrid
{
    public class ScrollIntoViewBehavior : Behavior<XamDataGrid>
    {
        public static readonly DependencyProperty DataItemProperty =
            DependencyProperty.Register("DataItem", typeof (object), typeof (ScrollIntoViewBehavior),
                new PropertyMetadata(OnDataItemChanged));

        private static void OnDataItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as ScrollIntoViewBehavior;
            if (behavior == null)
                return;

            behavior.BringItemIntoView();
        }

        #region Properties

        public object DataItem
        {
            get { return GetValue(DataItemProperty); }
            set { SetValue(DataItemProperty, value); }
        }

        #endregion

        private void BringItemIntoView()
        {
            if (DataItem == null)
                return;
            try
            {
                // The true argument lets child records be searched as well; an item that is not in
                // the grid, or a call made before attach, ends up in the catch.
                AssociatedObject.BringDataItemIntoView(DataItem, true);
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0, "ScrollIntoViewBehavior.BringItemIntoView", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
        }
    }
}
