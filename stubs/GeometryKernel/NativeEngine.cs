// Stands in for the native half of the geometry engine that Xbim.Geometry.Engine calls: the native functions and the
// module's native globals, which no shipped file declares. Declarations only: each function is bound
// to the engine's native library (absent here, so nothing of it runs), EncodePointer to kernel32.
using System.Runtime.InteropServices;
using CrtImplementationDetails;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;

internal partial class Module1
{
	internal const string EngineLibrary = "Xbim.Geometry.Engine.Native";

	// Module state of the C++ runtime glue.
	internal unsafe static void* agv;
	internal static int agw;
	internal unsafe static delegate*<void>* __onexitbegin_m;
	internal unsafe static delegate*<void>* __onexitend_m;
	internal static ulong __exit_list_size_m;
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;
	internal unsafe static delegate*<void>* __onexitend_app_domain;
	internal static ulong __exit_list_size_app_domain;
	internal static uint __scrt_native_dllmain_reason;
	internal static __scrt_native_startup_state __scrt_current_native_startup_state;
	internal static int agy;
	internal static int ahg;
	internal static int ahh;
	internal static bool ahd;
	internal static bool ahf;
	internal static bool ahi;
	internal static bool ahj;
	internal static bool ahl;
	internal static Progress aha;
	internal static Progress ahc;
	internal static Progress ahk;
	internal static Progress ahm;

	[DllImport(EngineLibrary)]
	internal unsafe static extern void* beq(ulong theSize);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void ber(void* theAddress);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void aih(TopLoc_SListOfItemLocation* e);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void bfd(Standard_Failure* e);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void akr(BRep_Builder* e, TopoDS_Vertex* V);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void bfm(BRep_Builder* e, TopoDS_Vertex* V, gp_Pnt* P, double Tol);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void ajl(TopoDS_Shape* e);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void alc(BRepBuilderAPI_ModifyShape* e);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void bny(OSD_Chronometer* e);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void bpf(math_FunctionSet* e);

	[DllImport(EngineLibrary)]
	internal unsafe static extern void apo(opencascade.ae* e, uint flags);

	[DllImport(EngineLibrary)]
	internal static extern void bbo(object value);

	[DllImport(EngineLibrary)]
	internal static extern object bbp();

	[DllImport(EngineLibrary)]
	internal static extern void bbq();

	[DllImport(EngineLibrary)]
	internal static extern void bch();

	[DllImport(EngineLibrary)]
	internal unsafe static extern void bcv(LanguageSupport* e);

	[DllImport(EngineLibrary)]
	internal static extern void bcy();

	[DllImport(EngineLibrary)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool bcd();

	[DllImport(EngineLibrary)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool bce();

	[DllImport(EngineLibrary)]
	internal static extern void _app_exit_callback();

	[DllImport(EngineLibrary)]
	internal static extern void _exit_callback();

	[DllImport(EngineLibrary)]
	internal static extern void _cexit();

	[DllImport("kernel32.dll")]
	internal unsafe static extern void* EncodePointer(void* ptr);
}

namespace Xbim.Geometry
{
	// The native builders of the curve, one per IFC curve type that XbimCurve.Init(IIfcCurve) dispatches.
	internal partial class XbimCurve
	{
		/// <summary>
		/// Declared here only as externs bound to the native library, which is absent, so any call
		/// fails to load it. In Xbim.Geometry.Engine, these Init overloads are the engine's own
		/// code that builds the curve from the IFC entity.
		/// </summary>
		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcPolyline curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcCircle curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcEllipse curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcTrimmedCurve curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcLine curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcRationalBSplineCurveWithKnots curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcBSplineCurveWithKnots curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcOffsetCurve3D curve);

		[DllImport(Module1.EngineLibrary)]
		private static extern void Init(IIfcPcurve curve);
	}

	// The native triangulation of the shape, which XbimOccShape.Mesh hands the mesh receiver to.
	internal abstract partial class XbimOccShape
	{
		[DllImport(Module1.EngineLibrary)]
		protected static extern void WriteTriangulation(IXbimMeshReceiver mesh, double precision, double deflection, double angle);
	}
}
