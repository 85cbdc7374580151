using System.Windows.Controls;
using System.Windows.Data;
using Zalvavio.Wpf;

namespace XbimXplorer.Control
{
    /// <summary>
    /// Interaction logic for IfcInspector.xaml: the bound inspector model's rows grouped by
    /// property set; binding null clears it.
    /// </summary>
    public partial class IfcInspector : UserControl
    {
        private readonly RangeObservableCollection<PropertyItem> _properties = new RangeObservableCollection<PropertyItem>();

        public IfcInspector()
        {
            InitializeComponent();
            var view = CollectionViewSource.GetDefaultView(_properties);
            view.GroupDescriptions.Add(new PropertyGroupDescription("PropertySetName"));
            propertiesList.ItemsSource = view;
        }

        public void BindModel(IIfcInspectorModel model)
        {
            _properties.Clear();
            model?.SetProperties(_properties);
        }
    }
}
