/*
 * Copies case data from a source database into a target database during a merge, using PhdMerge
 * mapping tables that pair source ids with target ids for cases, scenarios, qualifiers and fiscal
 * templates. The static methods build T-SQL in which sSourceServerDBName sits directly before each
 * source schema name, so it must either be empty or end with its own separator, e.g. "SrcDb.", and
 * they run that SQL on the target connection. Multipliers and fiscal models are deleted and then
 * reinserted, while scenario reports go through MERGE. CaseMatchKeysClass keeps source/target case
 * id pairs in memory and writes them to a DataTable tagged as the case table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities;

namespace PRIVARA.Merge
{
	public partial class MergeCaseMatchingCls
	{
		#region SPECIFY Case KEY STRUCTURE

		/// <summary>
		/// Adds nothing but a constructor, making the namespace-level CaseMatchKeysClass reachable
		/// under MergeCaseMatchingCls.
		/// </summary>
		public class CaseMatchKeysClass : PRIVARA.Merge.CaseMatchKeysClass
		{
			public CaseMatchKeysClass(MergeCls mergeCls) : base(mergeCls) { }
		}
		#endregion

		/// <summary>
		/// Handles only one group of cases per call: the IsNewCaseAdded filter equals
		/// bAddorSkipNewCases, so true touches only newly added cases and false only existing ones.
		/// For that group, target multipliers in mapped scenarios are deleted and the source values
		/// are copied in under the target case and scenario ids.
		/// </summary>
		public static bool AddUpdateTRG_Cases_MultipliersVolume_Values(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName, bool bAddorSkipNewCases, string sCorpSrcScenId, string sTRGScenarioId)
		{
			string sQuery;

			// Add case multiplie Case ID's in the sql text.  Use the Set Context_Info value of 0x01010101 (since we can't use @myContext within SET CONTEXT_INFO!),
			// which tells the trigger to not calculate the new value, but leave untouched the value being inserted.
			sQuery =
				"SET CONTEXT_INFO 0x01010101; " +
				 "DELETE cm FROM Cases.Multipliers cm " +
				"INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cm.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = " +
					(bAddorSkipNewCases ? "1 " : "0 ") +
				"INNER JOIN PhdMerge.TempMerge_CorpScenario cs ON cm.ScenarioId = cs.CorpScenIdTrg; " +
				"INSERT INTO Cases.Multipliers(ScenarioId, CaseId, CaseMultiplier, VolumeMultiplier) " +
				"SELECT cs.CorpScenIdTrg, t.CaseCaseIdTrg, scm.CaseMultiplier, scm.VolumeMultiplier FROM " + sSourceServerDBName + "Cases.Multipliers scm " +
				"INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scm.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " 
					+ (bAddorSkipNewCases ? "1 " : "0 ") +
				"INNER JOIN PhdMerge.TempMerge_CorpScenario cs ON cs.CorpScenIdSrc = scm.ScenarioId; ";

			// The delete and the insert run as one batch, so the CONTEXT_INFO set at its start is
			// still in effect when the insert fires the trigger.
			try
			{
				phdAdoTRG.ExecuteNonQuery(sQuery);
				return true;
			}
			catch (Exception ex)
			{
				// The message embeds the full text of ex and also keeps ex as the inner exception,
				// so callers get both.
				throw new Exception("Error in AddUpdateTRG_Cases_MultipliersVolume_Values()." + ex, ex);
			}
		}//End of AddUpdateTRG_Cases_MultipliersVolume_Values()

		/// <summary>
		/// Runs only when the first cell of s2DArr_AllCaseCases parses to a positive number. It
		/// maps the source scenario's HasStaticVariables qualifiers to target qualifiers, deletes
		/// the target fiscal models for those qualifiers, reads the matching source rows, resolves
		/// each template id and bulk inserts the result. sSelValNewExist "New" selects newly added
		/// cases (flag 1) and "Existing" selects existing cases (flag 0).
		/// </summary>
		public static bool Add_TRG_CaseFiscalModels(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string sSourceScenarioId, string sTargetScenarioId, string[,] s2DArr_AllCaseCases, string sSelValNewExist)
		{
			int i;
			string sSQLText = "";
			string strcaseId;
			string sQualifierId;
			string strTrgModelCashTemplateId;
			int trgmodelcashtemplateId;
			DataTable dtCaseFiscal = new DataTable();

			//Case Fiscal Model will be deleted if 'Replace Existing' and inserted based on 'Case and Qualifier'.If new case is added - case fiscal model will be added for new cases and existing - if data is beter than target
			//Case Fiscal data needs to be refreshed for all cases that are newly added as well as existing cases, so no where condition for case
			try
			{
				strcaseId = strTrgModelCashTemplateId = "";
				MergeCls.sMsg_CaseMerge = "";
				// A cell that is not numeric throws here and comes back as the wrapped exception
				// below.
				if (Convert.ToInt32(s2DArr_AllCaseCases[0, 0]) > 0) //if TempMerge_CorpModelCashTemplate exists
				{
					string lsSrcQualifier = MergeCls.ListToString(MergeCls.GetScenQualifiersByType(phdAdoSource, (int)PRIVARA.Common.CorpQualifierTypeEnum.HasStaticVariables, sSourceScenarioId));
					//convert list<string> to SQL List
					List<int> lsTrgQualifier = MergeCls.QueryToList(phdAdoTarget, "select TrgQualifierId from PhdMerge.TempMerge_CorpQualifier where SrcQualifierId in " + lsSrcQualifier);
					string trgQual = MergeCls.ListToString(lsTrgQualifier);

					// The column names match Cases.FiscalModels and receive the rows that are bulk
					// inserted at the end.
					dtCaseFiscal.Columns.Add("CaseId", typeof(int));
					dtCaseFiscal.Columns.Add("QualifierId", typeof(int));
					dtCaseFiscal.Columns.Add("ModelCashTemplateId", typeof(int));

					if (sSelValNewExist == "New")
					{
						sSQLText = "Delete fm from Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdTrg and fm.QualifierId in " + trgQual + "WHERE t.IsNewCaseAdded = 1";
						phdAdoTarget.ExecuteNonQuery(sSQLText);

						// isnull turns a missing template mapping into -1, so the loop can tell
						// unmapped templates from mapped ones.
						sSQLText = "SELECT t.CaseCaseIdTrg,tq.TrgQualifierId, ModelCashTemplateId,isnull(tmf.trgModelCashTemplateId,-1) "
							        + "FROM  " + sSourceServerDBName + "Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdSrc and fm.QualifierId in "
						            + lsSrcQualifier + "  "
						            + "inner join PhdMerge.TempMerge_CorpQualifier tq on tq.SrcQualifierId = fm.QualifierId "
						            + "left outer join PhdMerge.TempMerge_ModelFiscal tmf on tmf.srcModelCashTemplateId = ModelCashTemplateId "
						            + "Where t.IsNewCaseAdded = 1 order by t.CaseCaseIdTrg  ";

					}
					if (sSelValNewExist == "Existing")
					{
						sSQLText = "Delete fm from Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdTrg and fm.QualifierId in " + trgQual + "WHERE t.IsNewCaseAdded = 0";
						phdAdoTarget.ExecuteNonQuery(sSQLText);

						sSQLText = "SELECT t.CaseCaseIdTrg,tq.TrgQualifierId,ModelCashTemplateId,isnull(tmf.trgModelCashTemplateId,-1) "
									+"FROM  " + sSourceServerDBName + "Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdSrc and fm.QualifierId in "
						            +lsSrcQualifier + "  "
						            +"inner join PhdMerge.TempMerge_CorpQualifier tq on tq.SrcQualifierId = fm.QualifierId "
						            +"left outer join PhdMerge.TempMerge_ModelFiscal tmf on tmf.srcModelCashTemplateId = ModelCashTemplateId "
						            +"Where t.IsNewCaseAdded = 0 order by t.CaseCaseIdTrg  ";
					}

					// The query runs on the target connection but reads the source table through
					// the sSourceServerDBName prefix.
					DataTable DT1 = new DataTable();
					DT1 = phdAdoTarget.LoadDataTable(sSQLText, "Cases.FiscalModels");
					strcaseId = "";
					if (DT1.Rows.Count > 0)
					{
						i = 0;
						// This repeats the outer check and is always true at this point.
						if (Convert.ToInt32(s2DArr_AllCaseCases[0, 0]) > 0)
						{
							foreach (DataRow dr in DT1.Rows)
							{
								// i advances in step with dr, so both address the same row. Column
								// 0 is the target case id, 2 the source template id and 3 the
								// mapped target template id or -1.
								strcaseId = DT1.Rows[i][0].ToString().TrimEnd();
								int intSrcModelCashTemplateId = Convert.ToInt32(DT1.Rows[i][2].ToString().TrimEnd());
								trgmodelcashtemplateId = Convert.ToInt32(DT1.Rows[i][3].ToString().TrimEnd());
								sQualifierId = dr[1].ToString();
								// Any resolved id below 1 falls back to Import.MergedId. For
								// example, source template 5 with no mapping row gives -1 here, so
								// the value becomes Import.MergedId(5).
								if (trgmodelcashtemplateId < 1)
								{
									trgmodelcashtemplateId = Import.MergedId(intSrcModelCashTemplateId);
								}
								// A resolved id of 0 drops the row, so that case and qualifier get
								// no fiscal model in the target.
								if (trgmodelcashtemplateId != 0)
								{
									strTrgModelCashTemplateId = trgmodelcashtemplateId.ToString();
									// The values are strings, and the int columns of the DataTable
									// convert them, e.g. "42" becomes 42.
									dtCaseFiscal.Rows.Add(strcaseId, sQualifierId, strTrgModelCashTemplateId);
								}
								i = i + 1;
							}
						}
					}
					if (dtCaseFiscal.Rows.Count > 0)
					{
						phdAdoTarget.bulkInsert("Cases.FiscalModels", dtCaseFiscal, false);
					}
					MergeCls.sMsg_CaseMerge = "Case Fiscal Models Merged.";
				}
				else
				{
					// This path still returns true; only the shared message records that nothing
					// was merged.
					MergeCls.sMsg_CaseMerge = "Case Fiscal Models not merged, TempMerge_CorpModelCashTemplate doesn't exist";
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Exception("Error in Add_TRG_CaseFiscalModels()." + ex, ex);
			}
		}//End of Add_TRG_CaseFiscalModels()
			
        /// <summary>
        /// To add/update case scenario reports for each case selected 
        /// </summary>
        public static bool MergeCaseScenarioReport(IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string sSourceCorpScenId)
        {
            // Both dictionary lookups happen before the try, so a missing key propagates to the
            // caller and is neither logged nor returned as false.
            int iMergeCaseCases = dictSelectedUserCaseAttbs[UIResources.GeneralInfo] == true ? 1 : 0;
            int iMergeEcoOptions = dictSelectedUserCaseAttbs[UIResources.EcoOptions] == true ? 1 : 0;

            string sQueryText;

            try
            {
                // Parsing first means only a number is written into the DECLARE. A non-numeric id
                // throws, and the catch below logs it and returns false.
                int iSourceCorpScenId = int.Parse(sSourceCorpScenId);
                // Existing target rows are overwritten only when eco options were selected.
                // Unmatched rows are inserted for new cases only when @addNewCases is set, and for
                // existing cases only when General Info was selected. The second MERGE also copies
                // scenario 1 rows for those cases, insert-only, whenever the source scenario is not 1 itself.
                sQueryText = @"
                DECLARE @inScenId int = " + iSourceCorpScenId.ToString() + @"
                DECLARE @mergeCaseCases int = "+ iMergeCaseCases.ToString() + @"
                DECLARE @mergeEcoOptions int = " + iMergeEcoOptions.ToString() + @"
                DECLARE @addNewCases int = "+ (bAddorSkipNewCases ? "1" : "0" )+@"

                MERGE cases.ScenarioReport AS target USING
                (SELECT cs.CorpScenIdTrg, tc.CaseCaseIdTrg, scsr.ExcludeSum, scsr.ExcludeVol, scsr.ExcludeCash, tc.IsNewCaseAdded
                FROM "+sSourceServerDBName+@"Cases.ScenarioReport scsr
                INNER JOIN PhdMerge.TempMerge_CorpScenario cs ON cs.CorpScenIdSrc = scsr.ScenarioId
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId tc ON tc.CaseCaseIdSrc = scsr.CaseId) AS
                source(ScenarioId, CaseId, ExcludeSum, ExcludeVol, ExcludeCash, IsNewCaseAdded)
                ON source.ScenarioId = target.ScenarioId AND source.CaseId = target.CaseId
                WHEN MATCHED AND @mergeEcoOptions = 1 THEN
                UPDATE SET ExcludeSum = source.ExcludeSum, ExcludeVol = source.ExcludeVol, ExcludeCash = source.ExcludeCash 
                WHEN NOT MATCHED AND ((source.IsNewCaseAdded = 1 AND @addNewCases = 1) OR (source.IsNewCaseAdded = 0 AND @mergeCaseCases = 1)) THEN
                INSERT(ScenarioId, CaseId, ExcludeSum, ExcludeVol, ExcludeCash)
                VALUES(source.ScenarioId, source.CaseId, source.ExcludeSum, source.ExcludeVol, source.ExcludeCash);

                IF @inScenId <> 1
                BEGIN
                MERGE cases.ScenarioReport AS target USING
                (SELECT 1, tc.CaseCaseIdTrg, scsr.ExcludeSum, scsr.ExcludeVol, scsr.ExcludeCash
                    FROM " + sSourceServerDBName + @"Cases.ScenarioReport scsr
	                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId tc ON tc.CaseCaseIdSrc = scsr.CaseId AND scsr.ScenarioId = 1
	                    AND ((tc.IsNewCaseAdded = 1 AND @addNewCases = 1) OR (tc.IsNewCaseAdded = 0 AND @mergeCaseCases = 1))) AS
                    source(ScenarioId, CaseId, ExcludeSum, ExcludeVol, ExcludeCash)
                    ON source.ScenarioId = target.ScenarioId AND source.CaseId = target.CaseId
                    WHEN NOT MATCHED THEN
                    INSERT(ScenarioId, CaseId, ExcludeSum, ExcludeVol, ExcludeCash)
                VALUES(source.ScenarioId, source.CaseId, source.ExcludeSum, source.ExcludeVol, source.ExcludeCash);
                END
            ";

                // All values are written into the DECLARE statements of the batch rather than
                // passed as command parameters.
                phdAdo.clearParameters();
                phdAdo.ExecuteNonQuery(sQueryText);
                return true;
            }
            catch (Exception e)
            {
                // Unlike the two methods above, this one reports failure through the shared
                // message and the log and returns false instead of throwing.
                MergeCls.sMsg_CaseMerge = "Error in MergeCaseScenarioReport()." + e;
                MergeCls.MergeLogger("Error in MergeCaseScenarioReport().", e);
            }
            return false;
        }//MergeCaseScenarioReport() ends 
	}
	//public class MergeCaseMatchingCls

	public class CaseMatchKeysClass : IMatchKeys<CaseMatchStruc>
	{
		private MergeCls _mergeCls;
		/// <summary>
		/// Returns the live list typed as object, so callers must cast it to
		/// List&lt;CaseMatchStruc&gt;.
		/// </summary>
		public object GetMatchList() { return matchList; }
		private List<CaseMatchStruc> matchList = new List<CaseMatchStruc>();

		public CaseMatchKeysClass(MergeCls mergeCls) { _mergeCls = mergeCls; }

		/// <summary>
		/// Adds three non-null int columns, so dt must not already contain columns with these
		/// names. Each pair becomes one row tagged CaseCases with the target id before the source
		/// id, e.g. source 7 matched to target 12 gives (CaseCases, 12, 7).
		/// </summary>
		public bool LoadToDataTable(ref DataTable dt)
		{
			dt.Columns.Add("TableId", typeof(int)).AllowDBNull = false;
			dt.Columns.Add("TargetId", typeof(int)).AllowDBNull = false;
			dt.Columns.Add("SourceId", typeof(int)).AllowDBNull = false;
			foreach (var match in matchList)
			{
				dt.Rows.Add(new object[] { MergeTableEnum.CaseCases, match.TargetCaseId, match.SourceCaseId });
			}
			return true;
		}

		/// <summary>
		/// Keeps only the source id of the first argument and the target id of the second.
		/// crudAction is ignored and duplicate pairs are not checked.
		/// </summary>
		public void Add(CaseMatchStruc sourceStruc, CaseMatchStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
		{
			matchList.Add(new CaseMatchStruc { SourceCaseId = sourceStruc.SourceCaseId, TargetCaseId = targetStruc.TargetCaseId });
		}

		public bool GetSourceKey(CaseMatchStruc targetStruc, out CaseMatchStruc sourceStruc)
		{
			// FindIndex returns the first match, so a duplicate target id added later is never
			// returned. When there is no match, the out value is a new CaseMatchStruc and the
			// method returns false.
			int idx = matchList.FindIndex(x => x.TargetCaseId == targetStruc.TargetCaseId);
			sourceStruc = idx >= 0 ? matchList[idx] : new CaseMatchStruc();
			return idx >= 0;
		}

		public bool GetTargetKey(CaseMatchStruc sourceStruc, out CaseMatchStruc targetStruc)
		{
			// Works the same way as GetSourceKey, but searches by source id.
			int idx = matchList.FindIndex(x => x.SourceCaseId == sourceStruc.SourceCaseId);
			targetStruc = idx >= 0 ? matchList[idx] : new CaseMatchStruc();
			return idx >= 0;
		}

		/// <summary>
		/// Every record is marked for insertion and sourceStruc is left unchanged.
		/// </summary>
		public void SetInsertFields(ref CaseMatchStruc sourceStruc, out SkipInsertOptions skipInsert)
		{
			skipInsert = SkipInsertOptions.insertRecord;
		}

		/// <summary>
		/// Never reports a unique conflict, so callers always proceed as if none exists.
		/// </summary>
		public bool IsDatabaseUniqueConflict(CaseMatchStruc struc, out string tableFieldName, out string uniqueConflict)
		{
			tableFieldName = string.Empty;
			uniqueConflict = string.Empty;
			return false;
		}

		/// <summary>
		/// Reports success without changing targetList or struc.
		/// </summary>
		public bool MakeUnique(ref List<CaseMatchStruc> targetList, ref CaseMatchStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
		{
			errorMsg = string.Empty;
			return true;
		}

		/// <summary>
		/// Returns success and leaves the case ids untranslated.
		/// </summary>
		public bool TranslateForeignKeys(ref CaseMatchStruc sourceStruc, out string errorMsg)
		{
			errorMsg = string.Empty;
			return true;
		}

		/// <summary>
		/// Performs nothing after an insert and always returns false.
		/// </summary>
		public bool AfterInsert(ref CaseMatchStruc insertedStruc, CaseMatchStruc origStruc) { return false; }
	}
}//End of namespace
