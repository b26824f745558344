using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Логика взаимодействия для UcFiscalFormList.xaml
	/// </summary>
	public partial class UcFiscalFormList : UserControl, IFormBuilderComponent
	{
		public UcFiscalFormList()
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
			// Unsaved cell input is dropped, not committed, when the form loses activation.
			this.PoolList.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
		}

		private void StatVarListPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			XamDataGrid grid = (XamDataGrid)sender;
			if(grid.ActiveCell == null) return; // Случается (падало на e.Key), если колонка, содержащая ячейку, была скрыта.
			if(e.Key == System.Windows.Input.Key.Return && ( grid.ActiveCell.IsInEditMode ))
			{
				// Enter on a cell already being edited moves the active cell down before edit mode
				// is started again, so Enter commits and continues in the next row.
				grid.ExecuteCommand(DataPresenterCommands.CellBelow);
			}
			// Runs for every key that reaches an active cell, not only Enter or F2, so typing
			// starts editing directly.
			grid.ExecuteCommand(DataPresenterCommands.StartEditMode);
			// F2 is marked handled after edit mode was started here, so the grid does not act on
			// it a second time.
			if(e.Key == Key.F2) e.Handled = true;
		}
	}
}
