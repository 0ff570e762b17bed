/*
 * Models a wedge, a right triangular prism: a base corner plus three mutually orthogonal edge
 * vectors, stored as twelve numbers in Data and checked when the object is built. Every method
 * reads that same flat layout. PointIsInSide projects a point onto the edges. Intersection clips a
 * ray against the wedge's planes using entry and exit parameters, then confirms the result with
 * PointIsInSide at midpoints. MinCoord and MaxCoord give axis-aligned bounds, and MakeSurface
 * fills Surf and MaxLength from the six corners. Offset moves only the corner, so MakeSurface has
 * to run again to rebuild the faces at the new position.
 */
using System;
using System.Collections.Generic;
using telroVex.Core;
using OpenTK;

//======================================================================================================
/// @brief    wedge defined by a vertex and 3 edge vectors
///     
///     　x-y-z space
///    
///　       | z
///         |       z2
///         |      /
///         |     /
///         | _ _/
///         |/____________
///        /|          　 x
///       / |
///      /  |
///     /   |
///    /    | x1
///
///   save the data
///   Data[0]=3dim:vertex coordinates
///   Data[1]=3dim:edge direction vector 1
///   Data[2]=3dim:edge direction vector 2
///   Data[3]=3dim:edge direction vector 3
//======================================================================================================
namespace telroVex.Utility {

  /// <summary>
  /// The solid holds the points P + a·v1 + b·v2 + c·v3 with a, b and c each in [0,1] and a + b
  /// &lt;= 1. The v1–v2 face is therefore a right triangle, and v3 extrudes it.
  /// </summary>
  public class WED: Geometry{

    ///① Properties
    #region---Basically the same as a delegate method.

    //-------------------------
    /// @brief    number of argument
    //-------------------------
    public const int COUNT=12;

    //-------------------------
    /// @brief    Count
    //-------------------------
    public int Count {
      // Always 12, whatever values were passed to the constructor.
      get{ return (COUNT); }
    }
    #endregion--------------------Basically the same as a delegate method.

    //---------------------------------------------
    /// @brief    constructor
    /// @param    n : CADID
    ///           x :
    ///           y :
    ///           z :
    ///           vx1 :
    ///           vy1 :
    ///           vz1 :
    ///           vx2 :
    ///           vy2 :
    ///           vz2 :
    ///           vx3 :
    ///           vy3 :
    ///           vz3 :
    /// @return   Nothing
    //---------------------------------------------  
    public WED(int n , double x0, double y0, double z0, double vx1, double vy1, double vz1, double vx2, double vy2, double vz2, double vx3, double vy3, double vz3) {
      try { 
        // MaxLength stays 0 until MakeSurface computes it from the corners.
        this.MaxLength=0.0;

        //断面生成に使用するパラメータを利用しやすいようにする。
        Vector3d v1 = new Vector3d(vx1, vy1, vz1);
        Vector3d v2 = new Vector3d(vx2, vy2, vz2);
        Vector3d v3 = new Vector3d(vx3, vy3, vz3);

        //check of validity　(3D)of defined value
        System.Diagnostics.BooleanSwitch swEn = new System.Diagnostics.BooleanSwitch("En_Switch", "");
        // The switch picks only the language of the messages; both branches run the same six
        // checks in the same order.
        if (swEn.Enabled) {
          //日本語のエラーメッセージを英訳して、定義する。
          if (v1.Length < CGGlobals.EPS) throw new Exception(string.Format("[WED] side length 1 are defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
          if (v2.Length < CGGlobals.EPS) throw new Exception(string.Format("[WED] side length 2 are defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
          if (v3.Length < CGGlobals.EPS) throw new Exception(string.Format("[WED] side length 3 are defined in the {0} below the acceptable range. (No={1})", CGGlobals.EPS, n));
          // A dot product above CGGlobals.ORTHO_EPS either way is rejected here.
          if (Math.Abs(GraphUtil.InsideMulti(v1, v2)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[WED] side 1 and side 2 is not defined on orthogonal. (No={0})", n));
          if (Math.Abs(GraphUtil.InsideMulti(v1, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[WED] side 1 and side 3 is not defined on orthogonal. (No={0})", n));
          if (Math.Abs(GraphUtil.InsideMulti(v2, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[WED] side 2 and side 3 is not defined on orthogonal. (No={0})", n));
        } else { 
          //日本語エラーメッセージ
          if (v1.Length < CGGlobals.EPS) throw new Exception(string.Format("[WED]辺1の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
          if (v2.Length < CGGlobals.EPS) throw new Exception(string.Format("[WED]辺2の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
          if (v3.Length < CGGlobals.EPS) throw new Exception(string.Format("[WED]辺3の長さが許容範囲{0}以下で定義されています。(No={1})", CGGlobals.EPS, n));
          if (Math.Abs(GraphUtil.InsideMulti(v1, v2)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[WED]辺1と辺2が直交に定義されていません。(No={0})", n));
          if (Math.Abs(GraphUtil.InsideMulti(v1, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[WED]辺1と辺3が直交に定義されていません。(No={0})", n));
          if (Math.Abs(GraphUtil.InsideMulti(v2, v3)) > CGGlobals.ORTHO_EPS) throw new Exception(string.Format("[WED]辺2と辺3が直交に定義されていません。(No={0})", n));
        }

        //=====================================
        //初期設定を定義する
        //=====================================
        //領域となる面識別用の数値を登録する。
        Number = n;
        //12個の数値を格納する配列を作る。
        Data = new double[COUNT];

        //取得したパラメータを引数に渡す。
        //基準点
        Data[0] = x0;
        Data[1] = y0;
        Data[2] = z0;
        //辺1の方向ベクトル
        Data[3] = vx1;
        Data[4] = vy1;
        Data[5] = vz1;
        //辺2の方向ベクトル
        Data[6] = vx2;
        Data[7] = vy2;
        Data[8] = vz2;
        //辺3の方向ベクトル
        Data[9] = vx3;
        Data[10] = vy3;
        Data[11] = vz3;

        //引数で渡すものではないため、ここで初期化する。
        this.Surf = null;

      } catch {
        // A bare throw rethrows the same exception unchanged, so this try/catch, like the ones in
        // the other methods, adds no handling of its own.
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    inside or not
    /// @param    p : point
    /// @return   ture:in the component、 false:out of the range
    //---------------------------------------------   
    //3辺のうちどれか1つでも内積が範囲外になれば領域外であると判定する。
    override public bool PointIsInSide( OpenTK.Vector3d p ) {
      try {
        //内積の値と3辺の長さの2乗値を要素とする配列
        double[] Div=new double[4];
        // Index 0 of both arrays is unused, so indexes 1 to 3 match the edge numbers.
        double[] Dist=new double[4];

        //辺1から辺3までの内積を順に算出する。
        for(int i=1;i<4; i++){
          // n = 3, 6 and 9 select the components of edges 1, 2 and 3 in Data.
          int n = 3 * i;

          //位置ベクトルの内積の結果を取得し、格納する
          Div[i] = (p.X-Data[0]) * Data[n] + (p.Y-Data[1]) * Data[n + 1] + (p.Z-Data[2]) * Data[n + 2];

          //3辺の長さの2乗値を取得し、格納する
          Dist[i] = MathUtil.Sqr(Data[n]) + MathUtil.Sqr(Data[n+1]) + MathUtil.Sqr(Data[n+2]) ;

          //0未満の場合または辺の長さの2乗値より大きい場合は、領域外であると判定する。
          if (Div[i] < 0.0 || Div[i] > Dist[i]) return (false);
        }

        //辺1と辺2を結ぶ斜面の内側にあるかを算出する。
        double temp= Div[1] * Dist[2] + Div[2] * Dist[1] ;
        // With Div scaled by Dist this tests Div1/Dist1 + Div2/Dist2 <= 1 without dividing.
        // Example: v1 = (2,0,0), v2 = (0,2,0), P at the origin, point (1,1,z) gives Div = 2 and 2,
        // temp = 16, ans = 0, so the point is on the slant and counts as inside; point (1.5,1,z)
        // gives temp = 20, ans = −4, so it is outside.
        double ans= Dist[1] * Dist[2] - temp;

        //0未満の場合は、領域外であると判定する。
        if (ans < 0.0) return (false);

        //すべてのif文を通った場合は、領域内であると判定する。
        return (true);

      } catch {
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    name of component
    /// @param    nothing
    /// @return   name of the component
    //---------------------------------------------  
    override public string Name() {
      try {
        return ("WED");
      } catch {
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    Minimum coordinate
    /// @param    nothing
    /// @return    a three-dimensional vector of the minimum coordinate
    //---------------------------------------------  
    override public Vector3d MinCoord() {
      try {
        // Loop index i is the axis. Data[i+3], Data[i+6] and Data[i+9] are that axis's components
        // of edges 1, 2 and 3.
        Vector3d tempVec = new Vector3d();

        //頂点ごとの座標値を格納する
        double[] temp = new double[8];

        //x座標、y座標、z座標の小さい方値を、それぞれ取得する。
        for (int i = 0; i < 3; i++) {
          //基準点の座標値に各辺のベクトルを加算する。
          temp[0] = Data[i];
          // The eight values are the corners of the box spanned by all three edges, including
          // P+v1+v2, which lies outside the wedge. The result is therefore the minimum over that
          // enclosing box.
          temp[1] = Data[i] + Data[i + 3];
          temp[2] = Data[i] + Data[i + 3] + Data[i + 6];
          temp[3] = Data[i] + Data[i + 3] + Data[i + 9];
          temp[4] = Data[i] + Data[i + 3] + Data[i + 6] + Data[i + 9];
          temp[5] = Data[i] + Data[i + 6];
          temp[6] = Data[i] + Data[i + 9];
          temp[7] = Data[i] + Data[i + 6] + Data[i + 9];

          switch (i) {
            //x座標で一番小さい値を格納する
            case 0:
              // Only the index of the smallest entry is needed here; the value is read back from
              // temp.
              tempVec.X = temp[ArrayUtil.MinValueIndex(temp)];
              break;
            //y座標で一番小さい値を格納する
            case 1:
              tempVec.Y = temp[ArrayUtil.MinValueIndex(temp)];
              break;
            //z座標で一番小さい値を格納する
            case 2:
              tempVec.Z = temp[ArrayUtil.MinValueIndex(temp)];
              break;
          }
        }
        return (tempVec);
      } catch {
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    maximum coordinate
    /// @param    nothing
    /// @return    a three-dimensional vector of the maximum coordinate
    //---------------------------------------------  
    override public Vector3d MaxCoord() {
      try {
        Vector3d tempVec = new Vector3d();

        //頂点ごとの座標値を格納する
        double[] temp = new double[8];

        //x座標、y座標、z座標の大きい方値を、それぞれ取得する。
        for (int i = 0; i < 3; i++) {
          //基準点の座標値に各辺のベクトルを加算する。
          temp[0] = Data[i];
          // Same eight box corners as MinCoord, so the maximum is that of the box enclosing the
          // wedge.
          temp[1] = Data[i] + Data[i + 3];
          temp[2] = Data[i] + Data[i + 3] + Data[i + 6];
          temp[3] = Data[i] + Data[i + 3] + Data[i + 9];
          temp[4] = Data[i] + Data[i + 3] + Data[i + 6] + Data[i + 9];
          temp[5] = Data[i] + Data[i + 6];
          temp[6] = Data[i] + Data[i + 9];
          temp[7] = Data[i] + Data[i + 6] + Data[i + 9];

          switch (i) {
            //x座標で一番大きい値を格納する
            case 0:
              tempVec.X = temp[ArrayUtil.MaxValueIndex(temp)];
              break;
            //y座標で一番大きい値を格納する
            case 1:
              tempVec.Y = temp[ArrayUtil.MaxValueIndex(temp)];
              break;
            //z座標で一番大きい値を格納する
            case 2:
              tempVec.Z = temp[ArrayUtil.MaxValueIndex(temp)];
              break;
          }
        }
        return (tempVec);
      } catch {
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    intersection of the wedge and a straight line.
    /// @param    p : point
    ///           v : direction vector
    /// @return    a list of coordinates that intersect
    //---------------------------------------------  
    override public List<Vector3d> Intersection( Vector3d p, Vector3d v) {
      // v is a struct copy, so normalizing it leaves the caller's vector unchanged. With a unit
      // direction, each parameter t is a distance along the ray from p.
      try {
        //衝突した座標を格納するリスト
        List<Vector3d> tempVec= new List<Vector3d>();

        //単位ベクトル化する。
        v.Normalize();

        //================================
        //変数の初期設定
        //================================
        //進入・離脱のパラメータを初期化する
        double tin=-1.0E20; 
        // ±1.0E20 mark "no entry found" and "no exit found"; the final step only trusts values in
        // [0, 1.0E20).
        double tout=1.0E20;

        //進入と離脱した面の番号を格納する。
        int infce=0;
        // infce is set where tout changes and outfce where tin changes.
        int outfce=0;						

        //方程式を解く上で必要な数値をあらかじめ算出する。
        double[] d2= new double[4];
        // Along the line, the projection of p + t·v − P onto edge i equals −d1[i] + t·dot[i], and
        // the wedge needs it in [0, d2[i]]. Only the plane at 0 is used for edges 1 and 2, because
        // the slant face replaces their far sides.
        double[] d1= new double[4];
        double[] dot=new double[4]; 

        //辺1-3についてfor文を回してあらかじめ算出する。
        for(int i=1;i<4; i++){
          //辺1-3をforを回して定義できるように一時的に数値を格納する。
          int n = 3 * i;

          //辺ベクトルの大きさの2乗値
          d2[i] = MathUtil.Sqr(Data[n]) + MathUtil.Sqr(Data[n + 1]) + MathUtil.Sqr(Data[n + 2]);

          //始点から基準点へのベクトルと辺ベクトルの内積
          d1[i] = (Data[0] - p.X) * Data[n] + (Data[1] - p.Y) * Data[n + 1] + (Data[2] - p.Z) * Data[n + 2];

          //方向ベクトルと辺ベクトルの内積
          dot[i] = v.X * Data[n] + v.Y * Data[n + 1] + v.Z * Data[n + 2];
        }

        //計算の効率を良くするために、一時格納しておく
        double temp= d1[1] * d2[2] + d1[2] * d2[1] ;

        //辺1と辺2を結ぶ斜面に対する数値
        double temp2= d2[1] * d2[2] + temp ;

        //================================
        //面1、面2を直線が通過するパラメータを求める。
        //================================
        for(int i=1;i<3; i++){
          // dot < 0 means the projection falls as t grows, so crossing 0 is an exit. That only
          // happens if the start is on the inner side (d1 < 0, projection −d1 > 0); the crossing
          // is at t = d1/dot > 0.
          if(dot[i] < 0.0){
            if (d1[i] < 0.0) {
              var t = d1[i] / dot[i];
              if (t < tout) {
                tout = t;
                infce = i;
              }
            }
          }
          else if(dot[i] > 0.0){
            // dot > 0 means the projection rises, so crossing 0 at t = d1/dot >= 0 is an entry.
            // This requires the start to be at or below the plane (d1 >= 0).
            if (d1[i] >= 0.0){
              var t = d1[i] / dot[i];
              if (t > tin) {
                tin = t;
                outfce = i;
              }
            }

          }else {
            //直線と面が平行である
            if(d1[i] < 0.0 || d1[i] > d2[i]) {
            }
          }
        }

        //================================
        //面3について通過するパラメータを求める。
        //================================
        if(dot[3] < 0.0){
          // For edge 3 both planes exist. When moving downward, the level d2 is crossed at t = (d1
          // + d2)/dot, which is an entry only if the start is above it (−d1 >= d2).
          var t= d1[3]+d2[3];
          if (t <= 0.0){
            t /= dot[3];
            if (t > tin) {
              tin= t;
              outfce= 3;
            }
          }

          // The level 0 is then crossed at t = d1/dot, which is an exit when the start is above 0
          // (d1 <= 0).
          if(d1[3] > 0.0){
          }else{
            t=d1[3] / dot[3];
            if (t < tout) {
              tout = t;
              infce = 3;
            }
          }
        }
        else if(dot[3] == 0.0) {
          if(d1[3] < 0.0 || d1[3] > d2[3]) {
          }
        } else {
          // Moving upward on edge 3: the level 0 at t = d1/dot is an entry if the start is below
          // it, and the level d2 at t = (d1 + d2)/dot is an exit while the start is still below
          // d2.
          var t=0.0;
          if(d1[3] >= 0.0){
            t = d1[3] / dot[3];
            if (t > tin) {
              tin = t;
              outfce = 3;
            }
          }

          t=d1[3] + d2[3];
          if (t > 0.0){
            t /= dot[3];
            if (t < tout) {
              tout = t;
              infce = 3;
            }
          }
        }

        //================================
        //辺1と辺2を結ぶ斜面について通過するパラメータを求める。
        //================================
        double dot4= d2[2] * dot[1] + d2[1] * dot[2];

        // The slant test along the line is f(t) = temp2 − t·dot4 >= 0. A negative dot4 makes f
        // rise, so its root is an entry, taken when the start is outside (temp2 <= 0).
        if(dot4 < 0.0){
          if (temp2 > 0.0) {
          }else{
            var t= temp2 / dot4;
            if(t > tin){
              tin = t;
              outfce= 4;
            }
          }
        }
        else if(dot4 > 0.0) {
          // A positive dot4 makes f fall, so its root t = temp2/dot4 is an exit, taken when the
          // start is inside (temp2 >= 0).
          if (temp2 < 0.0) {
          }else{
            var t = temp2 / dot4;
            if (t < tout) {
              tout = t;
              infce = 4;
            }
          }
        }
        else
        {
          if(temp < 0.0 || temp2 < 0.0) {
          }
        }

        //================================
        //交点を求める。
        //================================
        Vector3d mid= new Vector3d();
        // Example: P at the origin, edges (2,0,0), (0,2,0) and (0,0,2), p = (−1,0.5,1), v =
        // (1,0,0). Face 1 gives tin = 1, and the slant gives temp2 = 20, dot4 = 8, so tout = 2.5.
        // The midpoint at t = 1.75 is inside, so the output is (0,0.5,1) and (1.5,0.5,1).
        if(tin >= 0.0 && tin < 1.0E20 && tout >= 0.0 && tout < 1.0E20){
          //=====================================================
          //進入座標と離脱座標の中間座標が領域内であるかを見ている
          //=====================================================
          mid.X = p.X + v.X * (tin + tout) * 0.5;
          mid.Y = p.Y + v.Y * (tin + tout) * 0.5;
          mid.Z = p.Z + v.Z * (tin + tout) * 0.5;

          //中間座標が領域内であることを確認できた場合は進入点、離脱点の順で格納する
          if (this.PointIsInSide(mid)) {
            //進入点を格納する
            tempVec.Add(new Vector3d(p.X + v.X * tin, p.Y + v.Y * tin, p.Z + v.Z * tin));
            //離脱座標を格納する
            tempVec.Add(new Vector3d(p.X + v.X * tout, p.Y + v.Y * tout, p.Z + v.Z * tout));
          }
        } else {
          //=====================================================
          //進入点までの中間座標が領域内であったかを見ている
          //=====================================================
          if(tin >= 0 && tin <1.0E20){
            // Only an entry was found, for example when the far side of the line was never
            // bounded. The half-way point between p and the entry point is tested; if it is
            // inside, it is added together with the entry point.
            mid.X= p.X + v.X * tin * 0.5;
            mid.Y= p.Y + v.Y * tin * 0.5;
            mid.Z= p.Z + v.Z * tin * 0.5;
            if(PointIsInSide(mid) ){
              //領域内であれば中間座標と進入点を格納する
              tempVec.Add(mid);
              tempVec.Add(new Vector3d(p.X + v.X * tin, p.Y + v.Y * tin, p.Z + v.Z * tin));
            }
          }

          //=====================================================
          //離脱点までの中間座標が領域内であったかを見ている
          //=====================================================
          if(tout >= 0.0 && tout < 1.0E20){
            // Runs even after the entry branch above, so with a single valid exit only the exit
            // point is added, and only when the half-way point from p is inside.
            mid.X= p.X + v.X * tout * 0.5;	
            mid.Y= p.Y + v.Y * tout * 0.5;		
            mid.Z= p.Z + v.Z * tout * 0.5;

            if (PointIsInSide(mid) ){
              //領域内であれば離脱座標を格納する
              tempVec.Add(new Vector3d(p.X + v.X *tout, p.Y + v.Y * tout, p.Z + v.Z * tout));
            }
          }
        }
        // Empty when the ray misses or the midpoint checks fail; otherwise it holds two points, or
        // one point when only the exit branch adds.
        return (tempVec);
      } catch {
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    Create a surface
    /// @param    nothing
    /// @return   nothing
    //---------------------------------------------  
    override public void MakeSurface() {
      try {
        // Rebuilt from scratch on each call, so it reflects the current Data, including any
        // Offset.
        MaxLength = 0.0;
        //================================
        //基準点と各辺のベクトル
        Vector3d P = new Vector3d(Data[0], Data[1], Data[2]);
        Vector3d Q = new Vector3d(Data[3], Data[4], Data[5]);
        Vector3d R = new Vector3d(Data[6], Data[7], Data[8]);
        Vector3d S = new Vector3d(Data[9], Data[10], Data[11]);

        //================================
        //頂点の座標値を求める
        //================================
        //6頂点の座標値
        Vector3d[] wk=new Vector3d[6];
        // The six wedge corners: wk[0] to wk[2] form the base triangle, and wk[3] to wk[5] are the
        // same triangle shifted by edge 3.
        wk[0]= P;
        wk[1] = P + Q;
        wk[2] = P + R;
        wk[3] = P + S;
        wk[4] = P + Q + S;
        wk[5] = P + R + S;

        //================================
        //原点から頂点までの最大直線距離を算出する。
        for (int i = 0; i < wk.Length; i++) {
          //直線距離が今まで登録済みの値より大きい場合は、新規の値として登録する
          this.MaxLength = Math.Max(this.MaxLength, wk[i].Length);
        }

        //================================
        //面の数だけ配列を作る
        //================================
        this.Surf= new Surface[5];

        //================================
        //面の作成
        //================================
        //辺3の単位ベクトルを作る
        S.Normalize();

        //辺3に垂直な1つ目の三角形の面を作る。
        this.Surf[0]= new Surface(S, S, S, wk[3], wk[4], wk[5]);

        //法線を算出し直してみる　
        this.Surf[0].CheckNormal(S);

        //================================
        //辺3の単位ベクトルを反転して、2つ目の三角形の面を作る
        //================================
        S.Mult(-1.0);
        // S was negated in place just above, so this face on the base triangle gets the normal
        // −v3, pointing away from the solid.
        this.Surf[1]= new Surface(S, S, S, wk[0], wk[1], wk[2]);

        //法線を算出し直してみる　
        this.Surf[1].CheckNormal(S);

        //================================
        //斜面を作る。
        //================================
        //辺1と辺2のベクトルを合成して、法線の向きを確認するためのベクトルを作る。
        Vector3d tempVec= new Vector3d(Q.X + R.X, Q.Y + R.Y, Q.Z + R.Z);

        //斜面の法線を求める。
        Vector3d norm= Surface.GetNormal(wk[2], wk[1], wk[4]);

        //内積が負の値＝法線が内側を向いてしまっているため、頂点の順序を逆にする
        if (GraphUtil.InsideMulti(norm, tempVec) < 0.0) norm = Surface.GetNormal(wk[4], wk[1], wk[2]);

        // The slant quad runs through P+v1, P+v2 and their copies shifted by v3. Its normal is
        // flipped to agree with v1+v2, which points outward from that face. tempVec is built
        // before Q and R are normalized below, but only its direction matters.
        this.Surf[2]= new Surface(norm, norm, norm, norm, wk[2], wk[1], wk[4], wk[5]);

        //法線を算出し直してみる
        this.Surf[2].CheckNormal(norm);

        //================================
        //辺2に垂直な面を作る。
        //================================
        //辺2のベクトルを単位ベクトルに変換する。
        R.Normalize();

        //辺2のベクトルをマイナス方向にして法線とする。
        R.Mult(-1);
        // The face on the plane of v1 and v3 (corners wk0, wk1, wk4, wk3) faces away from edge 2,
        // hence the normal −v2.
        this.Surf[3]= new Surface(R, R, R, R, wk[0], wk[1], wk[4], wk[3]);

        //法線を算出し直してみる
        this.Surf[3].CheckNormal(R);

        //辺1のベクトルを単位ベクトルに変換する。
        Q.Normalize();

        //辺1のベクトルをマイナス方向にして法線とし、辺1に垂直な面を作る。
        Q.Mult(-1);
        // The face on the plane of v2 and v3 faces away from edge 1, hence the normal −v1. The
        // corners wk were taken before any normalizing, so they keep the true edge lengths.
        this.Surf[4]= new Surface(Q, Q, Q, Q, wk[0], wk[2], wk[5], wk[3]);
        //法線を算出し直してみる
        this.Surf[4].CheckNormal(Q);
      } catch {
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    Create a surface
    /// @param    range : range defined by the cross section
    /// @return   nothing
    //--------------------------------------------- 
    override public void MakeSurface(double range) {
      // range is ignored; the five faces come only from Data.
      try {
        //範囲は使用せず、引数なしの処理を呼び出す。
        this.MakeSurface();
      } catch {
        throw;
      }
    }

    //---------------------------------------------
    /// @brief    Offset value to be added to the position coordinates
    /// @param    x : X coordinates
    ///           y : Y coordinates
    ///           z : Z coordinates
    /// @return   nothing
    //--------------------------------------------- 
    override public void Offset(double x, double y, double z) {
      // Only Data[0..2] shift. The edge vectors are directions, so the shape is unchanged. Surf
      // and MaxLength match the new position only after MakeSurface runs again.
      try {
        //基準点は0から2の配列である。
        this.Data[0] += x;
        this.Data[1] += y;
        this.Data[2] += z;

      } catch {
        throw;
      }
    }

  }//e-o-class
}
