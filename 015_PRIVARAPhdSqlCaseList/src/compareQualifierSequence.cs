/*
 * Decides whether a set of report scenarios share the same qualifier sequence, but only when the
 * case list's active sort order uses a qualifier column of the PRMS label. It first asks a stored
 * procedure for the qualifier type ids tied to that label and checks the sort fields against them.
 * If one matches, it loads each scenario's sequence rows through a table-valued parameter into one
 * sorted set per scenario and compares the sets pairwise. A single ado object serves both
 * procedure calls and is reconfigured before each one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.CaseList {
    public class compareQualifierSequence {
        /// <summary>
        /// Column positions in the loadQualifierSequence result set: sequence id, qualifier id,
        /// then scenario id.
        /// </summary>
        static int seqPos = 0;
        static int qualdPos = 1;
        static int scenIdPos = 2;
        IPhdAdo ado;
        /// <summary>
        /// Holds one sorted set per scenario, appended in reader order. The list is only ever added
        /// to, so sets from earlier calls on the same instance stay in it.
        /// </summary>
        List <SortedSet<compareQualifierSequenceStruc>> listOf;
        public compareQualifierSequence() {
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "compareQualifierSequence");
            listOf = new List <SortedSet<compareQualifierSequenceStruc>>();
        }
        ~compareQualifierSequence() {
            TableIdCl.removeFromList(ado);
        }
        /// <summary>
        /// Returns Equal when no active sort field is a PRMS qualifier type or when every
        /// scenario's set matches. It returns Different only when the loaded sets differ.
        /// </summary>
        public QualifierForRptEnum CompareQualifiersForRpt(List <ScenarioRpt> scenIdList) {
            QualifierForRptEnum sameSequences = QualifierForRptEnum.Equal;

            string qualLabel = "PRMS";
            if (checkSortOrder(qualLabel)) {
                loadQualifiers(scenIdList, qualLabel);
                if (!compareHierarchy()) {
                    sameSequences = QualifierForRptEnum.Different;
                }
            }
            return sameSequences;
        }
        bool checkSortOrder(string qualLabel) {
            bool showingQual = false;
            SortOrderStruc sortOrder = CaseListCl.Instance.sortOrder;
            List <int> qualTypeList = loadSortOrderQualifier(qualLabel);
            // A failed lookup gives null and an empty one gives no items. Both mean the sort isn't
            // on a qualifier, so the caller skips loading and the result stays Equal.
            if (qualTypeList == null || qualTypeList.Count <= 0) {
                return false;
            }
            for (int i = 0; i < sortOrder.sortFields.Count; i++) {
                if (sortOrder.sortFields[i].SortDir != PhdSortDirEnum.None) {
                    int qualType = sortOrder.sortFields[i].C_ListColumnsId;
                    // BinarySearch expects qualTypeList in ascending order. Only fields whose
                    // direction isn't None are tested.
                    if (qualTypeList.BinarySearch(qualType) >= 0) {
                        showingQual = true;
                        break;
                    }
                }
            }
            return showingQual;
        }
        List <int> loadSortOrderQualifier(string qualLabel) {
            bool openedHere = false;
            List <int> qualList = new List <int>();
            ado.clearParameters();
            ado.AddInputParameter("inQualLabel", qualLabel);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.loadQualifierTypeForSequence";
            try {
                // openedHere records whether this method opened the connection, so the finally
                // block closes only a connection it opened itself.
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection();
                    openedHere = true;
                }
                ado.ExecuteReader();
                while (ado.Read()) {
                    qualList.Add(ado.GetInt32(0));
                }
            }
            catch (Exception) {
                // Any exception becomes null, which checkSortOrder treats like an empty list.
                qualList = null;
            }
            finally {
                if (ado.State != ConnectionState.Closed) {
                    if (openedHere) {
                        ado.closeConnection();
                    }
                }
            }
            return qualList;
        }
        bool compareHierarchy() {
            bool sameHierarchy = true;
            // With zero or one scenario set there is nothing to compare, so the result stays true.
            // SetEquals uses the sets' comparer, so entries match on sequence and qualifier ids
            // only.
            if (listOf.Count > 1) {
                for (int i = 0; i < listOf.Count; i++) {
                    for (int j = 0; j < listOf.Count; j++) {
                        if (i != j) {
                            if (listOf[i].Count != listOf[j].Count) {
                                sameHierarchy = false;
                                break;
                            }
                            sameHierarchy = listOf[i].SetEquals(listOf[j]);
                            if (!sameHierarchy) {
                                break;
                            }
                        }
                    }
                    if (!sameHierarchy) {
                        break;
                    }
                }
            }
            return sameHierarchy;
        }
        void loadQualifiers(List <ScenarioRpt> scenIdList, string qualLabel) {
            compareQualifierSequenceStruc qualSeq;
            SortedSet <compareQualifierSequenceStruc> hier = null;
            DataTable dt;
            int scenId;
            int currentScenario = -1;

            dt = fillTableParam(scenIdList);
            setupSpCall(qualLabel, dt);

            this.ado.openConnection();
            this.ado.ExecuteReader();
            while (ado.Read()) {
                scenId = ado.GetInt32(scenIdPos);
                // A new set starts whenever the scenario id changes, so rows must arrive grouped
                // by scenario. For example, ids 5, 5, 7 give two sets, but 5, 7, 5 would give
                // three.
                if (scenId != currentScenario) {
                    hier = new SortedSet <compareQualifierSequenceStruc>();
                    listOf.Add(hier);
                    currentScenario = scenId;
                }
                qualSeq = fillStruc(scenId);
                // SortedSet.Add silently drops a row whose sequence and qualifier ids already
                // appear in this scenario's set.
                hier.Add(qualSeq);
            }
            this.ado.closeConnection();
        }
        compareQualifierSequenceStruc fillStruc(int scenId) {
            return new compareQualifierSequenceStruc() {
                sequenceQualifierId = this.ado.GetInt32(seqPos),
                qualId = this.ado.GetInt32(qualdPos),
                scenarioId = scenId
            };
        }
        void setupSpCall(string qualLabel, DataTable dt) {
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.loadQualifierSequence";
            ado.clearParameters();
            // Each scenario id becomes one row of the rptData.CaseIdType table parameter.
            ado.AddTableParameterByType("@inScenIds", "rptData.CaseIdType", dt);
            ado.AddInputParameter("qualTypeLabel", qualLabel);
        }
        DataTable fillTableParam(List <ScenarioRpt> scenIdList) {
            DataTable dt = makeTableParam();
            DataRow row;
            for (int i = 0; i < scenIdList.Count; i++) {
                row = dt.NewRow();
                row[0] = scenIdList[i].ScenarioId;
                dt.Rows.Add(row);
            }
            return dt;
        }
        DataTable makeTableParam() {
            DataTable tbl = new DataTable();
            // The single int column matches the one value fillTableParam writes into row[0].
            DataColumn column1 = new DataColumn("scenId", System.Type.GetType("System.Int32"));
            tbl.Columns.Add(column1);
            return tbl;
        }
    }
    public class compareQualifierSequenceStruc : IComparable <compareQualifierSequenceStruc> {
        public int sequenceQualifierId {
            get; set;
        }
        public int qualId {
            get;
            set;
        }
        public int scenarioId {
            get;
            set;
        }
        /// <summary>
        /// Orders by sequence id, then qualifier id. For example, (2,10) sorts before (2,11), which
        /// sorts before (3,1). scenarioId takes no part, so rows from different scenarios with
        /// equal ids compare as 0.
        /// </summary>
        public int CompareTo(compareQualifierSequenceStruc sq) {
            int comp = this.sequenceQualifierId.CompareTo(sq.sequenceQualifierId);
            if (comp == 0) {
                comp = this.qualId.CompareTo(sq.qualId);
            }
            return comp;
        }
    }
}
