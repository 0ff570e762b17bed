/*
 * Models an axis-aligned box for the same Geometry interface. The constructor checks that each
 * axis has positive thickness. PointIsInSide and the bounding box read the bounds directly,
 * Intersection tests the ray against each face plane, and MakeSurface emits one quad per face.
 * Offset shifts both bounds of every axis and leaves Surf untouched until MakeSurface is called
 * again.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace telroVex.Utility {
    /// <summary>
    /// An axis-aligned box stored as x1, x2, y1, y2, z1, z2 in Data. The constructor requires each
    /// max to exceed its min by at least CGGlobals.EPS, so Data always holds an ordered pair per
    /// axis.
    /// </summary>
    public class RPP : Geometry {
        public const int COUNT = 6;
        public int Count { get { return COUNT; } }
        public RPP(int n, double x1, double x2, double y1, double y2, double z1, double z2) {
            try {
                // MaxLength stays 0 and Surf stays null until MakeSurface runs.
                MaxLength = 0.0;
                this.Number = n;
                System.Diagnostics.BooleanSwitch boolsw =
                    new System.Diagnostics.BooleanSwitch("En_Switch", "");
                // When the configured switch is enabled, the checks throw English messages;
                // otherwise the same checks throw messages in another language.
                if (boolsw.Enabled) {
                    #region Format Check
                    if (x2 - x1 < CGGlobals.EPS) { throw new Exception(String.Format("[RPP] X thickness are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    if (y2 - y1 < CGGlobals.EPS) { throw new Exception(String.Format("[RPP] Y thickness are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    if (z2 - z1 < CGGlobals.EPS) { throw new Exception(String.Format("[RPP] Z thickness are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    #endregion
                } else {
                    #region Format Check
                    if (x2 - x1 < CGGlobals.EPS) { throw new Exception(String.Format("[RPP]X方向の厚みが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    if (y2 - y1 < CGGlobals.EPS) { throw new Exception(String.Format("[RPP]Y方向の厚みが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    if (z2 - z1 < CGGlobals.EPS) { throw new Exception(String.Format("[RPP]Z方向の厚みが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    #endregion
                }

                this.Data = new double[6];
                this.Data[0] = x1;
                this.Data[1] = x2;
                this.Data[2] = y1;
                this.Data[3] = y2;
                this.Data[4] = z1;
                this.Data[5] = z2;

                this.Surf = null;
            } catch { throw; }
        }
        public override bool PointIsInSide(Vector3d p) {
            try {
                // Bounds are inclusive, so points on a face count as inside.
                if (p.X < Data[0] || Data[1] < p.X
                 || p.Y < Data[2] || Data[3] < p.Y
                 || p.Z < Data[4] || Data[5] < p.Z) {
                    return false;
                }
                return true;
            } catch { throw; }
        }
        public override string Name() {
            try {
                return "RPP";
            } catch { throw; }
        }
        public override Vector3d MinCoord() {
            try {
                return new Vector3d(Data[0], Data[2], Data[4]);
            } catch { throw; }
        }
        public override Vector3d MaxCoord() {
            try {
                return new Vector3d(Data[1], Data[3], Data[5]);
            } catch { throw; }
        }
        /// <summary>
        /// Returns every forward crossing of the ray with the faces in face order x1, x2, y1, y2,
        /// z1, z2, not sorted by distance. A ray through an edge or corner passes the inclusive
        /// checks of two or three faces and returns that point more than once. A ray starting
        /// inside returns one point.
        /// </summary>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v) {
            try {
                var rv = new List<Vector3d>();
                v.Normalize();
                // Face i lies on the plane where axis i/2 equals Data[i]. A zero component of v
                // skips that axis's two faces, which avoids division by zero.
                for (int i = 0; i <= 5; i++) {
                    if (((v.X != 0.0) && ((i == 0) || (i == 1)))) {
                        // Example: box [0,1]³, p=(-1,0.5,0.5), v=(1,0,0). Face 0 gives t=1 and
                        // (0,0.5,0.5), face 1 gives t=2 and (1,0.5,0.5), and the Y and Z faces are
                        // skipped.
                        double t = (Data[i] - p.X) / v.X;
                        // t ≥ 0 keeps only crossings at or ahead of p.
                        if (t >= 0) {
                            var l = new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t);
                            if ((l.Y >= Data[2]) && (Data[3] >= l.Y)
                             && (l.Z >= Data[4]) && (Data[5] >= l.Z)) {
                                rv.Add(l);
                            }
                        }
                    } else if ((v.Y != 0.0) && ((i == 2) || (i == 3))) {
                        double t = (Data[i] - p.Y) / v.Y;
                        if (t >= 0) {
                            var l = new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t);
                            if ((l.X >= Data[0]) && (Data[1] >= l.X)
                             && (l.Z >= Data[4]) && (Data[5] >= l.Z)) {
                                rv.Add(l);
                            }
                        }
                    } else if ((v.Z != 0.0) && ((i == 4) || (i == 5))) {
                        double t = (Data[i] - p.Z) / v.Z;
                        if (t >= 0) {
                            var l = new Vector3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t);
                            if ((l.X >= Data[0]) && (Data[1] >= l.X)
                             && (l.Y >= Data[2]) && (Data[3] >= l.Y)) {
                                rv.Add(l);
                            }
                        }
                    }
                }
                return rv;
            } catch { throw; }
        }
        public override void MakeSurface() {
            try {
                MaxLength = 0.0;
                // Each corner is a triple of indices into Data. Corners 0–3 lie at z1 and 4–7 at
                // z2, each ring ordered (x1,y1), (x2,y1), (x2,y2), (x1,y2).
                int[,] ps = new[, ]{{0,2,4},{1,2,4},{1,3,4},{0,3,4},
                                    {0,2,5},{1,2,5},{1,3,5},{0,3,5}};
                // Corner lists per face, paired row by row with nor: the rows are the z1, y1, x2,
                // y2, x1 and z2 faces. Example: row 2 uses corners 1, 2, 6 and 5, all with x = x2,
                // and its normal is +X.
                int[,] sur = new[,] {{0, 3, 2, 1},
                                       {0, 1, 5, 4},
                                       {1, 2, 6, 5},
                                       {2, 3, 7, 6},
                                       {3, 0, 4, 7},
                                       {4, 5, 6, 7}};
                double[,] nor = new[,] {{0.0,  0.0, -1.0},
                                          {0.0, -1.0,  0.0},
                                          {1.0,  0.0,  0.0},
                                          {0.0,  1.0,  0.0},
                                          {-1.0, 0.0,  0.0},
                                          {0.0,  0.0,  1.0}};

                Surf = new Surface[6];
                for (int i = 0; i < Surf.Length; i++) {
                    Vector3d[] p = new Vector3d[4];
                    for (int j = 0; j < p.Length; j++) {
                        p[j] = new Vector3d(Data[ps[sur[i, j], 0]],
                                            Data[ps[sur[i, j], 1]],
                                            Data[ps[sur[i, j], 2]]);
                    }
                    var n = new Vector3d(nor[i, 0], nor[i, 1], nor[i, 2]);
                    // All four corners get the face's outward normal.
                    Surf[i] = new Surface(n, n, n, n, p[0], p[1], p[2], p[3]);
                    // MaxLength ends as the greatest distance of any corner from the world origin.
                    MaxLength = Math.Max(MaxLength, p[0].Length);
                    MaxLength = Math.Max(MaxLength, p[1].Length);
                    MaxLength = Math.Max(MaxLength, p[2].Length);
                    MaxLength = Math.Max(MaxLength, p[3].Length);
                }
            } catch { throw; }
        }

        /// <summary>
        /// range is ignored and the same six faces are built.
        /// </summary>
        public override void MakeSurface(double range) {
            try {
                MakeSurface();
            } catch { throw; }
        }
        /// <summary>
        /// Shifts both bounds of each axis by the same amount, so thicknesses and the ordering the
        /// constructor checked still hold.
        /// </summary>
        public override void Offset(double x, double y, double z) {
            try {
                this.Data[0] = Data[0] + x;
                this.Data[1] = Data[1] + x;
                this.Data[2] = Data[2] + y;
                this.Data[3] = Data[3] + y;
                this.Data[4] = Data[4] + z;
                this.Data[5] = Data[5] + z;
            } catch { throw; }
        }
    }
}
