/*
 * Describes a convex solid by up to eight vertices and six face codes, and answers point-inside,
 * ray-hit, bounding-box and surface-mesh queries about it. The constructor stores the 30 numbers
 * in Data and calls MakeTable. MakeTable turns each face code into an outward plane ax+by+cz=d and
 * keeps these in ATable, together with the smallest vertex gap and the face count. PointIsInSide
 * and Intersection read only that table. MakeSurface reads Data directly to build Surf and
 * MaxLength, and Offset moves the vertices and then rebuilds the table. Each face code packs up to
 * four 1-based vertex numbers as decimal digits, with 0 meaning no vertex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenTK;

namespace telroVex.Utility
{
    using telroVex.Core;

    /// <summary>
    /// 任意形状グラフクラス
    /// Parameterは、以下の8*3+6=30
    /// X1,Y1,Z1...X8,Y8,Z8
    /// S1,S2,S3,S4,S5,S6
    /// </summary>
    public class ARB : Geometry
    {
        /// <summary>任意形状の数値定義数（仮想定数）</summary>
        public const int COUNT = 30;

        /// <summary>
        /// Plane table: entries 4*i..4*i+3 hold the unit normal and the plane offset of face i,
        /// entry 24 the smallest nonzero distance between used vertices, and entry 25 the number of
        /// faces, 26 entries in all.
        /// </summary>
        double[] ATable;
        /// <summary>
        /// ARB形状のコンストラクタ
        /// </summary>
        /// <param name="x1">X1の値</param>
        /// <param name="y1">Y1の値</param>
        /// <param name="z1">Z1の値</param>
        /// <param name="x2">X2の値</param>
        /// <param name="y2">Y2の値</param>
        /// <param name="z2">Z2の値</param>
        /// <param name="x3">X3の値</param>
        /// <param name="y3">Y3の値</param>
        /// <param name="z3">Z3の値</param>
        /// <param name="x4">X4の値</param>
        /// <param name="y4">Y4の値</param>
        /// <param name="z4">Z4の値</param>
        /// <param name="x5">X5の値</param>
        /// <param name="y5">Y5の値</param>
        /// <param name="z5">Z5の値</param>
        /// <param name="x6">X6の値</param>
        /// <param name="y6">Y6の値</param>
        /// <param name="z6">Z6の値</param>
        /// <param name="x7">X7の値</param>
        /// <param name="y7">Y7の値</param>
        /// <param name="z7">Z7の値</param>
        /// <param name="x8">X8の値</param>
        /// <param name="y8">Y8の値</param>
        /// <param name="z8">Z8の値</param>
        /// <param name="s1">S1の値</param>
        /// <param name="s2">S2の値</param>
        /// <param name="s3">S3の値</param>
        /// <param name="s4">S4の値</param>
        /// <param name="s5">S5の値</param>
        /// <param name="s6">S6の値</param>
        public ARB(int n, double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3, double x4, double y4, double z4, double x5, double y5, double z5, double x6, double y6, double z6, double x7, double y7, double z7, double x8, double y8, double z8, int s1, int s2, int s3, int s4, int s5, int s6)
        {
            try
            {
                // MaxLength stays 0 until MakeSurface measures the vertices.
                MaxLength = 0.0;           //terminalプロット用閾値
                Number = n;

                // Data layout: vertex k (0-based) is at Data[3k..3k+2] and face code f at
                // Data[24+f]; the integer face codes are kept as doubles so digit arithmetic can
                // run on them.
                Data = new double[COUNT];
                Data[0] = x1; Data[1] = y1; Data[2] = z1; Data[3] = x2; Data[4] = y2; Data[5] = z2;
                Data[6] = x3; Data[7] = y3; Data[8] = z3; Data[9] = x4; Data[10] = y4; Data[11] = z4;
                Data[12] = x5; Data[13] = y5; Data[14] = z5; Data[15] = x6; Data[16] = y6; Data[17] = z6;
                Data[18] = x7; Data[19] = y7; Data[20] = z7; Data[21] = x8; Data[22] = y8; Data[23] = z8;
                Data[24] = s1; Data[25] = s2; Data[26] = s3; Data[27] = s4; Data[28] = s5; Data[29] = s6;
                // MakeTable reads Data, so Data must be filled first; Offset rebuilds the table
                // after it moves the vertices.
                ATable = new double[26];
                MakeTable();
                // Surf stays null until MakeSurface is called.
                Surf = null;
            }
            catch { throw; }
        }

        /// <summary>任意形状の数値定義数</summary>
        public int Count { get { return COUNT; } }

        /// <summary>
        /// ある１点が、形状の内部にあるか判定します
        /// </summary>
        /// <param name="p">検査点</param>
        public override bool PointIsInSide(Vector3d p)
        {
            try
            {
                // Only the first ATable[25] planes are tested. A point is outside as soon as it
                // lies strictly on the positive side of one plane, so points on a face count as
                // inside. Example with a unit cube whose top row is (0,0,1,1): p=(0.5,0.5,1.2)
                // gives 1.2-1=0.2>0 and returns false.
                int m = Convert.ToInt32(ATable[25]);
                for (int i = 1; i <= m; i++)
                {
                    int j = (i - 1) * 4;
                    double x = ATable[j] * p.X + ATable[j + 1] * p.Y + ATable[j + 2] * p.Z - ATable[j + 3];
                    if (x > 0) { return false; }
                }
                return true;
            }
            catch { throw; }
        }

        /// <summary>名前を返す</summary>
        public override string Name()
        {
            return "ARB";
        }

        /// <summary>形状の最小座標（値はミクロンで返ります）</summary>
        public override Vector3d MinCoord()
        {
            try
            {
                Vector3d p = new Vector3d();
                double[] t = new double[8];
                // Each pass gathers the same axis of all eight vertices (stride 3), including
                // vertices no face code uses, and the value at the index MinValueIndex returns
                // becomes that axis of the result.
                for (int i = 0; i < 3; i++)
                {
                    t[0] = Data[i]; t[1] = Data[i + 3]; t[2] = Data[i + 6]; t[3] = Data[i + 9];
                    t[4] = Data[i + 12]; t[5] = Data[i + 15]; t[6] = Data[i + 18]; t[7] = Data[i + 21];
                    switch (i)
                    {
                        case 0: p.X = t[t.MinValueIndex()]; break;
                        case 1: p.Y = t[t.MinValueIndex()]; break;
                        default: p.Z = t[t.MinValueIndex()]; break;
                    }
                }
                return p;
            }
            catch { throw; }
        }

        /// <summary>形状の最大座標（値はミクロンで返ります）</summary>
        public override Vector3d MaxCoord()
        {
            try
            {
                Vector3d p = new Vector3d();
                double[] t = new double[8];
                // Same gathering as MinCoord, with MaxValueIndex choosing the value for each axis.
                for (int i = 0; i < 3; i++)
                {
                    t[0] = Data[i]; t[1] = Data[i + 3]; t[2] = Data[i + 6]; t[3] = Data[i + 9];
                    t[4] = Data[i + 12]; t[5] = Data[i + 15]; t[6] = Data[i + 18]; t[7] = Data[i + 21];
                    switch (i)
                    {
                        case 0: p.X = t[t.MaxValueIndex()]; break;
                        case 1: p.Y = t[t.MaxValueIndex()]; break;
                        default: p.Z = t[t.MaxValueIndex()]; break;
                    }
                }
                return p;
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
                v.Normalize();                             //方向ベクトルを正規化
                double d = ATable[24] * 1E-6;              //判定距離（頂点最小距離×0.000001倍）

                int N = Convert.ToInt32(ATable[25]);       //ARBの存在面数をセット
                // l1 keeps the nearest accepted hit distance and l2 the farthest; the ±1E+20
                // starting values mark that no hit has been stored yet.
                double l1 = 1E+20;                         //射影面交点距離
                double l2 = -1E+20;                        //射影面－裏面交点距離
                for (int i = 1; i <= N; i++)
                {
                    int j = (i - 1) * 4;
                    double np = ((ATable[j] * p.X) + (ATable[j + 1] * p.Y) + (ATable[j + 2] * p.Z)) - ATable[j + 3];            //判定点の面法線方向成分（面法線ベクトルとの内積－面までの距離：負の値は面の内側）
                    double nv = (ATable[j] * v.X) + (ATable[j + 1] * v.Y) + (ATable[j + 2] * v.Z);                             //面とベクトルは法線方向のベクトル成分（面法線ベクトルとの内積：負の値は面に対して正対しているベクトル）
                    // A ray almost parallel to a face plane is skipped, which also avoids dividing
                    // by a near-zero nv below.
                    if (Math.Abs(nv) <= 1E-6) continue;                                       //|nv|が1E-6以下なら面との交差なし No.continue

                    //面との交点を算出
                    double k1 = ((-1) * np) / nv;                                             //判定点から面との交点までの距離（<0の時、撤去面に対して外向き）
                    // k1 solves n·(p + k1·v) = D; because v is unit length, k1 is also the
                    // distance from p, and hits behind the start point are dropped.
                    if (k1 < 0) continue;                                                     //距離<0  No.continue
                    Vector3d pp = new Vector3d(p.X + k1 * v.X, p.Y + k1 * v.Y, p.Z + k1 * v.Z);         //交点座標算出

                    //面交点の内部／外部判定
                    bool flg = true;                                    //内外判定フラグ,true:判定面の交点は内部、false:判定面の交点は外部
                    // A hit on a plane counts as a hit on the solid only when no other face plane
                    // has it strictly on its positive side, with no tolerance.
                    for (int k = 1; k <= N; k++)
                    {
                        int l = (k - 1) * 4;
                        if (l == j) continue;                           //同一面は交点がゼロになるのでスキップするようにし、再計算。
                        np = ((ATable[l] * pp.X) + (ATable[l + 1] * pp.Y) + (ATable[l + 2] * pp.Z)) - ATable[l + 3];
                        if (np > 0) flg = false;                        //１面でも整合しなければfalse
                    }
                    if (flg)
                    {
                        // Example with a ray from outside through a box: if the exit face at k1=5
                        // is seen first, l1=5; the entry face at k1=3 then moves 5 into l2 and
                        // sets l1=3. If two faces share the same k1, as at an edge, the second one
                        // fails k1 < l1 and sets l2 to the same value, so both returned points
                        // coincide.
                        if (k1 < l1)
                        {
                            if (l2 < l1 && l1 < 1E20) { l2 = l1; }	//第2面交点より手前に第1面があった時、遠い方を第2面交点とする。これは、射影面の展開が速くなるようにしていることから。
                            l1 = k1;
                        }
                        else
                        {
                            if (l2 < k1) { l2 = k1; }
                        }
                    }
                }

                // The nearest hit is added first and the farthest second. A ray that starts inside
                // gets only its exit point, and a ray that misses gets an empty list.
                if (l1 >= 0 && l1 < 1E+20) vd.Add(new Vector3d(p.X + v.X * l1, p.Y + v.Y * l1, p.Z + v.Z * l1));
                if (l2 >= 0 && l2 < 1E+20) vd.Add(new Vector3d(p.X + v.X * l2, p.Y + v.Y * l2, p.Z + v.Z * l2));

                return vd;
            }
            catch { throw; }
        }

        /// <summary>表面要素作成</summary>
        /// <remarks>
        /// 表面要素＝三角形もしくは矩形の領域を作る
        /// </remarks>
        public override void MakeSurface()
        {
            try
            {
                // MaxLength is reset so it ends as the largest distance from the origin of any
                // vertex placed in Surf.
                MaxLength = 0.0;
                List<List<int>> lis = new List<List<int>>();    //形状書き時の定義
                int i;
                // Digits are read from the thousands place down to the ones place and 0 digits are
                // dropped, so a code of 1234 gives indices 0,1,2,3. Unlike MakeTable, an empty
                // face does not stop the loop, and faces with fewer than three vertices are left
                // out rather than rejected.
                for (i = 0; i < 6; i++)
                {
                    List<int> po = new List<int>();
                    int ii = (int)Math.Floor(Data[i + 24] / 1000) % 10; if (ii > 0)po.Add(ii - 1);  //１０００位
                    ii = (int)Math.Floor(Data[i + 24] / 100) % 10;      if (ii > 0)po.Add(ii - 1);  // １００位
                    ii = (int)Math.Floor(Data[i + 24] / 10) % 10;       if (ii > 0)po.Add(ii - 1);  //  １０位
                    ii = (int)Math.Floor(Data[i + 24] / 1) % 10;        if (ii > 0)po.Add(ii - 1);  //   １位
                    if (po.Count > 2) { lis.Add(po); }                 //頂点を三つ以上含む
                }
                
                Vector3d[] v = new Vector3d[8];
                for (i = 0; i < v.Length; i++)        //８組の頂点を作る
                { v[i] = new Vector3d(Data[3 * i], Data[3 * i + 1], Data[3 * i + 2]); }
                // Surf holds one element per kept face, so its index i is not the face number when
                // some codes were dropped.
                Surf = new Surface[lis.Count];
                i = 0;
                foreach (List<int> li in lis)     //六面分の頂点指定
                {
                    int[] ii = li.ToArray();
                    // The angles are measured at vertex ii[0] towards the other three. The two
                    // vertices next to ii[0] along the outline span the largest angle and the
                    // remaining one is opposite, so the swaps put the opposite vertex at position
                    // 2. Example with 0:(0,0),1:(1,0),2:(0,1),3:(1,1): a[0]=90°, a[1]=a[2]=45°,
                    // j=0, and the swap gives 0,1,3,2, which walks the outline.
                    if (ii.Length == 4)         //４頂点を含む面のとき折れないように整理
                    {
                        Vector3d p1 = v[ii[1]] - v[ii[0]]; p1.Normalize();
                        Vector3d p2 = v[ii[2]] - v[ii[0]]; p2.Normalize();
                        Vector3d p3 = v[ii[3]] - v[ii[0]]; p3.Normalize();
                        double[] a = new double[3]; 
                        a[0] = Math.Acos(p1.X * p2.X + p1.Y * p2.Y + p1.Z * p2.Z);       //p1とp2のなす角
                        a[1] = Math.Acos(p1.X * p3.X + p1.Y * p3.Y + p1.Z * p3.Z);       //p1とp3のなす角
                        a[2] = Math.Acos(p2.X * p3.X + p2.Y * p3.Y + p2.Z * p3.Z);       //p2とp3のなす角
                        int j = a.MaxValueIndex();
                        if (j == 0) { MathUtil.Swap(ref ii[2], ref ii[3]); }
                        if (j == 2) { MathUtil.Swap(ref ii[1], ref ii[2]); }
                    }

                    // j2 is the first of all eight vertices that this face does not use; it is
                    // searched over all eight, while the orientation check in MakeTable only looks
                    // below the highest vertex number in use.
                    int j2 = -1;
                    for (int j = 0; j < v.Length; j++)
                    {
                        if (ii.Length == 4 && ii[0] != j && ii[1] != j && ii[2] != j && ii[3] != j) { j2 = j; break; }	    //四頂点の面
                        if (ii.Length == 3 && ii[0] != j && ii[1] != j && ii[2] != j) { j2 = j; break; }	                //三頂点の面
                    }
                    // En_Switch only chooses between the English and the Japanese message text.
                    BooleanSwitch bsw = new BooleanSwitch("En_Switch", "");
                    if (bsw.Enabled == true) { if (j2 < 0) throw new Exception("[ARB] vertex data error."); }
                    else { if (j2 < 0) throw new Exception("[ARB]頂点データに誤りがあります。"); }
                    // v3 runs from that off-face vertex to a face vertex; when InsideMulti of the
                    // normal and v3 is negative, the normal is rebuilt from the same three
                    // vertices in reverse order.
                    Vector3d v3 = v[ii[1]] - v[j2];                         //壁面に垂直なベクトルと面を通る点から
                    Vector3d vn = Surface.GetNormal(v[ii[0]], v[ii[1]], v[ii[2]]);
                    if (GraphUtil.InsideMulti(vn, v3) < 0)
                    {
                        vn = Surface.GetNormal(v[ii[2]], v[ii[1]], v[ii[0]]);
                    }                              //外側を向くように法線ベクトルを定義
                    // The same normal vector is passed for every corner of the triangle or quad.
                    if (ii.Length == 3)
                    {
                        Surf[i] = new Surface(vn, vn, vn, v[ii[0]], v[ii[1]], v[ii[2]]);
                        MaxLength = Math.Max(MaxLength, v[ii[0]].Length);
                        MaxLength = Math.Max(MaxLength, v[ii[1]].Length);
                        MaxLength = Math.Max(MaxLength, v[ii[2]].Length);
                    }
                    else
                    {
                        Surf[i] = new Surface(vn, vn, vn, vn, v[ii[0]], v[ii[1]], v[ii[2]], v[ii[3]]);
                        MaxLength = Math.Max(MaxLength, v[ii[0]].Length);
                        MaxLength = Math.Max(MaxLength, v[ii[1]].Length);
                        MaxLength = Math.Max(MaxLength, v[ii[2]].Length);
                        MaxLength = Math.Max(MaxLength, v[ii[3]].Length);
                    }
                    Surf[i].CheckNormal(vn);
                    i++;
                }
            }
            catch { throw; }
        }
        /// <summary>表面要素作成 ⇒ rangeは使っていない</summary>
        public override void MakeSurface(double range)
        {
            try { MakeSurface(); }
            catch { throw; }
        }

        /// <summary>オフセット値を加算する</summary>
        /// <param name="x">x軸方向に加算するミクロン値</param>
        /// <param name="y">y軸方向に加算するミクロン値</param>
        /// <param name="z">z軸方向に加算するミクロン値</param>
        public override void Offset(double x, double y, double z)
        {
            // Only the vertex coordinates move; the face codes in Data[24..29] stay. MakeTable
            // then recomputes the plane offsets, and Surf is not rebuilt here.
            Data[ 0] += x; Data[ 1] += y; Data[ 2] += z;
            Data[ 3] += x; Data[ 4] += y; Data[ 5] += z;
            Data[ 6] += x; Data[ 7] += y; Data[ 8] += z;
            Data[ 9] += x; Data[10] += y; Data[11] += z;
            Data[12] += x; Data[13] += y; Data[14] += z;
            Data[15] += x; Data[16] += y; Data[17] += z;
            Data[18] += x; Data[19] += y; Data[20] += z;
            Data[21] += x; Data[22] += y; Data[23] += z;
            MakeTable();
        }

        /// <summary>
        /// 交点判定用の数字表を作る（関数）
        /// ax+by+cz=dで、交点が三角形/四角形の内部にあるとき、
        /// 全ての要素がax+by+cz-d<=0になるように計算。
        /// ARBは最大６面（６面未満の時は、NULLになるまでデータ作成）
        /// ATable[1+4*0],[2+4*0],[3+4*0],[4+4*0]は頂点なし
        /// ...   [2+4*5],[3+4*5],[4+4*5],[5+4*5]は頂点なし
        /// ATable[1+4*6]=rz,rmin(入力頂点間の最小距離)
        /// ATable[2+4*6]=面数
        /// </summary>
        private void MakeTable()
        {
            try
            {
                Vector3d[] p = new Vector3d[8];     //８組の頂点を作る
                int i;
                for (i = 0; i < p.Length; i++)
                { p[i] = new Vector3d(Data[3 * i], Data[3 * i + 1], Data[3 * i + 2]); }

                //------ 入力データから、ARB８点座標の最小間隔を求める。
                int n0 = 0;
                // n0 becomes the count of leading faces that have codes, n1 the highest vertex
                // number found in any scanned code, and n00[k,i] digit k of face i counted from
                // the ones place.
                int n1 = 0;
                int[,] n00 = new int[4, 6];     //全データを[1.. 4, 1.. 6] ⇒ [0.. 3, 0.. 5]に修正
                for (i = 0; i < 6; i++)
                {
                    int n3 = 0;
                    int n2 = Convert.ToInt32(Data[i + 24]);
                    for (int k = 0; k < 4; k++)
                    {
                        // Peels off the lowest decimal digit, so for a code of 1234, k=0..3 give
                        // 4,3,2,1. Only four digits are read, and any higher digit is ignored.
                        n00[k, i] = n2 - ((int)Math.Floor((double)n2 / 10)) * 10;
                        if (n00[k, i] != 0) n3++;
                        if (n00[k, i] > n1) n1 = n00[k, i];
                        n2 = (int)Math.Floor((double)n2 / 10);
                    }
                    // The first face whose code has no digits ends the scan, so later codes are
                    // never read and n0 stays at the number of faces before it; a code with one or
                    // two vertices throws.
                    if (n3 == 0)                        //頂点を含んでいない面なら、打ち切り。
                    {
                        break;
                    }
                    else if (n3 < 3)
                    {
                        // As in the other checks, En_Switch picks the English or the Japanese
                        // message.
                        BooleanSwitch bsw = new BooleanSwitch("En_Switch", "");
                        if (bsw.Enabled == true) 
                        {
                            // Data[i + 24] is this face's code.
                            throw new Exception(string.Format("[ARB] vertex parameter {0} is defined in more than two vertices. (No={1})", Convert.ToInt32(Data[i + 24]), Number));
                        }
                        throw new Exception(string.Format("[ARB]頂点パラメータ{0}で頂点が2つ以下で定義されています。(No={1})", Convert.ToInt32(Data[i + 24]), Number));
                    }
                    n0 = i + 1;
                }
                // The smallest nonzero squared distance between vertices 0..n1-1 is taken and then
                // rooted, so coincident vertices are ignored. If all used vertices coincide, d
                // stays 1E+20 and becomes 1E+10 after the root. Example: pairs 2 and 3 apart give
                // q values 4 and 9, so d = 2.
                double d = 1E+20;
                //全データを[1.. 8, 1.. 6] ⇒ [0.. 7, 0.. 5]
                for (i = 0; i < n1 - 1; i++)          //各頂点から頂点までの距離を求める
                {
                    for (int j = i + 1; j < n1; j++)
                    {
                        double q = MathUtil.Sqr(p[i].X - p[j].X) + MathUtil.Sqr(p[i].Y - p[j].Y) + MathUtil.Sqr(p[i].Z - p[j].Z);
                        if (q > 0 && q < d) d = q;
                    }
                }
                d = Math.Sqrt(d);               //d=rz
                //------

                //------ ARBの各面について、法線（n,m,l2）と位置（m2）を決める
                string str1 = "";
                for (i = 0; i < n0; i++)        //最大６面
                {
                    if (n00[0, i] == 0 && n00[1, i] == 0 && n00[2, i] == 0 && n00[3, i] == 0)
                    {
                        ATable[4 * i] = 0;
                        ATable[4 * i + 1] = 0;
                        ATable[4 * i + 2] = 0;
                        ATable[4 * i + 3] = 0;
                    }
                    else                              //３頂点以上の面
                    {
                        // The plane is built from the first three digits counted from the ones
                        // place. For a code of 1234 the pivot is vertex 3 (index 2), v2 points
                        // from vertex 4 to it and v3 from vertex 2 to it, and their cross product
                        // is the normal.
                        int j = 1;
                        int k = 0;
                        int j2 = 2;
                        int l = n00[j, i] - 1;
                        Vector3d v2 = p[l] - p[n00[k, i] - 1];               //法線ベクトルを外積で求める。
                        Vector3d v3 = p[l] - p[n00[j2, i] - 1];
                        double n = v2.Y * v3.Z - v2.Z * v3.Y;       //n1=X
                        double m = v2.Z * v3.X - v2.X * v3.Z;       //n2=Y
                        double l2 = v2.X * v3.Y - v2.Y * v3.X;      //n3=Z
                        double u = Math.Sqrt(MathUtil.Sqr(n) + MathUtil.Sqr(m) + MathUtil.Sqr(l2));
                        if (u > 0)
                        {
                            n /= u;				                    //外積からベクトルの方向余弦だけを抜き出している。
                            m /= u;
                            l2 /= u;
                        }
                        // m2 is the plane offset D taken at the pivot vertex, so every point x on
                        // the plane satisfies n·x = D.
                        double m2 = n * p[l].X + m * p[l].Y + l2 * p[l].Z;  //m2=D

                        //------ 法線ベクトルをチェック
                        int m3;
                        int n2;
                        int m4;
                        double s;
                        // The orientation is fixed by the first vertex below n1 that is not on
                        // this face: if it lies on the positive side the whole row is negated, so
                        // the interior satisfies n·x - D <= 0 as PointIsInSide expects. Only that
                        // one vertex is checked, and if every used vertex is on the face the row
                        // keeps the cross-product direction.
                        for (int k2 = 0; k2 < n1; k2++)
                        {
                            m3 = k2;
                            for (n2 = 0; n2 < 4; n2++)
                            {
                                if (k2 == n00[n2, i] - 1)
                                {
                                    m3 = -1;
                                    break;
                                }
                            }
                            if (m3 < 0) continue;
                            s = n * p[m3].X + m * p[m3].Y + l2 * p[m3].Z - m2;
                            if (s > 0)
                            {                                //法線ベクトルを反転
                                n = -n;
                                m = -m;
                                l2 = -l2;
                                m2 = -m2;
                            }
                            break;
                        }
                        //------

                        //----- 垂直面への射影が同一平面上の判断。
                        m4 = 0;
                        // Every listed vertex must lie within d*1E-6 of the plane, a tolerance
                        // scaled by the smallest vertex gap. Any vertex farther off on either side
                        // makes the face non-planar and throws, quoting the face code kept in
                        // str1.
                        int n3 = 0;
                        for (int k2 = 0; k2 < 4; k2++)
                        {
                            int n4 = n00[k2, i] - 1;
                            if (n4 >= 0)
                            {
                                s = n * p[n4].X + m * p[n4].Y + l2 * p[n4].Z - m2;
                                if (Math.Abs(s) >= d * 1E-06)
                                {
                                    if (str1 == "") { str1 = Data[i + 24].ToString(); }
                                    if (s < 0)
                                    {
                                        n3++;
                                    }
                                    else if (s > 0)
                                    {
                                        m4++;
                                    }
                                }
                            }
                        }
                        if (n3 > 0 || m4 > 0)
                        {
                            BooleanSwitch bsw = new BooleanSwitch("En_Switch", "");
                            if (bsw.Enabled == true)
                            {
                                throw new Exception(string.Format("Error [ARB] vertex parameter definition. (No={0}, SurFace={1}) is not on same surface", Number, str1));
                            }
                            throw new Exception(string.Format("[ARB]頂点パラメータの定義が同一面でありません。(No={0}, Surface={1})", Number, str1));
                        }
                        //-----------

                        ATable[4 * i] = n;
                        ATable[4 * i + 1] = m;
                        ATable[4 * i + 2] = l2;
                        ATable[4 * i + 3] = m2;
                    }
                }
                ATable[24] = d;
                ATable[25] = n0;
            }
            catch { throw; }
        }
    }
}
