// Stands in for the C++ runtime glue that the C++/CLI compiler links into the geometry engine
// (standard library types, the CRT startup state, the module load/unload support classes):
// declarations only, so that Xbim.Geometry.Engine's Module1 compiles.
using System;

public enum __scrt_native_startup_state
{
    uninitialized
}

// The gcroot holding LanguageSupport's failure message (a GCHandle in its first 8 bytes).
public struct StringRoot { }

namespace std
{
    public struct an { }
    public struct cz { }
    public struct da
    {
        public struct _Bxty { }
    }
}

namespace CrtImplementationDetails
{
    public struct LanguageSupport { }

    public enum Progress
    {
        NotStarted
    }

    // Its Module is the engine's module (Module1.GetThisModuleHandle).
    public class ThisModule { }

    public class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message) { }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
        }
    }

    // Runs the handlers registered through Module1.RegisterModuleUninitializer when the module is unloaded.
    public class ModuleUninitializer
    {
        public static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        public void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }
}
