/*
 * Holds the shared list indexes and cached column positions used to read linked data, the per-case
 * row type, its two-entry grouping container and a small product record. The ...Lbl constants
 * repeat the column names that IncRecLinkedDataCl.PrimeOrdinals passes to GetOrdinal as literals.
 */
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public static class LinkedDataConst
    {
        /// <summary>
        /// These are mutable static ints, not constants; they pick the slot in the two-entry list
        /// built by IncRecLinkedDataCl.
        /// </summary>
        public static int IncrIndex = 0;
        public static int RecompIndex = 1;

        // Position numbers
        public const string ScenarioIdLbl = "ScenarioId";
        /// <summary>
        /// Each ...Pos field is zero until PrimeOrdinals sets it from the open reader.
        /// </summary>
        public static int ScenarioIdPos;
        public const string CaseIdLbl = "CaseId";
        public static int CaseIdPos;
        public const string CaseNameLbl = "Label";
        public static int CaseNamePos;
        public const string TierLbl = "Tier";
        public static int TierPos;
        public const string DisplayLbl = "Display";
        public static int DisplayPos;
        public const string SelectedOpacityLbl = "Opacity";
        public static int SelectedOpacityPos;
        public const string LevelLabelLbl = "LevelLabel";
        public static int LevelLabelPos;
        public const string MonthlyHistorLbl = "MonthlyHistory";
        public static int MonthlyHistoryPos;
        public const string ProjectionsLbl = "ProjectionsAll";
        public static int ProjectionsPos;
    }   // LinkedDataConst


    public class IncRecLinkedDataStruct : IComparer<IncRecLinkedDataStruct>
    {
        /// <summary>
        /// Internal, so code outside this assembly cannot read the scenario id even though the save
        /// tables use it.
        /// </summary>
        internal int ScenarioId { get; set; }
        public int CaseId { get; set; }
        public int GraphId { get; set; }
        public int Tier { get; set; }
        public bool Display { get; set; }
        public string CaseName { get; set; }
        public string CaseLabel { get; set; }
        public double SelectedOpacity { get; set; }
        public bool LinkedMonthlyHistory { get; set; }
        public bool LinkedProjections { get; set; }

        /// <summary>
        /// Compares case-insensitively by CaseName, then by CaseLabel. For example, ("alpha","B")
        /// sorts before ("Alpha","c"), because the names tie and "B" comes before "c".
        /// </summary>
        public int Compare(IncRecLinkedDataStruct ls, IncRecLinkedDataStruct rs)
        {
            int rtnValue = string.Compare(ls.CaseName, rs.CaseName, true);
            if(rtnValue == 0)
            {
                rtnValue = string.Compare(ls.CaseLabel, rs.CaseLabel, true);
            }
            return rtnValue;
        }
    }   // IncRecLinkedDataStruct


    public class LinkedDataStruc
    {
        /// <summary>
        /// Only code in this assembly can set the type, as createDataList does.
        /// </summary>
        public Incr_RecomEnum TypeId { get; internal set; }
        public string Label { get; set; }
        public RecordStatus Status { get; set; }
        /// <summary>
        /// A public field that stays null until createDataList assigns it.
        /// </summary>
        public phdBaseListCl<IncRecLinkedDataStruct> linkedDataList;
    }   // LinkedDataStruc


    public class CasePhaseProductsStruc
    {
        public int CorpProductId { get; set; }
        public string Label { get; set; }
    }   // CasePhaseProductsStruc
}   // PRIVARA.PhdSql.Tables
