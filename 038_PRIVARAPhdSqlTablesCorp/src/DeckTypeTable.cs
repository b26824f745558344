/*
 * Declares shared column-label strings, position fields, event enums and delegate signatures for
 * the corporate tables of this data layer, and contains no executable logic. Each constants class
 * pairs label strings with static Int32 position fields of the same stem. Those position fields
 * have no initializer, so they hold zero until code in this assembly assigns them, and any value
 * assigned is then seen by every caller in the app domain. Every event enum here lists Added,
 * Changed and Deleted in that order, so each has the values 0, 1 and 2. FRZConst also adds fixed
 * const indexes beside its settable positions.
 */
using System;
using System.Data.SqlClient;

using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    #region -- DECKTYPELIST --

    /// <summary>
    /// Members are numbered explicitly from 1, so default(GroupTablesEnum) is 0 and matches no
    /// named member. An uninitialized field of this type can therefore be told apart from Forms,
    /// which is 1.
    /// </summary>
    public enum GroupTablesEnum
    {
        Forms = 1,
        IdCodes = 2,
        SortsFilters = 3,
        Views = 4
    }
    /// <summary>
    /// The label strings are compile-time constants, while the Pos fields below are writable
    /// statics. Because an unassigned Pos reads 0, a zero value cannot show whether a field was
    /// never set or was set to 0 on purpose.
    /// </summary>
    public static class DeckTypeConst
    {
        internal const String CorpDeckTypesIdLbl = "CorpDeckTypesId";
        internal const String SortOrderIdLbl = "SortOrderId";
        internal const String CorpQualifierTypeIdLbl = "CorpQualifierTypeId";
        internal const String DisplayLabelLbl = "DisplayLabel";
        internal const String AbbrLbl = "Abbr";
        internal const String LabelLbl = "Label";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal const String ModelDeckLabelLbl = "ModelDeckLabel";

        /// <summary>
        /// Each Pos is one shared static slot, so assigning it once changes what every user of
        /// DeckTypeConst reads. Nothing here synchronizes writes that come from more than one
        /// thread.
        /// </summary>
        internal static Int32 CorpDeckTypesIdPos;
        internal static Int32 SortOrderIdPos;
        internal static Int32 CorpQualifierTypeIdPos;
        internal static Int32 DisplayLabelPos;


        internal static Int32 AbbrPos;
        internal static Int32 LabelPos;
        internal static Int32 DoNotDeletePos;
        internal static Int32 ModelDeckLabelPos;
    }

    #endregion

    #region QUALIFIER
    /// <summary>
    /// Has the usual sender-plus-args event handler shape, with the args generic over
    /// CorpQualifierStruc. Any method with exactly this signature can be attached.
    /// </summary>
    public delegate void UpdateQualifierLabels(object sender, PhdDbEventArgs<CorpQualifierStruc> args);
    #endregion

    #region FieldsList

    /// <summary>
    /// Takes an Int32 product id and returns a bool. The parameter is spelled produtId, and callers
    /// using named arguments must write it that way.
    /// </summary>
    public delegate bool ValidProduct(Int32 produtId);
    /// <summary>
    /// No member has an explicit value, so FieldsListAdded is 0, FieldsListChanged is 1 and
    /// FieldsListDeleted is 2. Reordering members changes the number that any stored or compared
    /// value maps to.
    /// </summary>
    public enum FieldsEvEnum
    {
        FieldsListAdded,
        FieldsListChanged,
        FieldsListDeleted
    }
    /// <summary>
    /// Consts relating to the fields table
    /// </summary>
    public static class FieldsConst
    {
        /// <summary>
        /// Each Lbl here has a Pos of the same stem, for example FieldIdLbl with FieldIdPos. Add or
        /// remove them in pairs to keep the two lists in step.
        /// </summary>
        internal const String FieldIdLbl = "FieldId";
        internal const String LabelLbl = "Label";
        internal const String DescriptionLbl = "Description";

        internal static Int32 FieldIdPos;
        internal static Int32 LabelPos;
        internal static Int32 DescriptionPos;
    }
    #endregion

    #region ReservoirsList

    public enum ReservoirsEvEnum
    {
        ReservoirsListAdded,
        ReservoirsListChanged,
        ReservoirsListDeleted
    }


    /// <summary>
    /// Constants relating to the Reservoirs table.
    /// </summary>
    public static class ReservoirsConst
    {
        /// <summary>
        /// FieldIdLbl has the same "FieldId" text as in FieldsConst, so the field id is addressed
        /// by one identical column name in both classes, while each class keeps its own FieldIdPos.
        /// </summary>
        internal const String ReservoirIdLbl = "ReservoirId";
        internal const String FieldIdLbl = "FieldId";
        internal const String LabelLbl = "Label";
        internal const String DescriptionLbl = "Description";

        internal static Int32 ReservoirIdPos;
        internal static Int32 FieldIdPos;
        internal static Int32 LabelPos;
        internal static Int32 DescriptionPos;
    }
    #endregion

    #region FRZ objects
    /// <summary>
    /// Labels use an f_, r_ or z_ prefix for field, reservoir and zone columns, but the three id
    /// labels FieldId, reservoirId and ZonesId carry no prefix. Copy the text exactly rather than
    /// rebuilding it from a pattern.
    /// </summary>
    public static class FRZConst
    {
        // ---- fields list stuff ---------

        internal const String FieldIdLbl = "FieldId";
        internal const String LabelLbl = "f_Label";
        internal const String DescriptionLbl = "f_Description";
        internal const String DefaultFieldLbl = "f_DefaultField";
        // ---- reservoir list stuff ---------

        internal const String reservoirIdLbl = "reservoirId";
        internal const String r_labelLbl = "r_Label";
        internal const String r_descriptionLbl = "r_description";
        internal const String r_DefaultReservoirLbl = "r_DefaultReservoir";
        // ---- zones list stuff ---------

        internal const String ZonesIdLbl = "ZonesId";
        internal const String z_LabelLbl = "z_Label";
        internal const String z_abbrLbl = "z_abbr";
        internal const String z_descriptionLbl = "z_description";
        internal const String z_DefaultZoneLbl = "z_DefaultZone";

        // ---- fields list stuff ---------

        internal const Int32 f_FieldId = 0;
        /// <summary>
        /// Unlike the static Pos fields further down, these index constants are fixed at compile
        /// time and cannot be reassigned. The field layout runs from f_FieldId at 0 to f_Status at
        /// 4, five slots in all.
        /// </summary>
        internal const Int32 f_Label = 1;
        internal const Int32 f_Description = 2;
        internal const Int32 f_Default = 3;
        internal const Int32 f_Status = 4;

        /// <summary>
        /// The reservoir layout puts the parent field's label first at 0 and shifts every reservoir
        /// column by one. That makes r_Status 5, where f_Status is 4.
        /// </summary>
        internal const Int32 r_FieldLabel = 0;
        internal const Int32 r_ReservoirId = 1;
        internal const Int32 r_Label = 2;
        internal const Int32 r_Description = 3;
        internal const Int32 r_Default = 4;
        internal const Int32 r_Status = 5;

        /// <summary>
        /// The zone layout also leads with the parent reservoir's label at 0, then the zone id at 1
        /// and the reservoir id at 2. It ends with zt_Status at 7, eight slots in total.
        /// </summary>
        internal const Int32 zt_reservoirLabel = 0;
        internal const Int32 zt_ZonesId = 1;
        internal const Int32 zt_ReservoirId = 2;
        internal const Int32 zt_Label = 3;
        internal const Int32 zt_Abbr = 4;
        internal const Int32 zt_Description = 5;
        internal const Int32 zt_Default = 6;
        internal const Int32 zt_Status = 7;

        // ---- fields list stuff ---------
        internal static Int32 FieldIdPos;
        /// <summary>
        /// These settable positions are separate from the fixed f_, r_ and zt_ indexes above.
        /// Assigning one does not change the other, and both can hold different numbers for the
        /// same column.
        /// </summary>
        internal static Int32 LabelPos;
        internal static Int32 DescriptionPos;
        internal static Int32 DefaultFieldPos;

        // ---- reservoir list stuff ---------
        internal static Int32 reservoirIdPos;
        internal static Int32 r_labelPos;
        internal static Int32 r_descriptionPos;
        internal static Int32 r_DefaultReservoirPos;

        // ---- zones list stuff ---------
        internal static Int32 ZonesIdPos;
        /// <summary>
        /// z_defaultZonePos begins its second word with a lowercase d, unlike its label
        /// z_DefaultZoneLbl. Search for both spellings when tracing it.
        /// </summary>
        internal static Int32 z_LabelPos;
        internal static Int32 z_abbrPos;
        internal static Int32 z_descriptionPos;
        internal static Int32 z_defaultZonePos;
    }

    #endregion



    #region -- STREAMCATEGORY --

    /// <summary>
    /// Uses the same Added, Changed, Deleted pattern, values 0 to 2. The RsvCategory, RsvClass and
    /// MM_ enums below repeat it.
    /// </summary>
    public enum StreamCategoryEvEnum
    {
        StreamCategoryListAdded,
        StreamCategoryListChanged,
        StreamCategoryListDeleted
    }
    #endregion

    #region -- RSVCATEGORY --

    public enum RsvCategoryEvEnum
    {
        RsvCategoryListAdded,
        RsvCategoryListChanged,
        RsvCategoryListDeleted
    }

    #endregion

    #region -- RSVCLASSLIST --

    public enum RsvClassEvEnum
    {
        RsvClassListAdded,
        RsvClassListChanged,
        RsvClassListDeleted
    }

    #endregion

    #region -- MM_CATEGORYTOSUBCAT --

    public enum MM_CategoryToSubCatEvEnum
    {
        MM_CategoryToSubCatListAdded,
        MM_CategoryToSubCatListChanged,
        MM_CategoryToSubCatListDeleted
    }


    /// <summary>
    /// Holds only two id labels, RsvClassId and RsvCategoryId, with a Pos field for each.
    /// </summary>
    public static class MM_CategoryToSubCatConst
    {
        internal const String RsvClassIdLbl = "RsvClassId";
        internal const String RsvCategoryIdLbl = "RsvCategoryId";
        internal static Int32 RsvClassIdPos;
        internal static Int32 RsvCategoryIdPos;
    }

    #endregion

    #region -- MM_CLASSTOCATEGORY --

    public enum MM_ClassToCategoryEvEnum
    {
        MM_ClassToCategoryListAdded,
        MM_ClassToCategoryListChanged,
        MM_ClassToCategoryListDeleted
    }

    /// <summary>
    /// Follows the same two-id shape. Its RsvClassIdLbl has the same "RsvClassId" text as the one
    /// in MM_CategoryToSubCatConst, so the class id has one column name in both classes.
    /// </summary>
    public static class MM_ClassToCatConst
    {
        internal const String ClassificationIdLbl = "ClassificationId";
        internal const String RsvClassIdLbl = "RsvClassId";
        internal static Int32 ClassificationIdPos;
        internal static Int32 RsvClassIdPos;
    }
    #endregion

    #region WELLTYPE
    public enum WellTypeEvEnum
    {
        WellTypeListAdded,
        WellTypeListChanged,
        WellTypeListDeleted
    }
    /// <summary>
    /// The four labels each have a Pos of the same stem, and all four Pos fields read 0 until
    /// assigned.
    /// </summary>
    public static class WellTypeConst
    {
        internal const String CorpWellTypeIdLbl = "CorpWellTypeId";
        internal const String LabelLbl = "Label";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal const String IsDefaultLbl = "IsDefault";
        internal static Int32 CorpWellTypeIdPos;
        internal static Int32 LabelPos;
        internal static Int32 DoNotDeletePos;
        internal static Int32 IsDefaultPos;
    }
    #endregion

    #region MODELPHASECONFIGPROD
    /// <summary>
    /// These labels carry no prefix, while MPCConst below names the same product-link columns with
    /// an mpcp_ prefix. The two classes keep separate Pos fields, so a position set in one does not
    /// apply to the other.
    /// </summary>
    public static class MPCPConst
    {
        internal const String ModelPhaseConfigProductsIdLbl = "ModelPhaseConfigProductsId";
        internal const String ModelPhaseConfigurationIdLbl = "ModelPhaseConfigurationId";
        internal const String CorpProductIdLbl = "CorpProductId";
        internal const String IsPublishedLbl = "IsPublished";
        internal const String IsRequiredLbl = "IsRequired";
        internal static Int32 ModelPhaseConfigProductsIdPos;
        internal static Int32 ModelPhaseConfigurationIdPos;
        internal static Int32 CorpProductIdPos;
        internal static Int32 IsPublishedPos;
        internal static Int32 IsRequiredPos;
    }
    public enum ModelPhaseConfigProductsEvEnum
    {
        ModelPhaseConfigProductsListAdded,
        ModelPhaseConfigProductsListChanged,
        ModelPhaseConfigProductsListDeleted
    }
    #endregion

    #region REPORTINGPERIOD
    /// <summary>
    /// ScenarioEvEnum and ScenarioQEvEnum both use values 0 to 2 but are distinct types. Converting
    /// between them needs an explicit cast and matches by number, so ScenarioListChanged (1)
    /// becomes CorpScenarioListChanged (1).
    /// </summary>
    public enum ScenarioEvEnum
    {
        ScenarioListAdded,
        ScenarioListChanged,
        ScenarioListDeleted
    }
    public enum ScenarioQEvEnum
    {
        CorpScenarioListAdded,
        CorpScenarioListChanged,
        CorpScenarioListDeleted
    }
    /// <summary>
    /// Has the same shape as UpdateQualifierLabels, but its args are generic over ScenarioStruc and
    /// its second parameter is named data.
    /// </summary>
    public delegate void UpdateScenarioLabels(object sender, PhdDbEventArgs<ScenarioStruc> data);
    /// <summary>
    /// Some member names differ from their text: ReportPeriodLbl holds "ReportingPeriod" and
    /// PrimnaryDiscountLbl holds "PrimaryDiscount". Code that uses these labels gets the string,
    /// not the member name.
    /// </summary>
    public static class ScenarioConst
    {
        internal const String CorpScenarioIdLbl = "CorpScenarioId";
        internal const String LabelLbl = "Label";
        internal const String AbbrLbl = "Abbr";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        /// <summary>
        /// Differs from CorpScenarioIdLbl only by its ss_ prefix and has its own Pos field,
        /// ss_CorpScenarioIdPos. Setting one position leaves the other unchanged.
        /// </summary>
        internal const String ss_CorpScenarioIdLbl = "ss_CorpScenarioId";
        internal const String ReportDateLbl = "ReportDate";
        internal const String ReportPeriodLbl = "ReportingPeriod";
        internal const String StartOfPeriodLbl = "StartOfPeriod";
        internal const String MaxEcoYearsLbl = "MaxEcoYears";
        internal const String PrimnaryDiscountLbl = "PrimaryDiscount";
        internal const String DiscountDateLbl = "DiscountDate";
        internal const String DiscountingMethodLbl = "DiscountingMethod";
        internal const String DiscountsPerYearLbl = "DiscountsPerYear";
        internal const String CashAccrualLbl = "CashAccrual";
        internal const String ScenarioNotesLbl = "ScenarioNotes";
        internal const String ReportNotesLbl = "ReportNotes";
        internal const String InUseLbl = "InUse";
        internal const String InflationModelIdLbl = "InflationModelId";
        internal static Int32 CorpScenarioIdPos;
        internal static Int32 LabelPos;
        internal static Int32 AbbrPos;
        internal static Int32 DoNotDeletePos;
        internal static Int32 ss_CorpScenarioIdPos;
        internal static Int32 ReportDatePos;
        internal static Int32 ReportPeriodPos;
        internal static Int32 StartOfPeriodPos;
        internal static Int32 MaxEcoYearsPos;
        internal static Int32 PrimnaryDiscountPos;
        internal static Int32 DiscountDatePos;
        internal static Int32 DiscountingMethodPos;
        internal static Int32 DiscountsPerYearPos;
        internal static Int32 CashAccrualPos;
        internal static Int32 ScenarioNotesPos;
        internal static Int32 ReportNotesPos;
        internal static Int32 InUsePos;
        internal static Int32 InflationModelIdPos;
    }
    #endregion

    #region LINKEDSCENARIOS
    public enum LinkedScenariosEvEnum
    {
        LinkedScenariosListAdded,
        LinkedScenariosListChanged,
        LinkedScenariosListDeleted
    }
    /// <summary>
    /// Five of the labels are parent or linked labels and Sync flags, and the id label comes last.
    /// </summary>
    public static class LinkedScenariosConst
    {
        internal const String ParentLabelLbl = "ParentLabel";
        internal const String LinkedLabelLbl = "LinkedLabel";
        internal const String SyncIncrementalsLbl = "SyncIncrementals";
        internal const String SyncRecompletionsLbl = "SyncRecompletions";
        internal const String SyncGroupsLbl = "SyncGroups";
        internal const String SyncScenarioSettingsLbl = "SyncScenarioSettings";
        /// <summary>
        /// The text is plural, "LinkedScenariosId", although the member name is singular.
        /// </summary>
        internal const String LinkedScenarioIdLbl = "LinkedScenariosId";
        internal static Int32 ParentLabelPos;
        internal static Int32 LinkedLabelPos;
        internal static Int32 SyncIncrementalsPos;
        internal static Int32 SyncRecompletionsPos;
        internal static Int32 SyncGroupsPos;
        internal static Int32 SyncScenarioSettingsPos;
        internal static Int32 LinkedScenarioIdPos;
    }
    #endregion

    #region INVESTMENTCATEGORIES

    public enum InvestmentCatEvEnum
    {
        InvestmentCatListAdded,
        InvestmentCatListChanged,
        InvestmentCatListDeleted
    }

    #endregion

    #region FORMULATOKENSLIST

    public enum FormulaTokensEvEnum
    {
        FormulaTokensListAdded,
        FormulaTokensListChanged,
        FormulaTokensListDeleted
    }
    /// <summary>
    /// Refer to the class as spelled, FromulaTokensConst. Its labels, such as "RefrencesEcl" and
    /// "CashFormual", are used by their exact text, so changing a string changes the name that code
    /// reading it gets.
    /// </summary>
    public static class FromulaTokensConst
    {
        internal const String LabelLbl = "Label";
        internal const String TypeOfLbl = "TypeOf";
        internal const String EcoIdLbl = "EcoId";
        internal const String ArgumentsLbl = "Arguments";
        internal const String NeedsIdxMonthLbl = "NeedsIdxMonth";
        internal const String RefrencesEclLbl = "RefrencesEcl";
        internal const String CashFormualLbl = "CashFormual";
        internal static Int32 LabelPos;
        internal static Int32 TypeOfPos;
        internal static Int32 EcoIdPos;
        internal static Int32 ArgumentsPos;
        internal static Int32 NeedsIdxMonthPos;
        internal static Int32 RefrencesEclPos;
        internal static Int32 CashFormualPos;
    }
    #endregion

    #region CLASSIFICATION
    /// <summary>
    /// Covers three levels with prefixes for classification, category and subcategory. The prefix
    /// casing varies, for example "cat_RsvClassId", "Cat_Label", "subCat_InUse" and
    /// "subcat_ShutIn", so copy each label exactly.
    /// </summary>
    public static class classificationConst
    {
        internal const String ClassificationIdLbl = "cla_ClassificationId";
        internal const String ClassSortNumberLbl = "cla_ClassSortNumber";
        internal const String LabelLbl = "cla_Label";
        internal const String AbbrLbl = "cla_Abbr";
        internal const String InUseLbl = "cla_InUse";
        /// <summary>
        /// Category labels name RsvClass ids and sort numbers, and subcategory labels name
        /// RsvCategory ids. These are the same id names used by the MM_ link classes above.
        /// </summary>
        internal const String CategoriesIdLbl = "cat_RsvClassId";
        internal const String CategoriesSortNumberLbl = "cat_RsvClassSortNumber";
        internal const String CategoriesLabelLbl = "Cat_Label";
        internal const String CategoriesAbbrLbl = "Cat_Abbr";
        internal const String CatInUseLbl = "cat_InUse";
        internal const String SubCategoriesIdLbl = "SubCat_RsvCategoryId";
        internal const String SubCatSortNumberLbl = "SubCat_RsvCatSortNumber";
        internal const String SubCategoriesLabelLbl = "SubCat_Label";
        internal const String SubCategoriesAbbrLbl = "SubCat_Abbr";
        internal const String SubCatInUseLbl = "subCat_InUse";
        internal const String SubCategoryShutInLbl = "subcat_ShutIn";
        internal static Int32 ClassificationIdPos;
        internal static Int32 ClassSortNumberPos;
        internal static Int32 LabelPos;
        internal static Int32 AbbrPos;

        internal static Int32 CategoriesIdPos;
        internal static Int32 CategoriesSortNumberPos;
        internal static Int32 CategoriesLabelPos;
        internal static Int32 CategoriesAbbrPos;

        internal static Int32 SubCategoriesIdPos;
        internal static Int32 SubCatSortNumberPos;
        internal static Int32 SubCategoriesLabelPos;
        internal static Int32 SubCategoriesAbbrPos;
        internal static Int32 SubCategoryShutInPos;
    }
    #endregion

    #region -- MODELPHASECONFIG --
    public enum ModelPhaseConfigurationEvEnum
    {
        ModelPhaseConfigurationListAdded,
        ModelPhaseConfigurationListChanged,
        ModelPhaseConfigurationListDeleted
    }


    /// <summary>
    /// Groups three sets of labels: configuration columns, mpcp_ product-link columns with their
    /// lpb_, lhb_ and cp_ display labels, and mpf_ formula columns. Each set has its own run of Pos
    /// fields below.
    /// </summary>
    public static class MPCConst
    {
        internal const String ModelPhaseConfigurationIdLbl = "ModelPhaseConfigurationId";
        internal const String LabelLbl = "Label";
        internal const String MajorPhaseIdLbl = "MajorPhaseId";
        internal const String MinorPhaseIdLbl = "MinorPhaseId";
        internal const String IsDefaultLbl = "IsDefault";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal const String MajorLabelLbl = "MajorLabel";
        internal const String MinorLabelLbl = "MinorLabel";
        internal const String PhaseAttributeLbl = "PhaseAttribute";
        internal const String Sha256HashLbl = "Sha256Hash";

        internal const String mpcp_ModelPhaseConfigProductsIdLbl = "mpcp_ModelPhaseConfigProductsId";
        internal const String mpcp_ModelPhaseConfigurationIdLbl = "mpcp_ModelPhaseConfigurationId";
        internal const String mpcp_CorpProductIdLbl = "mpcp_CorpProductId";
        internal const String mpcp_IsPublishedLbl = "mpcp_IsPublished";
        internal const String mpcp_IsRequiredLbl = "mpcp_IsRequired";
        internal const String mpcp_ProjectionBasisLbl = "mpcp_ProjectionBasis";
        internal const String mpcp_HistoryBasisLbl = "mpcp_HistoryBasis";
        internal const String lpb_DisplayLabelLbl = "lpb_DisplayLabel";
        internal const String lhb_DisplayLabelLbl = "lhb_DisplayLabel";
        /// <summary>
        /// The text is "cp_Label", which is shorter than the member name cp_ProductLabelLbl.
        /// </summary>
        internal const String cp_ProductLabelLbl = "cp_Label";

        internal const String mpf_ModelProductFormulaIdLbl = "mpf_ModelProductFormulaId";
        internal const String mpf_XMLFormLbl = "mpf_XMLForm";
        internal const String mpf_BinFormLbl = "mpf_BinForm";
        internal static Int32 ModelPhaseConfigurationIdPos;
        internal static Int32 LabelPos;
        internal static Int32 MajorPhaseIdPos;
        internal static Int32 MinorPhaseIdPos;
        internal static Int32 IsDefaultPos;
        internal static Int32 DoNotDeletePos;
        internal static Int32 MajorLabelPos;
        internal static Int32 MinorLabelPos;
        internal static Int32 PhaseAttributePos;
        internal static Int32 Sha256HashPos;

        internal static Int32 mpcp_ModelPhaseConfigProductsIdPos;
        internal static Int32 mpcp_ModelPhaseConfigurationIdPos;
        internal static Int32 mpcp_CorpProductIdPos;
        internal static Int32 mpcp_ProjectionBasisPos;
        internal static Int32 mpcp_HistoryBasisPos;
        internal static Int32 lpb_DisplayLabelPos;
        internal static Int32 lhb_DisplayLabelPos;
        internal static Int32 cp_ProductLabelPos;

        internal static Int32 mpf_ModelProductFormulaIdPos;
        internal static Int32 mpf_XMLFormPos;
        internal static Int32 mpf_BinFormPos;
    }
    #endregion

    #region ZONES
    /// <summary>
    /// Numbers its four members 0 to 3 in declaration order: zonesId 0, reservoirId 1, label 2 and
    /// description 3. These values are fixed, unlike the settable positions in ZonesConst.
    /// </summary>
    internal enum ZonesColId
    {
        zonesId,
        reservoirId,
        label,
        description
    }
    public enum ZonesEvEnum
    {
        ZonesListAdded,
        ZonesListChanged,
        ZonesListDeleted
    }

    /// <summary>
    /// Several labels have the same text as in ReservoirsConst ("ReservoirId", "Label",
    /// "Description") and in FRZConst ("ZonesId"), but each class has its own Pos fields.
    /// </summary>
    public static class ZonesConst
    {
        internal const String ZonesIdLbl = "ZonesId";
        internal const String ReservoirIdLbl = "ReservoirId";
        internal const String LabelLbl = "Label";
        internal const String AbbrLbl = "Abbr";
        internal const String DescriptionLbl = "Description";
        internal static Int32 ZonesIdPos;
        internal static Int32 ReservoirIdPos;
        internal static Int32 LabelPos;
        internal static Int32 AbbrPos;
        internal static Int32 DescriptionPos;
    }
    #endregion

    #region LINKDATE
    public enum LinkDateEvEnum
    {
        LinkDateListAdded,
        LinkDateListChanged,
        LinkDateListDeleted
    }
    #endregion

    #region LABELPROJECTIONBASIS
    public enum LabelProjectionBasisEvEnum
    {
        LabelProjectionBasisListAdded,
        LabelProjectionBasisListChanged,
        LabelProjectionBasisListDeleted
    }
    /// <summary>
    /// The id label's text is "ProjectionBasisId", without the Label prefix of its member name.
    /// LabelHistoryConst below does the same with "HistoryBasisId".
    /// </summary>
    public static class LabelProjectionBasisConst
    {
        internal const String LabelProjectionBasisIdLbl = "ProjectionBasisId";
        internal const String DisplayLabelLbl = "DisplayLabel";
        internal const String LabelLbl = "Label";
        internal static Int32 LabelProjectionBasisIdPos;
        internal static Int32 DisplayLabelPos;
        internal static Int32 LabelPos;
    }
    #endregion

    #region LABELHISTORYBASIS
    public enum LabelHistoryBasisEvEnum
    {
        LabelHistoryBasisListAdded,
        LabelHistoryBasisListChanged,
        LabelHistoryBasisListDeleted
    }
    public static class LabelHistoryConst
    {
        internal const String LabelHistoryBasisIdLbl = "HistoryBasisId";
        internal const String DisplayLabelLbl = "DisplayLabel";
        internal const String LabelLbl = "Label";
        internal static Int32 LabelHistoryBasisIdPos;
        internal static Int32 DisplayLabelPos;
        internal static Int32 LabelPos;
    }
    #endregion

    #region -- SQLSCRIPTS --
    /// <summary>
    /// Four labels pair with four Pos fields, and all of them read zero until assigned.
    /// </summary>
    public static class sqlScriptsConst
    {
        internal const String CodeGroupLbl = "CodeGroup";
        internal const String CodeLabelLbl = "CodeLabel";
        internal const String DescriptionLbl = "Description";
        internal const String SqlStatementLbl = "SqlStatement";
        internal static Int32 CodeGroupPos;
        internal static Int32 CodeLabelPos;
        internal static Int32 DescriptionPos;
        internal static Int32 SqlStatementPos;
    }
    #endregion

    #region MODELPRODUCTFORMULA
    public enum ModelProductFormulaEvEnum
    {
        ModelProductFormulaListAdded,
        ModelProductFormulaListChanged,
        ModelProductFormulaListDeleted
    }
    #endregion

    #region STATICVARIABLES
    /// <summary>
    /// Unlike the public constants classes in this file, this class is itself internal. Every
    /// member of those public classes is internal too, so none of them expose fields outside this
    /// assembly.
    /// </summary>
    internal static class StaticVarConst
    {
        internal const String CorpStaticVariableIdLbl = "CorpStaticVariableId";
        internal const String LabelLbl = "Label";
        internal const String TypeOfLbl = "TypeOf";
        internal const String IsCashFormulaLbl = "IsCashFormula";
        internal const String xmalLbl = "xmal";
        internal static Int32 CorpStaticVariableIdPos;
        internal static Int32 LabelPos;
        internal static Int32 TypeOfPos;
        internal static Int32 IsCashFormulaPos;
        internal static Int32 xmalPos;
    }
    #endregion
}
