/*
 * Models a right elliptic cylinder as twelve doubles: a base point, a height vector running from
 * the base to the top, and two radius vectors that give the ellipse semi-axes. The constructor
 * checks and stores these values. Every override works from that same Data array: point
 * containment, an axis-aligned bounding box, ray hits and a tessellation into triangles and quads.
 * Surf stays null until MakeSurface runs. Offset moves only the base point, so a tessellation
 * built before an Offset no longer matches Data until MakeSurface is called again.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using telroVex.Core;

namespace telroVex.Utility {
    public class REC : Geometry {
        /// <summary>
        /// Number of doubles in Data: three for the base point, then three each for the height
        /// vector and the two radius vectors.
        /// </summary>
        public const int COUNT = 12;
        /// <summary>
        /// Angular segments around the ellipse; each segment gives one triangle per cap and one
        /// side quad in MakeSurface.
        /// </summary>
        public const int SLICES = 30;
        /// <summary>
        /// Bands along the height. Surf is sized SLICES * 3, which holds 2 * SLICES cap triangles
        /// plus SLICES * STACKS side quads only while this stays 1.
        /// </summary>
        public const int STACKS = 1;
        public int Count { get { return COUNT; } }
        public REC(int n, double x0, double y0, double z0,
                          double vx, double vy, double vz,
                          double r1x, double r1y, double r1z,
                          double r2x, double r2y, double r2z) {
            // The checks need every vector at least CGGlobals.EPS long and every pair nearly
            // orthogonal: the cosine between two of them may not exceed CGGlobals.ORTHO_EPS.
            try {
                // MaxLength only gets a real value once MakeSurface runs.
                MaxLength = 0.0;
                var vv = new Vector3d(vx, vy, vz);
                var rr1 = new Vector3d(r1x, r1y, r1z);
                var rr2 = new Vector3d(r2x, r2y, r2z);

                System.Diagnostics.BooleanSwitch boolsw =
                    new System.Diagnostics.BooleanSwitch("En_Switch", "");
                // BooleanSwitch reads its setting from the application configuration. When it is
                // enabled these checks throw English messages; otherwise the identical checks
                // below throw messages in another language.
                if (boolsw.Enabled) {
                    #region Format Check
                    if (vv.Length < CGGlobals.EPS) { throw new Exception(String.Format("[REC] height are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    if (rr1.Length < CGGlobals.EPS) { throw new Exception(String.Format("[REC] minor axis radius are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    if (rr2.Length < CGGlobals.EPS) { throw new Exception(String.Format("REC] major axis radius is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    if (Math.Abs(GraphUtil.InsideMulti(vv, rr1)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[REC] height vector and minor axis is not defined on orthogonal. (No={0})", n)); }
                    if (Math.Abs(GraphUtil.InsideMulti(vv, rr2)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[REC] height vector and major axis is not defined on orthogonal. (No={0})", n)); }
                    if (Math.Abs(GraphUtil.InsideMulti(rr1, rr2)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[REC] minor axisr and major axis is not defined on orthogonal. (No={0})", n)); }
                    #endregion
                } else {
                    #region Format Check
                    if (vv.Length < CGGlobals.EPS) { throw new Exception(String.Format("[REC]高さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    if (rr1.Length < CGGlobals.EPS) { throw new Exception(String.Format("[REC]短軸半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    if (rr2.Length < CGGlobals.EPS) { throw new Exception(String.Format("[REC]長軸半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    if (Math.Abs(GraphUtil.InsideMulti(vv, rr1)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[REC]高さベクトルと短軸が直交に定義されていません。(No={0})", n)); }
                    if (Math.Abs(GraphUtil.InsideMulti(vv, rr2)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[REC]高さベクトルと長軸が直交に定義されていません。(No={0})", n)); }
                    if (Math.Abs(GraphUtil.InsideMulti(rr1, rr2)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[REC]短軸と長軸が直交に定義されていません。(No={0})", n)); }
                    #endregion
                }

                this.Number = n;
                // Layout that every other method relies on: 0–2 base point, 3–5 height vector, 6–8
                // first radius vector, 9–11 second radius vector.
                this.Data = new double[Count];
                this.Data[0] = x0;
                this.Data[1] = y0;
                this.Data[2] = z0;
                this.Data[3] = vx;
                this.Data[4] = vy;
                this.Data[5] = vz;
                this.Data[6] = r1x;
                this.Data[7] = r1y;
                this.Data[8] = r1z;
                this.Data[9] = r2x;
                this.Data[10] = r2y;
                this.Data[11] = r2z;

                // No tessellation exists yet; MakeSurface fills Surf.
                this.Surf = null;
            } catch { throw; }
        }
        public override bool PointIsInSide(Vector3d p) {
            try {
                double s1 = (MathUtil.Sqr(Data[3]) + MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[5]));
                double s2 = (MathUtil.Sqr(Data[6]) + MathUtil.Sqr(Data[7]) + MathUtil.Sqr(Data[8]));
                double s3 = (MathUtil.Sqr(Data[9]) + MathUtil.Sqr(Data[10]) + MathUtil.Sqr(Data[11]));
                double m2 = s2 * s2;
                double m3 = s3 * s3;
                double dx = Data[0] - p.X;
                double dy = Data[1] - p.Y;
                double dz = Data[2] - p.Z;
                // -dv is the projection of (p - base) on the unscaled height vector, so it runs
                // from 0 at the base plane to s1 = |V|² at the top plane.
                double dv = dx * Data[3] + dy * Data[4] + dz * Data[5];
                double d2 = dx * Data[6] + dy * Data[7] + dz * Data[8];
                double d3 = dx * Data[9] + dy * Data[10] + dz * Data[11];
                // f ≤ 0 is the ellipse test d2²/s2² + d3²/s3² ≤ 1 multiplied through by m2·m3,
                // which avoids division; squaring drops the signs of d2 and d3. Example: base at
                // the origin, V=(0,0,2), R1=(1,0,0), R2=(0,3,0), p=(0.5,1,1) gives s2=1, s3=9,
                // d2=-0.5, d3=-3 and f=81·0.25+9-81=-51.75, so the point is inside.
                double f = (m3 * MathUtil.Sqr(d2) + m2 * MathUtil.Sqr(d3) - m2 * m3);

                // A point exactly on a cap plane, or on the side where f is 0, counts as inside.
                if ((-dv < 0.0)
                 || (-dv > s1)
                 || (f > 0.0)) {
                    return false;
                }
                return true;
            } catch { throw; }
        }
        public override string Name() {
            try {
                return "REC";
            } catch { throw; }
        }
        public override Vector3d MinCoord() {
            try {
                // Pads the box through the base and top points by the longer radius on every axis.
                // This encloses the cylinder, though the box can be larger than needed.
                double r = Math.Max(Math.Sqrt(MathUtil.Sqr(Data[6]) + MathUtil.Sqr(Data[7]) + MathUtil.Sqr(Data[8])), Math.Sqrt(MathUtil.Sqr(Data[9]) + MathUtil.Sqr(Data[10]) + MathUtil.Sqr(Data[11])));
                return new Vector3d((Math.Min(Data[0], Data[0] + Data[3]) - r), (Math.Min(Data[1], Data[1] + Data[4]) - r), (Math.Min(Data[2], Data[2] + Data[5]) - r));
            } catch { throw; }
        }
        public override Vector3d MaxCoord() {
            try {
                double r = Math.Max(Math.Sqrt(MathUtil.Sqr(Data[6]) + MathUtil.Sqr(Data[7]) + MathUtil.Sqr(Data[8])), Math.Sqrt(MathUtil.Sqr(Data[9]) + MathUtil.Sqr(Data[10]) + MathUtil.Sqr(Data[11])));
                return new Vector3d((Math.Max(Data[0], Data[0] + Data[3]) + r), (Math.Max(Data[1], Data[1] + Data[4]) + r), (Math.Max(Data[2], Data[2] + Data[5]) + r));
            } catch { throw; }
        }
        /// <summary>
        /// Returns up to two points where the ray from p along v crosses the surface, entry before
        /// exit. A ray starting inside yields only the exit, and a miss or a tangent contact yields
        /// an empty list. It overlaps the ray's parameter interval inside the infinite elliptic
        /// cylinder with its interval between the two cap planes.
        /// </summary>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v) {
            try {
                var rv = new List<Vector3d>();
                // Normalizing makes each parameter t a distance along the ray. Vector3d is a
                // struct, so the caller's vector is unchanged.
                v.Normalize();
                double s1 = (MathUtil.Sqr(Data[3]) + MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[5]));
                double s2 = (MathUtil.Sqr(Data[6]) + MathUtil.Sqr(Data[7]) + MathUtil.Sqr(Data[8]));
                double s3 = (MathUtil.Sqr(Data[9]) + MathUtil.Sqr(Data[10]) + MathUtil.Sqr(Data[11]));
                double m2 = s2 * s2;
                double m3 = s3 * s3;
                double dx = Data[0] - p.X;
                double dy = Data[1] - p.Y;
                double dz = Data[2] - p.Z;
                // x, y and z project base - p on the height and radius vectors. The point at
                // parameter t has height t·top - x and ellipse coordinates y - t·vd and z - t·vr.
                double x = dx * Data[3] + dy * Data[4] + dz * Data[5];
                double y = dx * Data[6] + dy * Data[7] + dz * Data[8];
                double z = dx * Data[9] + dy * Data[10] + dz * Data[11];
                // q is the PointIsInSide ellipse value at the ray origin.
                double q = (m3 * MathUtil.Sqr(y) + m2 * MathUtil.Sqr(z) - m2 * m3);
                double vd = (v.X * Data[6] + v.Y * Data[7] + v.Z * Data[8]);
                double vr = (v.X * Data[9] + v.Y * Data[10] + v.Z * Data[11]);
                double a = MathUtil.Sqr(vd);
                double b = MathUtil.Sqr(vr);
                double e = (vd * y * m3 + vr * z * m2);
                // Putting the ray into the ellipse test gives c·t² - 2·e·t + q ≤ 0, so the side is
                // crossed at t = e/c ± sqrt((e/c)² - q/c).
                double c = (a * m3 + b * m2);
                // ±1e20 mark an unbounded side interval. They are kept when c is near zero because
                // the ray then runs parallel to the axis.
                double v0 = -1e20;
                double v1 = 1e20;

                if (Math.Abs(c) > 1e-06) {
                    double f = e / c;
                    double g = q / c;
                    double h = MathUtil.Sqr(f) - g;

                    // No real roots, or a single touching root, means the ray misses the side.
                    if (h <= 0.0) {
                        return rv;
                    }
                    double root = Math.Sqrt(h);
                    // Example: base at the origin, V=(0,0,2), R1=(1,0,0), R2=(0,1,0), p=(-5,0,1),
                    // v=(1,0,0) gives x=-2, y=5, q=24, e=5, c=1 and h=1, so v0=4 and v1=6.
                    v0 = f - root;
                    v1 = f + root;
                }

                double top = (v.X * Data[3] + v.Y * Data[4] + v.Z * Data[5]);
                double dv0 = 1e20;
                double dv1 = -dv0;
                // Surface codes: 1 is the base cap plane, 2 the top cap plane and 3 the side. n0
                // tags the slab exit and n1 the slab entry.
                int n0 = 0;
                int n1 = 0;

                // A ray moving downward from a start height -x at or below the base can never
                // enter. Otherwise it reaches the top plane first, at t = (x+s1)/top, and the base
                // plane last, at t = x/top.
                if (top < 0.0) {
                    if (x >= 0.0) {
                        return rv;
                    }
                    dv0 = x / top;
                    dv1 = (x + s1) / top;
                    n0 = 1;
                    n1 = 2;
                } else if (top > 0.0) {
                    double t = x + s1;

                    if (t <= 0.0) {
                        return rv;
                    }
                    dv0 = t / top;
                    dv1 = x / top;
                    n1 = 1;
                    n0 = 2;
                }

                // Entry s is the later of the two entries and exit t0 the earlier of the two
                // exits. i and n record which surface supplied each, and a tie on the exit goes to
                // the cap. In the example above, top is 0, so s=4 with i=3 and t0=6 with n=3.
                double s = v0;
                int i = 3;

                if (dv1 > v0) {
                    s = dv1;
                    i = n1;
                }
                double t0 = v1;
                int n = 3;
                if (dv0 <= v1) {
                    t0 = dv0;
                    n = n0;
                }
                // An empty overlap means no hit.
                if (t0 <= s) {
                    return rv;
                }

                double vdist;

                // A cap exit is only real if its point lies within the ellipse, and a side exit
                // only if its height lies in [0, s1]. In the example, the height is 6·0+2 = 2,
                // which passes.
                if (n <= 2) {
                    vdist = c * MathUtil.Sqr(t0) - 2 * e * t0 + q;

                    if (vdist > 0.0) {
                        return rv;
                    }
                } else {
                    vdist = t0 * top - x;

                    if (vdist < 0.0) {
                        return rv;
                    } else if (vdist > 0.0 && vdist > s1) {
                        return rv;
                    }
                }

                // Same check for the entry point.
                if (i <= 2) {
                    vdist = c * MathUtil.Sqr(s) - 2 * e * s + q;

                    if (vdist > 0.0) {
                        return rv;
                    }
                } else {
                    vdist = s * top - x;

                    if (vdist < 0.0) {
                        return rv;
                    } else if (vdist > 0.0 && vdist > s1) {
                        return rv;
                    }
                }

                // Negative parameters lie behind p and 1e20 is the unbounded marker, so neither is
                // returned. The example yields (-1,0,1) and then (1,0,1).
                if ((s >= 0.0) && (s < 1e20))
                    rv.Add(new Vector3d(p.X + v.X * s, p.Y + v.Y * s, p.Z + v.Z * s));
                if ((t0 >= 0) && (t0 < 1e20))
                    rv.Add(new Vector3d(p.X + v.X * t0, p.Y + v.Y * t0, p.Z + v.Z * t0));

                return rv;
            } catch { throw; }
        }
        /// <summary>
        /// Builds 90 faces: a triangle fan on each cap around its centre and one quad per slice
        /// along the side. MaxLength records the greatest distance of any vertex from the world
        /// origin.
        /// </summary>
        public override void MakeSurface() {
            try {
                MaxLength = 0.0;
                double r1, r2, th;
                double v = Math.Sqrt(Data[3] * Data[3] + Data[4] * Data[4] + Data[5] * Data[5]);
                r2 = Math.Sqrt((Data[4] * Data[4]) + (Data[5] * Data[5]));
                th = 0.0;
                // th is an angle about X taken from the Y and Z parts of the height vector, with
                // its sign following Vy. It stays 0 when that part is shorter than EPS, so Acos
                // never divides by a near-zero length.
                if (r2 > CGGlobals.EPS) {
                    if (Data[4] < 0.0) {
                        th = Math.Acos(Data[5] / r2);
                    } else {
                        th = -Math.Acos(Data[5] / r2);
                    }
                }
                Vector3d h = new Vector3d(Data[6], Data[7], Data[8]);
                Vector3d a = new Vector3d(Data[9], Data[10], Data[11]);
                // rot undoes th and the Y angle Asin(Vx/|V|). The first radius vector, rotated
                // into that frame, gives the angle r1 about Z from its X and Y components.
                Matrix4d rot = Matrix4d.RotateX(-th) * Matrix4d.RotateY(-Math.Asin(Data[3] / v));
                h = GraphUtil.MxM(h, rot);
                a = GraphUtil.MxM(a, rot);
                r2 = Math.Sqrt(MathUtil.Sqr(h.X) + MathUtil.Sqr(h.Y));
                r1 = 0.0;
                if (h.Y < 0.0) {
                    r1 = -Math.Acos(h.X / r2);
                } else {
                    r1 = Math.Acos(h.X / r2);
                }
                var ss = new Vector3d[SLICES + 1];
                var p = new Vector3d[SLICES + 1, STACKS + 1];
                // w composes the three angles in the opposite sense and maps local directions,
                // such as normals, to world. t adds the translation to the base point and is used
                // for positions.
                var w = Matrix4d.RotateZ(r1) * Matrix4d.RotateY(Math.Asin(Data[3] / v)) * Matrix4d.RotateX(th);
                var t = w * Matrix4d.CreateTranslation(Data[0], Data[1], Data[2]);
                // hh and vv are the lengths of the rotated radius vectors and serve as the ellipse
                // semi-axes along local X and Y.
                double hh = h.Length;
                double vv = a.Length;
                // ph0 times SLICES covers a full 2π, so ring SLICES lands back on ring 0 and closes
                // the ellipse.
                double ph0 = 2.0 * Math.PI / SLICES;
                double dv = v / STACKS;
                double xx = Math.Cos(ph0), yy = Math.Sin(ph0);
                // sx and sy start at angle 0 on the ellipse, the point (hh, 0).
                double sx = hh * Math.Cos(0.0), sy = vv * Math.Sin(0.0), hx, hy;

                hx = sx;
                hy = sy;
                for (int i = 0; i <= SLICES; i++) {
                    double ph = i * ph0;
                    // The side normal uses the circle direction at angle ph, mapped by w without
                    // translation.
                    ss[i] = new Vector3d(Math.Cos(ph), Math.Sin(ph), 0.0);
                    for (int j = 0; j <= STACKS; j++)
                        p[i, j] = GraphUtil.MxM(new Vector3d(sx, sy, j * dv), t);
                    ss[i] = GraphUtil.MxM(ss[i], w);
                    hx = sx; hy = sy;
                    // Steps (hh·cos φ, vv·sin φ) to angle φ + ph0 without a Cos or Sin call per
                    // slice: hh·cos φ·cos ph0 - hh·sin φ·sin ph0 = hh·cos(φ+ph0), and likewise for
                    // Y. With SLICES 30, each step is 12 degrees.
                    sx = hx * xx - hh / vv * hy * yy;
                    sy = vv / hh * hx * yy + hy * xx;
                }
                Surf = new Surface[(SLICES * 3)];
                int l = 0;

                //cap 0:
                Vector3d r = GraphUtil.MxM(new Vector3d(0, 0, 0), t);
                Vector3d n = GraphUtil.MxM(new Vector3d(0.0, 0.0, -1.0), w);
                for (int i = 0; i < SLICES; i++) {
                    // Vertex order is the reverse of the other cap's, so the two fans face
                    // opposite ways, matching local normals -Z and +Z.
                    Surf[l] = new Surface(n, n, n, r, p[i + 1, 0], p[i, 0]);
                    MaxLength = Math.Max(MaxLength, r.Length);
                    MaxLength = Math.Max(MaxLength, p[i + 1, 0].Length);
                    MaxLength = Math.Max(MaxLength, p[i, 0].Length);
                    l++;
                }

                //cap 1:
                Vector3d rv = GraphUtil.MxM(new Vector3d(0, 0, v), t);
                Vector3d nv = GraphUtil.MxM(new Vector3d(0.0, 0.0, 1.0), w);
                for (int i = 0; i < SLICES; i++) {
                    Surf[l] = new Surface(nv, nv, nv, rv, p[i, 1], p[i + 1, 1]);
                    MaxLength = Math.Max(MaxLength, rv.Length);
                    MaxLength = Math.Max(MaxLength, p[i, 1].Length);
                    MaxLength = Math.Max(MaxLength, p[i + 1, 1].Length);
                    l++;
                }

                //body face:
                for (int j = 0; j < STACKS; j++) {
                    for (int i = 0; i < SLICES; i++) {
                        // Each side quad takes its corner normals from the two slice directions it
                        // spans.
                        Surf[l] = new Surface(ss[i], ss[i + 1], ss[i + 1], ss[i], p[i, j], p[i + 1, j], p[i + 1, j + 1], p[i, j + 1]);
                        MaxLength = Math.Max(MaxLength, p[i, j].Length);
                        MaxLength = Math.Max(MaxLength, p[i + 1, j].Length);
                        MaxLength = Math.Max(MaxLength, p[i + 1, j + 1].Length);
                        MaxLength = Math.Max(MaxLength, p[i, j + 1].Length);
                        l++;
                    }
                }
            } catch { throw; }
        }
        /// <summary>
        /// range is ignored; the density is fixed by SLICES and STACKS.
        /// </summary>
        public override void MakeSurface(double range) {
            try {
                MakeSurface();
            } catch { throw; }
        }
        /// <summary>
        /// Only the base point moves. The height and radius vectors are relative, so the whole
        /// cylinder shifts with it. Surf is left as it was.
        /// </summary>
        public override void Offset(double x, double y, double z) {
            try {
                this.Data[0] = Data[0] + x;
                this.Data[1] = Data[1] + y;
                this.Data[2] = Data[2] + z;
            } catch { throw; }
        }
    }
}
