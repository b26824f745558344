/*
 * Holds the top and bottom title settings for one graph: six slots per side, each with a title ID,
 * category, label flag, corp ID code and title-line record ID, plus free text, font and layout
 * settings. LoadTitlesForGraph reads the graph's stored titles through the GraphViewModel passed
 * to the constructor and fills these public arrays by slot. When nothing is stored,
 * SetDefaultValues fills a fixed default layout instead. Callers read the public fields directly
 * after loading, so the arrays must stay six long for the slot indexing to hold.
 */
using System;
using System.Linq;
using System.Windows.Media;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// An instance of this class holds titles information for a specific graph.
    /// Titles information for a specific graph is loaded from the database.
    /// </summary>
    public class GraphLevelTitlesDataCls
    {
        /// <summary>
        /// Source of the stored titles; LoadTitlesForGraph reads them through its GraphData.
        /// </summary>
        private GraphViewModel _graph;

        // This flag stores the record status read from the Database for the present object.
        public PRIVARA.Common.RecordStatus RecordStatusFlag;

        /// <summary>
        /// Set from the stored value when loading, or Regular for defaults or if the conversion
        /// throws.
        /// </summary>
        public TitlesConfigEnum TitlesConfig;
        /// <summary>
        /// Per-slot corp ID codes, indexed by the same title order as TitlesTop and TitlesBottom.
        /// </summary>
        public int[] TitlesTopCorpIdCodes = new int[6];
        public int[] TitlesBottomCorpIdCodes = new int[6];

        // The IDs of the titles to display on the top of the graph.
        public int[] TitlesTop = new int[6];
        public TitlesCategoryEnum[] TitlesTopCategory = new TitlesCategoryEnum[6];
        /// <summary>
        /// Per-slot flag copied from each title line's TitleLabelFlag; the defaults set it for some
        /// slots only.
        /// </summary>
        public bool[] TitlesTopLabelFlag = new bool[6];
        // The IDs of the titles to display on the bottom of the graph.
        public int[] TitlesBottom = new int[6];
        public TitlesCategoryEnum[] TitlesBottomCategory = new TitlesCategoryEnum[6];
        public bool[] TitlesBottomLabelFlag = new bool[6];

        /// <summary>
        /// Extra text for each side, taken as loaded and reset to empty by the defaults.
        /// </summary>
        public string TitlesTopFreeText = string.Empty;
        public string TitlesBottomFreeText = string.Empty;

        /// <summary>
        /// Starting font values; loading replaces all three with stored ones.
        /// </summary>
        public Color fontColor = Colors.Black;
        public double fontSize = 12;
        public FontFamily fontFamily = new FontFamily("Arial");

        public int projectId;
        public int graphTitleId;

        /// <summary>
        /// Database IDs of the title-line records behind each slot; a slot with no stored line
        /// keeps 0 after clearing.
        /// </summary>
        public int[] TopGraphTitleLinesId = new int[6];
        public int[] BottomGraphTitleLinesId = new int[6];

        public GraphLevelTitlesDataCls(GraphViewModel graph)
        {
            _graph = graph;
        }

        /// <summary>
        /// Replaces every title field with the stored values, or with the defaults when the graph
        /// has no stored titles.
        /// </summary>
        public void LoadTitlesForGraph()
        {
            // Null means no titles are stored for this graph.
            GraphTitleStruc? titles = _graph.GraphData.GetGraphTitles();

            if (titles == null)
            {
                SetDefaultValues();
                return;
            }
            
            var graphTitleLines = titles.Value.titleLines; 
            fontColor = titles.Value.FontColor;
            // The stored size goes through GraphUtil.PointSizeToWPF before it is kept in fontSize.
            fontSize = GraphUtil.PointSizeToWPF(titles.Value.FonstSize);
            fontFamily =new FontFamily( titles.Value.FontFamily);

            try
            {
                TitlesConfig = (TitlesConfigEnum)titles.Value.TitlesConfig;
            }
            catch
            {
                TitlesConfig = TitlesConfigEnum.Regular;
            } 
            
            TitlesTopFreeText = titles.Value.TitlesTopFreeText;
            TitlesBottomFreeText = titles.Value.TitlesBottomFreeText;

            graphTitleId = titles.Value.GraphTitleId;
            RecordStatusFlag = titles.Value.Status;

            // Every slot array is cleared first, so a slot with no stored line ends as 0 or false
            // instead of keeping values from an earlier load.
            Array.Clear(TitlesTopCategory, 0, 6);
            Array.Clear(TitlesTopCorpIdCodes, 0, 6);
            Array.Clear(TitlesTop, 0, 6);
            Array.Clear(TitlesTopLabelFlag, 0, 6);

            Array.Clear(TitlesBottomCategory, 0, 6);
            Array.Clear(TitlesBottomCorpIdCodes, 0, 6);
            Array.Clear(TitlesBottom, 0, 6);
            Array.Clear(TitlesBottomLabelFlag, 0, 6);

            Array.Clear(TopGraphTitleLinesId, 0, 6);
            Array.Clear(BottomGraphTitleLinesId, 0, 6);

            // Each line is placed by its TitleOrder, and only orders 0 to 5 are used. For example,
            // a TopTitles line with order 2 fills index 2 of the four top arrays, while lines with
            // order -1 or 6 are ignored. If two lines share a side and an order, the later one
            // wins.
            for (int i = 0; i < graphTitleLines.Count; i++)
            {
                if (graphTitleLines[i].TitleOrder >= 0)
                {
                    if (graphTitleLines[i].TitleOrder < 6)
                    {
                        // A location other than TopTitles is treated as bottom.
                        if (graphTitleLines[i].TitleLocation == (byte)TitlesLocationEnum.TopTitles)
                        {
                            TopGraphTitleLinesId[graphTitleLines[i].TitleOrder] = graphTitleLines[i].GraphTitleLinesId;
                            TitlesTop[graphTitleLines[i].TitleOrder] = graphTitleLines[i].TitleId;
                            TitlesTopLabelFlag[graphTitleLines[i].TitleOrder] = graphTitleLines[i].TitleLabelFlag;
                            TitlesTopCorpIdCodes[graphTitleLines[i].TitleOrder] = graphTitleLines[i].CorpIdCodeId;

                            // A category that fails to convert falls back to Regular for that slot
                            // only.
                            try
                            {
                                TitlesTopCategory[graphTitleLines[i].TitleOrder] = (TitlesCategoryEnum)graphTitleLines[i].TitleCategory;
                            }
                            catch
                            {
                                TitlesTopCategory[graphTitleLines[i].TitleOrder] = TitlesCategoryEnum.Regular;
                            }

                        }
                        else
                        {
                            BottomGraphTitleLinesId[graphTitleLines[i].TitleOrder] = graphTitleLines[i].GraphTitleLinesId;
                            TitlesBottom[graphTitleLines[i].TitleOrder] = graphTitleLines[i].TitleId;
                            TitlesBottomLabelFlag[graphTitleLines[i].TitleOrder] = graphTitleLines[i].TitleLabelFlag;
                            TitlesBottomCorpIdCodes[graphTitleLines[i].TitleOrder] = graphTitleLines[i].CorpIdCodeId;

                            try
                            {
                                TitlesBottomCategory[graphTitleLines[i].TitleOrder] = (TitlesCategoryEnum)graphTitleLines[i].TitleCategory;
                            }
                            catch
                            {
                                TitlesBottomCategory[graphTitleLines[i].TitleOrder] = TitlesCategoryEnum.Regular;
                            }                           
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the fixed layout used when no titles are stored, with all six slots on each side
        /// set.
        /// </summary>
        private void SetDefaultValues()                             
        {
            fontColor = Colors.Black;
            fontSize = 12;
            fontFamily = new FontFamily("Arial");

            Array.Clear(TitlesTopCategory, 0, 6);
            Array.Clear(TitlesBottomCategory, 0, 6);
            Array.Clear(TitlesTopCorpIdCodes, 0, 6);
            Array.Clear(TitlesBottomCorpIdCodes, 0, 6);
            
            Array.Clear(TopGraphTitleLinesId, 0, 6);
            Array.Clear(BottomGraphTitleLinesId, 0, 6);

            // Zeroing the IDs marks these settings as not yet saved.
            this.projectId = 0;
            this.graphTitleId = 0;

            TitlesConfig = TitlesConfigEnum.Regular;

            TitlesTopFreeText = string.Empty;
            TitlesBottomFreeText = string.Empty;

            // The default top titles, in slot order, paired with the label flags set below.
            TitlesTop[0] = (int)GraphTitleCodeEnum.CaseName;
            TitlesTop[1] = (int)GraphTitleCodeEnum.FieldName;
            TitlesTop[2] = (int)GraphTitleCodeEnum.OperatorName;
            TitlesTop[3] = (int)GraphTitleCodeEnum.CountyState;
            TitlesTop[4] = (int)GraphTitleCodeEnum.CaseMajorPhaseProductName;
            TitlesTop[5] = (int)GraphTitleCodeEnum.DiscValue;

            TitlesTopLabelFlag[0] = false;
            TitlesTopLabelFlag[1] = true;
            TitlesTopLabelFlag[2] = true;
            TitlesTopLabelFlag[3] = false;
            TitlesTopLabelFlag[4] = true;
            TitlesTopLabelFlag[5] = false;

            TitlesBottom[0] = 7;
            TitlesBottom[1] = 8;
            TitlesBottom[2] = 23;
            TitlesBottom[3] = 24;
            TitlesBottom[4] = 13;
            TitlesBottom[5] = 14;

            TitlesBottomLabelFlag[0] = true;
            TitlesBottomLabelFlag[1] = true;
            TitlesBottomLabelFlag[2] = true;
            TitlesBottomLabelFlag[3] = true;
            TitlesBottomLabelFlag[4] = true;
            TitlesBottomLabelFlag[5] = true;

            // Array.Clear left each category at the enum's zero value, so every slot is set to
            // Regular explicitly.
            for (int i = 0; i < 6; i++)
            {
                TitlesTopCategory[i] = TitlesCategoryEnum.Regular;
                TitlesBottomCategory[i] = TitlesCategoryEnum.Regular;
            }
        }

    }
}
