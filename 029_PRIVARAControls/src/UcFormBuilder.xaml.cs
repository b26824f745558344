/*
 * Whenever the DataContext becomes a FormbuilderViewModel, ensures the view model has a form, then
 * shows a new DesignerView for that form as the only child of the itemsContainer grid.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{

    /// <summary>
    /// Interaction logic for UcFormBuilder.xaml
    /// </summary>
    public partial class UcFormBuilder : UserControl 
	{
		#region Construction

		public UcFormBuilder()
		{
			this.InitializeComponent();
		}

		~UcFormBuilder()
		{
		}
		#endregion

		public Grid ItemsContainer { get => itemsContainer;}

		public void Dispose()
		{
		}

		#region Event Handlers
		private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Any other DataContext, including null, leaves the container as it is.
			if (this.DataContext is FormbuilderViewModel)
			{
				FormbuilderViewModel viewModel = (FormbuilderViewModel)this.DataContext;
				bool createDefaultForm = false;

				if (viewModel.Form == null)
				{
					viewModel.Form = new ViewFormsCl();
					// The designer receives true only for a form created here, never for one the
					// view model already had.
					createDefaultForm = true; 
					// Cash templates get the Tranche form type; all others get NonGraph.
					viewModel.Form.FormType = viewModel.IsCashTemplate ? PRIVARA.Common.FormTypeEnum.Tranche : PRIVARA.Common.FormTypeEnum.NonGraph;
				}

				// Instantiate the designer
				var v = new PRIVARA.Controls.Windows.Surface.DesignerView(viewModel.Form, createDefaultForm) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
				// Add the designer in it's right place
				this.ItemsContainer.Children.Clear();
				// Clearing first keeps repeated DataContext changes from stacking designers.
				this.ItemsContainer.Children.Add(v);
			}
		}

		#endregion
	}
}
