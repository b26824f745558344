/*
 * Handles the main window's docking panes. It builds each pane's options menu with pin and move
 * commands, and it adjusts sibling tabs while a pane's pinned state is toggled. It also loads a
 * saved view layout into the dock manager. CacheViewTabs stores, for each docked location in
 * _cachedViewTabs, the names of the unpinned visible tabs. When a pin toggle is about to run,
 * OnContentExecutingCommand uses that cache through GetDockedTabs to find the tabs listed after
 * the toggled pane, sets them pinned and keeps them in _cachedViewTabsToUpdate, and
 * OnContentPaneExecutedCommand later sets them back to unpinned. OnLoadSelectedViewLayout tries
 * the cached or parsed dock layout through LoadOptimizedView and falls back to LoadLayout, while
 * InitializeViewLayout recursively matches or creates container panes and records forms that fail
 * in _missingForms for a warning after loading.
 */
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Ribbon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.ViewModels;
using PRIVARA.Controls.Controls.Views;
using PRIVARA.Graphics;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.UiCore;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities.Extensions;
using System.Windows.Threading;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.PHDWin
{
	public partial class MainWindow : IMainWindow
	{

		#region Methods

		#region Event Handlers

		private void OnSidePaneOptionsMenuOpening(object sender, PaneOptionsMenuOpeningEventArgs e)
		{
			// Side panes pass false, so their menu never gets the Document move entry; the event
			// is marked handled whenever customization reports the menu should not be shown.
			e.Handled = !ShowCustomizedOptionsMenu(sender as ContentPane, e.Items, false);
		}
		
		private void OnContentPaneOptionsMenuOpening(object sender, PaneOptionsMenuOpeningEventArgs e)
		{
			// Forms panes pass true, which adds the command that moves the pane into the documents
			// tab group.
			e.Handled = !ShowCustomizedOptionsMenu(sender as ContentPane, e.Items, true);
		}

		private void OnContentExecutingCommand(object sender, ExecutingCommandEventArgs e)
		{
			// Only the pin toggle is handled here, before the command runs; the matching restore
			// happens in OnContentPaneExecutedCommand.
			if (e.Command != ContentPaneCommands.TogglePinnedState)
			{
				return;
			}
			ContentPane pane = sender as ContentPane;
			// An unnamed pane cannot be matched against the cached tab names, so nothing is cached
			// for it.
			if (pane == null || string.IsNullOrEmpty(pane.Name))
			{
				return;
			}
			
			//when pinning a ContentPane which is docked in a SplitPane, cache the other ContentPanes that are
			//in the same SplitPane position and temporarily unpin them during the XamDockManager's layout regeneration
			if (pane.IsPinned && pane.Parent is SplitPane)
			{
				SplitPane splitPane = (SplitPane)pane.Parent;
				// Only tabs cached after this pane at the split pane's initial location come back;
				// null means there is nothing to adjust and the field is left untouched.
				List<ContentPane> tabs = GetDockedTabs(XamDockManager.GetInitialLocation(splitPane), pane.Name);
				if (tabs != null)
				{
					// Kept in the field so the executed handler can set these same panes back to
					// unpinned once the toggle has run.
					_cachedViewTabsToUpdate = tabs;
					foreach (ContentPane CacheViewTab in tabs)
					{
						CacheViewTab.IsPinned = true;
					}
				}
			}
		}

		// Restore the pinned state of any content panes.
		private void OnContentPaneExecutedCommand(object sender, ExecutedCommandEventArgs e)
		{
			if (e.Command != ContentPaneCommands.TogglePinnedState)
			{
				return;
			}
			if (_cachedViewTabsToUpdate == null)
			{
				return;
			}
			// The reset is queued on the dispatcher rather than run inline, so it happens after
			// this handler returns and the toggle has been processed; clearing the field
			// afterwards keeps a later toggle from touching stale panes.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				foreach (ContentPane CacheViewTab in _cachedViewTabsToUpdate)
				{
					CacheViewTab.IsPinned = false;
				}
				_cachedViewTabsToUpdate = null;
			}));
		}

		// Retrieve all of the docking containers (i.e. SplitPanes).
		private List<SplitPane> GetDockedContainers(InitialPaneLocation location)
		{
			List<SplitPane> containers = new List<SplitPane>();
			// Only panes whose initial location matches are returned, in the dock manager's order.
			foreach (SplitPane pane in Dm.Panes)
			{
				//only cache container panes, as cachedViewTabs will handle the ContentPanes
				if (XamDockManager.GetInitialLocation(pane) == location)
				{
					containers.Add(pane);
				}
			}
			return containers;
		}

		// Retrieve all of the active view tabs below (in the same container) as the ContentPane with the given name.
		private List<ContentPane> GetDockedTabs(InitialPaneLocation location, string pivotName)
		{
			// Nothing has been cached for this location yet, so there is no tab to adjust.
			if (!_cachedViewTabs.ContainsKey(location))
			{
				return null;
			}
			List<string> tabNames = _cachedViewTabs[location];
			
			//build list of tabNames that come after tabName
			List<string> filteredTabNames = null;
			// The cached order defines "after": with cached names A, B, C and pivot B the filtered
			// list is [C]; pivot C gives an empty list and a pivot not in the cache leaves it
			// null, and both return null.
			foreach (string tabName in tabNames)
			{
				if (filteredTabNames == null)
				{
					if (pivotName == tabName)
					{
						filteredTabNames = new List<string>();
					}
				}
				else
				{
					filteredTabNames.Add(tabName);
				}
			}
			if (filteredTabNames == null || !filteredTabNames.Any())
			{
				return null;
			}
			
			List<ContentPane> tabs = new List<ContentPane>();
			foreach (SplitPane containerPane in GetDockedContainers(location))
			{
				if (XamDockManager.GetInitialLocation(containerPane) == location)
				{
					
					foreach (FrameworkElement dockablePane in containerPane.Panes)
					{
						//unwrap ContentPane from ContentPanePlaceholder
						ContentPane contentPane = null;
						if (dockablePane is ContentPanePlaceholder)
						{
							contentPane = ((ContentPanePlaceholder)dockablePane).Pane;
						}
						else if (dockablePane is ContentPane)
						{
							contentPane = (ContentPane)dockablePane;
						}
						// Only unpinned, visible panes named in the filtered list are kept; the
						// result follows the containers' current order, not the cached order.
						if (contentPane != null && contentPane.IsPinned == false && filteredTabNames.Contains(contentPane.Name) && contentPane.Visibility == Visibility.Visible)
						{
							tabs.Add(contentPane);
						}
					}
				}
			}
			return tabs;
		}

		// Record the names of the active view tabs in each docked container.
		private void CacheViewTabs()
		{
			// The cache is rebuilt from scratch each time, so tabs closed or moved since the last
			// view load drop out.
			_cachedViewTabs.Clear();
			foreach (SplitPane containerPane in Dm.Panes)
			{
				InitialPaneLocation location = XamDockManager.GetInitialLocation(containerPane);
				// Relies on the enum order: only locations whose value is at or below DockedBottom
				// are cached.
				if (location <= InitialPaneLocation.DockedBottom)
				{
					foreach (FrameworkElement dockablePane in containerPane.Panes)
					{
						//unwrap ContentPane from ContentPanePlaceholder
						ContentPane contentPane = null;
						if (dockablePane is ContentPanePlaceholder)
						{
							contentPane = ((ContentPanePlaceholder)dockablePane).Pane;
						}
						else if (dockablePane is ContentPane)
						{
							contentPane = (ContentPane)dockablePane;
						}
						// Pinned, hidden and unnamed panes are skipped, matching the filter
						// GetDockedTabs applies later.
						if (contentPane != null && !string.IsNullOrEmpty(contentPane.Name) && contentPane.IsPinned == false && contentPane.Visibility == Visibility.Visible)
						{
							AddCachedViewTab(location, contentPane.Name);
						}
					}
				}
			}
		}

		//  Add the given tab to the list of tabs in this container.
		private void AddCachedViewTab(InitialPaneLocation location, string tabName)
		{
			//Create the list of names in this container, or add a new name where appropriate.
			List<string> tabNames;
			// A duplicate name is ignored, so each name keeps its first position, which
			// GetDockedTabs uses to decide what comes after the pivot.
			if (_cachedViewTabs.ContainsKey(location))
			{
				tabNames = _cachedViewTabs[location];
				if (!tabNames.Contains(tabName))
				{
					tabNames.Add(tabName);
				}
			}
			else
			{
				tabNames = new List<string> { tabName };
				_cachedViewTabs.Add(location, tabNames);
			}
		}

		#endregion //Event Handlers

		#region Private Methods

		//customize docking dropdown menu
		private bool ShowCustomizedOptionsMenu(ContentPane pane, ItemCollection items, bool isFormsPane)
		{
			if (pane == null || items == null)
			{
				// Returning false makes both menu-opening handlers mark the event handled.
				return false;
			}
			Style itemStyle = TryFindResource("DefaultDropDownMenuItemStyle") as Style;
			Style separatorStyle = TryFindResource("ContextMenuSeparatorStyle") as Style;
			// The pin commands come from a dictionary that holds the Document entry only for forms
			// panes.
			bool menuVisible = ViewManager.CustomizeOptionsMenu(pane, items, itemStyle, separatorStyle, GraphManager.EditGraphNameCommand, GetPinCommands(isFormsPane), isFormsPane);
			if (!menuVisible)
			{
				// The items are emptied when customization says the menu should not be shown, so
				// no stale entries remain.
				items.Clear();
			}
			return menuVisible;
		}

		private Dictionary<PaneLocation, ICommand> GetPinCommands(bool isFormsPane)
		{
			// The commands are built once and reused while the pane kind stays the same; they are
			// rebuilt when the Document entry does not match isFormsPane.
			if (_pinCommands == null || _pinCommands.ContainsKey(PaneLocation.Document) != isFormsPane)
			{
				// A forms pane gets four entries (Document, right, left, bottom) and a side pane
				// three, so alternating between the two kinds rebuilds the dictionary each time.
				_pinCommands = new Dictionary<PaneLocation, ICommand>();
				if (isFormsPane)
				{
					_pinCommands.Add(PaneLocation.Document, new DelegateCommand<ContentPane>(MoveToDocuments));
				}
				_pinCommands.Add(PaneLocation.DockedRight, new DelegateCommand<ContentPane>(PinRight));
				_pinCommands.Add(PaneLocation.DockedLeft, new DelegateCommand<ContentPane>(PinLeft));
				_pinCommands.Add(PaneLocation.DockedBottom, new DelegateCommand<ContentPane>(PinBottom));
			}
			return _pinCommands;
		}

		//pin ContentPane to Left container
		private void PinLeft(ContentPane pane)
		{
			ViewManager.AttachPane(SplitPaneLeft, pane);
		}

		//pin ContentPane to Right container
		private void PinRight(ContentPane pane)
		{
			ViewManager.AttachPane(SplitPaneRight, pane);
		}

		//pin ContentPane to Bottom container
		private void PinBottom(ContentPane pane)
		{
			ViewManager.AttachPane(SplitPaneBottom, pane);
		}
		//move Forms ContentPane to Documents TabGroup
		private void MoveToDocuments(ContentPane pane)
		{
			// Moving to documents attaches the pane to MainTabGroup rather than to one of the
			// split-pane containers.
			ViewManager.AttachPane(MainTabGroup, pane);
		}
		#endregion //Private Methods

		#region Public Methods		


		public void EditGraphName(object model)
		{
			// Models of any other type are ignored.
			if (model is GraphStruc)
			{
				var graph = (GraphStruc)model;
				GraphManager.EditGraphName(graph.GraphId, graph.Label);
			}
		}

		//used by ChangeAttributes dbmode command
		public string DailyDataRangeLabel()
		{
			return GraphSettingsViewModel.Instance.DailyItem.Label;
		}
		#endregion //Public Methods

		#region Load View Methods

		public void LoadSelectedViewLayout(bool reselectActiveForm = false)
		{
			int? formId = null;
			FormTypeEnum? formType = null;
			//if maintaining the active form, restore the pane's id and type for reselection
			if (reselectActiveForm)
			{
				// Captures the id and type of the pane that is the active document before the
				// layout is replaced; both stay null when none is active.
				var dockPane = ViewManager.PanesInView.FirstOrDefault(x => x.Pane != null && x.Pane.IsActiveDocument);
				if (dockPane != null)
				{
					formId = dockPane.ControlId;
					formType = dockPane.AddedType;
				}
			}
			// The pair stays null when reselection is off or no document pane is active.
			OnLoadSelectedViewLayout(formType, formId);
			
			//until we allow manual selection of View(s) switching, auto cache the view tabs
			CacheViewTabs();
		}

		public void OnLoadSelectedViewLayout(FormTypeEnum? selectedFormType, int? selectedFormId)
		{
			LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "MainWindow.LoadSelectedViewLayout",
				new StackFrame(0, true).GetFileLineNumber(), "Start of LayoutsEditorSelectionChanged");
			// Cleared first so that only failures from this load are reported.
			_missingForms.Clear();

			if (_lvm == null || _lvm.SelectedItem == null)
			{
				return;
			}
			// A load already in progress makes nested calls return; the counter is raised only
			// after this check, inside the try block.
			if (UserViewsCl.Loading > 0)
			{
				return;
			}
			//exit the mode before loading the selected view
			if (ViewManager.InDatabaseMode)
			{
				ExitSingleUserInputMode();
			}
			GraphManager.ResetGraphMode();

			ResetMaximizedState();
			Dm.FlyoutAnimation = PaneFlyoutAnimation.None;

			MouseManager.StartTransaction();

			try
			{
				// Paired with DecrementLoading in the finally block, so the counter drops even
				// when loading throws.
				CurrentUserClass.IncrementLoading();

				//mark the view as used
				CurrentUserClass.Instance.CurrentViewId = _lvm.SelectedItem.ViewsXamlId;

				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "MainWindow.LoadSelectedViewLayout", new StackFrame(0, true).GetFileLineNumber(), $"Before LoadLayout");

				// Setting the current view id and clearing unpinned pane layouts come before
				// either loading path.
				ViewsLoader.ClearUnpinnedPanesLayouts();

				// LoadOptimizedView returns false only when no dock layout could be obtained from
				// the view; only then is the full layout load used.
				if (!LoadOptimizedView(_lvm.SelectedItem))
				{
					LoadLayout(_lvm.SelectedItem);
				}
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "MainWindow.LoadSelectedViewLayout", new StackFrame(0, true).GetFileLineNumber(), $"After LoadLayout");

				//mark the search view
				SearchableViewsViewModel.Instance.SelectedView = _lvm.SelectedItem;

				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "MainWindow.LoadSelectedViewLayout",
					new StackFrame(0, true).GetFileLineNumber(), "End of LayoutsEditorSelectionChanged");

				// Flyout animation is switched off above and is not restored in this method.
				UcEditForm.DelayLoadingContentOnOpeningView = true;
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown; the finally block still closes missing panes
				// and queues the warning.
				LogCl.Instance.GuiLogError(ex);
			}
			finally
			{
				CurrentUserClass.DecrementLoading();
				string missingFormsMessage = null;
				if (_missingForms.Any())
				{
					int count = _missingForms.Count;
					foreach (Tuple<string, ContentPane> tuple in _missingForms)
					{                        
						// Entries added by InitializeViewLayout carry no pane, so only entries
						// with a pane are closed here.
						if (tuple.Item2 != null)
						{
							tuple.Item2.ExecuteCommand(ContentPaneCommands.Close);
						}
					}
					// Views whose protection level equals the compared ProtectionLevels value load
					// without a warning.
					bool isDefaultView = _lvm != null && _lvm.SelectedItem != null && (int)_lvm.SelectedItem.ProtectionLevel == (int)ProtectionLevels.PRIVARA;
					if (count > 0 && !isDefaultView)
					{
						//lbl for msg
						string viewLabel = "the selected View";
						if (_lvm != null && _lvm.SelectedItem != null)
						{
							viewLabel += " '" + _lvm.SelectedItem.Label + "'";
						}

						//gramatically correct msg
						if (count == 1)
						{
							var exception = _missingForms.First();
							if (!string.IsNullOrEmpty(exception.Item1))//display a generic message when the form name is blank
							{
								missingFormsMessage = $"The Form '{exception.Item1}' in {viewLabel} is not available and was not loaded.";
							}
							else
							{
								missingFormsMessage = $"A Form in {viewLabel} is not available and was not loaded.";
							}
						}
						else
						{
							missingFormsMessage = $"Multiple Forms in {viewLabel} are not available and were not loaded.";
						}

					}
					_missingForms.Clear();
				}
				// Queued at Loaded priority so the loading flag is reset and the warning box
				// appears only after the new layout has been processed; the message is captured by
				// the closure.
				Dispatcher.BeginInvoke(new Action(() =>
				{
					UcForms.IsLoadingAndRestoringXamForms = false;

					//now, once the selected view is loaded, let the current user know of any forms that can't be loaded
					if (!String.IsNullOrEmpty(missingFormsMessage))
					{
						PhdMessageBox.Show(missingFormsMessage, "Form Load Warnings", MessageBoxButton.OK, true,
							MessageBoxImage.Warning);
					}

				}), System.Windows.Threading.DispatcherPriority.Loaded);

			}
		}

		private bool LoadOptimizedView(UserViewsCl userView)
		{
			ViewsLoader.ClearClassicView(userView);
			// Layouts are cached by view label; a cache miss parses the view's XAML and stores the
			// result under that label.
			ViewsLoader.ViewDockLayout viewLayout = ViewsLoader.GetViewDockLayout(userView.Label);
			if (viewLayout == null)
			{
				viewLayout = ViewsLoader.LoadViewDockLayout(userView.ViewXaml);
				if (viewLayout == null)
				{
					return false;
				}
				if (ViewsLoader.DockLayouts.ContainsKey(userView.Label))//always update the cached dictionary as user may have changed the view layout since last loaded for safety
				{
					ViewsLoader.DockLayouts[userView.Label] = viewLayout;
				}
				else
				{
					ViewsLoader.DockLayouts.Add(userView.Label, viewLayout);
				}
			}
			try
			{
				// Current containers are cached so the layout can reuse existing panes; the
				// finally block clears them and the cached content.
				viewLayout.CachedContainers = DockManagerUtilities.GetContainerPanes(Dm);
				ViewManager.PromptToSaveAllForms(false);
				GraphList.SearchableView.ClearUsed();
				FormsList.SearchableView.ClearUsed();
				// Open views are cached before the tree is rebuilt, and any exception in these
				// steps is swallowed, so the method still returns true.
				CacheOpenViews(viewLayout);
				InitializeViewLayout(viewLayout);
			}
			catch
			{
			}
			finally
			{
				// Runs whether or not initialization throws, so maximizing floating windows is
				// always re-enabled.
				Dm.AllowMaximizeFloatingWindows = true;
				viewLayout.ClearCachedContentAndContainers();
			}

			return true;
		}

		private void InitializeViewLayout(ViewsLoader.ViewDockLayout view)
		{
			// Dock panes are built into the dock manager and documents into MainContentHost; each
			// item's list index becomes its insertion position.
			for (var i = 0; i < view.Panes.Count; i++)
			{
				var pane = view.Panes[i];
				InitializeViewLayout(Dm, pane, view, i);
			}

			for (var i = 0; i < view.Documents.Count; i++)
			{
				var pane = view.Documents[i];
				InitializeViewLayout(MainContentHost, pane, view, i);
			}
		}

		private void InitializeViewLayout(FrameworkElement parent, ViewsLoader.DockPaneInfo pane, ViewsLoader.ViewDockLayout view, int index)
		{
			if (pane.IsContentPane)
			{
				if (!InitializeViewContentItem(parent, pane as ViewsLoader.DockContentPaneInfo, view))
				{
					// A content pane that cannot be initialized is recorded with no name and no
					// pane, which later produces the generic warning.
					_missingForms.Add(new Tuple<string, ContentPane>(null, null));
				}
			}
			else
			{
				InitializeViewContainerItem(parent, pane, view, index);
			}
		}

		/// <summary>
		/// For each parent kind, a child with the same name is reused; otherwise
		/// FindDockContainerPane supplies a new one, which is inserted at the index or appended
		/// when the index is beyond the count (index 3 with two existing panes appends).
		/// </summary>
		private void InitializeViewContainerItem(FrameworkElement parent, ViewsLoader.DockPaneInfo pane, ViewsLoader.ViewDockLayout view, int index)
		{
			FrameworkElement dockPane = null;
			try
			{
				if (parent is SplitPane)
				{
					var splitPane = (SplitPane)parent;
					dockPane = splitPane.Panes.FirstOrDefault(p => p.Name == pane.Name);
					if (dockPane == null)
					{
						//create new SplitPane
						dockPane = FindDockContainerPane(pane, view);

						//set default values
						if (dockPane != null)
						{
							InitializePaneSettings(pane, dockPane);
							if (index < splitPane.Panes.Count)
							{
								splitPane.Panes.Insert(index, dockPane);
							}
							else
							{
								splitPane.Panes.Add(dockPane);
							}
						}
					}
					else
					{
						InitializePaneSettings(pane, dockPane);
					}
				}
				else if (parent is TabGroupPane)
				{
					var tabGroupPane = (TabGroupPane)parent;
					foreach (var item in tabGroupPane.Items)
					{
						if (item is SplitPane sp && sp.Name == pane.Name)
						{
							dockPane = sp;
							break;
						}
						if (item is TabGroupPane tp && tp.Name == pane.Name)
						{
							dockPane = tp;
							break;
						}
					}
					if (dockPane == null)
					{
						//create new SplitPane
						dockPane = FindDockContainerPane(pane, view);

						//set default values
						if (dockPane != null)
						{
							InitializePaneSettings(pane, dockPane);
							if (index < tabGroupPane.Items.Count)
							{
								tabGroupPane.Items.Insert(index, dockPane);
							}
							else
							{
								tabGroupPane.Items.Add(dockPane);
							}
						}
					}
					else
					{
						InitializePaneSettings(pane, dockPane);
					}
				}
				else if (parent is XamDockManager)
				{
					var xamDockMan = (XamDockManager)parent;
					dockPane = xamDockMan.Panes.FirstOrDefault(p => p.Name == pane.Name);
					if (dockPane == null)
					{
						//create new SplitPane
						dockPane = FindDockContainerPane(pane, view);

						// The dock manager root only takes SplitPane containers; any other result
						// is dropped so its subtree is skipped.
						if (dockPane is SplitPane newPane)
						{
							//set default values
							InitializePaneSettings(pane, dockPane);
							if (index < xamDockMan.Panes.Count)
							{
								xamDockMan.Panes.Insert(index, newPane);
							}
							else
							{
								xamDockMan.Panes.Add(newPane);
							}
						}
						else
						{
							dockPane = null;
						}
					}
					else
					{
						InitializePaneSettings(pane, dockPane);
					}
				}
				else if (parent is DocumentContentHost)
				{
					var docHost = (DocumentContentHost)parent;
					dockPane = docHost.Panes.FirstOrDefault(p => p.Name == pane.Name);
					if (dockPane == null)
					{
						//create new SplitPane
						dockPane = FindDockContainerPane(pane, view);

						//set default values
						if (dockPane is SplitPane)
						{
							InitializePaneSettings(pane, dockPane);
							if (index < docHost.Panes.Count)
							{
								docHost.Panes.Insert(index, (SplitPane)dockPane);
							}
							else
							{
								docHost.Panes.Add((SplitPane)dockPane);
							}
						}
						else
						{
							dockPane = null;
						}
					}
					else
					{
						InitializePaneSettings(pane, dockPane);
					}
				}
			}
			catch
			{
				// Any exception while locating or inserting the container drops it, and its
				// children are not built.
				dockPane = null;
			}

			if (dockPane == null)
			{
				return;
			}

			// Registering the container lets later lookups in this layout find it by name before
			// its children are built into it.
			view.AddExistingContainer(pane.Name, dockPane);

			if (pane.Children != null)
			{
				for (var j = 0; j < pane.Children.Count; j++)
				{
					var child = pane.Children[j];
					// Children use their own list index, so their positions are relative to this
					// container.
					InitializeViewLayout(dockPane, child, view, j);
				}
			}
		}

		private void InitializePaneSettings(ViewsLoader.DockPaneInfo info, FrameworkElement dockPane)
		{
			if (info.IsTabGroup)
			{
				// A tab group description paired with a pane that is not a TabGroupPane becomes a
				// null argument and is ignored.
				InitializeTabGroupPane(info as ViewsLoader.DockTabGroupPaneInfo, dockPane as TabGroupPane);
			}
			else if (info.IsSplitPane && dockPane is SplitPane)
			{
				InitializeSplitPane(info as ViewsLoader.DockSplitPaneInfo, dockPane as SplitPane);
			}
		}

		private void InitializeTabGroupPane(ViewsLoader.DockTabGroupPaneInfo info, TabGroupPane tabGroup)
		{
			if (info == null || tabGroup == null)
			{
				return;
			}
			// The stored tab index is applied as-is.
			tabGroup.SelectedIndex = info.SelectedIndex;

			// A missing position falls back to a 100 by 100 relative size; otherwise the stored X
			// and Y serve as width and height.
			var size = new Size(100, 100);
			if (info.Position != null)
			{
				size.Width = info.Position.Value.X;
				size.Height = info.Position.Value.Y;
			}
			SplitPane.SetRelativeSize(tabGroup, size);
		}

		#endregion //Load View Methods
		#endregion
	}
}
