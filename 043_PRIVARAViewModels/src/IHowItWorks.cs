/*
 * A single settable HiwVisibility value, typed as object.
 */
namespace PRIVARA.ViewModels
{
	public interface IHowItWorks
	{
		object HiwVisibility { get; set; }

	}
}
