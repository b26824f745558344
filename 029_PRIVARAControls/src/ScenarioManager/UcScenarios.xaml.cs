/*
 * Hosts the scenario grid and ties its editing state to the current user's single-user mode. A
 * DialogLockBehavior keyed to InSingleUser is attached in the constructor and on load, and
 * detached on unload or Dispose. ShowSelector is bound to InSingleUser on load, so its change
 * callback switches the grid between record selection and cell selection. The grid's context menu
 * is rebuilt on each selection change and is only offered in single-user mode.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Helpers;
using PRIVARA.Behaviors;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Controls.ScenarioManager
{

    public partial class UcScenarios: IDisposableComponent

	  {
	    #region "Dependency Properites"

		/// <summary>
		/// Registered with type object and a default of false; the change callback ignores any new
		/// value that is not a bool.
		/// </summary>
		public static readonly DependencyProperty ShowSelectorProperty =  DependencyProperty.Register("ShowSelector", typeof (object), typeof (UcScenarios), new PropertyMetadata(false, OnShowSelectorChanged));
		#endregion

		#region "Constructor"
		public UcScenarios()
		{
			InitializeComponent();
			// Any lock already attached is removed before deciding again, so the element never
			// carries two. The lock is then attached unless the user is a power user and the
			// database is in single-user mode.
			if (DialogLockBehavior.HasBehavior(this))
				DialogLockBehavior.DetachFromElement(this);
			if (!CurrentUserClass.Instance.IsPowerUser || !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
				DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance, true);
		}
		#endregion

		#region "Events"

        /// <summary>
        /// Unloaded detaches the lock and clears this binding, so a control that is loaded again
        /// needs both restored here. The HasBehavior check stops the lock left by the constructor
        /// from being attached twice.
        /// </summary>
        private void OnScenariosViewLoaded(object sender, RoutedEventArgs e)
		{
			ScenariosForm.SetBinding(ShowSelectorProperty, new Binding("InSingleUser") { Source = CurrentUserClass.Instance });
		//attach lockbehavior if there isn't one already attached, and we're not in Power user mode or not in single user mode.
			if( DialogLockBehavior.HasBehavior(this))
				{return;}
			else if(!CurrentUserClass.Instance.IsPowerUser || !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
			{DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance, true);}
		}

        private void OnAddScenarioMenuLoaded(object sender, RoutedEventArgs e)
		{
			// Gives the loaded element this control's DataContext so its command bindings resolve
			// against the same view model.
			if (sender is FrameworkElement control)
			{
				control.DataContext = DataContext;
			}
		}


        public void Dispose()
		{
            DialogLockBehavior.DetachFromElement(this);
        }

        private void OnScenariosViewUnloaded(object sender, RoutedEventArgs e)
		{
            DialogLockBehavior.DetachFromElement(this);
            DialogWindow.DetachBehaviors(ScenariosDataGrid);
			BindingOperations.ClearBinding(ScenariosForm, ShowSelectorProperty);
        }
        #endregion

        #region "Event Methods"
        private void ScenariosDataGrid_OnSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            if (ScenariosDataGrid == null) return;
			if (!CurrentUserClass.Instance.InSingleUser)
				ScenariosDataGrid.ContextMenu = null;
			else if (ScenariosDataGrid != null && ScenariosDataGrid.SelectedItems.Any())
			{
				// Pluralises the headers: two selected records give Delete Scenarios and Copy
				// Scenarios, while one gives Delete Scenario.
				string text = ScenariosDataGrid.SelectedItems.Count() > 1 ? "Scenarios" : "Scenario";
				// Create the context menu
				ContextMenu contextMenu = new ContextMenu();
				// Create the 'Delete Record(s)' item
				MenuItem deleteMenuItem = new MenuItem
				{
					Header = "Delete " + text
				};
				// The command path has no Source, so it resolves against the menu's DataContext,
				// which WPF takes from the grid the menu opens on.
				deleteMenuItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteSelectedScenariosCommand"));
				contextMenu.Items.Add(deleteMenuItem);
				// Create the 'Copy Record(s)' item
				MenuItem copyMenuItem = new MenuItem
				{ Header = "Copy " + text };
				copyMenuItem.SetBinding(MenuItem.CommandProperty, new Binding("CopySelectedScenariosCommand"));
				contextMenu.Items.Add(copyMenuItem);

				// Attach the menu to the data grid
				ScenariosDataGrid.ContextMenu = contextMenu;
			}
			else
				ScenariosDataGrid.ContextMenu = null;
		}

		#endregion

		#region "Static Methods"


		/// <summary>
		/// responds to change in ShowSelector property
		/// </summary>
		private static void OnShowSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			if (!(d is UcScenarios usc)) return;
			if (args.NewValue is bool show)
			{
				usc.ScenariosDataGrid.FieldSettings.CellClickAction = show ? CellClickAction.SelectRecord : CellClickAction.SelectCell;
				usc.ScenariosDataGrid.FieldLayoutSettings.RecordSelectorLocation = show
					? RecordSelectorLocation.Default
					: RecordSelectorLocation.None;
			}
		}
		#endregion
	}
}
