using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using telroVex.Core;
using Xunit;
using static telroVex.Utility.Tests.BodyTests;

namespace telroVex.Utility.Tests
{
    public class GraphUtilTests
    {
        /// <summary>
        /// Every interpolation below uses this type, and the expected values are linear ones.
        /// </summary>
        const MathUtil.DuringType Linear = MathUtil.DuringType.NotRespectful;

        [Fact]
        public void ContfaSplitsAPolygonIntoBands()
        {
            Vector4d[] square = {
                new Vector4d(0, 0, 0, 0.5), new Vector4d(1, 0, 0, 1.5), new Vector4d(1, 1, 0, 1.5), new Vector4d(0, 1, 0, 0.5) };
            // W runs from 0.5 to 1.5. The boundary W = 1 cuts the bottom and top edges at x = 0.5,
            // which splits the square into bands 0 and 1.
            List<Vector4d>[] bands = GraphUtil.Contfa(square, new[] { 0.0, 1.0, 2.0 });
            Assert.Equal(new[] { square[0], new Vector4d(0.5, 0, 0, 1), new Vector4d(0.5, 1, 0, 1), square[3] }, bands[0]);
            Assert.Equal(new[] { new Vector4d(0.5, 0, 0, 1), square[1], square[2], new Vector4d(0.5, 1, 0, 1) }, bands[1]);

            // W = x + y over a triangle with a corner on the first boundary, one below it and one
            // above the last: the first and last boundaries cut too, walked either way round.
            double[] h = { 0.0, 1.0, 2.0 };
            Vector4d a = new Vector4d(0, 0, 0, 0), b = new Vector4d(0, -1, 0, -1), c = new Vector4d(3, 0, 0, 3);
            // These lie on edge b–c, where W goes from −1 to 3. W = 0, 1 and 2 fall at a quarter,
            // a half and three quarters of the way.
            Vector4d b0 = new Vector4d(0.75, -0.75, 0, 0), b1 = new Vector4d(1.5, -0.5, 0, 1), b2 = new Vector4d(2.25, -0.25, 0, 2);
            // These lie on edge a–c, where W = x.
            Vector4d c1 = new Vector4d(1, 0, 0, 1), c2 = new Vector4d(2, 0, 0, 2);
            bands = GraphUtil.Contfa(new[] { a, b, c }, h);
            Assert.Equal(new[] { a, b0, b1, c1 }, bands[0]);
            Assert.Equal(new[] { b1, b2, c2, c1 }, bands[1]);
            // Walking the corners the other way round gives the same bands in reverse order.
            bands = GraphUtil.Contfa(new[] { a, c, b }, h);
            Assert.Equal(new[] { a, c1, b1, b0 }, bands[0]);
            Assert.Equal(new[] { c1, c2, b2, b1 }, bands[1]);
            // A flat edge on a boundary belongs to the band below it too.
            Vector4d[] flat = { new Vector4d(0, 0, 0, 1), new Vector4d(1, 0, 0, 1), new Vector4d(0, 1, 0, 0.5) };
            Assert.Equal(flat, GraphUtil.Contfa(flat, h)[0]);
        }

        [Fact]
        public void MarchingTetrahedronsCutsATetrahedronAndACube()
        {
            // One high corner: one triangle, facing that corner when normUpper is set.
            List<Surface> tri = GraphUtil.MarchingTetrahedrons(0.5,
                new Vector4d(0, 0, 0, 1), new Vector4d(1, 0, 0, 0), new Vector4d(0, 1, 0, 0), new Vector4d(0, 0, 1, 0), Linear, true);
            Surface s = tri.Single();
            foreach (Vector3d v in s.Vert) Assert.Equal(0.5, v.X + v.Y + v.Z, 9);
            Near(new Vector3d(-1, -1, -1).Normalized(), s.Norm[0]);

            // W = x over the unit cube: the cut is the square x = 0.5, all of it facing +x.
            Vector4d[] c = new Vector4d[8];
            int[,] corner = { { 0, 0, 0 }, { 1, 0, 0 }, { 1, 1, 0 }, { 0, 1, 0 }, { 0, 0, 1 }, { 1, 0, 1 }, { 1, 1, 1 }, { 0, 1, 1 } };
            // W equals the corner's x.
            for (int i = 0; i < 8; i++) c[i] = new Vector4d(corner[i, 0], corner[i, 1], corner[i, 2], corner[i, 0]);
            List<Surface> cut = GraphUtil.MarchingTetrahedrons(0.5, c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], Linear, true);
            double area = 0.0;
            foreach (Surface t in cut)
            {
                foreach (Vector3d v in t.Vert) Assert.Equal(0.5, v.X, 9);
                Near(new Vector3d(1, 0, 0), t.Norm[0]);
                // The triangles together must make the unit square, area 1.
                area += Vector3d.Cross(t.Vert[1] - t.Vert[0], t.Vert[2] - t.Vert[0]).Length / 2.0;
            }
            Assert.Equal(1.0, area, 9);
        }

        [Fact]
        public void TransformsMoveTurnAndMultiply()
        {
            // MxM applies the matrix to a point, translation included.
            Near(new Vector3d(2, 3, 4), GraphUtil.MxM(new Vector3d(1, 2, 3), Matrix4d.CreateTranslation(1, 1, 1)));
            // This is the cosine of the angle: 2 · 1 / (2 · √2) = √0.5.
            Assert.Equal(Math.Sqrt(0.5), GraphUtil.InsideMulti(new Vector3d(2, 0, 0), new Vector3d(1, 1, 0)), 12);
            // The cross product of x and y directions, returned at unit length.
            Near(new Vector3d(0, 0, 1), GraphUtil.OutSideMulti(new Vector3d(2, 0, 0), new Vector3d(0, 3, 0)));
            Vector3d a = new Vector3d(1, 0, 0), b = new Vector3d(0, 1, 0);
            GraphUtil.Swap(ref a, ref b);
            Assert.Equal(new Vector3d(0, 1, 0), a);
            Assert.Equal(new Vector3d(1, 0, 0), b);
            // A quarter turn (cos 0, sin 1) about each axis, counter-clockwise.
            Near(new Vector3d(0, 0, 1), GraphUtil.MxM(new Vector3d(0, 1, 0), GraphUtil.CreateRotateMatrix_X(0, 1)));
            Near(new Vector3d(1, 0, 0), GraphUtil.MxM(new Vector3d(0, 0, 1), GraphUtil.CreateRotateMatrix_Y(0, 1)));
            Near(new Vector3d(0, 1, 0), GraphUtil.MxM(new Vector3d(1, 0, 0), GraphUtil.CreateRotateMatrix_Z(0, 1)));
            // About the vertical line through (1, 1): (2, 1, 5) goes to (1, 2, 5).
            Matrix4d m = GraphUtil.CreateRotateMatrix(Math.PI / 2, new Vector3d(1, 1, 0), new Vector3d(1, 1, 3));
            Near(new Vector3d(1, 2, 5), GraphUtil.MxM(new Vector3d(2, 1, 5), m));
            // About a line along x through (0, 1, 1): (2, 1, 2) goes to (2, 0, 1).
            m = GraphUtil.CreateRotateMatrix(Math.PI / 2, new Vector3d(0, 1, 1), new Vector3d(5, 1, 1));
            Near(new Vector3d(2, 0, 1), GraphUtil.MxM(new Vector3d(2, 1, 2), m));
            // About the tilted axis (1, 1, 1) a third of a turn cycles the axes.
            m = GraphUtil.CreateRotateMatrix(2 * Math.PI / 3, Vector3d.Zero, new Vector3d(1, 1, 1));
            Near(new Vector3d(0, 1, 0), GraphUtil.MxM(new Vector3d(1, 0, 0), m));
        }

        [Fact]
        public void LinearInterpolationBetweenAndBeyondThePoints()
        {
            // W = 1.5 lies halfway between 1 and 2, so the result is the midpoint.
            Near(new Vector3d(1, 2, 3), GraphUtil.Interpolation(1.5, new Vector4d(0, 0, 0, 1), new Vector4d(2, 4, 6, 2), Linear));
            // The points are given unsorted.
            List<Vector2d> xy = new List<Vector2d> { new Vector2d(2, 30), new Vector2d(0, 0), new Vector2d(1, 10) };
            // 1.5 lies between (1,10) and (2,30). Beyond the ends, the end slopes 10 and 20 extend
            // the data, giving −10 and 50.
            Assert.Equal(20.0, GraphUtil.Interpolation(1.5, xy, Linear, Linear), 12);
            Assert.Equal(-10.0, GraphUtil.Interpolation(-1.0, xy, Linear, Linear), 12);
            Assert.Equal(50.0, GraphUtil.Interpolation(3.0, xy, Linear, Linear), 12);
            // One point is not enough to interpolate.
            Assert.Throws<Exception>(() => GraphUtil.Interpolation(0.0, xy.Take(1).ToList(), Linear, Linear));
        }

        [Fact]
        public void SplineFollowsAQuadraticAndRefusesOutsideData()
        {
            List<Vector2d> xy = new[] { 0.0, 1.0, 2.0, 3.0 }.Select(x => new Vector2d(x, x * x)).ToList();
            // Four samples of x² are reproduced exactly between the samples.
            Assert.Equal(2.25, GraphUtil.SplineInterpolation(1.5, xy), 12);
            Assert.Equal(0.25, GraphUtil.SplineInterpolation(0.5, xy), 12);
            Assert.Equal(9.0, GraphUtil.SplineInterpolation(3.0, xy), 12);
            // Two points are too few. x beyond the last sample is refused rather than
            // extrapolated.
            Assert.Throws<Exception>(() => GraphUtil.SplineInterpolation(1.0, xy.Take(2).ToList()));
            Assert.Throws<Exception>(() => GraphUtil.SplineInterpolation(3.5, xy));
        }

        [Fact]
        public void SmoothSplineKeepsALineSmoothsABumpAndNeedsThreePoints()
        {
            // The third component is the weight. The line y = 2x + 1 comes back unchanged, giving
            // 4 at x = 1.5 and 8 at x = 3.5.
            List<Vector3d> xyw = new[] { 0.0, 1.0, 2.0, 3.0, 4.0 }.Select(x => new Vector3d(x, 2 * x + 1, 1)).ToList();
            double[] eo, fp;
            GraphUtil.PreSmoothSplineInterpolation(out eo, out fp, xyw, 3, 0.5);
            Assert.Equal(4.0, GraphUtil.SmoothSplineInterpolation(1.5, xyw, 3, eo, fp), 9);
            Assert.Equal(8.0, GraphUtil.SmoothSplineInterpolation(3.5, xyw, 3, eo, fp), 9);
            // A bump at x = 2 is met with no smoothing, and pulled toward the line with it.
            xyw[2] = new Vector3d(2, 6, 1);
            GraphUtil.PreSmoothSplineInterpolation(out eo, out fp, xyw, 3, 0.0);
            // With zero smoothing, the curve passes through the bump value 6.
            Assert.Equal(6.0, GraphUtil.SmoothSplineInterpolation(2.0, xyw, 3, eo, fp), 9);
            GraphUtil.PreSmoothSplineInterpolation(out eo, out fp, xyw, 3, 1.0);
            double y = GraphUtil.SmoothSplineInterpolation(2.0, xyw, 3, eo, fp);
            // With smoothing 1, the value lies between the line value 5 and the bump 6.
            Assert.True(5.0 < y && y < 5.9, y.ToString());
            // Fewer than three points is refused.
            Assert.Throws<Exception>(() => GraphUtil.PreSmoothSplineInterpolation(out eo, out fp, xyw.Take(2).ToList(), 3, 0.5));
        }
    }
}
