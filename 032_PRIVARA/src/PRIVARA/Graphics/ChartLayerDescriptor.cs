/*
 * Describes one layer of a chart: its layer type, the product it belongs to and, through optional
 * ids, the segment or comment it refers to, how its hot point is drawn, and the qualifier and
 * scenario it is tied to.
 */
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
	public class ChartLayerDescriptor
	{
		/// <summary>
		/// MultilineStyle starts at None, and SegmentId and CommentId at null. CaseId and
		/// IsBaseCase keep their default values until the caller sets them.
		/// </summary>
		public ChartLayerDescriptor(ChartLayerType layerType, int qualifierId, int scenarioId, GraphProductViewModel product = null, ChartLayerAttachedTo attachedTo = ChartLayerAttachedTo.Nothing, HotPointStyle pointStyle = HotPointStyle.None, HotPointPosition pointPos = HotPointPosition.None)
		{
			Product = product;
			LayerType = layerType;
			AttachedTo = attachedTo;
			PointStyle = pointStyle;
			PointPosition = pointPos;
			MultilineStyle = MultiLineAnnotStyleEnum.None;
			SegmentId = null;
			CommentId = null;
			QualifierId = qualifierId;
			ScenarioId = scenarioId;
		}

		/// <summary>
		/// After construction, only ToggleHotPointType changes this.
		/// </summary>
		public ChartLayerType LayerType { get; private set; }

		public GraphProductViewModel Product { get; set; }
		public int CaseId { get; set; }
		public ChartLayerAttachedTo AttachedTo { get; set; }
		public HotPointStyle PointStyle { get; set; }
		public HotPointPosition PointPosition { get; set; }
		public int? SegmentId { get; set; }
		public int? CommentId { get; set; }
        public int QualifierId { get; set; }
        public int ScenarioId { get; set; }
		public MultiLineAnnotStyleEnum MultilineStyle { get; set; }
        public bool IsBaseCase {get; set;}

		public bool IsReferenceLineHotPoint
		{
			get { return LayerType == ChartLayerType.RefLineHotPoint; }
		}

		/// <summary>
		/// Switches the layer between a reference-line hot point and a plain hot point; any other
		/// layer type is replaced by one of the two.
		/// </summary>
		public void ToggleHotPointType(bool isReferenceLineHotPoint)
		{
			LayerType = isReferenceLineHotPoint ? ChartLayerType.RefLineHotPoint : ChartLayerType.HotPoint;
		}
	}
}
