/*
 * Numbers graph segment columns by declaration order, from segNdx 0 to lockScheduledVolume 22, and
 * names their list events.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum GraphSegmentInfoColId
	{
		segNdx,
		label,
		isPublished,
		cumXProductId,
		typeCurve,
		segmentDate,
		segmentEnd,
		q_Beg,
		q_End,
		decline,
		declMin,
		begCum,
		endCum,
		bFactor,
		segAi,
		dMinDate,
		segDMinAi,
		segDMinQi,
		solveFor,
		modelProjectionId,
		projectionSegId,
		declineType,
		lockScheduledVolume
	}
	
	public enum GraphSegmentInfoEnum
	{
		GraphSegmentInfoListAdded,
		GraphSegmentInfoListChanged,
		GraphSegmentInfoListDeleted,
	}
}
