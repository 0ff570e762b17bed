/*
 * Solid shapes: a sphere (SPH) and a flat-ended cylinder (RCC), both built on an abstract
 * Geometry. Each shape keeps its parameters in a flat Data array and answers four queries: is a
 * point inside, its bounding box, where a line from a point along a direction crosses its surface,
 * and a triangle/quad mesh for display. Constructors check sizes against EPS and leave Surf null.
 * Surf and MaxLength exist only after MakeSurface is called. Offset moves only Data, so
 * MakeSurface must run again before the mesh matches the new position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenTK;

using telroVex.Core;

namespace telroVex.Utility
{
    /// <summary>
    /// Shapes are identified and ordered only by Number. Two shapes with equal Number are equal
    /// even when their Data differ.
    /// </summary>
    public abstract class Geometry : IComparable<Geometry>, IEquatable<Geometry>
    {
        /// <summary>
        /// 形状No
        /// </summary>
        public Int32 Number;  //形状No

        /// <summary>
        /// 形状データ
        /// </summary>
        public Double[] Data; //形状データ
        
        /// <summary>
        /// 画面描画用に作成した面情報
        /// </summary>
        public Surface[] Surf;

        /// <summary>
        /// 原点からの最大直線距離
        /// </summary>
        public Double MaxLength;

        /// <summary>
        /// In both subclasses a point exactly on the surface counts as inside.
        /// </summary>
        public abstract Boolean PointIsInSide(Vector3d p);

        public abstract String Name();

        public abstract Vector3d MinCoord();

        public abstract Vector3d MaxCoord();

        /// <summary>
        /// Implementations normalise their own copy of v and return only crossings at zero or
        /// positive distance along it. Points come in the order each implementation finds them, not
        /// sorted.
        /// </summary>
        public abstract List<Vector3d> Intersection(Vector3d p, Vector3d v);

        /// <summary>
        /// Implementations rebuild Surf from Data and reset MaxLength to zero before recomputing
        /// it.
        /// </summary>
        public abstract void MakeSurface();

        /// <summary>
        /// Both shown subclasses ignore range and do the same work as the overload without it.
        /// </summary>
        public abstract void MakeSurface(Double range);

        /// <summary>
        /// Shifts the shape's reference point. Already built surfaces are not moved.
        /// </summary>
        public abstract void Offset(Double x, Double y, Double z);

        /// <summary>
        /// Compares Number only. A null g throws NullReferenceException on g.Number, which is
        /// rethrown.
        /// </summary>
        public Boolean Equals(Geometry g)
        {
            try
            {
                return this.Number.Equals(g.Number); 
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sorting a list of shapes orders them by ascending Number.
        /// </summary>
        public Int32 CompareTo(Geometry g)
        {
            try
            {
                return this.Number.CompareTo(g.Number);
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Sphere. Data holds the centre x, y, z followed by the radius.
    /// </summary>
    public class SPH : Geometry
    {
        /// <summary>
        /// Length of Data for a sphere.
        /// </summary>
        public const Int32 COUNT = 4;
        public Int32 Count { get { return SPH.COUNT; } }

        /// <summary>
        /// Mesh resolution: SLICES divides the full turn around the z axis, and STACKS divides pole
        /// to pole.
        /// </summary>
        public const Int32 SLICES = 30;
        public const Int32 STACKS = 30;

        /// <summary>
        /// SPH　コンストラクタ
        /// </summary>
        public SPH(Int32 n, Double x, Double y, Double z, Double r)
        {
            try
            {
                // 画面用データ初期化
                this.MaxLength = 0.0;

                // When the "En_Switch" switch is enabled the English message is used, otherwise
                // the Japanese one. Both branches reject exactly the same case.
                BooleanSwitch bs = new BooleanSwitch("En_Switch", "");
                if (bs.Enabled)
                {
                    // Zero, negative and tiny radii are rejected. For example, r = 5e-7 throws,
                    // with n in the message.
                    if (r < CGGlobals.EPS) throw new Exception(String.Format("[SPH] RADIUS is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                }
                else
                {
                    if (r < CGGlobals.EPS) throw new Exception(String.Format("[SPH]半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                }

                this.Number = n;
                // The order x, y, z, r is relied on by every other method of this class.
                this.Data = new Double[SPH.COUNT];
                this.Data[0] = x;
                this.Data[1] = y;
                this.Data[2] = z;
                this.Data[3] = r;
                this.Surf = null;
            }
            catch
            {
                throw;
            }
        }


        public override Boolean PointIsInSide(Vector3d p)
        {
            try
            {
                // Compares squared distance with the squared radius, which avoids a square root.
                Double l = (MathUtil.Sqr(p.X - this.Data[0]) + MathUtil.Sqr(p.Y - this.Data[1]) + MathUtil.Sqr(p.Z - this.Data[2]));
                // Equality counts as inside. For centre (0,0,0) and r = 1, the point (1,0,0) gives
                // l = 1, which is not above 1, so it is inside.
                if (l > MathUtil.Sqr(this.Data[3])) return false;
                else return true;
            }
            catch
            {
                throw;
            }
        }

        public override String Name()
        {
            try
            {
                return "SPH";
            }
            catch
            {
                throw;
            }
        }

        public override Vector3d MinCoord()
        {
            try
            {
                // Bounding box lower corner is centre minus radius on each axis. For centre
                // (1,2,3) and r = 2 this gives (-1,0,1), and MaxCoord gives (3,4,5).
                Double l = this.Data[0] - this.Data[3];
                Double m = this.Data[1] - this.Data[3];
                Double n = this.Data[2] - this.Data[3];
                return new Vector3d(l, m, n);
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
                Double l = this.Data[0] + this.Data[3];
                Double m = this.Data[1] + this.Data[3];
                Double n = this.Data[2] + this.Data[3];
                return new Vector3d(l, m, n);
            }
            catch
            {
                throw;
            }
        }

        /// <param name="p">点</param>
        /// <param name="v">方向ベクトル</param>
        /// <returns>交点</returns>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> vl = new List<Vector3d>();
                // Vector3d is a struct, so only the local copy is normalised. The unit length
                // makes len below a true distance from p.
                v.Normalize();
                // lo is the signed distance from p to the point on the line nearest the centre.
                Double lo =
                    (p.X - this.Data[0]) * v.X
                    + (p.Y - this.Data[1]) * v.Y
                    + (p.Z - this.Data[2]) * v.Z;
                // ld is the squared distance of p from the centre minus r². It is zero or negative
                // when p is inside or on the sphere.
                Double ld =
                    MathUtil.Sqr(p.X - this.Data[0])
                    + MathUtil.Sqr(p.Y - this.Data[1])
                    + MathUtil.Sqr(p.Z - this.Data[2])
                    - MathUtil.Sqr(this.Data[3]);
                // Discriminant of len² + 2·lo·len + ld = 0. Example: centre 0, r = 1, p =
                // (-3,0,0), v = (1,0,0) gives lo = -3, ld = 8, x = 1, so len is 2 and 4, at
                // (-1,0,0) and (1,0,0).
                Double x = MathUtil.Sqr(lo) - ld;
                if (x >= 0.0)
                {
                    Double y = Math.Sqrt(x);
                    Double len;
                    // From inside, the near root -lo - y is not positive, so only the far exit
                    // point is tested.
                    if (ld <= 0.0)
                    {
                        len = (-lo + y);
                        if (len >= 0.0)
                            vl.Add(new Vector3d(p.X + v.X * len, p.Y + v.Y * len, p.Z + v.Z * len));
                    }
                    else
                    {
                        // From outside, both roots are tested. A sphere lying behind p yields
                        // nothing, and a tangent line (x = 0) adds the same point twice.
                        len = (-lo - y);
                        if (len >= 0.0)
                            vl.Add(new Vector3d(p.X + v.X * len, p.Y + v.Y * len, p.Z + v.Z * len));
                        len = (-lo + y);
                        if (len >= 0.0)
                            vl.Add(new Vector3d(p.X + v.X * len, p.Y + v.Y * len, p.Z + v.Z * len));
                    }
                }
                return vl;
            }
            catch
            {
                throw;
            }
        }

        public override void MakeSurface()
        {
            try
            {
                MaxLength = 0.0;
                // th is the step around the z axis and ph is the step from the +z pole to the -z
                // pole.
                Double th = Math.PI * 2.0 / SLICES;     // 水平角
                Double ph = Math.PI * 1.0 / STACKS;    // 垂直角

                // The extra row and column close the seam: i = SLICES gives angle 2π, which
                // repeats i = 0, and j = STACKS reaches the -z pole.
                Vector3d[,] p = new Vector3d[SPH.SLICES + 1, SPH.STACKS + 1];
                Vector3d[,] p1 = new Vector3d[SPH.SLICES + 1, SPH.STACKS + 1];

                // Only a translation to the centre is used. Scaling by the radius is done
                // separately, so p keeps the unit-sphere points.
                Matrix4d md = Matrix4d.CreateTranslation(this.Data[0], this.Data[1], this.Data[2]);

                // 頂点の算出
                for (Int32 i = 0; i <= SPH.SLICES; i++)
                {
                    Double a = i * th;
                    for (Int32 j = 0; j <= SPH.STACKS; j++)
                    {
                        Double b = j * ph;
                        Double c = Math.Sin(b);
                        // At j = 0 every i gives (0,0,1), the +z pole, and at j = STACKS every i
                        // gives (0,0,-1). The end rows are therefore built as triangles.
                        p[i, j] = new Vector3d(-Math.Sin(a) * c, Math.Cos(a) * c, Math.Cos(b));
                        // The unit point is scaled by the radius, then passed through MxM with md
                        // to place it around the centre.
                        p1[i, j] = new Vector3d(p[i, j].X * this.Data[3], p[i, j].Y * this.Data[3], p[i, j].Z * this.Data[3]);
                        p1[i, j] = GraphUtil.MxM(p1[i, j], md);
                    }
                }

                // SLICES*STACKS faces: 2*SLICES triangles plus (STACKS-2)*SLICES quads.
                this.Surf = new Surface[SPH.SLICES * SPH.STACKS];

                // sn is the running write index into Surf. The top, bottom and middle loops fill
                // it in that order.
                Int32 sn = 0;
                // 先頭
                for (Int32 i = 0; i < SPH.SLICES; i++)
                {
                    // Each top triangle pairs the unit-sphere points with their placed copies,
                    // fanning from the +z pole across the first ring.
                    this.Surf[sn] = new Surface(
                        p[i, 0],
                        p[i, 1],
                        p[i + 1, 1],
                        p1[i, 0],
                        p1[i, 1],
                        p1[i + 1, 1]
                        );

                    // MaxLength is the largest vertex distance from the world origin, not from the
                    // center. It starts again from zero on each rebuild.
                    MaxLength = Math.Max(this.MaxLength, p1[i, 0].Length);
                    MaxLength = Math.Max(this.MaxLength, p1[i, 1].Length);
                    MaxLength = Math.Max(this.MaxLength, p1[i + 1, 1].Length);

                    sn++;
                }
                // 末尾
                for (Int32 i = 0; i < SLICES; i++)
                {
                    // The bottom triangles list their ring points in the opposite i order from the
                    // top ones, keeping the winding consistent as seen from outside.
                    this.Surf[sn] = new Surface(
                                p[i, SPH.STACKS],
                                p[i + 1, SPH.STACKS - 1],
                                p[i, SPH.STACKS - 1],
                                p1[i, SPH.STACKS],
                                p1[i + 1, SPH.STACKS - 1],
                                p1[i, SPH.STACKS - 1]
                                );

                    MaxLength = Math.Max(this.MaxLength, p1[i, SPH.STACKS].Length);
                    MaxLength = Math.Max(this.MaxLength, p1[i + 1, SPH.STACKS - 1].Length);
                    MaxLength = Math.Max(this.MaxLength, p1[i, SPH.STACKS - 1].Length);

                    sn++;
                }
                // 中間
                for (Int32 j = 1; j < SPH.STACKS - 1; j++)
                {
                    for (Int32 i = 0; i < SPH.SLICES; i++)
                    {
                        Surf[sn] = new Surface(
                                p[i, j + 1], p[i + 1, j + 1], p[i + 1, j], p[i, j],
                                p1[i, j + 1], p1[i + 1, j + 1], p1[i + 1, j], p1[i, j]
                                );

                        MaxLength = Math.Max(this.MaxLength, p1[i, j + 1].Length);
                        MaxLength = Math.Max(this.MaxLength, p1[i + 1, j + 1].Length);
                        MaxLength = Math.Max(this.MaxLength, p1[i + 1, j].Length);
                        MaxLength = Math.Max(this.MaxLength, p1[i, j].Length);

                        sn++;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// range is not used. The sphere is rebuilt at the fixed SLICES by STACKS resolution.
        /// </summary>
        public override void MakeSurface(Double range)
        {
            try
            {
                this.MakeSurface();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Only the centre moves. Surf and MaxLength keep their old values until MakeSurface runs
        /// again.
        /// </summary>
        public override void Offset(Double x, Double y, Double z)
        {
            try
            {
                this.Data[0] += x;
                this.Data[1] += y;
                this.Data[2] += z;
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// 円柱形状(終断面は平面)
    /// </summary>
    public class RCC : Geometry
    {
        /// <summary>
        /// Cylinder. Data holds the centre of one end (x0, y0, z0), the axis vector to the other
        /// end (vx, vy, vz) and the radius.
        /// </summary>
        public const Int32 COUNT = 7;
        public Int32 Count { get { return RCC.COUNT; } }

        /// <summary>
        /// With STACKS = 1 the side is one band of SLICES quads.
        /// </summary>
        public const Int32 SLICES = 30;
        public const Int32 STACKS = 1;

        /// <summary>
        /// RCC　コンストラクタ
        /// </summary>
        public RCC(Int32 n, Double x0, Double y0, Double z0, 
                   Double vx, Double vy, Double vz, Double r)
        {
            try
            {
                // 画面用データ初期化
                this.MaxLength = 0.0;

                // The axis vector's length is the cylinder's height.
                Vector3d v = new Vector3d(vx, vy, vz);

                BooleanSwitch bs = new BooleanSwitch("En_Switch", "");
                if (bs.Enabled)
                {
                    // Both the height (axis length) and the radius must reach EPS. The height is
                    // checked first, so a case where both fail reports the height.
                    if (v.Length < CGGlobals.EPS) throw new Exception(String.Format("[RCC] height are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (r < CGGlobals.EPS) throw new Exception(String.Format("[RCC] RADIUS is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                }
                else
                {
                    if (v.Length < CGGlobals.EPS) throw new Exception(String.Format("[RCC]高さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (r < CGGlobals.EPS) throw new Exception(String.Format("[RCC]半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                }
                 
                this.Number = n;
                // The order base point, axis, radius is used by index everywhere in this class.
                this.Data = new Double[RCC.COUNT];
                this.Data[0] = x0;
                this.Data[1] = y0;
                this.Data[2] = z0;
                this.Data[3] = vx;
                this.Data[4] = vy;
                this.Data[5] = vz;
                this.Data[6] = r;
                this.Surf = null;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// コンストラクタ時に与えたベクトルは 0> XYZ方向 と 底辺から上方にベクトル方向
        /// </summary>
        public override Boolean PointIsInSide(Vector3d p)
        {
            try
            {
                // l is the axis length. Dividing by it turns dot products with the axis into
                // distances along it.
                Double l = Math.Sqrt(MathUtil.Sqr(this.Data[3])
                                    + MathUtil.Sqr(this.Data[4])
                                    + MathUtil.Sqr(this.Data[5]));
                // d is the signed distance of p along the axis from the base centre.
                Double d = ((p.X - this.Data[0]) * this.Data[3]
                            + (p.Y - this.Data[1]) * this.Data[4]
                            + (p.Z - this.Data[2]) * this.Data[5]) / l;
                Double d1 = MathUtil.Sqr(p.X - this.Data[0])
                            + MathUtil.Sqr(p.Y - this.Data[1])
                            + MathUtil.Sqr(p.Z - this.Data[2]);
                // d2 is the distance from the axis, by Pythagoras. Abs keeps rounding from making
                // the root of a tiny negative number.
                Double d2 = Math.Sqrt(Math.Abs(d1 - MathUtil.Sqr(d)));
                // Example: base (0,0,0), axis (0,0,5), r = 1. The point (0.5,0,5) gives d = 5 and
                // d2 = 0.5, so it is inside. The point (0,0,-0.1) gives d < 0, so it is outside.
                if (d2 > this.Data[6] || d < 0.0 || d > l)
                    return false;
                else return true;
            }
            catch
            {
                throw;
            }
        }

        public override String Name()
        {
            try
            {
                return "RCC";
            }
            catch
            {
                throw;
            }
        }

        public override Vector3d MinCoord()
        {
            try
            {
                // Both end centres are padded by the full radius on every axis, so the box always
                // encloses the cylinder. For base (0,0,0), axis (0,0,5), r = 1 the box is
                // (-1,-1,-1) to (1,1,6).
                Double x = Math.Min(this.Data[0], this.Data[0] + this.Data[3]) - this.Data[6];
                Double y = Math.Min(this.Data[1], this.Data[1] + this.Data[4]) - this.Data[6];
                Double z = Math.Min(this.Data[2], this.Data[2] + this.Data[5]) - this.Data[6];
                return new Vector3d(x, y, z);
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
                Double x = Math.Max(this.Data[0], this.Data[0] + this.Data[3]) + this.Data[6];
                Double y = Math.Max(this.Data[1], this.Data[1] + this.Data[4]) + this.Data[6];
                Double z = Math.Max(this.Data[2], this.Data[2] + this.Data[5]) + this.Data[6];
                return new Vector3d(x, y, z);
            }
            catch
            {
                throw;
            }
        }

        /// <param name="p">点</param>
        /// <param name="v">方向ベクトル</param>
        /// <returns>交点</returns>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> l = new List<Vector3d>();
                // Normalising the local copy makes len below a distance from p.
                v.Normalize();
            
                // n is the height. w is p's distance along the axis, m is the cosine between the
                // direction and the axis, c is |p-base|², and d is (p-base)·v.
                Double n = Math.Sqrt(MathUtil.Sqr(this.Data[3]) + MathUtil.Sqr(this.Data[4]) + MathUtil.Sqr(this.Data[5]));

                Double w = 
                    ((p.X - this.Data[0]) * this.Data[3] + (p.Y - this.Data[1]) * this.Data[4] + (p.Z - this.Data[2]) * this.Data[5]) / n;

                Double m = (this.Data[3] * v.X + this.Data[4] * v.Y + this.Data[5] * v.Z) / n;

                Double c = MathUtil.Sqr(p.X - this.Data[0]) + MathUtil.Sqr(p.Y - this.Data[1]) + MathUtil.Sqr(p.Z - this.Data[2]);

                Double d = (p.X - this.Data[0]) * v.X + (p.Y - this.Data[1]) * v.Y + (p.Z - this.Data[2]) * v.Z;

                // When m is 0 the line runs parallel to the end planes, so neither cap can be hit.
                if (m != 0.0)
                {
                    // Reaches the plane of the far end (axial distance n). The crossing is kept
                    // only if its distance from the axis is at most the radius.
                    Double len = (n - w) / m;
                    if (len >= 0.0)
                    {
                        Double z = ((p.X + len * v.X - this.Data[0]) * this.Data[3] + (p.Y + len * v.Y - this.Data[1]) * this.Data[4] + (p.Z + len * v.Z - this.Data[2]) * this.Data[5]) / n;
                        Double q = MathUtil.Sqr(p.X + len * v.X - this.Data[0]) + MathUtil.Sqr(p.Y + len * v.Y - this.Data[1]) + MathUtil.Sqr(p.Z + len * v.Z - this.Data[2]);
                        Double h = Math.Abs(q - MathUtil.Sqr(z)) - MathUtil.Sqr(this.Data[6]);
                        if (h <= 0.0)
                            l.Add(new Vector3d(p.X + v.X * len, p.Y + v.Y * len, p.Z + v.Z * len));
                    }
                    // Same test for the base plane (axial distance 0).
                    len = -w / m;
                    if (len >= 0.0)
                    {
                        Double z = ((p.X + len * v.X - this.Data[0]) * this.Data[3] + (p.Y + len * v.Y - this.Data[1]) * this.Data[4] + (p.Z + len * v.Z - this.Data[2]) * this.Data[5]) / n;
                        Double q = MathUtil.Sqr(p.X + len * v.X - this.Data[0]) + MathUtil.Sqr(p.Y + len * v.Y - this.Data[1]) + MathUtil.Sqr(p.Z + len * v.Z - this.Data[2]);
                        Double h = Math.Abs(q - MathUtil.Sqr(z)) - MathUtil.Sqr(this.Data[6]);
                        if (h <= 0.0)
                            l.Add(new Vector3d(p.X + v.X * len, p.Y + v.Y * len, p.Z + v.Z * len));
                    }
                }

                // a is 1-m², the sin² of the angle to the axis. It is 0 when the line runs along
                // the axis, which never meets the side wall.
                Double a = Math.Abs(1.0 - MathUtil.Sqr(m));
                if (a != 0.0)
                {
                    // Squared distance from the axis along the line gives a·len² - 2g·a·len + (c -
                    // w² - r²) = 0. g is the midpoint and h the discriminant divided by a².
                    Double g = (-d + m * w) / a;
                    Double h = MathUtil.Sqr(g) - (c - MathUtil.Sqr(w) - MathUtil.Sqr(this.Data[6])) / a;
                    if (h >= 0.0)
                    {
                        Double z = Math.Sqrt(h);
                        // Each side root is kept only if it is ahead of p and its axial position
                        // lies within 0..n.
                        Double len = g - z;
                        if (len >= 0.0)
                        {
                            Double kk = ((p.X + len * v.X - this.Data[0]) * this.Data[3] + (p.Y + len * v.Y - this.Data[1]) * this.Data[4] + (p.Z + len * v.Z - this.Data[2]) * this.Data[5]) / n;
                            if (kk >= 0.0 && kk - n <= 0.0)
                                l.Add(new Vector3d(p.X + v.X * len, p.Y + v.Y * len, p.Z + v.Z * len));
                        }
                        len = g + z;
                        if (len >= 0.0)
                        {
                            Double kk = ((p.X + len * v.X - this.Data[0]) * this.Data[3] + (p.Y + len * v.Y - this.Data[1]) * this.Data[4] + (p.Z + len * v.Z - this.Data[2]) * this.Data[5]) / n;
                            if (kk >= 0.0 && kk - n <= 0.0)
                                l.Add(new Vector3d(p.X + v.X * len, p.Y + v.Y * len, p.Z + v.Z * len));
                        }
                    }
                }
                // Cap crossings come before side crossings, unsorted. A line through a rim edge
                // can report the same point from both a cap and the side.
                return l;
            }
            catch
            {
                throw;
            }
        }

        public override void MakeSurface()
        {
            try
            {
                // The mesh is built along local +z with length len, then rotated toward the axis
                // and moved to the base point.
                MaxLength = 0.0;
                Double len = Math.Sqrt(MathUtil.Sqr(this.Data[3])
                                       + MathUtil.Sqr(this.Data[4])
                                       + MathUtil.Sqr(this.Data[5]));

                // omg is the rotation about X taken from the axis's Y and Z parts. If those are
                // below EPS, the axis lies along X and omg stays 0, leaving only the Y rotation of
                // asin(±1).
                Double h = Math.Sqrt(MathUtil.Sqr(this.Data[4])
                                     + MathUtil.Sqr(this.Data[5]));
                Double omg = 0.0;
                if (h > CGGlobals.EPS)
                {
                    if (this.Data[4] < 0.0)
                    {
                        omg = Math.Acos(this.Data[5] / h);
                    }
                    else
                    {
                        omg = -Math.Acos(this.Data[5] / h);
                    }
                }

                Vector3d[] sp = new Vector3d[RCC.SLICES + 1];
                Vector3d[,] p3 = new Vector3d[RCC.SLICES + 1, RCC.STACKS + 1];

                // m1 holds only the rotation and is also used to turn direction vectors. md adds
                // the translation to the base point for vertex positions.
                Matrix4d m1 = Matrix4d.RotateY(Math.Asin(this.Data[3] / len))
                                * Matrix4d.RotateX(omg);
                Matrix4d md = m1 * Matrix4d.CreateTranslation(this.Data[0], this.Data[1], this.Data[2]);

                Double th = Math.PI * 2.0 / RCC.SLICES;       // 水平角
                // With STACKS = 1, dv equals the full height, so j = 0 is the base ring and j = 1
                // is the far ring.
                Double dv = len / RCC.STACKS;

                // 頂点の算出
                for (Int32 i = 0; i <= RCC.SLICES; i++)
                {
                    Double th1 = i * th;
                    // sp starts as a unit circle direction in the XY plane. Index SLICES repeats
                    // index 0 to close the seam.
                    sp[i] = new Vector3d(Math.Cos(th1), Math.Sin(th1), 0.0);

                    Double x = sp[i].X * this.Data[6];
                    Double y = sp[i].Y * this.Data[6];
                    for (Int32 j = 0; j <= RCC.STACKS; j++)
                    {
                        // The local vertex is the scaled circle point at height j·dv, placed in
                        // the world by md.
                        p3[i, j] = new Vector3d(x, y, j * dv);
                        p3[i, j] = GraphUtil.MxM(p3[i, j], md);
                    }

                    // sp goes through the rotation alone, so it stays a direction for the side
                    // faces.
                    sp[i] = GraphUtil.MxM(sp[i], m1);
                }

                // The size 3*SLICES (base fan, far fan, side band) is right only while STACKS is
                // 1. The far-cap loop also indexes ring 1 directly.
                this.Surf = new Surface[RCC.SLICES+RCC.SLICES+RCC.SLICES];

                Int32 sn = 0;

                // 先頭
				var v1 = GraphUtil.MxM(new Vector3d(0,0,0),md);
				// Each base-cap triangle carries the rotated -z direction three times, then the
				// base centre and two ring points.
				var svs = GraphUtil.MxM(new Vector3d(0, 0, -1),m1);
                for (Int32 i = 0; i < RCC.SLICES; i++)
                {
                    // Ring points are listed as i+1 then i, the reverse of the far cap, so the two
                    // caps wind oppositely.
                    this.Surf[sn] = new Surface(
                        svs, svs, svs,
                        v1,
                        p3[i + 1, 0],
                        p3[i, 0]
                        );
                    MaxLength = Math.Max(this.MaxLength, v1.Length);
                    MaxLength = Math.Max(this.MaxLength, p3[i + 1, 0].Length);
                    MaxLength = Math.Max(this.MaxLength, p3[i, 0].Length);

                    sn++;
                }
                // 末尾
				var v2 = GraphUtil.MxM(new Vector3d(0,0,len),md);
				// Far-cap triangles use the rotated +z direction and the centre of the far end.
				var evs = GraphUtil.MxM(new Vector3d(0, 0, 1),m1);
                for (Int32 i = 0; i < RCC.SLICES; i++)
                {
                    this.Surf[sn] = new Surface(
                        evs, evs, evs,
                        v2,
                        p3[i, 1],
                        p3[i + 1, 1]
                        );

                    MaxLength = Math.Max(this.MaxLength, v2.Length);
                    MaxLength = Math.Max(this.MaxLength, p3[i, 1].Length);
                    MaxLength = Math.Max(this.MaxLength, p3[i + 1, 1].Length);

                    sn++;
                }

                // 中間
                for (Int32 j = 0; j < RCC.STACKS; j++)
                {
                    for (Int32 i = 0; i < RCC.SLICES; i++)
                    {
                        // Each side quad pairs the ring directions of its two edges with the four
                        // placed corners, going around the base ring and back along the next ring.
                        this.Surf[sn] = new Surface(
                            sp[i], sp[i + 1], sp[i+1], sp[i],
                            p3[i, j], p3[i+1, j], p3[i+1, j + 1], p3[i, j+1]
                            );

                        MaxLength = Math.Max(this.MaxLength, p3[i, j].Length);
                        MaxLength = Math.Max(this.MaxLength, p3[i + 1, j].Length);
                        MaxLength = Math.Max(this.MaxLength, p3[i + 1, j + 1].Length);
                        MaxLength = Math.Max(this.MaxLength, p3[i, j + 1].Length);

                        sn++;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// range is not used. The cylinder is rebuilt at the fixed resolution.
        /// </summary>
        public override void MakeSurface(Double range)
        {
            try
            {
                this.MakeSurface();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Only the base point moves. The axis and radius stay the same, and the mesh is stale
        /// until MakeSurface runs again.
        /// </summary>
        public override void Offset(Double x, Double y, Double z)
        {
            try
            {
                this.Data[0] += x;
                this.Data[1] += y;
                this.Data[2] += z;
            }
            catch
            {
                throw;
            }
        }
    }
}
