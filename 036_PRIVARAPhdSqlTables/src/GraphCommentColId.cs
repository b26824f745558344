/*
 * Numbers twenty-three comment fields 0 to 22; comment is 17, followed by scenarioId through
 * opacity at 18 to 22.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum GraphCommentColId
    {
        graphCommentId,
        caseId,
        graphId,
        corpProductId,
        isTableComment,
        isProductLinked,
        productType,
        zoneId,
        isHorizontal,
        gridYPos,
        gridXPos,
        xAxisDate,
        alignCode,
        tableStyle,
        tableWidth,
        tableHeigth,
        pointerSym,
        comment,
        scenarioId,
        qualifierId,
        corpStreamId,
        someInterest,
        opacity
    }
}
