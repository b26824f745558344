/*
 * Names eleven convention-unit columns as enum members, numbered 0 to 10 in declaration order, so
 * inserting a member shifts the number of every member after it.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.Constants;

    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpConventionUnitColId
    {
        corpConventionUnitId, 
        corpConventionId, 
        corpProductId, 
        nUnitId, 
        dUnitId, 
        displayDecPlaces, 
        productLabel, 
        nUnitLabel, 
        dUnitLabel, 
        nBaseUnitId, 
        dBaseUnitId
    }
}
