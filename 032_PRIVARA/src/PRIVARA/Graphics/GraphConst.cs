using System;
using System.Windows;
using System.Windows.Media;

using PRIVARA.Utilities;

namespace PRIVARA.Graphics
{
	/// <summary>
	/// Mixes compile-time consts with static properties; the settable statics are process-wide, so
	/// a change affects every graph in the process.
	/// </summary>
	public static class GraphConst
	{
		public const double SEDMDefault_Tau = 10.0;
		public const double SEDMDefault_N = 0.25;
		/// <summary>
		/// Keeps the final-to-initial rate ratio strictly below 1 so the stretched-exponential fit
		/// has a decline to solve for.
		/// </summary>
		public const double SEDMMaxQfQiRatio = 0.999;

		public const int      YAxisMajorDivisions = 5;
		public const int      NoProduct = -1;

		/// <summary>
		/// Top and bottom thirds sum to 1 (2/3 + 1/3); the middle third shares the bottom third's
		/// value.
		/// </summary>
		public static double  AutoScaleTopThird { get; } = 2.0 / 3;
		public static double  AutoScaleBottomThird { get; } = 1.0 / 3;
		public static double  AutoScaleMiddleThird { get; } = 1.0 / 3;
		public static double  AutoScaleHalf { get; } = 0.5;

		/// <summary>
		/// Y values are bounded to 1e-8 through 1e12, a span of 20 decades on a log axis.
		/// </summary>
		public static double  MinYValue { get; set; } = Math.Pow(10.0, -8.0);
		public static double  MaxYValue { get; set; } = Math.Pow(10.0, 12.0);

		public static double  MaxDecline { get; } = 36.0;

		/// <summary>
		/// Axis maxima used when a product has nothing to scale by: percent products span 0-100,
		/// and a product with neither history nor a first rate starts at 1000.
		/// </summary>
		public const double   NetPSaleExtreme = 100.0;
		public const double   DefaultMaxQ = 1000.0;
		public const double   DefaultMaxGRate = 1000.0;

		public static double  HistoryBaseThickness { get; set; } = 1.0;
		public static double  ProjectionBaseThickness { get; set; } = 2.0;

		public static int     CumXAxisDivisions { get; internal set; } = 10; // How many times the Cumulative X-Axis is split

		public const string   TopGraphTitleBorderName = "TopGraphTitleBorderName";                // Enables top graph title to be specifically bound with an AdvancedWPFGrapher
		public const string   BottomGraphTitleBorderName = "BottomGraphTitleBorderName";          // Enables bottom graph title to be specifically bound with an AdvancedWPFGrapher

		public const int      MaxCullDataPoints = 100;                          // The maximum of Cull Points that are being stored - independant of the available number of data points
		public const double   CullLabelNumberFontSize = 12.0;
		public const string   CullLabelFontFamily = "Arial";

		public const double   MultiPointSize = 30.0;        // Marks the MP symbol size
		public const double   MultiPointLabelFontSize = 12;             // Marks the font size of the numbers used for MP
		public const string   MultiPointLabelFontFamily = "Arial";          // Marks the font used for the numbers used for MP
		public const int 	  MultiPointLineWidth = 1;						// Marks the thickness (in pixels) of the mp symbol
		/// <summary>
		/// With MultiPointSize 30 and a gap factor of 3, each cross arm reaches 90 units from the
		/// centre.
		/// </summary>
		public const int	  MultiPointNumCrossGap = 3;					// Each lines of the MP cross extend this many times the MultiPointSize

		public const int      WalkPointSize = 15;                                     // Marks the Walk-On/Walk-Off triangle size

		public const int      ProjSchedDay = 1;             // Bodge to get Projection Schedule date offsets working

		public const int      MaxHistoryPointsToPlotForASingleProduct = 7500;
		public const int      MaxProjectionPointsToPlotForASingleProduct = 600;

		/// <summary>
		/// Projections that cut before 1900-01-01 are not drawn as spaghetti lines.
		/// </summary>
		public static DateTime SpaghettiStartDate { get; internal set; } = new DateTime(1900, 1, 1);                                                  // If a spaghetti prod cuts before this date, stop showing it

		public const int      MinCullDataPnts = 3;
		public const int      MinMultiPointDataPnts = 2;
		/// <summary>
		/// Cumulative-volume dates count as matching when they are within 4 hours of each other.
		/// </summary>
		public const double   DateTimeCloseEnoughHours = 4.0;                 // When attempting to match cumulative volumes to dates, they match, but not exactly.


		public const double   RptEclLineThickness = 2.5;

		public const int HotPointWidth = 10;										// Marks the width of the hotpoint rectangle
		public const int HotPointHeight = 10;										// Marks the height of the hotpoint rectangle
		public static Brush HotPointBrush = Brushes.Red;				// Marks the color that will be used to draw hotpoints

		public const double HotPointFootprint = 20.0;			// The area around a hotpoint that is used to determine whether or not a hotpoint is being clicked
		public static double HotPointBetaSymbolFontSize = 24.0;                     // Marks the font size of the beta factor used for hotpoints
		public static string HotPointBetaSymbolFontFamily = "Arial";                // Marks the font used for the beta factor used for hotpoints

		public const int      MajorPhasePcodeOld = 99;        // Yet more hardwired weirdness, in order to override legacy export files
		public const int      MinorPhasePcodeOld = 98;

		public const int      XAxisUnitBase = 1000;
		/// <summary>
		/// The two thresholds differ by a factor of 1000, which is XAxisUnitBase: 9.0e7 / 90000 =
		/// 1000.
		/// </summary>
		public const double   XAxisScaleIfGreaterThan2 = 9.0e7;
		public const double   XAxisScaleIfGreaterThan1 = 90000.0;

		public static int     DefaultGraphNumberYears { get; set; } = 70;
		public static int     DefaultGraphLogCycles { get; set; } = 3;

		public const int      GigasoftRightAxisSymbolType = 1000;

		public const int      MinNumberOfPolys = 10;

		public static double  OpacityFactor { get; } = 0.6;

		public static int     GranularIncrement { get; } = 5;

		public const int IllegalVolume = -1;

		public const int TitleArrayLength = 6;
		public const int TitlesFreeTextLength = 25;
		/// <summary>
		/// The maximum title qualifiers that a graph can qualify on. The reason that there is a limit on this, is because the grapher spaghetti line needs to work - if the spaghetti line has too many qualifiers in its title, the title might span for more than one line - which makes a hack spot necessary to adjust
		/// </summary>
		public const int MaxTitleQualifiers = 2;

		// Graph title array 'positions'
		public const int VolumeTitleStart = 58;     // Marks the starting character at which to encode volume info into the title array
		/// <summary>
		/// Positions are inclusive character indexes into the title array; the volume span 58..75
		/// covers 18 characters.
		/// </summary>
		public const int VolumeTitleEnd = 75;       // Marks the ending character to encode volume info into the title array

		public const int FluidsTitleStart = 77;     // Marks the starting character at which to encode fluids info into the title array
		/// <summary>
		/// The fluids span 77..145 covers 69 characters and starts after the volume span ends,
		/// leaving index 76 between them.
		/// </summary>
		public const int FluidsTitleEnd = 145;      // Marks the ending character at which to encode fluids into the title array

		public static double DefaultMaxStartCum { get; internal set; } = 1.0e+18;

		public static double VolumeThreshold { get; internal set; } = 1.0e+10;

		public const int eIdLblNumOffset = 400;

		/// <summary>
		/// Larger than MaxTitleQualifiers (2); titles accept fewer qualifiers than this limit
		/// allows.
		/// </summary>
		public const int	maxQualifiers = 6;			// can't break code to raise this, actually
		public const int	maxSegmentsPerProjection = 25;
		public const int	productsPerGraph = 6;

		public const string defPHDFont = "Arial";
		public const string defPHDFixedFont = "Courier New";

		public const int	minTableWidth = 20;            // Pixels
		public const int	minTableHeight = 15;           // Pixels

		/// <summary>
		/// Manual b-factor entry allows -1 through 6; autofit is limited to ±2.5, and exponential
		/// decline pins b at 0.
		/// </summary>
		public const double maxBFactor = 6.0;
		public const double minBFactor = -1.0;
		public const double maxNFactor = 1.0;
		public const double minTau = 0.001;

		public const double	maxAutofitBFactor = 2.5;
		public const double	minAutofitBFactor = -2.5;
		public const double	maxExponentialBFactor = 0.0;
		public const double	minExponentialBFactor = 0.0;       // original comment said: "Not typically used/shown by users".

		/// <summary>
		/// Just above 1, so hyperbolic handling never runs with a b-factor of exactly 1.
		/// </summary>
		public const double hyperBFactor = 1.001;

		public const int DefaultPlotMethodForIPGraphs = 13;
		public const int	DefaultPlotMethod = 2;

		public const int BytesInChkStr = 16;
		public const double SymbolSizeWidth = 10.0;
		public const double HistProjSymbolSize = 10.0;
		public const double SymbolSizeHeight = 10.0;

		public const string XAxisNumTag = "xaxisnum";
		public const string yAxisNumTag = "yaxisNum";
		public const string AxisLabelTag = "axislabel";

		public const int    initialCapacityForRules = 10;
		public const int 	minFixedYearsForXAxis = 0;
		/// <summary>
		/// Matches MaxProjectionYears (300), so a fixed x-axis never spans past the projection
		/// lookahead.
		/// </summary>
		public const int 	maxFixedYearsForXAxis = 300;

		/// <summary>
		/// Used to determine graph zooming font changes.
		/// <para />
		/// The 600px width represents the aspect ratio of a standard widescreen graph in PHDWin.
		/// It is not the actual width that we always use, and there is no "fail" state if the graph width is different from this.
		/// It is the number that we compare to in order to calculate zooming ratios.
		/// <para />
		/// In other words, it is meant to be a constant representing the constant aspect ratio of graphs in PHDWin.
		/// </summary>
		public const double StdGraphWidthForFontResize = 600;

		/// <summary>
		/// The smallest allowed font size for windows/native graphs.
		/// </summary>
		public const double MinFontResizeSize = 4.0;

		/// <summary>
		/// With a 1200px graph the zoom ratio against 600 is 2.0, and annotations are capped at
		/// 1.5.
		/// </summary>
		public const double MaxFontZoomForAnnotations = 1.5;

		/// <summary>
		/// For example, on a 70-year default graph, 10% gives a 7-year default segment.
		/// </summary>
		public const double PercentofGraphForDefaultSegYears = 0.1;

		public const int DefaultSegmentYears = 3;

		public const int AutofitMinMonthsFromEOP = 12;

		public const bool EdgeToEdge = true;

		public const int AutofitMinDataPoints = 12;

    /// <summary>
		/// For (native) graphs, this is equal to <see cref="PRIVARA.Constants.InternalProjVolSchedFreqKey.Monthly"/>.
		/// </summary>
		public const int PrimaryQualifier = 0;

    /// <summary>
		/// We allow W/S to do up to 300 years lookahead - this is used for things like EntireProjectionLifeDate and whatnot
		/// <para />
		/// Internal and external copies
		/// </summary>
    public const int MaxProjectionYears = 300;

		public static bool UseEcoEngineProjUpd = true;
	}
}
