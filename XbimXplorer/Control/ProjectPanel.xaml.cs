using System.Windows;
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
            // The value cells' editors are made from the column's template; their edits bubble up to here.
            AddHandler(EditableTextBlock.EditableTextBlock.TextEditedEvent, new RoutedEventHandler(Value_TextEdited));
        }

        public void BindModel(ProjectPanelModel model)
        {
            _properties.Clear();
            model?.SetProperties(_properties);
        }

        private void Value_TextEdited(object sender, RoutedEventArgs e)
        {
            var editor = (EditableTextBlock.EditableTextBlock)e.OriginalSource;
            var item = (PropertyItem)editor.DataContext;
            if (item.HandleValueChange == null) return;
            item.Value = item.HandleValueChange(editor.Text);
            editor.Text = item.Value;
        }
    }
}
