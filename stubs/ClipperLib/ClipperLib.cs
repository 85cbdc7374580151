// Stands in for the classic Clipper v6 library (namespace ClipperLib), which no registry here serves:
// only the members Projection2D calls, each handing the work on to the Clipper2 package.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
    public enum PolyType { ptSubject, ptClip }
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }
    public enum JoinType { jtSquare }
    public enum EndType { etClosedPolygon }

    public struct IntPoint
    {
        public long X;
        public long Y;

        // Fractions are truncated, not rounded.
        public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
    }

    // A node of the union's tree: the root holds no polygon, its children are the outlines, theirs the holes.
    public class PolyNode
    {
        public List<IntPoint> Contour { get; internal set; } = new List<IntPoint>();
        public List<PolyNode> Childs { get; } = new List<PolyNode>();
    }

    public class PolyTree : PolyNode { }

    public class Clipper
    {
        private static readonly Clipper2Lib.ClipType[] ClipTypes = { Clipper2Lib.ClipType.Intersection, Clipper2Lib.ClipType.Union, Clipper2Lib.ClipType.Difference, Clipper2Lib.ClipType.Xor };
        private static readonly FillRule[] FillRules = { FillRule.EvenOdd, FillRule.NonZero, FillRule.Positive, FillRule.Negative };

        private readonly Paths64 _subjects = new Paths64();
        private readonly Paths64 _clips = new Paths64();

        internal static Path64 ToClipper2(List<IntPoint> path) => new Path64(path.Select(p => new Point64(p.X, p.Y)));
        internal static Paths64 ToClipper2(List<List<IntPoint>> paths) => new Paths64(paths.Select(ToClipper2));
        internal static List<IntPoint> ToV6(Path64 path) => path.Select(p => new IntPoint { X = p.X, Y = p.Y }).ToList();
        internal static List<List<IntPoint>> ToV6(Paths64 paths) => paths.Select(ToV6).ToList();

        private static PolyNode ToV6(PolyPath64 path, PolyNode node)
        {
            node.Contour = ToV6(path.Polygon ?? new Path64());
            node.Childs.AddRange(path.Cast<PolyPath64>().Select(child => ToV6(child, new PolyNode())));
            return node;
        }

        public void AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            (polyType == PolyType.ptSubject ? _subjects : _clips).AddRange(ToClipper2(paths));
        }

        // Clipper2 takes one fill rule for both groups, so each group is first resolved under its own rule
        // into plain outers and holes, which then read alike under any rule.
        private Clipper64 Prepare(PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var clipper = new Clipper64();
            clipper.AddSubject(Clipper2Lib.Clipper.Union(_subjects, FillRules[(int)subjFillType]));
            clipper.AddClip(Clipper2Lib.Clipper.Union(_clips, FillRules[(int)clipFillType]));
            return clipper;
        }

        public void Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var result = new Paths64();
            Prepare(subjFillType, clipFillType).Execute(ClipTypes[(int)clipType], FillRule.NonZero, result);
            solution.Clear();
            solution.AddRange(ToV6(result));
        }

        // The tree is copied whole: the root with no polygon of its own, then each outline and its holes.
        public void Execute(ClipType clipType, PolyTree polytree, PolyFillType fillType)
        {
            var result = new PolyTree64();
            Prepare(fillType, fillType).Execute(ClipTypes[(int)clipType], FillRule.NonZero, result);
            ToV6(result, polytree);
        }

        public static bool Orientation(List<IntPoint> poly) => Clipper2Lib.Clipper.IsPositive(ToClipper2(poly));

        public static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polys, PolyFillType fillType) =>
            ToV6(Clipper2Lib.Clipper.Union(ToClipper2(polys), FillRules[(int)fillType]));

        public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance) =>
            polys.Select(poly => Clean(ToClipper2(poly), distance)).ToList();

        // Clipper2 leaves triangles unexamined and collapsed polygons as remnants; v6 empties a polygon
        // that has fewer than 3 vertices left or a vertex within the distance of the line through its neighbours.
        private static List<IntPoint> Clean(Path64 path, double distance)
        {
            var cleaned = Clipper2Lib.Clipper.SimplifyPath(path, distance, true);
            var flat = cleaned.Count == 3 && cleaned.Where((p, i) => Clipper2Lib.Clipper.PerpendicDistFromLineSqrd(p, cleaned[(i + 2) % 3], cleaned[(i + 1) % 3]) < distance * distance).Any();
            return cleaned.Count < 3 || flat ? new List<IntPoint>() : ToV6(cleaned);
        }
    }

    public class ClipperOffset
    {
        private readonly Clipper2Lib.ClipperOffset _offset = new Clipper2Lib.ClipperOffset();

        // jtSquare and etClosedPolygon are the only kinds callers use.
        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType) =>
            _offset.AddPaths(Clipper.ToClipper2(paths), Clipper2Lib.JoinType.Square, Clipper2Lib.EndType.Polygon);

        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var result = new Paths64();
            _offset.Execute(delta, result);
            solution = Clipper.ToV6(result);
        }
    }
}
