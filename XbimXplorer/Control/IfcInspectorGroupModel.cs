using Zalvavio.Wpf;

namespace XbimXplorer.Control
{
    /// <summary>
    /// Inspector model of the group trees; nothing binds rows to it, so it shows none.
    /// </summary>
    public class IfcInspectorGroupModel : IIfcInspectorModel
    {
        public static IfcInspectorGroupModel Instance { get; private set; } = new IfcInspectorGroupModel();

        private IfcInspectorGroupModel()
        {
        }

        public IIfcInspectorModel SetModel(Xbim.Ifc.IfcStore model)
        {
            return Instance;
        }

        public void SetProperties(RangeObservableCollection<PropertyItem> dataSet)
        {
        }
    }
}
