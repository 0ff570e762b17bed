/*
 * Models a half-space: the points whose projection on the direction (VX,VY,VZ) is at least L, i.e.
 * the side of the plane at distance L from the origin that the direction points into.
 * PointIsInSide and Intersection test against that plane straight from Data. MinCoord and MaxCoord
 * return the box spanned by the origin and the plane's point nearest the origin. MakeSurface
 * builds a finite box resting on the plane as Surf. The constructor rejects a direction shorter
 * than CGGlobals.EPS, and Offset does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace telroVex.Utility
{
    using telroVex.Core;

    /// <summary>
    /// 半無限形状グラフクラス
    /// Parameterは、以下の3+1=4
    /// VX,VY,VZ, L
    /// </summary>
    public class HAF : Geometry
    {
        /// <summary>半無限エリアの数値定義数（仮想定数）</summary>
        public const int COUNT = 4;

        /// <summary>半無限エリアの数値定義数</summary>
        public int Count { get { return 4; /* 半無限エリアの数値定義数 */ } }

        /// <summary>HAF形状のコンストラクタ</summary>
        /// <param name="n">PartsNo.</param>
        /// <param name="vx">VXの値</param>
        /// <param name="vy">VYの値</param>
        /// <param name="vz">VZの値</param>
        /// <param name="l">Lの値</param>
        public HAF(int n, double vx, double vy, double vz, double l)
        {
            try
            {
                MaxLength = 0.0;           //terminalプロット用閾値
                Vector3d v = new Vector3d(vx, vy, vz);
                // En_Switch only selects the language of the message; the length check is the same
                // in both branches.
                if (new System.Diagnostics.BooleanSwitch("En_Switch", "").Enabled == true)
                {
                    // A direction shorter than CGGlobals.EPS cannot define a plane normal and is
                    // rejected before Data is stored.
                    if (v.Length < CGGlobals.EPS) { throw new Exception(string.Format("[HAF] direction vector length is defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n)); }
                }
                else
                {
                    if (v.Length < CGGlobals.EPS) { throw new Exception(string.Format("[HAF]方向ベクトルの長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n)); }
                }
                
                Number = n;
                Data = new double[COUNT];
                Data[0] = vx; Data[1] = vy; Data[2] = vz; Data[3] = l;
                Surf = null;

            }
            catch { throw; }

        }

        /// <summary>
        /// ある１点が、形状の内部にあるか判定します
        /// </summary>
        /// <param name="p">検査点</param>
        public override bool PointIsInSide(Vector3d p)
        {
            try
            {
                // Multiplying L by r, instead of dividing pp by r, compares the signed distance
                // p·V/|V| with L. Example: V=(0,0,2), L=5 gives r=2, and p=(0,0,6) yields pp=12 >=
                // 10, so the point is inside; points exactly on the plane also count as inside.
                double pp = p.X * Data[0] + p.Y * Data[1] + p.Z * Data[2];
                double l = Data[3];
                double r = Math.Sqrt(MathUtil.Sqr(Data[0]) + MathUtil.Sqr(Data[1]) + MathUtil.Sqr(Data[2]));
                if (pp < l * r) { return false; }
                return true;
            }
            catch { throw; }
        }

        /// <summary>名前を返す</summary>
        public override string Name()
        {
            try
            { return "HAF"; }
            catch { throw; }
        }

        /// <summary>形状の最小座標（値はミクロンで返ります）</summary>
        public override Vector3d MinCoord()
        {
            try
            {
                // Example: V=(0,0,3), L=5 normalizes to (0,0,1), so MinCoord gives (0,0,0) and
                // MaxCoord (0,0,5); the unbounded region itself is not covered by this box.
                Vector3d v = new Vector3d(Data[0], Data[1], Data[2]);
                v.Normalize();	        //方向ベクトルの長さが１になるように調整
                v.X = Math.Min(v.X * Data[3], 0);
                v.Y = Math.Min(v.Y * Data[3], 0);
                v.Z = Math.Min(v.Z * Data[3], 0);
                return v;
            }
            catch { throw; }
        }

        /// <summary>形状の最大座標（値はミクロンで返ります）</summary>
        public override Vector3d MaxCoord()
        {
            try
            {
                // Same point as MinCoord, keeping the larger of each component and 0.
                Vector3d v = new Vector3d(Data[0], Data[1], Data[2]);
                v.Normalize();	//方向ベクトルの長さが１になるように調整
                v.X = Math.Max(v.X * Data[3], 0);
                v.Y = Math.Max(v.Y * Data[3], 0);
                v.Z = Math.Max(v.Z * Data[3], 0);
                return v;
            }
            catch { throw; }
        }

        /// <summary>交点の計算（ある点から光線の方向ベクトルが伸びている線と形状の交点）</summary>
        /// <param name="p">光線で指定する点</param>
        /// <param name="v">光源の方向ベクトル</param>
        /// <returns>交点</returns>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> vd = new List<Vector3d>();
                v.Normalize();                                              //方向ベクトルを正規化
                double l1 = -1E+20;
                // l1 solves (p + l1·v)·V = L·r for the step along the unit ray. A ray parallel to
                // the plane leaves l1 at -1E+20, and a plane behind the start point gives a
                // negative l1; both return an empty list, so at most one point comes back.
                double pp = p.X * Data[0] + p.Y * Data[1] + p.Z * Data[2];  //pp式のベクトル成分に分ける
                double l = Data[3];                                         //l ：距離
                double r = Math.Sqrt(MathUtil.Sqr(Data[0]) + MathUtil.Sqr(Data[1]) + MathUtil.Sqr(Data[2]));  
                double vr = v.X * Data[0] + v.Y * Data[1] + v.Z * Data[2];
                if (vr != 0.0) l1 = ((l * r) - pp) / vr;
                if (l1 >= 0) vd.Add(new Vector3d(p.X + v.X * l1, p.Y + v.Y * l1, p.Z + v.Z * l1));
                
                return vd;
            }
            catch { throw; }
        }

        /// <summary>表面要素作成</summary>
        public override void MakeSurface()
        {
            // 100 is the half-width used when no bound is given.
            MakeSurface(100);
        }

        /// <summary>表面要素作成</summary>
        public override void MakeSurface(double maxBound)
        {
            try
            {
                MaxLength = 0.0;
                //変数
                Vector3d p = new Vector3d(Data[0], Data[1], Data[2]);
                p.Normalize();
                double r = p.Length;		                        //半無限エリアへの方位と長さ
                // th1 is the X-rotation angle taken from the Y and Z parts of the unit normal.
                // When those parts are under CGGlobals.EPS, the normal lies along ±X and only the
                // Y rotation, asin(p.X) = ±90°, is applied; r is 1 after normalizing.
                double d = Math.Sqrt(MathUtil.Sqr(p.Y) + MathUtil.Sqr(p.Z));
                double th1 = 0.0;
                if (d > CGGlobals.EPS)
                {
                    if (p.Y < 0) { th1 = Math.Acos(p.Z / d); }
                    else { th1 = -Math.Acos(p.Z / d); }
                }
                // The rotations turn the local +Z axis onto the plane normal.
                Matrix4d mx = Matrix4d.RotateY(Math.Asin(p.X / r)) * Matrix4d.RotateX(th1);
                // mx2 combines mx with a translation to the plane point L·p, while normals go
                // through mx alone so they are not shifted.
                Matrix4d mx2 = mx * Matrix4d.CreateTranslation(p.X * Data[3], p.Y * Data[3], p.Z * Data[3]);
                // n lists the eight box corners as index triples into s, mn lists the six faces as
                // four corner indices each, and mag gives the local normal of each face in the
                // same order. With s, x and y span -maxBound..maxBound and z spans 0..2*maxBound,
                // so face 0 (normal 0,0,-1) lies at local z=0.
                int[,] n = new int[,] { { 0, 2, 4 }, { 1, 2, 4 }, { 1, 3, 4 }, { 0, 3, 4 }, { 0, 2, 5 }, { 1, 2, 5 }, { 1, 3, 5 }, { 0, 3, 5 } };    //↓3D用
                int[,] mn = new int[,] { { 0, 3, 2, 1 }, { 0, 1, 5, 4 }, { 1, 2, 6, 5 }, { 2, 3, 7, 6 }, { 3, 0, 4, 7 }, { 4, 5, 6, 7 } };     //↓ＧＬ用
                double[,] mag = new double[,] { { 0, 0, -1 }, { 0, -1, 0 }, { 1, 0, 0 }, { 0, 1, 0 }, { -1, 0, 0 }, { 0, 0, 1 } };             //法線ベクトル
                double[] s = new double[] { -maxBound, maxBound, -maxBound, maxBound, 0, 2 * maxBound };

                Surf = new Surface[6];
                for (int i = 0; i < Surf.Length; i++)
                {
                    Vector3d[] v = new Vector3d[4];
                    for (int j = 0; j < v.Length; j++)
                    {
                        v[j] = new Vector3d(s[n[mn[i, j], 0]], s[n[mn[i, j], 1]], s[n[mn[i, j], 2]]);
                        v[j] = GraphUtil.MxM(v[j], mx2);
                    }
                    Vector3d vn = new Vector3d(mag[i, 0], mag[i, 1], mag[i, 2]);
                    vn = GraphUtil.MxM(vn, mx);
                    Surf[i] = new Surface(vn, vn, vn, vn, v[0], v[1], v[2], v[3]);
                    // MaxLength grows with the distances of the transformed corners from the
                    // origin.
                    MaxLength = Math.Max(MaxLength, v[0].Length);
                    MaxLength = Math.Max(MaxLength, v[1].Length);
                    MaxLength = Math.Max(MaxLength, v[2].Length);
                    MaxLength = Math.Max(MaxLength, v[2].Length);
                }
            }
            catch { throw; }
        }

        /// <summary>オフセット値を加算する</summary>
        /// <param name="x">x軸方向に加算するミクロン値</param>
        /// <param name="y">y軸方向に加算するミクロン値</param>
        /// <param name="z">z軸方向に加算するミクロン値</param>
        public override void Offset(double x, double y, double z)
        {
            //未使用だが、Geometry派生クラス指定のため、定義
            //単点からHAFを伸ばすことはしないと思われるので、HAFのオフセットは使用しないと思われます。
        }
    }
}
