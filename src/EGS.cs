/*
 * Parses a fixed-column text result file into an EGSOutput: header values plus lists of
 * deposition, flux, no-reaction and reaction results. EGSOutput.Read makes one pass over the file.
 * It recognises each block by its first line, builds a DepoRegion, DepoMaterial or Flux from that
 * line, buffers the block's lines and passes the buffer to the object's Read. Direct and React
 * rows are parsed one line at a time. Every value is taken at fixed character offsets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using telroVex.Core;

namespace telroVex.Utility {
    /// <summary>
    /// EGSの解析結果を取り扱う
    /// </summary>
    public class EGSOutput {
        public string FileName;
        /// <summary>
        /// 発線数
        /// </summary>
        public int NCount;
        /// <summary>
        /// 線源種類
        /// </summary>
        public string NucName;
        /// <summary>
        /// 沈着量
        /// </summary>
        public List<DepoRegion> ldp;
        /// <summary>
        /// 　沈着　
        /// </summary>
        public List<DepoMaterial> ldm;
        /// <summary>
        /// 　線束　
        /// </summary>
        public List<Flux> lflx;
        /// <summary>
        /// 　no reaction result 　
        /// </summary>
        public List<Direct> ldirect;
        /// <summary>
        /// 反応
        /// </summary>
        public List<React> lreact;

        /// <summary>
        /// Any exception from opening or parsing is caught below and rethrown as a new wrapper
        /// exception whose message contains the original exception text.
        /// </summary>
        public static EGSOutput Read(string fileName) {
            //ファイルを開く
            try {
                EGSOutput egs = new EGSOutput();
                egs.FileName = fileName;

                //読み込み実行
                using (StreamReader sr = new StreamReader(egs.FileName)) {
                    string line;
                    
                    //要求事項
                    while (!sr.EndOfStream) {
                        // This loop scans the header up to and including the total-result banner,
                        // and it supplies only NCount and NucName. If the banner never appears,
                        // this loop reaches end of file and the result carries header values with
                        // empty lists.
                        line = sr.ReadLine();
                        if (line == " *         total result           *") break;
                        // IndexOf must be greater than zero, so the keyword has to follow the
                        // first column; the count is the ten characters at columns 8 to 17.
                        if (line.IndexOf("Ncount") > 0) egs.NCount = Int32.Parse(line.Substring(8, 10));
                        if (line.IndexOf("nuclide name") > 0) egs.NucName = line.Substring(16, 8).Trim();
                    }

                    egs.ldp = new List<DepoRegion>();
                    egs.ldm = new List<DepoMaterial>();
                    egs.lflx = new List<Flux>();
                    egs.ldirect = new List<Direct>();
                    egs.lreact = new List<React>();

                    // detectorが出力されているか

                    while (!sr.EndOfStream) {

                        line = sr.ReadLine();

                        #region 沈着量
                        // A header containing "region" becomes a DepoRegion and any other becomes
                        // a DepoMaterial; both take their numbers from this same line.
                        if (line.Length > 13 && line.Substring(0, 13) == "detector no.=") {

                            if (line.IndexOf("region") > 0) {
                                // 沈着
                                DepoRegion d = new DepoRegion(line);
                                StreamBuffer sb = new StreamBuffer();

                                while (!sr.EndOfStream) {
                                    line = sr.ReadLine();
                                    // Lines are buffered until a blank line arrives once Count
                                    // exceeds four, so blank lines among the first five are kept;
                                    // the terminating blank line is dropped.
                                    if (line.Trim() == "" && sb.Count > 4) break;
                                    sb.Add(line);
                                }

                                d.Read(sb);
                                egs.ldp.Add(d);

                            }
                            else {
                                // 沈着
                                DepoMaterial d = new DepoMaterial(line);
                                StreamBuffer sb = new StreamBuffer();

                                while (!sr.EndOfStream) {
                                    line = sr.ReadLine();
                                    if (line.Trim() == "" && sb.Count > 4) break;
                                    sb.Add(line);
                                }

                                d.Read(sb);
                                egs.ldm.Add(d);

                            }

                        }
                        #endregion

                        #region 線束
                        // 線束
                        else if (line.Length > 22 && line.Substring(0, 22) == " flux calculation no.=") {

                            // Following lines are buffered up to one that starts with "total",
                            // which is consumed and not passed to Flux.Read.
                            Flux f = new Flux(line);
                            StreamBuffer sb = new StreamBuffer();

                            while (!sr.EndOfStream) {
                                line = sr.ReadLine();
                                if (line.Substring(0, 5) == "total") break;
                                sb.Add(line);
                            }

                            f.Read(sb);
                            egs.lflx.Add(f);

                        }
                        #endregion

                        #region with no reaction
                        // with no reaction
                        else if (line == " ***  no reaction result          ***") {

                            // The two lines after the banner are skipped; each line up to the
                            // asterisk line becomes a Direct row, and the asterisk line is
                            // consumed.
                            line = sr.ReadLine();
                            line = sr.ReadLine();

                            while (!sr.EndOfStream) {
                                line = sr.ReadLine();
                                if (line == " ************************************")
                                    break;
                                else
                                    egs.ldirect.Add(new Direct(line));
                            }
                        }
                        #endregion

                        #region reaction result

                        // with reaction results
                        else if (line == " ***  reaction result             ***") {
                            // After two skipped lines, every remaining line of the file is parsed
                            // as a React row, so once this loop ends the outer loop also ends.
                            line = sr.ReadLine();
                            line = sr.ReadLine();

                            while (!sr.EndOfStream) {
                                line = sr.ReadLine();
                                egs.lreact.Add(new React(line));
                            }
                        }
                        #endregion

                    }

                }

                return egs;

            }
            catch (Exception ex) {

                // When the En_Switch trace switch is enabled the message is English, otherwise
                // Japanese; the original exception survives only as text from ToString.
                BooleanSwitch tracing = new BooleanSwitch("En_Switch", "");

                if (tracing.Enabled == true) {
                    throw new Exception(String.Format
                        ("ERROR: EGS result error occurred loading file ({0}).\n\n{1}", Path.GetFileName(fileName), ex.ToString()));
                }
                else {
                    throw new Exception(String.Format
                        ("EGS結果ファイル({0})の読み込みでエラーが発生しました。\n\n{1}", Path.GetFileName(fileName), ex.ToString()));

                }
            }
        }

    }

    /// <summary>
    /// line_depo、region_depoを宣言
    /// </summary>
    public abstract class Depo {

        // 出力メニュで設定したDetector.regionのValue値
        public int DetectorNo;
        // 沈着部分の総エネルギー
        public string TotalDepoEgy;
        // 入射光子の総エネルギー
        public string TotalInpEgy;
        public string DepoFactor;
        // エネルギー毎の沈着割合
        public List<string> Energy;
        // エネルギー毎の発線数
        public List<string> Count;


        /// <summary>
        /// DetectorNo starts at zero until a subclass constructor sets it from the header line.
        /// </summary>
        public Depo() {
            DetectorNo = 0;
            Default();
        }
        /// <summary>
        /// Read calls this first, so a second Read replaces Energy and Count instead of appending;
        /// DetectorNo and the subclass numbers are left untouched.
        /// </summary>
        private void Default() {
            try {
                TotalDepoEgy = "";
                TotalInpEgy = "";
                DepoFactor = "";
                Energy = new List<string>();
                Count = new List<string>();

            }
            catch {
                throw;
            }
        }

        /// <summary>
        /// 沈着の値を読み込む
        /// </summary>
        /// <param name="sb"></param>
        public void Read(StreamBuffer sb) {

            // Expected buffer layout: three total lines with the value at columns 22 to 31, three
            // skipped lines, then rows with the energy at columns 5 to 16 and the count at 17 to
            // 28, read until EOB.
            try {
                Default();

                sb.ClearCount();
                TotalDepoEgy = sb.Read("").Substring(22, 10).Trim();
                TotalInpEgy = sb.Read("").Substring(22, 10).Trim();
                DepoFactor = sb.Read("").Substring(22, 10).Trim();
                sb.Read("");
                sb.Read("");
                sb.Read("");
                while (!sb.EOB()) {
                    string st = sb.Read("");
                    Energy.Add(st.Substring(5, 12).Trim());
                    Count.Add(st.Substring(17, 12).Trim());
                }

            }
            catch (Exception ex) {

                // EGSOutput.Read wraps this exception again, so the user sees this message nested
                // inside the file-level one.
                BooleanSwitch tracing = new BooleanSwitch("En_Switch", "");
                if (tracing.Enabled == true) {
                    throw new Exception(String.Format("ERROR: Deposition results in load error has occurred. \n\n{0}", ex.ToString()));
                }
                else {
                    throw new Exception(String.Format("沈着量の結果読み込みでエラーが発生しました。\n\n{0}", ex.ToString()));

                }
            }
        }


    }

    /// <summary>
    /// 表面ごとの沈着エネルギー読み込み
    /// </summary>
    public class DepoRegion : Depo {

        // 設定したNo.
        public int RegionNo;

        /// <summary>
        /// The detector number is in columns 13 to 17, right after "detector no.=", and the second
        /// number is in columns 33 to 37; DepoMaterial reads the same columns.
        /// </summary>
        public DepoRegion(string line) {
            try {
                DetectorNo = Int32.Parse(line.Substring(13, 5).Trim());
                RegionNo = Int32.Parse(line.Substring(33, 5).Trim());
            }
            catch {
                throw;
            }

        }
    }

    /// <summary>
    /// 物質ごとのエネルギー読み込み
    /// </summary>
    public class DepoMaterial : Depo {

        // 設定したNo.
        public int MaterialNo;


        public DepoMaterial(string line) {
            try {

                DetectorNo = Int32.Parse(line.Substring(13, 5).Trim());
                MaterialNo = Int32.Parse(line.Substring(33, 5).Trim());
            }
            catch {
                throw;
            }
        }


    }

    /// <summary>
    /// 線束
    /// </summary>
    public class Flux {

        // ラインの番号
        public int No;

        // 線束の分類1
        public int iFlxp1;
        // 線束の分類2
        public int iFlxp2;
        // その他の値
        public int iQflx;
        // その他の値(方向)
        public int iFlxdr;
        // その他の値
        public string[] sFlx;

        // エネルギー区間下限
        public List<string> LowEgy;
        // エネルギー区間上限
        public List<string> UppEgy;
        // ncase当たりの表面へ入ってくる粒子数
        public List<string> Enter;
        // ncase当たりの表面から出ていく粒子数
        public List<string> Leave;

        public Flux(string line) {
            try {
                No = Int32.Parse(line.Substring(22, 6).Trim());
                Default();
            }
            catch {
                throw;
            }
        }

        /// <summary>
        /// Every classification starts at -1, so a header that matches none of the expected texts
        /// leaves -1 in iFlxp1, iFlxp2 or iFlxdr.
        /// </summary>
        private void Default() {
            try {
                iFlxp1 = -1;
                iFlxp2 = -1;
                iQflx = 0;
                iFlxdr = -1;
                sFlx = new string[] { "", "", "", "", "", "", "" };
                LowEgy = new List<string>();
                UppEgy = new List<string>();
                Enter = new List<string>();
                Leave = new List<string>();
            }
            catch {
                throw;
            }
        }


        /// <summary>
        /// 線束データ読み込み
        /// </summary>
        /// <param name="sb"></param>
        public void Read(StreamBuffer sb) {
            // Buffer order: flux-kind line, detector-shape line, parameter line, an extra line for
            // cylinders only, two skipped lines, then energy rows to the end.
            try {
                Default();

                sb.ClearCount();
                string st = sb.Read("");
                if (st == " **** flux data with 1/cos          **** ") {
                    // 面線束
                    iFlxp1 = 0;
                }
                else if (st == " **** spectra data without 1/cos    **** ") {
                    iFlxp1 = 1;
                }

                st = sb.Read("");
                // iFlxp2 codes the shape as 0 sphere, 1 circular plane, 2 rectangular plane and 3
                // cylinder; only the non-sphere shapes have an axis for GetIFlxDr.
                if (st.IndexOf("sphere detector") > 0) {
                    // 球面線束
                    iFlxp2 = 0;
                }
                else if (st.IndexOf("plane circular detector") > 0) {
                    // 仮円形断面線束
                    iFlxp2 = 1;
                    iFlxdr = GetIFlxDr(st);
                }
                else if (st.IndexOf("plane rectangular detecter") > 0) {
                    // 仮矩形断面線束
                    iFlxp2 = 2;
                    iFlxdr = GetIFlxDr(st);
                }
                else if (st.IndexOf("cylinder detecter") > 0) {
                    // 円筒体の円筒面線束と円筒端面線束
                    iFlxp2 = 3;
                    iFlxdr = GetIFlxDr(st);
                }

                st = sb.Read("");
                // The three-character value at columns 4 to 6 is stored plus one, so a 2 in the
                // file becomes 3.
                iQflx = Int32.Parse(st.Substring(4, 3).Trim()) + 1;

                // These are ten-character fields every 13 columns from column 10. When iFlxp2 is 1
                // or less, which includes -1, the loop stops after four; the other shapes also
                // read the fifth, at column 62.
                for (int i = 0; i < 5; i++) {
                    if (i == 4 && iFlxp2 <= 1) break;
                    sFlx[i] = st.Substring(10 + 13 * i, 10).Trim();
                }

                // Cylinder detectors fill sFlx[5] and sFlx[6] from columns 26 and 53 of one more
                // line.
                if (iFlxp2 == 3) {
                    st = sb.Read("");
                    sFlx[5] = st.Substring(26, 10).Trim();
                    sFlx[6] = st.Substring(53, 10).Trim();
                }

                sb.Read("");
                sb.Read("");

                // Each row holds four 15-character fields at columns 5, 20, 35 and 50, read in the
                // order LowEgy, UppEgy, Enter, Leave.
                while (!sb.EOB()) {
                    st = sb.Read("");
                    LowEgy.Add(st.Substring(5, 15).Trim());
                    UppEgy.Add(st.Substring(20, 15).Trim());
                    Enter.Add(st.Substring(35, 15).Trim());
                    Leave.Add(st.Substring(50, 15).Trim());
                }
            }
            catch (Exception ex) {

                BooleanSwitch tracing = new BooleanSwitch("En_Switch", "");
                if (tracing.Enabled == true) {
                    throw new Exception(String.Format("ERROR: Surface flux results in a load error has occurred. \n\n{0}", ex.ToString()));
                }
                else {
                    throw new Exception(String.Format("面線束の結果読み込みでエラーが発生しました。\n\n{0}", ex.ToString()));

                }
            }
        }

        /// <summary>
        /// The x, y and z markers are checked in that order and must appear after the first column;
        /// -1 means no marker was found.
        /// </summary>
        private int GetIFlxDr(string s) {
            try {

                if (s.IndexOf("**** x ") > 0) return 0;
                if (s.IndexOf("**** y ") > 0) return 1;
                if (s.IndexOf("**** z ") > 0) return 2;
                return -1;

            }
            catch {
                throw;
            }
        }

    }

    public class Direct {
        public int No;
        public string Count;

        public Direct(string line) {
            try {
                No = Int32.Parse(line.Substring(0, 6).Trim());
                Count = line.Substring(7, 15).Trim();
            }
            catch {
                throw;
            }
        }
    }

    public class React {
        public int No;
        public string CntReact;
        public string CntPair;
        public string CntSecond;
        public string CntEsp;
        public string CntEspPair;

        /// <summary>
        /// There are five 15-character counts at columns 7, 22, 37, 52 and 67, so a row must be at
        /// least 82 characters long.
        /// </summary>
        public React(string line) {
            try {
                No = Int32.Parse(line.Substring(0, 6).Trim());
                CntReact = line.Substring(7, 15).Trim();
                CntPair = line.Substring(22, 15).Trim();
                CntSecond = line.Substring(37, 15).Trim();
                CntEsp = line.Substring(52, 15).Trim();
                CntEspPair = line.Substring(67, 15).Trim();

            }
            catch {
                throw;
            }
        }
    }
}
