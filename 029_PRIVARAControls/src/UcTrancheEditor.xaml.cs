using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Common;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Логика взаимодействия для UcTrancheEditor.xaml
	/// </summary>
	public partial class UcTrancheEditor : UserControl, IFormBuilderComponent
	{
		public UcTrancheEditor()
		{
			this.InitializeComponent();
		}
		
		/// <summary>
		/// Отписывает список и его колонки от событий
		/// </summary>
		public void Dispose()
		{
			Custom_Controls.DialogWindow.DetachBehaviors(this.PoolList);
			Custom_Controls.DialogWindow.RemoveCustomCellValuePresenterStyles(this.PoolList);
		}

		/// <summary>
		/// Завершает редактирование ячейки с отменой несохранённых изменений
		/// </summary>
		public void OnFormDeactivated()
		{
			// Pending edits are discarded rather than saved on deactivation.
			this.PoolList.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
		}

		private void StatVarListPreviewKeyDown(object sender , System.Windows.Input.KeyEventArgs e)
		{
			XamDataGrid grid = (XamDataGrid)sender;
			if (grid.ActiveCell == null) return; // Случается (падало на e.Key), если колонка, содержащая ячейку, была скрыта.
			if (e.Key == System.Windows.Input.Key.Return && ( grid.ActiveCell.IsInEditMode))	
			{
				// On Enter while editing, the cursor moves to the cell below, and the
				// StartEditMode call that follows opens that cell for editing.
				grid.ExecuteCommand(DataPresenterCommands.CellBelow);
			}
			// Every key with an active cell starts edit mode, which lets typing begin editing
			// without F2.
			grid.ExecuteCommand(DataPresenterCommands.StartEditMode);
			// F2 is consumed so the grid's own F2 handling does not run after edit mode has
			// already started.
			if (e.Key == Key.F2)
				e.Handled = true;
		}
	}
}
