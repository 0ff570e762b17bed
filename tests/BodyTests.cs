/*
 * Checks each CG body against hand-worked shapes with xUnit. CheckBody runs one body through
 * inside and outside points, a ray with known crossings, its bounds, its mesh and an Offset, in
 * that order. The other facts feed it numbers or probe one case further: skew and turned rays,
 * rays from inside, partial rings, moved plane-based bodies and rejected constructor input.
 * CheckBody changes the body it is given, so each test builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using Xunit;

namespace telroVex.Utility.Tests
{
    /// <summary>
    /// One test per CG body: inside test, ray crossings, bounds, surface mesh and Offset.
    /// </summary>
    public class BodyTests
    {
        /// <summary>
        /// Passes when the two points lie closer than tol, which defaults to 1e-6.
        /// </summary>
        internal static void Near(Vector3d expected, Vector3d actual, double tol = 1e-6)
        {
            Assert.True((expected - actual).Length < tol, string.Format("expected {0}, got {1}", expected, actual));
        }

        /// <summary>
        /// Checks a body against its known shape. hits are the crossings of the ray (p, v),
        /// nearest first; the body's own order is not asserted here.
        /// </summary>
        static void CheckBody(Geometry g, Vector3d[] inside, Vector3d[] outside, Vector3d p, Vector3d v,
            Vector3d[] hits, Vector3d min, Vector3d max, int faces, bool meshInBounds = true, bool offsetMoves = true)
        {
            foreach (Vector3d q in inside) Assert.True(g.PointIsInSide(q), "inside " + q);
            foreach (Vector3d q in outside) Assert.False(g.PointIsInSide(q), "outside " + q);

            // The direction is scaled by 3, so a body must not depend on its length. The hits are
            // sorted by distance from p, so any order the body returns is accepted.
            List<Vector3d> got = g.Intersection(p, v * 3.0).OrderBy(h => (h - p).Length).ToList();
            Assert.Equal(hits.Length, got.Count);
            for (int i = 0; i < hits.Length; i++) Near(hits[i], got[i]);

            Near(min, g.MinCoord());
            Near(max, g.MaxCoord());

            g.MakeSurface();
            Assert.Equal(faces, g.Surf.Length);
            double longest = 0.0;
            foreach (Surface s in g.Surf)
            {
                Assert.Equal(s.Vert.Length, s.Norm.Length);
                foreach (Vector3d q in s.Vert)
                {
                    longest = Math.Max(longest, q.Length);
                    // HAF passes false here because its mesh is meant to lie outside its bounds.
                    if (!meshInBounds) continue;
                    Assert.True(q.X >= min.X - 1e-6 && q.Y >= min.Y - 1e-6 && q.Z >= min.Z - 1e-6, "mesh below bounds " + q);
                    Assert.True(q.X <= max.X + 1e-6 && q.Y <= max.Y + 1e-6 && q.Z <= max.Z + 1e-6, "mesh above bounds " + q);
                }
            }
            // MaxLength must equal the distance of the farthest mesh vertex from the origin, to 9
            // decimal places.
            Assert.Equal(longest, g.MaxLength, 9);

            // Offset runs last because it moves the body that the earlier checks measured. Only
            // MinCoord is compared, shifted by (1, 2, 3) unless offsetMoves is false.
            g.Offset(1.0, 2.0, 3.0);
            Near(offsetMoves ? min + new Vector3d(1.0, 2.0, 3.0) : min, g.MinCoord());
        }

        static Vector3d V(double x, double y, double z) { return new Vector3d(x, y, z); }

        [Fact]
        public void Sph()
        {
            // The expected bounds (-1, 0, 1)..(3, 4, 5) and the hits at z = 1 and 5 describe
            // radius 2 about (1, 2, 3).
            CheckBody(new SPH(1, 1, 2, 3, 2),
                new[] { V(1, 2, 4.9), V(2, 3, 4) }, new[] { V(1, 2, 5.1), V(2.5, 3.5, 3) },
                V(1, 2, -10), V(0, 0, 1), new[] { V(1, 2, 1), V(1, 2, 5) },
                V(-1, 0, 1), V(3, 4, 5), 900);
        }

        [Fact]
        public void Rcc()
        {
            CheckBody(new RCC(2, 0, 0, 0, 0, 0, 4, 1),
                new[] { V(0, 0, 2), V(0.5, 0.5, 3.9) }, new[] { V(0, 0, 4.1), V(1.1, 0, 2) },
                V(-5, 0, 2), V(1, 0, 0), new[] { V(-1, 0, 2), V(1, 0, 2) },
                V(-1, -1, -1), V(1, 1, 5), 90);
        }

        [Fact]
        public void Rpp()
        {
            // (2, 3, 4) is a corner of the box, so points on the boundary must count as inside.
            CheckBody(new RPP(3, 0, 2, 0, 3, 0, 4),
                new[] { V(1, 1, 1), V(2, 3, 4) }, new[] { V(3, 1, 1), V(1, -0.1, 1) },
                V(-1, 1, 1), V(1, 0, 0), new[] { V(0, 1, 1), V(2, 1, 1) },
                V(0, 0, 0), V(2, 3, 4), 6);
        }

        [Fact]
        public void Box()
        {
            CheckBody(new BOX(4, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 4),
                new[] { V(1, 1, 1), V(2, 3, 4) }, new[] { V(1, 1, 4.5), V(-0.1, 1, 1) },
                V(1, 1, -1), V(0, 0, 1), new[] { V(1, 1, 0), V(1, 1, 4) },
                V(0, 0, 0), V(2, 3, 4), 6);
        }

        [Fact]
        public void Rec()
        {
            CheckBody(new REC(5, 0, 0, 0, 0, 0, 4, 1, 0, 0, 0, 2, 0),
                new[] { V(0, 1.9, 2), V(0.9, 0, 3.9) }, new[] { V(0.9, 1.0, 2), V(0, 0, 4.1) },
                V(0, -5, 2), V(0, 1, 0), new[] { V(0, -2, 2), V(0, 2, 2) },
                V(-2, -2, -2), V(2, 2, 6), 90);
        }

        [Fact]
        public void Tec()
        {
            CheckBody(new TEC(6, 0, 0, 0, 0, 0, 4, 1, 0, 0, 0, 2, 0, 0.5),
                new[] { V(0, 1.4, 2), V(0.9, 0, 0.1) }, new[] { V(0, 1.6, 2), V(0, 0, -0.1) },
                V(0, -5, 2), V(0, 1, 0), new[] { V(0, -1.5, 2), V(0, 1.5, 2) },
                V(-2, -2, -2), V(2, 2, 6), 90);
            // With a weight of 1 the section is the same all along, and a ray along the axis
            // crosses the two end caps.
            TEC straight = new TEC(6, 0, 0, 0, 0, 0, 4, 1, 0, 0, 0, 2, 0, 1.0);
            List<Vector3d> caps = straight.Intersection(V(0.5, 0, -5), V(0, 0, 1)).OrderBy(h => h.Z).ToList();
            Assert.Equal(2, caps.Count);
            Near(V(0.5, 0, 0), caps[0]);
            Near(V(0.5, 0, 4), caps[1]);
        }

        [Fact]
        public void Ell()
        {
            // Foci (±1,0,0) and length 4: semi-axes 2 and √3; the bounds pad the foci by √3.
            double b = Math.Sqrt(3.0);
            // (0, 1.7, 0) lies just inside the minor semi-axis √3 ≈ 1.732.
            CheckBody(new ELL(7, -1, 0, 0, 1, 0, 0, 4),
                new[] { V(1.9, 0, 0), V(0, 1.7, 0) }, new[] { V(2.1, 0, 0), V(0, 0, 1.8) },
                V(-5, 0, 0), V(1, 0, 0), new[] { V(-2, 0, 0), V(2, 0, 0) },
                V(-1 - b, -b, -b), V(1 + b, b, b), 900);
        }

        [Fact]
        public void Wed()
        {
            // (1.5, 1.5, 1) fails x/2 + y/3 ≤ 1, giving 1.25, so it lies off the slanted face. The
            // corner (0, 0, 4) must count as inside.
            CheckBody(new WED(8, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 4),
                new[] { V(0.5, 0.5, 1), V(0, 0, 4) }, new[] { V(1.5, 1.5, 1), V(0.5, 0.5, 4.1) },
                V(0.5, 0.5, -1), V(0, 0, 1), new[] { V(0.5, 0.5, 0), V(0.5, 0.5, 4) },
                V(0, 0, 0), V(2, 3, 4), 5);
        }

        /// <summary>
        /// Vertices are numbered 1 to 8 in the order given: (0,0,0), (2,0,0), (2,2,0), (0,2,0),
        /// then the same square at z = 2. Each face code lists its vertex numbers as digits.
        /// </summary>
        internal static ARB Cube(int n)
        {
            return new ARB(n, 0, 0, 0, 2, 0, 0, 2, 2, 0, 0, 2, 0, 0, 0, 2, 2, 0, 2, 2, 2, 2, 0, 2, 2,
                1234, 5678, 1265, 2376, 3487, 4158);
        }

        [Fact]
        public void Arb()
        {
            // The bottom face is given crossed (1, 2, 4, 3); MakeSurface puts it round.
            ARB a = new ARB(9, 0, 0, 0, 2, 0, 0, 2, 2, 0, 0, 2, 0, 0, 0, 2, 2, 0, 2, 2, 2, 2, 0, 2, 2,
                1243, 5678, 1265, 2376, 3487, 4158);
            CheckBody(a,
                new[] { V(1, 1, 1), V(2, 2, 2) }, new[] { V(3, 1, 1), V(1, 1, -0.1) },
                V(-1, 1, 1), V(1, 0, 0), new[] { V(0, 1, 1), V(2, 1, 1) },
                V(0, 0, 0), V(2, 2, 2), 6);
            foreach (Surface s in a.Surf)
            {
                // Every face turns one way about its normal, which points out of the cube.
                Assert.True(Vector3d.Dot(s.Norm[0], s.Vert[0] - V(1, 1, 1)) > 0);
                for (int k = 0; k < 4; k++)
                {
                    // The turn of every pair of consecutive edges must point along the outward
                    // normal, so each face is wound the same way seen from outside.
                    Vector3d turn = Vector3d.Cross(s.Vert[(k + 1) % 4] - s.Vert[k], s.Vert[(k + 2) % 4] - s.Vert[(k + 1) % 4]);
                    Assert.True(Vector3d.Dot(turn, s.Norm[0]) > 0);
                }
            }
        }

        [Fact]
        public void Haf()
        {
            // The surface stands in for the infinite region, so it lies outside the bounds, and
            // Offset leaves the half space where it is.
            CheckBody(new HAF(10, 0, 0, 1, 2),
                new[] { V(0, 0, 3), V(5, 5, 2) }, new[] { V(0, 0, 1.9) },
                V(0, 0, 0), V(0, 0, 1), new[] { V(0, 0, 2) },
                V(0, 0, 0), V(0, 0, 2), 6, false, false);
        }

        [Fact]
        public void Hex()
        {
            // The expected bounds pad by 4/√3 on every side, along the axis as well.
            double r = 4.0 / Math.Sqrt(3.0);
            CheckBody(new HEX(11, 0, 0, 0, 0, 0, 4, 2, 1, 0, 0),
                new[] { V(0.9, 0, 2), V(0, 1.1, 2) }, new[] { V(1.1, 0, 2), V(0, 1.2, 2), V(0, 0, 4.1) },
                V(-5, 0, 2), V(1, 0, 0), new[] { V(-1, 0, 2), V(1, 0, 2) },
                V(-r, -r, -r), V(r, r, 4 + r), 18);
            // Turned about its axis, its faces are met at rounded points, which still count.
            HEX turned = new HEX(11, 0, 0, -1, 0, 0, 2, 1.7, 0.3, 0.8, 0);
            // Every ray p + t·v passes through the origin at t = 3, the centre of the turned
            // prism, so all 133 rays must cross it exactly twice.
            for (int b = -9; b <= 9; b++)
                for (int c = -3; c <= 3; c++)
                    Assert.Equal(2, turned.Intersection(V(-3, -3 * b, -3 * c), V(1, b, c)).Count);
        }

        [Fact]
        public void Trc()
        {
            // Halfway up, at z = 2, the expected radius is 1.5, midway between the end radii 2 and
            // 1.
            CheckBody(new TRC(12, 0, 0, 0, 0, 0, 4, 2, 1),
                new[] { V(0, 1.4, 2), V(1.9, 0, 0.1) }, new[] { V(0, 1.6, 2), V(0, 0, 4.1) },
                V(0, -5, 2), V(0, 1, 0), new[] { V(0, -1.5, 2), V(0, 1.5, 2) },
                V(-2, -2, -2), V(2, 2, 6), 90);
        }

        [Fact]
        public void Tor()
        {
            // Ring radius 3, tube radius 1 about the z axis: the quartic has four roots.
            CheckBody(new TOR(13, 0, 0, 0, 3, 1, 0, 0, 3),
                new[] { V(3, 0, 0), V(0, 3.9, 0), V(-2.5, 0, 0.5) }, new[] { V(0, 0, 0), V(4.1, 0, 0), V(3, 0, 1.1) },
                V(-5, 0, 0), V(1, 0, 0), new[] { V(-4, 0, 0), V(-2, 0, 0), V(2, 0, 0), V(4, 0, 0) },
                V(-4, -4, -1), V(4, 4, 1), 900);
        }

        [Fact]
        public void Gel()
        {
            // Semi-axes (1,1,0), (-2,2,0) and (0,0,3): turned 45 degrees about z.
            double h = Math.Sqrt(5.0);
            CheckBody(new GEL(14, 0, 0, 0, 1, 1, 0, -2, 2, 0, 0, 0, 3),
                new[] { V(0, 0, 2.9), V(-1.9, 1.9, 0), V(1, 1, 0) }, new[] { V(0, 0, 3.1), V(-2.1, 2.1, 0), V(1.1, 1.1, 0) },
                V(-5, 5, 0), V(1, -1, 0), new[] { V(-2, 2, 0), V(2, -2, 0) },
                V(-h, -h, -3), V(h, h, 3), 900);
        }

        [Fact]
        public void TorSkewRayFindsAllFourCrossingsOnTheSurface()
        {
            TOR t = new TOR(1, 0, 0, 0, 3, 1, 0, 0, 3);
            Vector3d p = V(-6, 0.7, 0.3);
            // A skew ray off the axis forces all four roots of the general quartic.
            List<Vector3d> hits = t.Intersection(p, V(1, 0.15, 0.02));
            Assert.Equal(4, hits.Count);
            foreach (Vector3d h in hits)
            {
                double ring = Math.Sqrt(h.X * h.X + h.Y * h.Y) - 3.0;
                // Each hit must satisfy (ρ − 3)² + z² = 1, the tube equation with ρ the distance
                // from the z axis.
                Assert.Equal(1.0, ring * ring + h.Z * h.Z, 9);
            }
            // Rounding distances to 6 places and counting distinct values checks that no root is
            // returned twice.
            Assert.Equal(4, hits.Select(h => Math.Round((h - p).Length, 6)).Distinct().Count());
        }

        [Fact]
        public void TorPartialRingKeepsItsArcAndCaps()
        {
            // A quarter ring from 0 to 90 degrees: the start cap lies in the plane y = 0.
            TOR t = new TOR(1, 0, 0, 0, 3, 1, 0, 90, 3);
            Assert.True(t.PointIsInSide(V(2.1, 2.1, 0)));
            Assert.False(t.PointIsInSide(V(-3, 0, 0)));
            Assert.False(t.PointIsInSide(V(3, -0.5, 0)));
            List<Vector3d> hits = t.Intersection(V(3, -5, 0), V(0, 1, 0)).OrderBy(h => h.Y).ToList();
            Assert.Equal(2, hits.Count);
            Near(V(3, 0, 0), hits[0]);
            // The far hit is where x = 3 meets the outer edge ρ = 4, so y = √(16 − 9) = √7.
            Near(V(3, Math.Sqrt(7.0), 0), hits[1]);
            t.MakeSurface();
            // The expected face count is RINGS·SIDES plus 2·RINGS more faces.
            Assert.Equal(TOR.RINGS * TOR.SIDES + 2 * TOR.RINGS, t.Surf.Length);
        }

        [Fact]
        public void RaysFromInsideGiveOnlyTheExit()
        {
            // Each body is sized so that its surface lies at x = 2 straight out from its centre.
            // The ELL has foci (0, ±1, 0) and length 2√5, so its semi-axis across the foci is √(5
            // − 1) = 2.
            Geometry[] bodies = {
                new SPH(1, 0, 0, 0, 2), new RCC(2, 0, 0, -2, 0, 0, 4, 2), new BOX(3, -2, -2, -2, 4, 0, 0, 0, 4, 0, 0, 0, 4),
                new ELL(4, 0, -1, 0, 0, 1, 0, 2 * Math.Sqrt(5.0)), Cube(5), new HEX(6, 0, 0, -2, 0, 0, 4, 4, 1, 0, 0),
                new GEL(7, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 4), new REC(8, 0, -2, 0, 0, 4, 0, 2, 0, 0, 0, 0, 1) };
            // Each starts at its centre and leaves at x = 2.
            foreach (Geometry g in bodies)
            {
                // The start point is the middle of the bounds, which is the centre of each of
                // these bodies.
                Vector3d p = (g.MinCoord() + g.MaxCoord()) / 2.0;
                List<Vector3d> hits = g.Intersection(p, V(1, 0, 0));
                // A ray from inside must report only where it leaves, not a point behind it; the
                // body name labels a failure.
                Assert.True(1 == hits.Count, g.Name());
                Near(V(2, p.Y, p.Z), hits[0]);
            }
        }

        [Fact]
        public void HexAndArbAnswerAtTheirNewPlaceAfterOffset()
        {
            // Both answer from a plane table, which Offset must rebuild. Each is moved by 10 along x.
            Geometry[] bodies = { new HEX(11, 0, 0, -1, 0, 0, 2, 3, 1, 0, 0), Cube(9) };
            Vector3d[] centres = { V(0, 0, 0), V(1, 1, 1) };
            double[] half = { 1.5, 1.0 };
            for (int i = 0; i < bodies.Length; i++)
            {
                Geometry g = bodies[i];
                g.Offset(10, 0, 0);
                Vector3d c = centres[i] + V(10, 0, 0);
                Assert.True(g.PointIsInSide(c), g.Name());
                Assert.False(g.PointIsInSide(centres[i]), g.Name());
                // The ray starts 60 units to the left so that both crossings lie ahead, and
                // sorting by x puts entry before exit.
                List<Vector3d> hits = g.Intersection(c - V(60, 0, 0), V(1, 0, 0)).OrderBy(h => h.X).ToList();
                Assert.Equal(2, hits.Count);
                Near(c - V(half[i], 0, 0), hits[0]);
                Near(c + V(half[i], 0, 0), hits[1]);
            }
        }

        /// <summary>
        /// Each body rejects its checked mistake with its own tag and the body number.
        /// </summary>
        [Fact]
        public void ConstructorsRejectOutOfRangeValues()
        {
            // Each entry pairs a tag with a constructor call holding one out-of-range value: a
            // zero radius, height or axis, min above max, a non-perpendicular axis and similar.
            var cases = new Dictionary<string, Action>
            {
                { "[SPH]", () => new SPH(9, 0, 0, 0, 0) },
                { "[RCC]", () => new RCC(9, 0, 0, 0, 0, 0, 0, 1) },
                { "[RPP]", () => new RPP(9, 2, 0, 0, 1, 0, 1) },
                { "[BOX]", () => new BOX(9, 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 0, 1) },
                { "[REC]", () => new REC(9, 0, 0, 0, 0, 0, 4, 1, 0, -1, 0, 2, 0) },
                { "[TEC]", () => new TEC(9, 0, 0, 0, 0, 0, 4, 0, 0, 0, 0, 2, 0, 0.5) },
                { "[ELL]", () => new ELL(9, 0, 0, 0, 1, 0, 0, 0) },
                { "[WED]", () => new WED(9, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 0) },
                { "[HAF]", () => new HAF(9, 0, 0, 0, 1) },
                { "[HEX]", () => new HEX(9, 0, 0, 0, 0, 0, 4, 2, 0, 0, 1) },
                { "[TRC]", () => new TRC(9, 0, 0, 0, 0, 0, 0, 2, 1) },
                { "[TOR]", () => new TOR(9, 0, 0, 0, 3, 1, 0, 0, 4) },
                { "[GEL]", () => new GEL(9, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 0) },
            };
            foreach (var c in cases)
            {
                // Only the exact type Exception is accepted, not a subclass.
                Exception e = Assert.Throws<Exception>(c.Value);
                Assert.StartsWith(c.Key, e.Message);
                Assert.Contains("(No=9)", e.Message);
            }
        }

        [Fact]
        public void ArbRejectsShortAndBentFaces()
        {
            // A face code with two vertices, and a face whose fourth vertex is off its plane.
            Exception e = Assert.Throws<Exception>(() => new ARB(9, 0, 0, 0, 2, 0, 0, 2, 2, 0, 0, 2, 0, 0, 0, 2, 2, 0, 2, 2, 2, 2, 0, 2, 2,
                12, 5678, 1265, 2376, 3487, 4158));
            // The face code 12 names only two vertices and must be rejected with its parameter
            // quoted.
            Assert.Contains("パラメータ12で", e.Message);
            Assert.Contains("(No=9)", e.Message);
            // Vertex 3 is lifted to z = 1, so face 1234 is no longer flat, and the message must
            // name it.
            e = Assert.Throws<Exception>(() => new ARB(9, 0, 0, 0, 2, 0, 0, 2, 2, 1, 0, 2, 0, 0, 0, 2, 2, 0, 2, 2, 2, 2, 0, 2, 2,
                1234, 5678, 1265, 2376, 3487, 4158));
            Assert.Contains("Surface=1234", e.Message);
        }
    }
}
