/*
 * Fits a stretched-exponential decline, y = Qi*exp(-(t/tau)^n), on top of the LMA fitter. The
 * model reads its data from the public xVal and yVal arrays, starting after _dateOffset, and
 * converts each x to years elapsed since the first sample used. QiNdx, NNdx and TauNdx must be set
 * to the slots returned when the parameters are registered, because the model and its derivatives
 * look up the values through them. EstimateTau and EstimateN derive starting guesses from the
 * first and last points.
 */
using PRIVARA.ViewModels.Classes;
using System;

namespace PRIVARA.Graphics
{
    public class SEDMFitLM : LMA
    {
        // all dates have to be converted to years; therefore, the date value always has to be set on this object
        int _dateOffset = -1;
        // param[0]=Qi = qt
        // param[1] = n
        // param[2] = tau
        public int QiNdx = -1;
        public int NNdx = -1;
        public int TauNdx = -1;
        public double[] xVal;
        public double[] yVal;

        public void SetDateOffset(Int32 dateOffset)
        {
            _dateOffset = dateOffset;
        }

        /// <summary>
        /// With _dateOffset -1 and xVal {0, 30, 60, ...}, GetX(2) is (60-0)/DAYS_PER_YEAR, so the
        /// time axis always starts at 0.
        /// </summary>
        public override double GetX(Int32 i)
        {
            return (xVal[_dateOffset + 1 + i] - xVal[_dateOffset + 1]) / GlobalConst.DAYS_PER_YEAR;
        }

        public override double GetStartMonthOffset()
        {
            return xVal[_dateOffset + 1];
        }
        public override double GetY(Int32 i)
        {
            return yVal[_dateOffset + 1 + i];
        }

        public override double yCalc(double t, double[] a, ref bool errorFlag)
        {
            double y = 0.0;
            double Qi = GetParameterValue(QiNdx, a);
            double tau = GetParameterValue(TauNdx, a);
            double n = GetParameterValue(NNdx, a);
            try
            {
                double exponent = -1.0 * Math.Pow(t, n) * Math.Pow(tau, -n);
                y = Qi * Math.Exp(exponent);
            }
            catch
            {
                errorFlag = true;
            }
            return y;
        }

        /// <summary>
        /// Returns the derivative of y for the slot matched by parameterIndex: exp(e) for Qi,
        /// Qi*exp(e)*n*t^n*tau^(-n-1) for tau, and -Qi*exp(e)*(t/tau)^n*ln(t/tau) for n, where e is
        /// the exponent.
        /// </summary>
        public override double GetPartialDerivative(double t, double[] a, Int32 parameterIndex, ref bool errorFlag)
        {
            double Qi = GetParameterValue(QiNdx, a);
            double tau = GetParameterValue(TauNdx, a);
            double n = GetParameterValue(NNdx, a);
            var exponent = -1.0 * Math.Pow(t, n) * Math.Pow(tau, -n);
            if (parameterIndex == QiNdx)
            {
                try
                {
                    return Math.Exp(exponent);
                }
                catch
                {
                    errorFlag = true;
                    return 0.0;
                }
            }
            if (parameterIndex == TauNdx)
            {
                try
                {
                    double a1 = Math.Pow(t, n) * n * Math.Pow(tau, (-n - 1.0));
                    return Qi * Math.Exp(exponent) * a1;
                }
                catch
                {
                    errorFlag = true;
                    return 0.0;
                }
            }
            if (parameterIndex == NNdx)
            {
                try
                {
                    // At t = 0 the n derivative is 0, which skips ln(0).
                    if (t == 0.0)
                    {
                        return 0.0;
                    }
                    return -1.0 * Qi * Math.Exp(exponent) * (Math.Pow(t / tau, n)) * Math.Log(t / tau);
                }
                catch
                {
                    errorFlag = true;
                    return 0.0;
                }
            }
            // An index that matches none of the three slots sets errorFlag and shows an error
            // dialog.
            errorFlag = true;
            DialogService.Instance.Error("Out of range parameter index in SEDM auto fit.", "Error");
            return 0.0;
        }

        /// <summary>
        /// Solves ln(Qi/Qf) = (Tf/tau)^n for n from the first and last points; a negative or NaN
        /// result is reset to 1.
        /// </summary>
        public double EstimateN(double tauInit)
        {
            double n;
            double Qi = GetY(0);
            int num = GetNumberOfDataPoints();
            double Tf = GetX(num - 1);
            double Qf = GetY(num - 1);
            try
            {
                n = Math.Log(Math.Log(Qi / Qf)) / Math.Log(Tf / tauInit);
            }
            catch
            {
                n = 1.0;
            }
            if (n < 0.0 || double.IsNaN(n))
            {
                n = 1.0;
            }
            return n;
        }

        /// <summary>
        /// Assumes n=1 and returns (Tf - x_i)/ln(Qi/Qf), where i is the first point (of all but the
        /// last two) whose y exceeds the last y; Qi is set to that y. When no point qualifies, it
        /// returns 10 with Qi equal to the first y.
        /// </summary>
        public double EstimateTau(out double Qi)
        {
            double tau = 10.0;
            int num = GetNumberOfDataPoints();
            Qi = GetY(0);
            if (num <= 1)
            {
                return tau;
            }
            double Tf = GetX(num - 1);
            Int32 qmagndx = 0;
            Qi = 0.0;
            double Qf = GetY(num - 1);
            bool found = false;
            for (Int32 i = 0; i < (num - 2); i++)
            {
                Qi = GetY(i);
                if (Qi > Qf)
                {
                    qmagndx = i;
                    found = true;
                    break;
                }
            }
            if (found)
            {
                double Tmaxdiff = GetX(qmagndx);
                Tf = Tf - Tmaxdiff;
                tau = Tf / Math.Log(Qi / Qf);
            }
            else
            {
                Qi = GetY(0);
            }
            return tau;
        }
    }
}
