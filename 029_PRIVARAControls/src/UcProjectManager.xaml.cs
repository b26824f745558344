/*
 * Project manager control that creates its local event object only at runtime, and on Dispose
 * releases that object and disposes UcProspects.
 */
using System.Windows;

using System.ComponentModel;
using PRIVARA.EventManager;
using PRIVARA.Common;


namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for UcProjectManager.xaml
	/// </summary>

	public partial class UcProjectManager
	{
		private localEventCl _lclEvent;

		public UcProjectManager()
		{
			InitializeComponent();
			// In design mode _lclEvent stays null, and Dispose allows for that.
			if (DesignerProperties.GetIsInDesignMode(this)) return;
			_lclEvent = new localEventCl();
		}
		// standard Dispose
		public override void Dispose()
		{
			if (_lclEvent != null)
			{
				_lclEvent.Dispose();
				_lclEvent = null;
			}
			UcProspects?.Dispose();
		}
	}
}
