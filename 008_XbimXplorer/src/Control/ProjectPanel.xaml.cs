using System.Windows.Controls;
using System.Windows.Data;
using Zalvavio.Wpf;

namespace XbimXplorer.Control
{
    /// <summary>
    /// Interaction logic for ProjectPanel.xaml: the project panel model's rows grouped by
    /// property set; an edited row shows the text its HandleValueChange returns.
    /// </summary>
    public partial class ProjectPanel : UserControl
    {
        private readonly RangeObservableCollection<PropertyItem> _properties = new RangeObservableCollection<PropertyItem>();

        public ProjectPanel()
        {
            InitializeComponent();
            var view = CollectionViewSource.GetDefaultView(_properties);
            view.GroupDescriptions.Add(new PropertyGroupDescription("PropertySetName"));
            propertiesList.ItemsSource = view;
        }

        public void BindModel(ProjectPanelModel model)
        {
            _properties.Clear();
            model?.SetProperties(_properties);
        }

        private void Value_TextEdited(object sender, string text)
        {
            var editor = (EditableTextBlock.EditableTextBlock)sender;
            var item = (PropertyItem)editor.DataContext;
            if (item.HandleValueChange == null) return;
            item.Value = item.HandleValueChange(text);
            editor.Text = item.Value;
        }
    }
}
