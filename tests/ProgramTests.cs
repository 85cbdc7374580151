/*
 * Drives IfcTree in its structural, group and parking modes, and the log viewer's EventAppender.
 * The assertions check the rows the WinForms tree shows and the events it raises. Tree builds a
 * tree on this instance's own copy of sample.ifc and records each select, show or hide event in
 * events as its kind plus the products' entity labels, then loads the tree. The helpers find the
 * inner TreeViewAdv by the control name _tree and walk the TreeView inside it. xUnit makes a new
 * instance for each test, so a test that edits model changes only its own copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using XbimXplorer.Controls;
using XbimXplorer.LogViewer;
using Xunit;
using static Xbim.Presentation.DrawingControlGlobalCaches;

namespace Zalvavio.Tests
{
    /// <summary>
    /// The program's WinForms trees (IfcTree and its tree models) on tests/Data/sample.ifc, read through the rows
    /// they show, and its log viewer. The storey tree does not run here: its StoreyDataItem holds WPF Point3D.
    /// </summary>
    public class ProgramTests
    {
        readonly IfcStore model = IfcStore.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.ifc"));
        readonly List<string> events = new List<string>();

        IfcTree Tree(IfcTreeType type, object custom = null)
        {
            // Model is set before LoadModel, which builds the rows from it; custom carries extra
            // data, such as ParkingData for the parking tree.
            var tree = new IfcTree(type) { Model = model };
            tree.OnSelectIfcProduct += (s, e) => Report("select", e);
            tree.OnShowIfcProduct += (s, e) => Report("show", e);
            tree.OnHideIfcProduct += (s, e) => Report("hide", e);
            tree.LoadModel(custom);
            return tree;
        }

        /// <summary>
        /// A selection of one product records "select 32", and several products are joined by
        /// commas.
        /// </summary>
        void Report(string kind, IfcTreeEventArgs e) => events.Add(kind + " " + string.Join(",", e.Products.Select(p => p.EntityLabel)));

        /// <summary>
        /// The search looks through all child controls, and [0] throws if no control is named
        /// _tree.
        /// </summary>
        static TreeViewAdv Adv(IfcTree tree) => (TreeViewAdv)tree.Controls.Find("_tree", true)[0];

        /// <summary>
        /// Flattens the rows depth-first, each row before its children. A row with empty text is
        /// dropped together with everything under it.
        /// </summary>
        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Where(n => n.Text != "").SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        // The rows shown, one a line, indented by depth.
        static string Rows(IfcTree tree) => string.Join("\n", Nodes(Adv(tree).Controls.OfType<TreeView>().Single().Nodes).Select(n => new string(' ', n.Level) + n.Text));

        /// <summary>
        /// Single requires the text to be unique among the rows shown.
        /// </summary>
        static TreeNode Row(IfcTree tree, string text) => Nodes(Adv(tree).Controls.OfType<TreeView>().Single().Nodes).Single(n => n.Text == text);

        /// <summary>
        /// Expects each WinForms row's Tag to hold its TreeNodeAdv, and selecting that node is what
        /// raises the select event.
        /// </summary>
        static void Select(IfcTree tree, string row) => Adv(tree).SelectedNode = (TreeNodeAdv)Row(tree, row).Tag;

        [Fact]
        public void StructuralTreeShowsTheSpatialStructureAndReportsItsProducts()
        {
            var tree = Tree(IfcTreeType.Structural);
            // Each row shows the entity type, two spaces, then its label. The storey "1:Térreo"
            // appears as "Térreo - Pavimento".
            Assert.Equal("IfcProject  Projeto Teste\n IfcSite  Terreno\n  IfcBuilding  Empreendimento\n" +
                "   IfcBuildingStorey  Térreo - Pavimento\n   IfcBuildingStorey  Pavimento Tipo - Pavimento\n   IfcBuildingStorey  Cobertura - Pavimento\n" +
                "  IfcSpace  \n   IfcSpace  Lote Vizinho", Rows(tree));

            // Unchecking and then rechecking the building reports the same four labels, first
            // hidden and then shown.
            Row(tree, "IfcBuilding  Empreendimento").Checked = false;
            Row(tree, "IfcBuilding  Empreendimento").Checked = true;
            Select(tree, "IfcBuildingStorey  Térreo - Pavimento");
            Row(tree, "IfcBuildingStorey  Térreo - Pavimento").Expand();
            // The storey's children appear only after it is expanded.
            Assert.Equal(new[] { "IfcWall  ", "IfcSlab  ", "IfcDoor  ", "IfcSpace  " }, Row(tree, "IfcBuildingStorey  Térreo - Pavimento").Nodes.Cast<TreeNode>().Select(n => n.Text));
            Select(tree, "IfcSlab  ");
            // Selecting the storey reports its one label, and selecting the slab row reports
            // three.
            Assert.Equal(new[] { "hide 30,32,36,40", "show 30,32,36,40", "select 32", "select 150,158,166" }, events);
        }

        [Fact]
        public void GroupTreesSplitResidenceGroupsByTheirObjectType()
        {
            // The untyped group tree lists only groups with no ObjectType, and every group in the
            // sample has one.
            Assert.Equal("", Rows(Tree(IfcTreeType.Group)));
            var typed = Tree(IfcTreeType.GroupTyped);
            // A type row shows its group count; each group row shows the group's name and its
            // storey.
            Assert.Equal("Apto 2Q  2\n Apto 101  Pavimento Tipo\n Apto 103  Pavimento Tipo\nApto 3Q  1\n Apto 102  Pavimento Tipo", Rows(typed));
            Select(typed, "Apto 2Q  2");
            Row(typed, "Apto 3Q  1").Checked = false;
            // Selecting a type row reports the products of all its groups. Unchecking Apto 3Q
            // hides only that group's products.
            Assert.Equal(new[] { "select 75,83,118,99,134", "hide 91,126" }, events);
            // A product of a group whose products were gathered unexpanded is still loaded and selected for the 3D view.
            Select(typed, "Apto 103  Pavimento Tipo");
            typed.SelectIfcObject((IIfcObject)model.Instances[99]);
            Assert.Equal("IfcSpace  Sala 103", Adv(typed).Controls.OfType<TreeView>().Single().SelectedNode?.Text);

            using (var txn = model.BeginTransaction())
            {
                // Clearing this ObjectType moves Apto 102 from the typed tree to the untyped one.
                model.Instances.OfType<IIfcGroup>().Single(g => g.Name == "Apto 102").ObjectType = null;
                // A storey without elevation, and a group nested in Apto 101.
                model.Instances.OfType<IIfcBuildingStorey>().Single(s => s.Name == "2:Pavimento Tipo").Elevation = null;
                // The new group has no name and no members.
                model.Instances.OfType<IIfcRelAssignsToGroup>().Single(r => r.RelatingGroup.Name == "Apto 101").RelatedObjects.Add(model.Instances.New<Xbim.Ifc4.Kernel.IfcGroup>());
                txn.Commit();
            }
            var untyped = Tree(IfcTreeType.Group);
            Row(untyped, "Apto 102  2").Expand();
            // Apto 102 is now the only untyped group.
            Assert.Equal("Apto 102  2\n IfcSpace  Pavimento Tipo", Rows(untyped));
            var retyped = Tree(IfcTreeType.GroupTyped);
            // Apto 3Q disappears with its only group.
            Assert.Equal("Apto 2Q  2\n Apto 101  Pavimento Tipo\n Apto 103  Pavimento Tipo", Rows(retyped));
            Select(retyped, "Apto 2Q  2");
            // The group nested in Apto 101 adds no label, so the type row still reports the same
            // five products.
            Assert.Equal("select 75,83,118,99,134", events.Last());
        }

        [Fact]
        public void ParkingTreeGroupsSpacesByCoverageAndCategory()
        {
            var covered = model.Instances[59];
            var uncovered = (IIfcSpace)model.Instances[67];
            var parking = new ParkingData();
            // Vaga 01 has a coverage rate of 0.95 and lands under "Cobertas". Vaga 02 has 0.05 and
            // lands under "Descobertas". No space is partly covered, so that row shows 0.
            parking.CoverageRates[covered] = 0.95;
            parking.CoverageRates[uncovered] = 0.05;
            // The category is keyed by its Id and shown by its Alias, with Vaga 02 as its one
            // space.
            parking.TotalCategories["MS 11 12 08 05 00 00"] = new ParkingDataItem { Id = "MS 11 12 08 05 00 00", Alias = "PCD", Spaces = { [uncovered] = new System.Windows.Size(2.5, 5) } };
            var tree = Tree(IfcTreeType.Parkings, parking);
            Assert.Equal("Descobertas  1\n IfcSpace  Vaga 02\nCobertas  1\n IfcSpace  Vaga 01\nParcialmente Cobertas  0\n" +
                "Categorias  \n PCD  1\n Enquadramento para veículos de passeio  ", Rows(tree));
            Select(tree, "Cobertas  1");
            Select(tree, "PCD  1");
            // Selecting a coverage row or a category row reports the spaces listed under it.
            Assert.Equal(new[] { "select 59", "select 67" }, events);
        }

        [Fact]
        public void EventAppenderHandsEachLog4netEventToTheLogViewer()
        {
            // A repository with a random name keeps this configuration away from the default
            // log4net repository and from other tests.
            var repository = log4net.LogManager.CreateRepository(Guid.NewGuid().ToString());
            var appender = new EventAppender();
            var entries = new List<EventViewModel>();
            appender.Logged += (s, e) => entries.AddRange(e.LoggingEvents.Select(evt => new EventViewModel(evt)));
            // Attaches the appender to the new repository, so each logged event reaches Logged at
            // once.
            log4net.Config.BasicConfigurator.Configure(repository, appender);
            var log = log4net.LogManager.GetLogger(repository.Name, "Xbim.WinUI");
            log.Info("Load file");
            log.Error("Error opening", new Exception("outer", new Exception("inner")));
            Assert.Equal(new[] { "INFO", "ERROR" }, entries.Select(e => e.Level));
            Assert.Equal(new[] { "Load file", "Error opening" }, entries.Select(e => e.Message));
            // An event without an exception gives an empty ErrorMessage.
            Assert.Equal("", entries[0].ErrorMessage);
            // Nested exceptions are listed from outer to inner, each message ending with a line
            // break.
            Assert.StartsWith("outer" + Environment.NewLine + "inner" + Environment.NewLine, entries[1].ErrorMessage);
        }
    }
}
