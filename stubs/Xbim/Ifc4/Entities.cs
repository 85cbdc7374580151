// Stand-in for the xBIM toolkit's concrete IFC4 entity classes (Xbim.Ifc4.Kernel,
// .ProductExtension, .SharedBldgElements, .GeometryResource, ...), only those the program queries.
// [Step(...)] lists each class's own attributes in IFC STEP order (public IFC4 schema; IFC2x3 files
// share these positions); a name with no property of that name is kept as read but not exposed.
// Inverse members are derived from the relationship entities of the model.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.RepresentationResource;

namespace Xbim.Ifc4.Kernel
{
    [Step("GlobalId", "OwnerHistory", "Name", "Description")]
    public abstract class IfcRoot : PersistEntity, IIfcRoot
    {
        const string Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        public IfcGloballyUniqueId GlobalId { get; set; } = NewGlobalId();
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }

        /// <summary>A new GUID in IFC's 22 character base-64 form.</summary>
        public static string NewGlobalId()
        {
            var bits = "0000" + string.Concat(Guid.NewGuid().ToString("N").Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));
            return new string(Enumerable.Range(0, 22).Select(i => Chars[Convert.ToInt32(bits.Substring(i * 6, 6), 2)]).ToArray());
        }
    }

    public abstract class IfcObjectDefinition : IfcRoot, IIfcObjectDefinition
    {
        public IEnumerable<IIfcRelAggregates> IsDecomposedBy => Inverse<IIfcRelAggregates>(nameof(IsDecomposedBy), r => One(r.RelatingObject));
        public IEnumerable<IIfcRelAggregates> Decomposes => Inverse<IIfcRelAggregates>(nameof(Decomposes), r => r.RelatedObjects);
        public IEnumerable<IIfcRelAssigns> HasAssignments => Inverse<IIfcRelAssigns>(nameof(HasAssignments), r => r.RelatedObjects);
        public IEnumerable<IIfcRelAssociates> HasAssociations => Inverse<IIfcRelAssociates>(nameof(HasAssociations), r => r.RelatedObjects);
    }

    [Step("ObjectType")]
    public abstract class IfcObject : IfcObjectDefinition, IIfcObject
    {
        public IfcLabel? ObjectType { get; set; }
        public IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy => Inverse<IIfcRelDefinesByProperties>(nameof(IsDefinedBy), r => r.RelatedObjects);
        public IEnumerable<IIfcRelDefinesByType> IsTypedBy => Inverse<IIfcRelDefinesByType>(nameof(IsTypedBy), r => r.RelatedObjects);
    }

    [Step("ObjectType", "LongName", "Phase", "RepresentationContexts", "UnitsInContext")]
    public abstract class IfcContext : IfcObjectDefinition, IIfcContext
    {
        public IItemSet<IIfcRepresentationContext> RepresentationContexts { get; } = new ItemSet<IIfcRepresentationContext>();
        public IIfcUnitAssignment UnitsInContext { get; set; }
    }

    /// <summary>
    /// The same class also implements the IFC2x3 project interface, so an IFC2X3 file's project can
    /// be read into it. xBIM reads such files into its separate Xbim.Ifc2x3 classes.
    /// </summary>
    public class IfcProject : IfcContext, IIfcProject, Xbim.Ifc2x3.Interfaces.IIfcProject
    {
        /// <summary>Gives the project SI units (metre, square and cubic metre, radian) and a 3D model context.</summary>
        public void Initialize(ProjectUnits units)
        {
            var assignment = Model.Instances.New<IfcUnitAssignment>();
            foreach (var unit in new[] { (IfcUnitEnum.LENGTHUNIT, IfcSIUnitName.METRE), (IfcUnitEnum.AREAUNIT, IfcSIUnitName.SQUARE_METRE), (IfcUnitEnum.VOLUMEUNIT, IfcSIUnitName.CUBIC_METRE), (IfcUnitEnum.PLANEANGLEUNIT, IfcSIUnitName.RADIAN) })
            {
                var si = Model.Instances.New<IfcSIUnit>();
                si.UnitType = unit.Item1;
                si.Name = unit.Item2;
                assignment.Units.Add(si);
            }
            UnitsInContext = assignment;
            var context = Model.Instances.New<IfcGeometricRepresentationContext>();
            context.ContextType = "Model";
            context.CoordinateSpaceDimension = 3;
            context.Precision = 1e-5;
            var origin = Model.Instances.New<IfcAxis2Placement3D>();
            origin.Location = Model.Instances.New<IfcCartesianPoint>();
            origin.Location.Coordinates.Add(0); origin.Location.Coordinates.Add(0); origin.Location.Coordinates.Add(0);
            context.WorldCoordinateSystem = origin;
            RepresentationContexts.Add(context);
        }
    }

    [Step("ObjectPlacement", "Representation")]
    public abstract class IfcProduct : IfcObject, IIfcProduct, Xbim.Ifc2x3.Interfaces.IIfcProduct
    {
        public IIfcObjectPlacement ObjectPlacement { get; set; }
        public IIfcProductRepresentation Representation { get; set; }
        public IIfcSpatialElement IsContainedIn => Inverse<IIfcRelContainedInSpatialStructure>("ContainedInStructure", r => r.RelatedElements).Select(r => r.RelatingStructure).FirstOrDefault();
    }

    public class IfcGroup : IfcObject, IIfcGroup
    {
        public IEnumerable<IIfcRelAssignsToGroup> IsGroupedBy => Inverse<IIfcRelAssignsToGroup>(nameof(IsGroupedBy), r => One(r.RelatingGroup));
    }

    [Step("ApplicableOccurrence", "HasPropertySets")]
    public class IfcTypeObject : IfcObjectDefinition, IIfcTypeObject
    {
        public IItemSet<IIfcPropertySetDefinition> HasPropertySets { get; } = new ItemSet<IIfcPropertySetDefinition>();
    }

    [Step("RepresentationMaps", "Tag")]
    public class IfcTypeProduct : IfcTypeObject { }

    public abstract class IfcPropertySetDefinition : IfcRoot, IIfcPropertySetDefinition
    {
        public IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions => new[] { this };
    }

    [Step("HasProperties")]
    public class IfcPropertySet : IfcPropertySetDefinition, IIfcPropertySet
    {
        public IItemSet<IIfcProperty> HasProperties { get; } = new ItemSet<IIfcProperty>();
    }

    public abstract class IfcRelationship : IfcRoot, IIfcRelationship { }

    [Step("RelatingObject", "RelatedObjects")]
    public class IfcRelAggregates : IfcRelationship, IIfcRelAggregates
    {
        public IIfcObjectDefinition RelatingObject { get; set; }
        public IItemSet<IIfcObjectDefinition> RelatedObjects { get; } = new ItemSet<IIfcObjectDefinition>();
    }

    [Step("RelatedObjects", "RelatedObjectsType")]
    public abstract class IfcRelAssigns : IfcRelationship, IIfcRelAssigns
    {
        public IItemSet<IIfcObjectDefinition> RelatedObjects { get; } = new ItemSet<IIfcObjectDefinition>();
    }

    [Step("RelatingGroup")]
    public class IfcRelAssignsToGroup : IfcRelAssigns, IIfcRelAssignsToGroup
    {
        public IIfcGroup RelatingGroup { get; set; }
    }

    [Step("RelatedObjects")]
    public abstract class IfcRelAssociates : IfcRelationship, IIfcRelAssociates
    {
        public IItemSet<IIfcDefinitionSelect> RelatedObjects { get; } = new ItemSet<IIfcDefinitionSelect>();
    }

    [Step("RelatingClassification")]
    public class IfcRelAssociatesClassification : IfcRelAssociates, IIfcRelAssociatesClassification
    {
        public IIfcClassificationSelect RelatingClassification { get; set; }
    }

    [Step("RelatedObjects", "RelatingPropertyDefinition")]
    public class IfcRelDefinesByProperties : IfcRelationship, IIfcRelDefinesByProperties
    {
        public IItemSet<IIfcObjectDefinition> RelatedObjects { get; } = new ItemSet<IIfcObjectDefinition>();
        public IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; set; }
    }

    [Step("RelatedObjects", "RelatingType")]
    public class IfcRelDefinesByType : IfcRelationship, IIfcRelDefinesByType
    {
        public IItemSet<IIfcObject> RelatedObjects { get; } = new ItemSet<IIfcObject>();
        public IIfcTypeObject RelatingType { get; set; }
    }
}

namespace Xbim.Ifc4.ProductExtension
{
    using Xbim.Ifc4.Kernel;

    [Step("LongName")]
    public abstract class IfcSpatialElement : IfcProduct, IIfcSpatialElement
    {
        public IfcLabel? LongName { get; set; }
        public IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements => Inverse<IIfcRelContainedInSpatialStructure>(nameof(ContainsElements), r => One(r.RelatingStructure));
    }

    [Step("CompositionType")]
    public abstract class IfcSpatialStructureElement : IfcSpatialElement, IIfcSpatialStructureElement
    {
        public IfcElementCompositionEnum? CompositionType { get; set; }
    }

    [Step("RefLatitude", "RefLongitude", "RefElevation", "LandTitleNumber", "SiteAddress")]
    public class IfcSite : IfcSpatialStructureElement, IIfcSite, Xbim.Ifc2x3.Interfaces.IIfcSite
    {
        public IfcCompoundPlaneAngleMeasure? RefLatitude { get; set; }
        public IfcCompoundPlaneAngleMeasure? RefLongitude { get; set; }
        public IfcLengthMeasure? RefElevation { get; set; }
        public IfcLabel? LandTitleNumber { get; set; }
        public IIfcPostalAddress SiteAddress { get; set; }
    }

    [Step("ElevationOfRefHeight", "ElevationOfTerrain", "BuildingAddress")]
    public class IfcBuilding : IfcSpatialStructureElement, IIfcBuilding
    {
        public IfcLengthMeasure? ElevationOfRefHeight { get; set; }
        public IfcLengthMeasure? ElevationOfTerrain { get; set; }
        public IIfcPostalAddress BuildingAddress { get; set; }
    }

    [Step("Elevation")]
    public class IfcBuildingStorey : IfcSpatialStructureElement, IIfcBuildingStorey, Xbim.Ifc2x3.Interfaces.IIfcBuildingStorey
    {
        public IfcLengthMeasure? Elevation { get; set; }
        public IEnumerable<IIfcSpace> Spaces => IsDecomposedBy.SelectMany(r => r.RelatedObjects).OfType<IIfcSpace>();
    }

    [Step("PredefinedType", "ElevationWithFlooring")]
    public class IfcSpace : IfcSpatialStructureElement, IIfcSpace
    {
        public IfcLengthMeasure? ElevationWithFlooring { get; set; }
        public IEnumerable<IIfcRelSpaceBoundary> BoundedBy => Inverse<IIfcRelSpaceBoundary>(nameof(BoundedBy), r => One(r.RelatingSpace));
    }

    [Step("Tag")]
    public abstract class IfcElement : IfcProduct, IIfcElement
    {
        public IfcIdentifier? Tag { get; set; }
        public IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure => Inverse<IIfcRelContainedInSpatialStructure>(nameof(ContainedInStructure), r => r.RelatedElements);
    }

    public abstract class IfcBuildingElement : IfcElement, IIfcBuildingElement { }
    public abstract class IfcFeatureElement : IfcElement, IIfcFeatureElement { }
    public class IfcOpeningElement : IfcFeatureElement { }
    public class IfcFurnishingElement : IfcElement { }
    public class IfcSpaceType : IfcTypeProduct { }

    [Step("RelatedElements", "RelatingStructure")]
    public class IfcRelContainedInSpatialStructure : IfcRelationship, IIfcRelContainedInSpatialStructure
    {
        public IItemSet<IIfcProduct> RelatedElements { get; } = new ItemSet<IIfcProduct>();
        public IIfcSpatialElement RelatingStructure { get; set; }
    }

    [Step("RelatingSpace", "RelatedBuildingElement", "ConnectionGeometry", "PhysicalOrVirtualBoundary", "InternalOrExternalBoundary")]
    public class IfcRelSpaceBoundary : IfcRelationship, IIfcRelSpaceBoundary
    {
        public IIfcSpace RelatingSpace { get; set; }
        public IIfcElement RelatedBuildingElement { get; set; }
        public IIfcConnectionGeometry ConnectionGeometry { get; set; }
        public IfcPhysicalOrVirtualEnum PhysicalOrVirtualBoundary { get; set; } = IfcPhysicalOrVirtualEnum.NOTDEFINED;
    }
}

namespace Xbim.Ifc4.SharedBldgElements
{
    using Xbim.Ifc4.Kernel;
    using Xbim.Ifc4.ProductExtension;

    public class IfcWall : IfcBuildingElement, IIfcWall { }
    public class IfcWallStandardCase : IfcWall, IIfcWallStandardCase { }
    public class IfcSlab : IfcBuildingElement { }
    public class IfcDoor : IfcBuildingElement { }
    public class IfcWindow : IfcBuildingElement, IIfcWindow { }
    public class IfcColumn : IfcBuildingElement { }
    public class IfcBeam : IfcBuildingElement { }
    public class IfcRoof : IfcBuildingElement { }
    public class IfcStair : IfcBuildingElement { }
    public class IfcRamp : IfcBuildingElement { }
    public class IfcRailing : IfcBuildingElement { }
    public class IfcCovering : IfcBuildingElement { }
    public class IfcPlate : IfcBuildingElement { }
    public class IfcMember : IfcBuildingElement { }
    public class IfcCurtainWall : IfcBuildingElement { }
    public class IfcBuildingElementProxy : IfcBuildingElement { }
    public class IfcWallType : IfcTypeProduct { }
    public class IfcSlabType : IfcTypeProduct { }
    public class IfcDoorType : IfcTypeProduct { }
    public class IfcWindowType : IfcTypeProduct { }
    public class IfcBuildingElementProxyType : IfcTypeProduct { }
}

namespace Xbim.Ifc4.PropertyResource
{
    [Step("Name", "Description")]
    public abstract class IfcProperty : PersistEntity, IIfcProperty
    {
        public IfcIdentifier Name { get; set; }
    }

    [Step("NominalValue", "Unit")]
    public class IfcPropertySingleValue : IfcProperty, IIfcPropertySingleValue
    {
        public IIfcValue NominalValue { get; set; }
    }

    [Step("UsageName", "HasProperties")]
    public class IfcComplexProperty : IfcProperty, IIfcComplexProperty
    {
        public IItemSet<IIfcProperty> HasProperties { get; } = new ItemSet<IIfcProperty>();
    }
}

namespace Xbim.Ifc4.ExternalReferenceResource
{
    [Step("Location", "Identification", "Name")]
    public abstract class IfcExternalReference : PersistEntity, IIfcExternalReference
    {
        public IfcIdentifier? Identification { get; set; }
    }

    [Step("ReferencedSource", "Description", "Sort")]
    public class IfcClassificationReference : IfcExternalReference, IIfcClassificationReference
    {
        public IIfcClassificationReferenceSelect ReferencedSource { get; set; }
        public IEnumerable<IIfcRelAssociatesClassification> ClassificationRefForObjects => Inverse<IIfcRelAssociatesClassification>(nameof(ClassificationRefForObjects), r => One(r.RelatingClassification));
    }

    [Step("Source", "Edition", "EditionDate", "Name", "Description", "Location", "ReferenceTokens")]
    public class IfcClassification : PersistEntity, IIfcClassificationReferenceSelect { }
}

namespace Xbim.Ifc4.ActorResource
{
    [Step("Identification", "Name", "Description", "Roles", "Addresses")]
    public class IfcOrganization : PersistEntity, IIfcOrganization, Xbim.Ifc2x3.Interfaces.IIfcOrganization
    {
        public IfcLabel Name { get; set; }
    }

    [Step("Purpose", "Description", "UserDefinedPurpose", "InternalLocation", "AddressLines", "PostalBox", "Town", "Region", "PostalCode", "Country")]
    public class IfcPostalAddress : PersistEntity, IIfcPostalAddress
    {
        public IfcLabel? Town { get; set; }
        public IfcLabel? Country { get; set; }
    }
}

namespace Xbim.Ifc4.MeasureResource
{
    [Step("Units")]
    public class IfcUnitAssignment : PersistEntity, IIfcUnitAssignment
    {
        public IItemSet<IIfcUnit> Units { get; } = new ItemSet<IIfcUnit>();
    }

    [Step("Dimensions", "UnitType", "Prefix", "Name")]
    public class IfcSIUnit : PersistEntity, IIfcUnit
    {
        public IfcUnitEnum UnitType { get; set; }
        public IfcSIPrefix? Prefix { get; set; }
        public IfcSIUnitName Name { get; set; }

        /// <summary>The power of ten of the prefix, e.g. MILLI is 0.001.</summary>
        public double Power => Prefix == null ? 1 : Math.Pow(10, new[] { 18, 15, 12, 9, 6, 3, 2, 1, -1, -2, -3, -6, -9, -12, -15, -18 }[(int)Prefix.Value]);
    }
}

namespace Xbim.Ifc4.RepresentationResource
{
    [Step("ContextIdentifier", "ContextType")]
    public abstract class IfcRepresentationContext : PersistEntity, IIfcRepresentationContext
    {
        public IfcLabel? ContextType { get; set; }
    }

    [Step("CoordinateSpaceDimension", "Precision", "WorldCoordinateSystem", "TrueNorth")]
    public class IfcGeometricRepresentationContext : IfcRepresentationContext, IIfcGeometricRepresentationContext
    {
        public IfcDimensionCount CoordinateSpaceDimension { get; set; }
        public double? Precision { get; set; }
        public IIfcAxis2Placement WorldCoordinateSystem { get; set; }
        public IIfcDirection TrueNorth { get; set; }
    }

    [Step("ParentContext", "TargetScale", "TargetView", "UserDefinedTargetView")]
    public class IfcGeometricRepresentationSubContext : IfcGeometricRepresentationContext
    {
        public IIfcGeometricRepresentationContext ParentContext { get; set; }
    }

    [Step("Name", "Description", "Representations")]
    public abstract class IfcProductRepresentation : PersistEntity, IIfcProductRepresentation
    {
        public IItemSet<IIfcRepresentation> Representations { get; } = new ItemSet<IIfcRepresentation>();
    }

    public class IfcProductDefinitionShape : IfcProductRepresentation, IIfcProductDefinitionShape, Xbim.Ifc2x3.Interfaces.IIfcProductDefinitionShape { }

    [Step("ContextOfItems", "RepresentationIdentifier", "RepresentationType", "Items")]
    public abstract class IfcRepresentation : PersistEntity, IIfcRepresentation
    {
        public IIfcRepresentationContext ContextOfItems { get; set; }
        public IItemSet<IIfcRepresentationItem> Items { get; } = new ItemSet<IIfcRepresentationItem>();
    }

    public class IfcShapeRepresentation : IfcRepresentation { }

    public abstract class IfcRepresentationItem : PersistEntity, IIfcRepresentationItem
    {
        public IEnumerable<IIfcStyledItem> StyledByItem => Inverse<IIfcStyledItem>(nameof(StyledByItem), r => One(r.Item));
    }
}

namespace Xbim.Ifc4.PresentationAppearanceResource
{
    [Step("Item", "Styles", "Name")]
    public class IfcStyledItem : IfcRepresentationItem, IIfcStyledItem
    {
        public IIfcRepresentationItem Item { get; set; }
        public IItemSet<IIfcStyleAssignmentSelect> Styles { get; } = new ItemSet<IIfcStyleAssignmentSelect>();
    }

    [Step("Styles")]
    public class IfcPresentationStyleAssignment : PersistEntity, IIfcStyleAssignmentSelect
    {
        public IItemSet<IIfcPresentationStyleSelect> Styles { get; } = new ItemSet<IIfcPresentationStyleSelect>();
        public IEnumerable<IIfcSurfaceStyle> SurfaceStyles => Styles.OfType<IIfcSurfaceStyle>();
    }

    [Step("Name", "Side", "Styles")]
    public class IfcSurfaceStyle : PersistEntity, IIfcSurfaceStyle
    {
        public IEnumerable<IIfcSurfaceStyle> SurfaceStyles => new[] { this };
    }
}

namespace Xbim.Ifc4.GeometryResource
{
    public abstract class IfcGeometricRepresentationItem : IfcRepresentationItem, IIfcGeometricRepresentationItem { }

    [Step("Coordinates")]
    public class IfcCartesianPoint : IfcGeometricRepresentationItem, IIfcCartesianPoint, Xbim.Ifc2x3.Interfaces.IIfcCartesianPoint
    {
        public IItemSet<IfcLengthMeasure> Coordinates { get; } = new ItemSet<IfcLengthMeasure>();
        public double X => Coordinates.Count > 0 ? Coordinates[0] : 0;
        public double Y => Coordinates.Count > 1 ? Coordinates[1] : 0;
        public double Z => Coordinates.Count > 2 ? Coordinates[2] : 0;
    }

    [Step("DirectionRatios")]
    public class IfcDirection : IfcGeometricRepresentationItem, IIfcDirection
    {
        public IItemSet<IfcReal> DirectionRatios { get; } = new ItemSet<IfcReal>();
        public double X => DirectionRatios.Count > 0 ? DirectionRatios[0] : 0;
        public double Y => DirectionRatios.Count > 1 ? DirectionRatios[1] : 0;
        public double Z => DirectionRatios.Count > 2 ? DirectionRatios[2] : 0;
        public IfcDimensionCount Dim => DirectionRatios.Count;
    }

    [Step("Location")]
    public abstract class IfcPlacement : IfcGeometricRepresentationItem, IIfcPlacement
    {
        public IIfcCartesianPoint Location { get; set; }
    }

    [Step("RefDirection")]
    public class IfcAxis2Placement2D : IfcPlacement, IIfcAxis2Placement2D
    {
        public IIfcDirection RefDirection { get; set; }
        public List<XbimVector3D> P
        {
            get
            {
                var x = RefDirection == null ? new XbimVector3D(1, 0, 0) : new XbimVector3D(RefDirection.X, RefDirection.Y, 0).Normalized();
                return new List<XbimVector3D> { x, new XbimVector3D(-x.Y, x.X, 0) };
            }
        }
    }

    [Step("Axis", "RefDirection")]
    public class IfcAxis2Placement3D : IfcPlacement, IIfcAxis2Placement3D
    {
        public IIfcDirection Axis { get; set; }
        public IIfcDirection RefDirection { get; set; }

        /// <summary>The placement's x, y and z axes, made orthonormal as the IFC schema defines them.</summary>
        public List<XbimVector3D> P
        {
            get
            {
                var z = Axis == null ? new XbimVector3D(0, 0, 1) : new XbimVector3D(Axis.X, Axis.Y, Axis.Z).Normalized();
                var d = RefDirection == null ? (Math.Abs(z.X) > 0.9 ? new XbimVector3D(0, 1, 0) : new XbimVector3D(1, 0, 0)) : new XbimVector3D(RefDirection.X, RefDirection.Y, RefDirection.Z);
                var x = (d + z * -d.DotProduct(z)).Normalized();
                return new List<XbimVector3D> { x, z.CrossProduct(x), z };
            }
        }
    }

    [Step("Points")]
    public class IfcPolyline : IfcGeometricRepresentationItem, IIfcPolyline
    {
        public IItemSet<IIfcCartesianPoint> Points { get; } = new ItemSet<IIfcCartesianPoint>();
    }

    [Step("Position")]
    public abstract class IfcElementarySurface : IfcGeometricRepresentationItem, IIfcElementarySurface
    {
        public IIfcAxis2Placement3D Position { get; set; }
    }

    public class IfcPlane : IfcElementarySurface, IIfcPlane { }

    [Step("BasisSurface", "OuterBoundary", "InnerBoundaries")]
    public class IfcCurveBoundedPlane : IfcGeometricRepresentationItem, IIfcCurveBoundedPlane
    {
        public IIfcPlane BasisSurface { get; set; }
        public IIfcCurve OuterBoundary { get; set; }
        public IItemSet<IIfcCurve> InnerBoundaries { get; } = new ItemSet<IIfcCurve>();
    }

    [Step("SweptCurve", "Position", "ExtrudedDirection", "Depth")]
    public class IfcSurfaceOfLinearExtrusion : IfcGeometricRepresentationItem, IIfcSurfaceOfLinearExtrusion
    {
        public IIfcProfileDef SweptCurve { get; set; }
        public IIfcAxis2Placement3D Position { get; set; }
        public IIfcDirection ExtrudedDirection { get; set; }
        public IfcLengthMeasure Depth { get; set; }
    }
}

namespace Xbim.Ifc4.GeometricConstraintResource
{
    [Step("PlacementRelTo", "RelativePlacement")]
    public class IfcLocalPlacement : PersistEntity, IIfcLocalPlacement
    {
        public IIfcObjectPlacement PlacementRelTo { get; set; }
        public IIfcAxis2Placement RelativePlacement { get; set; }
    }

    [Step("SurfaceOnRelatingElement", "SurfaceOnRelatedElement")]
    public class IfcConnectionSurfaceGeometry : PersistEntity, IIfcConnectionSurfaceGeometry
    {
        public IIfcSurfaceOrFaceSurface SurfaceOnRelatingElement { get; set; }
        public IIfcSurfaceOrFaceSurface SurfaceOnRelatedElement { get; set; }
    }
}

namespace Xbim.Ifc4.ProfileResource
{
    [Step("ProfileType", "ProfileName")]
    public abstract class IfcProfileDef : PersistEntity, IIfcProfileDef { }

    [Step("Position")]
    public abstract class IfcParameterizedProfileDef : IfcProfileDef, IIfcParameterizedProfileDef
    {
        public IIfcAxis2Placement2D Position { get; set; }
    }

    [Step("XDim", "YDim")]
    public class IfcRectangleProfileDef : IfcParameterizedProfileDef, IIfcRectangleProfileDef
    {
        public IfcPositiveLengthMeasure XDim { get; set; }
        public IfcPositiveLengthMeasure YDim { get; set; }
    }

    [Step("OuterCurve")]
    public class IfcArbitraryClosedProfileDef : IfcProfileDef, IIfcArbitraryClosedProfileDef
    {
        public IIfcCurve OuterCurve { get; set; }
    }

    [Step("Curve")]
    public class IfcArbitraryOpenProfileDef : IfcProfileDef, IIfcArbitraryOpenProfileDef
    {
        public IIfcBoundedCurve Curve { get; set; }
    }
}

namespace Xbim.Ifc4.GeometricModelResource
{
    [Step("SweptArea", "Position")]
    public abstract class IfcSweptAreaSolid : IfcGeometricRepresentationItem, IIfcSweptAreaSolid, Xbim.Ifc2x3.Interfaces.IIfcSolidModel
    {
        public IIfcProfileDef SweptArea { get; set; }
        public IIfcAxis2Placement3D Position { get; set; }
    }

    [Step("ExtrudedDirection", "Depth")]
    public class IfcExtrudedAreaSolid : IfcSweptAreaSolid, IIfcExtrudedAreaSolid
    {
        public IIfcDirection ExtrudedDirection { get; set; }
        public IfcPositiveLengthMeasure Depth { get; set; }
    }

    [Step("Operator", "FirstOperand", "SecondOperand")]
    public class IfcBooleanResult : IfcGeometricRepresentationItem, IIfcBooleanResult, Xbim.Ifc2x3.Interfaces.IIfcBooleanResult
    {
        public IIfcBooleanOperand FirstOperand { get; set; }
        public IIfcBooleanOperand SecondOperand { get; set; }
    }

    public class IfcBooleanClippingResult : IfcBooleanResult { }

    [Step("FbsmFaces")]
    public class IfcFaceBasedSurfaceModel : IfcGeometricRepresentationItem, IIfcFaceBasedSurfaceModel, Xbim.Ifc2x3.Interfaces.IIfcFaceBasedSurfaceModel
    {
        public IItemSet<IIfcConnectedFaceSet> FbsmFaces { get; } = new ItemSet<IIfcConnectedFaceSet>();
    }
}

namespace Xbim.Ifc4.TopologyResource
{
    [Step("Polygon")]
    public class IfcPolyLoop : IfcRepresentationItem, IIfcPolyLoop
    {
        public IItemSet<IIfcCartesianPoint> Polygon { get; } = new ItemSet<IIfcCartesianPoint>();
    }

    [Step("Bound", "Orientation")]
    public class IfcFaceBound : IfcRepresentationItem, IIfcFaceBound
    {
        public IIfcLoop Bound { get; set; }
    }

    public class IfcFaceOuterBound : IfcFaceBound, IIfcFaceOuterBound { }

    [Step("Bounds")]
    public class IfcFace : IfcRepresentationItem, IIfcFace
    {
        public IItemSet<IIfcFaceBound> Bounds { get; } = new ItemSet<IIfcFaceBound>();
    }

    [Step("FaceSurface", "SameSense")]
    public class IfcFaceSurface : IfcFace, IIfcFaceSurface
    {
        public IIfcSurface FaceSurface { get; set; }
    }

    [Step("CfsFaces")]
    public class IfcConnectedFaceSet : IfcRepresentationItem, IIfcConnectedFaceSet
    {
        public IItemSet<IIfcFace> CfsFaces { get; } = new ItemSet<IIfcFace>();
    }
}
