using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using telroVex.Example;
using Xunit;

namespace telroVex.Utility.Tests
{
    /// <summary>
    /// The example viewer on its sample file, under a real display.
    /// </summary>
    [Collection("display")]
    public class ExampleTests
    {
        static Bitmap Shot(Control c)
        {
            // Pending show and paint messages are handled first, and Refresh repaints at once, so
            // the screen copy holds the drawn frame.
            Application.DoEvents();
            c.Refresh();
            Bitmap shot = new Bitmap(c.ClientSize.Width, c.ClientSize.Height);
            using (Graphics g = Graphics.FromImage(shot))
                g.CopyFromScreen(c.PointToScreen(Point.Empty), Point.Empty, shot.Size);
            return shot;
        }

        static int CountColour(Bitmap b, Func<Color, bool> match)
        {
            int n = 0;
            // Every second pixel on each axis is read, a quarter of the image. The thresholds
            // below count that sample.
            for (int y = 0; y < b.Height; y += 2)
                for (int x = 0; x < b.Width; x += 2)
                    if (match(b.GetPixel(x, y))) n++;
            return n;
        }

        [Fact]
        public void ViewerShowsBodiesAndTracksAndAnswersKeys()
        {
            using (Viewer viewer = new Viewer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.pic")))
            {
                viewer.Show();
                Assert.Equal(5, viewer.Pict.Geoms.Count);
                Assert.Equal(3, viewer.Pict.Particle.Count);
                // The viewer sets EyeLen from the largest MaxLength.
                Assert.Equal(viewer.Pict.Geoms.Max(g => g.MaxLength), viewer.View.EyeLen);

                Bitmap front = Shot(viewer.View);
                // Lit body faces are blue; tracks of kind 4 are red.
                Assert.True(CountColour(front, c => c.B > 100 && c.R < c.B && c.G < c.B) > 1000);
                // A kind-4 track is drawn at (1.0, 0.2, 0.2).
                Assert.True(CountColour(front, c => c.R > 200 && c.G < 100 && c.B < 100) > 0);

                // OnKeyDown is protected, so it is invoked through reflection.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(viewer.View, new object[] { new KeyEventArgs(Keys.X) });
                Assert.Equal(UGLControl.DirectionType.XZ, viewer.View.Direction);
                Bitmap side = Shot(viewer.View);
                // A different direction must change how much blue shows.
                Assert.NotEqual(CountColour(front, c => c.B > 100), CountColour(side, c => c.B > 100));
            }
        }
    }
}
