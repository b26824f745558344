using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls
{
    public partial class UcFiscalModelsFormsViewer
    {
        #region Declarations

        protected localEventCl LclEvent;
        /// <summary>
        /// Held in a field so the delegate registered for both events stays referenced for the
        /// viewer's lifetime.
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onReloadForms;

        #endregion


        #region Constructor

        public UcFiscalModelsFormsViewer()
        {
            InitializeComponent();
            // Tabs are built before the event subscriptions, so the first load comes from the
            // constructor, not from an event.
            LoadTabs();

            LclEvent = new localEventCl();

            _onReloadForms = OnReloadForms;
            LclEvent.addEventItem( "Case_ReloadForms", _onReloadForms );
            LclEvent.addEventItem( "Case_Changed", _onReloadForms );
            SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.MODEL_COLLECTION);
        }

        /// <summary>
        /// Merges the tabs for every applied model's forms into the TabControl: reused tabs keep
        /// their place, new ones go after the last kept tab, stale ones are removed, and the first
        /// tab is selected.
        /// </summary>
        private void LoadTabs()
        {
            // The previous override cursor is saved so the finally block can restore it, or reset
            // the cursor when none was set.
            var caseCursor = Mouse.OverrideCursor;
            MouseManager.SetCursor();

            try
            {
                var viewForms = ViewFormsViewModel.Instance;
                var fiscalModelsTs = FiscalModelsClassViewModel.Instance.GetAllAppliedModels();
                var tabs = new List<TabItem>();
                foreach ( var fiscalModelsCl in fiscalModelsTs )
                {
                    var viewForm = viewForms.WorkList.Where( x => x.ModelId == fiscalModelsCl.Id );
                    if ( !viewForm.Any() )
                    {
                        continue;
                    }
                    foreach ( var form in viewForm )
                    {
                        var tab = OpenDocumentView(form);
                        if (tab != null)
                        {
                            tab.SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.MODEL_COLLECTION);
                            tabs.Add(tab);
                        }
                    }
                }

                // Reference comparison: a tab counts as kept only when OpenDocumentView returned
                // the same TabItem instance.
                var tabsToRemove = TabControl.Items.Cast<TabItem>()
                                        .Where(t => !tabs.Any(g => g == t)).ToList();

                if (tabsToRemove.Any())
                {
                    ClearTabs(tabsToRemove);
                }

                // Where the next new tab is inserted. Example: with kept tabs A and C at indexes 0
                // and 1, new tab B after A goes in at index 1 and pushes C to 2.
                var tabShiftOffset = 0;
                foreach (var tab in tabs)
                {
                    if (TabControl.Items.Contains(tab))
                    {
                        tabShiftOffset = TabControl.Items.IndexOf(tab) + 1;
                        continue;
                    }
                        //Add the item
                    if (tabShiftOffset >= TabControl.Items.Count)
                    {
                        TabControl.Items.Add( tab );
                        tabShiftOffset = TabControl.Items.Count;
                    }
                    else
                    {
                        TabControl.Items.Insert(tabShiftOffset, tab);
                        tabShiftOffset++;
                    }
                }

                // With no tabs the tab layout is hidden and a "No Forms" placeholder is shown
                // instead.
                if ( TabControl.Items.Count == 0 )
                {
                    MainLayout.Visibility = System.Windows.Visibility.Collapsed;
                    EmptyFormLayout.Content = ViewManager.GetEmptyFormControl("No Forms", "No fiscal form is applicable for the current case.");
                    EmptyFormLayout.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    EmptyFormLayout.Visibility = System.Windows.Visibility.Collapsed;
                    EmptyFormLayout.Content = null;
                    MainLayout.Visibility = System.Windows.Visibility.Visible;
                    // Selecting the first tab raises SelectionChanged, which picks its model for
                    // forms.
                    TabControl.SelectedItem = TabControl.Items[0];
                }
            }
            finally
            {
                if (caseCursor == null)
                {
                    MouseManager.SetCursor(false);
                }
                else
                {
                    Mouse.OverrideCursor = caseCursor;
                }
            }

        }

        /// <summary>
        /// Subscriptions are released only when the finalizer runs; there is no Dispose override
        /// here.
        /// </summary>
        ~UcFiscalModelsFormsViewer()
        {
            LclEvent?.Dispose();
        }

        #endregion


        #region Events

        private bool OnReloadForms( object sender, PhdEventArgs<string> ea )
        {
            // Send is the highest dispatcher priority, so the reload runs ahead of pending UI
            // work, on the UI thread.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new System.Windows.Threading.DispatcherOperationCallback(delegate(object state)
            {
                LoadTabs();
                MouseManager.EndTransaction();
                return null;
            }), null);
            // Returns true, unlike the date panels' case-change handlers, which return false.
            return true;
        }

        #endregion

        #region Form Methods

        /// <summary>
        /// Method to clear and/or dispose of the tabs.
        /// </summary>
        /// <param name="tabsToRemove"></param>
        private void ClearTabs( [NotNull] List<TabItem> tabsToRemove )
        {
                //First we will either dispose or clear all containers of each tab.  If everything is being removed then choose dispose which
                //is always the case when at the top of the method we pass in the tab collection.
            foreach (var tab in tabsToRemove)
            {
                // Each tab's children are disposed before the tab itself is taken out of the
                // TabControl.
                ClearTabContent(tab, false);
            }

            // When every tab goes, one Clear is used; otherwise each tab is removed one at a time
            // so the kept tabs stay.
            if (tabsToRemove.Count == TabControl.Items.Count)
            {   // if we are removing all tabs in the tab control, simply clear the collection (This clears
                //the actual empty grid within each tab.  We are not disposing here.
                TabControl.Items.Clear();
            }
            else
            {   //In this case we know that we are not removing every tab item so we can not simply clear the collection.  We need to dispose of them,
                //so remove each tab item from the tab collection.
                foreach (var tab in tabsToRemove)
                {
                    TabControl.Items.Remove(tab);
                }
            }
        }

        /// <summary>
        /// Method to clear the actual content of each tab.  If this method passes in the last item, this should clear the entire tabitem.
        /// The method is capable of excluding the last item in a tab as to only clear the content, not everything in the tabitem.
        /// </summary>
        /// <param name="excludeItem"></param>
        /// <param name="leaveLastItem"></param>
        private void ClearTabContent( [NotNull] TabItem excludeItem, bool leaveLastItem )
        {
            // Only tabs whose content is a Grid are cleared; any other content is left as it is.
            if ( !( excludeItem.Content is Grid grid ) )
            {
                return;
            }
            var lastIndex = grid.Children.Count;
            if ( leaveLastItem )
            {
                lastIndex--;
            }
            var removedChildren = new List<System.Windows.UIElement>();

            // Children are collected into a list first, because removing them while indexing would
            // shift the positions.
            for (var child = 0; child < lastIndex; child++)
            {
                    // Save this off so we can iterate regardless of our clearing the list.
                removedChildren.Add(grid.Children[child]);
                if ( grid.Children[child] is IDisposable disposable )
                {
                    disposable.Dispose();
                }
            }

            if (!removedChildren.Any()) return;
            // When every child is being removed, a single Clear replaces the one-by-one removals.
            if (removedChildren.Count == grid.Children.Count)
            {
                grid.Children.Clear();
                return;
            }
            foreach (var child in removedChildren)
            {
                grid.Children.Remove(child);
            }
        }

        /// <summary>
        /// The purpose of this method is to open the document (user control) for the given viewInfo and place it in
        /// the current tabcontrol.
        /// </summary>
        /// <param name="viewInfo">The viewInfo used to determine the document (user control) to open based on the documentid</param>
        private TabItem OpenDocumentView(IDocumentViewInfo viewInfo)
        {
            // Returns null, so no tab is made, for a null view info, for a case id of zero or
            // less, or when building fails.
            if (viewInfo == null)
            {
                return null;
            }

            if (CurrentCaseCl.Instance.CaseId <= 0)
            {
                return null;
            }

            TabItem newTab = null;
            try
            {
                var form = viewInfo as ViewFormsCl;
                System.Windows.UIElement uc;
                Grid grid = null;

                if (MainLayout.Visibility == System.Windows.Visibility.Visible)
                {
                    // An existing tab is reused when its string header matches the label with an
                    // ordinal comparison; the lookup is skipped while the tab layout is collapsed.
                    newTab = TabControl.Items.Cast<TabItem>().FirstOrDefault
                    (
                        item => item.Header is string 
                                && string.CompareOrdinal(item.Header.ToString(), viewInfo.Label) == 0
                    );
                    if (newTab != null)
                    {
                        if (newTab.Content is Grid)
                        {
                            grid = (Grid)newTab.Content;
                        }
                        else
                        {
                            newTab = null;
                        }
                    }
                }

                // Only forms with a positive model id get an editable form; any other form gets
                // the placeholder control.
                if (form?.ModelId > 0)
                {
                    var editForm = BuildForm(viewInfo);
                        //This overwrites the default background set in the editform user control.
                    editForm.Background = System.Windows.Media.Brushes.Transparent;
                    uc = editForm;
                }
                else
                {
                    uc = ViewManager.GetEmptyFormControl(viewInfo.Label);
                }
                uc.SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.MODEL_COLLECTION);

                if (newTab == null)
                {
                    var newGrid = new Grid();
                    newGrid.Children.Add(uc);
                    newTab = new TabItem
                    {
                        Content = newGrid,
                        Header = viewInfo.Label,
                        Tag = ((ViewFormsCl)viewInfo).ModelId
                    };
                }
                else
                {
                    // A reused tab keeps its grid; the new form is added and the older children
                    // are disposed and removed.
                    grid.Children.Add(uc);
                    ClearTabContent(newTab, true);
                    newTab.Header = viewInfo.Label;
                    newTab.Tag = ((ViewFormsCl) viewInfo).ModelId;
                }
                newTab.SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.MODEL_COLLECTION);
            }
            catch
            {
                return null;
            }

            return newTab;
        }

        /// <summary>
        /// Builds an editable form for the given info.
        /// </summary>
        /// <param name="formInfo">The viewInfo that will describe the form to build (i.e. In WsCategory 15 we have a form with DocumentId 40)</param>
        /// <param name="editForm">Optional UsrControl if we already have it.</param>
        /// <returns></returns>
        private UcEditForm BuildForm( IDocumentViewInfo formInfo, UcEditForm editForm = null )
        {
            if ( editForm == null )
            {
                editForm = new UcEditForm( formInfo.Label );
            }
            editForm.AssignFormContent( formInfo );
            return editForm;
        }

        #endregion

        #region Tab Control Events

        private void TabControl_OnSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if ( e.AddedItems.Count <= 0 )
            {
                return;
            }

            // A tab with no Tag selects model 0.
            if ( !( e.AddedItems[0] is TabItem tabItem ) || tabItem.Tag == null )
            {
                FiscalModelsClassViewModel.Instance.SelectModelForForms( 0 );
            }
            else
            {
                FiscalModelsClassViewModel.Instance.SelectModelForForms( (int)tabItem?.Tag );
            }
        }

        #endregion
    }
}
