namespace Zalvavio.GraphicsCore
{
    /// <summary>
    /// Defines axis coordinate values.
    /// </summary>
    public enum Axis
    {
        /// <summary>
        /// Selects which coordinate ExtrudePlane shifts; the other two coordinates are left
        /// unchanged.
        /// </summary>
        X,
        Y,
        Z
    }
}
