/*
 * Loads hurdle scenarios and their hurdle values from the corp.LoadHurdles stored procedure, and
 * writes changed hurdles back through corp.upsert_hurdles. The load reads three result sets in
 * order on one reader: first scenarios, then hurdle rows that are attached to a scenario by
 * matching its label, then a single subcategory label string. Saving walks every scenario's
 * hurdles and copies each one not marked Clean into a DataTable. That table is sent as one
 * table-valued parameter. Column ordinals are kept in static fields, so every instance shares them
 * and they are reset on each load.
 */
using System;
using System.Text;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class HurdlesClass : phdSqlBaseTable<HurdleScenarioStruc>
    {
        /// <summary>
        /// Column positions in hurdleTable. They must match the column order set in
        /// buildTableSchema, so position 0 receives the scenario label.
        /// </summary>
        private static int HurdleScenarioIdPos = 0;
        private static int HurdleRowTypeIdPos = 1;
        private static int HurdleValuePos = 2;
        private static int HurdelRowActionPos = 3;

        /// <summary>
        /// Ordinals of the reader's columns, set by PrimeOrdinals and PrimeHurdleOrdinals.
        /// ScenarioLabelPos is overwritten with its position in the second result set once hurdle
        /// rows are read.
        /// </summary>
        private static int ScenarioIdPos;
        private static int ScenarioLabelPos;
        private static int HurdleTypeIdPos;
        private static int ValuePos;
        private static int TypeLabelPos;

        /// <summary>
        /// Built on the first save and reused after that; its rows are cleared before each later
        /// save.
        /// </summary>
        private System.Data.DataTable hurdleTable;

        /// <summary>
        /// Holds the trimmed first column of the first row of the third result set, or an empty
        /// string if that set is missing or has no rows.
        /// </summary>
        public String SubcategoryLabels { get; set; }

        /// <summary>
        /// Empties each scenario's subcategory and hurdle lists before dropping the scenarios
        /// themselves. If workList is null, nothing is done.
        /// </summary>
        public override void Clear()
        {
            if (workList == null)
            {
                return;
            }

            for (int i = 0; i < workList.Count; i++)
            {
                workList[i].Subcategories.Clear();
                workList[i].Hurdles.Clear();
            }

            workList.Clear();
        }

        public phdBaseListCl<HurdleScenarioStruc> loadHurdles(IPhdAdo ado)
        {
            // Swaps in the caller's ado for one load, then puts the previous one back, even if the
            // load throws.
            IPhdAdo temp = PhdAdoClass;
            PhdAdoClass = ado;
            try
            {
                loadHurdles();
            }
            finally
            {
                PhdAdoClass = temp;
            }
            return workList;
        }

        /// <summary>
        /// Replaces everything held in workList. The three reads must run in this order because
        /// each later step moves the same open reader on with NextResultSet.
        /// </summary>
        public phdBaseListCl<HurdleScenarioStruc> loadHurdles()
        {
            StringBuilder labels = new StringBuilder();
            HurdleScenarioStruc aStruc = null;

            bool connHadToBeOpened = false;

            this.Clear();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "corp.LoadHurdles";

            try
            {
                // The flag that OpenConn returns is passed to CloseConn in the finally block, so
                // the close step runs on success and on failure alike.
                connHadToBeOpened = OpenConn(false);
                PhdAdoClass.ExecuteReader();            // Open lists  
                // Ordinals are looked up only after ExecuteReader, because they come from the open
                // result set.
                PrimeOrdinals();
                while (PhdAdoClass.Read())         // Read list One
                {
                    aStruc = FillScenarioStructure(labels);
                    workList.AddFromRead(aStruc);
                }

                ReadHurdleTypes();
                ReadSubcategories();
            }
            catch (Exception ex)
            {
                // Wraps any failure in a new exception and keeps the original as its inner
                // exception.
                throw (new Exception("Unable to load the hurdle information.", ex));
            }
            finally
            {
                CloseConn(connHadToBeOpened, false);
            }

            return workList;
        }

        /// <summary>
        /// Reads the second result set. Each row names its scenario by label, and fStruc is reused
        /// for every row as a search key that holds only that label.
        /// </summary>
        private void ReadHurdleTypes()
        {
            HurdlesStruc aStruc = null;
            HurdleScenarioStruc fStruc = new HurdleScenarioStruc();

            if (PhdAdoClass.NextResultSet())
            {
                PrimeHurdleOrdinals();
                while (PhdAdoClass.Read())
                {
                    string scenLabel;

                    aStruc = FillHurdelsStruc(out scenLabel);
                    fStruc.Label = scenLabel;
                    // The label is the only field HurdleScenarioStruc.CompareTo looks at. A
                    // negative result is treated as no scenario with that label, so the hurdle row
                    // is dropped.
                    int j = WorkList.BinarySearch(fStruc);
                    if (j >= 0)
                    {
                        WorkList[j].Hurdles.AddFromRead(aStruc);
                    }
                }
            }
        }

        /// <summary>
        /// Moves on to the third result set. If there is none, or it has no rows, SubcategoryLabels
        /// stays empty.
        /// </summary>
        public void ReadSubcategories()
        {
            this.SubcategoryLabels = string.Empty;
            if (this.PhdAdoClass.NextResultSet())
            {
                if (this.PhdAdoClass.Read())
                {
                    this.SubcategoryLabels = this.PhdAdoClass.GetString(0).Trim();
                }
            }
        }

        /// <summary>
        /// Uses the same ado swap as loadHurdles(IPhdAdo): the previous ado is put back in finally,
        /// even if the save throws.
        /// </summary>
        public override void setAll(IPhdAdo ado)
        {
            IPhdAdo temp = PhdAdoClass;
            PhdAdoClass = ado;
            try
            {
                setAll();
            }
            finally
            {
                PhdAdoClass = temp;
            }
        }

        public override void setAll()
        {
            bool connHadToBeOpened = false;

            // Only hurdles not marked Clean are copied. When nothing has changed, the table stays
            // empty and no database call is made.
            fillUpdateTable();
            if (hurdleTable.Rows.Count > 0)
            {
                this.PhdAdoClass.clearParameters();
                // The whole table goes as one table-valued parameter, and its columns follow the
                // order set in buildTableSchema.
                this.PhdAdoClass.AddTableParameterByType("inTable", "corp.HurdlesType", hurdleTable);
                this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
                this.PhdAdoClass.CmdText = "corp.upsert_hurdles";

                try
                {
                    connHadToBeOpened = OpenConn(false);
                    PhdAdoClass.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Only the message of the original exception is carried into the new one.
                    throw (new Exception("Update of the Hurdles failed. " + ex.Message));
                }
                finally
                {
                    CloseConn(connHadToBeOpened, false);
                }
            }
        }

        private void fillUpdateTable()
        {
            if (hurdleTable == null)
            {
                buildTableSchema();
            }
            else
            {
                hurdleTable.Rows.Clear();
            }

            for (int i = 0; i < workList.Count; i++)
            {
                fillHurdleTable(i);
            }
        }

        /// <summary>
        /// For the scenario at ndx, adds one row per changed hurdle. The hurdle's Status, cast to
        /// int, becomes the row action.
        /// </summary>
        private void fillHurdleTable(int ndx)
        {
            for (int j = 0; j < workList[ndx].Hurdles.Count; j++)
            {
                if (workList[ndx].Hurdles[j].Status != RecordStatus.Clean)
                {
                    DataRow r = null;
                    // Single quotes are doubled for the Select filter expression. A label A'B is
                    // matched as 'A''B' instead of breaking the filter.
                    string escapedLabel = (workList[ndx].Label ?? string.Empty).Replace("'", "''");

                    // A row with the same scenario label and hurdle type already in the table
                    // means two scenarios share a label. DataTable string comparison ignores case
                    // by default, so labels that differ only in case also count as duplicates.
                    if (hurdleTable.Select("ScenarioLabel = '" + escapedLabel + "' AND HurdleTypeId = " + ((int)workList[ndx].Hurdles[j].HurdleType).ToString()).Length != 0)
                    {
                        throw new Exception("A duplicate scenario name was found in the hurdles list. The duplicated scenario name is " + workList[ndx].Label + ". This is a programming error from the UI.");
                    }

                    r = this.hurdleTable.NewRow();
                    r[HurdleScenarioIdPos] = workList[ndx].Label;
                    r[HurdleRowTypeIdPos] = (int)workList[ndx].Hurdles[j].HurdleType;
                    r[HurdleValuePos] = workList[ndx].Hurdles[j].Value;
                    r[HurdelRowActionPos] = (int)workList[ndx].Hurdles[j].Status;

                    this.hurdleTable.Rows.Add(r);
                }
            }
        }

        private HurdleScenarioStruc FillScenarioStructure(StringBuilder sb)
        {
            HurdleScenarioStruc aStruc = new HurdleScenarioStruc();

            aStruc.ScenarioId = PhdAdoClass.GetInt32(ScenarioIdPos);
            aStruc.Label = PhdAdoClass.GetString(ScenarioLabelPos).Trim();

            return aStruc;
        }

        /// <summary>
        /// The option label is read from the column right after "Scenario Label" in the second
        /// result set, so the procedure must return it in that position. The scenario label is
        /// handed back separately to serve as the search key.
        /// </summary>
        private HurdlesStruc FillHurdelsStruc(out string scenLabel)
        {
            HurdlesStruc aStruc = new HurdlesStruc();
            aStruc.HurdleType = (PRIVARA.Common.HurdleTypeEnum)PhdAdoClass.GetInt32(HurdleTypeIdPos);
            aStruc.Value = PhdAdoClass.GetDouble(ValuePos);
            aStruc.HurdleLabel = PhdAdoClass.GetString(TypeLabelPos).Trim();
            aStruc.OptionLabel = PhdAdoClass.GetString(ScenarioLabelPos + 1).Trim();
            scenLabel = PhdAdoClass.GetString(ScenarioLabelPos).Trim();
            return aStruc;
        }

        private void PrimeOrdinals()
        {
            ScenarioIdPos = PhdAdoClass.GetOrdinal("ScenarioId");
            ScenarioLabelPos = PhdAdoClass.GetOrdinal("Scenario Label");
        }

        /// <summary>
        /// Must run on the second result set, since its ordinals differ from those of the first. It
        /// also reassigns ScenarioLabelPos, which FillHurdelsStruc relies on.
        /// </summary>
        private void PrimeHurdleOrdinals()
        {
            HurdleTypeIdPos = PhdAdoClass.GetOrdinal("HurdleTypeId");
            ValuePos = PhdAdoClass.GetOrdinal("Value");
            TypeLabelPos = PhdAdoClass.GetOrdinal("Type Label");
            ScenarioLabelPos = PhdAdoClass.GetOrdinal("Scenario Label");
        }

        /// <summary>
        /// The column order here fixes the positions used by HurdleScenarioIdPos through
        /// HurdelRowActionPos.
        /// </summary>
        protected void buildTableSchema()
        {
            hurdleTable = new System.Data.DataTable("Hurdles");
            System.Data.DataColumn c = new
               System.Data.DataColumn("ScenarioLabel", System.Type.GetType("System.String"));
            hurdleTable.Columns.Add(c);
            c = new System.Data.DataColumn("HurdleTypeId", System.Type.GetType("System.Int32"));
            hurdleTable.Columns.Add(c);
            c = new System.Data.DataColumn("Value", System.Type.GetType("System.Double"));
            hurdleTable.Columns.Add(c);
            c = new System.Data.DataColumn("RowAction", System.Type.GetType("System.Int32"));
            hurdleTable.Columns.Add(c);
        }
    }

    /// <summary>
    /// One subcategory entry of a scenario. A new or cleared entry has id -1, an empty label and
    /// Clean status.
    /// </summary>
    public class HurdlesCategoryStruc
    {
        public String SubcategoryLabel { get; set; }
        public int SubCategoryId { get; set; }
        public RecordStatus Status { get; set; }

        public HurdlesCategoryStruc()
        {
            Clear();
        }
        public void Clear()
        {
            this.SubCategoryId = -1;
            this.SubcategoryLabel = String.Empty;
            this.Status = RecordStatus.Clean;
        }
    }

    public class HurdleScenarioStruc : IComparable<HurdleScenarioStruc>
    {
        private StringBuilder subCategoryLabels;
        public phdBaseListCl<HurdlesCategoryStruc> Subcategories;
        public phdBaseListCl<HurdlesStruc> Hurdles;

        public int ScenarioId { get; internal set; }
        public string Label { get; set; }

        /// <summary>
        /// The setter appends instead of replacing: setting "A" and then "B" yields "A, B".
        /// </summary>
        public string SubCategoryLabels
        {
            get
            {
                return this.subCategoryLabels.ToString();
            }
            internal set
            {
                if (this.subCategoryLabels.Length > 0)
                {
                    this.subCategoryLabels.Append(", ");
                }
                this.subCategoryLabels.Append(value);
            }
        }

        /// <summary>
        /// This is done after labels are read.  If the labels are read in straight away the 
        /// sublabels string is usualy empty.
        /// </summary>
        public void UpdateSubcategoryLabels()
        {
            // Starts from an empty builder, so labels appended earlier are discarded. Entries with
            // Delete status are left out: with A and C kept and B deleted, the result is "A, C".
            this.subCategoryLabels = new StringBuilder();

            for(int i = 0; i < Subcategories.Count; i++)
            {
                if (Subcategories[i].Status != RecordStatus.Delete)
                {
                    if (this.subCategoryLabels.Length > 0)
                    {
                        this.subCategoryLabels.Append(", ");
                    }
                    this.subCategoryLabels.Append(this.Subcategories[i].SubcategoryLabel);
                }
            }
        }

        /// <summary>
        /// Orders scenarios by label, ignoring case.
        /// </summary>
        public int CompareTo(HurdleScenarioStruc struc)
        {
            return String.Compare(this.Label, struc.Label, true);
        }

        public HurdleScenarioStruc()
        {
            this.Clear();
        }
        /// <summary>
        /// Gives the scenario new, empty lists rather than clearing the old ones, so a list that
        /// another object still holds is left unchanged.
        /// </summary>
        public void Clear()
        {
            this.ScenarioId = -1;
            this.Label = String.Empty;
            this.subCategoryLabels = new StringBuilder();
            this.Subcategories = new phdBaseListCl<HurdlesCategoryStruc>();
            this.Hurdles = new phdBaseListCl<HurdlesStruc>();
        }
    }

    /// <summary>
    /// A new or cleared hurdle has type None, value 0 and Clean status, so setAll does not send it
    /// until its status changes.
    /// </summary>
    [Serializable]
    public class HurdlesStruc : IComparable<HurdlesStruc>
    {
        public string HurdleLabel { get; set; }
        public string OptionLabel { get; set; }
        public double Value { get; set; }
        public HurdleTypeEnum HurdleType { get; set; }
        public RecordStatus Status { get; set; }

        public HurdlesStruc()
        {
            Clear();
        }
        public void Clear()
        {
            HurdleLabel = String.Empty;
            HurdleType = HurdleTypeEnum.None;
            Value = 0.0;
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Orders hurdles by the numeric value of HurdleType.
        /// </summary>
        public int CompareTo(HurdlesStruc ls)
        {
            return this.HurdleType.CompareTo(ls.HurdleType);
        }
    }  // End Struct HurdleStruc Implementation
}
