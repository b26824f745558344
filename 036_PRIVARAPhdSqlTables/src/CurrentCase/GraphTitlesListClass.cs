/*
 * Loads the titles of one graph, each with its list of title lines, from a joined result set, and
 * writes changes back one title at a time through setById or as a whole list through SetAll.
 * Writes follow each record's RecordStatus. Titles and lines marked Delete, or held in a list's
 * DeletedList, are removed through id lists, while inserts and changes go through upsert stored
 * procedures that return an id and reset the status to Clean. When lines are saved under a
 * positive title id, all stored lines of that title are deleted and the current ones inserted
 * again. Each public method opens the connection only when it is closed and closes it only if it
 * opened it.
 */
using System;
using System.Text;
using System.Data;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{   // ************************************************************************

    public class GraphTitlesListClass
    {
        #region Class Definition

        /// <summary>
        /// The default connection for reads, and for setById and the upsert helpers when no ado is
        /// passed; SetAll uses the ado it is given.
        /// </summary>
        private PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo;

        internal CurrentUserClass currentUser = CurrentUserClass.Instance;

        // The Graph Product data.
        internal Tables.Base.phdBaseListCl<GraphTitleStruc> graphTitles;
        /// <summary>
        /// Set by SaveGraphTileLinesList to the lines list it last saved and read by the line
        /// accessor methods; it is null until a save has run.
        /// </summary>
        private Tables.Base.phdBaseListCl<GraphTitleLinesStruc> currentLines;
        
        #endregion

        public GraphTitlesListClass() : this(PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal()) { }

        public GraphTitlesListClass(Framework.Dal.IPhdAdo ado)
        {
            this.phdAdo = ado;
        }

        //==============================================================
        // Methods to manipulate dynamic list.
        //==============================================================

        /// <summary>
        ///  Returns graph titles list.
        /// </summary>
        public Base.phdBaseListCl<GraphTitleStruc> GraphTitlesList
        {
            // Creates an empty list on first access, so this getter never returns null; DeleteByPk
            // goes through it.
            get
            {
                if (this.graphTitles == null)
                {
                    graphTitles = new Base.phdBaseListCl<GraphTitleStruc>();
                }
                return graphTitles;
            }
        }
        public int Count
        {
            get
            {
                // Reports 0 without creating the list, unlike GraphTitlesList.
                if (this.graphTitles == null)
                {
                    return 0;
                }
                return this.graphTitles.Count;
            }
        }
        /// <summary>
        /// Empties the title DeletedList, and each title's lines together with their DeletedList,
        /// but leaves the titles themselves in the list; it does nothing when no list exists yet.
        /// </summary>
        public void Clear()
        {
            if (this.graphTitles == null)
            {
                return;      //re - intialize
            }
            this.graphTitles.DeletedList.Clear();
            for (int i = 0; i < this.graphTitles.Count; i++)
            {
                this.graphTitles[i].titleLines.DeletedList.Clear();
                this.graphTitles[i].titleLines.Clear();
            }
        }

        //==============================================================
        //  Methods exposed to read and save/delete data.
        //==============================================================

        /// <summary>
        /// Load dynamic list with all items for alt.
        /// </summary>         
        /// <returns></returns>
        /// 
        public Base.phdBaseListCl<GraphTitleStruc> getAll(int graphId)
        {
            // Reads every title of the graph into graphTitles, replacing what was there, and
            // returns that list.
            bool closeWhenDone = false;

            SetupRead(graphId);
            try
            {
                if (this.phdAdo.State != ConnectionState.Open)
                {
                    this.phdAdo.openConnection();
                    closeWhenDone = true;
                }

                this.phdAdo.ExecuteReader();
                this.ReadRows();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to read Graph Titles.", e);
            }
            finally
            {
                if (closeWhenDone)
                    this.phdAdo.closeConnection();
            }
            return graphTitles;
        }
        /// <summary>
        ///  Setup database connection and parameters.
        /// </summary>
        private void SetupRead(int graphId)
        {
            // prepare storedprocedure when filehandler class is functional
            phdAdo.clearParameters();
            // Only the graph id is passed; as read by ReadRows, each row carries title columns 0
            // to 8 and line columns 9 to 16.
            phdAdo.AddInputParameter<int>("inGraphId", graphId);

            phdAdo.CmdText = "dbo.Load_GraphTitle";
            phdAdo.CmdType = CommandType.StoredProcedure;
        }
        /// <summary>
        /// Turns the joined rows into titles with nested lines. A new title starts whenever column
        /// 0 differs from the previous row's title id, so the rows of one title must arrive
        /// together. For example, rows with title ids 4, 4, 9 give two titles, the first with up to
        /// two lines.
        /// </summary>
        private void ReadRows()
        {
            bool flag;
            int temptitleId = 0;
            int newtitleId;
            // lineWorkStruc and workStruc are reused across rows and filled in full before each
            // Add.
            GraphTitleLinesStruc lineWorkStruc = new GraphTitleLinesStruc();
            Base.phdBaseListCl<GraphTitleLinesStruc> linesList = null;
            GraphTitleStruc workStruc = new GraphTitleStruc();

            // An existing list is cleared rather than replaced, so the list object handed out
            // earlier by getAll or GraphTitlesList receives the reloaded titles.
            if (this.graphTitles == null)
                graphTitles = new Base.phdBaseListCl<GraphTitleStruc>();
            else
                graphTitles.Clear();

            // advance to the result set with the information to process
            flag = this.phdAdo.Read();
            // When the first result set has no row, moves once to the next result set and reads
            // from there; if that set is also empty, no titles are loaded.
            if (!flag && this.phdAdo.NextResultSet())
                flag = this.phdAdo.Read();

            while (flag)
            {
                newtitleId = this.phdAdo.GetInt32(0);
                // temptitleId starts at 0, so the first row with a nonzero title id opens the
                // first title.
                if (newtitleId != temptitleId)
                {
                    fillWorkStruct(ref workStruc);
                    graphTitles.Add(workStruc);
                    temptitleId = newtitleId;
                    // Lines from the following rows go into the titleLines list that
                    // fillWorkStruct created for this title.
                    linesList = workStruc.titleLines;
                }
                FillLineWorkStruct(ref lineWorkStruc);
                // Rows whose line id is 0 or negative contribute only their title columns.
                if (lineWorkStruc.GraphTitleLinesId > 0)
                    linesList.Add(lineWorkStruc);

                flag = this.phdAdo.Read();
            }
            // Marks the freshly loaded list as unchanged.
            graphTitles.ListDirty = false;
        }

        protected void fillWorkStruct(ref GraphTitleStruc workStruct)
        {
            // Reads title columns 0 to 8 by position; strings are trimmed and the font color
            // integer is converted with ColorConvert.RBGToColor.
            workStruct.GraphTitleId = this.phdAdo.GetInt32(0);
            workStruct.GraphId = this.phdAdo.GetInt32(1);
            workStruct.TitlesConfig = this.phdAdo.GetInt32(2);
            workStruct.TitleType = this.phdAdo.GetByte(3);
            workStruct.TitlesTopFreeText = this.phdAdo.GetString(4).Trim();
            workStruct.TitlesBottomFreeText = this.phdAdo.GetString(5).Trim();
            workStruct.FontFamily = this.phdAdo.GetString(6).Trim();
            workStruct.FonstSize = this.phdAdo.GetDouble(7);
            workStruct.FontColor = PRIVARA.Common.ColorConvert.RBGToColor(this.phdAdo.GetInt32(8));
            // Each title gets a new, empty lines list, which ReadRows then fills.
            workStruct.titleLines = new Base.phdBaseListCl<GraphTitleLinesStruc>();
        }
        private void FillLineWorkStruct(ref GraphTitleLinesStruc struc)
        {
            // Reads line columns 9 to 16 of the same row.
            struc.GraphTitleLinesId = this.phdAdo.GetInt32(9);
            struc.GraphTitleId = this.phdAdo.GetInt32(10);
            struc.TitleLocation = this.phdAdo.GetByte(11);
            struc.TitleOrder = this.phdAdo.GetByte(12);            
            struc.TitleLabelFlag = this.phdAdo.GetBoolean(13);               
            struc.CorpIdCodeId = this.phdAdo.GetInt32(14);
            struc.TitleId = this.phdAdo.GetInt32(15);
            struc.TitleCategory = this.phdAdo.GetInt32(16);
        }

        //==============================================================
        //  Methods exposed to read and save/delete data.
        //==============================================================

        /// <summary>
        /// Expose function to update/delete/insert one element into the database.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="ado"></param>
        public GraphTitleStruc setById(GraphTitleStruc struc, Framework.Dal.IPhdAdo ado = null)
        {
            // Writes one title according to its Status and returns it with its updated id and
            // status; titles whose GraphId is 0 or less are not written.
            bool closeWhenDone = false;     // default
            try
            {
                // Falls back to the instance connection when no ado is passed.
                if (ado == null)
                    ado = phdAdo;
                // Make sure the connection is open.
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeWhenDone = true;
                }

                switch (struc.Status)
                {
                    case RecordStatus.Insert:
                        if (struc.GraphId > 0)
                        {                          
                            // Sends -1 as the title id before the upsert, as the insert path in
                            // SetAll does; the returned outAutoId then becomes GraphTitleId, and
                            // the lines are saved under it.
                            struc.GraphTitleId = -1;
                            struc.GraphTitleId = UpsertGraphTitle(ref struc, ado);
                            //Title lines
                            if (struc.titleLines != null && struc.titleLines.Count > 0)
                            {
                                GraphTitleLinesStruc tempStruc;
                                // Forces every line to Insert, so SaveGraphTileLinesList finds
                                // work to do and writes them all under the new title id.
                                for (int j = 0; j < struc.titleLines.Count; j++)
                                {
                                    tempStruc = struc.titleLines[j];
                                    tempStruc.Status = RecordStatus.Insert;
                                    struc.titleLines[j] = tempStruc;
                                }
                                SaveGraphTileLinesList(ado, struc.titleLines, struc.GraphTitleId);
                            }
                        }

                        break;

                    case RecordStatus.Change:
                        if (struc.GraphId > 0)
                        {                            
                            // The returned id is ignored here, and the title keeps its existing
                            // GraphTitleId for saving its lines.
                            UpsertGraphTitle(ref struc, ado);
                            //Title lines
                            if (struc.titleLines != null)
                            {                               
                                SaveGraphTileLinesList(ado, struc.titleLines, struc.GraphTitleId);
                            }
                        }
                        break;

                    case RecordStatus.Delete:
                        if (struc.GraphId > 0)
                            DeleteSingle(struc, ado);
                        // Runs whether or not a row was deleted, so in every Delete case the
                        // returned title is cleared.
                        struc.Clear();
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Update of Graph Title Records failed.", e);
            }
            finally
            {
                if (closeWhenDone)
                    ado.closeConnection();
            }
            return struc;
        }

        private void ValidateDefaults(ref GraphTitleStruc struc)
        {
            return;
        }

        /// <summary>
        /// Saves the whole graphTitles list on the given connection. DeleteByPk first removes
        /// titles that are marked or listed for deletion, then each remaining title is written
        /// according to its status, from the end of the list forward. Branches that change a title
        /// write tempStruc back into the list so that the new status and id are kept.
        /// </summary>
        public void SetAll(Framework.Dal.IPhdAdo ado)
        {
            bool closeWhenDone = false;     // default
            GraphTitleStruc tempStruc = new GraphTitleStruc();

            // do nothing if the list is empty
            if (graphTitles == null)
                return;
            try
            {
                // Make sure the connection is open.
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeWhenDone = true;
                }

                // Runs before the loop and removes titles with Delete status from the list, so the
                // loop sees only the remaining titles.
                DeleteByPk(ado);

                GraphTitleLinesStruc lineWorkStruc;
                for (int i = this.graphTitles.Count - 1; i >= 0; i--)
                {
                    tempStruc = graphTitles[i];
                    switch (tempStruc.Status)
                    {
                        case RecordStatus.Delete:
                            continue;
                        // A Clean title is rewritten only when one of its lines is not Clean. It
                        // becomes Insert when its id is -1 and Change otherwise, is upserted, and
                        // the search stops at the first such line. For example, title 42 with one
                        // changed line is updated under id 42, and its lines are then saved under
                        // 42.
                        case RecordStatus.Clean:
                            graphTitles[i] = tempStruc;
                            
                            if (tempStruc.titleLines == null)
                                break;

                            for (int j = 0; j < tempStruc.titleLines.Count; j++)
                            {
                                if (tempStruc.titleLines[j].Status != RecordStatus.Clean && tempStruc.GraphId > 0)
                                {
                                    // A title id of -1 is treated as not yet stored and is
                                    // inserted with id -1.
                                    if (tempStruc.GraphTitleId == -1)
                                    {
                                        tempStruc.Status = RecordStatus.Insert;
                                        tempStruc.GraphTitleId = -1;
                                    }
                                    else
                                        tempStruc.Status = RecordStatus.Change;


                                    if (tempStruc.Status == RecordStatus.Insert)
                                        tempStruc.GraphTitleId = UpsertGraphTitle(ref tempStruc, ado);
                                    else if(tempStruc.Status == RecordStatus.Change)
                                        UpsertGraphTitle(ref tempStruc, ado);
                                    
                                      graphTitles[i] = tempStruc;
                                    break;
                                }

                            }
                            // Titles without a positive GraphId are skipped before any line is
                            // saved.
                            if (tempStruc.GraphId <= 0)
                                continue;

                            // Reached for each Clean title with a positive GraphId and a lines
                            // list; SaveGraphTileLinesList itself returns early when no line
                            // changed and nothing was deleted.
                            SaveGraphTileLinesList(ado, tempStruc.titleLines, tempStruc.GraphTitleId);

                            break;

                        case RecordStatus.Insert:
                            if (tempStruc.GraphId <= 0)
                                continue;

                            tempStruc.GraphTitleId = -1; //must be set to -1 to avoid the update in the save lines list
                            // The upsert result replaces the -1 and becomes the id under which the
                            // lines are saved.
                            tempStruc.GraphTitleId = UpsertGraphTitle(ref tempStruc, ado);
                            graphTitles[i] = tempStruc;
                            if (tempStruc.titleLines != null && tempStruc.titleLines.Count > 0)
                            {
                                
                                // Marks every line Insert, so all of them are saved under the new
                                // title id.
                                for (int j = 0; j < tempStruc.titleLines.Count; j++)
                                {
                                    lineWorkStruc = tempStruc.titleLines[j];
                                    lineWorkStruc.Status = RecordStatus.Insert;
                                    tempStruc.titleLines[j] = lineWorkStruc;
                                }
                                SaveGraphTileLinesList(ado, tempStruc.titleLines, tempStruc.GraphTitleId);
                            }

                                break;

                        case RecordStatus.Change:
                            
                            if (tempStruc.GraphId > 0)
                            {
                                UpsertGraphTitle(ref tempStruc, ado);
                                graphTitles[i] = tempStruc;
                                if (graphTitles[i].titleLines != null)
                                {
                                    SaveGraphTileLinesList(ado, graphTitles[i].titleLines, tempStruc.GraphTitleId);
                                }
                            }
                            break;
                    }
                }
                return;
            }
            catch (Exception eb)
            {
                throw new Exception("Update of Graph Title Records failed.", eb);
            }
            finally
            {
                if (closeWhenDone)
                    ado.closeConnection();
            }
        }
        /// <summary>
        /// Collects ids from the DeletedList and from titles with Delete status, removes the latter
        /// from the list, and deletes all of them with one text command. For example, DeletedList
        /// id 3 and a Delete title with id 8 give idStr "3, 8".
        /// </summary>
        private void DeleteByPk(Framework.Dal.IPhdAdo ado)
        {
            StringBuilder sb = new StringBuilder();
            // add in the ids for orphaned primary key fields loaded in the deletedList (Or)
         
            for (int i = 0; i < this.GraphTitlesList.DeletedList.Count; i++)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(this.GraphTitlesList.DeletedList[i].GraphTitleId.ToString());
            }

            // add in all the primary key values for all structs markedfor delete
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (GraphTitlesList[i].Status == RecordStatus.Delete)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(this.GraphTitlesList[i].GraphTitleId.ToString());
                    GraphTitlesList.RemoveAt(i);
                }
            }

            // now do the delete for all these
            if (sb.Length > 0)
            {
                ado.clearParameters();
                ado.CmdType = System.Data.CommandType.Text;
                ado.AddInputParameter<string>("idStr", sb.ToString());
                // Lines are deleted before titles in the same batch, so no stored line is left
                // pointing at a removed title; dbo.DelimitedSplit turns the comma list into rows
                // to join on.
                ado.CmdText = @"delete from phdGrp.TitleLines
          from phdGrp.TitleLines t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.GraphTitleId;
          delete from phdGrp.Title
          from phdGrp.Title g
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = g.GraphTitleId; ";
                ado.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Saves the titles of the given chart through this instance by swapping them in, then
        /// restores the previous list, even if SetAll throws.
        /// </summary>
        public void SetAll(Framework.Dal.IPhdAdo ado, GraphStruc gStruc)
        {
            if (gStruc.graphTitles == null)
                return;
            Base.phdBaseListCl<GraphTitleStruc> tempStruc = graphTitles;

            // SetAll(ado) and DeleteByPk work on this.graphTitles, hence the swap; titles with
            // Delete status are removed from gStruc.graphTitles itself.
            this.graphTitles = gStruc.graphTitles;
            try
            {
                this.SetAll(ado);
            }
            finally
            {
                graphTitles = tempStruc;
            }
        }
        /// <summary>
        /// Only delete the GraphTitle and not the linesList.
        /// </summary>
        /// <param name="struc"></param>
        /// <remarks>Must delete the graphTitle first because of foreign key relationship.</remarks>
        private void DeleteSingle(GraphTitleStruc struc)
        {
            DeleteSingle(struc, phdAdo);
        }
        /// <summary>
        /// Only delete the GraphTitle, on the given connection.
        /// </summary>
        private void DeleteSingle(GraphTitleStruc struc, Framework.Dal.IPhdAdo ado)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("InGraphTitleId", struc.GraphTitleId);

            ado.CmdText = @"delete from graphTitle 
           where (GraphTitleId = @inGraphTitleId);";
            ado.CmdType = System.Data.CommandType.Text;
            ado.ExecuteNonQuery();
        }
        /// <summary>
        /// Sends all title fields to phdGrp.Upsert_GraphTitle and returns the outAutoId value;
        /// struc is passed by ref because null free texts are replaced with empty strings on it and
        /// its Status is set to Clean.
        /// </summary>
        private int UpsertGraphTitle(ref GraphTitleStruc struc, Framework.Dal.IPhdAdo ado = null)   //Using Projection in order to not break systems
        {
            if (ado == null)
                ado = this.phdAdo;

            ado.clearParameters();
            ado.AddInputParameter<int>("inGraphTitleId", struc.GraphTitleId);
            ado.AddInputParameter<int>("inGraphId", struc.GraphId);
            ado.AddInputParameter<int>("inTitlesConfig", struc.TitlesConfig);
            ado.AddInputParameter<byte>("inTitleType", struc.TitleType);

            if (struc.TitlesTopFreeText == null)
                struc.TitlesTopFreeText = string.Empty;

            ado.AddInputParameter<string>("inTitlesTopFreeText", struc.TitlesTopFreeText);

           if (struc.TitlesBottomFreeText == null)
                struc.TitlesBottomFreeText = string.Empty;

            ado.AddInputParameter<string>("inTitlesBottomFreeText", struc.TitlesBottomFreeText);
            ado.AddInputParameter<string>("inFontFamily", struc.FontFamily);
            ado.AddInputParameter<double>("inFonstSize", struc.FonstSize);
            ado.AddInputParameter<int>("inFontColor",PRIVARA.Common.ColorConvert.ColorToRBG(struc.FontColor));
            ado.AddOutputParameter<int>("outAutoId");

            // The output parameter was added last, so Count - 1 is its index: 9 inputs plus
            // outAutoId give 10 parameters and index 9.
            int result = ado.ExecuteNonQueryOut(@"phdGrp.Upsert_GraphTitle", System.Data.CommandType.StoredProcedure, (ado.Command.Parameters.Count - 1));

            struc.Status = RecordStatus.Clean;

            return result;
        }
        /// <summary>
        /// DBAdo connection is open in the caller, process the save series, it will reset the struc Status field!
        /// </summary>
        /// <param name="ado"></param>
        /// <param name="linesList"></param>
        /// <param name="newId"></param>
        private void SaveGraphTileLinesList(Framework.Dal.IPhdAdo ado, Base.phdBaseListCl<GraphTitleLinesStruc> linesList, int newId)
        {
            // Returns without touching the database unless some line is not Clean or the
            // DeletedList is not empty.
            bool foundAction = false;
            GraphTitleLinesStruc tempLinesStruc = new GraphTitleLinesStruc(); // so we can delete them.
            StringBuilder sb = new StringBuilder();
            currentLines = linesList;
            // determine if anything needs to be done
            for (int i = 0; i < linesList.Count; i++)
            {
                if (linesList[i].Status != RecordStatus.Clean)
                {
                    foundAction = true;
                    break;
                }
            }

            if (linesList.DeletedList.Count > 0)
            {
                foundAction = true;     // deleted list should get processed
            }
            if (!foundAction)
                return;


            // add ids for everybody in the deleted list
            for (int i = linesList.DeletedList.Count - 1; i >= 0; i--)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(linesList.DeletedList[i].GraphTitleLinesId.ToString());
            }

            if (sb.Length > 0)
            {
                // After the stored rows are deleted, list entries with the same line id are also
                // removed from linesList so they are not written again below.
                DeleteLines(sb, ado);
                // remove all from struct list that match items in our deleted list
                for (int i = linesList.DeletedList.Count - 1; i >= 0; i--)
                {
                    for (int j = linesList.Count - 1; j >= 0; j--)
                    {
                        if (linesList.DeletedList[i].GraphTitleLinesId == linesList[j].GraphTitleLinesId)
                        {
                            linesList.RemoveAt(j);
                        }
                    }
                }
            }

            if (newId > 0)//if it's a new graph we have to remove everything
            {
                // Clears every stored line of the title, and the loop below then inserts the
                // current list in full.
                deleteTileLines(newId, ado);
            }

            // now process all items left in the struct list
            for (int i = linesList.Count - 1; i >= 0; i--)
            {
                tempLinesStruc = linesList[i];
                // Status is set to Insert before the switch, so every remaining line takes the
                // insert branch with id -1 and receives the id returned by the upsert.
                tempLinesStruc.Status = RecordStatus.Insert;
                switch (tempLinesStruc.Status)
                {
                    case RecordStatus.Insert:
                        tempLinesStruc.GraphTitleId = newId;
                        tempLinesStruc.GraphTitleLinesId = -1;      // Override id
                        tempLinesStruc.GraphTitleLinesId = this.UpsertGraphTitleLines(ref tempLinesStruc, ado);
                        linesList[i] = tempLinesStruc;
                        break;

                    case RecordStatus.Change:
                        UpsertGraphTitleLines(ref tempLinesStruc, ado);
                        linesList[i] = tempLinesStruc;
                        break;
                }
            }
        }

        /// <summary>
        /// Deletes all stored lines of one title, using the instance connection when none is
        /// passed.
        /// </summary>
        private void deleteTileLines(int titleId, Framework.Dal.IPhdAdo ado= null)
        {
            if (ado == null)
                ado = this.phdAdo;

            ado.clearParameters();
            ado.AddInputParameter<int>("inGraphTitleId", titleId);

            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"delete from phdGrp.TitleLines where GraphTitleId = @inGraphTitleId;";

            ado.ExecuteNonQuery();
            
        }
        /// <summary>
        /// Follows the UpsertGraphTitle pattern: 8 inputs then outAutoId, so Count - 1 is 8; it
        /// returns the outAutoId value and sets Status to Clean through ref.
        /// </summary>
        private int UpsertGraphTitleLines(ref GraphTitleLinesStruc struc, Framework.Dal.IPhdAdo ado = null)   //Using Projection in order to not break systems
        {
            if (ado == null)
                ado = this.phdAdo;

            ado.clearParameters();
                       
            ado.AddInputParameter<int>("inGraphTitleLinesId", struc.GraphTitleLinesId);
            ado.AddInputParameter<int>("inGraphTitleId", struc.GraphTitleId);
            ado.AddInputParameter<byte>("inTitleLocation", struc.TitleLocation);
            ado.AddInputParameter<byte>("inTitleOrder", struc.TitleOrder);            
            ado.AddInputParameter<bool>("inTitleLabelFlag", struc.TitleLabelFlag);            
            ado.AddInputParameter<int>("inCorpIdCodeId", struc.CorpIdCodeId);
            ado.AddInputParameter<int>("inTitleId", struc.TitleId);
            ado.AddInputParameter<int>("inTitleCategory", struc.TitleCategory);
            ado.AddOutputParameter<int>("outAutoId");

            int result = ado.ExecuteNonQueryOut(@"phdGrp.Upsert_GraphTitleLines", System.Data.CommandType.StoredProcedure, (ado.Command.Parameters.Count - 1));

            struc.Status = RecordStatus.Clean;

            return result;
        }

        private void DeleteLines(StringBuilder sb, Framework.Dal.IPhdAdo ado)
        {
            ado.clearParameters();
            ado.AddInputParameter<string>("ids", sb.ToString());
            ado.CmdType = System.Data.CommandType.Text;
            // Splits on ", ", the separator that SaveGraphTileLinesList places between ids.
            ado.CmdText = @"delete from phdGrp.TitleLines
          from phdGrp.TitleLines gtl
          inner join dbo.DelimitedSplit(@ids, ', ') ds on 
            ds.Item = gtl.GraphTitleLinesId";

            ado.ExecuteNonQuery();
        }

        /// <summary>
        /// Index-based accessors over graphTitles; they expect a loaded list and an index within
        /// range.
        /// </summary>
        public RecordStatus checkRecordStatus(int k)
        {
            return graphTitles[k].Status;
        }

        public int getRecordId(int k)
        {
            return graphTitles[k].GraphTitleId;
        }

        public int getDeletedId(int k)
        {
            return graphTitles.DeletedList[k].GraphTitleId;
        }

        /// <summary>
        /// These read currentLines, which is the lines list passed to the most recent
        /// SaveGraphTileLinesList call.
        /// </summary>
        public RecordStatus lineCheckRecordStatus(int k)
        {
            return currentLines[k].Status;
        }
        public int lineGetRecordId(int k)
        {
            return currentLines[k].GraphTitleLinesId;
        }
        public int lineGetDeletedId(int k)
        {
            return currentLines.DeletedList[k].GraphTitleLinesId;
        }

    }


}
