/*
 * Keeps the run's shared state in static fields of one class, so every loader reads and writes the
 * same flags, ids and queues for the life of the process. Each queue is created once by its field
 * initializer, before the class is first used, and no code here replaces it. Callers set fields in
 * a queue's record buffer and then GET against it, as GetVariableStr does with ProductNameQ. Some
 * queues are reachable both through a __CLA_CVar_ field and through a property of the same short
 * name, and both reach one object. Nothing in this class clears the fields between imports.
 */
using System;
using Clarion;

namespace loadDataReader
{
    /// <summary>
    /// The program's global data: the queues the loaders share while one project file set is
    /// imported, and the settings of the run. The queue fields carry the __CLA_CVar_ prefix; the
    /// properties without it return the same queue.
    /// </summary>
    [GlobalClass]
    public class GlobalFileDefine
    {
        /// <summary>
        /// This starts false, and each scalar below starts at zero, as C# sets static fields that
        /// have no initializer; a value set during one import stays until some caller resets it.
        /// </summary>
        internal static bool GlobAbortImport;
        internal static bool ModelsFileOnly;
        internal static int AsOfDate;
        internal static int globMaxPCode;
        internal static int GlobMaxCaseCount;
        internal static int GlobInvInflation;
        internal static int Glo__CLN__GroupId;
        internal static int oldconvid;
        internal static int newconvid;
        internal static int ProjProjectId;
        /// <summary>
        /// Built with EStringKind.String rather than left null, so callers can assign its text at
        /// once without creating it first.
        /// </summary>
        internal static ClaString CurrentActivity = new ClaString(ClaString.EStringKind.String);

        internal static lsedata __CLA_CVar_lsedata = new lsedata();
        internal static ProductNameQ __CLA_CVar_ProductNameQ = new ProductNameQ();
        internal static UserErrorQ __CLA_CVar_UserErrorQ = new UserErrorQ();
        internal static UserWarnQ __CLA_CVar_UserWarnQ = new UserWarnQ();
        internal static ModUsedQ __CLA_CVar_ModUsedQ = new ModUsedQ();
        internal static EcoDataQ __CLA_CVar_EcoDataQ = new EcoDataQ();
        internal static MiscQ __CLA_CVar_MiscQ = new MiscQ();
        internal static PhaseProd __CLA_CVar_PhaseProd = new PhaseProd();
        internal static CashTempQ __CLA_CVar_CashTempQ = new CashTempQ();
        internal static DateQ __CLA_CVar_DateQ = new DateQ();
        internal static poolq __CLA_CVar_poolq = new poolq();
        internal static PartQ __CLA_CVar_PartQ = new PartQ();
        internal static PartListQ __CLA_CVar_PartListQ = new PartListQ();
        internal static CorpUnitQ __CLA_CVar_CorpUnitQ = new CorpUnitQ();
        internal static ConvUnitQ __CLA_CVar_ConvUnitQ = new ConvUnitQ();
        internal static ConvertUnitQ __CLA_CVar_ConvertUnitQ = new ConvertUnitQ();
        internal static ConvQ __CLA_CVar_ConvQ = new ConvQ();
        internal static ArcQueue __CLA_CVar_ArcQueue = new ArcQueue();
        internal static TaxStatVarQ __CLA_CVar_TaxStatVarQ = new TaxStatVarQ();
        internal static TaxQ __CLA_CVar_TaxQ = new TaxQ();
        internal static TaxCaseQ __CLA_CVar_TaxCaseQ = new TaxCaseQ();
        internal static TaxPubQ __CLA_CVar_TaxPubQ = new TaxPubQ();
        internal static CashSwitchQ __CLA_CVar_CashSwitchQ = new CashSwitchQ();
        internal static CorpStaticVariableQ __CLA_CVar_CorpStaticVariableQ = new CorpStaticVariableQ();
        internal static LseProdLocalQ __CLA_CVar_LseProdLocalQ = new LseProdLocalQ();
        internal static ShrQ __CLA_CVar_ShrQ = new ShrQ();
        internal static ModelCashTemplateQ __CLA_CVar_ModelCashTemplateQ = new ModelCashTemplateQ();
        internal static IDCodeLabelQ __CLA_CVar_IDCodeLabelQ = new IDCodeLabelQ();
        internal static IDValsQ __CLA_CVar_IDValsQ = new IDValsQ();
        internal static CaseUnitQ __CLA_CVar_CaseUnitQ = new CaseUnitQ();
        internal static SchedExpQ __CLA_CVar_SchedExpQ = new SchedExpQ();
        internal static FlatProdQ __CLA_CVar_FlatProdQ = new FlatProdQ();
        internal static CorpZoneQ __CLA_CVar_CorpZoneQ = new CorpZoneQ();
        /// <summary>
        /// This is a second, separate CorpZoneQ: it has the record layout of __CLA_CVar_CorpZoneQ
        /// but not its records or its buffer, so adding to one leaves the other unchanged.
        /// </summary>
        internal static CorpZoneQ __CLA_CVar_CorpFieldQ = new CorpZoneQ();
        internal static CorpReservoirQ __CLA_CVar_CorpReservoirQ = new CorpReservoirQ();
        internal static UnitQ __CLA_CVar_UnitQ = new UnitQ();
        internal static UnitScaleQ __CLA_CVar_UnitScaleQ = new UnitScaleQ();
        internal static CaseCashTempQ __CLA_CVar_CaseCashTempQ = new CaseCashTempQ();
        internal static ScenQ __CLA_CVar_ScenQ = new ScenQ();
        internal static LinkedScenQ __CLA_CVar_LinkedScenQ = new LinkedScenQ();
        internal static CashCustIntQ __CLA_CVar_CashCustIntQ = new CashCustIntQ();
        internal static CorpStreamQ __CLA_CVar_CorpStreamQ = new CorpStreamQ();
        internal static CorpCurrQ __CLA_CVar_CorpCurrQ = new CorpCurrQ();
        internal static ProdNeedsConvQ __CLA_CVar_ProdNeedsConvQ = new ProdNeedsConvQ();
        internal static EscModQ __CLA_CVar_EscModQ = new EscModQ();
        internal static CorpDeckQ __CLA_CVar_CorpDeckQ = new CorpDeckQ();
        internal static CorpDeckSetQ __CLA_CVar_CorpDeckSetQ = new CorpDeckSetQ();
        internal static SkipCaseQ __CLA_CVar_SkipCaseQ = new SkipCaseQ();
        internal static DelCaseQ __CLA_CVar_DelCaseQ = new DelCaseQ();
        internal static InvCatQ __CLA_CVar_InvCatQ = new InvCatQ();
        internal static IntListQ __CLA_CVar_IntListQ = new IntListQ();
        internal static labq __CLA_CVar_labq = new labq();
        internal static GroupQ __CLA_CVar_GroupQ = new GroupQ();
        internal static UnLabQ __CLA_CVar_UnLabQ = new UnLabQ();
        internal static states __CLA_CVar_states = new states();
        /// <summary>
        /// Five distinct tfvars objects, indexed 0 to 4; an index of 5 or more throws
        /// IndexOutOfRangeException. Each element has its own level and rate, so setting one leaves
        /// the others at their defaults.
        /// </summary>
        internal static tfvars[] __CLA_CVar_tfvars = { new tfvars(), new tfvars(), new tfvars(), new tfvars(), new tfvars() };

        /// <summary>
        /// Each getter reads its field on every call, so if the field were set to a new queue the
        /// property would return that new queue; there is no setter. Queues without a property
        /// here, such as DateQ or poolq, are reached only through their __CLA_CVar_ field.
        /// </summary>
        internal static lsedata lsedata { get { return __CLA_CVar_lsedata; } }
        internal static ProductNameQ ProductNameQ { get { return __CLA_CVar_ProductNameQ; } }
        internal static UserErrorQ UserErrorQ { get { return __CLA_CVar_UserErrorQ; } }
        internal static PartQ PartQ { get { return __CLA_CVar_PartQ; } }
        internal static PartListQ PartListQ { get { return __CLA_CVar_PartListQ; } }
        internal static ConvUnitQ ConvUnitQ { get { return __CLA_CVar_ConvUnitQ; } }
        internal static ConvQ ConvQ { get { return __CLA_CVar_ConvQ; } }
        internal static ArcQueue ArcQueue { get { return __CLA_CVar_ArcQueue; } }
        internal static CashSwitchQ CashSwitchQ { get { return __CLA_CVar_CashSwitchQ; } }
        internal static ShrQ ShrQ { get { return __CLA_CVar_ShrQ; } }
        internal static CaseUnitQ CaseUnitQ { get { return __CLA_CVar_CaseUnitQ; } }
        internal static SchedExpQ SchedExpQ { get { return __CLA_CVar_SchedExpQ; } }
        internal static LinkedScenQ LinkedScenQ { get { return __CLA_CVar_LinkedScenQ; } }
        internal static CorpStreamQ CorpStreamQ { get { return __CLA_CVar_CorpStreamQ; } }
        internal static GroupQ GroupQ { get { return __CLA_CVar_GroupQ; } }
        internal static UnLabQ UnLabQ { get { return __CLA_CVar_UnLabQ; } }
    }
}
