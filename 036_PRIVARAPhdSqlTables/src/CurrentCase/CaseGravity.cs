/*
 * Loads and saves gravity values for each product of a case through stored procedures. getProducts
 * fills the products list, and getGravity fills workList for one case with every entry marked
 * Clean. Callers then change Status on entries, and setGravity copies every non-Clean entry into
 * updateTable and sends that table in one call; after it succeeds, Delete entries leave the list
 * and the rest return to Clean. Each database method opens the connection only when it is not
 * already open, and closes only a connection it opened itself.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using System.Data;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{

    /// <summary>
    /// One product row from cases.readGravityProducts: its id and its trimmed label.
    /// </summary>
    public class fluidSolidProduct
    {
        public int productId { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// workList and products are public and replaced on each read, so callers should not keep
    /// entries across a reload.
    /// </summary>
    public class CaseGravityCl
    {
        private IPhdAdo ado;
        public phdBaseListCl<CaseGravityStruc> workList;
        public phdBaseListCl<fluidSolidProduct> products;
        /// <summary>
        /// Built by makeTable on the first save, then kept; later saves only clear its rows.
        /// </summary>
        DataTable updateTable;

        /// <summary>
        /// These positions serve twice: as reader ordinals in getGravity and as column indexes in
        /// fillTable. They must match both the result order of cases.readGravity and the column
        /// order built in makeTable. StatusPos is used only for the table.
        /// </summary>
        private static int CaseIdPos = 0;
        private static int productIdPos = 1;
        private static int labelPos = 2;
        private static int GravityPos = 3;
        private static int StatusPos = 4;
        
        public CaseGravityCl(IPhdAdo ado)
        {
            this.ado = ado;
            workList = new phdBaseListCl<CaseGravityStruc>();
            products = new phdBaseListCl<fluidSolidProduct>();
        }
        /// <summary>
        /// Empties both lists but keeps the same list objects, so references callers hold stay
        /// valid.
        /// </summary>
        public void Clear()
        {
            if (workList != null) { workList.Clear(); }
            if (products != null) { products.Clear(); }
        }
        /// <summary>
        /// Clears products before reading, so each call replaces the list, and returns the same
        /// list object the field holds.
        /// </summary>
        public phdBaseListCl<fluidSolidProduct> getProducts()
        {
            // Records whether this call opened the connection, so finally closes only what it
            // opened and leaves a caller's open connection open.
            Boolean weOpened = false;

            products.Clear();
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "cases.readGravityProducts";
            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    weOpened = true;
                }
                ado.ExecuteReader();
                while (ado.Read())
                {
                    fluidSolidProduct enit = new fluidSolidProduct();
                    enit.productId = ado.GetInt32(0);
                    enit.Label = ado.GetString(1).Trim();
                    products.Add(enit);
                }

            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception; the message text is the same
                // as getGravity's.
                throw new Exception("unable to read the case gravity.", ex);
            }
            finally
            {
                if (weOpened) { ado.closeConnection(); }
            }
            return products;
        }
        /// <summary>
        /// Replaces workList with the rows of one case; nothing is returned, so callers read
        /// workList afterwards.
        /// </summary>
        public void getGravity(int caseId)
        {
            Boolean weOpened = false;

            workList.Clear();
            ado.clearParameters();
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "cases.readGravity";
            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    weOpened = true;
                }
                ado.ExecuteReader();
                while (ado.Read())
                {
                    CaseGravityStruc enit = new CaseGravityStruc();
                    enit.CaseId = ado.GetInt32(CaseIdPos);
                    enit.productId = ado.GetInt32(productIdPos);
                    enit.Label = ado.GetString(labelPos).Trim();
                    enit.Gravity = ado.GetDouble(GravityPos);
                    // Marking fresh rows Clean means setGravity sends only rows that callers
                    // change after this read.
                    enit.Status = RecordStatus.Clean;
                    workList.Add(enit);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("unable to read the case gravity.", ex);
            }
            finally
            {
                if (weOpened) { ado.closeConnection(); }
            }
        }
       /// <summary>
       /// makeTable must run before fillTable because fillTable adds rows to updateTable. If no
       /// entry is non-Clean, no database call is made; with three entries of which one is Modified
       /// and one is Delete, two rows are sent.
       /// </summary>
       public void setGravity()
        {
            makeTable();
            fillTable();
            if (updateTable.Rows.Count > 0)
            {                                
                saveGravity();               
            }            
        }
        /// <summary>
        /// Starts a transaction only when it opens the connection itself. On a connection that is
        /// already open, neither BeginTransaction nor EndTransaction is called here.
        /// </summary>
        private void saveGravity()
        {
            Boolean weOpened = false;

            ado.clearParameters();
            ado.AddTableParameterByType("inTable", "cases.GravityType", updateTable);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "Cases.writeCaseGravity";
            try
            {  
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    ado.BeginTransaction();
                    weOpened = true;
                }
                ado.ExecuteNonQuery();
                ado.CloseReader();
                
                // Walks backwards so RemoveAt does not shift entries not yet visited; with Delete
                // at indexes 1 and 3, index 3 goes first and then index 1.
                for (int i = this.workList.Count - 1; i >= 0; i--)
                {
                    if (this.workList[i].Status == RecordStatus.Delete)
                    {                                              
                        this.workList.RemoveAt(i);
                    }else { this.workList[i].Status = RecordStatus.Clean; }
                }

            }
            catch (Exception ex)
            {
                // Set before finally runs, so the flag is already in place when EndTransaction is
                // called. List statuses are left unchanged on failure, so a later setGravity
                // resends the same rows.
                ado.TransactionError = true; 
                throw new Exception("Unable to save the case gravity.", ex);
            }
            finally
            {
                if (weOpened)
                {
                    ado.EndTransaction();
                    ado.closeConnection();                    
                }
            }
        }
      
        /// <summary>
        /// Every status except Clean is sent, Delete included, with the status value going into the
        /// inRowaction column.
        /// </summary>
        private void fillTable()
        {
            for (int i = 0; i < this.workList.Count; i++)
            {
                if (this.workList[i].Status != RecordStatus.Clean)
                {
                    DataRow dr = updateTable.NewRow();
                    dr[CaseIdPos] = workList[i].CaseId;
                    dr[productIdPos]= workList[i].productId;
                    // The label column is always sent empty, whatever Label the entry holds.
                    dr[labelPos] = String.Empty;
                    dr[GravityPos] = workList[i].Gravity;
                    dr[StatusPos] = workList[i].Status;
                    updateTable.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Column order here fixes the indexes the position fields refer to: case id, product id,
        /// label, gravity, row action.
        /// </summary>
        private void makeTable()
        {
            if (updateTable == null)
            {
                updateTable = new DataTable();
                DataColumn dc = new DataColumn("inCaseId", System.Type.GetType("System.Int32"));
                updateTable.Columns.Add(dc);
                dc = new DataColumn("inProductId", System.Type.GetType("System.Int32"));
                updateTable.Columns.Add(dc);
                dc = new DataColumn("inLabel", System.Type.GetType("System.String"));
                updateTable.Columns.Add(dc);
                dc = new DataColumn("inGravity", System.Type.GetType("System.Double"));
                updateTable.Columns.Add(dc);
                dc = new DataColumn("inRowaction", System.Type.GetType("System.Int32"));
                updateTable.Columns.Add(dc);
            }
            else
            {
                updateTable.Rows.Clear();
            }
        }



    }

    /// <summary>
    /// Equality compares CaseId, productId, Label and Gravity but not Status; ordering uses CaseId
    /// and then Label only.
    /// </summary>
    public class CaseGravityStruc : IEquatable<CaseGravityStruc>, IComparer<CaseGravityStruc>, IComparable<CaseGravityStruc>
    {
        RecordStatus status;
        public int CaseId { get; set; }
        public int productId { get; set; }
        public string Label { get; set; }
        public double Gravity { get; set; }
        public RecordStatus Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
            }
        }
        /// <summary>
        /// Resets only the status; the data fields keep their values.
        /// </summary>
        public void Clear()
        {
            this.Status = RecordStatus.Clean;
        }
        /// <summary>
        /// Casts and hands off to the typed Equals, so the comparison uses the same four fields.
        /// </summary>
        public override bool Equals(object struc)
        {
            return Equals((CaseGravityStruc)struc);
        }
        /// <summary>
        /// Handles null and same-instance cases before calling Equals, so the typed Equals only
        /// sees two non-null objects when reached through ==.
        /// </summary>
        public static bool operator ==(CaseGravityStruc leftSide, CaseGravityStruc rightSide)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }
            // If one is null, but not both, return false.
            if (((object)leftSide == null) || ((object)rightSide == null))
            {
                return false;
            }
            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(CaseGravityStruc leftSide, CaseGravityStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            String answer = "";
            return answer;
        }


        public override int GetHashCode()
        {
            return (base.GetHashCode());
        }
        /// <summary>
        /// Returns false at the first differing field; Gravity must match exactly as a double, and
        /// Label is compared by string value.
        /// </summary>
        public Boolean Equals(CaseGravityStruc struc)
        {
            Boolean wiBch = true;

            if (this.CaseId != struc.CaseId) { return false; }
            if (this.productId != struc.productId) { return false; }
            if (this.Label != struc.Label) { return false; }
            if (this.Gravity != struc.Gravity) { return false; }

            return (wiBch);
        }
        public int CompareTo(CaseGravityStruc ls)
        {
            return (Compare(this, ls));
        }
        /// <summary>
        /// For (5,"Oil") and (5,"Gas"), CaseId ties at 0, so Label decides and the result is
        /// positive; productId and Gravity never affect the order.
        /// </summary>
        public int Compare(CaseGravityStruc ls, CaseGravityStruc rs)
        {
            int tB = ls.CaseId.CompareTo(rs.CaseId);

            if (tB == 0) { tB = ls.Label.CompareTo(rs.Label); }
            return (tB);
        }
    }
}
