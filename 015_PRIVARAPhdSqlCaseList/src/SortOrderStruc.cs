/*
 * Holds one sort order: its labels, total thresholds, sort fields, parameters and a status that
 * records edits. The default constructor and Clear both rebuild the field list through
 * AddDefaultField, which reads the label for column id 0 from the database and places that field
 * at index 0. The Label, Description and threshold setters mark the record changed. Status will
 * not leave Insert once set, so forceStatus is the way to override it. Each instance creates its
 * own data access object, which AddDefaultField and SetToPublic reuse, and the finalizer removes
 * it from TableIdCl's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.PhdSql.CaseList
{
#nullable enable

    
    public class SortOrderStruc : IComparer<SortOrderStruc>, IComparable<SortOrderStruc>
    {
        private IPhdAdo ado;
        private readonly CurrentUserClass currentUser = CurrentUserClass.Instance;        
        
        private string label;
        private string description;
        private byte totalThreshold;
        private byte subTotalThreshold;
        private RecordStatus status;
        
        public int C_ListSortOrderId { get; set; }
        public string GroupLabel { get; set; }   
        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                // Only a real change marks the record; assigning the same label leaves Status
                // alone.
                if (this.label != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.label = value;
            }
        }  
        public string Description 
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.description = value;
            }
        } 
        public bool DoNotDelete { get; internal set; }
        public bool HeadersOn { get; set; }        
        public int UserId { get; set; }       
        public bool NoSubTotals { get; set; }
        public bool IsPublic
        {
            get
            {
                // A UserId of 0 means the sort order belongs to no user and counts as public.
                return this.UserId == 0;
            }
        }
        public string SpLabel { get; internal set; }
        
        public byte TotalThreshold 
        { 
            get
            {
                return this.totalThreshold;
            }
            set
            { 
                // A value outside MinThreshold to MaxThreshold is ignored without error, and the
                // old threshold stays in place.
                if ((value >= C_ListConst.MinThreshold) && (value <= C_ListConst.MaxThreshold))
                {
                    if (this.totalThreshold != value)
                    {
                        this.Status = RecordStatus.Change;
                    }
                    this.totalThreshold = value;
                }
            }
        }

        public byte SubTotalThreshold
        {
            get
            {
                return this.subTotalThreshold;
            }
            set
            {
                if ((value >= C_ListConst.MinThreshold) && (value <= C_ListConst.MaxThreshold))
                {
                    if (this.subTotalThreshold != value)
                    {
                        this.Status = RecordStatus.Change;
                    }
                    this.subTotalThreshold = value;
                }
            }
        }
        public bool AllowSortChange { get; internal set; }
        public ProtectionLevels ProtectionLevel { get; set; }
        internal bool resortRequired = false;

        public RecordStatus Status
        {
            get
            {
                return this.status;
            }
            set
            {
                // Once Status is Insert, setting any other value is ignored; forceStatus is the
                // only way to change it.
                if ((this.status != value) && 
                    (this.status != RecordStatus.Insert))
                {
                    this.status = value;
                }
            }
        }

        public phdBaseListCl<SortFieldsStruc> sortFields { get; set; }

        /// <summary>
        /// Clear empties deletedSortFields only if it exists but creates parameters when it is
        /// null; the copy constructor leaves both null.
        /// </summary>
        internal phdBaseListCl<SortFieldsStruc>? deletedSortFields;
        internal phdBaseListCl<C_ListParamatersStruc>? parameters;

        public SortOrderStruc()
        {
            SortFieldsStruc wkSortField = new SortFieldsStruc();

            this.ado = phdSqlDalCl.CreatePhdSqlDal(true, "sort order structure");

            this.Clear();

            // AddDefaultField starts from a fresh list, so after this call the instance holds just
            // the grand-total field at index 0.
            AddDefaultField(this);
        }

        // Release Ado
        ~SortOrderStruc()
        {
            // Runs during garbage collection, so the removal happens at an unpredictable time
            // after the instance becomes unreachable.
            TableIdCl.removeFromList(this.ado);
        }

        // get copy of existing sort order
        public SortOrderStruc(SortOrderStruc struc)
        {
            this.ado = phdSqlDalCl.CreatePhdSqlDal(true, "sort order structure");
            // The copy gets the same id of -1 that Clear sets, and AllowSortChange and DoNotDelete
            // are reset rather than copied; UserId, status and parameters are not taken from the
            // source.
            this.C_ListSortOrderId = -1;
            this.AllowSortChange = true;          
            this.Description = struc.Description;            
            this.DoNotDelete = false;
            this.totalThreshold = struc.totalThreshold;
            this.subTotalThreshold = struc.subTotalThreshold;
            this.label = struc.label;
            this.GroupLabel = struc.GroupLabel;  
            this.HeadersOn = struc.HeadersOn;
            this.sortFields = new phdBaseListCl<SortFieldsStruc>();

            // A column id above 0 at index 0 means the source has no grand-total field, so a fresh
            // one is built ahead of all the source's fields.
            if (struc.sortFields[0].C_ListColumnsId > 0)
            {
                AddDefaultField(this); 
                for (int i = 0; i < struc.sortFields.Count; i++)
                {
                    // The source fields follow the new grand total, so the source's index 0 ends
                    // up at index 1.
                    this.sortFields.Add(struc.sortFields[i]);
                }
            }
            // only move grand total if we did not add it above
            else
            {
                for (int i = 0; i < struc.sortFields.Count; i++)
                {

                    this.sortFields.Add(struc.sortFields[i]);
                }
            }
        }

        public void Clear()
        {
            this.C_ListSortOrderId = -1;
            this.GroupLabel = string.Empty;
            this.Label = string.Empty;

            this.DoNotDelete = false;
            this.SpLabel = String.Empty;
            // The threshold setters ignore out-of-range values, so these assignments only take
            // effect if DefaultThreshold lies within the minimum and maximum.
            this.TotalThreshold = (byte)C_ListConst.DefaultThreshold;
            this.SubTotalThreshold = (byte)C_ListConst.DefaultThreshold;
            this.AllowSortChange = true;
            this.HeadersOn = true;
            resortRequired = false;

            // This comes after the setters above, which may have marked Change; a record already
            // in Insert keeps that status because the setter ignores other values.
            this.Status = RecordStatus.Clean;

            if (this.sortFields != null)
            {
                this.sortFields.Clear();
            }
            else
            {              
                this.sortFields = new phdBaseListCl<SortFieldsStruc>();
            }

            // From the client if sort field = 0 then there has to be a grand total
            AddDefaultField(this);

            if (this.deletedSortFields != null)
            {
                this.deletedSortFields.Clear();
            }

            if (this.parameters != null)
            {
                this.parameters.Clear();
            }
            else
            {
                parameters = new phdBaseListCl<C_ListParamatersStruc>();
            }
        }

        internal void forceStatus (RecordStatus newStat)
        {
            status = newStat;
        }

        public int CompareTo(SortOrderStruc struc) 
        {      
            // Orders by GroupLabel, then by Label: for example ("A","b") sorts before ("A","c"),
            // and both sort before ("B","a"). String CompareTo uses the current culture.
            int i = this.GroupLabel.CompareTo(struc.GroupLabel);            
            if (i == 0)
            {
                i = this.Label.CompareTo(struc.Label);
            }
            return i;
        }

        /// <summary>
        /// Uses the same ordering as CompareTo, for callers that need an IComparer.
        /// </summary>
        public int Compare(SortOrderStruc ls, SortOrderStruc rs) 
        {
            int i = ls.GroupLabel.CompareTo(rs.GroupLabel);            
            if (i == 0)
            {
                i = ls.Label.CompareTo(rs.Label);
            }
            return i;
        }

        #region Methods

        // Default field is for Grand Total on reports
        public void AddDefaultField (SortOrderStruc struc)
        {                       
            // Whatever the argument, this.sortFields is replaced by a new empty list before the
            // field is inserted into struc.sortFields, so the two lists are the same only when
            // struc is this.
            SortFieldsStruc sfStruc = new SortFieldsStruc();
            
            if (this.ado == null)
            {
                ado = phdSqlDalCl.CreatePhdSqlDal(true, "sort s add def field");
            }

            sfStruc.Clear();

            this.sortFields = new phdBaseListCl<SortFieldsStruc>();

            ado.clearParameters();
            // Column id 0 is the grand-total row, and its trimmed label becomes the field's
            // ColumnLabel; only the first row read is used.
            ado.AddInputParameter<int>("inId", 0);
            ado.CmdText = "select lc.Label\r\n" +
                        "          from metaData.Columns lc \r\n" +
                        "          where (lc.C_ListColumnsId = @inId); ";

            ado.CmdType = CommandType.Text;

            try
            {
                ado.openConnection();

                ado.ExecuteReader();

                if (ado.Read())
                { 
                    sfStruc.ColumnLabel = ado.GetString(0).Trim();
                    sfStruc.Sequence = 0;
                    sfStruc.Totals = true;
                    sfStruc.Place = true;
                } 
                else // this is defensive code.
                {
                    sfStruc.ColumnLabel = "Grand Total";
                    sfStruc.Sequence = 0;
                    sfStruc.Totals = true;
                    sfStruc.Place = true;
                }
                struc.sortFields.Insert(0, sfStruc);
            } 
            catch (Exception) 
            {
                // Any failure in opening or querying falls back to the same fixed label, so the
                // default field is still inserted and the exception does not escape.
                sfStruc.ColumnLabel = "Grand Total";
                sfStruc.Sequence = 0;
                sfStruc.Totals = true;
                sfStruc.Place = true;
                struc.sortFields.Insert(0, sfStruc);
            } 
            finally 
            {
                // Closes only an open connection, since a failed open leaves nothing to close.
                if (ado.State == ConnectionState.Open)
                {
                    ado.closeConnection();
                }                
            }
        }
        #endregion

        public void SetToPublic()
        {
            this.SetToPublic(this.C_ListSortOrderId);
        }

        // this calls dbo.updatePublicSortorders
        private void SetToPublic(int sortId)
        {
            bool closeConnection = false;

            this.ado.clearParameters();
            // The stored procedure takes its ids as a string parameter; here it is a single id in
            // text form.
            ado.AddInputParameter<string>("inIds", sortId.ToString());
            ado.CmdText = "dbo.UpdatePublicSortorders";
            ado.CmdType = CommandType.StoredProcedure;            

            try
            {
                // Opens the connection only when needed and records that it did, so a connection
                // the caller already opened is left open afterwards.
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeConnection = true;
                }
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with a general message, and the database error is kept
                // as the inner exception.
                throw new Exception("Unable to update Public Sort Orders or Filters.", ex);
            }
            finally
            {
                if (closeConnection)
                {
                    if (this.ado.State == ConnectionState.Open)
                    {
                        this.ado.closeConnection();
                    }
                }
            }
        }

    }
}
