/*
 * Numbers sixteen members 0 to 15 in one sequence across the four commented groups, so the
 * ModelDeckSegment members run from 10 to 15, not from 0.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CorpModelsColId
    {
        //CorpQualifierType
        corpQualifierTypeId,
        qtLabel,
        doNotDelete,
        //CorpDeckTypes
        corpDeckTypesId,
        dtLabel,
        abbr,
        // Model Deck
        modelDeckId,
        mdLabel,
        capValue,
        doNotApplyCap,
        //ModelDeckSegment
        modelDeckSegmentId,
        sequence,
        segmentValue,
        customInterest,
        length,
        startDate
    }
}
