/*
 * Models a regular hexagonal prism from a base center, a height vector, a width w and a side
 * vector, and answers point containment, bounding box, line intersection and surface building for
 * it. The constructor checks the input, stores the ten values in Data and calls MakeTable.
 * MakeTable turns them into HTable: four slabs, each an origin point and a normal whose length is
 * the slab's width. PointIsInSide and Intersection only read HTable, so Offset rebuilds it after
 * moving the base. MakeSurface works from Data alone and fills Surf and MaxLength; Surf stays null
 * until it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;

using telroVex.Core;

namespace telroVex.Utility
{
    /// <summary>
    /// グラフィックの正六角柱の形状を扱うクラス
    /// </summary>
    public class HEX : Geometry
    {
        /// <summary>
        /// このクラスの要素数を表す定数です。
        /// </summary>
        public const int COUNT = 10;

        /// <summary>
        /// 側面の分割数を表す定数です。
        /// </summary>
        public const int SLICES = 6;

        /// <summary>
        /// 高さ方向の分割数を表す定数です。
        /// </summary>
        public const int STACKS = 1;

        /// <summary>
        /// HEX交差計算用テーブル
        /// </summary>
        private Double[] HTable;

        /// <summary>
        /// この形状の要素数
        /// </summary>
        public Int32 Count { get { return COUNT; } }

        /// <summary>
        /// HEXのコンストラクタです。
        /// </summary>
        /// <param name="n">番号</param>
        /// <param name="x0">中心座標のX成分</param>
        /// <param name="y0">中心座標のY成分</param>
        /// <param name="z0">中心座標のZ成分</param>
        /// <param name="vx">高さベクトルのX成分</param>
        /// <param name="vy">高さベクトルのY成分</param>
        /// <param name="vz">高さベクトルのZ成分</param>
        /// <param name="w">半径</param>
        /// <param name="ax">回転用ベクトルのX成分</param>
        /// <param name="ay">回転用ベクトルのY成分</param>
        /// <param name="az">回転用ベクトルのZ成分</param>
        public HEX(Int32 n, Double x0, Double y0, Double z0, Double vx, Double vy, Double vz, Double w, Double ax, Double ay, Double az)
        {
            try
            {
                // MaxLength starts at zero and gets its value from MakeSurface.
                this.MaxLength = 0.0;

                Vector3d v = new Vector3d(vx, vy, vz);
                Vector3d a = new Vector3d(ax, ay, az);

                // The switch only picks English or Japanese message text; both branches run the
                // same three checks.
                System.Diagnostics.BooleanSwitch enSwitch = new System.Diagnostics.BooleanSwitch("En_Switch", "");
                if (enSwitch.Enabled)
                {
                    // 妥当性チェック
                    if (v.Length < CGGlobals.EPS) { throw new Exception(String.Format("HEX] height are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    if (w < CGGlobals.EPS) { throw new Exception(String.Format("[HEX] RADIUS is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                    // The height vector and the side vector must be nearly perpendicular, within
                    // CGGlobals.ORTHO_EPS by GraphUtil.InsideMulti. MakeTable rotates the side
                    // vector about the height axis, and that only gives the other hexagon faces
                    // when the two are perpendicular.
                    if (Math.Abs(GraphUtil.InsideMulti(v, a)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[HEX] height and side vectors is not defined on orthogonal. (No={0})", n)); }
                }
                else
                {
                    // 妥当性チェック
                    if (v.Length < CGGlobals.EPS) { throw new Exception(String.Format("[HEX]高さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    if (w < CGGlobals.EPS) { throw new Exception(String.Format("[HEX]半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                    if (Math.Abs(GraphUtil.InsideMulti(v, a)) > CGGlobals.ORTHO_EPS) { throw new Exception(String.Format("[HEX]高さベクトルと側面ベクトルが直交に定義されていません。(No={0})", n)); }
                }

                this.Number = n;
                // Data layout is 0–2 base center, 3–5 height vector, 6 width w and 7–9 side
                // vector; MinCoord, MaxCoord, MakeSurface and MakeTable all index it this way.
                Data = new Double[COUNT];
                Data[0] = x0;
                Data[1] = y0;
                Data[2] = z0;
                Data[3] = vx;
                Data[4] = vy;
                Data[5] = vz;
                Data[6] = w;
                Data[7] = ax;
                Data[8] = ay;
                Data[9] = az;

                // 38 entries reach index 37, the highest one MakeTable writes; the table must be
                // filled before PointIsInSide or Intersection runs.
                HTable = new Double[38];
                this.MakeTable();

                Surf = null;
            }
            catch { throw; }
        }

        /// <summary>
        /// 指定された座標がこの形状の内部に位置しているか否かを調べます。
        /// </summary>
        /// <param name="p">座標を表すクラス</param>
        /// <returns>True/False Inside/Outside</returns>
        public override Boolean PointIsInSide(Vector3d p)
        {
            try
            {
                Int32 pn;
                // A point is inside only if it lies within all four slabs: the height slab and the
                // three pairs of opposite side faces.
                for (pn = 0; pn < 4; pn++)
                {
                    // m0 indexes the slab's origin point (HTable 14, 17, 20, 23) and m1 its normal
                    // (26, 29, 32, 35), three doubles each.
                    Int32 m0 = 3 * pn + 14;
                    Int32 m1 = 3 * pn + 26;

                    // p0 is p's offset from the origin plane, projected on the normal and scaled
                    // by its length; a negative value means p lies before the slab. Example: base
                    // (0,0,0), height (0,0,10) and p.Z = 5 give p0 = 50.
                    Double p0 = (p.X - HTable[m0]) * HTable[m1] + (p.Y - HTable[m0 + 1]) * HTable[m1 + 1] + (p.Z - HTable[m0 + 2]) * HTable[m1 + 2];
                    if (p0 < 0.0) { return false; }

                    // p1 measures from the far plane at origin + normal; for the same example it
                    // is (5 − 10) · 10 = −50, so p stays inside. Points on either plane count as
                    // inside, with no tolerance.
                    Double p1 = (p.X - HTable[m0] - HTable[m1]) * HTable[m1] + (p.Y - HTable[m0 + 1] - HTable[m1 + 1]) * HTable[m1 + 1] + (p.Z - HTable[m0 + 2] - HTable[m1 + 2]) * HTable[m1 + 2];
                    if (p1 > 0.0) { return false; }
                }

                return true;
            }
            catch { throw; }
        }

        /// <summary>
        /// 形状名を返します。
        /// </summary>
        /// <returns>文字列 (Const)</returns>
        public override String Name() { try { return "HEX"; } catch { throw; } }

        /// <summary>
        /// 中心座標情報とベクトルから最小の点を返します。
        /// </summary>
        /// <returns>最小の点を表すクラス</returns>
        public override Vector3d MinCoord()
        {
            try
            {
                // r = 2w/√3 pads each axis; for w = 3 it is about 3.46, more than the distance
                // w/√3 ≈ 1.73 from the axis to any vertex in MakeSurface, so the box holds both
                // end hexagons whatever their tilt.
                Double r = 2.0 * Data[6] / Math.Sqrt(3.0);
                Double dx = Math.Min(Data[0], Data[0] + Data[3]) - r;
                Double dy = Math.Min(Data[1], Data[1] + Data[4]) - r;
                Double dz = Math.Min(Data[2], Data[2] + Data[5]) - r;
                return new Vector3d(dx, dy, dz);
            }
            catch { throw; }
        }

        /// <summary>
        /// 中心座標情報とベクトルから最大の点を返します。
        /// </summary>
        /// <returns>最大の点を表すクラス</returns>
        public override Vector3d MaxCoord()
        {
            try
            {
                // Same padding as MinCoord, added to the larger of each base and top coordinate.
                Double r = 2.0 * Data[6] / Math.Sqrt(3.0);
                Double dx = Math.Max(Data[0], Data[0] + Data[3]) + r;
                Double dy = Math.Max(Data[1], Data[1] + Data[4]) + r;
                Double dz = Math.Max(Data[2], Data[2] + Data[5]) + r;
                return new Vector3d(dx, dy, dz);
            }
            catch { throw; }
        }

        /// <summary>
        /// 指定された直線との交点をリストに格納して返却します。
        /// 直線のベクトルは単位ベクトルでなくても大丈夫なように正規化しています。
        /// </summary>
        /// <param name="p">直線上の点</param>
        /// <param name="v">直線上のベクトル</param>
        /// <returns>交点の観測点のリスト</returns>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                // 交点リストの生成
                List<Vector3d> ret = new List<Vector3d>();

                // 入力ベクトルを正規化
                v.Normalize();

                // distanceMin and distanceMax hold the nearest and farthest accepted distances
                // along the line; ±1e20 mark them as unset.
                double distanceMin = 1e+20;
                double distanceMax = -1e+20;

                // Each slab gives two planes. A hit on a plane counts only if the hit point also
                // passes the inside test of all four slabs, within a millionth of each slab's
                // width, so that rounding does not put a hit outside its own plane.
                for (int i = 0; i < 4; i++)
                {
                    Int32 m0 = 3 * i + 14;
                    Int32 m1 = 3 * i + 26;

                    Double nx = HTable[m0];
                    Double ny = HTable[m0 + 1];
                    Double nz = HTable[m0 + 2];
                    // (tx, ty, tz) is a point on the slab's far plane, the origin plus the normal.
                    Double tx = HTable[m0] + HTable[m1];
                    Double ty = HTable[m0 + 1] + HTable[m1 + 1];
                    Double tz = HTable[m0 + 2] + HTable[m1 + 2];

                    // 正規化
                    Double vv = Math.Sqrt(HTable[i + 10]);

                    // １つ目の要素
                    Double sp1 = ((nx - p.X) * HTable[m1] + (ny - p.Y) * HTable[m1 + 1] + (nz - p.Z) * HTable[m1 + 2]) / vv;
                    // sp1 and sp2 are signed distances from p to the near and far planes along the
                    // unit normal; sp2 and avpv2 share a minus sign, so it cancels in qpv2.
                    Double sp2 = -((tx - p.X) * HTable[m1] + (ty - p.Y) * HTable[m1 + 1] + (tz - p.Z) * HTable[m1 + 2]) / vv;

                    // ２つ目の要素
                    Double avpv1 = (v.X * HTable[m1] + v.Y * HTable[m1 + 1] + v.Z * HTable[m1 + 2]) / vv;
                    Double avpv2 = -(v.X * HTable[m1] + v.Y * HTable[m1 + 1] + v.Z * HTable[m1 + 2]) / vv;
                    Double sar = HTable[i + 10];

                    // sp1の方に交点がある時
                    Double qpv1;
                    // A zero avpv1 means the line runs parallel to the plane and has no single hit
                    // on it; only an exact zero is skipped.
                    if (avpv1 != 0.0)
                    {
                        // Since v is normalized, qpv1 is the distance from p to the hit along v;
                        // negative values lie behind p and are dropped.
                        qpv1 = sp1 / avpv1;
                        if (qpv1 >= 0.0)
                        {
                            Boolean judge = true;
                            Double x = qpv1 * v.X + p.X;
                            Double y = qpv1 * v.Y + p.Y;
                            Double z = qpv1 * v.Z + p.Z;
                            Int32 m;
                            for (m = 0; m < 4; m++)
                            {
                                // 各側面の内積を取る
                                Int32 m2 = 3 * m + 14;
                                Int32 m3 = 3 * m + 26;

                                {
                                    Double sx = x;
                                    Double sy = y;
                                    Double sz = z;
                                    Double pp = (sx - HTable[m2]) * HTable[m3] + (sy - HTable[m2 + 1]) * HTable[m3 + 1] + (sz - HTable[m2 + 2]) * HTable[m3 + 2];
                                    // pp is scaled by the normal's length, so allowing HTable[m +
                                    // 10] · 1e-6, the squared width times a millionth, equals a
                                    // distance of a millionth of the width.
                                    if (pp < -HTable[m + 10] * 1e-6) { judge = false; break; }
                                    Double pp1 = (sx - HTable[m2] - HTable[m3]) * HTable[m3] + (sy - HTable[m2 + 1] - HTable[m3 + 1]) * HTable[m3 + 1] + (sz - HTable[m2 + 2] - HTable[m3 + 2]) * HTable[m3 + 2];
                                    if (pp1 > HTable[m + 10] * 1e-6) { judge = false; break; }
                                }
                            }

                            // A new smallest hit moves the old minimum into distanceMax only while
                            // distanceMax is still unset; otherwise distanceMax already holds a
                            // larger value. Example: hits at 5 and then 2 give min 2 and max 5.
                            if (judge)
                            {
                                // 求めた値と、最大値、最小値との比較
                                if (qpv1 < distanceMin)
                                {
                                    // 最小値よりも現在条件を満たす値の方が小さいとき
                                    if (distanceMax < distanceMin && distanceMin < 1e+20)
                                    {
                                        // 初期値ではないとき
                                        distanceMax = distanceMin;
                                    }

                                    distanceMin = qpv1;
                                }
                                else
                                {
                                    // 最大値の比較及び大小
                                    if (distanceMax < qpv1) { distanceMax = qpv1; }
                                }
                            }                            
                        }
                    }

                    // sp2の方に交点がある時
                    if (avpv2 != 0.0)
                    {
                        // Far-plane hit, handled the same way as the near-plane hit above.
                        Double qpv2 = sp2 / avpv2;
                        if (qpv2 >= 0.0)
                        {
                            Boolean judge = true;
                            Double x = qpv2 * v.X + p.X;
                            Double y = qpv2 * v.Y + p.Y;
                            Double z = qpv2 * v.Z + p.Z;
                            Int32 m;
                            for (m = 0; m < 4; m++)
                            {
                                // 各側面の内積を取る
                                Int32 m2 = 3 * m + 14;
                                Int32 m3 = 3 * m + 26;

                                {
                                    Double sx = x;
                                    Double sy = y;
                                    Double sz = z;
                                    Double pp = (sx - HTable[m2]) * HTable[m3] + (sy - HTable[m2 + 1]) * HTable[m3 + 1] + (sz - HTable[m2 + 2]) * HTable[m3 + 2];
                                    if (pp < -HTable[m + 10] * 1e-6) { judge = false; break; }
                                    Double pp1 = (sx - HTable[m2] - HTable[m3]) * HTable[m3] + (sy - HTable[m2 + 1] - HTable[m3 + 1]) * HTable[m3 + 1] + (sz - HTable[m2 + 2] - HTable[m3 + 2]) * HTable[m3 + 2];
                                    if (pp1 > HTable[m + 10] * 1e-6) { judge = false; break; }
                                }
                            }

                            if (judge)
                            {
                                // 求めた値と、最大値、最小値との比較
                                if (qpv2 < distanceMin)
                                {
                                    // 最小値よりも現在条件を満たす値の方が小さいとき
                                    if (distanceMax < distanceMin && distanceMin < 1e+20)
                                    {
                                        // 初期値ではないとき
                                        distanceMax = distanceMin;
                                    }

                                    distanceMin = qpv2;
                                }
                                else
                                {
                                    // 最大値の比較及び大小
                                    if (distanceMax < qpv2) { distanceMax = qpv2; }
                                }
                            }                            
                        }
                    }
                }

                // 最終判定
                if (distanceMin >= 0.0 && distanceMin < 1e+20) { ret.Add(new Vector3d((p.X + v.X * distanceMin), (p.Y + v.Y * distanceMin), (p.Z + v.Z * distanceMin))); }
                // distanceMax stays at −1e20 when only one hit was accepted, so the list then has
                // a single point; with p inside the prism that point is the exit, since the entry
                // lies behind p.
                if (distanceMax >= 0.0 && distanceMax < 1e+20) { ret.Add(new Vector3d((p.X + v.X * distanceMax), (p.Y + v.Y * distanceMax), (p.Z + v.Z * distanceMax))); }

                // Empty when no plane hit passed the check; otherwise the nearest point comes
                // first.
                return ret;
            }
            catch { throw; }
        }

        /// <summary>
        /// 面情報の生成です。
        /// </summary>
        public override void MakeSurface()
        {
            try
            {
                MaxLength = 0.0;
                // v_abs is the prism's height.
                Double v_abs = Math.Sqrt(MathUtil.Sqr(Data[3]) + MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[5]));
                Double m = Math.Sqrt(MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[5]));

                Double bufTh = 0;
                // bufTh is the X-rotation angle set by (vy, vz), signed by vy; when both are near
                // zero the height lies along X and no X-rotation is used.
                if (m > CGGlobals.EPS) { if (Data[4] < 0.0) { bufTh = Math.Acos(Data[5] / m); } else { bufTh = (-1.0) * Math.Acos(Data[5] / m); } }

                Vector3d k = new Vector3d(Data[7], Data[8], Data[9]);
                // rotateAxis is the inverse of the tilt in rotate: the same X and Y angles negated
                // and multiplied in reverse order. It carries the side vector into the frame where
                // the height lies on the local z axis.
                Matrix4d rotateAxis = Matrix4d.RotateX((-1.0) * bufTh) * Matrix4d.RotateY((-1.0) * Math.Asin(Data[3] / v_abs));
                k = GraphUtil.MxM(k, rotateAxis);

                // m is k's length in the local xy plane; it is not zero because the constructor
                // requires a to be almost perpendicular to the height.
                m = Math.Sqrt(MathUtil.Sqr(k.X) + MathUtil.Sqr(k.Y));
                Double ps = 0;
                // ps is k's signed angle in that plane plus π/6; RotateZ(ps) sets the hexagon's
                // turn about its axis from the side vector.
                if (k.Y < 0.0) { ps = (-1.0) * Math.Acos(k.X / m) + (1.0 * Math.PI / 6.0); } else { ps = Math.Acos(k.X / m) + (1.0 * Math.PI / 6.0); }

                Vector3d[] np = new Vector3d[SLICES + 1];
                Vector3d[,] pnt = new Vector3d[SLICES + 1, STACKS + 1];
                // rotate turns directions only, and trans adds the move to the base center; points
                // use trans and normals use rotate, so normals are not shifted.
                Matrix4d rotate = Matrix4d.RotateZ(ps) * Matrix4d.RotateY(Math.Asin(Data[3] / v_abs)) * Matrix4d.RotateX(bufTh);
                Matrix4d trans = rotate * Matrix4d.CreateTranslation(Data[0], Data[1], Data[2]);

                Double Dph = (2.0 * Math.PI / SLICES);
                Double Hs = v_abs / STACKS;
                // HsW = w/√3 is the vertex radius, so the apothem is w/2, matching the half-width
                // of MakeTable's side slabs; for w = 2 the vertices sit about 1.155 from the axis
                // and the faces 1 from it.
                Double HsW = Data[6] / Math.Sqrt(3.0);

                // j runs to SLICES inclusive, and ring entry SLICES equals entry 0. This lets the
                // face loops use j + 1 without wrapping.
                for (Int32 j = 0; j <= SLICES; j++)
                {
                    Double bx, by, ph;
                    ph = j * Dph;
                    bx = Math.Cos(ph) * HsW;
                    by = Math.Sin(ph) * HsW;
                    // Face normal j points midway between vertices j and j+1, π/6 past vertex j.
                    np[j] = new Vector3d(Math.Cos(ph + (Math.PI / 6.0)), Math.Sin(ph + (Math.PI / 6.0)), 0.0);
                    for (Int32 i = 0; i <= STACKS; i++)
                    {
                        // i = 0 is the bottom ring at the base center and i = STACKS the top ring
                        // at height v_abs.
                        pnt[j, i] = new Vector3d(bx, by, i * Hs);
                        pnt[j, i] = GraphUtil.MxM(pnt[j, i], trans);
                    }

                    np[j] = GraphUtil.MxM(np[j], rotate);
                }

                // There are 18 surfaces: 6 bottom triangles, 6 top triangles and 6 side quads.
                // SurfNum must reach exactly SLICES * (STACKS + 2).
                Surf = new Surface[SLICES * (STACKS + 2)];

                Int32 SurfNum = 0;
                // pnt1 is the bottom center, the shared apex of the six bottom triangles.
                Vector3d pnt1 = GraphUtil.MxM(new Vector3d(0.0, 0.0, 0.0), trans);
                Vector3d dir1 = GraphUtil.MxM(new Vector3d(0.0, 0.0, -1.0), rotate);

                for (Int32 j = 0; j < SLICES; j++)
                {
                    // 下の面
                    Surf[SurfNum] = new Surface(dir1, dir1, dir1, pnt1, pnt[j+1,0], pnt[j,0]);
                    // MaxLength tracks the largest distance from the world origin of any surface
                    // vertex.
                    MaxLength = Math.Max(MaxLength, pnt1.Length);
                    MaxLength = Math.Max(MaxLength, pnt[j + 1, 0].Length);
                    MaxLength = Math.Max(MaxLength, pnt[j, 0].Length);
                    SurfNum++;
                }

                Vector3d pnt4 = GraphUtil.MxM(new Vector3d(0.0, 0.0, v_abs), trans);
                Vector3d dir2 = GraphUtil.MxM(new Vector3d(0.0, 0.0, 1.0), rotate);

                
                // Top triangles list the ring as j, j+1, the reverse of the bottom's j+1, j,
                // matching their opposite normals.
                for (Int32 j = 0; j < SLICES; j++)
                {
                    // 上の面
                    Surf[SurfNum] = new Surface(dir2, dir2, dir2, pnt4, pnt[j,1], pnt[j+1,1]);
                    MaxLength = Math.Max(MaxLength, pnt4.Length);
                    MaxLength = Math.Max(MaxLength, pnt[j, 1].Length);
                    MaxLength = Math.Max(MaxLength, pnt[j + 1, 1].Length);
                    SurfNum++;
                }

                for (Int32 i = 0; i < STACKS; i++)
                {
                    // Each side quad runs bottom j, bottom j+1, top j+1, top j and carries face
                    // normal j at all four corners.
                    for (Int32 j = 0; j < SLICES; j++)
                    {
                        // 側面
                        Surf[SurfNum] = new Surface(np[j], np[j], np[j], np[j], pnt[j, i],
                            pnt[j + 1, i], pnt[j + 1, i + 1], pnt[j, i + 1]);
                        
                        MaxLength = Math.Max(MaxLength, pnt[j, i].Length);
                        MaxLength = Math.Max(MaxLength, pnt[j + 1, i].Length);
                        MaxLength = Math.Max(MaxLength, pnt[j + 1, i + 1].Length);
                        MaxLength = Math.Max(MaxLength, pnt[j, i + 1].Length);

                        SurfNum++;                        
                    }
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// 範囲指定を考慮して面情報の生成です。
        /// </summary>
        /// <param name="range">面情報生成範囲</param>
        public override void MakeSurface(Double range)
        {
            try
            {
                // The range is not used; the whole prism is always built.
                MakeSurface();
            }
            catch { throw; }
        }

        /// <summary>
        /// 移動量を指定しオフセットを作ります。
        /// </summary>
        /// <param name="x">X移動量</param>
        /// <param name="y">Y移動量</param>
        /// <param name="z">Z移動量</param>
        public override void Offset(Double x, Double y, Double z)
        {
            try
            {
                // Only the base point in Data moves; HTable is rebuilt from it. Surf waits for
                // MakeSurface, as in the other bodies.
                Data[0] += x;
                Data[1] += y;
                Data[2] += z;
                // Only the origins in HTable depend on Data[0..2]; the normals and squared widths
                // come out the same.
                this.MakeTable();
            }
            catch { throw; }
        }

        /// <summary>
        /// 交差計算用テーブルを作成します
        /// </summary>
        private void MakeTable()
        {
            try
            {
                // HTable[10..13] hold the squared widths of the four slabs: |v|² for the height
                // slab and w² for each side slab, since rotation keeps length. Intersection uses
                // their roots to make the normals unit length and the values themselves to scale
                // its tolerance.
                HTable[COUNT] = MathUtil.Sqr(Data[3]) + MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[5]);
                HTable[11] = MathUtil.Sqr(Data[6]);
                HTable[12] = HTable[11];
                HTable[13] = HTable[11];

                Double vv = Math.Sqrt(MathUtil.Sqr(Data[7]) + MathUtil.Sqr(Data[8]) + MathUtil.Sqr(Data[9]));
                for (Int32 i = 0; i < 3; i++)
                {
                    // Slab 0 runs from the base center along v; slab 1 is centered on the base
                    // center along n = w·a/|a|, reaching n/2 to each side, so its width is w.
                    HTable[i + 26] = Data[i + 3];
                    HTable[i + 29] = Data[6] * Data[i + 7] / vv;
                    HTable[i + 14] = Data[i];
                    HTable[i + 17] = Data[i] - HTable[i + 29] / 2.0;
                }

                Vector3d MyU = new Vector3d(Data[3], Data[4], Data[5]);
                // The Rodrigues rotation rows below need a unit axis.
                MyU.Normalize();
                Vector3d MyN = new Vector3d(HTable[29], HTable[30], HTable[31]);
                Vector3d[] MyU6 = new Vector3d[3];

                // 60
                double co = Math.Cos(Math.PI / 3.0);
                double si = Math.Sin(Math.PI / 3.0);
                // MyU6 holds the rows of the rotation by 60° about the height axis, so the dot
                // products below give n turned by 60°, the normal of the next pair of side faces.
                MyU6[0] = new Vector3d(MyU.X * MyU.X * (1.0 - co) + co, MyU.Y * MyU.X * (1.0 - co) - MyU.Z * si, MyU.Z * MyU.X * (1.0 - co) + MyU.Y * si);
                MyU6[1] = new Vector3d(MyU.X * MyU.Y * (1.0 - co) + MyU.Z * si, MyU.Y * MyU.Y * (1.0 - co) + co, MyU.Z * MyU.Y * (1.0 - co) - MyU.X * si);
                MyU6[2] = new Vector3d(MyU.X * MyU.Z * (1.0 - co) - MyU.Y * si, MyU.Y * MyU.Z * (1.0 - co) + MyU.X * si, MyU.Z * MyU.Z * (1.0 - co) + co);

                for (Int32 i = 0; i < 3; i++) { HTable[i + 32] = MyN.X * MyU6[i].X + MyN.Y * MyU6[i].Y + MyN.Z * MyU6[i].Z; }

                // -60
                co = Math.Cos(-Math.PI / 3.0);
                si = Math.Sin(-Math.PI / 3.0);
                // Same rows for −60°, giving the third pair's normal in HTable[35..37].
                MyU6[0] = new Vector3d(MyU.X * MyU.X * (1.0 - co) + co, MyU.Y * MyU.X * (1.0 - co) - MyU.Z * si, MyU.Z * MyU.X * (1.0 - co) + MyU.Y * si);
                MyU6[1] = new Vector3d(MyU.X * MyU.Y * (1.0 - co) + MyU.Z * si, MyU.Y * MyU.Y * (1.0 - co) + co, MyU.Z * MyU.Y * (1.0 - co) - MyU.X * si);
                MyU6[2] = new Vector3d(MyU.X * MyU.Z * (1.0 - co) - MyU.Y * si, MyU.Y * MyU.Z * (1.0 - co) + MyU.X * si, MyU.Z * MyU.Z * (1.0 - co) + co);

                for (Int32 i = 0; i < 3; i++) { HTable[i + 35] = MyN.X * MyU6[i].X + MyN.Y * MyU6[i].Y + MyN.Z * MyU6[i].Z; }

                for (Int32 i = 0; i < 3; i++)
                {
                    // Slabs 2 and 3 are centered on the base center like slab 1; with slab 0 the
                    // four slabs cut out the prism's two ends and its three pairs of opposite
                    // sides.
                    HTable[i + 20] = Data[i] - HTable[i + 32] / 2.0;
                    HTable[i + 23] = Data[i] - HTable[i + 35] / 2.0;
                }
            }
            catch { throw; }
        }
    }
}
