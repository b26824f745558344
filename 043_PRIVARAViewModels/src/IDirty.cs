/*
 * A record status plus a loading counter that is changed by increment and decrement.
 */
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
	public interface IDirty
	{
		RecordStatus Dirty { get; set; }

		long IncLoading();
		long DecLoading();
		long IsLoading { get; }

	}
}
