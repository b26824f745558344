/*
 * Reads graph title rows, each carrying title columns 0 to 8 and one title line in columns 9 to
 * 16. Rows are grouped by the title id in column 0: a change starts a new GraphTitleStruc through
 * fillTitleStruct, and the line from each row is added to that title's line list. ReadDefaultTitle
 * fills the default titles once, and readTitles refills the per-graph list and sorts it for the
 * binary search done in readGraph. A static lock serializes both methods across all instances.
 */
using System;
using System.Diagnostics;
using System.Text;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using System.Threading;
namespace PRIVARA.PhdSql.Tables
{
    public class readGraphTitles
    {
        /// <summary>
        /// Shared by every instance, so two threads cannot fill title lists at the same time.
        /// </summary>
        static object titleLock = new object();

        public bool ReadDefaultTitle(IPhdAdo ado, ref phdBaseListCl<GraphTitleStruc> defaultTitles)
        {
            bool rtnVal = false;
            int graphId = 0;
            bool workToDo = false;
            int graphTitleId;
            int graphTitleIdOld = 0;

            lock (titleLock)
            {
                GraphTitleStruc titleStruc;
                GraphTitleLinesStruc lineStuc;
                phdBaseListCl<GraphTitleLinesStruc> titleLinesStruc = null;
                if (defaultTitles == null)
                {
                    defaultTitles = new phdBaseListCl<GraphTitleStruc>();
                }
                // When defaults are already loaded, no rows are read; the reader is moved to its
                // next result set, and the method returns true only when one exists. The loading
                // path returns false.
                if (defaultTitles.Count > 0)
                {
                    if (ado.NextResultSet())
                    {
                        rtnVal = true;
                    }
                }
                else
                {
                    titleStruc = new GraphTitleStruc();
                    lineStuc = new GraphTitleLinesStruc();

                    workToDo = ado.Read();
                    while (workToDo)
                    {
                        graphTitleId = ado.GetInt32(0);
                        if (graphTitleId != graphTitleIdOld)
                        {
                            fillTitleStruct(ref titleStruc, ado, graphId);
                            defaultTitles.AddFromRead(titleStruc);
                            graphTitleIdOld = graphTitleId;
                            // Captured so following rows with the same title id add their lines to
                            // this title.
                            titleLinesStruc = titleStruc.titleLines;
                        }
                        // Every row's line is added here with no check on its id, unlike in
                        // readTitles.
                        FillLineWorkStruct(ref lineStuc, ado);
                        titleLinesStruc.AddFromRead(lineStuc);
                        workToDo = ado.Read();
                    }
                }
            }
            return rtnVal;
        }

        /// <summary>
        /// Clears or creates graphTitlesList before loading, so it holds only the rows of this
        /// reader.
        /// </summary>
        public phdBaseListCl<GraphTitleStruc> readTitles(IPhdAdo ado, ref phdBaseListCl<GraphTitleStruc> graphTitlesList)
        {
            bool workToDo;
            phdBaseListCl<GraphTitleStruc> defaultGraphs = new phdBaseListCl<GraphTitleStruc>();
            GraphTitleStruc titleStuc = new GraphTitleStruc();
            GraphTitleLinesStruc lineStuc = new GraphTitleLinesStruc();
            phdBaseListCl<GraphTitleLinesStruc> titleLinesStruc = null;
            int graphTitleIdOld = 0;
            int graphTitleId;

            lock (titleLock)
            {
                if (graphTitlesList == null)
                {
                    graphTitlesList = new phdBaseListCl<GraphTitleStruc>();
                }
                else
                {
                    graphTitlesList.Clear();
                }

                Trace.WriteLine("GrpPrint command text " + ado.Command.CommandText + " " + Thread.CurrentThread.ManagedThreadId.ToString());

                workToDo = ado.Read();
                
                while (workToDo)
                {
                    graphTitleId = ado.GetInt32(0);
                    if (graphTitleId != graphTitleIdOld)
                    {
                        fillTitleStruct(ref titleStuc, ado, 0);
                        graphTitlesList.AddFromRead(titleStuc);
                        graphTitleIdOld = graphTitleId;
                        titleLinesStruc = titleStuc.titleLines;
                    }
                    FillLineWorkStruct(ref lineStuc, ado);
                    // A line id of zero or less means the title has no line on this row, so a
                    // title without lines gets an empty list.
                    if (lineStuc.GraphTitleLinesId > 0)
                    {
                        titleLinesStruc.AddFromRead(lineStuc);
                    }
                    workToDo = ado.Read();
                }
                // Sorting orders the titles as GraphTitleStruc compares them, which
                // copyGraphTitles in readGraph relies on for its BinarySearch.
                graphTitlesList.Sort();
            }
            return defaultGraphs;
        }

        /// <summary>
        /// Assigns a new GraphTitleStruc through the ref, so each title is a separate object, and
        /// gives it an empty titleLines list that callers capture to append lines.
        /// </summary>
        protected void fillTitleStruct(ref GraphTitleStruc workStruct, IPhdAdo ado, int graphId)
        {
            workStruct = new GraphTitleStruc();
            workStruct.GraphTitleId = ado.GetInt32(0);
            workStruct.GraphId = ado.GetInt32(1);
            workStruct.TitlesConfig = ado.GetInt32(2);
            workStruct.TitleType = ado.GetByte(3);
            workStruct.TitlesTopFreeText = ado.GetString(4).Trim();
            workStruct.TitlesBottomFreeText = ado.GetString(5).Trim();
            workStruct.FontFamily = ado.GetString(6).Trim();
            workStruct.FonstSize = ado.GetDouble(7);
            workStruct.FontColor = ColorConvert.RBGToColor(ado.GetInt32(8));
            workStruct.titleLines = new phdBaseListCl<GraphTitleLinesStruc>();
        }

        /// <summary>
        /// Creates a new line object per row from ordinals 9 to 16, so lines added earlier are not
        /// overwritten.
        /// </summary>
        private void FillLineWorkStruct(ref GraphTitleLinesStruc struc, IPhdAdo ado)
        {        
            struc = new GraphTitleLinesStruc();
            struc.GraphTitleLinesId = ado.GetInt32(9);
            struc.GraphTitleId = ado.GetInt32(10);
            struc.TitleLocation = ado.GetByte(11);
            struc.TitleOrder = ado.GetByte(12);
            struc.TitleLabelFlag = ado.GetBoolean(13);
            struc.CorpIdCodeId = ado.GetInt32(14);
            struc.TitleId = ado.GetInt32(15);
            struc.TitleCategory = ado.GetInt32(16);
        }     
    }
}
