/*
 * Builds the graph list from one reader whose rows join each graph's columns with an optional
 * start/end entry in columns 46 to 49. readGraphRows walks the rows once. Whenever column 0
 * changes, it calls fillWorkStruct to build a new GraphStruc, attaches that graph's products from
 * productList and one title entry copied from graphTitleList or defaultTitles, and adds it to the
 * result. Every row, including a graph's first, is then read by fillStartEnd and appended to the
 * current graph's GraphStartEndList when it carries an entry. The protected workStruct field
 * carries the current graph between fillWorkStruct and the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.GraphProducts;

namespace PRIVARA.PhdSql.Tables
{
    public class readGraph
    {
        /// <summary>
        /// Graph most recently built by fillWorkStruct; readGraphRows reads its id and lists right
        /// after each call, so the two must stay in that order.
        /// </summary>
        protected GraphStruc workStruct;

        /// <summary>
        /// Returns one GraphStruc per run of equal ids in column 0, in reader order, so rows of one
        /// graph must be adjacent: ids 7,7,9 give two graphs, while 7,9,7 would build a second
        /// GraphStruc for 7. The reader must be positioned before its first row, since the first
        /// Read happens here.
        /// </summary>
        public phdBaseListCl<GraphStruc> readGraphRows(IPhdAdo ado, ref SortedList<int, phdBaseListCl<LinkedDataStruc>> IRLinkedData, phdBaseListCl<GraphProductData> productList, phdBaseListCl<GraphTitleStruc> graphTitleList, phdBaseListCl<GraphTitleStruc> defaultTitles)
        {
            int nextGraphId;
            int priorGraphId = 0;
            GraphStartEndStruc startEndStruct;
            phdBaseListCl<GraphStartEndStruc> startEndList = null;
            phdBaseListCl<GraphStruc> Graph = new phdBaseListCl<GraphStruc>();

            bool workToDo = false;
            // The caller always gets back an empty collection, newly created when null and cleared
            // otherwise; nothing below adds to it.
            if (IRLinkedData == null)
            {
                IRLinkedData = new SortedList<int, phdBaseListCl<LinkedDataStruc>>();
            }
            else
            {
                IRLinkedData.Clear();
            }
            workToDo = ado.Read();
            while (workToDo)
            {
                nextGraphId = ado.GetInt32(0);
                if (nextGraphId != priorGraphId)    //get a new Graph
                {
                    // fillWorkStruct replaces workStruct, so everything from here to the loop's
                    // end refers to the graph just started.
                    fillWorkStruct(ado);
                    // Replaces the empty product list fillWorkStruct created with the matching
                    // entries of productList.
                    workStruct.productList = CopyProducts(workStruct.GraphId, productList);
                    workStruct.graphTitles = copyGraphTitles(ado, workStruct.GraphId, graphTitleList, defaultTitles);
                    Graph.AddFromRead(workStruct);
                    // Kept so later rows of the same graph append to this graph's start/end list
                    // without rebuilding it.
                    startEndList = workStruct.GraphStartEndList;
                    priorGraphId = nextGraphId;
                }
                // Runs for every row, so a graph's first row also supplies its first start/end
                // entry.
                startEndStruct = fillStartEnd(ado,workStruct.GraphId);
                // An id of zero or less means the row holds graph columns only; for example, a
                // graph with no start/end entries yields one row and an empty list.
                if (startEndStruct.GraphStartEndId > 0)      //this is actually a line
                {
                    startEndList.AddFromRead(startEndStruct);
                }
                workToDo = ado.Read();
            }
            return Graph;
        }

        /// <summary>
        /// Reads the start/end columns by fixed ordinal rather than through GraphColumnPosition,
        /// and tags the entry with the owning graph's id as ParentId.
        /// </summary>
        private GraphStartEndStruc fillStartEnd(IPhdAdo ado,int pId)
        {
            GraphStartEndStruc workStruct = new GraphStartEndStruc();
            workStruct.ParentId = pId;
            workStruct.GraphStartEndId = ado.GetInt32(46);
            workStruct.GraphRuleOffset = ado.GetDouble(49);
            workStruct.GraphStartEndRule = (GraphStartEndRuleEnum)ado.GetInt32(48);
            workStruct.GraphStartOrEnd = (GraphStartOrEndEnum)ado.GetInt32(47);
            return workStruct;
        }



        /// <summary>
        /// Linear filter that returns a new list holding the entries of productList whose GraphId
        /// equals graphId, in their original order, or an empty list when none match. productList
        /// is scanned in full once per graph.
        /// </summary>
        private phdBaseListCl<GraphProductData> CopyProducts(int graphId, phdBaseListCl<GraphProductData> productList)
        {
            phdBaseListCl<GraphProductData> prodList = new phdBaseListCl<GraphProductData>();
            for (int ii = 0; ii < productList.Count; ii++)
            {
                if (productList[ii].GraphId == graphId)
                {
                    prodList.Add(productList[ii]);
                }
            }
            return prodList;
        }

        /// <summary>
        /// Always returns a list of exactly one title entry. The search key carries graphId with
        /// GraphTitleId 0, and the match depends on the ordering GraphTitleStruc defines, so
        /// graphTitleList must be sorted in that order (readTitles sorts it). A negative result
        /// selects the first default title instead.
        /// </summary>
        private phdBaseListCl<GraphTitleStruc> copyGraphTitles(IPhdAdo ado, int graphId, phdBaseListCl<GraphTitleStruc> graphTitleList, phdBaseListCl<GraphTitleStruc> defaultTitles)
        {
            int ndxTitleList;
            GraphTitleStruc workGraphTitleStruc = new GraphTitleStruc();
            phdBaseListCl<GraphTitleStruc> titleList = new phdBaseListCl<GraphTitleStruc>();

            workGraphTitleStruc.GraphId = graphId;
            workGraphTitleStruc.GraphTitleId = 0;
            ndxTitleList = graphTitleList.BinarySearch(workGraphTitleStruc);
            if (ndxTitleList >= 0)
            {
                // Fields, including GraphId and GraphTitleId, come from the found entry;
                // copyTitleStruc leaves titleLines null, so the lines are copied separately.
                workGraphTitleStruc = copyTitleStruc(graphTitleList, ndxTitleList);
                workGraphTitleStruc.titleLines = copyTitleLines(graphTitleList, ndxTitleList);
                titleList.AddFromRead(workGraphTitleStruc);
            }
            else
            {
                // copyTitleStruc runs before copyTitleLines, so an empty defaults list raises the
                // "failed to load" exception instead of an index error from copyTitleLines.
                workGraphTitleStruc = copyTitleStruc(defaultTitles, 0);
                workGraphTitleStruc.titleLines = copyTitleLines(defaultTitles, 0);
                titleList.AddFromRead(workGraphTitleStruc);
            }
            return titleList;
        }

        /// <summary>
        /// Builds a new GraphTitleStruc holding the scalar fields of list[ndx], marked
        /// RecordStatus.Insert so it is treated as a new record; titleLines is left null for the
        /// caller to fill. Throws when list is empty, whatever ndx is.
        /// </summary>
        private GraphTitleStruc copyTitleStruc(phdBaseListCl<GraphTitleStruc> list, int ndx)
        {
            GraphTitleStruc work = new GraphTitleStruc();
            if (list.Count <= 0)
            {
                string msg = "Default Graph Titles failed to load.";
                throw new Exception(msg);
            }
            work.FonstSize = list[ndx].FonstSize;
            work.FontColor = list[ndx].FontColor;
            work.FontFamily = list[ndx].FontFamily;
            work.GraphId = list[ndx].GraphId;
            work.GraphTitleId = list[ndx].GraphTitleId;
            work.Status = RecordStatus.Insert;
            work.titleLines = null;
            work.TitlesBottomFreeText = list[ndx].TitlesBottomFreeText;
            work.TitlesConfig = list[ndx].TitlesConfig;
            work.TitlesTopFreeText = list[ndx].TitlesTopFreeText;
            work.TitleType = list[ndx].TitleType;

            return work;
        }

        /// <summary>
        /// Copies each title line of list[ndx] in order, marking every copy RecordStatus.Insert; an
        /// entry with no lines gives an empty list. list[ndx].titleLines must not be null.
        /// </summary>
        private phdBaseListCl<GraphTitleLinesStruc> copyTitleLines(phdBaseListCl<GraphTitleStruc> list, int ndx)
        {
            phdBaseListCl<GraphTitleLinesStruc> lines = new phdBaseListCl<GraphTitleLinesStruc>();
            GraphTitleLinesStruc workLine = new GraphTitleLinesStruc();

            for (int ii = 0; ii < list[ndx].titleLines.Count; ii++)
            {
                workLine.CorpIdCodeId = list[ndx].titleLines[ii].CorpIdCodeId;
                workLine.GraphTitleId = list[ndx].titleLines[ii].GraphTitleId;
                workLine.GraphTitleLinesId = list[ndx].titleLines[ii].GraphTitleLinesId;
                workLine.Status = RecordStatus.Insert;
                workLine.TitleCategory = list[ndx].titleLines[ii].TitleCategory;
                workLine.TitleId = list[ndx].titleLines[ii].TitleId;
                workLine.TitleLabelFlag = list[ndx].titleLines[ii].TitleLabelFlag;
                workLine.TitleLocation = list[ndx].titleLines[ii].TitleLocation;
                workLine.TitleOrder = list[ndx].titleLines[ii].TitleOrder;
                lines.AddFromRead(workLine);
            }
            return lines;
        }


        /// <summary>
        /// Builds a fresh GraphStruc from the current row, reading each graph column at the
        /// position given by GraphColumnPosition. Colours stored as integers are converted with
        /// ColorConvert.RBGToColor, the label is trimmed, and the product and start/end lists start
        /// empty for readGraphRows to fill.
        /// </summary>
        protected void fillWorkStruct(IPhdAdo ado)
        {
            workStruct = new GraphStruc();
            workStruct.GraphId = ado.GetInt32(GraphColumnPosition.posGraphId);
            workStruct.GraphOrder = ado.GetInt32(GraphColumnPosition.posGraphOrder);
            workStruct.CaseCaseId = ado.GetInt32(GraphColumnPosition.posCaseCaseId);
            workStruct.UserId = ado.GetInt32(GraphColumnPosition.posUserId);
            workStruct.GraphTemplateId = ado.GetInt32(GraphColumnPosition.posGraphTemplateId);
            workStruct.CorpScenarioId = ado.GetInt32(GraphColumnPosition.posCorpScenarioId);
            workStruct.Label = ado.GetString(GraphColumnPosition.posGraphLabel).Trim();
            workStruct.GraphStyle = ado.GetInt32(GraphColumnPosition.posGraphStyle);
            workStruct.TitleBlock = ado.GetByte(GraphColumnPosition.posTitleBlock);
            workStruct.BaseUnit = ado.GetByte(GraphColumnPosition.posBaseUnit);
            workStruct.GraphType = ado.GetInt32(GraphColumnPosition.posGraphType);
            workStruct.Legends = ado.GetInt16(GraphColumnPosition.posLegends);
            workStruct.NumLogCycles = ado.GetByte(GraphColumnPosition.posNumLogCycles);
            workStruct.ComPsize = ado.GetInt32(GraphColumnPosition.posComPSize);
            workStruct.ComVsize = ado.GetInt32(GraphColumnPosition.posComVSize);
            workStruct.PointSize = ado.GetByte(GraphColumnPosition.posPointSize);
            workStruct.BlockEdit = ado.GetBoolean(GraphColumnPosition.posBlockEdit);
            workStruct.RCXProd = ado.GetInt32(GraphColumnPosition.posRCXProd);
            workStruct.RCXMin = ado.GetDouble(GraphColumnPosition.posRCXMin);
            workStruct.RCXMax = ado.GetDouble(GraphColumnPosition.posRCXMax);
            workStruct.RTNumberYears = ado.GetInt32(GraphColumnPosition.posRTNumberYears);
            workStruct.RTStartYear = ado.GetInt32(GraphColumnPosition.posRTStartYear);
            workStruct.BackStartColor = ColorConvert.RBGToColor(ado.GetInt32(GraphColumnPosition.posBackStartColor));
            workStruct.BackEndColor = ColorConvert.RBGToColor(ado.GetInt32(GraphColumnPosition.posBackEndColor));
            workStruct.GraphStartColor = ColorConvert.RBGToColor(ado.GetInt32(GraphColumnPosition.posGraphStartColor));
            workStruct.GraphEndColor = ColorConvert.RBGToColor(ado.GetInt32(GraphColumnPosition.posGraphEndColor));
            workStruct.TitleQualifierIdOne = ado.GetInt32(GraphColumnPosition.posTitleQualifierIdOne);
            workStruct.TitleQualifierIdTwo = ado.GetInt32(GraphColumnPosition.posTitleQualifierIdTwo);
            workStruct.GridColor = ColorConvert.RBGToColor(ado.GetInt32(GraphColumnPosition.posGridColor));
            workStruct.BackBitMapId = ado.GetInt32(GraphColumnPosition.posBackBitMapId);
            workStruct.BackAlign = ado.GetInt32(GraphColumnPosition.posBackAlign);
            workStruct.GraphBitMapId = ado.GetInt32(GraphColumnPosition.posGraphBitMapId);
            workStruct.GraphAlign = ado.GetInt32(GraphColumnPosition.posGraphAlign);
            workStruct.ActiveGraphColor = ColorConvert.RBGToColor(ado.GetInt32(GraphColumnPosition.posActiveGraphColor));
            workStruct.IsIpPlot = ado.GetBoolean(GraphColumnPosition.posIsIpPlot);
            workStruct.RtAxisStyle = (RTXAxisStyleEnum)ado.GetInt32(GraphColumnPosition.posRtAxisStyle);
            workStruct.GraphOpacity = ado.GetDouble(GraphColumnPosition.posGraphOpacity);
            workStruct.BackOpacity = ado.GetDouble(GraphColumnPosition.posBackOpacity);
            workStruct.TemplateVersion = ado.GetGuid(GraphColumnPosition.posTemplateVersion);
            workStruct.XLogCycles = ado.GetInt32(GraphColumnPosition.posXLogCycles);
            workStruct.NumberDaysDaily = ado.GetInt32(GraphColumnPosition.posNumberDaysDaily);
            workStruct.NumberDaysTest = ado.GetInt32(GraphColumnPosition.posNumberDaysTest);
            workStruct.ShowIncrRecomp = ado.GetBoolean(GraphColumnPosition.posShowIncrRecomp);
            workStruct.SpecialtyGraphId = (SpecialtyGraphEnum)ado.GetInt32(GraphColumnPosition.posSpecialtyGraphId);
            // The six reference-line flags and their indicator source live in their own object,
            // which is created here before its fields are set.
            workStruct.ReflineCheckedState = new ReferenceLineCheckedState(); 
            workStruct.ReflineCheckedState.QuarterSlopeIsChecked = ado.GetBoolean(GraphColumnPosition.posQuarterSlopeIsChecked);
            workStruct.ReflineCheckedState.HalfSlopeIsChecked = ado.GetBoolean(GraphColumnPosition.posHalfSlopeIsChecked);
            workStruct.ReflineCheckedState.UnitSlopeIsChecked = ado.GetBoolean(GraphColumnPosition.posUnitSlopeIsChecked);
            workStruct.ReflineCheckedState.QuarterSlopeShadeIsChecked = ado.GetBoolean(GraphColumnPosition.posQuarterSlopeShadeIsChecked);
            workStruct.ReflineCheckedState.HalfSlopeShadeIsChecked = ado.GetBoolean(GraphColumnPosition.posHalfSlopeShadeIsChecked);
            workStruct.ReflineCheckedState.UnitSlopeShadeIsChecked = ado.GetBoolean(GraphColumnPosition.posUnitSlopeShadeIsChecked);
            workStruct.ReflineCheckedState.IndicatorSource = (ReferenceLineIndicatorEnum)ado.GetByte(GraphColumnPosition.posReflineIndicatorSource);
            workStruct.productList = new phdBaseListCl<GraphProductData>();
            workStruct.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
        }
    }
}
