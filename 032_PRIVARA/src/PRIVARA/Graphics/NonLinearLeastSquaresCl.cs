/*
 * Fits the adjustable parameters of a model to x,y data points by Gauss-Newton nonlinear least
 * squares. A derived class supplies the model by overriding yCalc and derivativeWRTParameter.
 * Callers add data and parameters, call Calculate, then read the parameters, GetSumOfSquares and
 * GetLastError. Each Calculate iteration builds the residual vector and the Jacobian for
 * adjustable parameters, solves the normal equations with DotNetMatrix, and adds the step to each
 * parameter that NewParamCheck accepts. Fixed parameters keep their list index but get no Jacobian
 * column.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.Graphics
{
    public class NonLinearLeastSquaresCl
    {
        public struct XYPair
        {
            public double x;
            public double y;
            public XYPair(double x1, double y1)
            {
                x = x1; y = y1;
            }
        }
        public struct ParamInfo
        {
            public double value;
            public bool isFixed;
        }
        /// <summary>
        /// Passed by ref into the model callbacks, so a derived class can set the message that
        /// GetLastError returns; Calculate resets it on entry.
        /// </summary>
        private string ErrorStr = string.Empty;
        /// <summary>
        /// Stays -1.0 until an iteration of Calculate applies at least one step; after that it
        /// holds the sum for the updated parameters.
        /// </summary>
        private double SumOfSquares = -1.0;


        /// <summary>
        /// _m counts only adjustable parameters and sets the Jacobian's column count.
        /// </summary>
        private int _m;
        /// <summary>
        /// Set directly by SetNumberOfDataPoints, so it can differ from _dataList.Count.
        /// </summary>
        private int _n;


        /// <summary>
        /// Returns the model value at data point i; setting errorFlag makes Calculate return false
        /// at once.
        /// </summary>
        public virtual double yCalc(int i, ref bool errorFlag, ref string errorStr)
        {
            return 0;

        }
        /// <summary>
        /// j indexes the full parameter list, fixed ones included, and i is the data point.
        /// </summary>
        public virtual double derivativeWRTParameter(int j, int i, ref bool errorFlag, ref string errorStr)
        {
            return 0;

        }
        /// <summary>
        /// Returning false leaves that parameter unchanged for this iteration and keeps it out of
        /// the convergence test.
        /// </summary>
        public virtual bool NewParamCheck(int paramIdx, double newParamValue)
        {
            return true;
        }
        public virtual void ClearData()
        {
            _n = 0;

            if (_dataList != null)
            {
                _dataList.Clear();
            }

        }
        public virtual void SetNumberOfDataPoints(int n)
        {
            _n = n;
        }
        public virtual int GetNumberOfDataPoints()
        {
            return _n;
        }
        public virtual bool AddData(double x, double y)
        {
            if (_dataList == null)
            {
                return false;
            }
            _dataList.Add(new XYPair(x, y));
            _n++;

            return true;
        }
        /// <summary>
        /// An index outside the stored list reads as 0, so if _n exceeds the list count the extra
        /// points are taken as (0,0).
        /// </summary>
        public virtual double GetX(int i)
        {
            if (i < _dataList.Count && i >= 0)
            {
                return _dataList[i].x;
            }
            return 0;
        }
        public virtual double GetY(int i)
        {
            if (i < _dataList.Count && i >= 0)
            {
                return _dataList[i].y;
            }
            return 0;
        }
        public void ClearParameters()
        {
            this._paramList.Clear();
            _m = 0;
        }
        /// <summary>
        /// The returned index is the j used by Get/SetParameterValue and derivativeWRTParameter.
        /// </summary>
        public int AddAdjustableParameter(double value)
        {
            ParamInfo p = new ParamInfo();
            p.value = value;
            p.isFixed = false;
            this._paramList.Add(p);
            _m++;
            return _paramList.Count - 1;
        }
        /// <summary>
        /// Takes a list index like an adjustable parameter, but since _m stays the same it gets no
        /// Jacobian column.
        /// </summary>
        public int AddFixedParameter(double value)
        {
            ParamInfo p = new ParamInfo();
            p.value = value;
            p.isFixed = true;
            this._paramList.Add(p);
            // don't incerment this._m.
            return _paramList.Count - 1;
        }

        private List<XYPair> _dataList = new List<XYPair>(100);
        private List<ParamInfo> _paramList = new List<ParamInfo>(10);

        /// <summary>
        /// Stops at the first point whose yCalc sets the error flag and returns the sum accumulated
        /// up to then.
        /// </summary>
        private double CalcSumOfSquares()
        {
            double calcSumOfSquares = 0;
            bool localErrorFlag = false;
            for (int i = 0; i < _n; i++)
            {
                calcSumOfSquares += Math.Pow((GetY(i) - yCalc(i, ref localErrorFlag, ref ErrorStr)), 2);
                if (localErrorFlag == true) { break; }
            }
            return calcSumOfSquares;
        }


        public bool Calculate()
        {
            bool converged = false;
            ErrorStr = string.Empty;
            SumOfSquares = -1.0;
            double SquareSum = 0.0;

            // Check to make sure we have data, more data points than parameters, etc...
            if (_n <= 0)
            {
                ErrorStr = "No Data to fit";
                return (converged);
            }
            if (_m <= 0)
            {
                ErrorStr = "No parameters to fit.";
                return (converged);
            }
            // J^T J is m by m and needs more rows than columns in J. Example: 3 parameters and 3
            // points gives "Currently 3 parameters and 3 dataPoints."
            if (_n <= _m)
            {
                ErrorStr = "There must be more data points than parameters.  Currently %1 parameters and %2 dataPoints.";
                ErrorStr = ErrorStr.Replace("%1", _m.ToString());
                ErrorStr = ErrorStr.Replace("%2", _n.ToString());
                return (converged);
            }
            int iterLimit = 500;
            int attempts = 0;
            for (attempts = 0; attempts < iterLimit; attempts++)
            {


                bool localErrorFlag = false;
                // Residuals y minus yCalc form an n by 1 column, one single-element row per point.
                double[][] diffMatrix = new double[_n][];
                SquareSum = 0.0;
                for (int i = 0; i < _n; i++)
                {
                    double[] WorkArray = new double[1];
                    WorkArray[0] = GetY(i) - yCalc(i, ref localErrorFlag, ref ErrorStr);
                    if (localErrorFlag == true)
                    {
                        return (false);
                    }
                    diffMatrix[i] = WorkArray;
                    SquareSum = SquareSum + Math.Pow(WorkArray[0], 2.0);
                }
                DotNetMatrix.GeneralMatrix diffMatrixX = DotNetMatrix.GeneralMatrix.Create(diffMatrix);

                double[][] derivativeMatrix = new double[_n][];
                for (int i = 0; i < _n; i++)
                {
                    // k packs adjustable parameters into columns 0 to m-1 in list order, so column
                    // k matches row k of adjustMatrix.
                    double[] WorkArray = new double[_m];
                    int k = 0;
                    for (int j = 0; j < _paramList.Count; j++)
                    {
                        if (_paramList[j].isFixed == false)
                        {
                            WorkArray[k] = derivativeWRTParameter(j, i, ref localErrorFlag, ref ErrorStr);
                            if (localErrorFlag == true)
                            {
                                return (false);
                            }
                            k++;
                        }
                    }
                    derivativeMatrix[i] = WorkArray;
                }
                DotNetMatrix.GeneralMatrix adjustMatrix = null;
                // Step = (J^T J)^-1 J^T r. Any exception here, such as from inverting a singular
                // J^T J, ends the fit with its message.
                try
                {
                    DotNetMatrix.GeneralMatrix derivativeMatrixX = DotNetMatrix.GeneralMatrix.Create(derivativeMatrix);
                    DotNetMatrix.GeneralMatrix dxT = derivativeMatrixX.Transpose();
                    DotNetMatrix.GeneralMatrix dxTDxInv = dxT.Multiply(derivativeMatrixX).Inverse();
                    DotNetMatrix.GeneralMatrix dxTDiffx = dxT.Multiply(diffMatrixX);
                    adjustMatrix = dxTDxInv.Multiply(dxTDiffx);
                }
                catch (Exception e)
                {

                    ErrorStr = "Fit failed to converge. " + e.Message;
                    if (e.InnerException != null) ErrorStr += "  " + e.InnerException?.ToString();
                    return (false);
                }


                bool converging = true;
                int aIdx = 0;
                // Counts parameters whose step NewParamCheck accepted in this iteration.
                int actuallyWorkedIdx = 0;
                for (int j = 0; j < _paramList.Count; j++)
                {
                    if (_paramList[j].isFixed == false)
                    {
                        if (adjustMatrix == null)
                        {
                            converging = false;
                            ErrorStr = "Failed to converge.";
                            break;
                        }
                        if (double.IsNaN(adjustMatrix.GetElement(aIdx, 0)))
                        {
                            converging = false;
                            ErrorStr = "Failed to converge.";
                            break;
                        }
                        // aIdx advances for each adjustable parameter, even a rejected one, so it
                        // stays aligned with adjustMatrix rows.
                        double newParamValue = _paramList[j].value + adjustMatrix.GetElement(aIdx, 0);
                        aIdx++;
                        if (NewParamCheck(j, newParamValue) == true)
                        {
                            actuallyWorkedIdx++;

                            // Relative change in percent, so a parameter counts as settled below
                            // one millionth relative change. Example: value 2.0, step 1e-6 gives
                            // 100*1e-6/2 = 5e-5, under 0.0001. Values below 1 in magnitude are
                            // measured by absolute change instead.
                            if (100.0 * (Math.Abs(newParamValue - _paramList[j].value)) / Math.Max(Math.Abs(_paramList[j].value), 1.0) > 0.0001) converging = false;

                            ParamInfo p = _paramList[j];
                            p.value = newParamValue;
                            _paramList[j] = p;
                        }
                    }

                }
                // When every step is rejected the loop ends unconverged; attempts stays below the
                // limit, so the final message below is not set.
                if (actuallyWorkedIdx <= 0) { converging = false; break; }

                // Recomputed after the update, unlike SquareSum, which measured residuals before
                // the step.
                SumOfSquares = CalcSumOfSquares();
                if (converging == true)
                {
                    converged = true;
                    break;
                }
            }
            // Set only when all 500 iterations ran without convergence and no earlier message
            // exists.
            if (attempts >= iterLimit && converged == false && ErrorStr == string.Empty) ErrorStr = "Failed to converge after maximum number of attempts.";
            return (converged);
        }
        /// <summary>
        /// A bad index yields -1.0, which cannot be told apart from a real parameter value of -1.
        /// </summary>
        public double GetParameterValue(int j)
        {
            if (j < _paramList.Count && j >= 0)
            {
                return _paramList[j].value;
            }
            return -1.0;
        }
        /// <summary>
        /// Out-of-range indexes are ignored. The copy-modify-store is needed because the List
        /// indexer returns a copy of the struct.
        /// </summary>
        public void SetParameterValue(int j, double theValue)
        {
            if (j < _paramList.Count && j >= 0)
            {
                ParamInfo p = _paramList[j];
                p.value = theValue;
                _paramList[j] = p;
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
