/*
 * Holds a triangle or quad as parallel corner and normal arrays, where Norm[i] belongs to Vert[i].
 * CheckNormal compares the result of GetNormal on the first three corners with a given direction
 * through GraphUtil.InsideMulti, and reverses their order when that result is negative.
 */
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;

namespace telroVex.Utility {
    public class Surface {
        /// <summary>
        /// Corners in winding order: three or four from the fixed-size constructors, any length
        /// from the array constructor.
        /// </summary>
        public Vector3d[] Vert;
        public Vector3d[] Norm;

        public Surface(
            Vector3d n0, Vector3d n1, Vector3d n2,
            Vector3d v0, Vector3d v1, Vector3d v2) {
            try {
                Vert = new Vector3d[] { v0, v1, v2 };
                Norm = new Vector3d[] { n0, n1, n2 };
            } catch {
                throw;
            }
        }

        public Surface(
            Vector3d n0, Vector3d n1, Vector3d n2, Vector3d n3,
            Vector3d v0, Vector3d v1, Vector3d v2, Vector3d v3) {
            try {
                Vert = new Vector3d[] { v0, v1, v2, v3 };
                Norm = new Vector3d[] { n0, n1, n2, n3 };
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Stores the caller's arrays themselves, so later changes by either side, including
        /// CheckNormal's swaps, are shared.
        /// </summary>
        public Surface(Vector3d[] n, Vector3d[] v) {
            try {
                Vert = v;
                Norm = n;
            } catch {
                throw;
            }
        }

        public static Vector3d GetNormal(Vector3d p0, Vector3d p1, Vector3d p2) {
            try {
                Vector3d a = p1 - p0;
                Vector3d b = p2 - p1;
                return GraphUtil.OutSideMulti(a, b);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Vert and Norm each need at least three entries, or indexing throws.
        /// </summary>
        public void CheckNormal(Vector3d n) {
            try {
                Vector3d v = GetNormal(Vert[0], Vert[1], Vert[2]);
                // Only the first and third corners are swapped, reversing the winding; their
                // normals go with them and are not recomputed.
                if (GraphUtil.InsideMulti(v, n) < 0) { GraphUtil.Swap(ref Vert[0], ref Vert[2]); GraphUtil.Swap(ref Norm[0], ref Norm[2]); }
            } catch {
                throw;
            }
        }
    }
}
