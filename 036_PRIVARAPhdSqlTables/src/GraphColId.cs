/*
 * Numbers fifty-two graph fields in declaration order, from graphId at 0 to ZoneLabel at 51. Each
 * member's value depends on the members before it, so inserting, removing or moving one shifts
 * every later number.
 */
namespace PRIVARA.PhdSql.Tables
{
    /// <summary> 
    /// Corresponds to the columns for the SQL statement in phdGrp.Load_Graphs.
    /// </summary>
    enum GraphColId
    {
        graphId,
        graphOrder,
        caseCaseId,
        userId,
        graphTemplateId,
        corpScenarioId,
        label,
        graphStyle,
        titleBlock,
        baseUnit,
        graphType,
        legends,
        numLogCycles,
        comPsize,
        comVsize,
        pointSize,
        blockEdit,
        rCXProd,
        rCXMin,
        rCXMax,
        rTNumberYears,
        rTStartYear,
        backStartColor,
        backEndColor,
        graphStartColor,
        graphEndColor,
        /// <summary>
        /// These four title members take 26 to 29, alternating scenario and qualifier.
        /// </summary>
        titleScenarioIdOne,
        titleQualifierIdOne,
        titleScenarioIdTwo,
        titleQualifierIdTwo,
        gridColor,
        backBitMapId,
        backAlign,
        graphBitMapId,
        graphAlign,
        activeGraphColor,
        isIpPlot,
        rtAxisStyle,
        graphOpacity,
        backOpacity,
        templateVersion,
        xLogCycles,
        specialtyGraphId,
        numberDaysDaily,
        numberDaysTest,
        showIncrRecomp,
        /// <summary>
        /// The start and end members graphStartEndId through graphRuleOffset hold 46 to 49.
        /// </summary>
        graphStartEndId,
        graphStartOrEnd,
        graphStartEndRule,
        graphRuleOffset,
        /// <summary>
        /// ProductLabel and ZoneLabel close the list at 50 and 51.
        /// </summary>
        ProductLabel,
        ZoneLabel
    }
}
