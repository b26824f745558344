using System;
using System.Runtime.InteropServices;

namespace PRIVARA.PHD.EcoEngine
{
#pragma warning disable 1591
    /// <summary>
    /// P/Invoke entry points into the native decline-curve library, plus conversions between
    /// DateTime and its date struct. Most functions return an int status and write their result
    /// through ref parameters.
    /// </summary>
    internal class PHDPFuncs
    {
        /// <summary>
        /// Sequential layout keeps the field order and sizes that the native side reads. Changing
        /// any field's type or order breaks every call that passes a date.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PHDDate
        {
            public UInt32 year;
            public UInt16 month;
            public UInt16 day;
            public UInt16 hour;
            public UInt16 minute;
            public UInt32 second;
        }

        /// <summary>
        /// One decline segment as filled by BendArpsSegment. Its layout has to match the native
        /// struct field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)] public struct _SegStruct
        {
            public double Qi;
            public PHDDate StartDate;
            public double Qf;
            public PHDDate EndDate;
            public double Di;
            public double bFactor;
        }

        /// <summary>
        /// Returns an int rather than bool, which avoids the 4-byte BOOL marshalling rules. The
        /// default tolerance is 1e-06.
        /// </summary>
        [DllImport("PHDPFuncs.dll")]
        public static extern int IsEqual(double val1, double val2, double test = 1e-06);

        [DllImport("PHDPFuncs.dll")]
        public static extern int IsZero(double val, double test = 1e-06);

        //UNIT CONVERTING ROUTINES
        //nominal to tangent
        [DllImport("PHDPFuncs.dll")]
        public static extern int NomToTanEff(double D, ref double Deff);
        [DllImport("PHDPFuncs.dll")]
        public static extern int TanEffToNom(double Deff, ref double D);
        //nominal to secant
        [DllImport("PHDPFuncs.dll")]
        public static extern int NomToSecEff(double D, double bFact, ref double Deff);
        [DllImport("PHDPFuncs.dll")]
        public static extern int SecEffToNom(double Deff, double bFact, ref double D);

//--------------------------------------------------
//ARPS DECLINE CALCULATIONS
//WITH TRANSITION TO EXPONENTIAL DECLINE
//--------------------------------------------------

//get Qt given qi
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsQt(PHDDate FindDate, PHDDate StartDate, double Qi, double Di, double bFact, double Dmin, ref double Qt);

//get Di
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsDi(PHDDate startDate, PHDDate endDate, double Qi, double Qf, double bFact, double Dmin, ref double Di);

        /// <summary>
        /// Unlike the other Arps calls this takes no dates; it works only from rates and
        /// parameters.
        /// </summary>
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsIDecl(double Qt, double Di, double Qi, double bFact, ref double decl);

//get date of switch to exponential
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsDminDate(PHDDate StartDate, double Di, double Dmin, double Qi, double bFact, ref PHDDate DminDate);

//get Qi
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsQi(PHDDate StartDate, PHDDate EndDate, double Qf, double bFact, double Di, double Dmin, ref double Qi);

//get Duration given Qi
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsYears(double Qi, double Qf, double bFact, double Di, double Dmin, ref double Yrs);

//get volumes between dates
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsVol(PHDDate StartDate, PHDDate EndDate, double Qi, double Qt, double Di, double bFact, double Dmin, ref double Vol);
//get volumes between dates with Qi derived from Qt at startdate
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsVol2(PHDDate StartDate, PHDDate EndDate, double Qi, double Di, double bFact, double Dmin, ref double Vol);

//get qf with volume and qi given
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsQfVol(double Qi, double Di, double bFact, double Vol, double Dmin, ref double Qf);


        //get qi at angle for a new start date
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetConstantArpsQi(PHDDate NewStartDate, PHDDate StartDate, double Qi, double Di, double bFact, ref double NewQi, ref double NewDi);

        /// <summary>
        /// Fits a segment through a start, mid and end point and writes it into seg. The struct is
        /// passed by ref so the native code can fill it.
        /// </summary>
        [DllImport("PHDPFuncs.dll")]
        public static extern int BendArpsSegment(double Qi, PHDDate StartDate, double Qmid, PHDDate MidDate, double Qf, PHDDate EndDate, double Dmin, ref _SegStruct seg);


//ARPS METHOD ROUTINES
//----Q are dollars or volumes per cake yrs

//given qi, bfactor and volume delq and endingdate get initial decline in yrs
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetArpsQfDiVol(PHDDate StartDate, PHDDate EndDate, double Qi, double bFact, double Vol, double Dmin, ref double Di, ref double Qf);

//--------------------------------------------------
//LINEAR TIME CALCULATIONS APPLIED TO ALL DECLINE TYPES
//--------------------------------------------------

//get initial rate from final rate at end date and parms
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinTimQi(PHDDate EndDate, PHDDate StartDate, double Qf, double Decl, ref double Qi);

//get rate at new date given start date and initial rate and parms, qi has to be calced at "old" start date before calling
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinTimQt(PHDDate FindDate, PHDDate StartDate, double Qi, double Decl, ref double Qt);

//get duration between Qi and Qf
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinTimYears(double Qi, double Qf, double Decl, ref double Yrs);

//get Di that delivers Qf after YrEffdate
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinTimDi(PHDDate EndDate, PHDDate StartDate, double Qi, double Qf, ref double Di);

//calc volume between dates
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinTimVol(PHDDate StartDate, PHDDate EndDate, double Qi, double Qf, ref double Vol);

//--------------------------------------------------
//LOGISTIC & LINEAR CUM CALCULATIONS
//--------------------------------------------------

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLogCumVCum(double Qi, double Qf, double FindCum, double BegCum, double EndCum, ref double cumVal);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLogCum(double Qi, double Qf, double cum1, double cum2, double Cumi, double Cumf, ref double cumVal);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinCumVCum(double Qi, double Qf, double FindCum, double BegCum, double EndCum, ref double cumVal);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinCum(double Qi, double Qf, double cum1, double cum2, double Cumi, double Cumf, ref double cumVal);

//--------------------------------------------------
//SEDM PARIDAL CALCULATIONS
//--------------------------------------------------
//GET RATE AT specified date
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetSEDMQt(double Qi, PHDDate start, PHDDate end, double tau, double n, ref double Qt);

//GET VOL between dates
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetSEDMVol(double Qi, PHDDate start, PHDDate end, double tau, double n, ref double Vol);

//get duration between rates given qi
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetSEDMYears(double Qi, double Qf, PHDDate start, double tau, double n, ref double years);

//get tau between dates and rate at start date and interval rate
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetSEDMTau(double Qi, double Qf, PHDDate start, PHDDate end, double n, ref double tau);

//get Qi needed at intial date to achieve target rate after interval
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetSEDMQi(double Qf, PHDDate start, PHDDate end, double tau, double n, ref double Qi);


//--------------------------------------------------
//VALIDATE ROUTIINES FOR EACH DECLINE TYPE
//IMPOSE LIMIT RULES ON PARAMETERS
//ANY INPUT VALUE MAY BE MODIFIED
//--------------------------------------------------
        [DllImport("PHDPFuncs.dll")]
        public static extern int ValidateArps(PHDDate StartDate, ref double Qi, ref double Di, ref double bFact, ref double Dmin, ref double Qf, ref PHDDate EndDate);

        /// <summary>
        /// Like ValidateArps, every ref argument here may come back changed to satisfy limit rules,
        /// so callers must reread them after the call.
        /// </summary>
        [DllImport("PHDPFuncs.dll")]
        public static extern int ValidateLinTime(PHDDate StartDate, ref double Qi, ref double Decl, ref double Qf, ref PHDDate EndDate);

        [DllImport("PHDPFuncs.dll")]
        public static extern int ValidateLinCum(ref double Qi, ref double Qf, ref double Decl, ref double BegCum, ref double EndCum);

        [DllImport("PHDPFuncs.dll")]
        public static extern int ValidateLogCum(ref double Qi, ref double Qf, ref double Decl, ref double BegCum, ref double EndCum);

//--------------------------------------------------
//GET RATE FOR TYPE
//USING LIN CUM INPUTS
//--------------------------------------------------
        //get linear cum decline rate
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinCumDecl(double Qi, double Qf, double BegCum, double EndCum, ref double decl);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinCumQi(double BegCum, double EndCum, double Qf, double decl, ref double Qi);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinCumQf(double Qi, double BegCum, double EndCum, double decl, ref double Qf);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinCumEndCum(double Qi, double Qf, double BegCum, double decl, ref double EndCum);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLinCumBegCum(double Qi, double Qf, double decl, double EndCum, ref double BegCum);

        //--------------------------------------------------
        //GET RATE FOR TYPE
        //USING LOG CUM INPUTS
        //--------------------------------------------------
        //get log cum decline rate
        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLogCumDecl(double Qi, double Qf, double BegCum, double EndCum, ref double decl);


        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLogCumQi(double BegCum, double EndCum, double Qf, double decl, ref double Qi);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLogCumQf(double Qi, double BegCum, double EndCum, double decl, ref double Qf);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLogCumEndCum(double Qi, double Qf, double BegCum, double decl, ref double EndCum);

        [DllImport("PHDPFuncs.dll")]
        public static extern int GetLogCumBegCum(double Qi, double Qf, double decl, double EndCum, ref double BegCum);

        //----------------------------------------------------------------------------
        // ValCalc V2 formula evaluation
        //----------------------------------------------------------------------------
        [DllImport("PHDPFuncs.dll", CharSet = CharSet.Ansi)]
        public static extern double EvaluateV2Formula(string formula);

        //----------------------------------------------------------------------------
        // C# Conversion Methods - these will do the proper conversion needed to pass
        //  to the DLL
        //----------------------------------------------------------------------------
        public static PRIVARA.PHD.EcoEngine.PHDPFuncs.PHDDate GetPHDDate(DateTime d)
        {
            // Milliseconds are dropped, so converting a DateTime to a PHDDate and back truncates
            // it to whole seconds.
            PHDDate returnDate = new PHDDate();
            returnDate.year = (uint)d.Year;
            returnDate.month = (ushort)d.Month;
            returnDate.day = (ushort)d.Day;
            returnDate.hour = (ushort)d.Hour;
            returnDate.minute = (ushort)d.Minute;
            returnDate.second = (uint)d.Second;
            return returnDate;
        }

        public static DateTime GetDateTime(PRIVARA.PHD.EcoEngine.PHDPFuncs.PHDDate p)
        {
            // Throws ArgumentOutOfRangeException if the native side returns an out-of-range field,
            // such as month 0, which is what an all-default PHDDate holds.
            return new DateTime((int)p.year, p.month, p.day, p.hour, p.minute, (int)p.second);
        }
    }
}
