using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.Graphics
{
    /// <summary>Decline conversions between nominal and effective declines, done by the economics engine.</summary>
    public static partial class GraphUtil
    {
        public static double ConvertNominalToTanEffectiveDecline(double nominalDecline)
        {
            double effectiveDecline = 0.0;
            ParametricFunctions.NomToTanEff(nominalDecline, ref effectiveDecline);
            return effectiveDecline;
        }

        public static double ConvertTanEffectiveToNominalDecline(double effectiveDecline)
        {
            double nominalDecline = 0.0;
            ParametricFunctions.TanEffToNom(effectiveDecline, ref nominalDecline);
            return nominalDecline;
        }

        public static double ConvertNominalToSecantDecline(double nominalDecline, double bFactor)
        {
            double effectiveDecline = 0.0;
            ParametricFunctions.NomToSecEff(nominalDecline, bFactor, ref effectiveDecline);
            return effectiveDecline;
        }
    }
}
