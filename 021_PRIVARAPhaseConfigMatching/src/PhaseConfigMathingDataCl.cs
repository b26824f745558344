using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using System.Collections.Generic;

namespace PRIVARA.PhaseConfig.Matching
{
    /// <summary>
    /// Static helpers for the merge scratch tables, each holding source-id to target-id pairs in
    /// the PhdMerge schema. Every method opens the target connection itself and closes it in
    /// finally, so callers need not hold it open.
    /// </summary>
    public static class PhaseConfigMathingDataCl
    {
        #region :: Create Temp Table if not found, else Drop and Create the one ::

        /// <summary>
        /// Creating the temp table and removing old one if any
        /// </summary>
        /// <param name="objPhdAdoTarget"></param>
        /// <param name="sCreateTmpTblName"></param>
        /// <param name="sTmpTblFieldNameSRC"></param>
        /// <param name="sTmpTblFieldNameTRG"></param>
        public static bool Create_Drop_TempTable(IPhdAdo objPhdAdoTarget, string sCreateTmpTblName, string sTmpTblFieldNameSRC, string sTmpTblFieldNameTRG)
        {
            string sSql = "";
            objPhdAdoTarget.openConnection();
            try
            {
                // Callers pass the bare table name. The schema prefix is added here, so a name
                // that already carries "PhdMerge." would end up prefixed twice.
                sCreateTmpTblName = "PhdMerge." + sCreateTmpTblName;
                // Creating the temporary table
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('" + sCreateTmpTblName.Replace("'", "''") + "')";
                // An existing table is dropped and created again, so any mappings stored earlier
                // under this name are lost.
                if (objPhdAdoTarget.ExecuterScalar<int>(sSql, System.Data.CommandType.Text) > 0)
                {
                    //  dropping old one and creating the new one
                    sSql = "DROP TABLE " + sCreateTmpTblName;
                    
                    objPhdAdoTarget.ExecuteNonQuery(sSql);

                    // Both columns are plain ints with no key or unique constraint, so the same
                    // source id can be inserted more than once.
                    sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int])";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                else
                {
                    // creating the new one
                    sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int])";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is wrapped with the method name, and the original exception is kept
                // as the inner exception.
                throw new Exception("Error in Create_Drop_TempTable().", ex);
            }
            finally
            {
                // This runs even when the method is called from InsertMappingRow, and that call is
                // made while the caller's connection is open.
                objPhdAdoTarget.closeConnection();
            }
        }
        #endregion
        #region :: Mapping the matching ids ::

        /// <summary>
        /// Inserting the mapping ids in temp table, create a new teamp table if doesn't exits
        /// </summary>
        /// <param name="objPhdAdoTarget"></param>
        /// <param name="sCreateTmpTblName"></param>
        /// <param name="sTmpTblFieldNameSRC"></param>
        /// <param name="sTmpTblFieldNameTRG"></param>
        /// <param name="srcId"></param>
        /// <param name="trgId"></param>
        /// <returns></returns>
        public static bool InsertMappingRow(IPhdAdo objPhdAdoTarget, string sCreateTmpTblName, string sTmpTblFieldNameSRC, string sTmpTblFieldNameTRG, int srcId, int trgId)
        {
            string sSql = "";
            objPhdAdoTarget.openConnection();
            try
            {
                // PhdMerge_PhaseConfig_TempTable
                // check to see if the temp table exists.
                string sOrgTmpTblName = sCreateTmpTblName;
                // The original name is kept in sOrgTmpTblName because Create_Drop_TempTable adds
                // the prefix again itself.
                sCreateTmpTblName = "PhdMerge." + sCreateTmpTblName;
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('" + sCreateTmpTblName.Replace("'", "''") + "')";
                if (objPhdAdoTarget.ExecuterScalar<int>(sSql, System.Data.CommandType.Text) > 0)
                {
                    //  insering the source and target ids into temp table
                    sSql = "INSERT INTO " + sCreateTmpTblName + " VALUES(" + srcId.ToString() + ", " + trgId.ToString() + ")";
                    // The values are listed by position, so the source column must come first, as
                    // Create_Drop_TempTable creates it.
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                else
                {
                    // creating the temp table and inserting the source and target ids into it
                    Create_Drop_TempTable(objPhdAdoTarget, sOrgTmpTblName, sTmpTblFieldNameSRC, sTmpTblFieldNameTRG);
                    //  insering the source and target ids into temp table
                    sSql = "INSERT INTO " + sCreateTmpTblName + " VALUES(" + srcId.ToString() + ", " + trgId.ToString() + ")";
                    // This insert runs after Create_Drop_TempTable has closed the connection in
                    // its finally block.
                    objPhdAdoTarget.ExecuteNonQuery(sSql);

                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in InsertMappingRow().", ex);
            }
            finally
            {
                objPhdAdoTarget.closeConnection();
            }
        }

        /// <summary>
        /// Getting the target Id using the given source id
        /// </summary>
        /// <param name="objPhdAdoTarget"></param>
        /// <param name="tempTableName"></param>
        /// <param name="tmpSrcIdCol"></param>
        /// <param name="tmpTrgIdCol"></param>
        /// <param name="srcId"></param>
        /// <returns></returns>
        public static int GetMatchingId(IPhdAdo objPhdAdoTarget, string tempTableName,
                                        string tmpSrcIdCol, string tmpTrgIdCol, int srcId)
        {
            string sSql = "";
            int id = 0;
            objPhdAdoTarget.openConnection();
            try
            {
                // PhdMerge_PhaseConfig_TempTable
                tempTableName = "PhdMerge." + tempTableName;
                sSql = "SELECT " + tmpTrgIdCol + " FROM " + tempTableName + " WHERE " + tmpSrcIdCol + " = " + srcId.ToString() + "";
                // A scalar query returns only the first row, so if the source id was stored more
                // than once, one of its target ids is returned.
                id = objPhdAdoTarget.ExecuterScalar<int>(sSql, System.Data.CommandType.Text);
                return id;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in GetMatchingId().", ex);
            }
            finally
            {
                objPhdAdoTarget.closeConnection();
            }
        }

        /// <summary>
        /// Getting mapping dictionary to update child tables
        /// </summary>
        /// <param name="objPhdAdoTarget"></param>
        /// <param name="tempTableName"></param>
        /// <param name="tmpSrcIdCol"></param>
        /// <param name="tmpTrgIdCol"></param>
        /// <returns></returns>
        public static Dictionary<int, int> GetProdMappingTable(IPhdAdo objPhdAdoTarget, string tempTableName,
                                        string tmpSrcIdCol, string tmpTrgIdCol)
        {
            var idMappedDictionary = new Dictionary<int, int>();
            string sSql = "";
            objPhdAdoTarget.openConnection();
            try
            {
                tempTableName = "PhdMerge." + tempTableName;
                sSql = "SELECT " + tmpSrcIdCol + ", " + tmpTrgIdCol + " FROM " + tempTableName +
                       " WHERE " + tmpSrcIdCol + " != " + tmpTrgIdCol;
                objPhdAdoTarget.ExecuteReader(sSql);
                while(objPhdAdoTarget.Read())
                {
                    int prevSrcId = objPhdAdoTarget.GetInt32(0);
                    int newTrgId = objPhdAdoTarget.GetInt32(1);
                    // Dictionary.Add throws on a repeated source id, and the error then surfaces
                    // as the wrapped exception below.
                    idMappedDictionary.Add(prevSrcId, newTrgId);
                }
                return idMappedDictionary;
            }
            catch (Exception ex)
            {
                // The message names GetMatchingId even though the failure came from this method.
                throw new Exception("Error in GetMatchingId().", ex);
            }
            finally
            {
                objPhdAdoTarget.closeConnection();
            }
        }
        #endregion
    }
}
