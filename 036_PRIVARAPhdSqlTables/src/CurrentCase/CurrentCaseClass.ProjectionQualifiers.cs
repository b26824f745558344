using System;
using System.Linq;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Framework;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.PhdSql.Tables.Projects;

using PRIVARA.Constants;

using EcoIface;

namespace PRIVARA.PhdSql.Tables.CurrentCase {
	public partial class CurrentCaseClass  {

		#region write methods, called by "Save" functions in CurrentCaseService Class
		#region modelProjection list methods
		/// <summary>
		/// This method is called by CurenntCase.LoadService.SaveProjections
		/// It traverses the modelsSegment & ModPje.. lists looking for DeletedLists and Status values not Recordstatus.Current
		/// If any changed item is discovered or a non-empty DeletedList at any level we want update the database
		/// Otherwise we return and no database update is made
		/// </summary>
		/// <param name="modelProjectionList"></param>
		/// <returns></returns>
		internal bool CheckModelProjectionList(PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelProjectionStruc> modelProjectionList) {
			bool changedModelProjection = false;
			// A non-empty DeletedList at this level counts as a change on its own, so nothing
			// below is checked.
			if (modelProjectionList.DeletedList.Count > 0) {
				changedModelProjection = true;
				return changedModelProjection;
			}
			for (int i = 0; i < modelProjectionList.Count; ++i) {
				if (modelProjectionList[i].Status != RecordStatus.Clean) {
					changedModelProjection = true;
					break;
				}
				if (modelProjectionList[i].StartDate.Status != RecordStatus.Clean) {
					changedModelProjection = true;
					break;
				}
				// The nested result replaces the flag. A true result ends the scan, and a false
				// one lets the loop go on to the next projection.
				changedModelProjection = CheckProjectionSegmentList(modelProjectionList[i].ProjSegmentList);
				if (changedModelProjection) {
					break;
				}
			}
			return changedModelProjection;
		}

		/// <summary>
		/// This method is called by CheckModelProjectionList
		/// It traverses the ProjSegmentList and the SchedSegmentList looking for DeletedLists and Status values not Recordstatus.Current
		/// If any changed item is discovered or a non-empty DeletedList at any level we want update the database
		/// Otherwise we return and no database update is made
		/// </summary>
		/// <param name="projSegmentList"></param>
		/// <returns></returns>
		internal bool CheckProjectionSegmentList(PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelProjSegmentStruc> projSegmentList) {
			bool changedModelProjSegment = false;
			if (projSegmentList.DeletedList.Count > 0) {
				changedModelProjSegment = true;
				return changedModelProjSegment;
			}
			for (int i = 0; i < projSegmentList.Count; ++i) {
				if (projSegmentList[i].Status != RecordStatus.Clean) {
					changedModelProjSegment = true;
					break;
				}
				changedModelProjSegment = CheckSchedSegList(projSegmentList[i].ModelProjSchedSegmentList);
				if (changedModelProjSegment) {
					break;
				}
			}
			return changedModelProjSegment;
		}

		/// <summary>
		/// This method is called by CheckProjectionSegmentList
		/// It traverses the SchedSegmentList looking for DeletedLists and Status values not Recordstatus.Current
		/// If any changed item is discovered or a non-empty DeletedList at any level we want update the database
		/// Otherwise we return and no database update is made
		/// </summary>
		/// <param name="schedSegList"></param>
		/// <returns></returns>
		internal bool CheckSchedSegList(PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelProjSchedSegmentStruc> schedSegList) {
			bool changedModelProjSchedSeg = false;
			if (schedSegList.DeletedList.Count > 0) {
				changedModelProjSchedSeg = true;
				return changedModelProjSchedSeg;
			}
			for (int i = 0; i < schedSegList.Count; ++i) {
				if (schedSegList[i].Status != RecordStatus.Clean) {
					changedModelProjSchedSeg = true;
					break;
				}
			}
			return changedModelProjSchedSeg;
		}
		#endregion model projections

		#region caseProjection etc

		/// <summary>
		/// Creates the case and model projection lists if needed, opens the connection and reads the case projections
		/// </summary>
		internal void loadCaseProjectionQualifier() {
			try {
				// The lists are created lazily. readCaseProjectionQualifier reads
				// caseProjections.Count, so caseProjections must exist before it is called.
				if (this.caseProjections == null) {
					this.caseProjections = new phdBaseListCl<CaseProjectionQualifierStruc>();
				}
				if (this.modelProjections == null) {
					this.modelProjections = new phdBaseListCl<ModelProjectionStruc>();
				}
				phdAdo.openConnection();
				this.readCaseProjectionQualifier(0);
			} catch (Exception e) {
				throw new Exception("Loading the Case Projections failed.", e);
			} finally {
				// This method always opens its own connection, so it closes it whenever it is
				// still open, including after a failure.
				if (phdAdo.State == ConnectionState.Open) {
					phdAdo.closeConnection();
				}
			}
		}

		/// <summary>
		/// CurrentCase.LoadService.AlternateProjections.Save calls this method after the connection adoPhd is open:
		/// for the cpQualifierId passed in the alternateProjectionsStruc:
		/// pulls an array of ProjectionQualifierStruc and one for the ModelProjectionClass used in a call to CurrentCaseClass.readProjectionsAlternate to fill the ProjectionList and the ModelProjectionlist
		/// </summary>
		/// <param name="struc"></param>
		public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CaseProjectionQualifierStruc> readCaseProjectionsAlternate(ref alternateProjectionsStruc struc) {
			bool adoPhdCloseConnection = false;

			// The qualifier id comes from sbStruc. The same id is used for the projection read,
			// the phase config, and the product loads below.
			Int32 spQualId = struc.sbStruc.QualifierId;
			this.setupCaseProjectQualRead(spQualId);

			// creates phdBaseListCl() of ProjectionQualifierStructs
			if (this.caseProjectionsAlternate == null) {
				this.caseProjectionsAlternate = new phdBaseListCl<CaseProjectionQualifierStruc>();
			} else {
				this.caseProjectionsAlternate.Clear();
			}
			try {
				// The connection is closed afterwards only if it was opened here. A caller's open
				// connection, and any transaction on it, is left open.
				if (phdAdo.State != System.Data.ConnectionState.Open) {
					phdAdo.openConnection();
					adoPhdCloseConnection = true;
				}
				// only one result
				phdAdo.ExecuteReader();
				this.primeOrdinals();
				this.readProjectionsAlternate();
				phdAdo.CloseReader();
                // This runs after the reader is closed, so it can issue its own command on the
                // same connection.
                this.ReadPhaseConfig(spQualId);
                //after reading alternate proj we need to read products and rib products


                struc.caseProducts = this.caseProducts.readCaseProductsByQualifierAlternate(this.currentUser.ScenarioId, spQualId, this.currentUser.CurrentCaseId);
                struc.ribbonProducts = this.ribbonProducts.LoadProducts(this.currentUser.CurrentCaseId, this.phdAdo, spQualId);
                struc.forecaseProducts = this.forecastProducts.readProductsFromMemoryAlternate(this);
                phdAdo.CloseReader();
            } catch (Exception e) {
				throw new Exception("Current Case, Unable to load case projections.",e);
            } finally {
				if (adoPhdCloseConnection) {
					phdAdo.closeConnection();
				}
			}
			return this.caseProjectionsAlternate;
		}

		/// <summary>
		/// Reads the case projections for the qualifier passed in into caseProjections,
		/// unless they are already loaded for that qualifier
		/// </summary>
		/// <param name="qualId"></param>
		public void readCaseProjectionQualifier(Int32 qualId = 0) {
			bool adoPhdCloseConnection = false;

			// The command and parameters are set before the early return, so phdAdo holds the
			// qualifier read command even when nothing is read.
			this.setupCaseProjectQualRead(qualId);

			// If the same positive qualifier is already loaded, nothing is reread. Any other
			// positive qualifier clears the list before reading. With qualId 0 the list is
			// cleared and read again.
			if (this.caseProjections.Count > 0) {
				if (qualId > 0 && qualId == this.caseProjections[0].CorpQualifierId) {
					return;
				} else {
					if (qualId == 0) {
						this.caseProjections.Clear();
					} else {
						this.caseProjections.Clear();
					}
				}
			}
			try {
				if (phdAdo.State != ConnectionState.Open) {
					phdAdo.openConnection();
					adoPhdCloseConnection = true;
				}
				phdAdo.ExecuteReader();
				this.primeOrdinals();
				this.readProjections();
				phdAdo.CloseReader();
			} catch (Exception e) {
				throw new System.Exception("Current Case, Unable to load case projections.",e);
			} finally {
				if (adoPhdCloseConnection) {
					phdAdo.closeConnection();
				}
			}
		}

		/// <summary>
		/// Sets the position indicators on ordinal values returned by the ADO call such that
		///	they do not need to be repeatedly searched to find them
		/// </summary>
		private void primeOrdinals() {
			// The column names must match those returned by Load_CaseProjectionQualifier.
			// GetOrdinal throws if a name is missing.
			CaseProjectionOrds.CaseProjectionQualifierIdPos = this.phdAdo.GetOrdinal("CaseProjectionQualifierId");
			CaseProjectionOrds.CaseCaseIdPos = this.phdAdo.GetOrdinal("CaseCaseId");
			CaseProjectionOrds.CorpQualifierIdPos = this.phdAdo.GetOrdinal("CorpQualifierId");
			CaseProjectionOrds.ProjectionHasPrecedencePos = this.phdAdo.GetOrdinal("ProjectionHasPrecedence");
			CaseProjectionOrds.RecompletionOffsetPos = this.phdAdo.GetOrdinal("RecompletionOffset");
			CaseProjectionOrds.EclDatePos = this.phdAdo.GetOrdinal("EclDate");
			CaseProjectionOrds.lookupCaseIdPos = this.phdAdo.GetOrdinal("lookupCaseId");
			CaseProjectionOrds.modelPhaseConfigIdPos = this.phdAdo.GetOrdinal("ModelPhaseConfigurationId");
		}

		/// <summary>
		/// Sets the position indicators on ordinal values returned by the ADO call such that
		///	they do not need to be repeatedly searched to find them for ProductProjection Ids
		///	return in Load_caseProjectionQualifer
		/// </summary>
		private void primeProjOrdinals() {
			// When the result set has no rows, the product ordinals keep their values from an
			// earlier read.
			if (this.PhdAdo.HasRows()) {
				CaseProjectionOrds.cpp_CaseProjectionQualifierIdPos = this.phdAdo.GetOrdinal("cpp_CaseProjectionQualifierId");
				CaseProjectionOrds.cpp_ProductIdPos = this.phdAdo.GetOrdinal("cpp_ProductId");
				CaseProjectionOrds.cpp_LockMajorEURPos = this.phdAdo.GetOrdinal("cpp_LockMajorEUR");
				CaseProjectionOrds.mpcp_ProjectionBasisPos = this.phdAdo.GetOrdinal("mpcp_ProjectionBasis");
				CaseProjectionOrds.mpcp_HistoryBasisPos = this.phdAdo.GetOrdinal("mpcp_HistoryBasis");
				CaseProjectionOrds.cpp_CaseProductProjectionIdPos = this.phdAdo.GetOrdinal("cpp_CaseProductProjectionId");
				CaseProjectionOrds.cpp_StartDateOffsetPos = this.phdAdo.GetOrdinal("cpp_StartDateOffset");
				CaseProjectionOrds.cpp_QiOffsetPos = this.phdAdo.GetOrdinal("cpp_QiOffset");
				CaseProjectionOrds.cpp_BeginCumOffsetPos = this.phdAdo.GetOrdinal("cpp_BeginCumOffset");
				CaseProjectionOrds.mm_ModelProjectionIdPos = this.phdAdo.GetOrdinal("mm_ModelProjectionId");
			}
		}

		private void setupCaseProjectQualRead(Int32 qualId) {
			this.phdAdo.CmdText = "dbo.Load_CaseProjectionQualifier";
			this.phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
			this.phdAdo.clearParameters();
			// The qualifier read uses the scenario and current case of the user. A qualId of 0 is
			// passed through as is.
			this.phdAdo.AddInputParameter<Int32>("inScenId", this.currentUser.ScenarioId);
			this.phdAdo.AddInputParameter<Int32>("inCaseId", this.currentUser.CurrentCaseId);
			this.phdAdo.AddInputParameter<Int32>("inProjectionQualId", qualId);
		}

		private void readProjectionsAlternate() {
			CaseProjectionQualifierStruc cpqStruc = new CaseProjectionQualifierStruc();
			CaseProductProjectionStruc cppStruc = new CaseProductProjectionStruc();
			phdBaseListCl<CaseProductProjectionStruc> cppList = null;
			// This is set to -2 so the first row always starts a new product. Rows are expected
			// grouped by product id. Only the first row of each product fills a struc, and later
			// rows with the same id are skipped.
			Int32 prodId = -2;
			Int32 tmpProdId = 0;
			// The first result set holds at most one qualifier row. The product projections come
			// in the next result set, so NextResultSet must run before their ordinals are primed.
			bool hasProjections = ReadProjectionQualifier(ref cpqStruc);
			if (hasProjections) {
				this.caseProjectionsAlternate.AddFromRead(cpqStruc);

				this.phdAdo.NextResultSet();
				this.primeProjOrdinals();
			}
			if (this.phdAdo.HasRows()) {
				this.primeProjOrdinals();
				cppList = cpqStruc.productProjectionList;
				hasProjections = phdAdo.Read();
				while (hasProjections) {
					tmpProdId = phdAdo.GetInt32(CaseProjectionOrds.cpp_ProductIdPos);
					if (tmpProdId != prodId) {
						fillCaseProductProjectionStruc(ref cppStruc, cpqStruc.CaseProjectionQualifierId);
						// Model projections are read per product, using the model projection id of
						// the first row for that product.
						cppStruc.modelProjections = this.readModelProjections(cppStruc.ModelProjectionIndex,cppStruc.ProductId);
						cppList.AddFromRead(cppStruc);
						prodId = tmpProdId;
					}
					hasProjections = phdAdo.Read();
				}
			}
		}


        private void readProjections() {
            CaseProjectionQualifierStruc cpqStruc = new CaseProjectionQualifierStruc();
            CaseProductProjectionStruc cppStruc = new CaseProductProjectionStruc();
            phdBaseListCl<CaseProductProjectionStruc> cppList = null;
            Int32 prodId = -2;
            Int32 tmpProdId = 0;
            // The same single-qualifier, then product-rows layout as readProjectionsAlternate, but
            // the result goes into caseProjections.
            bool hasProjections = ReadProjectionQualifier(ref cpqStruc);
            if (hasProjections) {
                this.caseProjections.AddFromRead(cpqStruc);

                this.phdAdo.NextResultSet();
                this.primeProjOrdinals();
            }
            this.primeProjOrdinals();
            cppList = cpqStruc.productProjectionList;
            hasProjections = phdAdo.Read();
            while (hasProjections) {
                tmpProdId = phdAdo.GetInt32(CaseProjectionOrds.cpp_ProductIdPos);
                if (tmpProdId != prodId) {
                    fillCaseProductProjectionStruc(ref cppStruc, cpqStruc.CaseProjectionQualifierId);
                    cppStruc.modelProjections = this.readModelProjections(cppStruc.ModelProjectionIndex, cppStruc.ProductId);
                    cppList.AddFromRead(cppStruc);
                    prodId = tmpProdId;
                }
                hasProjections = phdAdo.Read();
            }
            // The list was just filled from the database, so it is marked clean and does not count
            // as a pending change.
            caseProjections.ListDirty = false;
        }

		#endregion caseProjection etc

		/// <summary>
		/// This function reads one cpqStruc, warning each cpqStruc passed in and returned,
		///		overwrites the current values, this is called byreadProjections... functions
		///		this functions returns true|false bok false if there is no record to read.
		/// </summary>
		/// <param name="struc">
		/// a caseProjectionQualifierStruc
		/// </param>
		/// <returns></returns>
		private bool ReadProjectionQualifier(ref CaseProjectionQualifierStruc struc) {
			bool hasRecord = this.phdAdo.Read();
			if (hasRecord) {
				this.fillProjQualifierStruc(ref struc);

				// When the returned qualifier belongs to a different case, the previous CaseCaseId
				// is kept in OriginalCaseId before it is replaced.
				if (struc.CaseCaseId != this.CaseCaseId) {
					this.OriginalCaseId = this.CaseCaseId;
					this.CaseCaseId = struc.CaseCaseId;
				}
			}
			return hasRecord;
		}

		private void fillProjQualifierStruc(ref CaseProjectionQualifierStruc struc) {
			struc.CaseProjectionQualifierId = phdAdo.GetInt32(CaseProjectionOrds.CaseProjectionQualifierIdPos);
			struc.CaseCaseId = phdAdo.GetInt32(CaseProjectionOrds.CaseCaseIdPos);
			struc.CorpQualifierId = phdAdo.GetInt32(CaseProjectionOrds.CorpQualifierIdPos);

			// The precedence flag is stored both on the class and on the struc.
			// originalPrecedenceValue keeps the value as loaded.
			this.ProjectionHasPrecedence = phdAdo.GetBoolean(CaseProjectionOrds.ProjectionHasPrecedencePos);
			this.originalPrecedenceValue = this.ProjectionHasPrecedence;
			
			struc.ProjectionHasPrecedence = phdAdo.GetBoolean(CaseProjectionOrds.ProjectionHasPrecedencePos);
			struc.RecompletionOffset = phdAdo.GetInt32(CaseProjectionOrds.RecompletionOffsetPos);
			// The ECL date is read by position, not by the primed EclDatePos, so the procedure
			// must return it in the column right after RecompletionOffset. Reordering those
			// columns would put the wrong value here or make GetDateTime throw.
			struc.ParentEcl = phdAdo.GetDateTime(CaseProjectionOrds.RecompletionOffsetPos + 1);
			struc.lookupCaseId = phdAdo.GetInt32(CaseProjectionOrds.lookupCaseIdPos);

			struc.ModelPhaseConfigurationId = this.phdAdo.GetInt32(CaseProjectionOrds.modelPhaseConfigIdPos);
			
			struc.productProjectionList = new phdBaseListCl<CaseProductProjectionStruc>();
			if (struc.CorpQualifierId != this.currentUser.ProjectionQualifierId) {
				struc.HasData = struc.CorpQualifierId;
			} else {
				struc.HasData = struc.CorpQualifierId;
			}
		}

		/// <summary>
		/// this method - called on state row loop from entered read function and
		///		loads the one state with productprojections to the struc.  Notice that the decline params
		///		are output based on the numeric value of the enum type.
		/// </summary>
		/// <param name="struc"></param>
		/// <param name="caseProjectionQualifierId"></param>
		private void fillCaseProductProjectionStruc(ref CaseProductProjectionStruc struc, Int32 caseProjectionQualifierId) {
			struc.CaseProjectionQualifierId = caseProjectionQualifierId;
			struc.CaseProductProjectionId = this.phdAdo.GetInt32(CaseProjectionOrds.cpp_CaseProductProjectionIdPos);
			struc.ProductId = this.phdAdo.GetInt32(CaseProjectionOrds.cpp_ProductIdPos);
			struc.LockMajorEUR = this.phdAdo.GetBoolean(CaseProjectionOrds.cpp_LockMajorEURPos);
			struc.ProjectionBasis = (ProjectionBasisEnum)this.phdAdo.GetInt32(CaseProjectionOrds.mpcp_ProjectionBasisPos);
			struc.HistoryBasis = (History_BasisEnum)this.phdAdo.GetInt32(CaseProjectionOrds.mpcp_HistoryBasisPos);
			struc.StartDateOffset = this.phdAdo.GetInt64(CaseProjectionOrds.cpp_StartDateOffsetPos);
			struc.QiOffset = this.phdAdo.GetDouble(CaseProjectionOrds.cpp_QiOffsetPos);
			struc.BeginCumOffset = this.phdAdo.GetDouble(CaseProjectionOrds.cpp_BeginCumOffsetPos);
			struc.ModelProjectionIndex = this.phdAdo.GetInt32(CaseProjectionOrds.mm_ModelProjectionIdPos);
		}

		/// <summary>
		/// Fills a schedule segment from the current record
		/// </summary>
		/// <param name="struc"></param>
		private void fillmodelProjectionScehSeg(ref ModelProjSchedSegmentStruc struc) {
			// The schedule segment columns are read by fixed position (12 to 15), after the
			// projection segment columns 0 to 11 of the same row. A ModelProjSchedSegmentId of -1
			// means the row has no schedule segment, and the other fields keep whatever the struc
			// already held.
			struc.ModelProjSchedSegmentId = this.phdAdo.GetInt32(12); // ModelProjSchedSegmentId
			// the remaining values are only read when ModelProjSchedSegmentId is not -1
			if (struc.ModelProjSchedSegmentId != -1) {
				struc.ModelProjSegmentId = this.phdAdo.GetInt32(13); // ModelProjSegmentId
				struc.MonthOffset = this.phdAdo.GetInt32(14); // OffsetMonth
				struc.ProductValue = this.phdAdo.GetDouble(15);// ProdValue
			}
		}

		/// <summary>
		/// Fills a projection segment from the current record
		/// </summary>
		/// <param name="struc"></param>
		private void fillmodelProjectionSeg(ref ModelProjSegmentStruc struc) {
			// These fixed ordinals must match the column order of the result set. The trailing
			// comments give the database column names, which can differ from the struc field
			// names.
			struc.ModelProjSegmentId = phdAdo.GetInt32(0);// ModelProjSegmentId
			struc.ModelProjectionId = phdAdo.GetInt32(1);// ModelProjectionId
			struc.Segment = phdAdo.GetInt32(2);// Sequence
			struc.ProjectionType = phdAdo.GetInt32(3);// PhaseIndicator
			struc.SegmentLength = phdAdo.GetInt64(4);// SegmentDuration
			struc.Qi = phdAdo.GetDouble(5);// Qi
			struc.Qf = phdAdo.GetDouble(6);// Qf
			struc.Decline = phdAdo.GetDouble(7);// DeclineRate
			struc.BFactor = phdAdo.GetDouble(8);// BFactor
			struc.SegmentCum = phdAdo.GetDouble(9);// Cum
			struc.DMin = phdAdo.GetDouble(10);// dMin
			struc.SolveFor = phdAdo.GetInt32(11);// SolveForIndicator
			struc.ModelProjSchedSegmentList = new phdBaseListCl<ModelProjSchedSegmentStruc>();
		}

		#region CaseProjectionQualifiers
		private void insertProjectionQualifer(ref CaseProjectionQualifierStruc struc) {
			Int32 qualId = 0;
			this.phdAdo.clearParameters();
			this.phdAdo.AddInputParameter<Int32>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
			this.phdAdo.AddInputParameter<Int32>("inCaseCaseId", struc.CaseCaseId);
			this.phdAdo.AddInputParameter<Int32>("inCorpQualifierId", struc.CorpQualifierId);
			this.phdAdo.AddInputParameter<bool>("inProjectionHasPrecedence", this.ProjectionHasPrecedence);
			this.phdAdo.AddInputParameter<Int32>("inRecompletionOffset", struc.RecompletionOffset);
			this.phdAdo.AddInputParameter<Int32>("inModelPhaseConfigurationId", struc.ModelPhaseConfigurationId);
			this.phdAdo.AddOutputParameter<Int32>("outAutoId");
			try {
				// The output parameter is the last one added, so its index is Count - 1. The
				// procedure's output becomes the new qualifier id.
				qualId = this.phdAdo.ExecuteNonQueryOut("cases.Ins_CaseProjectionQualifier", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
				struc.CaseProjectionQualifierId = qualId;
			} catch (System.Exception ex) {
				throw new System.Exception("Insert of Case Projection failed.", ex);
			}
		}

		private void updateProjectionQualifer(ref CaseProjectionQualifierStruc struc) {

			try {
				this.phdAdo.clearParameters();
				this.phdAdo.AddInputParameter<Int32>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
				this.phdAdo.AddInputParameter<Int32>("inCaseProjectionQualifierId", struc.CaseProjectionQualifierId);
				this.phdAdo.AddInputParameter<Int32>("inCaseCaseId", struc.CaseCaseId);
				this.phdAdo.AddInputParameter<Int32>("inCorpQualifierId", struc.CorpQualifierId);
				this.phdAdo.AddInputParameter<bool>("inProjectionHasPrecedence", this.ProjectionHasPrecedence);
				this.phdAdo.AddInputParameter<Int32>("inRecompletionOffset", struc.RecompletionOffset);
				this.phdAdo.AddInputParameter<Int32>("inModelPhaseConfigurationId", struc.ModelPhaseConfigurationId);
				// inUpdateOnly is true only when the projections were copied.
				if (this.projectionsWereCopied) {
					this.phdAdo.AddInputParameter<bool>("inUpdateOnly", true);
				} else {
					this.phdAdo.AddInputParameter<bool>("inUpdateOnly", false);
				}
				this.phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
				this.phdAdo.CmdText = "cases.upd_CaseProjectionQualifier";
				this.phdAdo.ExecuteNonQuery();
				struc.Status = RecordStatus.Clean;
			} catch (System.Exception ex) {
				throw new System.Exception("Update of Projection Qualifier failed.", ex);
			}
		}

		private void deleteProjectionQualifer(ref CaseProjectionQualifierStruc struc) {
			this.phdAdo.clearParameters();
			this.phdAdo.AddInputParameter<Int32>("InCaseProjectionQualifierId", struc.CaseProjectionQualifierId);
			// The @InCaseProjectionQualifierId name in the SQL must match the parameter added
			// above.
			string cmdText = "delete from Cases.ProjectionQualifier where CaseProjectionQualifierId = @InCaseProjectionQualifierId";
			try {
				this.phdAdo.ExecuteNonQuery(cmdText);
			} catch (System.Exception ex) {
				throw new System.Exception("Delete of Model Projection failed.", ex);
			}
		}
		#endregion CaseProjectionQualifiers

		#region CaseProductProjections
		/// <summary>
		/// Writes the product projections of the qualifier: deletes, inserts or updates them by status
		/// </summary>
		/// <param name="struc"></param>
		/// <param name="updateHasData"></param>
		internal void writeCaseProductProjection(ref CaseProjectionQualifierStruc struc, Boolean updateHasData) {
			phdBaseListCl<CaseProductProjectionStruc> cppList = struc.productProjectionList;

			if (cppList == null) { return; }

			CaseProductProjectionStruc cppStruc;
			// Deletes are skipped when updateHasData is set. In that mode every projection is
			// written again as new under this qualifier.
			if (!updateHasData) {
				for (int i = 0; i < cppList.DeletedList.Count; i++) {
					cppStruc = cppList.DeletedList[i];
					this.deleteCaseProdProjection(ref cppStruc);
				}
			}
			// The list is walked from the end, so RemoveAt(i) does not shift entries that have not
			// been visited yet.
			for (int i = cppList.Count - 1; i >= 0; i--) {
				cppStruc = cppList[i];
				if (updateHasData) {
					cppStruc.Status = RecordStatus.Insert;
					cppStruc.CaseProjectionQualifierId = struc.CaseProjectionQualifierId;
				} else {
					// A new qualifier passes its fresh id and its IsNew status to children that
					// have no qualifier id yet (id 0 or less).
					if (struc.Status == RecordStatus.Insert && cppStruc.CaseProjectionQualifierId <= 0) {
						cppStruc.CaseProjectionQualifierId = struc.CaseProjectionQualifierId;
						cppStruc.Status = struc.Status;
					}
				}
				// For copied projections, the qualifier's id and status replace the child's,
				// whatever was set above.
				if (projectionsWereCopied) {
					cppStruc.CaseProjectionQualifierId = struc.CaseProjectionQualifierId;
					cppStruc.Status = struc.Status;
				}
				switch (cppStruc.Status) {
					case RecordStatus.Insert:
						insertCaseProdProjection(ref cppStruc);
						// Structs are value copies, so the updated id and status are written back
						// into the list.
						cppList[i] = cppStruc;
						TableIdCl.ProjectionsUpdated = true;
						break;
					case RecordStatus.Change:
						updateCaseProdProjection(ref cppStruc);
						cppList[i] = cppStruc;
						TableIdCl.ProjectionsUpdated = true;
						break;
					case RecordStatus.Delete:
						if (!updateHasData) {
							this.deleteCaseProdProjection(ref cppStruc);
							cppList.RemoveAt(i);
							TableIdCl.ProjectionsUpdated = true;
						}
						break;
				}
                // Model projections are processed for every entry, including one just removed from
                // the list, using the local copy.
                this.setAllModelProjections(ref cppStruc, updateHasData);
            }
			// The deletes have been issued, so the DeletedList is emptied to keep a later save
			// from deleting them again.
			cppList.DeletedList.Clear();
		}

		internal void insertCaseProdProjection(ref CaseProductProjectionStruc cppStruc) {
			this.updateProdProjection(ref cppStruc);
		}

		/// <summary>
		/// the new upsertProd procedure is based on upsertCorpPrdProj which was used by the Service/Controller
		/// for corp import
		/// </summary>
		/// <param name="cppStruc"></param>
		private void updateProdProjection(ref CaseProductProjectionStruc cppStruc) {
			Int32 prodProjId;
			bool closeDb = false;
			try {
				prodProjId = cppStruc.CaseProductProjectionId;
				this.PhdAdo.clearParameters();
				this.PhdAdo.AddInputParameter<Int32>("InCaseProjectionQualifierId", cppStruc.CaseProjectionQualifierId);
				this.PhdAdo.AddInputParameter<Int32>("inProductId", cppStruc.ProductId);
				this.PhdAdo.AddInputParameter<long>("InStartdate", cppStruc.StartDateOffset);
				//notice that the upsert_corp proc calls this QiOffset - convention is to use the models param name
				this.PhdAdo.AddInputParameter<Double>("InQi", cppStruc.QiOffset);
				this.PhdAdo.AddInputParameter<Double>("inBeginCumOffset", cppStruc.BeginCumOffset);
				this.PhdAdo.AddInputParameter<bool>("inlockMajorEur", cppStruc.LockMajorEUR);
				this.PhdAdo.AddInputParameter<Int32>("inModelProjId", 0);
				this.PhdAdo.AddOutputParameter<Int32>("retv");
				if (PhdAdo.State != ConnectionState.Open) {
					phdAdo.openConnection();
					closeDb = true;
				}
				// Index 7 is "retv", the eighth parameter added above. Adding or removing a
				// parameter before it requires changing this index. Inserts and updates both use
				// this upsert, which returns the product projection id.
				prodProjId = phdAdo.ExecuteNonQueryOut("cases.upsert_productProjection", CommandType.StoredProcedure, 7);
				cppStruc.CaseProductProjectionId = prodProjId;
				cppStruc.Status = RecordStatus.Clean;
			} catch (System.Exception ex) {
				//flag the transaction error for the caller, so CCClass.LoadService.Save can rollback the transaction
				phdAdo.TransactionError = true;
				throw new System.Exception("Insert of Case Product Projection.", ex);
			} finally {
				// The connection is closed only when it was opened here, and only if it is not
				// already closed.
				if (closeDb) {
					if (phdAdo.State != ConnectionState.Closed) { phdAdo.closeConnection(); }
				}
			}
		}
		internal void updateCaseProdProjection(ref CaseProductProjectionStruc cppStruc) {
			this.updateProdProjection(ref cppStruc);
		}

		private void deleteCaseProdProjection(ref CaseProductProjectionStruc cppStruc) {
			this.phdAdo.clearParameters();
			// The parameter name must match the name the procedure declares.
			this.phdAdo.AddInputParameter<Int32>("inCaseProjectionQuailifierId", cppStruc.CaseProjectionQualifierId);
			this.phdAdo.AddInputParameter<Int32>("inProductId", cppStruc.ProductId);
			this.phdAdo.CmdType = CommandType.StoredProcedure;
			this.phdAdo.CmdText = "cases.del_CaseProductProjection";
			try {
				this.phdAdo.ExecuteNonQuery();
				TableIdCl.ProjectionsUpdated = true;
			} catch (System.Exception ex) {
				throw new System.Exception("Delete of Case Product Projection failed.", ex);
			}
		}
		#endregion CaseProductProjections

		/// <summary>
		/// This clears projections for the scenario, case and projection qualifier of the current
		/// user, not for a qualifier passed in.
		/// </summary>
		internal void clearProjections() {
			this.phdAdo.clearParameters();
			this.phdAdo.AddInputParameter<Int32>("inScenId",PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
			this.phdAdo.AddInputParameter<Int32>("inCaseId", PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId);
			this.phdAdo.AddInputParameter<Int32>("inQualifierId", PRIVARA.Common.CurrentUserClass.Instance.ProjectionQualifierId);
			this.phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
			this.phdAdo.CmdText = "qualifierSb.clearProjections";
			this.phdAdo.ExecuteNonQuery();
			this.phdAdo.CloseReader();
		}

        #endregion write methods
	}
}
