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
    public enum JoinType { jtSquare, jtRound, jtMiter }
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }

    public struct IntPoint
    {
        public long X;
        public long Y;

        // Fractions are truncated, not rounded.
        public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
    }

    public class PolyNode
    {
        public List<IntPoint> Contour { get; internal set; } = new List<IntPoint>();
        public List<PolyNode> Childs { get; internal set; } = new List<PolyNode>();

        internal void Fill(PolyPath64 path)
        {
            Contour = Clipper.ToV6(path.Polygon ?? new Path64());
            Childs = Enumerable.Range(0, path.Count).Select(i => { var child = new PolyNode(); child.Fill(path[i]); return child; }).ToList();
        }
    }

    public class PolyTree : PolyNode
    {
    }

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

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            (polyType == PolyType.ptSubject ? _subjects : _clips).AddRange(ToClipper2(paths));
            return true;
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

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var result = new Paths64();
            var done = Prepare(subjFillType, clipFillType).Execute(ClipTypes[(int)clipType], FillRule.NonZero, result);
            solution.Clear();
            solution.AddRange(ToV6(result));
            return done;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            var result = new PolyTree64();
            var done = Prepare(fillType, fillType).Execute(ClipTypes[(int)clipType], FillRule.NonZero, result);
            polytree.Fill(result);
            return done;
        }

        public static bool Orientation(List<IntPoint> poly) => Clipper2Lib.Clipper.IsPositive(ToClipper2(poly));

        public static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polys, PolyFillType fillType = PolyFillType.pftEvenOdd) =>
            ToV6(Clipper2Lib.Clipper.Union(ToClipper2(polys), FillRules[(int)fillType]));

        public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance = 1.415) =>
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
        private static readonly Clipper2Lib.JoinType[] JoinTypes = { Clipper2Lib.JoinType.Square, Clipper2Lib.JoinType.Round, Clipper2Lib.JoinType.Miter };
        private static readonly Clipper2Lib.EndType[] EndTypes = { Clipper2Lib.EndType.Polygon, Clipper2Lib.EndType.Joined, Clipper2Lib.EndType.Butt, Clipper2Lib.EndType.Square, Clipper2Lib.EndType.Round };

        private readonly Clipper2Lib.ClipperOffset _offset = new Clipper2Lib.ClipperOffset();

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType) =>
            _offset.AddPaths(Clipper.ToClipper2(paths), JoinTypes[(int)joinType], EndTypes[(int)endType]);

        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var result = new Paths64();
            _offset.Execute(delta, result);
            solution = Clipper.ToV6(result);
        }
    }
}
