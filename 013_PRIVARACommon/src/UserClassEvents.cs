/*
 * Pairs a CurrentUserClass reference with an EventsOff flag, which default to null and false.
 */
namespace PRIVARA.Common
{
	internal class UserClassEvents
	{
		internal CurrentUserClass userClass;

		internal bool EventsOff;
	}
}
