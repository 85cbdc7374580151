// Stands in for the presentation library's federation helpers: a referenced model's view model that adds the
// model file to a federation (through the Xbim stand-in's IfcStore.AddModelReference) with its geometry built, and
// the dialog that lists the federation's referenced models.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xbim.Ifc;
using Xbim.ModelGeometry.Scene;

namespace Xbim.Presentation.FederatedModel
{
    public class XbimReferencedModelViewModel
    {
        public string Name { get; set; }
        public string OrganisationName { get; set; }
        public string OrganisationRole { get; set; }

        /// <summary>
        /// False when the file named by Name does not exist; a file that cannot be read throws.
        /// </summary>
        public bool TryBuildAndAddTo(IfcStore federation)
        {
            if (string.IsNullOrWhiteSpace(Name) || !File.Exists(Name))
                return false;
            var reference = federation.AddModelReference(Name, OrganisationName, OrganisationRole);
            if (reference.Model.GeometryStore.IsEmpty)
                new Xbim3DModelContext(reference.Model).CreateContext();
            return true;
        }
    }

    /// <summary>
    /// Lists the referenced models of the federation given as DataContext.
    /// </summary>
    public class FederatedModelDialog : Window
    {
        public FederatedModelDialog()
        {
            Title = "Modelos federados";
            Width = 500;
            Height = 300;
            var columns = new GridView();
            foreach (var member in new[] { "Name", "Identifier" })
                columns.Columns.Add(new GridViewColumn { Header = member, DisplayMemberBinding = new Binding(member) });
            var list = new ListView { View = columns };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ReferencedModels"));
            Content = list;
        }
    }
}
