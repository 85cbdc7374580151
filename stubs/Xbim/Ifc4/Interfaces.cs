// Stand-in for the xBIM toolkit's Xbim.Ifc4.Interfaces: the IFC4 entity interfaces, with the
// attributes (public IFC4 schema names) and inverse relations that the program reads.
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.Interfaces
{
    public enum IfcPhysicalOrVirtualEnum { PHYSICAL, VIRTUAL, NOTDEFINED }
    public enum IfcElementCompositionEnum { COMPLEX, ELEMENT, PARTIAL }
    public enum IfcUnitEnum { ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT, ELECTRICCHARGEUNIT, ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT, ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT, FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT, LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT, MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT, MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT, SOLIDANGLEUNIT, THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT, USERDEFINED }
    public enum IfcSIPrefix { EXA, PETA, TERA, GIGA, MEGA, KILO, HECTO, DECA, DECI, CENTI, MILLI, MICRO, NANO, PICO, FEMTO, ATTO }
    public enum IfcSIUnitName { AMPERE, BECQUEREL, CANDELA, COULOMB, CUBIC_METRE, DEGREE_CELSIUS, FARAD, GRAM, GRAY, HENRY, HERTZ, JOULE, KELVIN, LUMEN, LUX, METRE, MOLE, NEWTON, OHM, PASCAL, RADIAN, SECOND, SIEMENS, SIEVERT, SQUARE_METRE, STERADIAN, TESLA, VOLT, WATT, WEBER }

    // Selects
    public interface IIfcValue { object Value { get; } }
    public interface IIfcDefinitionSelect : IPersistEntity { }
    public interface IIfcClassificationSelect : IPersistEntity { }
    public interface IIfcClassificationReferenceSelect : IPersistEntity { }
    public interface IIfcSurfaceOrFaceSurface : IPersistEntity { }
    public interface IIfcBooleanOperand : IPersistEntity { }
    public interface IIfcUnit : IPersistEntity { }
    public interface IIfcPropertySetDefinitionSelect : IPersistEntity { IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions { get; } }
    public interface IIfcStyleAssignmentSelect : IPersistEntity { IEnumerable<IIfcSurfaceStyle> SurfaceStyles { get; } }
    public interface IIfcPresentationStyleSelect : IPersistEntity { }
    public interface IIfcAxis2Placement : IPersistEntity { List<XbimVector3D> P { get; } }

    // Kernel
    public interface IIfcRoot : IPersistEntity { IfcLabel? Name { get; set; } IfcText? Description { get; set; } }
    public interface IIfcObjectDefinition : IIfcRoot, IIfcDefinitionSelect
    {
        IEnumerable<IIfcRelAggregates> IsDecomposedBy { get; }
        IEnumerable<IIfcRelAggregates> Decomposes { get; }
        IEnumerable<IIfcRelAssigns> HasAssignments { get; }
        IEnumerable<IIfcRelAssociates> HasAssociations { get; }
    }
    public interface IIfcObject : IIfcObjectDefinition
    {
        IfcLabel? ObjectType { get; set; }
        IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy { get; }
        IEnumerable<IIfcRelDefinesByType> IsTypedBy { get; }
    }
    public interface IIfcContext : IIfcObjectDefinition
    {
        IItemSet<IIfcRepresentationContext> RepresentationContexts { get; }
        IIfcUnitAssignment UnitsInContext { get; set; }
    }
    public interface IIfcProject : IIfcContext { }
    public interface IIfcProduct : IIfcObject
    {
        IIfcObjectPlacement ObjectPlacement { get; set; }
        IIfcProductRepresentation Representation { get; set; }
        /// <summary>The spatial element that contains this product (IfcRelContainedInSpatialStructure).</summary>
        IIfcSpatialElement IsContainedIn { get; }
    }
    public interface IIfcGroup : IIfcObject { IEnumerable<IIfcRelAssignsToGroup> IsGroupedBy { get; } }
    public interface IIfcTypeObject : IIfcObjectDefinition { IItemSet<IIfcPropertySetDefinition> HasPropertySets { get; } }
    public interface IIfcPropertySetDefinition : IIfcRoot, IIfcDefinitionSelect, IIfcPropertySetDefinitionSelect { }
    public interface IIfcPropertySet : IIfcPropertySetDefinition { IItemSet<IIfcProperty> HasProperties { get; } }
    public interface IIfcRelationship : IIfcRoot { }
    public interface IIfcRelAggregates : IIfcRelationship { IIfcObjectDefinition RelatingObject { get; set; } IItemSet<IIfcObjectDefinition> RelatedObjects { get; } }
    public interface IIfcRelAssigns : IIfcRelationship { IItemSet<IIfcObjectDefinition> RelatedObjects { get; } }
    public interface IIfcRelAssignsToGroup : IIfcRelAssigns { IIfcGroup RelatingGroup { get; set; } }
    public interface IIfcRelAssociates : IIfcRelationship { IItemSet<IIfcDefinitionSelect> RelatedObjects { get; } }
    public interface IIfcRelAssociatesClassification : IIfcRelAssociates { IIfcClassificationSelect RelatingClassification { get; set; } }
    public interface IIfcRelDefinesByProperties : IIfcRelationship { IItemSet<IIfcObjectDefinition> RelatedObjects { get; } IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; set; } }
    public interface IIfcRelDefinesByType : IIfcRelationship { IItemSet<IIfcObject> RelatedObjects { get; } IIfcTypeObject RelatingType { get; set; } }

    // Product extension
    public interface IIfcSpatialElement : IIfcProduct
    {
        IfcLabel? LongName { get; set; }
        IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements { get; }
    }
    public interface IIfcSpatialStructureElement : IIfcSpatialElement { }
    public interface IIfcSite : IIfcSpatialStructureElement
    {
        IfcCompoundPlaneAngleMeasure? RefLatitude { get; set; }
        IfcCompoundPlaneAngleMeasure? RefLongitude { get; set; }
        IfcLengthMeasure? RefElevation { get; set; }
    }
    public interface IIfcBuilding : IIfcSpatialStructureElement { IIfcPostalAddress BuildingAddress { get; set; } }
    public interface IIfcBuildingStorey : IIfcSpatialStructureElement
    {
        IfcLengthMeasure? Elevation { get; set; }
        /// <summary>The spaces this storey aggregates.</summary>
        IEnumerable<IIfcSpace> Spaces { get; }
    }
    public interface IIfcSpace : IIfcSpatialStructureElement { IEnumerable<IIfcRelSpaceBoundary> BoundedBy { get; } }
    public interface IIfcRelContainedInSpatialStructure : IIfcRelationship { IItemSet<IIfcProduct> RelatedElements { get; } IIfcSpatialElement RelatingStructure { get; set; } }
    public interface IIfcRelSpaceBoundary : IIfcRelationship
    {
        /// <summary>
        /// In the IFC4 schema and xBIM's IIfcRelSpaceBoundary, RelatingSpace is typed as
        /// IIfcSpaceBoundarySelect, so it can hold an external spatial element as well as a space.
        /// This stub narrows it to IIfcSpace, so code written against it sees only IIfcSpace here.
        /// </summary>
        IIfcSpace RelatingSpace { get; set; }
        IIfcElement RelatedBuildingElement { get; set; }
        IIfcConnectionGeometry ConnectionGeometry { get; set; }
        IfcPhysicalOrVirtualEnum PhysicalOrVirtualBoundary { get; set; }
    }
    public interface IIfcElement : IIfcProduct
    {
        IfcIdentifier? Tag { get; set; }
        IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure { get; }
    }
    public interface IIfcBuildingElement : IIfcElement { }
    public interface IIfcFeatureElement : IIfcElement { }
    public interface IIfcWall : IIfcBuildingElement { }
    public interface IIfcWallStandardCase : IIfcWall { }
    public interface IIfcWindow : IIfcBuildingElement { }

    // Properties, classification, actors
    public interface IIfcProperty : IPersistEntity { IfcIdentifier Name { get; set; } }
    public interface IIfcPropertySingleValue : IIfcProperty { IIfcValue NominalValue { get; set; } }
    public interface IIfcComplexProperty : IIfcProperty { IItemSet<IIfcProperty> HasProperties { get; } }
    public interface IIfcExternalReference : IPersistEntity { IfcIdentifier? Identification { get; set; } }
    public interface IIfcClassificationReference : IIfcExternalReference, IIfcClassificationSelect, IIfcClassificationReferenceSelect { IEnumerable<IIfcRelAssociatesClassification> ClassificationRefForObjects { get; } }
    public interface IIfcOrganization : IPersistEntity { IfcLabel Name { get; set; } }
    public interface IIfcPostalAddress : IPersistEntity { IfcLabel? Town { get; set; } IfcLabel? Country { get; set; } }
    public interface IIfcUnitAssignment : IPersistEntity { IItemSet<IIfcUnit> Units { get; } }

    // Representation
    public interface IIfcRepresentationContext : IPersistEntity { }
    public interface IIfcGeometricRepresentationContext : IIfcRepresentationContext { IIfcDirection TrueNorth { get; set; } }
    public interface IIfcProductRepresentation : IPersistEntity { IItemSet<IIfcRepresentation> Representations { get; } }
    public interface IIfcProductDefinitionShape : IIfcProductRepresentation { }
    public interface IIfcRepresentation : IPersistEntity { IItemSet<IIfcRepresentationItem> Items { get; } }
    public interface IIfcRepresentationItem : IPersistEntity { IEnumerable<IIfcStyledItem> StyledByItem { get; } }
    public interface IIfcGeometricRepresentationItem : IIfcRepresentationItem { }
    public interface IIfcMappedItem : IIfcRepresentationItem { }
    public interface IIfcStyledItem : IIfcRepresentationItem { IIfcRepresentationItem Item { get; set; } IItemSet<IIfcStyleAssignmentSelect> Styles { get; } }
    public interface IIfcSurfaceStyle : IIfcPresentationStyleSelect, IIfcStyleAssignmentSelect { }

    // Geometry
    public interface IIfcCartesianPoint : IIfcGeometricRepresentationItem { IItemSet<IfcLengthMeasure> Coordinates { get; } double X { get; } double Y { get; } double Z { get; } }
    public interface IIfcDirection : IIfcGeometricRepresentationItem { double X { get; } double Y { get; } double Z { get; } IfcDimensionCount Dim { get; } }
    public interface IIfcPlacement : IIfcGeometricRepresentationItem { IIfcCartesianPoint Location { get; set; } }
    public interface IIfcAxis2Placement2D : IIfcPlacement, IIfcAxis2Placement { }
    public interface IIfcAxis2Placement3D : IIfcPlacement, IIfcAxis2Placement { IIfcDirection RefDirection { get; set; } }
    public interface IIfcCartesianTransformationOperator : IIfcGeometricRepresentationItem { }
    public interface IIfcObjectPlacement : IPersistEntity { }
    public interface IIfcLocalPlacement : IIfcObjectPlacement { IIfcObjectPlacement PlacementRelTo { get; set; } IIfcAxis2Placement RelativePlacement { get; set; } }
    public interface IIfcCurve : IIfcGeometricRepresentationItem { }
    public interface IIfcBoundedCurve : IIfcCurve { }
    public interface IIfcPolyline : IIfcBoundedCurve { IItemSet<IIfcCartesianPoint> Points { get; } }
    public interface IIfcTrimmedCurve : IIfcBoundedCurve { }
    public interface IIfcBSplineCurveWithKnots : IIfcBoundedCurve { }
    public interface IIfcRationalBSplineCurveWithKnots : IIfcBSplineCurveWithKnots { }
    public interface IIfcCircle : IIfcCurve { }
    public interface IIfcEllipse : IIfcCurve { }
    public interface IIfcLine : IIfcCurve { }
    public interface IIfcOffsetCurve3D : IIfcCurve { }
    public interface IIfcPcurve : IIfcCurve { }
    public interface IIfcSurface : IIfcGeometricRepresentationItem, IIfcSurfaceOrFaceSurface { }
    public interface IIfcElementarySurface : IIfcSurface { IIfcAxis2Placement3D Position { get; set; } }
    public interface IIfcPlane : IIfcElementarySurface { }
    public interface IIfcCurveBoundedPlane : IIfcSurface { IIfcPlane BasisSurface { get; set; } IIfcCurve OuterBoundary { get; set; } }
    public interface IIfcSurfaceOfLinearExtrusion : IIfcSurface { IIfcProfileDef SweptCurve { get; set; } IIfcAxis2Placement3D Position { get; set; } IIfcDirection ExtrudedDirection { get; set; } IfcLengthMeasure Depth { get; set; } }
    public interface IIfcProfileDef : IPersistEntity { }
    public interface IIfcParameterizedProfileDef : IIfcProfileDef { IIfcAxis2Placement2D Position { get; set; } }
    public interface IIfcRectangleProfileDef : IIfcParameterizedProfileDef { IfcPositiveLengthMeasure XDim { get; set; } IfcPositiveLengthMeasure YDim { get; set; } }
    public interface IIfcArbitraryClosedProfileDef : IIfcProfileDef { IIfcCurve OuterCurve { get; set; } }
    public interface IIfcArbitraryOpenProfileDef : IIfcProfileDef { IIfcBoundedCurve Curve { get; set; } }
    public interface IIfcSolidModel : IIfcGeometricRepresentationItem, IIfcBooleanOperand { }
    public interface IIfcSweptAreaSolid : IIfcSolidModel { IIfcProfileDef SweptArea { get; set; } IIfcAxis2Placement3D Position { get; set; } }
    public interface IIfcExtrudedAreaSolid : IIfcSweptAreaSolid { IIfcDirection ExtrudedDirection { get; set; } IfcPositiveLengthMeasure Depth { get; set; } }
    public interface IIfcHalfSpaceSolid : IIfcGeometricRepresentationItem, IIfcBooleanOperand { }
    public interface IIfcBooleanResult : IIfcGeometricRepresentationItem, IIfcBooleanOperand { IIfcBooleanOperand FirstOperand { get; set; } IIfcBooleanOperand SecondOperand { get; set; } }
    public interface IIfcShellBasedSurfaceModel : IIfcGeometricRepresentationItem { }
    public interface IIfcFaceBasedSurfaceModel : IIfcGeometricRepresentationItem, IIfcSurfaceOrFaceSurface { IItemSet<IIfcConnectedFaceSet> FbsmFaces { get; } }
    public interface IIfcTopologicalRepresentationItem : IIfcRepresentationItem { }
    public interface IIfcLoop : IIfcTopologicalRepresentationItem { }
    public interface IIfcPolyLoop : IIfcLoop { IItemSet<IIfcCartesianPoint> Polygon { get; } }
    public interface IIfcFaceBound : IIfcTopologicalRepresentationItem { IIfcLoop Bound { get; set; } }
    public interface IIfcFaceOuterBound : IIfcFaceBound { }
    public interface IIfcFace : IIfcTopologicalRepresentationItem { IItemSet<IIfcFaceBound> Bounds { get; } }
    public interface IIfcFaceSurface : IIfcFace, IIfcSurfaceOrFaceSurface { IIfcSurface FaceSurface { get; set; } }
    public interface IIfcConnectedFaceSet : IIfcTopologicalRepresentationItem { IItemSet<IIfcFace> CfsFaces { get; } }
    public interface IIfcConnectionGeometry : IPersistEntity { }
    public interface IIfcConnectionSurfaceGeometry : IIfcConnectionGeometry { IIfcSurfaceOrFaceSurface SurfaceOnRelatingElement { get; set; } IIfcSurfaceOrFaceSurface SurfaceOnRelatedElement { get; set; } }
}
