using System;
using System.Collections.Generic;
using OpenTK;
using Xunit;
using static telroVex.Utility.Tests.BodyTests;

namespace telroVex.Utility.Tests
{
    /// <summary>
    /// Geometrys, CGGlobals and Surface.
    /// </summary>
    public class CollectionTests
    {
        static Geometrys TwoBodies()
        {
            // A sphere about the origin and a box beyond it on the x axis.
            return new Geometrys { new RPP(2, 4, 6, -1, 1, -1, 1), new SPH(1, 0, 0, 0, 2) };
        }

        [Fact]
        public void GeometrysFindShapesAndCrossings()
        {
            Geometrys g = TwoBodies();
            g.Add(new SPH(3, 5, 0, 0, 0.5));
            // Body numbers are returned, not positions. (5,0,0) lies in the box, x 4..6, and in
            // the small sphere, x 4.5..5.5.
            Assert.Equal(new[] { 2, 3 }, g.InsideGeometrys(new Vector3d(5, 0, 0)));
            Assert.Empty(g.InsideGeometrys(new Vector3d(3, 0, 0)));

            List<Vector3d> hits = g.Intersection(new Vector3d(0, 0, 0), new Vector3d(1, 0, 0));
            // The crossings of all bodies come in one list by x. The ray starts inside the sphere,
            // so only its exit at 2 appears.
            Assert.Equal(new[] { 2.0, 4.0, 4.5, 5.5, 6.0 }, hits.ConvertAll(h => h.X));

            // IndexOf looks a body up by its number. Body 1 is the sphere at position 1.
            Assert.Same(g[1], g.IndexOf(1));
            Exception e = Assert.Throws<Exception>(() => g.IndexOf(9));
            Assert.Contains("9", e.Message);
        }

        [Fact]
        public void GetBoundarysReturnsEveryCrossingInOrder()
        {
            List<Vector3d> hits = TwoBodies().GetBoundarys(new Vector3d(0, 0, 0), new Vector3d(1, 0, 0));
            Assert.Equal(new[] { 2.0, 4.0, 6.0 }, hits.ConvertAll(h => h.X));
        }

        [Fact]
        public void CGGlobalsComparesPerAxisWithinEps()
        {
            Vector3d a = new Vector3d(1, 2, 3);
            // Eps is applied per axis. 0.9e-6 on each axis passes although the distance is about
            // 1.56e-6.
            Assert.True(CGGlobals.Equals(a, a + new Vector3d(0.9e-6, -0.9e-6, 0.9e-6)));
            Assert.False(CGGlobals.Equals(a, a + new Vector3d(0, 0, 1.1e-6)));
            List<Vector3d> l = new List<Vector3d> { a, new Vector3d(0, 0, 0), a + new Vector3d(1e-7, 0, 0), new Vector3d(0, 0, 1) };
            Assert.Equal(1, CGGlobals.IndexOf(l, new Vector3d(0, 0, 5e-7)));
            Assert.Equal(-1, CGGlobals.IndexOf(l, new Vector3d(5, 5, 5)));
            // The near copy a + 1e-7 is dropped. The first occurrence and the order are kept.
            Assert.Equal(new[] { a, new Vector3d(0, 0, 0), new Vector3d(0, 0, 1) }, CGGlobals.ToListWithNoDuplivate(l));
        }

        [Fact]
        public void SurfaceNormalAndWinding()
        {
            Vector3d n = Surface.GetNormal(new Vector3d(0, 0, 0), new Vector3d(2, 0, 0), new Vector3d(2, 2, 0));
            Near(new Vector3d(0, 0, 1), n);
            Surface s = new Surface(n, n, n, new Vector3d(0, 0, 0), new Vector3d(2, 0, 0), new Vector3d(2, 2, 0));
            s.CheckNormal(n);
            Assert.Equal(new Vector3d(0, 0, 0), s.Vert[0]);
            // A normal opposite to the winding reverses the vertex order.
            s.CheckNormal(-n);
            Assert.Equal(new[] { new Vector3d(2, 2, 0), new Vector3d(2, 0, 0), new Vector3d(0, 0, 0) }, s.Vert);
        }
    }
}
