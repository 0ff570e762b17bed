/*
 * Models a torus or partial torus around an axis parallel to X, Y or Z, chosen by Data[7] as 1, 2
 * or 3. It has a centre point, ring radius r1, tube radius r2 and a span from th1 to th2 in
 * degrees, where equal angles mean the full ring. Each query rebuilds a local frame from Data: the
 * offset along the axis and an angle in the plane across it. PointIsInSide and Intersection filter
 * by that angle, and Intersection solves a quartic for the tube and adds hits on the two end caps
 * of a partial ring. MakeSurface tessellates the tube into Surf and records MaxLength, while
 * Offset only moves the centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using OpenTK;
using telroVex.Core;

namespace telroVex.Utility
{
    /// <summary>
    /// TOR 円環(トーラス)形状
    /// </summary>
    public class TOR : Geometry
    {
        /// <summary>
        /// TORのパラメータ数
        /// </summary>
        public const int COUNT = 8;

        /// <summary>
        /// 円環方向分割数
        /// </summary>
        public const int RINGS = 30;
        /// <summary>
        /// 円断面方向分割数
        /// </summary>
        public const int SIDES = 30;

        /// <summary>
        /// パラメータ数取得
        /// </summary>
        public int Count
        { get { return COUNT; } }

        /// <summary>
        /// 【コンストラクタ】全周の円環の場合はth1=th2を，部分円環の場合はth1≠th2とする．
        /// </summary>
        /// <param name="x0">円環中心位置X</param>
        /// <param name="y0">円環中心位置Y</param>
        /// <param name="z0">円環中心位置Z</param>
        /// <param name="r1">円環半径</param>
        /// <param name="r2">管半径</param>
        /// <param name="th1">円環開始角度</param>
        /// <param name="th2">円環終了角度</param>
        /// <param name="ax">円環中心軸(x,y,zのいずれか)(1/2/3)</param>
        /// <param name="n">円環番号</param>
        /// <exception cref="Exception">定義値が許容範囲外の場合</exception>
        public TOR(int n, double x0, double y0, double z0, double r1, double r2, double th1, double th2, double ax)
        {
            try
            {

                #region 負の値だった時の例外処理
                MaxLength = 0;
                // The switch only picks the message language; both branches apply the same limits:
                // angles within -360..360, both radii at least CGGlobals.EPS, axis 1, 2 or 3.
                BooleanSwitch bs = new System.Diagnostics.BooleanSwitch("En_Switch", "");
                if (bs.Enabled)
                {
                    if (th1 < -360 || 360 < th1) throw new Exception(string.Format("TOR] opening angle is a defined range" +
                                                            " (-360 from 360) is out. (No={0})", n));
                    if (th2 < -360 || 360 < th2) throw new Exception(string.Format("[TOR] exit angle is defined range" +
                                                            " (-360 from 360) is out. (No={0})", n));
                    if (r1 < CGGlobals.EPS) throw new Exception(string.Format("[TOR] torus RADIUS is defined in the {0} below" +
                                                       " the acceptable range. (No={1})", CGGlobals.EPS, n));
                    if (r2 < CGGlobals.EPS) throw new Exception(string.Format("[TOR] pipe RADIUS is defined in the {0} below" +
                                                       " the acceptable range. (No={1})", CGGlobals.EPS, n));
                    // Convert.ToInt32 rounds the stored double, so an axis of 1.2 passes as 1. The
                    // same rounding is repeated wherever Data[7] is read.
                    switch (Convert.ToInt32(ax))
                    {
                        case 1: break;
                        case 2: break;
                        case 3: break;
                        default: throw new Exception(string.Format("[TOR] central axis is defined in 1, 2, and 3. (No={0})", n));
                    }
                }
                else
                {
                    if (th1 < -360 || 360 < th1) throw new Exception(string.Format("[TOR]開始角度が-360～360の範囲外で定義されています。(No={0})", n));
                    if (th2 < -360 || 360 < th2) throw new Exception(string.Format("[TOR]終了角度が-360～360の範囲外で定義されています。(No={0})", n));
                    if (r1 < CGGlobals.EPS) throw new Exception(string.Format("[TOR]トーラス半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    if (r2 < CGGlobals.EPS) throw new Exception(string.Format("[TOR]管半径が許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
                    switch (Convert.ToInt32(ax))
                    {
                        case 1: break;
                        case 2: break;
                        case 3: break;
                        default: throw new Exception(string.Format("[TOR]中心軸が1,2,3以外で定義されています。(No={0})", n));
                    }
                }
                #endregion

                // Data layout is 0..2 centre, 3 ring radius, 4 tube radius, 5 start angle, 6 end
                // angle (both in degrees) and 7 axis code. Every method below reads it by these
                // indexes.
                Number = n;
                Data = new double[COUNT];
                Data[0] = x0;
                Data[1] = y0;
                Data[2] = z0;
                Data[3] = r1;
                Data[4] = r2;
                Data[5] = th1;
                Data[6] = th2;
                Data[7] = ax;

                // Surf stays null until MakeSurface is called.
                Surf = null;
                
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 指定した点が円環の内部に存在するかを判定
        /// </summary>
        /// <param name="p">判定したい任意座標</param>
        /// <returns>trueは内部、falseはそれ以外</returns>
        public override bool PointIsInSide(Vector3d p)
        {
            try
            {
                // Shifts p to be relative to the centre. Per axis it then splits it into r, the
                // Sqr sum across the axis; h, the offset along the axis; and a, the angle across
                // the axis. The pairs (y,z), (z,x) and (x,y) are cyclic, so the angle turns the
                // same way about each axis. On the axis itself a is left at 0.
                int axis = Convert.ToInt32(Data[7]);
                double x = p.X - Data[0];
                double y = p.Y - Data[1];
                double z = p.Z - Data[2];

                #region 各方向から見たときの，円環の中心から座標までの距離
                double r = 0, h = 0, a = 0;
                switch (axis)
                {
                    case 1:
                        r = MathUtil.Sqr(y) + MathUtil.Sqr(z);
                        h = x;
                        if (y != 0 || z != 0) a = Math.Atan2(z, y);
                        break;
                    case 2:
                        r = MathUtil.Sqr(z) + MathUtil.Sqr(x);
                        h = y;
                        if (z != 0 || x != 0) a = Math.Atan2(x, z);
                        break;
                    case 3:
                        r = MathUtil.Sqr(x) + MathUtil.Sqr(y);
                        h = z;
                        if (x != 0 || y != 0) a = Math.Atan2(y, x);
                        break;
                }
                #endregion
                
                #region 角度範囲の確認
                // Atan2 gives -180..180 degrees; here it and both limits are moved to 0..360 so
                // they can be compared, with 360 as 0. For example, -90 becomes 270.
                a = MathUtil.RadToDeg(a);
                double ini_ang = Data[5];
                double end_ang = Data[6];
                if (a < 0) a = a + 360;
                ini_ang = (ini_ang + 360) % 360;
                end_ang = (end_ang + 360) % 360;

                // flg marks whether a lies in the angular span, with inclusive bounds. When end is
                // above start the span is a plain interval. Otherwise it wraps past 0: start 300
                // with end 60 accepts a = 10 and a = 330 but rejects 180.
                int flg = 0;
                //開始と終了の角度が等しい場合
                if (ini_ang == end_ang)
                {
                    flg = 1;
                }
                else
                {
                    //終了角度が開始角度より大きい場合 
                    if (end_ang > ini_ang)
                    {
                        if (a >= ini_ang && a <= end_ang) flg = 1;
                    }
                    //終了角度が開始角度より大きくない場合
                    else
                    {
                        if (a >= ini_ang || a <= end_ang) flg = 1;
                    }
                }
                #endregion

                #region 本来の有無確認
                // rh1 is the radial distance from the ring circle, and poff is the distance from
                // the tube's centre circle. Example: axis 3, r1 10, r2 2 and relative p (11,0,1)
                // give r 121, rh1 1, h 1 and poff about 1.41, which is inside the tube; angle 0
                // must still be in the span.
                double rh1 = Math.Sqrt(r) - Data[3];
                double poff = Math.Sqrt(MathUtil.Sqr(rh1) + MathUtil.Sqr(h));
                if (poff > Data[4] || flg == 0) return false;
                return true;
                #endregion
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 図形の名称を返す
        /// </summary>
        /// <returns>円環のラベル</returns>
        public override string Name()
        {
            try
            {
                return string.Format("TOR");
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 円環の最小値を求める
        /// </summary>
        /// <returns>円環の最小値</returns>
        public override Vector3d MinCoord()
        {
            try
            {
                // This is the bound of the full ring whatever the span. Across the axis it reaches
                // r1 + r2 either side of the centre, and along the axis only r2. Example: centre
                // 0, r1 10, r2 2 and axis 3 give (-12,-12,-2).
                int axis = Convert.ToInt32(Data[7]);
                double px = Data[0] - Data[3] - Data[4];
                double py = Data[1] - Data[3] - Data[4];
                double pz = Data[2] - Data[3] - Data[4];

                switch (axis)
                {
                    //X軸の場合
                    case 1: px = Data[0] - Data[4]; break;
                    //Y軸の場合
                    case 2: py = Data[1] - Data[4]; break;
                    //Z軸の場合
                    case 3: pz = Data[2] - Data[4]; break;
                }
                return new Vector3d(px, py, pz);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 円環の最大値を求める
        /// </summary>
        /// <returns>円環の最大値</returns>
        public override Vector3d MaxCoord()
        {
            try
            {
                // This mirrors MinCoord with additions, so the same example gives (12,12,2).
                int axis = Convert.ToInt32(Data[7]);
                double px = Data[0] + Data[3] + Data[4];
                double py = Data[1] + Data[3] + Data[4];
                double pz = Data[2] + Data[3] + Data[4];

                switch (axis)
                {
                    //X軸の場合
                    case 1: px = Data[0] + Data[4]; break;
                    //Y軸の場合
                    case 2: py = Data[1] + Data[4]; break;
                    //Z軸の場合
                    case 3: pz = Data[2] + Data[4]; break;
                }
                return new Vector3d(px, py, pz);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// [交点を求める] 直線と円環(および部分円環の端面)との交点を求める．
        /// </summary>
        /// <param name="p">Line通過点座標</param>
        /// <param name="v">Lineベクトル</param>
        /// <returns>交点リスト(なければ点が0)</returns>
        public override List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> point = new List<Vector3d>();
                // The quartic below has its leading coefficient fixed at 1, which needs a unit
                // direction. Every root is then a distance along the line. Vector3d is a struct,
                // so the caller's vector is unchanged.
                v.Normalize();
                int axis = Convert.ToInt32(Data[7]);
                double x = p.X - Data[0];
                double y = p.Y - Data[1];
                double z = p.Z - Data[2];
                double vh = 0, v1 = 0;
                // vh is the direction's component along the torus axis, and v1 the relative
                // position's component along it.
                switch (axis)
                {
                    case 1:
                        vh = v.X;
                        v1 = x;
                        break;
                    case 2:
                        vh = v.Y;
                        v1 = y;
                        break;
                    case 3:
                        vh = v.Z;
                        v1 = z;
                        break;
                }

                // N is the dot product of direction and relative position, and M is the relative
                // position's Sqr sum minus the squares of both radii. Substituting q = p + t*v
                // into (|q|^2 - r1^2 - r2^2)^2 = 4*r1^2*(r2^2 - h^2), with h the axial part of q,
                // and expanding gives b[0..4] as the quartic's coefficients in t.
                double N = v.X * x + v.Y * y + v.Z * z;
                double M = MathUtil.Sqr(x) + MathUtil.Sqr(y) + MathUtil.Sqr(z) - MathUtil.Sqr(Data[4]) - MathUtil.Sqr(Data[3]);
                double[] b = new double[5];
                b[0] = 1;
                b[1] = 4 * N;
                b[2] = 4 * MathUtil.Sqr(N) + 2 * M + 4 * MathUtil.Sqr(Data[3]) * MathUtil.Sqr(vh);
                b[3] = 4 * N * M + 8 * MathUtil.Sqr(Data[3]) * vh * v1;
                b[4] = MathUtil.Sqr(M) + 4 * MathUtil.Sqr(Data[3]) * (MathUtil.Sqr(v1) - MathUtil.Sqr(Data[4]));
                // Each root in t is used as a distance along the line, and only roots with t >= 0
                // are kept below.
                double[] t = MathUtil.BiQuadratic(b[0], b[1], b[2], b[3], b[4]);

                // Brings both angles into -180..180 and then into radians to match Math.Atan2.
                // Example: 300 becomes -60. Start 0 with end 360 makes both 0, so that span counts
                // as a full ring, as in PointIsInSide.
                double s_ang = Data[5];
                double e_ang = Data[6];
                if (s_ang > 180) s_ang -= 360;
                if (e_ang > 180) e_ang -= 360;
                if (s_ang < -180) s_ang += 360;
                if (e_ang < -180) e_ang += 360;
                s_ang = MathUtil.DegToRad(s_ang);
                e_ang = MathUtil.DegToRad(e_ang);

                // A root is kept when its angle passes the same inclusive span test as
                // PointIsInSide, with the wrapped case using the "or" form. Tube points are
                // appended in root order.
                for (int i = 0; i < t.Length; i++)
                {
                    x = p.X + t[i] * v.X - Data[0];
                    y = p.Y + t[i] * v.Y - Data[1];
                    z = p.Z + t[i] * v.Z - Data[2];
                    if (t[i] >= 0)
                    {
                        double ang = 0;
                        if (axis == 1 && (z != 0 || y != 0)) ang = Math.Atan2(z, y);
                        if (axis == 2 && (x != 0 || z != 0)) ang = Math.Atan2(x, z);
                        if (axis == 3 && (y != 0 || x != 0)) ang = Math.Atan2(y, x);
                        if (e_ang == s_ang) point.Add(new Vector3d(p.X + v.X * t[i], p.Y + v.Y * t[i], p.Z + v.Z * t[i]));
                        if (e_ang > s_ang && ang >= s_ang && ang <= e_ang) point.Add(new Vector3d(p.X + v.X * t[i], p.Y + v.Y * t[i], p.Z + v.Z * t[i]));
                        if (e_ang < s_ang && (ang >= s_ang || ang <= e_ang)) point.Add(new Vector3d(p.X + v.X * t[i], p.Y + v.Y * t[i], p.Z + v.Z * t[i]));
                    }
                }
                //始端・終端の断面との交差判定
                if (e_ang != s_ang)
                {
                    double xx = 0;
                    double yy = 0;
                    double zz = 0;
                    // Reorders relative position and direction into a frame where x runs along the
                    // axis and the angle is Atan2(z, y) for every axis, so the cap test is written
                    // only once.
                    switch (axis)
                    {
                        case 1:
                            x = p.X - Data[0];
                            y = p.Y - Data[1];
                            z = p.Z - Data[2];
                            xx = v.X;
                            yy = v.Y;
                            zz = v.Z;
                            break;
                        case 2:
                            x = p.Y - Data[1];
                            y = p.Z - Data[2];
                            z = p.X - Data[0];
                            xx = v.Y;
                            yy = v.Z;
                            zz = v.X;
                            break;
                        case 3:
                            x = p.Z - Data[2];
                            y = p.X - Data[0];
                            z = p.Y - Data[1];
                            xx = v.Z;
                            yy = v.X;
                            zz = v.Y;
                            break;
                    }

                    // The start cap lies in the plane through the axis at s_ang, with normal
                    // (-sin, cos) in the (y,z) plane. innp is p's signed distance from that plane,
                    // and inn is the direction's rate along the normal. A hit counts when it lies
                    // within r2 of the tube's centre point (r1*cos, r1*sin) on that plane, and chk
                    // is the squared distance to that point.
                    double innp = (y - Data[3] * Math.Cos(s_ang)) * -Math.Sin(s_ang) + (z - Data[3] * Math.Sin(s_ang)) * Math.Cos(s_ang);
                    double inn = yy * -Math.Sin(s_ang) + zz * Math.Cos(s_ang);
                    // Opposite signs mean the plane is crossed ahead of p at tt = -innp/inn. A
                    // parallel line (inn 0) or a start on the plane (innp 0) fails this test, so
                    // there is no division by zero.
                    if (innp > 0 && inn < 0 || innp < 0 && inn > 0)
                    {
                        double tt = -innp / inn;
                        double chk = MathUtil.Sqr(y + yy * tt - Data[3] * Math.Cos(s_ang)) + MathUtil.Sqr(z + zz * tt - Data[3] * Math.Sin(s_ang)) + MathUtil.Sqr(x + xx * tt);
                        if (chk - MathUtil.Sqr(Data[4]) <= 0) point.Add(new Vector3d(p.X + v.X * tt, p.Y + v.Y * tt, p.Z + v.Z * tt));
                    }
                    // The end cap is tested the same way at e_ang. Cap points follow all tube
                    // points in the list, so the list is not sorted by distance.
                    innp = (y - Data[3] * Math.Cos(e_ang)) * -Math.Sin(e_ang) + (z - Data[3] * Math.Sin(e_ang)) * Math.Cos(e_ang);
                    inn = yy * -Math.Sin(e_ang) + zz * Math.Cos(e_ang);
                    if (innp > 0 && inn < 0 || innp < 0 && inn > 0)
                    {
                        double tt = -innp / inn;
                        double chk = MathUtil.Sqr(y + yy * tt - Data[3] * Math.Cos(e_ang)) + MathUtil.Sqr(z + zz * tt - Data[3] * Math.Sin(e_ang)) + MathUtil.Sqr(x + xx * tt);
                        if (chk - MathUtil.Sqr(Data[4]) <= 0) point.Add(new Vector3d(p.X + v.X * tt, p.Y + v.Y * tt, p.Z + v.Z * tt));
                    }
                }
                return point;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 円環を焼いて，幾何要素の表面を求める
        /// </summary>
        public override void MakeSurface()
        {
            try
            {
                MaxLength = 0.0;
                int axis = Convert.ToInt32(Data[7]);
                // ang is the step around the tube cross-section, 2π/30 or 12 degrees.
                double ang = ((Math.PI * 2.0) / SIDES);
                double range = (Data[6] - Data[5]) % 360;
                // A zero or negative span wraps by 360. So equal angles, or angles 360 apart, give
                // a full 360 ring, and start 300 with end 60 gives 120.
                if (range <= 0) range += 360;
                // The grids are one larger than the step counts. Column SIDES closes the tube back
                // to angle 0, and row RINGS is the end angle, which for a full ring repeats the
                // start row. node holds unit normals and new_node holds positions.
                Vector3d[,] node = new Vector3d[RINGS + 1, SIDES + 1];
                Vector3d[,] new_node = new Vector3d[RINGS + 1, SIDES + 1];
                // Mm turns the local frame, whose axis is z, onto X for axis 1 or onto Y for axis
                // 2, and axis 3 keeps the identity. Mf adds the shift to the centre and is applied
                // only to positions; normals get Mm alone.
                Matrix4d Mm = Matrix4d.Identity;
                //{np,ang}→{nx,ny,z}変換
                switch (axis)
                {
                    case 1:
                        Mm = Mm * Matrix4d.RotateY(Math.PI / 2.0) * Matrix4d.RotateX(Math.PI / 2.0);
                        break;
                    case 2:
                        Mm = Mm * Matrix4d.RotateX(-1.0 * Math.PI / 2.0) * Matrix4d.RotateY(-1.0 * Math.PI / 2.0);
                        break;

                }

                //{x,y,z}から{X,Y,Z}変換
                Matrix4d Mf = Mm * Matrix4d.CreateTranslation(Data[0], Data[1], Data[2]);

                // start is the angular step per ring in radians, beginning at Data[5]. A 120
                // degree span gives 4 degrees.
                double start = MathUtil.DegToRad(range) / RINGS;
                double th = MathUtil.DegToRad(Data[5]);

                for (int i = 0; i <= RINGS; i++)
                {
                    double cth = Math.Cos(th + start * i);
                    double sth = Math.Sin(th + start * i);
                    double ecct = cth * Data[3];
                    double esth = sth * Data[3];
                    for (int j = 0; j <= SIDES; j++)
                    {
                        double cphj = Math.Cos(j * ang);
                        double sphj = Math.Sin(j * ang);
                        // node is the tube's unit normal at ring angle th and tube angle j*ang.
                        // The position is r2 times that normal plus the ring-circle point at
                        // radius r1 in the local xy plane.
                        node[i, j] = new Vector3d(cphj * cth, cphj * sth, sphj);
                        new_node[i, j] = new Vector3d((node[i, j].X * Data[4]) + ecct, (node[i, j].Y * Data[4]) + esth, node[i, j].Z * Data[4]);
                        new_node[i, j] = GraphUtil.MxM(new_node[i, j], Mf);
                        node[i, j] = GraphUtil.MxM(node[i, j], Mm);
                    }
                }
                // A full ring has only the 30 by 30 tube quads, and a partial ring adds 30 cap
                // faces at each end. The array is sized with RINGS * 2 while each cap loop fills
                // SIDES faces, which relies on RINGS equal to SIDES.
                if (range == 360)
                {
                    Surf = new Surface[RINGS * SIDES];
                }
                else
                {
                    Surf = new Surface[RINGS * SIDES + RINGS * 2];
                }
                int count = 0;
                // Quads are stored with j as the outer loop. Each quad lists its four corner
                // normals and then its four positions in the same corner order. MaxLength tracks
                // the largest distance of any vertex from the coordinate origin.
                for (int j = 0; j < SIDES; j++)
                {
                    for (int i = 0; i < RINGS; i++)
                    {
                        Surf[count] = new Surface(node[i, j], node[i + 1, j], node[i + 1, j + 1], node[i, j + 1],
                                                    new_node[i, j], new_node[i + 1, j], new_node[i + 1, j + 1], new_node[i, j + 1]);
                        MaxLength = Math.Max(MaxLength, new_node[i, j].Length);
                        MaxLength = Math.Max(MaxLength, new_node[i + 1, j].Length);
                        MaxLength = Math.Max(MaxLength, new_node[i + 1, j + 1].Length);
                        MaxLength = Math.Max(MaxLength, new_node[i, j + 1].Length);
                        count++;
                    }
                }

                // The start cap fans out from new_mid, the ring-circle point at the start angle,
                // to each pair of neighbouring rim points in row 0. Its normal is the radial
                // direction at that angle turned a quarter turn about local z, then rotated by Mm
                // like the tube normals.
                if (range != 360)
                {
                    double cthm = Math.Cos(MathUtil.DegToRad(Data[5]));
                    double sthm = Math.Sin(MathUtil.DegToRad(Data[5]));
                    Vector3d mid = GraphUtil.MxM(new Vector3d(cthm, sthm, 0), Matrix4d.RotateZ(-Math.PI / 2));
                    ///{np,ang}→{nx,ny,z}変換
                    mid = GraphUtil.MxM(mid, Mm);
                    ///{x,y,z}から{X,Y,Z}変換
                    Vector3d new_mid = GraphUtil.MxM(new Vector3d(cthm * Data[3], sthm * Data[3], 0), Mf);
                    for (int j = 0; j < SIDES; j++)
                    {
                        Surf[count] = new Surface(mid, mid, mid, new_mid, new_node[0, j], new_node[0, j + 1]);
                        MaxLength = Math.Max(MaxLength, new_mid.Length);
                        MaxLength = Math.Max(MaxLength, new_node[0, j].Length);
                        MaxLength = Math.Max(MaxLength, new_node[0, j + 1].Length);
                        count++;
                    }
                    // The end cap uses the opposite quarter turn, row RINGS, and the rim pairs in
                    // reversed order.
                    cthm = Math.Cos(MathUtil.DegToRad(Data[6]));
                    sthm = Math.Sin(MathUtil.DegToRad(Data[6]));
                    Vector3d mid2 = GraphUtil.MxM(new Vector3d(cthm, sthm, 0), Matrix4d.RotateZ(Math.PI / 2));
                    ///{np,ang}→{nx,ny,z}変換
                    mid2 = GraphUtil.MxM(mid2, Mm);
                    ///{x,y,z}から{X,Y,Z}変換
                    Vector3d new_mid2 = GraphUtil.MxM(new Vector3d(cthm * Data[3], sthm * Data[3], 0), Mf);
                    for (int j = 0; j < SIDES; j++)
                    {
                        Surf[count] = new Surface(mid2, mid2, mid2, new_mid2, new_node[RINGS, j + 1], new_node[RINGS, j]);
                        MaxLength = Math.Max(MaxLength, new_mid2.Length);
                        MaxLength = Math.Max(MaxLength, new_node[RINGS, j + 1].Length);
                        MaxLength = Math.Max(MaxLength, new_node[RINGS, j].Length);
                        count++;
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 円環を焼いて，幾何要素の表面を求める(引数以外かわらず)
        /// </summary>
        /// <param name="range">必要ない</param>
        public override void MakeSurface(double range)
        {
            try
            {
                // range is ignored, because RINGS and SIDES fix the tessellation.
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
                // Only the centre moves. Surf and MaxLength keep their old values until
                // MakeSurface is called again.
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
