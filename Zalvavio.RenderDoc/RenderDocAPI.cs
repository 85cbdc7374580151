/*
 * Exposes the RenderDoc in-application capture API to managed code through one instance built
 * during type initialisation. The constructor calls RENDERDOC_GetAPI in renderdoc.dll, copies the
 * returned table of native function pointers into RENDERDOC_API_1_1_2, and wraps the pointers it
 * needs in Cdecl delegates held in private fields. Each public method forwards its arguments to
 * one of those delegates and hands back the native result unchanged, with no checks of its own.
 * The enums supply the option ids, key codes, overlay flags and version numbers that these calls
 * pass as uint values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalvavio.RenderDoc
{
    /// <summary>
    /// Mirror of the native table of function pointers, read in declaration order by
    /// Marshal.PtrToStructure. The field order is the table's layout, so every entry must stay in
    /// place even where the class binds no delegate to it. Removing or reordering one shifts the
    /// offset of every later pointer, and the wrong functions get bound. Each field is
    /// pointer-sized, so Pack = 1 leaves the offsets the same as natural alignment would.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RENDERDOC_API_1_1_2
    {
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_GetAPIVersion;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_SetCaptureOptionU32;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_SetCaptureOptionF32;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_GetCaptureOptionU32;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_GetCaptureOptionF32;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_SetFocusToggleKeys;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_SetCaptureKeys;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_GetOverlayBits;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_MaskOverlayBits;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_Shutdown;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_UnloadCrashHandler;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_SetCaptureFilePathTemplate;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_GetCaptureFilePathTemplate;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_GetNumCaptures;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_GetCapture;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_TriggerCapture;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_IsTargetControlConnected;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_LaunchReplayUI;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_SetActiveWindow;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_StartFrameCapture;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_IsFrameCapturing;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_EndFrameCapture;
        /// <summary>
        /// Last entry read from the table, so the native side must return a table at least this
        /// long for the requested version.
        /// </summary>
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pRENDERDOC_TriggerMultiFrameCapture;
    }

    /// <summary>
    /// Option ids passed as the first argument of the capture option getters and setters.
    /// APIValidation and DebugDeviceMode share the value 2, so both names select the same option,
    /// and ToString of that value may return either name.
    /// </summary>
    public enum RENDERDOC_CaptureOption : uint
    {
        eRENDERDOC_Option_AllowVSync = 0,

        eRENDERDOC_Option_AllowFullscreen = 1,

        eRENDERDOC_Option_APIValidation = 2,
        eRENDERDOC_Option_DebugDeviceMode = 2,

        eRENDERDOC_Option_CaptureCallstacks = 3,

        eRENDERDOC_Option_CaptureCallstacksOnlyDraws = 4,

        eRENDERDOC_Option_DelayForDebugger = 5,

        eRENDERDOC_Option_VerifyMapWrites = 6,

        eRENDERDOC_Option_HookIntoChildren = 7,

        eRENDERDOC_Option_RefAllResources = 8,

        eRENDERDOC_Option_SaveAllInitials = 9,

        eRENDERDOC_Option_CaptureAllCmdLists = 10,

        eRENDERDOC_Option_DebugOutputMute = 11,
    };

    /// <summary>
    /// Members after eRENDERDOC_Key_NonPrintable take implicit values counting up from 0x100.
    /// Divide is 0x101, F1 is 0x105, F12 is 0x110, Pause is 0x11A and Max is 0x11B. Inserting or
    /// reordering a member there changes the code sent to the native side for every later key.
    /// </summary>
    public enum RENDERDOC_InputButton : uint
    {
        // '0' - '9' matches ASCII values
        eRENDERDOC_Key_0 = 0x30,
        eRENDERDOC_Key_1 = 0x31,
        eRENDERDOC_Key_2 = 0x32,
        eRENDERDOC_Key_3 = 0x33,
        eRENDERDOC_Key_4 = 0x34,
        eRENDERDOC_Key_5 = 0x35,
        eRENDERDOC_Key_6 = 0x36,
        eRENDERDOC_Key_7 = 0x37,
        eRENDERDOC_Key_8 = 0x38,
        eRENDERDOC_Key_9 = 0x39,

        // 'A' - 'Z' matches ASCII values
        eRENDERDOC_Key_A = 0x41,
        eRENDERDOC_Key_B = 0x42,
        eRENDERDOC_Key_C = 0x43,
        eRENDERDOC_Key_D = 0x44,
        eRENDERDOC_Key_E = 0x45,
        eRENDERDOC_Key_F = 0x46,
        eRENDERDOC_Key_G = 0x47,
        eRENDERDOC_Key_H = 0x48,
        eRENDERDOC_Key_I = 0x49,
        eRENDERDOC_Key_J = 0x4A,
        eRENDERDOC_Key_K = 0x4B,
        eRENDERDOC_Key_L = 0x4C,
        eRENDERDOC_Key_M = 0x4D,
        eRENDERDOC_Key_N = 0x4E,
        eRENDERDOC_Key_O = 0x4F,
        eRENDERDOC_Key_P = 0x50,
        eRENDERDOC_Key_Q = 0x51,
        eRENDERDOC_Key_R = 0x52,
        eRENDERDOC_Key_S = 0x53,
        eRENDERDOC_Key_T = 0x54,
        eRENDERDOC_Key_U = 0x55,
        eRENDERDOC_Key_V = 0x56,
        eRENDERDOC_Key_W = 0x57,
        eRENDERDOC_Key_X = 0x58,
        eRENDERDOC_Key_Y = 0x59,
        eRENDERDOC_Key_Z = 0x5A,

        eRENDERDOC_Key_NonPrintable = 0x100,

        eRENDERDOC_Key_Divide,
        eRENDERDOC_Key_Multiply,
        eRENDERDOC_Key_Subtract,
        eRENDERDOC_Key_Plus,

        eRENDERDOC_Key_F1,
        eRENDERDOC_Key_F2,
        eRENDERDOC_Key_F3,
        eRENDERDOC_Key_F4,
        eRENDERDOC_Key_F5,
        eRENDERDOC_Key_F6,
        eRENDERDOC_Key_F7,
        eRENDERDOC_Key_F8,
        eRENDERDOC_Key_F9,
        eRENDERDOC_Key_F10,
        eRENDERDOC_Key_F11,
        eRENDERDOC_Key_F12,

        eRENDERDOC_Key_Home,
        eRENDERDOC_Key_End,
        eRENDERDOC_Key_Insert,
        eRENDERDOC_Key_Delete,
        eRENDERDOC_Key_PageUp,
        eRENDERDOC_Key_PageDn,

        eRENDERDOC_Key_Backspace,
        eRENDERDOC_Key_Tab,
        eRENDERDOC_Key_PrtScrn,
        eRENDERDOC_Key_Pause,

        eRENDERDOC_Key_Max,
    };

    /// <summary>
    /// Single-bit flags meant to be combined with OR. Default works out to 0xF, the four flags
    /// above, and All works out to 0xFFFFFFFF. The (uint) cast keeps the complement inside the
    /// enum's uint range.
    /// </summary>
    public enum RENDERDOC_OverlayBits : uint
    {
        eRENDERDOC_Overlay_Enabled = 0x1,

        eRENDERDOC_Overlay_FrameRate = 0x2,

        eRENDERDOC_Overlay_FrameNumber = 0x4,

        eRENDERDOC_Overlay_CaptureList = 0x8,

        // Default values for the overlay mask
        eRENDERDOC_Overlay_Default = (eRENDERDOC_Overlay_Enabled | eRENDERDOC_Overlay_FrameRate | eRENDERDOC_Overlay_FrameNumber | eRENDERDOC_Overlay_CaptureList),

        // Enable all bits
        eRENDERDOC_Overlay_All = ~((uint)0),

        // Disable all bits
        eRENDERDOC_Overlay_None = 0,
    };

    /// <summary>
    /// Each value is major × 10000 + minor × 100 + patch, so 1.1.2 gives 10000 + 100 + 2 = 10102,
    /// and later versions compare as larger numbers.
    /// </summary>
    public enum RENDERDOC_Version : uint
    {
        eRENDERDOC_API_Version_1_0_0 = 10000,    // RENDERDOC_API_1_0_0 = 1 00 00
        eRENDERDOC_API_Version_1_0_1 = 10001,    // RENDERDOC_API_1_0_1 = 1 00 01
        eRENDERDOC_API_Version_1_0_2 = 10002,    // RENDERDOC_API_1_0_2 = 1 00 02
        eRENDERDOC_API_Version_1_1_0 = 10100,    // RENDERDOC_API_1_1_0 = 1 01 00
        eRENDERDOC_API_Version_1_1_1 = 10101,    // RENDERDOC_API_1_1_1 = 1 01 01
        eRENDERDOC_API_Version_1_1_2 = 10102,    // RENDERDOC_API_1_1_2 = 1 01 02
    };

    /// <summary>
    /// The private constructor and the static field allow one instance per AppDomain. Callers reach
    /// every native function through Instance.
    /// </summary>
    public class RenderDocAPI
    {
        /// <summary>
        /// The delegate types below must match the native signatures exactly, including the Cdecl
        /// convention. GetDelegateForFunctionPointer does not check them, so a mismatch shows up
        /// only when the delegate is invoked.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void GETAPIVERSION(
            out int major,
            out int minor,
            out int patch);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SETCAPTUREOPTIONU32(
            RENDERDOC_CaptureOption opt,
            uint val);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SETCAPTUREOPTIONF32(
            RENDERDOC_CaptureOption opt,
            float val);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint GETCAPTUREOPTIONU32(
            RENDERDOC_CaptureOption opt);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate float GETCAPTUREOPTIONF32(
            RENDERDOC_CaptureOption opt);

        /// <summary>
        /// The array is marshaled as a pointer to its first element, each key a 32-bit value. num
        /// tells the native side how many entries to read.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SETFOCUSTOGGLEKEYS(
            RENDERDOC_InputButton[] keys,
            int num);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SETCAPTUREKEYS(
            RENDERDOC_InputButton[] keys,
            int num);

        /// <summary>
        /// With no MarshalAs attribute and the default Ansi character set, the template is passed
        /// as a null-terminated ANSI string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SETCAPTUREFILEPATHTEMPLATE(
            String pathtemplate);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint GETNUMCAPTURES();

        /// <summary>
        /// filename is marshaled as a native ANSI buffer sized from the StringBuilder's capacity,
        /// and its contents are copied back into the builder after the call. pathlength and
        /// timestamp are filled by the native function.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint GETCAPTURE(
            uint idx,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder filename,
            out uint pathlength,
            out ulong timestamp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void TRIGGERCAPTURE();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SETACTIVEWINDOW(
            IntPtr device,
            IntPtr wndHandle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void STARTFRAMECAPTURE(
            IntPtr device,
            IntPtr wndHandle);

        /// <summary>
        /// The native result is returned as a uint rather than converted to bool.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint ISFRAMECAPTURING();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ENDFRAMECAPTURE(
            IntPtr device,
            IntPtr wndHandle);

        /// <summary>
        /// renderdoc.dll is loaded on the first call to this import, which happens inside the
        /// static initialiser. outAPIPointers receives the address of the native function table.
        /// </summary>
        [DllImport("renderdoc.dll", EntryPoint = "RENDERDOC_GetAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern int RENDERDOC_GetAPI(RENDERDOC_Version version, out IntPtr outAPIPointers);

        /// <summary>
        /// This is created during type initialisation. If renderdoc.dll cannot be loaded, or does
        /// not serve the requested API version, the first touch of Instance throws
        /// TypeInitializationException, and every later touch in the same AppDomain throws it too.
        /// </summary>
        private static RenderDocAPI _instance = new RenderDocAPI(RENDERDOC_Version.eRENDERDOC_API_Version_1_1_2);

        /// <summary>
        /// Returns the instance created by the static initialiser. Reading it is what triggers that
        /// initialisation.
        /// </summary>
        public static RenderDocAPI Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Runs once, from the static field initialiser. If any step throws, no instance exists and
        /// the type stays unusable.
        /// </summary>
        private RenderDocAPI(RENDERDOC_Version version)
        {
            IntPtr pAPISetPtr;
            // The requested version must match the layout of RENDERDOC_API_1_1_2, because the
            // returned pointer is read with that struct.
            // A zero result means the host does not serve the requested version; this fails the
            // type initialisation as a missing library does.
            if (RENDERDOC_GetAPI(version, out pAPISetPtr) == 0)
                throw new NotSupportedException("RenderDoc does not support API version " + version);
            // Copies the native table into a managed struct by value. The delegates below are
            // built from this copy, not from the native memory.
            RENDERDOC_API_1_1_2 api = (RENDERDOC_API_1_1_2)Marshal.PtrToStructure(pAPISetPtr, typeof(RENDERDOC_API_1_1_2));
            // init all the exports
            RENDERDOC_GetAPIVersion = (GETAPIVERSION)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_GetAPIVersion, typeof(GETAPIVERSION));
            RENDERDOC_SetCaptureOptionU32 = (SETCAPTUREOPTIONU32)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_SetCaptureOptionU32, typeof(SETCAPTUREOPTIONU32));
            RENDERDOC_SetCaptureOptionF32 = (SETCAPTUREOPTIONF32)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_SetCaptureOptionF32, typeof(SETCAPTUREOPTIONF32));
            RENDERDOC_GetCaptureOptionU32 = (GETCAPTUREOPTIONU32)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_GetCaptureOptionU32, typeof(GETCAPTUREOPTIONU32));
            RENDERDOC_GetCaptureOptionF32 = (GETCAPTUREOPTIONF32)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_GetCaptureOptionF32, typeof(GETCAPTUREOPTIONF32));
            RENDERDOC_SetFocusToggleKeys = (SETFOCUSTOGGLEKEYS)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_SetFocusToggleKeys, typeof(SETFOCUSTOGGLEKEYS));
            RENDERDOC_SetCaptureKeys = (SETCAPTUREKEYS)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_SetCaptureKeys, typeof(SETCAPTUREKEYS));
            RENDERDOC_SetCaptureFilePathTemplate = (SETCAPTUREFILEPATHTEMPLATE)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_SetCaptureFilePathTemplate, typeof(SETCAPTUREFILEPATHTEMPLATE));
            RENDERDOC_GetNumCaptures = (GETNUMCAPTURES)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_GetNumCaptures, typeof(GETNUMCAPTURES));
            RENDERDOC_GetCapture = (GETCAPTURE)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_GetCapture, typeof(GETCAPTURE));
            RENDERDOC_TriggerCapture = (TRIGGERCAPTURE)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_TriggerCapture, typeof(TRIGGERCAPTURE));
            RENDERDOC_SetActiveWindow = (SETACTIVEWINDOW)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_SetActiveWindow, typeof(SETACTIVEWINDOW));
            RENDERDOC_StartFrameCapture = (STARTFRAMECAPTURE)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_StartFrameCapture, typeof(STARTFRAMECAPTURE));
            RENDERDOC_IsFrameCapturing = (ISFRAMECAPTURING)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_IsFrameCapturing, typeof(ISFRAMECAPTURING));
            RENDERDOC_EndFrameCapture = (ENDFRAMECAPTURE)Marshal.GetDelegateForFunctionPointer(api.pRENDERDOC_EndFrameCapture, typeof(ENDFRAMECAPTURE));
        }

        /// <summary>
        /// Each private field holds the delegate built in the constructor, and the public method
        /// beside it forwards to that delegate. GetAPIVersion reports the version the loaded
        /// library actually serves through its three out values.
        /// </summary>
        private GETAPIVERSION RENDERDOC_GetAPIVersion;
        public void GetAPIVersion(out int major, out int minor, out int patch)
        {
            RENDERDOC_GetAPIVersion(out major, out minor, out patch);
        }

        private SETCAPTUREOPTIONU32 RENDERDOC_SetCaptureOptionU32;
        /// <summary>
        /// Sets an integer-valued option, forwarding opt and val to the native function as given.
        /// </summary>
        public void SetCaptureOptionU32(RENDERDOC_CaptureOption opt, uint val)
        {
            RENDERDOC_SetCaptureOptionU32(opt, val);
        }

        private SETCAPTUREOPTIONF32 RENDERDOC_SetCaptureOptionF32;
        /// <summary>
        /// Float counterpart of SetCaptureOptionU32.
        /// </summary>
        public void SetCaptureOptionF32(RENDERDOC_CaptureOption opt, float val)
        {
            RENDERDOC_SetCaptureOptionF32(opt, val);
        }

        private GETCAPTUREOPTIONU32 RENDERDOC_GetCaptureOptionU32;
        /// <summary>
        /// Returns the native value for an integer option unchanged.
        /// </summary>
        public uint GetCaptureOptionU32(RENDERDOC_CaptureOption opt)
        {
            return RENDERDOC_GetCaptureOptionU32(opt);
        }

        private GETCAPTUREOPTIONF32 RENDERDOC_GetCaptureOptionF32;
        public float GetCaptureOptionF32(RENDERDOC_CaptureOption opt)
        {
            return RENDERDOC_GetCaptureOptionF32(opt);
        }

        private SETFOCUSTOGGLEKEYS RENDERDOC_SetFocusToggleKeys;
        /// <summary>
        /// Forwards both arguments without comparing them. The native side reads num entries from
        /// keys, so num should not exceed keys.Length.
        /// </summary>
        public void SetFocusToggleKeys(RENDERDOC_InputButton[] keys, int num)
        {
            RENDERDOC_SetFocusToggleKeys(keys, num);
        }

        private SETCAPTUREKEYS RENDERDOC_SetCaptureKeys;
        /// <summary>
        /// Same contract as SetFocusToggleKeys: num should not exceed the length of keys.
        /// </summary>
        public void SetCaptureKeys(RENDERDOC_InputButton[] keys, int num)
        {
            RENDERDOC_SetCaptureKeys(keys, num);
        }

        private SETCAPTUREFILEPATHTEMPLATE RENDERDOC_SetCaptureFilePathTemplate;
        /// <summary>
        /// The string reaches the native side only through the ANSI conversion noted on the
        /// delegate type.
        /// </summary>
        public void SetCaptureFilePathTemplate(String pathtemplate)
        {
            RENDERDOC_SetCaptureFilePathTemplate(pathtemplate);
        }

        private GETNUMCAPTURES RENDERDOC_GetNumCaptures;
        /// <summary>
        /// Returns the native count unchanged. Valid values for the idx argument of GetCapture
        /// would fall in the range from 0 up to this count minus one.
        /// </summary>
        public uint GetNumCaptures()
        {
            return RENDERDOC_GetNumCaptures();
        }

        private GETCAPTURE RENDERDOC_GetCapture;
        /// <summary>
        /// The caller allocates filename. Its capacity sets the size of the native buffer, so it
        /// should be large enough for the path. The uint result and the out values come straight
        /// from the native function.
        /// </summary>
        public uint GetCapture(uint idx, StringBuilder filename, out uint pathlength, out ulong timestamp)
        {
            return RENDERDOC_GetCapture(idx, filename, out pathlength, out timestamp);
        }

        private TRIGGERCAPTURE RENDERDOC_TriggerCapture;
        /// <summary>
        /// Forwards the call with no arguments and no return value.
        /// </summary>
        public void TriggerCapture()
        {
            RENDERDOC_TriggerCapture();
        }

        private SETACTIVEWINDOW RENDERDOC_SetActiveWindow;
        /// <summary>
        /// Both handles are passed through as raw pointers. IntPtr carries no type, so any handle
        /// value is accepted here.
        /// </summary>
        public void SetActiveWindow(IntPtr device, IntPtr wndHandle)
        {
            RENDERDOC_SetActiveWindow(device, wndHandle);
        }

        private STARTFRAMECAPTURE RENDERDOC_StartFrameCapture;
        /// <summary>
        /// Opens a frame capture for the given device and window handles, passed through unchanged.
        /// </summary>
        public void StartFrameCapture(IntPtr device, IntPtr wndHandle)
        {
            RENDERDOC_StartFrameCapture(device, wndHandle);
        }

        private ISFRAMECAPTURING RENDERDOC_IsFrameCapturing;
        /// <summary>
        /// Returns the native flag as a raw uint. Callers test it against zero rather than
        /// expecting a bool.
        /// </summary>
        public uint IsFrameCapturing()
        {
            return RENDERDOC_IsFrameCapturing();
        }

        private ENDFRAMECAPTURE RENDERDOC_EndFrameCapture;
        /// <summary>
        /// Closes a frame capture, forwarding the device and window handles unchanged. Any error
        /// the native side reports does not reach the caller, since the delegate returns void.
        /// </summary>
        public void EndFrameCapture(IntPtr device, IntPtr wndHandle)
        {
            RENDERDOC_EndFrameCapture(device, wndHandle);
        }
    }
}
