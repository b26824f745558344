/*
 * Resolves and returns the same header template from the container's resources by a fixed key,
 * ignoring which item is passed in.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls
{
	public class InvestmentLandscapeItemHeaderDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
            return (container as FrameworkElement).FindResource("InvestmentLandscapeItemHeaderDataTemplate") as DataTemplate;
		}
	}
}
