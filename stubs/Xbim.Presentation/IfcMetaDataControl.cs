// Stands in for the presentation library's properties panel: it lists the selected entity's attributes and the
// single values of its property sets.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Presentation
{
    public class IfcMetaDataControl : UserControl
    {
        public static readonly DependencyProperty SelectedEntityProperty = DependencyProperty.Register("SelectedEntity", typeof(IPersistEntity),
            typeof(IfcMetaDataControl), new PropertyMetadata(null, (d, e) => ((IfcMetaDataControl)d).ShowEntity((IPersistEntity)e.NewValue)));

        private readonly ListView _rows = new ListView();

        public IfcMetaDataControl()
        {
            var columns = new GridView();
            foreach (var member in new[] { "Group", "Name", "Value" })
                columns.Columns.Add(new GridViewColumn { Header = member, DisplayMemberBinding = new Binding(member) });
            _rows.View = columns;
            Content = _rows;
        }

        public IPersistEntity SelectedEntity
        {
            get { return (IPersistEntity)GetValue(SelectedEntityProperty); }
            set { SetValue(SelectedEntityProperty, value); }
        }

        public class MetaDataRow
        {
            public string Group { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Attributes are the entity's value-typed and text properties and the labels of the entities it names;
        /// property sets come through IsDefinedBy.
        /// </summary>
        private void ShowEntity(IPersistEntity entity)
        {
            var rows = new List<MetaDataRow>();
            if (entity != null)
            {
                rows.Add(new MetaDataRow { Group = "Atributos", Name = "Tipo", Value = entity.ExpressType.Name });
                foreach (var property in entity.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.Name != "Model" && p.Name != "ExpressType"))
                {
                    if (!property.PropertyType.IsValueType && property.PropertyType != typeof(string) && !typeof(IPersistEntity).IsAssignableFrom(property.PropertyType))
                        continue;
                    var value = property.GetValue(entity);
                    rows.Add(new MetaDataRow { Group = "Atributos", Name = property.Name, Value = value is IPersistEntity named ? "#" + named.EntityLabel : value?.ToString() });
                }
                if (entity is IIfcObject ifcObject)
                    foreach (var propertySet in ifcObject.IsDefinedBy.SelectMany(r => r.RelatingPropertyDefinition.PropertySetDefinitions).OfType<IIfcPropertySet>())
                        foreach (var singleValue in propertySet.HasProperties.OfType<IIfcPropertySingleValue>())
                            rows.Add(new MetaDataRow { Group = propertySet.Name.ToString(), Name = singleValue.Name.ToString(), Value = singleValue.NominalValue?.ToString() });
            }
            _rows.ItemsSource = rows;
        }
    }
}
