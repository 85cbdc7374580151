namespace Zalvavio.SharpDX {
    using System.Runtime.InteropServices;
    using global::SharpDX;

    /// <summary>
    /// Each structure instance holds the data about a single vertex.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HoverableGeometryModel3DVertex {
        /// <summary>
        /// Positional component of the vertex.
        /// </summary>
        public Vector4 Position;

        /// <summary>
        /// Color component of the vertex.
        /// </summary>
        public Color4 Color;

        /// <summary>
        /// Texture coordinates component of the vertex.
        /// </summary>
        public Vector2 TexCoord;

        /// <summary>
        /// Normal vector component of the vertex.
        /// </summary>
        public Vector3 Normal;

        /// <summary>
        /// Tangent vector component of the vertex.
        /// </summary>
        public Vector3 Tangent;

        /// <summary>
        /// BiTangent (Bi-Normal) vector component of the vertex.
        /// </summary>
        public Vector3 BiTangent;

        /// <summary>
        /// The outline color of the fragment (vertex).
        /// </summary>
        public Color4 OutlineColor;

        /// <summary>
        /// Defines how large each vertex descriptor is in bytes.
        /// </summary>
        /// <remarks>
        /// Position = 16
        /// Color = 16
        /// TexCoord = 8
        /// Normal = 12
        /// Tangent = 12
        /// BiTangent = 12
        /// OutlineColor = 16
        /// Total = 92
        /// </remarks>
        public const int SizeInBytes = 4 * 4 + 4 * 4 + 4 * 2 + 4 * 3 + 4 * 3 + 4 * 3 + 4 * 4;
    }
}
