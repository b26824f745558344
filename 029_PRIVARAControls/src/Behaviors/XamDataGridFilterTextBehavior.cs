/*
 * Links a TextBox to a XamDataGrid so that typing in the box clears the grid's sorting and
 * grouping. Clearing the box restores grouping by a chosen field. OnAttached subscribes to
 * TextChanged. On each change the handler empties the sorted fields of the first field layout.
 * When the text is empty and GroupField is set, it adds an ascending group-by sort on that field
 * and expands the records. Any exception is logged instead of propagating to the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Constants;

namespace PRIVARA.Controls.Behaviors
{
	public class XamDataGridFilterTextBehavior : Behavior<TextBox>
	{
		#region Properties

		public XamDataGrid FilteredGrid
		{
			get => (XamDataGrid)GetValue(FilteredGridProperty);
	        set => SetValue(FilteredGridProperty, value);
        }

		public string GroupField
		{
			get => (string)GetValue(GroupFieldProperty);
	        set => SetValue(GroupFieldProperty, value);
        }

		#endregion

		#region Overrides

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.TextChanged += TbTextChanged;
		}

		#endregion

		#region Private Methods

		private void TbTextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				if (FilteredGrid == null)
				{
					return;
				}

				// The text is read from the event source rather than AssociatedObject; a source
				// that is not a TextBox ends the handler with no change.
				var tb = e.Source as TextBox;
				if (tb == null)
				{
					return;
				}

				var filter = tb.Text;

				// Runs on every change, so any non-empty text removes all sorting and grouping
				// from the first layout, not just the group-by.
				FilteredGrid.FieldLayouts[0].SortedFields.Clear();

				// Example: typing "ab" leaves the grid ungrouped; deleting back to "" groups by
				// GroupField again. With GroupField empty, the grid stays unsorted.
				if (!string.IsNullOrEmpty(filter) || string.IsNullOrEmpty(GroupField))
				{
					return;
				}

				var fsd = new FieldSortDescription { Direction = System.ComponentModel.ListSortDirection.Ascending, FieldName = GroupField, IsGroupBy = true };

				FilteredGrid.FieldLayouts[0].SortedFields.Add(fsd);

				FilteredGrid.Records.ExpandAll(true);
			}
			catch (Exception ex)
			{
				// The log entry records the current source line from a StackFrame; the exception
				// is not rethrown, so text entry carries on.
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "SamDataGridFilterTextBehavior.TbTextChanged", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex);
			}
		}

		#endregion

		#region Static Dependency Properties

		/// <summary>
		/// Registered as attached properties, but the wrappers above read and write them on the
		/// behavior instance itself.
		/// </summary>
		public static readonly DependencyProperty FilteredGridProperty = DependencyProperty.RegisterAttached(nameof(FilteredGrid), typeof(XamDataGrid), typeof(XamDataGridFilterTextBehavior), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// The empty default turns off the regrouping step.
		/// </summary>
		public static readonly DependencyProperty GroupFieldProperty = DependencyProperty.RegisterAttached(nameof(GroupField), typeof(string), typeof(XamDataGridFilterTextBehavior), new UIPropertyMetadata(string.Empty));

		#endregion
	}
}
