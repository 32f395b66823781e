using System;

namespace ValviDor.Framework
{
    /// <summary>
    /// A straight line y = slope * x + offset, made from a slope and offset or from the segment
    /// between two points.
    /// </summary>
    public class LinearEquation
    {
        private double _slope;
        private double _offset;
        private double _x1, _y1, _x2, _y2;

        public LinearEquation(double slope, double offset)
        {
            _slope = slope;
            _offset = offset;
        }

        public LinearEquation(double x1, double y1, double x2, double y2)
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
            _slope = (y2 - y1) / (x2 - x1);
            _offset = y1 - _slope * x1;
        }

        public double GetY(double x)
        {
            return _slope * x + _offset;
        }

        public double GetX(double y)
        {
            return (y - _offset) / _slope;
        }

        // true when x lies between the segment's two x values
        public bool InRange(double x)
        {
            return x >= Math.Min(_x1, _x2) && x <= Math.Max(_x1, _x2);
        }

        // true when y lies between the segment's two y values
        public bool OutRange(double y)
        {
            return y >= Math.Min(_y1, _y2) && y <= Math.Max(_y1, _y2);
        }

        // the whole-number point half way along the segment
        public void GetIntermediateInteger(out int x, out int y)
        {
            x = (int)Math.Round((_x1 + _x2) / 2.0);
            y = (int)Math.Round(GetY(x));
        }

        /// <summary>
        /// Least-squares fit of the first n points. Returns false when no line fits: fewer than
        /// two points, or all X equal.
        /// </summary>
        public static bool Regression(double[] X, double[] Y, int n, ref double slope, ref double offset)
        {
            if (X == null || Y == null || n < 2 || X.Length < n || Y.Length < n)
                return false;

            double sx = 0, sy = 0, sxx = 0, sxy = 0;
            for (int i = 0; i < n; i++)
            {
                sx += X[i];
                sy += Y[i];
                sxx += X[i] * X[i];
                sxy += X[i] * Y[i];
            }

            double d = n * sxx - sx * sx;
            if (d == 0)
                return false;

            slope = (n * sxy - sx * sy) / d;
            offset = (sy - slope * sx) / n;
            return true;
        }
    }
}
