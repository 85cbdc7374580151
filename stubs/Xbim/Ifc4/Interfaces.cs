// Stand-in for the xBIM toolkit's Xbim.Ifc4.Interfaces: the IFC4 entity interfaces, with the
// attributes (public IFC4 schema names) and inverse relations that the program reads.
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.Interfaces
{
    public enum IfcPhysicalOrVirtualEnum { PHYSICAL, VIRTUAL, NOTDEFINED }
    public enum IfcInternalOrExternalEnum { INTERNAL, EXTERNAL, EXTERNAL_EARTH, EXTERNAL_WATER, EXTERNAL_FIRE, NOTDEFINED }
    public enum IfcElementCompositionEnum { COMPLEX, ELEMENT, PARTIAL }
    public enum IfcProfileTypeEnum { CURVE, AREA }
    public enum IfcBooleanOperator { UNION, INTERSECTION, DIFFERENCE }
    public enum IfcSurfaceSide { POSITIVE, NEGATIVE, BOTH }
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
    public interface IIfcRoot : IPersistEntity { IfcGloballyUniqueId GlobalId { get; set; } IfcLabel? Name { get; set; } IfcText? Description { get; set; } }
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
        IfcLabel? ObjectType { get; set; }
        IfcLabel? LongName { get; set; }
        IfcLabel? Phase { get; set; }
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
    public interface IIfcTypeObject : IIfcObjectDefinition { IfcIdentifier? ApplicableOccurrence { get; set; } IItemSet<IIfcPropertySetDefinition> HasPropertySets { get; } }
    public interface IIfcTypeProduct : IIfcTypeObject { IfcLabel? Tag { get; set; } }
    public interface IIfcPropertyDefinition : IIfcRoot, IIfcDefinitionSelect { }
    public interface IIfcPropertySetDefinition : IIfcPropertyDefinition, IIfcPropertySetDefinitionSelect { }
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
    public interface IIfcSpatialStructureElement : IIfcSpatialElement { IfcElementCompositionEnum? CompositionType { get; set; } }
    public interface IIfcSite : IIfcSpatialStructureElement
    {
        IfcCompoundPlaneAngleMeasure? RefLatitude { get; set; }
        IfcCompoundPlaneAngleMeasure? RefLongitude { get; set; }
        IfcLengthMeasure? RefElevation { get; set; }
        IfcLabel? LandTitleNumber { get; set; }
        IIfcPostalAddress SiteAddress { get; set; }
    }
    public interface IIfcBuilding : IIfcSpatialStructureElement
    {
        IfcLengthMeasure? ElevationOfRefHeight { get; set; }
        IfcLengthMeasure? ElevationOfTerrain { get; set; }
        IIfcPostalAddress BuildingAddress { get; set; }
    }
    public interface IIfcBuildingStorey : IIfcSpatialStructureElement
    {
        IfcLengthMeasure? Elevation { get; set; }
        /// <summary>The spaces this storey aggregates.</summary>
        IEnumerable<IIfcSpace> Spaces { get; }
    }
    public interface IIfcSpace : IIfcSpatialStructureElement
    {
        IfcLengthMeasure? ElevationWithFlooring { get; set; }
        IEnumerable<IIfcRelSpaceBoundary> BoundedBy { get; }
    }
    public interface IIfcRelContainedInSpatialStructure : IIfcRelationship { IItemSet<IIfcProduct> RelatedElements { get; } IIfcSpatialElement RelatingStructure { get; set; } }
    public interface IIfcRelSpaceBoundary : IIfcRelationship
    {
        IIfcSpace RelatingSpace { get; set; }
        IIfcElement RelatedBuildingElement { get; set; }
        IIfcConnectionGeometry ConnectionGeometry { get; set; }
        IfcPhysicalOrVirtualEnum PhysicalOrVirtualBoundary { get; set; }
        IfcInternalOrExternalEnum InternalOrExternalBoundary { get; set; }
    }
    public interface IIfcElement : IIfcProduct
    {
        IfcIdentifier? Tag { get; set; }
        IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure { get; }
    }
    public interface IIfcBuildingElement : IIfcElement { }
    public interface IIfcFeatureElement : IIfcElement { }
    public interface IIfcOpeningElement : IIfcFeatureElement { }
    public interface IIfcWall : IIfcBuildingElement { }
    public interface IIfcWallStandardCase : IIfcWall { }
    public interface IIfcSlab : IIfcBuildingElement { }
    public interface IIfcDoor : IIfcBuildingElement { }
    public interface IIfcWindow : IIfcBuildingElement { }
    public interface IIfcColumn : IIfcBuildingElement { }
    public interface IIfcBeam : IIfcBuildingElement { }
    public interface IIfcRoof : IIfcBuildingElement { }
    public interface IIfcStair : IIfcBuildingElement { }
    public interface IIfcRamp : IIfcBuildingElement { }
    public interface IIfcRailing : IIfcBuildingElement { }
    public interface IIfcCovering : IIfcBuildingElement { }
    public interface IIfcPlate : IIfcBuildingElement { }
    public interface IIfcMember : IIfcBuildingElement { }
    public interface IIfcCurtainWall : IIfcBuildingElement { }
    public interface IIfcBuildingElementProxy : IIfcBuildingElement { }
    public interface IIfcFurnishingElement : IIfcElement { }

    // Properties, classification, actors
    public interface IIfcProperty : IPersistEntity { IfcIdentifier Name { get; set; } IfcText? Description { get; set; } }
    public interface IIfcSimpleProperty : IIfcProperty { }
    public interface IIfcPropertySingleValue : IIfcSimpleProperty { IIfcValue NominalValue { get; set; } }
    public interface IIfcComplexProperty : IIfcProperty { IfcIdentifier UsageName { get; set; } IItemSet<IIfcProperty> HasProperties { get; } }
    public interface IIfcExternalReference : IPersistEntity { IfcURIReference? Location { get; set; } IfcIdentifier? Identification { get; set; } IfcLabel? Name { get; set; } }
    public interface IIfcClassificationReference : IIfcExternalReference, IIfcClassificationSelect, IIfcClassificationReferenceSelect
    {
        IIfcClassificationReferenceSelect ReferencedSource { get; set; }
        IfcText? Description { get; set; }
        IEnumerable<IIfcRelAssociatesClassification> ClassificationRefForObjects { get; }
    }
    public interface IIfcClassification : IIfcClassificationSelect, IIfcClassificationReferenceSelect { IfcLabel? Source { get; set; } IfcLabel? Edition { get; set; } IfcLabel Name { get; set; } IfcText? Description { get; set; } }
    public interface IIfcOrganization : IPersistEntity { IfcIdentifier? Identification { get; set; } IfcLabel Name { get; set; } IfcText? Description { get; set; } }
    public interface IIfcPostalAddress : IPersistEntity
    {
        IfcLabel? InternalLocation { get; set; }
        IItemSet<IfcLabel> AddressLines { get; }
        IfcLabel? PostalBox { get; set; }
        IfcLabel? Town { get; set; }
        IfcLabel? Region { get; set; }
        IfcLabel? PostalCode { get; set; }
        IfcLabel? Country { get; set; }
    }
    public interface IIfcUnitAssignment : IPersistEntity { IItemSet<IIfcUnit> Units { get; } }
    public interface IIfcSIUnit : IIfcUnit { IfcUnitEnum UnitType { get; set; } IfcSIPrefix? Prefix { get; set; } IfcSIUnitName Name { get; set; } }

    // Representation
    public interface IIfcRepresentationContext : IPersistEntity { IfcLabel? ContextIdentifier { get; set; } IfcLabel? ContextType { get; set; } }
    public interface IIfcGeometricRepresentationContext : IIfcRepresentationContext
    {
        IfcDimensionCount CoordinateSpaceDimension { get; set; }
        double? Precision { get; set; }
        IIfcAxis2Placement WorldCoordinateSystem { get; set; }
        IIfcDirection TrueNorth { get; set; }
    }
    public interface IIfcGeometricRepresentationSubContext : IIfcGeometricRepresentationContext { IIfcGeometricRepresentationContext ParentContext { get; set; } }
    public interface IIfcProductRepresentation : IPersistEntity { IfcLabel? Name { get; set; } IfcText? Description { get; set; } IItemSet<IIfcRepresentation> Representations { get; } }
    public interface IIfcProductDefinitionShape : IIfcProductRepresentation { }
    public interface IIfcRepresentation : IPersistEntity
    {
        IIfcRepresentationContext ContextOfItems { get; set; }
        IfcLabel? RepresentationIdentifier { get; set; }
        IfcLabel? RepresentationType { get; set; }
        IItemSet<IIfcRepresentationItem> Items { get; }
    }
    public interface IIfcShapeRepresentation : IIfcRepresentation { }
    public interface IIfcRepresentationItem : IPersistEntity { IEnumerable<IIfcStyledItem> StyledByItem { get; } }
    public interface IIfcGeometricRepresentationItem : IIfcRepresentationItem { }
    public interface IIfcMappedItem : IIfcRepresentationItem { }
    public interface IIfcStyledItem : IIfcRepresentationItem { IIfcRepresentationItem Item { get; set; } IItemSet<IIfcStyleAssignmentSelect> Styles { get; } IfcLabel? Name { get; set; } }
    public interface IIfcPresentationStyleAssignment : IIfcStyleAssignmentSelect { IItemSet<IIfcPresentationStyleSelect> Styles { get; } }
    public interface IIfcPresentationStyle : IPersistEntity { IfcLabel? Name { get; set; } }
    public interface IIfcSurfaceStyle : IIfcPresentationStyle, IIfcPresentationStyleSelect, IIfcStyleAssignmentSelect { IfcSurfaceSide Side { get; set; } }

    // Geometry
    public interface IIfcPoint : IIfcGeometricRepresentationItem { }
    public interface IIfcCartesianPoint : IIfcPoint { IItemSet<IfcLengthMeasure> Coordinates { get; } double X { get; } double Y { get; } double Z { get; } }
    public interface IIfcDirection : IIfcGeometricRepresentationItem { IItemSet<IfcReal> DirectionRatios { get; } double X { get; } double Y { get; } double Z { get; } IfcDimensionCount Dim { get; } }
    public interface IIfcPlacement : IIfcGeometricRepresentationItem { IIfcCartesianPoint Location { get; set; } }
    public interface IIfcAxis2Placement2D : IIfcPlacement, IIfcAxis2Placement { IIfcDirection RefDirection { get; set; } }
    public interface IIfcAxis2Placement3D : IIfcPlacement, IIfcAxis2Placement { IIfcDirection Axis { get; set; } IIfcDirection RefDirection { get; set; } }
    public interface IIfcCartesianTransformationOperator : IIfcGeometricRepresentationItem { }
    public interface IIfcObjectPlacement : IPersistEntity { }
    public interface IIfcLocalPlacement : IIfcObjectPlacement { IIfcObjectPlacement PlacementRelTo { get; set; } IIfcAxis2Placement RelativePlacement { get; set; } }
    public interface IIfcCurve : IIfcGeometricRepresentationItem { }
    public interface IIfcBoundedCurve : IIfcCurve { }
    public interface IIfcPolyline : IIfcBoundedCurve { IItemSet<IIfcCartesianPoint> Points { get; } }
    public interface IIfcTrimmedCurve : IIfcBoundedCurve { }
    public interface IIfcBSplineCurve : IIfcBoundedCurve { }
    public interface IIfcBSplineCurveWithKnots : IIfcBSplineCurve { }
    public interface IIfcRationalBSplineCurveWithKnots : IIfcBSplineCurveWithKnots { }
    public interface IIfcConic : IIfcCurve { }
    public interface IIfcCircle : IIfcConic { }
    public interface IIfcEllipse : IIfcConic { }
    public interface IIfcLine : IIfcCurve { }
    public interface IIfcOffsetCurve3D : IIfcCurve { }
    public interface IIfcPcurve : IIfcCurve { }
    public interface IIfcSurface : IIfcGeometricRepresentationItem, IIfcSurfaceOrFaceSurface { }
    public interface IIfcElementarySurface : IIfcSurface { IIfcAxis2Placement3D Position { get; set; } }
    public interface IIfcPlane : IIfcElementarySurface { }
    public interface IIfcBoundedSurface : IIfcSurface { }
    public interface IIfcCurveBoundedPlane : IIfcBoundedSurface { IIfcPlane BasisSurface { get; set; } IIfcCurve OuterBoundary { get; set; } IItemSet<IIfcCurve> InnerBoundaries { get; } }
    public interface IIfcSweptSurface : IIfcSurface { IIfcProfileDef SweptCurve { get; set; } IIfcAxis2Placement3D Position { get; set; } }
    public interface IIfcSurfaceOfLinearExtrusion : IIfcSweptSurface { IIfcDirection ExtrudedDirection { get; set; } IfcLengthMeasure Depth { get; set; } }
    public interface IIfcProfileDef : IPersistEntity { IfcProfileTypeEnum ProfileType { get; set; } IfcLabel? ProfileName { get; set; } }
    public interface IIfcParameterizedProfileDef : IIfcProfileDef { IIfcAxis2Placement2D Position { get; set; } }
    public interface IIfcRectangleProfileDef : IIfcParameterizedProfileDef { IfcPositiveLengthMeasure XDim { get; set; } IfcPositiveLengthMeasure YDim { get; set; } }
    public interface IIfcArbitraryClosedProfileDef : IIfcProfileDef { IIfcCurve OuterCurve { get; set; } }
    public interface IIfcArbitraryOpenProfileDef : IIfcProfileDef { IIfcBoundedCurve Curve { get; set; } }
    public interface IIfcSolidModel : IIfcGeometricRepresentationItem, IIfcBooleanOperand { }
    public interface IIfcSweptAreaSolid : IIfcSolidModel { IIfcProfileDef SweptArea { get; set; } IIfcAxis2Placement3D Position { get; set; } }
    public interface IIfcExtrudedAreaSolid : IIfcSweptAreaSolid { IIfcDirection ExtrudedDirection { get; set; } IfcPositiveLengthMeasure Depth { get; set; } }
    public interface IIfcHalfSpaceSolid : IIfcGeometricRepresentationItem, IIfcBooleanOperand { }
    public interface IIfcBooleanResult : IIfcGeometricRepresentationItem, IIfcBooleanOperand { IfcBooleanOperator Operator { get; set; } IIfcBooleanOperand FirstOperand { get; set; } IIfcBooleanOperand SecondOperand { get; set; } }
    public interface IIfcShellBasedSurfaceModel : IIfcGeometricRepresentationItem { }
    public interface IIfcFaceBasedSurfaceModel : IIfcGeometricRepresentationItem, IIfcSurfaceOrFaceSurface { IItemSet<IIfcConnectedFaceSet> FbsmFaces { get; } }
    public interface IIfcTopologicalRepresentationItem : IIfcRepresentationItem { }
    public interface IIfcLoop : IIfcTopologicalRepresentationItem { }
    public interface IIfcPolyLoop : IIfcLoop { IItemSet<IIfcCartesianPoint> Polygon { get; } }
    public interface IIfcFaceBound : IIfcTopologicalRepresentationItem { IIfcLoop Bound { get; set; } bool Orientation { get; set; } }
    public interface IIfcFaceOuterBound : IIfcFaceBound { }
    public interface IIfcFace : IIfcTopologicalRepresentationItem { IItemSet<IIfcFaceBound> Bounds { get; } }
    public interface IIfcFaceSurface : IIfcFace, IIfcSurfaceOrFaceSurface { IIfcSurface FaceSurface { get; set; } bool SameSense { get; set; } }
    public interface IIfcConnectedFaceSet : IIfcTopologicalRepresentationItem { IItemSet<IIfcFace> CfsFaces { get; } }
    public interface IIfcConnectionGeometry : IPersistEntity { }
    public interface IIfcConnectionSurfaceGeometry : IIfcConnectionGeometry { IIfcSurfaceOrFaceSurface SurfaceOnRelatingElement { get; set; } IIfcSurfaceOrFaceSurface SurfaceOnRelatedElement { get; set; } }
}
