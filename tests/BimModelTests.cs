/*
 * Checks Zalvavio.Bim's model queries, its formatting helpers and BaseLogEx against the sample
 * IFC4 model. The static Model is opened once and only read. A test that needs a changed model
 * calls Edited, which opens its own copy of the same file and applies the change in one committed
 * transaction, so no edit reaches Model or another test. Named finds one product by its Name.
 * Names turns query results into a sorted list of names, so the assertions do not depend on the
 * order in which a query returns products.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using Xbim.IO;
using Xunit;
using Zalvavio.Bim;
using Zalvavio.Core;

// Zalvavio.Bim's ObjectRepository fills one static list per query, as the program's single UI thread expects, so
// the test classes that query models run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalvavio.Tests
{
    /// <summary>Zalvavio.Bim's model queries on tests/Data/sample.ifc, a hand-written IFC4 model.</summary>
    public class BimModelTests
    {
        /// <summary>
        /// Resolved against the test assembly's base directory, so Data/sample.ifc has to be copied
        /// beside the built tests or every test in the class fails when Model is opened.
        /// </summary>
        static readonly string SamplePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.ifc");
        /// <summary>
        /// Opened when the class is first used and shared by every test, so a test that changed it
        /// would change what later tests see; changes go through Edited instead.
        /// </summary>
        static readonly IfcStore Model = IfcStore.Open(SamplePath);

        /// <summary>A fresh copy of the sample, changed by edit in one transaction.</summary>
        static IfcStore Edited(Action<IfcStore> edit)
        {
            var model = IfcStore.Open(SamplePath);
            // xBIM accepts entity changes only inside a transaction, and committing keeps them in
            // the model that is returned.
            using (var txn = model.BeginTransaction())
            {
                edit(model);
                txn.Commit();
            }
            return model;
        }

        /// <summary>
        /// Single throws when no product or more than one product has the name, so a renamed or
        /// duplicated entry in the sample fails at this lookup rather than at the assertion.
        /// </summary>
        static T Named<T>(string name) where T : IIfcRoot => Model.Instances.OfType<T>().Single(p => p.Name == name);

        /// <summary>
        /// Every item must be an IIfcRoot with a Name, or the cast or the Value read throws.
        /// Sorting makes {"Vaga 02", "Vaga 01"} compare equal to the expected {"Vaga 01", "Vaga
        /// 02"}.
        /// </summary>
        static List<string> Names(IEnumerable<object> items) => items.Cast<IIfcRoot>().Select(i => (string)i.Name.Value).OrderBy(n => n).ToList();

        [Fact]
        public void ValidIfcFileNeedsProjectSiteGeolocationAndStoreys()
        {
            Assert.True(XbimExtensions.ValidIFCFile(Model));
            // A new in-memory IFC4 model holds no project, site or storeys, so it is expected to
            // be invalid and, further down, to give an empty address.
            var empty = IfcStore.Create(null, IfcSchemaVersion.Ifc4, XbimStoreType.InMemoryModel);
            Assert.False(XbimExtensions.ValidIFCFile(empty));

            Assert.True(XbimExtensions.HasTrueNorth(Model));
            // Only the first representation context loses its TrueNorth, and that alone is
            // expected to make HasTrueNorth false.
            Assert.False(XbimExtensions.HasTrueNorth(Edited(m => m.Instances.OfType<IIfcGeometricRepresentationContext>().First().TrueNorth = null)));
            Assert.Equal("Brasil - Curitiba", XbimExtensions.GetAddress(Model));
            // The address joins country and town with " - ". Clearing the country leaves the
            // separator in place, giving " - Curitiba" rather than "Curitiba".
            Assert.Equal(" - Curitiba", XbimExtensions.GetAddress(Edited(m => m.Instances.OfType<IIfcPostalAddress>().Single().Country = null)));
            Assert.Equal("", XbimExtensions.GetAddress(empty));
        }

        [Fact]
        public void ClassificationLookupsFindProductsAndTheirReferences()
        {
            // ParkingSpaces maps to classification entries, and only their codes are passed to the
            // lookup.
            var parkingCodes = ABNTClassifications.ParkingSpaces.Values.Select(c => c.Code).ToList();
            var parking = ObjectRepository.GetListElementByClassification(parkingCodes, Model);
            Assert.Equal(new[] { "Vaga 01", "Vaga 02" }, Names(parking));
            // The ground floor's reference loses its optional code.
            var noCode = Edited(m => m.Instances.OfType<IIfcClassificationReference>().First().Identification = null);
            Assert.Equal(new[] { "Vaga 01", "Vaga 02" }, Names(ObjectRepository.GetListElementByClassification(parkingCodes, noCode)));
            // With a null filter, the first two entries are expected to be the code that was
            // cleared, now null, followed by the covering code.
            Assert.Equal(new[] { null, ABNTClassifications.Covering.Code }, XbimExtensions.GetProductsAndClassificationsByClassification(noCode, null).Take(2));
            var frontlets = ObjectRepository.GetListElementByClassification(ABNTClassifications.Frontlets.Select(c => c.Code).ToList(), Model);
            Assert.Equal(new[] { "Calçada", "Porta Principal" }, Names(frontlets));
            // This overload takes a single code; the sample has no motorcycle spaces, so the list
            // is empty.
            Assert.Empty(ObjectRepository.GetListElementByClassification(ABNTClassifications.Motorcycles.Code, Model));

            var references = ObjectRepository.GetClassificationByProduct(Named<IIfcSpace>("Vaga 02"));
            // Single also requires Vaga 02 to carry exactly one classification reference.
            Assert.Equal(ABNTClassifications.PCD.Code, (string)references.Single().Identification.Value);
        }

        [Fact]
        public void StoreysComeFromClassificationsAggregationAndContainment()
        {
            Assert.Equal("1:Térreo", (string)Model.GetGroundFloor().Name.Value);
            // The top floor's stored name has a numeric prefix ("3:Cobertura"), which
            // FormatUILabelText removes.
            Assert.Equal("Cobertura", ((string)XbimExtensions.GetTopFloor(Model).Name.Value).FormatUILabelText());
            // One storey is found for a space and one for a wall, covering both kinds of product.
            Assert.Equal("1:Térreo", (string)XbimExtensions.GetStoreyByProduct(Named<IIfcSpace>("Hall")).Name.Value);
            Assert.Equal("2:Pavimento Tipo", (string)XbimExtensions.GetStoreyByProduct(Named<IIfcProduct>("Parede 102")).Name.Value);
            Assert.Empty(XbimExtensions.GetUnderGroundFloor(Model));
            // Cobertura loses its elevation and Pavimento Tipo is moved to -3.0. Only Pavimento
            // Tipo is expected back, so a storey with no elevation does not count as underground.
            var below = Edited(m =>
            {
                m.Instances.OfType<IIfcBuildingStorey>().Single(s => s.Name == "3:Cobertura").Elevation = null;
                m.Instances.OfType<IIfcBuildingStorey>().Single(s => s.Name == "2:Pavimento Tipo").Elevation = -3.0;
            });
            Assert.Equal(new[] { "2:Pavimento Tipo" }, Names(XbimExtensions.GetUnderGroundFloor(below)));
        }

        [Fact]
        public void ResidenceGroupsAreCountedByTypeAndListTheirProducts()
        {
            // The sample has three residence groups, two typed "Apto 2Q" and one "Apto 3Q". The
            // out groups list holds them for the product queries below.
            var types = Model.GetCountResidenceTypes(out int count, out List<IIfcGroup> groups);
            Assert.Equal(3, count);
            Assert.Equal(new[] { "Apto 2Q:2", "Apto 3Q:1" }, types.Select(t => t.typeGroup + ":" + t.countTypes));

            Assert.Equal(new[] { "Parede 102", "Sala 102" }, Names(ObjectRepository.GetListProductsByGroup(groups.Single(g => g.Name == "Apto 102"))));
            // The seven products are counted over all three groups together.
            Assert.Equal(7, ObjectRepository.GetListProductsByGroups(groups).Count);

            var tipo = XbimExtensions.GetStoreyResidence(Model, Named<IIfcBuildingStorey>("2:Pavimento Tipo"));
            Assert.Equal(new[] { "Apto 2Q:2", "Apto 3Q:1" }, tipo.listGroup.Select(t => t.typeGroup + ":" + t.countTypes));
            // No residence group sits on the ground floor, so its list is empty.
            Assert.Empty(XbimExtensions.GetStoreyResidence(Model, Model.GetGroundFloor()).listGroup);

            // A type named inside another's name stays a type of its own; a group with no members adds no wall.
            var apto = Edited(m =>
            {
                // "Apto" is contained in "Apto 2Q". The expected counts show it still forms its
                // own type and takes Apto 103 away from Apto 2Q, which drops from 2 to 1.
                m.Instances.OfType<IIfcGroup>().Single(g => g.Name == "Apto 103").ObjectType = "Apto";
                // This group has no name, type or members, and the expected lists show it is not
                // counted as a type.
                m.Instances.New<IfcGroup>();
            });
            var expected = new[] { "Apto 2Q:1", "Apto 3Q:1", "Apto:1" };
            Assert.Equal(expected, apto.GetCountResidenceTypes(out count, out groups).Select(t => t.typeGroup + ":" + t.countTypes));
            var aptoTipo = apto.Instances.OfType<IIfcBuildingStorey>().Single(s => s.Name == "2:Pavimento Tipo");
            Assert.Equal(expected, XbimExtensions.GetStoreyResidence(apto, aptoTipo).listGroup.Select(t => t.typeGroup + ":" + t.countTypes));
            // Passing every group, the empty one included, still yields exactly the three walls.
            Assert.Equal(new[] { "Parede 101", "Parede 102", "Parede 103" }, Names(ObjectRepository.GetListWallByGroups(apto.Instances.OfType<IIfcGroup>().ToList())));
        }

        [Fact]
        public void AnUntaggedElementIsGroupedAlone()
        {
            // Parede 101 gets a tag and Parede 102 stays untagged. The untagged wall must come
            // back alone, as the very same instance, rather than grouped with other untagged
            // elements.
            var tagged = Edited(m => m.Instances.OfType<IIfcElement>().Single(e => e.Name == "Parede 101").Tag = new Xbim.Ifc4.MeasureResource.IfcIdentifier("P"));
            var wall = tagged.Instances.OfType<IIfcElement>().Single(e => e.Name == "Parede 102");
            Assert.Same(wall, ObjectRepository.GroupElementByTag(tagged, wall).Single());
        }

        [Fact]
        public void SpaceBoundariesGiveTheirCurveBoundedPlanesInPlace()
        {
            // Gives Hall one space boundary: a curve-bounded plane placed at (10, 20, 0) with a
            // three-point outline in the plane's own coordinates.
            var bounded = Edited(m =>
            {
                Func<double, double, IfcCartesianPoint> point = (x, y) =>
                {
                    var p = m.Instances.New<IfcCartesianPoint>();
                    // Each point gets three coordinates so it is a 3D point.
                    p.Coordinates.Add(x); p.Coordinates.Add(y); p.Coordinates.Add(0);
                    return p;
                };
                var plane = m.Instances.New<IfcPlane>();
                // No axes are set on the placement, so the plane only moves the outline by its
                // location.
                plane.Position = m.Instances.New<IfcAxis2Placement3D>();
                plane.Position.Location = point(10, 20);
                var outline = m.Instances.New<IfcPolyline>();
                outline.Points.Add(point(0, 0)); outline.Points.Add(point(2, 0)); outline.Points.Add(point(2, 3));
                var surface = m.Instances.New<IfcCurveBoundedPlane>();
                surface.BasisSurface = plane;
                surface.OuterBoundary = outline;
                var geometry = m.Instances.New<IfcConnectionSurfaceGeometry>();
                geometry.SurfaceOnRelatingElement = surface;
                var boundary = m.Instances.New<IfcRelSpaceBoundary>();
                boundary.RelatingSpace = m.Instances.OfType<IIfcSpace>().Single(s => s.Name == "Hall");
                boundary.ConnectionGeometry = geometry;
            });
            // Single also requires Hall to have no other boundary geometry. Each outline point is
            // shifted by the plane location: (2, 3, 0) becomes (12, 23, 0).
            var points = bounded.Instances.OfType<IIfcSpace>().Single(s => s.Name == "Hall").GetBoundariesGeometries().Single();
            Assert.Equal(new[] { "10,20,0", "12,20,0", "12,23,0" }, points.Select(p => p.ToString()));
        }

        [Fact]
        public void FormatsNumbersAndLabels()
        {
            // The thousands separator is "." and the decimal separator ",", with two decimals:
            // 1234.5 becomes "1.234,50" plus the m² unit.
            Assert.Equal("1.234,50 m²", 1234.5.FormatDoubleWithUnits(FormatDoubleType.MetterSquares));
            Assert.Equal("0,75", 0.75.FormatDoubleWithUnits(FormatDoubleType.Index));
            // With true, the first part is dropped and the third is put in brackets: "a:b:c" gives
            // "b (c)".
            Assert.Equal("b (c)", "a:b:c".FormatUILabelText(true));
            Assert.Equal("Sala", "12:Sala".FormatUILabelText());
            Assert.Equal("", ((string)null).FormatUILabelText());
            // Rounds to two decimals with the half going up, so "0.125" gives 0.13.
            Assert.Equal(0.13, "0.125".ToDouble2());
        }

        [Fact]
        public void BaseLogExWritesWarningsErrorsAndResults()
        {
            // A unique file name per run keeps runs from writing to each other's log.
            var path = Path.Combine(Path.GetTempPath(), "zbim-" + Guid.NewGuid().ToString("N") + ".log");
            BaseLogEx.Intialize(true, path);
            BaseLogEx.AddWarning("aviso {0}", 7);
            // The braces in the message are expected to be written literally, so the exception
            // text is not used as a format string.
            BaseLogEx.AddError(new InvalidOperationException("falha {x}"));
            BaseLogEx.AddResult("chamador", new Result(ErrorCode.InvalidResult));
            // Nothing closes the log here, so the file is opened sharing write access with it.
            using (var reader = new StreamReader(new FileStream(BaseLogEx.FileFullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var text = reader.ReadToEnd();
                Assert.Contains("[#WARNING] - aviso 7", text);
                Assert.Contains("InvalidOperationException: falha {x}", text);
                Assert.Contains("[RESULT] chamador - ", text);
            }
        }
    }
}
