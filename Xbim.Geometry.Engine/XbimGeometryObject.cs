using System;
using Xbim.Common.Geometry;

namespace Xbim.Geometry;

/// <summary>
/// Base of the engine's managed geometry objects. Dispose and the finalizer both reach the
/// overridable Dispose(bool), where each subclass releases its native object.
/// </summary>
internal abstract class XbimGeometryObject : IXbimGeometryObject, IDisposable
{
	public abstract bool IsSet { get; }

	public abstract XbimGeometryObjectType GeometryType { get; }

	public abstract IXbimGeometryObject Transform(XbimMatrix3D matrix3D);

	public abstract IXbimGeometryObject TransformShallow(XbimMatrix3D matrix3D);

	protected virtual void Dispose(bool explicitDisposing)
	{
	}

	public void Dispose()
	{
		Dispose(explicitDisposing: true);
		GC.SuppressFinalize(this);
	}

	~XbimGeometryObject()
	{
		Dispose(explicitDisposing: false);
	}
}
