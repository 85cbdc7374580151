using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using Xunit;
using Zalvavio.Bim;
using Zalvavio.Core;

// 001's ObjectRepository fills one static list per query, as the program's single UI thread expects, so
// the test classes that query models run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalvavio.Tests
{
    /// <summary>001's model queries on tests/Data/sample.ifc, a hand-written IFC4 model.</summary>
    public class BimModelTests
    {
        static readonly IfcStore Model = IfcStore.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.ifc"));

        static T Named<T>(string name) where T : IIfcRoot => Model.Instances.OfType<T>().Single(p => p.Name == name);

        static List<string> Names(IEnumerable<object> items) => items.Cast<IIfcRoot>().Select(i => (string)i.Name.Value).OrderBy(n => n).ToList();

        [Fact]
        public void ValidIfcFileNeedsProjectSiteGeolocationAndStoreys()
        {
            Assert.True(XbimExtensions.ValidIFCFile(Model));
            Assert.False(XbimExtensions.ValidIFCFile(IfcStore.Create(null, IfcSchemaVersion.Ifc4, XbimStoreType.InMemoryModel)));
        }

        [Fact]
        public void ClassificationLookupsFindProductsAndTheirReferences()
        {
            var parking = ObjectRepository.GetListElementByClassification(ABNTClassifications.ParkingSpaces.Values.Select(c => c.Code).ToList(), Model);
            Assert.Equal(new[] { "Vaga 01", "Vaga 02" }, Names(parking));
            var frontlets = ObjectRepository.GetListElementByClassification(ABNTClassifications.Frontlets.Select(c => c.Code).ToList(), Model);
            Assert.Equal(new[] { "Calçada", "Porta Principal" }, Names(frontlets));
            Assert.Empty(ObjectRepository.GetListElementByClassification(ABNTClassifications.Motorcycles.Code, Model));

            var references = ObjectRepository.GetClassificationByProduct(Named<IIfcSpace>("Vaga 02"));
            Assert.Equal(ABNTClassifications.PCD.Code, (string)references.Single().Identification.Value);
        }

        [Fact]
        public void StoreysComeFromClassificationsAggregationAndContainment()
        {
            Assert.Equal("1:Térreo", (string)Model.GetGroundFloor().Name.Value);
            Assert.Equal("Cobertura", ((string)XbimExtensions.GetTopFloor(Model).Name.Value).FormatUILabelText());
            Assert.Equal("1:Térreo", (string)XbimExtensions.GetStoreyByProduct(Named<IIfcSpace>("Hall")).Name.Value);
            Assert.Equal("2:Pavimento Tipo", (string)XbimExtensions.GetStoreyByProduct(Named<IIfcProduct>("Parede 102")).Name.Value);
            Assert.Empty(XbimExtensions.GetUnderGroundFloor(Model));
        }

        [Fact]
        public void ResidenceGroupsAreCountedByTypeAndListTheirProducts()
        {
            var types = Model.GetCountResidenceTypes(out int count, out List<IIfcGroup> groups);
            Assert.Equal(3, count);
            Assert.Equal(new[] { "Apto 2Q:2", "Apto 3Q:1" }, types.Select(t => t.typeGroup + ":" + t.countTypes));

            Assert.Equal(new[] { "Parede 102", "Sala 102" }, Names(ObjectRepository.GetListProductsByGroup(groups.Single(g => g.Name == "Apto 102"))));
            Assert.Equal(7, ObjectRepository.GetListProductsByGroups(groups).Count);

            var tipo = XbimExtensions.GetStoreyResidence(Model, Named<IIfcBuildingStorey>("2:Pavimento Tipo"));
            Assert.Equal(new[] { "Apto 2Q:2", "Apto 3Q:1" }, tipo.listGroup.Select(t => t.typeGroup + ":" + t.countTypes));
            Assert.Empty(XbimExtensions.GetStoreyResidence(Model, Model.GetGroundFloor()).listGroup);
        }

        [Fact]
        public void FormatsNumbersAndLabels()
        {
            Assert.Equal("1.234,50 m²", 1234.5.FormatDoubleWithUnits(FormatDoubleType.MetterSquares));
            Assert.Equal("0,75", 0.75.FormatDoubleWithUnits(FormatDoubleType.Index));
            Assert.Equal("b (c)", "a:b:c".FormatUILabelText(true));
            Assert.Equal("Sala", "12:Sala".FormatUILabelText());
            Assert.Equal("", ((string)null).FormatUILabelText());
            Assert.Equal(0.13, "0.125".ToDouble2());
        }

        [Fact]
        public void BaseLogExWritesWarningsErrorsAndResults()
        {
            var path = Path.Combine(Path.GetTempPath(), "zbim-" + Guid.NewGuid().ToString("N") + ".log");
            BaseLogEx.Intialize(true, path);
            BaseLogEx.AddWarning("aviso {0}", 7);
            BaseLogEx.AddError(new InvalidOperationException("falha {x}"));
            BaseLogEx.AddResult("chamador", new Result(ErrorCode.InvalidResult));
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
