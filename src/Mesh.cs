/*
 * Parses a mesh flux result file into a list of Mesh objects, one per block. EGSOutputMesh.Read
 * takes the history count from the first line and drops blank lines. Each line containing "iq ="
 * starts a new block, and the previous block's buffered lines go to Mesh.Read. Mesh.Read walks a
 * block in a fixed order of z, y and ten-column x groups, filling bin boundaries, normalized
 * fluxes and error text.
 */
using System;
using System.Collections.Generic;
using telroVex.Core;
using System.IO;
using System.Diagnostics;

namespace telroVex.Utility
{
    /// <summary>
    /// メッシュ線束結果を取り扱う
    /// </summary>
    public class Mesh
    {
        // 発線数
        public int ncases; 
        public int iq;

        /// <summary>
        /// Bin boundaries as text; each array has one more entry than its bin count, so x[i] and
        /// x[i+1] bound bin i.
        /// </summary>
        public string[] x;
        public string[] y;
        public string[] z;
        public string[] e;

        /// <summary>
        /// Indexed [energy, z, y, x]. A file value of 1.2E+04 with ncases = 1000 is stored as
        /// "1.2000E+01".
        /// </summary>
        public string[, , ,] flux;

        public string[, , ,] err;

        /// <summary>
        /// Every flux value is divided by n in double arithmetic, so zero gives Infinity or NaN
        /// text rather than an exception.
        /// </summary>
        public Mesh(int n)
        {
            try
            {
                ncases = n;
            }
            catch
            {
                throw;
            }
        }
        
        /// <summary>
        /// The first line gives iq and the bin counts nx, ny, nz and ne in five-character fields;
        /// the arrays are sized from them, so the block must match the counts exactly.
        /// </summary>
        public void Read(StreamBuffer sb)
        {

            try
            {

                sb.ClearCount();
                string st = sb.Read("");
                iq = Int32.Parse(st.Substring(5, 5).Trim());

                int nx = Int32.Parse(st.Substring(15, 5).Trim());
                int ny = Int32.Parse(st.Substring(25, 5).Trim());
                int nz = Int32.Parse(st.Substring(35, 5).Trim());
                int ne = Int32.Parse(st.Substring(45, 5).Trim());

                x = new string[nx + 1];
                y = new string[ny + 1];
                z = new string[nz + 1];
                e = new string[ne + 1];
                flux = new string[ne, nz,ny, nx];
                err = new string[ne, nz, ny, nx];

                // At most ten x bins fit on a line, so each (z, y) pair repeats in ceil(nx / 10)
                // groups; nx = 23 gives 3.
                int xcnt = (int)(Math.Ceiling((double)nx / 10));


                for (int i = 0; i < nz; i++)
                {
                    for (int j = 0; j < ny; j++)
                    {
                        for (int k = 0; k < xcnt; k++)
                        {

                            // メッシュ位置のZ座標の区間
                            st = sb.Read("");
                            // The z and y bounds are re-read in every group and overwrite the same
                            // entries.
                            z[i] = st.Substring(12, 11).Trim();
                            z[i + 1] = st.Substring(24, 11).Trim();

                            // メッシュ位置のY座標の区間
                            st = sb.Read("");
                            y[j] = st.Substring(12, 11).Trim();
                            y[j + 1] = st.Substring(24, 11).Trim();

                            // 1行で出力できる最大メッシュ数は10
                            int cnt = 10; 

                            // 最後の行検索
                            if (k == xcnt - 1)
                            {
                                // For the last group with nx = 23 and k = 2, cnt = 23 - 20 = 3;
                                // with nx = 20 the last group gets cnt = 10.
                                cnt = (nx - (k*10));
                            }

                            // メッシュ位置のX座標の区間
                            st = sb.Read("");
                            for (int m = 0; m < cnt; m++)
                            {
                                // The first x line gives lower bounds and the second gives upper
                                // bounds; with k = 2 and cnt = 3 they fill x[20..22] and
                                // x[21..23].
                                x[(k * 10) + m] = st.Substring(36 + (12 * m), 11).Trim();
                            }
                            st = sb.Read("");
                            for (int m = 0; m < cnt; m++)
                            {
                                x[(k * 10) + m + 1] = st.Substring(36 + (12 * m), 11).Trim();
                            }

                            // メッシュ線束行
                            st = sb.Read("");

                            // Each energy bin has one flux line, which also carries the energy
                            // bounds at columns 12 and 24, then one error line with the same
                            // column layout.
                            for (int l = 0; l < ne; l++)
                            {
                                st = sb.Read("");
                                e[l] = st.Substring(12, 11).Trim();
                                e[l+1] = st.Substring(24, 11).Trim();

                                for (int m = 0; m < cnt; m++)
                                {
                                    double dd = double.Parse(st.Substring(36 + (12 * m), 11).Trim()) / this.ncases;
                                    flux[l, i, j, (k * 10) + m] = dd.ToString("0.0000E+00");

                                }
                            
                                st = sb.Read("");

                                for (int m = 0; m < cnt; m++)
                                {
                                    err[l, i, j, (k * 10) + m] = st.Substring(36 + (12 * m), 11).Trim();
                                }
                            
                            }


                            // Every group ends with the separator line; the blank line after it
                            // was already dropped by the caller.
                            st = sb.Read("");     // メッシュ区切り
                        }
                    }
                }


            }
            catch(Exception ex)
            {
                BooleanSwitch tracing = new BooleanSwitch("En_Switch", "");
                if (tracing.Enabled == true)
                {
                    throw new Exception(String.Format("ERROR: Mesh flux results in a load error has occurred. \n\n{0}", ex.ToString()));
                }
                else
                {
                    throw new Exception(String.Format("メッシュ線束の結果読み込みでエラーが発生しました。\n\n{0}", ex.ToString()));

                }
            }
        }

        /// <summary>
        /// Index 0 to 3 gives the x, y, z or energy bin count (boundaries minus one); any other
        /// index gives 0.
        /// </summary>
        public int GroupCount(int index)
        {
            try
            {
                if (index == 0) return x.Length - 1;
                if (index == 1) return y.Length - 1;
                if (index == 2) return z.Length - 1;
                if (index == 3) return e.Length - 1;

                return 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same index mapping as GroupCount and returns the boundary array itself, or
        /// null.
        /// </summary>
        public string[] GetMesh(int index)
        {
            try
            {
                if (index == 0) return x;
                if (index == 1) return y;
                if (index == 2) return z;
                if (index == 3) return e;

                return null;
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// メッシュ線束結果
    /// </summary>
    public class  EGSOutputMesh : List<Mesh> {

        public string FileName;

        /// <summary>
        /// The first line must hold the history count after its first nine characters; this count
        /// is shared by every Mesh in the file.
        /// </summary>
        public static EGSOutputMesh Read(string fileName) {
            // ファイルを開く
            try
            {
                EGSOutputMesh egs = new EGSOutputMesh();
                egs.FileName = fileName;
                int ncases = 0;

                StreamBuffer sb = new StreamBuffer();


                // 読み込み実行
                using (StreamReader sr = new StreamReader(fileName))
                {

                    string line = sr.ReadLine();
                    ncases = Int32.Parse(line.Remove(0, 9).Trim());


                    while (!sr.EndOfStream)
                    {

                        line = sr.ReadLine();

                        if (line.IndexOf("iq =") > 0)
                        {
                            // At the first header Count is zero, so a block is parsed only when
                            // the next header or end of file completes it.
                            if (sb.Count > 0)
                            {
                                Mesh m = new Mesh(ncases);
                                m.Read(sb);
                                egs.Add(m);
                                // The buffer is cleared before the new header is added, so each
                                // Mesh.Read gets its own header as the first line.
                                sb.Clear();
                            }
                            sb.Add(line);


                        }
                        else
                        {
                            if (line.Trim() != "") sb.Add(line);
                        }

                    }


                    if (sb.Count > 0)
                    {
                        Mesh m = new Mesh(ncases);
                        m.Read(sb);
                        egs.Add(m);
                    }


                }
                return egs;
            }
            catch (Exception ex)
            {
                BooleanSwitch tracing = new BooleanSwitch("En_Switch", "");
                if (tracing.Enabled == true)
                {
                    throw new Exception(String.Format("Mesh area flux of error occurred loading file ({0}). \n\n{1}", Path.GetFileName(fileName),ex.ToString()));
                }
                else
                {
                    throw new Exception(String.Format("メッシュ線束結果ファイル({0})の読み込みでエラーが発生しました\n\n{1}",  Path.GetFileName(fileName) , ex.ToString()));

                }
            }
        }
    }


}
