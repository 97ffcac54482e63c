// Stand-in for the C++/CLI runtime's module start-up (the part of msvcm that a mixed DLL links):
// the types and the bookkeeping that the module's start-up functions use. The host's CLR
// runs that start-up for a mixed DLL; under Mono nothing calls it.
using System;
using System.Runtime.InteropServices;

namespace CppImplementationDetails
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct ModuleLock { }
    [StructLayout(LayoutKind.Sequential, Size = 256)] public struct NameBuffer { }   // a char[256]
}

namespace CrtImplementationDetails
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct LanguageSupport { }   // +0 the error-message handle

    public class Progress
    {
        public enum State { }
    }

    public class ThisModule
    {
    }
}

// a handle to the module's error message (a managed string), kept in native memory
[StructLayout(LayoutKind.Sequential)]
public unsafe struct ErrorMessageHandle
{
    private void* m_hHandle;
}

public enum __enative_startup_state { __uninitialized, __initializing, __initialized }

internal partial class Module1
{
    internal static int ModuleUserCount;                            // users of the module
    internal static unsafe delegate*<void>* __onexitbegin_m;        // the module's exit list: begin (encoded)
    internal static unsafe delegate*<void>* __onexitend_m;          // the module's exit list: end (encoded)
    internal static uint __exit_list_size_m;                        // the module's exit list: capacity
    internal static bool NativeStarted;                             // the native part is started
    internal static bool ProcessStartupDone;                        // the process start-up is done
    internal static bool StartedCRuntime;                           // this module started the C runtime
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    private static object NativeHandleHolder;                       // the module's native-handle holder

    // the module has a native part to start
    internal static bool HasNativePart()
    {
        return true;
    }

    // the module has a process start-up to run
    internal static bool HasProcessStartup()
    {
        return true;
    }

    // start in the default application domain
    internal static void InitializeDefaultAppDomain()
    {
        ModuleReady = true;
    }

    // the module's start-up steps, each under its own error message
    internal static unsafe void RunModuleStartup(CrtImplementationDetails.LanguageSupport* @this)
    {
        ReportDefaultAppDomainLoadFailure(@this);
        if (IsNativeStartupPending())
        {
            __native_startup_state = __enative_startup_state.__initialized;
            NativeStarted = true;
            ProcessStartupDone = true;
            StartedCRuntime = true;
        }
        _initatexit_m();
        _initatexit_app_domain();
        RegisterUnloadEventsOrFail(@this);
        ExitRegistered = 1;
    }

    // the last user left: run the module's exit
    internal static unsafe void RunModuleExit()
    {
        RunNativeExitCallback(null);
    }

    internal static void SetNativeHandleHolder(object holder)
    {
        NativeHandleHolder = holder;
    }

    internal static object GetNativeHandleHolder()
    {
        return NativeHandleHolder;
    }

    internal static void ClearNativeHandleHolder()
    {
        NativeHandleHolder = null;
    }

    internal static unsafe void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
    }

    internal static unsafe void _exit_callback()
    {
        RunExitList(ref __onexitbegin_m, ref __onexitend_m);
    }

    // call the registered exit functions, last first, and free the list
    private static unsafe void RunExitList(ref delegate*<void>* pBegin, ref delegate*<void>* pEnd)
    {
        if (pBegin == null)
            return;
        delegate*<void>* pFirst = (delegate*<void>*)_decode_pointer(pBegin);
        delegate*<void>* pLast = (delegate*<void>*)_decode_pointer(pEnd);
        while (--pLast >= pFirst)
        {
            if (*pLast != null)
                ((delegate*<void>)_decode_pointer(*pLast))();
        }
        Marshal.FreeHGlobal(new IntPtr(pFirst));
        pBegin = null;
        pEnd = null;
    }
}
