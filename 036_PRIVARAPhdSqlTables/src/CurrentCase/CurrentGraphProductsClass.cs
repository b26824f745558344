/*
 * Saves a graph's product rows to the database and reads them back from a query row.
 * setGraphProducts takes the list from a GraphStruc and keeps it in productList. It first sends
 * one delete for every removed or Delete-flagged record through DeleteByPk, then calls
 * UpsertGraphProduct for each Insert or Change record and stores the result back in the list.
 * fillProductWorkStruct works on its own, copying product columns from the current reader row by
 * fixed ordinal. RenumberGraphProductOrder calls its own stored procedure for the current case and
 * a given graph.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    using System;
    using System.Text;

    using PRIVARA.Common;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.GraphProducts;

    using PhdBase = PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.GraphProducts.GraphProductData>;

    public class CurrentGraphProductsClass
    {
        #region Data
        /// <summary>
        /// Reader ordinal of the GraphProductId column; the other product columns follow it at
        /// fixed ordinals 39 to 56.
        /// </summary>
        private const int ProdOffset = 38;
        /// <summary>
        /// Set by setGraphProducts before DeleteByPk runs, since DeleteByPk reads and trims this
        /// list rather than taking it as an argument.
        /// </summary>
        private PhdBase productList;

        /// <summary>
        /// Shared user singleton; it supplies CurrentCaseId for the renumber call.
        /// </summary>
        private CurrentUserClass currentUser = CurrentUserClass.Instance;

        #endregion

        #region Constructor
        internal CurrentGraphProductsClass()
        {
            this.makeObjects();
        }

        public void Clear() { }

        #endregion

        #region Setters
        private void makeObjects()
        {
        }

        #region Upsert Graph Product
        internal void setGraphProducts(IPhdAdo ado, GraphStruc struc)
        {
            bool writeOccured = false;
            // A null list means no products were loaded, so nothing is deleted or written.
            if (struc.productList == null)
            {
                return; //no data available so don't do anything
            }

            // we want the generic list object so we can delete records from it
            // if they are no longer there and avoid multiple deletes and inserts
            GraphProductData workStruct = new GraphProductData();
            this.productList = struc.productList;

            // Delete any deleted records.
            this.DeleteByPk(ado, out writeOccured);

            //Now add or update records as needed.
            for (int ndx = 0; ndx < struc.productList.Count; ndx++)
            {
                workStruct = struc.productList[ndx];
                // Only Insert and Change records reach the database here; Delete records were
                // already taken out of the list by DeleteByPk, and other statuses are left as they
                // are.
                switch (workStruct.Status)
                {
                    case RecordStatus.Insert:
                        /* if the graph id is null, set it to current graph id */
                        if (workStruct.GraphId <= 0)
                        {
                            // A new record with no graph id yet (zero or below) takes the id of
                            // the graph being saved.
                            workStruct.GraphId = struc.GraphId;
                        }
                        // The id the procedure returns becomes the record's GraphProductId, so a
                        // new product sent with id 0 comes back holding the id the database gave
                        // it.
                        workStruct.GraphProductId = this.UpsertGraphProduct(ref workStruct, ado, ndx);
                        // Stores the updated record back at index ndx so the list keeps the new id
                        // and the Clean status set by the upsert.
                        struc.productList[ndx] = workStruct;
                        writeOccured = true;
                        break;
                    case RecordStatus.Change:
                        // A changed record already has its id, so the returned value is not kept.
                        this.UpsertGraphProduct(ref workStruct, ado, ndx);
                        struc.productList[ndx] = workStruct;
                        writeOccured = true;
                        break;

                }
            }
        }
        /// <summary>
        /// Passes the current case id and the given graph id to phdGrp.RenumberGraphProductOrder;
        /// any failure is rethrown with its own message and the original as the inner exception.
        /// </summary>
        private void RenumberGraphProductOrder(IPhdAdo ado, int graphId)
        {
            ado.clearParameters();
            ado.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
            ado.AddInputParameter("inGraphId", graphId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "phdGrp.RenumberGraphProductOrder";
            try
            {
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Ordering of the Graph Products failed.", ex);
            }
        }
        #endregion

        #region Delete  Product
        /// <summary>
        /// Gathers the ids of records in DeletedList and of records still in the list with Delete
        /// status into one comma-separated string, then removes them all with one SQL statement.
        /// For example, DeletedList ids 5 and 7 plus a flagged record 9 give "5, 7, 9". wasWritten
        /// is true only when that statement ran.
        /// </summary>
        private void DeleteByPk(IPhdAdo ado, out bool wasWritten)
        {
            StringBuilder idStr = new StringBuilder();
            for (int ndx = 0; ndx < this.productList.DeletedList.Count; ndx++)
            {
                if (idStr.Length > 0)
                {
                    idStr.Append(", ");
                }

                idStr.Append(this.productList.DeletedList[ndx].GraphProductId.ToString());
            }

            // Walks backward so RemoveAt does not shift the index of records not yet visited.
            for (int ndx = this.productList.Count - 1; ndx >= 0; ndx--)
            {
                if (this.productList[ndx].Status == RecordStatus.Delete)
                {
                    if (idStr.Length > 0)
                    {
                        idStr.Append(", ");
                    }

                    idStr.Append(this.productList[ndx].GraphProductId.ToString());
                    this.productList.RemoveAt(ndx);
                }
            }

            if (idStr.Length > 0)
            {
                ado.clearParameters();
                ado.CmdType = System.Data.CommandType.Text;
                ado.AddInputParameter("idStr", idStr.ToString());

                // The id string goes in as one parameter and is split on commas in SQL, then
                // joined to Product on GraphProductId, so any number of ids costs one round trip.
                string sql = "delete from phdGrp.Product" +
                  "\r\n          from phdGrp.Product t " +
                  "\r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on " +
                  "\r\n            ds.Item = t.GraphProductId; ";

                ado.CmdText = sql;

                ado.ExecuteNonQuery();
                wasWritten = true;
                // Cleared only after the delete succeeds, so a later save does not resend the same
                // ids; if ExecuteNonQuery throws, the list is kept.
                this.productList.DeletedList.Clear();
            }
            else
            {
                wasWritten = false;
            }

        } 
        #endregion

        #region Update Product
        /// <summary>
        /// Sends every field of the record to phdGrp.Upsert_GraphProduct and returns the outAutoId
        /// value. Enum fields are cast to byte for the procedure. On success the record is marked
        /// Clean through the ref parameter; on failure it keeps its status and the error is wrapped
        /// in a new exception.
        /// </summary>
        internal int UpsertGraphProduct(ref GraphProductData struc, IPhdAdo phdAdo, int ndx)
        {
            int autoincrement = 0;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter("inGraphProductId", struc.GraphProductId);
            phdAdo.AddInputParameter("inProductOrder", struc.ProductOrder);
            phdAdo.AddInputParameter("inGraphHistory", struc.GraphHistory);
            phdAdo.AddInputParameter("inGraphForcast", struc.GraphForcast);
            phdAdo.AddInputParameter("inGraphEndLabel", struc.GraphEndLabel);
            phdAdo.AddInputParameter("inYPhase", struc.CorpProductId);
            phdAdo.AddInputParameter("inZoneId", struc.CompletionId);
            phdAdo.AddInputParameter("inYAttrib", struc.YAttrib);
            phdAdo.AddInputParameter("inMinY", struc.MinY);
            phdAdo.AddInputParameter("inMaxY", struc.MaxY);
            phdAdo.AddInputParameter("inPlotDaily", struc.PlotDaily);
            phdAdo.AddInputParameter("inPlotCum", struc.PlotCum);
            phdAdo.AddInputParameter("inCorpStreamCategoryId", struc.CorpStreamCategoryId);
            phdAdo.AddInputParameter("inCorpStreamId", struc.CorpStreamId);
            phdAdo.AddInputParameter("inStreamInterest", (byte)struc.StreamInterest);
            phdAdo.AddInputParameter("inNormalizeId", struc.NormalizeId);
            phdAdo.AddInputParameter("inTitlePosition", (byte)struc.TitlePosition);
            phdAdo.AddInputParameter("inPlotMethod", ((byte)struc.PlotMethod));
            phdAdo.AddInputParameter("inAutoScale", struc.AutoScale);
            phdAdo.AddOutputParameter<int>("outAutoId");
            try
            {
                //The output parameter is the last one added.
                //This is so we can tell where to read the results from the sproc.
                const string sqlCmd = "phdGrp.Upsert_GraphProduct";
                // outAutoId was added last, so Count - 1 is its index; if another parameter were
                // added after it, Count - 1 would point at that one instead.
                autoincrement = phdAdo.ExecuteNonQueryOut(sqlCmd, System.Data.CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
                struc.Status = RecordStatus.Clean;
            }
            catch (Exception ex)
            {
                throw new Exception("Saving Graph Products failed.", ex);
            }
            return autoincrement;
        }
        #endregion

        #region Fill Product Struc

        /// <summary>
        /// Copies one product from the current reader row by column ordinal. Columns 38 to 56 hold
        /// the product, and 20 to 22 supply CorpStreamId, StreamInterest and NormalizeId, so the
        /// query's column order must match these ordinals.
        /// </summary>
        internal void fillProductWorkStruct(ref GraphProductStruc workStruct, IPhdAdo PhdAdoClass)
        {
            workStruct.GraphId = PhdAdoClass.GetInt32(39);
            workStruct.GraphProductId = PhdAdoClass.GetInt32(ProdOffset);
            workStruct.GraphTemplateProductId = PhdAdoClass.GetInt32(40);
            workStruct.GraphViewProductId = PhdAdoClass.GetInt32(41);
            workStruct.ProductOrder = PhdAdoClass.GetInt32(42);
            workStruct.ShowLabel = PhdAdoClass.GetBoolean(43);
            workStruct.GraphHistory = PhdAdoClass.GetBoolean(44);
            workStruct.GraphForcast = PhdAdoClass.GetBoolean(45);
            workStruct.GraphEndLabel = PhdAdoClass.GetBoolean(46);
            workStruct.PlotMethod = PhdAdoClass.GetInt16(47);
            workStruct.YPhase = PhdAdoClass.GetInt32(48);
            workStruct.ZoneId = PhdAdoClass.GetInt32(49);
            workStruct.AutoScale = PhdAdoClass.GetInt32(50);
            workStruct.YAttrib = PhdAdoClass.GetInt32(51);
            workStruct.MinY = PhdAdoClass.GetDouble(52);
            workStruct.MaxY = PhdAdoClass.GetDouble(53);
            workStruct.PlotDaily = PhdAdoClass.GetBoolean(54);
            workStruct.ProdType = PhdAdoClass.GetInt32(55);
            workStruct.PlotCum = PhdAdoClass.GetBoolean(56);
            workStruct.CorpStreamId = PhdAdoClass.GetInt32(20);
            workStruct.StreamInterest = (Stream_InterestEnum)PhdAdoClass.GetInt32(21);
            workStruct.NormalizeId = PhdAdoClass.GetInt32(22);
        }

        #endregion

        #endregion
    }
}
