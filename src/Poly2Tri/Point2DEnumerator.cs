/*
 * Walks a list of Point2D by index, starting before the first item; Reset returns it to that
 * start.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Poly2Tri
{
    public class Point2DEnumerator : IEnumerator<Point2D>
    {
        protected IList<Point2D> mPoints;
        /// <summary>
        /// -1 means the cursor sits before the first element, so the first MoveNext lands on index
        /// 0.
        /// </summary>
        protected int position = -1;

        public Point2DEnumerator(IList<Point2D> points)
        {
            mPoints = points;
        }

        public bool MoveNext()
        {
            position++;
            return (position < mPoints.Count);
        }
        object IEnumerator.Current
        {
            get { return Current; }
        }

        public void Reset()
        {
            position = -1;
        }

        void IDisposable.Dispose() {}

        public Point2D Current
        {
            get
            {
                // Returns null before the first MoveNext or after the end instead of throwing.
                if(position < 0 || position >= mPoints.Count)
                    return null;
                return mPoints[position];
            }
        }
    }

}
