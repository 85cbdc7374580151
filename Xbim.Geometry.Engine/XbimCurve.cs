using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xbim.Common.Geometry;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using opencascade;

namespace Xbim.Geometry;

internal partial class XbimCurve : XbimGeometryObject, IXbimCurve
{
	/// <summary>
	/// Stored as nint so that InstanceCleanup can swap it atomically.
	/// </summary>
	private nint ptrContainer;

	private unsafe ae* pCurve
	{
		get
		{
			return (ae*)((IntPtr)ptrContainer).ToPointer();
		}
		set
		{
			nint value2 = new IntPtr((void*)value);
			ptrContainer = value2;
		}
	}

	public override bool IsSet => false;

	public override XbimGeometryObjectType GeometryType => XbimGeometryObjectType.XbimCurveType;

	private unsafe void InstanceCleanup()
	{
		// Swapping in zero first means the native curve is released at most once, even if Dispose
		// repeats or races the finalizer.
		nint num = Interlocked.Exchange(ref ptrContainer, IntPtr.Zero);
		IntPtr value = num;
		if (num != IntPtr.Zero)
		{
			ae* theCurve = (ae*)value.ToPointer();
			if (theCurve != null)
			{
				Module1.apo(theCurve, 1u);
			}
		}
		GC.SuppressFinalize(this);
	}

	private void Init(IIfcCurve curve)
	{
		// The rational B-spline case must stay above IIfcBSplineCurveWithKnots, because in IFC4 it
		// is a subtype and the first matching case wins. Unlisted types throw.
		switch (curve)
		{
		case IIfcPolyline curve2:
			Init(curve2);
			break;
		case IIfcCircle curve3:
			Init(curve3);
			break;
		case IIfcEllipse curve4:
			Init(curve4);
			break;
		case IIfcTrimmedCurve curve5:
			Init(curve5);
			break;
		case IIfcLine curve6:
			Init(curve6);
			break;
		case IIfcRationalBSplineCurveWithKnots curve7:
			Init(curve7);
			break;
		case IIfcBSplineCurveWithKnots curve8:
			Init(curve8);
			break;
		case IIfcOffsetCurve3D curve9:
			Init(curve9);
			break;
		case IIfcPcurve curve10:
			Init(curve10);
			break;
		default:
			throw new Exception($"Unsupported Curve Type {curve.GetType().Name}");
		}
	}

	public override IXbimGeometryObject Transform(XbimMatrix3D matrix3D)
	{
		throw new Exception("Tranformation of curves is not currently supported");
	}

	public override IXbimGeometryObject TransformShallow(XbimMatrix3D matrix3D)
	{
		throw new Exception("TransformShallow of curves is not currently supported");
	}

	private void Destructor()
	{
		InstanceCleanup();
	}

	private void Finalizer()
	{
		InstanceCleanup();
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool explicitDisposing)
	{
		// Both paths release the native curve first. The base Dispose runs in finally, so it still
		// runs if the release throws.
		if (explicitDisposing)
		{
			try
			{
				Destructor();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			try
			{
				Finalizer();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}

	/// <summary>
	/// Returns the raw pointer, which is null after cleanup.
	/// </summary>
	public unsafe ae* op_Implicit()
	{
		return pCurve;
	}

	public virtual bool Is3D => true;
}
