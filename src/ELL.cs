/*
 * Models the solid of points whose distances to two stored points add up to no more than a stored
 * length: an ellipsoid of revolution with those points as foci. The constructor checks the seven
 * values and stores them in Data. PointIsInSide, Intersection, MinCoord and MaxCoord read Data
 * directly, while MakeSurface turns it into the Surf mesh and MaxLength. Surf stays null until
 * MakeSurface runs, and Offset moves Data without rebuilding Surf, so the mesh must be made again
 * after a move.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using telroVex.Core;
using OpenTK;

namespace telroVex.Utility
{
    /// <summary>
    /// 楕円体クラス
    /// </summary>
    public class ELL : Geometry
    {
        #region "定数定義"
        /// <summary>
        /// 定義パラメータの数
        /// </summary>
        /// <remarks>
        /// 1.Center1(X)
        /// 2.Center1(Y)
        /// 3.Center1(Z)
        /// 4.Center2(X)
        /// 5.Center2(Y)
        /// 6.Center2(Z)
        /// 7.Radius
        /// </remarks>
        public const int COUNT = 7;
        /// <summary>
        /// 高さ方向の分割数
        /// </summary>
        public const int SLICES = 30;
        /// <summary>
        /// 厚み方向の分割数
        /// </summary>
        public const int STACKS = 30;
        #endregion

        #region " プロパティの定義"
        public int Count { get { return ELL.COUNT; } }
        #endregion

        #region " メソッドの定義"
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="n">オブジェクト番号</param>
        /// <param name="x1">軸上の座標1(X)</param>
        /// <param name="y1">軸上の座標1(Y)</param>
        /// <param name="z1">軸上の座標1(Z)</param>
        /// <param name="x2">軸上の座標2(X)</param>
        /// <param name="y2">軸上の座標2(Y)</param>
        /// <param name="z2">軸上の座標2(Z)</param>
        /// <param name="r">半径</param>
        public ELL(int n, double x1, double y1, double z1,
                          double x2, double y2, double z2, double r)
        {
            try
            {
                // 平面の大きさ
                this.MaxLength = 0.0;

                // 入力されたパラメータの確認
                BooleanSwitch tbs = new BooleanSwitch("En_Switch", "");
                // The switch only picks the message language; in both branches a length under
                // CGGlobals.EPS throws before the data is stored.
                if (tbs.Enabled == true)
                {
                    if (r < CGGlobals.EPS) throw new Exception(String.Format("[ELL] RADIUS is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
                }
                else
                {
                    if (r < CGGlobals.EPS) throw new Exception(String.Format("[ELL]半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                }

                // パラメータの取得
                this.Number = n;

                // Data[0..2] and Data[3..5] are the two points, and Data[6] is the largest allowed
                // sum of distances to them, which is the full long axis rather than a radius.
                this.Data = new double[ELL.COUNT];
                this.Data[0] = x1;
                this.Data[1] = y1;
                this.Data[2] = z1;
                this.Data[3] = x2;
                this.Data[4] = y2;
                this.Data[5] = z2;
                this.Data[6] = r;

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
        public override bool PointIsInSide(OpenTK.Vector3d p)
        {
            try
            {
                double elp = 0.0;

                // Example with points (-3,0,0), (3,0,0) and Data[6] = 10: p = (4,0,0) gives 7 + 1
                // = 8, so it is inside; p = (6,0,0) gives 9 + 3 = 12, so it is outside.
                elp = Math.Sqrt(MathUtil.Sqr(p.X - this.Data[0]) + MathUtil.Sqr(p.Y - this.Data[1]) + MathUtil.Sqr(p.Z - this.Data[2]))
                    + Math.Sqrt(MathUtil.Sqr(p.X - this.Data[3]) + MathUtil.Sqr(p.Y - this.Data[4]) + MathUtil.Sqr(p.Z - this.Data[5]));

                // Only a sum strictly above Data[6] is outside, so points on the surface count as
                // inside.
                if (elp > this.Data[6]) return false;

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
                return "ELL";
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

                // Half of sqrt(Data[6]² minus the squared distance between the points) is the
                // short semi-axis, which is real only while Data[6] is at least that distance; the
                // example gives sqrt(100 - 36) / 2 = 4.
                r = Math.Sqrt(MathUtil.Sqr(this.Data[6]) - (MathUtil.Sqr(this.Data[3] - this.Data[0])
                                                         + MathUtil.Sqr(this.Data[4] - this.Data[1])
                                                         + MathUtil.Sqr(this.Data[5] - this.Data[2]))) / 2.0;
                // The lower point coordinate on each axis, less the short semi-axis, encloses the
                // whole solid; the example corner is (-7,-4,-4), looser than the true x limit of
                // -5.
                d6 = Math.Min(this.Data[0], this.Data[3]) - r;
                d7 = Math.Min(this.Data[1], this.Data[4]) - r;
                d8 = Math.Min(this.Data[2], this.Data[5]) - r;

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

                r = Math.Sqrt(MathUtil.Sqr(this.Data[6]) - (MathUtil.Sqr(this.Data[3] - this.Data[0])
                                                         + MathUtil.Sqr(this.Data[4] - this.Data[1])
                                                         + MathUtil.Sqr(this.Data[5] - this.Data[2]))) / 2.0;
                // Mirror of MinCoord; the example gives (7,4,4).
                d6 = Math.Max(this.Data[0], this.Data[3]) + r;
                d7 = Math.Max(this.Data[1], this.Data[4]) + r;
                d8 = Math.Max(this.Data[2], this.Data[5]) + r;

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
        public override List<OpenTK.Vector3d> Intersection(OpenTK.Vector3d p, OpenTK.Vector3d v)
        {
            try
            {
                List<Vector3d> allpt = new List<Vector3d>();
                // A unit direction makes each root t the distance from p along the ray.
                v.Normalize();

                double t1, te, t2, t2e, ll, mss, nss, aus, bbs, asbb;

                // For each point, the squared distance from p + t·v to it is te + 2·t1·t + t² (or
                // t2e + 2·t2·t + t² for the second point).
                t1 = (p.X - this.Data[0]) * v.X + (p.Y - this.Data[1]) * v.Y + (p.Z - this.Data[2]) * v.Z;
                te = MathUtil.Sqr(p.X - this.Data[0]) + MathUtil.Sqr(p.Y - this.Data[1]) + MathUtil.Sqr(p.Z - this.Data[2]);

                t2 = (p.X - this.Data[3]) * v.X + (p.Y - this.Data[4]) * v.Y + (p.Z - this.Data[5]) * v.Z;
                t2e = MathUtil.Sqr(p.X - this.Data[3]) + MathUtil.Sqr(p.Y - this.Data[4]) + MathUtil.Sqr(p.Z - this.Data[5]);

                ll = this.Data[6];

                // Subtracting the two squared distances under d1 + d2 = Data[6] gives d2 = nss +
                // mss·t; squaring that against the t2 form leaves t² + 2·bbs·t + asbb = 0 once it
                // is divided by aus.
                mss = (t2 - t1) / ll;
                nss = (MathUtil.Sqr(ll) + t2e - te) / ll / 2.0;
                // While the points are closer together than Data[6], |mss| < 1, so aus is negative
                // rather than zero.
                aus = MathUtil.Sqr(mss) - 1.0;
                bbs = (mss * nss - t2) / aus;
                asbb = (MathUtil.Sqr(nss) - t2e) / aus;



                // ll now holds the discriminant; below zero the line misses the solid and the list
                // stays empty.
                ll = MathUtil.Sqr(bbs) - asbb;
                if (ll >= 0)
                {
                    ll = Math.Sqrt(ll);

                    double k, l;
                    // k ≤ l, so the nearer hit is added first; negative roots lie behind p and are
                    // dropped, which leaves one hit when p is inside. Example: p = (-10,0,0) and v
                    // = (1,0,0) with the points above give bbs = -10 and asbb = 75, so the roots
                    // are 5 and 15 and the hits are at x = -5 and x = 5.
                    k = -bbs - ll;
                    l = -bbs + ll;

                    if (k >= 0)
                    {
                        allpt.Add(new Vector3d(p.X + v.X * k, p.Y + v.Y * k, p.Z + v.Z * k));
                    }
                    if (l >= 0)
                    {
                        allpt.Add(new Vector3d(p.X + v.X * l, p.Y + v.Y * l, p.Z + v.Z * l));
                    }
                }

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
                // 長短の抽出
                OpenTK.Vector3d cen = new Vector3d((this.Data[0] + this.Data[3]) / 2.0, (this.Data[1] + this.Data[4]) / 2.0, (this.Data[2] + this.Data[5]) / 2.0);
                OpenTK.Vector3d rlon = new Vector3d(this.Data[0] - cen.X, this.Data[1] - cen.Y, this.Data[2] - cen.Z);

                // 座標計算
                double yl = Math.Sqrt(MathUtil.Sqr(rlon.X) + MathUtil.Sqr(rlon.Y));


                // cos1 and sin1 place rlon (from the middle to the first point) in the XY plane,
                // and cos2 and sin2 give its tilt out of that plane; when rlon has no XY part, or
                // has zero length, the identity values stay and the division by zero is avoided.
                double cos1 = 1.0;
                double sin1 = 0.0;
                if (yl != 0.0)
                {
                    cos1 = rlon.X / yl;
                    sin1 = rlon.Y / yl;
                }

                double ll = Math.Sqrt(MathUtil.Sqr(rlon.X) + MathUtil.Sqr(rlon.Y) + MathUtil.Sqr(rlon.Z));
                double cos2 = 1.0;
                double sin2 = 0.0;

                if (ll != 0.0)
                {
                    cos2 = yl / ll;
                    sin2 = -rlon.Z / ll;
                }

                // 板線の格納
                Vector3d[,] tt = new Vector3d[ELL.SLICES + 1, ELL.STACKS + 1];
                Vector3d[,] ss = new Vector3d[ELL.SLICES + 1, ELL.STACKS + 1];


                // Local points are built with the long axis on X; rz orients them, and rt adds the
                // move to the middle point cen.
                OpenTK.Matrix4d rz = GraphUtil.CreateRotateMatrix_Y(cos2, sin2) * GraphUtil.CreateRotateMatrix_Z(cos1, sin1);
                OpenTK.Matrix4d rt = rz * OpenTK.Matrix4d.CreateTranslation(cen);

                // pr is the long semi-axis and yz the short one; the example gives 5 and 4.
                double pr = this.Data[6] / 2.0;
                double yz = Math.Sqrt(MathUtil.Sqr(pr) - MathUtil.Sqr(rlon.X) - MathUtil.Sqr(rlon.Y) - MathUtil.Sqr(rlon.Z));

                // ang is 12 degrees around the axis; ang2 is 6 degrees, so STACKS steps cover the
                // half turn from one tip to the other.
                double ang = (360.0 / ELL.SLICES) / 180.0 * Math.PI;
                double ang2 = (360.0 / (2 * ELL.STACKS)) / 180.0 * Math.PI;
                double cos3 = Math.Cos(ang2);
                double sin3 = Math.Sin(ang2);

                double ax, ay, bx, by;
                ax = pr * Math.Cos(0.0);
                ay = yz * Math.Sin(0.0);
                bx = ax;
                by = ay;

                // Ring i sweeps the profile point (ax, ay) around local X; j = SLICES repeats j =
                // 0 at 360 degrees and closes the seam.
                for (int i = 0; i <= ELL.STACKS; i++)
                {
                    for (int j = 0; j <= ELL.SLICES; j++)
                    {
                        double th = j * ang;
                        tt[j, i] = new OpenTK.Vector3d(ax, Math.Cos(th) * ay, Math.Sin(th) * ay);
                        // tt keeps the unit direction of the local point, turned but not moved; ss
                        // below is the placed surface point.
                        tt[j, i].Normalize();
                        tt[j, i] = GraphUtil.MxM(tt[j, i], rz);
                        ss[j, i] = new OpenTK.Vector3d(ax, Math.Cos(th) * ay, Math.Sin(th) * ay);
                        ss[j, i] = GraphUtil.MxM(ss[j, i], rt);
                    }

                    bx = ax;
                    by = ay;
                    // Advances φ in (pr·cos φ, yz·sin φ) by ang2, starting from the saved bx and
                    // by; after STACKS steps the point is the far tip (-pr, about 0).
                    ax = bx * cos3 - pr / yz * by * sin3;
                    ay = yz / pr * bx * sin3 + by * cos3;
                }



                // 分割した面（部分単位）StackSlicesの中に所属するのはELL::SLICES * ELL::STACKS
                // 各面の座標と法線の算出
                // 配列の初期値
                this.Surf = new Surface[ELL.SLICES * ELL.STACKS];

                // Ring 0 collapses to one tip, so this row is made of triangles joined to ring 1.
                int su = 0;
                for (int j = 0; j < ELL.SLICES; j++)
                {
                    Surf[su] = new Surface(tt[j, 0], tt[j, 1], tt[j + 1, 1]
                                                , ss[j, 0], ss[j, 1], ss[j + 1, 1]);

                    this.MaxLength = Math.Max(this.MaxLength, ss[j, 0].Length);
                    this.MaxLength = Math.Max(this.MaxLength, ss[j, 1].Length);
                    this.MaxLength = Math.Max(this.MaxLength, ss[j + 1, 1].Length);
                    su++;
                }

                // The far tip is closed the same way from rings STACKS and STACKS - 1, with the
                // vertex order reversed.
                for (int j = 0; j < ELL.SLICES; j++)
                {
                    Surf[su] = new Surface(tt[j, ELL.STACKS], tt[j + 1, ELL.STACKS - 1], tt[j, ELL.STACKS - 1]
                                                , ss[j, ELL.STACKS], ss[j + 1, ELL.STACKS - 1], ss[j, ELL.STACKS - 1]);

                    this.MaxLength = Math.Max(this.MaxLength, ss[j, ELL.STACKS].Length);
                    this.MaxLength = Math.Max(this.MaxLength, ss[j + 1, ELL.STACKS - 1].Length);
                    this.MaxLength = Math.Max(this.MaxLength, ss[j, ELL.STACKS - 1].Length);
                    su++;
                }

                // Quads between rings 1 and STACKS - 1 complete 30 + 30 + 28·30 = 900 faces, which
                // exactly fills the SLICES·STACKS array.
                for (int i = 1; i < ELL.STACKS - 1; i++)
                {
                    for (int j = 0; j < ELL.SLICES; j++)
                    {
                        Surf[su] = new Surface(tt[j, i + 1], tt[j + 1, i + 1], tt[j + 1, i], tt[j, i]
                                              , ss[j, i + 1], ss[j + 1, i + 1], ss[j + 1, i], ss[j, i]);

                        this.MaxLength = Math.Max(this.MaxLength, ss[j, i + 1].Length);
                        this.MaxLength = Math.Max(this.MaxLength, ss[j + 1, i + 1].Length);
                        this.MaxLength = Math.Max(this.MaxLength, ss[j + 1, i].Length);
                        this.MaxLength = Math.Max(this.MaxLength, ss[j, i].Length);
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
                // Both points shift by the same amount, so the shape and Data[6] are unchanged;
                // Surf keeps the old positions until MakeSurface runs again.
                this.Data[0] += x;
                this.Data[1] += y;
                this.Data[2] += z;

                this.Data[3] += x;
                this.Data[4] += y;
                this.Data[5] += z;
            }
            catch{throw;}
        }

        #endregion
    }
}
