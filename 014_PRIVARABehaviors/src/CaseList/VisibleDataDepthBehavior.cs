using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Data;
using System.Windows;
using PRIVARA.Behaviors;

namespace PRIVARA.Behaviors.CaseList
{
   /// <summary>
   /// Behavior for when the case list control needs to keep track of the max amount of data grid rows that are shown.  A
   /// dependency property is used to bind a value on the view model that stores the highest value
   /// </summary>
   public class VisibleDataDepthBehavior : BehaviorBase<XamDataGrid>
   {
      /// <summary>
      /// Setting a non-null value re-arms the depth measurement for the next initialized record.
      /// </summary>
      public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
         "DataSource",
         typeof( object ),
         typeof( VisibleDataDepthBehavior ),
         new PropertyMetadata( OnDataSourceChanged )
      );

      /// <summary>
      /// The data source for the data grid
      /// </summary>
      public object DataSource
      {
         get { return GetValue( DataSourceProperty ); }
         set { SetValue( DataSourceProperty, value ); }
      }

      /// <summary>
      /// Written by the behavior and read by the bound view model; it holds 0 until a CaseList
      /// record has been measured.
      /// </summary>
      public static readonly DependencyProperty VisibleDataDepthProperty = DependencyProperty.Register(
         "VisibleDataDepth",
         typeof( int ),
         typeof( VisibleDataDepthBehavior ),
         new PropertyMetadata( 0 )
      );

      /// <summary>
      /// The depth of data that has been displayed in the grid
      /// </summary>
      public int VisibleDataDepth
      {
         get { return (int)GetValue( VisibleDataDepthProperty ); }
         set { SetValue( VisibleDataDepthProperty, value ); }
      }

      private static void OnDataSourceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
      {
         if( !( d is VisibleDataDepthBehavior behavior ) )
         {
            return;
         }

         // A null source leaves the flag unchanged, so clearing the grid does not trigger a new
         // measurement.
         if( e.NewValue != null )
         {
            behavior._calculate = true;
         }
      }

      private bool _calculate;

      /// <summary>
      /// Walk up the tree and determine how deep the incoming grid record is
      /// </summary>
      /// <param name="sender">The event sender</param>
      /// <param name="e">The event args</param>
      /// <remarks>This will cause a performance hit while the grid is operating</remarks>
      private void AssociatedObjectInitializeRecord( object sender, InitializeRecordEventArgs e )
      {
         if( !_calculate )
         {
            return;
         }
         if( !( e.Record is DataRecord record ) )
         {
            return;
         }
         if( !( record.DataItem is DataRowView row ) )
         {
            return;
         }
         // Detached rows are not part of a table yet and are not measured.
         if( row == null || row.Row.RowState == DataRowState.Detached )
         {
            return;
         }
         // Rows from other tables, such as child bands, must not set the depth.
         if( row.Row.Table.TableName != "CaseList" )
         {
            return;
         }

         var currentDepth = 0;
         // Depth counts ancestors only, so a top-level record is 0. ExpandableFieldRecord levels
         // are skipped because they group child rows rather than being rows themselves; a child
         // case under one parent row gives depth 1.
         var cursor = (Record)e.Record;
         while( cursor != null )
         {
            cursor = cursor.ParentRecord;
            if( !( cursor is ExpandableFieldRecord ) && cursor != null )
            {
               currentDepth++;
            }
         }

         // Only the first qualifying record after a data source change is measured; later records
         // are ignored until DataSource is set to a non-null value again.
         _calculate = false;
         VisibleDataDepth = currentDepth;
      }

      protected override void OnAttached()
      {
         base.OnAttached();

         AssociatedObject.InitializeRecord += AssociatedObjectInitializeRecord;
      }

      protected override void OnDetaching()
      {
         base.OnDetaching();

         AssociatedObject.InitializeRecord -= AssociatedObjectInitializeRecord;
      }
   }
}
