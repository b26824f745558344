/*
 * Each column ordinal is set explicitly, 0 to 10, so reordering the members would not change any
 * value.
 */
namespace PRIVARA.PhdSql.Tables
{
       internal enum ModelDeckEditColId
  {
    modelDeckId = 0,
         isPublished = 1,
         label = 2,
         corpProductId = 3,
         action = 4,
         startDate = 5,
         capValue = 6,
         doNotApplyCap = 7, 
         corpQualifierTypeId = 8,
         ProductLabel=9,
         QualifierTypeLabel=10
  }
}
