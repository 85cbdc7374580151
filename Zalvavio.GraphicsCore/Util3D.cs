using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Zalvavio.GraphicsCore
{
    /// <summary>
    /// Helper class to compute 3D graphics.
    /// </summary>
    public static class Util3D
    {
        #region Public methods

        #region Simple 3D objects

        /// <summary>
        /// Computes the area of a triangle defined by its three vertices.
        /// </summary>
        /// <param name="point1">The first vertex of a triangle.</param>
        /// <param name="point2">The second vertex of a triangle.</param>
        /// <param name="point3">The third vertex of a triangle.</param>
        /// <returns>The area of a triangle.</returns>
        public static double ComputeTriangleArea(System.Windows.Media.Media3D.Point3D point1, System.Windows.Media.Media3D.Point3D point2, System.Windows.Media.Media3D.Point3D point3)
        {
            var edge1X = point2.X - point1.X;
            var edge1Y = point2.Y - point1.Y;
            var edge1Z = point2.Z - point1.Z;
            var edge2X = point3.X - point1.X;
            var edge2Y = point3.Y - point1.Y;
            var edge2Z = point3.Z - point1.Z;
            // Components of the cross product of the two edge vectors from point1; its length is
            // the area of the parallelogram, which is twice the triangle area.
            var crossProduct1 = edge1Y * edge2Z - edge1Z * edge2Y;
            var crossProduct2 = edge1Z * edge2X - edge1X * edge2Z;
            var crossProduct3 = edge1X * edge2Y - edge1Y * edge2X;
            // Unlike the 2D version this has no sign, since a length is always non-negative.
            // Example: (0,0,0), (2,0,0), (0,2,0) gives 4 / 2 = 2.
            return Math.Sqrt(crossProduct1 * crossProduct1 + crossProduct2 * crossProduct2 + crossProduct3 * crossProduct3) / 2.0;
        }

        /// <summary>
        /// Computes the surface normal of a triangle defined by its three vertices.
        /// </summary>
        /// <param name="point1">The first vertex of a triangle.</param>
        /// <param name="point2">The second vertex of a triangle.</param>
        /// <param name="point3">The third vertex of a triangle.</param>
        /// <returns>Computed normal of a triangle.</returns>
        public static System.Windows.Media.Media3D.Vector3D ComputeTriangleSurfaceNormal(System.Windows.Media.Media3D.Point3D point1, System.Windows.Media.Media3D.Point3D point2, System.Windows.Media.Media3D.Point3D point3)
        {
            var vector1 = System.Windows.Media.Media3D.Point3D.Subtract(point2, point1);
            var vector2 = System.Windows.Media.Media3D.Point3D.Subtract(point3, point1);
            var normal = new System.Windows.Media.Media3D.Vector3D();
            // The direction follows the winding order: swapping point2 and point3 flips the
            // normal.
            normal.X = vector1.Y * vector2.Z - vector1.Z * vector2.Y;
            normal.Y = vector1.Z * vector2.X - vector1.X * vector2.Z;
            normal.Z = vector1.X * vector2.Y - vector1.Y * vector2.X;
            // For a degenerate triangle the cross product is zero, and normalizing it yields NaN
            // components instead of throwing.
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// Computes mesh surface area as the sum of its triangle areas.
        /// </summary>
        /// <param name="positions">A list of mesh points.</param>
        /// <param name="triangleIndices">A mesh topology that describes how mesh points form triangles.</param>
        /// <returns>Computed mesh surface area.</returns>
        public static double ComputeMeshSurfaceArea(System.Windows.Media.Media3D.Point3D[] positions, int[] triangleIndices)
        {
            var area = 0.0;

            for (int i = 0; i < triangleIndices.Length; i += 3)
            {
                // Assumes the index array length is a multiple of three; a trailing partial
                // triangle would read past the end and throw.
                area += Util3D.ComputeTriangleArea(positions[triangleIndices[i]],
                    positions[triangleIndices[i + 1]], positions[triangleIndices[i + 2]]);
            }

            return area;
        }

        /// <summary>
        /// <para>Computes tetrahedron volume by using vertex coordinates.</para>
        /// <para>See also https://en.wikipedia.org/wiki/Tetrahedron#Volume.</para>
        /// </summary>
        /// <param name="tetrahedronBasePoint1">The vertex that will be used to compute edges 1 -> 2, 1 -> 3, 1 -> 4.</param>
        /// <param name="tetrahedronBasePoint2">The vertex that will be used to compute edges 2 -> 1, 2 -> 3, 2 -> 4.</param>
        /// <param name="tetrahedronBasePoint3">The vertex that will be used to compute edges 3 -> 1, 3 -> 2, 3 -> 4.</param>
        /// <returns>The computed tetrahedron volume.</returns>
        public static double ComputeTetrahedronVolume(System.Windows.Media.Media3D.Point3D tetrahedronBasePoint1, System.Windows.Media.Media3D.Point3D tetrahedronBasePoint2, System.Windows.Media.Media3D.Point3D tetrahedronBasePoint3)
        {
            // The six terms expand the determinant of the three position vectors, which is the
            // signed volume of the tetrahedron with its fourth vertex at the origin. Swapping any
            // two points flips the sign.
            var baseTerm1 = tetrahedronBasePoint3.X * tetrahedronBasePoint2.Y * tetrahedronBasePoint1.Z;
            var baseTerm2 = tetrahedronBasePoint2.X * tetrahedronBasePoint3.Y * tetrahedronBasePoint1.Z;

            var baseTerm3 = tetrahedronBasePoint3.X * tetrahedronBasePoint1.Y * tetrahedronBasePoint2.Z;
            var baseTerm4 = tetrahedronBasePoint1.X * tetrahedronBasePoint3.Y * tetrahedronBasePoint2.Z;

            var baseTerm5 = tetrahedronBasePoint2.X * tetrahedronBasePoint1.Y * tetrahedronBasePoint3.Z;
            var baseTerm6 = tetrahedronBasePoint1.X * tetrahedronBasePoint2.Y * tetrahedronBasePoint3.Z;

            // Example: (1,0,0), (0,1,0), (0,0,1) leaves only baseTerm6 = 1, giving 1/6.
            return (-baseTerm1 + baseTerm2 + baseTerm3 - baseTerm4 - baseTerm5 + baseTerm6) / 6.0;
        }

        /// <summary>
        /// <para>Computes tetrahedron volume by using the edge vectors from one base vertex toward the other three vertices.</para>
        /// <para>See also https://en.wikipedia.org/wiki/Tetrahedron#Analytic_geometry_().</para>
        /// </summary>
        /// <param name="tetrahedronBaseVector1">An edge vector from a tetrahedron's vertex to the other.</param>
        /// <param name="tetrahedronBaseVector2">An edge vector from a tetrahedron's vertex to the other.</param>
        /// <param name="tetrahedronBaseVector3">An edge vector from a tetrahedron's vertex to the other.</param>
        /// <returns>Computed tetrahedron's volume.</returns>
        public static double ComputeTetrahedronVolume(System.Windows.Media.Media3D.Vector3D tetrahedronBaseVector1, System.Windows.Media.Media3D.Vector3D tetrahedronBaseVector2, System.Windows.Media.Media3D.Vector3D tetrahedronBaseVector3)
        {
            // The scalar triple product is signed, so reversing the handedness of the vectors
            // negates the result. Example: the three unit axis vectors give 1/6.
            return System.Windows.Media.Media3D.Vector3D.DotProduct(tetrahedronBaseVector1, System.Windows.Media.Media3D.Vector3D.CrossProduct(tetrahedronBaseVector2, tetrahedronBaseVector3)) / 6.0;
        }

        /// <summary>
        /// Computes mesh volume by using a sequential algorithm.
        /// See Efficient feature extraction for 2D/3D Objects in Mesh Representation (Paragraph 5.5).
        /// </summary>
        /// <param name="positions">A list of mesh points.</param>
        /// <param name="triangleIndices">A mesh topology that describes how mesh points form triangles.</param>
        /// <param name="startTriangleIndice">A start index for mesh vertice (vertices).</param>
        /// <param name="endTriangleIndice">A end index for mesh vertice (vertices).</param>
        /// <returns>Computed mesh volume.</returns>
        public static double ComputeMeshVolume(System.Windows.Media.Media3D.Point3D[] positions, int[] triangleIndices, int startTriangleIndice, int endTriangleIndice)
        {
            var volume = 0.0;

            // Assumes (endTriangleIndice - startTriangleIndice) is a multiple of three; otherwise
            // i + 1 or i + 2 can reach past the range.
            for (int i = startTriangleIndice; i < endTriangleIndice; i += 3)
            {
                // Tetraheda A is a tetrahedron that contains a vertex P placed at the origin and 3 triangle vertices composing one of the following two triangles:
                // 1) a vertex v0, a vertex v2 and a vertex v1 -> if such triangle is counterclockwise placed -> if the volume of the tetrahedra A computed using v0, v2 and v1 edges is negative
                // 2) a vertex v0, a vertex v1 and a vertex v2 -> if such triangle is clockwise placed -> if the volume of the tetrahedra A computed using v0, v1 and v2 edges is negative
                // In both cases the total sum of the tetrahedron volumes is positive.
                volume += Util3D.ComputeTetrahedronVolume(positions[triangleIndices[i]] - positions[triangleIndices[startTriangleIndice]],
                    positions[triangleIndices[i + 1]] - positions[triangleIndices[startTriangleIndice]],
                    positions[triangleIndices[i + 2]] - positions[triangleIndices[startTriangleIndice]]);
            }

            // The result is signed. It equals the enclosed volume only for a closed mesh with
            // consistent winding; the sign depends on the winding direction.
            return volume;
        }

        /// <summary>
        /// Eliminates backface triangles by testing surface normals of triangles against a viewpoint.
        /// </summary>
        /// <param name="viewpoint">A reference viewpoint.</param>
        /// <param name="meshTriangles">An enumeration of meth triangles.</param>
        /// <returns>Enumeration of triangles visible from the given viewpoint.</returns>
        public static IEnumerable<System.Windows.Media.Media3D.Point3D[]> PerformBackfaceCulling(System.Windows.Media.Media3D.Point3D viewpoint, IEnumerable<System.Windows.Media.Media3D.Point3D[]> meshTriangles)
        {
            // The filter is lazy, so IsBackface runs at enumeration time and again on every
            // re-enumeration.
            return meshTriangles.Where(triangle => !IsBackface(viewpoint, triangle));
        }

        /// <summary>
        /// Checks whether a triangle is a backface from a given viewpoint.
        /// </summary>
        /// <param name="viewpoint">A reference viewpoint.</param>
        /// <param name="triangle">A triangle to verify.</param>
        public static bool IsBackface(System.Windows.Media.Media3D.Point3D viewpoint, System.Windows.Media.Media3D.Point3D[] triangle)
        {
            // Faces whose normal points away from the viewer, or lies edge-on to the view ray (dot
            // product 0), count as backfaces. A degenerate triangle has a NaN normal, the
            // comparison is false, and it is kept.
            return System.Windows.Media.Media3D.Vector3D.DotProduct(Util3D.ComputeTriangleSurfaceNormal(triangle[0], triangle[1], triangle[2]), System.Windows.Media.Media3D.Point3D.Subtract(triangle[0], viewpoint)) >= 0.0;
        }

        /// <summary>
        /// Builds an off string for a mesh.
        /// </summary>
        /// <param name="positions">A list of mesh points.</param>
        /// <param name="triangleIndices">A mesh topology that describes how mesh points form triangles.</param>
        /// <param name="xOffset">X property offset added to mesh point's X when stored mesh points to the off string</param>
        /// <param name="yOffset">Y property offset added to mesh point's Y when stored mesh points to the off string</param>
        /// <param name="zOffset">Z property offset added to mesh point's Z when stored mesh points to the off string</param>
        /// <returns>An off (string) containing a mesh.</returns>
        public static string ToOff(System.Windows.Media.Media3D.Point3D[] positions, int[] triangleIndices, double xOffset = 0.0, double yOffset = 0.0, double zOffset = 0.0)
        {
            var offList = new System.Text.StringBuilder();
            var offMeshTopologyList = new System.Text.StringBuilder();
            // Vertices are deduplicated so that shared positions are written once; the face
            // indices below are remapped into this list.
            var distinctPositions = positions.Distinct().ToList();
            for (int i = 0; i < distinctPositions.Count(); i++)
            {
                // InvariantCulture keeps '.' as the decimal separator whatever the machine locale,
                // which OFF readers and FromOff require.
                var x = (distinctPositions[i].X + xOffset).ToString(System.Globalization.CultureInfo.InvariantCulture);
                var y = (distinctPositions[i].Y + yOffset).ToString(System.Globalization.CultureInfo.InvariantCulture);
                var z = (distinctPositions[i].Z + zOffset).ToString(System.Globalization.CultureInfo.InvariantCulture);
                offList.AppendLine(x + " " + y + " " + z);
            }

            var offTrianglesCount = 0;
            // The bound Length - 2 skips a trailing partial triangle instead of reading out of
            // range.
            for (int i = 0; i < triangleIndices.Length - 2; i += 3)
            {
                // Zero-area triangles are dropped, so the face count in the header can be smaller
                // than triangleIndices.Length / 3.
                if (ComputeTriangleArea(positions[triangleIndices[i]], positions[triangleIndices[i + 1]], positions[triangleIndices[i + 2]]) != 0.0)
                {
                    // IndexOf is a linear search, so writing the faces costs O(triangles x
                    // distinct vertices).
                    var index1 = distinctPositions.IndexOf(positions[triangleIndices[i]]);
                    var index2 = distinctPositions.IndexOf(positions[triangleIndices[i + 1]]);
                    var index3 = distinctPositions.IndexOf(positions[triangleIndices[i + 2]]);

                    var stringIndex1 = index1.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    var stringIndex2 = index2.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    var stringIndex3 = index3.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    offMeshTopologyList.AppendLine("3 " + stringIndex1 + " " + stringIndex2 + " " + stringIndex3);
                    offTrianglesCount++;
                }
            }

            var result = new System.Text.StringBuilder();
            result.AppendLine("OFF");
            // Header line: vertex count, face count and an edge count that is always written as 0.
            result.AppendLine(string.Format("{0} {1} 0", distinctPositions.Count, offTrianglesCount));
            result.Append(offList.ToString());
            result.Append(offMeshTopologyList.ToString());

            return result.ToString();
        }

        /// <summary>
        /// Parses an off string and creates an enumeration of mesh's triangles.
        /// </summary>
        /// <param name="off">An off (string) containing a mesh.</param>
        /// <returns>Enumeration of mesh triangles.</returns>
        public static IEnumerable<System.Windows.Media.Media3D.Point3D[]> FromOff(string off)
        {
            // Splits only on CRLF, which matches AppendLine on Windows. LF-only input leaves
            // everything on one line and parsing fails.
            var offLines = off.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            IList<System.Windows.Media.Media3D.Point3D[]> meshTrianglesStore = new List<System.Windows.Media.Media3D.Point3D[]>();
            // Line 0 is assumed to be the "OFF" keyword and is not checked. Single-space
            // separators are required, because with StringSplitOptions.None extra spaces produce
            // empty tokens that fail to parse.
            var offSpecSplits = offLines[1].Split(new string[] { " " }, StringSplitOptions.None);
            int pointIndexesCount = System.Int32.Parse(offSpecSplits[0]);
            int triangleIndexesCount = System.Int32.Parse(offSpecSplits[1]);
            var points = new System.Windows.Media.Media3D.Point3D[pointIndexesCount];
            for (int i = 2; i < pointIndexesCount + 2; i++)
            {
                var offPointsSplit = offLines[i].Split(new string[] { " " }, StringSplitOptions.None);
                points[i - 2] = new System.Windows.Media.Media3D.Point3D(System.Double.Parse(offPointsSplit[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(offPointsSplit[1], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(offPointsSplit[2], System.Globalization.CultureInfo.InvariantCulture));
            }

            for (int i = 2 + pointIndexesCount; i < 2 + pointIndexesCount + triangleIndexesCount; i++)
            {
                var offMeshSplit = offLines[i].Split(new string[] { " " }, StringSplitOptions.None);

                var meshTrianglePointsCount = System.Int32.Parse(offMeshSplit[0]);
                // The face size comes from the file, so faces with more than three vertices are
                // returned as larger arrays and are not triangulated.
                var meshTriangle = new System.Windows.Media.Media3D.Point3D[meshTrianglePointsCount];
                for (int v = 1; v <= meshTrianglePointsCount; v++)
                {
                    meshTriangle[v - 1] = points[System.Int32.Parse(offMeshSplit[v])];
                }

                meshTrianglesStore.Add(meshTriangle);
            }

            return meshTrianglesStore;
        }

        /// <summary>
        /// Extrudes a plane.
        /// </summary>
        /// <param name="positions">A list of mesh points.</param>
        /// <param name="triangleIndices">A mesh topology that describes how mesh points form triangles.</param>
        /// <param name="extrusionAxis">An axis used for extrusion.</param>
        public static Tuple<System.Windows.Media.Media3D.Point3D[], int[]> ExtrudePlane(System.Windows.Media.Media3D.Point3D[] positions, int[] triangleIndices, Axis extrusionAxis = Axis.Z, double offset = 0.025)
        {
            IList<System.Windows.Media.Media3D.Point3D> distinctPositions = positions.Distinct().ToList();
            IList<int> distinctTriangleIndices = new List<int>();
            // Add triangles only if they have area > 0.0
            for (int triangleIndex = 0; triangleIndex < triangleIndices.Count(); triangleIndex += 3)
            {
                var vertice0Index = distinctPositions.IndexOf(positions[triangleIndices[triangleIndex]]);
                var vertice1Index = distinctPositions.IndexOf(positions[triangleIndices[triangleIndex + 1]]);
                var vertice2Index = distinctPositions.IndexOf(positions[triangleIndices[triangleIndex + 2]]);
                // Degenerate triangles, including those that collapse after deduplication, are
                // discarded before extrusion.
                if (ComputeTriangleArea(distinctPositions[vertice0Index], distinctPositions[vertice1Index], distinctPositions[vertice2Index]) != 0.0)
                {
                    distinctTriangleIndices.Add(vertice0Index);
                    distinctTriangleIndices.Add(vertice1Index);
                    distinctTriangleIndices.Add(vertice2Index);
                }
            }

            // The first half of the output holds the original layer; the shifted copies appended
            // below sit at index + distinctPositions.Count.
            var deformedPositions = new List<System.Windows.Media.Media3D.Point3D>(distinctPositions);

            var deformedTriangleIndices = new List<int>(distinctTriangleIndices);

            foreach (var distinctPosition in distinctPositions)
            {
                // Example: with Axis.Z and offset 0.025, (1,2,0) gets the partner (1,2,0.025).
                deformedPositions.Add(new System.Windows.Media.Media3D.Point3D(distinctPosition.X + (extrusionAxis == Axis.X ? offset : 0.0f), distinctPosition.Y + (extrusionAxis == Axis.Y ? offset : 0.0f), distinctPosition.Z + (extrusionAxis == Axis.Z ? offset : 0.0f)));
            }

            // Gather vertices from triangles, generating edges at the same time.
            var edges = new List<Tuple<int, int>>();
            for (int i = 0; i < distinctTriangleIndices.Count(); i += 3)
            {
                var v1 = distinctTriangleIndices[i];
                var v2 = distinctTriangleIndices[i + 1];
                var v3 = distinctTriangleIndices[i + 2];
                edges.Add(new Tuple<int, int>(v1, v2));
                edges.Add(new Tuple<int, int>(v2, v3));
                edges.Add(new Tuple<int, int>(v3, v1));

                // The copied face is written with reversed winding so that its normal faces away
                // from the original layer.
                deformedTriangleIndices.Add(distinctPositions.Count() + v3);
                deformedTriangleIndices.Add(distinctPositions.Count() + v2);
                deformedTriangleIndices.Add(distinctPositions.Count() + v1);
            }

            // Gather the points that lie on edges.
            var boundaryVertices = new List<int>();
            foreach (var position in distinctPositions)
            {
                // Exact floating-point equality rarely holds for non-trivial coordinates. The list
                // is filled but not read afterwards.
                if (edges.Any(e => distinctPositions[e.Item1].EuclideanDistanceTo(position) + distinctPositions[e.Item2].EuclideanDistanceTo(position) == distinctPositions[e.Item1].EuclideanDistanceTo(distinctPositions[e.Item2]) && distinctPositions[e.Item1] != position && distinctPositions[e.Item2] != position))
                {
                    boundaryVertices.Add(distinctPositions.IndexOf(position));
                }
            }

            // Reorder edges to figure out the sense of shared edges.
            var reorderedEdges = new List<Tuple<int, int>>();
            var nonInverseEdges = new List<Tuple<int, int>>();
            foreach (var edge in edges)
            {
                // Any edge that appears more than once, in either direction, is shared between
                // triangles and so is interior.
                var sameButInverseEdges = reorderedEdges.Where(e => (e.Item1 == edge.Item2 && e.Item2 == edge.Item1) || (e.Item1 == edge.Item1 && e.Item2 == edge.Item2));
                if (sameButInverseEdges.Any())
                {
                    foreach (var sameButInverseEdge in sameButInverseEdges)
                    {
                        nonInverseEdges.Add(sameButInverseEdge);
                    }

                    nonInverseEdges.Add(edge);
                }

                reorderedEdges.Add(edge);
            }

            // After Except removes the shared edges, only boundary edges remain, and each one gets
            // a side wall.
            reorderedEdges = reorderedEdges.Except(nonInverseEdges).ToList();

            foreach (var edge in reorderedEdges)
            {
                // Each boundary edge produces a side quad as two triangles: (Item1, Item2, Item2 + n)
                // and (Item1, Item2 + n, Item1 + n).
                deformedTriangleIndices.Add(edge.Item1);
                deformedTriangleIndices.Add(edge.Item2);
                deformedTriangleIndices.Add(edge.Item2 + distinctPositions.Count());
                deformedTriangleIndices.Add(edge.Item1);
                deformedTriangleIndices.Add(edge.Item2 + distinctPositions.Count());
                deformedTriangleIndices.Add(edge.Item1 + distinctPositions.Count());
            }

            IList<System.Windows.Media.Media3D.Point3D[]> triangles = new List<System.Windows.Media.Media3D.Point3D[]>();
            // The triangles list is built but is not part of the returned value.
            for (int i = 0; i < deformedTriangleIndices.Count(); i += 3)
            {
                triangles.Add(new[] { deformedPositions[deformedTriangleIndices[i]], deformedPositions[deformedTriangleIndices[i + 1]], deformedPositions[deformedTriangleIndices[i + 2]] });
            }

            return new Tuple<System.Windows.Media.Media3D.Point3D[], int[]>(deformedPositions.ToArray(), deformedTriangleIndices.ToArray());
        }

        #endregion

        #endregion
    }
}
