/*
 * Loads deck set rows from the corp.loadDeckSet procedure into workList and looks up DeckSequence
 * by deck type and label, or by label alone, loading the list first when it is empty. Both lookups
 * use BinarySearch, so they depend on the list's order; the label lookup sorts by label for its
 * search and then restores the default order. Two further methods run parameterless stored
 * procedures through ExecuteNonQuery.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class CorpDeckSet : phdSqlBaseTable<DeckSetStruc>
    {
        #region Public methods

        /// <summary>
        /// Public constructor 
        /// </summary>
        public CorpDeckSet()
        {

        }


        /// <summary>
        /// Load the deck set list
        /// </summary>
        /// <returns></returns>
        public override phdBaseListCl<DeckSetStruc> getAll()
        {
            workList.Clear();

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.loadDeckSet";
            try
            {
                PhdAdoClass.openConnection();

                PhdAdoClass.ExecuteReader();
                PrimeOrdinals();
                while (PhdAdoClass.Read())
                {
                    DeckSetStruc tmpStruc = fillStruct();
                    workList.Add(tmpStruc);
                }
            }
            catch (Exception x)
            {
                throw new Exception("Unable to read the Deck Set values.", x);
            }
            finally
            {
                if (PhdAdoClass.State != ConnectionState.Closed)
                {
                    PhdAdoClass.closeConnection();
                }
            }
            return workList;
        }
        #endregion


        public int findSequence(int deckTypeId, string label)
        {
            // Only DeckTypeId and Label are set on the probe, so a match is found only if
            // DeckSetStruc's default ordering depends on nothing else.
            DeckSetStruc tmpDs = new DeckSetStruc();

            tmpDs.DeckTypeId = deckTypeId;
            tmpDs.Label = label;

            return findSequence(tmpDs);
        }

        public int findSequence(DeckSetStruc ds)
        {
            int retSequence = -1;

            if(workList == null || workList.Count <= 0)
            {
                getAll();
            }

            // BinarySearch needs workList in DeckSetStruc's default order. getAll keeps the
            // procedure's row order, and within this class only the final Sort() in
            // findSequenceByLabel puts the list in that order. A negative position means no match,
            // and -1 is returned.
            int pos = workList.BinarySearch(ds);

            if (pos >= 0)
            {
                retSequence = workList[pos].DeckSequence;
            }

            return retSequence;
        }

        public int findSequenceByLabel(string label)
        {
            deckSetByLabel compareByLabel = new deckSetByLabel();

            if(workList == null || workList.Count <= 0)
            {
                getAll();
            }

            // Sorts by label, ignoring case, so the binary search is valid. The Sort() below
            // restores the default order, which findSequence also needs. With duplicate labels,
            // any one of them may be found.
            workList.Sort(compareByLabel);

            DeckSetStruc tmpStruc = new DeckSetStruc();

            tmpStruc.Label = label;

            int pos = workList.BinarySearch(tmpStruc, compareByLabel);

            int sequence = -1;

            if (pos >= 0)
            {
                sequence = workList[pos].DeckSequence;
            }

            // Re-sort
            workList.Sort();

            return sequence;
        }

        public Boolean EscalationBeforeDiff()
        {
            // Returns true whenever ExecuteNonQuery returns; a failure surfaces as an exception
            // rather than as false.
            Boolean successfulRun = true;


            // Set the paramaters
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.escalationBeforeDiff";


            PhdAdoClass.openConnection();
            PhdAdoClass.ExecuteNonQuery();
            PhdAdoClass.closeConnection();
            return successfulRun;
        }

        public Boolean DifferentialBeforeEsc()
        {
            Boolean successfulRun = true;

            // Set the paramaters
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.DifferentialBeforeEsc";
            PhdAdoClass.openConnection();
            PhdAdoClass.ExecuteNonQuery();
            PhdAdoClass.closeConnection();
            return successfulRun;
        }

        #region Initialization

        /// <summary>
        /// Fill the struct.
        /// </summary>
        /// <returns></returns>
        private DeckSetStruc fillStruct()
        {
            DeckSetStruc tmpStruc = new DeckSetStruc();

            tmpStruc.StreamCategoryId = PhdAdoClass.GetInt32(DeckSetConst.StreamCategoryIdPos);
            tmpStruc.DeckSequence = PhdAdoClass.GetInt32(DeckSetConst.DeckSequencePos);
            tmpStruc.DeckTypeId = PhdAdoClass.GetInt32(DeckSetConst.DeckTypeIdPos);
            // Labels are trimmed on load, so a lookup label with leading or trailing spaces does
            // not match.
            tmpStruc.Label = PhdAdoClass.GetString(DeckSetConst.LabelPos).Trim();
            tmpStruc.Status = RecordStatus.Clean;
            return tmpStruc;
        }

        private void PrimeOrdinals()
        {
            // The names contain spaces and must match the column names the procedure returns.
            DeckSetConst.StreamCategoryIdPos = PhdAdoClass.GetOrdinal("Stream Category");
            DeckSetConst.DeckTypeIdPos = PhdAdoClass.GetOrdinal("Deck type");
            DeckSetConst.DeckSequencePos = PhdAdoClass.GetOrdinal("Deck Sequence");
            DeckSetConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
        }
        #endregion

    }
}
