namespace Zalvavio.ComputationalGeometry
{
    /// <summary>
    /// Boolean operations for computing the intersections of polygons
    /// </summary>
    public enum BooleanOperation
    {
        Intersection,
        Union,
        Difference,
        /// <summary>
        /// Keeps areas covered by exactly one operand.
        /// </summary>
        Xor
    }

    /// <summary>
    /// Specify the fill style the polygon shall use
    /// </summary>
    public enum PolyFill
    {
        EvenOdd,
        NonZero,
        /// <summary>
        /// Inside only where the winding number is greater than zero; Negative requires it below
        /// zero.
        /// </summary>
        Positive,
        Negative
    }
}
