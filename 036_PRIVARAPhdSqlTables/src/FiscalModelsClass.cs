namespace PRIVARA.PhdSql.Tables
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.Tables.Corp;
    using PRIVARA.PhdSql.Tables.CurrentCase;

    /// <summary>
    /// provides the database management for the Model.CashTemplate table
    /// </summary>
    public class FiscalModelsClass : phdSqlBaseTable<FiscalModelsStruc>
    {
        private static readonly FiscalModelsClass instance = new FiscalModelsClass();
        private phdBaseListCl<FiscalModelCsv> staticVarList;
        private phdBaseListCl<ModelCashFormulaStruc> formulasList;
        public phdBaseListCl<FiscalModelsStruc> returnList;
        private DataTable deleteLinkTable;
        private DataTable insertLinkTable;
        private DataTable formulaTable;
        private List<int> inUseList;
        private object lockObj;
        public SequenceGenerator seqGenerator;
        private ModelCashFormulaClass formulas;
        private CurrentUserClass currentUser = CurrentUserClass.Instance;
        private phdBaseListCl<CorpStaticVariableStruc> corpStaticVariables;
        private phdBaseListCl<MCTemplateStaticVarStruc> ModelsWithStaticVariables;

        public static FiscalModelsClass FiscalModelsClassInstance
        {
            get
            {
                return instance;
            }
        }

        public static FiscalModelsClass FiscalModelsNewInstance(
            string dalLabel)
        {
            return new FiscalModelsClass(dalLabel);
        }

        /// <summary>
        /// A property designed to support getting just a list of Models without runing
        /// the formula queries for each.
        /// </summary>
        public bool WithFormulas
        {
            get;
            set;
        }

        internal FiscalModelsClass()
        {
            setupSqlStatements();
            lockObj = new object();
            WithFormulas = true;
        }

        /// <summary>
        /// A constructor to allow setting the instance to an alternate database.
        /// </summary>
        /// <param name="dalLabel">
        /// used to look up connection string in PRIVARA.PhdSql.Tables.Constants.Constants.DalList
        /// </param>
        internal FiscalModelsClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
            WithFormulas = true;
        }

        /// <summary>
        /// This loads the entire list of Fiscal Models, and uses the template tree path to 
        /// enable the creation of the layered set. Since the tree is built from the database
        /// as it is read, the fill is done from the end (left) to the front, so that adding
        /// makes the most sense.
        /// </summary>
        public phdBaseListCl<FiscalModelsStruc> getAllFiscalModels()
        {
            bool openned = false;
            int topLevelCnt = 0;
            returnList = new phdBaseListCl<FiscalModelsStruc>();
            staticVarList = new phdBaseListCl<FiscalModelCsv>();
            formulasList = new phdBaseListCl<ModelCashFormulaStruc>();
            phdBaseListCl<FiscalModelsStruc> parentList = new phdBaseListCl<FiscalModelsStruc>();

            if (inUseList == null)
            {
                inUseList = new List<int>();
            }
            else
            {
                inUseList.Clear();
            }

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "fiscalModels.LoadAllModels";

            try
            {
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    openned = true;
                }

                PhdAdoClass.ExecuteReader();
                ReadFormulas();
                if (PhdAdoClass.NextResultSet())
                {
                    ReadStaticVariables();
                    if (PhdAdoClass.NextResultSet())
                    {
                        while (PhdAdoClass.Read())
                        {
                            inUseList.Add(PhdAdoClass.GetInt32(0));
                        }

                        if (PhdAdoClass.NextResultSet())
                        {
                            while (PhdAdoClass.Read())
                            {
                                FiscalModelsStruc addStruc = fillFiscalModels();

                                if (addStruc.ParentId <= 0)
                                {
                                    AddElement(returnList, addStruc);
                                    topLevelCnt++;
                                }
                                else
                                {
                                    parentList = null;
                                    FindByParentId(addStruc.ParentId, returnList, ref parentList);
                                    AddElement(parentList, addStruc);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception addModelEx)
            {
                throw new Exception("Unable to load Fiscal Models selection list.", addModelEx);
            }
            finally
            {
                staticVarList = null;
                formulasList = null;
                if (openned && (PhdAdoClass.State != ConnectionState.Closed))
                {
                    PhdAdoClass.closeConnection();
                }
            }

            SetParentModel(returnList);
            return returnList;
        }

        #region ParentChildCover
        /// <summary>
        /// Separated out of the main upsert function for clarity.
        /// </summary>
        private void ReadFormulas()
        {
            while (PhdAdoClass.Read())
            {
                ModelCashFormulaStruc frmStruc = new ModelCashFormulaStruc();
                frmStruc.ModelCashFormulaId = PhdAdoClass.GetInt32(0);
                frmStruc.ModelCashTemplateId = PhdAdoClass.GetInt32(1);
                frmStruc.CorpProductId = PhdAdoClass.GetInt32(2);
                frmStruc.IsDisabled = PhdAdoClass.GetBoolean(3);
                frmStruc.InterestType = PhdAdoClass.GetInt32(4);
                frmStruc.ConvertCurrency = PhdAdoClass.GetBoolean(5);
                frmStruc.SumAcrossCases = PhdAdoClass.GetBoolean(6);
                frmStruc.AnnualSum = PhdAdoClass.GetBoolean(7);
                frmStruc.ReportProduct = PhdAdoClass.GetInt32(8);
                frmStruc.ReportStream = PhdAdoClass.GetInt32(9);
                frmStruc.ProdcutLabel = PhdAdoClass.GetString(10).Trim();
                frmStruc.Description = PhdAdoClass.GetString(11).Trim();
                frmStruc.XMLForm = PhdAdoClass.GetString(12).Trim();
                frmStruc.AffectEcl = PhdAdoClass.GetBoolean(13);
                this.formulasList.Add(frmStruc);
            }
        }

        /// <summary>
        /// Separated out of the update functions for clarity.
        /// </summary>
        private void ReadStaticVariables()
        {
            while (PhdAdoClass.Read())
            {
                FiscalModelCsv csvStruc = new FiscalModelCsv();
                csvStruc.modelCashTemplateId = PhdAdoClass.GetInt32(0);
                csvStruc.staticVariabelId = PhdAdoClass.GetInt32(1);
                csvStruc.staticVarLabel = PhdAdoClass.GetString(2).Trim();
                csvStruc.typeOf = (StaticVarTypeEnum)PhdAdoClass.GetByte(3);
                csvStruc.IsCashFormula = PhdAdoClass.GetBoolean(4);
                csvStruc.CanOverride = PhdAdoClass.GetBoolean(5);
                this.staticVarList.Add(csvStruc);
            }
        }

        /// <summary>
        /// Loads all the formulas for a single model
        /// </summary>
        /// <param name="fm"></param>
        private void loadFromulas(FiscalModelsStruc fm)
        {
            ModelCashFormulaStruc frmStruc = new ModelCashFormulaStruc();
            CompareFmFormula fmcf = new CompareFmFormula();
            fm.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();

            frmStruc.ModelCashTemplateId = fm.ModelCashTemplateId;
            int ndx = formulasList.BinarySearch(frmStruc, fmcf);

            if (ndx >= 0)
            {
                while (fm.ModelCashTemplateId == formulasList[ndx].ModelCashTemplateId)
                {
                    ndx--;
                    if (ndx <= 0)
                    {
                        ndx = 0;
                        break;
                    }
                }

                if (fm.ModelCashTemplateId != formulasList[ndx].ModelCashTemplateId)
                {
                    ndx++;
                }

                while (fm.ModelCashTemplateId == formulasList[ndx].ModelCashTemplateId)
                {
                    frmStruc = copyFormulaStruc(ndx);
                    fm.FormulaList.Add(frmStruc);
                    ndx++;

                    if (ndx >= formulasList.Count)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the str from the List to a working formula Struc.
        /// </summary>
        /// <param name="ndx"></param>
        /// <returns></returns>
        private ModelCashFormulaStruc copyFormulaStruc(int ndx)
        {
            ModelCashFormulaStruc frmStruc = new ModelCashFormulaStruc();
            frmStruc.ModelCashFormulaId = formulasList[ndx].ModelCashFormulaId;
            frmStruc.ModelCashTemplateId = formulasList[ndx].ModelCashTemplateId;
            frmStruc.AffectEcl = formulasList[ndx].AffectEcl;
            frmStruc.AnnualSum = formulasList[ndx].AnnualSum;
            frmStruc.BinForm = null;
            frmStruc.ConvertCurrency = formulasList[ndx].ConvertCurrency;
            frmStruc.CorpProductId = formulasList[ndx].CorpProductId;
            frmStruc.Description = formulasList[ndx].Description;
            frmStruc.Formula = formulasList[ndx].Formula;
            frmStruc.InterestType = formulasList[ndx].InterestType;
            frmStruc.IsDisabled = formulasList[ndx].IsDisabled;
            frmStruc.Label = formulasList[ndx].ProdcutLabel;
            frmStruc.ProdcutLabel = formulasList[ndx].ProdcutLabel;
            frmStruc.ReportProduct = formulasList[ndx].ReportProduct;
            frmStruc.ReportStream = formulasList[ndx].ReportStream;
            frmStruc.SumAcrossCases = formulasList[ndx].SumAcrossCases;
            frmStruc.XMLForm = formulasList[ndx].XMLForm;

            return frmStruc;
        }

        /// <summary>
        /// Fills in the Model Deck portion of the structure.
        /// </summary>
        /// <param name="csv"></param>
        private void FillModelDeckStruc(ref StaticVarDeckStruc csv, int modelDeckRead)
        {
            csv.ModelDeck.ModelDeckId = modelDeckRead;
            csv.ModelDeck.Label = PhdAdoClass.GetString(fmStaticVarConst.ma_LabelPos).Trim();
            csv.ModelDeck.Action = (Deck_ActionsEnum)PhdAdoClass.GetInt32(fmStaticVarConst.md_ActionPos);
            csv.ModelDeck.CapValue = PhdAdoClass.GetDouble(fmStaticVarConst.md_CapValuePos);
            csv.ModelDeck.DoNotApplyCap = PhdAdoClass.GetBoolean(fmStaticVarConst.md_DoNotApplyCapPos);
            csv.ModelDeck.LinkDateId = PhdAdoClass.GetInt32(fmStaticVarConst.md_LinkDateIdPos);
            csv.ModelDeck.StartDate = new CorpLinkDateStruc();
            csv.ModelDeck.StartDate.LinkDateId = PhdAdoClass.GetInt32(fmStaticVarConst.ld_LinkDateIdPos);
            csv.ModelDeck.StartDate.CaseCaseId = PhdAdoClass.GetInt32(fmStaticVarConst.ld_CaseCaseIdPos);
            csv.ModelDeck.StartDate.LinkDate = PhdAdoClass.GetDateTime(fmStaticVarConst.ld_LinkDatePos);
            csv.ModelDeck.StartDate.LinkType = (Link_DatesEnum)PhdAdoClass.GetInt32(fmStaticVarConst.ld_LinkTypePos);
            csv.ModelDeck.StartDate.ProductId = PhdAdoClass.GetInt32(fmStaticVarConst.ld_ProductIdPos);
            csv.ModelDeck.StartDate.ProductLabel = PhdAdoClass.GetString(fmStaticVarConst.cp_LabelPos);
            csv.ModelDeck.StartDate.LinkSegment = PhdAdoClass.GetInt32(fmStaticVarConst.ld_LinkSegmentPos);
            csv.ModelDeck.StartDate.CumVal = PhdAdoClass.GetDouble(fmStaticVarConst.ld_CumValPos);
            csv.ModelDeck.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
        }

        /// <summary>
        /// Fills in one segment structure.
        /// </summary>
        /// <returns></returns>
        private ModelDeckSegmentEditorStruc fillSegmentStruc()
        {
            ModelDeckSegmentEditorStruc inStruc = new ModelDeckSegmentEditorStruc();
            inStruc.ModelDeckSegmentId = PhdAdoClass.GetInt32(fmStaticVarConst.mds_ModelDeckSegmentIdPos);
            inStruc.Sequence = PhdAdoClass.GetInt32(fmStaticVarConst.mds_SequencePos);
            inStruc.Length = PhdAdoClass.GetInt32(fmStaticVarConst.mds_LengthPos);
            inStruc.SegmentValue = PhdAdoClass.GetDouble(fmStaticVarConst.mds_SegmentValuePos);

            return inStruc;
        }

        /// <summary>
        /// Returns a filled (top part) Static Variable Deck Structure.
        /// </summary>
        /// <returns></returns>
        private StaticVarDeckStruc fillCsvStruct()
        {
            StaticVarDeckStruc csv = new StaticVarDeckStruc();
            csv.CorpStaticVariable = new CorpStaticVariableStruc();
            csv.ModelDeck = new ModelDeckEditorStruc();

            csv.CorpStaticVariable.CorpStaticVariableId = PhdAdoClass.GetInt32(fmStaticVarConst.csv_CorpStaticVariableIdPos);
            csv.CorpStaticVariable.Label = PhdAdoClass.GetString(fmStaticVarConst.csv_LabelPos).Trim();
            csv.CorpStaticVariable.TypeOf = (StaticVarTypeEnum)PhdAdoClass.GetByte(fmStaticVarConst.csv_TypeOfPos);
            csv.CorpStaticVariable.IsCashFormula = PhdAdoClass.GetBoolean(fmStaticVarConst.csv_IsCashFormulaPos);
            csv.CorpStaticVariable.CanOverride = PhdAdoClass.GetBoolean(fmStaticVarConst.csv_IsCashFormulaPos + 1);
            return csv;
        }

        /// <summary>
        /// Returns a filled (top part) Static Variable Deck Structure.
        /// </summary>
        /// <returns></returns>
        private StaticVarDeckStruc fillCsvStructA(int ndx)
        {
            StaticVarDeckStruc csv = new StaticVarDeckStruc();
            csv.CorpStaticVariable = new CorpStaticVariableStruc();
            csv.ModelDeck = new ModelDeckEditorStruc();

            csv.CorpStaticVariable.CorpStaticVariableId = this.staticVarList[ndx].staticVariabelId;
            csv.CorpStaticVariable.Label = this.staticVarList[ndx].staticVarLabel;
            csv.CorpStaticVariable.TypeOf = this.staticVarList[ndx].typeOf;
            csv.CorpStaticVariable.IsCashFormula = this.staticVarList[ndx].IsCashFormula;
            return csv;
        }

        /// <summary>
        /// Reads and loads up a list of Fiscal MOdels that use static variables into an 
        /// object list - this is where this List of Lists of Lists is pulled together and
        /// the final filling is done.
        /// </summary>
        /// <returns></returns>
        public phdBaseListCl<MCTemplateStaticVarStruc> getAllStaticVariables()
        {
            bool openned = false;
            int readMctId;
            int currentMctId = 0;
            int readCsvId;
            int currentCsvId = 0;
            int readModelDeck;
            int currentModelDeck = 0;
            phdBaseListCl<MCTemplateStaticVarStruc> wrkList = new phdBaseListCl<MCTemplateStaticVarStruc>();
            MCTemplateStaticVarStruc newMCT = null;
            StaticVarDeckStruc csvStruct = null;

            if (ModelsWithStaticVariables == null)
            {
                ModelsWithStaticVariables = new phdBaseListCl<MCTemplateStaticVarStruc>();
            }
            else
            {
                ModelsWithStaticVariables.Clear();
            }

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "fiscalModels.LoadAllModelsWthStaticVar";

            try
            {
                openned = base.OpenConn(false);
                PhdAdoClass.ExecuteReader();
                fmStaticVarConst.PrimeOrdinalsWithStaticVars(PhdAdoClass);

                while (PhdAdoClass.Read())
                {
                    readMctId = PhdAdoClass.GetInt32(fmStaticVarConst.ModelCashTemplateIdPos);

                    if (readMctId != currentMctId)
                    {
                        newMCT = new MCTemplateStaticVarStruc();
                        newMCT.ModelCashTemplate = new ModelCashTemplateStruc();
                        newMCT.StaticVariableList = new phdBaseListCl<StaticVarDeckStruc>();

                        newMCT.ModelCashTemplate.ModelCashTemplateId = readMctId;
                        newMCT.ModelCashTemplate.parentId = PhdAdoClass.GetInt32(fmStaticVarConst.mt_ParentIdPos);
                        newMCT.ModelCashTemplate.Label = PhdAdoClass.GetString(fmStaticVarConst.mt_LabelPos).Trim();
                        newMCT.ModelCashTemplate.Notes = PhdAdoClass.GetString(fmStaticVarConst.mt_NotesPos).Trim();
                        newMCT.ModelCashTemplate.Abbr = string.Empty;
                        newMCT.ModelCashTemplate.DoNotDelete = PhdAdoClass.GetBoolean(fmStaticVarConst.mt_DoNotDeletePos);
                        newMCT.ModelCashTemplate.TreePath = PhdAdoClass.GetString(fmStaticVarConst.treePathPos).Trim();

                        ModelsWithStaticVariables.Add(newMCT);
                        currentMctId = readMctId;
                    }

                    readCsvId = PhdAdoClass.GetInt32(fmStaticVarConst.csv_CorpStaticVariableIdPos);

                    if (readCsvId != currentCsvId)
                    {
                        csvStruct = fillCsvStruct();
                        if (csvStruct.CorpStaticVariable.CorpStaticVariableId > 0)
                        {
                            newMCT.StaticVariableList.Add(csvStruct);
                            currentCsvId = readCsvId;
                        }
                    }

                    readModelDeck = PhdAdoClass.GetInt32(fmStaticVarConst.md_ModelDeckIdPos);

                    if ((readModelDeck != currentModelDeck) && (readModelDeck > 0))
                    {
                        FillModelDeckStruc(ref csvStruct, readModelDeck);
                        currentModelDeck = readModelDeck;
                    }

                    ModelDeckSegmentEditorStruc segmentStruct = fillSegmentStruc();

                    if (segmentStruct.ModelDeckSegmentId > 0)
                    {
                        csvStruct.ModelDeck.Segments.Add(segmentStruct);
                    }
                }
            }
            catch (Exception getModelsEx)
            {
                throw new Exception("Unable to read Models with Static Variables.", getModelsEx);
            }
            finally
            {
                base.CloseConn(openned, false);
            }

            return ModelsWithStaticVariables;
        }

        /// <summary>
        /// Returns a filled structure of static variables for a single model.
        /// </summary>
        /// <param name="inStruc"></param>
        /// <returns></returns>
        public phdBaseListCl<MCTemplateStaticVarStruc> getStaticVarsByModel(FiscalModelsStruc inStruc)
        {
            bool openned = false;
            phdBaseListCl<MCTemplateStaticVarStruc> returnList = new phdBaseListCl<MCTemplateStaticVarStruc>();
            int readMctId;
            int currentMctId = 0;
            int readCsvId;
            int currentCsvId = 0;
            int readModelDeck;
            int currentModelDeck = 0;
            phdBaseListCl<MCTemplateStaticVarStruc> wrkList = new phdBaseListCl<MCTemplateStaticVarStruc>();
            MCTemplateStaticVarStruc newMCT = null;
            StaticVarDeckStruc csvStruct = null;

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inMctId", inStruc.ModelCashTemplateId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "fiscalModels.readStaticVarByModel";

            try
            {
                openned = base.OpenConn(false);
                PhdAdoClass.ExecuteReader();
                fmStaticVarConst.PrimeOrdinalsWithStaticVars(PhdAdoClass);

                while (PhdAdoClass.Read())
                {
                    readMctId = PhdAdoClass.GetInt32(fmStaticVarConst.ModelCashTemplateIdPos);

                    if (readMctId != currentMctId)
                    {
                        newMCT = new MCTemplateStaticVarStruc();
                        newMCT.ModelCashTemplate = new ModelCashTemplateStruc();
                        newMCT.StaticVariableList = new phdBaseListCl<StaticVarDeckStruc>();

                        newMCT.ModelCashTemplate.ModelCashTemplateId = readMctId;
                        newMCT.ModelCashTemplate.parentId = PhdAdoClass.GetInt32(fmStaticVarConst.mt_ParentIdPos);
                        newMCT.ModelCashTemplate.Label = PhdAdoClass.GetString(fmStaticVarConst.mt_LabelPos).Trim();
                        newMCT.ModelCashTemplate.Notes = PhdAdoClass.GetString(fmStaticVarConst.mt_NotesPos).Trim();
                        newMCT.ModelCashTemplate.Abbr = string.Empty;
                        newMCT.ModelCashTemplate.DoNotDelete = PhdAdoClass.GetBoolean(fmStaticVarConst.mt_DoNotDeletePos);
                        newMCT.ModelCashTemplate.TreePath = PhdAdoClass.GetString(fmStaticVarConst.treePathPos).Trim();

                        returnList.Add(newMCT);
                        currentMctId = readMctId;
                    }

                    readCsvId = PhdAdoClass.GetInt32(fmStaticVarConst.csv_CorpStaticVariableIdPos);

                    if (readCsvId != currentCsvId)
                    {
                        csvStruct = fillCsvStruct();
                        if (csvStruct.CorpStaticVariable.CorpStaticVariableId > 0)
                        {
                            newMCT.StaticVariableList.Add(csvStruct);
                            currentCsvId = readCsvId;
                        }
                    }

                    readModelDeck = PhdAdoClass.GetInt32(fmStaticVarConst.md_ModelDeckIdPos);

                    if ((readModelDeck != currentModelDeck) && (readModelDeck > 0))
                    {
                        FillModelDeckStruc(ref csvStruct, readModelDeck);
                        currentModelDeck = readModelDeck;
                    }

                    ModelDeckSegmentEditorStruc segmentStruct = fillSegmentStruc();

                    if (segmentStruct.ModelDeckSegmentId > 0)
                    {
                        csvStruct.ModelDeck.Segments.Add(segmentStruct);
                    }
                }
            }
            catch (Exception getModelsEx)
            {
                throw new Exception("Unable to read the requested model's Static Variables.", getModelsEx);
            }
            finally
            {
                base.CloseConn(openned, false);
            }

            return returnList;
        }

        /// <summary>
        /// Updates static variables.
        /// </summary>
        /// <param name="staticVarList"></param>
        public void setStaticVarByModel(phdBaseListCl<MCTemplateStaticVarStruc> staticVarList)
        {
            bool openned = false;
            MCTStaticVariablesClass mctsvClass = MCTStaticVariablesClass.MCTStaticVariablesClassInstance;

            openned = base.OpenConn(true);       // this is an update from the fios mod editor
            try
            {
                for (int ndx = 0; ndx < staticVarList.Count; ndx++)
                {
                    mctsvClass.setById(staticVarList[ndx]);
                }
            }
            catch (Exception mctSaveEx)
            {
                PhdAdoClass.TransactionError = true;
                throw new Exception("Update of static variables failed.", mctSaveEx);
            }
            finally
            {
                base.CloseConn(openned, true);
            }

            return;
        }

        #endregion

        /// <summary>
        /// Recursive function to find the insertion point for a child 
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="readList"></param>
        /// <param name="retList"></param>
        /// <returns></returns>
        private void FindByParentId(int parentId, phdBaseListCl<FiscalModelsStruc> readList, ref phdBaseListCl<FiscalModelsStruc> retList)
        {
            if (retList == null)
            {
                for (int ndx = 0; ndx < readList.Count; ndx++)
                {
                    if (readList[ndx].ModelCashTemplateId == parentId)
                    {
                        retList = readList[ndx].childModels;
                        return;
                    }
                    if (retList == null)
                    {
                        FindByParentId(parentId, readList[ndx].childModels, ref retList);
                    }
                }
            }
        }

        /// <summary>
        /// used after the list has been filled, to assign and parent/child relationships
        /// </summary>
        /// <param name="currentList"></param>
        private void SetParentModel(phdBaseListCl<FiscalModelsStruc> currentList)
        {
            FiscalModelsStruc temp;

            for (int ndx = 0; ndx < currentList.Count; ndx++)
            {
                temp = currentList[ndx];
                if (temp.ParentId <= 0)
                {
                    currentList[ndx].parentModel = null;
                }

                SetParentModel(currentList[ndx].childModels, temp);
            }
        }

        /// <summary>
        /// Recursive loop to set up the structural relationship for the Fiscal Model list.
        /// </summary>
        /// <param name="currentList"></param>
        /// <param name="pStruc"></param>
        private void SetParentModel(phdBaseListCl<FiscalModelsStruc> currentList, FiscalModelsStruc pStruc)
        {
            FiscalModelsStruc temp;

            for (int ndx = 0; ndx < currentList.Count; ndx++)
            {
                temp = currentList[ndx];
                SetParentModel(currentList[ndx].childModels, temp);
                currentList[ndx].parentModel = pStruc;
            }
        }

        /// <summary>
        /// Adds an element so the tree is built in the proper order.
        /// </summary>
        /// <param name="currentList"></param>
        /// <param name="addStruc"></param>
        /// <returns>
        /// Return the position of the added element
        /// </returns>
        private int AddElement(phdBaseListCl<FiscalModelsStruc> currentList, FiscalModelsStruc addStruc)
        {
            CurrentCaseClass ccClass = CurrentCaseClass.CurrentCaseClassInstance;
            MM_CaseCashTemplateStruc tlStruc = new MM_CaseCashTemplateStruc();

            tlStruc.TreePath = addStruc.TreePath;
            int ndx = ccClass.CaseTemplateLinks.BinarySearch(tlStruc);
            if (ndx >= 0)
            {
                if (addStruc.ModelCashTemplateId == ccClass.CaseTemplateLinks[ndx].EndId)
                {
                    addStruc.LinkedStatus = FiscalModelsLinkEnum.Linked;
                }
                else
                {
                    addStruc.LinkedStatus = FiscalModelsLinkEnum.Referenced;
                }
            }
            else
            {
                addStruc.LinkedStatus = FiscalModelsLinkEnum.NotUsed;
            }

            currentList.AddFromRead(addStruc);
            return currentList.Count - 1;
        }

        public phdBaseListCl<CorpStaticVariableStruc> CorpStaticVariables(int modelCashTemplateId)
        {
            this.corpStaticVariables = null;
            return corpStaticVariables;
        }

        /// <summary>
        /// Returns a list of all Model templates
        /// </summary>
        /// <returns></returns>
        public override phdBaseListCl<FiscalModelsStruc> getAll()
        {
            bool gAopnned = false;

            PrepRead();
            Clear();

            try
            {
                gAopnned = base.OpenConn(false);
                ReadRows();
            }
            catch (Exception gAex)
            {
                throw new Exception("Unable to read the Model.CashTemplate table.", gAex);
            }
            finally
            {
                base.CloseConn(gAopnned);
            }
            return this.workList;
        }

        // currently the same as getAll without loading the formulas. We'll see how it evolves.
        public phdBaseListCl<FiscalModelsStruc> getAllForDepr()
        {
            phdBaseListCl<FiscalModelsStruc> retList;
            bool gAopnned = false;

            PrepReadForDepr();

            try
            {
                gAopnned = base.OpenConn(false);
                bool temp = WithFormulas;
                WithFormulas = false;
                retList = ReadRowsRo();
                WithFormulas = temp;
            }
            catch (Exception gAex)
            {
                throw new Exception("Unable to read the Model.CashTemplate table.", gAex);
            }
            finally
            {
                base.CloseConn(gAopnned);
            }
            return retList;
        }


        /// <summary>
        /// Returns a single template count by Id
        /// </summary>
        /// <param name="inId"></param>
        /// <returns></returns>
        public FiscalModelsStruc GetSingleById(int id)
        {
            bool gI_opened = false;

            PrepRead(id);
            Clear();

            try
            {
                gI_opened = base.OpenConn(false);
                ReadRows();
            }
            catch (Exception gIex)
            {
                throw new Exception("Unable to read the Model.CashTemplate table.", gIex);
            }
            finally
            {
                base.CloseConn(gI_opened);
            }

            return workStruct;
        }

        /// <summary>
        /// Returns a single Template count by label
        /// </summary>
        /// <param name="inTemplateCount"></param>
        /// <returns></returns>
        public FiscalModelsStruc getByLabel(string inLabel, int parentId)
        {
            bool gL_openned = false;
            FiscalModelsStruc retStruc = new FiscalModelsStruc();
            PrepRead(inLabel, parentId);

            try
            {
                gL_openned = base.OpenConn(false);
                PhdAdoClass.ExecuteReader();
                while (PhdAdoClass.Read())
                {
                    retStruc.ModelCashTemplateId = PhdAdoClass.GetInt32(0);
                    retStruc.Label = PhdAdoClass.GetString(1).Trim();
                    retStruc.ParentId = PhdAdoClass.GetInt32(2);
                    retStruc.NodeLevel = PhdAdoClass.GetInt16(3);
                    retStruc.DoNotDelete = PhdAdoClass.GetBoolean(4);
                    retStruc.Notes = PhdAdoClass.GetString(5).Trim();
                    retStruc.TreePath = PhdAdoClass.GetString(6).Trim();
                    retStruc.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
                }
            }
            catch (Exception gLex)
            {
                throw new Exception("Unable to read the Fiscal Models table.", gLex);
            }
            finally
            {
                base.CloseConn(gL_openned);
            }

            return retStruc;
        }

        /// <summary>
        /// Overloads to make the whole structure usable
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public FiscalModelsStruc getByLabel(FiscalModelsStruc struc)
        {
            FiscalModelsStruc retStruc = new FiscalModelsStruc();

            return getByLabel(struc.Label, struc.ParentId);
        }

        /// <summary>
        /// Iterates through the table of fiscal templates and performs Insert, Update or Delete based
        /// on the status of the current record.
        /// </summary>
        public override void setAll()
        {
            ModelCashFormulaClass Mcf_class = ModelCashFormulaClass.ModelCashFormulaClassInstance;
            FiscalModelsStruc struc = new FiscalModelsStruc();
            int counter;
            bool tFopenned = false;
            string upsertStatement = base.PhdSqlCode.BuildUpsertStatment("ModelCashTemplate", "dbo", "mct");

            lock (lockObj)
            {
                try
                {
                    tFopenned = base.OpenConn(true);
                    // Deleting happens first to avoid errors with name changes
                    // and deletes
                    for (counter = 0; counter < this.workList.DeletedList.Count; counter++)
                    {
                        struc = this.workList.DeletedList[counter];
                        DeleteTemplate(ref struc);
                    }

                    for (counter = 0; counter < workList.Count; counter++)
                    {
                        struc = this.workList[counter];
                        switch (struc.Status)
                        {
                            case RecordStatus.Insert:
                                struc.ModelCashTemplateId = UpsertTable(ref struc, PhdAdoClass, upsertStatement);
                                this.workList[counter] = struc;
                                if (struc.FormulaList != null)
                                {
                                    for (int child = 0; child < this.workList[counter].FormulaList.Count; child++)
                                    {
                                        this.workList[counter].FormulaList[child].ModelCashTemplateId = struc.ModelCashTemplateId;
                                    }

                                    Mcf_class.setAll(workList[counter].FormulaList, PhdAdoClass);
                                }

                                break;

                            case RecordStatus.Change:
                                UpsertTable(ref struc, PhdAdoClass, upsertStatement);
                                this.workList[counter] = struc;
                                if (struc.FormulaList != null)
                                {
                                    Mcf_class.setAll(workList[counter].FormulaList, PhdAdoClass);
                                }

                                break;

                            case RecordStatus.Delete:

                                DeleteTemplate(ref struc);
                                break;

                            default:
                                if (this.workList[counter].FormulaList != null)
                                {
                                    Mcf_class.setAll(workList[counter].FormulaList, PhdAdoClass);
                                }
                                break;
                        }
                    }
                }
                catch (Exception fiscalExec)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception("Update of Model Cash Templates Failed.", fiscalExec);
                }
                finally
                {
                    base.CloseConn(tFopenned, true);
                }
            }
        }

        /// <summary>
        /// This runs through the Fiscal Models tree and checks for changes, which 'should'
        /// bnbe only for new IDs and links. It constructs two mini tables - one to delete the 
        /// no longer linked IDs and one to add in the IDs that are now included. It tehn calls the 
        /// mass link stored procedure that executes the merges.
        /// 
        /// modifiled to handle issues with Font App Tier.
        /// </summary>
        /// <param name="phdAdo"></param>
        /// <param name="clearPrimary"></param>
        /// <returns></returns>
        public bool SetCaseLinksFromTree(IPhdAdo ado, bool clearPrimary, CaseOverStaticVarClass overrides, int fiscalModelsHasDataId)
        {
            // Link merges ----------------------------------- this stage actually writes the links

            if (clearPrimary)
            {
                clearPrimaryQualifier();
                return true;
            }

            if (overrides.copyFromSb)
            {
                clearPrimaryQualifier();
            }

            if ((returnList == null) || (returnList.Count <= 0))
            {
                return false;
            }

            insertLinkTable.Rows.Clear();
            deleteLinkTable.Rows.Clear();

            deleteTemplateLinks(returnList, ado);
            insertTemplateLinks(returnList, ado);
            bool retCode = ExecuteLinks(ado, "FiscalModels.updateCaseLinks");

            // added here for static var overrride actions
            overrides.rfCompleted = false;
            if (fiscalModelsHasDataId != CurrentUserClass.Instance.FiscalModelsQualifierId)
            {
                overrides.rfCompleted = true;
            }

            return retCode;
        }

        /// <summary>
        /// Turns off the current primary fiscal models qualifier when sending up - since it's common to all cases.
        /// </summary>
        private void clearPrimaryQualifier()
        {
            bool opened = false;
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            PhdAdoClass.AddInputParameter<int>("inCaseId", CurrentUserClass.Instance.CurrentCaseId);
            PhdAdoClass.AddInputParameter<int>("inQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "qualifierSb.clearFiscalModels";
            if (PhdAdoClass.State != ConnectionState.Open) {
                PhdAdoClass.openConnection();
                opened = true;
            }
            PhdAdoClass.ExecuteNonQuery();
            PhdAdoClass.CloseReader();
            if (opened == true) {
                PhdAdoClass.closeConnection();
            }

        }

        /// <summary>
        /// Walks the tree looking for nodes that have been Un-checked, then adds them to 
        /// the table of links that need to be removed from the current case. The now 
        /// un-checked node also needs to be added to the deleted list, since it is of type
        /// isFetched and would otherwise be skipped by the later work (the compare for the 
        /// deleted list is based on the ID and that copy was checked listed).
        /// </summary>
        /// <param name="fiscalModelsStruc"></param>
        /// <param name="workTable"></param>
        private void deleteTemplateLinks(phdBaseListCl<FiscalModelsStruc> modelsList, IPhdAdo ado)
        {
            int currentProject = currentUser.ProjectId;
            int currenScenarioId = currentUser.ScenarioId;
            int currenCaseId = currentUser.CurrentCaseId;
            ProcessDeletes(modelsList.DeletedList, currentProject, currenScenarioId, currenCaseId);
        }

        /// <summary>
        /// Steps through the entire tree and adds any modelTemplate that was checked to the 
        /// list of links to add. A check for duplicates is needed, since there are possible
        /// paths that the tree does not currently show.
        /// </summary>
        /// <param name="modelsList"></param>
        /// <param name="workTable"></param>
        private void insertTemplateLinks(phdBaseListCl<FiscalModelsStruc> modelsList, IPhdAdo ado)
        {
            int currentProject = currentUser.ProjectId;
            int currenScenarioId = currentUser.ScenarioId;
            int currenCaseId = currentUser.CurrentCaseId;
            ProcessInserts(modelsList, currentProject, currenScenarioId, currenCaseId);           
        }

        /// <summary>
        /// steps through the ordinary tree list and adds any elements that are currently
        /// checked to the links table.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="projId"></param>
        /// <param name="scenarioId"></param>
        /// <param name="caseId"></param>
        private void ProcessInserts(phdBaseListCl<FiscalModelsStruc> list, int projId, int scenarioId, int caseId)
        {
            if (list == null)
            {
                return;
            }
            for (int index = 0; index < list.Count; index++)
            {
                FiscalModelsStruc struc = list[index];

                if ((struc.LinkedStatus == FiscalModelsLinkEnum.Linked))
                {
                    AddLinkRow(list[index].ModelCashTemplateId, projId, currentUser.FiscalModelsQualifierId, caseId, insertLinkTable);
                }

                ProcessInserts(struc.childModels, projId, scenarioId, caseId);
            }
        }

        /// <summary>
        /// steps through the deleted table and adds any elements into the links table - but
        /// only those that are no longer linked, fetched ones included.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="projId"></param>
        /// <param name="scenarioId"></param>
        /// <param name="caseId"></param>
        private void ProcessDeletes(List<FiscalModelsStruc> list, int projId, int scenarioId, int caseId)
        {
            if (list == null)
            {
                return;
            }

            for (int index = 0; index < list.Count; index++)
            {
                FiscalModelsStruc struc = list[index];

                if (struc.LinkedStatus == FiscalModelsLinkEnum.NotUsed)
                {
                    AddLinkRow(list[index].ModelCashTemplateId, projId, currentUser.FiscalModelsQualifierId, caseId, deleteLinkTable);
                }

                ProcessDeletes(struc.childModels, projId, scenarioId, caseId);
            }
        }

        /// <summary>
        /// Assumes it is a new row that need to be added.
        /// </summary>
        /// <param name="projId"></param>
        /// <param name="scenarioId"></param>
        /// <param name="caseId"></param>
        /// <param name="dt"></param>
        private void AddLinkRow(int modelCashTemplateId, int projId, int scenarioId, int caseId, DataTable dt)
        {
            int wrkRec = dt.Select("ModelCashTemplateId = " + modelCashTemplateId.ToString()).Length;

            if (wrkRec > 0)
            {
                return;
            }

            DataRow row = dt.NewRow();
            row[0] = projId;
            row[1] = scenarioId;
            row[2] = caseId;
            row[3] = modelCashTemplateId;
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Fills the delete link table with the models that are linked as primary.
        /// </summary>
        /// <param name="modelsList"></param>
        private void FillLinkTable(List<FiscalModelsStruc> modelsList)
        {
            deleteLinkTable.Rows.Clear();
            FiscalModelsStruc struc;
            DataRow row;
            int currentProject = currentUser.ProjectId;
            int currenScenarioId = currentUser.ScenarioId;
            int currenCaseId = currentUser.CurrentCaseId;

            for (int relsNdx = 0; relsNdx < modelsList.Count; relsNdx++)
            {
                struc = modelsList[relsNdx];

                if (struc.LinkedStatus == FiscalModelsLinkEnum.Linked)
                {
                    row = deleteLinkTable.NewRow();
                    row[0] = currentProject;
                    row[1] = struc.QualifierId;
                    row[2] = currenCaseId;
                    row[3] = struc.ModelCashTemplateId;
                    deleteLinkTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Runs the mass link updater stored procedure.
        /// </summary>
        /// <param name="ado"></param>
        /// <param name="spName"></param>
        private bool ExecuteLinks(IPhdAdo ado, string spName)
        {
            bool retBool = true;

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", CurrentUserClass.Instance.CurrentCaseId);
            ado.AddInputParameter<int>("inQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
            ado.AddTableParameterByType("@inDeleteTable", "FiscalModels.CaseTemplateLinksType", deleteLinkTable);
            ado.AddTableParameterByType("@inInsertTable", "FiscalModels.CaseTemplateLinksType", insertLinkTable);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spName;

            try
            {
                ado.ExecuteNonQuery();
                ado.CloseReader();
            }
            catch (Exception flsAex)
            {
                retBool = false;
                throw new Exception("Unable to Update the Fiscal Models Case Links.", flsAex);
            }
            return retBool;
        }

        /// <summary>
        /// Saves the formulas of the given model.
        /// </summary>
        /// <param name="struc"></param>
        private void SaveFormulas(FiscalModelsStruc struc)
        {

            // Save any, or all if they are changed.
            if (this.formulas == null)
            {
                this.formulas = ModelCashFormulaClass.ModelCashFormulaClassInstance;
            }

            if ((struc.FormulaList == null) || (struc.FormulaList.Count <= 0))
            {
                return;
            }

            this.formulas.setAll(struc.FormulaList, PhdAdoClass);

        }

        private void AddTableRow(FiscalModelsStruc struc)
        {
            SaveFormulas(struc);

            DataRow row = PhdAdoClass.WorkTable.NewRow();
            row[0] = struc.ModelCashTemplateId;
            row[1] = struc.ParentId;
            row[2] = 0;
            row[3] = struc.Label;
            row[4] = "";
            row[5] = 0;
            row[6] = struc.DoNotDelete;
            row[7] = struc.Notes;
            if (struc.ModelCashTemplateId <= 0)
            {
                row[8] = (int)RecordStatus.Insert;
            }
            else
            {
                row[8] = (int)struc.Status;
            }

            PhdAdoClass.WorkTable.Rows.Add(row);
        }

        private void ProcessChildModelsA(phdBaseListCl<FiscalModelsStruc> list)
        {
            for (int ndx = 0; ndx < list.Count; ndx++)
            {
                FiscalModelsStruc struc = list[ndx];
                AddTableRow(struc);
                ProcessChildModelsA(list[ndx].childModels);
            }

            return;
        }

        /// <summary>
        /// Sets up the Table Valued Parameter for FiscalModels::upsert_modelAndFormulas for 
        /// the Model and all its associated formulas. 
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        public override FiscalModelsStruc setById(FiscalModelsStruc struc)
        {
            ModelCashFormulaClass mcfClass = ModelCashFormulaClass.ModelCashFormulaClassInstance;
            int counter;
            bool sIopened = false;

            MakeFromulaTable();

            // Currently the formulas are in a single table (formulaTable)
            AddFormulaRows(struc);

            // This is prepared for a single model, which shoudl be the only strcuture at this level
            AddModelRow(struc);

            lock (lockObj)
            {
                try
                {  
                    sIopened = base.OpenConn(true);
                    if (struc.Status == RecordStatus.Delete)
                    {
                        DeleteTemplate(ref struc);
                    }
                    else
                    {
                        DeleteFormulas(struc);
                        PhdAdoClass.clearParameters();
                        PhdAdoClass.AddInputParameter<int>("inModelCashTemplateId", struc.ModelCashTemplateId);
                        PhdAdoClass.AddTableParameterByType("@inTable", "Model.CashTemplateType", PhdAdoClass.WorkTable);
                        PhdAdoClass.AddTableParameterByType("@inFormulas", "FiscalModels.ModelCashFormulaType", formulaTable);
                        PhdAdoClass.AddOutputParameter<int>("outAutoId");

                        counter = PhdAdoClass.ExecuteNonQueryOut("FiscalModels.upsert_modelAndFormulas", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);

                        if (counter > 0)
                        {
                            struc.ModelCashTemplateId = counter;
                            struc.Status = RecordStatus.Clean;
                            // Add to the existing workList Model formula list
                            struc.FormulaList.Clear();
                            ReloadFormulas(struc);
                            PhdAdoClass.CloseReader();
                        }
                    }
                }
                catch (Exception mctExc)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(mctExc.Message);
                }
                finally
                {
                    base.CloseConn(sIopened, true);
                }
            }

            return struc;
        }


        /// <summary>
        /// handles saving changes to a static variable from the FISiOS editor
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public StaticVarDeckStruc setById(StaticVarDeckStruc struc)
        {
            bool p_opened = false;
            ModelDeckEditorClass mde_class = ModelDeckEditorClass.ModelDeckEditorClassInstance;
            CorpStaticVarClass csv_class = CorpStaticVarClass.CorpStaticVarClassInstance;

            try
            {
                p_opened = base.OpenConn(true);
                struc.CorpStaticVariable = csv_class.setById(struc.CorpStaticVariable, this.PhdAdoClass);
                struc.ModelDeck.IsPublished = true;     // trick setById
                struc.ModelDeck = mde_class.setById(struc.CorpStaticVariable.CorpStaticVariableId, struc.ModelDeck, this.PhdAdoClass);
            }
            catch (Exception mctExc)
            {
                throw new Exception("Unable to update the Static Variable.", mctExc);
            }
            finally
            {
                base.CloseConn(p_opened, true);
            }

            return struc;
        }

        /// <summary>
        /// Re sync the local properties with the database following the execution of 
        /// FiscalModels::upsert_modelAndFormulas.
        /// </summary>
        /// <param name="struc"></param>
        private void ReloadFormulas(FiscalModelsStruc struc)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inTemplateId", struc.ModelCashTemplateId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "FiscalModels.ReloadFormulas";
            PhdAdoClass.ExecuteReader();
            while (PhdAdoClass.Read())
            {
                int arraySize = 0;
                ModelCashFormulaStruc Mcf_struc = new ModelCashFormulaStruc();
                Mcf_struc.ModelCashFormulaId = PhdAdoClass.GetInt32(0);
                Mcf_struc.ModelCashTemplateId = PhdAdoClass.GetInt32(1);
                Mcf_struc.CorpProductId = PhdAdoClass.GetInt32(2);
                Mcf_struc.IsDisabled = PhdAdoClass.GetBoolean(3);
                Mcf_struc.InterestType = PhdAdoClass.GetInt32(4);
                Mcf_struc.ConvertCurrency = PhdAdoClass.GetBoolean(5);
                Mcf_struc.SumAcrossCases = PhdAdoClass.GetBoolean(6);
                Mcf_struc.AnnualSum = PhdAdoClass.GetBoolean(7);
                Mcf_struc.ReportStream = PhdAdoClass.GetInt32(8);
                Mcf_struc.ReportProduct = PhdAdoClass.GetInt32(9);
                Mcf_struc.Description = PhdAdoClass.GetString(10).Trim();
                Mcf_struc.AffectEcl = PhdAdoClass.GetBoolean(11);
                Mcf_struc.XMLForm = PhdAdoClass.GetString(12).Trim();

                arraySize = 0;
                arraySize = PhdAdoClass.GetBytes(13);
                if (arraySize > 0)
                {
                    Mcf_struc.BinForm = new byte[arraySize];
                    PhdAdoClass.GetBytes(13, 0, Mcf_struc.BinForm, 0, arraySize);
                }
                else
                {
                    Mcf_struc.BinForm = new byte[1];
                }

                struc.FormulaList.Add(Mcf_struc);
            }
        }

        /// <summary>
        /// Construct a comma delimited string to pass the ID's of all formulas that
        /// need to be deleted to the stored procedure FiscalModels::delete_Formulas. The
        /// loop uses the IDs for any pending deleted rows after the record is written
        /// to the database - meaning formulas deleted along with model templates are handled
        /// separately by a standard delete.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        private void DeleteFormulas(FiscalModelsStruc struc)
        {
            StringBuilder delString = new StringBuilder();
            for (int delCnt = 0; delCnt < struc.FormulaList.DeletedList.Count; delCnt++)
            {
                if (delString.Length > 0)
                {
                    delString.Append(",");
                }
                delString.Append(struc.FormulaList.DeletedList[delCnt].ModelCashFormulaId.ToString());
            }

            for (int delCnt2 = 0; delCnt2 < struc.FormulaList.Count; delCnt2++)
            {
                if (struc.FormulaList[delCnt2].Status == RecordStatus.Delete)
                {
                    if (delString.Length > 0)
                    {
                        delString.Append(",");
                    }
                    delString.Append(struc.FormulaList[delCnt2].ModelCashFormulaId.ToString());
                }
            }

            if (delString.Length > 0)
            {
                PhdAdoClass.clearParameters();
                PhdAdoClass.AddInputParameter<string>("inIdStr", delString.ToString());
                PhdAdoClass.CmdType = CommandType.StoredProcedure;
                PhdAdoClass.CmdText = "FiscalModels.delete_Formulas";
                PhdAdoClass.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the formula rows to the table parameter for FiscalModels::upsert_modelAndFormulas.
        /// </summary>
        /// <param name="struc"></param>
        private void AddFormulaRows(FiscalModelsStruc struc)
        {
            for (int ndx = 0; ndx < struc.FormulaList.Count; ndx++)
            {
                ModelCashFormulaStruc formula = struc.FormulaList[ndx];
                AddFromulaRow(formula);
            }
        }

        /// <summary>
        /// Fills a table value constructor with a single record. Table value construcor is 
        /// ModelCashFormulaType in the FiscalModels namespace
        /// </summary>
        /// <param name="formula"></param>
        private void AddFromulaRow(ModelCashFormulaStruc formula)
        {
            if (formula.Status == RecordStatus.Clean)
            {
                return;
            }

            if (formula.Status == RecordStatus.Delete)
            {
                return;
            }

            DataRow row = this.formulaTable.NewRow();
            row[0] = formula.ModelCashFormulaId;
            row[1] = formula.ModelCashTemplateId;
            row[2] = formula.CorpProductId;
            if (formula.XMLForm == null)
            {
                row[3] = string.Empty;
            }
            else
            {
                row[3] = formula.XMLForm;
            }

            if (formula.BinForm == null)
            {
                formula.BinForm = new byte[1];
            }
            row[4] = formula.BinForm;
            row[5] = formula.IsDisabled;
            row[6] = formula.InterestType;
            row[7] = formula.ConvertCurrency;
            row[8] = formula.SumAcrossCases;
            row[9] = formula.AnnualSum;
            row[10] = formula.ReportStream;
            row[11] = formula.ReportProduct;
            row[12] = formula.Description;
            row[13] = formula.AffectEcl;

            formulaTable.Rows.Add(row);
        }

        /// <summary>
        /// ID and RowAction are handles in the code, oder is for the stored procedure.
        /// </summary>
        /// <param name="struc"></param>
        private void AddModelRow(FiscalModelsStruc struc)
        {
            if (this.PhdAdoClass.WorkTable == null)
            {
                this.PhdAdoClass.WorkTable = new DataTable();
            }
            else
            {
                this.PhdAdoClass.WorkTable.Rows.Clear();
            }

            DataRow row = PhdAdoClass.WorkTable.NewRow();
            row[0] = struc.ModelCashTemplateId;
            row[1] = struc.ParentId;
            row[2] = 0;
            row[3] = struc.Label;
            row[4] = "";
            row[5] = true;
            row[6] = false;
            if (struc.Notes == null)
            {
                row[7] = string.Empty;
            }
            else
            {
                row[7] = struc.Notes;
            }

            row[8] = (int)struc.Status;

            PhdAdoClass.WorkTable.Rows.Add(row);
        }

        /// <summary>
        /// Instantiates the local property to hold formulas and adds the columns in exact 
        /// order expected by the TypaValueType FiscalModels.ModelCashFormulaType.
        /// </summary>
        private void MakeFromulaTable()
        {
            if (this.formulaTable == null)
            {
                this.formulaTable = new DataTable();
                DataColumn dc = new DataColumn("ModelCashFormulaId", System.Type.GetType("System.Int32"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("ModelCashTemplayteId", System.Type.GetType("System.Int32"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("CorpProductId", System.Type.GetType("System.Int32"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("XMLForm", System.Type.GetType("System.String"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("binForm", System.Type.GetType("System.Byte[]"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("IsDisabled", System.Type.GetType("System.Boolean"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("InterestType", System.Type.GetType("System.Int32"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("ConvertCurrency", System.Type.GetType("System.Boolean"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("SumAcrossCases", System.Type.GetType("System.Boolean"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("AnnualSum", System.Type.GetType("System.Boolean"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("ReportStream", System.Type.GetType("System.Int32"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("ReportProduct", System.Type.GetType("System.Int32"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("Description", System.Type.GetType("System.String"));
                formulaTable.Columns.Add(dc);

                dc = new DataColumn("AffectEcl", System.Type.GetType("System.Boolean"));
                formulaTable.Columns.Add(dc);
            }
            else
            {
                this.formulaTable.Rows.Clear();
            }
        }

        /// <summary>
        /// The methods of ModelCashFormula are heavilly dependent on structural integerity, choosing
        /// the proper method and meeting back/forward referential integerity. A single formua edit is 
        /// usually the fuction of very specific forward flow - for example there is no ModelCashTemplateId
        /// yet so it isn't possible to add a formula (violates the foreign key check), so there is a separate
        /// method to add and sync the template ID later.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public ModelCashFormulaStruc setById(ModelCashFormulaStruc struc)
        {
            ModelCashFormulaClass mcf_class = ModelCashFormulaClass.ModelCashFormulaClassInstance;
            ModelCashFormulaStruc wrkStruc = new ModelCashFormulaStruc();

            if (struc.Status == RecordStatus.Clean)
            {
                return struc;
            }

            return mcf_class.setById(struc);
        }

        /// <summary>
        /// Deletes the model cash template through its stored procedure.
        /// </summary>
        /// <param name="struc"></param>
        private void DeleteTemplate(ref FiscalModelsStruc struc)
        {
            // stored procedure scrubs downstream tables for the model cash template - might
            // be different if it has a running lead on some other table.
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("InScenId", CurrentUserClass.Instance.ScenarioId);
            PhdAdoClass.AddInputParameter<int>("InTemplateId", struc.ModelCashTemplateId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "Model.delete_CashTemplate";
            PhdAdoClass.ExecuteNonQuery();
        }

        /// <summary>
        /// clears Fiscal Models when the use closes a corp
        /// </summary>
        internal void clearFiscalModelsList()
        {
            if (returnList != null)
            {
                returnList.Clear();
            }
        }

        /// <summary>
        /// Once the prducts have  logically loaded the Cash Templates Structure, if there is an existing formula
        /// it's passed in, otherwise it's autmatically added to the list. The front error prevents you from 
        /// passing an existing formula.
        /// </summary>
        ///
        public ModelCashFormulaStruc UpdateCashFormula(ref ModelCashFormulaStruc formulaStruc,
            phdBaseListCl<ModelCashFormulaStruc> formulaList)
        {
            ModelCashFormulaStruc retForm = new ModelCashFormulaStruc();
            ModelCashFormulaClass mcf_class = ModelCashFormulaClass.ModelCashFormulaClassInstance;

            if (formulaStruc.ModelCashTemplateId <= 0)
            {
                throw new Exception("Attempt to add a Formula with a missing Template Id.");
            }

            if (formulaStruc.CorpProductId <= 0)
            {
                throw new Exception("Attempt to add a Formula with a missing Product Id.");
            }

            switch (formulaStruc.Status)
            {
                case RecordStatus.Insert:
                    retForm = mcf_class.setById(formulaStruc);
                    formulaList.Add(retForm);
                    formulaList.Sort();
                    break;

                case RecordStatus.Change:
                    retForm = mcf_class.setById(formulaStruc);
                    break;

                case RecordStatus.Delete:
                    mcf_class.setById(formulaStruc);
                    formulaList.Remove(formulaStruc);
                    break;

                case RecordStatus.Clean:
                    break;
            }

            return retForm;
        }

        /// <summary>
        /// Standard element to create a parameter list for use in either an insert or an update.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        private void SetupUpdate(FiscalModelsStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inModelCashTemplateId", struc.ModelCashTemplateId);
            phdAdo.AddInputParameter<int>("inModelCashTemplateFolderId", 0);
            phdAdo.AddInputParameter<int>("inParentId", struc.ParentId);
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            phdAdo.AddInputParameter<string>("inAbbr", "");
            phdAdo.AddInputParameter<bool>("inIsPublished", false);
            phdAdo.AddInputParameter<bool>("inDoNotDelete", struc.DoNotDelete);
            phdAdo.AddInputParameter<string>("inNotes", struc.Notes);
            phdAdo.AddInputParameter<int>("inCaseScenarioId", currentUser.ScenarioId);
            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        /// <summary>
        /// Executes either an insert or an update based on the record status.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        /// <param name="upsertStatement"></param>
        /// <returns>
        /// The autoId
        /// </returns>
        private int UpsertTable(ref FiscalModelsStruc struc, IPhdAdo phdAdo, string upsertStatement)
        {
            int retAutoId;

            SetupUpdate(struc, phdAdo);

            retAutoId = phdAdo.ExecuteNonQueryOut(upsertStatement, CommandType.Text, base.PhdAdoClass.Command.Parameters.Count - 1);
            struc.Status = RecordStatus.Clean;

            return retAutoId;
        }


        /// <summary>
        /// Standard method to delete one row from the table
        /// </summary>
        /// <param name="id"></param>
        private void DeleteByPk(int id)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inId", id);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from Model.CashTemplate where ModelCashTemplateId = @inId";
            PhdAdoClass.ExecuteNonQuery();
        }

        /// <summary>
        /// Preparation for read
        /// </summary>
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "fiscalModels.LoadModels";
        }

        /// <summary>
        /// Preparation for read
        /// </summary>
        private void PrepReadForDepr()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "fiscalModels.LoadModelsForDepr";
        }

        /// <summary>
        /// Preparation for read by id
        /// </summary>
        private void PrepRead(int id)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inModelId", id);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "fiscalModels.LoadModelsById";
        }

        /// <summary>
        /// Preparation for read by label
        /// </summary>
        private void PrepRead(string label, int id)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<string>("inLabel", label);
            PhdAdoClass.AddInputParameter<int>("inParentId", id);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "fiscalModels.LoadModelsByLabel";
        }

        /// <summary>
        /// Read all of the rows
        /// </summary>
        private void ReadRows()
        {
            ModelCashFormulaClass mcfClass = ModelCashFormulaClass.ModelCashFormulaClassInstance;

            PhdAdoClass.ExecuteReader();
            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                if (WithFormulas)
                { 
                    workStruct.FormulaList = mcfClass.getByTemplate(workStruct.ModelCashTemplateId);
                }
                else
                {
                    workStruct.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
                }
                workList.AddFromRead(workStruct);
            }
        }

        private phdBaseListCl<FiscalModelsStruc> ReadRowsRo()
        {
            ModelCashFormulaClass mcfClass = ModelCashFormulaClass.ModelCashFormulaClassInstance;
            phdBaseListCl<FiscalModelsStruc> retList = new phdBaseListCl<FiscalModelsStruc>();

            PhdAdoClass.ExecuteReader();
            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                if (WithFormulas)
                {
                    workStruct.FormulaList = mcfClass.getByTemplate(workStruct.ModelCashTemplateId);
                }
                else
                {
                    workStruct.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
                }
                retList.AddFromRead(workStruct);
            }
            return retList;
        }

        /// <summary>
        /// puts the current table record into a structure (needs to be done in two different
        /// places so moved to private method).
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = new FiscalModelsStruc();
            workStruct.ModelCashTemplateId = PhdAdoClass.GetInt32(0);
            workStruct.Label = PhdAdoClass.GetString(1).Trim();
            workStruct.ParentId = PhdAdoClass.GetInt32(2);
            workStruct.NodeLevel = PhdAdoClass.GetInt16(3);
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean(4);
            workStruct.Notes = PhdAdoClass.GetString(5).Trim();
            workStruct.TreePath = PhdAdoClass.GetString(6).Trim();
            workStruct.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
        }

        /// <summary>
        /// Reads the current row and returns the complete structure for that row
        /// </summary>
        /// <returns></returns>
        private FiscalModelsStruc fillFiscalModels()
        {
            ModelCashFormulaClass mcfClass = ModelCashFormulaClass.ModelCashFormulaClassInstance;
            FiscalModelsClass fmClass = new FiscalModelsClass();
            StringBuilder inUseString = new StringBuilder();
            FiscalModelsStruc struc = new FiscalModelsStruc();
            struc.ModelCashTemplateId = PhdAdoClass.GetInt32(0);
            struc.ParentId = PhdAdoClass.GetInt32(1);
            struc.Label = PhdAdoClass.GetString(2).Trim();
            struc.Depth = PhdAdoClass.GetInt16(3);
            struc.Notes = PhdAdoClass.GetString(4).Trim();
            struc.DoNotDelete = PhdAdoClass.GetBoolean(5);
            struc.TreePath = PhdAdoClass.GetString(6).Trim();

            // Determination of whether this needs to be in use.
            if (!struc.DoNotDelete)
            {
                struc.InUse = isInUse(struc);
            }
            else
            {
                struc.InUse = true;
            }

            loadFromulas(struc);

            return struc;
        }

        /// <summary>
        /// Moved it to a public function and chase that instead of the query or the DoNotDelete.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public bool isInUse(FiscalModelsStruc struc)
        {
            bool retInUse = false;
            if (this.inUseList.BinarySearch(struc.ModelCashTemplateId) >= 0)
            {
                retInUse = true;
            }

            return retInUse;
        }

        public void RefreshInUseList()
        {
            inUseList.Clear();
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "FiscalModels.readInUseList";
            PhdAdoClass.openConnection();
            PhdAdoClass.ExecuteReader();
            while (PhdAdoClass.Read())
            {
                inUseList.Add(PhdAdoClass.GetInt32(0));
            }
            PhdAdoClass.closeConnection();
        }

        /// <summary>
        /// Uncheks the node and any parent nodes - if the paprent node is checked as the child
        /// the it's going to lock in place and not come off.
        /// </summary>
        /// <param name="struc"></param>
        public void UnCheckChain(FiscalModelsStruc struc)
        {
            FiscalModelsStruc checkStruc;
            checkStruc = struc.parentModel;
            struc.LinkedStatus = FiscalModelsLinkEnum.NotUsed;
            CheckDuplicate(struc);

            if (checkStruc != null)
            {
                do
                {
                    checkStruc.LinkedStatus = FiscalModelsLinkEnum.NotUsed;
                    CheckDuplicate(checkStruc);
                    checkStruc = checkStruc.parentModel;
                }
                while (checkStruc != null);
            }
        }

        /// <summary>
        /// Looks for duplicates and only adds an element to the deleted list (so it isn't skipped
        /// during processing of links (which skips any element of type isFetched - as this one is).
        /// </summary>
        /// <param name="struc"></param>
        private void CheckDuplicate(FiscalModelsStruc struc)
        {
            bool found = false;
            for (int index = 0; index < returnList.DeletedList.Count; index++)
            {
                if (returnList.DeletedList[index].ModelCashTemplateId == struc.ModelCashTemplateId)
                {
                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                returnList.DeletedList.Add(struc);
            }

        }

        /// <summary>
        /// This reads up the tree checking current element and each not having a child and therefore 
        /// being the only link in the whole path.
        /// </summary>
        /// <param name="struc"></param>
        public void CheckChain(FiscalModelsStruc struc)
        {
            FiscalModelsStruc checkStruc;
            checkStruc = struc.parentModel;
            struc.LinkedStatus = FiscalModelsLinkEnum.Linked;

            if (checkStruc != null)
            {
                do
                {
                    checkStruc.LinkedStatus = FiscalModelsLinkEnum.Referenced;
                    checkStruc = checkStruc.parentModel;
                }
                while (checkStruc != null);
            }
        }

        /// <summary>
        /// Clears the link tags of the list, and of the children of every linked element.
        /// </summary>
        /// <param name="list"></param>
        public void ClearAllTags(phdBaseListCl<FiscalModelsStruc> list)
        {
            for (int ndx = 0; ndx < list.Count; ndx++)
            {

                FiscalModelsStruc tempStruc = list[ndx];

                if (tempStruc.LinkedStatus != FiscalModelsLinkEnum.NotUsed)
                {
                    tempStruc.LinkedStatus = FiscalModelsLinkEnum.NotUsed;
                    ClearAllTags(tempStruc.childModels);
                }

            }
        }

        /// <summary>
        /// Called by MC method to start up the Fiscal Model tree and mark the links for all
        /// previously selected cases.
        /// </summary>
        /// <param name="currentList"></param>
        public void SetTagsCaseLoad(phdBaseListCl<FiscalModelsStruc> currentList)
        {
            CurrentCaseClass ccClass = CurrentCaseClass.CurrentCaseClassInstance;

            ClearAllTags(currentList);

            MM_CaseCashTemplateStruc tlStruc = new MM_CaseCashTemplateStruc();

            for (int ndx = 0; ndx < currentList.Count; ndx++)
            {
                FiscalModelsStruc currentStruc = currentList[ndx];
                tlStruc.TreePath = currentStruc.TreePath;
                int loc = ccClass.CaseTemplateLinks.BinarySearch(tlStruc);
                if (loc >= 0)
                {
                    if (currentStruc.ModelCashTemplateId == ccClass.CaseTemplateLinks[loc].EndId)
                    {
                        currentStruc.LinkedStatus = FiscalModelsLinkEnum.Linked;
                    }
                    else
                    {
                        currentStruc.LinkedStatus = FiscalModelsLinkEnum.Referenced;
                        SetTagsCaseLoad(currentList[ndx].childModels);
                    }
                }
                else
                {
                    currentStruc.LinkedStatus = FiscalModelsLinkEnum.NotUsed;
                }
            }
        }

        /// <summary>
        /// Enhances the base method with corp specific information.
        /// </summary>
        private void setupSqlStatements()
        {
            base.TableId = TableIdCl.TableId("Stream");
            base.TableName = "Stream";
            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// Event handler for an Insert - might be needed later, or could eb merged with list changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListAddEventHandler(object sender, FiscalModelsStruc data)
        {
            PhdDbEventArgs<FiscalModelsStruc> ea = new PhdDbEventArgs<FiscalModelsStruc>(data, "ModelCashTemplateList");
            evMgr.Fire<FiscalModelsEvEnum, PhdDbEventArgs<FiscalModelsStruc>>(FiscalModelsEvEnum.FiscalModelsListAdded, this, ea);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Event handler for an externally changed structure.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListChangeEventHandler(object sender, FiscalModelsStruc data)
        {
            PhdDbEventArgs<FiscalModelsStruc> ea = new PhdDbEventArgs<FiscalModelsStruc>(data, "ModelCashTemplateList");
            evMgr.Fire<FiscalModelsEvEnum, PhdDbEventArgs<FiscalModelsStruc>>(FiscalModelsEvEnum.FiscalModelsListChanged, this, ea);
            if (data.Status == RecordStatus.Delete)
            {
                base.WorkList.saveToDeleted(data);
            }

            workList.ListDirty = true;
        }

        /// <summary>
        /// Event hanlder for an external delete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListDeleteEventHandler(object sender, FiscalModelsStruc data)
        {
            PhdDbEventArgs<FiscalModelsStruc> ea = new PhdDbEventArgs<FiscalModelsStruc>(data, "ModelCashTemplateList");
            evMgr.Fire<FiscalModelsEvEnum, PhdDbEventArgs<FiscalModelsStruc>>(FiscalModelsEvEnum.FiscalModelsListDeleted, this, ea);
            workList.ListDirty = true;
        }

        #region componentData

        /// <summary>
        /// build on the default schema by adding to both fields and indexes, then preparing to run sql queries.
        /// </summary>
        protected void buildTableSchema()
        {
            createDataTable("ModelCashTemplate");
            buildTableSchema("ModelCashTemplateId", "int", true);
            buildTableSchema("ParentId", "int");
            buildTableSchema("ModelCashTemplateFolderId", "int");
            buildTableSchema("Label", "string");
            buildTableSchema("Abbr", "string");
            buildTableSchema("IsPublished", "bit");
            buildTableSchema("DoNotDelete", "bit");
            buildTableSchema("Notes", "string");
            buildTableSchema("RowAction", "int");

            deleteLinkTable = new DataTable("LinkTable");
            buildTableSchema("ProjectIdId", "int", ref deleteLinkTable);
            buildTableSchema("ScenarioId", "int", ref deleteLinkTable);
            buildTableSchema("CaseId", "int", ref deleteLinkTable);
            buildTableSchema("ModelCashTemplateId", "int", ref deleteLinkTable);

            insertLinkTable = new DataTable("insLinkTable");
            buildTableSchema("ProjectIdId", "int", ref insertLinkTable);
            buildTableSchema("ScenarioId", "int", ref insertLinkTable);
            buildTableSchema("CaseId", "int", ref insertLinkTable);
            buildTableSchema("ModelCashTemplateId", "int", ref insertLinkTable);
        }
        #endregion
    }
}
