using System;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// Operations that are commonly associated with database access.
    /// </summary>
    public enum DataOperation
    {
        /// <summary>
        /// Numbering starts at 1, so default(DataOperation), which is 0, names no operation;
        /// PhdEventArgs built without an action reports 0.
        /// </summary>
        Create = 1,
        Read = 2,
        Update = 3,
        Delete = 4
    }

    /// <summary>
    /// List of events that are valid for coordinating the database access model when using entity
    /// framework.
    /// </summary>
    [Serializable()]
    public enum dbListEvents
    {
        // RsvClass
        rsvClassListAdded,
        /// <summary>
        /// Values are implicit from 0 in declaration order, so inserting a member shifts every
        /// later value; event keys are the member names, so renaming one renames its event.
        /// </summary>
        rsvClassListChanged,
        rsvClassListDeleted,
        // RsvCategory
        rsvCategoryListAdded,
        rsvCategoryListChanged,
        rsvCategoryListDeleted,
        // Product
        ProductsListAdded,
        ProductsListChanged,
        ProductsListDeleted,
        // Units
        UnitsListAdded,
        UnitsListChanged,
        UnitsListDeleted,
        // Qualifiers
        QualifierListAdded,
        QualifierListChanged,
        QualifierListDeleted,
        // Scenario
        ScenarioListAdded,
        ScenarioListChanged,
        ScenarioListDeleted,
        // BaseFluid
        BaseFluidListAdded,
        BaseFluidListChanged,
        BaseFluidListDeleted,
        // Casetype
        CaseTypeListAdded,
        CaseTypeListChanged,
        CaseTypeListDeleted,
        // Convention
        ConventionListAdded,
        ConventionListChanged,
        ConventionListDeleted,
        // Convention Units
        ConventionUnitListAdded,
        ConventionUnitListChanged,
        ConventionUnitListDeleted,
        // Currency
        CorpCurrencyListAdded,
        CorpCurrencyListChanged,
        CorpCurrencyListDeleted,
        // Currency Exchange
        CorpCurrencyExchListAdded,
        CorpCurrencyExchListChanged,
        CorpCurrencyExchListDeleted,
        CorpConvertListAdded,
        CorpConvertListChanged,
        CorpConvertListDeleted,
        CorpConvertBaseListAdded,
        CorpConvertBaseListChanged,
        CorpConvertBaseListDeleted,
        CorpConvertUnitListAdded,
        CorpConvertUnitListChanged,
        CorpConvertUnitListDeleted,
        /// <summary>
        /// The key is the member name "CorpConvertProdListAdded" and so on, not the wording of the
        /// sender label.
        /// </summary>
        CorpConvertProdListAdded,
        CorpConvertProdListChanged,
        CorpConvertProdListDeleted
    }

    /// <summary>
    /// Enum to store and declare event names.
    /// <seealso cref="PhdEventMgrCl"/>
    /// </summary>
    public enum GlobalEvents
    {
       /// <summary>
       /// Registered under the key "QualifierIdChanged".
       /// </summary>
       QualifierIdChanged
    }

    /// <summary>
    /// Delegate to marshal an integer update event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void UpdateQualifierId(object sender, PhdDbEventArgs<int> args);
}
