/*
 * Holds one product's display settings as settable properties: its label, phase, publication and
 * required flags, projection and history basis values, and linked ids.
 */
namespace PRIVARA.Controls
{
	public class DisplayProduct
	{
		public int ModelPhaseConfigProductsId { get; set; }

		public string Label { get; set; }

		public bool IsMajorPhase { get; set; }

		public bool IsMinorPhase { get; set; }

		public bool IsPublished { get; set; }

		public bool IsRequired { get; set; }

		public bool NotVolumeProduct { get; set; }

		public int ProjectionBasis { get; set; }

		public int HistoryBasis { get; set; }

		public int CorpProductId { get; set; }
	}
}
