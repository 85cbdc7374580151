/*
 * Abstract base for OpenCascade-backed shapes, exposing the native TopoDS_Shape pointer. Meshing
 * forwards to WriteTriangulation, and WriteIndex writes each index in the narrowest width that
 * fits the largest index.
 */
using System.IO;
using Xbim.Common.Geometry;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Geometry;

internal abstract partial class XbimOccShape : XbimGeometryObject
{
	public abstract unsafe TopoDS_Shape* op_Implicit();

	/// <summary>
	/// Width depends on maxInt alone: 200 gives 1 byte and 300 gives 2 bytes. index must not exceed
	/// maxInt, or the cast truncates it, and a reader must use the same maxInt.
	/// </summary>
	public static void WriteIndex(BinaryWriter bw, uint index, uint maxInt)
	{
		if (maxInt <= byte.MaxValue)
		{
			bw.Write((byte)index);
		}
		else if (maxInt <= ushort.MaxValue)
		{
			bw.Write((ushort)index);
		}
		else
		{
			bw.Write(index);
		}
	}

	public override bool IsSet => false;

	public virtual void Mesh(IXbimMeshReceiver mesh, double precision, double deflection, double angle)
	{
		WriteTriangulation(mesh, precision, deflection, angle);
	}

	public abstract XbimGeometryObject Transformed(IIfcCartesianTransformationOperator transformation);

	public abstract XbimGeometryObject Moved(IIfcObjectPlacement objectPlacement);

	public abstract XbimGeometryObject Moved(IIfcPlacement placement);
}
