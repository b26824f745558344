/*
 * Edits the current user's project scenarios. The constructor builds a ProjectScenarioViewModel,
 * loads it for the project id of CurrentUser, and sets it as the DataContext of ScenarioContent
 * and ScenarioDetailPane. Dispose releases that model and clears both bindings. A loaded handler
 * hides three template parts of a tab group pane.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors.Events;
using PRIVARA.Common;
using Infragistics.Windows.Ribbon;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.ComponentModel.Design;
using PRIVARA.Behaviors;
using PRIVARA.ViewModels;
using FilterTextBox = PRIVARA.Controls.FilterTextBox;
using PRIVARA.PhdSql.Tables.Base;
using Infragistics.Windows.DockManager;
using GongSolutions.Wpf.DragDrop;
using PRIVARA.PhdSql.Tables.Projects;
using System.Windows.Media.Animation;
using Infragistics.Documents;
using Infragistics.Calculations.Engine;
using System.Windows.Markup;


namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for UcScenarioEdit.
	/// </summary>
	public partial class UcScenarioEdit : UserControl, IDisposable, IFormBuilderComponent
	{
		private ProjectScenarioViewModel _psvm;

		/// <summary>
		/// Initializes a new instance of the UcScenarioEdit class.
		/// </summary>
		public UcScenarioEdit()
		{
			
			InitializeComponent();
			// In the designer the constructor stops here, so no model is created or loaded and
			// _psvm stays null, which Dispose accepts.
			if (DesignerProperties.GetIsInDesignMode(this)) return;
			_psvm = new ProjectScenarioViewModel();
			_psvm.Load(PRIVARA.Common.CurrentUser.ProjectId);
			ScenarioContent.DataContext = _psvm;
			ScenarioDetailPane.DataContext = _psvm;
		}

		/// <summary>
		/// Each of the three named template parts is looked up in the pane's own template. One that
		/// is missing or of another type yields null and is skipped.
		/// </summary>
		public void OnTabGroupPaneLoaded(object sender, RoutedEventArgs e)
		{
			var b = ((TabGroupPane)sender).Template.FindName("closeBtn", (TabGroupPane)sender) as Button;
			if (b != null)
				b.Visibility = Visibility.Collapsed;
			var m = ((TabGroupPane)sender).Template.FindName("filesMenu", (TabGroupPane)sender) as Menu;
			if (m != null)
				m.Visibility = Visibility.Collapsed;
			var hb = ((TabGroupPane)sender).Template.FindName("showNavigatorButton", (TabGroupPane)sender) as Button;
			if (hb != null)
				hb.Visibility = Visibility.Collapsed;
		}

		private void ProjectScenarioListBoxSelectedItemsChanged(object sender, Infragistics.Windows.DataPresenter.Events.SelectedItemsChangedEventArgs e)
		{
		}

		#region IDisposable Members

		/// <summary>
		/// Call this to dipose the model
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		private void Dispose(bool b)
		{
			// The null check lets Dispose run more than once: the first call disposes the model
			// and clears the bindings, and later calls do nothing.
			if (_psvm != null)
			{
				_psvm.Dispose();
				_psvm = null;
				// Clearing both DataContexts keeps the two elements from staying bound to the
				// disposed model.
				this.ScenarioContent.DataContext = null;
				this.ScenarioDetailPane.DataContext = null;
			}
		}
		#endregion

		#region IFormBuilderComponent Members

		/// <summary>
		/// The explicit interface property reads and writes the control's own Template.
		/// </summary>
		ControlTemplate IFormBuilderComponent.Template
		{
			get { return this.Template; }
			set { this.Template = value; }
		}

		public void OnFormDeactivated()
		{
		}
		#endregion


	}
}
