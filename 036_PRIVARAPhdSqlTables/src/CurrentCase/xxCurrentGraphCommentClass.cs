/*
 * Saves a graph's comment records and reads them back from a query row. setGraphComments takes the
 * list from a GraphStruc and keeps it in commentList. It sends one delete for removed or
 * Delete-flagged comments through DeleteByPk, then calls UpsertGraphComment for each Insert or
 * Change comment and stores it back in the list. fillCommentStruct copies comment columns from the
 * current reader row by fixed ordinal.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    using System;
    using System.Text;

    using PRIVARA.Common;
    using PRIVARA.PhdSql.Framework.Dal;

    public class xxCurrentGraphCommentClass
    {
        /// <summary>
        /// Reader ordinal of GraphCommentId; the other comment columns follow at ordinals 58 to 76,
        /// with Opacity at 79.
        /// </summary>
        private const int Commentoffset = 57;
        /// <summary>
        /// Shared between setGraphComments and DeleteByPk; it must be set before DeleteByPk runs.
        /// </summary>
        private PRIVARA.PhdSql.Tables.Base.phdBaseListCl<GraphCommentStruc> commentList;

        private PRIVARA.Common.CurrentUserClass currentUser = PRIVARA.Common.CurrentUserClass.Instance;

        internal xxCurrentGraphCommentClass()
        {
            this.makeObjects();
        }

        public void Clear()
        {
        }

        private void makeObjects()
        {
        }

        internal void setGraphComments(IPhdAdo ado, GraphStruc struc)
        {
            // A null list means nothing is deleted or written.
            if (struc.commentsList == null)
            {
                return; // no data available so don't do anything
            }

            // we want the generic list object so we can delete records from it
            // if they are no longer there and avoid multiple deletes and inserts
            this.commentList = struc.commentsList;

            // make our work struct
            GraphCommentStruc workStruct = new GraphCommentStruc();

            // remove the records that are marked as deleted
            this.DeleteByPk(ado);

            // Now update or insert records as needed.
            for (int ndx = this.commentList.Count - 1; ndx >= 0; ndx--)
            {
                // The loop walks from last to first; records are only replaced here, not removed,
                // so the indexes stay valid.
                workStruct = struc.commentsList[ndx];
                switch (workStruct.Status)
                {
                    // A new note with no chart id takes the chart id of the struct, and keeps the
                    // id the procedure returns as its GraphCommentId.
                    case RecordStatus.Insert:

                        /* if the graph id is null, set it to current graph id */
                        if (workStruct.GraphId <= 0)
                        {
                            workStruct.GraphId = struc.GraphId;
                        }

                        workStruct.GraphCommentId = this.UpsertGraphComment(ref workStruct, ado);
                        struc.commentsList[ndx] = workStruct;
                        break;
                    // A changed comment keeps its id, and the returned value is discarded.
                    case RecordStatus.Change:
                        this.UpsertGraphComment(ref workStruct, ado);
                        // Writes the record back so the list holds its Clean status.
                        struc.commentsList[ndx] = workStruct;
                        break;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the product delete. Ids from DeletedList and from in-list
        /// records flagged Delete are joined with ", ", for example "3, 8". Flagged records are
        /// removed from the list walking backward, and one SQL statement deletes every matching
        /// Comment row.
        /// </summary>
        private void DeleteByPk(IPhdAdo ado)
        {
            StringBuilder idStr = new StringBuilder();
            for (int ndx = 0; ndx < this.commentList.DeletedList.Count; ndx++)
            {
                if (idStr.Length > 0)
                {
                    idStr.Append(", ");
                }

                idStr.Append(this.commentList.DeletedList[ndx].GraphCommentId.ToString());
            }

            for (int ndx = this.commentList.Count - 1; ndx >= 0; ndx--)
            {
                if (this.commentList[ndx].Status == RecordStatus.Delete)
                {
                    if (idStr.Length > 0)
                    {
                        idStr.Append(", ");
                    }

                    idStr.Append(this.commentList[ndx].GraphCommentId.ToString());
                    this.commentList.RemoveAt(ndx);
                }
            }

            if (idStr.Length > 0)
            {
                ado.clearParameters();
                ado.CmdType = System.Data.CommandType.Text;
                ado.AddInputParameter("idStr", idStr.ToString());

                // The id string is split on commas in SQL and joined on GraphCommentId, so one
                // statement handles all the ids.
                string sql = "delete from phdGrp.Comment" +
                  "\r\n          from phdGrp.Comment t " +
                  "\r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on " +
                  "\r\n            ds.Item = t.GraphCommentId; ";

                ado.CmdText = sql;

                ado.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Fills a comment from the current reader row by ordinal, so the query must return its
        /// columns in this order. The comment text is trimmed of surrounding white space.
        /// </summary>
        internal void fillCommentStruct(ref GraphCommentStruc workStruct, IPhdAdo phdAdo)
        {
            workStruct.GraphCommentId = phdAdo.GetInt32(Commentoffset);
            workStruct.CaseId = phdAdo.GetInt32(58);
            workStruct.GraphId = phdAdo.GetInt32(59);
            workStruct.CorpProductId = phdAdo.GetInt32(60);
            workStruct.IsTableComment = phdAdo.GetBoolean(61);
            workStruct.IsProductLinked = phdAdo.GetBoolean(62);
            workStruct.ProductType = (GraphProdTypeEnum)phdAdo.GetInt32(63);
            workStruct.ZoneId = phdAdo.GetInt32(64);
            workStruct.IsHorizontal = phdAdo.GetBoolean(65);
            workStruct.GridYPos = phdAdo.GetDouble(66);
            workStruct.GridXPos = phdAdo.GetDouble(67);
            workStruct.XAxisDate = phdAdo.GetDateTime(68);
            workStruct.AlignCode = phdAdo.GetInt32(69);
            workStruct.TableStyle = phdAdo.GetInt32(70);
            workStruct.TableWidth = phdAdo.GetDouble(71);
            workStruct.TableHeigth = phdAdo.GetDouble(72);
            workStruct.PointerSym = phdAdo.GetBoolean(73);
            workStruct.Comment = phdAdo.GetString(74).Trim();
            workStruct.ScenarioId = phdAdo.GetInt32(75);
            workStruct.QualifierId = phdAdo.GetInt32(76);
            workStruct.Opacity = phdAdo.GetDouble(79);
        }

        /// <summary>
        /// Sends the comment's fields to phdGrp.Upsert_GraphComment and returns the outAutoId
        /// value. There is no try/catch here, so a failure reaches the caller unwrapped and the
        /// record keeps its old status; Clean is set only after the call returns.
        /// </summary>
        internal int UpsertGraphComment(ref GraphCommentStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();

            phdAdo.AddInputParameter("inGraphCommentId", struc.GraphCommentId);
            phdAdo.AddInputParameter("inCaseId", struc.CaseId);
            phdAdo.AddInputParameter("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter("inCorpProductId", struc.CorpProductId);
            phdAdo.AddInputParameter("inIsTableComment", struc.IsTableComment);
            phdAdo.AddInputParameter("inIsProductLinked", struc.IsProductLinked);
            phdAdo.AddInputParameter("inProductType", (int)struc.ProductType);
            phdAdo.AddInputParameter("inZoneId", struc.ZoneId);
            phdAdo.AddInputParameter("inIsHorizontal", struc.IsHorizontal);
            phdAdo.AddInputParameter("inGridYPos", struc.GridYPos);
            phdAdo.AddInputParameter("inGridXPos", struc.GridXPos);
            phdAdo.AddInputParameter("inXAxisDate", struc.XAxisDate);
            phdAdo.AddInputParameter("inAlignCode", struc.AlignCode);
            phdAdo.AddInputParameter("inTableStyle", struc.TableStyle);
            phdAdo.AddInputParameter("inTableWidth", struc.TableWidth);
            phdAdo.AddInputParameter("inTableHeight", struc.TableHeigth);
            phdAdo.AddInputParameter("inPointerSym", struc.PointerSym);
            phdAdo.AddInputParameter("inComment", struc.Comment);
            phdAdo.AddInputParameter("inScenarioId", struc.ScenarioId);
            phdAdo.AddInputParameter("inQualifierId", struc.QualifierId);
            phdAdo.AddOutputParameter<int>("outAutoId");

            const string sqlCmd = "phdGrp.Upsert_GraphComment";
            // Twenty inputs occupy indexes 0 to 19, so outAutoId, added last, sits at 20.
            const int outputPositionIndex = 20; // Must increment if more input vars added
            int autoincrement = phdAdo.ExecuteNonQueryOut(sqlCmd, System.Data.CommandType.StoredProcedure, outputPositionIndex);
            struc.Status = RecordStatus.Clean;
            return autoincrement;
        }
    }
}
