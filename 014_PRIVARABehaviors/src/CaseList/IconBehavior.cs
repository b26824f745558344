using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Behaviors.CaseList
{
   /// <summary>
   /// Behavior to help with updating the icons for the list of cases in the case list (in the Forecast Toolbar).  It finds
   /// the current Infragistics Cell Presenter and updates the icons in the child panel based on the flags
   /// </summary>
   public class IconBehavior : Behavior<Panel>
   {
      private DataRowView _data;
      private DataPresenterBase _dataPresenter;
      private CellValuePresenter _cellPresenter;

      protected override void OnAttached()
      {
         base.OnAttached();

         _cellPresenter = null;

         if( AssociatedObject == null )
         {
            return;
         }

         // The panel lives inside a cell template, so the owning CellValuePresenter is found by
         // walking up the visual tree, stopping at the RecordPresenter.
         var presenter = AssociatedObject.GetAncestorByType<CellValuePresenter, RecordPresenter>();
         if( presenter == null )
         {
            return;
         }

         // Subscribed even when already loaded, so a recycled presenter that loads again
         // re-attaches and refreshes.
         presenter.Loaded += OnPresenterLoaded;

         //This is possible because in Behavior framework, Attached event is fired when object tree is built, not when template is applied
         if( presenter.IsLoaded )
         {
            AttachEvents( presenter );
            UpdateIcons();
         }
      }

      protected override void OnDetaching()
      {
         base.OnDetaching();

         if( AssociatedObject == null )
         {
            return;
         }

         if( _cellPresenter != null )
         {
            // Only unhooks when a presenter is still cached; after an Unloaded has cleared it, the
            // Loaded handler stays on the ancestor.
            _cellPresenter.Loaded -= OnPresenterLoaded;
         }

         RemoveEvents();
      }

      private void AttachEvents( CellValuePresenter presenter )
      {
         // Drops handlers on any earlier presenter first so one behavior never listens to two
         // cells.
         if( _cellPresenter != null )
         {
            RemoveEvents();
         }

         _cellPresenter = presenter;

         if( _cellPresenter == null )
         {
            return;
         }

         _cellPresenter.Unloaded += OnCellPresenterUnloaded;
         _cellPresenter.DataContextChanged += OnCellDataContextChanged;
         CacheDataPresenter( _cellPresenter.Record.DataItem as DataRowView );
      }

      private void RemoveEvents()
      {
         try
         {
            if( _cellPresenter == null )
            {
               return;
            }

            _cellPresenter.Unloaded -= OnCellPresenterUnloaded;
            _cellPresenter.DataContextChanged -= OnCellDataContextChanged;
            RemoveCachedDataPresenter();
         }
         finally
         {
            // Cleared in finally so the behavior is detached from the presenter even if
            // unsubscribing throws.
            _cellPresenter = null;
         }
      }

      /// <summary>
      /// Takes the incoming data object and the private member with the wrapping Infragistics data presenter and holds
      /// onto them
      /// </summary>
      /// <param name="data">The incoming data object</param>
      private void CacheDataPresenter( DataRowView data )
      {
         // Always unhooks the previous row and grid first, so repeated calls never stack handlers
         // on the same objects.
         RemoveCachedDataPresenter();

         if( data != null )
         {
            _data = data;
            _data.PropertyChanged += OnCellDataPropertyChanged;
         }

         if( _cellPresenter != null && _cellPresenter.DataPresenter != null )
         {
            _dataPresenter = _cellPresenter.DataPresenter;
            // Grid-level hook so a cell that is re-initialized for another record still refreshes
            // its icons.
            _dataPresenter.InitializeCellValuePresenter += DataPresenterInitializeCellValuePresenter;
         }
      }

      /// <summary>
      /// If the cell has previously been cached, remove events from it if it has them
      /// </summary>
      private void RemoveCachedDataPresenter()
      {
         if( _data != null )
         {
            _data.PropertyChanged -= OnCellDataPropertyChanged;
            _data = null;
         }

         if( _dataPresenter != null )
         {
            _dataPresenter.InitializeCellValuePresenter -= DataPresenterInitializeCellValuePresenter;
            _dataPresenter = null;
         }
      }

      private void OnPresenterLoaded( object sender, RoutedEventArgs e )
      {
         AttachEvents( sender as CellValuePresenter );
         UpdateIcons();
      }

      private void OnCellPresenterUnloaded( object sender, RoutedEventArgs e )
      {
         RemoveEvents();
      }

      /// <summary>
      /// Event handler for when changes are made to the object that can affect the visibility of icons
      /// </summary>
      /// <param name="sender">The event sender</param>
      /// <param name="e">The Property Changed event args</param>
      private void OnCellDataPropertyChanged( object sender, PropertyChangedEventArgs e )
      {
         // Only these two columns change which icon or tooltip is shown; other edits are ignored.
         if( e.PropertyName == "Flags" || e.PropertyName == "isIncremental" )
         {
            UpdateIcons();
         }
      }

      /// <summary>
      /// Event handler for when Infragistics realizes it needs to update the display of the cells based on current state.  We
      /// don't really need to do anything inside with the event data, we just need to check out cached presenter to see if
      /// we need to tell the icons to update
      /// </summary>
      /// <param name="sender">The event sender</param>
      /// <param name="e">Event args</param>
      private void DataPresenterInitializeCellValuePresenter( object sender, InitializeCellValuePresenterEventArgs e )
      {
         // Every cell in the grid raises this event, so only this behavior's own cell triggers a
         // refresh.
         if( e.CellValuePresenter != _cellPresenter )
         {
            return;
         }

         UpdateIcons();
      }

      /// <summary>
      /// Event handler that updates the cached cell presenter when the cell's DataContext has changed
      /// </summary>
      /// <param name="sender">The event sender</param>
      /// <param name="e">Event args</param>
      private void OnCellDataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
      {
         // A null context happens while the cell is being torn down or recycled; the cached row is
         // kept until real data arrives.
         if( e.NewValue == null )
         {
            return;
         }

         CacheDataPresenter( e.NewValue as DataRowView );
         UpdateIcons();
      }

      /// <summary>
      /// Updates the display of the icons
      /// </summary>
      public void UpdateIcons()
      {
         try
         {
            //We should make sure we're in the right place first
            if( AssociatedObject == null || _cellPresenter == null || AssociatedObject.Children.Count <= 0 )
            {
               return;
            }
            // Presenters are recycled during virtualization, so the cached row may belong to an
            // earlier record; it is re-cached before reading flags.
            if( _cellPresenter.Record.DataItem != _data )
            {
               CacheDataPresenter( _cellPresenter.Record.DataItem as DataRowView );
            }
            // Reading columns of a deleted or detached row throws, so these are skipped.
            if( _data == null || _data.Row.RowState == DataRowState.Detached || _data.Row.RowState == DataRowState.Deleted )
            {
               return;
            }

            //Track the visible elements and the incoming data
            var gtf = GroupTypesEnum.Base;
            FrameworkElement standardIcon = null;
            FrameworkElement incrementalIcon = null;
            string toolTipString = null;

            // Missing or non-int Flags fall back to Base, which matches no icon name, so only the
            // incremental icon can appear.
            if( _data.Row.Table.Columns.Contains( "Flags" ) )
            {
               var flags = _data[ "Flags" ];
               if( flags is int )
               {
                  gtf = (GroupTypesEnum)(int)flags;
               }
            }
            var isIncremental = false;
            if( _data.Row.Table.Columns.Contains( "isIncremental" ) && _data[ "isIncremental" ] is bool )
            {
               isIncremental = (bool)_data[ "isIncremental" ];
            }

            //Weeding out the ones that don't need to be displayed
            foreach( var x in AssociatedObject.Children )
            {
               if( !( x is FrameworkElement element ) )
               {
                  continue;
               }

               var visible = false;

               switch( element.Name )
               {
                  case "IncrementalIcon":
                     if( isIncremental )
                     {
                        incrementalIcon = element;
                        visible = true;
                     }
                     break;
                  case "AggregateUnitIcon":
                     if( gtf == GroupTypesEnum.Aggregated_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Aggregate Unit";
                     }
                     break;
                  case "GelUnitIcon":
                     if( gtf == GroupTypesEnum.GEL_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Group Economics Limit (GEL) Unit";
                     }
                     break;
                  case "NonGelUnitIcon":
                     if( gtf == GroupTypesEnum.Non_GEL_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Non-Gel Unit";
                     }
                     break;
                  case "RingFenceUnitIcon":
                     if( gtf == GroupTypesEnum.Ring_Fence_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Ring Fence Unit";
                     }
                     break;
                  case "AllocationGelUnitIcon":
                     if( gtf == GroupTypesEnum.GEL_Allocation_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Allocation GEL Unit";
                     }
                     break;
                  case "NonGelAllocationUnitIcon":
                     if( gtf == GroupTypesEnum.Non_GEL_Allocation_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Non-Gel Allocation Unit";
                     }
                     break;
                  case "ProjectionUnitIcon":
                     if( gtf == GroupTypesEnum.Projection_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Projection Unit";
                     }
                     break;
                  case "WaterfloodUnitIcon":
                     if( gtf == GroupTypesEnum.Waterflood_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Waterflood Unit";
                     }
                     break;
                  case "NormalizedCurveIcon":
                     if( gtf == GroupTypesEnum.Normalized_Curve )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Normalized Curve";
                     }
                     break;
                  case "SummaryPlotIcon":
                     if( gtf == GroupTypesEnum.Sum_Plot )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Simple Sum Plot";
                     }
                     break;
                  case "RecompletionIcon":
                     if( gtf == GroupTypesEnum.Recompletion )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Recompletion";
                     }
                     break;
                  case "IncomeTaxIcon":
                     if( gtf == GroupTypesEnum.IncomeTax_Unit )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Income Tax Group";
                     }
                     break;
                  case "GasPlantIcon":
                     if( gtf == GroupTypesEnum.Gas_Plant )
                     {
                        standardIcon = element;
                        visible = true;
                        toolTipString = "Gas Plant";
                     }
                     break;
                  default:
                     visible = false;
                     break;
               }
               // Elements are only ever collapsed here; matched ones are made visible below, so
               // every refresh starts from a clean state even after the case type changes.
               if( !visible )
               {
                  element.Visibility = Visibility.Collapsed;
               }
            }

            //Position the elements appropriately
            if( standardIcon != null && incrementalIcon != null )
            {
               incrementalIcon.Width = 22;
               incrementalIcon.Height = 22;
               incrementalIcon.Opacity = 0.7;
               Canvas.SetLeft( incrementalIcon, -2 );
               incrementalIcon.Visibility = Visibility.Visible;

               standardIcon.Width = 16;
               standardIcon.Height = 16;
               Canvas.SetLeft( standardIcon, 3 );
               standardIcon.Visibility = Visibility.Visible;
            }
            else if( standardIcon != null )
            {
               standardIcon.Width = 19;
               standardIcon.Height = 19;
               Canvas.SetLeft( standardIcon, 0 );
               standardIcon.Visibility = Visibility.Visible;
            }
            else if( incrementalIcon != null )
            {
               incrementalIcon.Width = 19;
               incrementalIcon.Height = 19;
               // Restores full opacity, which may have been lowered by an earlier refresh that
               // also showed a type icon.
               incrementalIcon.Opacity = 1.00;
               Canvas.SetLeft( incrementalIcon, 0 );
               incrementalIcon.Visibility = Visibility.Visible;
            }

            //Update the tooltip, if necessary
            AssociatedObject.ToolTip = GetToolTipString( toolTipString, isIncremental );
         }
         catch( Exception x )
         {
            // Errors are logged and swallowed so a bad row cannot break the grid's rendering.
            x.GuiLogError( reThrow: false );
         }
      }

      /// <summary>
      /// Takes the case type and whether or not it's incremental and builds the proper human-readable tooltip string
      /// </summary>
      /// <param name="caseType">The user-friendly case type string</param>
      /// <param name="isIncremental">Whether or not it's incremental</param>
      /// <returns>The human-readable tooltip string</returns>
      private string GetToolTipString( string caseType, bool isIncremental )
      {
         string toolTip = null;
         if( !string.IsNullOrEmpty( caseType ) )
         {
            toolTip = $"{caseType} case";
            if( isIncremental )
            {
               toolTip += " and Incremental case";
            }
         }
         else if( isIncremental )
         {
            toolTip = "Incremental case";
         }

         return toolTip;
      }
   }
}
