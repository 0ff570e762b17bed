/*
 * Models a box spanned by an origin corner and three edge vectors, which the constructor checks
 * for minimum length and mutual orthogonality before storing all twelve numbers in Data.
 * PointIsInSide, MinCoord, MaxCoord and Intersection read the box straight from Data on every
 * call. Intersection uses PointIsInSide to confirm its candidate segment. MakeSurface builds the
 * six faces into Surf and the largest corner distance into MaxLength, and both keep their
 * constructor values until it is called. Offset moves only the origin in Data and does not rebuild
 * Surf.
 */
using System;
using OpenTK;
using System.Collections.Generic;
using telroVex.Core;
using System.Diagnostics;

namespace telroVex.Utility
{
    /// <summary>
    /// BOX 直方体形状
    /// </summary>
    public class BOX : Geometry
    {
        /// <summary>
        /// BOXの要素数
        /// </summary>
        public const int COUNT = 12;

        /// <summary>
        /// パラメータ数
        /// </summary>
        public int Count
        { get { return COUNT; } }

        /// <summary>
        /// つうじょうぼっくす
        /// </summary>
        /// <param name="x0">X開始位置</param>
        /// <param name="y0">Y開始位置</param>
        /// <param name="z0">Z開始位置</param>
        /// <param name="vx1">X増分1</param>
        /// <param name="vy1">Y増分1</param>
        /// <param name="vz1">Z増分1</param>
        /// <param name="vx2">X増分2</param>
        /// <param name="vy2">Y増分2</param>
        /// <param name="vz2">Z増分2</param>
        /// <param name="vx3">X増分3</param>
        /// <param name="vy3">Y増分3</param>
        /// <param name="vz3">Z増分3</param>
        /// <param name="n">box番号</param>
        public BOX(int n, double x0, double y0, double z0, double vx1, double vy1, double vz1, double vx2, double vy2, double vz2,
                                                                       double vx3, double vy3, double vz3)
        {
            try
            {
                MaxLength = 0;
                #region 初期チェック
                // The edges are built as vectors only for validation; Data keeps the raw
                // components.
                Vector3d v1 = new Vector3d(vx1, vy1, vz1);
                Vector3d v2 = new Vector3d(vx2, vy2, vz2);
                Vector3d v3 = new Vector3d(vx3, vy3, vz3);
                // Both branches apply the same checks and differ only in message language. Each
                // edge must be at least CGGlobals.EPS long, and each pair's InsideMulti must be at
                // most CGGlobals.ORTHO_EPS in size.
                BooleanSwitch bs = new System.Diagnostics.BooleanSwitch("En_Switch", "");
                if (bs.Enabled)
                {
                    if (v1.Length < CGGlobals.EPS) throw new Exception(string.Format("[BOX] sides 1 length is defined in the {0}" +
                                                    " below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (v2.Length < CGGlobals.EPS) throw new Exception(string.Format("[BOX] sides 2 length is defined in the {0}" +
                                                    " below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (v3.Length < CGGlobals.EPS) throw new Exception(string.Format("[BOX] sides 3 length is defined in the {0}" +
                                                    " below the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (Math.Abs(GraphUtil.InsideMulti(v1, v2)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[BOX] side 1 and side 2" +
                                                                 " is not defined on orthogonal. (No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(v1, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[BOX] side 1 and side 3" +
                                                                 " is not defined on orthogonal. (No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(v2, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[BOX] side 2 and side 3" +
                                                                 " is not defined on orthogonal. (No={0})", n));
                }
                else
                {
                    if (v1.Length < CGGlobals.EPS) throw new Exception(string.Format("[BOX]辺1の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (v2.Length < CGGlobals.EPS) throw new Exception(string.Format("[BOX]辺2の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (v3.Length < CGGlobals.EPS) throw new Exception(string.Format("[BOX]辺3の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (Math.Abs(GraphUtil.InsideMulti(v1, v2)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[BOX]辺1と辺2が直交に定義されていません。(No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(v1, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[BOX]辺1と辺3が直交に定義されていません。(No={0})", n));
                    if (Math.Abs(GraphUtil.InsideMulti(v2, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[BOX]辺2と辺3が直交に定義されていません。(No={0})", n));
                }
                #endregion
                

                // Data layout is 0..2 origin corner, 3..5 edge 1, 6..8 edge 2 and 9..11 edge 3, so
                // edge i starts at index 3*i, which is how the methods below index it.
                Number = n;
                Data = new double[COUNT];
                Data[0] = x0;
                Data[1] = y0;
                Data[2] = z0;
                Data[3] = vx1;
                Data[4] = vy1;
                Data[5] = vz1;
                Data[6] = vx2;
                Data[7] = vy2;
                Data[8] = vz2;
                Data[9] = vx3;
                Data[10] = vy3;
                Data[11] = vz3;

                // Surf stays null until MakeSurface is called.
                Surf = null;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定した点がボックスの内部に存在するかを判定
        /// </summary>
        /// <param name="p">判定したい任意座標</param>
        /// <returns>trueは内部、falseはそれ以外</returns>
        public override bool PointIsInSide(Vector3d p)
        {
            try
            {
                // The point is tested against the slab of each edge in turn, and it is rejected by
                // the first slab it falls outside of.
                for (int i = 1; i < 4; i++)
                {
                    int l = 3 * i;
                    // inn is the dot product of p minus the origin with edge i, and len is the
                    // edge's Sqr sum, its squared length. The slab passes when 0 <= inn <= len, so
                    // points on a face count as inside. Example: edge (2,0,0), origin 0 and p.X =
                    // 1 give inn 2 and len 4, which passes; p.X = 3 gives 6 and fails.
                    double inn = ((p.X - Data[0]) * Data[l] + (p.Y - Data[1]) * Data[l + 1] + (p.Z - Data[2]) * Data[l + 2]);
                    double len = MathUtil.Sqr(Data[l]) + MathUtil.Sqr(Data[l + 1]) + MathUtil.Sqr(Data[l + 2]);
                    //基準面と，基準面に辺ベクトルを足して作成した平面に囲まれているかを判定していく．
                    if (inn < 0 || inn > len) return false;
                }
                //for文中に出なかったので，判定もれされなかった．
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ボックスの名称を返す
        /// </summary>
        /// <returns>ボックスのラベル</returns>
        public override string Name()
        {
            try
            {
                return string.Format("BOX");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// BOXの最小値を求める
        /// </summary>
        /// <returns>BOXの最小値</returns>
        public override Vector3d MinCoord()
        {
            try
            {
                Vector3d cod = new Vector3d();
                double[] val = new double[8];
                // For axis i the eight values are that coordinate of the eight corners, the origin
                // plus each subset of the three edges, and the smallest is kept. Example: origin X
                // 0 with edge X components 2, 0 and -1 gives the candidates 0, 2, 2, 1, 1, 0, -1,
                // -1, so cod.X is -1.
                for (int i = 0; i < 3; i++)
                {
                    val[0] = Data[i];
                    val[1] = Data[i] + Data[i + 3];
                    val[2] = Data[i] + Data[i + 3] + Data[i + 6];
                    val[3] = Data[i] + Data[i + 3] + Data[i + 9];
                    val[4] = Data[i] + Data[i + 3] + Data[i + 6] + Data[i + 9];
                    val[5] = Data[i] + Data[i + 6];
                    val[6] = Data[i] + Data[i + 9];
                    val[7] = Data[i] + Data[i + 6] + Data[i + 9];
                    switch (i)
                    {
                        case 0: cod.X = val[ArrayUtil.MinValueIndex(val)]; break;
                        case 1: cod.Y = val[ArrayUtil.MinValueIndex(val)]; break;
                        case 2: cod.Z = val[ArrayUtil.MinValueIndex(val)]; break;
                    }
                }
                return cod;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// BOXの最大値を求める
        /// </summary>
        /// <returns>BOXの最大値</returns>
        public override Vector3d MaxCoord()
        {
            try
            {
                Vector3d cod = new Vector3d();
                double[] val = new double[8];
                // These are the same eight corner sums as in MinCoord, with the largest kept per
                // axis, so MinCoord and MaxCoord together bound the box along the coordinate axes
                // even when its edges are rotated.
                for (int i = 0; i < 3; i++)
                {
                    val[0] = Data[i];
                    val[1] = Data[i] + Data[i + 3];
                    val[2] = Data[i] + Data[i + 3] + Data[i + 6];
                    val[3] = Data[i] + Data[i + 3] + Data[i + 9];
                    val[4] = Data[i] + Data[i + 3] + Data[i + 6] + Data[i + 9];
                    val[5] = Data[i] + Data[i + 6];
                    val[6] = Data[i] + Data[i + 9];
                    val[7] = Data[i] + Data[i + 6] + Data[i + 9];
                    switch (i)
                    {
                        case 0: cod.X = val[ArrayUtil.MaxValueIndex(val)]; break;
                        case 1: cod.Y = val[ArrayUtil.MaxValueIndex(val)]; break;
                        case 2: cod.Z = val[ArrayUtil.MaxValueIndex(val)]; break;
                    }
                }
                return cod;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 交点を求めて，配列として返す
        /// </summary>
        /// <param name="p">XYZ1点片方通過点</param>
        /// <param name="v">Lineベクトル</param>
        /// <returns>交点リスト(なければ点が0)</returns>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> point = new List<Vector3d>();
                double[] Normal = new double[3];
                double[] dmin = new double[3];
                double[] dmax = new double[3];
                double dif = 1e20;
                double din = -1e20;
                // Vector3d is a struct, so this normalizes only the local copy. It makes every t
                // below a true distance along the line, and each returned point is p + v*t.
                v.Normalize();
                // For each edge, dmin and dmax are the signed distances from p to the face through
                // the origin and to the opposite face, measured along the unit edge direction.
                // Normal is the line direction's component along that edge.
                for (int i = 1; i < 4; i++)
                {
                    int l = 3 * i;
                    double s = MathUtil.Sqr(Data[l]) + MathUtil.Sqr(Data[l + 1]) + MathUtil.Sqr(Data[l + 2]);
                    double len = Math.Sqrt(s);
                    dmin[i - 1] = ((Data[0] - p.X) * Data[l] + (Data[1] - p.Y) * Data[l + 1] + (Data[2] - p.Z) * Data[l + 2]) / len;
                    dmax[i - 1] = ((Data[0] + Data[l] - p.X) * Data[l] + (Data[1] + Data[l + 1] - p.Y) * Data[l + 1] +
                        (Data[2] + Data[l + 2] - p.Z) * Data[l + 2]) / len;
                    Normal[i - 1] = (v.X * Data[l] + v.Y * Data[l + 1] + v.Z * Data[l + 2]) / len;
                }

                // Each slab gives an entry and an exit parameter, swapped when the line runs
                // against the edge. din keeps the latest entry and dif the earliest exit, starting
                // from -1e20 and 1e20.
                for (int i = 0; i < 3; i++)
                {
                    if (Normal[i] == 0)
                    {
                        // A line parallel to a slab gets no limits from it. Whether the line lies
                        // inside that slab is decided only by the PointIsInSide checks on the
                        // midpoints below.
                        continue;
                    }
                    else
                    {
                        //基準点から始点と終点までの距離を求めて，交点を求める．
                        double tmin = 0;
                        double tmax = 0;
                        if (Normal[i] > 0)
                        {
                            tmin = dmin[i] / Normal[i];
                            tmax = dmax[i] / Normal[i];
                        }
                        else
                        {
                            tmin = dmax[i] / Normal[i];
                            tmax = dmin[i] / Normal[i];
                        }
                        if (din <= tmin) din = tmin;
                        if (dif >= tmax) dif = tmax;
                    }
                }
                //交差点がある場合と，ない場合とで交点を求めていく．
                Vector3d mid;
                // When both parameters lie ahead of p, the point halfway between entry and exit
                // must be inside. Example: a unit box at the origin with p (-1,0.5,0.5) and v
                // (1,0,0) gives din 1 and dif 2 from the X slab alone; the midpoint (0.5,0.5,0.5)
                // is inside, so (0,0.5,0.5) and (1,0.5,0.5) are returned.
                if (din >= 0 && din < 1e20 && dif >= 0 && dif < 1e20)
                {
                    mid = new Vector3d(p.X + v.X * (din + dif) / 2, p.Y + v.Y * (din + dif) / 2, p.Z + v.Z * (din + dif) / 2);
                    if (PointIsInSide(mid))
                    {
                        point.Add(new Vector3d(p.X + v.X * din, p.Y + v.Y * din, p.Z + v.Z * din));
                        point.Add(new Vector3d(p.X + v.X * dif, p.Y + v.Y * dif, p.Z + v.Z * dif));
                    }
                }
                else
                {
                    if (din >= 0 && din < 1e20)
                    {
                        mid = new Vector3d(p.X + v.X * din / 2, p.Y + v.Y * din / 2, p.Z + v.Z * din / 2);
                        if (PointIsInSide(mid))
                        {
                            point.Add(mid);
                            point.Add(new Vector3d(p.X + v.X * din, p.Y + v.Y * din, p.Z + v.Z * din));
                        }
                    }
                    // With p inside the box din is negative and dif positive, so only the exit
                    // point is added, after the midpoint between p and it is confirmed inside.
                    if (dif >= 0 && dif < 1e20)
                    {
                        mid = new Vector3d(p.X + v.X * dif / 2, p.Y + v.Y * dif / 2, p.Z + v.Z * dif / 2);
                        if (PointIsInSide(mid))
                        {
                            point.Add(new Vector3d(p.X + v.X * dif, p.Y + v.Y * dif, p.Z + v.Z * dif));
                        }
                    }
                }
                // An empty list means no checked midpoint fell inside the box.
                return point;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 面焼きをする．
        /// </summary>
        public override void MakeSurface()
        {
            try
            {
                MaxLength = 0.0;
                // Corners 0..3 lie on the origin face spanned by edges 1 and 2, and 4..7 repeat
                // them shifted by edge 3. The face corner lists below depend on this numbering.
                Vector3d org = new Vector3d(Data[0], Data[1], Data[2]);
                Vector3d dv1 = new Vector3d(Data[3], Data[4], Data[5]);
                Vector3d dv2 = new Vector3d(Data[6], Data[7], Data[8]);
                Vector3d dv3 = new Vector3d(Data[9], Data[10], Data[11]);
                Vector3d[] node = new Vector3d[8];

                //8頂点を辺ベクトルの和から計算する．
                node[0] = org;
                node[1] = org + dv1;
                node[2] = org + dv1 + dv2;
                node[3] = org + dv2;
                node[4] = org + dv3;
                node[5] = org + dv1 + dv3;
                node[6] = org + dv1 + dv2 + dv3;
                node[7] = org + dv2 + dv3;
                // MaxLength is the largest distance of any corner from the coordinate origin, not
                // a size of the box.
                for (int i = 0; i < node.Length; i++)
                {
                    MaxLength = Math.Max(MaxLength, node[i].Length);
                }
                // Faces come in pairs per edge. The face shifted by that edge gets the edge's
                // normalized direction four times as its vertex normals, and the face through the
                // origin gets the same vector after Mult(-1), so each Normalize must come before
                // its Mult.
                Surf = new Surface[6];
                dv3.Normalize();
                Surf[0] = new Surface(dv3, dv3, dv3, dv3, node[4], node[5], node[6], node[7]);
                Surf[0].CheckNormal(dv3);
                dv3.Mult(-1);
                Surf[1] = new Surface(dv3, dv3, dv3, dv3, node[0], node[1], node[2], node[3]);
                Surf[1].CheckNormal(dv3);
                dv2.Normalize();
                Surf[2] = new Surface(dv2, dv2, dv2, dv2, node[3], node[2], node[6], node[7]);
                Surf[2].CheckNormal(dv2);
                dv2.Mult(-1);
                Surf[3] = new Surface(dv2, dv2, dv2, dv2, node[0], node[1], node[5], node[4]);
                Surf[3].CheckNormal(dv2);
                dv1.Normalize();
                Surf[4] = new Surface(dv1, dv1, dv1, dv1, node[1], node[2], node[6], node[5]);
                Surf[4].CheckNormal(dv1);
                dv1.Mult(-1);
                Surf[5] = new Surface(dv1, dv1, dv1, dv1, node[0], node[3], node[7], node[4]);
                Surf[5].CheckNormal(dv1);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 引数の必要なし．
        /// </summary>
        /// <param name="range">必要ない</param>
        public override void MakeSurface(double range)
        {
            try
            {
                // range is ignored, and the result is the same as MakeSurface().
                MakeSurface();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 図形の移動
        /// </summary>
        /// <param name="x">Ｘ移動量</param>
        /// <param name="y">Ｙ移動量</param>
        /// <param name="z">Ｚ移動量</param>
        public override void Offset(double x, double y, double z)
        {
            try
            {
                // Edge vectors are relative to the origin, so moving it translates the whole box.
                // Surf and MaxLength keep their old values until MakeSurface is called again.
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
