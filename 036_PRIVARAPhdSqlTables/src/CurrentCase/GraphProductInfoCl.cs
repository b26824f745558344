/*
 * Reads graph product settings and display attributes through stored procedures on an IPhdAdo data
 * access object, and keeps graph product records in a list sorted by a composite key. Each read
 * method first sets its parameters and command. It opens the connection only if it is not already
 * open, reads rows into a caller-supplied GraphProductInfoStruc, and closes the connection only
 * when it opened it. GraphProductKey supplies the ordering for the sorted list; AddToLists builds
 * such a key from a struc and FindGraphProductStruc looks keys up. All methods share one data
 * access object, so each call replaces the parameters and command text left by the previous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PRIVARA.Common;


namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Class Key structure used mainly for sorting the SortedList in GraphProductInfoCl.
    /// </summary>
    /// <remarks>
    /// CorpStreamCategoryId, CorpStreamId, StreamInterest, ManuallyCreated replace CaseRegionCaseCaseProductId.
    /// </remarks>
    class GraphProductKey : PRIVARA.EventManager.ProjectionChangedStruct , IComparable<GraphProductKey>
    {
        /// <summary>
        /// These properties add five fields to the four identifiers handed to the base constructor,
        /// and all nine take part in CompareTo.
        /// </summary>
        public int CorpStreamCategoryId { get; set; }
        public int CorpStreamId { get; set; }
        public PRIVARA.Common.Stream_InterestEnum StreamInterest { get; set; }
        public PRIVARA.Common.GraphProdTypeEnum ProductType { get; set; }
        public int ZoneId { get; set; }

        /// <summary>
        /// The first four ids go to the base ProjectionChangedStruct constructor and the rest fill
        /// this class's properties; note that prodType comes after streamId here, while CompareTo
        /// compares ProductType before the stream fields.
        /// </summary>
        internal GraphProductKey(int scenId, int caseId, int prodId, int QualId, int zoneId, int streamCatId, int streamId, 
            PRIVARA.Common.GraphProdTypeEnum prodType, 
            PRIVARA.Common.Stream_InterestEnum intType):base(scenId, caseId, prodId, QualId)
        {
            CorpStreamCategoryId = streamCatId;
            CorpStreamId = streamId;
            StreamInterest = intType;
            ZoneId = zoneId;
            ProductType = prodType;
        }
        
        /// <summary>
        /// Compares field by field and moves to the next field only when all earlier ones are
        /// equal: scenario, case, product, qualifier, zone, product type, stream category, stream,
        /// stream interest. For example, two keys that are equal up to ZoneId but differ in
        /// ProductType are ordered by ProductType alone. The SortedList uses this ordering for both
        /// sorting and lookup, so keys equal in all nine fields count as the same key.
        /// </summary>
        public int CompareTo( GraphProductKey struc)
        {
            int c = this.CorpScenarioId.CompareTo(struc.CorpScenarioId);
            if (c == 0)
            {
                c = this.CasecaseId.CompareTo(struc.CasecaseId);
                if (c == 0)
                {
                    c = this.CorpProductId.CompareTo(struc.CorpProductId);
                    if (c == 0)
                    {
                        c = this.QualifierId.CompareTo(struc.QualifierId);
                        if (c == 0)
                        {
                            c = this.ZoneId.CompareTo(struc.ZoneId);
                            if (c == 0)
                            {
                                c = this.ProductType.CompareTo(struc.ProductType);
                                if (c == 0)
                                {
                                    c = CorpStreamCategoryId.CompareTo(struc.CorpStreamCategoryId);
                                    if (c == 0)
                                    {
                                        c = CorpStreamId.CompareTo(struc.CorpStreamId);
                                        if (c == 0)
                                        {
                                            c = StreamInterest.CompareTo(struc.StreamInterest);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return c;
        }
    }

    class GraphProductInfoCl 
    {
        /// <summary>
        /// Shared by every read method, whose parameters and command text overwrite the previous
        /// call's.
        /// </summary>
        private PhdSql.Framework.Dal.IPhdAdo phdAdo;    
        /// <summary>
        /// Ordered by GraphProductKey.CompareTo; it is filled only through AddToLists, which skips
        /// keys already present.
        /// </summary>
        internal SortedList<GraphProductKey, GraphProductInfoStruc> graphProductInfoLists;        
       
        /// <summary>
        /// Gets the data access object from the phdSqlDalCl factory; the other constructor takes
        /// one directly.
        /// </summary>
        internal GraphProductInfoCl() : this(PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal()) { }

        /// <summary>
        /// This field initializer runs before either constructor body; only its ProjectId is read,
        /// as the inProjId parameter.
        /// </summary>
        CurrentUserClass currentUser = CurrentUserClass.Instance;

        internal GraphProductInfoCl(PhdSql.Framework.Dal.IPhdAdo ado)
        {
            this.phdAdo = ado;
            this.graphProductInfoLists = new SortedList<GraphProductKey, GraphProductInfoStruc>();
        }

        //==============================================================
        // Functions to expose reading capabilites.
        //==============================================================

        //Expose a way to read the alg info from the structure passed is filled by this routine
        internal void loadGraphProductInfo(ref GraphProductInfoStruc struc)
        {
            // Records whether this call opened the connection, so a connection that was already
            // open is left open for the caller.
            bool closeWhenDone = false;     // default
            // Called before the try block, so a failure while setting parameters is not wrapped in
            // the read-failure exception.
            this.setupRead(ref struc);
            try
            {
                if (this.phdAdo.State != System.Data.ConnectionState.Open)
                {
                    this.phdAdo.openConnection();
                    closeWhenDone = true;
                }

                this.phdAdo.ExecuteReader();
                // Each row overwrites the same struc, so with several rows the last one wins; with
                // no rows, struc keeps its input values.
                while(this.phdAdo.Read())
                {
                    this.fillStruc(ref struc);                
                }
            }
            catch (Exception e)
            {
                // Wraps any failure and keeps the original as the inner exception.
                throw new Exception("Read of Graph Product Information Failed.", e);
            }
            finally
            {
                if (closeWhenDone)
                    this.phdAdo.closeConnection();
            }           
        }
        private void fillStruc(ref GraphProductInfoStruc struc)
        {
            // Columns are read by position 0 to 9, so this order must match the result sets of
            // both stored procedures that call fillStruc.
            struc.CaseProjectionQualifierId = this.phdAdo.GetInt32(0);
            // CaseProductId and CaseBasisId are not in the result set and are set to -1 for every
            // row.
            struc.CaseProductId = -1; //not included
            struc.CaseBasisId = -1;
            
            struc.ProjHasPrecedence = this.phdAdo.GetBoolean(1);
            struc.LockMajEUR = this.phdAdo.GetBoolean(2);
            // Stored integers are cast straight to the enums; a C# enum cast accepts values that
            // have no named member.
            struc.ProjectionBasis = (PRIVARA.Common.ProjectionBasisEnum)this.phdAdo.GetInt32(3);
            struc.TypeHist = (PRIVARA.Common.History_BasisEnum) this.phdAdo.GetInt32(4);
            struc.ModelsProjectionId = this.phdAdo.GetInt32(5);
            struc.IsPublished = this.phdAdo.GetBoolean(6);
            struc.UnitsN = this.phdAdo.GetInt32(7);
            struc.UnitsD = this.phdAdo.GetInt32(8);
            struc.CumXProd = this.phdAdo.GetInt32(9);
        }
        private void setupRead(ref GraphProductInfoStruc struc)
        {
            // prepare storedprocedure when filehandler class is functional
            this.phdAdo.clearParameters();

            // The project id comes from the current user; the other keys come from the struc being
            // loaded.
            this.phdAdo.AddInputParameter<int>("inProjId", this.currentUser.ProjectId);
            this.phdAdo.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
            this.phdAdo.AddInputParameter<int>("inCaseId", struc.CaseCaseId);
            this.phdAdo.AddInputParameter<int>("inQualifierId", struc.QualifierId);
            this.phdAdo.AddInputParameter<int>("inZoneId", struc.ZoneId);
            this.phdAdo.AddInputParameter<int>("inProductId", struc.CorpProductId);
            this.phdAdo.AddInputParameter<int>("inProductType", (int)struc.ProdType);

            this.phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
            this.phdAdo.CmdText = "dbo.Load_AltGraphProductInfo";
        }
        
        //Methods used in sorting and indexing the list
        internal int FindGraphProductStruc(GraphProductKey graphKey)
        {
            // SortedList.IndexOfKey does a binary search using the key's CompareTo and returns -1
            // when no key matches, otherwise the key's position in sort order.
            int index = this.graphProductInfoLists.IndexOfKey(graphKey);
            return (index);
        }
        internal void AddToLists(ref GraphProductInfoStruc struc)
        {
            GraphProductInfoStruc sortStruc = new GraphProductInfoStruc();
            // ZoneId and ProductType are set only through this constructor call; the lines below
            // set the other identifiers again.
            GraphProductKey sortKey = new GraphProductKey(struc.CorpScenarioId, struc.CaseCaseId, struc.CorpProductId, struc.QualifierId, struc.ZoneId
                , struc.CorpStreamCategoryId, struc.CorpStreamId, struc.ProdType, struc.StreamInterest);

            //needed for the vital sort on dictionary lists
            sortKey.CorpScenarioId = struc.CorpScenarioId;
            // Sets the four base identifiers directly on the key as well, together with the stream
            // fields, before the key is used for lookup.
            sortKey.CasecaseId = struc.CaseCaseId;
            sortKey.CorpProductId = struc.CorpProductId;
            sortKey.QualifierId = struc.QualifierId;
            sortKey.CorpStreamCategoryId = struc.CorpStreamCategoryId;
            sortKey.CorpStreamId = struc.CorpStreamId;
            sortKey.StreamInterest = struc.StreamInterest;

            // A struc whose key matches an existing entry in all nine compared fields is ignored,
            // so the first one added for a key is kept.
            if (this.graphProductInfoLists.IndexOfKey(sortKey) < 0) //not found
            {
               sortStruc = struc;
                this.graphProductInfoLists.Add(sortKey, sortStruc);
            } 

        }

        /// <summary>
        /// Reuses struc as the row buffer: each row is filled into struc and then passed to
        /// AddFromRead, so after the call returns struc holds the last row's values.
        /// </summary>
        internal Base.phdBaseListCl<GraphProductInfoStruc> GetTimeBasedProducts(ref GraphProductInfoStruc struc)
        {
            bool closeWhenDone = false;     // default
            Base.phdBaseListCl<GraphProductInfoStruc> productList = new Base.phdBaseListCl<GraphProductInfoStruc>();

            // prepare storedprocedure when filehandler class is functional
            this.phdAdo.clearParameters();

            this.phdAdo.AddInputParameter<int>("inProjId", this.currentUser.ProjectId);
            this.phdAdo.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
            this.phdAdo.AddInputParameter<int>("inCaseId", struc.CaseCaseId);
            // The qualifier parameter is taken from CaseProjectionQualifierId here, not from
            // QualifierId as in setupRead.
            this.phdAdo.AddInputParameter<int>("inQualifierId", struc.CaseProjectionQualifierId);
            this.phdAdo.AddInputParameter<int>("inZoneId", struc.ZoneId);

            this.phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
            this.phdAdo.CmdText = "dbo.Load_AltTimeGraphProductInfo";

            try
            {
                if (this.phdAdo.State != System.Data.ConnectionState.Open)
                {
                    this.phdAdo.openConnection();
                    closeWhenDone = true;
                }

                this.phdAdo.ExecuteReader();
                while (this.phdAdo.Read())
                {
                    fillStruc(ref struc);

                    productList.AddFromRead(struc);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Read of Time Based Graph Product Information Failed.", e);
            }
            finally
            {
                if (closeWhenDone)
                    this.phdAdo.closeConnection();
            }
            return productList;
        }
        /// <summary>
        /// Reads the display settings of the product into struc; returns false when they could not be read.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public bool UpdateCorpProductDisplayInfo(ref GraphProductInfoStruc struc)
        {
            // Starts true; any exception below, including the row-count check, sets it to false
            // instead of propagating.
            bool dataRead = true;
            // prepare storedprocedure when filehandler class is functional
            this.phdAdo.clearParameters();
            this.phdAdo.AddInputParameter<int>("inProductId", struc.CorpProductId);
            this.phdAdo.AddInputParameter<int>("inProdType", (int)struc.ProdType);
            this.phdAdo.AddInputParameter<int>("inStreamId", struc.CorpStreamId);
            this.phdAdo.AddInputParameter<int>("inStreamInterest", (int)struc.StreamInterest);
            this.phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
            this.phdAdo.CmdText = "dbo.UpdateGraphProductDisplayInfo";

            bool closeWhenDone = false;     // default
            try
            {
                if (this.phdAdo.State != System.Data.ConnectionState.Open)
                {
                    this.phdAdo.openConnection();
                    closeWhenDone = true;
                }
                
                int numRowsRead = 0;
                this.phdAdo.ExecuteReader();
                // Reads at most one row from each result set and stops at the first result set
                // that yields a row; if the result sets run out first, numRowsRead stays 0.
                // NextResultSet is evaluated before the row count, so it still advances once after
                // a row is read.
                do
                {
                    if (this.phdAdo.Read())
                    {
                        // Columns are read by position 0 to 7; colors are stored as integers and
                        // converted with ColorConvert.RBGToColor.
                        struc.ProductColor = PRIVARA.Common.ColorConvert.RBGToColor(this.phdAdo.GetInt32(0));  
                        struc.ProductLine = this.phdAdo.GetInt32(1);                    
                        struc.PrintColor = PRIVARA.Common.ColorConvert.RBGToColor(this.phdAdo.GetInt32(2));
                        struc.ProductSymbol = this.phdAdo.GetInt32(3);
                        struc.ProductPLine = this.phdAdo.GetInt32(4);
                        struc.HistSym = this.phdAdo.GetBoolean(5);
                        struc.ProjSym = this.phdAdo.GetBoolean(6);
                        struc.ProjOverHist = this.phdAdo.GetBoolean(7);
                        ++numRowsRead;
                    }
                }
                while (this.phdAdo.NextResultSet() && numRowsRead == 0);
                // Because the loop stops after one row, this fails only when no result set
                // returned a row; the throw is caught below and reported as false.
                if (numRowsRead != 1)
                    throw new Exception("Error reading CorpProductDisplay - wrong number of rows: " + numRowsRead.ToString() + ".");                
            }
            catch
            {
                dataRead = false;                
            }
            finally
            {
                if (closeWhenDone)
                    this.phdAdo.closeConnection();
            }
            // When false, struc may already hold some values from a row that failed part way.
            return dataRead;
        }
    }
}
