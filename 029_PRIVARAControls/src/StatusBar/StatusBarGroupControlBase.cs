/*
 * Base UserControl that exposes a bindable Group dependency property of type StatusBarGroup; the
 * qualifier sections bind to it through a converter.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.StatusBar;

namespace PRIVARA.Controls.StatusBar
{
	public class StatusBarGroupControlBase : UserControl
	{
		public static readonly DependencyProperty GroupProperty = DependencyProperty.Register("Group", typeof(StatusBarGroup), typeof(StatusBarGroupControlBase));

		public StatusBarGroup Group
		{
			get { return (StatusBarGroup) GetValue(GroupProperty); }
			set { SetValue(GroupProperty, value); }
		}
	}
}
