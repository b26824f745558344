/*
 * Ordinals 0 to 5 are explicit, so member order doesn't change them.
 */
namespace PRIVARA.PhdSql.Tables
{
    internal enum ModelDeckSegmentEditColId
  {
    modelDeckSegmentId = 0,
         modelDeckId = 1,
         sequence  = 2,
         length = 3,
         segmentValue=4,
         customInterest=5
  }
}
