/*
 * Minimizes the sum of squared residuals between stored y values and a model by Newton iteration
 * on its adjustable parameters. A subclass supplies the model through yCalc, its first and second
 * parameter derivatives, and an optional NewParamCheck veto. Data goes in through AddData and
 * parameters through AddAdjustableParameter or AddFixedParameter, and then Calculate is called.
 * Calculate builds a gradient and Hessian from the derivatives, solves for a step, shrinks that
 * step until every trial value passes NewParamCheck, and commits it. Afterwards,
 * GetParameterValue, GetSumOfSquares and GetLastError read the outcome.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.Graphics
{
    public class NRLeastSquaresCl
    {
        string ErrorStr = String.Empty;
        /// <summary>
        /// A value of -1 means no sum has been computed yet; Calculate resets it so that the
        /// relative sum-of-squares test cannot fire on the first iteration.
        /// </summary>
        double SumOfSquares = -1.0;
        List<XYPair> _dataList = new List<XYPair>(100);
        List<ParamInfo> _paramList = new List<ParamInfo>(10);
        /// <summary>
        /// Counts only adjustable parameters, since AddFixedParameter leaves it unchanged; it sizes
        /// G, H and Beta in Calculate.
        /// </summary>
        int _m; // number of parameters;MULTIPARAMNUMPARAM
        /// <summary>
        /// The number of points the fit loops over. AddData increments it, but
        /// SetNumberOfDataPoints can set it past the list size, and in that case GetX and GetY
        /// return 0 for the extra indices.
        /// </summary>
        int _n; // number of observations;

        public struct XYPair
        {
            public double x;
            public double y;
            public XYPair(double x1, double y1)
            {
                this.x = x1;
                this.y = y1;
            }
        }
        public struct ParamInfo
        {
            public double value;
            public bool isFixed;
            /// <summary>
            /// Holds the candidate value from the current step until Calculate commits all
            /// adjustable parameters together.
            /// </summary>
            public double trialValue;
        }
        /// <summary>
        /// The model value at point i from the current parameter values; the base returns 0.
        /// Setting errorFlag makes Calculate return false at once.
        /// </summary>
        public virtual double yCalc(Int32 i, ref bool errorFlag, ref string errorStr)
        {
            return 0.0;
        }

        /// <summary>
        /// j is the index in the full parameter list, fixed parameters included, which is the same
        /// index AddAdjustableParameter returned.
        /// </summary>
        public virtual double deriv1WRTParameter(Int32 j, Int32 i, ref bool errorFlag, ref string errorStr)
        {
            return 0.0;
        }

        /// <summary>
        /// This is the second derivative with respect to parameters j and k at point i. It forms
        /// the residual-weighted term of the Hessian.
        /// </summary>
        public virtual double deriv2WRTParameter(Int32 j, Int32 k, Int32 i, ref bool errorFlag, ref string errorStr)
        {
            return 0.0;
        }

        /// <summary>
        /// Returning false does not drop the parameter; Calculate shrinks the whole step and
        /// retries.
        /// </summary>
        public virtual bool NewParamCheck(int paramIdx, double newParamValue)
        {
            return true;
        }

        public virtual void ClearData()
        {
            _n = 0;
            _dataList?.Clear();
        }

        public virtual void SetNumberOfDataPoints(Int32 n)
        {
            _n = n;
        }

        public virtual Int32 GetNumberOfDataPoints()
        {
            return _n;
        }
        public virtual bool AddData(double x, double y)
        {
            if (_dataList == null)
            {
                return false;
            }
            _dataList.Add(new NRLeastSquaresCl.XYPair(x, y));
            _n++;
            return true;
        }

        public virtual double GetX(Int32 i)
        {
            if (_dataList != null && i < _dataList.Count && i >= 0)
            {
                return _dataList[i].x;
            }
            return 0.0;

        }
        public virtual double GetY(Int32 i)
        {
            if (_dataList != null && i < _dataList.Count && i >= 0)
            {
                return _dataList[i].y;
            }
            return 0.0;
        }
        public virtual double GetStartMonthOffset()
        {
            if (_dataList != null && _dataList.Count > 0)
            {
                return _dataList[0].x;
            }
            return 0.0;
        }

        /// <summary>
        /// The parameter counts come only from the AddAdjustableParameter and AddFixedParameter
        /// calls.
        /// </summary>
        public void SetNumberOfParameter(Int32 numAdjParameters, Int32 numFixedParameters)
        {
            // de nothing
        }

        public void ClearParameters()
        {
            _paramList.Clear();
            _m = 0;
        }

        public Int32 AddAdjustableParameter(double value)
        {
            ParamInfo p = new ParamInfo();
            p.value = value;
            p.isFixed = false;
            _paramList.Add(p);
            _m++;
            return (_paramList.Count - 1);
        }

        public Int32 AddFixedParameter(double value)
        {
            ParamInfo p = new ParamInfo();
            p.value = value;
            p.isFixed = true;
            _paramList.Add(p);
            return (_paramList.Count - 1);
        }

        /// <summary>
        /// Stops at the first point whose yCalc sets errorFlag and returns the partial sum, with
        /// that point's term included.
        /// </summary>
        private double CalcSumOfSquares()
        {
            double sum = 0;
            bool errorFlag = false;
            for (Int32 i = 0; i < _n; i++)
            {
                sum += Math.Pow(GetY(i) - yCalc(i, ref errorFlag, ref ErrorStr), 2.0);
                if (errorFlag)
                {
                    break;
                }
            }
            return sum;
        }
        /// <summary>
        /// Solves ln(Qi/Qf) = (Tf/tau)^n for n, e.g. Qi=100, Qf=10, Tf=4, tau=2 gives ln(ln 10)/ln
        /// 2, about 1.20; a negative or NaN result is reset to 1.
        /// </summary>
        public double EstimateN(double tauInit)
        {
            double n;
            double Qi = GetY(0);
            double Tf = GetX(_n - 1);
            double Qf = GetY(_n - 1);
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
        /// Assumes n=1, so that y = Qi*exp(-t/tau). It takes the first point (of all but the last
        /// two) whose y exceeds the last y as Qi, giving tau = (Tf - x_i)/ln(Qi/Qf); for example,
        /// x0=0, y0=100 and a last point of x=4, y=10 give 4/ln 10, about 1.74. When no point
        /// qualifies, it returns 10 with Qi = GetY(0).
        /// </summary>
        public double EstimateTau(out double Qi)
        {
            double tau = 10.0;
            Qi = GetY(0);
            if (_n <= 1)
            {
                return tau;
            }
            double Tf = GetX(_n - 1);
            Int32 qmagndx = 0;
            Qi = 0.0;
            double Qf = GetY(_n - 1);
            bool found = false;
            for (Int32 i = 0; i < (_n - 2); i++)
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

        /// <summary>
        /// Returns true only when an iteration converges within 500 iterations. A false return
        /// follows empty data, no adjustable parameters, fewer points than adjustable parameters, a
        /// model error flag, a failed inversion or a null Beta, or running out of iterations.
        /// </summary>
        public bool Calculate()
        {
            bool converged = false;
            ErrorStr = String.Empty;
            SumOfSquares = -1.0;
            double oldSumOfSquares = -1.0;
            if (_n <= 0)
            {
                ErrorStr = "No Data to fit";
                return converged;
            }
            if (_m <= 0)
            {
                ErrorStr = "No parameters to fit.";
                return converged;
            }
            // This test rejects only fewer points than parameters, so equal counts pass.
            if (_n < _m)
            {
                ErrorStr = "There must be more data points than parameters.  Currently %1 parameters and %2 dataPoints.";
                ErrorStr = ErrorStr.Replace("%1", _m.ToString());
                ErrorStr = ErrorStr.Replace("%2", _n.ToString());
                return converged;
            }

            Int32 maxIterations = 500;
            Int32 iteration = 0;
            // This text is left in place when the fit converges, so callers should judge success
            // by the return value and not by GetLastError.
            ErrorStr = "Failed to converge";
            for (iteration = 0; iteration < maxIterations; iteration++)
            {
                bool errorFlag = false;
                // calculate the partial derivatives used to form the gradients
                double[] dYdpn = new double[_n];
                double[,] dYdp1_n = new double[_m, _n];
                for (Int32 i = 0; i < _n; i++)
                {
                    dYdpn[i] = GetY(i) - yCalc(i, ref errorFlag, ref ErrorStr);
                    if (errorFlag)
                    {
                        return false;
                    }
                    Int32 j = 0;
                    for (Int32 paramNdx = 0; paramNdx < _paramList.Count; paramNdx++)
                    {
                        if (_paramList[paramNdx].isFixed)
                        {
                            continue;
                        }
                        dYdp1_n[j, i] = deriv1WRTParameter(paramNdx, i, ref errorFlag, ref ErrorStr);
                        if (errorFlag)
                        {
                            return false;
                        }
                        j = j + 1;
                    }
                    if (errorFlag)
                    {
                        break;
                    }
                }

                // calculate the gradient vectors
                DotNetMatrix.GeneralMatrix G = new DotNetMatrix.GeneralMatrix(_m, 1, 0);
                Int32 jj = 0;
                for (Int32 paramNdx = 0; paramNdx < _paramList.Count; paramNdx++)
                {
                    if (_paramList[paramNdx].isFixed)
                    {
                        continue;
                    }
                    double gv = 0.0;
                    for (Int32 i = 0; i < _n; i++)
                    {
                        gv = gv + dYdpn[i] * deriv1WRTParameter(paramNdx, i, ref errorFlag, ref ErrorStr);
                        if (errorFlag)
                        {
                            return false;
                        }
                    }
                    gv = -2.0 * gv;
                    G.SetElement(jj, 0, gv);
                    jj = jj + 1;
                }


                // calculate the "Hessian" matrix.
                DotNetMatrix.GeneralMatrix H = new DotNetMatrix.GeneralMatrix(_m, _m, 0);
                Int32 jx = 0;
                Int32 kx = 0;
                for (Int32 paramNdx = 0; paramNdx < _paramList.Count; paramNdx++)
                {
                    if (_paramList[paramNdx].isFixed)
                    {
                        continue;
                    }
                    kx = 0;
                    for (Int32 paramNdxk = 0; paramNdxk < _paramList.Count; paramNdxk++)
                    {
                        if (_paramList[paramNdxk].isFixed)
                        {
                            continue;
                        }
                        double firstSum = 0.0;
                        double secondSum = 0.0;
                        for (Int32 i = 0; i < _n; i++)
                        {
                            firstSum = firstSum + dYdp1_n[jx, i] * dYdp1_n[kx, i];
                            secondSum = secondSum + dYdpn[i] * deriv2WRTParameter(paramNdx, paramNdxk, i, ref errorFlag, ref ErrorStr);
                            if (errorFlag)
                            {
                                return false;
                            }
                        }
                        double H1 = 2.0 * firstSum - 2.0 * secondSum;
                        H.SetElement(jx, kx, H1);
                        // The diagonal ends the row, because entries past it were already filled
                        // by the mirror copy from earlier rows.
                        if (jx == kx)
                        {
                            break;
                        }
                        H.SetElement(kx, jx, H1); // H is symmetric
                        kx = kx + 1;
                    }
                    jx = jx + 1;
                }
                DotNetMatrix.GeneralMatrix Beta = new DotNetMatrix.GeneralMatrix(_m, 1, 0);

                try
                {
                    // Beta is the Newton step that solves H*Beta = G. Any exception from the
                    // inversion ends the run, with its message stored in ErrorStr.
                    Beta = H.Inverse().Multiply(G);
                }
                catch (Exception ex)
                {
                    ErrorStr = "Fit failed to converge. " + ex.Message;
                    if (ex.InnerException != null)
                    {
                        ErrorStr = ErrorStr + "  " + ex.InnerException?.ToString();
                    }

                    return false;
                }

                if (Beta == null)
                {
                    ErrorStr = "Failed to converge.";
                    return false;
                }
                bool isConverged = true;
                oldSumOfSquares = SumOfSquares;
                // The fraction of the Newton step to apply. It starts at the full step and shrinks
                // only when NewParamCheck rejects a value.
                double trialDelta = 1.0;
                Int32 numNewParams;
                while (true)
                {
                    double minimumTD = trialDelta;
                    Int32 beta1_NDX = 0;
                    numNewParams = 0;
                    Int32 numInvalid = 0;
                    for (Int32 paramNdx = 0; paramNdx < _paramList.Count; paramNdx++)
                    {
                        if (_paramList[paramNdx].isFixed)
                        {
                            continue;
                        }
                        if (Double.IsNaN(Beta.GetElement(beta1_NDX, 0)))
                        {
                            isConverged = false;
                            ErrorStr = "Failed to converge.";
                            break;
                        }
                        double trialValue = _paramList[paramNdx].value - trialDelta * Beta.GetElement(beta1_NDX, 0);

                        if (!NewParamCheck(paramNdx, trialValue))
                        {
                            numInvalid++;
                            // a1 is the step fraction that would drive this parameter exactly to
                            // zero; for example, value 2 with Beta 4 gives 0.5, so the retry uses
                            // 0.45 and tries 2 - 0.45*4 = 0.2.
                            double a1 = _paramList[paramNdx].value / Beta.GetElement(beta1_NDX, 0);
                            if (a1 < minimumTD)
                            {
                                minimumTD = a1;
                            }
                            beta1_NDX++;
                            continue;
                        }
                        beta1_NDX++;
                        numNewParams++;
                        // Converged per parameter when the relative change is under 0.0001
                        // percent; values below 1 in magnitude are measured by absolute change instead.
                        if (100.0 * Math.Abs(trialValue - _paramList[paramNdx].value) / Math.Max(Math.Abs(_paramList[paramNdx].value), 1.0) > 0.0001)
                        {
                            isConverged = false;
                        }
                        ParamInfo pi = _paramList[paramNdx];
                        pi.trialValue = trialValue;
                        _paramList[paramNdx] = pi;
                    }
                    if (numInvalid <= 0)
                    {
                        break;
                    }
                    trialDelta = 0.9 * minimumTD;
                }
                // When no trial value was accepted, nothing is committed and the loop goes on to
                // the next iteration with the parameters unchanged.
                if (numNewParams <= 0 )
                {
                    isConverged = false;
                }
                else
                {
                    // Commits every adjustable parameter's trialValue at once, so the sum of
                    // squares is evaluated on one consistent parameter set.
                    for (Int32 paramNdx = 0; paramNdx < _paramList.Count; paramNdx++)
                    {
                        if (_paramList[paramNdx].isFixed)
                        {
                            continue;
                        }
                        ParamInfo pi = _paramList[paramNdx];
                        pi.value = pi.trialValue;
                        _paramList[paramNdx] = pi;

                    }
                    SumOfSquares = CalcSumOfSquares();
                    // A relative change in the sum of squares below 0.0001 percent also counts as
                    // converged, even if a parameter moved more; for example, 200.0 to 200.0001 is
                    // 0.00005 percent.
                    if ( oldSumOfSquares > 0.0 && 100.0 * Math.Abs(SumOfSquares - oldSumOfSquares) / oldSumOfSquares < 0.0001)
                    {
                        isConverged = true;
                    }
                }
                if (isConverged)
                {
                    converged = true;
                    break;
                }
            }
            if (iteration >= maxIterations && !converged && ErrorStr == String.Empty)
            {
                ErrorStr = "Failed to converge after maximum number of attempts.";
            }
            return converged;
        }

        /// <summary>
        /// Out-of-range indices return -1, which cannot be told apart from a real parameter value
        /// of -1.
        /// </summary>
        public double GetParameterValue(Int32 j)
        {
            if (j < _paramList.Count && j >= 0)
            {
                return _paramList[j].value;
            }
            return -1.0;
        }

        /// <summary>
        /// An index outside the list is ignored without any signal.
        /// </summary>
        public void SetParameterValue(Int32 j, double theValue)
        {
            if ( j < _paramList.Count && j >= 0)
            {
                ParamInfo pi = _paramList[j];
                pi.value = theValue;
                _paramList[j] = pi;
            }
        }

        public string GetLastError()
        {
            return ErrorStr;
        }

        public double GetSumOfSquares()
        {
            return SumOfSquares;
        }

    }

}
