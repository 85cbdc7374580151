/*
 * Abstract base for geometry collections, carrying a caller-defined Tag alongside abstract
 * transform, trim, count and mesh operations.
 */
using Xbim.Common.Geometry;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Geometry;

internal abstract class XbimSetObject
{
	/// <summary>
	/// Holds any caller-supplied object; the class never reads it.
	/// </summary>
	private object tag;

	public virtual object Tag
	{
		get
		{
			return tag;
		}
		set
		{
			tag = value;
		}
	}

	public abstract IXbimGeometryObject Transformed(IIfcCartesianTransformationOperator transformation);

	public abstract IXbimGeometryObject Moved(IIfcObjectPlacement objectPlacement);

	public abstract IXbimGeometryObject Moved(IIfcPlacement placement);

	public abstract IXbimGeometryObject Trim();

	public abstract int Count { get; }

	public abstract void Mesh(IXbimMeshReceiver mesh, double precision, double deflection, double angle);
}
