/*
 * Wraps one DataRow as a bindable view model that can sit in a tree, with a parent link and an
 * observable list of child wrappers. Derived classes read and write columns through helpers that
 * skip detached or deleted rows, and disposal spreads down through every child.
 */
namespace PRIVARA.ViewModels.Flyout
{
	using System;
	using System.Collections.ObjectModel;
	using System.Data;

	public class DataRowViewModel : PhdBaseViewModel
	{
		public const string ChildRowsFieldName = "ChildRows";
		private ObservableCollection<DataRowViewModel> _childRows;
		public DataRowViewModel Parent { get; set; }
		public DataRow Row { get; private set; }
		public ObservableCollection<DataRowViewModel> ChildRows
		{
			get { return _childRows; }
			set
			{
				_childRows = value;
				OnPropertyChanged(ChildRowsFieldName);
			}
		}

		public DataRowViewModel(DataRow row)
		{
			if (row == null) throw new ArgumentNullException("row");
			ChildRows = new ObservableCollection<DataRowViewModel>();
			Row = row;
		}

		/// <summary>
		/// A blank or missing column, or a detached or deleted row, gives default(T) instead of an
		/// error; for example, GetRowValue&lt;int&gt;("Missing") returns 0.
		/// </summary>
		protected T GetRowValue<T>(string propertyName)
		{
			if (Row == null || Row.RowState == DataRowState.Detached || Row.RowState == DataRowState.Deleted || String.IsNullOrWhiteSpace(propertyName) || !Row.Table.Columns.Contains(propertyName))
				return default(T);

			return Row.Field<T>(propertyName);
		}
        /// <summary>
        /// Unlike the getter, this does not check that the column exists, so a missing column or a
        /// wrong value type is rethrown as InvalidOperationException.
        /// </summary>
        protected void SetRowValue(string propertyName, object value)
		{
			if (Row == null || Row.RowState == DataRowState.Detached || Row.RowState == DataRowState.Deleted || String.IsNullOrWhiteSpace(propertyName))
				return;

			try
			{
				Row[propertyName] = value;
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("Cannot set column to provided value",ex);
			}
		}

		protected override void Dispose(bool native)
		{
			base.Dispose(native);
			Row = null;
			Parent = null;

			if (ChildRows == null) return;

			// Each child's Dispose clears its own Row and Parent and then disposes its own
			// children in turn.
			foreach (var child in ChildRows)
			{
				child.Dispose();
			}
		}
	}
}
