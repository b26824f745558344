/*
 * Shows the shared CorpQualifierViewModel instance and lets the user drag the selected qualifier
 * out of the list. A left-button press records the pointer position. A later move with the button
 * still held starts a Move drag once the pointer has passed the system minimum drag distance on
 * both axes.
 */
using Infragistics.Calculations;
using PRIVARA.ViewModels;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;


namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for ucCorpQualifiers.xaml
	/// </summary>
	public partial class ucCorpQualifiers : UserControl, IFormBuilderComponent
	{
		/// <summary>
		/// Both handlers use GetPosition(null), so the start point and the current point share the
		/// same reference frame.
		/// </summary>
		protected Point _startPoint;

		public ucCorpQualifiers()
		{
			
			InitializeComponent();
			if (DesignerProperties.GetIsInDesignMode(this)) return;
			this.DataContext = CorpQualifierViewModel.Instance;
		}

		public void Dispose()
		{
		}

		public void OnFormDeactivated()
		{
		}

		ControlTemplate IFormBuilderComponent.Template
		{
			get { return this.Template; }
			set { this.Template = value; }
		}

		private void QualifiersListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_startPoint = e.GetPosition(null);
		}

		private void QualifiersListView_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			Point mousePos = e.GetPosition(null);
			Vector diff = _startPoint - mousePos;

			// Both axes must pass their minimum. If each minimum is 4, a move of 10 across and 2
			// down starts no drag.
			if (e.LeftButton == MouseButtonState.Pressed &&
				Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance &&
				Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
			{
				ListView lv = sender as ListView;
				var qual = (CorpQualifierCl)lv.SelectedItem;
				// With nothing selected, no drag starts.
				if (qual == null)
					return;
				// A drop target must ask for the "CorporateQualifier" format to get the qualifier.
				DataObject dragdata = new DataObject("CorporateQualifier", qual);

				DragDrop.DoDragDrop(lv, dragdata, DragDropEffects.Move);

			}
		}
	}
}
