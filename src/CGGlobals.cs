/*
 * Tolerant comparison and search helpers for Vector3d points. Two points count as equal when each
 * coordinate differs by less than EPS. IndexOf and ToListWithNoDuplivate build on that test, so
 * both use the same per-axis tolerance.
 */
using System;
using System.Collections.Generic;
using OpenTK;

namespace telroVex.Utility
{
    public class CGGlobals
    {
        public const double EPS = 1e-6;
        public const double DLNMAX = 1e20;
        public const double ORTHO_EPS = 1e-4;

        /// <summary>
        /// Tests each axis on its own, not the straight-line distance. For example, (0,0,0) and
        /// (5e-7,5e-7,5e-7) are equal, but (0,0,0) and (2e-6,0,0) are not.
        /// </summary>
        public static Boolean Equals(Vector3d v1, Vector3d v2)
        {
            try
            {
                if (Math.Abs(v2.X - v1.X) < CGGlobals.EPS
                    && Math.Abs(v2.Y - v1.Y) < CGGlobals.EPS
                    && Math.Abs(v2.Z - v1.Z) < CGGlobals.EPS)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Linear scan that returns the first tolerant match, or -1 when nothing matches or the
        /// list is empty.
        /// </summary>
        public static Int32 IndexOf(List<Vector3d> l, Vector3d v)
        {
            try
            {
                for (Int32 i = 0; i < l.Count; i++)
                {
                    if (CGGlobals.Equals(l[i], v))
                        return i;
                }
                return -1;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the first of each group of near-equal points, in input order, at quadratic cost.
        /// The tolerance is not transitive: from 0, 0.8e-6 and 1.6e-6 on one axis, 0 is kept,
        /// 0.8e-6 is dropped, and 1.6e-6 is kept because it is compared only with 0.
        /// </summary>
        public static List<Vector3d> ToListWithNoDuplivate(List<Vector3d> l)
        {
            try
            {
                List<Vector3d> cl = new List<Vector3d>();
                foreach (Vector3d v in l)
                {
                    if (CGGlobals.IndexOf(cl, v) == -1)
                        cl.Add(v);
                }
                return cl;
            }
            catch
            {
                throw;
            }
        }
    }
}
