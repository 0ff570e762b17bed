using System.Collections.Generic;
using OpenTK;

namespace telroVex.Utility
{
    /// <summary>
    /// Orders vectors by their length.
    /// </summary>
    public class Vector3dLengthComparer : IComparer<Vector3d>
    {
        public int Compare(Vector3d a, Vector3d b)
        {
            return a.Length.CompareTo(b.Length);
        }
    }

    /// <summary>
    /// Orders points by X.
    /// </summary>
    public class Vector2dXComparer : IComparer<Vector2d>
    {
        public int Compare(Vector2d a, Vector2d b)
        {
            return a.X.CompareTo(b.X);
        }
    }
}
