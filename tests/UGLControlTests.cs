using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;
using static telroVex.Utility.Tests.BodyTests;

namespace telroVex.Utility.Tests
{
    /// <summary>
    /// A UGLControl whose input handlers a test can drive as a person does.
    /// </summary>
    public class DrivenControl : UGLControl
    {
        public void KeyDown(Keys k) { OnKeyDown(new KeyEventArgs(k)); }
        public void KeyUp(Keys k) { OnKeyUp(new KeyEventArgs(k)); }
        /// <summary>
        /// A press or release reports one click; a move reports none.
        /// </summary>
        public void Down(MouseButtons b, int x, int y) { OnMouseDown(new MouseEventArgs(b, 1, x, y, 0)); }
        public void Move(MouseButtons b, int x, int y) { OnMouseMove(new MouseEventArgs(b, 0, x, y, 0)); }
        public void Up(MouseButtons b, int x, int y) { OnMouseUp(new MouseEventArgs(b, 1, x, y, 0)); }
    }

    /// <summary>
    /// UGLControl in a shown 200 x 100 form under a real display (Xvfb in CI). With the starting
    /// EyeLen of 100 the view spans x -300..300 and y -150..150: 3 units a pixel.
    /// </summary>
    [Collection("display")]
    public class UGLControlTests : IDisposable
    {
        /// <summary>
        /// All tests here draw on one shared display, so the collection runs them one after
        /// another.
        /// </summary>
        const int W = 200, H = 100;
        readonly Form form = new Form { ClientSize = new Size(W, H) };
        readonly DrivenControl gl = new DrivenControl { Dock = DockStyle.Fill };

        public UGLControlTests()
        {
            form.Controls.Add(gl);
            form.Show();
            // This lets the form handle its show messages, so the control has a handle and its
            // size before any drawing.
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>World point at the centre of pixel (px, py), counted from the bottom left.</summary>
        static Vector3d At(int px, int py)
        {
            // Each pixel spans 3 units; adding 1.5 hits its centre and the offsets move the origin
            // to the middle. Example: At(100, 50) = (1.5, 1.5, 0).
            return new Vector3d(3.0 * px + 1.5 - 300.0, 3.0 * py + 1.5 - 150.0, 0.0);
        }

        /// <summary>Starts a black frame with white drawing.</summary>
        void Begin()
        {
            gl.BeginPaint();
            gl.Clear(Color.Black, 1.0, 0);
            // White makes the red byte non-zero wherever something is drawn, and Frame reads only
            // that byte.
            GL.Color3(1.0, 1.0, 1.0);
        }

        /// <summary>The lit pixels of the frame drawn so far.</summary>
        static bool[,] Frame()
        {
            byte[] rgba = new byte[W * H * 4];
            // ReadPixels returns rows from the bottom, matching the bottom-left counting of At.
            GL.ReadPixels(0, 0, W, H, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, rgba);
            bool[,] lit = new bool[W, H];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    lit[x, y] = rgba[(y * W + x) * 4] > 0;
            return lit;
        }

        static int Count(bool[,] lit)
        {
            return lit.Cast<bool>().Count(b => b);
        }

        [Fact]
        public void KeysPickDirectionAndAxis()
        {
            Assert.Equal(UGLControl.DirectionType.XY, gl.Direction);
            var keys = new[] {
                Tuple.Create(Keys.X, UGLControl.DirectionType.XZ), Tuple.Create(Keys.X | Keys.Control, UGLControl.DirectionType.XY),
                Tuple.Create(Keys.Y, UGLControl.DirectionType.YZ), Tuple.Create(Keys.Y | Keys.Control, UGLControl.DirectionType.YX),
                Tuple.Create(Keys.Z, UGLControl.DirectionType.ZY), Tuple.Create(Keys.Z | Keys.Control, UGLControl.DirectionType.ZX) };
            foreach (var k in keys)
            {
                // A translation is set before each key so the test sees that the key resets it.
                gl.matTranc = Matrix4d.CreateTranslation(5, 0, 0);
                gl.KeyDown(k.Item1);
                Assert.Equal(k.Item2, gl.Direction);
                Assert.Equal(Matrix4d.Identity, gl.matTranc);
            }
            // XZ: x to the right and z into the screen, so y points up.
            gl.Direction = UGLControl.DirectionType.XZ;
            Near(new Vector3d(0, 0, -1), GraphUtil.MxM(new Vector3d(0, 1, 0), gl.matRotate));
            Near(new Vector3d(0, 1, 0), GraphUtil.MxM(new Vector3d(0, 0, 1), gl.matRotate));

            gl.KeyDown(Keys.A);
            Assert.False(gl.ShowAxis);
            gl.KeyDown(Keys.A);
            Assert.True(gl.ShowAxis);
        }

        [Fact]
        public void MouseDragsRotateZoomAndPan()
        {
            gl.Down(MouseButtons.Left, 10, 10);
            gl.Move(MouseButtons.Left, 110, 10);
            gl.Up(MouseButtons.Left, 110, 10);
            // A left drag turns about Y by 0.009 per pixel, in float: 100 pixels give 0.9.
            Assert.Equal(Matrix4d.RotateY(100 * 0.009f), gl.matRotate);

            gl.Down(MouseButtons.Right, 10, 10);
            gl.Move(MouseButtons.Right, 10, 20);
            gl.Up(MouseButtons.Right, 10, 20);
            // A right drag of 10 pixels down shrinks EyeLen by 0.0066 of itself per pixel: 100
            // becomes about 93.4.
            Assert.Equal(100.0 - 10 * 100.0 * 0.0066f, gl.EyeLen, 9);

            // Middle drag, then left and right together: each pans by the screen distance.
            gl.EyeLen = 100.0;
            gl.Down(MouseButtons.Middle, 0, 0);
            gl.Move(MouseButtons.Middle, 10, 0);
            gl.Up(MouseButtons.Middle, 10, 0);
            gl.Down(MouseButtons.Left, 0, 0);
            gl.Down(MouseButtons.Right, 0, 0);
            gl.Move(MouseButtons.Left | MouseButtons.Right, 0, 20);
            gl.Up(MouseButtons.Right, 0, 20);
            // At 3 units a pixel, 10 pixels right pan x by 30, and 20 pixels down (screen y grows
            // down) pan y by -60.
            Assert.Equal(30.0, gl.matTranc.M41, 9);
            Assert.Equal(-60.0, gl.matTranc.M42, 9);
            Assert.Equal(Matrix4d.RotateY(100 * 0.009f), gl.matRotate);
        }

        [Fact]
        public void ShiftDragZoomsToTheRectangle()
        {
            gl.KeyDown(Keys.ShiftKey);
            gl.Down(MouseButtons.Left, 20, 10);
            gl.Move(MouseButtons.Left, 120, 60);
            gl.Up(MouseButtons.Left, 120, 60);
            gl.KeyUp(Keys.ShiftKey);
            // The rectangle is half the window each way; its centre moves to the middle.
            Assert.Equal(50.0, gl.EyeLen, 9);
            Assert.Equal(90.0, gl.matTranc.M41, 9);
            Assert.Equal(-45.0, gl.matTranc.M42, 9);
            Assert.False(gl.ShiftKey);
            Assert.False(gl.ShiftKeyAndMouse);
        }

        [Fact]
        public void ProjectionSetsTheViewAndEndPaintShowsTheFrame()
        {
            double[] m = new double[16];
            gl.BeginPaint();
            GL.GetDouble(GetPName.ProjectionMatrix, m);
            // The orthographic view spans 3·EyeLen across and 1.5·EyeLen up; m[11] = 0 marks it as
            // not perspective.
            Assert.Equal(1.0 / 300.0, m[0], 9);
            Assert.Equal(1.0 / 150.0, m[5], 9);
            Assert.Equal(0.0, m[11]);

            gl.Projection = 1;
            gl.BeginPaint();
            GL.GetDouble(GetPName.ProjectionMatrix, m);
            Assert.Equal(-1.0, m[11]);
            // In perspective m[11] is -1, and m[5] = 1 / tan(half the vertical angle), so that
            // tangent is 0.34.
            Assert.Equal(1.0 / 0.34, m[5], 5);
            // The camera stands 4·EyeLen back: the origin lies at that depth.
            Assert.Equal(400.0, m[15], 3);

            GL.Color3(1.0, 1.0, 1.0);
            gl.Clear(Color.Red, 1.0, 0);
            gl.EndPaint();
            // The frame is on the screen now.
            using (Bitmap shot = new Bitmap(W, H))
            {
                using (Graphics g = Graphics.FromImage(shot))
                    g.CopyFromScreen(gl.PointToScreen(Point.Empty), Point.Empty, new Size(W, H));
                // Reading the screen, not the GL buffer, shows that EndPaint put the frame on
                // display.
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(W / 2, H / 2).ToArgb());
            }
        }

        [Fact]
        public void ClearEnableAndLineDrawing()
        {
            gl.BeginPaint();
            gl.Clear(Color.Blue, 1.0, -1);
            byte[] px = new byte[4];
            GL.ReadPixels(5, 5, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, px);
            // Blue clears to (0, 0, 255).
            Assert.Equal(new byte[] { 0, 0, 255 }, px.Take(3));
            gl.Enable(EnableCap.DepthTest, EnableCap.Lighting);
            Assert.True(GL.IsEnabled(EnableCap.DepthTest) && GL.IsEnabled(EnableCap.Lighting));
            gl.Disable(EnableCap.DepthTest, EnableCap.Lighting);
            Assert.False(GL.IsEnabled(EnableCap.DepthTest) || GL.IsEnabled(EnableCap.Lighting));

            Begin();
            gl.glPoint(At(100, 50));
            bool[,] f = Frame();
            Assert.True(f[100, 50]);
            Assert.Equal(1, Count(f));

            Begin();
            gl.glLine(At(0, 50), At(199, 50));
            f = Frame();
            Assert.True(Enumerable.Range(0, W - 1).All(x => f[x, 50]));
            // GL leaves out the last pixel of a line, so 0..199 lights 199 pixels.
            Assert.Equal(W - 1, Count(f));

            // A strip leaves its ends apart; a loop joins them.
            Vector3d[] l = { At(10, 10), At(10, 90), At(90, 90) };
            Begin();
            gl.glLineStrip(l);
            // (50, 50) lies only on the closing side from (90, 90) back to (10, 10).
            Assert.False(Frame()[50, 50]);
            Begin();
            gl.glLineLoop(l);
            Assert.True(Frame()[50, 50]);

            Begin();
            // The two corners differ in z, yet the box's edges project onto the outline of the
            // 20..80 by 20..60 rectangle; its inside stays dark.
            gl.glLineBox(At(20, 20), At(80, 60) + new Vector3d(0, 0, 10));
            f = Frame();
            Assert.True(f[20, 20] && f[80, 60] && f[50, 20] && f[20, 40]);
            Assert.False(f[50, 40]);
            gl.EndPaint();
        }

        [Fact]
        public void PolygonsFillAndCheckTheirData()
        {
            Vector3d[] quad = { At(10, 10), At(60, 10), At(60, 40), At(10, 40) };
            Vector3d[] tri = { At(100, 10), At(150, 10), At(100, 60) };
            Vector3d n = new Vector3d(0, 0, 1);
            Begin();
            gl.glPolygon(quad, n);
            gl.glPolygon(tri, new[] { n, n, n });
            bool[,] f = Frame();
            Assert.True(f[30, 30] && f[110, 20]);
            // (140, 50) lies above the triangle's slanted side (x + y = 160), and (80, 30) between
            // the two shapes.
            Assert.False(f[140, 50] || f[80, 30]);
            gl.EndPaint();

            // Fewer than 3 points, or normals that are neither one nor one per point, throw; the
            // message gives both counts.
            Assert.Throws<Exception>(() => gl.glPolygon(tri.Take(2).ToArray(), n));
            Assert.Throws<Exception>(() => gl.glPolygon(tri.Take(2).ToArray(), new[] { n, n }));
            Assert.Throws<Exception>(() => gl.glPolygon(tri, new[] { n, n }));
            Exception e = Assert.Throws<Exception>(() => gl.glPolygon(quad, new[] { n, n, n }));
            Assert.Contains("(p=4,n=3)", e.Message);
        }

        [Fact]
        public void ArrowTextAndAxis()
        {
            // The head is a cone a tenth of the shaft long around its tip.
            Begin();
            // Head length 0.1 of the 160-pixel shaft is 16 pixels, so x 170 is inside the cone and
            // x 100 has only the shaft.
            gl.glAllow(At(20, 50), At(180, 50), 0.1, 0.05);
            bool[,] f = Frame();
            Assert.True(f[100, 50]);
            Assert.True(Enumerable.Range(47, 7).Any(y => y != 50 && f[170, y]));
            Assert.False(Enumerable.Range(40, 21).Any(y => y != 50 && f[100, y]));

            // The strokes of X cross at its middle.
            Begin();
            gl.glText("X", 60, At(100, 50), Matrix4d.Identity, UGLControl.TextAlign.MiddleCenter);
            f = Frame();
            Assert.True(f[100, 51] || f[99, 51] || f[100, 50] || f[99, 50]);

            // 8 is one closed stroke: nothing crosses the inside of its upper loop.
            Begin();
            gl.glText("8", 240, At(100, 50), Matrix4d.Identity, UGLControl.TextAlign.MiddleCenter);
            f = Frame();
            Assert.True(Count(f) > 0);
            Assert.False(Enumerable.Range(104, 4).Any(x => Enumerable.Range(69, 5).Any(y => f[x, y])));

            // Each alignment puts the text on its side of pos.
            foreach (UGLControl.TextAlign a in Enum.GetValues(typeof(UGLControl.TextAlign)))
            {
                Begin();
                gl.glText("HI", 30, At(100, 50), Matrix4d.Identity, a);
                f = Frame();
                var on = Enumerable.Range(0, W * H).Where(i => f[i % W, i / W]).ToList();
                int x0 = on.Min(i => i % W), x1 = on.Max(i => i % W), y0 = on.Min(i => i / W), y1 = on.Max(i => i / W);
                string s = a.ToString();
                // One pixel of slack on each side allows for rounding at the anchor.
                Assert.True(s.EndsWith("Left") ? x0 >= 99 : s.EndsWith("Right") ? x1 <= 101 : x0 < 100 && x1 > 100, s);
                Assert.True(s.StartsWith("Top") ? y1 <= 51 : s.StartsWith("Bottom") ? y0 >= 49 : y0 < 50 && y1 > 50, s);
            }

            Begin();
            gl.glAxis(100);
            f = Frame();
            // The x axis runs along y = 0 and the y axis along x = 0, each 100 long.
            Assert.True((f[120, 49] || f[120, 50]) && (f[99, 70] || f[100, 70]));
            Assert.False(f[140, 49] || f[140, 50] || f[99, 90] || f[100, 90]);
            Begin();
            gl.ShowAxis = false;
            gl.glAxis(100);
            // With ShowAxis off, glAxis draws nothing.
            Assert.Equal(0, Count(Frame()));
            gl.EndPaint();
        }

        [Fact]
        public void LoadTexture2DFromFileNeedsTheFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "ugl-texture.png");
            using (Bitmap b = new Bitmap(4, 4)) b.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            gl.BeginPaint();
            // The texture is made in the GL context that BeginPaint made current.
            int id = gl.LoadTexture2DFromFile(path);
            Assert.True(GL.IsTexture(id));
            Assert.Throws<ArgumentException>(() => gl.LoadTexture2DFromFile(path + ".missing"));
            gl.EndPaint();
        }
    }
}
