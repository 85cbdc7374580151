namespace XbimXplorer.Controls
{
    /// <summary>
    /// Which tree model an IfcTree builds in LoadModel.
    /// </summary>
    public enum IfcTreeType
    {
        Structural,
        GroupTyped,
        Group,
        Storey,
        Parkings
    }
}
