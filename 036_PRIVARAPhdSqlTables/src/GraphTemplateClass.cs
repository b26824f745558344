/*
 * Loads graph templates from SQL Server into the base class's workList and writes pending edits
 * back through stored procedures and generated upsert statements. A template, its start/end rules
 * and its plotted products are read from one result set in runs of rows that share a template id,
 * while title blocks and their lines come from a second query per template. Writes follow each
 * record's RecordStatus: removed records in DeletedList go first, a new template row is written
 * before its children so they receive its id, and saved records are reset to Clean. Writes take
 * lockObj, and column ordinals live in static GraphConst fields that are primed after each
 * ExecuteReader.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// SQL interface for the 'GraphTemplate' SQL Server table.
    /// </summary>
    public class GraphTemplateClass : phdSqlBaseTable<GraphTemplateStruc>
    {
        // Singleton
        /// <summary>
        /// Gets the graph template class instance.
        /// </summary>
        /// <value>
        /// The graph template class instance.
        /// </value>
        public static GraphTemplateClass GraphTemplateClassInstance
        {
            // Returns the object created once by the static initializer below, so every caller of
            // this property shares its lists, its workStruct and its lockObj.
            get { return instance; }
        }

        /// <summary>
        /// Creates a new instance of graph template class.
        /// </summary>
        public static GraphTemplateClass GraphTemplateClassNewInstance(string dalLabel)
        {
            // Builds a new object on each call and does not cache it, so its lists and lock are
            // separate from the shared instance; the label goes to the base constructor.
            return new GraphTemplateClass(dalLabel);
        }

        /// <summary>
        /// Created with the parameterless constructor, so the shared instance uses the base class's
        /// default setup rather than a passed label. C# runs this initializer before the type is
        /// first used.
        /// </summary>
        private static readonly GraphTemplateClass instance = new GraphTemplateClass();

        // Table-Specific Statements
        /// <summary>
        /// The upsert template code
        /// </summary>
        private string upsertTemplateCode;
        /// <summary>
        /// The upsert template title code
        /// </summary>
        private string upsertTemplateTitleCode;
        /// <summary>
        /// The upsert template title line code
        /// </summary>
        private string upsertTemplateTitleLineCode;
        /// <summary>
        /// The upsert start end code
        /// </summary>
        private string upsertStartEndCode;
        private const string tName = "Graph Template";
        /// <summary>
        /// Guards setAll and setById. A C# lock can be taken again by the thread that holds it,
        /// which lets setAll call setById while already inside this lock.
        /// </summary>
        private Object lockObj;
        /// <summary>
        /// The sequence generator
        /// </summary>
        public SequenceGenerator seqGenerator;
        // Constructor
        internal GraphTemplateClass()
        {
            // Builds the upsert statements, the table schema and the sequence generator; lockObj
            // is assigned only afterwards, so nothing in that setup may take the lock.
            setupSqlStatements();
            lockObj = new Object();
        }

        internal GraphTemplateClass(string dalLabel) : base(dalLabel)
        {
            // Same setup as the parameterless constructor, run after the base constructor has
            // taken the label.
            setupSqlStatements();
            lockObj = new Object();
        }

        /// <summary>
        /// Finds a template in workList by id and returns its start/end rule list. A probe record
        /// carrying only the id is searched for, so workList must be sorted in the order the
        /// record's comparison uses, and that comparison must find a match from the id alone.
        /// </summary>
        public phdBaseListCl<GraphStartEndStruc> GraphTemplateStartEndList(int graphTemplateId)
        {
            phdBaseListCl<GraphStartEndStruc> retVal = null;
            GraphTemplateStruc struc = new GraphTemplateStruc();
            struc.GraphTemplateId = graphTemplateId;
            // BinarySearch gives a non-negative index on a hit and a negative value when no entry
            // matches.
            int listPos = workList.BinarySearch(struc);

            if (listPos >= 0)
            {
                // The list object held by the cached template is returned, so entries added or
                // changed through it belong to that template and are picked up by updateStartEnd
                // when it is next saved.
                retVal = workList[listPos].GraphStartEndList;
            }
            else
            {
                // An unknown id yields an empty list attached to no template, so entries added to
                // it are never saved.
                retVal = new phdBaseListCl<GraphStartEndStruc>();
            }
            return retVal; ;
        }

        // GetAll
        /// <summary>
        /// Fills the work list with all graph templates.
        /// </summary>
        public override phdBaseListCl<GraphTemplateStruc> getAll()
        {
            // Reloads every template into workList: it sets up the stored procedure, calls Clear,
            // runs the read and closes the connection. The flag from OpenConn is what CloseConn
            // receives, and the finally block makes that call on success and on failure alike.
            bool connOpened = false;

            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "phdGrp.Load_GraphTemplates";

            // Clear is called before the try block, so it runs even when opening the connection or
            // reading fails afterwards.
            Clear();
            try
            {
                connOpened = this.OpenConn();
                // ReadRows with no list argument adds each template to workList.
                ReadRows();
            }
            catch (Exception e)
            {
                // Any failure is rethrown under one fixed message, with the original exception
                // kept as InnerException.
                throw new Exception("Unable to read the dbo.GraphTemplate table.", e);
            }
            finally
            {
                this.CloseConn(connOpened);
            }

            return this.workList;
        }

        // GetById
        /// <summary>
        /// Gets the by pk.
        /// </summary>
        /// <param name="struc">The struc.</param>
        public override phdBaseListCl<GraphTemplateStruc> getByPk(GraphTemplateStruc struc)
        {
            // Reads one template by id into a new list instead of workList; the list is empty when
            // no row matches. ReadRows still overwrites the shared workStruct field and the static
            // ordinals while it reads.
            bool connOpened = false;
            phdBaseListCl<GraphTemplateStruc> retVal = new phdBaseListCl<GraphTemplateStruc>();

            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter<int>("inTemplateId", struc.GraphTemplateId);
            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "phdGrp.Load_GraphTemplateById";

            try
            {
                connOpened = this.OpenConn();
                // Passing retVal makes ReadRows add to this list rather than to workList.
                ReadRows(retVal);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to read the dbo.GraphTemplate table.", e);
            }
            finally
            {
                this.CloseConn(connOpened);
            }

            return retVal;
        }


        // SetAll
        /// <summary>
        /// Writes all graph templates to the database.
        /// </summary>
        public override void setAll()
        {
            // Saves every pending change: first the records in workList.DeletedList, then every
            // record in workList, each through setById and all inside this lock.
            GraphTemplateStruc struc = new GraphTemplateStruc();
            bool connOpened = false;

            // setById takes lockObj again for each record; that is allowed because the thread
            // already holds it.
            lock (lockObj)
            {
                try
                {
                    connOpened = this.OpenConn();

                    // Deleted records are written first, from the end of the list; setById acts on
                    // each one's Status, so an entry marked Delete has its row removed by
                    // DeleteTemplateByPk.
                    for (int lp = workList.DeletedList.Count - 1; lp >= 0; lp--)
                    {
                        struc = workList.DeletedList[lp];
                        this.setById(struc);
                    }

                    // Every live record is passed to setById whatever its status; Clean records
                    // still have their products, start/end rules and titles checked.
                    for (int lp = workList.Count - 1; lp >= 0; lp--)
                    {
                        struc = workList[lp];
                        this.setById(struc);
                    }
                    // DeletedList is emptied only after every write succeeds; if any write throws,
                    // it keeps its entries for the next call.
                    workList.DeletedList.Clear();
                }
                catch (Exception e)
                {
                    // TransactionError is set on PhdAdoClass before rethrowing; only the message
                    // is carried into the new exception, not the inner exception.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
                finally
                {
                    this.CloseConn(connOpened);
                }
            }
        }

        // SetById
        /// <summary>
        /// Writes the graph template to the database.
        /// </summary>
        /// <param name="struc">The structure.</param>
        public GraphTemplateStruc setById(GraphTemplateStruc struc, bool nameOnly = false)
        {
            // Writes one template according to its Status and returns the record with any new id
            // and status. nameOnly matters only for Change. The connection is opened and closed
            // here too, so this can also be called on its own.
            bool connOpened = false;

            lock (lockObj)
            {
                try
                {
                    connOpened = this.OpenConn();
                    // A status without a case writes nothing, though the connection is still
                    // opened and closed.
                    switch (struc.Status)
                    {
                        case RecordStatus.Clean:
                            {

                                // A Clean template row is not rewritten; only its child lists are
                                // examined, and each helper writes only the children whose own
                                // status or deleted list asks for it.
                                updateStartEnd(ref struc, PhdAdoClass);
                                updateTemplateProduct(ref struc);
                                updateTemplateTitle(ref struc, PhdAdoClass);
                            }
                            break;

                        case RecordStatus.Insert:
                            {
                                {
                                    // The template row is written first so its returned id is in
                                    // place before the children are saved; the product, start/end
                                    // and title helpers copy struc.GraphTemplateId into each new
                                    // child.
                                    struc.GraphTemplateId = UpsertTable(ref struc, PhdAdoClass);
                                    updateTemplateProduct(ref struc);
                                    updateStartEnd(ref struc, PhdAdoClass);
                                    updateTemplateTitle(ref struc, PhdAdoClass);
                                }
                            }
                            break;

                        case RecordStatus.Change:
                            {
                                // For Change the children are written before the template row;
                                // they already carry the existing template id.
                                updateTemplateProduct(ref struc);
                                updateStartEnd(ref struc, PhdAdoClass);
                                updateTemplateTitle(ref struc, PhdAdoClass);

                                // With nameOnly only the label goes out through setNameOnly, the
                                // other columns are not written and Status is left as it was;
                                // otherwise UpsertTable writes every column and sets Status to
                                // Clean.
                                if (nameOnly)
                                {
                                    setNameOnly(struc.GraphTemplateId, struc.Label);
                                }
                                else
                                {
                                    // The id returned by UpsertTable is not kept here because the
                                    // record already has one.
                                    UpsertTable(ref struc, PhdAdoClass);
                                }

                            }
                            break;

                        case RecordStatus.Delete:
                            // Only the template row is deleted; the child lists are not walked for
                            // Delete.
                            DeleteTemplateByPk(ref struc);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Same handling as setAll: flag the transaction error, then rethrow with the
                    // message only.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
                finally
                {
                    this.CloseConn(connOpened);
                }
            }
            // struc was passed by ref into UpsertTable, so the returned record carries the new id
            // and the Clean status set there.
            return struc;
        }

        private void setNameOnly(int templateId, string newName)
        {
            // Sends only the template id and the new name to phdgrp.updateModelNames; no output id
            // is read.
            base.PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter<int>("inTemplateId", templateId);
            PhdAdoClass.AddInputParameter<string>("inName", newName);
            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "phdgrp.updateModelNames";
            PhdAdoClass.ExecuteNonQuery();

        }

        private void DeleteTemplateByPk(ref GraphTemplateStruc struc)
        {
            // Deletes the template row by id through phdGrp.Delete_GraphTemplates; the record
            // passed by ref is not changed.
            base.PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter<int>("inGraphTemplateId", struc.GraphTemplateId);

            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "phdGrp.Delete_GraphTemplates";
            try
            {
                base.PhdAdoClass.ExecuteNonQuery();
            }
            catch (PhdDbException pde)
            {
                // A PhdDbException is replaced by a new one with the same message; other exception
                // types pass through unchanged.
                throw new PhdDbException(pde.Message);
            }
         }

        private void updateStartEnd(ref GraphTemplateStruc struc, IPhdAdo ado)
        {
            // Writes the template's start/end rules in two passes: rows listed in DeletedList are
            // deleted first, then the live list is walked from the end and each entry is inserted,
            // updated or deleted by its Status.
            GraphStartEndStruc seStruc;

            // A null list means there is nothing to write. There is no empty-list check as in the
            // title and product helpers, but on empty lists both loops do nothing.
            if (struc.GraphStartEndList == null)
                return;

            for (int i = 0; i < struc.GraphStartEndList.DeletedList.Count; i++)
            {
                seStruc = struc.GraphStartEndList.DeletedList[i];
                DeleteStartEndByPk(ref seStruc, ado);
            }

            // Walking backwards lets RemoveAt(i) drop a Delete entry without shifting the entries
            // still to be visited. Example: with entries 0, 1 and 2 and entry 2 removed, the loop
            // goes on to 1 and 0 unaffected.
            for (int i = struc.GraphStartEndList.Count - 1; i >= 0; i--)
            {
                seStruc = struc.GraphStartEndList[i];
                switch (seStruc.Status)
                {
                    case RecordStatus.Insert:
                        // The new rule is linked to the template id, which for a new template
                        // setById has just stored.
                        seStruc.ParentId = struc.GraphTemplateId;
                        seStruc.GraphStartEndId = upsert_StartEnd(ref seStruc, ado);
                        seStruc.Status = RecordStatus.Clean;
                        // The updated entry is stored back at index i so the list keeps its new id
                        // and Clean status.
                        struc.GraphStartEndList[i] = seStruc;
                        break;

                    case RecordStatus.Change:
                        upsert_StartEnd(ref seStruc, ado);
                        seStruc.Status = RecordStatus.Clean;
                        struc.GraphStartEndList[i] = seStruc;
                        break;

                    case RecordStatus.Delete:
                        DeleteStartEndByPk(ref seStruc, ado);
                        // Start/end entries marked Delete are removed from the list after their
                        // row is deleted; titles, title lines and products marked Delete stay in
                        // their lists.
                        struc.GraphStartEndList.RemoveAt(i);
                        break;
                }
            }
            // DeletedList is cleared only after both loops finish; an exception leaves it for a
            // later attempt.
            struc.GraphStartEndList.DeletedList.Clear();
        }

        /// <summary>
        /// Writes the title blocks and their lines. Nothing is done when the list is null, or when
        /// both it and its deleted list are empty.
        /// </summary>
        private void updateTemplateTitle(ref GraphTemplateStruc struc, IPhdAdo ado)
        {
            // As in updateStartEnd, titles in DeletedList are deleted first and the live list is
            // then walked from the end.
            GraphTemplateTitleStruc titleStruc;

            if (struc.GraphTitleList == null)
                return;
            if (struc.GraphTitleList.Count <= 0 && struc.GraphTitleList.DeletedList.Count <= 0)
                return;

            for (int i = 0; i < struc.GraphTitleList.DeletedList.Count; i++)
            {
                titleStruc = struc.GraphTitleList.DeletedList[i];
                deleteTemplateTitleByPk(ref titleStruc, ado);
            }

            for (int i = struc.GraphTitleList.Count - 1; i >= 0; i--)
            {
                titleStruc = struc.GraphTitleList[i];
                switch (titleStruc.Status)
                {
                    // A Clean title may still hold changed lines, so its lines are checked anyway.
                    case RecordStatus.Clean:
                        updateTemplateTitleLine(ref titleStruc, ado);
                        break;

                    case RecordStatus.Insert:
                        // The title is upserted first to get its new id, which
                        // updateTemplateTitleLine then gives to the title's new lines.
                        titleStruc.GraphTemplateId = struc.GraphTemplateId;
                        titleStruc.GraphTemplateTitleId = upsert_TemplateTitle(ref titleStruc, ado);
                        updateTemplateTitleLine(ref titleStruc, ado);
                        titleStruc.Status = RecordStatus.Clean;
                        struc.GraphTitleList[i] = titleStruc;
                        break;

                    case RecordStatus.Change:
                        // upsert_TemplateTitle already sets Status to Clean through its ref
                        // parameter; the assignment below sets the same value again.
                        upsert_TemplateTitle(ref titleStruc, ado);
                        updateTemplateTitleLine(ref titleStruc, ado);
                        titleStruc.Status = RecordStatus.Clean;
                        struc.GraphTitleList[i] = titleStruc;
                        break;

                    case RecordStatus.Delete:
                        // The title row is deleted, but the entry stays in GraphTitleList with its
                        // Delete status and its lines are not visited first.
                        deleteTemplateTitleByPk(ref titleStruc, ado);
                        break;
                }
            }
            // Cleared after the loop, as in updateStartEnd.
            struc.GraphTitleList.DeletedList.Clear();
        }

        private void updateTemplateTitleLine(ref GraphTemplateTitleStruc struc, IPhdAdo ado)
        {
            // Writes one title's lines by their Status, walking from the end. It expects
            // struc.TitleLines to be set; FillTitleStruc creates that list only for titles with an
            // id above zero. The lines' own DeletedList is not processed here.
            GraphTemplateTitleLinesStruc titleLineStruc;
            phdBaseListCl<GraphTemplateTitleLinesStruc> titleLinesList = struc.TitleLines;

            for (int i = titleLinesList.Count - 1; i >= 0; i--)
            {
                titleLineStruc = titleLinesList[i];
                switch (titleLineStruc.Status)
                {
                    case RecordStatus.Insert:
                        // A new line takes its parent title id, which for a new title
                        // updateTemplateTitle set just before.
                        titleLineStruc.GraphTemplateTitleId = struc.GraphTemplateTitleId;
                        titleLineStruc.GraphTemplateTitleLinesId = upsert_Titleline(ref titleLineStruc, ado);
                        titleLineStruc.Status = RecordStatus.Clean;
                        titleLinesList[i] = titleLineStruc;
                        break;

                    case RecordStatus.Change:
                        upsert_Titleline(ref titleLineStruc, ado);
                        titleLineStruc.Status = RecordStatus.Clean;
                        titleLinesList[i] = titleLineStruc;
                        break;

                    case RecordStatus.Delete:
                        // The line row is deleted, but the entry stays in TitleLines.
                        deleteTitleLine(ref titleLineStruc, ado);
                        break;
                }
            }
        }

        private int upsert_Titleline(ref GraphTemplateTitleLinesStruc struc, IPhdAdo ado)
        {
            int autoId;

            // Sends one title line through the generated GraphTemplateTitleLines upsert text and
            // returns the id from outAutoId.
            ado.clearParameters();

            ado.AddInputParameter<int>("inGraphTemplateTitleLinesId", struc.GraphTemplateTitleLinesId);
            ado.AddInputParameter<int>("inGraphTemplateTitleId", struc.GraphTemplateTitleId);
            ado.AddInputParameter<int>("inCorpIdCodeId", struc.CorpIdCodeId);
            ado.AddInputParameter<int>("inTitleCategory", struc.TitleCategory);
            ado.AddInputParameter<int>("inTitleId", struc.TitleId);
            ado.AddInputParameter<bool>("inTitleLabelFlag", struc.TitleLabelFlag);
            ado.AddInputParameter<byte>("inTitleLocation", struc.TitleLocation);
            ado.AddInputParameter<byte>("inTitleOrder", struc.TitleOrder);
            // outAutoId must stay the last parameter added, because the call below reads it at
            // index Count - 1. Here 8 inputs plus this output make 9 parameters, so index 8.
            ado.AddOutputParameter<int>("outAutoId");

            // Run as CommandType.Text because the statement is the text built in
            // setupSqlStatements, not a stored procedure name.
            autoId = ado.ExecuteNonQueryOut(upsertTemplateTitleLineCode, CommandType.Text, ado.Command.Parameters.Count - 1);
            return autoId;
        }

        private void deleteTitleLine(ref GraphTemplateTitleLinesStruc struc, IPhdAdo ado)
        {
            // Deletes one title line by its id through phdGrp.deleteTemplateTitleLine.
            ado.clearParameters();
            ado.AddInputParameter<int>("inId", struc.GraphTemplateTitleLinesId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdGrp.deleteTemplateTitleLine";

            ado.ExecuteNonQuery();
        }

        private void deleteTemplateTitleByPk(ref GraphTemplateTitleStruc struc, IPhdAdo ado)
        {
            ado.clearParameters();
            // Deletes one title row by its id; nothing here deletes its lines first.
            ado.AddInputParameter<int>("inId", struc.GraphTemplateTitleId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdGrp.deleteTemplateTitle";

            ado.ExecuteNonQuery();
        }

        private int upsert_StartEnd(ref GraphStartEndStruc seStruc, IPhdAdo ado)
        {
            int autoId;

            // Upserts one start/end rule through the generated GraphTemplateStartEnd statement and
            // returns the id from outAutoId.
            ado.clearParameters();
            ado.AddInputParameter<int>("inGraphTemplateStartEndId", seStruc.GraphStartEndId);
            ado.AddInputParameter<int>("inGraphTemplateId", seStruc.ParentId);
            // Both enums are sent as their int values; fillStartEnd casts the same ints back when
            // reading.
            ado.AddInputParameter<int>("inGraphStartOrEnd", (int)seStruc.GraphStartOrEnd);
            ado.AddInputParameter<int>("inGraphStartEndRule", (int)seStruc.GraphStartEndRule);
            ado.AddInputParameter<double>("inGraphRuleOffset", seStruc.GraphRuleOffset);
            ado.AddOutputParameter<int>("outAutoId");

            // Five inputs and the output make six parameters, so the output is read at index 5.
            autoId = ado.ExecuteNonQueryOut(upsertStartEndCode, CommandType.Text, ado.Command.Parameters.Count - 1);

            return (autoId);
        }

        private int upsert_TemplateTitle(ref GraphTemplateTitleStruc struc, IPhdAdo ado)
        {
            int autoId;

            // Upserts one title block through the stored procedure below rather than the generated
            // upsertTemplateTitleCode text, and returns outAutoId.
            ado.clearParameters();
            ado.AddInputParameter<int>("inGraphTemplateTitleId", struc.GraphTemplateTitleId);
            ado.AddInputParameter<int>("inGraphTemplateId", struc.GraphTemplateId);
            // FontColor is stored as an int from ColorConvert.ColorToRBG; FillTitleStruc turns it
            // back into a color with RBGToColor.
            ado.AddInputParameter<int>("inFontColor", ColorConvert.ColorToRBG(struc.FontColor));
            ado.AddInputParameter<string>("inFontFamily", struc.FontFamily);
            ado.AddInputParameter<double>("inFontSize", struc.FontSize);
            ado.AddInputParameter<string>("inTitlesBottomFreeText", struc.TitlesBottomFreeText);
            ado.AddInputParameter<int>("inTitlesConfig", struc.TitlesConfig);
            ado.AddInputParameter<string>("inTitlesTopFreeText", struc.TitlesTopFreeText);
            ado.AddInputParameter<int>("inTitleType", struc.TitleType);
            ado.AddOutputParameter<int>("outAutoId");

            // Nine inputs plus the output make ten parameters, so the output index is 9. The
            // procedure name string ends in a space and is passed as it stands.
            autoId = ado.ExecuteNonQueryOut("phdGrp.updateTemplateTitle ", CommandType.StoredProcedure, ado.Command.Parameters.Count - 1);

            // Status is reset through the ref parameter, so the caller's record is Clean as soon
            // as this returns.
            struc.Status = RecordStatus.Clean;
            return autoId;
        }

        /// <summary>
        /// Writes the plotted products. It returns when the live list is null, or when both the
        /// live list and the deleted list are empty.
        /// </summary>
        private void updateTemplateProduct(ref GraphTemplateStruc struc)
        {
            // Products are written through PhdAdoClass directly rather than through an ado
            // argument like the other child helpers.
            GraphTemplateProductStruc prodStruc;

            if (struc.GraphProductList == null)
                return;
            if (struc.GraphProductList.Count <= 0 && struc.GraphProductList.DeletedList.Count <= 0)
                return;

            // Products listed in DeletedList are deleted from the database before the live list is
            // walked.
            for (int i = 0; i < struc.GraphProductList.DeletedList.Count; i++)
            {
                prodStruc = struc.GraphProductList.DeletedList[i];
                DeleteGraphProductByPk(ref prodStruc);
            }

            for (int i = struc.GraphProductList.Count - 1; i >= 0; i--)
            {
                prodStruc = struc.GraphProductList[i];
                switch (prodStruc.Status)
                {
                    case RecordStatus.Insert:
                        // A new product is linked to the parent template id;
                        // UpsertGraphTemplateProduct returns its new id and marks it Clean through
                        // ref, and the record is stored back at index i.
                        prodStruc.GraphTemplateId = struc.GraphTemplateId;
                        prodStruc.GraphTemplateProductId = UpsertGraphTemplateProduct(ref prodStruc);
                        struc.GraphProductList[i] = prodStruc;
                        break;

                    case RecordStatus.Change:
                        // A changed product is first deleted by its id and then upserted with that
                        // same id; the id returned by the upsert is not stored.
                        DeleteGraphProductByPk(ref prodStruc);
                        UpsertGraphTemplateProduct(ref prodStruc);
                        struc.GraphProductList[i] = prodStruc;
                        break;

                    case RecordStatus.Delete:
                        // The row is deleted, but the entry stays in GraphProductList.
                        DeleteGraphProductByPk(ref prodStruc);
                        break;
                }
            }
            // Emptied only after both passes succeed.
            struc.GraphProductList.DeletedList.Clear();
        }

        private void DeleteGraphProductByPk(ref GraphTemplateProductStruc struc)
        {
            // Deletes one product row by its id through phdGrp.DeleteGraphTemplateProduct.
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inTemplateProductId", struc.GraphTemplateProductId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "phdGrp.DeleteGraphTemplateProduct";
            PhdAdoClass.ExecuteNonQuery();
        }

        private void DeleteStartEndByPk(ref GraphStartEndStruc struc, IPhdAdo ado)
        {
            // Deletes one start/end rule by its id through phdGrp.deleteTemplateStartEnd.
            ado.clearParameters();

            ado.AddInputParameter<int>("inId", struc.GraphStartEndId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdGrp.deleteTemplateStartEnd";

            ado.ExecuteNonQuery();
        }

        private int UpsertGraphTemplateProduct(ref GraphTemplateProductStruc struc)
        {
            int outVal;

            // Sends every product field to phdGrp.upsert_graphTemplateProduct, returns outAutoId
            // and marks the record Clean through ref.
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inGraphTemplateProductId", struc.GraphTemplateProductId);
            PhdAdoClass.AddInputParameter<int>("inGraphTemplateId", struc.GraphTemplateId);
            PhdAdoClass.AddInputParameter<int>("inProductOrder", struc.ProductOrder);
            PhdAdoClass.AddInputParameter<int>("inCorpProductId", struc.CorpProductId);

            PhdAdoClass.AddInputParameter<int>("inGraphHistory", struc.GraphHistory);
            PhdAdoClass.AddInputParameter<int>("inGraphForcast", struc.GraphForcast);
            PhdAdoClass.AddInputParameter<int>("inGraphEndLabel", struc.GraphEndLabel);
            PhdAdoClass.AddInputParameter<int>("inPlotMethod", struc.PlotMethod);
            PhdAdoClass.AddInputParameter<int>("inGYAttrib", struc.GYAttrib);
            PhdAdoClass.AddInputParameter<double>("inAutoScale", struc.AutoScale);
            PhdAdoClass.AddInputParameter<double>("inMinY", struc.MinY);
            PhdAdoClass.AddInputParameter<double>("inMaxY", struc.MaxY);
            PhdAdoClass.AddInputParameter<int>("inPlotDaily", struc.PlotDaily);
            PhdAdoClass.AddInputParameter<int>("inZoneId", struc.ZoneId);
            PhdAdoClass.AddInputParameter<int>("inProdType", struc.ProdType);
            PhdAdoClass.AddInputParameter<bool>("inPlotCum", struc.PlotCum);
            PhdAdoClass.AddInputParameter<int>("inCorpStreamCategoryId", struc.CorpStreamCategoryId);
            PhdAdoClass.AddInputParameter<int>("inCorpStreamId", struc.CorpStreamId);
            PhdAdoClass.AddInputParameter<int>("inStreamInterest", struc.StreamInterest);
            PhdAdoClass.AddInputParameter<int>("inNormalizeId", struc.NormalizeId);
            // TitlePosition goes out as a byte; FillProdStruc reads it back with GetByte and casts
            // it to TitlePositionEnum.
            PhdAdoClass.AddInputParameter<byte>("inTitlePosition", (byte)struc.TitlePosition);
            PhdAdoClass.AddInputParameter<bool>("inShowLabel", struc.ShowLabel);
            PhdAdoClass.AddInputParameter<string>("inProductLabel", struc.ProductLabel);
            PhdAdoClass.AddInputParameter<string>("inStreamLabel", struc.StreamLabel);
            PhdAdoClass.AddOutputParameter<int>("outAutoId");

            // 24 inputs and the output make 25 parameters, so the output is read at index 24.
            outVal = PhdAdoClass.ExecuteNonQueryOut("phdGrp.upsert_graphTemplateProduct", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
            struc.Status = RecordStatus.Clean;
            return outVal;
        }


        // DeleteById
        private void deleteByPk(GraphTemplateStruc struc)
        {
            // Runs the same delete as DeleteTemplateByPk, with the same procedure and exception
            // rewrap, but takes the record by value.
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter<int>("inGraphTemplateId", struc.GraphTemplateId);

            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "phdGrp.Delete_GraphTemplates";
            try
            {
                base.PhdAdoClass.ExecuteNonQuery();
            }
            catch (PhdDbException pde)
            {
                throw new PhdDbException(pde.Message);
            }
       }

        private void SetupUpdate(ref GraphTemplateStruc struc, IPhdAdo phdAdo)
        {
            // Fills phdAdo's parameters for phdGrp.Upsert_GraphTemplate without running anything;
            // UpsertTable executes it. Parameters are cleared first so none from an earlier
            // command are sent along.
            phdAdo.clearParameters();

            phdAdo.AddInputParameter<int>("inGraphTemplateId", struc.GraphTemplateId);
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            phdAdo.AddInputParameter<string>("inGraphLabel", struc.GraphLabel);
            phdAdo.AddInputParameter<byte>("inBaseUnit", struc.BaseUnit);
            phdAdo.AddInputParameter<byte>("inNumberLogCycles", struc.NumberLogCycles);
            phdAdo.AddInputParameter<int>("inGraphType", struc.GraphType);
            phdAdo.AddInputParameter<int>("inXProd", struc.XProd);
            phdAdo.AddInputParameter<byte>("inTitleBlock", struc.TitleBlock);
            phdAdo.AddInputParameter<int>("inComPSize", struc.ComPSize);
            phdAdo.AddInputParameter<int>("inComVSize", struc.ComVSize);
            phdAdo.AddInputParameter<byte>("inPointSize", struc.PointSize);
            phdAdo.AddInputParameter<short>("inLegends", struc.Legends);
            // Each color is sent as an int from ColorConvert.ColorToRBG; fillWorkStruct reverses
            // this with RBGToColor.
            phdAdo.AddInputParameter<int>("inBackStartColor", ColorConvert.ColorToRBG(struc.BackStartColor));
            phdAdo.AddInputParameter<int>("inBackEndColor", ColorConvert.ColorToRBG(struc.BackEndColor));
            phdAdo.AddInputParameter<int>("inGraphStartColor", ColorConvert.ColorToRBG(struc.GraphStartColor));
            phdAdo.AddInputParameter<int>("inGraphEndColor", ColorConvert.ColorToRBG(struc.GraphEndColor));
            phdAdo.AddInputParameter<int>("inGridColor", ColorConvert.ColorToRBG(struc.GridColor));
            phdAdo.AddInputParameter<int>("inTopTitleQualifierId", struc.TopTitleQualifierId);
            phdAdo.AddInputParameter<int>("inBottomTitleQualifierId", struc.BottomTitleQualifierId);
            phdAdo.AddInputParameter<int>("inBackBitMapId", struc.BackBitMapId);
            phdAdo.AddInputParameter<int>("inGraphBitMapId", struc.GraphBitMapId);
            phdAdo.AddInputParameter<bool>("inIsIpPlot", struc.IsIpPlot);
            phdAdo.AddInputParameter<int>("inBackAlign", struc.BackAlign);
            phdAdo.AddInputParameter<int>("inGraphAlign", struc.GraphAlign);
            // The enum goes out as its int value and fillWorkStruct casts it back to
            // RTXAxisStyleEnum.
            phdAdo.AddInputParameter<int>("inRTAxisStyle", (int)struc.RTAxisStyle);
            phdAdo.AddInputParameter<int>("inGraphStyle", struc.GraphStyle);
            // TemplateVersion is sent as a Guid; fillWorkStruct reads it back with GetGuid.
            phdAdo.AddInputParameter<Guid>("inTemplateVersion", struc.TemplateVersion);
            phdAdo.AddInputParameter<int>("inSpecialtyGraphId", struc.SpecialtyGraphId);
            phdAdo.AddInputParameter<int>("inNumberDaysDaily", struc.NumberDaysDaily);
            phdAdo.AddInputParameter<int>("inNumberDaysTest", struc.NumberDaysTest);
            phdAdo.AddInputParameter<int>("inXLogCycles", struc.XLogCycles);
            phdAdo.AddInputParameter<double>("inGraphOpacity", struc.GraphOpacity);
            phdAdo.AddInputParameter<double>("inBackOpacity", struc.BackOpacity);

            // The protection level decides the inUserId value. The PRIVARA level always throws
            // before anything is written. The corp level sends 0. The division and user levels
            // send the current user id. Any other value adds no inUserId parameter.
            switch ((int)struc.Protection)
            {
                case (int)ProtectionLevels.PRIVARA:
                    throw new Exception("A PRIVARA Protection Level Template cannot be added or altered.");

                case (int)ProtectionLevels.All:
                    // fillWorkStruct always sets Protection to All, so a template loaded from the
                    // database and saved without changing it sends inUserId 0.
                    phdAdo.AddInputParameter<int>("inUserId", 0);
                    break;

                case (int)ProtectionLevels.Public:
                    phdAdo.AddInputParameter<int>("inUserId", PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId);
                    break;
                case (int)ProtectionLevels.Private:
                    phdAdo.AddInputParameter<int>("inUserId", PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId);
                    break;
            }
            // The protection value is sent as a byte whether or not inUserId was added. Count: 33
            // template inputs, inUserId when added, these 10 trailing inputs and the output, so 45
            // or 44 parameters.
            phdAdo.AddInputParameter<byte>("inProtectionLevel", (byte)(int)struc.Protection);
            phdAdo.AddInputParameter<bool>("inIsModel", struc.IsModel);
            phdAdo.AddInputParameter<int>("inDailyVolumeIndex", struc.DailyVolumeIndex);
            // ReflineCheckedState must be set before saving; fillWorkStruct creates it for every
            // loaded record. These parameter names carry no "in" prefix and are used as they
            // stand.
            phdAdo.AddInputParameter<bool>("QuarterSlopeIsChecked", struc.ReflineCheckedState.QuarterSlopeIsChecked);
            phdAdo.AddInputParameter<bool>("HalfSlopeIsChecked", struc.ReflineCheckedState.HalfSlopeIsChecked);
            phdAdo.AddInputParameter<bool>("UnitSlopeIsChecked", struc.ReflineCheckedState.UnitSlopeIsChecked);
            phdAdo.AddInputParameter<bool>("QuarterSlopeShadeIsChecked", struc.ReflineCheckedState.QuarterSlopeShadeIsChecked);
            phdAdo.AddInputParameter<bool>("HalfSlopeShadeIsChecked", struc.ReflineCheckedState.HalfSlopeShadeIsChecked);
            phdAdo.AddInputParameter<bool>("UnitSlopeShadeIsChecked", struc.ReflineCheckedState.UnitSlopeShadeIsChecked);
            phdAdo.AddInputParameter<byte>("indicatorSource", (byte)struc.ReflineCheckedState.IndicatorSource);
            // Added last so UpsertTable finds it at Count - 1: index 44 when inUserId is present,
            // 43 when it is not.
            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        private int UpsertTable(ref GraphTemplateStruc struc, IPhdAdo phdAdo)
        {
            // Builds the parameters, runs the template upsert and returns the template id from
            // outAutoId.
            SetupUpdate(ref struc, phdAdo);
            // If SetupUpdate throws for a PRIVARA-level record, this line is never reached and
            // Status keeps its old value.
            int tempInt = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_GraphTemplate", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
            // Status is set to Clean through ref, which setById relies on when it returns the
            // record.
            struc.Status = RecordStatus.Clean;
            return tempInt;

        }

        private void updateLinkedGraphs(int graphTemplateId, IPhdAdo phdAdo)
        {
            // Runs cases.updateLinkedGraphs for one template id; the parameter name is spelled
            // ingraphTemplateId, with a lower-case g.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("ingraphTemplateId", graphTemplateId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "cases.updateLinkedGraphs";
            phdAdo.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads the titles.
        /// </summary>
        public phdBaseListCl<GraphTemplateTitleStruc> ReadTitles(int templateId)
        {
            // Runs phdGrp.readTemplateTitles on the command returned by MarsCmd, since ReadRows
            // calls this while its own reader on PhdAdoClass is still open.
            SqlCommand cmd = (SqlCommand)(PhdAdoClass.MarsCmd());
            // The command joins the active transaction because SqlClient refuses to run a command
            // whose Transaction does not match the one pending on its connection.
            if (PhdAdoClass.TransactionActive)
                cmd.Transaction = (SqlTransaction)(PhdAdoClass.Command.Transaction);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "phdGrp.readTemplateTitles";

            SqlParameter paramInTemplateId = cmd.CreateParameter();
            paramInTemplateId.DbType = DbType.Int32;
            paramInTemplateId.Direction = ParameterDirection.Input;
            // Unlike the names given to the PhdAdoClass helpers, this raw SqlParameter name
            // carries its @ prefix.
            paramInTemplateId.ParameterName = "@inGraphTemplateId";
            paramInTemplateId.Value = templateId;
            cmd.Parameters.Add(paramInTemplateId);

            try
            {
                SqlDataReader reader = cmd.ExecuteReader();
                // Title ordinals go into static GraphConst fields and are looked up again on every
                // call, before any row is read.
                PrimeTitleOrdinals(reader);
                // The private overload groups the joined title and line rows into title records.
                phdBaseListCl<GraphTemplateTitleStruc> retVal = ReadTitles(reader);
                reader.Close();
                return retVal;
            }
            catch (Exception e)
            {
                // Any failure is rethrown under one fixed message with the original kept as
                // InnerException.
                throw new Exception("Unable to read Graph Template Titles.", e);
            }

        }

        private phdBaseListCl<GraphTemplateTitleStruc> ReadTitles(SqlDataReader reader)
        {
            bool recordsExist;
            int tmplID;
            // Rows come as titles with their lines, and each title's rows must be adjacent. A new
            // title starts whenever the title id differs from the previous row's; lastTmplID
            // starts at 0, so a row with title id 0 opens no title.
            int lastTmplID = 0;
            int lastTmplLineID = 0;

            phdBaseListCl<GraphTemplateTitleStruc> templateTitleList = new phdBaseListCl<GraphTemplateTitleStruc>();
            GraphTemplateTitleStruc workTitleStruct;
            int tmplLineID;
            phdBaseListCl<GraphTemplateTitleLinesStruc> titleLinesList = null;

            for (recordsExist = reader.Read(); recordsExist; recordsExist = reader.Read())
            {
                tmplID = reader.GetInt32(GraphConst.GraphTemplateTitleIdPos);
                if (tmplID != lastTmplID)
                {
                    workTitleStruct = FillTitleStruc(reader);
                    templateTitleList.AddFromRead(workTitleStruct);
                    // titleLinesList points at this title's own TitleLines object, so later rows
                    // for the same title add their lines to the entry already in the list.
                    titleLinesList = workTitleStruct.TitleLines;

                    lastTmplID = tmplID;
                }

                tmplLineID = reader.GetInt32(GraphConst.GraphTemplateTitleLinesPos);
                if (tmplLineID != lastTmplLineID && tmplLineID > 0)
                {
                    GraphTemplateTitleLinesStruc workTitleLineStruct = FillTitleLineStruc(reader);
                    titleLinesList.AddFromRead(workTitleLineStruct);
                    lastTmplLineID = tmplLineID;
                }
            }
            return templateTitleList;
        }

        private void ReadRows(phdBaseListCl<GraphTemplateStruc> list = null)
        {
            bool recordsExist;
            int tmplId;
            // Reads the result set of PhdAdoClass's current command, where a template's data spans
            // consecutive rows sharing its id, each row also carrying start/end and product
            // columns. Results go into list when one is given, else into workList.
            int lastTmplId = 0;
            int prodId;
            int lastProdId = 0;
            GraphTemplateProductStruc prodStruc;
            GraphStartEndStruc seStruc;

            phdBaseListCl<GraphTemplateProductStruc> prodList=null;
            phdBaseListCl<GraphStartEndStruc> seList=null;

            // ExecuteReader must run before PrimeOrdinals, which looks the column names up on this
            // reader.
            base.PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            for (recordsExist = base.PhdAdoClass.Read(); recordsExist; recordsExist = base.PhdAdoClass.Read())
            {
                tmplId = base.PhdAdoClass.GetInt32(GraphConst.GraphTemplateIdPos);
                // Rows must be ordered by template id; a template whose rows are not adjacent
                // would be built twice.
                if (tmplId != lastTmplId)
                {
                    // fillWorkStruct overwrites the shared workStruct field, which is then the
                    // template being built.
                    fillWorkStruct();
                    // Titles come from a second query per template and replace the empty title
                    // list that fillWorkStruct created.
                    workStruct.GraphTitleList = ReadTitles(workStruct.GraphTemplateId);
                    
                    if (list == null)
                        workList.AddFromRead(workStruct);
                    else
                        list.AddFromRead(workStruct);
                    // These hold the very list objects inside the added template, so rules and
                    // products read from later rows end up in that template.
                    seList = workStruct.GraphStartEndList;
                    prodList = workStruct.GraphProductList;
                    lastTmplId = tmplId;
                }
                // Startend
                seStruc = fillStartEnd(workStruct.GraphTemplateId);
                // A rule id of zero or less means the row carries no rule. Rules repeat across
                // rows, so BinarySearch skips ones already added, and Sort after each add keeps
                // the list ordered for the next search.
                if (seStruc.GraphStartEndId > 0)
                    if(seList.BinarySearch(seStruc) < 0)
                    {
                        seList.AddFromRead(seStruc);
                        seList.Sort();
                    }
                // product
               prodId = base.PhdAdoClass.GetInt32(GraphConst.GraphTemplateProductIdPos);
                // Products are looked at only when the id changes from the previous row; a product
                // id that comes back after another is caught by the BinarySearch check. Example:
                // product ids 10, 11, 10 on three rows add 10, add 11 and skip the third row.
                if (prodId != lastProdId)
                {

                    prodStruc = FillProdStruc();
                    if (prodStruc.GraphTemplateProductId > 0)
                        if (prodList.BinarySearch(prodStruc) < 0)
                        {
                            prodList.AddFromRead(prodStruc);
                            prodList.Sort();
                        }
                    lastProdId = prodId;
                }
            }
        }

        private GraphStartEndStruc fillStartEnd(int pId)
        {
            // Reads one start/end rule from the current row; ParentId comes from the caller, not
            // from a column.
            GraphStartEndStruc retVal = new GraphStartEndStruc();
            retVal.ParentId = pId;
            retVal.GraphStartEndId = base.PhdAdoClass.GetInt32(GraphConst.GraphTemplateStartEndIdPos);
            retVal.GraphRuleOffset = base.PhdAdoClass.GetDouble(GraphConst.GraphRuleOffsetPos);
            // The stored ints are cast straight to the two enums, matching the ints
            // upsert_StartEnd sends.
            retVal.GraphStartEndRule = (GraphStartEndRuleEnum)base.PhdAdoClass.GetInt32(GraphConst.GraphStartEndRulePos);
            retVal.GraphStartOrEnd = (GraphStartOrEndEnum)base.PhdAdoClass.GetInt32(GraphConst.GraphStartOrEndPos);
            return retVal;
        }


        /// <summary>
        /// Fills the product structure. Assumption is that the fields are ordinaled.
        /// </summary>
        private GraphTemplateProductStruc FillProdStruc()
        {
            // Reads every product column from the current PhdAdoClass row through ordinals set by
            // PrimeOrdinals.
            GraphTemplateProductStruc retVal = new GraphTemplateProductStruc();
            retVal.GraphTemplateProductId = base.PhdAdoClass.GetInt32(GraphConst.GraphTemplateProductIdPos);
            retVal.GraphTemplateId = base.PhdAdoClass.GetInt32(GraphConst.GraphTemplateIdPos);
            retVal.AutoScale = base.PhdAdoClass.GetDouble(GraphConst.AutoScalePos);
            retVal.CorpProductId = base.PhdAdoClass.GetInt32(GraphConst.CorpProductIdPos);
            retVal.GraphEndLabel = base.PhdAdoClass.GetInt32(GraphConst.GraphEndLabelPos);
            retVal.GraphForcast = base.PhdAdoClass.GetInt32(GraphConst.GraphForcastPos);
            retVal.GraphHistory = base.PhdAdoClass.GetInt32(GraphConst.GraphHistoryPos);
            retVal.ShowLabel = base.PhdAdoClass.GetBoolean(GraphConst.ShowLabelPos);
            retVal.GYAttrib = base.PhdAdoClass.GetInt32(GraphConst.GYAttribPos);
            retVal.MaxY = base.PhdAdoClass.GetDouble(GraphConst.MaxYPos);
            retVal.MinY = base.PhdAdoClass.GetDouble(GraphConst.MinYPos);
            retVal.PlotDaily = base.PhdAdoClass.GetInt32(GraphConst.PlotDailyPos);
            retVal.PlotMethod = base.PhdAdoClass.GetInt32(GraphConst.PlotMethodPos);
            retVal.ProductOrder = base.PhdAdoClass.GetInt32(GraphConst.ProductOrderPos);
            retVal.ZoneId = base.PhdAdoClass.GetInt32(GraphConst.ZoneIdPos);
            retVal.ProdType = base.PhdAdoClass.GetInt32(GraphConst.ProdTypePos);
            retVal.PlotCum = base.PhdAdoClass.GetBoolean(GraphConst.PlotCumPos);
            retVal.CorpStreamCategoryId = base.PhdAdoClass.GetInt32(GraphConst.CorpStreamCategoryIdPos);
            retVal.CorpStreamId = base.PhdAdoClass.GetInt32(GraphConst.CorpStreamIdPos);
            retVal.StreamInterest = base.PhdAdoClass.GetInt32(GraphConst.StreamInterestPos);
            retVal.TitlePosition = (TitlePositionEnum)base.PhdAdoClass.GetByte(GraphConst.TitlePositionPos);
            retVal.ProductLabel = base.PhdAdoClass.GetString(GraphConst.ProductLabelPos);
            retVal.StreamLabel = base.PhdAdoClass.GetString(GraphConst.StreamLabelPos);

            return retVal;
        }

        private GraphTemplateTitleLinesStruc FillTitleLineStruc(SqlDataReader reader)
        {
            // Builds a line from the title reader's current row and marks it Clean, so it is not
            // written back until its status changes.
            return new GraphTemplateTitleLinesStruc
            {
                GraphTemplateTitleLinesId = reader.GetInt32(GraphConst.GraphTemplateTitleLinesPos),
                GraphTemplateTitleId = reader.GetInt32(GraphConst.gttl_GraphTemplateTitleIdPos),
                CorpIdCodeId = reader.GetInt32(GraphConst.CorpIdCodeIdPos),
                TitleCategory = reader.GetInt32(GraphConst.TitleCategoryPos),
                TitleId = reader.GetInt32(GraphConst.gttl_TitleIdPos),
                TitleLabelFlag = reader.GetBoolean(GraphConst.TitleLabelFlagPos),
                TitleLocation = reader.GetByte(GraphConst.TitleLocationPos),
                TitleOrder = reader.GetByte(GraphConst.TitleOrderPos),
                Status = RecordStatus.Clean
            };
        }

        private GraphTemplateTitleStruc FillTitleStruc(SqlDataReader reader)
        {
            GraphTemplateTitleStruc retVal = new GraphTemplateTitleStruc();
            retVal.GraphTemplateTitleId = reader.GetInt32(GraphConst.GraphTemplateTitleIdPos);
            // Only a title id above zero fills the remaining fields and creates the empty
            // TitleLines list; otherwise only the id is set.
            if (retVal.GraphTemplateTitleId > 0)
            {
                retVal.GraphTemplateId = reader.GetInt32(GraphConst.gtt_GraphTemplateIdPos);
                retVal.FontColor = ColorConvert.RBGToColor(reader.GetInt32(GraphConst.FontColorPos));
                // Text columns are trimmed as they are read.
                retVal.FontFamily = reader.GetString(GraphConst.FontFamilyPos).Trim();
                retVal.FontSize = reader.GetDouble(GraphConst.FontSizePos);
                retVal.TitlesBottomFreeText = reader.GetString(GraphConst.TitlesBottomFreeTextPos).Trim();
                retVal.TitlesTopFreeText = reader.GetString(GraphConst.TitlesTopFreeTextPos).Trim();
                retVal.TitlesConfig = reader.GetInt32(GraphConst.TitlesConfigPos);
                retVal.TitleType = reader.GetByte(GraphConst.TitleTypePos);
                retVal.TitleLines = new phdBaseListCl<GraphTemplateTitleLinesStruc>();
            }
            return retVal;
        }
        // Field / WorkStruc Routines
        /// <summary>
        /// Fills the structure.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Replaces the shared workStruct with a new record filled from the current row;
            // ReadRows adds it to a list afterwards.
            workStruct = new GraphTemplateStruc();
            // Created before the slope flags below are stored into it; SetupUpdate reads it again
            // when saving.
            workStruct.ReflineCheckedState = new ReferenceLineCheckedState();
            workStruct.GraphTemplateId = base.PhdAdoClass.GetInt32(GraphConst.GraphTemplateIdPos);
            // Label and GraphLabel are trimmed; GraphLabel comes from the TempGraphLabel column.
            workStruct.Label = base.PhdAdoClass.GetString(GraphConst.LabelPos).Trim();
            workStruct.GraphLabel = base.PhdAdoClass.GetString(GraphConst.GraphTempLabelPos).Trim();
            workStruct.BaseUnit = base.PhdAdoClass.GetByte(GraphConst.BaseUnitPos);
            workStruct.NumberLogCycles = base.PhdAdoClass.GetByte(GraphConst.NumberLogCyclesPos);
            workStruct.GraphType = base.PhdAdoClass.GetInt32(GraphConst.GraphTypePos);
            workStruct.XProd = base.PhdAdoClass.GetInt32(GraphConst.XProdPos);
            workStruct.TitleBlock = base.PhdAdoClass.GetByte(GraphConst.TitleBlockPos);
            workStruct.ComPSize = base.PhdAdoClass.GetInt32(GraphConst.ComPSizePos);
            workStruct.ComVSize = base.PhdAdoClass.GetInt32(GraphConst.ComVSizePos);
            workStruct.PointSize = base.PhdAdoClass.GetByte(GraphConst.PointSizePos);
            workStruct.Legends = base.PhdAdoClass.GetInt16(GraphConst.LegendsPos);
            workStruct.BackStartColor = ColorConvert.RBGToColor(base.PhdAdoClass.GetInt32(GraphConst.BackStartColorPos));
            workStruct.BackEndColor = ColorConvert.RBGToColor(base.PhdAdoClass.GetInt32(GraphConst.BackEndColorPos));
            workStruct.GraphStartColor = ColorConvert.RBGToColor(base.PhdAdoClass.GetInt32(GraphConst.GraphStartColorPos));
            workStruct.GraphEndColor = ColorConvert.RBGToColor(base.PhdAdoClass.GetInt32(GraphConst.GraphEndColorPos));
            workStruct.GridColor = ColorConvert.RBGToColor(base.PhdAdoClass.GetInt32(GraphConst.GridColorPos));
            workStruct.TopTitleQualifierId = base.PhdAdoClass.GetInt32(GraphConst.TopTitleQualifierIdPos);
            workStruct.BottomTitleQualifierId = base.PhdAdoClass.GetInt32(GraphConst.BottomTitleQualifierIdPos);
            workStruct.BackBitMapId = base.PhdAdoClass.GetInt32(GraphConst.BackBitMapIdPos);
            workStruct.GraphBitMapId = base.PhdAdoClass.GetInt32(GraphConst.GraphBitMapIdPos);
            workStruct.IsIpPlot = base.PhdAdoClass.GetBoolean(GraphConst.IsIpPlotPos);
            workStruct.BackAlign = base.PhdAdoClass.GetInt32(GraphConst.BackAlignPos);
            workStruct.GraphAlign = base.PhdAdoClass.GetInt32(GraphConst.GraphAlignPos);
            workStruct.RTAxisStyle = (RTXAxisStyleEnum)base.PhdAdoClass.GetInt32(GraphConst.RTAxisStylePos);
            workStruct.GraphStyle = base.PhdAdoClass.GetInt32(GraphConst.GraphStylePos);
            workStruct.TemplateVersion = base.PhdAdoClass.GetGuid(GraphConst.TemplateVersionPos);
            workStruct.SpecialtyGraphId = base.PhdAdoClass.GetInt32(GraphConst.SpecialtyGraphIdPos);
            workStruct.NumberDaysDaily = base.PhdAdoClass.GetInt32(GraphConst.NumberDaysDailyPos);
            workStruct.NumberDaysTest = base.PhdAdoClass.GetInt32(GraphConst.NumberDaysTestPos);
            workStruct.XLogCycles = base.PhdAdoClass.GetInt32(GraphConst.XLogCyclesPos);
            workStruct.GraphOpacity = base.PhdAdoClass.GetDouble(GraphConst.GraphOpacityPos);
            workStruct.BackOpacity = base.PhdAdoClass.GetDouble(GraphConst.BackOpacityPos);
            workStruct.IsModel = base.PhdAdoClass.GetBoolean(GraphConst.isModelPos);
            workStruct.DailyVolumeIndex = base.PhdAdoClass.GetInt32(GraphConst.dailyVolumeIndexPos);

            workStruct.ReflineCheckedState.QuarterSlopeIsChecked = base.PhdAdoClass.GetBoolean(GraphConst.rlst_QuarterSlopeIsCheckedPos);
            workStruct.ReflineCheckedState.HalfSlopeIsChecked = base.PhdAdoClass.GetBoolean(GraphConst.rlst_HalfSlopeIsCheckedPos);
            workStruct.ReflineCheckedState.UnitSlopeIsChecked = base.PhdAdoClass.GetBoolean(GraphConst.rlst_UnitSlopeIsCheckedPos);
            workStruct.ReflineCheckedState.QuarterSlopeShadeIsChecked = base.PhdAdoClass.GetBoolean(GraphConst.rlst_QuarterSlopeShadeIsCheckedPos);
            workStruct.ReflineCheckedState.HalfSlopeShadeIsChecked = base.PhdAdoClass.GetBoolean(GraphConst.rlst_HalfSlopeShadeIsCheckedPos);
            workStruct.ReflineCheckedState.UnitSlopeShadeIsChecked = base.PhdAdoClass.GetBoolean(GraphConst.rlst_UnitSlopeShadeIsCheckedPos);
            workStruct.ReflineCheckedState.IndicatorSource = (ReferenceLineIndicatorEnum)base.PhdAdoClass.GetByte(GraphConst.rlst_IndicatorSourcePos);

            // InUse comes from the column just after IsModel in the result set, found by position
            // rather than by name; any non-zero value means true. Changing the procedure's column
            // order changes which value this reads.
            if (PhdAdoClass.GetInt32(GraphConst.isModelPos + 1) == 0)
                workStruct.InUse = false;
            else
                workStruct.InUse = true;
            // Protection, UserId and UserName get fixed values here rather than values from the
            // row; their ordinals primed in PrimeOrdinals are not used by this read.
            workStruct.Protection = ProtectionLevels.All;
            workStruct.UserId = 0;
            workStruct.UserName = "";

            // Each loaded template starts with empty child lists, which ReadRows fills or
            // replaces.
            workStruct.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
            workStruct.GraphProductList = new phdBaseListCl<GraphTemplateProductStruc>();
            workStruct.GraphTitleList = new phdBaseListCl<GraphTemplateTitleStruc>();
        }

        private void PrimeOrdinals()
        {
            // "GraphTemplate" columns
            GraphConst.GraphTemplateIdPos = base.PhdAdoClass.GetOrdinal("GraphTemplateId");
            // Looks up each column by name on the reader opened in ReadRows and stores its
            // position in static GraphConst fields, so the positions are shared by all instances
            // and rewritten on every read.
            GraphConst.LabelPos = base.PhdAdoClass.GetOrdinal("Label");
            GraphConst.GraphTempLabelPos = base.PhdAdoClass.GetOrdinal("TempGraphLabel");
            GraphConst.BaseUnitPos = base.PhdAdoClass.GetOrdinal("BaseUnit");
            GraphConst.NumberLogCyclesPos = base.PhdAdoClass.GetOrdinal("NumberLogCycles");
            GraphConst.GraphTypePos = base.PhdAdoClass.GetOrdinal("GraphType");
            GraphConst.XProdPos = base.PhdAdoClass.GetOrdinal("XProd");
            GraphConst.TitleBlockPos = base.PhdAdoClass.GetOrdinal("TitleBlock");
            GraphConst.ComPSizePos = base.PhdAdoClass.GetOrdinal("ComPSize");
            GraphConst.ComVSizePos = base.PhdAdoClass.GetOrdinal("ComVSize");
            GraphConst.PointSizePos = base.PhdAdoClass.GetOrdinal("PointSize");
            GraphConst.LegendsPos = base.PhdAdoClass.GetOrdinal("Legends");
            GraphConst.BackStartColorPos = base.PhdAdoClass.GetOrdinal("BackStartColor");
            GraphConst.BackEndColorPos = base.PhdAdoClass.GetOrdinal("BackEndColor");
            GraphConst.GraphStartColorPos = base.PhdAdoClass.GetOrdinal("GraphStartColor");
            GraphConst.GraphEndColorPos = base.PhdAdoClass.GetOrdinal("GraphEndColor");
            GraphConst.GridColorPos = base.PhdAdoClass.GetOrdinal("GridColor");
            GraphConst.TopTitleQualifierIdPos = base.PhdAdoClass.GetOrdinal("TopTitleQualifierId");
            GraphConst.BottomTitleQualifierIdPos = base.PhdAdoClass.GetOrdinal("BottomTitleQualifierId");
            GraphConst.BackBitMapIdPos = base.PhdAdoClass.GetOrdinal("BackBitMapId");
            GraphConst.GraphBitMapIdPos = base.PhdAdoClass.GetOrdinal("GraphBitMapId");
            GraphConst.IsIpPlotPos = base.PhdAdoClass.GetOrdinal("IsIpPlot");
            GraphConst.BackAlignPos = base.PhdAdoClass.GetOrdinal("BackAlign");
            GraphConst.GraphAlignPos = base.PhdAdoClass.GetOrdinal("GraphAlign");
            GraphConst.RTAxisStylePos = base.PhdAdoClass.GetOrdinal("RTAxisStyle");
            GraphConst.GraphStylePos = base.PhdAdoClass.GetOrdinal("GraphStyle");
            GraphConst.TemplateVersionPos = base.PhdAdoClass.GetOrdinal("TemplateVersion");
            GraphConst.SpecialtyGraphIdPos = base.PhdAdoClass.GetOrdinal("SpecialtyGraphId");
            GraphConst.NumberDaysDailyPos = base.PhdAdoClass.GetOrdinal("NumberDaysDaily");
            GraphConst.NumberDaysTestPos = base.PhdAdoClass.GetOrdinal("NumberDaysTest");
            GraphConst.XLogCyclesPos = base.PhdAdoClass.GetOrdinal("XLogCycles");
            GraphConst.GraphOpacityPos = base.PhdAdoClass.GetOrdinal("GraphOpacity");
            GraphConst.BackOpacityPos = base.PhdAdoClass.GetOrdinal("BackOpacity");
            // fillWorkStruct also reads the column at this position plus one for InUse.
            GraphConst.isModelPos = base.PhdAdoClass.GetOrdinal("IsModel");
            GraphConst.dailyVolumeIndexPos = base.PhdAdoClass.GetOrdinal("DailyVolumeIndex");

            GraphConst.rlst_QuarterSlopeIsCheckedPos = base.PhdAdoClass.GetOrdinal("QuarterSlopeIsChecked");
            GraphConst.rlst_HalfSlopeIsCheckedPos = base.PhdAdoClass.GetOrdinal("HalfSlopeIsChecked");
            GraphConst.rlst_UnitSlopeIsCheckedPos = base.PhdAdoClass.GetOrdinal("UnitSlopeIsChecked");
            GraphConst.rlst_QuarterSlopeShadeIsCheckedPos = base.PhdAdoClass.GetOrdinal("QuarterSlopeShadeIsChecked");
            GraphConst.rlst_HalfSlopeShadeIsCheckedPos = base.PhdAdoClass.GetOrdinal("HalfSlopeShadeIsChecked");
            GraphConst.rlst_UnitSlopeShadeIsCheckedPos = base.PhdAdoClass.GetOrdinal("UnitSlopeShadeIsChecked");
            GraphConst.rlst_IndicatorSourcePos = base.PhdAdoClass.GetOrdinal("IndicatorSource");
            GraphConst.ProtectionPos = base.PhdAdoClass.GetOrdinal("Protection");
            GraphConst.UserIdPos = base.PhdAdoClass.GetOrdinal("UserId");
            // The column name contains a space and is used as it stands.
            GraphConst.UserNamePos = base.PhdAdoClass.GetOrdinal("User Label");

            // "GraphTemplateProduct" columns
            GraphConst.GraphTemplateProductIdPos = base.PhdAdoClass.GetOrdinal("GraphTemplateProductId");
            // Product columns come from the same result set and are read by FillProdStruc.
            GraphConst.AutoScalePos = base.PhdAdoClass.GetOrdinal("AutoScale");
            GraphConst.CorpProductIdPos = base.PhdAdoClass.GetOrdinal("CorpProductId");
            GraphConst.GraphEndLabelPos = base.PhdAdoClass.GetOrdinal("GraphEndLabel");
            GraphConst.GraphForcastPos = base.PhdAdoClass.GetOrdinal("GraphForcast");
            GraphConst.GraphHistoryPos = base.PhdAdoClass.GetOrdinal("GraphHistory");
            GraphConst.ShowLabelPos = base.PhdAdoClass.GetOrdinal("ShowLabel");
            GraphConst.GYAttribPos = base.PhdAdoClass.GetOrdinal("GYAttrib");
            GraphConst.MaxYPos = base.PhdAdoClass.GetOrdinal("MaxY");
            GraphConst.MinYPos = base.PhdAdoClass.GetOrdinal("MinY");
            GraphConst.PlotDailyPos = base.PhdAdoClass.GetOrdinal("PlotDaily");
            GraphConst.PlotMethodPos = base.PhdAdoClass.GetOrdinal("PlotMethod");
            GraphConst.ProductOrderPos = base.PhdAdoClass.GetOrdinal("ProductOrder");
            GraphConst.ZoneIdPos = base.PhdAdoClass.GetOrdinal("ZoneId");
            GraphConst.ProdTypePos = base.PhdAdoClass.GetOrdinal("ProdType");
            GraphConst.PlotCumPos = base.PhdAdoClass.GetOrdinal("PlotCum");
            GraphConst.CorpStreamCategoryIdPos = base.PhdAdoClass.GetOrdinal("CorpStreamCategoryId");
            GraphConst.CorpStreamIdPos = base.PhdAdoClass.GetOrdinal("CorpStreamId");
            GraphConst.StreamInterestPos = base.PhdAdoClass.GetOrdinal("StreamInterest");


            // "GraphTemplateStartEnd" StartEnd
            GraphConst.GraphTemplateStartEndIdPos = base.PhdAdoClass.GetOrdinal("GraphTemplateStartEndId");
            // Start/end rule columns, read by fillStartEnd.
            GraphConst.GraphRuleOffsetPos = base.PhdAdoClass.GetOrdinal("GraphRuleOffset");
            GraphConst.GraphStartEndRulePos = base.PhdAdoClass.GetOrdinal("GraphStartEndRule");
            GraphConst.GraphStartOrEndPos = base.PhdAdoClass.GetOrdinal("GraphStartOrEnd");

            // Title Position
            GraphConst.TitlePositionPos = base.PhdAdoClass.GetOrdinal("TitlePosition");
            // Also product columns, read by FillProdStruc.
            GraphConst.ProductLabelPos = base.PhdAdoClass.GetOrdinal("ProductLabel");
            GraphConst.StreamLabelPos = base.PhdAdoClass.GetOrdinal("StreamLabel");

        }

        /// <summary>
        /// Primes the ordinals.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private void PrimeTitleOrdinals(SqlDataReader reader)
        {
            // "GraphTemplateTitle" columns
            GraphConst.GraphTemplateTitleIdPos = reader.GetOrdinal("GraphTemplateTitleId");
            // Columns present in both the title and line tables come back under gtt_ and gttl_
            // aliases so that each has its own ordinal.
            GraphConst.gtt_GraphTemplateIdPos = reader.GetOrdinal("gtt_GraphTemplateId");
            GraphConst.TitlesConfigPos = reader.GetOrdinal("TitlesConfig");
            GraphConst.TitleTypePos = reader.GetOrdinal("TitleType");
            GraphConst.TitlesTopFreeTextPos = reader.GetOrdinal("TitlesTopFreeText");
            GraphConst.TitlesBottomFreeTextPos = reader.GetOrdinal("TitlesBottomFreeText");
            GraphConst.FontFamilyPos = reader.GetOrdinal("FontFamily");
            GraphConst.FontSizePos = reader.GetOrdinal("FontSize");
            GraphConst.FontColorPos = reader.GetOrdinal("FontColor");

            // "GraphTemplateTitleLine" columns
            GraphConst.GraphTemplateTitleLinesPos = reader.GetOrdinal("GraphTemplateTitleLinesId");
            // GraphTemplateTitleLinesId serves ReadTitles both as the line id and as the mark of
            // rows without a line.
            GraphConst.gttl_GraphTemplateTitleIdPos = reader.GetOrdinal("gttl_GraphTemplateTitleId");
            GraphConst.TitleLocationPos = reader.GetOrdinal("TitleLocation");
            GraphConst.TitleOrderPos = reader.GetOrdinal("TitleOrder");
            GraphConst.TitleLabelFlagPos = reader.GetOrdinal("TitleLabelFlag");
            GraphConst.gttl_TitleIdPos = reader.GetOrdinal("gttl_TitleId");
            GraphConst.TitleCategoryPos = reader.GetOrdinal("TitleCategory");
            GraphConst.CorpIdCodeIdPos = reader.GetOrdinal("CorpIdCodeId");
        }

        /// <summary>
        /// Setups the SQL statements.
        /// </summary>
        private void setupSqlStatements()
        {
            // TableName is set first because the first upsert build reads it.
            base.TableName = "GraphTemplate";
            try
            {
                // upsert code for class table itself
                base.PhdSqlCode.BuildUpsertStatment(base.TableName, "phdGrp", "gt");
                // BuildUpsertStatment leaves its result in PhdSqlCode.UpsertStatement, which the
                // next build overwrites, so each result is copied out right after its call.
                upsertTemplateCode = base.PhdSqlCode.UpsertStatement;
                // upsert code for Graph Template Titles
                base.PhdSqlCode.BuildUpsertStatment("GraphTemplateTitle", "phdGrp", "gtt");
                upsertTemplateTitleCode = base.PhdSqlCode.UpsertStatement;
                // upsert code for start/end date  rules
                base.PhdSqlCode.BuildUpsertStatment("GraphTemplateStartEnd", "phdGrp", "gtse");
                upsertStartEndCode = base.PhdSqlCode.UpsertStatement;

                // upsert code for GraphTemplateTitleLines
                base.PhdSqlCode.BuildUpsertStatment("GraphTemplateTitleLines", "phdGrp", "gttl");
                upsertTemplateTitleLineCode = base.PhdSqlCode.UpsertStatement;
            }
            catch (PhdDbException pde)
            {
                // Only the message is carried into the new PhdDbException.
                throw new PhdDbException(pde.Message);
            }

            // build schema + other table-level initiatialization
            buildTableSchema();

            // Sequence Generator
            seqGenerator = new SequenceGenerator(-1, -1);
        }


        // Event Handling
        /// <summary>
        /// Lists the add event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        protected override void ListAddEventHandler(object sender, GraphTemplateStruc data)
        {
            // Each list event is fired through evMgr with the list name GraphTemplateList, after
            // which workList is flagged dirty.
            PhdDbEventArgs<GraphTemplateStruc> eventArgs = new PhdDbEventArgs<GraphTemplateStruc>(data, "GraphTemplateList");
            evMgr.Fire<GraphTemplateEvEnum, PhdDbEventArgs<GraphTemplateStruc>>(GraphTemplateEvEnum.GraphTemplateListAdded, this, eventArgs);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Lists the change event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        protected override void ListChangeEventHandler(object sender, GraphTemplateStruc data)
        {
            PhdDbEventArgs<GraphTemplateStruc> eventArgs = new PhdDbEventArgs<GraphTemplateStruc>(data, "GraphTemplateList");
            evMgr.Fire<GraphTemplateEvEnum, PhdDbEventArgs<GraphTemplateStruc>>(GraphTemplateEvEnum.GraphTemplateListChanged, this, eventArgs);
            // A record changed to Delete is handed to WorkList.saveToDeleted; setAll later writes
            // workList.DeletedList before the live entries.
            if (data.Status == RecordStatus.Delete)
                this.WorkList.saveToDeleted(data);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Lists the delete event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        protected override void ListDeleteEventHandler(object sender, GraphTemplateStruc data)
        {
            // Fires GraphTemplateListDeleted and marks the list dirty; unlike the change handler
            // it does not call saveToDeleted.
            PhdDbEventArgs<GraphTemplateStruc> eventArgs = new PhdDbEventArgs<GraphTemplateStruc>(data, "GraphTemplateList");
            evMgr.Fire<GraphTemplateEvEnum, PhdDbEventArgs<GraphTemplateStruc>>(GraphTemplateEvEnum.GraphTemplateListDeleted, this, eventArgs);
            workList.ListDirty = true;
        }

        // Database Table Schema Routine

        /// <summary>
        /// Builds the table schema.
        /// </summary>
        protected void buildTableSchema()
        {
            // Creates the GraphTemplate data table, then adds each column by name and type name;
            // only GraphTemplateId passes true as the third argument.
            createDataTable("GraphTemplate");

            buildTableSchema("GraphTemplateId", "int", true);
            buildTableSchema("Label", "string");
            buildTableSchema("BaseUnit", "byte");
            buildTableSchema("NumberLogCycles", "byte");
            buildTableSchema("GraphType", "int");
            buildTableSchema("XProd", "int");
            buildTableSchema("TitleBlock", "byte");
            buildTableSchema("ComPSize", "int");
            buildTableSchema("ComVSize", "int");
            buildTableSchema("PointSize", "byte");
            buildTableSchema("Legends", "short");
            buildTableSchema("GraphStartType", "int");
            buildTableSchema("BackStartColor", "int");
            buildTableSchema("BackEndColor", "int");
            buildTableSchema("GraphStartColor", "int");
            buildTableSchema("GraphEndColor", "int");
            buildTableSchema("GridColor", "int");
            buildTableSchema("TopTitleQualifierId", "int");
            buildTableSchema("BottomTitleQualifierId", "int");
            buildTableSchema("BackBitMapId", "int");
            buildTableSchema("GraphBitMapId", "int");
            buildTableSchema("IsIpPlot", "bool");
            buildTableSchema("BackAlign", "int");
            buildTableSchema("GraphAlign", "int");
            buildTableSchema("RTAxisStyle", "int");
            buildTableSchema("GraphStyle", "int");
            buildTableSchema("RowAction", "int");
        }
    }
}
