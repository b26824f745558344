/*
 * Contract that returns the available controls as ControlInfo items.
 */
using System.Collections.Generic;

namespace PRIVARA.Controls.Windows.Surface
{
	public interface IControlsToolboxService
	{
		IEnumerable<ControlInfo> GetControls();
	}
}
