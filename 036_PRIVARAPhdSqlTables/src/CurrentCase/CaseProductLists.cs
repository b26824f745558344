/*
 * Loads the qualified products of the current case through the `cases.QualifiedProducts` stored
 * procedure and writes changes back. On a read, `setupAdoCall` sets the command,
 * `getQualifiedProducts` runs it, `PrimeOrdinals` caches column positions, and `readProducts` with
 * `fillQualProduct` turns each row into a `QualifiedProductsStruc`. On a write,
 * `writeQualifiedProducts` works from the instance list `qualifiedProductsList`. It first deletes
 * the entries in its `DeletedList`, then upserts each dirty entry, then renumbers evaluation order
 * for the parent qualifiers those rows touched. The ordinal fields are shared state: they are
 * valid only for the reader they were primed from.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using System.Text;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Corp;


namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    internal class CaseProductLists
    {
        #region Fields
		/// <summary>
		/// Instance list used by the write path; its `Dirty`, `ListDirty` and `DeletedList` flags
		/// decide what `writeQualifiedProducts` sends to the database.
		/// </summary>
		private phdBaseListCl<QualifiedProductsStruc>     qualifiedProductsList;
		/// <summary>
		/// Column ordinals of the current reader, set by `PrimeOrdinals` after each `ExecuteReader`
		/// and read by `fillQualProduct`, so rows are read by position rather than by name lookup.
		/// </summary>
		private int caseCaseIdPos;
        private int productIdPos;
		private int labelPos;
		private int typeOfPos; 
		private int historyBasisPos;
		private int projectionBasisPos;
        private int caseProjQualIdPos;
		private int corpConventionUnitIdPos;
		private int nUnitIdPos;
        private int nUnitLabelPos;
		private int dUnitIdPos; 
		private int dunitLabelPos;
        private int corpQualIdPos;
        private int qualiferLabelPos;
        private int phaseConfigIdPos;
        private int phaseConfigLabelPos;
        private int lockMajorEurPos;
        private int decimalPlacesPos;
        private int ProjectionHasPrecedencePos;
        private int ProductTypeLabelPos;
        private int NBaseUnitIdPos;
        private int NBaseUnitLabelPos;
        private int ConvertUnitIdPos;



        /// <summary>
        /// Result-set column names resolved to the ordinals above; renaming a column in the
        /// procedure output requires changing the matching constant here.
        /// </summary>
        private const string caseCaseIdLbl       = "CaseCaseId";
        private const string productIdLbl = "ProductId";
        private const string labelLbl = "ProductLabel";
        private const string typeOfLbl = "ProductTypeOf";
        private const string historyBasisLbl = "HistoryBasis";
        private const string projectionBasisLbl = "ProjectionBasis";
        private const string caseProjQualIdLbl = "CaseProjectionQualifierId";
        private const string corpConventionUnitIdLbl = "CorpConventionUnitId";
        private const string nUnitIdLbl = "NUnitId";
        private const string nUnitLabelLbl = "NUnitLabel";
        private const string dUnitIdLbl = "DUnitId";
        private const string dunitLabelLbl = "DUnitLabel";
        private const string corpQualIdLbl = "CorpQualifierId";
        private const string qualiferLabelLbl = "QualiferLabel";
        private const string phaseConfigIdLbl = "ModelPhaseConfigurationId";
        private const string phaseConfigLabelLbl = "PhaseConfigLabel";
        private const string lockMajorEurLbl = "LockMajorEUR";
        private const string decimalPlacesLbl = "DisplayDecPlaces";
        private const string ProjectionHasPrecedenceLbl = "ProjectionHasPrecedence";
        private const string ProductTypeLabelLbl = "ProductTypeLabel";
        private const string NBaseUnitIdLbl = "NBaseUnitId";
        private const string NBaseUnitLabelLbl = "NBaseUnitLabel";
        private const string ConvertUnitIdLbl = "CorpConvertId";

        private SequenceGenerator sg = new SequenceGenerator(-1, -1);
		/// <summary>
		/// Shared user singleton that supplies the scenario id and current case id sent with every
		/// load.
		/// </summary>
		private CurrentUserClass currentUser = CurrentUserClass.Instance;
		#endregion

        #region Constructor
        public CaseProductLists() 
		{   
			qualifiedProductsList = new phdBaseListCl<QualifiedProductsStruc>();
        }
        #endregion


        #region Methods
        internal phdBaseListCl<QualifiedProductsStruc> getAll()
        {
            // Creates a temporary data access object under the name "tempQp" for this one load and
            // destroys it by the same name afterwards.
            IPhdAdo theAdo = phdSqlDalCl.CreatePhdSqlDal("tempQp", "not used");
            phdBaseListCl<QualifiedProductsStruc> retItems = this.getAll(theAdo, "");
            phdSqlDalCl.DestroyPhdSqlDal("tempQp");

            return retItems;
        }


        /// <summary>
        /// `productsLists` is passed through as the `inListLabel` parameter; the parameterless
        /// overload passes an empty string.
        /// </summary>
        internal phdBaseListCl<QualifiedProductsStruc> getAll(IPhdAdo ado, string productsLists)
        {
            this.setupAdoCall(0, ado, productsLists);

            return this.getQualifiedProducts(ado);
        }


        /// <summary>
        /// Opens the connection only if it is not already open, and the `finally` block closes it
        /// only in that case, so a caller's open connection stays open. Any failure is rethrown
        /// wrapped, with the original as its inner exception.
        /// </summary>
        private phdBaseListCl<QualifiedProductsStruc> getQualifiedProducts(IPhdAdo ado)
        {
            bool openedConnection = false;
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    openedConnection = true;
                }

                ado.ExecuteReader();
                // Ordinals must be primed after the reader exists and before any row is read.
                this.PrimeOrdinals(ado);

                return this.readProducts(ado);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load Products.", ex);
            }
            finally
            {
                if (openedConnection)
                {
                    ado.closeConnection();
                }
            }
        }


        /// <summary>
        /// Every caller shown passes 0 for `qualId`. When the projection is incremental, the base
        /// case id replaces the user's current case id. For example, with current case 12 and an
        /// incremental base case of 7, `inCaseId` is 7.
        /// </summary>
        private void setupAdoCall(int qualId, IPhdAdo ado, string productsLists)
        {
            ado.CmdText = "cases.QualifiedProducts";
            ado.CmdType = CommandType.StoredProcedure;
            ado.clearParameters();
            int CurrentCaseId = this.currentUser.CurrentCaseId;
            if (CurrentCaseClass.CurrentCaseClassInstance.ProjectionIsIncremental)
            {
                CurrentCaseId = CurrentCaseClass.CurrentCaseClassInstance.ProjIncrBaseCaseId;
            }
            ado.AddInputParameter<int>("inScenId", this.currentUser.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", CurrentCaseId);
            ado.AddInputParameter<int>("inQualId", qualId);
            ado.AddInputParameter<string>("inListLabel", productsLists);
        }


        /// <summary>
        /// Returns the rows of the first result set as a new list. If a second result set exists,
        /// only its first row is read, and it goes into the instance list rather than the returned
        /// one.
        /// </summary>
        internal phdBaseListCl<QualifiedProductsStruc> readProducts(IPhdAdo ado)
        {
            phdBaseListCl<QualifiedProductsStruc> qpList = new phdBaseListCl<QualifiedProductsStruc>();
            QualifiedProductsStruc struc;
            while (ado.Read())
            {
                struc = this.fillQualProduct(ado);
                qpList.AddFromRead(struc);
                // Clears the flag on loaded rows, because `writeQualifiedProducts` only upserts
                // entries whose `Dirty` is set.
                struc.Dirty = false;
            }

            if (ado.NextResultSet())
            {
                if (ado.Read())
                {
                    struc = this.fillQualProduct(ado);
                    qualifiedProductsList.AddFromRead(struc);
                }
            }
            return qpList;
        }


        /// <summary>
        /// Text columns are trimmed, except `XMLForm`. Integer columns are cast straight to their
        /// enums without a range check.
        /// </summary>
        internal QualifiedProductsStruc fillQualProduct(IPhdAdo ado)
        {
            QualifiedProductsStruc struc = new QualifiedProductsStruc();

            struc.CaseCaseId = ado.GetInt32(this.caseCaseIdPos);
            struc.CorpQualifierId = ado.GetInt32(this.corpQualIdPos);
            struc.ProductId = ado.GetInt32(this.productIdPos);
            struc.ProductLabel = ado.GetString(this.labelPos).Trim();
            struc.ProductType = (Product_TypesEnum)ado.GetInt32(this.typeOfPos);
            struc.HistoryBasis = (History_BasisEnum)ado.GetInt32(this.historyBasisPos);
            struc.ProjectionBasis = (Projection_BasisEnum)ado.GetInt32(this.projectionBasisPos);
            struc.CaseProjectionQualiferiId = ado.GetInt32(this.caseProjQualIdPos);
            struc.CorpConventionUnitId = ado.GetInt32(this.corpConventionUnitIdPos);
            struc.NUnitId = ado.GetInt32(this.nUnitIdPos);
            struc.NUnitLabel = ado.GetString(this.nUnitLabelPos).Trim();
            struc.DUnitId = ado.GetInt32(this.dUnitIdPos);
            struc.DUnitLabel = ado.GetString(this.dunitLabelPos).Trim();
            struc.CorpQualifierLabel = ado.GetString(this.qualiferLabelPos).Trim();
            struc.ModelPhaseConfigId = ado.GetInt32(this.phaseConfigIdPos);
            struc.ModelPhaseConfiglabel = ado.GetString(this.phaseConfigLabelPos).Trim();
            struc.LockMajorEur = ado.GetBoolean(this.lockMajorEurPos);
            struc.DecimalPlaces = ado.GetInt32(this.decimalPlacesPos);
            struc.ProjectionHasPrecedence = ado.GetBoolean(this.ProjectionHasPrecedencePos);
            struc.ProductTypeLabel = ado.GetString(this.ProductTypeLabelPos).Trim();
            // `XMLForm` has no ordinal of its own. It is read from the column right after
            // `ProductTypeLabel`, so the procedure must keep that column order.
            struc.XMLForm = ado.GetString(this.ProductTypeLabelPos + 1);
            struc.NBaseUnitId = ado.GetInt32(this.NBaseUnitIdPos);
            struc.NBaseUnitLabel = ado.GetString(this.NBaseUnitLabelPos).Trim();
            struc.CorpConvertId = ado.GetInt32(this.ConvertUnitIdPos);
            return struc;
        }


        /// <summary>
        /// Does nothing unless the list is flagged dirty. The steps run in a fixed order:
        /// deletions, then upserts of dirty entries, then one renumber call covering every parent
        /// qualifier touched, and finally clearing `ListDirty`.
        /// </summary>
        internal void writeQualifiedProducts(IPhdAdo ado)
        {
          
            StringBuilder sb = new StringBuilder();
            int newId = 0;
            int caseProjQualifierId;
            int lastcaseProjQualifierId = 0;
	        
	        if (this.qualifiedProductsList.ListDirty)
	        {	
                this.deleteQualifiedProducts(ado);

                for (int i = 0; i < this.qualifiedProductsList.Count; i++)
                {
                    if (this.qualifiedProductsList[i].Dirty)
                    {
                        this.addParameters(ado, this.qualifiedProductsList[i]);
                        // Uses the parameters set by `addParameters`; `newId` receives the id that
                        // the call returns.
                        newId = ado.ExecuteNonQueryOut("dbo.Upsert_CaseQualifiedProducts",
                            CommandType.StoredProcedure, 11);
                        // Only entries without a database id (zero or negative) take the returned
                        // id, so existing rows keep their own.
                        if (this.qualifiedProductsList[i].CseQualifierProductId <= 0)
                        {
                            this.qualifiedProductsList[i].CseQualifierProductId = newId;
                        }

                        // gather all the ids for the parent(s) that were effected bu this change
                        caseProjQualifierId = this.qualifiedProductsList[i].CaseProjectionQualiferiId;
                        // Only consecutive repeats are skipped. For example, parent ids 3, 3, 5, 3
                        // in list order build the string "3, 5, 3".
                        if (caseProjQualifierId != lastcaseProjQualifierId)
                        {
                            if (sb.Length > 0)
                                sb.Append(", ");
                            sb.Append(caseProjQualifierId.ToString());
                            lastcaseProjQualifierId = caseProjQualifierId;
                        }
                        this.qualifiedProductsList[i].Dirty = false;
                    }
				}
                // When no entry was dirty, the string is empty and renumbering is skipped.
                if (sb.Length > 0)
                    this.RenumberEvalOrder(sb, ado);
                this.qualifiedProductsList.ListDirty = false;
	        }			
        }


        /// <summary>
        /// Sends the comma-separated parent qualifier ids as a single string parameter to the
        /// renumbering procedure.
        /// </summary>
        private void RenumberEvalOrder(StringBuilder sb, IPhdAdo ado)
        {
            ado.clearParameters();
            ado.AddInputParameter<string>("inCaseProjQualIds", sb.ToString());
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "dbo.RenumberProductEvalOrder";
            ado.ExecuteNonQuery();
        }


        /// <summary>
        /// Returns at once when nothing was deleted. Otherwise it removes every
        /// `CseQualifierProduct` row whose id appears in the list, by joining against
        /// `DelimitedSplit` of the comma-separated ids.
        /// </summary>
        private void deleteQualifiedProducts(IPhdAdo ado)
		{
            if (qualifiedProductsList.DeletedList.Count <= 0)
                return;
            var ids = deletedIds();
            string sqlText =
                $"delete from dbo.CseQualifierProduct " +
                $"from dbo.CseQualifierProduct cpq\r\n " +
                $"   inner join dbo.DelimitedSplit('{ids}', ',') ds on " +
                $"   ds.Item = cpq.CseQualifierProductId;";

            ado.clearParameters();
            ado.ExecuteNonQuery(sqlText);
		}


        /// <summary>
        /// Joins the database ids of the deleted entries with ", ". For example, ids 4 and 9 give
        /// "4, 9".
        /// </summary>
        private string deletedIds()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < qualifiedProductsList.DeletedList.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(this.qualifiedProductsList.DeletedList[i].CseQualifierProductId.ToString());
            }
            return sb.ToString();
        }


       
        /// <summary>
        /// Clears earlier parameters, then adds eleven inputs and one output, with the output added
        /// last. A null `BinForm` is replaced on the struc itself by a one-byte array before it is
        /// sent.
        /// </summary>
        private void addParameters(IPhdAdo ado, QualifiedProductsStruc struc)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inCseQualifierProductId", struc.CseQualifierProductId);
            ado.AddInputParameter<int>("inCaseProjectionQualifierId", struc.CaseProjectionQualiferiId);
            ado.AddInputParameter<int>("inProductId", struc.ProductId);
            ado.AddInputParameter<int>("inProjectionBasisId", (int)struc.ProjectionBasis);
            ado.AddInputParameter<int>("inHistoryBasisId", (int)struc.HistoryBasis);
            ado.AddInputParameter<int>("inEvaluationOrder", struc.EvaluationOrder);
            ado.AddInputParameter<bool>("inLockMajorEur", struc.LockMajorEur);
            ado.AddInputParameter<int>("inCaseId", struc.CaseCaseId);
            ado.AddInputParameter<bool>("inIsConfigured", struc.IsConfigured);
            ado.AddInputParameter<string>("inXMLForm", struc.XMLForm);
            if (struc.BinForm == null)
            {
                struc.BinForm = new byte[1];
            }
            ado.AddInputParameter<byte[]>("inBinForm", struc.BinForm);
            ado.AddOutputParameter<int>("outCseQualifierProductId");
        }


        private void setupWrite(IPhdAdo ado)
        {
            ado.CmdText = "dbo.Upsert_CseQualifierProduct";
            ado.CmdType = CommandType.StoredProcedure;
        }

        /// <summary>
        /// Each call to `GetOrdinal` looks up a column by its name in the current result set, so
        /// every listed column must be present in it.
        /// </summary>
        private void PrimeOrdinals(IPhdAdo ado)
        {
            this.caseCaseIdPos = ado.GetOrdinal(caseCaseIdLbl);
            this.productIdPos = ado.GetOrdinal(productIdLbl);
            this.labelPos = ado.GetOrdinal(labelLbl);
            this.typeOfPos = ado.GetOrdinal(typeOfLbl);
            this.historyBasisPos = ado.GetOrdinal(historyBasisLbl);
            this.projectionBasisPos = ado.GetOrdinal(projectionBasisLbl);
            this.caseProjQualIdPos = ado.GetOrdinal(caseProjQualIdLbl);
            this.corpConventionUnitIdPos = ado.GetOrdinal(corpConventionUnitIdLbl);
            this.nUnitIdPos = ado.GetOrdinal(nUnitIdLbl);
            this.nUnitLabelPos = ado.GetOrdinal(nUnitLabelLbl);
            this.dUnitIdPos = ado.GetOrdinal(dUnitIdLbl);
            this.dunitLabelPos = ado.GetOrdinal(dunitLabelLbl);
            this.corpQualIdPos = ado.GetOrdinal(corpQualIdLbl);
            this.qualiferLabelPos = ado.GetOrdinal(qualiferLabelLbl);
            this.phaseConfigIdPos = ado.GetOrdinal(phaseConfigIdLbl);
            this.phaseConfigLabelPos = ado.GetOrdinal(phaseConfigLabelLbl);
            this.lockMajorEurPos = ado.GetOrdinal(lockMajorEurLbl);
            this.decimalPlacesPos = ado.GetOrdinal(decimalPlacesLbl);
            this.ProjectionHasPrecedencePos = ado.GetOrdinal(ProjectionHasPrecedenceLbl);
            this.ProductTypeLabelPos = ado.GetOrdinal(ProductTypeLabelLbl);
            this.NBaseUnitIdPos = ado.GetOrdinal(NBaseUnitIdLbl);
            this.NBaseUnitLabelPos = ado.GetOrdinal(NBaseUnitLabelLbl);
            this.ConvertUnitIdPos = ado.GetOrdinal(ConvertUnitIdLbl);
        }

        #endregion
    }
}
