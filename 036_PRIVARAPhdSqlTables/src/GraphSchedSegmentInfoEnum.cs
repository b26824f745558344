/*
 * Numbers scheduled segment columns 0 to 5 and names their list events.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum GraphSchedSegmentInfoColId
	{
		projSegmentId,
		schedSegId,
		monthOffset,
		productValueOffset,
		projectionId,
		segment
	}
	
	public enum GraphSchedSegmentInfoEnum
	{
		GraphSchedSegmentInfoListAdded,
		GraphSchedSegmentInfoListChanged,
		GraphSchedSegmentInfoListDeleted,
	}
}
