/*
 * Copies LabelLocation onto the settings of the XamDataGrid field layout whose key is
 * FieldLayoutKey. The value is applied when LabelLocation changes and again whenever the grid
 * raises FieldLayoutInitialized. Because of that second trigger, a layout created after the
 * property was set still receives the value. Nothing changes while no grid is attached or no
 * layout with that key exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace PRIVARA.Behaviors.IGGrid
{
	public class FieldLayoutLabelLocationBehavior : BehaviorBase<XamDataGrid>
	{
		#region Dependency properties
			
        #region LabelLocation
        public static readonly DependencyProperty LabelLocationProperty =
			DependencyProperty.Register("LabelLocation", typeof(LabelLocation), typeof(FieldLayoutLabelLocationBehavior),
				new PropertyMetadata(LabelLocation.Hidden, OnLabelLocationChanged));

		private static void OnLabelLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var behavior = d as FieldLayoutLabelLocationBehavior;
			if (behavior == null)
				return;

			behavior.UpdateLabelLocation();
		}

		public LabelLocation LabelLocation
		{
			get { return (LabelLocation)GetValue(LabelLocationProperty); }
			set { SetValue(LabelLocationProperty, value); }
		}
		#endregion

		#region FieldLayoutKey
		/// <summary>
		/// Changing the key alone does not reapply anything; the value is pushed only on a
		/// LabelLocation change or a layout initialization.
		/// </summary>
		public static readonly DependencyProperty FieldLayoutKeyProperty =
			DependencyProperty.Register("FieldLayoutKey", typeof(string), typeof(FieldLayoutLabelLocationBehavior),
				new PropertyMetadata(null));

		public string FieldLayoutKey
		{
			get { return (string)GetValue(FieldLayoutKeyProperty); }
			set { SetValue(FieldLayoutKeyProperty, value); }
		}
		#endregion


		#endregion
		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.FieldLayoutInitialized += AssociatedObjectFieldLayoutInitialized;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.FieldLayoutInitialized -= AssociatedObjectFieldLayoutInitialized;
		}

		private void AssociatedObjectFieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
		{
			UpdateLabelLocation();
		}

		private void UpdateLabelLocation()
		{
			// Exists guards the indexer below against an unknown key.
			if (AssociatedObject == null || !AssociatedObject.FieldLayouts.Exists(FieldLayoutKey))
			{
				return;
			}

			AssociatedObject.FieldLayouts[FieldLayoutKey].Settings.LabelLocation = LabelLocation;
		}

	}
}
