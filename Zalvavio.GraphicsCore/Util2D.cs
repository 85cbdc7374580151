using System;

namespace Zalvavio.GraphicsCore
{
    /// <summary>
    /// Helper class to compute 2D graphics.
    /// </summary>
    public static class Util2D
    {
        #region Public methods

        #region Simple 2D objects

        /// <summary>
        /// <para>Computes the area of a triangle defined by its three vertices.</para>
        /// <para>See also: http://mathworld.wolfram.com/TriangleArea.html.</para>
        /// </summary>
        /// <param name="point1">The first vertex of a triangle.</param>
        /// <param name="point2">The second vertex of a triangle.</param>
        /// <param name="point3">The third vertex of a triangle.</param>
        /// <returns>The area of a triangle.</returns>
        public static double ComputeTriangleArea(System.Windows.Point point1, System.Windows.Point point2, System.Windows.Point point3)
        {
            // Half the absolute 2D cross product of the edges from point1. Example: (0,0), (4,0),
            // (0,3) gives |4*3 - 0*0| / 2 = 6. Collinear points give 0.
            return Math.Abs((point2.X - point1.X) * (point3.Y - point1.Y) - (point3.X - point1.X) * (point2.Y - point1.Y)) / 2.0;
        }

        /// <summary>
        /// Computes the area of a polygon.
        /// </summary>
        /// <param name="polygonSilhouette">The array of 2D points that compose the polygon.</param>
        /// <returns>Computed area of a polygon.</returns>
        public static double ComputePolygonArea(System.Windows.Point[] polygonSilhouette)
        {
            // The absolute value makes the result independent of vertex order, so clockwise and
            // counterclockwise outlines give the same area.
            return Math.Abs(ComputePolygonSignedArea(polygonSilhouette));
        }

        /// <summary>
        /// Computes the signed area of a polygon.
        /// If the polygon's vertices are enumerated in counterclockwise order, the signed area will be a positive value.
        /// If the polygon's vertices are enumerated in clockwise order, the signed area will be a negative value.
        /// </summary>
        /// <param name="polygonSilhouette">The array of 2D points that compose the polygon.</param>
        /// <returns>Computed signed area of a polygon.</returns>
        public static double ComputePolygonSignedArea(this System.Windows.Point[] polygonSilhouette)
        {
            var area = 0.0;

            // A null array yields 0 rather than throwing. An empty array also yields 0 because the
            // loop body never runs.
            if (polygonSilhouette == null)
            {
                return 0.0;
            }

            for (int i = 0; i < polygonSilhouette.Length; i++)
            {
                // The modulo wraps the last vertex back to the first, closing the polygon without
                // the caller repeating the start point.
                int j = (i + 1) % polygonSilhouette.Length;
                area += polygonSilhouette[i].X * polygonSilhouette[j].Y;
                area -= polygonSilhouette[j].X * polygonSilhouette[i].Y;
            }

            // Shoelace formula. Example: (0,0), (1,0), (1,1), (0,1) in counterclockwise order sums
            // to 2, so the area is 1.
            return area / 2.0;
        }

        #endregion

        #endregion
    }
}
