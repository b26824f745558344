// Stands in for DotNetMatrix.GeneralMatrix (the DotNetMatrix library is not served): a dense
// real matrix with element access, product and inverse.
using System;

namespace DotNetMatrix
{
    public class GeneralMatrix
    {
        private readonly double[,] _a;

        /// <summary>An m-by-n matrix filled with the scalar s.</summary>
        public GeneralMatrix(int m, int n, double s)
        {
            _a = new double[m, n];
            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                    _a[i, j] = s;
        }

        public int RowDimension => _a.GetLength(0);

        public int ColumnDimension => _a.GetLength(1);

        public double GetElement(int i, int j) => _a[i, j];

        public void SetElement(int i, int j, double s) => _a[i, j] = s;

        /// <summary>Matrix product this * b.</summary>
        public GeneralMatrix Multiply(GeneralMatrix b)
        {
            if (b.RowDimension != ColumnDimension)
                throw new ArgumentException("GeneralMatrix inner dimensions must agree.");
            var c = new GeneralMatrix(RowDimension, b.ColumnDimension, 0);
            for (int i = 0; i < RowDimension; i++)
                for (int j = 0; j < b.ColumnDimension; j++)
                {
                    double s = 0;
                    for (int k = 0; k < ColumnDimension; k++)
                        s += _a[i, k] * b._a[k, j];
                    c._a[i, j] = s;
                }
            return c;
        }

        /// <summary>Inverse of a square matrix by Gauss-Jordan elimination with partial pivoting.</summary>
        public GeneralMatrix Inverse()
        {
            int n = RowDimension;
            // A matrix that is not square throws here, unlike DotNetMatrix, whose Inverse solves
            // against the identity by QR decomposition and so gives a least-squares inverse for a
            // matrix with more rows than columns.
            if (n != ColumnDimension)
                throw new ArgumentException("Matrix must be square.");
            var w = (double[,])_a.Clone();
            var inv = new GeneralMatrix(n, n, 0);
            for (int i = 0; i < n; i++)
                inv._a[i, i] = 1;
            for (int col = 0; col < n; col++)
            {
                int p = col;
                for (int r = col + 1; r < n; r++)
                    if (Math.Abs(w[r, col]) > Math.Abs(w[p, col]))
                        p = r;
                if (w[p, col] == 0)
                    throw new SystemException("Matrix is singular.");
                if (p != col)
                    for (int j = 0; j < n; j++)
                    {
                        (w[p, j], w[col, j]) = (w[col, j], w[p, j]);
                        (inv._a[p, j], inv._a[col, j]) = (inv._a[col, j], inv._a[p, j]);
                    }
                double d = w[col, col];
                for (int j = 0; j < n; j++)
                {
                    w[col, j] /= d;
                    inv._a[col, j] /= d;
                }
                for (int r = 0; r < n; r++)
                {
                    if (r == col || w[r, col] == 0)
                        continue;
                    double f = w[r, col];
                    for (int j = 0; j < n; j++)
                    {
                        w[r, j] -= f * w[col, j];
                        inv._a[r, j] -= f * inv._a[col, j];
                    }
                }
            }
            return inv;
        }
    }
}
