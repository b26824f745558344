/*
 * Merges model depreciation methods and model cash templates from a source database into a target
 * database, and sets up the generic table merge for depreciation methods. Depreciation rows can be
 * upserted wholesale by a server-side stored procedure, or merged record by record through the
 * MergeCorporateTableCls built by Instance, which pairs source and target records by
 * case-insensitive label and records their id pairs in the match-keys class. Cash templates are
 * copied row by row, with their parent links remapped to target ids and each source/target id pair
 * written to a temp mapping table.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;

namespace PRIVARA.Merge
{
    public static class MergeModelDepreciationMethodsCls
    {
        /// <summary>
        /// Clears any leftover parameters from the shared target connection, then passes the source
        /// database name so the procedure reads and upserts everything on the server; the return
        /// value is whatever ExecuteNonQuery reports.
        /// </summary>
        public static int Add_CorpModelDepreciation(string sSrcDB, IPhdAdo phdAdoTrg)
        {
            try
            {
                phdAdoTrg.clearParameters();
                phdAdoTrg.AddInputParameter("srcDB", sSrcDB);
                phdAdoTrg.CmdText = "PhdMerge.Corp_UpsertModelDepreciation";
                phdAdoTrg.CmdType = CommandType.StoredProcedure;
                return phdAdoTrg.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertModelDepreciation in Add_CorpModelDepreciation.", ex);
            }
        }


        /// <summary>
        /// Copies every source cash template into the target under a label made unique there.
        /// Returns 1 when rows were copied and 0 when the source table is empty; in that case no
        /// temp table is created. Both connections are opened here if needed and are left open.
        /// </summary>
        public static int Add_ModelCashTemplate_WithDiffValues(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTrg)
        {
            string sql = "";
            try
            {
                if ((phdAdoSource.State != ConnectionState.Open))
                {
                    phdAdoSource.openConnection();
                }

                if ((phdAdoTrg.State != ConnectionState.Open))
                {
                    phdAdoTrg.openConnection();
                }

                DataTable dtSource = new DataTable();
                // The source name is concatenated directly before the table name, so it must be
                // empty (current database) or end with a separator, e.g. "SrcDb." gives
                // "SrcDb.Model.CashTemplate".
                sql = "SELECT ModelCashTemplateId,ParentId,Label,DoNotDelete,Notes,LinkNode.ToString(),LinkLevel FROM " + sSourceServerDBName + "Model.CashTemplate ORDER BY LinkLevel";
                dtSource = phdAdoSource.LoadDataTable(sql, "Model.CashTemplate");

                // One row per source row: column 0 is the 1-based position, column 1 the source
                // id, column 2 the target id.
                string[,] arrIdMapping = new string[dtSource.Rows.Count, 3];

                int i;
                if ((dtSource.Rows.Count > 0))
                {
                    i = 0;

                    MergeCorporateDataCls.Create_Drop_TempTableNew(phdAdoTrg, "TempMergeCorp_ModelCashTemplate", "Model.CashTemplate", "ModelCashTemplateId", "ModelCashTemplateIdSrc", "ModelCashTemplateIdTrg", "IsNewModelCashTemplateIdAdded");

                    foreach (DataRow drMain in dtSource.Rows)
                    {
                        string iModelCashTemplateId, iParentId, nLinkLevel;
                        string strLabel, strNewLabel, strDoNotDelete, strNotes, strLinkNodeToString;
                        string sSource, sTarget;
                        bool bresult;

                        iModelCashTemplateId = drMain[0].ToString();
                        iParentId = drMain[1].ToString();

                        strLabel = (drMain[2].ToString()).TrimEnd();
                        strNewLabel = MergeCorporateDataCls.AddDigitatEndofLabelNew(phdAdoTrg, strLabel, "Model.CashTemplate", "Label", "Label");

                        strDoNotDelete = drMain[3].ToString();
                        bresult = MergeCorporateDataCls.Get_BoolValuefromString(strDoNotDelete);
                        strNotes = drMain[4].ToString();
                        strLinkNodeToString = drMain[5].ToString();
                        strLinkNodeToString = "'" + strLinkNodeToString + "'";
                        nLinkLevel = drMain[6].ToString();

                        phdAdoTrg.clearParameters();
                        phdAdoTrg.AddInputParameter("@inLabel", strNewLabel.TrimEnd());
                        phdAdoTrg.AddInputParameter("@inMctId", Convert.ToInt32("-1"));
                        phdAdoTrg.AddInputParameter("@notes", strNotes);
                        phdAdoTrg.AddInputParameter("@outAutoId", Convert.ToInt32("0"));
                        // Non-root rows start with the source parent id, which is replaced below
                        // if that parent has already been mapped.
                        object oParentId = iParentId == "" ? DBNull.Value : Convert.ToInt32(iParentId); // a root keeps its own value
                        // Only rows already processed (j < i) are searched, so a parent whose row
                        // comes later in the LinkLevel order keeps its source id. Example: if
                        // source 5 was mapped to target 12, a child with ParentId 5 is sent with
                        // 12; a later duplicate of source 5 in the array would override it.
                        for (int j = 0; j < i && iParentId != ""; j++)
                        {
                            if (arrIdMapping[j, 1] == iParentId)
                                oParentId = Convert.ToInt32(arrIdMapping[j, 2]);
                        }
                        phdAdoTrg.AddInputParameter("@inParentId", oParentId);
                        phdAdoTrg.CmdText = "FiscalModels.UpsertFiscalModel";
                        phdAdoTrg.CmdType = CommandType.StoredProcedure;
                        phdAdoTrg.ExecuteNonQuery();

                        // Labels are wrapped as SQL string literals with embedded quotes doubled,
                        // because the lookups below build them into query text.
                        strLabel = "'" + strLabel.TrimEnd().Replace("'", "''") + "'";
                        strNewLabel = "'" + strNewLabel.TrimEnd().Replace("'", "''") + "'";

                        // Source id is found by the original label in the source table and target
                        // id by the new, uniquified label in the target table, which yields the
                        // pair that links the two records.
                        sSource = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTrg, "ModelCashTemplateId", sSourceServerDBName + "Model.CashTemplate", "Label", strLabel, "Source");
                        sTarget = MergeCorporateDataCls.Get_ValuefromTable(phdAdoTrg, phdAdoTrg, "ModelCashTemplateId", "Model.CashTemplate", "Label", strNewLabel, "");

                        sql = "Insert into PhdMerge.TempMergeCorp_ModelCashTemplate(ModelCashTemplateIdSrc, ModelCashTemplateIdTrg, IsNewModelCashTemplateIdAdded) Values(";
                        sql += sSource + "," + sTarget + ",'" + (1).ToString() + "')";
                        // Each copied row is flagged as newly added in the mapping table.
                        phdAdoTrg.ExecuteNonQuery(sql);

                        arrIdMapping[i, 0] = (i + 1).ToString();
                        arrIdMapping[i, 1] = sSource;
                        arrIdMapping[i, 2] = sTarget;
                        i = i + 1;
                    }

                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            catch (Exception ex)
            {
                // Flags the target connection's transaction as failed before logging and
                // rethrowing, so the caller can act on the failed merge.
                phdAdoTrg.TransactionError = true;
                MergeCls.MergeLogger("Error merging Add_ModelCashTemplate_WithDiffValues Table." + ex, ex);

                throw new Exception("Error in Add_ModelCashTemplate_WithDiffValues().", ex);
            }
        }

        /// <summary>
        /// Registers the match-keys object with the parent before building the merge, so the merge
        /// records its id pairs in that same list. Both tables load without children.
        /// </summary>
        public static MergeCorporateTableCls<ModelDepreciationMethodsStruc> Instance(MergeCls parentMergeCls
            , string sourceDalLabel
            , string targetDalLabel)
        {
            ModelDepreciationMethodsMatchKeysClass matchKeysClass = new ModelDepreciationMethodsMatchKeysClass(parentMergeCls);
            parentMergeCls.AddMatchingKeys(MergeTableEnum.ModelDepreciationMethods, matchKeysClass);

            IGetAll<ModelDepreciationMethodsStruc> sourceTable
                = ModelDepreciationMethodsClass.ModelDepreciationMethodsClassNewInstance(sourceDalLabel);
            IGetAll<ModelDepreciationMethodsStruc> targetTable = null;

            // The default DAL reuses the shared instance; any other label gets a new instance
            // bound to the parent's merge target connection.
            if (targetDalLabel == phdSqlDalCl.DefaultDal)
            {
                targetTable = ModelDepreciationMethodsClass.ModelDepreciationMethodsClassInstance;
            }
            else
            {
                var modelDepreciationMethodsClass = ModelDepreciationMethodsClass.ModelDepreciationMethodsClassNewInstance(targetDalLabel);
                modelDepreciationMethodsClass.PhdAdoClass = parentMergeCls.MergeTargetIPhdAdo;
                targetTable = modelDepreciationMethodsClass;
            }

            sourceTable.WithChildren = false;
            targetTable.WithChildren = false;

            return new MergeCorporateTableCls<ModelDepreciationMethodsStruc>
                (parentMergeCls
                , sourceTable
                , targetTable
                , new ModelDepreciationMethodsMergeComparer()
                , matchKeysClass
                );
        }
    }

    /// <summary>
    /// Keeps source/target id pairs for merged depreciation methods; apart from id lookup and
    /// insert setup, its hooks do nothing or report no conflict.
    /// </summary>
    public class ModelDepreciationMethodsMatchKeysClass : IMatchKeys<ModelDepreciationMethodsStruc>
    {
        private MergeCls _mergeCls;

        private struct ModelDepreciationMethodsMatchKeys
        {
            public int targetKey;
            public int sourceKey;
        }

        /// <summary>
        /// Duplicates are not rejected; lookups return the first matching pair.
        /// </summary>
        private System.Collections.Generic.List<ModelDepreciationMethodsMatchKeys> matchList
            = new System.Collections.Generic.List<ModelDepreciationMethodsMatchKeys>();

        public ModelDepreciationMethodsMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        public bool LoadToDataTable(ref DataTable dt)
        {
            // Always reports that nothing was loaded and leaves dt unchanged.
            return false;
        }

        public void Add(ModelDepreciationMethodsStruc sourceStruc, ModelDepreciationMethodsStruc targetStruc
            , MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            ModelDepreciationMethodsMatchKeys structure;
            structure = new ModelDepreciationMethodsMatchKeys();

            structure.sourceKey = sourceStruc.ModelDepreciationMethodsId;
            structure.targetKey = targetStruc.ModelDepreciationMethodsId;

            matchList.Add(structure);
        }

        public object GetMatchList()
        {
            return matchList;
        }

        /// <summary>
        /// On a match only the id of the returned struct is filled; on no match (FindIndex gives
        /// -1) a default struct is returned with false.
        /// </summary>
        public bool GetSourceKey(ModelDepreciationMethodsStruc targetStruc, out ModelDepreciationMethodsStruc sourceStruc)
        {
            sourceStruc = new ModelDepreciationMethodsStruc();
            int keyIdx = matchList.FindIndex(
                    x =>
                        x.targetKey == targetStruc.ModelDepreciationMethodsId
                    );
            if (keyIdx >= 0 && keyIdx < matchList.Count)
            {
                sourceStruc.ModelDepreciationMethodsId = matchList[keyIdx].sourceKey;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same lookup in the opposite direction, searching by source id.
        /// </summary>
        public bool GetTargetKey(ModelDepreciationMethodsStruc sourceStruc, out ModelDepreciationMethodsStruc targetStruc)
        {
            targetStruc = new ModelDepreciationMethodsStruc();
            int keyIdx = matchList.FindIndex(
                x =>
                    x.sourceKey == sourceStruc.ModelDepreciationMethodsId
                );
            if (keyIdx >= 0 && keyIdx < matchList.Count)
            {
                targetStruc.ModelDepreciationMethodsId = matchList[keyIdx].targetKey;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every record is inserted: the id is reset to -1 and the status set to Insert.
        /// </summary>
        public void SetInsertFields(ref ModelDepreciationMethodsStruc sourceStruc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            sourceStruc.ModelDepreciationMethodsId = -1;
            sourceStruc.Status = PRIVARA.Common.RecordStatus.Insert;
        }

        /// <summary>
        /// Never reports a unique conflict, so the merge does not need MakeUnique to resolve one.
        /// </summary>
        public bool IsDatabaseUniqueConflict(ModelDepreciationMethodsStruc struc, out string tableFieldName, out string uniqueConflict)
        {
            tableFieldName = "ModelDepreciationMethods";
            uniqueConflict = string.Empty;
            return false;
        }

        /// <summary>
        /// Returns true without changing the struct or list; errorMsg holds only the label text.
        /// </summary>
        public bool MakeUnique(ref System.Collections.Generic.List<ModelDepreciationMethodsStruc> targetList
            , ref ModelDepreciationMethodsStruc struc
            , out string errorMsg
            , int targetListUpdateIdx = -1)
        {
            errorMsg = struc.Label + " in ModelDepreciationMethods.";
            return true;
        }

        /// <summary>
        /// Depreciation methods have no foreign keys translated here; always succeeds.
        /// </summary>
        public bool TranslateForeignKeys(ref ModelDepreciationMethodsStruc sourceStruc, out string errorMsg)
        {
            errorMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// Always returns false after an insert.
        /// </summary>
        public bool AfterInsert(ref ModelDepreciationMethodsStruc insertedStruc, ModelDepreciationMethodsStruc origStruc)
        {
            return false;
        }
    }

    /// <summary>
    /// Compares and rewrites a depreciation method's label, with a 60-character limit.
    /// </summary>
    public class ModelDepreciationMethodsCompareStrucLabelString : ICompareStrucString<ModelDepreciationMethodsStruc>
    {
        public int CompareStrucString(ModelDepreciationMethodsStruc x, string y)
        {
            // Case-sensitive, culture-aware comparison; a null label sorts before any string.
            return string.Compare(x.Label, y);
        }

        public int MaxStringLength()
        {
            return 60;
        }

        public void UpdateStruc(ref ModelDepreciationMethodsStruc x, string newStr)
        {
            x.Label = newStr;
            // A record still pending insert keeps Insert status so it is not turned into an
            // update.
            if (x.Status != PRIVARA.Common.RecordStatus.Insert)
                x.Status = PRIVARA.Common.RecordStatus.Change;
        }
    }

    public class ModelDepreciationMethodsMergeComparer : System.Collections.Generic.IComparer<ModelDepreciationMethodsStruc>
    {
        /// <summary>
        /// Case-insensitive, so "Straight Line" and "straight line" compare as 0 and are treated as
        /// the same method; two null labels are also equal.
        /// </summary>
        public int Compare(ModelDepreciationMethodsStruc sourceStruc, ModelDepreciationMethodsStruc targetStruc)
        {
            return string.Compare(sourceStruc.Label, targetStruc.Label, true);
        }
    }
}
