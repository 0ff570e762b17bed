using System;
using System.IO;
using Xunit;

namespace telroVex.Utility.Tests
{
    /// <summary>
    /// EGSOutput.Read and EGSOutputMesh.Read on files laid out in the columns they read.
    /// </summary>
    public class ResultTests
    {
        /// <summary>
        /// Summary rows put a label left-aligned in 22 columns and the value right-aligned in the
        /// next 10; the reader takes values from these columns.
        /// </summary>
        const string Summary = "{0,-22}{1,10}";
        /// <summary>
        /// Bin rows put two right-aligned 12-wide columns after 5 spaces. A blank line ends the
        /// bins.
        /// </summary>
        const string Bin = "     {0,12}{1,12}";
        const string FluxBin = "     {0,15}{1,15}{2,15}{3,15}";

        static string Lines(params string[] lines)
        {
            return string.Join("\n", lines) + "\n";
        }

        [Fact]
        public void OutputReadsHeaderDepositionFluxAndReactionTables()
        {
            // Each detector block has a header line, three summary lines, three lines that are
            // skipped, then bins up to a blank line.
            string path = PictTests.Write(Lines(
                " Ncount=   1000000",
                " nuclide name = Co-60   ",
                " *         total result           *",
                "detector no.=    1  region no.  =    3",
                string.Format(Summary, " total deposit", "1.2500E+00"),
                string.Format(Summary, " total incident", "2.5000E+00"),
                string.Format(Summary, " factor", "5.0000E-01"),
                "", " heading 2", " heading 3",
                string.Format(Bin, "1.0000E-01", "10"),
                string.Format(Bin, "2.0000E-01", "20"),
                "",
                "detector no.=    2  material no.=    4",
                string.Format(Summary, " a", "1"), string.Format(Summary, " b", "2"), string.Format(Summary, " c", "3"),
                " h1", " h2", " h3",
                string.Format(Bin, "3.0000E-01", "30"),
                "",
                " flux calculation no.=     5",
                " **** flux data with 1/cos          **** ",
                " **** cylinder detecter **** z  ",
                "     -1   " + string.Format("{0,-13}{1,-13}{2,-13}{3,-13}{4,-13}", "1.0", "2.0", "3.0", "4.0", "5.0"),
                string.Format("{0,26}{1,-10}{2,17}{3,-10}", "", "6.0", "", "7.0"),
                " head 1", " head 2",
                string.Format(FluxBin, "0.0", "1.0", "1.5E-03", "2.5E-04"),
                "total",
                " ***  no reaction result          ***",
                " h1", " h2",
                string.Format("{0,6} {1,15}", 1, "9.5E-01"),
                " ************************************",
                " ***  reaction result             ***",
                " h1", " h2",
                string.Format("{0,6} {1,15}{2,15}{3,15}{4,15}{5,15}", 2, "1.0", "2.0", "3.0", "4.0", "5.0")));
            EGSOutput egs = EGSOutput.Read(path);

            Assert.Equal(1000000, egs.NCount);
            Assert.Equal("Co-60", egs.NucName);

            DepoRegion region = egs.ldp[0];
            Assert.Equal(1, region.DetectorNo);
            Assert.Equal(3, region.RegionNo);
            // Values stay as the text in the file; they are not parsed or reformatted.
            Assert.Equal("1.2500E+00", region.TotalDepoEgy);
            Assert.Equal("2.5000E+00", region.TotalInpEgy);
            Assert.Equal("5.0000E-01", region.DepoFactor);
            Assert.Equal(new[] { "1.0000E-01", "2.0000E-01" }, region.Energy);
            Assert.Equal(new[] { "10", "20" }, region.Count);
            DepoMaterial material = egs.ldm[0];
            Assert.Equal(4, material.MaterialNo);
            Assert.Equal(new[] { "30" }, material.Count);

            Flux flux = egs.lflx[0];
            Assert.Equal(5, flux.No);
            Assert.Equal(0, flux.iFlxp1);
            Assert.Equal(3, flux.iFlxp2);
            Assert.Equal(2, flux.iFlxdr);
            Assert.Equal(0, flux.iQflx);
            Assert.Equal(new[] { "1.0", "2.0", "3.0", "4.0", "5.0", "6.0", "7.0" }, flux.sFlx);
            // Enter and Leave are the third and fourth columns of a flux bin row. The "total" line
            // ends the rows.
            Assert.Equal(new[] { "1.5E-03" }, flux.Enter);
            Assert.Equal(new[] { "2.5E-04" }, flux.Leave);

            Assert.Equal("9.5E-01", egs.ldirect[0].Count);
            React react = egs.lreact[0];
            Assert.Equal(2, react.No);
            // CntReact is the first value after the 6-wide number and CntEspPair the fifth.
            Assert.Equal("1.0", react.CntReact);
            Assert.Equal("5.0", react.CntEspPair);
        }

        [Fact]
        public void OutputErrorIsWrappedAndNamesTheFile()
        {
            string path = PictTests.Write(Lines(" Ncount=  not a count"));
            Exception e = Assert.Throws<Exception>(() => EGSOutput.Read(path));
            // Any failure is rethrown as an Exception whose message names the file in parentheses
            // and the inner exception's type.
            Assert.Contains("(" + Path.GetFileName(path) + ")", e.Message);
            Assert.Contains("FormatException", e.Message);
        }

        /// <summary>One row group, ended as the reader describes: the separator, then a blank line.</summary>
        static string MeshGroup(string ylo, string yhi, string lo, string hi, params string[] flux)
        {
            // The label is right-aligned in 36 columns and each bound takes 11, so the reader
            // finds the bounds by position.
            string xs = "{0,36}{1,11} {2,11}";
            return Lines(
                string.Format("   z-mesh = {0,11} {1,11}", "0.0", "1.0"),
                string.Format("   y-mesh = {0,11} {1,11}", ylo, yhi),
                string.Format(xs, "x-low", "0.0", "1.0"),
                string.Format(xs, "x-high", "1.0", "3.0"),
                "   energy flux",
                string.Format("   e-bin  = {0,11} {1,11} {2,11} {3,11}", lo, hi, flux[0], flux[1]),
                string.Format(xs, "error", "0.10", "0.20"),
                " ------------------------------------------------",
                "");
        }

        [Fact]
        public void MeshReadsOneMeshPerHeaderDividedBySourceCount()
        {
            string header = " iq ={0,5} nx ={1,5} ny ={2,5} nz ={3,5} ne ={4,5}";
            // Every flux value is divided by ncases = 1000 and written in E4 form: 2.0E+03 becomes
            // 2.0000E+00. Two row groups cover ny = 2. The second header starts a second mesh.
            string path = PictTests.Write(" ncases =     1000\n\n"
                + string.Format(header, -1, 2, 2, 1, 1) + "\n" + MeshGroup("0.0", "2.0", "0.0", "0.5", "2.0E+03", "5.0E+02")
                + MeshGroup("2.0", "4.0", "0.0", "0.5", "3.0E+03", "4.0E+03")
                + string.Format(header, 0, 2, 1, 1, 1) + "\n" + MeshGroup("0.0", "2.0", "0.5", "1.0", "1.0E+00", "0.0"));
            EGSOutputMesh meshes = EGSOutputMesh.Read(path);

            Assert.Equal(2, meshes.Count);
            Mesh m = meshes[0];
            Assert.Equal(-1, m.iq);
            // The x bounds 0, 1 and 3 join the x-low and x-high columns; the y bounds 0, 2, 4 come
            // from the two groups.
            Assert.Equal(new[] { "0.0", "1.0", "3.0" }, m.GetMesh(0));
            Assert.Equal(new[] { "0.0", "2.0", "4.0" }, m.GetMesh(1));
            Assert.Equal(new[] { "0.0", "0.5" }, m.GetMesh(3));
            Assert.Equal(2, m.GroupCount(0));
            Assert.Equal("2.0000E+00", m.flux[0, 0, 0, 0]);
            Assert.Equal("5.0000E-01", m.flux[0, 0, 0, 1]);
            Assert.Equal("0.20", m.err[0, 0, 0, 1]);
            // The last two indices are y group and x bin: 3.0E+03 / 1000 in the second group,
            // first bin.
            Assert.Equal("3.0000E+00", m.flux[0, 0, 1, 0]);
            Assert.Equal("4.0000E+00", m.flux[0, 0, 1, 1]);
            // Errors are not divided by ncases.
            Assert.Equal("0.10", m.err[0, 0, 1, 0]);
            Assert.Equal("1.0000E-03", meshes[1].flux[0, 0, 0, 0]);
            Assert.Equal("1.0", meshes[1].e[1]);
        }

        [Fact]
        public void MeshErrorIsWrappedAndNamesTheFile()
        {
            string header = " iq ={0,5} nx ={1,5} ny ={2,5} nz ={3,5} ne ={4,5}";
            // The line after the header is too short for the columns the reader cuts from it.
            string path = PictTests.Write(" ncases =     1000\n" + string.Format(header, 0, 2, 1, 1, 1) + "\n   short\n");
            Exception e = Assert.Throws<Exception>(() => EGSOutputMesh.Read(path));
            Assert.Contains("(" + Path.GetFileName(path) + ")", e.Message);
            Assert.Contains("ArgumentOutOfRangeException", e.Message);
        }
    }
}
