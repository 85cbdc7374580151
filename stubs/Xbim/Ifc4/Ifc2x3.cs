// Stand-in for the xBIM toolkit's Xbim.Ifc2x3 schema classes that the program names. IFC2x3 files
// are read into the IFC4 classes (the attributes read sit at the same positions), except that the
// classes below are used for their entities; the Ifc2x3 interfaces extend the IFC4 ones.
namespace Xbim.Ifc2x3.Interfaces
{
    public interface IIfcProduct : Xbim.Ifc4.Interfaces.IIfcProduct { }
    public interface IIfcProject : Xbim.Ifc4.Interfaces.IIfcProject { }
    public interface IIfcSite : Xbim.Ifc4.Interfaces.IIfcSite, IIfcProduct { }
    public interface IIfcBuildingStorey : Xbim.Ifc4.Interfaces.IIfcBuildingStorey, IIfcProduct { }
    public interface IIfcOrganization : Xbim.Ifc4.Interfaces.IIfcOrganization { }
    public interface IIfcProductDefinitionShape : Xbim.Ifc4.Interfaces.IIfcProductDefinitionShape { }
    public interface IIfcCartesianPoint : Xbim.Ifc4.Interfaces.IIfcCartesianPoint { }
    public interface IIfcSolidModel : Xbim.Ifc4.Interfaces.IIfcSolidModel { }
    public interface IIfcBooleanResult : Xbim.Ifc4.Interfaces.IIfcBooleanResult { }
    public interface IIfcFaceBasedSurfaceModel : Xbim.Ifc4.Interfaces.IIfcFaceBasedSurfaceModel { }
    public interface IIfcShellBasedSurfaceModel : Xbim.Ifc4.Interfaces.IIfcShellBasedSurfaceModel { }
    public interface IIfcHalfSpaceSolid : Xbim.Ifc4.Interfaces.IIfcHalfSpaceSolid { }
    public interface IIfcMappedItem : Xbim.Ifc4.Interfaces.IIfcMappedItem { }
}

namespace Xbim.Ifc2x3.Kernel
{
    public class IfcProject : Xbim.Ifc4.Kernel.IfcProject { }
}

namespace Xbim.Ifc2x3.ProductExtension
{
    public abstract class IfcFeatureElement : Xbim.Ifc4.ProductExtension.IfcFeatureElement { }
}

namespace Xbim.Ifc2x3.GeometryResource
{
    public class IfcAxis2Placement3D : Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D { }
}

namespace Xbim.Ifc2x3.GeometricConstraintResource
{
    public class IfcLocalPlacement : Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement { }
}

namespace Xbim.Ifc2x3.ExternalReferenceResource
{
    public class IfcClassificationReference : Xbim.Ifc4.ExternalReferenceResource.IfcClassificationReference { }
}
