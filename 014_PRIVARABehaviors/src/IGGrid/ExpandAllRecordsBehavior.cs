/*
 * Keeps a nullable AllExpanded property in two-way sync with the expansion state of a
 * XamDataGrid's records. Setting it to true or false expands or collapses every record
 * recursively, and null changes nothing. The grid's expand and collapse events maintain a list of
 * expanded parent records and recompute the property: false when none are tracked, true when all
 * countable ones are, and null otherwise. Two flags stop each direction from re-triggering the
 * other.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
  public class ExpandAllRecordsBehavior : Behavior<XamDataGrid>
  {
    public static readonly DependencyProperty AllExpandedProperty =
      DependencyProperty.Register("AllExpanded", typeof(bool?), typeof(ExpandAllRecordsBehavior), 
        new PropertyMetadata(OnAllExpandedChanged));

    /// <summary>
    /// Holds expanded records that have children and are not ExpandableFieldRecords. Its count is
    /// compared with GetExpandableRecordCount to derive AllExpanded.
    /// </summary>
    private readonly IList<Record> _expandedRecords;

    /// <summary>
    /// Set while UpdateState writes AllExpanded, so the resulting change callback does not expand
    /// or collapse the grid.
    /// </summary>
    private bool _updatingPropertyFromUi;
    /// <summary>
    /// Set while ExpandAll or CollapseAll toggle records. The events raised meanwhile still update
    /// the list, but they do not rewrite AllExpanded.
    /// </summary>
    private bool _updatingUiFromProperty;

    public ExpandAllRecordsBehavior()
    {
      _expandedRecords = new List<Record>();
    }

    private static void OnAllExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var behaviour = d as ExpandAllRecordsBehavior;
      if (behaviour == null)
        return;

      bool? value = (bool?) e.NewValue;
      // Null is the mixed state that UpdateState writes, so it leaves the grid untouched.
      if (!value.HasValue)
        return;

      if (value.GetValueOrDefault())
        behaviour.ExpandAll();
      else if (value == false)
        behaviour.CollapseAll();
    }

    public bool? AllExpanded
    {
      get { return (bool?) GetValue(AllExpandedProperty); }
      set { SetValue(AllExpandedProperty, value); }
    }

    #region Overrides

    protected override void OnAttached()
    {
      base.OnAttached();

      AssociatedObject.RecordExpanded += AssociatedObjectRecordExpanded;
      AssociatedObject.RecordCollapsed += AssociatedObjectRecordCollapsed;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      AssociatedObject.RecordExpanded -= AssociatedObjectRecordExpanded;
      AssociatedObject.RecordCollapsed -= AssociatedObjectRecordCollapsed;
    }

    private void AssociatedObjectRecordCollapsed(object sender, RecordCollapsedEventArgs e)
    {
      if (_expandedRecords.Contains(e.Record))
        _expandedRecords.Remove(e.Record);

      UpdateState();
    }

    private void AssociatedObjectRecordExpanded(object sender, RecordExpandedEventArgs e)
    {
      // track only expanded records that have children
      if (!_expandedRecords.Contains(e.Record) && e.Record.HasChildren && !(e.Record is ExpandableFieldRecord))
        _expandedRecords.Add(e.Record);

      UpdateState();
    }

    #endregion

    #region Update State

    private void UpdateState()
    {
      if (_updatingUiFromProperty)
        return;

      _updatingPropertyFromUi = true;

      if (_expandedRecords.Count == 0)
        AllExpanded = false;
      else
      {
        var total = GetExpandableRecordCount(AssociatedObject.Records);
        // For example, with 3 countable parents, 3 tracked gives true and 2 tracked gives null.
        if (_expandedRecords.Count == total)
          AllExpanded = true;
        else
          AllExpanded = null;
      }

      _updatingPropertyFromUi = false;
    }

    private void ExpandAll()
    {
      if (_updatingPropertyFromUi)
        return;

      _updatingUiFromProperty = true;

      ToggleCollection(AssociatedObject.Records, true);

      _updatingUiFromProperty = false;
    }

    private void CollapseAll()
    {
      if (_updatingPropertyFromUi)
        return;

      _updatingUiFromProperty = true;

      ToggleCollection(AssociatedObject.Records, false);

      _updatingUiFromProperty = false;
    }

    private void ToggleCollection(IEnumerable<Record> collection, bool expand)
    {
      if (collection == null)
        return;

      foreach (var record in collection)
      {
        // Every record is set, including ones without children, before the method descends into
        // its viewable children.
        record.IsExpanded = expand;

        if (record.HasChildren)
          ToggleCollection(record.ViewableChildRecords, expand);
      }
    }

    private int GetExpandableRecordCount(IEnumerable<Record> collection)
    {
      if (collection == null)
        throw new ArgumentNullException(nameof(collection));

      int count = 0;
      foreach (var record in collection)
      {
        if (!record.HasChildren)
          continue;

        // ignore expandable records
        if (!(record is ExpandableFieldRecord))
          count++;

        // The count also descends through ExpandableFieldRecords, so their children are counted
        // while they are not, matching the filter in the expanded handler.
        count += GetExpandableRecordCount(record.ViewableChildRecords);
      }
      return count;
    }

    #endregion
  }
}
