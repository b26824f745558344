/*
 * Describes one design-surface control for display: its type, name, description and a logo brush
 * found by resource name.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIVARA.Controls.Windows.Surface
{
	public class ControlInfo
	{
		#region Fields
		private Brush _logo;
		#endregion

		#region Constructors

		public ControlInfo(DesignSurfaceControlType controlType, string name, string description, string resourceName)
		{
			ControlType = controlType;
			Name = name;
			Description = description;
			LogoResourceName = resourceName;
		}

		#endregion

		#region Properties
		public string LogoResourceName { get; set; }

		/// <summary>
		/// The brush is looked up on first read and then cached. A resource that is not a Brush
		/// gives null, and null is not cached, so every later read repeats the lookup.
		/// </summary>
		public Brush Logo => _logo ?? (_logo = Application.Current.FindResource(LogoResourceName) as Brush);

        public DesignSurfaceControlType ControlType { get; private set; }

		public string Name { get; set; }

		public string Description { get; set; }
		
		public UIElement Icon { get; set; }

		public object Content { get; set; }
		#endregion
	}
}
