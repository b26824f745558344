/*
 * Loads the default graph definitions from one stored procedure call, and writes graph-level
 * settings back as a table-valued parameter. Reading walks five result sets in a fixed order:
 * products, start/end rules, title lines, titles, then graphs. The first four are cached in
 * instance lists, and the matching entries are attached to each graph by id as the graph rows are
 * read. Column positions are looked up by name once per result set into ordinal fields and reused
 * for every row. Saving builds a DataTable whose column names mirror the graph result set and
 * sends it inside a transaction.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.GraphProducts;

#endregion

namespace PRIVARA.PhdSql.Tables.TableClasses
{
    /// <summary>
    /// Keeps all read state in instance fields. The Prime and ReadAll methods fill the ordinals and
    /// cached lists that the later Get methods and ReadAllGraphs depend on, so those calls only
    /// work in the order ReadDefaultGraphs makes them.
    /// </summary>
    public class DefaultGraphsClass
    {
        #region Columns

        /// <summary>
        /// Ordinals of the graph result set, which is the last one read. PrimeOrdinals sets them
        /// and ReadAllGraphs uses them for every row. Each holds the zero-based index of the named
        /// column in that result set.
        /// </summary>
        private int _graphIdPos;
        private int _graphTemplateIdPos;
        private int _graphOrderPos;
        private int _labelPos;
        private int _graphStylePos;
        private int _titleBlockPos;
        private int _baseUnitPos;
        private int _graphTypePos;
        private int _legendsPos;
        private int _numLogCyclesPos;
        private int _comPSizePos;
        private int _comVSizePos;
        private int _pointSizePos;
        private int _blockEditPos;
        private int _rCXProdPos;
        private int _rCXMinPos;
        private int _rCXMaxPos;
        private int _rtNumberYearsPos;
        private int _rtStartYearPos;
        private int _backStartColorPos;
        private int _backEndColorPos;
        private int _graphStartColorPos;
        private int _graphEndColorPos;
        private int _titleScenarioIdOnePos;
        private int _titleQualifierIdOnePos;
        private int _titleScenarioIdTwoPos;
        private int _titleQualifierIdTwoPos;
        private int _gridColorPos;
        private int _backBitMapIdPos;
        private int _backAlignPos;
        private int _graphBitMapIdPos;
        private int _graphAlignPos;
        private int _activeGraphColorPos;
        private int _isIPPlotPos;
        private int _rtAxisStylePos;
        private int _graphOpacityPos;
        private int _backOpacityPos;
        private int _templateVersionPos;
        private int _xLogCyclesPos;
        private int _specialtyGraphIdPos;
        private int _numberDaysDailyPos;
        private int _numberDaysTestPos;
        private int _showIncrRecompPos;
        private int _dailyVolumeIndexPos;
        private int _QuarterSlopeIsCheckedPos;
        private int _HalfSlopeIsCheckedPos;
        private int _UnitSlopeIsCheckedPos;
        private int _QuarterSlopeShadeIsCheckedPos;
        private int _HalfSlopeShadeIsCheckedPos;
        private int _UnitSlopeShadeIsCheckedPos;
        private int _IndicatorSourcePos;

        #region Product Ordinals

        //GraphProdList Columns
        private int _prodGraphIdPos;
        /// <summary>
        /// Ordinals for the first result set, the graph products, set by PrimeGraphProdOrdinals.
        /// They are kept apart from the graph ordinals because a column such as GraphId can sit at
        /// a different index in each result set.
        /// </summary>
        private int _prodGraphProdIdPos;
        private int _prodProductOrderPos;
        private int _prodGraphHistPos;
        private int _prodGraphForcastPos;
        private int _prodGraphEndLabelPos;
        private int _prodPlotMethodPos;
        private int _prodAutoScalePos;
        private int _prodYAttribPos;
        private int _prodMinYPos;
        private int _prodMaxYPos;
        private int _prodPlotDailyPos;
        private int _prodPlotCumPos;
        private int _prodStreamInterestPos;
        private int _prodNormalizeIdPos;
        private int _prodTitlePositionPos;
        private int _prodCorpStreamCatIdPos;
        private int _prodLabelPos;
        private int _prodStreamLabelPos;
        private int _prodTypePos;
        /// <summary>
        /// Every product row of every graph, in the order the procedure returned them.
        /// GetGraphProdsByGraphId cuts out each graph's share from this list.
        /// </summary>
        private List<GraphProductData> _prodList = new List<GraphProductData>();
        #endregion Product Ordinals

        #region GraphStartEnd Ordinals
        
        /// <summary>
        /// Ordinals for the second result set, the start/end rules, set by
        /// PrimeGraphStartEndOrdinals.
        /// </summary>
        private int _seGraphIdPos;
        private int _seGraphStartEndIdPos;
        private int _seGraphStartOrEndPos;
        private int _seGraphStartEndRulePos;
        private int _seGraphRuleOffsetPos;
        /// <summary>
        /// Start/end rules for all graphs. Each is wrapped together with its GraphId so it can be
        /// matched later; only the inner struct is handed to a graph.
        /// </summary>
        private List<GraphStartEndClass> _graphStartEndList = new List<GraphStartEndClass>();
       #endregion GraphStartEnd Ordinals

        #region GraphTitle Ordinals

        //GraphTitleData Columns
        private int _gtGraphTitleIdPos;
        /// <summary>
        /// Ordinals for the titles result set, which is the fourth one read. They are set by
        /// PrimeGraphTitleOrdinals.
        /// </summary>
        private int _gtGraphIdPos;
        private int _gtTitlesConfigPos;
        private int _gtTitleTypePos;
        private int _gtTitlesTopFreeTextPos;
        private int _gtTitlesBottomFreeTextPos;
        private int _gtFontFamilyPos;
        private int _gtFontSizePos;
        private int _gtFontColorPos;

        #region GraphTitleLinesOrdinals
        //GraphTileLines Columns
        private int _gtlGraphTitleLinesIdPos;
        /// <summary>
        /// Ordinals for the third result set, the title lines. These rows link to a title through
        /// GraphTitleId, not directly to a graph.
        /// </summary>
        private int _gtlGraphTitleIdPos;
        private int _gtlTitleLocPos;
        private int _gtlTitleOrderPos;
        private int _gtlTitleLabelFlagPos;
        private int _gtlCorpIdCodeIdPos;
        private int _gtlTitleIdPos;
        private int _gtlTitleCategoryPos;

        #endregion GraphTitleLinesOrdinals

        /// <summary>
        /// Title lines for all titles. This list must be filled before _graphTitles, because each
        /// title picks its lines from here while the title row is being read.
        /// </summary>
        private List<GraphTitleLinesStruc> _graphTitleLines = new List<GraphTitleLinesStruc>();
        /// <summary>
        /// Titles for all graphs, each already carrying its own lines, later matched to graphs by
        /// GraphId.
        /// </summary>
        private List<GraphTitleStruc> _graphTitles = new List<GraphTitleStruc>();
        #endregion GraphTitle Ordinals

        #endregion Columns

        #region Read Methods

        /// <summary>
        /// No setup is needed here; the ordinals and lists are filled during ReadDefaultGraphs.
        /// </summary>
        public DefaultGraphsClass()
        {

        }

        /// <summary>
        /// Reads all the default graphs and creates the Graph List.
        /// </summary>
        /// <returns>Returns the Default Graph List.</returns>
        public List<GraphStruc> ReadDefaultGraphs()
        {
            var ado = phdSqlDalCl.CreatePhdSqlDal(false, "");
            ado.CmdType = CommandType.StoredProcedure;
            // The procedure must return five result sets, in the same order as the ReadAll calls
            // below consume them.
            ado.CmdText = "PhdDefaults.phdGrp.readDefaultGraphs";
            var graphList = new List<GraphStruc>();

            try
            {
                // The order of the reads below is fixed. Title lines come before titles because
                // ReadAllGraphTitles looks up lines while reading. All four cached lists come
                // before the graphs because ReadAllGraphs attaches entries from them.
                ado.openConnection();
                // After ExecuteReader the reader sits on the first result set. That is why
                // ReadAllGraphProds, unlike the other ReadAll methods, does not call NextResultSet
                // first.
                ado.ExecuteReader();

                //Graph Products
                ReadAllGraphProds(ado);

                //Read the Graph Start End
                ReadAllGraphStartEnd(ado);

                //Read the Graph Title Lines
                ReadAllGraphTitleLines(ado);

                //Read the Graph Titles
                ReadAllGraphTitles(ado);

                // The graphs are read last, so products, start/end rules and titles are already
                // cached when each graph row attaches them. Moving this call earlier would read
                // the wrong result set, and the attached lists would be empty.
                graphList = ReadAllGraphs(ado);


            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the original exception as InnerException, so the
                // caller gets the exception and no partial graph list.
                throw new Exception("Read of the Default Graphs failed.", ex);
            }
            finally
            {
                // Runs on both success and failure, so the connection is closed either way.
                ado.closeConnection();
            }

            return graphList;
        }
        #endregion Read Methods

        #region Write Methods

        /// <summary>
        /// Saves all the Default Graphs
        /// </summary>
        /// <param name="graphs">The list of all Default Graphs</param>
        public void SaveDefaultGraphs(List<GraphStruc> graphs)
        {
            // Null or empty input returns at once, without opening a connection or touching the
            // database.
            if ((graphs == null) || (graphs.Count() <= 0))
                return;
            var ado = phdSqlDalCl.CreatePhdSqlDal(false, "");
            // Built outside the try block. An exception while filling the rows therefore reaches
            // the caller unwrapped, before any connection is opened.
            var dt = CreateDataTable(graphs);
            if(dt == null)
                return;

            try
            {
                ado.CmdText = "phdGrp.updateDefaultGraphs";
                ado.CmdType = CommandType.StoredProcedure;
                // The whole list goes to the procedure as one table-valued parameter, so every
                // graph is written by a single call.
                ado.AddTableParameter("@inDefaultGraphs", dt);
                ado.openConnection();


                //Set up the transaction to update everything
                ado.BeginTransaction();

                // Runs inside the transaction begun just above, after the connection has been
                // opened.
                ado.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // Marks the transaction as failed before rethrowing, so that EndTransaction, which
                // runs in finally, sees that the write threw.
                ado.TransactionError = true;
                throw new Exception("The write of the default graphs failed.", ex);
            }
            finally
            {
                // Ends the transaction before closing the connection. Both calls run whether or
                // not the write threw.
                ado.EndTransaction();
                ado.closeConnection();
            }
        }
        #endregion  Write Methods
        #region Read
        /// <summary>
        /// Reads all the Graph Products for all the graphs.  All the graph products are read 
        /// with this and then sorted out later by graph id.
        /// </summary>
        /// <param name="ado">Is the controller that is being used for this transaction.</param>
        private void ReadAllGraphProds(IPhdAdo ado)
        {
            // Called while the reader is still on the first result set, so no NextResultSet comes
            // before the ordinal lookup.
            PrimeGraphProdOrdinals(ado);
            // Each Read moves to the next row and returns false after the last one, which ends the
            // loop. An empty result set leaves _prodList unchanged.
            while (ado.Read())
            {
                var gp = new GraphProductData();
                gp.GraphId = ado.GetInt32(_prodGraphIdPos);
                gp.GraphProductId = ado.GetInt32(_prodGraphProdIdPos);
                gp.ProductOrder = ado.GetInt32(_prodProductOrderPos);
                gp.GraphHistory = ado.GetBoolean(_prodGraphHistPos);
                gp.GraphForcast = ado.GetBoolean(_prodGraphForcastPos);
                gp.GraphEndLabel = ado.GetBoolean(_prodGraphEndLabelPos);
                // PlotMethod is read as a 16-bit value and TitlePosition as a byte before the enum
                // cast. The other enums are read as Int32, so each getter must match the width the
                // result set delivers.
                gp.PlotMethod = (PlotMethodEnum) ado.GetInt16(_prodPlotMethodPos);
                gp.AutoScale = ado.GetInt32(_prodAutoScalePos);
                gp.YAttrib = ado.GetInt32(_prodYAttribPos);
                gp.MinY = ado.GetDouble(_prodMinYPos);
                gp.MaxY = ado.GetDouble(_prodMaxYPos);
                gp.PlotDaily = ado.GetBoolean(_prodPlotDailyPos);
                gp.PlotCum = ado.GetBoolean(_prodPlotCumPos);
                gp.StreamInterest = (Stream_InterestEnum) ado.GetInt32(_prodStreamInterestPos);
                gp.NormalizeId = ado.GetInt32(_prodNormalizeIdPos);
                gp.TitlePosition = (TitlePositionEnum) ado.GetByte(_prodTitlePositionPos);
                gp.CorpStreamCategoryId = ado.GetInt32(_prodCorpStreamCatIdPos);
                gp.ProdLabel = ado.GetString(_prodLabelPos);
                gp.StreamLabel = ado.GetString(_prodStreamLabelPos);
                gp.TypeOf = (Product_TypesEnum) ado.GetInt32(_prodTypePos);

                // Rows are appended in result-set order. GetGraphProdsByGraphId relies on all rows
                // of one graph lying next to each other in this list.
                _prodList.Add(gp);
            }
        }

        /// <summary>
        /// Reads the GraphStartEnd list.  All the GraphStartEnd classes are read here and put into a list, but not
        /// put with the correct GraphIds.  The Graphs will be retrieved later in the process.
        /// </summary>
        /// <param name="ado">The controller that is being used for this process</param>
        private void ReadAllGraphStartEnd(IPhdAdo ado)
        {
            // Moves the reader from the products to the start/end result set. Ordinals are fetched
            // only after this, because they belong to whichever result set is current.
            ado.NextResultSet();
            PrimeGraphStartEndOrdinals(ado);
            while (ado.Read())
            {
                // The wrapper carries GraphId for matching, while the inner struct built below
                // holds the rule itself.
                var gsec = new GraphStartEndClass();
                gsec.GraphId = ado.GetInt32(_seGraphIdPos);

                var gse = new GraphStartEndStruc();
                gse.GraphStartEndId = ado.GetInt32(_seGraphStartEndIdPos);
                gse.GraphStartOrEnd = (GraphStartOrEndEnum) ado.GetInt32(_seGraphStartOrEndPos);
                gse.GraphStartEndRule =(GraphStartEndRuleEnum) ado.GetInt32(_seGraphStartEndRulePos);
                gse.GraphRuleOffset = ado.GetDouble(_seGraphRuleOffsetPos);

                gsec.GraphStartEndStrucObj = gse;
                // Added in result-set order, so rules for one graph stay adjacent only if the
                // procedure returns them grouped by GraphId.
                _graphStartEndList.Add(gsec);
            }
        }
        /// <summary>
        /// Reads all the Graph Title Lines.  The list is created and then the graph titles are retrieved
        /// later.
        /// </summary>
        /// <param name="ado"></param>
        private void ReadAllGraphTitleLines(IPhdAdo ado)
        {
            // Advances to the third result set, the title lines, before priming its ordinals.
            ado.NextResultSet();
            PrimeGraphTitleLinesOrdinals(ado);
            while (ado.Read())
            {
                var ghTitleLines = new GraphTitleLinesStruc();
                ghTitleLines.GraphTitleLinesId = ado.GetInt32(_gtlGraphTitleLinesIdPos);
                // GraphTitleId is the key that GetTitleLinesById matches on when titles are read
                // next.
                ghTitleLines.GraphTitleId = ado.GetInt32(_gtlGraphTitleIdPos);
                // TitleLocation and TitleOrder are read as bytes, so those columns must deliver
                // one-byte values.
                ghTitleLines.TitleLocation = ado.GetByte(_gtlTitleLocPos);
                ghTitleLines.TitleOrder = ado.GetByte(_gtlTitleOrderPos);
                ghTitleLines.TitleLabelFlag = ado.GetBoolean(_gtlTitleLabelFlagPos);
                ghTitleLines.CorpIdCodeId = ado.GetInt32(_gtlCorpIdCodeIdPos);
                ghTitleLines.TitleId = ado.GetInt32(_gtlTitleIdPos);
                ghTitleLines.TitleCategory = ado.GetInt32(_gtlTitleCategoryPos);

                _graphTitleLines.Add(ghTitleLines);
            }
        }

        /// <summary>
        /// Reads all the graph titles.  Later the right titles will be assigned to each graph.
        /// 
        /// It gets the Graph Titles.
        /// </summary>
        /// <param name="ado">the controller</param>
        private void ReadAllGraphTitles(IPhdAdo ado)
        {
            // Advances to the fourth result set, the titles. The title lines are already cached by
            // this point.
            ado.NextResultSet();
            PrimeGraphTitleOrdinals(ado);
            while (ado.Read())
            {
                var gt = new GraphTitleStruc();
                gt.GraphId = ado.GetInt32(_gtGraphIdPos);
                gt.GraphTitleId = ado.GetInt32(_gtGraphTitleIdPos);
                gt.TitlesConfig = ado.GetInt32(_gtTitlesConfigPos);
                gt.TitleType = ado.GetByte(_gtTitleTypePos);
                gt.TitlesTopFreeText = ado.GetString(_gtTitlesTopFreeTextPos);
                gt.TitlesBottomFreeText = ado.GetString(_gtTitlesBottomFreeTextPos);
                gt.FontFamily = ado.GetString(_gtFontFamilyPos);
                gt.FonstSize = ado.GetDouble(_gtFontSizePos);
                // The font color is stored as an integer and turned into a color by ColorConvert.
                gt.FontColor = ColorConvert.RBGToColor(ado.GetInt32(_gtFontColorPos));
                // Lines are attached now, from the _graphTitleLines list filled by the previous
                // result set. A title with no lines gets an empty list.
                gt.titleLines = GetTitleLinesById(gt.GraphTitleId);

                _graphTitles.Add(gt);
            }
        }


        /// <summary>
        /// Reads all the Graphs
        /// </summary>
        /// <param name="ado"></param>
        /// <returns></returns>
        private phdBaseListCl<GraphStruc> ReadAllGraphs(IPhdAdo ado)
        {
            var grList = new phdBaseListCl<GraphStruc>();
            // Advances to the fifth and last result set, one row per graph.
            ado.NextResultSet();
            PrimeOrdinals(ado);
            while (ado.Read())
            {
                var graph = new GraphStruc();
                // Created before any field is read, because the reference-line flags further down
                // are written into this object, not onto the graph itself.
                graph.ReflineCheckedState = new ReferenceLineCheckedState();
                //Graph params
                graph.GraphId = ado.GetInt32(_graphIdPos);
                graph.GraphTemplateId = ado.GetInt32(_graphTemplateIdPos);
                graph.GraphOrder = ado.GetInt32(_graphOrderPos);
                graph.Label = ado.GetString(_labelPos);
                graph.GraphStyle = ado.GetInt32(_graphStylePos);
                graph.TitleBlock = ado.GetByte(_titleBlockPos);
                graph.BaseUnit = ado.GetByte(_baseUnitPos);
                graph.GraphType = ado.GetInt32(_graphTypePos);
                graph.Legends = ado.GetInt16(_legendsPos);
                graph.NumLogCycles = ado.GetByte(_numLogCyclesPos);
                graph.ComPsize = ado.GetInt32(_comPSizePos);
                graph.ComVsize = ado.GetInt32(_comVSizePos);
                graph.PointSize = ado.GetByte(_pointSizePos);
                graph.BlockEdit = ado.GetBoolean(_blockEditPos);
                graph.RCXProd = ado.GetInt32(_rCXProdPos);
                graph.RCXMin = ado.GetDouble(_rCXMinPos);
                graph.RCXMax = ado.GetDouble(_rCXMaxPos);
                graph.RTNumberYears = ado.GetInt32(_rtNumberYearsPos);
                graph.RTStartYear = ado.GetInt32(_rtStartYearPos);
                // The four background and graph colors, the grid color and the active graph color
                // are stored as integers and converted here. CreateDataTable turns them back with
                // ColorToRBG.
                graph.BackStartColor = ColorConvert.RBGToColor(ado.GetInt32(_backStartColorPos));
                graph.BackEndColor = ColorConvert.RBGToColor(ado.GetInt32(_backEndColorPos));
                graph.GraphStartColor = ColorConvert.RBGToColor(ado.GetInt32(_graphStartColorPos));
                graph.GraphEndColor = ColorConvert.RBGToColor(ado.GetInt32(_graphEndColorPos));
                graph.TitleScenarioIdOne = ado.GetInt32(_titleScenarioIdOnePos);
                graph.TitleQualifierIdOne = ado.GetInt32(_titleQualifierIdOnePos);
                graph.TitleScenarioIdTwo = ado.GetInt32(_titleScenarioIdTwoPos);
                graph.TitleQualifierIdTwo = ado.GetInt32(_titleQualifierIdTwoPos);
                graph.GridColor = ColorConvert.RBGToColor(ado.GetInt32(_gridColorPos));
                graph.BackBitMapId = ado.GetInt32(_backBitMapIdPos);
                graph.BackAlign = ado.GetInt32(_backAlignPos);
                graph.GraphBitMapId = ado.GetInt32(_graphBitMapIdPos);
                graph.GraphAlign = ado.GetInt32(_graphAlignPos);
                graph.ActiveGraphColor =
                    (ColorConvert.RBGToColor((ado.GetInt32(_activeGraphColorPos))));
                graph.IsIpPlot = ado.GetBoolean(_isIPPlotPos);
                graph.RtAxisStyle = (RTXAxisStyleEnum) ado.GetInt32(_rtAxisStylePos);
                graph.GraphOpacity = ado.GetDouble(_graphOpacityPos);
                graph.BackOpacity = ado.GetDouble(_backOpacityPos);
                // TemplateVersion is read as a Guid and written back as a Guid column when saving.
                graph.TemplateVersion = ado.GetGuid(_templateVersionPos);
                graph.XLogCycles = ado.GetInt32(_xLogCyclesPos);
                graph.SpecialtyGraphId = (SpecialtyGraphEnum) ado.GetInt32(_specialtyGraphIdPos);
                graph.NumberDaysDaily = ado.GetInt32(_numberDaysDailyPos);
                graph.NumberDaysTest = ado.GetInt32(_numberDaysTestPos);
                graph.ShowIncrRecomp = ado.GetBoolean(_showIncrRecompPos);
                // After this last scalar field, the product, start/end and title lists are
                // attached by GraphId from the cached lists. A graph with no related rows gets
                // empty lists, not null.
                graph.DailyVolumeIndex = ado.GetInt32(_dailyVolumeIndexPos);

                //Graph Products
                graph.productList = GetGraphProdsByGraphId(graph.GraphId);

                //Graph Start End
                graph.GraphStartEndList = GetGraphStartEndListByGraphId(graph.GraphId);

                //Graph Titles
                graph.graphTitles = GetGraphTitlesByGraphId(graph.GraphId);

                //Reference Line check states.
                graph.ReflineCheckedState.QuarterSlopeIsChecked = ado.GetBoolean(_QuarterSlopeIsCheckedPos);
                graph.ReflineCheckedState.HalfSlopeIsChecked = ado.GetBoolean(_HalfSlopeIsCheckedPos);
                graph.ReflineCheckedState.UnitSlopeIsChecked = ado.GetBoolean(_UnitSlopeIsCheckedPos);
                graph.ReflineCheckedState.QuarterSlopeShadeIsChecked = ado.GetBoolean(_QuarterSlopeShadeIsCheckedPos);
                graph.ReflineCheckedState.HalfSlopeShadeIsChecked = ado.GetBoolean(_HalfSlopeShadeIsCheckedPos);
                graph.ReflineCheckedState.UnitSlopeShadeIsChecked = ado.GetBoolean(_UnitSlopeShadeIsCheckedPos);
                // IndicatorSource is read as a byte and cast to ReferenceLineIndicatorEnum. The
                // save path writes it into a byte column.
                graph.ReflineCheckedState.IndicatorSource = (ReferenceLineIndicatorEnum)ado.GetByte(_IndicatorSourcePos);

                // Graphs keep result-set order; nothing here sorts them by GraphOrder.
                grList.Add(graph);

            }

            // An empty graph result set yields an empty list, not null.
            return grList;
                
        }

        #region Get From Global Lists

        /// <summary>
        /// Gets all the graph products by graph id from the global list.  The global graph
        /// prod list is in sorted order so it will be cheap to read the data out.
        /// </summary>
        /// <param name="graphId"></param>
        /// <returns></returns>
        private phdBaseListCl<GraphProductData> GetGraphProdsByGraphId(int graphId)
        {
            // Collects the first run of rows with the requested GraphId and stops at the first
            // non-matching row after that run. For example, with cached GraphIds [2,2,4,4,4,9], a
            // call with 4 skips both 2s, adds three rows and breaks at 9. A later stray 4 would be
            // missed, so rows of one graph must be adjacent; grouping is enough and full sorting
            // is not needed.
            var prodsList = new phdBaseListCl<GraphProductData>();
            var stateFound = false;
            foreach (var gp in _prodList)
            {
                if (gp.GraphId == graphId)
                {
                    // stateFound marks that the run has started. Non-matching rows before the run
                    // are skipped, and the first non-matching row after it ends the search.
                    stateFound = true;
                    prodsList.Add(gp);
                }
                else if (stateFound)
                    break; //Important: found all products for this graph.

            }
            // An id with no rows scans the whole list and returns an empty list.
            return prodsList;
        }

        /// <summary>
        /// Gets the correct GraphStartEnd list for the graph id.  The From the global list.
        /// </summary>
        /// <param name="graphId"></param>
        /// <returns></returns>
        private phdBaseListCl<GraphStartEndStruc> GetGraphStartEndListByGraphId(int graphId)
        {
            // Uses the same early-stop scan over the wrapped start/end rules. Only the inner
            // structs are returned, so the result no longer carries GraphId.
            var gseList = new phdBaseListCl<GraphStartEndStruc>();
            var stateFound = false;
            foreach (var gse in _graphStartEndList)
            {

                if (gse.GraphId == graphId)
                {
                    stateFound = true;
                    gseList.Add(gse.GraphStartEndStrucObj);
                }
                else if (stateFound)
                    break; //We have all that we need for a particular graph.

            }
            return gseList;
        }

        /// <summary>
        /// Gets the graph titles for the particular graph Id, from the global list
        /// </summary>
        /// <param name="graphId"></param>
        /// <returns></returns>
        private phdBaseListCl<GraphTitleStruc> GetGraphTitlesByGraphId(int graphId)
        {
            // Uses the same early-stop scan over the cached titles, keyed by GraphId. It needs the
            // titles of one graph to be adjacent in the result set.
            var gsList = new phdBaseListCl<GraphTitleStruc>();
            var stateFound = false;
            foreach (var gh in _graphTitles)
            {
                if (gh.GraphId == graphId)
                {
                    stateFound = true;
                    gsList.Add(gh);
                }
                else if (stateFound)
                    break;
            }
            return gsList;
        }

        /// <summary>
        /// Gets the title lines by the title id from the graph title lines
        /// </summary>
        /// <param name="titleId"></param>
        /// <returns></returns>
        private phdBaseListCl<GraphTitleLinesStruc> GetTitleLinesById(int titleId)
        {
            // Uses the same early-stop scan, keyed by GraphTitleId, and is called once per title
            // row while titles are read. The lines of one title must therefore be adjacent in
            // their result set.
            var gsList = new phdBaseListCl<GraphTitleLinesStruc>();
            var stateFound = false;
            foreach (var gh in _graphTitleLines)
            {
                if (gh.GraphTitleId == titleId)
                {
                    stateFound = true;
                    gsList.Add(gh);
                }
                else if (stateFound)
                    break;
            }
            return gsList;
        }
        #endregion


        #region Ordinals
        /// <summary>
        /// Primes up the ordinals for the all the data
        /// </summary>
        /// <param name="ado"></param>
        private void PrimeOrdinals(IPhdAdo ado)
        {
            // Each column is looked up by name once; the row loop then reads by index. This must
            // run after the NextResultSet that reaches the graph result set. These names match the
            // DataTable columns built for saving.
            _graphIdPos = ado.GetOrdinal("GraphId");
            _graphTemplateIdPos = ado.GetOrdinal("GraphTemplateId");
            _graphOrderPos = ado.GetOrdinal("GraphOrder");
            _labelPos = ado.GetOrdinal("Label");
            _graphStylePos = ado.GetOrdinal("GraphStyle");
            _titleBlockPos = ado.GetOrdinal("TitleBlock");
            _baseUnitPos = ado.GetOrdinal("BaseUnit");
            _graphTypePos = ado.GetOrdinal("GraphType");
            _legendsPos = ado.GetOrdinal("Legends");
            _numLogCyclesPos = ado.GetOrdinal("NumLogCycles");
            _comPSizePos = ado.GetOrdinal("ComPsize");
            _comVSizePos = ado.GetOrdinal("ComVsize");
            _pointSizePos = ado.GetOrdinal("PointSize");
            _blockEditPos = ado.GetOrdinal("BlockEdit");
            _rCXProdPos = ado.GetOrdinal("RCXProd");
            _rCXMinPos = ado.GetOrdinal("RCXMin");
            _rCXMaxPos = ado.GetOrdinal("RCXMax");
            _rtNumberYearsPos = ado.GetOrdinal("RTNumberYears");
            _rtStartYearPos = ado.GetOrdinal("RTStartYear");
            _backStartColorPos = ado.GetOrdinal("BackStartColor");
            _backEndColorPos = ado.GetOrdinal("BackEndColor");
            _graphStartColorPos = ado.GetOrdinal("GraphStartColor");
            _graphEndColorPos = ado.GetOrdinal("GraphEndColor");
            _titleScenarioIdOnePos = ado.GetOrdinal("TitleScenarioIdOne");
            _titleQualifierIdOnePos = ado.GetOrdinal("TitleQualifierIdOne");
            _titleScenarioIdTwoPos = ado.GetOrdinal("TitleScenarioIdTwo");
            _titleQualifierIdTwoPos = ado.GetOrdinal("TitleQualifierIdTwo");
            _gridColorPos = ado.GetOrdinal("GridColor");
            _backBitMapIdPos = ado.GetOrdinal("BackBitMapId");
            _backAlignPos = ado.GetOrdinal("BackAlign");
            _graphBitMapIdPos = ado.GetOrdinal("GraphBitMapId");
            _graphAlignPos = ado.GetOrdinal("GraphAlign");
            _activeGraphColorPos = ado.GetOrdinal("ActiveGraphColor");
            _isIPPlotPos = ado.GetOrdinal("IsIpPlot");
            _rtAxisStylePos = ado.GetOrdinal("RtAxisStyle");
            _graphOpacityPos = ado.GetOrdinal("GraphOpacity");
            _backOpacityPos = ado.GetOrdinal("BackOpacity");
            _templateVersionPos = ado.GetOrdinal("TemplateVersion");
            _xLogCyclesPos = ado.GetOrdinal("XLogCycles");
            _specialtyGraphIdPos = ado.GetOrdinal("SpecialtyGraphId");
            _numberDaysDailyPos = ado.GetOrdinal("NumberDaysDaily");
            _numberDaysTestPos = ado.GetOrdinal("NumberDaysTest");
            _showIncrRecompPos = ado.GetOrdinal("ShowIncrRecomp");
            _dailyVolumeIndexPos = ado.GetOrdinal("DailyVolumeIndex");
            _QuarterSlopeIsCheckedPos = ado.GetOrdinal("QuarterSlopeIsChecked");
            _HalfSlopeIsCheckedPos = ado.GetOrdinal("HalfSlopeIsChecked");
            _UnitSlopeIsCheckedPos = ado.GetOrdinal("UnitSlopeIsChecked");
            _QuarterSlopeShadeIsCheckedPos = ado.GetOrdinal("QuarterSlopeShadeIsChecked");
            _HalfSlopeShadeIsCheckedPos = ado.GetOrdinal("HalfSlopeShadeIsChecked");
            _UnitSlopeShadeIsCheckedPos = ado.GetOrdinal("UnitSlopeShadeIsChecked");
            _IndicatorSourcePos = ado.GetOrdinal("IndicatorSource");
        }

        /// <summary>
        /// Primes up all the ordinals for the GraphProdList
        /// </summary>
        /// <param name="ado"></param>
        private void PrimeGraphProdOrdinals(IPhdAdo ado)
        {
            //GraphProdData Columns
            _prodGraphIdPos = ado.GetOrdinal("GraphId");
            _prodGraphProdIdPos = ado.GetOrdinal("GraphProductId");
            _prodProductOrderPos = ado.GetOrdinal("ProductOrder");
            _prodGraphHistPos = ado.GetOrdinal("GraphHistory");
            _prodGraphForcastPos = ado.GetOrdinal("GraphForcast");
            _prodGraphEndLabelPos = ado.GetOrdinal("GraphEndLabel");
            _prodPlotMethodPos = ado.GetOrdinal("PlotMethod");
            _prodAutoScalePos = ado.GetOrdinal("AutoScale");
            _prodYAttribPos = ado.GetOrdinal("YAttrib");
            _prodMinYPos = ado.GetOrdinal("MinY");
            _prodMaxYPos = ado.GetOrdinal("MaxY");
            _prodPlotDailyPos = ado.GetOrdinal("PlotDaily");
            _prodPlotCumPos = ado.GetOrdinal("PlotCum");
            _prodStreamInterestPos = ado.GetOrdinal("StreamInterest");
            _prodNormalizeIdPos = ado.GetOrdinal("NormalizeId");
            _prodTitlePositionPos = ado.GetOrdinal("TitlePosition");
            _prodCorpStreamCatIdPos = ado.GetOrdinal("CorpStreamCategoryId");
            _prodLabelPos = ado.GetOrdinal("ProdLabel");
            _prodStreamLabelPos = ado.GetOrdinal("StreamLabel");
            _prodTypePos = ado.GetOrdinal("ProdType");
        }
        /// <summary>
        /// Primes up the ordinals for the Graph Start End
        /// </summary>
        /// <param name="ado"></param>
        private void PrimeGraphStartEndOrdinals(IPhdAdo ado)
        {
            // These names resolve against the start/end result set. GraphId is looked up again
            // here because its index may differ from the other sets.
            _seGraphIdPos = ado.GetOrdinal("GraphId");
            _seGraphStartEndIdPos = ado.GetOrdinal("GraphStartEndId");
            _seGraphStartOrEndPos = ado.GetOrdinal("GraphStartOrEnd");
            _seGraphStartEndRulePos = ado.GetOrdinal("GraphStartEndRule");
            _seGraphRuleOffsetPos = ado.GetOrdinal("GraphRuleOffset");
        }

       
        /// <summary>
        /// Primes up the ordinals for the graph titles.
        /// </summary>
        /// <param name="ado"></param>
        private void PrimeGraphTitleOrdinals(IPhdAdo ado)
        {
            // Resolved against the titles result set, after ReadAllGraphTitles has moved to it.
            _gtGraphIdPos = ado.GetOrdinal("GraphId");
            _gtGraphTitleIdPos = ado.GetOrdinal("GraphTitleId");
            _gtTitlesConfigPos = ado.GetOrdinal("TitlesConfig");
            _gtTitleTypePos = ado.GetOrdinal("TitleType");
            _gtTitlesTopFreeTextPos = ado.GetOrdinal("TitlesTopFreeText");
            _gtTitlesBottomFreeTextPos = ado.GetOrdinal("TitlesBottomFreeText");
            _gtFontFamilyPos = ado.GetOrdinal("FontFamily");
            _gtFontSizePos = ado.GetOrdinal("FonstSize");
            _gtFontColorPos = ado.GetOrdinal("FontColor");
        }

        /// <summary>
        /// Primes up the graph title lines ordinals
        /// </summary>
        /// <param name="ado"></param>
        private void PrimeGraphTitleLinesOrdinals(IPhdAdo ado)
        {
            // Called after NextResultSet has moved the reader to the title lines. GraphTitleId is
            // resolved here for this set only.
            _gtlGraphTitleLinesIdPos = ado.GetOrdinal("GraphTitleLinesId");
            _gtlGraphTitleIdPos = ado.GetOrdinal("GraphTitleId");
            _gtlTitleLocPos = ado.GetOrdinal("TitleLocation");
            _gtlTitleOrderPos = ado.GetOrdinal("TitleOrder");
            _gtlTitleLabelFlagPos = ado.GetOrdinal("TitleLabelFlag");
            _gtlCorpIdCodeIdPos = ado.GetOrdinal("CorpIdCodeId");
            _gtlTitleIdPos = ado.GetOrdinal("TitleId");
            _gtlTitleCategoryPos = ado.GetOrdinal("TitleCategory");
        }
        #endregion Ordinals

        #endregion Read

        #region Write
        /// <summary>
        /// Creates the DataTable for the Default Graos that then can be passed to the
        /// database.
        /// </summary>
        /// <param name="graphs">The list of all Default Graphs</param>
        /// <returns>The table holding one row per default graph.</returns>
        private DataTable CreateDataTable(List<GraphStruc> graphs)
        {
            // Columns are added in a fixed order and each row is filled by position, so row index
            // n refers to the nth column added. There are 51 columns, indexes 0 to 50. Adding,
            // removing or reordering a column means shifting every later index below. Only
            // graph-level fields are written; products, start/end rules and titles are not part of
            // this table.
            var table = new DataTable();
            table.Columns.Add("GraphId", typeof (int));
            table.Columns.Add("GraphTemplateId", typeof (int));
            table.Columns.Add("GraphOrder", typeof (int));
            table.Columns.Add("Label", typeof (string));
            table.Columns.Add("GraphStyle", typeof (int));
            table.Columns.Add("TitleBlock", typeof (byte));
            table.Columns.Add("BaseUnit", typeof (byte));
            table.Columns.Add("GraphType", typeof (int));
            table.Columns.Add("Legends", typeof(Int16));
            table.Columns.Add("NumLogCycles", typeof (byte));
            table.Columns.Add("ComPsize", typeof (int));
            table.Columns.Add("ComVsize", typeof (int));
            table.Columns.Add("PointSize", typeof (byte));
            table.Columns.Add("BlockEdit", typeof (bool));
            table.Columns.Add("RCXProd", typeof (int));
            table.Columns.Add("RCXMin", typeof (double));
            table.Columns.Add("RCXMax", typeof (double));
            table.Columns.Add("RTNumberYears", typeof (int));
            table.Columns.Add("RTStartYear", typeof (int));
            table.Columns.Add("BackStartColor", typeof (int));
            table.Columns.Add("BackEndColor", typeof (int));
            table.Columns.Add("GraphStartColor", typeof (int));
            table.Columns.Add("GraphEndColor", typeof (int));
            table.Columns.Add("TitleScenarioIdOne", typeof (int));
            table.Columns.Add("TitleQualifierIdOne", typeof (int));
            table.Columns.Add("TitleScenarioIdTwo", typeof (int));
            table.Columns.Add("TitleQualifierIdTwo", typeof (int));
            table.Columns.Add("GridColor", typeof (int));
            table.Columns.Add("BackBitMapId", typeof (int));
            table.Columns.Add("BackAlign", typeof (int));
            table.Columns.Add("GraphBitMapId", typeof (int));
            table.Columns.Add("GraphAlign", typeof (int));
            table.Columns.Add("ActiveGraphColor", typeof (int));
            table.Columns.Add("IsIpPlot", typeof (bool));
            table.Columns.Add("RtAxisStyle", typeof (int));
            table.Columns.Add("GraphOpacity", typeof (double));
            table.Columns.Add("BackOpacity", typeof (double));
            table.Columns.Add("TemplateVersion", typeof (Guid));
            table.Columns.Add("XLogCycles", typeof (int));
            table.Columns.Add("SpecialtyGraphId", typeof (int));
            table.Columns.Add("NumberDaysDaily", typeof (int));
            table.Columns.Add("NumberDaysTest", typeof (int));
            table.Columns.Add("ShowIncrRecomp", typeof (bool));
            table.Columns.Add("DailyVolumeIndex", typeof (int));

            table.Columns.Add("QuarterSlopeIsChecked", typeof(bool));
            table.Columns.Add("HalfSlopeIsChecked", typeof(bool));
            table.Columns.Add("UnitSlopeIsChecked", typeof(bool));
            table.Columns.Add("QuarterSlopeShadeIsChecked", typeof(bool));
            table.Columns.Add("HalfSlopeShadeIsChecked", typeof(bool));
            table.Columns.Add("UnitSlopeShadeIsChecked", typeof(bool));
            table.Columns.Add("IndicatorSource", typeof(byte));

            // One row per graph, in list order. A null graph in the list would throw on its first
            // property access.
            graphs.ForEach(g =>
            {
                var r = table.NewRow();
                r[0] = g.GraphId;
                r[1] = g.GraphTemplateId;
                r[2] = g.GraphOrder;
                r[3] = g.Label;
                r[4] = g.GraphStyle;
                r[5] = g.TitleBlock;
                r[6] = g.BaseUnit;
                r[7] = g.GraphType;
                r[8] = g.Legends;
                r[9] = g.NumLogCycles;
                r[10] = g.ComPsize;
                r[11] = g.ComVsize;
                r[12] = g.PointSize;
                r[13] = g.BlockEdit;
                r[14] = g.RCXProd;
                r[15] = g.RCXMin;
                r[16] = g.RCXMax;
                r[17] = g.RTNumberYears;
                r[18] = g.RTStartYear;
                // Colors go back to integers with ColorToRBG, the reverse of the RBGToColor
                // conversion used when reading.
                r[19] = ColorConvert.ColorToRBG(g.BackStartColor);
                r[20] = ColorConvert.ColorToRBG(g.BackEndColor);
                r[21] = ColorConvert.ColorToRBG(g.GraphStartColor);
                r[22] = ColorConvert.ColorToRBG(g.GraphEndColor);
                r[23] = g.TitleScenarioIdOne;
                r[24] = g.TitleQualifierIdOne;
                r[25] = g.TitleScenarioIdTwo;
                r[26] = g.TitleQualifierIdTwo;
                r[27] = ColorConvert.ColorToRBG(g.GridColor);
                r[28] = g.BackBitMapId;
                r[29] = g.BackAlign;
                r[30] = g.GraphBitMapId;
                r[31] = g.GraphAlign;
                r[32] = ColorConvert.ColorToRBG(g.ActiveGraphColor);
                r[33] = g.IsIpPlot;
                // Enum properties are cast to int so they fit the int columns declared above. The
                // same applies to SpecialtyGraphId at index 39.
                r[34] = (int) g.RtAxisStyle;
                r[35] = g.GraphOpacity;
                r[36] = g.BackOpacity;
                r[37] = g.TemplateVersion;
                r[38] = g.XLogCycles;
                r[39] = (int) g.SpecialtyGraphId;
                r[40] = g.NumberDaysDaily;
                r[41] = g.NumberDaysTest;
                r[42] = g.ShowIncrRecomp;
                r[43] = g.DailyVolumeIndex;

                // ReflineCheckedState is dereferenced for every graph. Graphs produced by
                // ReadAllGraphs always have it, because that method creates it for each row.
                r[44] = g.ReflineCheckedState.QuarterSlopeIsChecked;
                r[45] = g.ReflineCheckedState.HalfSlopeIsChecked;
                r[46] = g.ReflineCheckedState.UnitSlopeIsChecked;
                r[47] = g.ReflineCheckedState.QuarterSlopeShadeIsChecked;
                r[48] = g.ReflineCheckedState.HalfSlopeShadeIsChecked;
                r[49] = g.ReflineCheckedState.UnitSlopeShadeIsChecked;
                // Index 50 is the last column, IndicatorSource, which is declared as a byte
                // column.
                r[50] = g.ReflineCheckedState.IndicatorSource;

                table.Rows.Add(r);
            });

            // The table is returned with all rows added; SaveDefaultGraphs passes it as the
            // @inDefaultGraphs parameter.
            return table;

        }
        #endregion Write
    }
}
