/*
 * Wraps a native curve stored as an address in ptrContainer, built from an IFC curve by a per-type
 * Init overload. Disposal and finalization both go through InstanceCleanup, which swaps the
 * address to zero and releases it through Module1.apo. The Transform methods are not supported and
 * always throw.
 */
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
	/// Zero means no curve is held, either because none was built yet or because it has already
	/// been released.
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
			ptrContainer = new IntPtr(value);
		}
	}

	public override bool IsSet => false;

	public override XbimGeometryObjectType GeometryType => XbimGeometryObjectType.XbimCurveType;

	private unsafe void InstanceCleanup()
	{
		// The atomic swap lets only one caller see the old address, so the curve is released at
		// most once even if dispose and the finalizer overlap.
		nint previous = Interlocked.Exchange(ref ptrContainer, IntPtr.Zero);
		if (previous != IntPtr.Zero)
		{
			ae* theCurve = (ae*)((IntPtr)previous).ToPointer();
			if (theCurve != null)
			{
				Module1.apo(theCurve, 1u);
			}
		}
		GC.SuppressFinalize(this);
	}

	private void Init(IIfcCurve curve)
	{
		// Cases are tested top to bottom, so the rational B-spline case must stay ahead of the
		// general B-spline case it specialises. A null curve matches no case and fails in the
		// default's GetType call.
		switch (curve)
		{
		case IIfcPolyline polyline:
			Init(polyline);
			break;
		case IIfcCircle circle:
			Init(circle);
			break;
		case IIfcEllipse ellipse:
			Init(ellipse);
			break;
		case IIfcTrimmedCurve trimmedCurve:
			Init(trimmedCurve);
			break;
		case IIfcLine line:
			Init(line);
			break;
		case IIfcRationalBSplineCurveWithKnots rationalBSplineCurve:
			Init(rationalBSplineCurve);
			break;
		case IIfcBSplineCurveWithKnots bSplineCurve:
			Init(bSplineCurve);
			break;
		case IIfcOffsetCurve3D offsetCurve:
			Init(offsetCurve);
			break;
		case IIfcPcurve pcurve:
			Init(pcurve);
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
		// Both branches end in InstanceCleanup, and the finally blocks make sure the base class is
		// disposed even if cleanup throws.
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
	/// Returns null once the curve has been cleaned up.
	/// </summary>
	public unsafe ae* op_Implicit()
	{
		return pCurve;
	}

	public virtual bool Is3D => true;
}
