/*
 * Gathers static native-interop helpers and the startup and shutdown bookkeeping for this mixed
 * native and managed module. Most members are one-line wrappers: they cast a typed native pointer
 * to its base type and forward it to a shared routine. Exception types go to bfd, shapes go to
 * ajl, and raw sizes and addresses go to beq and ber. The load path in bdd raises the counter ahg
 * before calling bcv. The unload path in bcz, or the failure path in bda, lowers ahg, runs bcw,
 * and calls bcy once the count reaches zero. A GCHandle-backed StringRoot holds the message that
 * is reported if loading fails.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CrtImplementationDetails;

internal partial class Module1
{
	/// <summary>
	/// Native entry point; its bool result is marshalled as a single byte, and the one-argument aky
	/// overload below calls it.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool aky(BRepCheck_Analyzer* p0, TopoDS_Shape* p1);

	/// <summary>
	/// Passes the size straight to beq and returns its pointer unchanged; awr, awt, awv and awx
	/// repeat this, and the void* wrappers such as aie do the same with ber.
	/// </summary>
	internal unsafe static void* aid(ulong theSize)
	{
		return beq(theSize);
	}

	internal unsafe static void aie(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void aij(TopLoc_Location* e)
	{
		aih((TopLoc_SListOfItemLocation*)e);
	}

	/// <summary>
	/// Each Standard_* and StdFail wrapper in this class reinterprets its argument as the
	/// Standard_Failure base and hands it to bfd, so they all share one routine.
	/// </summary>
	internal unsafe static void aik(Standard_DomainError* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void aim(Standard_RangeError* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void aip(Standard_OutOfRange* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void air(Standard_ConstructionError* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void ait(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void aiu(gp_VectorWithNullMagnitude* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void aix(Standard_NoSuchObject* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void ajf(Standard_ProgramError* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void aju(Standard_TypeMismatch* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void aka(Standard_DimensionError* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void akc(Standard_DimensionMismatch* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void akg(void* theAddress)
	{
		ber(theAddress);
	}

	/// <summary>
	/// First runs the two-argument akr on the vertex, then bfm with the point and tolerance, always
	/// in that order.
	/// </summary>
	internal unsafe static void akr(BRep_Builder* e, TopoDS_Vertex* V, gp_Pnt* P, double Tol)
	{
		akr(e, V);
		bfm(e, V, P, Tol);
	}

	/// <summary>
	/// Each TopoDS wrapper here casts to the TopoDS_Shape base and calls ajl, so vertices, edges,
	/// wires, faces, shells, solids and compounds share one routine.
	/// </summary>
	internal unsafe static void aks(TopoDS_Vertex* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	internal unsafe static void akt(TopoDS_Face* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	internal unsafe static void aku(TopoDS_Wire* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	internal unsafe static void akv(TopoDS_Edge* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	/// <summary>
	/// Passes the same address twice, once as the analyzer and once reinterpreted as the shape
	/// argument of the native aky.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool aky(BRepCheck_Analyzer* e)
	{
		return aky(e, (TopoDS_Shape*)e);
	}

	internal unsafe static void akz(TopoDS_Compound* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	internal unsafe static void ala(BRepBuilderAPI_Copy* e)
	{
		alc((BRepBuilderAPI_ModifyShape*)e);
	}

	internal unsafe static void aln(TopoDS_Shell* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	/// <summary>
	/// Reads the first 8 bytes of the handle as a raw pointer and returns it as a Standard_Failure,
	/// without checking for null.
	/// </summary>
	internal unsafe static Standard_Failure* anc(opencascade.Handle_Standard_Failure* e)
	{
		return (Standard_Failure*)(*(long*)e);
	}

	internal unsafe static void anu(std.cz* e)
	{
	}

	internal unsafe static void aoh(std.da._Bxty* e)
	{
	}

	/// <summary>
	/// Ignores e and returns the fixed value 9223372036854775807, which equals long.MaxValue.
	/// </summary>
	internal unsafe static ulong aoj(std.an* e)
	{
		return 9223372036854775807uL;
	}

	internal unsafe static void aow(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void aph(Standard_NullObject* e)
	{
		bfd((Standard_Failure*)e);
	}

	/// <summary>
	/// Zeroes the first 8 bytes of the object and returns the same pointer, so the call can be
	/// chained.
	/// </summary>
	internal unsafe static opencascade.fi* aqc(opencascade.fi* e)
	{
		*(long*)e = 0L;
		return e;
	}

	internal unsafe static void are(StdFail_NotDone* e)
	{
		bfd((Standard_Failure*)e);
	}

	internal unsafe static void asa(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void atv(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void avd(void* theAddress)
	{
		ber(theAddress);
	}

	/// <summary>
	/// Builds its result bit by bit: bit 1 clear gives 4, bit 2 clear adds 2, bit 8 adds 8, and bit
	/// 4 adds 16. For example, _Mode 0 gives 6, _Mode 1 gives 2, and _Mode 6 gives 4|16 = 20.
	/// </summary>
	internal static int awb(int _Mode)
	{
		int result;
		if ((_Mode & 1) != 0)
		{
			result = 0;
		}
		else
		{
			result = 4;
		}
		if ((_Mode & 2) == 0)
		{
			result |= 2;
		}
		if ((_Mode & 8) != 0)
		{
			result |= 8;
		}
		if ((_Mode & 4) != 0)
		{
			result |= 16;
		}
		return result;
	}

	internal unsafe static void awo(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void* awr(ulong theSize)
	{
		return beq(theSize);
	}

	internal unsafe static void aws(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void* awt(ulong theSize)
	{
		return beq(theSize);
	}

	internal unsafe static void awu(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void* awv(ulong theSize)
	{
		return beq(theSize);
	}

	internal unsafe static void aww(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void* awx(ulong theSize)
	{
		return beq(theSize);
	}

	internal unsafe static void awy(void* theAddress)
	{
		ber(theAddress);
	}

	/// <summary>
	/// Always returns true, whatever the indicator or force flag.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axc(XbimProgressIndicator* e, [MarshalAs(UnmanagedType.U1)] bool force)
	{
		return true;
	}

	internal unsafe static void axi(OSD_Timer* e)
	{
		bny((OSD_Chronometer*)e);
	}

	internal unsafe static void axo(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void axq(BRepClass3d_SClassifier* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	internal unsafe static void axr(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void ayh(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void aym(TopoDS_Solid* e)
	{
		ajl((TopoDS_Shape*)e);
	}

	internal unsafe static void ayv(math_FunctionSetWithDerivatives* e)
	{
		bpf((math_FunctionSet*)e);
	}

	internal unsafe static void azs(void* theAddress)
	{
		ber(theAddress);
	}

	internal unsafe static void azy(void* theAddress)
	{
		ber(theAddress);
	}

	/// <summary>
	/// Rebuilds the GCHandle stored in agv and returns it boxed; it returns null when agv is null.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ValueType bbm()
	{
		if (agv != null)
		{
			return GCHandle.FromIntPtr(new IntPtr(agv));
		}
		return null;
	}

	/// <summary>
	/// Clears agv before handing the new value to bbo.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void bbn(object value)
	{
		agv = null;
		bbo(value);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool bbr()
	{
		return bbp() != null;
	}

	/// <summary>
	/// On the first call no object exists yet, so bbs creates one and resets agw; agw then goes
	/// from 0 to 1. Later calls only increment it.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void bbs()
	{
		if (!bbr())
		{
			bbn(new object());
			agw = 0;
		}
		agw++;
	}

	/// <summary>
	/// Each bbt must pair with an earlier bbs; when the count falls back to 0, bbq runs.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void bbt()
	{
		agw--;
		if (agw == 0)
		{
			bbq();
		}
	}

	/// <summary>
	/// Raises the reference count, then reports whether the shared object now exists; bbv is the
	/// matching release.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool bbu()
	{
		bbs();
		return bbr();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void bbv()
	{
		bbt();
	}

	/// <summary>
	/// Allocates 256 bytes, room for 32 eight-byte entries, and sets begin equal to end to mark an
	/// empty list. It returns 1 only when bbu succeeds.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (bbu())
		{
			__onexitbegin_m = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size_m = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Unlike _initatexit_m, this returns 1 even when bbu fails and no list is allocated.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_app_domain()
	{
		if (bbu())
		{
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// True only for stored reasons greater than 1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		return __scrt_native_dllmain_reason > 1;
	}

	[SecuritySafeCritical]
	internal unsafe static int bcc(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool bcf()
	{
		bool result;
		// Succeeds at once when bcd() holds and ahf is clear.
		if (bcd() && !ahf)
		{
			result = true;
		}
		else
		{
			// When the first branch fails, this also requires ahl to be false and the native
			// startup state to be uninitialized.
			result = bce() && !ahl && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool bcg()
	{
		return ahd;
	}

	/// <summary>
	/// bci through bco each reset one field to its starting value, with no other effect.
	/// </summary>
	internal static void bci()
	{
		ahh = 0;
	}

	internal static void bcj()
	{
		agy = 0;
	}

	internal static void bck()
	{
		ahj = false;
	}

	internal static void bcl()
	{
		ahk = Progress.NotStarted;
	}

	internal static void bcm()
	{
		aha = Progress.NotStarted;
	}

	internal static void bcn()
	{
		ahm = Progress.NotStarted;
	}

	internal static void bco()
	{
		ahc = Progress.NotStarted;
	}

	/// <summary>
	/// The message is stored before bch runs, so a failure inside bch is reported with this text.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static void bcq(LanguageSupport* e)
	{
		SetRootString((StringRoot*)e, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		bch();
	}

	/// <summary>
	/// The message is set first so that a failure during registration is reported with it; once
	/// registered, bcz runs on unload.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void bcu(LanguageSupport* e)
	{
		SetRootString((StringRoot*)e, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(bcz);
	}

	[SecurityCritical]
	internal static void bcw()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks and clears ahf. Only when ahi was set does it call _cexit and return
	/// the native startup state to uninitialized. Afterwards ahl is false, so bcf's result depends
	/// only on bcd, bce and that state.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int bcx(void* cookie)
	{
		_exit_callback();
		ahf = false;
		if (ahi)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			ahi = false;
		}
		ahl = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	[SecurityCritical]
	internal static void bcz(object sender, EventArgs e)
	{
		// Needs ahh non-zero, and the Interlocked.Exchange lets only the first caller through
		// until bcj resets agy to 0. For example, if ahg is 2, it drops to 1 and bcy is skipped.
		if (ahh != 0 && Interlocked.Exchange(ref agy, 1) == 0)
		{
			int remaining = Interlocked.Decrement(ref ahg);
			bcw();
			if (remaining == 0)
			{
				bcy();
			}
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void bda(LanguageSupport* e, Exception innerException)
	{
		try
		{
			// Undoes the increment made in bdd. Any error from this cleanup is thrown together
			// with the original exception through ThrowNestedModuleLoadException.
			int remaining = Interlocked.Decrement(ref ahg);
			bcw();
			if (remaining == 0)
			{
				bcy();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			// Non-Exception throws reach here and are reported with a null nested exception.
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	[SecurityCritical]
	internal unsafe static LanguageSupport* bdb(LanguageSupport* e)
	{
		AllocStringRoot((StringRoot*)e);
		return e;
	}

	[SecurityCritical]
	internal unsafe static void bdc(LanguageSupport* e)
	{
		FreeStringRoot((StringRoot*)e);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void bdd(LanguageSupport* e)
	{
		// The increment sits in a finally inside a constrained region, so ahg and countRaised
		// change together. The catch blocks undo the count only when countRaised is set.
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		bool countRaised = false;
		try
		{
			// Sets the message before any work, so GetRootString reports it if a later step throws.
			SetRootString((StringRoot*)e, "The C++ module failed to load.\n");
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref ahg);
				countRaised = true;
			}
			// Runs only after ahg has been raised; if bcv throws, the handlers below undo the
			// count before reporting.
			bcv(e);
		}
		catch (Exception innerException)
		{
			// bda may itself throw a nested load exception, in which case the plain
			// ModuleLoadException below is never reached.
			if (countRaised)
			{
				bda(e, innerException);
			}
			ThrowModuleLoadException(GetRootString((StringRoot*)e), innerException);
		}
		catch
		{
			if (countRaised)
			{
				bda(e, null);
			}
			ThrowModuleLoadException(GetRootString((StringRoot*)e), null);
		}
	}

	[SecuritySafeCritical]
	internal unsafe static string GetRootString(StringRoot* e)
	{
		// The first 8 bytes of StringRoot hold a GCHandle. It exists only between AllocStringRoot,
		// which allocates it with a null target, and FreeStringRoot, which frees it and zeroes the
		// slot. GetRootString and SetRootString must only be called inside that span.
		GCHandle handle = (GCHandle)new IntPtr(*(long*)e);
		return (string)handle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static StringRoot* SetRootString(StringRoot* e, string t)
	{
		// Replaces the target of the existing handle without allocating a new one; AllocStringRoot
		// must have run first.
		GCHandle handle = (GCHandle)new IntPtr(*(long*)e);
		handle.Target = t;
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeStringRoot(StringRoot* e)
	{
		// Zeroing the slot after Free leaves no stale handle value behind for a later
		// GetRootString.
		GCHandle handle = (GCHandle)new IntPtr(*(long*)e);
		handle.Free();
		*(long*)e = 0L;
	}

	/// <summary>
	/// Allocates a normal GCHandle with a null target and stores its address in the first 8 bytes
	/// of the StringRoot.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static StringRoot* AllocStringRoot(StringRoot* e)
	{
		*(long*)e = (long)((IntPtr)GCHandle.Alloc(null)).ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
	{
		// Treats the pointer value as a 32-bit metadata token, resolves it against this module,
		// and returns the method's native entry point.
		return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer().ToPointer();
	}
}
