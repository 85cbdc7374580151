// Stands in for the OpenCascade C++ classes that the native half of the geometry engine is built on
// (and the engine's own native XbimProgressIndicator): opaque value types, declared only so that
// Xbim.Geometry.Engine's pointers to them compile. Their data lives in the engine's native library, absent here.

public struct BRepBuilderAPI_Copy { }
public struct BRepBuilderAPI_ModifyShape { }
public struct BRepCheck_Analyzer { }
public struct BRepClass3d_SClassifier { }
public struct BRep_Builder { }
public struct gp_Pnt { }
public struct gp_VectorWithNullMagnitude { }
public struct math_FunctionSet { }
public struct math_FunctionSetWithDerivatives { }
public struct OSD_Chronometer { }
public struct OSD_Timer { }
public struct Standard_ConstructionError { }
public struct Standard_DimensionError { }
public struct Standard_DimensionMismatch { }
public struct Standard_DomainError { }
public struct Standard_Failure { }
public struct Standard_NoSuchObject { }
public struct Standard_NullObject { }
public struct Standard_OutOfRange { }
public struct Standard_ProgramError { }
public struct Standard_RangeError { }
public struct Standard_TypeMismatch { }
public struct StdFail_NotDone { }
public struct TopLoc_Location { }
public struct TopLoc_SListOfItemLocation { }
public struct TopoDS_Compound { }
public struct TopoDS_Edge { }
public struct TopoDS_Face { }
public struct TopoDS_Shape { }
public struct TopoDS_Shell { }
public struct TopoDS_Solid { }
public struct TopoDS_Vertex { }
public struct TopoDS_Wire { }
public struct XbimProgressIndicator { }

namespace opencascade
{
    // Instances of OpenCascade's handle template (one pointer wide): ae holds the engine's curve,
    // Handle_Standard_Failure a Standard_Failure, fi another handle.
    public struct ae { }
    public struct Handle_Standard_Failure { }
    public struct fi { }
}
