/*
 * Hosts the risk tree grid and exposes search, save, cancel and disposal to the containing form.
 * The view model is obtained from RiskTreeViewModel.OnFormOpened in the constructor, and Dispose
 * pairs this with OnFormClosed. Save and cancel forward to the view model and do nothing once it
 * is null. Grid edits are committed on deactivation or Tab and discarded on Escape.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.RiskTree;

namespace PRIVARA.Controls
{
	public partial class ucRiskTree : ISearchableFormComponent
	{
		#region Constructor
		public ucRiskTree()
        {
            InitializeComponent();
			ViewModel = RiskTreeViewModel.OnFormOpened();
		}
		#endregion

		#region Properties
		/// <summary>
		/// The getter returns null when DataContext holds anything other than a RiskTreeViewModel,
		/// and the null-conditional members below rely on that.
		/// </summary>
		public RiskTreeViewModel ViewModel
		{
			get => DataContext as RiskTreeViewModel;
			set => DataContext = value;
		}
		#endregion

		#region ISearchableFormComponent Methods
		public bool ActivateSearch ( )
		{
			return SearchBox.ActivateSearch();
		}
		#endregion

		#region ISaveableForm Methods
		/// <summary>
		/// A missing view model counts as having no changes.
		/// </summary>
		public bool HasChanges => ViewModel?.IsDirty == true;

		public void SaveChanges ( bool reloadCase = true )
		{
			ViewModel?.ApplyChanges(reloadCase);
		}

		public void CancelChanges ( )
		{
			ViewModel?.CancelChanges();
		}

		public void OnFormDeactivated ( )
		{
			RiskTreeDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
		}
		#endregion

		private void OnDataGridEditModeStarted ( object sender, EditModeStartedEventArgs e )
		{
			if ( e.Editor is TemplateEditor editor )
			{
				// The numeric editor nested inside the template cell gets focus with its text
				// selected, so typing replaces the whole value.
				if ( Infragistics.Windows.Utilities.GetDescendantFromType(editor.Host, typeof ( XamNumericEditor ), true) is XamNumericEditor nE )
				{
					nE.Focus();
					nE.SelectAll();
				}
			}
		}

		private void OnDataGridPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			switch(e.Key)
			{
				case System.Windows.Input.Key.Tab:
					RiskTreeDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
					break;
				case System.Windows.Input.Key.Escape:
					RiskTreeDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
					break;
			}
		}

		#region IDisposableComponent Methods
		public void Dispose ( )
		{
			// The interaction behavior registered under the view model's key is removed before the
			// DataContext is cleared, and OnFormClosed still runs when no view model is left.
			if ( ViewModel is {} vm )
			{
				InteractionService.RemoveBehavior(vm.InteractionKey);
				ViewModel = null;
			}

			RiskTreeViewModel.OnFormClosed();
		}
		#endregion

	}
}
