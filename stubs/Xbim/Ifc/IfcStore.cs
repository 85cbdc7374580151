// Stand-in for the xBIM toolkit's Xbim.Ifc.IfcStore (plus Xbim.IO's access and store enums and
// Xbim.Ifc.Extensions): an in-memory model opened from an IFC STEP file (.ifc, or .ifczip holding
// one .ifc), created empty, edited in transactions, saved back as STEP, optionally federating
// referenced models. Other formats (ifcXML, .xbim databases) throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xbim.Common;
using Xbim.Common.Federation;
using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.IO;

namespace Xbim.IO
{
    /// <summary>
    /// This stub offers only Read for access, while xBIM also defines write and exclusive modes,
    /// and only the in-memory store type.
    /// </summary>
    public enum XbimDBAccess { Read }
    public enum XbimStoreType { InMemoryModel }
}

namespace Xbim.Ifc
{
    public class XbimEditorCredentials { }

    public class XbimReferencedModel : IReferencedModel
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public IModel Model { get; set; }
    }

    public class IfcStore : IModel
    {
        readonly EntityCollection _instances;
        readonly List<IReferencedModel> _referencedModels = new List<IReferencedModel>();
        ModelFactors _modelFactors;

        IfcStore(IfcSchemaVersion schema)
        {
            _instances = new EntityCollection(this);
            IfcSchemaVersion = schema;
        }

        public string FileName { get; private set; }
        public IfcSchemaVersion IfcSchemaVersion { get; private set; }
        public IEntityCollection Instances => _instances;
        public IGeometryStore GeometryStore { get; } = new InMemoryGeometryStore();
        public IEnumerable<IReferencedModel> ReferencedModels => _referencedModels;
        public bool IsFederation => _referencedModels.Any();
        public IModel ReferencingModel => this;
        public short UserDefinedId { get; set; }

        /// <summary>Length unit of the project (SI prefixes; other units count as metres).</summary>
        public IModelFactors ModelFactors => _modelFactors ?? (_modelFactors = new ModelFactors
        {
            LengthToMetresConversionFactor = Instances.OfType<IIfcProject>().FirstOrDefault()?.UnitsInContext?.Units
                .OfType<IfcSIUnit>().FirstOrDefault(u => u.UnitType == IfcUnitEnum.LENGTHUNIT)?.Power ?? 1
        });

        /// <summary>
        /// The credentials, size threshold and access mode are ignored here, so every model stays
        /// in memory and can be edited. xBIM can load files above the threshold into a database and
        /// applies the access mode.
        /// </summary>
        public static IfcStore Open(string path, XbimEditorCredentials editorDetails = null, double? ifcDatabaseSizeThreshHold = null,
            ReportProgressDelegate progDelegate = null, XbimDBAccess accessMode = XbimDBAccess.Read)
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            string text;
            if (extension == ".ifc")
                text = Decode(File.ReadAllBytes(path));
            else if (extension == ".ifczip")
                using (var zip = ZipFile.OpenRead(path))
                {
                    var entry = zip.Entries.FirstOrDefault(e => e.Name.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase))
                        ?? throw new NotSupportedException($"{path} holds no .ifc file.");
                    using (var stream = entry.Open())
                    using (var bytes = new MemoryStream())
                    {
                        stream.CopyTo(bytes);
                        text = Decode(bytes.ToArray());
                    }
                }
            else
                throw new NotSupportedException($"Opening '{extension}' files is not supported: only IFC STEP files (.ifc, .ifczip).");

            var model = new IfcStore(IfcSchemaVersion.Ifc4) { FileName = path };
            model.IfcSchemaVersion = Step.Read(text, model._instances, progDelegate);
            return model;
        }

        static string Decode(byte[] bytes)
        {
            try { return new UTF8Encoding(false, true).GetString(bytes); }
            catch (ArgumentException) { return Encoding.GetEncoding(28591).GetString(bytes); }
        }

        /// <summary>
        /// The editor credentials and storage type are ignored, so the model is always in memory
        /// and new entities get no owner history. xBIM uses the credentials to fill owner history
        /// on the entities it creates.
        /// </summary>
        public static IfcStore Create(XbimEditorCredentials editorDetails, IfcSchemaVersion ifcVersion, XbimStoreType storageType) => new IfcStore(ifcVersion);

        public ITransaction BeginTransaction(string name = null) => new Transaction(this);

        /// <summary>Opens the model at the path and adds it to this federation.</summary>
        public XbimReferencedModel AddModelReference(string refModelPath, string organisationName, string organisationRole)
        {
            var reference = new XbimReferencedModel
            {
                Identifier = (_referencedModels.Count + 1).ToString(),
                Name = refModelPath,
                Model = Open(refModelPath)
            };
            _referencedModels.Add(reference);
            return reference;
        }

        /// <summary>Writes the model as IFC STEP (.ifc, or .ifczip holding one .ifc).</summary>
        public void SaveAs(string fileName)
        {
            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (extension == ".ifc")
                using (var writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
                    Step.Write(writer, Instances, IfcSchemaVersion, fileName);
            else if (extension == ".ifczip")
                using (var zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry(Path.GetFileNameWithoutExtension(fileName) + ".ifc").Open(), new UTF8Encoding(false)))
                    Step.Write(writer, Instances, IfcSchemaVersion, fileName);
            else
                throw new NotSupportedException($"Saving as '{extension}' is not supported: only IFC STEP files (.ifc, .ifczip).");
            FileName = fileName;
        }

        public void Close() => Dispose();

        public void Dispose()
        {
            foreach (var reference in _referencedModels) reference.Model?.Dispose();
        }

        sealed class Transaction : ITransaction
        {
            readonly IfcStore _model;
            public Transaction(IfcStore model) { _model = model; }

            public void Commit()
            {
                _model._instances.InvalidateInverses();
                _model._modelFactors = null;
            }

            /// <summary>
            /// Disposing the transaction commits it, so uncommitted edits are kept. In xBIM,
            /// disposing a transaction that was not committed rolls those edits back.
            /// </summary>
            public void Dispose() => Commit();
        }
    }

    public static class IfcPlacementExtensions
    {
        /// <summary>The placement as a matrix from its own coordinates to its parent's.</summary>
        public static XbimMatrix3D ToMatrix3D(this IIfcAxis2Placement placement)
        {
            var p = placement.P;
            var location = (placement as IIfcPlacement)?.Location;
            return new XbimMatrix3D(p[0], p[1], p.Count > 2 ? p[2] : new XbimVector3D(0, 0, 1),
                location == null ? new XbimPoint3D() : new XbimPoint3D(location.X, location.Y, location.Z));
        }

        /// <summary>The object placement as a matrix to world coordinates, following PlacementRelTo.</summary>
        public static XbimMatrix3D ToMatrix3D(this IIfcObjectPlacement placement)
        {
            var result = XbimMatrix3D.Identity;
            for (var local = placement as IIfcLocalPlacement; local != null; local = local.PlacementRelTo as IIfcLocalPlacement)
                if (local.RelativePlacement != null)
                    result = result * local.RelativePlacement.ToMatrix3D();
            return result;
        }
    }
}

namespace Xbim.Ifc.Extensions
{
    public static class SpatialStructureExtensions
    {
        /// <summary>The spatial structure elements that this object aggregates.</summary>
        public static IEnumerable<IIfcSpatialStructureElement> GetSpatialStructuralElements(this IIfcObjectDefinition parent)
            => parent.IsDecomposedBy.SelectMany(r => r.RelatedObjects).OfType<IIfcSpatialStructureElement>();
    }
}
