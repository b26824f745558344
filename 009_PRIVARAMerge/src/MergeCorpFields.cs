/*
 * Copies corporate fields, reservoirs and zones from a source database into the target.
 * MergeCorpFieldsCls runs one stored procedure for the bulk upsert and also has SQL-text passes
 * that insert source reservoirs and zones missing from the target. Each pass loads source and
 * target rows into string arrays and treats a child row as present only when both its label and
 * its parent's label match a target row. Before inserting, it translates the parent id through the
 * parent's label, so fields must exist before reservoirs and reservoirs before zones. The
 * remaining classes connect Corp.Fields to the MergeCls framework, matching fields by Label
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.Corp;
namespace PRIVARA.Merge
{
    /// <summary>
    /// Holds no state. Its instance methods use no fields, and the helpers are static.
    /// </summary>
    public class MergeCorpFieldsCls
    {      
        public MergeCorpFieldsCls(int iVal)
        {
        }
         
        /// <summary>
        /// Calls PhdMerge.Corp_UpsertFieldsResrviorsZones with the source database name, after
        /// clearing parameters left on phdAdo, and returns the count from ExecuteNonQuery. Failures
        /// are rethrown wrapped.
        /// </summary>
        public int Add_CorpFRZ(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                phdAdo.CmdText = "PhdMerge.Corp_UpsertFieldsResrviorsZones";
                phdAdo.CmdType = CommandType.StoredProcedure;
                return phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            { throw new Exception("Error in SP Add_CorpFRZ().", ex); } 
        }
 
        /// <summary>
        /// Loads every source and target reservoir, flattens both sets into string arrays and
        /// passes them to CompareSrcTargArr_AddReservoirs, which inserts the missing ones. Returns
        /// 1 whenever no exception occurs.
        /// </summary>
        public int Add_CorpReservoirs_RemainingValues(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            try
            {
                DataTable objDBSourceTable = new DataTable();
                // sSourceServerDBName is prepended to the table name verbatim, so it has to carry
                // its own trailing separator, such as a value ending in a dot. This column order
                // fixes array columns 0 to 3: FieldId, Label, Description and DefaultReservoir.
                string strSrcDBSQL = "SELECT FieldId,Label,Description,DefaultReservoir FROM " + sSourceServerDBName + "Corp.Reservoirs";
                        objDBSourceTable = phdAdo.LoadDataTable(strSrcDBSQL, "Corp.Reservoirs");
                int iRowCountFieldsSrc;
                string [,] s2DSArrReservoirsSrc = Get_Str4Col2DArrfromDataTable(objDBSourceTable); 
                iRowCountFieldsSrc = objDBSourceTable.Rows.Count;
                    
                DataTable objDBTargetTable = new DataTable();
                // Target rows need only the parent FieldId and the Label, which the comparison
                // reads as [j, 0] and [j, 1].
                string strNewTableSQL = "SELECT FieldId, Label FROM Corp.Reservoirs";

                objDBTargetTable = phdAdo.LoadDataTable(strNewTableSQL, "Corp.Reservoirs");
                string [,] s2DSArrReservoirsTarg = Get_Str2Col2DArrfromDataTable(objDBTargetTable);
                int iRowCountFieldsTarg = objDBTargetTable.Rows.Count;

                CompareSrcTargArr_AddReservoirs(sSourceServerDBName, s2DSArrReservoirsSrc, s2DSArrReservoirsTarg, iRowCountFieldsSrc, iRowCountFieldsTarg, phdAdo);
 
                return 1;
            }
            catch (Exception ex)
            { throw new Exception("Error in Add_CorpReservoirs_RemainingValues().", ex); }
        }


        /// <summary>
        /// For each source reservoir, this scans the target rows for one with the same trimmed
        /// Label whose parent field has the same trimmed label in both databases. A match ends the
        /// scan with no insert. If the scan ends without a match, the source row is inserted under
        /// the target field whose label equals the source field's label. Example: for source 'A'
        /// under 'F1' and target rows 'A' under 'F2' and 'B', row 0 fails on the field name and row
        /// 1 on the label, so 'A' is inserted.
        /// </summary>
        public static int CompareSrcTargArr_AddReservoirs(string sSourceServerDBName, string [,] s2DSArrReservoirsSrc, string[,] s2DSArrReservoirsTarg, int iRowCountReservoirsSrc, int iRowCountReservoirsTarg, IPhdAdo phdAdo)
        {
            try
            {
                for (int i = 0; i < iRowCountReservoirsSrc; i++)
                {
                    string  sValFrmStrArr = "", sReservoirReSeStr, sReservoirDescription, sSrcFldName, sTargFldName, sSrcFldId, sTargFldId, sSQLString = "";
                    int iReservoirDefault;
		    string sReservoirInTargTblReSeStr = sTargFldId = sTargFldName = sSrcFldId = sSrcFldName = sReservoirDescription = sReservoirReSeStr = sValFrmStrArr;
                    // Becomes true as soon as a target row fails to match. Only a full match sets
                    // it back to false, and that also breaks the loop, so at the last row it is
                    // true exactly when no match was found.
                    bool bSrcTargArrValFrmStrArrDifferent = false;

                    iReservoirDefault = 0;  
		    // Math.Max forces one pass when the target table is empty, so the source row is
		    // compared against null and inserted. When target rows exist, each one is visited
		    // once.
		    for(int j = 0; j < Math.Max(iRowCountReservoirsTarg, 1); j++)
		    {
                        // Check whether the label we are about to compare is the same.
                        sReservoirReSeStr = s2DSArrReservoirsSrc[i, 1].TrimEnd();
                        // With no target rows the target label is null, which a trimmed source
                        // label never equals, so the else branch flags the row.
                        sReservoirInTargTblReSeStr = iRowCountReservoirsTarg > 0 ? s2DSArrReservoirsTarg[j, 1].TrimEnd() : null;
                        if (sReservoirReSeStr == sReservoirInTargTblReSeStr)
                        {  
                            sSrcFldId = s2DSArrReservoirsSrc[i, 0];
                            sTargFldId = s2DSArrReservoirsTarg[j, 0];
                            // The labels match, so the parent fields decide. Each FieldId is
                            // turned into its field label within its own database, because the
                            // same field can have different ids in the two databases.
                            sSrcFldName = Get_ValuefromTable("Label", sSourceServerDBName + "Corp.Fields", "FieldId", sSrcFldId, phdAdo);
                            sTargFldName = Get_ValuefromTable("Label", "Corp.Fields", "FieldId", sTargFldId, phdAdo);
                            sSrcFldName = sSrcFldName.TrimEnd();
                            sTargFldName = sTargFldName.TrimEnd();
                            if (sSrcFldName != sTargFldName)
                            {
                                bSrcTargArrValFrmStrArrDifferent = true;
                            }
                            else
                            {
                                bSrcTargArrValFrmStrArrDifferent = false;
                                break;
                            }
                        }
                        else
                        {
                            if (sReservoirReSeStr != sReservoirInTargTblReSeStr)
                            {
                                bSrcTargArrValFrmStrArrDifferent = true;
                            }  
                        }
                        // The insert runs at most once per source row, after the last target row
                        // has been compared and only if none matched.
                        if ((j + 1) >= iRowCountReservoirsTarg & bSrcTargArrValFrmStrArrDifferent == true)
                        {
                            sReservoirReSeStr = s2DSArrReservoirsSrc[i, 1];
                            sReservoirReSeStr = sReservoirReSeStr.TrimEnd();
                            sReservoirDescription = s2DSArrReservoirsSrc[i, 2];
                            sReservoirDescription = sReservoirDescription.TrimEnd();
                            string strIsDefaultReservoir = s2DSArrReservoirsSrc[i, 3];
                            // The column value arrives as text, so a boolean becomes 'True' or
                            // 'False'. Any casing of 'true' gives 1, and anything else, including
                            // an empty value, gives 0.
                            if (strIsDefaultReservoir.ToLower() == "true")
                            {strIsDefaultReservoir = "1"; }
                            else { strIsDefaultReservoir = "0"; }

                            iReservoirDefault = Convert.ToInt32(strIsDefaultReservoir);
            
                            sSrcFldId = s2DSArrReservoirsSrc[i, 0];
                            sSrcFldName = Get_ValuefromTable("Label", sSourceServerDBName + "Corp.Fields", "FieldId", sSrcFldId, phdAdo);

                            // Get Field Id for Target Database from the Field Name 
                            // For example  If OilPhysicalMassAPI is Id of 2 in source database table it... 
                            // may have index of 10 in target database table.
                            sTargFldId = Get_ValuefromTable("FieldId", "Corp.Fields", "Label", sSrcFldName, phdAdo);
                           
                            // Single quotes in the text values are doubled so that a label
                            // containing an apostrophe stays inside its literal. The field id and
                            // the default flag are written unquoted, as numbers.
                            sSQLString = "Insert into Corp.Reservoirs" +
                                    "(FieldId, Label, Description,  DefaultReservoir) " +
                                    "Values(" + sTargFldId + ", '" + sReservoirReSeStr.Replace("'", "''") + "', '" +
                                               sReservoirDescription.Replace("'", "''") + "'," + iReservoirDefault  +  ")";

                            phdAdo.ExecuteNonQuery(sSQLString);
                        }
		            } 
                }
                return 0;           
            }
            catch (Exception ex)
            { throw new Exception("Error in CompareSrcTargArr_AddReservoirs() in Add_CorpFRZ_OtherValues().", ex); }
        }

        /// <summary>
        /// Returns the first column of the first row of a lookup with one condition, as a string.
        /// The condition value is always written as a quoted literal with its quotes doubled, and
        /// null is treated as an empty string; table and column names go in as given. An empty
        /// result makes Rows[0] throw, and that exception is rethrown wrapped, so a missing row
        /// produces an exception, never an empty string.
        /// </summary>
        public static string Get_ValuefromTable(string sSelFieldName, string sTblName, string sWhereFieldName, string sWhereFieldVal, IPhdAdo phdAdo)
        {
            try
            {   string sRetVal = "";           
                DataTable objDBSourceTable = new DataTable();
                 
                string sSQLStr = "Select " + sSelFieldName  +   " from " + sTblName + " where " + sWhereFieldName + " = '" + (sWhereFieldVal ?? "").Replace("'", "''") + "'";
                objDBSourceTable = phdAdo.LoadDataTable(sSQLStr,  sTblName);
                sRetVal = objDBSourceTable.Rows[0][0].ToString();
                return sRetVal;
            }
            catch (Exception ex)
            { throw new Exception("Error in Get_ValuefromTable() in Add_Reservoirs.", ex); }
        }

        /// <summary>
        /// Copies the first five columns of every row into a string array of rows by 5. A DBNull
        /// value becomes an empty string through ToString, an empty table yields a 0-by-5 array,
        /// and a table with fewer than five columns throws.
        /// </summary>
        public static string [,] Get_Str5Col2DArrfromDataTable(DataTable objDtTable)
        {
           int i= 0;
        // Here we  create an array of string 5 columns and as many rows as in the data table
            string[,] s2DArrDataTable = new string[objDtTable.Rows.Count, 5];
            try
            {
                if (objDtTable.Rows.Count > 0)
                {
                    for (i = 0; i < objDtTable.Rows.Count; i++)
                    {
                        s2DArrDataTable[i, 0] = objDtTable.Rows[i][0].ToString();
                        s2DArrDataTable[i, 1] = objDtTable.Rows[i][1].ToString();
                        s2DArrDataTable[i, 2] = objDtTable.Rows[i][2].ToString();
                        s2DArrDataTable[i, 3] = objDtTable.Rows[i][3].ToString();
                        s2DArrDataTable[i, 4] = objDtTable.Rows[i][4].ToString();
                    }
                }
                return s2DArrDataTable;
            }
            catch (Exception ex)
            { throw new Exception("Error in Get_Str4Col2DArrfromDataTable() in Add_Reservoirs().", ex); }
        }


        /// <summary>
        /// Four-column version, used for the source reservoirs, whose columns are FieldId, Label,
        /// Description and DefaultReservoir.
        /// </summary>
        public static string[,] Get_Str4Col2DArrfromDataTable(DataTable objDtTable)
        {
            int i = 0;
            // Here we  create an array of string 4 columns and as many rows as in the data table
            string[,] s2DArrDataTable = new string[objDtTable.Rows.Count, 4];
            try
            {
                if (objDtTable.Rows.Count > 0)
                {
                    for (i = 0; i < objDtTable.Rows.Count; i++)
                    {
                        s2DArrDataTable[i, 0] = objDtTable.Rows[i][0].ToString();
                        s2DArrDataTable[i, 1] = objDtTable.Rows[i][1].ToString();
                        s2DArrDataTable[i, 2] = objDtTable.Rows[i][2].ToString();
                        s2DArrDataTable[i, 3] = objDtTable.Rows[i][3].ToString();
                    }
                }
                return s2DArrDataTable;
            }
            catch (Exception ex)
            { throw new Exception("Error in Get_Str4Col2DArrfromDataTable() in Add_Reservoirs().", ex); }
        }

        /// <summary>
        /// Two-column version, used for both target tables, with the parent id in column 0 and
        /// Label in column 1.
        /// </summary>
        public static string[,] Get_Str2Col2DArrfromDataTable(DataTable objDtTable)
        {
            int i = 0;
            // Here we  create an array of string 2 columns and as many rows as in the data table
            string[,] s2DArrDataTable = new string[objDtTable.Rows.Count, 2];
            try
            {
                if (objDtTable.Rows.Count > 0)
                {
                    for (i = 0; i < objDtTable.Rows.Count; i++)
                    {
                        s2DArrDataTable[i, 0] = objDtTable.Rows[i][0].ToString();
                        s2DArrDataTable[i, 1] = objDtTable.Rows[i][1].ToString();
                    }
                }
                return s2DArrDataTable;
            }
            catch (Exception ex)
            { throw new Exception("Error in Get_Str2Col2DArrfromDataTable() in Add_Reservoirs().", ex); }
        }

        /// <summary>
        /// Works like Add_CorpReservoirs_RemainingValues one level down. The parent is the
        /// reservoir, and source rows carry five columns: ReservoirId, Label, Abbr, Description and
        /// DefaultZone. Run it after reservoirs are merged, because each inserted zone's parent is
        /// looked up by reservoir label in the target. Returns 1 on success.
        /// </summary>
        public int Add_CorpZones_RemainingValues(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            try
            {
                DataTable objDBSourceTable = new DataTable();
                string strSrcDBSQL = "SELECT ReservoirId,Label,Abbr,Description,DefaultZone FROM " + sSourceServerDBName + "Corp.Zones";
                objDBSourceTable = phdAdo.LoadDataTable(strSrcDBSQL, "Corp.Zones");
                int iRowCountFieldsSrc;
                string [,] s2DSArrZonesSrc = Get_Str5Col2DArrfromDataTable(objDBSourceTable);
                iRowCountFieldsSrc = objDBSourceTable.Rows.Count;
                    
                DataTable objDBTargetTable = new DataTable();
                string strNewTableSQL = "SELECT ReservoirId, Label FROM Corp.Zones";
                objDBTargetTable = phdAdo.LoadDataTable(strNewTableSQL, "Corp.Zones");
                string [,] s2DSArrZonesTarg = Get_Str2Col2DArrfromDataTable(objDBTargetTable);
                int iRowCountFieldsTarg = objDBTargetTable.Rows.Count;

                CompareSrcTargArr_AddZones(sSourceServerDBName, s2DSArrZonesSrc, s2DSArrZonesTarg, iRowCountFieldsSrc, iRowCountFieldsTarg,  phdAdo);

                return 1;
            }
            catch (Exception ex)
            { throw new Exception("Error in Add_CorpFRZ_OtherValues().", ex); }
        }

        /// <summary>
        /// Runs the same scan as CompareSrcTargArr_AddReservoirs. A source zone counts as present
        /// when a target zone has the same trimmed label and both parent reservoirs have the same
        /// trimmed label. Otherwise the zone is inserted once, after the last target row.
        /// </summary>
        public static int CompareSrcTargArr_AddZones(string sSourceServerDBName, string[,] s2DSArrZonesSrc, string [,] s2DSArrZonesTarg, int iRowCountZonesSrc, int iRowCountZonesTarg, IPhdAdo phdAdo)
        {
            try
            {
                for (int i = 0; i < iRowCountZonesSrc; i++)
                {
		    // sZoneLast and sZoneFirst hold the Abbr and Description values (array columns 2 and
		    // 3), and the insert writes them back to those columns.
		    string  sValFrmStrArr = "", sZoneLast, sZoneFirst, sSrcFldName, sTargFldName, sSrcFldId, sTargFldId, sSQLString = "";
		    int iZoneDefault;
                    string sZoneInTargTblReSeStr = sTargFldId = sTargFldName = sSrcFldId = sSrcFldName = sZoneLast= sZoneFirst = sValFrmStrArr;
		    iZoneDefault = 0;
                    string sZoneReSeStr = "";
                    bool bSrcTargArrValFrmStrArrDifferent = false;

                    // Makes at least one pass even when the target table is empty, so every source
                    // zone is inserted when the target has no zones.
                    for (int j = 0; j < Math.Max(iRowCountZonesTarg, 1); j++)
                    {
                        // Check whether the label we are about to compare is the same.
                        sZoneReSeStr = s2DSArrZonesSrc[i, 1].TrimEnd();
                        sZoneInTargTblReSeStr = iRowCountZonesTarg > 0 ? s2DSArrZonesTarg[j, 1].TrimEnd() : null;
 
                        if (sZoneReSeStr == sZoneInTargTblReSeStr)
                        {
                            sSrcFldId = s2DSArrZonesSrc[i, 0];
                            sTargFldId = s2DSArrZonesTarg[j, 0];
                            // Parent ids are compared through their reservoir labels in each
                            // database, because the same reservoir can have different ids.
                            sSrcFldName = Get_ValuefromTable("Label", sSourceServerDBName + "Corp.Reservoirs", "ReservoirId", sSrcFldId, phdAdo);
                            sTargFldName = Get_ValuefromTable("Label", "Corp.Reservoirs", "ReservoirId", sTargFldId, phdAdo);
                            sSrcFldName = sSrcFldName.TrimEnd();
                            sTargFldName = sTargFldName.TrimEnd();
                            if (sSrcFldName != sTargFldName)
                            {
                                bSrcTargArrValFrmStrArrDifferent = true;
                            }
                            else
                            {
                                bSrcTargArrValFrmStrArrDifferent = false;
                                break;
                            }
                        }
                        else
                        {
                            if (sZoneReSeStr != sZoneInTargTblReSeStr)
                            {
                                bSrcTargArrValFrmStrArrDifferent = true;
                            }
                        }
                        if ((j + 1) >= iRowCountZonesTarg & bSrcTargArrValFrmStrArrDifferent == true)
                        {
                            sZoneReSeStr = s2DSArrZonesSrc[i, 1];
                            sZoneReSeStr = sZoneReSeStr.TrimEnd();
                            sZoneLast = s2DSArrZonesSrc[i, 2];
                            sZoneLast = sZoneLast.TrimEnd();
                            sZoneFirst = s2DSArrZonesSrc[i, 3];
                            sZoneFirst = sZoneFirst.TrimEnd(); 
                            string strZoneDefault = s2DSArrZonesSrc[i, 4];
                            // DefaultZone is trimmed before the text test. Any casing of 'true'
                            // gives 1, and anything else gives 0.
                            strZoneDefault = strZoneDefault.TrimEnd();
                            if (strZoneDefault.ToLower() == "true")
                            { strZoneDefault = "1"; }
                            else { strZoneDefault = "0"; }

                            iZoneDefault = Convert.ToInt32(strZoneDefault);

                            sSrcFldId = s2DSArrZonesSrc[i, 0];
                            sSrcFldName = Get_ValuefromTable("Label", sSourceServerDBName + "Corp.Reservoirs", "ReservoirId", sSrcFldId, phdAdo);

                            // Finds the target reservoir by the source reservoir's label. A
                            // missing label throws from Get_ValuefromTable, and if several target
                            // reservoirs share the label, the first row returned supplies the id.
                            sTargFldId = Get_ValuefromTable("ReservoirId", "Corp.Reservoirs", "Label", sSrcFldName, phdAdo);

                                    // Apostrophes in the three text values are doubled. The
                                    // reservoir id and the default flag are written unquoted.
                                    sSQLString = "Insert into Corp.Zones(ReservoirId,Label,Abbr,Description,DefaultZone) " +   
                                    "Values(" + sTargFldId + ", '" + sZoneReSeStr.Replace("'", "''") + "', '" + sZoneLast.Replace("'", "''") + "', '" + sZoneFirst.Replace("'", "''") + "'," +  iZoneDefault + ")";

                            phdAdo.ExecuteNonQuery(sSQLString);
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            { throw new Exception("Error in CompareSrcTargArr_AddZones() in Add_CorpFRZ_OtherValues().", ex); }
        }
    }

    /// <summary>
    /// Records source-to-target pairings of Corp.Fields rows for MergeCls, keeping both FieldId and
    /// Label on each side so that a structure can be looked up by either one.
    /// </summary>
    public class CorpFieldsMatchKeysClass : IMatchKeys<FieldsStruc>
    {
        private MergeCls _mergeCls;     // object passed in through constructor 
            
        /// <summary>
        /// Entries are appended in Add order and searched linearly, so for a repeated id or label
        /// the first entry wins.
        /// </summary>
        private List<CorpFieldsMatchKeys> matchList = new List<CorpFieldsMatchKeys>();

        public object GetMatchList()
        { return matchList; }
    
        public CorpFieldsMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }
        public bool LoadToDataTable(ref DataTable dt)
        {
            return false;
        }

        // ------------------------------------------------------------------------
        // public methods
        // ------------------------------------------------------------------------
        public void Add(FieldsStruc sourceStruc, FieldsStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            // All four values are copied so that both lookups can return an id and a label.
            CorpFieldsMatchKeys curMatchKeys = new CorpFieldsMatchKeys();
            curMatchKeys.sourceKey = sourceStruc.FieldId;
            curMatchKeys.sourceLabel = sourceStruc.Label;
            curMatchKeys.targetKey = targetStruc.FieldId;
            curMatchKeys.targetLabel = targetStruc.Label;
            matchList.Add(curMatchKeys);
        }

        public bool GetSourceKey(FieldsStruc targetStruc, out FieldsStruc sourceStruc)
        {
            sourceStruc = new FieldsStruc();

            int foundIdx;
            // A FieldId of 0 switches the lookup to an exact, case-sensitive label match; any
            // other id, including -1, is matched by id. Example: FieldId 0 with Label 'North'
            // finds the pairing recorded for target label 'North'.
            if (targetStruc.FieldId == 0)
                foundIdx = matchList.FindIndex(x => x.targetLabel == targetStruc.Label);
            else
                foundIdx = matchList.FindIndex(x => x.targetKey == targetStruc.FieldId);
            if (foundIdx >= 0 && foundIdx < matchList.Count)
            {
                sourceStruc.FieldId = matchList[foundIdx].sourceKey;
                sourceStruc.Label = matchList[foundIdx].sourceLabel;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same rule in the other direction: FieldId 0 matches on the source label,
        /// otherwise on the source id. It returns the paired target id and label, or false and a
        /// default structure when nothing matches.
        /// </summary>
        public bool GetTargetKey(FieldsStruc sourceStruc, out FieldsStruc targetStruc)
        {
            targetStruc = new FieldsStruc();
            int foundIdx;
            if (sourceStruc.FieldId == 0)
                foundIdx = matchList.FindIndex(x => x.sourceLabel == sourceStruc.Label);
            else
                foundIdx = matchList.FindIndex(x => x.sourceKey == sourceStruc.FieldId);
            if (foundIdx >= 0 && foundIdx < matchList.Count)
            {
                targetStruc.FieldId = matchList[foundIdx].targetKey;
                targetStruc.Label = matchList[foundIdx].targetLabel;
                return true;
            }
            return false;
        }

        public void SetInsertFields(ref FieldsStruc sourceStruc, out SkipInsertOptions skipInsert)
        {
            // Unmatched fields are always inserted. Insert status also stops
            // CorpFieldsCompareStrucLabelString from marking a renamed record as Change.
            skipInsert = SkipInsertOptions.insertRecord;
            // ------------------------------------------------------------
            // set fieldId to -1.  This will auto-create an Id when inserted.
            // ------------------------------------------------------------
            sourceStruc.FieldId = -1;
            sourceStruc.Status = RecordStatus.Insert;
        }

        /// <summary>
        /// Required Method.  Should find duplicate structure in the appropriate target list.
        /// One instance of match keys class will be contructed and passed directly into MergeCls
        /// by this structures merge routine (in here!).  The determination of what constitutes
        /// a duplicate is completely in the scope of the IMatchKeys implementation.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="tableFieldName"></param>
        /// <param name="uniqueConflict"></param>
        /// <returns>true if not unique (that is a duplicate was found)</returns>
        public bool IsDatabaseUniqueConflict(FieldsStruc struc, out string tableFieldName, out string uniqueConflict)
        {
            // Fields never report a database uniqueness conflict.
            tableFieldName = "Corp.Fields";
            uniqueConflict = string.Empty;
            return false;
        }
        /// <summary>
        /// Required Method.  Should call one or more instances of an ICompare interface implementation 
        /// to get a new, unique string(s) to store in the struc.
        /// </summary>
        /// <param name="targetList">The target list to check to see if the new string is unique to</param>
        /// <param name="struc">the target structure that needs a new, unique label.</param>
        /// <returns>true if new unique label was found.</returns>
        public bool MakeUnique(ref List<FieldsStruc> targetList, ref FieldsStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
        {
            // Only Label is made unique for fields. errorMsg names the label in case MergeCls
            // cannot find a free one.
            errorMsg = struc.Label + " in CorpFields.";
            string newLabel = struc.Label;
            if (!_mergeCls.MakeUnique(this, targetList, new CorpFieldsCompareStrucLabelString(), ref newLabel, struc))
                return false;
            struc.Label = newLabel;

            return true;
        }
        
        public bool TranslateForeignKeys(ref FieldsStruc sourceStruc, out string errorMsg)
        {
            // No foreign key is translated, so every field record is accepted unchanged.
            errorMsg = string.Empty;
            return true;
        }
        public bool AfterInsert(ref FieldsStruc insertedStruc, FieldsStruc origStruc)
        {
            return false;
        }
        private struct CorpFieldsMatchKeys
        {
            public int targetKey;
            public string targetLabel;
            public int sourceKey;
            public string sourceLabel;
        }
    }

    /// <summary>
    /// Provides a case-sensitive label comparison for MakeUnique and reports 60 as the length
    /// limit. UpdateStruc keeps Insert status and otherwise marks the record Change.
    /// </summary>
    public class CorpFieldsCompareStrucLabelString : ICompareStrucString<FieldsStruc>
    {
        int ICompareStrucString<FieldsStruc>.CompareStrucString(FieldsStruc x, string y)
        { return string.Compare(x.Label, y); }
        public int MaxStringLength()
        { return 60; }
        void ICompareStrucString<FieldsStruc>.UpdateStruc(ref FieldsStruc x, string newStr)
        {
            x.Label = newStr;
            if (x.Status != RecordStatus.Insert)
                x.Status = RecordStatus.Change;
        }
    }

    // Specific class that compares two FieldsStrucs
    public class CorpFieldsMergeComparer : IComparer<FieldsStruc>
    {
        /// <summary>
        /// Two fields are equal when their labels match ignoring case, so 'North' and 'NORTH' give
        /// 0. No other member is compared.
        /// </summary>
        int IComparer<FieldsStruc>.Compare(FieldsStruc sourceStruc, FieldsStruc targetStruc)
        {
            return string.Compare(sourceStruc.Label, targetStruc.Label, true);
        }
    }
}
