/*
 * Models a solid with a circular base of radius Data[6] at a base point and a circular top of
 * radius Data[7] at the end of an axis vector, with the radius changing linearly in between. The
 * constructor stores the eight defining values in Data and rejects an axis shorter than
 * CGGlobals.EPS. PointIsInSide, MinCoord, MaxCoord and Intersection read Data directly and
 * recompute the axis length h on each call. MakeSurface turns the same values into a mesh in Surf
 * and records MaxLength, so it has to run again after Offset moves the base point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;


using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

using telroVex.Core;

namespace telroVex.Utility
{
	using telroVex.Core;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class TRC : Geometry
	{
        /// <summary>
        /// Data layout: base point in 0–2, axis vector in 3–5, base radius in 6, top radius in 7.
        /// </summary>
        public const int COUNT = 8;
        /// <summary>
        /// SLICES is the number of segments around the circumference and STACKS the number of bands
        /// along the axis in the mesh from MakeSurface.
        /// </summary>
        public const int SLICES = 30;
        public const int STACKS = 1;

        public int Count
        {
            get
            {
                return COUNT;
            }
        }

        /// <summary>
        /// r1 is the radius at (x0,y0,z0) and r2 the radius at that point plus (vx,vy,vz); n is
        /// kept as Number and quoted in the error text.
        /// </summary>
        public TRC(int n, double x0, double y0, double z0, double vx, double vy, double vz, double r1, double r2)
		{
			try
			{
				this.MaxLength = 0;
                double h = Math.Sqrt(MathUtil.Sqr(vx) + MathUtil.Sqr(vy) + MathUtil.Sqr(vz));
                // The "En_Switch" diagnostic switch only picks an English or a Japanese message;
                // both branches apply the same EPS test.
                BooleanSwitch bs = new BooleanSwitch("En_Switch", "");
                if (bs.Enabled)
                {
                    // The height is the length of the axis vector. It must be at least
                    // CGGlobals.EPS, because every method divides by it.
                    if (h < CGGlobals.EPS) throw new Exception(String.Format("[TRC] height are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                }
                else
                {
                    if (h < CGGlobals.EPS) throw new Exception(String.Format("[TRC]高さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                }
                this.Number = n;

                this.Data = new double[COUNT];
                this.Data[0] = x0;
                this.Data[1] = y0;
                this.Data[2] = z0;
                this.Data[3] = vx;
                this.Data[4] = vy;
                this.Data[5] = vz;
                this.Data[6] = r1;
                this.Data[7] = r2;

                // No mesh exists until MakeSurface is called.
                this.Surf = null;

			}
			catch
			{
				throw;
			}
		}

        public override bool PointIsInSide(Vector3d p)
        {
			try
			{
				double h = Math.Sqrt(MathUtil.Sqr(this.Data[3]) + MathUtil.Sqr(this.Data[4]) + MathUtil.Sqr(this.Data[5]));
				// sh is the signed distance of p along the axis from the base point, the dot
				// product of p−base with the axis divided by h.
				double sh = ((p.X - this.Data[0]) * this.Data[3] + (p.Y - this.Data[1]) * this.Data[4] + (p.Z - this.Data[2]) * this.Data[5]) / h;
				double ra2 = MathUtil.Sqr(p.X - this.Data[0]) + MathUtil.Sqr(p.Y - this.Data[1]) + MathUtil.Sqr(p.Z - this.Data[2]);
				// By Pythagoras this is p's distance from the axis line; Math.Abs keeps rounding
				// from giving the square root a negative argument.
				double r2 = Math.Sqrt(Math.Abs(ra2 - MathUtil.Sqr(sh)));
                // Example: base at origin, axis (0,0,2), radii 1 and 0.5, p=(0.7,0,1): sh=1,
                // allowed radius 1−0.25·1=0.75, so p is inside; points on the boundary also count
                // as inside.
                if (r2 > (Data[7] - Data[6]) / h * sh + Data[6] || sh < 0 || sh > h) return false;
                return true;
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
                return "TRC";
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
                double rmax = Math.Max(this.Data[6], this.Data[7]);
                // The box takes the lesser of the two end points on each axis and pads it by the
                // larger radius, so it encloses the solid whatever the axis direction.
                double xmin = Math.Min(this.Data[0], this.Data[0] + this.Data[3]) - rmax;
                double ymin = Math.Min(this.Data[1], this.Data[1] + this.Data[4]) - rmax;
                double zmin = Math.Min(this.Data[2], this.Data[2] + this.Data[5]) - rmax;
                return new Vector3d(xmin, ymin, zmin);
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
                double rmax = Math.Max(this.Data[6], this.Data[7]);
                double xmax = Math.Max(this.Data[0], this.Data[0] + this.Data[3]) + rmax;
                double ymax = Math.Max(this.Data[1], this.Data[1] + this.Data[4]) + rmax;
                double zmax = Math.Max(this.Data[2], this.Data[2] + this.Data[5]) + rmax;
                return new Vector3d(xmax, ymax, zmax);
            }
            catch
            {
                throw;
            }
        }

        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
			try
			{
				List<Vector3d> tmp = new List<Vector3d>();

				// With a unit direction, t is a distance along the ray and sin becomes the axial
				// change per unit t.
				v.Normalize();
				///////////////////////////////////////////////////////////////////////////////////////////////////

				double h = Math.Sqrt(MathUtil.Sqr(this.Data[3]) + MathUtil.Sqr(this.Data[4]) + MathUtil.Sqr(this.Data[5]));
				double sh = ((p.X - this.Data[0]) * this.Data[3] + (p.Y - this.Data[1]) * this.Data[4] + (p.Z - this.Data[2]) * this.Data[5]) / h;
				// The sign of sin decides which side of each cap plane the ray must start on; when
				// sin is 0 the ray is parallel to the caps and both cap tests are skipped.
				double sin = (this.Data[3] * v.X + this.Data[4] * v.Y + this.Data[5] * v.Z) / h;
				double t = 0, sht = 0, ra2 = 0, r2 = 0;
				// Example: base at origin, axis (0,0,2), radii 1 and 0.5, p=(0,0,5), v=(0,0,−1):
				// sh=5, sin=−1, so the base is hit at t=5 and the top at t=(2−5)/−1=3.
				if (sin < 0)
				{
					// 底面
					if (sh >= 0)
					{
						t = -sh / sin;
						sht = ((p.X + t * v.X - Data[0]) * Data[3] + (p.Y + t * v.Y - Data[1]) * Data[4] + (p.Z + t * v.Z - Data[2]) * Data[5]) / h;
						ra2 = (p.X + t * v.X - Data[0]) * (p.X + t * v.X - Data[0])
                            + (p.Y + t * v.Y - Data[1]) * (p.Y + t * v.Y - Data[1])
                            + (p.Z + t * v.Z - Data[2]) * (p.Z + t * v.Z - Data[2]);
						// This is the squared distance from the axis minus the squared cap radius;
						// zero or below means the plane hit lies on the disc, rim included.
						r2 = Math.Abs(ra2 - MathUtil.Sqr(sht)) - MathUtil.Sqr(Data[6]);
						if (r2 <= 0) tmp.Add(new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t));
					}
					// 上面
					if (sh - h >= 0)
					{
						t = (h - sh) / sin;
						sht = ((p.X + t * v.X - Data[0]) * Data[3] + (p.Y + t * v.Y - Data[1]) * Data[4] + (p.Z + t * v.Z - Data[2]) * Data[5]) / h;
						ra2 = (p.X + t * v.X - Data[0]) * (p.X + t * v.X - Data[0])
                            + (p.Y + t * v.Y - Data[1]) * (p.Y + t * v.Y - Data[1])
							+ (p.Z + t * v.Z - Data[2]) * (p.Z + t * v.Z - Data[2]);
						r2 = Math.Abs(ra2 - MathUtil.Sqr(sht)) - MathUtil.Sqr(Data[7]);
						if (r2 <= 0) tmp.Add(new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t));
					}
				}
				else if (sin > 0)
				{
					// 底面
					if (sh <= 0)
					{
						t = -sh / sin;
						sht = ((p.X + t * v.X - Data[0]) * Data[3] + (p.Y + t * v.Y - Data[1]) * Data[4] + (p.Z + t * v.Z - Data[2]) * Data[5]) / h;
						ra2 = (p.X + t * v.X - Data[0]) * (p.X + t * v.X - Data[0])
                            + (p.Y + t * v.Y - Data[1]) * (p.Y + t * v.Y - Data[1])
                            + (p.Z + t * v.Z - Data[2]) * (p.Z + t * v.Z - Data[2]);
						r2 = Math.Abs(ra2 - MathUtil.Sqr(sht)) - MathUtil.Sqr(Data[6]);
						if (r2 <= 0) tmp.Add(new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t));
					}
					if (sh - h <= 0)
					{
						t = (h - sh) / sin;
						sht = ((p.X + t * v.X - Data[0]) * Data[3] + (p.Y + t * v.Y - Data[1]) * Data[4] + (p.Z + t * v.Z - Data[2]) * Data[5]) / h;
						ra2 = (p.X + t * v.X - Data[0]) * (p.X + t * v.X - Data[0])
                            + (p.Y + t * v.Y - Data[1]) * (p.Y + t * v.Y - Data[1])
                            + (p.Z + t * v.Z - Data[2]) * (p.Z + t * v.Z - Data[2]);
						r2 = Math.Abs(ra2 - MathUtil.Sqr(sht)) - MathUtil.Sqr(Data[7]);
						if (r2 <= 0) tmp.Add(new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t));
					}
				}
				///////////////////////////////////////////////////////////////////////////////////////////////////
				// 側面
				double ra3 = MathUtil.Sqr(p.X - Data[0]) + MathUtil.Sqr(p.Y - Data[1]) + MathUtil.Sqr(p.Z - Data[2]);
				// Side test: with s = sh + t·sin the axial coordinate and rw + w·t·sin the radius
				// there, equating the squared radial distance to the squared radius gives judge·t²
				// − 2(sp + sin(sh + w·rw))·t + (ra3 − rw² − sh²) = 0.
				double sp = -((p.X - Data[0]) * v.X + (p.Y - Data[1]) * v.Y + (p.Z - Data[2]) * v.Z);
				double w = (Data[7] - Data[6]) / h;
				// rw is the radius the solid would have at the ray origin's axial position; w is
				// the radius change per unit of axial length.
				double rw = Data[6] + sh * w;

				// judge is the t² coefficient; it is exactly 0 when the ray makes the cone's own
				// slant angle with the axis, leaving a linear equation.
				double judge = 1 - MathUtil.Sqr(sin) * (1 + MathUtil.Sqr(w));
				if (judge == 0)
				{
					t = (ra3 - MathUtil.Sqr(rw) - MathUtil.Sqr(sh)) / (2 * (sp + sin * (sh + w * rw)));
					if (t >= 0)
					{
						sht = ((p.X + t * v.X - Data[0]) * Data[3] + (p.Y + t * v.Y - Data[1]) * Data[4] + (p.Z + t * v.Z - Data[2]) * Data[5]) / h;
						if (sht >= 0 && sht - h <= 0) tmp.Add(new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t));
					}
				}
				else
				{
					// b and judge2 are the quadratic's half-coefficient and discriminant divided
					// by judge, so the roots are b ± √judge2; a negative judge2 means the ray
					// misses the infinite cone.
					double b = (sp + sin * (sh + w * rw)) / judge;
					double judge2 = MathUtil.Sqr(b) - (ra3 - MathUtil.Sqr(rw) - MathUtil.Sqr(sh)) / judge;
					if (judge2 >= 0)
					{
						t = (b - Math.Sqrt(judge2));
						if (t >= 0)
						{
							sht = ((p.X + t * v.X - Data[0]) * Data[3] + (p.Y + t * v.Y - Data[1]) * Data[4] + (p.Z + t * v.Z - Data[2]) * Data[5]) / h;
							// Squaring admits hits on the mirrored cone beyond the apex; the 0..h
							// range test drops them while both radii are non-negative. In the
							// example above, b=1 and judge2=0 give t=1, the apex at s=4, which is
							// discarded.
							if (sht >= 0 && sht - h <= 0) tmp.Add(new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t));
						}
						// When judge2 is 0 both roots are equal and the same point is added twice.
						t = (b + Math.Sqrt(judge2));
						if (t >= 0)
						{
							sht = ((p.X + t * v.X - Data[0]) * Data[3] + (p.Y + t * v.Y - Data[1]) * Data[4] + (p.Z + t * v.Z - Data[2]) * Data[5]) / h;
							if (sht >= 0 && sht - h <= 0) tmp.Add(new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t));
						}

					}
				}
				// Points come back in test order, caps before side, and are not sorted by t; only
				// t ≥ 0 is kept.
				return tmp;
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
				double h = Math.Sqrt(MathUtil.Sqr(this.Data[3]) + MathUtil.Sqr(this.Data[4]) + MathUtil.Sqr(this.Data[5]));
				// rot is the angle that turns the local z axis toward the axis's y–z projection;
				// when that projection is shorter than EPS it stays 0 and the Y rotation alone
				// aligns it. Example: axis (0,0,2) gives rot=0 and a Y angle of asin(0)=0, so no
				// rotation.
				double ryz = Math.Sqrt(MathUtil.Sqr(this.Data[4]) + MathUtil.Sqr(this.Data[5]));
				double rot = 0;
				if (ryz > CGGlobals.EPS)
				{
					if (this.Data[4] < 0)
					{
						rot = Math.Acos(this.Data[5] / ryz);
					}
					else
					{
						rot = -Math.Acos(this.Data[5] / ryz);
					}
				}
				///////////////////////////////////////////////////////////////////////////////////////////////////
				Vector3d[] u = new Vector3d[SLICES + 1];
				Vector3d[,] v = new Vector3d[SLICES + 1, STACKS + 1];

				Matrix4d matRot = Matrix4d.RotateY(Math.Asin(this.Data[3] / h)) * Matrix4d.RotateX(rot);
				// In OpenTK's row-vector order this rotates first, then translates to the base
				// point; matRot alone is used for directions.
				Matrix4d matParallel = matRot * Matrix4d.CreateTranslation(Data[0], Data[1], Data[2]);


				double alfa = 2 * Math.PI / SLICES;
				// r and z are the radius and height steps per stack, so ring j has radius
				// Data[6]+j·r at local height j·z.
				double r = (Data[7] - Data[6]) / STACKS;
				double z = h / STACKS;
				// i runs to SLICES inclusive so the last vertex of each ring repeats the first at
				// 2π, which closes the fan and side strip.
				for (int i = 0; i <= SLICES; i++)
				{
					double beta = i * alfa;
					u[i] = new Vector3d(Math.Cos(beta), Math.Sin(beta), 0);
					for (int j = 0; j <= STACKS; j++)
					{
						v[i, j] = new Vector3d(u[i].X * (Data[6] + j * r), u[i].Y * (Data[6] + j * r), j * z);
						v[i, j] = GraphUtil.MxM(v[i, j], matParallel);
					}
					// Rotated without translation, u[i] serves as the per-vertex normal of the
					// side faces.
					u[i] = GraphUtil.MxM(u[i], matRot);
				}

				// SLICES base triangles, SLICES top triangles and SLICES·STACKS side quads.
				this.Surf = new Surface[SLICES * (STACKS + 2)];
				int sur = 0;

				///////////////////////////////////////////////////////////////////////////////////////////////////

				Vector3d ni1 = GraphUtil.MxM(new Vector3d(0, 0, 0), matParallel);
				Vector3d ni2 = GraphUtil.MxM(new Vector3d(0, 0, -1), matRot);
				for (int i = 0; i < SLICES; i++)
				{
					// Vertices run opposite to the top fan, matching the opposite normal ni2.
					Surf[sur] = new Surface(ni2, ni2, ni2, ni1, v[i + 1, 0], v[i, 0]);
                    // MaxLength is the largest distance of any mesh vertex from the world origin,
                    // reset to 0 at the start of each call.
                    MaxLength = Math.Max(MaxLength, ni1.Length);
                    MaxLength = Math.Max(MaxLength, v[i + 1, 0].Length);
                    MaxLength = Math.Max(MaxLength, v[i, 0].Length);
					sur++;
				}
				///////////////////////////////////////////////////////////////////////////////////////////////////
				Vector3d ni3 = GraphUtil.MxM(new Vector3d(0, 0, h), matParallel);
				Vector3d ni4 = GraphUtil.MxM(new Vector3d(0, 0, 1), matRot);
				for (int i = 0; i < SLICES; i++)
				{
					// Ring index 1 is the top ring only while STACKS is 1.
					Surf[sur] = new Surface(ni4, ni4, ni4, ni3, v[i, 1], v[i + 1, 1]);
                    MaxLength = Math.Max(MaxLength, ni3.Length);
                    MaxLength = Math.Max(MaxLength, v[i, 1].Length);
                    MaxLength = Math.Max(MaxLength, v[i + 1, 1].Length);
					sur++;
				}
				///////////////////////////////////////////////////////////////////////////////////////////////////
				for (int j = 0; j < STACKS; j++)
				{
					for (int i = 0; i < SLICES; i++)
					{
						Surf[sur] = new Surface(u[i], u[i + 1], u[i + 1], u[i], v[i, j], v[i + 1, j], v[i + 1, j + 1], v[i, j + 1]);
                        MaxLength = Math.Max(MaxLength, v[i, j].Length);
                        MaxLength = Math.Max(MaxLength, v[i + 1, j].Length);
                        MaxLength = Math.Max(MaxLength, v[i + 1, j + 1].Length);
                        MaxLength = Math.Max(MaxLength, v[i, j + 1].Length);
						sur++;
					}
				}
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
				// The range argument is not used; the same mesh is built.
				MakeSurface();
			}
			catch
			{
				throw;
			}
        }

        /// <summary>
        /// 座標を移動(オフセット)
        /// </summary>
        /// <param name="x">x方向移動量</param>
        /// <param name="y">y方向移動量</param>
        /// <param name="z">z方向移動量</param>
        public override void Offset(double x, double y, double z)
        {
			try
			{
				// Only the base point moves, so axis and radii carry the whole solid along; an
				// existing Surf keeps its old positions until MakeSurface runs again.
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
