/*
 * Numbers forty case fields by declaration order, from caseCaseId at 0 to currencyLabel at 39, so
 * each cast to int gives a fixed index. Inserting or moving a member shifts the number of every
 * member after it.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseCasesColId
    {
        caseCaseId,
        classSortNumber,
        rsvClassSortNumber,
        rsvCatSortNumber,
        corpConventionId,
        label,
        nameExtension,
        caseGUID,
        wellType,
        caseType,
        corpCurrencyId,
        field,
        reservoir,
        county,
        state,
        country,
        operatorName,
        well,
        baseApiCode,
        latitude,
        longitude,
        location,
        gradient,
        tubingInnerDiameter,
        totalDepth,
        azimuth,
        gasGather,
        oilGather,
        area,
        lateralLength,
        trueVerticalDepth,
        onShore,
        deepWater,
        /// <summary>
        /// The label members come last, starting with classificationLabel at 33.
        /// </summary>
        classificationLabel,
        rclassLabel,
        rcatLabel,
        conventionLabel,
        caseTypeLabel,
        wellTypeLabel,
        currencyLabel
    }
}
