/*
 * Manages a dialog for editing corporate id codes, bound to the shared CorpIdCodesViewModel
 * instance, which is loaded with an empty filter before the XAML is built. Three handlers are
 * registered on a localEventCl under event names. When an id code is added, its record is selected
 * and its Label cell made active, and edit mode starts once that cell's presenter is initialized.
 * Closing the window commits the pending edit and may be cancelled by the view model. Dispose
 * unhooks the handlers and removes the dialog lock, and a button switches into single-user input
 * mode after an optional save.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Behaviors;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for UcCorpIdCodes.xaml
	/// </summary>
	public partial class UcCorpIdCodes : UserControl, IDisposableComponent
	{
		private Func<object, PhdEventArgs<string>, bool> _onIdCodeAdded;
		private Func<object, PhdEventArgs<string>, bool> _onIdCodeChanged;
		private Func<object, PhdEventArgs<string>, bool> _onIdCodeDeleted;

		/// <summary>
		/// Event hub that routes id code notifications to the handler delegates above; set to null
		/// once disposed.
		/// </summary>
		private localEventCl _lclEvent;
		/// <summary>
		/// Set when a code is added and cleared by the next cell presenter initialization, which
		/// then starts edit mode.
		/// </summary>
		private bool _inEdit;

		public UcCorpIdCodes()
		{
			DataContext = CorpIdCodesViewModel.Instance;  // Need to do this before InitializeComponet()
			// The view model is a shared instance, so its filter is reset before every load made
			// by a new control.
			CorpIdCodesViewModel.Instance.FilterString = string.Empty;
			CorpIdCodesViewModel.Instance.Load();


			InitializeComponent();

			//Step 2: Create localEventCl
			_lclEvent = new localEventCl();

			
			//Step 3: Create functions we are going to use
			_onIdCodeAdded = OnIdCodeAdded;
			_onIdCodeChanged = OnIdCodeChanged;
			_onIdCodeDeleted = OnIdCodeDeleted;



			//Step 5:  Link Event
			_lclEvent.addEventItem("IdCodeAdded", _onIdCodeAdded);
			_lclEvent.addEventItem(Common.Events.EventList.IdCode.Changed, _onIdCodeChanged);
			_lclEvent.addEventItem("IdCodeDeleted", _onIdCodeDeleted);




			if (DialogLockBehavior.HasBehavior(this))
			{
				DialogLockBehavior.DetachFromElement(this);
			}

			// The lock is attached unless the user is a power user and the database is already in
			// single-user mode.
			if (!CurrentUserClass.Instance.IsPowerUser || !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
			{
				DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance, true);
			}

			// The single-user prompt stays visible only for a power user while the database is not
			// yet in single-user mode.
			if (!CurrentUserClass.Instance.IsPowerUser || PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
			{
				SingleUserText.Visibility = Visibility.Collapsed;
				SingleUserButton.Visibility = Visibility.Collapsed;
			}
		}

		private void OnUcCorpIdCodesUnloaded(object sender, RoutedEventArgs e)
		{
			Dispose();

			DialogLockBehavior.DetachFromElement(this);
		}

		#region public methods

		/// <summary>
		/// Handlers are removed before the event hub is disposed, and nulling the fields makes a
		/// repeated call skip that block. Exceptions are logged, not rethrown.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (_lclEvent != null)
				{
					_lclEvent.removeEventHandler(_onIdCodeAdded);
					_lclEvent.removeEventHandler(_onIdCodeChanged);
					_lclEvent.removeEventHandler(_onIdCodeDeleted);

					_lclEvent.Dispose();
					_lclEvent = null;

					_onIdCodeAdded = null;
					_onIdCodeChanged = null;
					_onIdCodeDeleted = null;
				}

				DialogLockBehavior.DetachFromElement(this);
			}
			catch (Exception excp)
			{
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "UcCorpIdCodes.Dispose", new StackFrame(0, true).GetFileLineNumber(), excp);
			}
		}

		public void WindowClosingHandler(object sender, CancelEventArgs e)
		{
			// Committing the edit below may clear this flag; if it reads false afterwards, the
			// close is cancelled and the window stays open.
			CorpIdCodesViewModel.Instance.CheckProductsAreValidOnClose = true;

			IdCodeList.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
			
			if (!CorpIdCodesViewModel.Instance.CheckProductsAreValidOnClose)
			{
				e.Cancel = true;
			}
		}
		#endregion public methods



		private void CloseButtonClick(object sender, RoutedEventArgs e)
		{
			DialogService.Instance.CloseDialogView(this);
		}

		private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
		{
			if (IdCodeList == null || IdCodeList.Records.Count <= 0)
			{
				return;
			}

			IdCodeList.Records.ExpandAll(true);
		}

		private void ContractMenuItemClick(object sender, RoutedEventArgs e)
		{
			CollapseGrid();
		}

		public void CollapseGrid()
		{
			Collapse(IdCodeList.ViewableRecords);
		}

		/// <summary>
		/// Walks records depth first, collapsing each one and then its viewable children.
		/// </summary>
		public void Collapse(ViewableRecordCollection records)
		{
			foreach (Record rcd in records)
			{
				rcd.IsExpanded = false;

				if (rcd.HasChildren)
				{
					Collapse(rcd.ViewableChildRecords);
				}
			}
		}


		private void IdCodeListInitializeCellValuePresenter(object sender, InitializeCellValuePresenterEventArgs e)
		{
			if (_inEdit)
			{
				_inEdit = false;

				// Queued on the dispatcher, so edit mode starts after the current initialization
				// has finished.
				Dispatcher.BeginInvoke((Action)(() =>
				{
					IdCodeList.ExecuteCommand(DataPresenterCommands.StartEditMode);
				}));
			}
		}

		#region LocalEvents
		/// <summary>
		/// Every local event handler here returns false; the changed and deleted handlers do
		/// nothing else.
		/// </summary>
		private bool OnIdCodeAdded(object sender, PhdEventArgs<string> ea)
		{
			DataRecord newrcd = IdCodeList.GetRecordFromDataItem(ea.Data, true) as DataRecord;
			if (newrcd == null)
			{
				return false;
			}

			_inEdit = true;

			// The enclosing group is expanded first, so the new record can be shown and activated.
			newrcd.TopLevelGroup.IsExpanded = true;
			IdCodeList.ActiveRecord = newrcd;
			IdCodeList.ActiveCell = newrcd.Cells["Label"];

			IdCodeList.BringDataItemIntoView(ea.Data, true);

			return false;
		}

		private bool OnIdCodeChanged(object sender, PhdEventArgs<string> ea)
		{
			return false;
		}


		private bool OnIdCodeDeleted(object sender, PhdEventArgs<string> ea)
		{
			return false;
		}

		#endregion // LocalEvents

		private void IdListInitializeRecord(object sender, InitializeRecordEventArgs e)
		{
			if (e.Record is GroupByRecord)
			{
				return;
			}

			DataRecord dataRecord = e.Record as DataRecord;
			if (dataRecord == null)
			{
				return;
			}

			// A record whose Label already has an editor style is left alone, so the style is
			// applied only once.
			if (dataRecord.Cells["Label"].EditorStyle != null)
			{
				return;
			}


			CorpIdCodesCl cluster = dataRecord.DataItem as CorpIdCodesCl;
			if (cluster == null)
			{
				return;
			}

			if (!cluster.IsReadOnly)
			{
				return;
			}

			// Only read-only data items get the read-only style; if the resource is not found, the
			// cell stays editable.
			Style customStyle = TryFindResource("ReadOnlyTextEditorStyle") as Style;
			if (customStyle == null)
			{
				return;
			}

			dataRecord.Cells["Label"].EditorStyle = customStyle;
			dataRecord.Cells["Label"].EditAsType = typeof(string);
		}

		private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
		{
			var goSingle = true;
			if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
			{
				// The callback reads the dirty state again. Cancel clears goSingle and returns from
				// the callback. If the callback runs after the dialog returns, goSingle
				// is read before it can change.
				CaseUtilities.Instance.CheckForSave(result =>
				{
					if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
					{
						switch (result)
						{
							case PrivaraDialogResults.Cancel:
								{
									goSingle = false;
									return;
								}
							case PrivaraDialogResults.Yes:
								{
									CurrentCaseCl.Instance.Save(false, false, true);
									break;
								}
							case PrivaraDialogResults.No:
								{
									goSingle = false;
									break;
								}
						}
					}
				});
			}

			// If the case was clean, no prompt was shown and goSingle is still true.
			if (goSingle)
			{
				MouseManager.StartTransaction();

				SingleUserText.Visibility = Visibility.Collapsed;
				SingleUserButton.Visibility = Visibility.Collapsed;

				// The mode switch is skipped while already in database mode, but the prompt is
				// still hidden.
				if (!ViewManager.InDatabaseMode)
				{
					ViewManager.EnterSingleUserInputMode();
				}

				MouseManager.EndTransaction(true);
			}
		}
	}
}
