/*
 * A link date reference, held both as an id and as an object.
 */
namespace PRIVARA.ViewModels
{
	public interface ILinkDate
	{
		int LinkDateId { get; set; }

		CorpLinkDateCl LinkDate { get; set; }
	}
}
