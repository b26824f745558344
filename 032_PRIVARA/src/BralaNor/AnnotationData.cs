/*
 * Holds one graph annotation's text, position, optional product link and styling, and converts it
 * to and from a GraphCommentStruc database record. The record constructor resets everything to
 * defaults, copies ids, size and date, then either parses the newer settings format (marked by
 * ScenarioId or by the delimiter in the comment) or maps the legacy table-style, opacity and align
 * codes onto theme, colors and pointer. GetDalData writes the newer format: pointer and
 * drop-shadow values packed as four bytes into AlignCode, and a semicolon key/value list appended
 * after the delimiter in the comment text. The remaining methods move X between chart fractions,
 * axis data values, dates, cumulative volumes and 0-100 percentages, depending on whether the
 * graph is rate-time or rate-cum. ValidateProductDate records DateMinimum and DateMaximum as a
 * side effect, and UpdateXPositionOnDateChange then clamps dates to that range.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Graphics;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;

namespace BralaNor
{
    // Prototype to support graph annotations
    // Placed this into a separate set of classed to isolate this across Settings/GraphViewModel/GraphManager
    public class AnnotationData
    {
        /// <summary>
        /// Allowed ranges for user-editable values. Within this class only the three drop-shadow
        /// ranges are enforced, and only when CopyNewThemeDataFromDalStruc decodes saved values.
        /// </summary>
        public const int FontSizeMin = 9;
        public const int FontSizeMax = 36;
        public const int PaddingMin = 0;
        public const int PaddingMax = 24;
        public const int DropShadowOpacityMin = 1;
        public const int DropShadowOpacityMax = 100;
        public const int DropShadowBlurRadiusMin = 0;
        public const int DropShadowBlurRadiusMax = 100;
        public const int DropShadowDepthMin = 0;
        public const int DropShadowDepthMax = 25;

        /// <summary>
        /// GetDalData writes this into ScenarioId, and IsFlexChartComment checks it to tell
        /// newer-format records from legacy ones. The delimiter below also splits the note text
        /// from its settings list and serves as a second marker.
        /// </summary>
        private const int FlexChartSettingsVersion = -3111;
        private const string FlexChartSettingsDelimiter = @"!------FlexChartSettings------!";

        /// <summary>
        /// The legacy style mapping uses the note-pad and non-text background colors. ResetData
        /// uses the text, transparent-background and border defaults.
        /// </summary>
        public readonly Color NotePadBackgroundColor = new Color { R = 254, G = 254, B = 135, A = 255 };          // light yellow for NotePad background
        public readonly Color DefaultTextColor = Colors.Black;                                                  // color for annotation text
        public readonly Color DefaultTextBackgroundColor = Colors.Transparent;                                  // color for annotation text with NO SOLID BORDERS
        public readonly Color DefaultNonTextBackgroundColor = Colors.White;                                     // color for annotation text with SOLID BORDERS
        public readonly Color DefaultBorderColor = Colors.Black;                                                // color for annotation drawing solid borders

        /// <summary>
        /// Goes through ResetData, so the property initializers are overridden; for example,
        /// BackgroundColor ends up Transparent, not White.
        /// </summary>
        public AnnotationData()
        {
            ResetData();
        }

        /// <summary>
        /// Copies only what CloneData lists. UpdateLegacyPosition, DateMinimum and DateMaximum stay
        /// at their default values in the copy.
        /// </summary>
        public AnnotationData(AnnotationData data)
        {
            CloneData(data);
        }

        /// <summary>
        /// Defaults are applied first so that anything the record cannot supply keeps its reset
        /// value. Any exception, including one from a null graph, is swallowed and leaves a partly
        /// filled instance.
        /// </summary>
        public AnnotationData(GraphCommentStruc data, GraphViewModel graph)
        {
            ResetData();

            try
            {
                GraphId = graph.GraphId;
                CaseId = graph.CaseId;

                // This must run before the legacy branch, because CopyLegacyThemeDataFromDalStruc
                // reads ProductId, ProductType, CorpStreamId, StreamInterest and CompletionId
                // through IsLinkedToProduct and GetMatchingGraphProduct.
                CopyBasicDataFromDalStruc(ref data);

                if (IsFlexChartComment(ref data))
                    CopyNewThemeDataFromDalStruc(ref data);
                else
                    CopyLegacyThemeDataFromDalStruc(ref data, graph);
            }
            catch { }
        }

        /// <summary>
        /// Raw stored text. CloneData and GetDalData read this, not Text, so the display
        /// placeholder is never copied or saved.
        /// </summary>
        private string NoteText { get; set; }
        public string Text
        {
            get
            {
                // Null and empty both show the placeholder, so an empty note still has visible
                // text on the chart.
                if (string.IsNullOrEmpty(NoteText))
                    return "(Empty Annotation)";
                return NoteText;
            }
            set
            {
                if (value == null)
                    NoteText = string.Empty;
                NoteText = value;
            }
        }

        public Color TextColor { get; set; } = Colors.Black;                    // text color
        public Color BackgroundColor { get; set; } = Colors.White;              // text BACKGROUND (SOLID) FILL color not the outer border of the text grid
        public Color BorderColor { get; set; } = Colors.Black;                  // text OUTER drawn border (surrounds the text field)
        public int FontSize { get; set; } = 12;

        /// <summary>
        /// Nullable ids map to record fields in GetDalData. A null id leaves whatever value the
        /// record's Clear set.
        /// </summary>
        public int? NoteId { get; set; }
        public int? CaseId { get; set; }
        public int? GraphId { get; set; }
        public int? ProductId { get; set; }

        /// <summary>
        /// A note counts as product-linked only through ProductId. CopyBasicDataFromDalStruc sets
        /// it when the record is flagged as linked or has a positive CorpProductId.
        /// </summary>
        public bool IsLinkedToProduct => ProductId != null;

        public Stream_InterestEnum? StreamInterest { get; set; }

        public GraphProdTypeEnum? ProductType { get; set; }

        public int? CorpStreamId { get; set; }

        public int? CompletionId { get; set; }

        /// <summary>
        /// The meaning of X and Y depends on context. They can be 0-1 fractions of the plot for
        /// unlinked notes, axis data values for product-linked notes, or 0-100 percentages after
        /// InitializeXAndYPercenatges.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }

        /// <summary>
        /// Null means no date. GetDalData stores CurrentUser.DefaultDate in its place, and
        /// CopyBasicDataFromDalStruc turns any date not after DefaultDate back into null.
        /// </summary>
        public DateTime? XAxisDate { get; set; }
        /// <summary>
        /// Null means no explicit size. GetDalData saves Width only above 20 and Height only above
        /// 15, and the loader maps NaN or non-positive sizes back to null.
        /// </summary>
        public double? Width { get; set; }
        public double? Height { get; set; }

        /// <summary>
        /// Theme and Border are saved as integers in the settings text. Pointer is saved in the low
        /// byte of AlignCode, and any pointer other than None also sets PointerSym.
        /// </summary>
        public AnnotationDataTheme Theme { get; set; }
        public AnnotationDataBorder Border { get; set; }
        public AnnotationDataPointer Pointer { get; set; }

        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public TextAlignment Alignment { get; set; }

        public int Padding { get; set; }

        /// <summary>
        /// Only zero counts as horizontal in the record's IsHorizontal flag; the exact angle lives
        /// in the settings text. Legacy records that are not horizontal load as 270.
        /// </summary>
        public int Angle { get; set; }

        /// <summary>
        /// ApplyDropShadow is saved as TableStyle 1 or 0. The other three values go into bytes 1-3
        /// of AlignCode, so each must fit in 0-255 when saved.
        /// </summary>
        public bool ApplyDropShadow { get; set; }
        public int DropShadowOpacity { get; set; }
        public int DropShadowBlurRadius { get; set; }
        public int DropShadowDepth { get; set; }

        /// <summary>
        /// CopyLegacyThemeDataFromDalStruc sets this to true for every product-linked legacy
        /// record, whether or not a position is recovered.
        /// </summary>
        public bool UpdateLegacyPosition { get; set; }

        /// <summary>
        /// ValidateProductDate writes DateMinimum and DateMaximum as a side effect.
        /// UpdateXPositionOnDateChange uses them to clamp a date.
        /// </summary>
        public DateTime? DateMinimum { get; set; }

        public DateTime? DateMaximum { get; set; }

        /// <summary>
        /// Returns null for a null graph or product, or for a negative x. Rate-time graphs try
        /// RTXPosToDate first and fall back to a manual conversion from the graph start date based
        /// on the axis style. Rate-cum graphs turn x into a cumulative volume and ask CaseEco for
        /// the date at that volume. Any other graph style yields null.
        /// </summary>
        public static DateTime? GetDateFromXPosition(GraphViewModel graph, GraphProductViewModel product, double x)
        {
            if (graph == null || product == null || x < 0)
                return null;

            DateTime? myDate = null;
            if (graph.GraphStyle == GraphStyleEnum.rateTime || graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                // Without a graph start date no conversion is possible, so the result is null
                // rather than a guessed date.
                if (!graph.GraphData.GetGraphStartDate(out DateTime startDate))
                    return null;

                DateTime xDate = GraphViewModel.RTXPosToDate(x, startDate, graph.GraphData.RtAxisStyle, graph.IsXAxisLinear());
                if (GraphUtil.DateIsValid(xDate))
                    return xDate;

                // This fallback runs only when RTXPosToDate gives an invalid date. MatBalTime and
                // unknown styles return the start date itself.
                myDate = startDate;
                double accumTime;
                switch (graph.GraphData.RtAxisStyle)
                {
                    case RTXAxisStyleEnum.MatBalTime:
                        break;
                    // x counts months from the start. For example, x = 2.5 adds 2 months and then
                    // 0.5 * DAYS_PER_MONTH - 1 days. When x is under 1 and the fraction times
                    // DAYS_PER_MONTH is below one day, the minus one lands before startDate, so
                    // the date is clamped to startDate.
                    case RTXAxisStyleEnum.MonthsOfs:
                        double numMonths = Math.Truncate(x);
                        double remainMonth = x - numMonths;
                        myDate = startDate.AddMonths((int)numMonths);
                        // An exact whole month adds no days, so the one-day subtraction is
                        // skipped.
                        if (Math.Abs(remainMonth) < double.Epsilon)
                            accumTime = 0.0;
                        else
                            accumTime = remainMonth * GlobalConst.DAYS_PER_MONTH - 1;
                        myDate = myDate.Value.AddDays(accumTime);
                        if (myDate < startDate)
                            myDate = startDate;
                        break;
                    case RTXAxisStyleEnum.DaysOfs:
                        myDate = startDate.AddDays(x);
                        break;
                    // The axis value maps to days through a square root, so x = 16 is 4 days after
                    // the start. DaysSquared is the reverse: x = 3 is 9 days.
                    case RTXAxisStyleEnum.SQRTDays:
                        accumTime = Math.Sqrt(x);
                        myDate = startDate.AddDays(accumTime);
                        break;
                    case RTXAxisStyleEnum.DaysSquared:
                        accumTime = Math.Pow(x, 2);
                        myDate = startDate.AddDays(accumTime);
                        break;
                    default:
                        break;
                }
            }
            else if (graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                // The axis shows volume in units of 1000^GraphXUnits. For example, GraphXUnits = 1
                // and x = 250 give a cumulative of 250000. The lookup uses the current case, the
                // active scenario and the major phase product, with projection or history
                // precedence following the case setting.
                double dCumAtPos = x * Math.Pow(1000, graph.GraphXUnits);
                if (dCumAtPos >= 0 && CaseEco.Instance.GetDateAtCum(GraphManager.CurrentCaseId, GraphManager.ActiveScenario,
                    0, graph.MajorPhaseProductId, dCumAtPos,
                    CurrentCaseCl.Instance.ProjectionHasPrecedence ? Precedence.Projection : Precedence.History, out DateTime dateAtCum))
                {
                    myDate = dateAtCum;
                }
            }

            return myDate;
        }

        /// <summary>
        /// Returns null when the date is missing or not after CurrentUser.DefaultDate. Rate-time
        /// graphs use the date's position from the graph start. All other styles compute the
        /// product's cumulative volume at that date and convert it to a rate-cum X position,
        /// returning null when the cumulative cannot be computed.
        /// </summary>
        public static double? GetXPositionFromDate(GraphViewModel graph, GraphProductViewModel product, DateTime? xAxisDate)
        {
            if (graph == null || product == null || xAxisDate == null || xAxisDate <= CurrentUser.DefaultDate)
                return null;

            if (graph.GraphStyle == GraphStyleEnum.rateTime || graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!graph.GraphData.GetGraphStartDate(out DateTime startDate))
                    return null;

                return graph.DateToRTXPos(xAxisDate.Value, startDate, false);
            }
            else
            {
                double x = 0;
                if (ProductsUtil.GetCumVDateParametric(product, SpecialDatesEnum.SpecifiedDate, xAxisDate.Value, false, ref x))
                    return graph.XCumToRCXPos(x);
            }

            return null;
        }

        /// <summary>
        /// Starts from a cleared record, so null properties keep the cleared values. The whole fill
        /// runs in one try block: an exception stops filling at that point and returns the record
        /// as far as it got.
        /// </summary>
        public GraphCommentStruc GetDalData()
        {
            var data = new GraphCommentStruc();
            data.Clear();

            try
            {
                if (NoteId != null)
                    data.GraphCommentId = (int)NoteId;
                if (CaseId != null)
                    data.CaseId = (int)CaseId;
                if (GraphId != null)
                    data.GraphId = (int)GraphId;
                if (ProductId != null)
                {
                    data.CorpProductId = (int)ProductId;
                    data.IsProductLinked = true;
                }
                if (StreamInterest != null)
                    data.SomeInterest = (Stream_InterestEnum)StreamInterest;
                if (ProductType != null)
                    data.ProductType = (GraphProdTypeEnum)ProductType;
                if (CorpStreamId != null)
                    data.CorpStreamId = (int)CorpStreamId;
                if (CompletionId != null)
                    data.ZoneId = (int)CompletionId;
                // Small or missing sizes are not written. This keeps the cleared value, which
                // loads back as null if it is not positive.
                if (Width != null && Width > 20.0)
                    data.TableWidth = (double)Width;
                if (Height != null && Height > 15.0)
                    data.TableHeigth = (double)Height;

                // TableStyle carries only the drop-shadow flag in the newer format. Opacity 0
                // keeps the record out of the legacy alpha handling, which applies only to values
                // strictly between 0 and 1.
                data.TableStyle = ApplyDropShadow ? 1 : 0;
                data.Opacity = 0.0;

                data.PointerSym = Pointer != AnnotationDataPointer.None;
                // Packs byte 0 as the pointer and bytes 1-3 as opacity, blur and depth. The
                // defaults 80, 5 and 5 become bytes 80, 5 and 5. A value outside 0-255 makes
                // Convert.ToByte throw, and the catch below then skips position, date, comment and
                // ScenarioId. CopyNewThemeDataFromDalStruc unpacks the bytes with BitConverter in
                // the same order.
                data.AlignCode = BitConverter.ToInt32(new byte[4]
                {
                        Convert.ToByte((int)Pointer),
                        Convert.ToByte(DropShadowOpacity),
                        Convert.ToByte(DropShadowBlurRadius),
                        Convert.ToByte(DropShadowDepth)
                }, 0);

                data.IsHorizontal = Angle == 0;
                data.GridXPos = X;
                data.GridYPos = Y;
                // A null date is stored as CurrentUser.DefaultDate, which
                // CopyBasicDataFromDalStruc reads back as no date.
                if (XAxisDate != null)
                    data.XAxisDate = (DateTime)XAxisDate;
                else
                    data.XAxisDate = CurrentUser.DefaultDate;

                // Produces the note text, the delimiter, then name;value; pairs. Enums are written
                // as integers, booleans as True or False, and colors through Color.ToString in
                // #AARRGGBB form. CopyNewThemeDataFromDalStruc parses this list back; it compares
                // booleans case-insensitively and reads colors with ColorConverter.
                var settings = @"{0}{1}Theme;{2};Border;{3};Angle;{4};IsBold;{5};IsItalic;{6};FontSize;{7};Padding;{8};Alignment;{9};BackgroundColor;{10};BorderColor;{11};TextColor;{12};";
                data.Comment = string.Format(settings, NoteText, FlexChartSettingsDelimiter, (int)Theme, (int)Border, Angle, IsBold, IsItalic,
                    FontSize, Padding, (int)Alignment, BackgroundColor, BorderColor, TextColor);

                // Marks the record as newer-format so that loading takes the
                // CopyNewThemeDataFromDalStruc path.
                data.ScenarioId = FlexChartSettingsVersion;
            }
            catch { }

            return data;
        }

        /// <summary>
        /// Either marker is enough. A record with the version in ScenarioId counts even with an
        /// empty comment, and a legacy ScenarioId still counts if the comment contains the
        /// delimiter.
        /// </summary>
        public static bool IsFlexChartComment(ref GraphCommentStruc data)
        {
            if (data.ScenarioId == FlexChartSettingsVersion)
                return true;

            if (string.IsNullOrEmpty(data.Comment))
                return false;

            return data.Comment.Contains(FlexChartSettingsDelimiter);
        }

        /// <summary>
        /// Display names for the theme choices. TextOnly and any undefined value both fall through
        /// to "Text Only".
        /// </summary>
        public static string GetThemeName(AnnotationDataTheme theme)
        {
            switch (theme)
            {
                case AnnotationDataTheme.Rectangle:
                    return "Border";
                case AnnotationDataTheme.CurvedRectangle:
                    return "Rounded Border";
                case AnnotationDataTheme.DashedRectangle:
                    return "Dash Border";
                case AnnotationDataTheme.NotePad:
                    return "Note Pad";
                case AnnotationDataTheme.ThreeDim:
                    return "3D Box";
                default:
                    return "Text Only";
            }
        }

        /// <summary>
        /// Display names for border weights. None and any undefined value both give "None".
        /// </summary>
        public static string GetBorderName(AnnotationDataBorder border)
        {
            switch (border)
            {
                case AnnotationDataBorder.Light:
                    return "Light";
                case AnnotationDataBorder.Thick:
                    return "Thick";
                case AnnotationDataBorder.ExtraThick:
                    return "Extra Thick";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Display names for pointer positions. None and any undefined value both give "None".
        /// </summary>
        public static string GetPointerName(AnnotationDataPointer pointer)
        {
            switch (pointer)
            {
                case AnnotationDataPointer.TopLeft:
                    return "Top Left";
                case AnnotationDataPointer.Top:
                    return "Top";
                case AnnotationDataPointer.TopRight:
                    return "Top Right";
                case AnnotationDataPointer.Left:
                    return "Left";
                case AnnotationDataPointer.Right:
                    return "Right";
                case AnnotationDataPointer.BottomLeft:
                    return "Bottom Left";
                case AnnotationDataPointer.Bottom:
                    return "Bottom";
                case AnnotationDataPointer.BottomRight:
                    return "Bottom Right";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Copies property by property. NoteText is copied directly so an empty note stays empty
        /// instead of becoming the placeholder.
        /// </summary>
        public void CloneData(AnnotationData data)
        {
            NoteId = data.NoteId;
            NoteText = data.NoteText;
            CaseId = data.CaseId;
            GraphId = data.GraphId;

            ProductId = data.ProductId;
            StreamInterest = data.StreamInterest;
            ProductType = data.ProductType;
            CorpStreamId = data.CorpStreamId;
            CompletionId = data.CompletionId;

            X = data.X;
            Y = data.Y;
            XAxisDate = data.XAxisDate;
            Width = data.Width;
            Height = data.Height;

            Theme = data.Theme;
            Border = data.Border;
            Pointer = data.Pointer;

            TextColor = data.TextColor;
            BackgroundColor = data.BackgroundColor;
            BorderColor = data.BorderColor;

            IsBold = data.IsBold;
            IsItalic = data.IsItalic;
            Alignment = data.Alignment;
            FontSize = data.FontSize;
            Padding = data.Padding;

            Angle = data.Angle;

            ApplyDropShadow = data.ApplyDropShadow;
            DropShadowOpacity = data.DropShadowOpacity;
            DropShadowBlurRadius = data.DropShadowBlurRadius;
            DropShadowDepth = data.DropShadowDepth;
        }

        /// <summary>
        /// Restores the defaults that both constructors start from. Setting Text to an empty string
        /// leaves NoteText empty. The drop-shadow values 80, 5 and 5 sit inside their allowed
        /// ranges, ready for when a shadow is switched on.
        /// </summary>
        public void ResetData()
        {
            NoteId = null;
            Text = string.Empty;
            CaseId = null;
            GraphId = null;
            ProductId = null;

            StreamInterest = null;
            ProductType = null;
            CorpStreamId = null;
            CompletionId = null;

            X = 0;
            Y = 0;
            XAxisDate = null;
            Width = null;
            Height = null;

            Theme = AnnotationDataTheme.TextOnly;
            Border = AnnotationDataBorder.None;
            Pointer = AnnotationDataPointer.None;

            TextColor = DefaultTextColor;
            BackgroundColor = DefaultTextBackgroundColor;
            BorderColor = DefaultBorderColor;

            IsBold = false;
            IsItalic = false;
            Alignment = TextAlignment.Left;
            FontSize = 12;
            Padding = 0;

            Angle = 0;

            ApplyDropShadow = false;
            DropShadowOpacity = 80;
            DropShadowBlurRadius = 5;
            DropShadowDepth = 5;
        }

        /// <summary>
        /// Treats X and Y as 0-1 fractions of the plot area. It converts them to pixels and asks
        /// the chart for the data point there, then derives XAxisDate from that point's X. If the
        /// chart returns no point, it falls back to the date midway between the graph start and end
        /// and the middle of the product's Y range. Only graph is null-checked here, so product
        /// must be non-null. It returns false when either graph date is missing.
        /// </summary>
        public bool InitializeDateAndYValues(GraphViewModel graph, IGraphProductViewModel product)
        {
            if (graph == null)
                return false;

            // For example, PlotLeft 50, PlotWidth 400 and X 0.25 give x = 150.
            var x = graph.FlexChartControl.PlotLeft + X * graph.FlexChartControl.PlotWidth;
            var y = graph.FlexChartControl.PlotTop + Y * graph.FlexChartControl.PlotHeight;
            // A non-positive conversion factor is treated as 1, so the pixel y is passed to
            // PointToData unchanged.
            var yFactor = product.YConversionFactor > 0 ? product.YConversionFactor : 1;

            if (!graph.GraphData.GetGraphStartDate(out DateTime startDate))
                return false;
            if (!graph.GraphData.GetGraphEndDate(out DateTime endDate))
                return false;

            var data = graph.FlexChartControl.PointToData(new Point(x, y * yFactor), product);
            if (data != null)
            {
                var xDate = GraphViewModel.RTXPosToDate(data.Value.X, startDate, graph.GraphData.RtAxisStyle, graph.IsXAxisLinear());
                XAxisDate = xDate;
                X = data.Value.X;
                Y = data.Value.Y;
            }
            if (data == null)
            {
                if (!GraphUtil.GetMidDate(startDate, endDate, out DateTime midDate))
                    return false;

                XAxisDate = midDate;

                X = graph.DateToRTXPos(midDate, startDate, false);
                // A log axis uses the geometric mean, so MinY 1 and MaxY 100 give 10. A linear
                // axis uses the arithmetic mean, so the same range gives 50.5.
                Y = graph.IsYAxisLog() ? Math.Sqrt(product.MinY * product.MaxY) : (product.MinY + product.MaxY) / 2;
            }

            ProductId = product.ProductId;
            return true;
        }

        /// <summary>
        /// Converts data-valued X and Y into 0-100 percentages of their axes. Y is inverted, so 0
        /// is the top of the plot. XAxisDate must be set even for rate-cum graphs, or the method
        /// returns false without changing anything.
        /// </summary>
        public bool InitializeXAndYPercenatges(GraphViewModel graph, IGraphProductViewModel product)
        {
            if (graph == null || product == null || XAxisDate == null)
                return false;

            if (graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (graph.IsXAxisLinear())
                {
                    // The axis span is the rounded maximum in display units, scaled back to raw
                    // volume, minus the minimum. For example, with GraphXUnits 0, a rounded
                    // maximum of 1000, RCXMin 0 and X 250, X becomes 25.
                    double totalX = graph.RoundChartXAxisMax(graph.GraphData.RCXMax / Math.Pow(1000, graph.GraphXUnits)) * Math.Pow(1000, graph.GraphXUnits) - graph.GraphData.RCXMin;
                    if (totalX <= 0)
                        return false;
                    X = X / totalX * Math.Pow(1000, graph.GraphXUnits) * 100;
                }
                else
                {
                    // On a log axis covering ActualXLogCycles decades starting at 1, the
                    // percentage is log(X) / log(10^cycles). For example, 3 cycles and X = 100
                    // give about 66.7. X at or below zero produces an infinite or NaN result.
                    var logMin = 1;
                    var logMax = Math.Pow(10, graph.ActualXLogCycles);
                    X = Math.Log(X / logMin) / Math.Log(logMax / logMin) * 100;
                }
            }
            else
            {
                if (!graph.GraphData.GetGraphStartDate(out DateTime startDate))
                    return false;
                if (!graph.GraphData.GetGraphEndDate(out DateTime endDate))
                    return false;

                // Both positions are measured from the graph start. For example, a date at
                // position 30 with the end date at 120 gives X = 25.
                var xPixel = graph.DateToRTXPos((DateTime)XAxisDate, startDate, false);
                var xPixelMax = graph.DateToRTXPos(endDate, startDate, false);
                if (graph.IsXAxisLinear())
                {
                    var xPercent = xPixel / xPixelMax;
                    X = xPercent * 100;
                }
                else
                {
                    double logMin = 1;
                    var logMax = Math.Pow(10, graph.ActualXLogCycles);
                    X = Math.Log(X / logMin) / Math.Log(logMax / logMin) * 100;
                }
            }

            // A log Y axis uses the log ratio, so MinY 1, MaxY 100 and Y 10 give 50. A linear axis
            // with MinY 0, MaxY 200 and Y 50 gives 75, because of the inversion.
            if (graph.IsYAxisLog())
                Y = (1 - Math.Log(Y / product.MinY) / Math.Log((product.MaxY / product.MinY))) * 100;
            else
                Y = (1 - (Y - product.MinY) / (product.MaxY - product.MinY)) * 100;

            return true;
        }

        /// <summary>
        /// Turns X from a fraction of the rate-cum axis back into a volume in display units, and
        /// turns Y from a plot fraction into a data value. For example, X 0.25 on a span of 1000
        /// with GraphXUnits 0 gives 250. A log axis with 4 cycles and X 0.5 gives 10^2 = 100.
        /// </summary>
        public bool InitializeCumAndYValues(GraphViewModel graph, IGraphProductViewModel product)
        {
            if (graph == null || product == null)
                return false;

            if (graph.IsXAxisLinear())
            {
                double totalX = graph.RoundChartXAxisMax(graph.GraphData.RCXMax / Math.Pow(1000, graph.GraphXUnits)) * Math.Pow(1000, graph.GraphXUnits) - graph.GraphData.RCXMin;
                if (totalX <= 0)
                    return false;
                X = X * totalX / Math.Pow(1000, graph.GraphXUnits);
            }
            else
            {
                double logMin = 1;
                double logMax = Math.Pow(10, graph.ActualXLogCycles);
                X = logMin * Math.Pow(logMax / logMin, X);
            }

            var yFactor = product.YConversionFactor > 0 ? product.YConversionFactor : 1;
            var y = graph.FlexChartControl.PlotTop + Y * graph.FlexChartControl.PlotHeight;

            // Only the Y of the returned point is used, so a fixed pixel x of 1 is enough. If no
            // point is found, Y falls back to the middle of the product range, using the same mean
            // as InitializeDateAndYValues.
            var data = graph.FlexChartControl.PointToData(new Point(1, y * yFactor), product);
            if (data == null)
                Y = graph.IsYAxisLog() ? Math.Sqrt(product.MinY * product.MaxY) : (product.MinY + product.MaxY) / 2;
            else
                Y = data.Value.Y;

            ProductId = product.ProductId;
            return true;
        }

        /// <summary>
        /// Without a product, X and Y are clamped to 0-1 as plot fractions. With a product and a
        /// graph, X is clamped to the graph's X axis, Y to the product's Y range, and then
        /// XAxisDate is refreshed from the clamped X. With a product but no graph, nothing changes.
        /// </summary>
        public void InitializeXYValues(GraphViewModel graph, IGraphProductViewModel selectedProduct)
        {
            if (selectedProduct == null)
            {
                if (X < 0)
                    X = 0;
                else if (X > 1)
                    X = 1;
                if (Y < 0)
                    Y = 0;
                else if (Y > 1)
                    Y = 1;

                return;
            }

            if (graph != null)
            {
                if (X < graph.XAxisMin)
                    X = graph.XAxisMin;
                else if (X > graph.XAxisMax)
                    X = graph.XAxisMax;
                if (Y < selectedProduct.MinY)
                    Y = selectedProduct.MinY;
                else if (Y > selectedProduct.MaxY)
                    Y = selectedProduct.MaxY;

                // Only the XAxisDate update and the DateMinimum and DateMaximum side effects
                // matter here; the out date is discarded.
                UpdateXAxisDateOnXPositionChange(graph, selectedProduct, out DateTime productDate);
            }
        }

        /// <summary>
        /// productDate defaults to CurrentUser.DefaultDate and stays that way when no date can be
        /// derived from X, leaving XAxisDate unchanged.
        /// </summary>
        public void UpdateXAxisDateOnXPositionChange(GraphViewModel graph, IGraphProductViewModel selectedProduct, out DateTime productDate)
        {
            productDate = CurrentUser.DefaultDate;

            if (graph == null || selectedProduct == null)
                return;

            var Xdate = GetDateFromXPosition(graph, selectedProduct as GraphProductViewModel, X);
            if (Xdate != null)
            {
                //Track productDate min and max
                productDate = ValidateProductDate(graph, (DateTime)Xdate);
                // XAxisDate and the returned productDate both take the date from
                // GetDateFromXPosition as it stands.
                XAxisDate = Xdate;
                productDate = (DateTime)Xdate;
            }
        }

        /// <summary>
        /// Computes DateMinimum and DateMaximum for the graph and returns productDate when the
        /// range test passes, otherwise a default date. For rate-time graphs the range runs from
        /// the start date over RTNumberYears, and the default adds half of that using integer
        /// division; 15 years gives 7. Any exception returns productDate unchanged.
        /// </summary>
        public DateTime ValidateProductDate(GraphViewModel graph, DateTime productDate)
        {
            var defDate = CurrentUser.DefaultDate;
            double middleCum;
            try
            {
                if (graph == null)
                    return productDate;

                if (graph.GraphStyle == GraphStyleEnum.rateTime || graph.GraphStyle == GraphStyleEnum.rateTime)
                {
                    if (!graph.GraphData.GetGraphStartDate(out DateTime gstartDate))
                        return productDate;

                    DateMinimum = gstartDate;
                    DateMaximum = DateMinimum.Value.AddYears(graph.GraphData.RTNumberYears);

                    if (productDate >= DateMinimum && DateMinimum <= DateMaximum)
                        return productDate;
                    else
                        return DateMinimum.Value.AddYears(graph.GraphData.RTNumberYears/2);
                }

                var product = graph.MajorPhaseProduct;
                // The default for cumulative graphs is the date at the middle of the X range. For
                // example, RCXMin 0 and RCXMax 2000 give a cumulative of 1000.
                middleCum = (graph.GraphData.RCXMax - graph.GraphData.RCXMin) / 2 + graph.GraphData.RCXMin;

                var minMaxDate = graph.MajorPhaseProduct;
                if ((product != null && !ProductsUtil.GetDateAtCumParametric(minMaxDate, middleCum, false, ref defDate))
                     || GraphUtil.DateIsValid(defDate) == false)
                {
                    // Adding the whole MinFormDate to MaxFormDate span to MinFormDate lands on
                    // MaxFormDate. Without a valid form date, the case report date is used
                    // instead.
                    if (GraphUtil.DateIsValid(minMaxDate.MinFormDate))
                        defDate = minMaxDate.MinFormDate.AddDays(minMaxDate.MaxFormDate.Subtract(minMaxDate.MinFormDate).TotalDays);
                    else
                        defDate = GraphManager.CurrentCaseData.ReportDate;
                }

                // The range comes from the form dates when both are valid, else from the first
                // segment's start to the last segment's end. Otherwise it collapses to productDate
                // itself, so that date always passes the test.
                if (GraphUtil.DateIsValid(minMaxDate.MinFormDate) && GraphUtil.DateIsValid(minMaxDate.MaxFormDate))
                {
                    DateMinimum = minMaxDate.MinFormDate;
                    DateMaximum = minMaxDate.MaxFormDate;
                }
                else if (minMaxDate.HasSegments)
                {
                    DateMinimum = minMaxDate.Segments.First().SegmentDate;
                    DateMaximum = minMaxDate.Segments.Last().SegmentEnd;
                }
                else
                {
                    DateMinimum = productDate;
                    DateMaximum = productDate;
                }

                if (productDate >= DateMinimum && DateMinimum <= DateMaximum)
                    return productDate;
                else
                    return defDate;
            }
            catch { }

            return productDate;
        }

        /// <summary>
        /// Validates the date, clamps it to DateMinimum or DateMaximum when they are valid, stores
        /// it, then converts it to X. InitializeXYValues then clamps X and Y and derives XAxisDate
        /// again from the new X. With a null graph, the range from any earlier call is used, no X
        /// is found, and only XAxisDate changes.
        /// </summary>
        public void UpdateXPositionOnDateChange(GraphViewModel graph, IGraphProductViewModel selectedProduct, DateTime? ProductDate)
        {
            if (selectedProduct == null || ProductDate == null)
                return;

            ProductDate = ValidateProductDate(graph, (DateTime)ProductDate);

            // The minimum is checked first; the maximum is checked only when the date is not below
            // a valid minimum.
            if (DateMinimum != null && GraphUtil.DateIsValid(DateMinimum.Value) && ProductDate < DateMinimum)
            {
                ProductDate = DateMinimum;
            }
            else if (DateMaximum != null && GraphUtil.DateIsValid(DateMaximum.Value))
            {
                if (ProductDate > DateMaximum)
                    ProductDate = DateMaximum;
            }

            XAxisDate = (DateTime)ProductDate;
            var x = GetXPositionFromDate(graph, selectedProduct as GraphProductViewModel, ProductDate);
            if (x != null)
            {
                X = (double)x;
                InitializeXYValues(graph, selectedProduct);
            }
        }

        /// <summary>
        /// Product fields are taken only for linked records and are cleared otherwise, so an
        /// unlinked record never leaves a stale stream or zone id behind.
        /// </summary>
        private void CopyBasicDataFromDalStruc(ref GraphCommentStruc data)
        {
            NoteId = data.GraphCommentId;

            if (data.IsProductLinked || data.CorpProductId > 0)
            {
                ProductId = data.CorpProductId;
                StreamInterest = data.SomeInterest;
                ProductType = data.ProductType;
                CorpStreamId = data.CorpStreamId;
                CompletionId = data.ZoneId;
            }
            else
            {
                ProductId = null;
                StreamInterest = null;
                ProductType = null;
                CorpStreamId = null;
                CompletionId = null;
            }

            if (!double.IsNaN(data.TableWidth) && data.TableWidth > 0)
                Width = data.TableWidth;
            else
                Width = null;

            if (!double.IsNaN(data.TableHeigth) && data.TableHeigth > 0)
                Height = data.TableHeigth;
            else
                Height = null;

            if (data.XAxisDate > CurrentUser.DefaultDate)
                XAxisDate = data.XAxisDate;
            else
                XAxisDate = null;
        }

        /// <summary>
        /// Reverses GetDalData. Any exception ends the parse, keeping the values set so far and the
        /// reset defaults for the rest.
        /// </summary>
        private void CopyNewThemeDataFromDalStruc(ref GraphCommentStruc data)
        {
            try
            {
                ApplyDropShadow = data.TableStyle > 0;

                // BitConverter splits the int into the same four bytes that GetDalData packed. An
                // undefined pointer byte keeps Pointer at its reset value. The drop-shadow bytes
                // are clamped into range; for example, opacity 0 becomes 1, blur 180 becomes 100
                // and depth 40 becomes 25.
                var align = BitConverter.GetBytes(data.AlignCode);
                if (align.Length == 4)
                {
                    var pointer = Convert.ToInt32(align[0]);
                    DropShadowOpacity = Convert.ToInt32(align[1]);
                    DropShadowBlurRadius = Convert.ToInt32(align[2]);
                    DropShadowDepth = Convert.ToInt32(align[3]);

                    var pt = (AnnotationDataPointer)pointer;
                    if (Enum.IsDefined(typeof(AnnotationDataPointer), pt))
                        Pointer = pt;

                    if (DropShadowOpacity < DropShadowOpacityMin)
                        DropShadowOpacity = DropShadowOpacityMin;
                    else if (DropShadowOpacity > DropShadowOpacityMax)
                        DropShadowOpacity = DropShadowOpacityMax;

                    if (DropShadowBlurRadius < DropShadowBlurRadiusMin)
                        DropShadowBlurRadius = DropShadowBlurRadiusMin;
                    else if (DropShadowBlurRadius > DropShadowBlurRadiusMax)
                        DropShadowBlurRadius = DropShadowBlurRadiusMax;

                    if (DropShadowDepth < DropShadowDepthMin)
                        DropShadowDepth = DropShadowDepthMin;
                    else if (DropShadowDepth > DropShadowDepthMax)
                        DropShadowDepth = DropShadowDepthMax;
                }

                X = data.GridXPos;
                Y = data.GridYPos;

                if (string.IsNullOrEmpty(data.Comment))
                {
                    Text = string.Empty;
                }
                else
                {
                    // Text is everything before the delimiter. The rest splits into alternating
                    // names and values, and the trailing ';' adds a final empty entry. For
                    // example, "Theme;2;Border;1;" gives five entries; at index 4 the empty name
                    // hits default and no value is read. Unknown names are skipped together with
                    // their value.
                    var start = data.Comment.IndexOf(FlexChartSettingsDelimiter);
                    if (start < 0)
                        Text = data.Comment;

                    else
                    {
                        Text = data.Comment.Substring(0, start);
                        var settings = data.Comment.Substring(start + FlexChartSettingsDelimiter.Length).Split(';');
                        if (settings != null)
                        {
                            for (int ii = 0; ii < settings.Length; ii += 2)
                            {
                                switch (settings[ii])
                                {
                                    case "Theme":
                                        // Integers that do not name a defined theme are ignored,
                                        // keeping the reset value. Border and Alignment are
                                        // handled the same way.
                                        if (int.TryParse(settings[ii + 1], out int theme))
                                        {
                                            var th = (AnnotationDataTheme)theme;
                                            if (Enum.IsDefined(typeof(AnnotationDataTheme), th))
                                                Theme = th;
                                        }
                                        break;
                                    case "Border":
                                        if (int.TryParse(settings[ii + 1], out int b))
                                        {
                                            var type_b = (AnnotationDataBorder)b;
                                            if (Enum.IsDefined(typeof(AnnotationDataBorder), type_b))
                                                Border = type_b;
                                        }
                                        break;
                                    case "Angle":
                                        if (int.TryParse(settings[ii + 1], out int angle))
                                            Angle = angle;
                                        break;
                                    case "IsBold":
                                        // Only a case-insensitive "true" sets the flag. "True"
                                        // from bool.ToString matches, and anything else leaves the
                                        // reset false.
                                        if (settings[ii + 1].Equals("true", StringComparison.InvariantCultureIgnoreCase))
                                            IsBold = true;
                                        break;
                                    case "IsItalic":
                                        if (settings[ii + 1].Equals("true", StringComparison.InvariantCultureIgnoreCase))
                                            IsItalic = true;
                                        break;
                                    case "FontSize":
                                        if (int.TryParse(settings[ii + 1], out int size))
                                            FontSize = size;
                                        break;
                                    case "Padding":
                                        if (int.TryParse(settings[ii + 1], out int pad))
                                            Padding = pad;
                                        break;
                                    case "Alignment":
                                        if (int.TryParse(settings[ii + 1], out int a))
                                        {
                                            var align_a = (TextAlignment)a;
                                            if (Enum.IsDefined(typeof(TextAlignment), align_a))
                                                Alignment = align_a;
                                        }
                                        break;
                                    case "BackgroundColor":
                                    {
                                        try
                                        {
                                            // Each color is parsed in its own try block, so one
                                            // unparsable value is skipped without stopping the
                                            // remaining settings.
                                            var color = ColorConverter.ConvertFromString(settings[ii + 1]);
                                            if (color is Color c)
                                                BackgroundColor = c;
                                        }
                                        catch { }
                                    }
                                    break;
                                case "BorderColor":
                                    {
                                        try
                                        {
                                            var color = ColorConverter.ConvertFromString(settings[ii + 1]);
                                            if (color is Color c)
                                                BorderColor = c;
                                        }
                                        catch { }
                                    }
                                    break;
                                case "TextColor":
                                    {
                                        try
                                        {
                                            var color = ColorConverter.ConvertFromString(settings[ii + 1]);
                                            if (color is Color c)
                                                TextColor = c;
                                        }
                                        catch { }
                                    }
                                    break;
                                default:
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Legacy records store unlinked positions as 0-100 percentages and linked positions as a
        /// rate plus a date. Unlinked positions become 0-1 fractions. Linked ones use the matching
        /// graph product's color, normalized rate and date position. When neither yields a
        /// position, the note is centred and unlinked. The font is fixed at 11, and the
        /// table-style, opacity and align codes map onto theme, colors and pointer.
        /// </summary>
        private void CopyLegacyThemeDataFromDalStruc(ref GraphCommentStruc data, GraphViewModel graph)
        {
            X = data.GridXPos;
            Y = data.GridYPos;
            FontSize = 11;

            var hasPosition = false;
            if (!IsLinkedToProduct)
            {
                // For example, 25 and 80 become 0.25 and 0.8. A value such as 150 gives 1.5, which
                // is outside 0-1, so the note falls back to the centre.
                X /= 100;
                Y /= 100;
                if (X >= 0 && Y >= 0 && X <= 1 && Y <= 1)
                    hasPosition = true;
            }
            else
            {
                if (ProductId != null)
                {
                    UpdateLegacyPosition = true;
                    var g = graph.GetMatchingGraphProduct((int)ProductId, ProductType, CorpStreamId, null, StreamInterest, CompletionId);
                    if (g != null)
                    {
                        var color = graph.GetProductColor(g);
                        if (color is SolidColorBrush sc)
                            TextColor = sc.Color;

                        // The stored Y is taken as a rate and is converted to a Y position only
                        // when it could be normalized for this product. Otherwise hasPosition
                        // stays false.
                        Y = GraphViewModel.NormalizeRate.NormalizedRate(g, Y, data.XAxisDate, out bool normalized);
                        if (normalized)
                        {
                            Y = graph.MonthlyRateToYPos(Y, g, true);
                            if (data.XAxisDate > CurrentUser.DefaultDate)
                            {
                                var x = GetXPositionFromDate(graph, g, data.XAxisDate);
                                if (x != null)
                                {
                                    X = (double)x;
                                    hasPosition = true;
                                }
                            }
                        }
                    }
                }
            }
            // Clearing ProductId makes IsLinkedToProduct false, so the 0.5 values are read as plot
            // fractions, which puts the note in the centre.
            if (!hasPosition)
            {
                X = 0.5;
                Y = 0.5;
                ProductId = null;
            }

            // Legacy comments carry no settings list, so the whole comment becomes the note text.
            Text = data.Comment;
            if (!data.IsHorizontal)
                Angle = 270;

            // Only defined legacy styles are mapped; others keep the reset text-only look.
            // Borderless styles get a transparent background, and boxed styles get white or
            // note-pad yellow with a black border.
            if (Enum.IsDefined(typeof(MultiLineAnnotStyleEnum), data.TableStyle))
            {
                switch ((MultiLineAnnotStyleEnum)data.TableStyle)
                {
                    case MultiLineAnnotStyleEnum.None:
                    case MultiLineAnnotStyleEnum.Plain:
                        Theme = AnnotationDataTheme.TextOnly;
                        BackgroundColor = DefaultTextBackgroundColor;
                        break;
                    case MultiLineAnnotStyleEnum.PlainWithBorder:
                        Theme = AnnotationDataTheme.Rectangle;
                        Border = AnnotationDataBorder.Thick;
                        BackgroundColor = DefaultNonTextBackgroundColor;
                        BorderColor = DefaultBorderColor;
                        break;
                    case MultiLineAnnotStyleEnum.DropShadowWithHeader:
                        Theme = AnnotationDataTheme.NotePad;
                        BackgroundColor = NotePadBackgroundColor;
                        BorderColor = DefaultBorderColor;
                        break;
                    case MultiLineAnnotStyleEnum.Inset3D:
                        Theme = AnnotationDataTheme.ThreeDim;
                        BackgroundColor = DefaultNonTextBackgroundColor;
                        BorderColor = DefaultBorderColor;
                        break;
                    default:
                        break;
                }
            }

            // Legacy opacity between 0 and 1 becomes the alpha of the text and border colors only.
            // For example, 0.5 gives 127, because the cast truncates 127.5. The background alpha
            // is left as it was.
            if (data.Opacity > 0 && data.Opacity < 1)
            {
                byte opacity = (byte)(data.Opacity * 255);
                TextColor = new Color { R = TextColor.R, G = TextColor.G, B = TextColor.B, A = opacity };
                BorderColor = new Color { R = BorderColor.R, G = BorderColor.G, B = BorderColor.B, A = opacity };
            }

            // Maps legacy align codes to a pointer side, but only when the record has PointerSym
            // set and the code is defined. Several codes share a pointer; for example,
            // TopRightJustified and HorizontalRightJustified both give BottomLeft. Unlisted codes
            // leave Pointer as None.
            if (data.PointerSym && Enum.IsDefined(typeof(CommentAlignCodeEnum), data.AlignCode))
            {
                switch ((CommentAlignCodeEnum)data.AlignCode)
                {
                    case CommentAlignCodeEnum.TopRightJustified:
                        Pointer = AnnotationDataPointer.BottomLeft;
                        break;
                    case CommentAlignCodeEnum.BottomLeftJustified:
                        Pointer = AnnotationDataPointer.TopRight;
                        break;
                    case CommentAlignCodeEnum.HorizontalLeftJustified:
                        Pointer = AnnotationDataPointer.BottomRight;
                        break;
                    case CommentAlignCodeEnum.HorizontalRightJustified:
                        Pointer = AnnotationDataPointer.BottomLeft;
                        break;
                    case CommentAlignCodeEnum.BottomRightJustified:
                        Pointer = AnnotationDataPointer.TopLeft;
                        break;
                    case CommentAlignCodeEnum.HorizontalCentered:
                        Pointer = AnnotationDataPointer.Bottom;
                        break;
                    case CommentAlignCodeEnum.TopJustifiedCentered:
                        Pointer = AnnotationDataPointer.Bottom;
                        break;
                    case CommentAlignCodeEnum.BottomJustifiedCentered:
                        Pointer = AnnotationDataPointer.Top;
                        break;
                    case CommentAlignCodeEnum.TopJustifiedLeft:
                        Pointer = AnnotationDataPointer.BottomRight;
                        break;
                    case CommentAlignCodeEnum.CenteredLeftJustified:
                        Pointer = AnnotationDataPointer.Right;
                        break;
                    case CommentAlignCodeEnum.CenteredRightJustified:
                        Pointer = AnnotationDataPointer.Left;
                        break;
                }
            }
        }
    }
}
