/*
 * Opens the EGS pict file named by the first command-line argument and shows it in a window. The
 * constructor reads the file, meshes every body and sizes the view. The Paint handler then draws
 * the faces, their outlines, the particle tracks and the axes each time the control repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;
using telroVex.Utility;

namespace telroVex.Example
{
    /// <summary>
    /// A small viewer: the CG bodies and particle tracks of an EGS pict file in a UGLControl,
    /// navigated with the control's own mouse and keys.
    /// </summary>
    public class Viewer : Form
    {
        public readonly UGLControl View = new UGLControl();
        public readonly EGSPict Pict = new EGSPict();
        /// <summary>
        /// Largest MaxLength over all bodies, set once in the constructor. It sets the eye distance
        /// and the axis length, and it stays 0 when the file has no bodies.
        /// </summary>
        readonly double size;

        public Viewer(string fileName)
        {
            Pict.Read(fileName);
            foreach (Geometry g in Pict.Geoms)
            {
                // MaxLength is only filled by MakeSurface, so the mesh must be built before the
                // next line reads it.
                g.MakeSurface();
                size = Math.Max(size, g.MaxLength);
            }
            View.EyeLen = size;
            View.Dock = DockStyle.Fill;
            View.Paint += DrawScene;
            Controls.Add(View);
            Text = "telroVex viewer - " + fileName;
            ClientSize = new Size(800, 600);
        }

        void DrawScene(object sender, PaintEventArgs e)
        {
            View.BeginPaint();
            View.Clear(Color.Black, 1.0, 0);
            View.Enable(EnableCap.DepthTest);
            foreach (Geometry g in Pict.Geoms)
            {
                foreach (Surface s in g.Surf)
                {
                    // DrawStyle 0: both, 1: lines only, 2: surfaces only.
                    if (View.DrawStyle != 1)
                    {
                        View.Enable(EnableCap.Lighting, EnableCap.Light0, EnableCap.ColorMaterial, EnableCap.PolygonOffsetFill);
                        // The offset pushes filled faces slightly back in depth, so the outline
                        // drawn on the same edges is not hidden by them. Lighting is switched off
                        // again so the outline keeps its flat colour.
                        GL.PolygonOffset(1.0f, 1.0f);
                        GL.Color3(0.3, 0.5, 0.8);
                        View.glPolygon(s.Vert, s.Norm);
                        View.Disable(EnableCap.Lighting, EnableCap.PolygonOffsetFill);
                    }
                    if (View.DrawStyle != 2)
                    {
                        GL.Color3(0.6, 0.8, 1.0);
                        View.glLineLoop(s.Vert);
                    }
                }
            }
            foreach (ParticleHistory history in Pict.Particle)
            {
                foreach (ParticleInfos segment in history)
                {
                    // One colour per particle kind.
                    int kind = segment[0].Kind;
                    // Kind 4 draws red, 5 green and 6 blue; any other kind draws dark grey. The
                    // first point of a segment sets its colour.
                    GL.Color3(kind == 4 ? 1.0 : 0.2, kind == 5 ? 1.0 : 0.2, kind == 6 ? 1.0 : 0.2);
                    View.glLineStrip(segment.Vector3dArray());
                }
            }
            GL.Color3(1.0, 1.0, 1.0);
            // The axes reach 20% past the farthest mesh vertex.
            View.glAxis(size * 1.2);
            View.EndPaint();
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Viewer(args[0]));
        }
    }
}
