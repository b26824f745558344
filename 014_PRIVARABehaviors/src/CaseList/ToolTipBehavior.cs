/*
 * Sets a tooltip on the grid cell around a TextBlock when the mouse enters it. The cell's
 * CellValuePresenter is found by walking up the visual tree. A non-public TextBlock method is
 * called through reflection to read line details, and the text becomes the tip when the fifth
 * value is above zero. With HasCaseData or IsCaseSettings set, an integer case id from the row is
 * appended under the text. The mouse-enter hook is removed by Dispose or the finalizer.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace PRIVARA.Behaviors.CaseList
{
    public class ToolTipBehavior : Behavior<TextBlock>, IDisposable
    {
        /// <summary>
        /// Holds the attached TextBlock, so Dispose can unhook the handler without going through
        /// AssociatedObject.
        /// </summary>
        private TextBlock _textBlock;

        public static DependencyProperty HasCaseDataProperty =
            DependencyProperty.Register("HasCaseData",
                   typeof(bool),
                   typeof(ToolTipBehavior),
                   new PropertyMetadata(false));

        public bool HasCaseData
        {
            get { return (bool)GetValue(HasCaseDataProperty); }
            set { SetValue(HasCaseDataProperty, value); }
        }

        public static DependencyProperty IsCaseSettingsProperty =
            DependencyProperty.Register("IsCaseSettings",
                   typeof(bool),
                   typeof(ToolTipBehavior),
                   new PropertyMetadata(false));

        public bool IsCaseSettings
        {
            get { return (bool)GetValue(IsCaseSettingsProperty); }
            set { SetValue(IsCaseSettingsProperty, value); }
        }

        /// <summary>
        /// Looked up once per type through reflection; the lookup finds the method only if
        /// TextBlock defines a non-public instance method with this name.
        /// </summary>
        static private readonly MethodInfo GetLineDetailsMethod = typeof(TextBlock)
        .GetMethod("GetLineDetails", BindingFlags.NonPublic | BindingFlags.Instance);

        protected override void OnAttached()
        {
            base.OnAttached();

            _textBlock = AssociatedObject;

            _textBlock.MouseEnter += PresenterMouseEnter;
        }
        
        
        // When the mouse enters a cell, retrieve the cell value presenter and set the tooltip based on the current
        // text of the text block.
        private void PresenterMouseEnter(object sender, MouseEventArgs e)
        {
            CellValuePresenter cvPresenter = LocatePresenter(_textBlock);

            if (cvPresenter == null)
                return;

            // Retrieve the line details for the associated text block.
            object[] parameters = new object[5]
            {
                /* start of line */          0,
                /* end of line */            0,
                /* line index */             0,
                /* first visible index */    0,
                /* visible line count */     0
            };

            // Reflection writes the method's out or ref results back into the parameters array,
            // which is why the values are read from the array afterwards.
            GetLineDetailsMethod.Invoke(_textBlock, parameters);

            // The full text becomes the tip when the fifth value is above zero; otherwise the tip
            // starts out null.
            string tipText = (Int32)parameters[4] > 0 ? _textBlock.Text : null;

            // Detached rows are skipped, as are tables without the id column. A non-integer value
            // leaves the tip as it is.
            if (HasCaseData)
            {
                var rowView = cvPresenter.Record.DataItem as DataRowView;

                if (null != rowView && rowView.Row.RowState != DataRowState.Detached && rowView.Row.Table.Columns.Contains("CaseCaseId"))
                {
                        var obj = rowView["CaseCaseId"];

                        if (obj is int)
                        {
                            tipText = string.Format("{0}{1}Case ID: {2}", _textBlock.Text.Trim(), System.Environment.NewLine, (int)obj);
                        }
                }
            }

            // Checked after the case-data branch, so when both flags are set and both ids are
            // present, the ChildCaseId text replaces the CaseCaseId text.
            if (IsCaseSettings)
            {
                var rowView = cvPresenter.Record.DataItem as DataRowView;

                if (null != rowView && rowView.Row.RowState != DataRowState.Detached && rowView.Row.Table.Columns.Contains("ChildCaseId"))
                {
                    var obj = rowView["ChildCaseId"];

                    if (obj is int)
                    {
                        tipText = string.Format("{0}{1}Case ID: {2}", _textBlock.Text.Trim(), System.Environment.NewLine, (int)obj);
                    }
                }
            }

            // A null tip clears any earlier tooltip on the cell.
            cvPresenter.ToolTip = tipText;
        }


        // Search the visual tree for a cell value presenter.  
        private CellValuePresenter LocatePresenter(DependencyObject dObj)
        {
            // Walks parent by parent from the text block. The walk stops with null on reaching a
            // XamDataGrid or the top of the tree, so a text block outside a cell gets no tooltip.
            do
            {
                if (dObj is CellValuePresenter)
                    return dObj as CellValuePresenter;

                if (dObj is XamDataGrid)
                    return null;

                dObj = VisualTreeHelper.GetParent(dObj);
            } while (dObj != null);

            return null;
        }

        ~ToolTipBehavior()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Both the finalizer path and Dispose unhook the mouse-enter handler, whatever the flag. A
        /// behavior that was never attached has no text block and does nothing.
        /// </summary>
        protected virtual void Dispose(Boolean native)
        {
            if (_textBlock == null) return;
            _textBlock.MouseEnter -= PresenterMouseEnter;
        }
    }
}
