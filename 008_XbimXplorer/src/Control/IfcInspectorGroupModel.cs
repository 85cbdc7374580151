using System.Collections.Generic;
using Zalvavio.Wpf;

namespace XbimXplorer.Control
{
    /// <summary>
    /// Inspector model of the group trees; it holds the working model and, until rows are bound
    /// to it, shows none.
    /// </summary>
    public class IfcInspectorGroupModel : IIfcInspectorModel
    {
        public static IfcInspectorGroupModel Instance { get; private set; } = new IfcInspectorGroupModel();

        private Xbim.Ifc.IfcStore _ifcModel;
        private List<PropertyItem> _currentDataSet = new List<PropertyItem>();

        private IfcInspectorGroupModel()
        {
        }

        public IIfcInspectorModel SetModel(Xbim.Ifc.IfcStore model)
        {
            _ifcModel = model;
            _currentDataSet.Clear();
            return Instance;
        }

        public void SetProperties(RangeObservableCollection<PropertyItem> dataSet)
        {
            dataSet.AddRange(_currentDataSet);
        }
    }
}
