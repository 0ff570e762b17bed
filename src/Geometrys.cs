/*
 * A list of shapes with queries across all of them. InsideGeometrys gives the numbers of every
 * shape holding a point, IndexOf looks a shape up by Number, and Intersection gathers every
 * shape's crossings along a line into one sorted list. GetBoundarys just forwards to Intersection.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using System.Diagnostics;

namespace telroVex.Utility
{
    /// <summary>
    /// Plain List&lt;Geometry&gt;, so duplicates and shapes with the same Number can be added.
    /// </summary>
    public class Geometrys : List<Geometry>
    {
        public List<Vector3d> GetBoundarys(Vector3d p, Vector3d v)
        {
            try
            {
                // The same list as Intersection, ordered by the points' length from the origin.
                return Intersection(p, v);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 点を含む形状の形状Noを返す
        /// </summary>
        public List<Int32> InsideGeometrys(Vector3d p)
        {
            try
            {
                List<Int32> l = new List<Int32>();
                // Every shape is tested, not just the first match, so overlapping shapes all
                // appear.
                foreach (Geometry g in this)
                {
                    if (g.PointIsInSide(p))
                    {
                        l.Add(g.Number);
                    }
                }
                // Numbers come back in ascending order. A Number shared by two containing shapes
                // appears twice.
                l.Sort();
                return l;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike CGGlobals.IndexOf, this returns the first shape with that Number and throws when
        /// none has it, rather than returning -1.
        /// </summary>
        public Geometry IndexOf(Int32 gNo)
        {
            try
            {
                foreach (Geometry g in this)
                {
                    if (g.Number == gNo) return g;
                }

                // The switch only chooses the message language. Either branch throws.
                BooleanSwitch bs = new BooleanSwitch("En_Switch", "");
                if (bs.Enabled) 
                {
                    throw new Exception(String.Format("Shape No {0} is not defined. ", gNo));
                }
                else
                {
                    throw new Exception(String.Format("形状No{0}は定義されていません。", gNo));
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Like GetBoundarys: every crossing over all shapes, ordered by Vector3dLengthComparer.
        /// </summary>
        public List<Vector3d> Intersection(Vector3d p, Vector3d v)
        {
            try
            {
                List<Vector3d> ll = new List<Vector3d>();
                foreach (Geometry g in this)
                {
                    // Results are concatenated without removing near-equal points, so a spot where
                    // two shapes touch is listed once per shape.
                    ll.AddRange(g.Intersection(p, v));
                }
                ll.Sort(new Vector3dLengthComparer());
                return ll;
            }
            catch
            {
                throw;
            }
        }
    }
}
