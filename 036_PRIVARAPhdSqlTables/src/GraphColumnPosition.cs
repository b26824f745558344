namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Column positions of a chart row in the graph read (the same positions CurrentGraphClass
    /// reads): 26 and 28 are the title scenario ids, 46 to 49 the start/end rule columns.
    /// </summary>
    internal static class GraphColumnPosition
    {
        internal const int posGraphId = 0, posGraphOrder = 1, posCaseCaseId = 2, posUserId = 3,
            posGraphTemplateId = 4, posCorpScenarioId = 5, posGraphLabel = 6, posGraphStyle = 7,
            posTitleBlock = 8, posBaseUnit = 9, posGraphType = 10, posLegends = 11,
            posNumLogCycles = 12, posComPSize = 13, posComVSize = 14, posPointSize = 15,
            posBlockEdit = 16, posRCXProd = 17, posRCXMin = 18, posRCXMax = 19,
            posRTNumberYears = 20, posRTStartYear = 21, posBackStartColor = 22, posBackEndColor = 23,
            posGraphStartColor = 24, posGraphEndColor = 25, posTitleQualifierIdOne = 27,
            posTitleQualifierIdTwo = 29, posGridColor = 30, posBackBitMapId = 31, posBackAlign = 32,
            posGraphBitMapId = 33, posGraphAlign = 34, posActiveGraphColor = 35, posIsIpPlot = 36,
            posRtAxisStyle = 37, posGraphOpacity = 38, posBackOpacity = 39, posTemplateVersion = 40,
            posXLogCycles = 41, posSpecialtyGraphId = 42, posNumberDaysDaily = 43,
            posNumberDaysTest = 44, posShowIncrRecomp = 45, posQuarterSlopeIsChecked = 50,
            posHalfSlopeIsChecked = 51, posUnitSlopeIsChecked = 52, posQuarterSlopeShadeIsChecked = 53,
            posHalfSlopeShadeIsChecked = 54, posUnitSlopeShadeIsChecked = 55,
            posReflineIndicatorSource = 56;
    }
}
