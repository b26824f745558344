/*
 * Internal startup states: unknown, disabled, enabled, error or refused.
 */
namespace PRIVARA.Controls.Windows
{
	internal enum StartupState
	{
		Unknown,
		Disabled,
		Enabled,
		Error,
		Refused
	}
}
