/*
 * Shows one of four named icons inside a report's protection button, chosen by the integer in
 * column 4 of the bound data row. The icons are found by name when the button loads, and
 * UpdateProtection switches their visibility. It reruns when DataItem changes, after load, and
 * when the row's table reports a change or add for that same row. The table's RowChanged
 * subscription follows DataItem and is dropped on detach.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.Reports;

public class ReportTableProtectionBehavior : Behavior<Button>
{
	#region DependencyProperties
	//---------------------------Dependency Properties---------------------------
	public static readonly DependencyProperty DataItemProperty =
		DependencyProperty.Register("DataItem", typeof(DataRowView), typeof(ReportTableProtectionBehavior), new PropertyMetadata(OnDataItemChanged));

	/// <summary>
	/// Moves the RowChanged subscription from the old row's table to the new one. The new table is
	/// hooked here only once attached, because OnAttached subscribes for a value set earlier.
	/// </summary>
	private static void OnDataItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ReportTableProtectionBehavior behavior) return;
		if (e.OldValue is DataRowView oldItem)
			oldItem.Row.Table.RowChanged -= behavior.TableRowChanged;
		if (e.NewValue is DataRowView newItem && behavior.AssociatedObject != null)
			newItem.Row.Table.RowChanged += behavior.TableRowChanged;

		// This can run before attach or load, and UpdateProtection returns early until the button
		// and icons exist.
		behavior.UpdateProtection();
	}

	public DataRowView DataItem
	{
		get { return (DataRowView)GetValue(DataItemProperty); }
		set { SetValue(DataItemProperty, value); }
	}

	#endregion DependencyProperties

	#region Fields
	//---------------------------------Consts-------------------------------------
	private const string AllName = "All";
	private const string ProtectedName = "Protected";
	private const string PublicName = "Public";
	private const string PrivateName = "Private";

	/// <summary>
	/// Icon elements found under the button on Loaded; _all stays null until then, which keeps
	/// UpdateProtection from acting.
	/// </summary>
	private UIElement _all;
	private UIElement _protected;
	private UIElement _public;
	private UIElement _private;

	#endregion Fields

	#region Methods
	//------------------------------Main Methods-----------------------------------
	protected override void OnAttached()
	{
		base.OnAttached();
		// Covers a DataItem set before attach, for which the change callback skipped subscribing.
		if (DataItem != null)
			DataItem.Row.Table.RowChanged += TableRowChanged;
		AssociatedObject.Loaded += AssociatedObjectLoaded;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		if (DataItem != null)
			DataItem.Row.Table.RowChanged -= TableRowChanged;
		AssociatedObject.Loaded -= AssociatedObjectLoaded;
	}
	//----------------------------Event Handles----------------------------------
	private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
	{
		// Searched on Loaded, once the button's content is part of its visual tree.
		_all = AssociatedObject.GetDescendantByName(AllName);
		_protected = AssociatedObject.GetDescendantByName(ProtectedName);
		_public = AssociatedObject.GetDescendantByName(PublicName);
		_private = AssociatedObject.GetDescendantByName(PrivateName);

		UpdateProtection();
	}

	/// <summary>
	/// The table is shared by all its rows, so events for other rows, and actions other than change
	/// or add (a delete, for example), are filtered out before updating.
	/// </summary>
	private void TableRowChanged(object sender, DataRowChangeEventArgs e)
	{
		// When table row changes, this will update visibility of visual elements
		if (DataItem is null || e.Row != DataItem.Row || (e.Action != DataRowAction.Change && e.Action != DataRowAction.Add))
			return;
		UpdateProtection();
	}
	//-----------------------------Private Methods-------------------------------
	private void UpdateProtection()
	{
		//AssociatedObject is the protection cell
		if (AssociatedObject is null || DataItem is null || _all is null) return;
		// Column 4 must hold a boxed int for this cast. Values 0 to 3 show All, Public, Private
		// and Protected in that order, and any other value leaves the current visibilities as they
		// are.
		switch ((int)DataItem.Row[4])
		{
			case 0: //All users
				_public.Visibility = Visibility.Collapsed;
				_private.Visibility = Visibility.Collapsed;
				_all.Visibility = Visibility.Visible;
				_protected.Visibility = Visibility.Collapsed;
				break;

			case 1: //Public reports
				_public.Visibility = Visibility.Visible;
				_private.Visibility = Visibility.Collapsed;
				_all.Visibility = Visibility.Collapsed;
				_protected.Visibility = Visibility.Collapsed;
				break;

			case 2: //Private reports
				_public.Visibility = Visibility.Collapsed;
				_private.Visibility = Visibility.Visible;
				_all.Visibility = Visibility.Collapsed;
				_protected.Visibility = Visibility.Collapsed;
				break;

			case 3: //Protected
				_public.Visibility = Visibility.Collapsed;
				_private.Visibility = Visibility.Collapsed;
				_all.Visibility = Visibility.Collapsed;
				_protected.Visibility = Visibility.Visible;
				break;
		}
	}
	#endregion Methods
}
