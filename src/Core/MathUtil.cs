using System;
using System.Collections.Generic;

namespace telroVex.Core
{
    /// <summary>
    /// 数値計算ユーティリティ
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// Scale of an interpolated value. NotRespectful is a plain linear scale.
        /// </summary>
        public enum DuringType { NotRespectful }

        public static double Sqr(double x)
        {
            return x * x;
        }

        public static double DegToRad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        public static double RadToDeg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// y at x on the straight line through (x0, y0) and (x1, y1); outside x0..x1 the line is
        /// extended.
        /// </summary>
        public static double Interpolation(double x, double y0, double y1, double x0, double x1,
            DuringType durY, DuringType durX)
        {
            return y0 + (y1 - y0) * (x - x0) / (x1 - x0);
        }

        /// <summary>
        /// Real roots of a·t⁴ + b·t³ + c·t² + d·t + e = 0 (Ferrari's method), each polished by
        /// Newton steps on the given polynomial. A double root may be returned once.
        /// </summary>
        public static double[] BiQuadratic(double a, double b, double c, double d, double e)
        {
            double B = b / a, C = c / a, D = d / a, E = e / a;
            // t = y - B/4 gives the depressed quartic y⁴ + p·y² + q·y + r = 0.
            double p = C - 3.0 * B * B / 8.0;
            double q = D - B * C / 2.0 + B * B * B / 8.0;
            double r = E - B * D / 4.0 + B * B * C / 16.0 - 3.0 * B * B * B * B / 256.0;
            // The largest root m of the resolvent cubic is positive unless q is 0; then
            // (y² + p/2 + m)² = 2m·(y - q/(4m))² splits the quartic into two quadratics.
            double m = q == 0.0 ? 0.0 : CubicMaxRoot(p, p * p / 4.0 - r, -q * q / 8.0);
            List<double> ys = new List<double>();
            if (m <= 1e-14 * (1.0 + Math.Abs(p)))
            {
                // y⁴ + p·y² + r = 0 is a quadratic in y².
                foreach (double z in Quadratic(p, r))
                {
                    if (z < 0.0) continue;
                    ys.Add(Math.Sqrt(z));
                    if (z > 0.0) ys.Add(-Math.Sqrt(z));
                }
            }
            else
            {
                double s = Math.Sqrt(2.0 * m);
                ys.AddRange(Quadratic(s, p / 2.0 + m - q / (2.0 * s)));
                ys.AddRange(Quadratic(-s, p / 2.0 + m + q / (2.0 * s)));
            }
            List<double> roots = new List<double>();
            foreach (double y in ys)
            {
                double t = y - B / 4.0;
                for (int i = 0; i < 8; i++)
                {
                    double f = (((t + B) * t + C) * t + D) * t + E;
                    double df = ((4.0 * t + 3.0 * B) * t + 2.0 * C) * t + D;
                    if (df == 0.0) break;
                    double dt = f / df;
                    t -= dt;
                    if (Math.Abs(dt) <= 1e-15 * (1.0 + Math.Abs(t))) break;
                }
                roots.Add(t);
            }
            roots.Sort();
            return roots.ToArray();
        }

        /// <summary>
        /// Real roots of t² + b·t + c = 0.
        /// </summary>
        private static IEnumerable<double> Quadratic(double b, double c)
        {
            double disc = b * b - 4.0 * c;
            if (disc < 0.0) yield break;
            // The root of larger size is taken first, and the other from the product c, which
            // avoids cancellation.
            double k = -0.5 * (b + (b < 0.0 ? -1.0 : 1.0) * Math.Sqrt(disc));
            if (k == 0.0)
            {
                yield return 0.0;
                yield break;
            }
            yield return k;
            if (disc > 0.0) yield return c / k;
        }

        /// <summary>
        /// Largest real root of m³ + a·m² + b·m + c = 0.
        /// </summary>
        private static double CubicMaxRoot(double a, double b, double c)
        {
            double Q = (a * a - 3.0 * b) / 9.0;
            double R = (2.0 * a * a * a - 9.0 * a * b + 27.0 * c) / 54.0;
            double m;
            if (R * R < Q * Q * Q)
            {
                double th = Math.Acos(Math.Max(-1.0, Math.Min(1.0, R / Math.Sqrt(Q * Q * Q))));
                m = -2.0 * Math.Sqrt(Q) * Math.Cos((th + 2.0 * Math.PI) / 3.0) - a / 3.0;
            }
            else
            {
                double A = -Math.Sign(R) * Math.Pow(Math.Abs(R) + Math.Sqrt(R * R - Q * Q * Q), 1.0 / 3.0);
                m = A + (A == 0.0 ? 0.0 : Q / A) - a / 3.0;
            }
            for (int i = 0; i < 8; i++)
            {
                double f = ((m + a) * m + b) * m + c;
                double df = (3.0 * m + 2.0 * a) * m + b;
                if (df == 0.0) break;
                m -= f / df;
            }
            return m;
        }
    }
}
