/*
 * Exercises Projection2D's polygon operations on axis-aligned squares: union, boolean operations
 * with fill rules, simplification, projection measures and area filtering. Each test checks the
 * number of result polygons and their total area. Square builds counter-clockwise rings, which
 * ComputePolygonSignedArea reports as positive. Reversing a ring makes it clockwise, and several
 * operations then treat it differently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ClipperLib;
using Xunit;
using Zalvavio.ComputationalGeometry;
using Zalvavio.GraphicsCore;

namespace Zalvavio.Tests
{
    public class ProjectionTests
    {
        // Counter-clockwise square with corner (x, y) and side s; reversed it is clockwise.
        private static Point[] Square(double x, double y, double s) =>
            new[] { new Point(x, y), new Point(x + s, y), new Point(x + s, y + s), new Point(x, y + s) };

        /// <summary>
        /// Takes absolute values, so clockwise rings add positively instead of cancelling
        /// counter-clockwise ones.
        /// </summary>
        private static double Area(IEnumerable<Point[]> polygons) => polygons.Sum(p => Math.Abs(p.ComputePolygonSignedArea()));

        [Fact]
        public void UnionMergesOverlappingSquaresKeepsDisjointOnesAndDropsClockwiseOnes()
        {
            // The 2×2 squares overlap in a 1×1 cell, so their union is 4 + 4 − 1 = 7. The
            // clockwise square at (5, 5) is dropped, which leaves a single polygon.
            var merged = Projection2D.GetPositivePolygonsUnion(new[] { Square(0, 0, 2), Square(1, 1, 2), Square(5, 5, 1).Reverse().ToArray() }).ToList();
            Assert.Single(merged);
            Assert.Equal(7, Area(merged), 6);

            var apart = Projection2D.GetPositivePolygonsUnion(new[] { Square(0, 0, 1), Square(3, 0, 1) }).ToList();
            Assert.Equal(2, apart.Count);
            // Disjoint inputs stay separate and keep counter-clockwise orientation.
            Assert.All(apart, p => Assert.True(p.ComputePolygonSignedArea() > 0));

            // A gap of 0.2 closes when grown by 0.5 and shrunk back; 1.23456 keeps four decimals.
            var bridged = Projection2D.GetPositivePolygonsUnion(new[] { Square(0, 0, 1), Square(1.2, 0, 1) }, inflateOffset: 0.5, deflateOffset: 0.5).ToList();
            Assert.Single(bridged);
            // After closing the gap, the outline spans x from 0 to 2.2 at height 1, so its area is
            // 2.2.
            Assert.Equal(2.2, Area(bridged), 2);
            // The expected X of 1.2345 shows the coordinate is truncated, not rounded, since
            // rounding would give 1.2346.
            Assert.Contains(Projection2D.GetPositivePolygonsUnion(new[] { Square(0, 0, 1.23456) }).Single(), p => p.X == 1.2345);

            // GetPolygonsUnion's own default is even-odd: the overlap counts twice and drops out.
            var ints = new[] { Square(0, 0, 2), Square(1, 1, 2) }.Select(p => p.Select(v => new IntPoint(v.X * 10000, v.Y * 10000)).ToList()).ToList();
            // The factor of 10000 matches the four-decimal precision, and areas come back in
            // unscaled units. Even-odd fill gives 8 − 2·1 = 6.
            Assert.Equal(6, Area(Projection2D.GetPolygonsUnion(ints)), 6);
            Assert.Equal(7, Area(Projection2D.GetPolygonsUnion(ints, PolyFillType.pftNonZero)), 6);
        }

        /// <summary>
        /// A counter-clockwise subject under negative fill encloses nothing. The union is then only
        /// the clip square, with area 4, and not 7.
        /// </summary>
        [Theory]
        [InlineData(BooleanOperation.Union, PolyFill.Negative, 1, 4)]
        public void PerformBooleanOperationAppliesTheOperationAndFill(BooleanOperation operation, PolyFill subjectFill, int count, double area)
        {
            var result = Projection2D.PerformBooleanOperation(new[] { Square(0, 0, 2) }, new[] { Square(1, 1, 2) }, operation, subjectPolyfill: subjectFill).ToList();
            Assert.Equal(count, result.Count);
            Assert.Equal(area, Area(result), 6);
        }

        [Fact]
        public void SimplifyPolygonResolvesOverlapsEvenOddAndCleansNearCollinearVertices()
        {
            // Even-odd fill leaves the two L-shapes of area 3 each, which touch only at corners.
            // The clockwise square is dropped, so the result is 2 polygons, not 3, and area 6, not
            // 7.
            var simple = Projection2D.SimplifyPolygon(new[] { Square(0, 0, 2), Square(1, 1, 2), Square(5, 5, 1).Reverse().ToArray() });
            Assert.Equal(2, simple.Count);
            Assert.Equal(6, Area(simple), 6);

            // The vertex at (1, 0.001) lies 0.001 off the bottom edge. It survives by default but
            // is removed with a tolerance of 0.01.
            var notched = new[] { new Point(0, 0), new Point(1, 0.001), new Point(2, 0), new Point(2, 2), new Point(0, 2) };
            Assert.Equal(5, Projection2D.SimplifyPolygon(new[] { notched }).Single().Length);
            Assert.Equal(4, Projection2D.SimplifyPolygon(new[] { notched }, 0.01).Single().Length);
        }

        [Fact]
        public void ProjectionMeasuresOfASquareWithAHole()
        {
            var holed = Projection2D.PerformBooleanOperation(new[] { Square(0, 0, 4) }, new[] { Square(1, 1, 2) }, BooleanOperation.Difference);
            Projection2D.GetProjectionMeasures(holed, out var net, out var gross, out var openings, out var perimeter, out var openingsPerimeter);
            // Net area is 16 − 4. The perimeter of 16 counts only the outer ring, and the 8
            // belongs to the hole.
            Assert.Equal(new[] { 12.0, 16, 4, 16, 8 }, new[] { net, gross, openings, perimeter, openingsPerimeter });
            // A one-point ring has no edge length, so its perimeter is 0.
            Assert.Equal(0, Projection2D.GetPolygonsPerimeter(new[] { new[] { new Point(1, 1) } }));
        }

        [Fact]
        public void PolygonsWithMinAreaKeepsOnlyLargerAbsoluteAreas()
        {
            // The areas are 1, −1, 0.25 and 0.01. Absolute values are compared strictly against
            // 0.25, so the clockwise ring stays and the 0.5 square goes. Input order is kept.
            var kept = Projection2D.GetPolygonsWithMinArea(new[] { Square(0, 0, 1), Square(0, 0, 1).Reverse().ToArray(), Square(0, 0, 0.5), Square(0, 0, 0.1) }, 0.25);
            Assert.Equal(new[] { 1.0, -1 }, kept.Select(p => p.ComputePolygonSignedArea()));
        }
    }
}
