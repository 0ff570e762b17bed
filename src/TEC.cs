/*
 * Models a solid whose cross-section is an ellipse spanned by the half-axis vectors Data[6..8] and
 * Data[9..11], centered on the segment from Data[0..2] along the height vector Data[3..5]. The
 * ellipse is scaled linearly from 1 at the base to Data[12] at the top, which makes the solid a
 * slice of an elliptic cone, or a cylinder when the weight is 1. The constructor validates and
 * stores the thirteen values. Containment, ray hits and bounds read Data directly, and MakeSurface
 * builds Surf as two end fans plus side quads. Offset moves only the base center and leaves Surf
 * to be rebuilt.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using telroVex.Core;
using OpenTK;

namespace telroVex.Utility
{
    /// <summary>
    /// トロイダル楕円体クラス
    /// </summary>
    public class TEC : Geometry
    {
        #region "定数定義"
        /// <summary>
        /// 定義パラメータの数
        /// </summary>
        /// <remarks>
        /// 1.Center(X)
        /// 2.Center(Y)
        /// 3.Center(Z)
        /// 4.Height(X)
        /// 5.Height(Y)
        /// 6.Height(Z)
        /// 7.ShortAxis(X)
        /// 8.ShortAxis(Y)
        /// 9.ShortAxis(Z)
        /// 10.LongAxis(X)
        /// 11.LongAxis(Y)
        /// 12.LongAxis(Z)
        /// 13.Weight
        /// </remarks>
        public const int COUNT = 13;
        /// <summary>
        /// 高さ方向の分割数
        /// </summary>
        public const int SLICES = 30;
        /// <summary>
        /// 厚み方向の分割数
        /// </summary>
        public const int STACKS = 1;
        #endregion

        #region " プロパティの定義"
        public int Count{get{return COUNT;}}
        #endregion

        #region " メソッドの定義"
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="n">オブジェクト番号</param>
        /// <param name="x0">中心(X)</param>
        /// <param name="y0">中心(Y)</param>
        /// <param name="z0">中心(Z)</param>
        /// <param name="vx">高さ(X)</param>
        /// <param name="vy">高さ(Y)</param>
        /// <param name="vz">高さ(Z)</param>
        /// <param name="r1x">短軸半径(X)</param>
        /// <param name="r1y">短軸半径(Y)</param>
        /// <param name="r1z">短軸半径(Z)</param>
        /// <param name="r2x">長軸半径(X)</param>
        /// <param name="r2y">長軸半径(Y)</param>
        /// <param name="r2z">長軸半径(Z)</param>
        /// <param name="w">重み</param>
        public TEC(int n, double x0, double y0, double z0,
                          double vx, double vy, double vz,
                          double r1x, double r1y, double r1z,
                          double r2x, double r2y, double r2z, double w)
        {
            try
            {
                // 平面の大きさ
                this.MaxLength = 0.0;

                // 入力されたパラメータの確認
                Vector3d vecH = new Vector3d(vx, vy, vz);
                // The weight w is not checked; only the three vectors are.
                Vector3d vecD = new Vector3d(r1x, r1y, r1z);
                Vector3d vecR = new Vector3d(r2x, r2y, r2z);

                BooleanSwitch tbs = new BooleanSwitch("En_Switch", "");
                // Both branches run the same six checks and differ only in message language. Each
                // vector must be at least CGGlobals.EPS long, and for each pair the absolute
                // GraphUtil.InsideMulti value must stay within CGGlobals.ORTHO_EPS, which the
                // messages describe as being orthogonal.
                if (tbs.Enabled == true)
                {
                    if (vecH.Length < CGGlobals.EPS) throw new Exception(String.Format("[TEC] height are defined in {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (vecD.Length < CGGlobals.EPS) throw new Exception(String.Format("[TEC] minor axis radius are defined in {0} below the acceptable range.  (No={1})", CGGlobals.EPS, n));
                    if (vecR.Length < CGGlobals.EPS) throw new Exception(String.Format("[TEC] major axis radius is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (Math.Abs(GraphUtil.InsideMulti(vecH, vecD)) > CGGlobals.ORTHO_EPS) throw new Exception(String.Format("[TEC] height vector and minor axis is not defined on orthogonal. (No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(vecH, vecR)) > CGGlobals.ORTHO_EPS) throw new Exception(String.Format("[TEC] height vector and major axis is not defined on orthogonal. (No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(vecD, vecR)) > CGGlobals.ORTHO_EPS) throw new Exception(String.Format("[TEC] minor axisr and major axis is not defined on orthogonal. (No={0})", n));
                }
                else
                {
                    if (vecH.Length < CGGlobals.EPS) throw new Exception(String.Format("[TEC]高さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (vecD.Length < CGGlobals.EPS) throw new Exception(String.Format("[TEC]短軸半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (vecR.Length < CGGlobals.EPS) throw new Exception(String.Format("[TEC]長軸半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (Math.Abs(GraphUtil.InsideMulti(vecH, vecD)) > CGGlobals.ORTHO_EPS) throw new Exception(String.Format("[TEC]高さベクトルと短軸が直交に定義されていません。(No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(vecH, vecR)) > CGGlobals.ORTHO_EPS) throw new Exception(String.Format("[TEC]高さベクトルと長軸が直交に定義されていません。(No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(vecD, vecR)) > CGGlobals.ORTHO_EPS) throw new Exception(String.Format("[TEC]短軸と長軸が直交に定義されていません。(No={0})", n));
                }

                // パラメータの取得
                this.Number = n;

                // Every method reads this layout: Data[0..2] is the base center, Data[3..5] the
                // height vector from it, Data[6..8] and Data[9..11] the two half-axis vectors, and
                // Data[12] the ellipse scale at the top end.
                this.Data    = new double[TEC.COUNT];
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
                this.Data[12] = w;

                // 図形の配列
                this.Surf = null;

            }
            catch{throw;}
        }

        /// <summary>
        /// 与えたベクトルの終点が図形の内部にあるかどうか
        /// </summary>
        /// <param name="p">終点のベクトル</param>
        /// <returns>true:内部 false:外部</returns>
        public override bool PointIsInSide(Vector3d p)
        {
            try
            {
                // a2, b2 and d2 will be the squared lengths of the height and the two half-axis
                // vectors; d4 and d2a2 square d2 and b2 again.
                double a2, b2, d2, d4, d2a2;
                double xa, xb, xd, xbx, xdx, xabx, d2abx, w, wr;

                // 二次曲線判断式の作成
                a2 = MathUtil.Sqr(this.Data[3]) + MathUtil.Sqr(this.Data[4]) + MathUtil.Sqr(this.Data[5]);
                b2 = MathUtil.Sqr(this.Data[6]) + MathUtil.Sqr(this.Data[7]) + MathUtil.Sqr(this.Data[8]);
                d2 = MathUtil.Sqr(this.Data[9]) + MathUtil.Sqr(this.Data[10]) + MathUtil.Sqr(this.Data[11]);
                d4 = (d2) * (d2);
                d2a2 = b2 * b2;

                // 移動情報
                xa = p.X - this.Data[0];
                xb = p.Y - this.Data[1];
                xd = p.Z - this.Data[2];

                //内積取得
                xbx = xa * this.Data[6] + xb * this.Data[7] + xd * this.Data[8];
                // With X as the offset from the base center, xbx / b2 and xdx / d2 are its
                // coordinates in units of each half-axis vector, and xabx / a2 is its fraction of
                // the height.
                xdx = xa * this.Data[9] + xb * this.Data[10] + xd * this.Data[11];
                xabx = xa * this.Data[3] + xb * this.Data[4] + xd * this.Data[5];

                // Ellipse scale at that height: 1 at the base, Data[12] at the top, and linear
                // between them; for weight 0.5 at half height it is 0.75.
                w = 1.0 - (1.0 - this.Data[12]) * xabx / (a2);
                wr = w * w;

                // This is (xbx / b2)² + (xdx / d2)² - w² multiplied out and scaled by d4·d2a2, so
                // a positive value lies outside the ellipse at that height. Example: height
                // (0,0,2), half-axes (1,0,0) and (0,3,0), weight 0.5, point (0.5,0,1): 20.25 -
                // 45.5625 < 0, so the point is inside.
                d2abx = d4 * MathUtil.Sqr(xbx) + d2a2 * MathUtil.Sqr(xdx) - d2a2 * d4 * wr;


                // Points below the base plane or beyond the top plane are outside; points exactly
                // on a boundary count as inside.
                if ((xabx < 0) || (xabx > a2) || (d2abx > 0)) { return false; }

                return true;
            }
            catch{throw;}
        }

        /// <summary>
        /// 図形の名前の取得
        /// </summary>
        /// <returns>GetName</returns>
        public override string Name()
        {
            try
            {
                return "TEC";
            }
            catch{throw;}
        }

        /// <summary>
        /// 最小座標の取得
        /// </summary>
        /// <returns>Vector3d</returns>
        public override OpenTK.Vector3d MinCoord()
        {
            try
            {
                double r, d6, d7, d8;

                // r is the longer half-axis length, multiplied by the weight when the weight
                // exceeds 1, so it covers the widest ellipse at whichever end that ellipse lies.
                r = Math.Max(Math.Sqrt(MathUtil.Sqr(this.Data[6]) + MathUtil.Sqr(this.Data[7]) + MathUtil.Sqr(this.Data[8])),
                                    Math.Sqrt(MathUtil.Sqr(this.Data[9]) + MathUtil.Sqr(this.Data[10]) + MathUtil.Sqr(this.Data[11])));

                if (this.Data[12] > 1.0) r *= this.Data[12];

                // The lower of the base and top center on each axis, less r. Example: center at
                // the origin, height (0,0,2), half-axes 1 and 3 long, weight 0.5: r = 3 and the
                // corner is (-3,-3,-3); with weight 2, r = 6.
                d6 = Math.Min(this.Data[0], this.Data[0] + this.Data[3]) - r;
                d7 = Math.Min(this.Data[1], this.Data[1] + this.Data[4]) - r;
                d8 = Math.Min(this.Data[2], this.Data[2] + this.Data[5]) - r;

                return new Vector3d(d6, d7, d8);
            }
            catch{throw;}
        }

        /// <summary>
        /// 最大座標の取得
        /// </summary>
        /// <returns>Vector3d</returns>
        public override OpenTK.Vector3d MaxCoord()
        {
            try
            {
                double r, d6, d7, d8;

                r = Math.Max(Math.Sqrt(MathUtil.Sqr(this.Data[6]) + MathUtil.Sqr(this.Data[7]) + MathUtil.Sqr(this.Data[8])),
                                    Math.Sqrt(MathUtil.Sqr(this.Data[9]) + MathUtil.Sqr(this.Data[10]) + MathUtil.Sqr(this.Data[11])));

                if (this.Data[12] > 1.0) r *= this.Data[12];

                // Mirror of MinCoord; the weight 0.5 example gives (3,3,5).
                d6 = Math.Max(this.Data[0], this.Data[0] + this.Data[3]) + r;
                d7 = Math.Max(this.Data[1], this.Data[1] + this.Data[4]) + r;
                d8 = Math.Max(this.Data[2], this.Data[2] + this.Data[5]) + r;

                return new Vector3d(d6, d7, d8);
            }
            catch{throw;}
        }

        /// <summary>
        /// 与えたベクトルの始点がら終点に伸びるベクトルが図形の境界面と交差する点を求める
        /// </summary>
        /// <param name="p">始点のベクトル</param>
        /// <param name="v">終点のベクトル</param>
        /// <returns>交差する全ての点のベクトル</returns>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> allpt = new List<Vector3d>();
                // A unit direction makes each root below a distance along the ray from p.
                v.Normalize();

                // 重み
                double ha = 0;

                // 短軸半径^2
                double r1s = 0;
                // 長軸半径^2
                double r2s = 0;
                // 高さベクトル^2
                double hs = 0;

                // 短軸半径^4
                double r1ss = 0;
                // 長軸半径^4
                double r2ss = 0;
                // 高さベクトル^4
                double hss = 0;

                // 楕円体のトーラスの比率
                double wd = 0;
                double wr = 0;


                // 重みの取得
                ha = this.Data[12];

                // 高さベクトル
                hs = MathUtil.Sqr(this.Data[3]) + MathUtil.Sqr(this.Data[4]) + MathUtil.Sqr(this.Data[5]);

                // 短軸半径
                r1s = MathUtil.Sqr(this.Data[6]) + MathUtil.Sqr(this.Data[7]) + MathUtil.Sqr(this.Data[8]);

                // 長軸半径
                r2s = MathUtil.Sqr(this.Data[9]) + MathUtil.Sqr(this.Data[10]) + MathUtil.Sqr(this.Data[11]);

                // 短軸半径^4
                r1ss = MathUtil.Sqr(r1s);

                // 長軸半径^4
                r2ss = MathUtil.Sqr(r2s);

                // 高さベクトル^4
                hss = MathUtil.Sqr(hs);
                // wd = 1 - weight is the drop in ellipse scale from base to top, and wr is its
                // square; both are 0 for a cylinder.
                wd = 1.0 - ha;
                wr = MathUtil.Sqr(wd);

                // 情報整理
                double x0_x, x0_y, x0_z, vx, vy, vz;
                // Offset of p from the base center, so that points on the ray are x(t) = x0 + t·v
                // in the same frame.
                x0_x = p.X - this.Data[0];
                x0_y = p.Y - this.Data[1];
                x0_z = p.Z - this.Data[2];
                vx = v.X;
                vy = v.Y;
                vz = v.Z;


                // 算出途中まで公式より算出する
                double yy = 0;
                // yy, xr1 and xr2 will hold the dot products of x0 with the height and the two
                // half-axis vectors, and yd, vr1 and vr2 those of the direction, so each
                // projection of x(t) is linear in t.
                double yd = 0;
                double xr1 = 0;
                double xr2 = 0;
                double vr1 = 0;
                double vr2 = 0;
                double ha2 = 0;
                double be = 0;
                double bf = 0;
                double bg = 0;


                // 各内積計算
                yy = x0_x * this.Data[3] + x0_y * this.Data[4] + x0_z * this.Data[5];
                yd = vx * this.Data[3] + vy * this.Data[4] + vz * this.Data[5];
                xr1 = x0_x * this.Data[6] + x0_y * this.Data[7] + x0_z * this.Data[8];
                xr2 = x0_x * this.Data[9] + x0_y * this.Data[10] + x0_z * this.Data[11];
                vr1 = vx * this.Data[6] + vy * this.Data[7] + vz * this.Data[8];
                vr2 = vx * this.Data[9] + vy * this.Data[10] + vz * this.Data[11];
                ha2 = MathUtil.Sqr(ha);
                // Let R1, R2 and H be Data[6..8], Data[9..11] and Data[3..5]. The side condition
                // (x·R1)² / r1ss + (x·R2)² / r2ss = w², with w = 1 - wd·(x·H) / hs, is multiplied
                // by r1ss·r2ss·hss and becomes bf·t² + 2·bg·t + be = 0; be is its value at t = 0,
                // bf is the t² coefficient and bg is half the t coefficient.
                be = r2ss * MathUtil.Sqr(xr1) * hss + r1ss * MathUtil.Sqr(xr2) * hss - r1ss * r2ss * MathUtil.Sqr(yy) * wr
                   + 2.0 * r1ss * r2ss * hs * wd * yy - r1ss * r2ss * hss;
                bf = MathUtil.Sqr(vr1) * r2ss * hss + MathUtil.Sqr(vr2) * r1ss * hss - r1ss * r2ss * wr * MathUtil.Sqr(yd);
                bg = vr1 * xr1 * r2ss * hss + vr2 * xr2 * r1ss * hss -
                     yd * yy * r1ss * r2ss * wr + yd * r1ss * r2ss * hs * wd;



                // 解の場合わけ
                // -1.0e+20 marks a side crossing that is not there. The side crossings and then
                // the end caps are checked for either kind of equation.
                double kt = -1.0e+20;
                double lt = -1.0e+20;
                // When bf is near zero the equation is linear, with t = -be / (2·bg); when bg is
                // also near zero there is no usable root, and the sentinels make both candidates
                // fail the range tests below.
                if (Math.Abs(bf) <= 0.000001)
                {
                    if (Math.Abs(bg) <= 0.000001)
                    {
                        kt = -1.0e+20;
                        lt = +1.0e+20;
                    }
                    else
                    {
                        kt = (-(be) / bg) / 2.0;
                        lt = (-(be) / bg) / 2.0;
                    }
                }
                else
                {
                    double ab;
                    double ab2;
                    double k;

                    // The roots are -bg/bf ± sqrt((bg/bf)² - be/bf). A negative k keeps both
                    // sentinels, so there is no side hit, and a zero k gives one touching root; kt
                    // ≤ lt in every case.
                    ab = bg / bf;
                    ab2 = MathUtil.Sqr(ab);
                    k = be / bf;
                    k = ab2 - k;

                    if (k >= 0)
                    {
                        if (k == 0) { kt = -ab; lt = -ab; }
                        else { k = Math.Sqrt(k); kt = -ab - k; lt = -ab + k; }
                    }
                }

                double ix, iy, iz, ir;
                // A side root counts only when it is ahead of p and between the end planes (0 ≤
                // x·H ≤ hs), which cuts the unbounded surface to the solid's length. Example:
                // height (0,0,2), unit half-axes on X and Y, weight 1, p = (-5,0,1), v = (1,0,0):
                // be = 384, bf = 16 and bg = -80 give roots 4 and 6, with hits at x = -1 and x =
                // 1.
                if (kt >= 0 && kt < 1.0e+20)
                {
                    ix = kt * vx + p.X - this.Data[0];
                    iy = kt * vy + p.Y - this.Data[1];
                    iz = kt * vz + p.Z - this.Data[2];

                    ir = ix * this.Data[3] + iy * this.Data[4] + iz * this.Data[5];
                    if (ir >= 0.0 && ir <= hs)
                    {
                        allpt.Add(new Vector3d(p.X + v.X * kt,
                                                        p.Y + v.Y * kt,
                                                        p.Z + v.Z * kt));
                    }
                }
                // lt != kt keeps a repeated root from adding the same point twice.
                if (lt >= 0 && lt < 1.0e+20 && lt != kt)
                {
                    ix = lt * vx + p.X - this.Data[0];
                    iy = lt * vy + p.Y - this.Data[1];
                    iz = lt * vz + p.Z - this.Data[2];

                    ir = ix * this.Data[3] + iy * this.Data[4] + iz * this.Data[5];
                    if (ir >= 0.0 && ir <= hs)
                    {
                        allpt.Add(new Vector3d(p.X + v.X * lt,
                                                        p.Y + v.Y * lt,
                                                        p.Z + v.Z * lt));
                    }
                }

                // 円の交わる点を求める
                int ans1 = 0;
                // ans1 and ans2 mark whether y1 and y2 lie on the base plane (1) or the top plane
                // (2). When the ray runs parallel to the planes they stay 0, and the ±1.0e+20
                // values fail both cap tests.
                int ans2 = 0;
                double y1 = 1.0e+20;
                double y2 = -1.0e+20;

                // Moving against the height, a start below the base plane can reach neither cap.
                // Here y1 is the base crossing and y2 the top crossing.
                if (yd < 0.0)
                {
                    if (yy < 0.0) return allpt;
                    y1 = -yy / yd;
                    y2 = (-yy + hs) / yd;
                    ans1 = 1;
                    ans2 = 2;
                }
                else if (yd > 0.0)
                {
                    // Moving with the height, a start beyond the top plane can reach neither cap;
                    // here y1 is the top crossing and y2 the base crossing. In both branches y2 <
                    // y1, so the nearer plane is tested first.
                    double d = -yy + hs;
                    if (d < 0.0) return allpt;
                    y1 = d / yd;
                    y2 = -yy / yd;
                    ans2 = 1;
                    ans1 = 2;
                }


                // 一方の端面との交点の算出
                if (ans2 <= 2)
                {
                    if (y2 >= 0 && y2 < 1.0e+20)
                    {
                        ix = y2 * vx + p.X - this.Data[0];
                        iy = y2 * vy + p.Y - this.Data[1];
                        iz = y2 * vz + p.Z - this.Data[2];

                        double xd1, xd2, a;
                        xd1 = ix * this.Data[6] + iy * this.Data[7] + iz * this.Data[8];
                        xd2 = ix * this.Data[9] + iy * this.Data[10] + iz * this.Data[11];

                        a = 0.0;
                        // A crossing lies on its cap when it is inside that plane's ellipse,
                        // r2ss·xd1² + r1ss·xd2² ≤ r1ss·r2ss·scale², with scale 1 on the base and
                        // the weight ha on the top.
                        if (ans2 == 1)
                        {
                            a = r2ss * xd1 * xd1 + r1ss * xd2 * xd2 - r1ss * r2ss;
                        }
                        else
                        {
                            a = r2ss * xd1 * xd1 + r1ss * xd2 * xd2 - r1ss * r2ss * ha2;
                        }

                        if (a <= 0.0)
                        {
                            allpt.Add(new Vector3d(p.X + v.X * y2,
                                                            p.Y + v.Y * y2,
                                                         p.Z + v.Z * y2));
                        }
                    }
                }

                // もう一方の端面との交点の算出
                if (ans1 <= 2)
                {
                    if (y1 >= 0 && y1 < 1.0e+20)
                    {
                        ix = y1 * vx + p.X - this.Data[0];
                        iy = y1 * vy + p.Y - this.Data[1];
                        iz = y1 * vz + p.Z - this.Data[2];

                        double xd1, xd2, a;
                        xd1 = ix * this.Data[6] + iy * this.Data[7] + iz * this.Data[8];
                        xd2 = ix * this.Data[9] + iy * this.Data[10] + iz * this.Data[11];

                        a = 0.0;
                        // Same cap test for the farther crossing y1.
                        if (ans1 == 1)
                        {
                            a = r2ss * xd1 * xd1 + r1ss * xd2 * xd2 - r1ss * r2ss;
                        }
                        else
                        {
                            a = r2ss * xd1 * xd1 + r1ss * xd2 * xd2 - r1ss * r2ss * ha2;
                        }

                        if (a <= 0.0)
                        {
                            allpt.Add(new Vector3d(p.X + v.X * y1,
                                                            p.Y + v.Y * y1,
                                                         p.Z + v.Z * y1));
                        }
                    }
                }

                // Side hits come before cap hits, so the list is ordered by distance within each
                // group but not across the two; it can be empty.
                return allpt;
            }
            catch{throw;}
        }

        /// <summary>
        /// 板線の設定
        /// </summary>
        public override void MakeSurface()
        {
            try
            {
                // Reset so that the largest vertex distance from the origin reflects only this
                // build.
                MaxLength = 0.0;
                // 柱の高さベクトルの長さ			               
                double yh = Math.Sqrt(MathUtil.Sqr(Data[3]) + MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[5]));



                // 座標系の傾きを考慮				
                //高さベクトルをXY面中心として、仰角分のベクトルを用意し、Z軸ベクトルの回転させる
                //まず、仰角分Rotateさせる（X軸に対するRotation）
                double d, a_ast;
                // a_ast is the angle of the height's YZ part about X, signed by its Y part; when
                // that part is under EPS, the height lies along X and this turn stays 0.
                d = Math.Sqrt(MathUtil.Sqr(Data[4]) + MathUtil.Sqr(Data[5]));
                a_ast = 0.0;

                if (d > CGGlobals.EPS)
                {
                    if (Data[4] < 0.0)
                    {
                        a_ast = +Math.Acos(Data[5] / d);
                    }
                    else
                    {
                        a_ast = -Math.Acos(Data[5] / d);
                    }
                }

                // RotateX後の実際のベクトル値の退避
                OpenTK.Vector3d r1Vec = new OpenTK.Vector3d(Data[6], Data[7], Data[8]);
                OpenTK.Vector3d r2Vec = new OpenTK.Vector3d(Data[9], Data[10], Data[11]);

                // RotateX後のmatrix(r1Vec,r2Vec,zVec)
                OpenTK.Matrix4d rMatrix_Rx = OpenTK.Matrix4d.RotateX(-a_ast) * OpenTK.Matrix4d.RotateY(-Math.Asin(Data[3] / yh));

                // rMatrix_Rx is the inverse of the Y and X turns used in matrix_Rz; the first
                // half-axis, turned by it, yields the remaining angle about Z.
                r1Vec = GraphUtil.MxM(r1Vec, rMatrix_Rx);
                r2Vec = GraphUtil.MxM(r2Vec, rMatrix_Rx);

                // 仰角分Rotate後のさらに方位角分Rotateさせる（Z軸に対するRotation）
                d = Math.Sqrt(MathUtil.Sqr(r1Vec.X) + MathUtil.Sqr(r1Vec.Y));
                // b_ast is the angle of the turned first half-axis in the XY plane, signed by its
                // Y part, and it becomes the Z turn.
                double b_ast = 0.0;
                if(r1Vec.Y < 0.0){
                    b_ast = +Math.Acos(r1Vec.X / d);
                }else{
                    b_ast = -Math.Acos(r1Vec.X / d);
                }

                // 板線の格納
                Vector3d[] spin = new Vector3d[TEC.SLICES + 1];
                Vector3d[,] pt = new Vector3d[TEC.SLICES + 1, TEC.STACKS + 1];
                // In the local frame the ellipse lies in the XY plane, with the hr1 half-axis on X
                // and the height along Z. matrix_Rz turns that frame, and matrix also moves it to
                // the base center.
                OpenTK.Matrix4d matrix_Rz = OpenTK.Matrix4d.RotateZ(b_ast) * OpenTK.Matrix4d.RotateY(Math.Asin(Data[3] / yh)) * OpenTK.Matrix4d.RotateX(a_ast);
                OpenTK.Matrix4d matrix = matrix_Rz * OpenTK.Matrix4d.CreateTranslation(new Vector3d(Data[0], Data[1], Data[2]));

                // Turning keeps lengths, so hr1 and hr2 are the two half-axis lengths of the base
                // ellipse.
                double hr1 = r1Vec.Length;
                double hr2 = r2Vec.Length;

                //30分割する   
                double ang = (360.0 / TEC.SLICES) / 180.0 * Math.PI;
                // ang is 12 degrees for 30 slices; dv is the height of one stack, which is the
                // whole height while STACKS is 1.
                double dv = yh / TEC.STACKS;  //高さ方向のベクトル

                double cang = Math.Cos(ang);
                double sang = Math.Sin(ang);

                double ax, ay, bx, by;

                //x,y軸に対するRotation
                ax = hr1 * Math.Cos(0.0);
                // (ax, ay) = (hr1·cos φ, hr2·sin φ) starts at φ = 0; the step at the end of each
                // pass advances φ by ang.
                ay = hr2 * Math.Sin(0.0);
                bx = ax;
                by = ay;

                // 格納用変数
                for (int i = 0; i <= TEC.SLICES; i++)
                {
                    // spin[i] is the unit radial direction at angle i·ang, turned later by
                    // matrix_Rz; i = SLICES repeats i = 0 at 360 degrees and closes the seam.
                    double th = i * ang;
                    spin[i] = new OpenTK.Vector3d(Math.Cos(th), Math.Sin(th), 0.0);

                    // Ring j = 0 is the base ellipse at local height 0. Every ring with j > 0 is
                    // scaled by Data[12] at height j·dv, which with STACKS = 1 is only the top
                    // ring.
                    for (int j = 0; j <= TEC.STACKS; j++)
                    {
                        // 分割した状態の立法体の各板線座標を算出
                        if (j == 0) pt[i, j] = new Vector3d(ax, ay, j * dv);
                        else pt[i, j] = new Vector3d(ax * this.Data[12], ay * this.Data[12], j * dv);

                        // 仰角・方位角補正した位置に再回転させる
                        pt[i, j] = GraphUtil.MxM(pt[i, j], matrix);
                    }

                    // 方位角分のspinmatrixを算出
                    spin[i] = GraphUtil.MxM(spin[i], matrix_Rz);

                    // bx and by keep the current point, so the next point is computed from the old
                    // values rather than from an ax that has already been overwritten.
                    bx = ax;
                    by = ay;

                    // x,y軸に対するZ軸Rotation(毎回回転させていくため１/ｚ分準回転後の座標を保存
                    ax = bx * cang - hr1 / hr2 * by * sang;
                    ay = hr2 / hr1 * bx * sang + by * cang;
                }


                // 分割した面（部分単位）StackSlicesの中に所属するのはTEC::SLICES * TEC::STACKS

                // 各面の座標と法線の算出
                // 配列の初期値
                this.Surf = new Surface[TEC.SLICES * 2 + TEC.SLICES * TEC.STACKS];

                //底面
                int su = 0;
                // Base cap: SLICES triangles from the placed base center tt to ring 0, with each
                // corner given the turned (0,0,-1) direction ss; the corner order runs opposite to
                // the top fan's.
                OpenTK.Vector3d tt = GraphUtil.MxM(new OpenTK.Vector3d(0.0, 0.0, 0.0), matrix); // 最日後の移動補正
                OpenTK.Vector3d ss = GraphUtil.MxM(new OpenTK.Vector3d(0.0, 0.0, -1.0), matrix_Rz); // 回転補正
                for (int i = 0; i < TEC.SLICES; i++)
                {
                    Surf[su] = new Surface(ss, ss, ss, tt, pt[i + 1, 0], pt[i, 0]);
                    this.MaxLength = Math.Max(this.MaxLength, tt.Length);
                    this.MaxLength = Math.Max(this.MaxLength, pt[i + 1, 0].Length);
                    this.MaxLength = Math.Max(this.MaxLength, pt[i, 0].Length);
                    su++;
                }

                //上面
                tt = GraphUtil.MxM(new OpenTK.Vector3d(0.0, 0.0, yh), matrix); // 最日後の移動補正
                // Top cap: the placed point at local height yh, with the turned (0,0,1) direction,
                // joined to ring j = 1, which is the top ring while STACKS is 1.
                ss = GraphUtil.MxM(new OpenTK.Vector3d(0.0, 0.0, 1.0), matrix_Rz); // 回転補正
                for (int i = 0; i < TEC.SLICES; i++)
                {
                    Surf[su] = new Surface(ss, ss, ss, tt, pt[i, 1], pt[i + 1, 1]);
                    this.MaxLength = Math.Max(this.MaxLength, tt.Length);
                    this.MaxLength = Math.Max(this.MaxLength, pt[i, 1].Length);
                    this.MaxLength = Math.Max(this.MaxLength, pt[i + 1, 1].Length);
                    su++;
                }

                // Side quads join ring j to ring j + 1, and each corner carries the turned radial
                // direction spin of its column; 2·30 + 30 = 90 faces fill Surf exactly.
                for (int j = 0; j < TEC.STACKS; j++)
                {
                    for (int i = 0; i < TEC.SLICES; i++)
                    {

                        Surf[su] = new Surface(spin[i], spin[i + 1], spin[i + 1], spin[i], pt[i, j], pt[i + 1, j], pt[i + 1, j + 1], pt[i, j + 1]);

                        this.MaxLength = Math.Max(this.MaxLength, pt[i, j].Length);
                        this.MaxLength = Math.Max(this.MaxLength, pt[i + 1, j].Length);
                        this.MaxLength = Math.Max(this.MaxLength, pt[i + 1, j + 1].Length);
                        this.MaxLength = Math.Max(this.MaxLength, pt[i, j + 1].Length);
                        su++;
                    }
                }

            }
            catch{throw;}

        }

        /// <summary>
        /// 板線の設定
        /// </summary>
        /// <param name="range">板線の設定範囲</param>
        public override void MakeSurface(double range)
        {
            try
            {
                // range is not used; the full mesh is built.
                this.MakeSurface();
            }
            catch{throw;}
        }

        /// <summary>
        /// パラメータのオフセット
        /// </summary>
        /// <param name="x">オフセット量(X方向)</param>
        /// <param name="y">オフセット量(Y方向)</param>
        /// <param name="z">オフセット量(Z方向)</param>
        public override void Offset(double x, double y, double z)
        {
            try
            {
                // Only the base center moves; the other vectors are relative to it, so the whole
                // solid shifts. Surf keeps the old positions until MakeSurface runs again.
                this.Data[0] += x;
                this.Data[1] += y;
                this.Data[2] += z;
            }
            catch{throw;}
        }

        #endregion
    }
}
