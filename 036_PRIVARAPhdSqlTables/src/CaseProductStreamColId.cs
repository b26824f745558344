/*
 * Numbers fifteen stream fields 0 to 14; the label and type members close the list, from
 * ProductLabel at 11 to StreamType at 14.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseProductStreamColId
    {
        caseProductStreamId,
        caseProductId,
        caseId,
        corpProductId,
        corpStreamId,
        netInterest,
        affectEcl,
        eclInterest,
        combinedMode,
        inputStream,
        inputIntType,
        ProductLabel,
        StreamLabel,
        StreamAbbr,
        StreamType
    }
}
