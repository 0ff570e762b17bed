/*
 * Static geometry and numeric helpers with no shared state. Contfa sorts the points of a closed
 * outline into height bands, and the MarchingTetrahedrons overloads cut a tetrahedron, or a
 * hexahedron split into six tetrahedra, at one W level into triangles through Interpolation.
 * Another group builds row-vector transforms and rotation matrices. The rest interpolates
 * tabulated data linearly, with a piecewise cubic spline, or with a smoothing spline. The
 * smoothing spline needs two calls in order: PreSmoothSplineInterpolation solves for eo and fp
 * through sabunsyo, heikatu_cb, keisu_smo, lu_bunkai, renritu_kai and zyoyo, and
 * SmoothSplineInterpolation then evaluates them at x with the same points and jisu.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;

using OpenTK;

using telroVex.Core;

#endregion

namespace telroVex.Utility
{
    /// <summary>
    /// グラフィックユーティリティです
    /// </summary>
    public class GraphUtil
    {
        /// <summary>
        /// 等高線
        /// </summary>
        /// <param name="vecList"></param>
        /// <param name="fHeight"></param>
        /// <returns></returns>
        public static List<Vector4d>[] Contfa(Vector4d[] vecList, double[] fHeight)
        {
            // Every method wraps its body in try with catch { throw; }, which rethrows unchanged,
            // so exceptions reach the caller exactly as raised.
            try
            {
                // vecList is read as a closed outline whose W is the height; X, Y and Z are only
                // carried along and blended.
                int NumVer = vecList.Length;	// 頂点数
                // fHeight is read as ascending band boundaries: n boundaries make n - 1 bands,
                // band k running from fHeight[k] to fHeight[k + 1]. A single boundary gives zero
                // bands and an empty result.
                int NumHeight = fHeight.Length - 1;	// 高さの数
                List<Vector4d>[] fCross = new List<Vector4d>[NumHeight];

                // Every band gets a list up front, so a band the outline never reaches comes back
                // as an empty list, not null.
                for (int i = 0; i < NumHeight; i++) fCross[i] = new List<Vector4d>();
                int lk = 0;	// グリッドの底辺の高さ
                int hk = 0;	// グリッドの頂点の高さ
                // Reused below as the index of the far end of the current edge.
                int j = 0;	// 全グリッド
                int k = 0;	// 高さグリッド

                // The last vertex pairs with vertex 0, closing the outline. A vertex is only ever
                // added as vecList[i], the start of an edge, so each vertex is placed once and
                // vecList[j] gets its turn on the next pass. An empty vecList returns empty lists.
                for (int i = 0; i < NumVer; i++)	/* 三角形 */
                {
                    /* 底辺を数える */
                    if (i == NumVer - 1) j = 0;
                    else j = i + 1;

                    // The edge is walked from its low end to its high end. lk and hk end up as the
                    // bands of the low and high end points, and every boundary strictly between
                    // them is a crossing. An end below the first boundary counts as band -1, and
                    // one above the last boundary, or on it, as band NumHeight; a crossing of the
                    // first or last boundary goes into the one band that it borders.
                    if (vecList[i].W < vecList[j].W) // 左端が低い場合
                    {
                        lk = vecList[i].W < fHeight[0] ? -1 : NumHeight;
                        hk = vecList[j].W < fHeight[0] ? -1 : NumHeight;
                        // Example: fHeight {0, 10, 20} and an edge from W 5 to W 15. At k = 0 the
                        // start is inside band 0, so it is added there and lk = 0; at k = 1 the
                        // far end is inside band 1, so hk = 1.
                        for (k = 0; k < NumHeight; k++)
                        {
                            if (fHeight[k] < vecList[i].W 
                                && vecList[i].W < fHeight[k + 1]) // 左端が基準とするグリッドの中にある
                            {
                                fCross[k].Add(vecList[i]);
                                lk = k;
                            }
                            else if (fHeight[k] == vecList[i].W) // 左端が基準とするグリッドの境界線に一致する
                            {
                                // A vertex exactly on boundary k belongs to both neighbouring
                                // bands. It is added to band k - 1 and band k; on the first
                                // boundary there is only band k.
                                if (k > 0) fCross[k - 1].Add(vecList[i]);
                                fCross[k].Add(vecList[i]);
                                lk = k;
                            }

                            // The far end is only located, not added. An end exactly on boundary k
                            // sets hk = k - 1, so that boundary is not interpolated: the vertex
                            // itself supplies the point when it starts the next edge, and the
                            // point is not doubled.
                            if (fHeight[k] < vecList[j].W 
                                && vecList[j].W < fHeight[k + 1]) // 右端が基準とするグリッドの中にある
                                hk = k;
                            else if (fHeight[k] == vecList[j].W) // 右端が基準とするグリッドの境界線に一致する
                                hk = k - 1;
                        }

                        // Boundaries lk + 1 through hk are crossed, low to high, which is the
                        // order met walking from vecList[i] to vecList[j]. In the example k runs
                        // from 1 to 1: t = (10 - 5) / (15 - 5) = 0.5 gives the edge midpoint with
                        // W = 10, added to bands 0 and 1.
                        for (k = lk + 1; k <= hk; k++)
                        {
                            // The denominator is positive because this branch has vecList[i].W <
                            // vecList[j].W.
                            double t = (fHeight[k] - vecList[i].W) / (vecList[j].W - vecList[i].W);
                            Vector4d r = new Vector4d();
                            r.X = vecList[i].X + (vecList[j].X - vecList[i].X) * t;
                            r.Y = vecList[i].Y + (vecList[j].Y - vecList[i].Y) * t;
                            r.Z = vecList[i].Z + (vecList[j].Z - vecList[i].Z) * t;
                            // W is set to the boundary itself instead of being interpolated, so it
                            // carries no rounding.
                            r.W = fHeight[k];
                            if (k > 0) fCross[k - 1].Add(r);
                            if (k < NumHeight) fCross[k].Add(r);
                        }
                    }
                    else if (vecList[i].W == vecList[j].W) // 左端が右端と等しい場合
                    {
                        // No boundary is crossed along a level edge, so only the start vertex is
                        // placed, in each band whose closed range holds it. A vertex on the top
                        // boundary lands in the top band here, unlike in the other two branches.
                        for (k = 0; k < NumHeight; k++)
                        {
                            // On a boundary, the band below it takes the vertex too.
                            if (fHeight[k] <= vecList[i].W 
                                && vecList[i].W <= fHeight[k + 1])
                                fCross[k].Add(vecList[i]);
                        }
                    }
                    else // 右端が低い場合
                    {
                        // Mirror of the rising case with roles swapped: hk is the band of the high
                        // start vecList[i] and lk that of the low end vecList[j]. Both start at -1
                        // or NumHeight by the same rule.
                        hk = vecList[i].W < fHeight[0] ? -1 : NumHeight;
                        lk = vecList[j].W < fHeight[0] ? -1 : NumHeight;
                        for (k = NumHeight - 1; k >= 0; k--)
                        {
                            if (fHeight[k] < vecList[i].W 
                                && vecList[i].W < fHeight[k + 1])
                            {
                                fCross[k].Add(vecList[i]);
                                hk = k;
                            }
                            else if (fHeight[k] == vecList[i].W)
                            {
                                // A start vertex on boundary k goes into both neighbouring bands,
                                // and hk = k - 1 keeps boundary k out of the crossings because the
                                // vertex already stands on it.
                                if (k > 0) fCross[k - 1].Add(vecList[i]);
                                fCross[k].Add(vecList[i]);
                                hk = k - 1;
                            }
                            // A low end strictly inside band k, or exactly on boundary k, gives lk
                            // = k, so crossings begin at boundary k + 1. A low end on a boundary
                            // is left for the next edge to place.
                            if (fHeight[k] < vecList[j].W 
                                && vecList[j].W < fHeight[k + 1])
                                lk = k;
                            else if (fHeight[k] == vecList[j].W)
                                lk = k;
                        }
                        // Walks boundaries from high to low, the order met going from vecList[i]
                        // down to vecList[j]. Example: fHeight {0, 10, 20} and an edge from W 25
                        // to W 5 give hk = 2 and lk = 0, so W 20 goes into band 1 only and W 10
                        // into bands 1 and 0.
                        for (k = hk; k >= lk + 1; k--)
                        {
                            // t is measured from the low end vecList[j], and the point is built
                            // starting from it.
                            double t = (fHeight[k] - vecList[j].W) / (vecList[i].W - vecList[j].W);
                            Vector4d r = new Vector4d();
                            r.X = vecList[j].X + (vecList[i].X - vecList[j].X) * t;
                            r.Y = vecList[j].Y + (vecList[i].Y - vecList[j].Y) * t;
                            r.Z = vecList[j].Z + (vecList[i].Z - vecList[j].Z) * t;
                            r.W = fHeight[k];
                            if (k < NumHeight) fCross[k].Add(r);
                            if (k > 0) fCross[k - 1].Add(r);
                        }
                    }
                }
                // Each list holds, in walking order, the vertices inside its band and the points
                // where edges cross the band's two boundaries.
                return fCross;
            }
            catch { throw; }
        }

        #region 交差処理

        /// <summary>
        /// 四面体の表面を作る
        /// </summary>
        /// <param name="value"></param>
        /// <param name="v0"></param>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="durW"></param>
        /// <param name="normUpper"></param>
        /// <returns></returns>
        public static List<Surface> MarchingTetrahedrons(
            double value, Vector4d v0, Vector4d v1, Vector4d v2, Vector4d v3, MathUtil.DuringType durW, bool normUpper)
        {
            try
            {
                List<Surface> ret = new List<Surface>();
                // A corner exactly at value counts as at or above the level, the same as any
                // higher corner.
                bool b0 = v0.W >= value;
                bool b1 = v1.W >= value;
                bool b2 = v2.W >= value;
                bool b3 = v3.W >= value;

                // The 16 corner patterns split three ways. When all four flags are equal, no
                // branch matches and the list stays empty. When one corner differs from the other
                // three, four branches each give one triangle across that corner's edges. A
                // two-two split uses three branches, each giving a quad cut into two triangles.
                // Each test pairs a pattern with its complement, which cut the same edges.
                if ((b0 & !b1 & !b2 & !b3) | (!b0 & b1 & b2 & b3)) // 0 のみ
                {
                    // Each point lies on an edge leaving corner 0, where W reaches value.
                    Vector3d p01 = Interpolation(value, v0, v1, durW);
                    Vector3d p02 = Interpolation(value, v0, v2, durW);
                    Vector3d p03 = Interpolation(value, v0, v3, durW);

                    // Both branches list the same three points in opposite order, giving opposite
                    // windings. Comparing the lone corner's flag with normUpper picks one, so the
                    // winding depends on which side of the level that corner lies.
                    if (b0 == normUpper)
                    {
                        // The one normal from GetNormal fills all three normal slots of the
                        // Surface.
                        Vector3d n = Surface.GetNormal(p01, p03, p02);
                        ret.Add(new Surface(n, n, n, p01, p03, p02));
                    }
                    else
                    {
                        Vector3d n = Surface.GetNormal(p01, p02, p03);
                        ret.Add(new Surface(n, n, n, p01, p02, p03));
                    }
                }
                else if ((!b0 & b1 & !b2 & !b3) | (b0 & !b1 & b2 & b3)) // 1 のみ
                {
                    Vector3d p10 = Interpolation(value, v1, v0, durW);
                    Vector3d p12 = Interpolation(value, v1, v2, durW);
                    Vector3d p13 = Interpolation(value, v1, v3, durW);

                    if (b1 == normUpper)
                    {
                        Vector3d n = Surface.GetNormal(p12, p13, p10);
                        ret.Add(new Surface(n, n, n, p12, p13, p10));
                    }
                    else
                    {
                        Vector3d n = Surface.GetNormal(p12, p10, p13);
                        ret.Add(new Surface(n, n, n, p12, p10, p13));
                    }
                }
                else if ((!b0 & !b1 & b2 & !b3) | (b0 & b1 & !b2 & b3)) // 2 のみ
                {
                    Vector3d p20 = Interpolation(value, v2, v0, durW);
                    Vector3d p21 = Interpolation(value, v2, v1, durW);
                    Vector3d p23 = Interpolation(value, v2, v3, durW);

                    if (b2 == normUpper)
                    {
                        Vector3d n = Surface.GetNormal(p21, p20, p23);
                        ret.Add(new Surface(n, n, n, p21, p20, p23));
                    }
                    else
                    {
                        Vector3d n = Surface.GetNormal(p21, p23, p20);
                        ret.Add(new Surface(n, n, n, p21, p23, p20));
                    }
                }
                else if ((!b0 & !b1 & !b2 & b3) | (b0 & b1 & b2 & !b3)) // 3 のみ
                {
                    Vector3d p30 = Interpolation(value, v3, v0, durW);
                    Vector3d p31 = Interpolation(value, v3, v1, durW);
                    Vector3d p32 = Interpolation(value, v3, v2, durW);

                    if (b3 == normUpper)
                    {
                        Vector3d n = Surface.GetNormal(p30, p31, p32);
                        ret.Add(new Surface(n, n, n, p30, p31, p32));
                    }
                    else
                    {
                        Vector3d n = Surface.GetNormal(p30, p32, p31);
                        ret.Add(new Surface(n, n, n, p30, p32, p31));
                    }
                }
                else if ((b0 & b1 & !b2 & !b3) | (!b0 & !b1 & b2 & b3)) // 0、1 
                {
                    // The cut crosses the four edges joining corners {0, 1} to {2, 3}. This forms
                    // the quad p02, p12, p13, p03, split along p12 to p03 into two triangles.
                    Vector3d p02 = Interpolation(value, v0, v2, durW);
                    Vector3d p03 = Interpolation(value, v0, v3, durW);
                    Vector3d p12 = Interpolation(value, v1, v2, durW);
                    Vector3d p13 = Interpolation(value, v1, v3, durW);

                    // b1 equals b0 in this case, so the test reads the side of the pair 0, 1.
                    if (b1 == normUpper)
                    {
                        Vector3d n = Surface.GetNormal(p02, p12, p03);
                        ret.Add(new Surface(n, n, n, p02, p12, p03));
                        n = Surface.GetNormal(p12, p13, p03);
                        ret.Add(new Surface(n, n, n, p12, p13, p03));
                    }
                    else
                    {
                        Vector3d n = Surface.GetNormal(p02, p03, p12);
                        ret.Add(new Surface(n, n, n, p02, p03, p12));
                        n = Surface.GetNormal(p12, p03, p13);
                        ret.Add(new Surface(n, n, n, p12, p03, p13));
                    }
                }
                else if ((b0 & !b1 & b2 & !b3) | (!b0 & b1 & !b2 & b3)) // 0、2
                {
                    // Quad on the edges joining {0, 2} to {1, 3}, split along p03 to p21; b2
                    // equals b0 here.
                    Vector3d p01 = Interpolation(value, v0, v1, durW);
                    Vector3d p03 = Interpolation(value, v0, v3, durW);
                    Vector3d p21 = Interpolation(value, v2, v1, durW);
                    Vector3d p23 = Interpolation(value, v2, v3, durW);

                    if (b2 == normUpper)
                    {
                        Vector3d n = Surface.GetNormal(p01, p03, p21);
                        ret.Add(new Surface(n, n, n, p01, p03, p21));
                        n = Surface.GetNormal(p03, p23, p21);
                        ret.Add(new Surface(n, n, n, p03, p23, p21));
                    }
                    else
                    {
                        Vector3d n = Surface.GetNormal(p01, p21, p03);
                        ret.Add(new Surface(n, n, n, p01, p21, p03));
                        n = Surface.GetNormal(p03, p21, p23);
                        ret.Add(new Surface(n, n, n, p03, p21, p23));
                    }
                }
                else if ((b0 & !b1 & !b2 & b3) | (!b0 & b1 & b2 & !b3)) // 0、3
                {
                    // Quad on the edges joining {0, 3} to {1, 2}, split along p01 to p23.
                    Vector3d p01 = Interpolation(value, v1, v0, durW);
                    Vector3d p02 = Interpolation(value, v2, v0, durW);
                    Vector3d p13 = Interpolation(value, v1, v3, durW);
                    Vector3d p23 = Interpolation(value, v2, v3, durW);

                    if (b1 == normUpper)
                    {
                        Vector3d n = Surface.GetNormal(p01, p02, p23);
                        ret.Add(new Surface(n, n, n, p01, p02, p23));
                        n = Surface.GetNormal(p01, p23, p13);
                        ret.Add(new Surface(n, n, n, p01, p23, p13));
                    }
                    else
                    {
                        Vector3d n = Surface.GetNormal(p01, p23, p02);
                        ret.Add(new Surface(n, n, n, p01, p23, p02));
                        n = Surface.GetNormal(p01, p13, p23);
                        ret.Add(new Surface(n, n, n, p01, p13, p23));
                    }
                }
                // Empty when all four corners lie on the same side of value.
                return ret;
            }
            catch { throw; }
        }

        /// <summary>
        /// 六面体の表面を作る
        /// </summary>
        /// <param name="value"></param>
        /// <param name="v0"></param>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="v4"></param>
        /// <param name="v5"></param>
        /// <param name="v6"></param>
        /// <param name="v7"></param>
        /// <param name="durW"></param>
        /// <param name="normUpper"></param>
        /// <returns></returns>
        public static List<Surface> MarchingTetrahedrons(
            double value, Vector4d v0, Vector4d v1, Vector4d v2, Vector4d v3,
            Vector4d v4, Vector4d v5, Vector4d v6, Vector4d v7, MathUtil.DuringType durW, bool normUpper)
        {
            try
            {
                List<Surface> ret = new List<Surface>();
                
                // The eight corners are grouped into six tetrahedra, each cut on its own with the
                // same value, durW and normUpper. The triangles are appended in the order of these
                // calls.
                ret.AddRange(
                    MarchingTetrahedrons(value, v3, v1, v5, v0, durW, normUpper));
                ret.AddRange(
                    MarchingTetrahedrons(value, v5, v2, v1, v3, durW, normUpper));
                ret.AddRange(
                    MarchingTetrahedrons(value, v4, v3, v5, v0, durW, normUpper));
                ret.AddRange(
                    MarchingTetrahedrons(value, v5, v6, v2, v3, durW, normUpper));
                ret.AddRange(
                    MarchingTetrahedrons(value, v3, v5, v7, v4, durW, normUpper));
                ret.AddRange(
                    MarchingTetrahedrons(value, v5, v6, v3, v7, durW, normUpper));

                return ret;
            }
            catch { throw; }
        }

        #endregion

        #region 三次元への数値計算

        /// <summary>
        /// ベクトルを行列で写す
        /// （ベクトル * 行列（ライブラリと同じ順番）＝転置したものを掛ける）
        /// </summary>
        /// <param name="v"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Vector3d MxM(Vector3d v, Matrix4d m)
        {
            try
            {
                Vector3d ret = new Vector3d();
                // v is taken as the row vector (X, Y, Z, 1) times m, so the fourth row M41..M43
                // adds a translation. The fourth column is not computed, so there is no division
                // by W. Example: the identity with M41 = 5 maps (1, 2, 3) to (6, 2, 3).
                ret.X = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + 1 * m.M41;
                ret.Y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + 1 * m.M42;
                ret.Z = v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + 1 * m.M43;
                return ret;
            }
            catch { throw; }
        }

        /* 内積や外積などの演算処理 */
        #region 内積(cos)

        public static double InsideMulti(Vector3d v1, Vector3d v2)
        {
            try
            {
                // Vector3d is a struct, so these copies are normalized and the caller's vectors
                // stay unchanged.
                Vector3d a = v1;
                Vector3d b = v2;
                a.Normalize();
                b.Normalize();

                // The dot product of unit vectors is the cosine of the angle between them.
                double m = a.X * b.X + a.Y * b.Y + a.Z * b.Z;
                // Rounding can push the result just past ±1; clamping keeps it a valid input for
                // Math.Acos.
                if (m > 1.0)
                    m = 1.0;
                else if (m < -1.0)
                    m = -1.0;

                return m;
            }
            catch { throw; }
        }

        #endregion

        #region 外積(sin)

        /// <summary>
        /// Returns the unit vector perpendicular to v1 and v2 by the right-hand rule.
        /// </summary>
        public static Vector3d OutSideMulti(Vector3d v1, Vector3d v2)
        {
            try
            {
                Vector3d a = v1;
                Vector3d b = v2;
                a.Normalize();
                b.Normalize();

                Vector3d cou = new Vector3d();
                cou.X = a.Y * b.Z - a.Z * b.Y;
                cou.Y = a.Z * b.X - a.X * b.Z;
                cou.Z = a.X * b.Y - a.Y * b.X;

                // The cross product of unit vectors has the sine of the angle as its length;
                // normalizing discards that length, leaving only the direction.
                cou.Normalize();

                return cou;
            }
            catch { throw; }
        }

        #endregion

        /// <summary>
        /// vSwap
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static void Swap(ref Vector3d v1, ref Vector3d v2)
        {
            try
            {
                Vector3d v = v1;
                v1 = v2;
                v2 = v;
            }
            catch { throw; }
        }

        /// <summary>
        /// X軸周りの回転
        /// </summary>
        /// <param name="cos"></param>
        /// <param name="sin"></param>
        /// <returns></returns>
        public static Matrix4d CreateRotateMatrix_X(double cos, double sin)
        {
            try
            {
                Matrix4d mat = Matrix4d.Identity;
                // With row vectors as in MxM, y' = y·cos − z·sin and z' = y·sin + z·cos. For
                // example, cos 0 and sin 1 take (0, 1, 0) to (0, 0, 1). cos and sin are used as
                // given, without checking that cos² + sin² = 1.
                mat.M22 = cos;
                mat.M23 = sin;
                mat.M32 = -sin;
                mat.M33 = cos;

                return mat;
            }
            catch { throw; }
        }

        /// <summary>
        /// Y軸周りの回転
        /// </summary>
        /// <param name="cos"></param>
        /// <param name="sin"></param>
        /// <returns></returns>
        public static Matrix4d CreateRotateMatrix_Y(double cos, double sin)
        {
            try
            {
                Matrix4d mat = Matrix4d.Identity;
                // With row vectors, x' = x·cos + z·sin and z' = −x·sin + z·cos; cos 0 and sin 1
                // take (1, 0, 0) to (0, 0, −1).
                mat.M11 = cos;
                mat.M13 = -sin;
                mat.M31 = sin;
                mat.M33 = cos;

                return mat;
            }
            catch { throw; }
        }

        /// <summary>
        /// Z軸周りの回転
        /// </summary>
        /// <param name="cos"></param>
        /// <param name="sin"></param>
        /// <returns></returns>
        public static Matrix4d CreateRotateMatrix_Z(double cos, double sin)
        {
            try
            {
                Matrix4d mat = Matrix4d.Identity;
                // With row vectors, x' = x·cos − y·sin and y' = x·sin + y·cos; cos 0 and sin 1
                // take (1, 0, 0) to (0, 1, 0).
                mat.M11 = cos;
                mat.M12 = sin;
                mat.M21 = -sin;
                mat.M22 = cos;

                return mat;
            }
            catch { throw; }
        }

        /// <summary>
        /// 任意軸回転行列を作る (p0 -> p1 の周りに回転する)
        /// </summary>
        /// <param name="rad"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static Matrix4d CreateRotateMatrix(double rad, Vector3d p0, Vector3d p1)
        {
            try
            {
                // Only the axis direction is used; it is normalized so the steps below can treat
                // it as a unit vector (dX, dY, dZ).
                Vector3d delta = p1 - p0;
                double len = delta.Length;
                delta.Normalize();

                Matrix4d m0 = Matrix4d.Identity;
                // m0 moves p0 to the origin; in the row-vector convention the translation sits in
                // Row3.
                m0.Row3 = new Vector4d(-p0.X, -p0.Y, -p0.Z, 1.0);

                // x is the length of the axis projected onto the YZ plane.
                double x = Math.Sqrt(MathUtil.Sqr(delta.Y) + MathUtil.Sqr(delta.Z));

                Matrix4d m1 = Matrix4d.Identity;
                // m1 turns about X so the axis loses its Y part: (dX, dY, dZ) becomes (dX, 0, x).
                // When x is 0 the axis already lies on X, and m1 stays the identity.
                if (x != 0)
                {
                    m1.Row1 = new Vector4d(0, delta.Z / x, delta.Y / x, 0);
                    m1.Row2 = new Vector4d(0, -delta.Y / x, delta.Z / x, 0);
                }

                // For a unit axis this equals the x above, √(dY² + dZ²). Math.Max keeps rounding
                // from handing Math.Sqrt a negative number.
                x = Math.Sqrt(Math.Max(1 - MathUtil.Sqr(delta.X), 0));

                // m2 divides by nothing, so it needs no guard: an axis along X has x = 0 and is
                // still turned onto Z.
                Matrix4d m2 = Matrix4d.Identity;
                // m2 turns about Y so (dX, 0, x) becomes (0, 0, 1), putting the axis on Z.
                m2.Row0 = new Vector4d(x, 0, delta.X, 0);
                m2.Row2 = new Vector4d(-delta.X, 0, x, 0);

                Matrix4d m3 = Matrix4d.Identity;
                // m3 turns by rad about Z, which is now the axis.
                m3.Row0 = new Vector4d(Math.Cos(rad), Math.Sin(rad), 0, 0);
                m3.Row1 = new Vector4d(-Math.Sin(rad), Math.Cos(rad), 0, 0);

                Matrix4d m = Matrix4d.Identity;
                // Row vectors apply matrices left to right: first the move to the origin, then the
                // alignment with Z, then the turn.
                m = m * m0 * m1 * m2 * m3;

                // Invert changes each matrix in place, so m2, m1 and m0 now undo their own steps.
                m2.Invert(); m1.Invert(); m0.Invert();

                // The alignment and the move are undone in reverse order, so points on the line
                // through p0 and p1 stay fixed. Example: p0 at the origin and p1 = (0, 0, 1) make
                // m0, m1 and m2 the identity, leaving the plain Z turn m3.
                m = m * m2 * m1 * m0;

                return m;
            }
            catch { throw; }
        }

        #endregion

        #region 補間

        /// <summary>
        /// ２次元の値を補間を行い返す
        /// </summary>
        /// <param name="w"></param>
        /// <param name="v0"></param>
        /// <param name="v1"></param>
        /// <param name="durW"></param>
        /// <returns></returns>
        public static Vector3d Interpolation(
            double w, Vector4d v0, Vector4d v1, MathUtil.DuringType durW)
        {
            try
            {
                // The call passes 0 and 1 as the values at v0.W and v1.W, so t is the fraction of
                // the way from v0 to v1 where W reaches w. X, Y and Z are then blended with that
                // t.
                double t = MathUtil.Interpolation(w, 0, 1, v0.W, v1.W, MathUtil.DuringType.NotRespectful, durW);
                double x = v0.X + (v1.X - v0.X) * t;
                double y = v0.Y + (v1.Y - v0.Y) * t;
                double z = v0.Z + (v1.Z - v0.Z) * t;
                return new Vector3d(x, y, z);
            }
            catch { throw; }
        }

        #region 線形補間

        /// <summary>
        /// データX、XとYから補間されたYの値を返す
        /// </summary>
        /// <param name="x"></param>
        /// <param name="xy"></param>
        /// <param name="durY"></param>
        /// <param name="durX"></param>
        /// <returns></returns>
        public static double Interpolation(
            double x, List<Vector2d> xy, MathUtil.DuringType durY, MathUtil.DuringType durX)
        {
            try
            {
                // The BooleanSwitch named En_Switch, read from the application's diagnostics
                // configuration, only picks English or Japanese error text.
                BooleanSwitch En_Switch = new BooleanSwitch("En_Switch", "");

                if (En_Switch.Enabled)
                {
                    // 2点より少ない時はエラー
                    if (xy.Count < 2) throw new Exception(
                        "ERROR: Cannot handle data interpolation for fewer than two points.");
                }
                else
                {
                    // 2点より少ない時はエラー
                    if (xy.Count < 2) throw new Exception(
                        "補間するためのデータが2点より少ないため処理できません。");
                }

                // Xでソートさせる
                xy.Sort(new Vector2dXComparer());

                // The list has just been sorted in place, which also reorders the caller's list;
                // the scans here read it as ascending by X. Below the first point, the first two
                // points are extended.
                if (x < xy[0].X) // 補間するXが範囲より小さい場合
                {
                    return MathUtil.Interpolation(x, xy[0].Y, xy[1].Y, xy[0].X, xy[1].X, durY, durX);
                }

                // データの間に入っているかを検証し、それ以上大きい場合は最後を補間する
                for (int j = 1; j < xy.Count; j++)
                {
                    // The first segment whose closed range holds x is used, so an x equal to an
                    // inner point's X takes the segment before it. Example: with X 0, 10, 20, x =
                    // 15 fails at j = 1 and matches j = 2, using points 1 and 2; x = 25 matches
                    // nothing and falls to the last two points.
                    if (xy[j - 1].X <= x & x <= xy[j].X) // 範囲内であれば補間して終了
                    {
                        return MathUtil.Interpolation(x, xy[j - 1].Y, xy[j].Y,
                            xy[j - 1].X, xy[j].X, durY, durX);
                    }
                }

                // 範囲内に元データがなかった場合（最後から２番目と最後のデータから延長して求める）
                return MathUtil.Interpolation(x,
                    xy[xy.Count - 2].Y, xy[xy.Count - 1].Y, xy[xy.Count - 2].X, xy[xy.Count - 1].X,
                    durY, durX);
            }
            catch { throw; }
        }

        #endregion

        #region スプライン補間

        /// <summary>
        /// スプライン関数で補間する
        /// </summary>
        /// <param name="x"></param>
        /// <param name="xy"></param>
        /// <returns></returns>
        public static double SplineInterpolation(double x, List<Vector2d> xy)
        {
            try
            {
                // xy is read as ascending by X with distinct X. Unlike the linear version it is
                // not sorted here, and the range check uses only the first and last X.
                int count = xy.Count;
                double cs;

                BooleanSwitch En_Switch = new BooleanSwitch("En_Switch", "");

                if (En_Switch.Enabled)
                {
                    // 3点より少ない時はエラー
                    if (count < 3) throw new Exception(
                        "ERROR: Cannot handle data interpolation for fewer than 3 points.");
                    // 範囲外の時はエラー
                    if (x < xy[0].X || xy[count - 1].X < x) throw new Exception(
                        string.Format(
                            "ERROR: Data X = {0} is out of range for interpolation does not. (Outside the extrapolation is not allowed.)",
                            x.ToString()));
                }
                else
                {
                    // 3点より少ない時はエラー
                    if (count < 3) throw new Exception(
                        "補間するためのデータが3点より少ないため処理できません。");
                    // 範囲外の時はエラー
                    if (x < xy[0].X || xy[count - 1].X < x) throw new Exception(
                        string.Format(
                            "データX={0}は範囲外のため補間できません。(外挿は不可)",
                            x.ToString()));
                }

                // nijikinji gives the parabola a·x² + b·x + c through three neighbouring points,
                // and 2·a·x + b is its slope. The parabola through points 0, 1 and 2 supplies the
                // slopes at points 0 and 1.
                nijikinji(out cs, out double bt, 1, xy);

                double[] p = new double[count];
                p[0] = 2 * cs * xy[0].X + bt;
                p[1] = 2 * cs * xy[1].X + bt;

                // Each inner point j takes the slope of the parabola through points j − 1, j and j
                // + 1.
                for (int j = 2; j < count - 1; j++)
                {
                    nijikinji(out cs, out bt, j, xy);
                    p[j] = 2 * cs * xy[j].X + bt;
                }
                // The last point reuses the last parabola computed: the one through the final
                // three points, which with exactly 3 points is the first one.
                p[count - 1] = 2 * cs * xy[count - 1].X + bt;

                double[] m = new double[count - 1];
                double[] n = new double[count - 1];
                double[] q = new double[count - 1];

                // Each segment is the cubic y0 + m·s + n·s² + q·s³ for s from 0 to 1. m is the
                // start slope p[j] times the segment width; n and q solve m + n + q = y1 − y0 and
                // m + 2n + 3q = p[j+1]·width, so the cubic ends at y1 with the end slope.
                for (int j = 0; j < count - 1; j++)
                {
                    m[j] = p[j] * (xy[j + 1].X - xy[j].X);
                    n[j] = 3 * xy[j + 1].Y - p[j + 1] * (xy[j + 1].X - xy[j].X) - 3 * xy[j].Y - 2 * m[j];
                    q[j] = xy[j + 1].Y - xy[j].Y - m[j] - n[j];
                }

                double xd;

                // The segment chosen is the first whose right end lies beyond x, and xd is x's
                // fraction of it. Example: X 0, 1, 2 with x = 0.5 gives j = 1 and xd = 0.5.
                for (int j = 1; j < count; j++)
                {
                    if (x < xy[j].X)
                    {
                        xd = (x - xy[j - 1].X) / (xy[j].X - xy[j - 1].X);
                        return xy[j - 1].Y + xd * (m[j - 1] + xd * (n[j - 1] + xd * q[j - 1]));
                    }
                }
                // Reached only when x equals the last X, since larger values were rejected; xd is
                // then 1 and the result is the last Y.
                xd = (x - xy[count - 2].X) / (xy[count - 1].X - xy[count - 2].X);

                return xy[count - 2].Y + xd * (m[count - 2] + xd * (n[count - 2] + xd * q[count - 2]));
            }
            catch { throw; }
        }

        /// <summary>
        /// a & b 二次関数係数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="j"></param>
        /// <param name="xy"></param>
        private static void nijikinji(out double a, out double b, int j, List<Vector2d> xy)
        {
            try
            {
                // b first holds the slope from point j − 1 to j, and a becomes the second divided
                // difference, the parabola's leading coefficient. The slope between two points of
                // a·x² + b·x + c is a·(x1 + x0) + b, so subtracting a·(Xj + Xj−1) leaves the
                // linear coefficient. Example: (0,0), (1,1), (2,4) give slope 1, a = (3 − 1)/2 = 1
                // and b = 1 − 1 = 0, that is y = x².
                b = (xy[j].Y - xy[j - 1].Y) / (xy[j].X - xy[j - 1].X);
                a = (xy[j + 1].Y - xy[j].Y) / (xy[j + 1].X - xy[j].X) - b;
                a = a / (xy[j + 1].X - xy[j - 1].X);
                b = b - a * (xy[j].X + xy[j - 1].X);
            }
            catch { throw; }
        }

        #region part-time smooth spline

        /// <summary>
        /// スムーススプラインで補完を実行(XYWを使って補間する)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="xyw"></param>
        /// <param name="jisu"></param>
        /// <param name="eo"></param>
        /// <param name="fp"></param>
        /// <returns></returns>
        public static double SmoothSplineInterpolation(double x, List<Vector3d> xyw,
            int jisu, double[] eo, double[] fp)
        {
            try
            {
                // eo and fp must come from PreSmoothSplineInterpolation with the same xyw and
                // jisu. There eo gets Count − (jisu + 1)/2 entries and fp gets (jisu + 1)/2, and
                // the loops below rely on those sizes.
                int origo = xyw.Count;       // Data Count
                int renFp = fp.Length;
                int renEo = eo.Length;

                int hani = 0;


                // Scanning from the end, hani becomes the last index whose X is at or below x. If
                // x is below every X, the loop runs out with hani = 0.
                for (int j = 0; j < origo; j++)
                {
                    hani = origo - j - 1;
                    if (x >= xyw[hani].X) break;
                }

                double[] bk = new double[origo];
                for (int j = 0; j < origo; j++)
                {
                    bk[j] = 0;
                }

                // bk[j] = (x − Xj)^jisu for points at or left of x and 0 elsewhere. This is the
                // truncated power at x, the same function sabunsyo tabulates at each data X.
                for (int j = 0; j <= hani && xyw[j].X <= x; j++)
                {
                    bk[j] = Math.Pow(x - xyw[j].X, jisu);
                }

                if (hani < renEo)
                {
                    for (int j = hani + 1; j < origo; j++)
                    {
                        bk[j] = 0;
                    }
                }

                // renFp rounds of divided differences over the knots, the same rounds sabunsyo
                // applies to each row, turn bk into the basis values at x that eo weights.
                for (int j = 1; j <= renFp; j++)
                {
                    int hani2 = origo - j;

                    for (int k = 0; k < hani2; k++)
                    {
                        bk[k] = (bk[k + 1] - bk[k]) / (xyw[k + j].X - xyw[k].X);
                    }
                }

                // Spline part: the basis values weighted by eo.
                double dp = 0;
                for (int j = 0; j < renEo; j++)
                {
                    dp = dp + eo[j] * bk[j];
                }

                // Polynomial part in Newton form: fp[j] times (x − X0)…(x − Xj−1). Example: fp =
                // {2, 3} gives 2 + 3·(x − X0).
                double dp2 = 0;
                for (int j = 0; j < renFp; j++)
                {
                    double c = 1;
                    if (j > 0)
                    {
                        for (int k = 0; k < j; k++)
                        {
                            c = c * (x - xyw[k].X);
                        }
                    }
                    dp2 = dp2 + fp[j] * c;
                }
                return dp + dp2;
            }
            catch { throw; }
        }

        /// <summary>
        /// 初期化処
        /// </summary>
        /// <param name="eo"></param>
        /// <param name="fp"></param>
        /// <param name="xyw"></param>
        /// <param name="jisu"></param>
        /// <param name="g"></param>
        public static void PreSmoothSplineInterpolation(out double[] eo, out double[] fp, 
            List<Vector3d> xyw, int jisu, double g)
        {
            try
            {
                BooleanSwitch En_Switch = new BooleanSwitch("En_Switch", "");

                if (En_Switch.Enabled)
                {
                    // 3点より少ない時はエラー
                    if (xyw.Count < 3) throw new Exception(
                        "ERROR: Cannot handle data interpolation for fewer than 3 points.");
                }
                else
                {
                    // 3点より少ない時はエラー
                    if (xyw.Count < 3) throw new Exception(
                        "補間するためのデータが3点より少ないため処理できません。");
                }

                // sabunsyo fills bd with the system and its right-hand side, and keisu_smo then
                // factors bd in place. The steps must run in this order, and zyoyo needs eo before
                // it can finish fp.
                double[,] bd = new double[xyw.Count, xyw.Count];
                sabunsyo(out double[,] pn, out double[] sp, xyw, jisu, bd, g);
                // The 0 passed to keisu_smo turns off row pivoting in lu_bunkai.
                eo = keisu_smo(0, jisu, ref bd);
                fp = zyoyo(eo, pn, sp);
            }
            catch { throw; }
        }

        /// <summary>
        /// 差分商の算出
        /// </summary>
        /// <param name="pnw"></param>
        /// <param name="sp"></param>
        /// <param name="xyw"></param>
        /// <param name="jisu"></param>
        /// <param name="Bd"></param>
        /// <param name="g"></param>
        private static void sabunsyo(out double[,] pnw, out double[] sp, List<Vector3d> xyw,
            int jisu, double[,] Bd, double g)
        {
            try
            {
                int origo = xyw.Count;
                // dPIV is (jisu + 1)/2, for example 2 for jisu = 3. The system has hani = Count −
                // dPIV unknowns, and column hani carries the data Y.
                int dPIV = (jisu + 1) / 2;
                int hani = origo - dPIV;

                pnw = new double[dPIV + 1, hani];
                sp = new double[dPIV + 1];

                // nap ends as jisu factorial.
                double nap = 1;
                for (int j = 1; j <= jisu; j++)
                {
                    nap *= j;
                }

                // momap ends as (−1)^dPIV, so nn = (−1)^dPIV · g · jisu! scales the smoothing
                // term.
                double momap = 1;
                for (int j = 0; j < dPIV; j++)
                {
                    momap = -momap;
                }

                double nn = momap * g * nap;

                double key;

                // Bd[j, k] = (Xj − Xk)^jisu for k < j and 0 otherwise; with X ascending this is
                // the truncated power of Xj − Xk.
                for (int j = 0; j < origo; j++)
                {
                    key = xyw[j].X;
                    for (int k = 0; k < origo; k++)
                    {
                        Bd[j, k] = 0;
                        if (j > k)
                        {
                            Bd[j, k] = Math.Pow(key - xyw[k].X, jisu);
                        }
                    }
                }

                int hani2;
                double num;

                // Each row gets dPIV rounds of divided differences across its columns, so column m
                // ends holding the dPIV-th divided difference over knots m to m + dPIV. Repeated X
                // values make a divisor zero.
                for (int j = 0; j < origo; j++)
                {

                    for (int k = 1; k <= dPIV; k++)
                    {
                        num = origo - k;
                        int m = 0;

                        while (m < num)
                        {
                            Bd[j, m] = (Bd[j, m + 1] - Bd[j, m]) / (xyw[m + k].X - xyw[m].X);
                            m++;
                        }
                    }
                }

                double[,] heikatu = heikatu_cb(xyw, jisu);

                // Each row adds heikatu_cb's smoothing matrix scaled by nn / Zj, so a point with
                // larger Z gets a smaller added term. With g = 0 the term vanishes, except where Z
                // is zero.
                for (int j = 0; j < origo; j++)
                {
                    double x = 1.0e+20;
                    // A zero Z would divide by zero, so the factor is set to 1.0e+20 instead.
                    if (xyw[j].Z != 0.0) x = nn / xyw[j].Z;

                    for (int k = 0; k < hani; k++)
                    {
                        Bd[j, k] = Bd[j, k] + x * heikatu[j, k];
                    }

                    // Column hani is the right-hand side, holding each row's data Y.
                    Bd[j, hani] = xyw[j].Y;
                }

                // Row 0, before any differencing down the rows, gives the zero-order entries of
                // pnw and sp.
                for (int j = 0; j < hani; j++)
                {
                    pnw[0, j] = Bd[0, j];
                }

                sp[0] = xyw[0].Y;

                // dPIV rounds of divided differences run down the rows, including the Y column.
                // After each round but the last, row 0 is saved into pnw[j] and sp[j]. After the
                // last round, rows 0 to hani − 1 form the square system keisu_smo solves.
                for (int j = 1; j <= dPIV; j++)
                {
                    hani2 = origo - j;
                    for (int k = 0; k <= hani; k++)
                    {
                        for (int m = 0; m < hani2; m++)
                        {
                            Bd[m, k] = (Bd[m + 1, k] - Bd[m, k]) / (xyw[m + j].X - xyw[m].X);
                        }
                    }

                    if (j < dPIV)
                    {
                        for (int k = 0; k < hani; k++)
                        {
                            pnw[j, k] = Bd[0, k];
                        }
                        sp[j] = Bd[0, hani];
                    }

                }

            }
            catch { throw; }
        }

        /// <summary>
        /// 平滑
        /// </summary>
        /// <param name="xyw"></param>
        /// <param name="jisu"></param>
        /// <returns></returns>
        private static double[,] heikatu_cb(List<Vector3d> xyw, int jisu)
        {
            try
            {
                int origo = xyw.Count;
                int dPIV = (jisu + 1) / 2;
                double[,] Bd = new double[origo, origo];

                for (int j = 0; j < origo; j++)
                {
                    for (int k = 0; k < origo; k++)
                    {
                        Bd[j, k] = 0;
                    }
                }

                for (int j = 0; j < origo; j++)
                {
                    double key = xyw[j].X;
                    int hani = j - dPIV;
                    int hani2 = origo - dPIV - 1;

                    // The first dPIV rows take columns 0 and 1, middle rows take j − dPIV to j,
                    // and the last rows stop at Count − dPIV − 1 so k + dPIV stays a valid index.
                    if (0 <= j && j <= dPIV - 1)
                    {
                        hani = 0;
                        hani2 = 1;
                    }
                    else if (dPIV <= j && j <= origo - dPIV - 1)
                    {
                        hani = j - dPIV;
                        hani2 = j;
                    }

                    // Bd[j, k] is 1 over the product of (Xj − Xm) for m from k to k + dPIV,
                    // skipping m = j. When j lies in that run, this is the weight of Yj in the
                    // divided difference over points k to k + dPIV. For example, dPIV = 1, k = 0,
                    // j = 0 gives 1/(X0 − X1).
                    for (int k = hani; k <= hani2; k++)
                    {
                        double den = 1.0;
                        for (int m = k; m <= k + dPIV; m++)
                        {
                            if (j != m) den = den * (key - xyw[m].X);
                        }

                        Bd[j, k] = 1.0 / den;
                    }
                }

                return Bd;
            }
            catch { throw; }
        }

        /// <summary>
        /// KeiSI_SMo
        /// </summary>
        /// <param name="jpiv"></param>
        /// <param name="jisu"></param>
        /// <param name="Bd"></param>
        /// <returns></returns>
        private static double[] keisu_smo(int jpiv, int jisu, ref double[,] Bd)
        {
            try
            {
                int origo = Bd.GetLength(0);
                // num = Count − dPIV is the size of the square block, and column num holds the
                // right-hand side.
                int num = origo - (jisu + 1) / 2;
                double[] fPos = new double[origo];

                for (int j = 0; j < num; j++)
                {
                    // The right-hand side is copied out. lu_bunkai changes only columns below num,
                    // so this column stays as sabunsyo left it.
                    fPos[j] = Bd[j, num];
                }

                // Bd is factored in place, and the returned row order goes to renritu_kai with the
                // factored matrix.
                int[] LU = lu_bunkai(jpiv, jisu, ref Bd);
                return renritu_kai(fPos, LU, jisu, Bd);
            }
            catch { throw; }
        }

        /// <summary>
        /// LuBunkai
        /// </summary>
        /// <param name="jpiv"></param>
        /// <param name="jisu"></param>
        /// <param name="Bd"></param>
        /// <returns></returns>
        private static int[] lu_bunkai(int jpiv, int jisu, ref double[,] Bd)
        {
            try
            {
                BooleanSwitch En_Switch = new BooleanSwitch("En_Switch", "");

                int origo = Bd.GetLength(0);
                int num = origo - (jisu + 1) / 2;
                double[] w = new double[num];
                int[] LU = new int[num];

                // w[j] is 1 over the largest magnitude in row j of the block and puts pivots from
                // differently scaled rows on one footing. A row of zeros makes the matrix singular
                // and throws.
                for (int j = 0; j < num; j++)
                {
                    LU[j] = j;
                    double s = 0.0;
                    for (int k = 0; k < num; k++)
                    {
                        s = Math.Max(s, Math.Abs(Bd[j, k]));
                    }
                    if (En_Switch.Enabled)
                    {
                        if (s == 0.0) throw new Exception("ERROR: Singular point error.");
                    }
                    else
                    {
                        if (s == 0.0) throw new Exception("特異点エラー");
                    }
                    w[j] = 1.0 / s;
                }

                double big, dum;
                int k0, l0;
                double aksp, d;

                // Gaussian elimination on the num × num block. Rows are never moved: LU holds the
                // row order, and every access goes through it.
                for (int j = 0; j < num - 1; j++)
                {
                    // With jpiv nonzero, the row with the largest scaled entry in column j becomes
                    // the pivot; with jpiv 0, as PreSmoothSplineInterpolation passes, rows keep
                    // their order.
                    if (jpiv != 0)
                    {
                        big = 0.0;
                        k0 = 0;
                        for (int k = j; k < num; k++)
                        {
                            l0 = LU[k];
                            d = Math.Abs(Bd[l0, j]) * w[l0];
                            if (d > big)
                            {
                                big = d;
                                k0 = k;
                            }
                        }

                        if (En_Switch.Enabled)
                        {
                            if (big == 0.0) throw new Exception("ERROR: Singular point error.");
                        }
                        else
                        {
                            if (big == 0.0) throw new Exception("特異点エラー");
                        }

                        if (k0 != j) MathUtil.Swap(ref LU[j], ref LU[k0]);
                    }

                    k0 = LU[j];
                    aksp = Bd[k0, j];    // pivot element

                    // Each later row has a multiple of the pivot row subtracted, and the
                    // multiplier entry / pivot is kept in the cleared slot. Afterwards Bd holds
                    // the unit lower factor below the diagonal and the upper factor on and above
                    // it, in LU's row order.
                    for (int k = j + 1; k < num; k++)
                    {
                        l0 = LU[k];
                        dum = -Bd[l0, j] / aksp;
                        Bd[l0, j] = -dum;   // store "-"
                        // A zero multiplier leaves the row unchanged, so its update is skipped.
                        if (dum != 0.0)
                        {
                            for (int l = j + 1; l < num; l++)
                            {
                                Bd[l0, l] = Bd[l0, l] + dum * Bd[k0, l];
                            }
                        }
                    }
                }

                // The elimination loop never takes the last pivot as a divisor, so it is checked
                // here.
                int j0 = LU[num - 1];

                if (En_Switch.Enabled)
                {
                    if (Bd[j0, num - 1] == 0.0) throw new Exception("ERROR: Singular point error.");
                }
                else
                {
                    if (Bd[j0, num - 1] == 0.0) throw new Exception("特異点エラー");
                }
                return LU;
            }
            catch { throw; }
        }

        /// <summary>
        /// 連立一次方程式を解き、係数を求める
        /// </summary>
        /// <param name="dPos"></param>
        /// <param name="ips"></param>
        /// <param name="jisu"></param>
        /// <param name="Bd"></param>
        /// <returns></returns>
        private static double[] renritu_kai(double[] dPos, int[] ips, int jisu, double[,] Bd)
        {
            try
            {
                int origo = Bd.GetLength(0);
                int num = origo - (jisu + 1) / 2;
                double[] fp = new double[num];

                for (int j = 0; j < num; j++)
                {
                    fp[j] = 0.0;
                }

                // Forward substitution with the unit lower factor; its diagonal is all ones, so
                // nothing is divided.
                int j0 = ips[0];
                fp[0] = dPos[j0];

                double a;

                for (int j = 1; j < num; j++)
                {
                    j0 = ips[j];
                    a = 0.0;
                    for (int k = 0; k < j; k++)
                    {
                        a += Bd[j0, k] * fp[k];
                    }

                    fp[j] = dPos[j0] - a;
                }

                // Back substitution with the upper factor, from the last unknown upward.
                j0 = ips[num - 1];
                fp[num - 1] = fp[num - 1] / Bd[j0, num - 1];

                int j1;
                int k0;

                for (int j = 1; j < num; j++)
                {
                    j1 = num - 1 - j;
                    j0 = ips[j1];
                    a = 0.0;
                    k0 = j1 + 1;
                    for (int k = k0; k < num; k++)
                    {
                        a += Bd[j0, k] * fp[k];
                    }

                    fp[j1] = (fp[j1] - a) / Bd[j0, j1];
                }

                return fp;
            }
            catch { throw; }
        }

        /// <summary>
        /// ZyoYo
        /// </summary>
        /// <param name="eo"></param>
        /// <param name="pnw"></param>
        /// <param name="sp"></param>
        /// <returns></returns>
        private static double[] zyoyo(double[] eo, double[,] pnw, double[] sp)
        {
            try
            {
                // num equals dPIV, because sabunsyo sized sp as dPIV + 1.
                int num = sp.Length - 1;
                int origo = eo.Length;
                double[] fp = new double[num];

                // pnw row j and sp[j] are the j-th divided differences over points 0 to j of the
                // system columns and of Y. fp[j] is sp[j] minus the eo-weighted pnw row, giving
                // the Newton coefficients that SmoothSplineInterpolation sums.
                for (int j = 0; j < num; j++)
                {
                    double den = 0.0;
                    for (int k = 0; k < origo; k++)
                    {
                        den += eo[k] * pnw[j, k];
                    }

                    fp[j] = sp[j] - den;
                }

                return fp;
            }
            catch { throw; }
        }

        #endregion

        #endregion

        #endregion
    }
}
