/*
 * Models a general ellipsoid given by a centre and three semi-axis vectors. The constructor checks
 * the axes and stores all twelve numbers in Data. Axis turns each semi-axis into a scaled
 * direction that maps a point into coordinates where the body is the unit sphere, and
 * PointIsInSide and Intersection both work in those coordinates. MakeSurface maps an SPH unit
 * sphere mesh onto the axes, and HalfSize gives the bounds. Every method reads Data, so Offset,
 * which moves only the centre, changes all later answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using OpenTK;
using telroVex.Core;

namespace telroVex.Utility
{
    /// <summary>
    /// GEL 一般楕円体形状. Data holds the centre x, y, z in slots 0..2 and three mutually
    /// perpendicular semi-axis vectors in slots 3..5, 6..8 and 9..11.
    /// </summary>
    public class GEL : Geometry
    {
        /// <summary>
        /// This is the number of values in Data: the centre plus three semi-axes.
        /// </summary>
        public const int COUNT = 12;
        public int Count { get { return COUNT; } }

        public GEL(int n, double x0, double y0, double z0, double vx1, double vy1, double vz1,
                   double vx2, double vy2, double vz2, double vx3, double vy3, double vz3)
        {
            try
            {
                MaxLength = 0.0;
                Vector3d v1 = new Vector3d(vx1, vy1, vz1);
                Vector3d v2 = new Vector3d(vx2, vy2, vz2);
                Vector3d v3 = new Vector3d(vx3, vy3, vz3);
                // The switch only picks the language of the message. Both texts begin with [GEL]
                // and end with the body number, and both reject a semi-axis shorter than
                // CGGlobals.EPS. Perpendicularity is not checked, yet Axis, PointIsInSide,
                // HalfSize and MakeSurface all take the axes as perpendicular.
                BooleanSwitch bs = new BooleanSwitch("En_Switch", "");
                if (bs.Enabled)
                {
                    if (v1.Length < CGGlobals.EPS) throw new Exception(String.Format("[GEL] semi-axis 1 length is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (v2.Length < CGGlobals.EPS) throw new Exception(String.Format("[GEL] semi-axis 2 length is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (v3.Length < CGGlobals.EPS) throw new Exception(String.Format("[GEL] semi-axis 3 length is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                }
                else
                {
                    if (v1.Length < CGGlobals.EPS) throw new Exception(String.Format("[GEL]半軸1の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (v2.Length < CGGlobals.EPS) throw new Exception(String.Format("[GEL]半軸2の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (v3.Length < CGGlobals.EPS) throw new Exception(String.Format("[GEL]半軸3の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                }

                Number = n;
                Data = new double[] { x0, y0, z0, vx1, vy1, vz1, vx2, vy2, vz2, vx3, vy3, vz3 };
                // There is no mesh yet; MakeSurface builds it and sets MaxLength.
                Surf = null;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Semi-axis i (0..2) divided by its squared length, so that (p - centre)·Axis(i) is the
        /// coordinate of p along that axis in units of the semi-axis.
        /// </summary>
        private Vector3d Axis(int i)
        {
            Vector3d a = new Vector3d(Data[3 + 3 * i], Data[4 + 3 * i], Data[5 + 3 * i]);
            // For the semi-axis (1, 1, 0), LengthSquared is 2 and the result is (0.5, 0.5, 0). The
            // point (1, 1, 0) then has coordinate 1 along that axis, which puts it on the surface.
            return a / a.LengthSquared;
        }

        public override bool PointIsInSide(Vector3d p)
        {
            try
            {
                Vector3d d = p - new Vector3d(Data[0], Data[1], Data[2]);
                double s = 0.0;
                for (int i = 0; i < 3; i++) s += MathUtil.Sqr(Vector3d.Dot(d, Axis(i)));
                // Points on the surface, where the sum is exactly 1, count as inside.
                return s <= 1.0;
            }
            catch
            {
                throw;
            }
        }

        public override string Name()
        {
            return "GEL";
        }

        public override Vector3d MinCoord()
        {
            try
            {
                return new Vector3d(Data[0], Data[1], Data[2]) - HalfSize();
            }
            catch
            {
                throw;
            }
        }

        public override Vector3d MaxCoord()
        {
            try
            {
                return new Vector3d(Data[0], Data[1], Data[2]) + HalfSize();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Largest offset from the centre along each world axis: the root of the sum of squares
        /// of that component over the three semi-axes.
        /// </summary>
        private Vector3d HalfSize()
        {
            // For semi-axes (1, 1, 0), (-2, 2, 0) and (0, 0, 3), this gives (√5, √5, 3).
            return new Vector3d(
                Math.Sqrt(MathUtil.Sqr(Data[3]) + MathUtil.Sqr(Data[6]) + MathUtil.Sqr(Data[9])),
                Math.Sqrt(MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[7]) + MathUtil.Sqr(Data[10])),
                Math.Sqrt(MathUtil.Sqr(Data[5]) + MathUtil.Sqr(Data[8]) + MathUtil.Sqr(Data[11])));
        }

        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> vl = new List<Vector3d>();
                // Normalising makes len a distance along the ray, so the length of the caller's
                // direction does not matter.
                v.Normalize();
                // In semi-axis units the body is the unit sphere: |u + t·w|² = 1.
                Vector3d d = p - new Vector3d(Data[0], Data[1], Data[2]);
                // a, b and c are the coefficients of a·t² + 2b·t + c = 0. c is the squared
                // unit-space distance minus 1, so it is positive only when p lies outside.
                double a = 0.0, b = 0.0, c = -1.0;
                for (int i = 0; i < 3; i++)
                {
                    double u = Vector3d.Dot(d, Axis(i));
                    double w = Vector3d.Dot(v, Axis(i));
                    a += w * w;
                    b += u * w;
                    c += u * u;
                }
                // Take the ray from (-5, 5, 0) along (1, -1, 0) through axes (1, 1, 0), (-2, 2, 0)
                // and (0, 0, 3). It gives a = 0.125, b ≈ -0.884 and c = 5.25, so x = 0.125. The
                // roots are ≈ 4.24 and 9.90, which land at (-2, 2, 0) and (2, -2, 0).
                double x = MathUtil.Sqr(b) - a * c;
                if (x >= 0.0)
                {
                    double y = Math.Sqrt(x);
                    // From inside (c <= 0) only the far root can lie ahead.
                    double len = (-b - y) / a;
                    if (c > 0.0 && len >= 0.0) vl.Add(p + v * len);
                    len = (-b + y) / a;
                    // Roots behind p are dropped. A tangent ray from outside gives x = 0, and the
                    // same point is added twice.
                    if (len >= 0.0) vl.Add(p + v * len);
                }
                return vl;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The unit sphere mesh of SPH mapped onto the semi-axes; normals are mapped by the
        /// inverse transpose, which for perpendicular axes is the sum of n_i·Axis(i).
        /// </summary>
        public override void MakeSurface()
        {
            try
            {
                MaxLength = 0.0;
                // The sphere takes this body's number. Its mesh is changed in place and then taken
                // over as this body's Surf.
                SPH unit = new SPH(Number, 0.0, 0.0, 0.0, 1.0);
                unit.MakeSurface();
                Vector3d c = new Vector3d(Data[0], Data[1], Data[2]);
                Vector3d[] a = new Vector3d[3], an = new Vector3d[3];
                for (int i = 0; i < 3; i++)
                {
                    a[i] = new Vector3d(Data[3 + 3 * i], Data[4 + 3 * i], Data[5 + 3 * i]);
                    an[i] = Axis(i);
                }
                foreach (Surface s in unit.Surf)
                {
                    for (int k = 0; k < s.Vert.Length; k++)
                    {
                        Vector3d q = s.Vert[k];
                        Vector3d n = s.Norm[k];
                        s.Vert[k] = c + q.X * a[0] + q.Y * a[1] + q.Z * a[2];
                        s.Norm[k] = Vector3d.Normalize(n.X * an[0] + n.Y * an[1] + n.Z * an[2]);
                        // MaxLength is the distance of the farthest vertex from the world origin,
                        // not from the centre.
                        MaxLength = Math.Max(MaxLength, s.Vert[k].Length);
                    }
                }
                Surf = unit.Surf;
            }
            catch
            {
                throw;
            }
        }

        public override void MakeSurface(double range)
        {
            try
            {
                // range is not used, so the mesh is the same either way.
                MakeSurface();
            }
            catch
            {
                throw;
            }
        }

        public override void Offset(double x, double y, double z)
        {
            try
            {
                // Only the centre moves, because the axes are directions. Surf is left as it was,
                // so a mesh built earlier stays at the old place until MakeSurface runs again.
                Data[0] += x;
                Data[1] += y;
                Data[2] += z;
            }
            catch
            {
                throw;
            }
        }
    }
}
