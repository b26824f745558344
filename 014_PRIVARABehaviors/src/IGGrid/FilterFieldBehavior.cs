/*
 * Filters XamDataGrid rows by putting a "contains FilterValue" record filter on each chosen field
 * of the layout keyed by FieldLayoutKey. Only changes to FilterValue or
 * RecordFiltersLogicalOperator call UpdateFilter, so FieldLayoutKey and FieldNames should be set
 * before them. ParseFieldNames picks the fields: the comma-separated FieldNames that exist in the
 * layout, or every field when FieldNames is blank. Any filter already on a chosen field is removed
 * before the new one is added, so repeated updates do not stack filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.IGGrid
{
	public class FilterFieldBehavior : Behavior<XamDataGrid>
	{
		#region Dependency properties

		#region FilterValue
		public static readonly DependencyProperty FilterValueProperty =
			DependencyProperty.Register("FilterValue", typeof(string), typeof(FilterFieldBehavior),
				new PropertyMetadata(null, OnFilterChanged));

		private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var behavior = d as FilterFieldBehavior;
			if (behavior == null)
				return;

			behavior.UpdateFilter();
		}

		public string FilterValue
		{
			get { return (string)GetValue(FilterValueProperty); }
			set { SetValue(FilterValueProperty, value); }
		}
		#endregion

		#region FieldLayoutKey
		public static readonly DependencyProperty FieldLayoutKeyProperty =
			DependencyProperty.Register("FieldLayoutKey", typeof(string), typeof(FilterFieldBehavior),
				new PropertyMetadata(null));

		public string FieldLayoutKey
		{
			get { return (string)GetValue(FieldLayoutKeyProperty); }
			set { SetValue(FieldLayoutKeyProperty, value); }
		}
		#endregion

		#region FieldName
		public static readonly DependencyProperty FieldNamesProperty =
			DependencyProperty.Register("FieldNames", typeof(string), typeof(FilterFieldBehavior),
				new PropertyMetadata(null));

		public string FieldNames
		{
			get { return (string)GetValue(FieldNamesProperty); }
			set { SetValue(FieldNamesProperty, value); }
		}
		#endregion

		#region RecordFiltersLogicalOperator
		public static readonly DependencyProperty RecordFiltersLogicalOperatorProperty =
			DependencyProperty.Register("RecordFiltersLogicalOperator", typeof(LogicalOperator), typeof(FilterFieldBehavior),
				new PropertyMetadata(LogicalOperator.Or, OnFilterChanged));

		public LogicalOperator RecordFiltersLogicalOperator
		{
			get { return (LogicalOperator)GetValue(RecordFiltersLogicalOperatorProperty); }
			set { SetValue(RecordFiltersLogicalOperatorProperty, value); }
		}
		#endregion

		#endregion

		#region FieldLayout
		/// <summary>
		/// Resolves the layout by key and falls back to DefaultFieldLayout when the indexer yields
		/// null; UpdateFilter checks Exists first, so on that path the keyed layout is used.
		/// </summary>
		private FieldLayout fieldLayout
		{
			get
			{
				if (AssociatedObject != null)
				{
					FieldLayout foundLayout = AssociatedObject.FieldLayouts[FieldLayoutKey];

					if (foundLayout == null)
					{
						foundLayout = AssociatedObject.DefaultFieldLayout;
					}
					return foundLayout;
				}
				return null;
			}
		}
		#endregion

		private void UpdateFilter()
		{
			// With no grid attached or an unknown key, the existing filters stay as they are.
			if (AssociatedObject == null || !AssociatedObject.FieldLayouts.Exists(FieldLayoutKey))
				return;

			var fieldNames = ParseFieldNames();

			// Null only when there are no names at all; an empty intersection is an empty list,
			// which skips the loop but still sets the operator below.
			if (fieldNames == null)
				return;

			// The operator joins the per-field filters; with the default Or, a row passes if any
			// chosen field contains FilterValue.
			fieldLayout.Settings.RecordFiltersLogicalOperator = RecordFiltersLogicalOperator;

			foreach (var fieldName in fieldNames)
			{
				var condition = new ComparisonCondition(ComparisonOperator.Contains, FilterValue);
				RecordFilter recordFilter = new RecordFilter()
				{
					FieldName = fieldName
				};
				recordFilter.Conditions.Add(condition);

				string name = fieldName;
				// ToList takes a snapshot, so removing filters below does not alter the sequence
				// being enumerated.
				List<RecordFilter> duplicateFilter = fieldLayout.RecordFilters.Where(filter => filter.FieldName == name).ToList();

				if (duplicateFilter.Count > 0)
				{
					foreach (RecordFilter filter in duplicateFilter)
					{
						fieldLayout.RecordFilters.Remove(filter);
					}
				}

				fieldLayout.RecordFilters.Add(recordFilter);
			}
		}

		private IEnumerable<string> ParseFieldNames()
		{
			List<string> fieldLayoutFieldNames;
			if (fieldLayout != null)
			{
				fieldLayoutFieldNames = fieldLayout.Fields.Select(f => f.Name).ToList();
			}
			else
			{
				fieldLayoutFieldNames = new List<string>();
			}

			List<string> selectorNames;

			if (!string.IsNullOrWhiteSpace(FieldNames))
			{
				// Splits on commas and drops empty pieces, so "Name,,Age" gives Name and Age;
				// spaces are kept, so "Name, Age" gives " Age", which matches only a field named
				// exactly " Age".
				selectorNames = FieldNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			}
			else
			{
				selectorNames = new List<string>();
			}

			if (selectorNames.Count == 0 && fieldLayoutFieldNames.Count == 0)
			{
				return null;
			}

			if (selectorNames.Count == 0)
			{
				// When no names are given, every field in the layout is filtered.
				return fieldLayoutFieldNames;
			}
			else
			{
				// Keeps the order of FieldNames, drops duplicates and names missing from the
				// layout; for example "Name,Age,Foo" against fields Name and Age gives Name, Age.
				return selectorNames.Intersect(fieldLayoutFieldNames).ToList();
			}
		}
	}
}
