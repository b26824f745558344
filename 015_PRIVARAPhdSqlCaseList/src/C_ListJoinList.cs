using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList
{
    public class C_ListJoinFields
    {
        public int C_ListJoinFieldsId { get; set; }

        public byte Sequence { get; set; }

        public string LeftField { get; set; }

        public string Operator { get; set; }

        public string RightField { get; set; }

        public SortFilter SortOrFilter { get; set; }

        public bool IsField { get; set; }

        public string joinClause { get; set; }
    }

    public class C_ListJoinStruc
    {
        public List<C_ListJoinFields> joinFields;

        public int C_ListJoinsId { get; set; }

        public int TablesIdLeft { get; set; }

        public string LeftTableSchema { get; set; }

        public string LeftTable { get; set; }

        public string LeftTableAlias { get; set; }

        public int TablesIdRight { get; set; }

        public string RightTableSchema { get; set; }

        public string RightTable { get; set; }

        public string RightTableAlias { get; set; }

        public string JoinType { get; set; }

        public string JoinStr { get; set; }
    }

    public class C_ListJoinList
    {
        private List<int> ExcludeList;
        public List<C_ListJoinStruc> joinList;
        private StringBuilder joinStr;
        internal List<int> tabeIdList;

        public C_ListJoinList(IPhdAdo ado) : this()
        {
            // The exclude list is read once when the object is built, sorted by the query so
            // BinarySearch can be used on it.
            ExcludeList = new List<int>();

            FillExcludeList(ado);
        }

        private C_ListJoinList()
        {
            tabeIdList = new List<int>();
            joinStr = new StringBuilder();
            joinList = new List<C_ListJoinStruc>();
        }

        private void FillExcludeList(IPhdAdo ado)
        {
            bool connOpen = false;

            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = "select c_listTablesId from metaData.JoinsExclude order by c_listTablesId;";

            // Only a connection opened here is closed here, so a caller's open connection is left
            // as it was.
            if (ado.State != System.Data.ConnectionState.Open)
            {
                ado.openConnection();
                connOpen = true;
            }

            ado.ExecuteReader();
            while (ado.Read())
            {
                ExcludeList.Add(ado.GetInt32(0));
            }

            if (connOpen)
                ado.closeConnection();
        }

        public void Clear()
        {
            ClearJoinList();

            ClearJoinStr();

            ClearTabeIdList();
        }

        public void AddTableId(int id)
        {
            int idx;

            // Excluded table ids, and ids 1 and 8, never enter the join list.
            idx = ExcludeList.BinarySearch(id);
            if (idx >= 0)
                return;

            if (id == 1 || id == 8)
                return;

            idx = tabeIdList.BinarySearch(id);

            // don't allow the same key in the list twice.
            if (idx < 0)
                tabeIdList.Insert(~idx, id);

            // tabeIds 4 and 5 are types of cases and
            // tabelId 23 is a special category of
            // cases on which the consolidated case sw page
            // is based.
            // if 23 is in the list then there is no need
            // to include 4 and 5. Remove them 
            idx = tabeIdList.BinarySearch(23);
            if (idx >= 0)
            {
                idx = tabeIdList.BinarySearch(4);
                if (idx >= 0)
                    tabeIdList.RemoveAt(idx);

                idx = tabeIdList.BinarySearch(5);
                if (idx >= 0)
                    tabeIdList.RemoveAt(idx);
            }
        }

        /// <summary>
        /// This method should be used by the grid when building a datatable to
        /// fill itself. It should not be used by the routine(s) that build the
        /// join statement for the SQL to retrieve the column data. From that
        /// routine the AddTableId should be called.  The main reason is that
        /// the AddTableId check for duplicates when adding a new alue to the
        /// list. The reason that the check for duplicates is not needed when
        /// building a datatable is that the same column in the same table should
        /// never be added twice because their mutiple instances of the same
        /// column name in the datatable. With the multiple queries there is no collision
        /// among column names.
        /// </summary>
        /// <param name="id"></param>
        public void AddGridTableId(int id)
        {
            // Zero and negative ids are ignored.
            if (id <= 0)
                return;

            // Inserting at the search position keeps the list sorted for later BinarySearch calls.
            int idx = tabeIdList.BinarySearch(id);
            if (idx < 0)
                tabeIdList.Insert(~idx, id);
        }

        public void LoadJoinStatements(IPhdAdo ado)
        {
            StringBuilder tableIds = new StringBuilder();

            // tabeIds 4 and 5 are types of cases and
            // tabelId 23 is a special category of
            // cases on which the consolidated case sw page
            // is based.
            // if 23 is in the list then there is no need
            // to include 4 and 5. Remove them 
            int idx = tabeIdList.BinarySearch(23);
            if (idx >= 0)
            {
                idx = tabeIdList.BinarySearch(4);
                if (idx >= 0)
                    tabeIdList.RemoveAt(idx);

                idx = tabeIdList.BinarySearch(5);
                if (idx >= 0)
                    tabeIdList.RemoveAt(idx);
            }

            // Builds a comma separated list, for example 3, 7, 12, which the stored procedure
            // receives as a single string.
            for (int i = 0; i < tabeIdList.Count; ++i)
            {
                if (i > 0)
                    tableIds.Append(", ");

                tableIds.Append(tabeIdList[i].ToString());
            }

            LoadJoinStatements(tableIds.ToString(), ado);
        }

        public void LoadJoinStatements(string tableIds, IPhdAdo ado)
        {
            C_ListJoinStruc joinData = new C_ListJoinStruc();
            C_ListJoinFields joinFieldData;

            int id;
            int savedId = 0;
            bool connOpen = false;

            // Replaces any joins loaded before.
            joinList.Clear();

            ado.clearParameters();
            ado.AddInputParameter("inTableIds", tableIds);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "dbo.Load_JoinClause";

            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    connOpen = true;
                }

                ado.ExecuteReader();

                while (ado.Read())
                {
                    // Rows come one per join field; a new join record starts only when the join id
                    // in column 0 changes, so rows of one join must arrive together.
                    id = ado.GetInt32(0);
                    if (id != savedId)
                    {
                        joinData = FillWorkStruc(ado);

                        joinList.Add(joinData);

                        savedId = id;
                    }

                    // Table 23 joins keep no field rows, since the join is built from its stored
                    // join text.
                    if (joinData.TablesIdLeft != 23)
                    {
                        joinFieldData = FillFieldsWorkStruc(ado);

                        joinData.joinFields.Add(joinFieldData);
                    }
                }
            }
            catch (PhdDbException se)
            {
                throw new Exception("Read of Join Clause failed.", se);
            }
            finally
            {
                // Closes only a connection this method opened.
                if (connOpen)
                {
                    if (ado.State != System.Data.ConnectionState.Closed)
                        ado.closeConnection();
                }
            }
        }

        private C_ListJoinFields FillFieldsWorkStruc(IPhdAdo ado)
        {
            C_ListJoinFields joinFieldData = new C_ListJoinFields();

            joinFieldData.C_ListJoinFieldsId = ado.GetInt32(10);

            joinFieldData.Sequence = ado.GetByte(11);

            joinFieldData.LeftField = ado.GetString(12).Trim();

            // The operator is read as a code and turned into SQL text by the dictionary lookup.
            byte tmpByteVal = ado.GetByte(13);
            joinFieldData.Operator = CaseListDictionary.getOperator(tmpByteVal);

            joinFieldData.RightField = ado.GetString(14).Trim();

            // Sort or field flags
            // 0 - sort
            // 1 - filter
            // 2 - results
            joinFieldData.SortOrFilter = (SortFilter)ado.GetByte(15);

            // Some fields are actual field names and some are
            // constant values. Field names are enclosed in
            // square brackets.  IsField determines what to
            // do with the right field value.
            joinFieldData.IsField = ado.GetBoolean(16);

            return joinFieldData;
        }

        private C_ListJoinStruc FillWorkStruc(IPhdAdo ado)
        {
            C_ListJoinStruc tmpData = new C_ListJoinStruc();

            tmpData.C_ListJoinsId = ado.GetInt32(0);
            tmpData.TablesIdLeft = ado.GetInt32(1);
            tmpData.LeftTableSchema = ado.GetString(2).Trim();
            tmpData.LeftTable = ado.GetString(3).Trim();
            tmpData.LeftTableAlias = ado.GetString(4).Trim();

            tmpData.TablesIdRight = ado.GetInt32(5);
            tmpData.RightTableSchema = ado.GetString(6).Trim();
            tmpData.RightTable = ado.GetString(7).Trim();
            tmpData.RightTableAlias = ado.GetString(8).Trim();

            byte tmpByteVal = ado.GetByte(9);
            tmpData.JoinType = CaseListDictionary.getJoinOperator(tmpByteVal);

            // A non-empty JoinStr is used as the complete join text in place of one built from the
            // fields.
            tmpData.JoinStr = ado.GetString(17);
            tmpData.joinFields = new List<C_ListJoinFields>();

            return tmpData;
        }

        public StringBuilder BuildJoinClause()
        {
            bool AggregateTableDone = false;
            C_ListJoinStruc tmpStruc;

            StringBuilder joinStr = new StringBuilder();

            for (int idx = 0; idx < joinList.Count; idx++)
            {
                tmpStruc = joinList[idx];

                // Every aggregates join collapses to a single join on the current user's scenario,
                // added once no matter how many entries refer to it.
                if (tmpStruc.TablesIdLeft == (int)economicTabelId.EconomicTableId) //30
                {
                    if (!AggregateTableDone)
                    {
                        joinStr.Append(@" inner join eco.Aggregates agg on 
               agg.ScenarioId = " + CurrentUserClass.Instance.ScenarioId.ToString() + @" and
               agg.CaseId = cs.CaseCaseId ");

                        AggregateTableDone = true;
                    }
                }
                else
                {
                    // A null JoinStr is not equal to String.Empty, so it would be appended as
                    // nothing and no join would be built.
                    if (tmpStruc.JoinStr != String.Empty)
                    {
                        joinStr.Append(tmpStruc.JoinStr);
                    }
                    else
                    {
                        joinStr.Append(tmpStruc.JoinType);
                        joinStr.Append(tmpStruc.LeftTableSchema + "." + tmpStruc.LeftTable + " " + tmpStruc.LeftTableAlias);
                        // The join type text must carry its own spacing, because nothing is
                        // inserted between it and the schema name.
                        joinStr.Append(" on \r ");

                        for (int idx2 = 0; idx2 < tmpStruc.joinFields.Count; idx2++)
                        {
                            if (idx2 > 0)
                                joinStr.Append(" and  \r ");

                            joinStr.Append(tmpStruc.LeftTableAlias + "." + tmpStruc.joinFields[idx2].LeftField);
                            joinStr.Append(tmpStruc.joinFields[idx2].Operator);

                            // IsField decides whether the right side is a column of the right
                            // table alias or a constant written as it is.
                            if (tmpStruc.joinFields[idx2].IsField)
                                joinStr.Append(tmpStruc.RightTableAlias + "." + tmpStruc.joinFields[idx2].RightField);
                            else
                                joinStr.Append(tmpStruc.joinFields[idx2].RightField);
                        }
                    }
                }
            }

            return joinStr;
        }

        private void ClearJoinList()
        {
            joinList.Clear();
        }

        private void ClearJoinStr()
        {
            if (joinStr.Length > 0)
                joinStr.Remove(0, joinStr.Length);
        }

        private void ClearTabeIdList()
        {
            tabeIdList.Clear();
        }
    }
}
