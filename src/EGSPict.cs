/*
 * Reads a particle data file into the inherited zone model. GetFormat checks the first line to
 * choose free, CSV or fixed-column layout, to turn life time on, and to pick EGS or GSTA geometry.
 * GetBuffer then turns the file into one flat token stream, and Read consumes it in order:
 * geometry bodies into Geoms, zones into this collection (or generated cylinder, slab or sphere
 * cells for GSTA), one material per zone, then particle records grouped into ParticleHistory lists
 * of ParticleInfos segments. The format fields are state shared by the constructors, GetFormat,
 * GetBuffer and Read, so they must be set before GetBuffer picks its reader. GetMaxLife scans the
 * particles once Read has loaded them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using OpenTK;
using telroVex.Core;

namespace telroVex.Utility
{
    // EGSPICTを利用するためのクラス
    public class EGSPict : Zones
    {
        /// <summary>
        /// EGS Pict ファイルのフォーマットがフリーなのかCSVなのかを指定
        /// </summary>
        public int PictFormat;
        /// <summary>
        /// EGS Pict ファイルのジオメトリーがEGSの形状情報かGSTAの形状情報かを指定
        /// </summary>
        public int GeomFormat;
        /// <summary>
        /// EGS Pict ファイルのジオメトリーがGSTAの形状情報だった場合の形状情報
        /// </summary>
        public int GSTAFormat;
        /// <summary>
        /// 寿命計算の有無
        /// </summary>
        public bool EnableLife;

        /// <summary>
        /// EGS Pict粒子情報の格納
        /// </summary>
        public List<ParticleHistory> Particle;

        // デフォルトコンストラクタ
        public EGSPict()
        {
            // Default setup: PictFormat 2 sends GetBuffer to the fixed-column reader unless the
            // header line names FREE or CSV, and geometry is read as EGS bodies unless the header
            // names GSTA.
            try
            {
                PictFormat = 2;
                GeomFormat = 0;
                GSTAFormat = 0;
                EnableLife = false;
                Particle = new List<ParticleHistory>();
            }
            catch { throw; }
        }
        // パラメータ指定コンストラクタ
        public EGSPict(int iGeomFormat)
        {
            // PictFormat starts at 0 (free format) here. A negative iGeomFormat makes Read skip
            // the header check, read the file with GetBufferFree and 0 as its second argument, and
            // expect bodies, zones and materials with no MSTA or MEND markers. A value of 0 or 1
            // is only a starting value, which the header line can raise to 1.
            try
            {
                PictFormat = 0;
                GeomFormat = iGeomFormat;
                GSTAFormat = 0;
                EnableLife = false;
                Particle = new List<ParticleHistory>();
            }
            catch { throw; }
        }

        // データ種別判定
        private void GetFormat(string fileName)
        {
            try
            {
                using (StreamReader stream = new StreamReader(fileName))
                {
                    // Only the first line is examined, uppercased, and each keyword is a substring
                    // test. CSV is checked after FREE, so a line holding both gives 1, and a line
                    // holding neither keeps the constructor's PictFormat. These tests only ever
                    // switch to CSV, life time on, or GSTA, and never back.
                    string buff = stream.ReadLine().ToUpper();
                    if (buff.IndexOf("FREE") > -1) PictFormat = 0;
                    if (buff.IndexOf("CSV") > -1) PictFormat = 1;
                    if (buff.IndexOf("TIME") > -1) EnableLife = true;
                    if (buff.IndexOf("GSTA") > -1) GeomFormat = 1;
                }
            }
            catch { throw; }
        }
        // ファイル読み込みデータ種別判定
        private StreamBuffer GetBuffer(string fileName)
        {
            try
            {
                StreamBuffer buff = new StreamBuffer();
                // A negative GeomFormat ignores PictFormat and passes 0 to GetBufferFree. Every
                // other case passes 1, the same value GetBufferFixed uses as a count of leading
                // lines to skip, which drops the header line that GetFormat read.
                if (GeomFormat < 0)
                {
                    buff.GetBufferFree(fileName, 0);
                }
                else
                {
                    // PictFormat 0 means free format and 1 means CSV (third argument false). Any
                    // other value, such as the default 2, uses the fixed-column reader, which
                    // builds its own buffer, so the one created above is dropped.
                    if (PictFormat == 0)
                    {
                        buff.GetBufferFree(fileName, 1);
                    }
                    else if (PictFormat == 1)
                    {
                        buff.GetBufferCSV(fileName, 1, false);
                    }
                    else
                    {
                        return GetBufferFixed(fileName, 1);
                    }
                }
                return buff;
            }
            catch { throw; }
        }
        // 固定書式（送り無し）ファイル読み込み用
        public StreamBuffer GetBufferFixed(string fileName, int header)
        {
            // Produces the token stream Read expects, from two layouts. Everything up to the line
            // ending in MEND is split into uppercased tokens; after that, each record line is cut
            // by its first character and by fixed column positions.
            StreamBuffer buff = new StreamBuffer();
            try
            {
                using (StreamReader stream = new StreamReader(fileName))
                {
                    string line;
                    // Header lines are discarded unread. Read passes 1 through GetBuffer to drop
                    // the line GetFormat inspected.
                    for (int i = 0; i < header; i++)
                    {
                        line = stream.ReadLine();
                    }
                    while ((line = stream.ReadLine()) != null)
                    {
                        // Tokens are uppercased so that Read's checks for keywords such as RPP,
                        // END, MSTA and MEND match whatever case the file used.
                        List<string> lins = line.StringToStringsWithSpace();
                        string buffer = "";
                        foreach (string lin in lins)
                        {
                            buffer = lin.ToUpper();
                            buff.Add(buffer);
                        }
                        // buffer holds the last token of the line, so the switch to column parsing
                        // happens only when MEND ends a line, and a blank line leaves buffer
                        // empty. MEND itself stays in the stream for Read's skip loop.
                        if (buffer == "MEND")
                        {
                            break;
                        }
                    }
                    while ((line = stream.ReadLine()) != null)
                    {
                        // Every line from here on needs at least one character, because the first
                        // character is taken as the record type.
                        string head = line.Substring(0, 1);
                        if (head == "9")
                        {
                            // A type-9 line becomes two tokens: 9, then -1 or 1 from columns 1-5,
                            // which Read stores as the history's Latch. For example, '9   -1'
                            // gives 9, -1, while a line holding only '9' gives 9, 1.
                            buff.Add(head);
                            if (line.Length > 5 && line.Substring(1, 5).Trim() == "-1")
                            {
                                buff.Add("-1");
                            }
                            else
                            {
                                buff.Add("1");
                            }
                        }
                        else if (head == "4" || head == "5" || head == "6")
                        {
                            // Type 4, 5 and 6 lines are sliced at fixed widths: x, y and z in
                            // three 13-character fields from column 1, energy in 10 from column
                            // 40, zone in 4 from column 50, and weight in 10 from column 54. The
                            // line must reach column 63, or 75 when life time is on, or Substring
                            // throws.
                            buff.Add(head);
                            buff.Add(line.Substring(1, 13));
                            buff.Add(line.Substring(14, 13));
                            buff.Add(line.Substring(27, 13));
                            buff.Add(line.Substring(40, 10));
                            buff.Add(line.Substring(50, 4));
                            // A blank weight field becomes 1, so Read always finds a weight token;
                            // without it, every later token would shift by one.
                            if (line.Substring(54, 10).Trim() != "")
                            {
                                buff.Add(line.Substring(54, 10).Trim());
                            }
                            else
                            {
                                buff.Add("1");
                            }
                            // The life time field is emitted only when GetFormat saw TIME,
                            // matching Read's choice between one and two trailing string tokens
                            // per point.
                            if (EnableLife) buff.Add(line.Substring(64, 12));
                        }
                        else
                        {
                            // Other lines fall back to whitespace tokens, such as the 0 record
                            // opening a history: '0 12' gives 0 and 12.
                            List<string> lins = line.StringToStringsWithSpace();
                            string buffer = "";
                            foreach (string lin in lins)
                            {
                                buffer = lin.ToUpper();
                                buff.Add(buffer);
                            }
                        }
                    }
                }
                return buff;
            }
            catch { throw; }
        }
        public void Read(string fileName)
        {
            try
            {
                // GetFormat must run before GetBuffer, because it sets PictFormat, EnableLife and
                // GeomFormat, which choose the reader and the column layout. Read appends to
                // Geoms, this zone list and Particle without clearing them, so a second call adds
                // to the data already held.
                if (GeomFormat >= 0)
                {
                    GetFormat(fileName);
                }
                StreamBuffer buff = GetBuffer(fileName);
                string str, header;
                if (GeomFormat == 0 || GeomFormat < 0)
                {
                    // Body section. Tokens are consumed strictly in order, and C# evaluates
                    // constructor arguments left to right, so each keyword must be followed by an
                    // integer body number and exactly the count of values its constructor reads;
                    // for example, RPP takes 6 numbers and SPH takes 4.
                    while (!buff.EOB())
                    {
                        str = buff.Read("");     // 形状番号1(Ashtars数値)
                        // END closes the body list; a buffer that runs out first simply ends the
                        // loop.
                        if (str == "END")
                        {
                            break;
                        }
                        else if (str == "RPP")
                        {
                            // 1 ゾーン(0) : Ashtarsの形状番号(int)
                            // 2-7 形状パラメータ(0-5) : dobule値
                            //   x方向開始位置
                            //   x方向長さ
                            //   y方向開始位置
                            //   y方向長さ
                            //   z方向開始位置
                            //   z方向長さ
                            Geoms.Add(new RPP(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "RCC")
                        {
                            // RCC, ELL and TOR take 7 numbers after the body number, TRC takes 8,
                            // HEX 10, BOX, REC, WED and GEL 12, and TEC 13.
                            Geoms.Add(new RCC(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "SPH")
                        {
                            Geoms.Add(new SPH(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "TRC")
                        {
                            Geoms.Add(new TRC(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "TOR")
                        {
                            // TOR's final value is read through ReadIntWithDbl rather than
                            // ReadDouble.
                            Geoms.Add(new TOR(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadIntWithDbl("")));
                        }
                        else if (str == "BOX")
                        {
                            Geoms.Add(new BOX(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "REC")
                        {
                            Geoms.Add(new REC(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "TEC")
                        {
                            Geoms.Add(new TEC(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "ELL")
                        {
                            Geoms.Add(new ELL(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "WED")
                        {
                            Geoms.Add(new WED(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "ARB")
                        {
                            // ARB reads 24 numbers through ReadDouble and then six values through
                            // ReadIntWithDbl.
                            Geoms.Add(new ARB(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadIntWithDbl(""), buff.ReadIntWithDbl(""), buff.ReadIntWithDbl(""), buff.ReadIntWithDbl(""), buff.ReadIntWithDbl(""), buff.ReadIntWithDbl("")));
                        }
                        else if (str == "HAF")
                        {
                            Geoms.Add(new HAF(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "HEX")
                        {
                            Geoms.Add(new HEX(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else if (str == "GEL")
                        {
                            Geoms.Add(new GEL(buff.ReadInt(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble("")));
                        }
                        else
                        {
                            // The En_Switch diagnostic switch only picks English or Japanese text.
                            // Either way an unknown keyword ends Read with an exception, since the
                            // number of tokens it owns is unknown.
                            BooleanSwitch sw = new BooleanSwitch("En_Switch", "");
                            if (sw.Enabled)
                            {
                                throw new Exception(string.Format("ERROR: Shape type [{0}] does not exist in the EGS CG.", str));
                            }
                            else
                            {
                                throw new Exception(string.Format("形状種類[{0}]はEGS CGに存在しません。", str));
                            }
                        }
                    }
                    // Zone section. Numbers seen before any Z token collect in this Z0000 zone. A
                    // part or zone is stored only once it holds at least one entry, so empty
                    // groups are dropped.
                    Zone zone0 = new Zone("Z0000");
                    ZoneFine zoneF0 = new ZoneFine();
                    int iZone = 0;
                    while (!buff.EOB())
                    {
                        str = buff.Read("");     // ゾーン番号(Ashtars数値)
                        if (str == "END")
                        {
                            break;
                        }
                        else if (str.Substring(0, 1) == "Z")
                        {
                            // A token starting with Z closes the current part and zone and opens a
                            // new zone named by the token. For example, 'Z0003 1 -2 OR 4' gives
                            // one zone with parts {1, -2} and {4}.
                            if (zoneF0.Count > 0)
                                zone0.Add(zoneF0);
                            zoneF0 = new ZoneFine();
                            if (zone0.Count > 0)
                                Add(zone0);
                            zone0 = new Zone(str);
                        }
                        else if (str == "OR" || str == "or" || str == "Or" || str == "oR")
                        {
                            // OR, in any letter case, closes the current part, so the following
                            // numbers form a new part of the same zone.
                            if (zoneF0.Count > 0)
                                zone0.Add(zoneF0);
                            zoneF0 = new ZoneFine();
                        }
                        else if (str.TryStrToInt(ref iZone))
                        {
                            // Body numbers keep their sign; the generated GSTA cells below store
                            // the neighbouring body's number negated in the same way.
                            zoneF0.Add(iZone);
                        }
                        else
                        {
                            BooleanSwitch sw = new BooleanSwitch("En_Switch", "");
                            if (sw.Enabled)
                            {
                                throw new Exception(string.Format("ERROR: Found in CG space loading an unknown character [{0}].", str));
                            }
                            else
                            {
                                throw new Exception(string.Format("CG領域情報の読み込みで不明な文字[{0}]が見つかりました。", str));
                            }
                        }
                    }
                    // The last part and zone have no closing token after them, so they are flushed
                    // here.
                    if (zoneF0.Count > 0)
                        zone0.Add(zoneF0);
                    if (zone0.Count > 0)
                        Add(zone0);
                    // Drops the token that follows the zone END. A negative GeomFormat skips this,
                    // since its materials follow END directly.
                    if (GeomFormat >= 0)
                    {
                        str = buff.Read("");
                    }
                }
                else if (GeomFormat == 1)
                {
                    // GSTA geometry is generated rather than listed. The keyword picks
                    // cylindrical, rectangular or spherical cells, and GSTAFormat records which
                    // one (0, 1 or 2) so the material step knows whether to drop an extra token.
                    str = buff.Read("");
                    if (str == "CYLS")
                    {
                        //
                        // 円柱セルの指定
                        // セルと円柱の比較
                        // セルはセルの境界面の位置を与える
                        // 半径(n個)、高さ(m+1個)
                        //
                        GSTAFormat = 0;
                        // CYLS reads R radii and Z heights, both used in file order. Each of the
                        // Z-1 layers gets R cells numbered iZone = i + j*R + 1: with R=2 and Z=3,
                        // the first layer holds cells 1 and 2 and the second holds 3 and 4.
                        int R = buff.ReadInt(""), Z = buff.ReadInt("");
                        double[] r = new double[R], z = new double[Z];
                        for (int i = 0; i < R; i++)
                        {
                            r[i] = buff.ReadDouble("");
                        }
                        for (int i = 0; i < Z; i++)
                        {
                            z[i] = buff.ReadDouble("");
                        }

                        for (int j = 0; j < Z - 1; j++)
                        {
                            for (int i = 0; i < R; i++)
                            {
                                int iZone = i + j * R + 1;
                                // The third and sixth numbers are the layer's lower z and its
                                // thickness z[j+1]-z[j]; the last is the radius r[i].
                                Geoms.Add(new RCC(iZone, 0, 0, z[j], 0, 0, z[j + 1] - z[j], r[i]));
                                Zone zone0 = new Zone(string.Format("Z{0:0000}", iZone));
                                ZoneFine zoneF0 = new ZoneFine(iZone);
                                // The cell with i 0 is its body alone. Every other cell also holds
                                // the negated number iZone-1, the previous ring in the same layer,
                                // so cell 4 above is {4, -3}.
                                if (i != 0)
                                    zoneF0.Add((iZone - 1) * -1);
                                zone0.Add(zoneF0);
                                Add(zone0);
                            }
                        }
                    }
                    else if (str == "SLAB")
                    {
                        //
                        // 角柱セルの指定
                        // セルとSLABの比較
                        // セルはセルの境界面の位置を与える
                        // X座標(n個)、Y座標(m個)、高さ（l個）
                        //
                        GSTAFormat = 1;
                        // SLAB reads LX, MY and NZ boundary counts and then the coordinates. These
                        // are sorted ascending below, so file order does not matter, and the cells
                        // are the (LX-1)(MY-1)(NZ-1) gaps between neighbouring values.
                        int LX = buff.ReadInt(""), MY = buff.ReadInt(""), NZ = buff.ReadInt("");
                        double[] x = new double[LX], y = new double[MY], z = new double[NZ];
                        for (int i = 0; i < LX; i++)
                        {
                            x[i] = buff.ReadDouble("");
                        }
                        for (int i = 0; i < MY; i++)
                        {
                            y[i] = buff.ReadDouble("");
                        }
                        for (int i = 0; i < NZ; i++)
                        {
                            z[i] = buff.ReadDouble("");
                        }
                        //
                        // ソート
                        //
                        for (int i = 0; i < x.Length - 1; i++)
                        {
                            // Pairwise exchange sort: each outer pass leaves the smallest
                            // remaining value at index i. The y and z loops do the same.
                            for (int j = i + 1; j < x.Length; j++)
                            {
                                if (x[i] > x[j])
                                {
                                    double buf = x[i];
                                    x[i] = x[j];
                                    x[j] = buf;
                                }
                            }
                        }
                        for (int i = 0; i < y.Length - 1; i++)
                        {
                            for (int j = i + 1; j < y.Length; j++)
                            {
                                if (y[i] > y[j])
                                {
                                    double buf = y[i];
                                    y[i] = y[j];
                                    y[j] = buf;
                                }
                            }
                        }
                        for (int i = 0; i < z.Length - 1; i++)
                        {
                            for (int j = i + 1; j < z.Length; j++)
                            {
                                if (z[i] > z[j])
                                {
                                    double buf = z[i];
                                    z[i] = z[j];
                                    z[j] = buf;
                                }
                            }
                        }
                        //
                        // Geometry&Zone作成
                        //
                        for (int k = 0; k < NZ - 1; k++)
                        {
                            for (int j = 0; j < MY - 1; j++)
                            {
                                for (int i = 0; i < LX - 1; i++)
                                {
                                    // Cells are numbered with x fastest, then y, then z, starting
                                    // at 1. With LX=MY=NZ=3 (2×2×2 cells), i=j=k=1 gives 1 + 2 + 4
                                    // + 1 = 8, the last cell.
                                    int iZone = i + j * (LX - 1) + k * (MY - 1) * (LX - 1) + 1;
                                    // Each body gets the lower and upper bound of the cell on
                                    // every axis, and its zone is that single body.
                                    Geoms.Add(new RPP(iZone, x[i], x[i + 1], y[j], y[j + 1], z[k], z[k + 1]));
                                    Zone zone0 = new Zone(string.Format("Z{0:0000}", iZone));
                                    zone0.Add(new ZoneFine(iZone));
                                    Add(zone0);
                                }
                            }
                        }
                    }
                    else if (str == "SPHR")
                    {
                        //
                        // 球セルの指定
                        //
                        GSTAFormat = 2;
                        // SPHR reads R radii, used in file order, all about the origin. Cell 1 is
                        // sphere 1, and each later cell i+1 holds sphere i+1 together with sphere
                        // i negated.
                        int R = buff.ReadInt("");
                        double[] r = new double[R];
                        for (int i = 0; i < R; i++)
                        {
                            r[i] = buff.ReadDouble("");
                        }
                        //
                        // Geometry&Zone作成
                        //
                        for (int i = 0; i < R; i++)
                        {
                            int iZone = i + 1;
                            Geoms.Add(new SPH(iZone, 0, 0, 0, r[i]));
                            Zone zone0 = new Zone(string.Format("Z{0:0000}", iZone));
                            ZoneFine zoneF0 = new ZoneFine(iZone);
                            if (i != 0) zoneF0.Add((iZone - 1) * -1);
                            zone0.Add(zoneF0);
                            Add(zone0);
                        }

                    }
                }

                if (GeomFormat >= 0)
                {
                    // Skips every token up to and including MSTA, so anything between the geometry
                    // and the material list is ignored.
                    while (!buff.EOB())
                    {
                        if (buff.Read("") == "MSTA")
                        {
                            break;
                        }
                    }
                }
                //
                // ここでGSTAの形状を指摘した場合、 MSTAをreadしてはいけない。
                //
                if (GeomFormat >= 0)
                {
                    // Drops the token right after MSTA.
                    str = buff.Read("");
                }
                // CYLS and SLAB cells drop one more token before the materials; SPHR and EGS
                // geometry go straight to them.
                if (GeomFormat == 1 && (GSTAFormat == 0 || GSTAFormat == 1)) buff.Read("");
                // Materials are taken in zone order, one integer per zone, so the list must hold
                // at least as many values as zones were built.
                for (int i = 0; i < Count; i++)
                {
                    this[i].Material = buff.ReadInt("");
                }

                if (GeomFormat >= 0)
                {
                    // Everything after the materials up to and including MEND is skipped; the
                    // particle records start after it.
                    while (!buff.EOB())
                    {
                        if (buff.Read("") == "MEND")
                        {
                            break;
                        }
                    }
                }

                // A history number of 0 is only a placeholder. Each "0" record starts a new
                // history, and only non-empty histories are kept. Points before the first "0" go
                // into this placeholder. A segment still open at a "0" ends with its history.
                ParticleHistory particleHistory = new ParticleHistory(0);
                // particleInfos is the open segment of points. It joins the current history only
                // when a -1 record, a 0 record or the end of the buffer closes it.
                ParticleInfos particleInfos = new ParticleInfos();
                while (!buff.EOB())
                {
                    header = buff.Read("");     // header(Ashtars数値)
                    if (header == "0")
                    {
                        if (particleInfos.Count > 0)
                            particleHistory.Add(particleInfos);
                        if (particleHistory.Count > 0)
                            Particle.Add(particleHistory);
                        // The number after 0 becomes the new history's No, so '0 12' opens history
                        // 12.
                        particleHistory = new ParticleHistory(buff.ReadInt(""));
                        particleInfos = new ParticleInfos();
                    }
                    else if (header == "9")
                    {
                        // The EOB check lets a trailing 9 with no value pass. Otherwise the next
                        // token, 1 or -1 from the fixed reader, becomes the current history's
                        // Latch and replaces any earlier value.
                        if (!buff.EOB())
                        {
                            particleHistory.Latch = buff.ReadInt("");
                        }
                    }
                    else if (header == "-1")
                    {
                        // -1 splits a history into separate segments without starting a new
                        // history; an empty segment, as from two -1 records in a row, is not
                        // stored.
                        if (particleInfos.Count > 0)
                            particleHistory.Add(particleInfos);
                        particleInfos = new ParticleInfos();
                    }
                    else if (header == "4" || header == "5" || header == "6")
                    {
                        // Each point is x, y, z, energy and zone, then weight and life time as raw
                        // strings that ParticleInfo parses. Without TIME no life time token is
                        // read and "0.0" is passed instead, so the token count per point must
                        // agree with EnableLife.
                        if (EnableLife)
                        {
                            particleInfos.Add(new ParticleInfo(int.Parse(header), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadInt(""), buff.Read(""), buff.Read("")));
                        }
                        else
                        {
                            particleInfos.Add(new ParticleInfo(int.Parse(header), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadDouble(""), buff.ReadInt(""), buff.Read(""), "0.0"));
                        }
                    }
                    else
                    {
                        BooleanSwitch sw = new BooleanSwitch("En_Switch", "");
                        if (sw.Enabled)
                        {
                            throw new Exception(string.Format("ERROR: An unknown character [{0}] is found in the particle load.", header));
                        }
                        else
                        {
                            throw new Exception(string.Format("粒子情報の読み込みで不明な文字[{0}]が見つかりました。", header));
                        }
                    }
                }
                // The last segment and history end with the buffer rather than with a record, so
                // they are stored here.
                if (particleInfos.Count > 0)
                    particleHistory.Add(particleInfos);
                if (particleHistory.Count > 0)
                    Particle.Add(particleHistory);
            }
            catch { throw; }
        }
        /// <summary>
        /// EGS Pictから寿命の最大値の取得
        /// </summary>
        /// <returns>寿命の最大値</returns>
        public double GetMaxLife()
        {
            try
            {
                // Returns the largest LifeTime over every point of every history, or 1.0e+30 when
                // the result is 0, as when no points are loaded or the file had no TIME column.
                // For example, life times 2.5, 7.0 and 4.0 give 7.0.
                double maxLife = 0.0;
                foreach (ParticleHistory history in Particle)
                {
                    foreach (ParticleInfos infos in history)
                    {
                        foreach (ParticleInfo info in infos)
                        {
                            // While the running value is exactly 0, the next life time is taken
                            // outright rather than compared, so 0 followed by -3 gives -3.
                            if (maxLife == 0.0)
                            {
                                maxLife = info.LifeTime;
                            }
                            else
                            {
                                maxLife = Math.Max(maxLife, info.LifeTime);
                            }
                        }
                    }
                }
                if (maxLife == 0.0) return 1.0e+30;
                return maxLife;
            }
            catch { throw; }
        }
    }

    // 軌道上の粒子情報を格納するクラス
    public class ParticleInfo
    {
        /// <summary>
        /// 粒子種
        /// </summary>
        public int Kind;
        /// <summary>
        /// 現在の位置情報
        /// </summary>
        public Vector3d p;
        /// <summary>
        /// エネルギー情報
        /// </summary>
        public double Energy;
        /// <summary>
        /// 現在いるゾーン
        /// </summary>
        public int Zone;
        /// <summary>
        /// 重み
        /// </summary>
        public double Weight;
        /// <summary>
        /// 寿命
        /// </summary>
        public double LifeTime;

        /// <summary>
        /// パラメータ指定コンストラクタ
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="px"></param>
        /// <param name="py"></param>
        /// <param name="pz"></param>
        /// <param name="ener"></param>
        /// <param name="iz"></param>
        /// <param name="dw"></param>
        /// <param name="lt"></param>
        public ParticleInfo(int kind, double px, double py, double pz, double ener, int iz, string dw, string lt)
        {
            try
            {
                Kind = kind;
                p = new Vector3d(px, py, pz);
                Energy = ener;
                Zone = iz;
                // Weight starts at 1.0 and LifeTime at 0.0 before the strings are parsed, so each
                // keeps that value whenever TryStrToDouble does not assign through its ref
                // argument.
                Weight = 1.0;
                dw.TryStrToDouble(ref Weight);
                LifeTime = 0.0;
                lt.TryStrToDouble(ref LifeTime);
            }
            catch { throw; }
        }
        /// <summary>
        /// パラメータ指定コンストラクタ(重数、既存粒子利用)
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="pin"></param>
        /// <param name="energy"></param>
        /// <param name="zone"></param>
        /// <param name="weight"></param>
        /// <param name="lifeTime"></param>
        public ParticleInfo(int kind, Vector3d pin, double energy, int zone, double weight, double lifeTime)
        {
            try
            {
                // Builds a point from values already parsed. Vector3d is an OpenTK struct, so pin
                // is copied into p.
                Kind = kind;
                p = pin;
                Energy = energy;
                Zone = zone;
                Weight = weight;
                LifeTime = lifeTime;
            }
            catch { throw; }
        }
    }
    /// <summary>
    /// One unbroken run of points within a history, ended in Read by a -1 or 0 record or the end of
    /// the data.
    /// </summary>
    public class ParticleInfos : List<ParticleInfo>
    {
        public Vector3d[] Vector3dArray()
        {
            try
            {
                // Positions come out in list order; an empty segment gives an empty array.
                Vector3d[] vector3ds = new Vector3d[Count];
                for (int i = 0; i < Count; i++)
                {
                    vector3ds[i] = this[i].p;
                }
                return vector3ds;
            }
            catch { throw; }
        }
    }
    /// <summary>
    /// One history from Read: its segments in file order, the number read after its 0 record, and
    /// the Latch from its 9 record.
    /// </summary>
    public class ParticleHistory : List<ParticleInfos>
    {
        /// <summary>
        /// 0 for the placeholder history that collects points seen before the first 0 record.
        /// </summary>
        public int No;
        /// <summary>
        /// Backing store for Latch; it stays 0 when no 9 record has set it.
        /// </summary>
        private int latch;

        public ParticleHistory(int n)
        {
            try
            {
                No = n;
            }
            catch { throw; }
        }
        public int Latch
        {
            get
            {
                return latch;
            }
            set
            {
                latch = value;
            }
        }
    }
}
