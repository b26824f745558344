/*
 * Static calculation helpers for gas wells. Three correlations give a critical gas velocity from
 * surface tension and from liquid and gas densities. CriticalVelocityToCriticalFlowRate then turns
 * that velocity into a rate using tubing area, pressure, temperature and z factor. Density helpers
 * supply inputs from gas gravity, pressure or API gravity. The z factor comes from one of two
 * routes: a closed-form fit of reduced pressure and temperature
 * (PseudoCriticalPressure/Temperature, then CriticalPressure/Temperature, then ZFactor), or a
 * Newton iteration in CalcZFactor fed by gravity-based pseudo-critical values. No state is shared
 * between methods, and the test methods run fixed inputs through the closed-form chain.
 */
using System;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Critical flow rate calculations; combines the critical velocity equations and their helpers.
    /// Should work for oil or gas wells
    /// </summary>
    public static class CriticalFlowRateCls
    {
        /// <summary>
        /// Computes coefficient × surface tension^0.25 × (liquid density − gas density)^0.25 / gas
        /// density^0.5. The Coleman and Nosseir variants below keep this form and change only the
        /// coefficient and, for Nosseir, the denominator.
        /// </summary>
        public static double TurnerCriticalVelocity(double surfaceTensionOfLiqToGasinDynesPerCm, double densityLiquid, double densityGas)
        {
            // Holds the plain liquid-minus-gas difference, not a square. If gas density exceeds
            // liquid density, Math.Pow of the negative value to 0.25 yields NaN, and zero gas
            // density gives infinity.
            double diffSquared = densityLiquid - densityGas;
            return 1.912 * (Math.Pow(surfaceTensionOfLiqToGasinDynesPerCm, 0.25) * Math.Pow(diffSquared, 0.25)) / Math.Pow(densityGas, 0.5);
        }

        public static double ColemanCriticalVelocity(double surfaceTensionOfLiqToGasinDynesPerCm, double densityLiquid, double densityGas)
        {
            double diffSquared = densityLiquid - densityGas;
            // Same form as TurnerCriticalVelocity with a smaller coefficient, so for equal inputs
            // the result is 1.593/1.912, about 83% of Turner's.
            return 1.593 * (Math.Pow(surfaceTensionOfLiqToGasinDynesPerCm, 0.25) * Math.Pow(diffSquared, 0.25)) / Math.Pow(densityGas, 0.5);
        }

        public static double NosseirsCriticalVelocity(double surfaceTensionOfLiqToGasinDynesPerCm, double densityLiquid,
             double densityGas)
        {
            double diffSquared = densityLiquid - densityGas;
            // Unlike the other two correlations, this divides by the square root of liquid density
            // rather than gas density.
            return 1.938 * (Math.Pow(surfaceTensionOfLiqToGasinDynesPerCm, 0.25) * Math.Pow(diffSquared, 0.25)) / Math.Pow(densityLiquid, 0.5);
        }

        public static double CriticalVelocityToCriticalFlowRate(double criticalVelocityInFeetPerSec, double pressureInPSIA,
            double tubingDiaInInches, double degR, double zFactor)
        {
            // Example: 2 in tubing gives 2/12/2 ≈ 0.0833 ft radius and π × 0.0833² ≈ 0.0218 ft² of
            // flow area.
            double radiusInFeet = (tubingDiaInInches / 12) / 2;
            double areaInFeetSquared = Math.PI * Math.Pow(radiusInFeet, 2);
            // The rate grows linearly with pressure, velocity and area and falls with temperature
            // and z factor; zero degR or zFactor divides by zero.
            return (3.06 * pressureInPSIA * criticalVelocityInFeetPerSec * areaInFeetSquared) / (degR * zFactor);
        }

        public static double GasGravityToGasDensity(double gasGravity, double degR, double zFactor, double pressureInPSIA)
        {
            // Uses the same pressure/(temperature × z) term as CriticalVelocityToCriticalFlowRate,
            // so both expect temperature on the same scale.
            return (2.699 * gasGravity * pressureInPSIA) / (degR * zFactor);
        }

        public static double AvergeGasDensityFromPressure(double pressureInPSIA)
        {
            // A linear shortcut that uses pressure alone, ignoring temperature, gravity and z
            // factor; 1000 psia gives 3.1.
            return pressureInPSIA * 0.0031;
        }

        public static double APIGravityToSpecificGravity(double APIGravity)
        {
            // Example: API 10 gives 141.5/141.5 = 1.0, and higher API values give lower specific
            // gravity.
            return 141.5 / (APIGravity + 131.5);
        }

        public static double LiquidSpecificGravityToDensity(double specificGravityOfLiquid)
        {
            // A specific gravity of 1.0 gives 62.4, and the result scales linearly from there.
            return specificGravityOfLiquid * 62.4;
        }

        //Source -- MARTIN K. STARLING Ph.D THESIS 
        public static double ZFactor(double critPressure, double critTemp)
        {
            // Inputs are reduced values, meaning pressure and temperature each divided by a
            // pseudo-critical value as CriticalPressure and CriticalTemperature produce them.
            // critTemp below 0.92 makes this square root NaN, and critTemp of exactly 0.86 divides
            // by zero in B.
            double A = 1.39 * (Math.Pow(critTemp - 0.92, 0.5)) - 0.36 * critTemp - 0.101;
            double B = (0.62 - 0.23 * critTemp) * critPressure +
                (0.066 / (critTemp - 0.86) - 0.037) * Math.Pow(critPressure, 2) +
                ((0.32 / (Math.Pow(10, (9 * (critTemp - 1)))))) * Math.Pow(critPressure, 6);
            double C = 0.132 - 0.32 * Math.Log10(critTemp);
            double D = Math.Pow(10, 0.3106 - 0.49 * critTemp + 0.1824 * Math.Pow(critTemp, 2));
            // Result is A + (1 − A)/e^B + C·p^D. In TestZFactor, reduced pressure ≈ 7.17 and
            // reduced temperature ≈ 1.946 are expected to round to 0.996 here.
            return A + (1 - A) / Math.Exp(B) + C * Math.Pow(critPressure, D);
        }

        public static double PseudoCriticalPressure(double specificGravityGas, double moleFracNitrogen,
            double MoleFracCarbonDioxide, double MoleFracHydrogenSulfide)
        {
            // Linear in gravity measured from 0.5 and in each mole fraction. The test inputs
            // (0.65, 0.1, 0.08, 0.02) give 678 − 7.5 − 20.67 + 35.2 + 12.13 ≈ 697.16.
            return 678 - 50 * (specificGravityGas - 0.5) - 206.7 * moleFracNitrogen +
                440.0 * MoleFracCarbonDioxide + 606.7 * MoleFracHydrogenSulfide;
        }

        public static double PseudoCriticalTemperature(double specificGravityGas, double moleFracNitrogen,
             double MoleFracCarbonDioxide, double MoleFracHydrogenSulfide)
        {
            // Same form as PseudoCriticalPressure; the test inputs give 326 + 47.36 − 24 − 6.66 +
            // 2.67 ≈ 345.36.
            return 326 + 315.7 * (specificGravityGas - 0.5) - 240 * moleFracNitrogen -
                   83.3 * MoleFracCarbonDioxide + 133.3 * MoleFracHydrogenSulfide;
        }

        public static double CriticalPressure(double pressurePSIA, double pseudoCriticalPressure)
        {
            // Example: 5000 psia over 697.16 gives a reduced pressure of about 7.17.
            return pressurePSIA / pseudoCriticalPressure;
        }

        public static double CriticalTemperature(double degF, double pseudoCriticalTemperature)
        {
            // Adds 460 to the Fahrenheit value before dividing, so 212 °F over 345.36 gives
            // 672/345.36 ≈ 1.946.
            return (degF + 460) / pseudoCriticalTemperature;
        }

        //test method for the z factor equation
        public static bool TestZFactor()
        {

            double resPressPSIA = 5000;
            double resTempDegF = 212;
            double gasGrav = 0.65;
            double moleFracNitrogen = 0.1;
            double MoleFracCarbonDioxide = 0.08;
            double MoleFracHydrogenSulfide = 0.02;

            double pseudoCritPressPSIA = PseudoCriticalPressure(gasGrav, moleFracNitrogen,
             MoleFracCarbonDioxide, MoleFracHydrogenSulfide);
            double pseudoCritTempDegR = PseudoCriticalTemperature(gasGrav, moleFracNitrogen,
             MoleFracCarbonDioxide, MoleFracHydrogenSulfide);

            double critPressure = CriticalPressure(resPressPSIA, pseudoCritPressPSIA);
            double critTemp = CriticalTemperature(resTempDegF, pseudoCritTempDegR);

            // Compares exact doubles after rounding to four places, so the test passes only when
            // the rounded z factor equals 0.996.
            return (Math.Round(ZFactor(critPressure, critTemp), 4) == 0.996);
        }

        //unit test for critical pressure and critical temperature.. believe these work nothing to compare them to
        public static bool TestCriticalPressureAndTemp()
        {
            double resPressPSIA = 5000;
            double resTempDegF = 180;
            double gasGrav = 0.65;
            double moleFracNitrogen = 0.1;
            double MoleFracCarbonDioxide = 0.08;
            double MoleFracHydrogenSulfide = 0.02;

            double pseudoCritPressPSIA = PseudoCriticalPressure(gasGrav, moleFracNitrogen,
                MoleFracCarbonDioxide, MoleFracHydrogenSulfide);
            double pseudoCritTempDegR = PseudoCriticalTemperature(gasGrav, moleFracNitrogen,
                MoleFracCarbonDioxide, MoleFracHydrogenSulfide);

            double critPressure = CriticalPressure(resPressPSIA, pseudoCritPressPSIA);
            double critTemp = CriticalTemperature(resTempDegF, pseudoCritTempDegR);

            return false;
        }

        public static bool ZFactor(double gasGrav, double resPressurePSIA, double resTempDegR, out double zFactor)
        {
            // Estimates pseudo-critical pressure and temperature from gas gravity alone with
            // quadratics, leaving out the nitrogen, CO2 and H2S terms; gravity 0.65 gives about
            // 670.13 and 365.11.
            double calculatedPseudoCriticalPresPSIA = 756.8 - (131 * gasGrav) - (3.6 * (Math.Pow(gasGrav, 2)));
            double calculatedPseudoCriticalTempDeg = 169.2 + (349.5 * gasGrav) - (74 * (Math.Pow(gasGrav, 2)));

            // resTempDegR is passed on unchanged, with no 460 added as CriticalTemperature does.
            // The return value is CalcZFactor's convergence flag, and on false zFactor is 1.
            return CalcZFactor(resPressurePSIA, resTempDegR, calculatedPseudoCriticalPresPSIA,
                calculatedPseudoCriticalTempDeg, out zFactor);
        }

        public static bool CalcZFactor(double Pres, double Temp, double CritPres, double CritTemp, out double zFactor)
        {
            // Abstract:  This function is used to calculate the z factor.
            // Documentation.  Applied Petroleum Reservoir Engineering, B. C. Craft, Second Edition
            // Revised by M. F. Hawkins Jr.  Prentice Hall PTR, Upper Saddle River, New Jersey 07458, Page 29
            zFactor = 1;

            // zFactor, already set to 1, is the starting guess for the iteration; B1 to B11 are
            // fixed coefficients of the equation solved below.
            double B1 = 0.3265;
            double B2 = -1.07;
            double B3 = -0.5339;
            double B4 = 0.01569;
            double B5 = -0.05165;
            double B6 = 0.5475;
            double B7 = -0.7361;
            double B8 = 0.1844;
            double B9 = 0.1056;
            double B10 = 0.6134;
            double B11 = 0.721;
            // A, B and D depend only on Tr, so they are computed once and stay fixed across
            // iterations.
            double Pr = Pres / CritPres;
            double Tr = Temp / CritTemp;
            double A = B1 + (B2 / Tr) + (B3 / (Math.Pow(Tr, 3))) + (B4 / (Math.Pow(Tr, 4))) + (B5 / (Math.Pow(Tr, 5)));
            double B = B6 + (B7 / Tr) + (B8 / (Math.Pow(Tr, 2)));
            double D = B9 * (B7 / Tr + B8 / (Math.Pow(Tr, 2)));
            double LastZ, C, E, BigY, dm, dbigY, deriv;
            int i = 0;

            // Newton iteration on z: each pass evaluates the residual dm at the current z and its
            // derivative deriv, then steps by −dm/deriv.
            do
            {
                LastZ = zFactor;
                // BigY depends on the current z, so it and E, C and dbigY are recomputed every
                // pass.
                BigY = 0.27 * Pr / (LastZ * Tr);
                E = B11 * (Math.Pow(BigY, 2));
                C = B10 * (1 + E) * ((Math.Pow(BigY, 2)) / (Math.Pow(Tr, 3))) * Math.Exp(-E);
                dbigY = (2 * B10 * BigY / (Math.Pow(Tr, 3))) * (1 + E - (Math.Pow(E, 2))) * Math.Exp(-E);
                dm = LastZ - (1 + A * BigY + B * (Math.Pow(BigY, 2)) - D * (Math.Pow(BigY, 5)) + C);
                deriv = 1 + (A * BigY / LastZ) + (2 * B * Math.Pow(BigY, 2) / LastZ) -
                    5 * D * Math.Pow(BigY, 5) / LastZ + dbigY * BigY / LastZ;
                // LastZ is reused here to hold the Newton step, not the previous z.
                LastZ = -dm / deriv;
                zFactor = zFactor + LastZ;
                // Converged once the step is below 0.00001; zFactor already includes that step.
                if (Math.Abs(LastZ) < 0.00001)
                {
                    return true;
                }
                i++;
            } while (i <= 100);
            // After 101 passes (i from 0 to 100) without convergence, the partial result is
            // dropped: zFactor goes back to 1 and false is returned.
            zFactor = 1;
            return false;
        }
    }
}
