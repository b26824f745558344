/*
 * Builds a catalogue of selectable editor controls, each entry pairing a display label with a
 * control Type and a group name. LoadList fills a collection the caller owns through the Fill
 * helpers, and all of them add entries through AddAvailQueue, so a label already in the list is
 * not added again, even across repeated calls. The template overload limits the catalogue to case
 * info fields plus fiscal-term templates. The full overload adds case edit and project controls,
 * and one entry depends on the current user being a power user. Compare orders entries by group
 * and CompareTo orders them by label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Windows.Surface
{
    /// <summary>
    /// Acts both as a catalogue entry and as a comparer for entries, so an instance can be passed
    /// where a sort needs an IComparer, while CompareTo gives the label order.
    /// </summary>
    public class ComponentsCl : PhdBaseCl<ComponentsCl>, IComparer<ComponentsCl>
    {
        [Bindable(true)]
        public Type TypeField { get; set; }

        [Bindable(true)]
        public string ShowField { get; set; }

        [Bindable(true)]
        public string OrigField { get; set; }

        [Bindable(true)]
        public string TreeSortFld { get; set; }

        [Bindable(true)]
        public string Blank => string.Empty;

        /// <summary>
        /// Adds case info and case edit entries, then project controls, then the corporate level,
        /// which adds nothing; on a list that is already filled, only labels not yet present are
        /// appended.
        /// </summary>
        public override void LoadList(SortableObservableCollection<ComponentsCl> pList)
        {
            FillCaseLevel(pList);
            FillProjectLevel(pList);
            FillCorpLevel(pList);
        }

        public void LoadList(SortableObservableCollection<ComponentsCl> pList, bool pIsTemplate)
        {
            // Template mode loads only the case info fields and the two fiscal term editors,
            // skipping case edit and project entries.
            if (pIsTemplate)
            {
                FillCaseInfo(pList);
                FillCashTemplates(pList);
                return;
            }

            LoadList(pList);
        }

        /// <summary>
        /// Appends one entry unless an entry with the same OrigField already exists. The check uses
        /// the label only, so two labels mapped to one control type, such as "Case Memos" and
        /// "Memos", both get entries, while a repeated label keeps its first type and group.
        /// </summary>
        private static void AddAvailQueue(SortableObservableCollection<ComponentsCl> pList, string iField,
            string treeFld, Type type)
        {
            // Example: calling LoadList(list) and then LoadList(list, true) on the same list adds
            // only "Balance Pool" and "Tranche/Sliding Scale" the second time, because every case
            // info label is already present.
            var querry1 = pList.Find(af => af.OrigField == iField);
            if (querry1 != null && querry1.OrigField == iField)
            {
                return;
            }

            var pAv = new ComponentsCl {OrigField = iField, ShowField = iField, TreeSortFld = treeFld, TypeField = type};
            pList.Add(pAv);
        }

        private static void FillCaseLevel(SortableObservableCollection<ComponentsCl> pList)
        {
            // Case info entries go in before case edit entries, so if a label appears in both, the
            // case info entry is the one kept.
            FillCaseInfo(pList);
            FillCaseEdit(pList);
        }

        private static void FillCashTemplates(SortableObservableCollection<ComponentsCl> pList)
        {
            AddAvailQueue(pList, "Balance Pool", "Fiscal Terms", typeof(UcBalancePoolEditor));
            AddAvailQueue(pList, "Tranche/Sliding Scale", "Fiscal Terms", typeof(UcTrancheEditor));
        }

        private static void FillCaseInfo(SortableObservableCollection<ComponentsCl> pList)
        {
            AddAvailQueue(pList, "Case Convention", "Case Info Fields", typeof(UcCaseConvention));
            AddAvailQueue(pList, "Case Start Date", "Case Info Fields", typeof(UcCaseStart));
            AddAvailQueue(pList, "ECL", "Case Info Fields", typeof(UcECL));
            AddAvailQueue(pList, "Life (Years)", "Case Info Fields", typeof(UcECLYears));
            AddAvailQueue(pList, "Major Phase", "Case Info Fields", typeof(ucCasePhase));
            AddAvailQueue(pList, "Minor Phase", "Case Info Fields", typeof(UcCaseMinorPhase));
            AddAvailQueue(pList, "Phase Configuration Label", "Case Info Fields", typeof(UcCasePhaseLabel));
            AddAvailQueue(pList, "Report Date", "Case Info Fields", typeof(UcReportDate));
        }

        private static void FillCaseEdit(SortableObservableCollection<ComponentsCl> pList)
        {
            AddAvailQueue(pList, "Case Convention Edit", "Case Edit Controls", typeof(UcCaseconventionEdit));
            AddAvailQueue(pList, "Case Memos", "Case Edit Controls", typeof(UcCaseNotes));
            AddAvailQueue(pList, "Case Multiplier", "Case Edit Controls", typeof(UcCaseMultiplier));
            AddAvailQueue(pList, "Category", "Case Edit Controls", typeof(UcCaseRsvClass));
            AddAvailQueue(pList, "Class", "Case Edit Controls", typeof(UcClassifications));
            AddAvailQueue(pList, "Country", "Case Edit Controls", typeof(UcCaseCountry));
            AddAvailQueue(pList, "County", "Case Edit Controls", typeof(UcCaseCounty));
            AddAvailQueue(pList, "Currency", "Case Edit Controls", typeof(UcCaseCurrency));
            AddAvailQueue(pList, "Deck Editor", "Case Edit Controls", typeof(ucDeckEditorView));
            AddAvailQueue(pList, "Depth", "Case Edit Controls", typeof(ucCaseDepth));
            AddAvailQueue(pList, "Economic Limit", "Case Edit Controls", typeof(UcEcoLimit));
            AddAvailQueue(pList, "Economic Case Life", "Case Edit Controls", typeof(UcEcoCaseLife));
            AddAvailQueue(pList, "Economic Case Multiplier", "Case Edit Controls", typeof(UcEcoCaseMultiplier));
            AddAvailQueue(pList, "Economic Cut Offs", "Case Edit Controls", typeof(UcEcoCutOffs));
            AddAvailQueue(pList, "Economic Discount Factor", "Case Edit Controls", typeof(UcEcoDiscountFactor));
            AddAvailQueue(pList, "Economic Exclusions", "Case Edit Controls", typeof(UcEcoExclusions));
            AddAvailQueue(pList, "Economic Extended Life", "Case Edit Controls", typeof(UcEcoExtendedLife));
            AddAvailQueue(pList, "Economic Kill Date", "Case Edit Controls", typeof(UcEcoKillDate));
            AddAvailQueue(pList, "Economic Max", "Case Edit Controls", typeof(UcEcoMaxEco));
            AddAvailQueue(pList, "Economic Minimum Life", "Case Edit Controls", typeof(UcEcoMinEco));
            AddAvailQueue(pList, "Economic Start", "Case Edit Controls", typeof(UcEcoStartDate));
            AddAvailQueue(pList, "Economic Volume Multiplier", "Case Edit Controls", typeof(UcEcoVolumeMultiplier));
            AddAvailQueue(pList, "Field", "Case Edit Controls", typeof(UcCaseField));
            AddAvailQueue(pList, "Fiscal Forms Viewer", "Case Edit Controls", typeof(UcFiscalModelsList));
            AddAvailQueue(pList, "Gas Gatherer", "Case Edit Controls", typeof(UcCaseGasGatherer));
            AddAvailQueue(pList, "Group Economics", "Case Edit Controls", typeof(UcGroupEconomics));
            AddAvailQueue(pList, "ID Codes", "Case Edit Controls", typeof(UcIdCodes));
            AddAvailQueue(pList, "Investments", "Case Edit Controls", typeof(UcInvestmentLandscapeEditor));
            AddAvailQueue(pList, "Latitude", "Case Edit Controls", typeof(UcLatitude));
            AddAvailQueue(pList, "Longitude", "Case Edit Controls", typeof(UcLongitude));
            AddAvailQueue(pList, "Location", "Case Edit Controls", typeof(ucCaseGeographic));
            AddAvailQueue(pList, "Major Phase Edit", "Case Edit Controls", typeof(UcCasePhaseEdit));
            AddAvailQueue(pList, "Memos", "Case Edit Controls", typeof(UcCaseNotes));
            AddAvailQueue(pList, "Max Economic Years", "Case Edit Controls", typeof(UcMaxEco));
            AddAvailQueue(pList, "Name", "Case Edit Controls", typeof(ucCaseName));
            AddAvailQueue(pList, "Oil Gatherer", "Case Edit Controls", typeof(UcCaseOilGatherer));
            AddAvailQueue(pList, "Operator", "Case Edit Controls", typeof(UcCaseOperator));
            AddAvailQueue(pList, "Ownership", "Case Edit Controls", typeof(UcOwnership));
            AddAvailQueue(pList, "Phase Configuration Edit", "Case Edit Controls", typeof(UcPhaseconfiguration));
            AddAvailQueue(pList, "Test Production Editor", "Case Edit Controls", typeof(UcTestProduction));
            AddAvailQueue(pList, "Daily Production Editor", "Case Edit Controls", typeof(UcDailyProduction));
            AddAvailQueue(pList, "Monthly Production Editor", "Case Edit Controls", typeof(UcMonthlyProduction));
            // Power-user status is read while the list is built, and the entry goes under its own
            // "Static Variable Controls" group; a list built earlier keeps whatever was decided at
            // that time.
            if (CurrentUserClass.Instance.IsPowerUser)
            {
                AddAvailQueue(pList, "Pools and Tranches", "Static Variable Controls", typeof(UcFiscalControls));
            }

            AddAvailQueue(pList, "Reserve Method", "Case Edit Controls", typeof(UcReserveMethod));
            AddAvailQueue(pList, "Reservoir", "Case Edit Controls", typeof(UcCaseReservoir));
            AddAvailQueue(pList, "Subcategory", "Case Edit Controls", typeof(UcCaseRsvCategory));
            AddAvailQueue(pList, "Spacing", "Case Edit Controls", typeof(UcCaseSpacing));
            AddAvailQueue(pList, "State", "Case Edit Controls", typeof(UcCaseState));
            AddAvailQueue(pList, "Well", "Case Edit Controls", typeof(UcCaseWell));
            AddAvailQueue(pList, "Wellbore Completion", "Case Edit Controls", typeof(UcWellboreCompletionForm));
            AddAvailQueue(pList, "Well Type", "Case Edit Controls", typeof(UcCaseWellType));
        }

        private static void FillProjectLevel(SortableObservableCollection<ComponentsCl> pList)
        {
            AddAvailQueue(pList, "Projects Manager", "Project Controls", typeof(UcProjects));
            AddAvailQueue(pList, "Prospect Case Creator", "Project Controls", typeof(UcProspects));
        }

        private static void FillCorpLevel(SortableObservableCollection<ComponentsCl> pList)
        {
        }

        /// <summary>
        /// Orders entries by group name with an ordinal comparison. Null entries come first, and
        /// two nulls compare equal. Example: "Case Edit Controls" against "Case Info Fields" first
        /// differ at 'E' (69) versus 'I' (73), so case edit entries come before case info entries.
        /// Entries in the same group compare as equal.
        /// </summary>
        public int Compare(ComponentsCl x, ComponentsCl y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }

                return -1;
            }

            return y != null
                ? string.CompareOrdinal(x.TreeSortFld, y.TreeSortFld)
                : 1;
        }

        /// <summary>
        /// Orders entries by OrigField using case-sensitive code-unit order, for example "ID Codes"
        /// ('I', 73) before "Life (Years)" ('L', 76). It falls back to ShowField only when the
        /// labels match. The other entry must be non-null, and OrigField on this instance must be
        /// set, because Equals is called on it directly.
        /// </summary>
        public override int CompareTo(ComponentsCl other)
        {
            if (!OrigField.Equals(other.OrigField))
            {
                return string.CompareOrdinal(OrigField, other.OrigField);
            }

            return string.CompareOrdinal(ShowField, other.ShowField);
        }
    }
}
