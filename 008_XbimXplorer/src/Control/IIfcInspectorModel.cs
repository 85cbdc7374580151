using Zalvavio.Wpf;

namespace XbimXplorer.Control
{
    /// <summary>
    /// A source of rows for the IfcInspector.
    /// </summary>
    public interface IIfcInspectorModel
    {
        IIfcInspectorModel SetModel(Xbim.Ifc.IfcStore model);

        void SetProperties(RangeObservableCollection<PropertyItem> dataSet);
    }
}
