using System.Windows.Media;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Process-wide chart defaults held as static fields rather than constants. Any code can
    /// overwrite them at run time, and every later reader sees the new value. Values here apply
    /// until something overwrites them; nothing in this class loads or saves them.
    /// </summary>
    internal static class  SysPref
    {
        public static int ForeCastPnts = 600;                            //Number of data points for each fcst graph
        public static int SmoothFactor = 5;                              //Number of derivative values to use for each slope calc pt

        //Graph preferences
        public static string GraphParaFont = "Arial";
        public static int GraphLogo = 0;                                 //Use logo id = 0, none = 1
        public static string LogoFile = "";
        public static bool AllowNullDataPoints = false;
        public static double AxisFontSize = 11.0;

        //Graph font preferences
        public static Color GraphTitlesBackground = Colors.LightGray;   //Graph titles background color
        public static Color GraphTitlesFontColor = Colors.Black;        //Graph titles font color
        public static string GraphTitlesFont = "Arial";                  //Graph titles font
        public static double GraphTitlesFontSize = 12.0;

        public static int LogoXOrigin = 0;
        public static int LogoYOrigin = 0;

        // AFINAL graph max polynomial order
        public static int MaxPoly = 30;
        // EXTEND FIXED AFFINAL TO ECL FIT
        public static bool AsofEcl = true;

        //Autoprint  prod cat number to start from: 1: Gas 2: Oil 3 Water
        public static int GrfPrintDefault = 1;

        public static bool LogPrint = false;

        public static bool DarkTick = false;

        public static bool BlackGrid = true;

        public static bool EnableGradient = false;    // graph shading chg

        // EOP reset to economic limit
        public static bool EndProjEcl = false;

        public static bool VertShift = false;

        public static bool MonoPrint = false;

        public static bool ShowUnresolvedBMP = true;
        public static bool ShowUnresolvedGrpBMP = true;

        // Minimum decline threshold for each product
        public static double DeclMinGas = 0.0;
        public static double DeclMinOil = 0.0;
        public static double DeclMinWater = 0.0;

        public static bool useProductColors = true;

        // Max. years to display for automatically fitted DCA's
        public static int MaxYearAutoFit = 40;
        public static double MinBFactor = 0;
        public static double MaxBFactor = 6;
        
        //Automatically fit from BOP to EOP
        public static bool AutoFitToEOP = false;

        public static bool FitTestToStandard = false;
        
        public static string FontFamilyName = "Arial";

        public static DaysToMonthsConversion DayToMonthConversion = DaysToMonthsConversion.CalendarDays;

    }
}
