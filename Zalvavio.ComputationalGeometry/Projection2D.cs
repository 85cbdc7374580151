using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using ClipperLib;
using Zalvavio.GraphicsCore;

namespace Zalvavio.ComputationalGeometry
{
    /// <summary>
    ///     Projects an X or Y axis 3D model onto a 2D surface (e.g. for Skyline visualization)
    /// </summary>
    public static class Projection2D
    {
        /// <summary>
        ///     Computes the union of all polygons in the specified list
        /// </summary>
        /// <param name="subjectPolygons">
        ///     A list of 2D polygons, each defined as a collection of 2D points, on which to perform the Union operation
        /// </param>
        /// <returns>
        ///     A list of 2D polygons, each defined as a collection of 2D points, representing the result of the Union operation
        /// </returns>
        public static IEnumerable<Point[]> GetPositivePolygonsUnion(IEnumerable<Point[]> subjectPolygons, PolyFillType filltype = PolyFillType.pftPositive, bool triangulated = true,
            bool simplifyPolygon = false, double cleanPolygonDistance = 0, double minArea = 0, double deflateOffset = 0, double inflateOffset = 0)
        {
            //Scale factor to pass floating values to Clipper.net 
            const double scaleFactor = 10000;

            // A null input is treated as empty and produces an empty result rather than an
            // exception.
            if (subjectPolygons == null)
            {
                subjectPolygons = new List<Point[]>();
            }

            // Coordinates are multiplied by 10000 and passed to IntPoint, which holds whole
            // numbers. 1.23456 becomes 12345.6 and is stored as 12345, so detail finer than 0.0001
            // is lost. When triangulated is set, only polygons for which Clipper.Orientation
            // returns true are kept, so polygons wound the other way are dropped before the union.
            var subjects = (triangulated)
                ? subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint(p.X * scaleFactor, p.Y * scaleFactor))
                    .ToList()).Where((polygon => Clipper.Orientation(polygon))).ToList()
                : subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint(p.X * scaleFactor, p.Y * scaleFactor))
                    .ToList()).ToList();

            var unionPresults = GetPolygonsUnion(subjects, filltype, simplifyPolygon, cleanPolygonDistance, minArea, deflateOffset, inflateOffset);
            // GetPolygonsUnion has already filtered by minArea. Filtering again keeps only the
            // same polygons and turns the result into a list.
            if (minArea != 0)
            {
                return GetPolygonsWithMinArea(unionPresults, minArea).ToList();
            }

            return unionPresults;
        }

        /// <summary>
        ///     Projects a collection of polygons from a 3D space to a specified 2D axis and computes
        ///     the Union of all polygons in the projection
        /// </summary>
        /// <param name="subjectPolygons">
        ///     A list of 3D polygons, each defined as a collection of 3D points, to be projected
        ///     and for which to perform the Union operation
        /// </param>
        /// <returns>
        ///     A list of 2D polygons, each defined as a collection of 2D points, representing the result of the Union operation
        ///     on the projected X/Y (skyline) or Y/Z (elevation) planes
        /// </returns>
        public static IEnumerable<Point[]> ProjectAndGetPolygonsUnion(IEnumerable<Point3D[]> subjectPolygons, Axis projectionAxis, PolyFillType filltype = PolyFillType.pftPositive, bool triangulated = true,
            bool simplifyPolygon = false, double cleanPolygonDistance = 0, double minArea = 0, double deflateOffset = 0, double inflateOffset = 0)
        {
            //Scale factor to pass floating values to Clipper.net 
            const double scaleFactor = 10000;

            if (subjectPolygons == null)
            {
                subjectPolygons = new List<Point3D[]>();
            }

            // Axis.X maps (Y, Z) to 2D, Axis.Z maps (X, Y), and any other axis maps (X, Z). A
            // point (1, 2, 3) projected on Axis.X becomes (2, 3), or IntPoint(20000, 30000) after
            // scaling.
            var subjects = (triangulated)
                ? subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint((projectionAxis == Axis.X ? p.Y : p.X) * scaleFactor, (projectionAxis == Axis.Z ? p.Y : p.Z) * scaleFactor))
                    .ToList()).Where((polygon => Clipper.Orientation(polygon))).ToList()
                : subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint((projectionAxis == Axis.X ? p.Y : p.X) * scaleFactor, (projectionAxis == Axis.Z ? p.Y : p.Z) * scaleFactor))
                    .ToList()).ToList();

            var unionPresults = GetPolygonsUnion(subjects, filltype, simplifyPolygon, cleanPolygonDistance, minArea, deflateOffset, inflateOffset);
            if (minArea != 0)
            {
                return GetPolygonsWithMinArea(unionPresults, minArea).ToList();
            }
            return unionPresults;
        }

        public static IEnumerable<Point[]> GetPolygonsUnion(List<List<IntPoint>> subjects, PolyFillType filltype = PolyFillType.pftEvenOdd, bool simplifyPolygon = false, double cleanPolygonDistance = 0,
            double minArea = 0, double deflateOffset = 0, double inflateOffset = 0)
        {
            //Scale factor to pass floating values to Clipper.net 
            const double scaleFactor = 10000;
            var c = new Clipper();
            var result = new List<List<IntPoint>>();

            c.AddPaths(subjects, PolyType.ptSubject, true);

            // The same fill rule applies to subject and clip. No clip paths are added, so this
            // merges the subjects among themselves.
            c.Execute(ClipType.ctUnion, result, filltype, filltype);
            if (simplifyPolygon)
            {
                // Even-odd simplification splits self-intersecting output into simple polygons.
                // Overlapping regions drawn twice are treated as holes.
                result = Clipper.SimplifyPolygons(result, PolyFillType.pftEvenOdd);
            }

            if (cleanPolygonDistance > 0)
            {
                // The clean distance is in model units and is scaled to match the integer points.
                // 0.01 becomes 100.
                result = Clipper.CleanPolygons(result, cleanPolygonDistance * scaleFactor);
            }
            // Inflate runs before deflate. With equal values, gaps narrower than twice the offset
            // close while the outer outline returns to about its first size. Offsets are scaled
            // like the points, so 0.5 becomes 5000. Square joins cut corners instead of extending
            // them into spikes.
            if (inflateOffset > 0)
            {
                var offset = new ClipperOffset();
                offset.AddPaths(result, JoinType.jtSquare, EndType.etClosedPolygon);
                offset.Execute(ref result, inflateOffset * scaleFactor);
            }
            if (deflateOffset > 0)
            {
                var offset = new ClipperOffset();
                offset.AddPaths(result, JoinType.jtSquare, EndType.etClosedPolygon);
                offset.Execute(ref result, -deflateOffset * scaleFactor);
            }
            // Dividing by scaleFactor returns coordinates to model units. Precision is capped at
            // 0.0001, so 12345 becomes 1.2345.
            var projectionPresults = result.Select(p => p.Select(v => new Point(v.X / scaleFactor, v.Y / scaleFactor)).ToArray()).ToList();
            // The area test uses unscaled model units, after conversion back from integers.
            if (minArea != 0)
            {
                return GetPolygonsWithMinArea(projectionPresults, minArea).ToList();
            }

            return projectionPresults;
        }

        public static Point[] ProjectAndGetPolygonsUnionContour(IEnumerable<Point3D[]> subjectPolygons, Axis projectionAxis)
        {
            //Scale factor to pass floating values to Clipper.net 
            const double scaleFactor = 10000;

            if (subjectPolygons == null)
            {
                subjectPolygons = new List<Point3D[]>();
            }
            // This always keeps only polygons with true Clipper.Orientation, as the triangulated
            // branch of the other methods does.
            var subjects = subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint((projectionAxis == Axis.X ? p.Y : p.X) * scaleFactor, (projectionAxis == Axis.Z ? p.Y : p.Z) * scaleFactor))
                    .ToList()).Where((polygon => Clipper.Orientation(polygon))).ToList();

            var c = new Clipper();
            var result = new PolyTree();

            c.AddPaths(subjects, PolyType.ptSubject, true);

            // The PolyTree keeps parent and child nesting. The root holds no polygon: the outline
            // of the union is its first child's Contour.
            c.Execute(ClipType.ctUnion, result, PolyFillType.pftPositive);

            return result.Childs.Take(1).SelectMany(node => node.Contour).Select(v => new Point(v.X / scaleFactor, v.Y / scaleFactor)).ToArray();
        }

        public static List<Point[]> SimplifyPolygon(IEnumerable<Point[]> subjectPolygons, double cleanPolygonDistance = 0)
        {
            //Scale factor to pass floating values to Clipper.net 
            const double scaleFactor = 10000;

            if (subjectPolygons == null)
            {
                subjectPolygons = new List<Point[]>();
            }

            // Polygons are kept only when Clipper.Orientation is true. Simplify then resolves
            // self-intersections with even-odd fill.
            var subjects =
                subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint(p.X * scaleFactor, p.Y * scaleFactor))
                    .ToList()).Where((polygon => Clipper.Orientation(polygon))).ToList();

            var result = new List<List<IntPoint>>();

            // Assigning the empty list first has no effect, because SimplifyPolygons returns a new
            // list.
            result = Clipper.SimplifyPolygons(subjects, PolyFillType.pftEvenOdd);

            if (cleanPolygonDistance > 0)
            {
                result = Clipper.CleanPolygons(result, cleanPolygonDistance * scaleFactor);
            }

            return
                result.Select(p => p.Select(v => new Point(v.X / scaleFactor, v.Y / scaleFactor)).ToArray()).ToList();
        }

        public static IEnumerable<Point[]> PerformBooleanOperation(IEnumerable<Point[]> subjectPolygons,
            IEnumerable<Point[]> clipPolygons, BooleanOperation operation, bool triangulated = false,
            PolyFill subjectPolyfill = PolyFill.EvenOdd,
            PolyFill clipPolyfill = PolyFill.EvenOdd,
            bool simplifyPolygon = false, double cleanPolygonDistance = 0, double minArea = 0, double deflateOffset = 0, double inflateOffset = 0)
        {
            //Scale factor to pass floating values to Clipper.net 
            const double scaleFactor = 10000;

            // A null subject or clip input is treated as empty. With no clips, a union or
            // difference returns the subjects alone.
            if (subjectPolygons == null)
            {
                subjectPolygons = new List<Point[]>();
            }
            if (clipPolygons == null)
            {
                clipPolygons = new List<Point[]>();
            }

            var subjects = (triangulated)
                ? subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint(p.X * scaleFactor, p.Y * scaleFactor))
                    .ToList()).Where((polygon => Clipper.Orientation(polygon))).ToList()
                : subjectPolygons.Select(polygon => polygon.Select(p => new IntPoint(p.X * scaleFactor, p.Y * scaleFactor))
                    .ToList()).ToList();

            var clips = (triangulated)
                ? clipPolygons.Select(polygon => polygon.Select(p => new IntPoint(p.X * scaleFactor, p.Y * scaleFactor))
                    .ToList()).Where((polygon => Clipper.Orientation(polygon))).ToList()
                : clipPolygons.Select(polygon => polygon.Select(p => new IntPoint(p.X * scaleFactor, p.Y * scaleFactor))
                    .ToList()).ToList();

            var c = new Clipper();
            var result = new List<List<IntPoint>>();

            c.AddPaths(subjects, PolyType.ptSubject, true);
            c.AddPaths(clips, PolyType.ptClip, true);

            // The casts assume that BooleanOperation and PolyFill share the numeric values of
            // Clipper's ClipType and PolyFillType.
            c.Execute((ClipType)operation, result, (PolyFillType)subjectPolyfill, (PolyFillType)clipPolyfill);
            if (simplifyPolygon)
            {
                result = Clipper.SimplifyPolygons(result, PolyFillType.pftEvenOdd);
            }

            if (cleanPolygonDistance > 0)
            {
                result = Clipper.CleanPolygons(result, cleanPolygonDistance * scaleFactor);
            }
            // Offsets follow the same order as in GetPolygonsUnion: grow first, then shrink.
            if (inflateOffset > 0)
            {
                var offset = new ClipperOffset();
                offset.AddPaths(result, JoinType.jtSquare, EndType.etClosedPolygon);
                offset.Execute(ref result, inflateOffset * scaleFactor);
            }
            if (deflateOffset > 0)
            {
                var offset = new ClipperOffset();
                offset.AddPaths(result, JoinType.jtSquare, EndType.etClosedPolygon);
                offset.Execute(ref result, -deflateOffset * scaleFactor);
            }
            var projectionPresults = result.Select(p => p.Select(v => new Point(v.X / scaleFactor, v.Y / scaleFactor)).ToArray()).ToList();
            if (minArea != 0)
            {
                return GetPolygonsWithMinArea(projectionPresults, minArea).ToList();
            }

            return projectionPresults;
        }

        /// <summary>
        ///     Computes projected net, projected gross, and opening areas from a projection
        /// </summary>
        /// <param name="projectedSelection">The collection of polygons resulting from a 2D projection</param>
        /// <param name="projectedNetArea">
        ///     The difference between projectedGrossAreain and areaOfOpenings
        /// </param>
        /// <param name="projectedGrossArea">
        ///     The sum of the areas of the counter-clockwise oriented polygons, forming the solid portion of the projection
        /// </param>
        /// <param name="areaOfOpenings">
        ///     The sum of the areas of the clockwise oriented polygons, forming the opening portion of the projection
        /// </param>
        public static void GetProjectionMeasures(IEnumerable<Point[]> projectedSelection, out double projectedNetArea,
          out double projectedGrossArea, out double areaOfOpenings, out double projectedPerimeter, out double projectedPerimeterOfOpenings)
        {
            if (projectedSelection == null)
            {
                projectedSelection = new List<Point[]>();
            }
            // Polygons with zero area count as solid. Both queries are lazy and recompute signed
            // areas each time they are enumerated below.
            var grossSelection = projectedSelection.Where(t => t.ComputePolygonSignedArea() >= 0);
            var selectionOpenings = projectedSelection.Where(t => t.ComputePolygonSignedArea() < 0);
            projectedGrossArea = GetPolygonsGrossArea(grossSelection);
            // Opening areas are negative, so negating the sum gives a positive value. Solid 10
            // with an opening of -2 gives gross 10, openings 2 and net 8.
            areaOfOpenings = -GetPolygonsGrossArea(selectionOpenings);
            projectedNetArea = projectedGrossArea - areaOfOpenings;
            projectedPerimeter = GetPolygonsPerimeter(grossSelection);
            projectedPerimeterOfOpenings = GetPolygonsPerimeter(selectionOpenings);
        }

        /// <summary>
        ///     Computes the sum of signed polygon areas for a collection of polygons
        /// </summary>
        /// <param name="polygons">The collection of polygons for which to compute the sum of the gross area</param>
        /// <returns>The sum of the areas of the polygons</returns>
        public static double GetPolygonsGrossArea(IEnumerable<Point[]> polygons)
        {
            // Signed areas are summed without taking absolute values, so opposite windings cancel.
            // A null input counts as 0.
            return polygons == null ? 0.0d : polygons.Sum(t => t.ComputePolygonSignedArea());
        }
        /// <summary>
        ///     Computes the sum of polygon perimeters for a collection of polygons
        /// </summary>
        /// <param name="polygons">The collection of polygons for which to compute the sum of the perimeter</param>
        /// <returns>The sum of the perimeters of the polygons</returns>
        public static double GetPolygonsPerimeter(IEnumerable<Point[]> polygons)
        {
            if (polygons == null)
            {
                return 0;
            }
            double perimeter = 0;
            foreach (var polygon in polygons)
            {
                int current = 0;
                int next;
                // next wraps around, so the last vertex pairs with index 0 and closes the ring.
                // Four points give edges 0-1, 1-2, 2-3 and 3-0. An empty array adds nothing.
                // A single point adds a distance of 0 to itself.
                while (current < polygon.Length)
                {
                    next = (current + 1) % polygon.Length;
                    perimeter += polygon[current].EuclideanDistanceTo(polygon[next]);
                    current += 1;
                }
            }
            return perimeter;
        }
        /// <summary>
        ///     Filters a collection of polygons to keep only the ones with an absolute gross area greater than the tested value
        /// </summary>
        /// <param name="polygons">The collection of polygons to filter</param>
        /// <param name="minArea">The minimum absolute gross area a polygon should exhibit to be kept in the collection</param>
        /// <returns>
        ///     A filtered collection of polygons, filtering out the polygons having a smaller absolute gross area than the
        ///     specified value
        /// </returns>
        public static IEnumerable<Point[]> GetPolygonsWithMinArea(IEnumerable<Point[]> polygons, double minArea = 0.05)
        {
            if (polygons == null)
            {
                return new List<Point[]>();
            }
            // The comparison is strict, so a polygon whose area equals minArea is dropped. A
            // negative minArea keeps every polygon. The result is lazy and re-evaluated on each
            // enumeration.
            return polygons.Where(p => Math.Abs(GetPolygonsGrossArea(new List<Point[]> { p })) > minArea);
        }
    }
}
