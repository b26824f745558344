using System;

namespace PRIVARA.PHD.EcoEngine
{
    /// <summary>
    /// Static wrappers over PHDPFuncs. Each converts DateTime arguments with GetPHDDate and passes
    /// ref outputs straight through. It returns true only when the underlying call returns 0. On
    /// false, ref outputs hold whatever the underlying call left in them.
    /// </summary>
    public class ParametricFunctions
    {
        public static bool NomToTanEff(double D, ref double Deff)
        {
            return (PHDPFuncs.NomToTanEff(D, ref Deff) == 0);
        }
        public static bool TanEffToNom(double Deff, ref double D)
        {
            return (PHDPFuncs.TanEffToNom(Deff, ref D) == 0);
        }
        public static bool NomToSecEff(double D, double bFact, ref double Deff)
        {
            return (PHDPFuncs.NomToSecEff(D, bFact, ref Deff) == 0);
        }
        public static bool SecEffToNom(double Deff, double bFact, ref double D)
        {
            return (PHDPFuncs.SecEffToNom(Deff, bFact, ref D) == 0);
        }

        public static bool GetArpsQi(DateTime startDate, DateTime endDate, double Qf, double bFact, double decl, double declMin, ref double Qi)
        {
            return (PHDPFuncs.GetArpsQi(PHDPFuncs.GetPHDDate(startDate), PHDPFuncs.GetPHDDate(endDate), Qf, bFact, decl, declMin, ref Qi) == 0);
        }
        /// <summary>
        /// The parameters take endDate first, but the underlying call receives startDate first.
        /// </summary>
        public static bool GetArpsDi(DateTime endDate, DateTime startDate, double Qi, double Qf, double bFact, double dMin, ref double Di)
        {
            return (PHDPFuncs.GetArpsDi(
                PHDPFuncs.GetPHDDate(startDate),
                PHDPFuncs.GetPHDDate(endDate),
                Qi,
                Qf,
                bFact,
                dMin,
                ref Di) == 0);
        }
        public static bool GetArpsYears(double Qi, double Qf, double bFact, double Di, double Dmin, ref double Yrs)
        {
            return (PHDPFuncs.GetArpsYears(Qi, Qf, bFact, Di, Dmin, ref Yrs) == 0);
        }
        public static bool GetArpsIDecl(double currentQ, double Di, double Qi, double bFact, ref double Dnew)
        {
            return (PHDPFuncs.GetArpsIDecl(currentQ, Di, Qi, bFact, ref Dnew) == 0);
        }
        /// <summary>
        /// endSegDate is not passed down. It only filters the result. DminDate is written only when
        /// the found date falls strictly before endSegDate, otherwise false is returned and
        /// DminDate is left unchanged.
        /// </summary>
        public static bool GetArpsDminDate(DateTime startSegDate,
                                    DateTime endSegDate,
                                    double initialD,
                                    double Dmin,
                                    double initialQ,
                                    double bFact,
                                    ref DateTime DminDate)
        {
            PHDPFuncs.PHDDate dDate = new PHDPFuncs.PHDDate();
            if (PHDPFuncs.GetArpsDminDate(PHDPFuncs.GetPHDDate(startSegDate),
                                        initialD,
                                        Dmin,
                                        initialQ,
                                        bFact,
                                        ref dDate) == 0)
            {
                DateTime DD = PHDPFuncs.GetDateTime(dDate);
                // A date equal to endSegDate is also rejected.
                if (DD < endSegDate)
                {
                    // only return results if dmin is found within the current segment, we don't want to return dmins
                    // after this segment!
                    DminDate = DD;
                    return true;
                }
            }
            return false;
        }
        public static bool GetArpsQt(DateTime findDate, DateTime startDate,
            double Qi, double decl, double bFact, double Dmin, ref double Qt)
        {
            return (PHDPFuncs.GetArpsQt(PHDPFuncs.GetPHDDate(findDate),
                                        PHDPFuncs.GetPHDDate(startDate),
                                        Qi,
                                        decl,
                                        bFact,
                                        Dmin,
                                        ref Qt) == 0);
        }
        public static bool GetConstantArpsQi(DateTime newStartDate, DateTime startDate,
            double Qi, double Di,
            double bFact, ref double newQi, ref double newDecl)
        {
            return (PHDPFuncs.GetConstantArpsQi(PHDPFuncs.GetPHDDate(newStartDate),
                                                PHDPFuncs.GetPHDDate(startDate),
                                                Qi,
                                                Di,
                                                bFact,
                                                ref newQi,
                                                ref newDecl) == 0);
        }
        public static bool GetArpsVol(DateTime startDate, DateTime endDate,
            double Qi, double Qt, double Di, double bFact, double dMin, ref double Vol)
        {
            return (PHDPFuncs.GetArpsVol(PHDPFuncs.GetPHDDate(startDate),
                                        PHDPFuncs.GetPHDDate(endDate),
                                        Qi,
                                        Qt,
                                        Di,
                                        bFact,
                                        dMin,
                                        ref Vol) == 0);
        }
        public static bool GetArpsVol2(DateTime startDate, DateTime endDate,
            double Qi, double Di, double bFact, double dMin, ref double Vol)
        {
            return (PHDPFuncs.GetArpsVol2(PHDPFuncs.GetPHDDate(startDate),
                                        PHDPFuncs.GetPHDDate(endDate),
                                        Qi,
                                        Di,
                                        bFact,
                                        dMin,
                                        ref Vol) == 0);
        }

        public static bool GetArpsQfDiVol(DateTime startDate, DateTime endDate,
            double Qi, double bFact, double Vol, double dMin, ref double Di, ref double Qf)
        {
            PHDPFuncs.PHDDate sDate = PHDPFuncs.GetPHDDate(startDate);
            PHDPFuncs.PHDDate eDate = PHDPFuncs.GetPHDDate(endDate);
            return (PHDPFuncs.GetArpsQfDiVol(sDate,
                                            eDate,
                                            Qi,
                                            bFact,
                                            Vol,
                                            dMin,
                                            ref Di,
                                            ref Qf) == 0);
        }

        /// <summary>
        /// Fits a segment through three points and copies the result into seg only on success.
        /// MidDate must lie strictly between StartDate and EndDate. Qmid must lie strictly between
        /// Qi and Qf, either direction: with Qi 100 and Qf 50, Qmid must be in (50, 100).
        /// </summary>
        public static bool BendArpsSegment(double Qi, DateTime StartDate,
            double Qmid, DateTime MidDate,
            double Qf, DateTime EndDate, double Dmin, ref SegStruct seg)
        {
            PHDPFuncs._SegStruct s = new PHDPFuncs._SegStruct();

            if (MidDate <= StartDate || MidDate >= EndDate)
                return false;
            if (Qi > Qf)
            {
                if (Qmid >= Qi || Qmid <= Qf)
                    return false;
            }
            else
            {
                // Qi equal to Qf lands here, and no Qmid can satisfy both bounds, so equal end
                // rates always return false.
                if (Qmid <= Qi || Qmid >= Qf)
                    return false;
            }
            if (PHDPFuncs.BendArpsSegment(
                                    Qi,
                                    PHDPFuncs.GetPHDDate(StartDate),
                                    Qmid,
                                    PHDPFuncs.GetPHDDate(MidDate),
                                    Qf,
                                    PHDPFuncs.GetPHDDate(EndDate),
                                    Dmin,
                                    ref s) == 0)
            {
                // PHDDate fields are converted back to DateTime. The other fields are copied as
                // they are.
                seg.Qi = s.Qi;
                seg.StartDate = PHDPFuncs.GetDateTime(s.StartDate);
                seg.Qf = s.Qf;
                seg.EndDate = PHDPFuncs.GetDateTime(s.EndDate);
                seg.bFactor = s.bFactor;
                seg.Di = s.Di;

                return true;
            }
            return false;
        }

        /// <summary>
        /// endDate comes first both here and in the underlying call.
        /// </summary>
        public static bool GetLinTimDi(DateTime endDate, DateTime startDate,
            double Qi, double Qf, ref double Di)
        {
            return (PHDPFuncs.GetLinTimDi(PHDPFuncs.GetPHDDate(endDate),
                                        PHDPFuncs.GetPHDDate(startDate),
                                        Qi,
                                        Qf,
                                        ref Di) == 0);
        }
        public static bool GetLinTimQi(DateTime endDate, DateTime startDate,
            double Qf, double decl, ref double Qi)
        {
            return (PHDPFuncs.GetLinTimQi(PHDPFuncs.GetPHDDate(endDate),
                                        PHDPFuncs.GetPHDDate(startDate),
                                        Qf,
                                        decl,
                                        ref Qi) == 0);
        }
        public static bool GetLinTimQt(DateTime findDate, DateTime startDate,
            double Qi, double decl, ref double Qf)
        {
            return (PHDPFuncs.GetLinTimQt(PHDPFuncs.GetPHDDate(findDate),
                                        PHDPFuncs.GetPHDDate(startDate),
                                        Qi,
                                        decl,
                                        ref Qf) == 0);
        }
        public static bool GetLinTimVol(DateTime startDate, DateTime endDate,
            double Qi, double Qf, ref double Vol)
        {
            return (PHDPFuncs.GetLinTimVol(PHDPFuncs.GetPHDDate(startDate),
                                            PHDPFuncs.GetPHDDate(endDate),
                                            Qi,
                                            Qf,
                                            ref Vol) == 0);
        }
        public static bool GetLinTimYears(double Qi, double Qf, double decl, ref double Yrs)
        {
            return (PHDPFuncs.GetLinTimYears(Qi, Qf, decl, ref Yrs) == 0);
        }
        public static bool GetSEDMQt(double Qi, DateTime start, DateTime end,
            double tau, double n, ref double Qt)
        {
            return (PHDPFuncs.GetSEDMQt(Qi,
                                        PHDPFuncs.GetPHDDate(start),
                                        PHDPFuncs.GetPHDDate(end),
                                        tau,
                                        n,
                                        ref Qt) == 0);
        }
        public static bool GetSEDMVol(double Qi, DateTime start, DateTime end,
            double tau, double n, ref double Vol)
        {
            return (PHDPFuncs.GetSEDMVol(Qi,
                                        PHDPFuncs.GetPHDDate(start),
                                        PHDPFuncs.GetPHDDate(end),
                                        tau,
                                        n,
                                        ref Vol) == 0);
        }
        public static bool GetSEDMYears(double Qi, double Qf, DateTime start,
            double tau, double n, ref double years)
        {
            return (PHDPFuncs.GetSEDMYears(Qi,
                                        Qf,
                                        PHDPFuncs.GetPHDDate(start),
                                        tau,
                                        n,
                                        ref years) == 0);
        }
        public static bool GetSEDMTau(double Qi, double Qf, DateTime start, DateTime end,
            double n, ref double tau)
        {
            return (PHDPFuncs.GetSEDMTau(Qi,
                                    Qf,
                                    PHDPFuncs.GetPHDDate(start),
                                    PHDPFuncs.GetPHDDate(end),
                                    n,
                                    ref tau) == 0);
        }
        public static bool GetSEDMQi(double Qf, DateTime start, DateTime end,
            double tau, double n, ref double Qi)
        {
            return (PHDPFuncs.GetSEDMQi(Qf,
                                    PHDPFuncs.GetPHDDate(start),
                                    PHDPFuncs.GetPHDDate(end),
                                    tau,
                                    n,
                                    ref Qi) == 0);
        }
        /// <summary>
        /// Returns the underlying result directly, with no success flag.
        /// </summary>
        public static double EvaluateV2Formula(String formula)
        {
            return PHDPFuncs.EvaluateV2Formula(formula);
        }

        /// <summary>
        /// Qi, Di, bFact, Dmin and Qf are passed by ref and may be changed by the underlying call
        /// even when it fails. EndDate is written back only on success.
        /// </summary>
        public static bool ValidateArps(DateTime StartDate, ref double Qi,
            ref double Di, ref double bFact, ref double Dmin, ref double Qf, ref DateTime EndDate)
        {
            PHDPFuncs.PHDDate ed = PHDPFuncs.GetPHDDate(EndDate);

            if (PHDPFuncs.ValidateArps(
                                    PHDPFuncs.GetPHDDate(StartDate),
                                    ref Qi,
                                    ref Di,
                                    ref bFact,
                                    ref Dmin,
                                    ref Qf,
                                    ref ed) == 0)
            {

                EndDate = PHDPFuncs.GetDateTime(ed);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as ValidateArps. The doubles pass straight through, and EndDate is replaced
        /// only when the call returns 0.
        /// </summary>
        public static bool ValidateLinTime(DateTime StartDate,
                                           ref double Qi,
                                           ref double Decl,
                                           ref double Qf,
                                           ref DateTime EndDate)
        {
            PHDPFuncs.PHDDate ed = PHDPFuncs.GetPHDDate(EndDate);

            if (PHDPFuncs.ValidateLinTime(PHDPFuncs.GetPHDDate(StartDate),
                                    ref Qi,
                                    ref Decl,
                                    ref Qf,
                                    ref ed) == 0)
            {

                EndDate = PHDPFuncs.GetDateTime(ed);

                return true;
            }
            return false;

        }

        /// <summary>
        /// All five values are passed by ref and may be changed by the underlying call.
        /// </summary>
        public static bool ValidateLinCum(ref double Qi, ref double Qf,
                                        ref double Decl, ref double BegCum, ref double EndCum)
        {
            return (PHDPFuncs.ValidateLinCum(ref Qi,
                ref Qf,
                ref Decl,
                ref BegCum,
                ref EndCum)==0);

        }

        public static bool ValidateLogCum(ref double Qi, ref double Qf,
                                        ref double Decl, ref double BegCum, ref double EndCum)
        {
            return (PHDPFuncs.ValidateLogCum(ref Qi,
                ref Qf,
                ref Decl,
                ref BegCum,
                ref EndCum) == 0);
        }


        public static bool GetLinCumVCum(double Qi, double Qf,
                                        double FindCum,double BegCum, double EndCum,ref double Q)
        {
            return (PHDPFuncs.GetLinCumVCum(Qi,Qf,FindCum,BegCum,EndCum,ref Q)==0);
        }


        public static bool GetLogCumVCum(double Qi, double Qf,
                                        double FindCum,double BegCum, double EndCum,ref double Q)
        {
            return (PHDPFuncs.GetLogCumVCum(Qi,Qf,FindCum,BegCum,EndCum,ref Q)==0);
        }


        /// <summary>
        /// The Cum helpers each solve for the one ref value from the others, with the ref parameter
        /// as the result.
        /// </summary>
        public static bool GetLinCumDecl(double Qi, double Qf,
            double BegCum, double EndCum,ref double decl)
        {
            return (PHDPFuncs.GetLinCumDecl(Qi,Qf,BegCum,EndCum,ref decl)==0);
        }

        public static bool GetLinCumQi(double BegCum, double EndCum, double Qf,
            double decl, ref double Qi)
        {
            return (PHDPFuncs.GetLinCumQi(BegCum,EndCum,Qf,decl,ref Qi)==0);
        }

        public static bool GetLinCumQf(double Qi, double BegCum, double EndCum,
            double decl, ref double Qf)
        {
            return (PHDPFuncs.GetLinCumQf(Qi,BegCum,EndCum,decl,ref Qf)==0);
        }

        public static bool GetLinCumEndCum(double Qi, double Qf, double BegCum,
            double decl, ref double EndCum)
        {
            return (PHDPFuncs.GetLinCumEndCum(Qi,Qf,BegCum,decl,ref EndCum)==0);
        }

        public static bool GetLinCumBegCum(double Qi, double Qf,
            double decl, double EndCum, ref double BegCum)
        {
            return (PHDPFuncs.GetLinCumBegCum(Qi,Qf,decl,EndCum,ref BegCum)==0);
        }

        public static bool GetLogCumDecl(double Qi, double Qf,
            double BegCum, double EndCum,ref double decl)
        {
            return (PHDPFuncs.GetLogCumDecl(Qi,Qf,BegCum,EndCum,ref decl)==0);
        }

        public static bool GetLogCumQi(double BegCum, double EndCum, double Qf,
            double decl, ref double Qi)
        {
            return (PHDPFuncs.GetLogCumQi(BegCum,EndCum,Qf,decl,ref Qi)==0);
        }

        public static bool GetLogCumQf(double Qi, double BegCum, double EndCum,
            double decl, ref double Qf)
        {
            return (PHDPFuncs.GetLogCumQf(Qi,BegCum,EndCum,decl,ref Qf)==0);
        }

        public static bool GetLogCumEndCum(double Qi, double Qf, double BegCum,
            double decl, ref double EndCum)
        {
            return (PHDPFuncs.GetLogCumEndCum(Qi,Qf,BegCum,decl,ref EndCum)==0);
        }

        public static bool GetLogCumBegCum(double Qi, double Qf,
            double decl, double EndCum, ref double BegCum)
        {
            return (PHDPFuncs.GetLogCumBegCum(Qi,Qf,decl,EndCum,ref BegCum)==0);
        }
    }   // end of class ParametricFunctions
}   // end of namespace PRIVARA.PHD.EcoEngine
