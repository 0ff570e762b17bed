using System;
using System.IO;
using System.Linq;
using OpenTK;
using Xunit;

namespace telroVex.Utility.Tests
{
    /// <summary>
    /// EGSPict.Read over its file formats, and GetMaxLife.
    /// </summary>
    public class PictTests
    {
        internal static string Write(string text)
        {
            string path = Path.GetTempFileName();
            // Verbatim test strings may carry CRLF depending on how the source was checked out, so
            // line ends are set to LF. This keeps the file bytes the same on every machine.
            File.WriteAllText(path, text.Replace("\r\n", "\n"));
            return path;
        }

        static EGSPict Read(string text)
        {
            EGSPict pict = new EGSPict();
            pict.Read(Write(text));
            return pict;
        }

        [Fact]
        public void FreeFormatReadsBodiesZonesMaterialsAndHistories()
        {
            // Free format: tokens are split on spaces. The material block gives a count, then
            // MSTA, a count and one number per zone, then MEND.
            EGSPict pict = Read(@"EGS PICT FREE
RPP 1 -10 10 -10 10 -10 10
SPH 2 0 0 0 5
TOR 3 0 0 0 3 1 0 0 3.
ARB 4 0 0 0 2 0 0 2 2 0 0 2 0 0 0 2 2 0 2 2 2 2 0 2 2 1234. 5678. 1265. 2376. 3487. 4158.
END
Z001 +1 -2 -3
Z002 +2 OR +3
END
2
MSTA
2
1 0
MEND
0 7
4 0.0 0.0 -9.0 1.25 1 0.5
4 0.0 0.0 0.0 1.00 2 0.5
-1
5 1.0 2.0 3.0 0.3 2 x
9 -1
0 8
6 1 1 1 0.1 2 1
");
            Assert.Equal(new[] { "RPP", "SPH", "TOR", "ARB" }, pict.Geoms.Select(g => g.Name()));
            // Data holds the values after the body number, so the torus's closing "3." sits at
            // index 7.
            Assert.Equal(3, pict.Geoms.IndexOf(3).Data[7]);
            // The ARB has 8 vertices of 3 coordinates (indices 0..23) followed by 6 face numbers,
            // so the last face 4158 is index 29.
            Assert.Equal(4158, pict.Geoms.IndexOf(4).Data[29]);

            Assert.Equal(2, pict.Count);
            Assert.Equal("Z001", pict[0].Name);
            // A zone without OR is one list of signed body numbers; OR splits it into one list per
            // term.
            Assert.Equal(new[] { 1, -2, -3 }, pict[0].Single());
            Assert.Equal(new[] { 2 }, pict[1][0]);
            Assert.Equal(new[] { 3 }, pict[1][1]);
            Assert.Equal(1, pict[0].Material);
            Assert.Equal(0, pict[1].Material);

            Assert.Equal(2, pict.Particle.Count);
            ParticleHistory h = pict.Particle[0];
            Assert.Equal(7, h.No);
            Assert.Equal(-1, h.Latch);
            Assert.Equal(2, h.Count);
            // The -1 line closes the first segment after these two points.
            Assert.Equal(new[] { new Vector3d(0, 0, -9), new Vector3d(0, 0, 0) }, h[0].Vector3dArray());
            Assert.Equal(1.25, h[0][0].Energy);
            Assert.Equal(1, h[0][0].Zone);
            Assert.Equal(0.5, h[0][0].Weight);
            // The second segment is still open when the next history starts, and ends with its
            // history. A weight that is not a number keeps the default 1.
            Assert.Equal(5, h[1][0].Kind);
            Assert.Equal(1.0, h[1][0].Weight);
            Assert.Equal(8, pict.Particle[1].No);
            Assert.Equal(6, pict.Particle[1][0][0].Kind);
            // Without TIME no lifetime is read, and GetMaxLife cuts nothing off.
            Assert.Equal(1.0e+30, pict.GetMaxLife());
        }

        [Fact]
        public void CsvFormatWithTimeReadsLifetimes()
        {
            // Empty fields, such as the one after a trailing comma, are not tokens.
            EGSPict pict = Read(@"EGS PICT CSV TIME
SPH, 1, 0, 0, 0, 5,
END
Z001, 1
END
1
MSTA
1
3
MEND
0, 1
4, 0, 0, 0, 1.0, 1, 1.0, 2.5E-9
4, 0, 0, 1, 0.5, 1, 0.8, 4.0E-9
");
            // The radius 5 is the fourth value after the body number; the empty field after the
            // last comma adds no value.
            Assert.Equal(5.0, pict.Geoms[0].Data[3]);
            Assert.Equal(3, pict[0].Material);
            ParticleInfos track = pict.Particle[0][0];
            Assert.Equal(2.5E-9, track[0].LifeTime);
            Assert.Equal(0.8, track[1].Weight);
            // The larger of the two lifetimes wins: 4.0E-9, not 2.5E-9.
            Assert.Equal(4.0E-9, pict.GetMaxLife());
        }

        [Fact]
        public void FixedColumnsReadPointsByColumn()
        {
            // With neither FREE nor CSV in the header, points are read from columns of widths 13,
            // 13, 13, 10, 4, 10 and 12 after the kind.
            string line = "{0}{1,13}{2,13}{3,13}{4,10}{5,4}{6,10}{7,12}";
            EGSPict pict = Read("EGS PICT TIME\nrpp 1 0 10 0 10 0 10\nEND\nZ001 1\nEND\n1\nMSTA\n1\n2\nMEND\n0 5\n"
                + string.Format(line, 4, "1.5", "-2.0", "3.25", "0.662", 1, "0.25", "1.0E-9") + "\n"
                + string.Format(line, 5, "2.5", "-2.0", "3.25", "0.1", 12, "", "3.0E-9") + "\n"
                + "-1\n9   -1\n");
            // The lower-case body name "rpp" is read as RPP.
            Assert.Equal("RPP", pict.Geoms[0].Name());
            Assert.Equal(2, pict[0].Material);
            ParticleHistory h = pict.Particle.Single();
            Assert.Equal(5, h.No);
            Assert.Equal(-1, h.Latch);
            ParticleInfo p0 = h[0][0], p1 = h[0][1];
            Assert.Equal(new Vector3d(1.5, -2.0, 3.25), p0.p);
            Assert.Equal(0.662, p0.Energy);
            Assert.Equal(0.25, p0.Weight);
            Assert.Equal(1.0E-9, p0.LifeTime);
            // A blank weight column counts as 1.
            Assert.Equal(12, p1.Zone);
            Assert.Equal(1.0, p1.Weight);
            Assert.Equal(3.0E-9, pict.GetMaxLife());
        }

        [Fact]
        public void GstaGridsMakeBodiesZonesAndMaterials()
        {
            EGSPict cyls = Read("GSTA FREE\nCYLS\n2 3\n1.0 2.0\n0.0 1.0 3.0\nMSTA\n4 0\n1 2 3 4\nMEND\n");
            Assert.Equal(4, cyls.Count);
            // Two radii and three z planes make 2 x 2 cells. The fourth is cylinder 4 (base z 1,
            // height 2, radius 2) less cylinder 3.
            Assert.Equal(new[] { 4, -3 }, cyls[3].Single());
            Assert.Equal(new double[] { 0, 0, 1, 0, 0, 2, 2 }, cyls.Geoms.IndexOf(4).Data);
            // The 0 after the material count 4 is dropped; the next four numbers go to the zones
            // in order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, cyls.Select(z => z.Material));

            // Boundaries are sorted; cells count x fastest.
            EGSPict slab = Read("GSTA FREE\nSLAB\n3 2 2\n2 0 1\n0 1\n0 1\nMSTA\n2 0\n5 6\nMEND\n");
            // Names here take four digits. The x planes "2 0 1" are sorted to 0, 1, 2, giving 2 x
            // 1 x 1 cells.
            Assert.Equal("Z0002", slab[1].Name);
            // The second cell spans x 1..2, y 0..1 and z 0..1.
            Assert.Equal(new double[] { 1, 2, 0, 1, 0, 1 }, slab.Geoms.IndexOf(2).Data);
            Assert.Equal(6, slab[1].Material);

            // SPHR has no token to drop before its materials.
            EGSPict sphr = Read("GSTA FREE\nSPHR\n2\n1.0 2.0\nMSTA\n2\n7 8\nMEND\n");
            // The outer shell is sphere 2 less sphere 1, with radius 2 as the fourth value.
            Assert.Equal(new[] { 2, -1 }, sphr[1].Single());
            Assert.Equal(2.0, sphr.Geoms.IndexOf(2).Data[3]);
            Assert.Equal(8, sphr[1].Material);
        }

        [Fact]
        public void NegativeGeomFormatReadsAFileWithoutHeaderOrMarkers()
        {
            // A negative format reads with no header, no MSTA/MEND, and a material line that
            // starts right after the zones.
            EGSPict pict = new EGSPict(-1);
            pict.Read(Write("SPH 1 0 0 0 5\nEND\nZ001 1\nEND\n4\n0 3\n4 0 0 0 1 1 1\n"));
            Assert.Equal(4, pict[0].Material);
            Assert.Equal(3, pict.Particle[0].No);
        }

        [Fact]
        public void UnknownBodyZoneOrParticleTokenIsAnError()
        {
            // Each error names the unknown token in brackets: a body name, a zone operator and a
            // particle kind.
            Exception e = Assert.Throws<Exception>(() => Read("FREE\nXYZ 1 0 0 0 5\nEND\n"));
            Assert.Contains("[XYZ]", e.Message);
            e = Assert.Throws<Exception>(() => Read("FREE\nSPH 1 0 0 0 5\nEND\nZ001 1 AND 2\nEND\n"));
            Assert.Contains("[AND]", e.Message);
            e = Assert.Throws<Exception>(() => Read("FREE\nSPH 1 0 0 0 5\nEND\nZ001 1\nEND\n1\nMSTA\n1\n1\nMEND\n0 1\n7 0 0 0\n"));
            Assert.Contains("[7]", e.Message);
        }
    }
}
