/*
 * Fits SEDMFitLM to six points spaced 30 apart and writes the fitted parameters and iteration
 * count to Trace, as a check that the fit recovers known values. With synthesizeData true, Qi=3600
 * and n=1 are fixed and only tau is adjusted, starting from 1.0, against y values that
 * GenerateData builds from pa. The order of calls matters: parameters are registered and their
 * index fields set, the data arrays are assigned, and the offset and point count are set before
 * Calculate runs.
 */
using System;
using System.Diagnostics;

namespace PRIVARA.Graphics
{
    public class LMAFitTest
    {
        public void RunLMATest()
        {
            bool synthesizeData = true;

            double[] x = {         0.0,      30.0,     60.0,    90.0,     120.0, 150.0};
            double[] y = new double[x.Length];
            double[] pa = new double[3];
            if (synthesizeData)
            {
                pa[0] = 3600.0;
                pa[1] = 1.0; // to synthetic fit;
                pa[2] = 2.0;
            }
            else
            {
                pa[0] = 3600.0;
                pa[1] = 0.07;
                pa[2] = 2.0;

            }
            SEDMFitLM lma = new SEDMFitLM();
            lma.ClearParameters();
            if (synthesizeData)
            {
                lma.SetNumberOfParameter(1, 2);
            }
            else
            {
                lma.SetNumberOfParameter(3, 0);
            }


            if (synthesizeData)
            {
                // Each Add call returns the slot the model later reads through QiNdx, NNdx and
                // TauNdx, so this order gives Qi slot 0, n slot 1 and tau slot 2, which matches
                // the layout of pa.
                lma.QiNdx = lma.AddFixedParameter(pa[0]);
                lma.NNdx = lma.AddFixedParameter(pa[1]);
            }
            else
            {
                lma.QiNdx = lma.AddAdjustableParameter(5000.0);
                lma.NNdx = lma.AddAdjustableParameter(1.0);
            }
            lma.TauNdx = lma.AddAdjustableParameter(1.0);
            y = lma.GenerateData(pa, x, true);

            lma.ClearData();
            lma.xVal = x;
            lma.yVal = y;

            // An offset of -1 makes the model read xVal and yVal from index 0.
            lma.SetDateOffset(-1);
            lma.SetNumberOfDataPoints(x.Length);
            lma.Calculate();
            for (Int32 i = 0; i < pa.Length; i++)
            {
                Trace.WriteLine("Parameter " + i.ToString() + " " + lma.Parameters[i].ToString());
            }
            Trace.WriteLine("# of iterations =" + lma.Iterations.ToString());
        }
    }
}
