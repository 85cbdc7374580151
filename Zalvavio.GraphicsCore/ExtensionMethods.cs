using System;

namespace Zalvavio.GraphicsCore
{
    public static class ExtensionMethods
    {
        #region Public methods

        #region Collision detection (AABB)

        /// <summary>
        /// Reports a collision only when the boxes overlap on all three axes; one separated axis is
        /// enough to return false.
        /// </summary>
        public static bool CollidesWith(this System.Windows.Media.Media3D.Rect3D thisRect, System.Windows.Media.Media3D.Rect3D collisionCandidate)
        {
            // Rect3D X, Y and Z are the minimum corner, not the centre, so this compares twice the
            // centre offsets against summed sizes. Touching boxes, whose offset equals the summed
            // size, do not count as colliding because the test is strict.
            if (Math.Abs(2 * (thisRect.X - collisionCandidate.X) + thisRect.SizeX - collisionCandidate.SizeX) < (thisRect.SizeX + collisionCandidate.SizeX) &&
                Math.Abs(2 * (thisRect.Y - collisionCandidate.Y) + thisRect.SizeY - collisionCandidate.SizeY) < (thisRect.SizeY + collisionCandidate.SizeY) &&
                Math.Abs(2 * (thisRect.Z - collisionCandidate.Z) + thisRect.SizeZ - collisionCandidate.SizeZ) < (thisRect.SizeZ + collisionCandidate.SizeZ))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region 3D geometrics

        /// <summary>
        /// <para>Computes the Euclidean distance (L2 norm) between two 2d points using Pythagorean theorem.</para>
        /// <para>See also: https://en.wikipedia.org/wiki/Euclidean_distance.</para>
        /// </summary>
        /// <param name="startPoint">2d start point</param>
        /// <param name="endPoint">2d end point</param>
        /// <returns>the Euclidean distance</returns>
        public static double EuclideanDistanceTo(this System.Windows.Point startPoint, System.Windows.Point endPoint)
        {
            // Math.Sqrt never returns a negative value, so Math.Abs leaves the result unchanged.
            // Example: (0,0) to (3,4) gives 5.
            return Math.Abs(Math.Sqrt(Math.Pow(endPoint.X - startPoint.X, 2) + Math.Pow(endPoint.Y - startPoint.Y, 2)));
        }

        /// <summary>
        /// <para>Computes the Euclidean distance (L2 norm) between two 3d points using Pythagorean theorem.</para>
        /// <para>See also: https://en.wikipedia.org/wiki/Euclidean_distance.</para>
        /// </summary>
        /// <param name="startPoint">3d start point</param>
        /// <param name="endPoint">3d end point</param>
        /// <returns>the Euclidean distance</returns>
        public static double EuclideanDistanceTo(this System.Windows.Media.Media3D.Point3D startPoint, System.Windows.Media.Media3D.Point3D endPoint)
        {
            // Example: (0,0,0) to (1,2,2) gives sqrt(1 + 4 + 4) = 3.
            return Math.Abs(Math.Sqrt(Math.Pow(endPoint.X - startPoint.X, 2) + Math.Pow(endPoint.Y - startPoint.Y, 2) + Math.Pow(endPoint.Z - startPoint.Z, 2)));
        }

        #endregion

        #endregion
    }
}
