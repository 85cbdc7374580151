using Zalvavio.Wpf;

namespace XbimXplorer.Control
{
    /// <summary>
    /// A source of rows for the IfcInspector.
    /// </summary>
    public interface IIfcInspectorModel
    {
        void SetProperties(RangeObservableCollection<PropertyItem> dataSet);
    }
}
