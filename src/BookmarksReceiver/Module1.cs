/*
 * Connects a native host to a bookmark feed. BM_Initialize reads an XML settings string into a
 * fixed-layout receiver block, starts a queue thread, and starts either a bookmarks server or a
 * client, depending on whether a site address was given. Bookmark XML that arrives through
 * OnBookmarkReceived is tagged with the alarm and macro conditions it matches and queued by
 * priority with PostBookmarkMessage. The queue thread then passes it to the host's cdecl callback
 * through ProcessBookmarkMessage and NotifyHost. Host calls for ping, site list and terminate are
 * queued the same way, so the callbacks in this file come from that one thread, and the terminate
 * message ends the thread, which then frees the receiver. The other helpers convert between XML
 * and native structures at fixed byte offsets, walk node chains through raw pointers, and keep
 * module start-up counters, unload flags and GC handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

internal partial class Module1
{
  #region Fields
  /// <summary>
  /// OnAppDomainUnload sets this to 1 through Interlocked.Exchange, so only the caller that saw 0
  /// does the unload work; ResetExitHandledFlag puts it back to 0.
  /// </summary>
  [FixedAddressValueType]
  internal static int ExitHandledFlag;
  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State ProgressStateSetup;
  [FixedAddressValueType]
  internal static bool ModuleReady;
  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State ProgressStateLoad;
  /// <summary>
  /// OnAppDomainUnload does nothing while this is 0; ResetWorkingCount clears it.
  /// </summary>
  [FixedAddressValueType]
  internal static int ExitRegistered;
  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State ProgressStateWork;
  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State ProgressStateFinish;
  /// <summary>
  /// Entry capacity of the app-domain exit list that _initatexit_app_domain sets up: 32 entries for
  /// its 128-byte block.
  /// </summary>
  [FixedAddressValueType]
  internal static uint __exit_list_size_app_domain;
  /// <summary>
  /// Start and end of that list, both stored in the encoded form _encode_pointer returns; they
  /// begin equal, which makes the list start empty.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitbegin_app_domain;
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitend_app_domain;
  /// <summary>
  /// Raw form of a GCHandle IntPtr; GetValueTypeFromHandle reads it only when it is non-null, and
  /// EnsureNativeHandle clears it whenever it creates a new holder.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe void* ValueTypeHandle;
  /// <summary>
  /// Nesting depth shared by EnsureNativeHandle and ReleaseNativeHandleRef; the holder is cleared
  /// when the depth falls back to 0.
  /// </summary>
  [FixedAddressValueType]
  internal static int ExitDepth;
  [FixedAddressValueType]
  internal static CppImplementationDetails.ModuleLock ModuleLockPrimary;
  [FixedAddressValueType]
  internal static CppImplementationDetails.ModuleLock ModuleLockSecondary;
  #endregion

  #region Functions
  /// <summary>
  /// Declarations with DllImport name the native library and a calling convention that must match
  /// the export. The ones marked only MethodImplOptions.Unmanaged and PreserveSig are bound without
  /// DllImport. SuppressUnmanagedCodeSecurity skips the security stack walk on every call.
  /// </summary>
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void OutputDebugMessageFunc(sbyte* p0, int p1, sbyte* p2, uint p3, sbyte* p4, s_DebugStream* p5, uint p6, void* p7, sbyte* p8);

  /// <summary>
  /// ThisCall imports take the native object as their first argument, p0, so p0 must point at an
  /// object of the layout the export expects; this holds for each ThisCall declaration in this
  /// list.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern std.l* ConcatenateStrings(std.l* p0, std.l* p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void DisposeString(std.l* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern std.l* AssignStringFromNative(std.l* p0, sbyte* p1);

  /// <summary>
  /// Blocks from AllocateMemory are returned with the one-argument delete in this file, as
  /// BM_Initialize, DeleteMessage and RunMessageQueue do. The callers here clear the bytes they
  /// rely on with memset straight after allocating.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* AllocateMemory(uint p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern int __CxxQueryExceptionSize();

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int __CxxDetectRethrow(void* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void* QSSYS_AllocBasic(uint p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void QSR_CopyDevAddr(s_QS_DeviceAddress* p0, s_QS_DeviceAddress* p1);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void ConvertQSSystemTimeToQSTime(s_QS_SystemTime* p0, s_QS_Time* p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

  /// <summary>
  /// Frees receiver blocks, messages and node storage in this file; a call with two arguments binds
  /// instead to the managed overload further down, which does nothing.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void delete(void* p0);

  /// <summary>
  /// p1 is the capacity of p0 in bytes, terminator included; ConvertToCharArray passes its nSize
  /// and CopyNameToBuffer passes 256.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int strcpy_s(sbyte* p0, uint p1, sbyte* p2);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void QSSYS_FreeBasic(void* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void ReleaseNativeBlock(void* p0);

  /// <summary>
  /// Returns p0, which callers here ignore. They pass exact structure sizes, for example 532 for a
  /// device info block, 1284 for a bookmark header and 1124 for a receiver.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* memset(void* p0, int p1, uint p2);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void _invalid_parameter_noinfo();

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

  /// <summary>
  /// ConvertQsTimeToDateTime reads the year-to-millisecond fields that this fills.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void ConvertQSTimeToQSSystemTime(s_QS_Time* p0, s_QS_SystemTime* p1);

  /// <summary>
  /// Together with MillisecsToQS_Time, this carries the 8-byte time values through XML as
  /// millisecond counts: the header writer uses it and the header reader uses the inverse.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern ulong QS_TimeToMillisecs(s_QS_Time* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern std.exception* ExceptionAssign(std.exception* p0, std.exception* p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern std.exception* ExceptionAssignMessage(std.exception* p0, sbyte** p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern std.exception* ExceptionConstruct(std.exception* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void ExceptionDestruct(std.exception* p0);

  /// <summary>
  /// Returns 64 bits; ConvertBookmarkHeaderToXmlNode casts the result to int and keeps only the low
  /// 32.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern long ConvertQSTimeToTimeT(s_QS_Time* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void MillisecsToQS_Time(ulong p0, s_QS_Time* p1);

  /// <summary>
  /// Copies p2 bytes from p1 to p0; PostBookmarkMessage uses it to place a payload right after the
  /// 32-byte message header.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* CopyMemory(void* p0, void* p1, uint p2);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void* _getFiberPtrId();

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void _amsg_exit(int p0);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void __security_init_cookie();

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void Sleep(uint p0);

  /// <summary>
  /// InvokeNativeEntryGuarded passes the message stored in the error handle together with the
  /// exception it caught.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void ReportErrorWithException(string p0, Exception p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void ReportError(string p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void ResetErrorState();

  /// <summary>
  /// ReleaseAfterException uses this to join a failure during clean-up to the start-up failure, so
  /// the original exception is not lost.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void ChainException(Exception p0, Exception p1);

  /// <summary>
  /// RegisterUnloadEventsOrFail passes a handler for OnAppDomainUnload here.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void RegisterUnloadHandler(System.EventHandler p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void _cexit();

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern void terminate();

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

  /// <summary>
  /// The exit-list set-up stores its block addresses only in this encoded form, in both the begin
  /// and end slots.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* _encode_pointer(void* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* _decode_pointer(void* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* _encoded_null();

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int LocalFileTimeToFileTime(_FILETIME* p0, _FILETIME* p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int CloseHandle(void* p0);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void QSR_CopySiteID(s_QS_SiteID* p0, s_QS_SiteID* p1);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void TerminateDebugEntity(s_DebugEntity* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void TerminateDebugStream(s_DebugStream** p0);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern e_QSR_RESULT InitializeDebugStream(s_DebugStream** p0, sbyte* p1, sbyte* p2);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern int _purecall();

  /// <summary>
  /// BM_Initialize passes p1 = 0 and p2 = 1 or 0. The code then waits on these events and sets them
  /// again, using them both as locks and as a wake-up signal.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* CreateEventA(_SECURITY_ATTRIBUTES* p0, int p1, int p2, sbyte* p3);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void InitializeDebugEntity(s_DebugStream* p0, s_DebugEntity* p1, uint p2, void* p3, sbyte* p4);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern e_QSR_RESULT GetLocalQS_Time(s_QS_Time* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int SetEvent(void* p0);

  /// <summary>
  /// The code treats a return of 0 as having taken the event. Any other value, including the expiry
  /// of the p1 millisecond limit, counts as failure.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern uint WaitForSingleObject(void* p0, uint p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern sbyte* ExceptionWhat(std.exception* p0);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int strcat_s(sbyte* p0, uint p1, sbyte* p2);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void* QSSYS_NewBasic(void* p0, uint p1, int p2);

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern uint WaitForMultipleObjects(uint p0, void** p1, int p2, uint p3);

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern uint GetLastError();

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int CompareStrings(sbyte* p0, sbyte* p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern int vsprintf_s(sbyte* p0, uint p1, sbyte* p2, sbyte* p3);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void QSSYS_DeleteBasic(void* p0, int p1);

  [DllImport("qsnative", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  public static extern uint GetTickCount();

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  unsafe public static extern uint strlen(sbyte* p0);

  /// <summary>
  /// Source of the 64-bit stamps that StampMessageTime writes and GetMessageAge subtracts.
  /// </summary>
  [DllImport("qsnative", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  public static extern ulong QSR_GetTickCount();

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void QSR_CloseThreadHandle(void* p0);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern sbyte* QSR_GetWorkingDirectoryName();

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern int DebugInitializeOnce(sbyte* p0, sbyte* p1, sbyte* p2);

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  public static extern int DebugTerminateOnce();

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern sbyte* QSR_GetApplicationName();

  [SuppressUnmanagedCodeSecurity]
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  unsafe public static extern void ABORT_MessageBox(sbyte* p0);
  #endregion

  #region Helper Functions

  /// <summary>
  /// Ignores size and returns _Where unchanged, so the Construct helpers write straight into caller
  /// memory. A null _Where gives null, and those helpers then skip their store.
  /// </summary>
  internal static unsafe void* PlacementNew(uint size, void* _Where) { void* __retval = _Where; return __retval; }

  /// <summary>
  /// Clears the first pointer slot, the one IteratorIsValid tests, so a new iterator counts as
  /// unbound until BindIteratorToContainer runs.
  /// </summary>
  internal static unsafe std._Iterator_base_aux* InitializeIteratorBase(std._Iterator_base_aux* @this) { *(std._Container_base_aux**)@this = null; return @this; }

  /// <summary>
  /// Copies the container's first 4 bytes into the iterator's first slot. In BM_Initialize that
  /// slot of the queue structure holds the aux block, whose own first field points back at the
  /// structure. Iterators on one container therefore share this value, and IteratorsEqual compares
  /// it.
  /// </summary>
  internal static unsafe void BindIteratorToContainer(std._Iterator_base_aux* @this, std._Container_base_aux* _Pcont) { *(int*)@this = *(int*)_Pcont; }

/// <summary>
/// Builds a new array on each call, so a caller may change the result freely. The names and their
/// order follow the elements ConvertBookmarkHeaderToXmlNode writes, except BookmarkSource and the
/// Type_of_Alarm element, which are not in this list.
/// </summary>
internal static BookmarkDbField[] GetPredefinedBookmarkFields()
{
	BookmarkDbField[] __retval = null;
	__retval = new BookmarkDbField[] {
		new BookmarkDbField("BookmarkType", BookmarkDbFieldType.eDbFieldNumber, true, false, false, false, false, false, false),
		new BookmarkDbField("BookmarkFlags", BookmarkDbFieldType.eDbFieldNumber),
		new BookmarkDbField("StartMacroName", BookmarkDbFieldType.eDbFieldString),
		new BookmarkDbField("StartMacroUniqueID", BookmarkDbFieldType.eDbFieldNumber),
		new BookmarkDbField("StopMacroName", BookmarkDbFieldType.eDbFieldString),
		new BookmarkDbField("StopMacroUniqueID", BookmarkDbFieldType.eDbFieldNumber),
		new BookmarkDbField("MaxEditDialogs", BookmarkDbFieldType.eDbFieldNumber),
		new BookmarkDbField("BookmarkColor", BookmarkDbFieldType.eDbFieldNumber),
		new BookmarkDbField("AlarmType", BookmarkDbFieldType.eDbFieldNumber),
		new BookmarkDbField("AlarmValue", BookmarkDbFieldType.eDbFieldNumber),
		new BookmarkDbField("QS_DeviceAddress", BookmarkDbFieldType.eDbFieldString, true, false, false, false, false, false, false),
		new BookmarkDbField("DeviceName", BookmarkDbFieldType.eDbFieldString, true, true, true, false, false, false, true),
		new BookmarkDbField("SiteName", BookmarkDbFieldType.eDbFieldString, true, true, true, false, false, false, true),
		new BookmarkDbField("ShortLocalTime", BookmarkDbFieldType.eDbFieldNumber, true, false, false, false, false, false, false),
		new BookmarkDbField("LocalTime", BookmarkDbFieldType.eDbFieldNumber, false, true, true, false, false, false, true),
		new BookmarkDbField("GMTime", BookmarkDbFieldType.eDbFieldNumber, false, true, true, false, false, false, true),
		new BookmarkDbField("TimeZoneID", BookmarkDbFieldType.eDbFieldNumber)};
	return __retval;
}

/// <summary>
/// Reads five 32-bit values at offsets 0, 4, 8, 12 and 16 and formats them as a,b:c,d,e. The first
/// and fourth print as signed, the other three as unsigned. For example, the values 1, 2, 3, 4, 5
/// give "1,2:3,4,5", which StringToDeviceAddress parses back into the same slots.
/// </summary>
internal static unsafe string DeviceAddressToString(s_QS_DeviceAddress* pDevAddr)
{
	string __retval = String.Format("{0},{1}:{2},{3},{4}", *((int*)((nint)pDevAddr + 0)), *((uint*)((nint)pDevAddr + 4)), *((uint*)((nint)pDevAddr + 8)), *((int*)((nint)pDevAddr + 12)), *((uint*)((nint)pDevAddr + 16)));
	return __retval;
}

/// <summary>
/// Parses the a,b:c,d,e text back into the five fields. Splitting "1,2:3,4,5" on commas gives the
/// four parts "1", "2:3", "4" and "5", and the second part is then split on the colon. A comma
/// count other than three returns before any write. A second part without exactly one colon returns
/// after only the first field is written. Non-numeric text throws FormatException, and a negative
/// value in an unsigned part throws OverflowException.
/// </summary>
internal static unsafe void StringToDeviceAddress(string strDeviceAddress, s_QS_DeviceAddress* pDevAddr)
{
	string[] strParts = null;
	string[] strSubParts = null;
	strParts = strDeviceAddress.Split(new char[] {',' });
	if (strParts.Length != 4)
		return;
	*((int*)((nint)pDevAddr + 0)) = Convert.ToInt32(strParts[0]);
	strSubParts = strParts[1].Split(new char[] {':' });
	if (strSubParts.Length != 2)
		return;
	*((int*)((nint)pDevAddr + 4)) = (int)Convert.ToUInt32(strSubParts[0]);
	*((int*)((nint)pDevAddr + 8)) = (int)Convert.ToUInt32(strSubParts[1]);
	*((int*)((nint)pDevAddr + 12)) = Convert.ToInt32(strParts[2]);
	*((int*)((nint)pDevAddr + 16)) = (int)Convert.ToUInt32(strParts[3]);
}

/// <summary>
/// Returns the XML text of a Bookmark element built from the header's fixed offsets, or null for a
/// null header. The optional groups depend on nonzero values: the start macro pair needs the ID at
/// 44, the stop macro pair needs the ID at 80, and the alarm group needs the type at 92.
/// ConvertBookmarkNodeToBookmarkHeader reads the same element names back into the same offsets.
/// </summary>
internal static unsafe string ConvertBookmarkHeaderToXmlNode(s_QS_BookmarkHeader* pBookmarkHeader)
{
	string __retval = null;
	System.Xml.XmlNode xElement = null;
	System.Xml.XmlDocument xDoc = null;
	System.Xml.XmlNode xNewNode = null;
	var strXml = default(string);
	if (pBookmarkHeader == null)
	{
		return null;
	}
	xDoc = new System.Xml.XmlDocument();
	// Starts from an empty Bookmark root, so every later element can be appended to
	// DocumentElement and InnerXml returns the whole element.
	strXml = "<" + "Bookmark" + "></" + "Bookmark" + ">";
	xDoc.LoadXml(strXml);
	xNewNode = xDoc.DocumentElement;
	xElement = xDoc.CreateElement("BookmarkType");
	xElement.InnerText = (*((int*)((nint)pBookmarkHeader + 4))).ToString();
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("BookmarkFlags");
	// An int slot printed through a uint cast shows its bit pattern as unsigned, so a stored -1
	// prints as 4294967295.
	xElement.InnerText = ((uint)(*((int*)((nint)pBookmarkHeader + 8)))).ToString();
	xNewNode.AppendChild(xElement);
	if (*((int*)((nint)pBookmarkHeader + 44)) != 0)
	{
		xElement = xDoc.CreateElement("StartMacroName");
		xElement.InnerText = new string((sbyte*)((nint)pBookmarkHeader + 12));
		xNewNode.AppendChild(xElement);
		xElement = xDoc.CreateElement("StartMacroUniqueID");
		xElement.InnerText = ((uint)(*((int*)((nint)pBookmarkHeader + 44)))).ToString();
		xNewNode.AppendChild(xElement);
	}
	if (*((int*)((nint)pBookmarkHeader + 80)) != 0)
	{
		xElement = xDoc.CreateElement("StopMacroName");
		xElement.InnerText = new string((sbyte*)((nint)pBookmarkHeader + 48));
		xNewNode.AppendChild(xElement);
		xElement = xDoc.CreateElement("StopMacroUniqueID");
		xElement.InnerText = ((uint)(*((int*)((nint)pBookmarkHeader + 80)))).ToString();
		xNewNode.AppendChild(xElement);
	}
	xElement = xDoc.CreateElement("MaxEditDialogs");
	xElement.InnerText = ((uint)(*((int*)((nint)pBookmarkHeader + 84)))).ToString();
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("BookmarkColor");
	xElement.InnerText = ((uint)(*((int*)((nint)pBookmarkHeader + 88)))).ToString();
	xNewNode.AppendChild(xElement);
	if (*((int*)((nint)pBookmarkHeader + 92)) != 0)
	{
		xElement = xDoc.CreateElement("AlarmType");
		xElement.InnerText = (*((int*)((nint)pBookmarkHeader + 92))).ToString();
		xNewNode.AppendChild(xElement);
		xElement = xDoc.CreateElement("AlarmValue");
		xElement.InnerText = ((uint)(*((int*)((nint)pBookmarkHeader + 96)))).ToString();
		xNewNode.AppendChild(xElement);
		// GetBookmarkFieldDatabaseName has no entry for "Type of Alarm", so its default branch
		// turns the spaces into underscores and the element is named Type_of_Alarm. The element
		// holds the name from GetAlarmTypeName, for example "Unknown" for a code without a case.
		xElement = xDoc.CreateElement(GetBookmarkFieldDatabaseName("Type of Alarm"));
		xElement.InnerText = GetAlarmTypeName((e_QS_AlarmType)(*((int*)((nint)pBookmarkHeader + 92))));
		xNewNode.AppendChild(xElement);
	}
	xElement = xDoc.CreateElement("QS_DeviceAddress");
	// The device address fills the 20 bytes from offset 100. That is also the start of the device
	// info block that XmlNodeToQsDeviceInfo fills in the reader, so the names at 120 and 376 sit
	// at offsets 20 and 276 of that block.
	xElement.InnerText = DeviceAddressToString((s_QS_DeviceAddress*)((nint)pBookmarkHeader + 100));
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("DeviceName");
	xElement.InnerText = new string((sbyte*)((nint)pBookmarkHeader + 120));
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("SiteName");
	xElement.InnerText = new string((sbyte*)((nint)pBookmarkHeader + 376));
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("ShortLocalTime");
	// The 64-bit time_t is cast to int, so only its low 32 bits are kept;
	// GetBookmarkDevicesAndTime reads this element back with Convert.ToInt32.
	xElement.InnerText = ((int)ConvertQSTimeToTimeT((s_QS_Time*)((nint)pBookmarkHeader + 696))).ToString();
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("LocalTime");
	// LocalTime and GMTime hold millisecond counts taken from the 8-byte time values at 696 and
	// 704. The reader turns them back with MillisecsToQS_Time, while ShortLocalTime is not read
	// back at all.
	xElement.InnerText = QS_TimeToMillisecs((s_QS_Time*)((nint)pBookmarkHeader + 696)).ToString();
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("GMTime");
	xElement.InnerText = QS_TimeToMillisecs((s_QS_Time*)((nint)pBookmarkHeader + 704)).ToString();
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("TimeZoneID");
	xElement.InnerText = (*((int*)((nint)pBookmarkHeader + 712))).ToString();
	xNewNode.AppendChild(xElement);
	xElement = xDoc.CreateElement("BookmarkSource");
	// The source text is read up to its first zero byte, so the 256 bytes at 1008 must contain a
	// terminator.
	xElement.InnerText = new string((sbyte*)((nint)pBookmarkHeader + 1008));
	xNewNode.AppendChild(xElement);
	__retval = xDoc.InnerXml;
	return __retval;
}

/// <summary>
/// Fills a device info block from the QS_DeviceAddress, DeviceName and SiteName children of xNode
/// and returns at once if either argument is null. All 532 bytes are zeroed first, so a missing
/// child leaves its field zero or empty. Each name gets 256 bytes: 20 address bytes plus two
/// 256-byte names make 532.
/// </summary>
internal static unsafe void XmlNodeToQsDeviceInfo(System.Xml.XmlNode xNode, s_QS_DeviceInfo* pDeviceInfo)
{
	System.Xml.XPath.XPathNavigator xNav = null;
	if ((pDeviceInfo == null) || (xNode == null))
		return;
	memset((void*)pDeviceInfo, 0, 532u);
	xNav = xNode.CreateNavigator();
	if (xNav.MoveToChild("QS_DeviceAddress", ""))
	{
		StringToDeviceAddress(xNav.Value, (s_QS_DeviceAddress*)pDeviceInfo);
		// MoveToParent returns the navigator to xNode, so the next MoveToChild searches xNode's
		// children again. Without it, the next lookup would search under the child just read and
		// find nothing.
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("DeviceName", ""))
	{
		ConvertToCharArray(xNav.Value, (sbyte*)((nint)pDeviceInfo + 20), 256u);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("SiteName", ""))
	{
		ConvertToCharArray(xNav.Value, (sbyte*)((nint)pDeviceInfo + 276), 256u);
		xNav.MoveToParent();
	}
}

/// <summary>
/// Creates a DeviceInfo element owned by xDoc but not attached to it; the caller appends it. The
/// child names are the ones that XmlNodeToQsDeviceInfo reads and that the
/// RelatedDevices/DeviceInfo/QS_DeviceAddress path in GetBookmarkDevicesAndTime selects.
/// </summary>
internal static unsafe System.Xml.XmlNode QsDeviceInfoToXmlNode(System.Xml.XmlDocument xDoc, s_QS_DeviceInfo* pDeviceInfo)
{
	System.Xml.XmlNode __retval = null;
	System.Xml.XmlNode xNewNode = null;
	System.Xml.XmlNode xElement = null;
	System.Xml.XmlNode xTempNode = null;
	__retval = xDoc.CreateElement("DeviceInfo");
	xElement = xDoc.CreateElement("QS_DeviceAddress");
	xElement.InnerText = DeviceAddressToString((s_QS_DeviceAddress*)pDeviceInfo);
	__retval.AppendChild(xElement);
	xTempNode = xDoc.CreateElement("DeviceName");
	xTempNode.InnerText = new string((sbyte*)((nint)pDeviceInfo + 20));
	__retval.AppendChild(xTempNode);
	xNewNode = xDoc.CreateElement("SiteName");
	xNewNode.InnerText = new string((sbyte*)((nint)pDeviceInfo + 276));
	__retval.AppendChild(xNewNode);
	return __retval;
}

/// <summary>
/// Rebuilds a header from XML of the Bookmark shape that ConvertBookmarkHeaderToXmlNode writes. A
/// null pointer or string returns at once, and malformed XML throws XmlException from LoadXml
/// before the header is touched. Each element is optional. With XmlResolver set to null, the parse
/// fetches no external resources.
/// </summary>
internal static unsafe void ConvertBookmarkNodeToBookmarkHeader(string sBookmarkDocXml, s_QS_BookmarkHeader* pBookmarkHeader)
{
	System.Xml.XPath.XPathNavigator xNav = null;
	ulong qsTime;
	System.Xml.XmlNode xItem = null;
	System.Xml.XmlDocument xDoc = null;
	if ((pBookmarkHeader == null) || (sBookmarkDocXml == null))
		return;
	xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(sBookmarkDocXml);
	xItem = xDoc.DocumentElement;
	// The header is cleared for all 1284 bytes and its first field is set to that size, so every
	// field not found below stays zero.
	memset((void*)pBookmarkHeader, 0, 1284u);
	*((int*)((nint)pBookmarkHeader + 0)) = 1284;
	xNav = xItem.CreateNavigator();
	// Convert.ToUInt32 accepts 0 to 4294967295 and the bit pattern is stored in the int slot, so
	// "4294967295" stores -1. A negative text throws OverflowException instead.
	if (xNav.MoveToChild("BookmarkType", ""))
	{
		*((int*)((nint)pBookmarkHeader + 4)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("BookmarkFlags", ""))
	{
		*((int*)((nint)pBookmarkHeader + 8)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("StartMacroName", ""))
	{
		// Each macro name gets 32 bytes, which end exactly at its ID slot: 12 + 32 = 44 and 48 +
		// 32 = 80.
		ConvertToCharArray(xNav.Value, (sbyte*)((nint)pBookmarkHeader + 12), (uint)(sizeof(sbyte) * 32));
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("StartMacroUniqueID", ""))
	{
		*((int*)((nint)pBookmarkHeader + 44)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("StopMacroName", ""))
	{
		ConvertToCharArray(xNav.Value, (sbyte*)((nint)pBookmarkHeader + 48), (uint)(sizeof(sbyte) * 32));
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("StopMacroUniqueID", ""))
	{
		*((int*)((nint)pBookmarkHeader + 80)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("MaxEditDialogs", ""))
	{
		*((int*)((nint)pBookmarkHeader + 84)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("BookmarkColor", ""))
	{
		*((int*)((nint)pBookmarkHeader + 88)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("AlarmType", ""))
	{
		*((int*)((nint)pBookmarkHeader + 92)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("AlarmValue", ""))
	{
		*((int*)((nint)pBookmarkHeader + 96)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	// The device fields are read by the same helper that fills a standalone device info block,
	// placed at offset 100. It looks at xItem itself, so the navigator's position does not matter
	// for this call.
	XmlNodeToQsDeviceInfo(xItem, (s_QS_DeviceInfo*)((nint)pBookmarkHeader + 100));
	// The navigator is still on the root here, because each branch above ends with MoveToParent.
	if (xNav.MoveToChild("LocalTime", ""))
	{
		qsTime = Convert.ToUInt64(xNav.Value);
		MillisecsToQS_Time(qsTime, (s_QS_Time*)((nint)pBookmarkHeader + 696));
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("GMTime", ""))
	{
		qsTime = Convert.ToUInt64(xNav.Value);
		MillisecsToQS_Time(qsTime, (s_QS_Time*)((nint)pBookmarkHeader + 704));
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("TimeZoneID", ""))
	{
		*((int*)((nint)pBookmarkHeader + 712)) = Convert.ToInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToChild("BookmarkSource", ""))
	{
		ConvertToCharArray(xNav.Value, (sbyte*)((nint)pBookmarkHeader + 1008), (uint)(sizeof(sbyte) * 256));
		xNav.MoveToParent();
	}
}

/// <summary>
/// Reads the BookmarkDatabase element under the settings root into the caller's buffers. It returns
/// false when that element is missing or when SiteIP does not have four dot-separated parts.
/// SiteID, SiteType and SiteName are optional, and an absent one leaves its buffer as it was. Bad
/// XML or a bad number throws from LoadXml or Convert instead of returning false.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool GetBookmarkDbFromSettings(string strBookmarkSettings, e_QS_SiteType* eSiteType, s_QS_SiteID* pSiteID, sbyte* szSiteName, byte* acIP)
{
	System.Xml.XmlDocument xDoc = null;
	System.Xml.XmlNode xNode = null;
	System.Xml.XmlNode xTemp = null;
	System.Xml.XmlNode xIP = null;
	byte[] acData = null;
	string[] astrIP = null;
	int i = 0;
	int nByte = 0;
	xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(strBookmarkSettings);
	xNode = xDoc.DocumentElement.SelectSingleNode("BookmarkDatabase");
	if (xNode == null)
		return false;
	xTemp = xNode.SelectSingleNode("SiteID");
	if (xTemp != null)
	{
		SiteIdFromXml(xTemp, pSiteID);
	}
	xTemp = xNode.SelectSingleNode("SiteType");
	if (xTemp != null)
	{
		*((int*)eSiteType) = Convert.ToInt32(xTemp.InnerText);
	}
	xTemp = xNode.SelectSingleNode("SiteName");
	if (xTemp != null)
	{
		ConvertToCharArray(xTemp.InnerText, szSiteName, (uint)(sizeof(sbyte) * 256));
	}
	xIP = xNode.SelectSingleNode("SiteIP");
	if (xIP != null)
	{
		acData = new byte[16];
		memset((void*)acIP, 0, 16u);
		astrIP = xIP.InnerText.Split(new char[] { '.' });
		if ((astrIP == null) || (astrIP.Length != 4))
			return false;
		for (i = 0; i < acData.Length; i++)
			acData[i] = 0;
		nByte = 12;
		foreach (string strCurByte in astrIP)
		{
			acData[nByte] = Convert.ToByte(strCurByte);
			nByte++;
		}
		System.Runtime.InteropServices.Marshal.Copy(acData, 0, new IntPtr((void*)acIP), 16);
	}
	return true;
}

/// <summary>
/// Reads the Part1 and Part2 attributes as unsigned values into the two 32-bit slots of the site
/// ID, and a missing attribute leaves its slot unchanged. MoveToParent after an attribute returns
/// the navigator to the element, so the second MoveToAttribute can find Part2.
/// </summary>
internal static unsafe void SiteIdFromXml(System.Xml.XmlNode xNode, s_QS_SiteID* pSiteID)
{
	System.Xml.XPath.XPathNavigator xNav = null;
	xNav = xNode.CreateNavigator();
	if (xNav.MoveToAttribute("Part1", ""))
	{
		*((int*)((nint)pSiteID + 0)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
	if (xNav.MoveToAttribute("Part2", ""))
	{
		*((int*)((nint)pSiteID + 4)) = (int)Convert.ToUInt32(xNav.Value);
		xNav.MoveToParent();
	}
}

/// <summary>
/// Does the inverse of SiteIdFromXml and returns an unattached SiteID element with both slots
/// printed unsigned. A slot holding -1 therefore gives "4294967295", which SiteIdFromXml reads back
/// to the same bits.
/// </summary>
internal static unsafe System.Xml.XmlNode SiteIdToXml(System.Xml.XmlDocument xDoc, s_QS_SiteID* pSiteID)
{
	System.Xml.XmlNode __retval = null;
	System.Xml.XmlAttribute xAttr = null;
	System.Xml.XmlAttribute xAttr2 = null;
	__retval = xDoc.CreateElement("SiteID");
	xAttr = xDoc.CreateAttribute("Part1");
	xAttr.InnerText = ((uint)(*((int*)((nint)pSiteID + 0)))).ToString();
	xAttr2 = xDoc.CreateAttribute("Part2");
	xAttr2.InnerText = ((uint)(*((int*)((nint)pSiteID + 4)))).ToString();
	__retval.Attributes.Append(xAttr);
	__retval.Attributes.Append(xAttr2);
	return __retval;
}

/// <summary>
/// Copies a managed string into a native buffer of nSize bytes. It marshals the string to a
/// temporary ANSI block, copies that with strcpy_s, and then frees the temporary block. A null
/// string or buffer leaves the buffer untouched. The text plus its zero terminator must fit in
/// nSize bytes.
/// </summary>
internal static unsafe void ConvertToCharArray(string str, sbyte* pszStr, uint nSize)
{
	sbyte* pszTempStr = null;
	if ((str == null) || (pszStr == null))
		return;
	IntPtr hTempStr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(str);
	pszTempStr = (sbyte*)(hTempStr.ToPointer());
	if (pszTempStr != null)
	{
		strcpy_s(pszStr, nSize, pszTempStr);
		System.Runtime.InteropServices.Marshal.FreeHGlobal(new IntPtr((void*)pszTempStr));
	}
}

/// <summary>
/// Builds an unattached AlarmAndMacroCondition element in xDoc, in the shape
/// ConvertXmlNodeToBookmarkAlarmAndMacroCondition reads back. A null document or condition gives
/// null. pLogicCondition is dereferenced without a check; conditions made by that reader always
/// have one.
/// </summary>
internal static System.Xml.XmlNode ConvertBookmarkAlarmAndMacroConditionToXmlNode(System.Xml.XmlDocument xDoc, BookmarkAlarmAndMacroCondition pCondition)
{
	System.Xml.XmlNode __retval = null;
	int i = 0;
	string strCondition = null;
	System.Xml.XmlDocument xEmptyDoc = null;
	System.Xml.XmlNode xEmpty = null;
	System.Xml.XmlNode xElement = null;
	if ((xDoc == null) || (pCondition == null))
		return null;
	__retval = xDoc.CreateElement("AlarmAndMacroCondition");
	strCondition = pCondition.pLogicCondition.ToXml();
	// The logic condition's XML is parsed into a separate document and brought in with ImportNode,
	// because AppendChild rejects a node that belongs to another document.
	xEmptyDoc = new System.Xml.XmlDocument();
	xEmptyDoc.XmlResolver = null;
	xEmptyDoc.LoadXml(strCondition);
	xEmpty = xDoc.ImportNode(xEmptyDoc.DocumentElement, true);
	__retval.AppendChild(xEmpty);
	if (!string.IsNullOrEmpty(pCondition.sMacroName))
	{
		xElement = xDoc.CreateElement("MacroName");
		xElement.InnerText = pCondition.sMacroName;
		__retval.AppendChild(xElement);
	}
	xElement = xDoc.CreateElement("MarkAsAlarm");
	// bool.ToString gives "True" or "False", which Convert.ToBoolean in the reader parses back.
	xElement.InnerText = pCondition.bMarkAsAlarm.ToString();
	__retval.AppendChild(xElement);
	if (pCondition.aActivationTimes != null)
	{
		for (i = 0; i < pCondition.aActivationTimes.Length; i++)
		{
			__retval.AppendChild(pCondition.aActivationTimes[i].ToXml(xDoc));
		}
	}
	// TriggerName is always written, while MacroName is skipped when empty. The reader then gets
	// an empty MacroName in both cases, because it falls back to "" when the element is missing.
	xElement = xDoc.CreateElement("TriggerName");
	xElement.InnerText = pCondition.sTriggerName;
	__retval.AppendChild(xElement);
	return __retval;
}

/// <summary>
/// Returns null for a null node. A missing MacroName falls back to "" and a missing MarkAsAlarm to
/// false. The logic condition object always exists, even without a LogicCondition child, so
/// AddMatchedAlarmAndMacroConditions never passes null to the check. sTriggerName is set only when
/// its element is present. The ActivationTime children become an array in document order, possibly
/// empty but never null.
/// </summary>
internal static BookmarkAlarmAndMacroCondition ConvertXmlNodeToBookmarkAlarmAndMacroCondition(System.Xml.XmlNode xNode)
{
	BookmarkAlarmAndMacroCondition __retval = null;
	int i = 0;
	System.Xml.XmlNodeList xList = null;
	BookmarkActivationTime pTime = null;
	System.Xml.XmlNode xLogicConditionNode = null;
	System.Xml.XmlNode xElement = null;
	System.Xml.XmlNode xTriggerNode = null;
	if (xNode == null)
		return null;
	__retval = new BookmarkAlarmAndMacroCondition();
	__retval.pLogicCondition = new BookmarkLogicCondition();
	xLogicConditionNode = xNode.SelectSingleNode("LogicCondition");
	if (xLogicConditionNode != null)
	{
		// FromXml receives OuterXml, which includes the element's own tag and not just its
		// children.
		__retval.pLogicCondition.FromXml(xLogicConditionNode.OuterXml);
	}
	xElement = xNode.SelectSingleNode("MacroName");
	if (xElement != null)
	{
		__retval.sMacroName = xElement.InnerText;
	}
	else
	{
		__retval.sMacroName = "";
	}
	xElement = xNode.SelectSingleNode("MarkAsAlarm");
	if (xElement != null)
	{
		__retval.bMarkAsAlarm = Convert.ToBoolean(xElement.InnerText);
	}
	else
	{
		__retval.bMarkAsAlarm = false;
	}
	xList = xNode.SelectNodes("ActivationTime");
	__retval.aActivationTimes = new BookmarkActivationTime[xList.Count];
	for (i = 0; i < xList.Count; i++)
	{
		pTime = new BookmarkActivationTime();
		pTime.FromXml(xList[i]);
		__retval.aActivationTimes[i] = pTime;
	}
	xTriggerNode = xNode.SelectSingleNode("TriggerName");
	if (xTriggerNode != null)
	{
		__retval.sTriggerName = xTriggerNode.InnerText;
	}
	return __retval;
}

/// <summary>
/// Maps the seven database names that differ by more than spacing to fixed labels. Any other name
/// has its underscores turned into spaces, for example "Type_of_Alarm" becomes "Type of Alarm". A
/// null or empty name gives an empty string. GetBookmarkFieldDatabaseName reverses each of these
/// mappings.
/// </summary>
internal static string GetBookmarkFieldDisplayName(string sBookmarkFieldDbName)
{
	string __retval = null;
	if (string.IsNullOrEmpty(sBookmarkFieldDbName))
	{
		__retval = "";
	}
	else if (sBookmarkFieldDbName == "AlarmType")
	{
		__retval = "Alarm Type";
	}
	else if (sBookmarkFieldDbName == "AlarmValue")
	{
		__retval = "Alarm Value";
	}
	else if (sBookmarkFieldDbName == "DeviceName")
	{
		__retval = "Device Name";
	}
	else if (sBookmarkFieldDbName == "SiteName")
	{
		__retval = "Site Name";
	}
	else if (sBookmarkFieldDbName == "LocalTime")
	{
		__retval = "Local Time";
	}
	else if (sBookmarkFieldDbName == "GMTime")
	{
		__retval = "GMT Time";
	}
	else if (sBookmarkFieldDbName == "BookmarkSource")
	{
		__retval = "Event Source";
	}
	else
	{
		__retval = sBookmarkFieldDbName.Replace("_", " ");
	}
	return __retval;
}

/// <summary>
/// Does the inverse of GetBookmarkFieldDisplayName: the seven labels map back to fixed names, and
/// any other text has its spaces replaced by underscores. The comparisons are exact and
/// case-sensitive, so "alarm type" falls to the default and gives "alarm_type".
/// </summary>
internal static string GetBookmarkFieldDatabaseName(string sBookmarkFieldDisplayName)
{
	string __retval = null;
	if (string.IsNullOrEmpty(sBookmarkFieldDisplayName))
	{
		__retval = "";
	}
	else if (sBookmarkFieldDisplayName == "Alarm Type")
	{
		__retval = "AlarmType";
	}
	else if (sBookmarkFieldDisplayName == "Alarm Value")
	{
		__retval = "AlarmValue";
	}
	else if (sBookmarkFieldDisplayName == "Device Name")
	{
		__retval = "DeviceName";
	}
	else if (sBookmarkFieldDisplayName == "Site Name")
	{
		__retval = "SiteName";
	}
	else if (sBookmarkFieldDisplayName == "Local Time")
	{
		__retval = "LocalTime";
	}
	else if (sBookmarkFieldDisplayName == "GMT Time")
	{
		__retval = "GMTime";
	}
	else if (sBookmarkFieldDisplayName == "Event Source")
	{
		__retval = "BookmarkSource";
	}
	else
	{
		__retval = sBookmarkFieldDisplayName.Replace(" ", "_");
	}
	return __retval;
}

/// <summary>
/// Parses a BookmarkCondition from xConditionNode and evaluates it with the overload below,
/// building a new condition object on each call.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool DoesBookmarkMatchesCondition(System.Xml.XmlNode xConditionNode, string sBookmarkXml)
{
	var __retval = default(bool);
	BookmarkCondition pCondition = null;
	pCondition = new BookmarkCondition();
	pCondition.FromXml(xConditionNode);
	__retval = DoesBookmarkMatchesCondition(pCondition, sBookmarkXml);
	return __retval;
}

/// <summary>
/// Tests one condition against the bookmark XML, which is parsed again on every call. For
/// eContains, sFieldName is an XPath relative to the root, and the first node's text is searched
/// with an ordinal, case-sensitive substring test; a missing node gives false. Other operators use
/// the condition's ToString text T as the query Bookmark[T], which is true when the root matches.
/// An empty T gives false, and text that is not valid XPath throws XPathException.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool DoesBookmarkMatchesCondition(BookmarkCondition pBookmarkCondition, string sBookmarkXml)
{
	var __retval = default(bool);
	string sCondition = null;
	System.Xml.XmlDocument xDoc = null;
	System.Xml.XmlNode xNode = null;
	sCondition = "";
	xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(sBookmarkXml);
	if (pBookmarkCondition.eOperator == e_BookmarkOperator.eContains)
	{
		xNode = xDoc.DocumentElement.SelectSingleNode(pBookmarkCondition.sFieldName);
		if (xNode == null)
		{
			__retval = false;
			return __retval;
		}
		__retval = xNode.InnerText.Contains(pBookmarkCondition.sValue);
		return __retval;
	}
	sCondition = pBookmarkCondition.ToString();
	if (sCondition == "")
	{
		__retval = false;
		return __retval;
	}
	sCondition = String.Format("{0}[{1}]", "Bookmark", sCondition);
	if (xDoc.SelectSingleNode(sCondition) == null)
		__retval = false;
	else
		__retval = true;
	return __retval;
}

/// <summary>
/// Collects the bookmark's device addresses: the root's QS_DeviceAddress first, then each
/// RelatedDevices/DeviceInfo/QS_DeviceAddress not already listed. sBookmarkTime gets the
/// ShortLocalTime text, or an empty string when it is absent. For a main address "1,2:3,4,5" and
/// related addresses "1,2:3,4,5" and "6,7:8,9,10", the result has two entries in that order.
/// </summary>
internal static string[] GetBookmarkDevicesAndTime0(string sBookmarkXml, ref string sBookmarkTime)
{
	string[] __retval = null;
	System.Collections.Generic.List<string> aDevices = null;
	System.Xml.XmlDocument xDoc = null;
	System.Xml.XmlNode xCurNode = null;
	System.Xml.XmlNodeList nodes = null;
	string sXPath = null;
	sBookmarkTime = string.Empty;
	aDevices = new System.Collections.Generic.List<string>();
	xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(sBookmarkXml);
	xCurNode = xDoc.DocumentElement.SelectSingleNode("ShortLocalTime");
	if (xCurNode != null)
	{
		sBookmarkTime = xCurNode.InnerText;
	}
	xCurNode = xDoc.DocumentElement.SelectSingleNode("QS_DeviceAddress");
	if (xCurNode != null)
	{
		aDevices.Add(xCurNode.InnerText);
	}
	sXPath = String.Format("{0}/{1}/{2}", "RelatedDevices", "DeviceInfo", "QS_DeviceAddress");
	nodes = xDoc.DocumentElement.SelectNodes(sXPath);
	foreach (System.Xml.XmlNode x in nodes)
	{
		if (aDevices.Contains(x.InnerText) == false)
			aDevices.Add(x.InnerText);
	}
	__retval = aDevices.ToArray();
	return __retval;
}

/// <summary>
/// Builds the same device list as GetBookmarkDevicesAndTime0, but ShortLocalTime is required:
/// without it the result is null and *pnShortLocalTime is not written. The time text goes through
/// Convert.ToInt32, matching the int cast in ConvertBookmarkHeaderToXmlNode. The list may be empty
/// when the XML has no address elements.
/// </summary>
internal static unsafe System.Collections.Generic.List<string> GetBookmarkDevicesAndTime(string sBookmarkXml, int* pnShortLocalTime)
{
	System.Collections.Generic.List<string> __retval = null;
	System.Xml.XmlDocument xDoc = null;
	System.Xml.XmlNode xCurNode = null;
	System.Collections.Generic.List<string> aDevices = null;
	string sShortLocalTime = null;
	System.Xml.XmlNodeList nodes = null;
	string sXPath = null;
	xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(sBookmarkXml);
	xCurNode = xDoc.DocumentElement.SelectSingleNode("ShortLocalTime");
	if (xCurNode == null)
		return null;
	sShortLocalTime = xCurNode.InnerText;
	*pnShortLocalTime = Convert.ToInt32(sShortLocalTime);
	aDevices = new System.Collections.Generic.List<string>();
	xCurNode = xDoc.DocumentElement.SelectSingleNode("QS_DeviceAddress");
	if (xCurNode != null)
	{
		aDevices.Add(xCurNode.InnerText);
	}
	sXPath = String.Format("{0}/{1}/{2}", "RelatedDevices", "DeviceInfo", "QS_DeviceAddress");
	nodes = xDoc.DocumentElement.SelectNodes(sXPath);
	foreach (System.Xml.XmlNode x in nodes)
	{
		if (aDevices.Contains(x.InnerText) == false)
			aDevices.Add(x.InnerText);
	}
	__retval = aDevices;
	return __retval;
}

/// <summary>
/// The AND list is true when all of its conditions match and the OR list is true when any one does;
/// eLogicOperator then joins the two results. Traces: with operator And and both lists empty, both
/// are true, so true. With operator Or and both empty, they are false and true, so true. With
/// operator Or, a failing AND list and no OR list, both are false. A null condition gives false.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool CheckLogicConditionForBookmark(BookmarkLogicCondition pLogicCondition, string sBookmarkXml)
{
	bool bLogicAnd = false;
	bool bLogicOr = false;
	if (pLogicCondition == null)
		return false;
	if ((pLogicCondition.aLogicAndConditions == null) || (pLogicCondition.aLogicAndConditions.Length == 0))
	{
		// With no AND conditions, the AND result is just whether the operator is And. Under Or it
		// therefore contributes false, and the OR side decides.
		bLogicAnd = (pLogicCondition.eLogicOperator == e_LogicOperator.eLogicAnd);
	}
	else
	{
		bLogicAnd = true;
		foreach (BookmarkCondition AndCondition in pLogicCondition.aLogicAndConditions)
		{
			if (!DoesBookmarkMatchesCondition(AndCondition, sBookmarkXml))
			{
				bLogicAnd = false;
				break;
			}
		}
	}
	if ((pLogicCondition.aLogicOrConditions == null) || (pLogicCondition.aLogicOrConditions.Length == 0))
	{
		// an empty list leaves the other one to decide, and no conditions match every bookmark
		bLogicOr = bLogicAnd || (pLogicCondition.aLogicAndConditions == null) || (pLogicCondition.aLogicAndConditions.Length == 0);
	}
	else
	{
		bLogicOr = false;
		foreach (BookmarkCondition OrCondition in pLogicCondition.aLogicOrConditions)
		{
			if (DoesBookmarkMatchesCondition(OrCondition, sBookmarkXml))
			{
				bLogicOr = true;
				break;
			}
		}
	}
	if (pLogicCondition.eLogicOperator == e_LogicOperator.eLogicAnd)
	{
		return bLogicAnd && bLogicOr;
	}
	return bLogicAnd || bLogicOr;
}

/// <summary>
/// Writes the reaction and the display time from the settings root, setting both to 0 first so that
/// every early return leaves defined values. The time is read only when the reaction is
/// eDisplayFadingDialog, and it becomes 5000 when TimeToDisplayBookmark is missing. Null settings
/// return with both values at 0, but malformed XML throws from LoadXml.
/// </summary>
internal static unsafe void GetNotificationTypeFromSettings(string strBookmarkSettings, BookmarkReaction* eBookmarkReaction, uint* nTimeToDisplayBookmark)
{
	System.Xml.XmlDocument xDoc = null;
	System.Xml.XmlNode xNode = null;
	System.Xml.XmlNode xTemp = null;
	*eBookmarkReaction = 0;
	*nTimeToDisplayBookmark = 0;
	if (strBookmarkSettings == null)
		return;
	xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(strBookmarkSettings);
	xNode = xDoc.DocumentElement.SelectSingleNode("BookmarkNotificationType");
	if (xNode == null)
		return;
	*eBookmarkReaction = (BookmarkReaction)Convert.ToInt32(xNode.InnerText);
	if (*eBookmarkReaction != BookmarkReaction.eDisplayFadingDialog)
		return;
	xTemp = xDoc.DocumentElement.SelectSingleNode("TimeToDisplayBookmark");
	if (xTemp == null)
	{
		*nTimeToDisplayBookmark = 5000;
		return;
	}
	*nTimeToDisplayBookmark = Convert.ToUInt32(xTemp.InnerText);
}

/// <summary>
/// Builds an unattached BookmarkListColumn element with a text child and a width child, which
/// ConvertXmlNodeToColumnHeader reads back.
/// </summary>
internal static System.Xml.XmlNode ConvertColumnHeaderToXmlNode(System.Xml.XmlDocument xDoc, string sColumnText, int nColumnWidth)
{
	System.Xml.XmlNode __retval = null;
	System.Xml.XmlNode xTextNode = null;
	System.Xml.XmlNode xWidthNode = null;
	__retval = xDoc.CreateElement("BookmarkListColumn");
	xTextNode = xDoc.CreateElement("BookmarkListColumnText");
	xTextNode.InnerText = sColumnText;
	__retval.AppendChild(xTextNode);
	xWidthNode = xDoc.CreateElement("BookmarkListColumnWidth");
	xWidthNode.InnerText = nColumnWidth.ToString();
	__retval.AppendChild(xWidthNode);
	return __retval;
}

/// <summary>
/// Reads a BookmarkListColumn element. A missing text gives an empty string and a missing width
/// gives 130, so an element with only a text child yields a width of 130. A width that is not an
/// integer throws FormatException.
/// </summary>
internal static unsafe void ConvertXmlNodeToColumnHeader(System.Xml.XmlNode xColumnNode, ref string sColumnText, int* nColumnWidth)
{
	System.Xml.XmlNode xTemp = null;
	System.Xml.XmlNode xTextNode = null;
	xTextNode = xColumnNode.SelectSingleNode("BookmarkListColumnText");
	if (xTextNode != null)
	{
		sColumnText = xTextNode.InnerText;
	}
	else
	{
		sColumnText = "";
	}
	xTemp = xColumnNode.SelectSingleNode("BookmarkListColumnWidth");
	if (xTemp != null)
	{
		*nColumnWidth = Convert.ToInt32(xTemp.InnerText);
	}
	else
	{
		*nColumnWidth = 130;
	}
}

/// <summary>
/// Maps an alarm code to its display name by switching on the code as uint, so codes with the top
/// bit set compare as large unsigned values and match the 0x8... cases. Any code without a case
/// gives "Unknown".
/// </summary>
internal static string GetAlarmTypeName(e_QS_AlarmType eAlarmType)
{
	string __retval = null;
	switch ((uint)eAlarmType)
	{
	case 0x00000001u:
		__retval = "External";
		break;
	case 0x80000011u:
		__retval = "Camera Tamper";
		break;
	case 0x80000020u:
		__retval = "Bad Quality";
		break;
	case 0x80000021u:
		__retval = "Video too saturated";
		break;
	case 0x80000022u:
		__retval = "Video too dark";
		break;
	case 0x80000023u:
		__retval = "Video too noisy";
		break;
	case 0x80000024u:
		__retval = "Video too shaky";
		break;
	case 0x80000030u:
		__retval = "Camera blocked";
		break;
	case 0x80000040u:
		__retval = "No video";
		break;
	case 0x80000100u:
		__retval = "Person moving in an area";
		break;
	case 0x80000101u:
		__retval = "Crowding";
		break;
	case 0x80000102u:
		__retval = "Gang";
		break;
	case 0x80000103u:
		__retval = "Person Crossing a Line";
		break;
	case 0x80000104u:
		__retval = "Person Tailgating";
		break;
	case 0x80000105u:
		__retval = "Loitering";
		break;
	case 0x80000106u:
		__retval = "Grouping";
		break;
	case 0x80000107u:
		__retval = "Falling Person";
		break;
	case 0x80000108u:
		__retval = "Person Count Exceeded";
		break;
	case 0x80000109u:
		__retval = "Group Standing";
		break;
	case 0x80000200u:
		__retval = "Forbiden Direction";
		break;
	case 0x80000201u:
		__retval = "Forbidden Turn";
		break;
	case 0x80000202u:
		__retval = "Forbidden U-Turn";
		break;
	case 0x80000203u:
		__retval = "Forbidden Parking";
		break;
	case 0x80000220u:
		__retval = "Speeding";
		break;
	case 0x80000221u:
		__retval = "Slowing";
		break;
	case 0x80000222u:
		__retval = "Vehicle moving in an area";
		break;
	case 0x80000223u:
		__retval = "Vehicle Crossing a Line";
		break;
	case 0x80000224u:
		__retval = "Stopped Vehicle";
		break;
	case 0x80000225u:
		__retval = "Vehicle Tailgating";
		break;
	case 0x80000226u:
		__retval = "Vehicle Count Exceeded";
		break;
	case 0x80000300u:
		__retval = "Vessel";
		break;
	case 0x80000400u:
		__retval = "Abandoned Object";
		break;
	case 0x80000401u:
		__retval = "Missing Object";
		break;
	case 0x80000402u:
		__retval = "Assets Protection";
		break;
	case 0x80000403u:
		__retval = "Obstacle Detected";
		break;
	case 0x80000000u:
		__retval = "Video Alanytics";
		break;
	case 0x00000002u:
		__retval = "Sensor";
		break;
	case 0x00000003u:
		__retval = "Activity Detection";
		break;
	case 0x00000004u:
		__retval = "Video Loss";
		break;
	case 0x00000005u:
		__retval = "Extreme Illumination";
		break;
	case 0x00000006u:
		__retval = "Video Reconnection";
		break;
	case 0x0000000Au:
		__retval = "Device Malfunction";
		break;
	case 0x0000000Bu:
		__retval = "Device Tamper";
		break;
	case 0x0000000Cu:
		__retval = "External Bookmark";
		break;
	default:
		__retval = "Unknown";
		break;
	}
	return __retval;
}

internal static unsafe std.h.j* CreateListEnd(std.h* @this, std.h.j* __retval)
{
	InitializeListIterator(__retval, *((std.m._Node**)((nint)@this + 20)), @this);
	return __retval;
}

/// <summary>
/// Node layout used by these helpers: the next pointer at offset 0, the previous pointer at offset
/// 4, and the value from offset 8.
/// </summary>
internal static unsafe std.m._Node** GetNodeNextPointer(std.m._Node* _Pnode)
{
	std.m._Node** __retval = (std.m._Node**)(_Pnode);
	return __retval;
}

internal static unsafe std.m._Node** GetNodePrevPointer(std.m._Node* _Pnode)
{
	std.m._Node** __retval = (std.m._Node**)((nint)_Pnode + 4);
	return __retval;
}

internal static unsafe std.h.j* InitializeListIterator(std.h.j* @this, std.m._Node* _Pnode, std.h* _Plist)
{
	InitializeListIteratorNode((std.h.i*)@this, _Pnode, _Plist);
	return @this;
}

/// <summary>
/// Each iterator holds its current node at offset 4, after the container binding at offset 0.
/// </summary>
internal static unsafe std.m._Node* GetIteratorNode(std.h.i* @this)
{
	std.m._Node* __retval = *((std.m._Node**)((nint)@this + 4));
	return __retval;
}

/// <summary>
/// Here the value area from offset 8 of the node is read as a device info block.
/// </summary>
internal static unsafe s_QS_DeviceInfo* GetNodeValuePointer(std.m._Node* _Pnode)
{
	s_QS_DeviceInfo* __retval = (s_QS_DeviceInfo*)((nint)_Pnode + 8);
	return __retval;
}

/// <summary>
/// Reads the limit through the allocator at offset 16; GetAllocatorMaxSize ignores its argument and
/// returns its constant.
/// </summary>
internal static unsafe uint GetListMaxSize(std.h* @this)
{
	uint __retval = GetAllocatorMaxSize((std.n*)((nint)@this + 16));
	return __retval;
}

internal static unsafe void AssignDeviceInfoValue(std.n* @this, s_QS_DeviceInfo* _Ptr, s_QS_DeviceInfo* _Val)
{
	ConstructDeviceInfo(_Ptr, _Val);
}

/// <summary>
/// Frees one node with delete whatever count says.
/// </summary>
internal static unsafe void FreeListNode(std.s* @this, std.m._Node* _Ptr, uint count)
{
	delete((void*)_Ptr);
}

internal static unsafe std.m._Node* AllocateListNodes(std.s* @this, uint _Count)
{
	std.m._Node* __retval = NewDeviceInfoNodes(_Count, null);
	return __retval;
}

internal static unsafe void AssignNodePointerValue(std.u* @this, std.m._Node** _Ptr, std.m._Node** _Val)
{
	ConstructNodePointer(_Ptr, _Val);
}

internal static unsafe void DestroyNodePointer(std.u* @this, std.m._Node** _Ptr)
{
	DestroyNodePointerStorage(_Ptr);
}

/// <summary>
/// Clears the iterator, stores the node at offset 4, and binds the iterator to the list. A null
/// list is reported to _invalid_parameter_noinfo before the bind.
/// </summary>
internal static unsafe std.h.i* InitializeListIteratorNode(std.h.i* @this, std.m._Node* _Pnode, std.h* _Plist)
{
	InitializeIteratorPrefix((std.v*)@this);
	*((std.m._Node**)((nint)@this + 4)) = _Pnode;
	if (_Plist == null)
	{
		_invalid_parameter_noinfo();
	}
	BindIteratorToContainer((std._Iterator_base_aux*)@this, (std._Container_base_aux*)_Plist);
	return @this;
}

/// <summary>
/// This set-up chain ends in InitializeIteratorBase, which clears the binding slot.
/// </summary>
internal static unsafe std.v* InitializeIteratorPrefix(std.v* @this)
{
	InitializeIteratorBaseWrapper((std.w*)@this);
	return @this;
}

internal static unsafe std.w* InitializeIteratorBaseWrapper(std.w* @this)
{
	InitializeIteratorBase((std._Iterator_base_aux*)@this);
	return @this;
}

/// <summary>
/// The conditional would pick 1 only for a zero constant, so the constant itself is returned.
/// </summary>
internal static unsafe uint GetAllocatorMaxSize(std.n* @this)
{
	uint __count = 8073246u;
	uint __retval = (0u < __count) ? __count : 1u;
	return __retval;
}

/// <summary>
/// Stores *_Val into the slot at _Ptr through PlacementNew, which hands _Ptr straight back; a null
/// _Ptr skips the store.
/// </summary>
internal static unsafe void ConstructNodePointer(std.m._Node** _Ptr, std.m._Node** _Val)
{
	std.m._Node** pPlace = (std.m._Node**)PlacementNew(4u, (void*)_Ptr);
	if (pPlace != null)
	{
		*pPlace = *_Val;
	}
}

internal static unsafe void DestroyNodePointerStorage(std.m._Node** _Ptr)
{
}

/// <summary>
/// Returns true when __native_dllmain_reason is uint.MaxValue, or when __native_vcclrit_reason is
/// anything other than uint.MaxValue. Otherwise it returns true unless the reason is 0 or 1. For
/// example, a reason of 2 with the other field at uint.MaxValue gives true, and a reason of 1 gives
/// false.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool IsNativeDllMainComplete()
{
	if (__native_dllmain_reason == uint.MaxValue)
	{
		return true;
	}
	if (__native_vcclrit_reason != uint.MaxValue)
	{
		return true;
	}
	return (__native_dllmain_reason != 1u) && (__native_dllmain_reason != 0u);
}

/// <summary>
/// Returns 0, and its only other effect is keeping a boxed value alive.
/// </summary>
internal static unsafe int NativeExitCallback(void* cookie)
{
	GC.KeepAlive((object)int.MaxValue);
	return 0;
}

/// <summary>
/// True while the native part exists but has not started. It is also true while process start-up
/// exists, has not finished, and __native_startup_state is still __uninitialized.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool IsNativeStartupPending()
{
	return (HasNativePart() && !NativeStarted) || (HasProcessStartup() && !ProcessStartupDone && (__native_startup_state == __enative_startup_state.__uninitialized));
}

/// <summary>
/// These reset helpers each put one start-up flag or progress state back to its zero value.
/// Clearing ExitRegistered makes OnAppDomainUnload skip its work.
/// </summary>
internal static void ResetWorkingCount()
{
	ExitRegistered = 0;
}

internal static void ResetExitHandledFlag()
{
	ExitHandledFlag = 0;
}

internal static void ResetModuleReady()
{
	ModuleReady = false;
}

internal static void ResetProgressStateWork()
{
	ProgressStateWork = default(CrtImplementationDetails.Progress.State);
}

internal static void ResetProgressStateLoad()
{
	ProgressStateLoad = default(CrtImplementationDetails.Progress.State);
}

internal static void ResetProgressStateFinish()
{
	ProgressStateFinish = default(CrtImplementationDetails.Progress.State);
}

internal static void ResetProgressStateSetup()
{
	ProgressStateSetup = default(CrtImplementationDetails.Progress.State);
}

/// <summary>
/// The failure text is stored in the error handle first, so a later GetGcHandleTarget reads this
/// text if the default-domain step fails.
/// </summary>
internal static unsafe void ReportDefaultAppDomainLoadFailure(CrtImplementationDetails.LanguageSupport* @this)
{
	SetGcHandleTarget((ErrorMessageHandle*)@this, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
	InitializeDefaultAppDomain();
}

[DebuggerStepThrough]
internal static unsafe void RegisterUnloadEventsOrFail(CrtImplementationDetails.LanguageSupport* @this)
{
	SetGcHandleTarget((ErrorMessageHandle*)@this, "The C++ module failed to load during registration for the unload events.\n");
	RegisterUnloadHandler(new System.EventHandler(OnAppDomainUnload));
}

internal static void RunAppExitCallback()
{
	_app_exit_callback();
}

/// <summary>
/// Runs the exit callback and then marks the native part stopped. _cexit runs only when
/// StartedCRuntime is set, and the start-up state and that flag are reset with it, so a later start
/// can run again. Always returns 0.
/// </summary>
internal static unsafe int RunNativeExitCallback(void* cookie)
{
	_exit_callback();
	NativeStarted = false;
	if (StartedCRuntime)
	{
		_cexit();
		__native_startup_state = __enative_startup_state.__uninitialized;
		StartedCRuntime = false;
	}
	ProcessStartupDone = false;
	return 0;
}

/// <summary>
/// Runs at most once while ExitRegistered is nonzero, because Interlocked.Exchange lets only the
/// caller that saw ExitHandledFlag at 0 go on. It drops one module user and runs the app exit
/// callback. With one user, the count falls from 1 to 0 and RunModuleExit also runs; with two, it
/// falls to 1 and only the callback runs.
/// </summary>
[PrePrepareMethod]
[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
internal static void OnAppDomainUnload(object source, EventArgs arguments)
{
	if ((ExitRegistered != 0) && (Interlocked.Exchange(ref ExitHandledFlag, 1) == 0))
	{
		bool bLastUser = Interlocked.Decrement(ref ModuleUserCount) == 0;
		_app_exit_callback();
		if (bLastUser)
		{
			RunModuleExit();
		}
	}
}

/// <summary>
/// Gives back the user count that InvokeNativeEntryGuarded took once start-up has failed. An
/// exception from this clean-up is chained to the original with ChainException instead of replacing
/// it.
/// </summary>
[DebuggerStepThrough]
[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
internal static unsafe void ReleaseAfterException(CrtImplementationDetails.LanguageSupport* @this, Exception innerException)
{
	try
	{
		bool bLastUser = Interlocked.Decrement(ref ModuleUserCount) == 0;
		RunAppExitCallback();
		if (bLastUser)
		{
			RunModuleExit();
		}
	}
	catch (Exception ex)
	{
		ChainException(innerException, ex);
	}
}

[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
[DebuggerStepThrough]
internal static unsafe void InvokeNativeEntryGuarded(CrtImplementationDetails.LanguageSupport* @this)
{
	bool hadLockIncremented = false;
	RuntimeHelpers.PrepareConstrainedRegions();
	try
	{
		SetGcHandleTarget((ErrorMessageHandle*)@this, "The C++ module failed to load.\n");
		// The empty try with the increment in its finally places the increment and the flag inside
		// a constrained region, where a thread abort cannot separate them. hadLockIncremented is
		// therefore true exactly when the count went up.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
		}
		finally
		{
			Interlocked.Increment(ref ModuleUserCount);
			hadLockIncremented = true;
		}
		RunModuleStartup(@this);
	}
	catch (Exception ex)
	{
		// The count is given back only if it was taken. The report then uses the message set last,
		// which names the step that failed.
		if (hadLockIncremented)
			ReleaseAfterException(@this, ex);
		ReportErrorWithException(GetGcHandleTarget((ErrorMessageHandle*)@this), ex);
	}
}

internal static unsafe CrtImplementationDetails.LanguageSupport* CreateNativeHandle(CrtImplementationDetails.LanguageSupport* @this)
{
	AllocateGcHandle((ErrorMessageHandle*)@this);
	return @this;
}

internal static unsafe void FreeNativeHandle(CrtImplementationDetails.LanguageSupport* @this)
{
	FreeGcHandle((ErrorMessageHandle*)@this);
}

[DebuggerStepThrough]
internal static unsafe ErrorMessageHandle* AllocateGcHandle(ErrorMessageHandle* @this)
{
	IntPtr hHandle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
	*((void**)@this) = hHandle.ToPointer();
	return @this;
}

[DebuggerStepThrough]
internal static unsafe void FreeGcHandle(ErrorMessageHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	handle.Free();
	*((void**)@this) = null;
}

[DebuggerStepThrough]
internal static unsafe ErrorMessageHandle* SetGcHandleTarget(ErrorMessageHandle* @this, string value)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	handle.Target = value;
	return @this;
}

internal static unsafe string GetGcHandleTarget(ErrorMessageHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	return (string)handle.Target;
}

/// <summary>
/// Returns null when ValueTypeHandle is null. Otherwise it rebuilds the GCHandle from that pointer
/// and returns the handle itself, boxed as a ValueType, not the handle's target.
/// </summary>
[DebuggerStepThrough]
internal static unsafe ValueType GetValueTypeFromHandle()
{
	if (ValueTypeHandle != null)
	{
		return (ValueType)GCHandle.FromIntPtr(new IntPtr(ValueTypeHandle));
	}
	return null;
}

[DebuggerStepThrough]
[return: MarshalAs(UnmanagedType.U1)]
internal static bool HasNativeHandle()
{
	return GetNativeHandleHolder() != null;
}

/// <summary>
/// The first call, when no holder exists, creates a holder, clears ValueTypeHandle and resets
/// ExitDepth; every call then adds one to the depth. ReleaseNativeHandleRef undoes one call and
/// clears the holder when the depth reaches 0. Two ensures followed by two releases go 1, 2, 1, 0,
/// and only the last release clears the holder.
/// </summary>
[DebuggerStepThrough]
internal static unsafe void EnsureNativeHandle()
{
	if (!HasNativeHandle())
	{
		object holder = new object();
		ValueTypeHandle = null;
		SetNativeHandleHolder(holder);
		ExitDepth = 0;
	}
	ExitDepth = ExitDepth + 1;
}

/// <summary>
/// Returns whether a holder exists after EnsureNativeHandle; the depth has already been raised by
/// then, whatever this returns.
/// </summary>
[DebuggerStepThrough]
[return: MarshalAs(UnmanagedType.U1)]
internal static bool TryEnsureNativeHandle()
{
	EnsureNativeHandle();
	return HasNativeHandle();
}

[DebuggerStepThrough]
internal static void ReleaseNativeHandleRef()
{
	ExitDepth = ExitDepth - 1;
	if (ExitDepth == 0)
	{
		ClearNativeHandleHolder();
	}
}

/// <summary>
/// Sets up an empty exit list. A 128-byte block holds 32 entries of 4 bytes, the pointer size this
/// file's layouts use, and begin and end both hold the encoded block address. Returns 1 when the
/// holder exists and the list was set up, otherwise 0 with nothing allocated.
/// </summary>
[DebuggerStepThrough]
internal static unsafe int _initatexit_m()
{
	bool bVal = true;
	int length = 0;
	if (TryEnsureNativeHandle() == bVal)
	{
		IntPtr block = Marshal.AllocHGlobal(128);
		__onexitbegin_m = (delegate*<void>*)_encode_pointer(block.ToPointer());
		__onexitend_m = __onexitbegin_m;
		__exit_list_size_m = 32u;
		length = 1;
	}
	return length;
}

/// <summary>
/// Does the same set-up for the app-domain list, but returns 1 even when TryEnsureNativeHandle
/// fails and nothing was allocated.
/// </summary>
[DebuggerStepThrough]
internal static unsafe int _initatexit_app_domain()
{
	bool bVal = true;
	if (TryEnsureNativeHandle() == bVal)
	{
		IntPtr block = Marshal.AllocHGlobal(128);
		__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(block.ToPointer());
		__onexitend_app_domain = __onexitbegin_app_domain;
		__exit_list_size_app_domain = 32u;
	}
	return 1;
}

/// <summary>
/// Uses the module that declares CrtImplementationDetails.ThisModule, so method tokens are resolved
/// against this module.
/// </summary>
[DebuggerStepThrough]
internal static ModuleHandle GetThisModuleHandle()
{
	return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
}

/// <summary>
/// Treats the low 32 bits of the pointer value as a metadata method token of this module, resolves
/// it through the module handle, and returns that method's native entry point.
/// </summary>
[DebuggerStepThrough]
internal static unsafe delegate*<void*> ResolveMethodFunctionPointer(delegate*<void*> methodToken)
{
	ModuleHandle mh = GetThisModuleHandle();
	RuntimeMethodHandle methodHandle = mh.ResolveMethodHandle((int)(void*)methodToken);
	IntPtr functionPointer = methodHandle.GetFunctionPointer();
	return (delegate*<void*>)functionPointer.ToPointer();
}

/// <summary>
/// Writes the result slot at offset 24. HandleInitializeMessage, HandleTerminateMessage and
/// HandlePingMessage read it back from that offset.
/// </summary>
internal static unsafe void SetMessageResult(CbmBookmarkBase.Message* @this, e_QSR_RESULT eResult)
{
	*((int*)((nint)@this + 24)) = (int)eResult;
}

/// <summary>
/// Clears the 300-byte block, stores its size of 300 at offset 0, and writes 6 at offset 264.
/// BM_Initialize calls this only when the host passed a block.
/// </summary>
internal static unsafe void InitializeDriverInformation(CbmBookmarksReceiver* @this, s_BM_DriverInformation* pDriverInformation)
{
	memset((void*)pDriverInformation, 0, 300u);
	*((int*)((nint)pDriverInformation + 0)) = 300;
	*((int*)((nint)pDriverInformation + 264)) = 6;
}

/// <summary>
/// Calls Destroy on the server behind the handle at offset 856, then clears the handle's target;
/// the handle stays allocated until FreeServerHandle runs in RunMessageQueue. A null target, as on
/// a client receiver, skips both steps. Always returns true. After this, OnBookmarkReceived finds a
/// null server and forwards nothing.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool DestroyServerHandle(CbmBookmarksReceiver* @this)
{
	if (GetServerHandleTarget((ServerHandle*)((nint)@this + 856)) != null)
	{
		GetServerHandleInstance((ServerHandle*)((nint)@this + 856)).Destroy();
		SetServerHandleTarget((ServerHandle*)((nint)@this + 856), null);
	}
	return true;
}

/// <summary>
/// Does the same for the client handle at offset 860, including the true result.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool DestroyClientHandle(CbmBookmarksReceiver* @this)
{
	if (GetClientHandleTarget((ClientHandle*)((nint)@this + 860)) != null)
	{
		GetClientHandleInstance((ClientHandle*)((nint)@this + 860)).Destroy();
		SetClientHandleTarget((ClientHandle*)((nint)@this + 860), null);
	}
	return true;
}

internal static unsafe ServerHandle* AllocateServerHandle(ServerHandle* @this, CbmBookmarksServer value)
{
	IntPtr hHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value));
	*((void**)@this) = hHandle.ToPointer();
	return @this;
}

[DebuggerStepThrough]
internal static unsafe void FreeServerHandle(ServerHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	handle.Free();
	*((void**)@this) = null;
}

[DebuggerStepThrough]
internal static unsafe ServerHandle* SetServerHandleTarget(ServerHandle* @this, CbmBookmarksServer value)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	handle.Target = value;
	return @this;
}

/// <summary>
/// GetServerHandleTarget and GetServerHandleInstance do the same read, and a null target gives null
/// from both.
/// </summary>
internal static unsafe CbmBookmarksServer GetServerHandleTarget(ServerHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	return (CbmBookmarksServer)handle.Target;
}

internal static unsafe CbmBookmarksServer GetServerHandleInstance(ServerHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	return (CbmBookmarksServer)handle.Target;
}

internal static unsafe ClientHandle* AllocateClientHandle(ClientHandle* @this, CbmBookmarksClient value)
{
	IntPtr hHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value));
	*((void**)@this) = hHandle.ToPointer();
	return @this;
}

[DebuggerStepThrough]
internal static unsafe void FreeClientHandle(ClientHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	handle.Free();
	*((void**)@this) = null;
}

[DebuggerStepThrough]
internal static unsafe ClientHandle* SetClientHandleTarget(ClientHandle* @this, CbmBookmarksClient value)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	handle.Target = value;
	return @this;
}

internal static unsafe CbmBookmarksClient GetClientHandleTarget(ClientHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	return (CbmBookmarksClient)handle.Target;
}

internal static unsafe CbmBookmarksClient GetClientHandleInstance(ClientHandle* @this)
{
	GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((void**)@this)));
	return (CbmBookmarksClient)handle.Target;
}

/// <summary>
/// Has no effect; calls with one argument bind to the imported delete instead.
/// </summary>
internal static unsafe void delete(void* pointer, void* place)
{
}

/// <summary>
/// Stores the container pointer in the aux block's first slot, where GetAuxContainer reads it back.
/// </summary>
internal static unsafe std._Aux_cont* InitializeAuxContainer(std._Aux_cont* @this, std._Container_base_aux* _Pcont)
{
	*((std._Container_base_aux**)@this) = _Pcont;
	return @this;
}

internal static unsafe std._Container_base_aux* GetAuxContainer(std._Aux_cont* @this)
{
	std._Container_base_aux* __retval = *((std._Container_base_aux**)(@this));
	return __retval;
}

internal static unsafe std._Container_base_aux* GetContainerBase(std._Container_base_aux* @this)
{
	return @this;
}

internal static unsafe void DestroyContainerBase(std._Container_base_aux* container)
{
}

/// <summary>
/// Compares only the first slots, the container binding, so it tells whether two iterators belong
/// to the same container, not whether they are on the same node.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IteratorsEqual(std._Iterator_base_aux* @this, std._Iterator_base_aux* _Other)
{
	return *((std._Container_base_aux**)@this) == *((std._Container_base_aux**)_Other);
}

/// <summary>
/// An iterator counts as valid once it has been bound, that is, when its first slot is non-null.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IteratorIsValid(std._Iterator_base_aux* @this)
{
	return *((std._Container_base_aux**)@this) != null;
}

/// <summary>
/// Returns the time since StampMessageTime ran, in QSR_GetTickCount units: the tick count now minus
/// the stamp at offset 16. A stamp of 1000 read at 1500 gives 500.
/// </summary>
internal static unsafe ulong GetMessageAge(CbmBookmarkBase.Message* @this)
{
	ulong __retval = QSR_GetTickCount() - (ulong)(*((long*)((nint)@this + 16)));
	return __retval;
}

/// <summary>
/// The priority sits at offset 28; InsertMessageByPriority compares these values to place new
/// messages.
/// </summary>
internal static unsafe CbmBookmarkBase.Message.e_MessagePriority GetMessagePriority(CbmBookmarkBase.Message* @this)
{
	CbmBookmarkBase.Message.e_MessagePriority __retval = (CbmBookmarkBase.Message.e_MessagePriority)(*((int*)((nint)@this + 28)));
	return __retval;
}

/// <summary>
/// The payload starts right after the 32-byte header, where PostBookmarkMessage copies it.
/// </summary>
internal static unsafe sbyte* GetMessagePayload(CbmBookmarkBase.Message* @this)
{
	sbyte* __retval = (sbyte*)((nint)@this + 32);
	return __retval;
}

/// <summary>
/// The status sits at offset 564, which CompleteBookmarkInitialize and CompleteBookmarkTerminate
/// write.
/// </summary>
internal static unsafe CbmBookmarkBase.Status GetBookmarkStatus(CbmBookmarkBase* @this)
{
	CbmBookmarkBase.Status __retval = (CbmBookmarkBase.Status)(*((int*)((nint)@this + 564)));
	return __retval;
}

/// <summary>
/// Ignores its argument and returns 1.
/// </summary>
internal static unsafe uint GetBookmarkVirtualAddress(CbmBookmarkBase* @this, uint nVirtualAddress)
{
	uint __retval = 1u;
	return __retval;
}

/// <summary>
/// Returns the result value 1 and has no other effect.
/// </summary>
internal static unsafe e_QSR_RESULT StartBookmarkContext(CbmBookmarkBase* @this, uint nContextID)
{
	e_QSR_RESULT __retval = (e_QSR_RESULT)1;
	return __retval;
}

/// <summary>
/// nContextID carries the message's address, as RunMessageQueue passes it. The result is set to OK
/// before the handlers read it, so the initialize, ping and terminate completions report
/// QSR_RESULT_OK. Nothing happens when either pointer is null.
/// </summary>
internal static unsafe void DispatchBookmarkMessage(CbmBookmarkBase* @this, uint nContextID, CbmBookmarkBase* pBookmark)
{
	CbmBookmarkBase.Message* pMessage = (CbmBookmarkBase.Message*)nContextID;
	if ((pBookmark != null) && (pMessage != null))
	{
		SetMessageResult(pMessage, e_QSR_RESULT.QSR_RESULT_OK);
		ProcessBookmarkMessage(pBookmark, pMessage);
	}
}

/// <summary>
/// Empties the queue in three steps. Messages are dequeued and deleted one by one,
/// ClearMessageQueue then unlinks any nodes still present, and the signal counter is set to 0. A
/// dequeue that cannot take the lock within 10 seconds returns null, which ends the first step
/// early.
/// </summary>
internal static unsafe void ResetBookmarkState(CbmBookmarkBase* @this)
{
	ReleaseQueuedMessages(@this);
	ClearBookmarkQueue(@this);
	ResetSignalCount(@this);
}

/// <summary>
/// Sets the status to READY on success and to UNINITIALIZED otherwise before calling the host, so
/// the callback already sees the new status. The extra pointer is the address of offset 560, which
/// BM_Initialize fills with the receiver's own address, so the host gets a pointer to its handle.
/// </summary>
internal static unsafe void CompleteBookmarkInitialize(CbmBookmarkBase* @this, e_QSR_RESULT eResult, uint nContextID)
{
	if (eResult != e_QSR_RESULT.QSR_RESULT_OK)
	{
		*((int*)((nint)@this + 564)) = (int)CbmBookmarkBase.Status.STATUS_UNINITIALIZED;
	}
	else
	{
		*((int*)((nint)@this + 564)) = (int)CbmBookmarkBase.Status.STATUS_READY;
	}
	NotifyHost(@this, (uint)CbmBookmarkBase.MessageID.ME_MsgInitialize, eResult, nContextID, 0u, default(e_QS_DeviceType), 0u, (void*)((nint)@this + 560));
}

/// <summary>
/// Clears the queue before the callback and marks the receiver UNINITIALIZED after it. This runs on
/// the queue thread while it handles the terminate message, so the messages it drops are the ones
/// still queued at that point.
/// </summary>
internal static unsafe void CompleteBookmarkTerminate(CbmBookmarkBase* @this, e_QSR_RESULT eResult, uint nContextID)
{
	ResetBookmarkState(@this);
	NotifyHost(@this, (uint)CbmBookmarkBase.MessageID.ME_MsgTerminate, eResult, nContextID, 0u, default(e_QS_DeviceType), 0u, null);
	*((int*)((nint)@this + 564)) = (int)CbmBookmarkBase.Status.STATUS_UNINITIALIZED;
}

internal static unsafe void CompleteBookmarkPing(CbmBookmarkBase* @this, e_QSR_RESULT eResult, uint nContextID, uint nDSPnumber)
{
	NotifyHost(@this, (uint)CbmBookmarkBase.MessageID.ME_MsgPing, eResult, nContextID, nDSPnumber, default(e_QS_DeviceType), 0u, null);
}

/// <summary>
/// Events carry a context ID of 0 and always report QSR_RESULT_OK; pMoreInfo passes straight
/// through to the host.
/// </summary>
internal static unsafe void RaiseBookmarkEvent(CbmBookmarkBase* @this, uint nEventID, uint nDeviceID, e_QS_DeviceType eDeviceType, void* pMoreInfo, uint nDSPnumber)
{
	NotifyHost(@this, nEventID, e_QSR_RESULT.QSR_RESULT_OK, 0u, nDSPnumber, eDeviceType, nDeviceID, pMoreInfo);
}

/// <summary>
/// Uses the event at 780 as a lock around the counter at 776. It waits up to 10 seconds, increments
/// the counter, sets the event at 772 to wake the queue thread, and sets 780 again to release the
/// lock. If the lock is not taken in time, nothing is signalled, and the queued message waits for a
/// later wake-up.
/// </summary>
internal static unsafe void SignalBookmarkEvents(CbmBookmarkBase* @this)
{
	if (WaitForSingleObject(*((void**)((nint)@this + 780)), 10000u) == 0u)
	{
		*((int*)((nint)@this + 776)) = *((int*)((nint)@this + 776)) + 1;
		SetEvent(*((void**)((nint)@this + 772)));
		SetEvent(*((void**)((nint)@this + 780)));
	}
}

internal static unsafe void ReleaseDebugStream(CbmBookmarkBase* @this, s_DebugStream** ppDebugStream)
{
	TerminateDebugStream(ppDebugStream);
}

/// <summary>
/// Takes the queue lock, the event at offset 32, for up to 10 seconds, removes the front message
/// and sets the event again. It returns null both when the lock times out, without setting the
/// event, and when the list is empty, so callers cannot tell the two apart.
/// </summary>
internal static unsafe CbmBookmarkBase.Message* DequeueMessage(MessageQueue* @this)
{
	CbmBookmarkBase.Message* __retval = null;
	if (WaitForSingleObject(*((void**)((nint)@this + 32)), 10000u) != 0u)
	{
		__retval = null;
	}
	else if (GetMessageQueueCount((std.bs*)((nint)@this + 4)) == 0u)
	{
		SetEvent(*((void**)((nint)@this + 32)));
		__retval = null;
	}
	else
	{
		CbmBookmarkBase.Message* pMessage = *((CbmBookmarkBase.Message**)GetMessageListFront((std.bs*)((nint)@this + 4)));
		PopMessageListFront((std.bs*)((nint)@this + 4));
		SetEvent(*((void**)((nint)@this + 32)));
		__retval = pMessage;
	}
	return __retval;
}

/// <summary>
/// Inserts by priority under the same 10-second lock. It returns false only when the lock was not
/// taken; the message is then not queued and still belongs to the caller, which is why
/// PostBookmarkMessage deletes it.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool EnqueueMessage(MessageQueue* @this, CbmBookmarkBase.Message* pMessage)
{
	var __retval = default(bool);
	if (WaitForSingleObject(*((void**)((nint)@this + 32)), 10000u) != 0u)
	{
		__retval = false;
	}
	else
	{
		InsertMessageByPriority(@this, pMessage);
		SetEvent(*((void**)((nint)@this + 32)));
		__retval = true;
	}
	return __retval;
}

/// <summary>
/// Unlinks and frees every node under the lock. The messages that the nodes point to are left
/// alone, since ReleaseMessageNode does nothing.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool ClearMessageQueue(MessageQueue* @this)
{
	var __retval = default(bool);
	if (WaitForSingleObject(*((void**)((nint)@this + 32)), 10000u) != 0u)
	{
		__retval = false;
	}
	else
	{
		ClearMessageNodes((std.bs*)((nint)@this + 4));
		SetEvent(*((void**)((nint)@this + 32)));
		__retval = true;
	}
	return __retval;
}

/// <summary>
/// The first element is the node after the one at offset 20. On an empty list that is the offset-20
/// node itself, so begin equals end.
/// </summary>
internal static unsafe std.bs.df* CreateMessageListBegin(std.bs* @this, std.bs.df* __retval)
{
	InitializeMessageListIterator(__retval, *GetMessageNodeNext(*((std.bv._Node**)((nint)@this + 20))), @this);
	return __retval;
}

/// <summary>
/// The end position is the node at offset 20 itself.
/// </summary>
internal static unsafe std.bs.df* CreateMessageListEnd(std.bs* @this, std.bs.df* __retval)
{
	InitializeMessageListIterator(__retval, *((std.bv._Node**)((nint)@this + 20)), @this);
	return __retval;
}

/// <summary>
/// Detaches the chain first: the head's next and previous are pointed back at the head, and the
/// count at 24 is set to 0. It then walks the old chain through saved next pointers and frees each
/// node until it reaches the head again. Each next pointer is read before its node is freed. For
/// three nodes A, B and C, it frees A, B and C and stops at the head, which stays allocated.
/// </summary>
internal static unsafe void ClearMessageNodes(std.bs* @this)
{
	std.bv._Node* pNodeToDel = *GetMessageNodeNext(*((std.bv._Node**)((nint)@this + 20)));
	*GetMessageNodeNext(*((std.bv._Node**)((nint)@this + 20))) = *((std.bv._Node**)((nint)@this + 20));
	*GetMessageNodePrev(*((std.bv._Node**)((nint)@this + 20))) = *((std.bv._Node**)((nint)@this + 20));
	*((int*)((nint)@this + 24)) = 0;
	while (pNodeToDel != *((std.bv._Node**)((nint)@this + 20)))
	{
		std.bv._Node* pNextNode = *GetMessageNodeNext(pNodeToDel);
		DestroyMessageNodeValue((std.bz*)((nint)@this + 8), pNodeToDel);
		FreeMessageNode((std.bz*)((nint)@this + 8), pNodeToDel, 1u);
		pNodeToDel = pNextNode;
	}
}

internal static unsafe std.dg.di* CreateHandlerListBegin(std.dg* @this, std.dg.di* __retval)
{
	InitializeHandlerListIterator(__retval, *GetHandlerNodeNext(*((std.dn._Node**)((nint)@this + 20))), @this);
	return __retval;
}

internal static unsafe std.dg.di* CreateHandlerListEnd(std.dg* @this, std.dg.di* __retval)
{
	InitializeHandlerListIterator(__retval, *((std.dn._Node**)((nint)@this + 20)), @this);
	return __retval;
}

/// <summary>
/// The count sits at offset 24; ClearHandlerNodes sets it to 0.
/// </summary>
internal static unsafe uint GetHandlerCount(std.dg* @this)
{
	uint __retval = (uint)(*((int*)((nint)@this + 24)));
	return __retval;
}

/// <summary>
/// Uses the same detach-then-free walk as ClearMessageNodes, for the handler nodes.
/// </summary>
internal static unsafe void ClearHandlerNodes(std.dg* @this)
{
	std.dn._Node* pNodeToDel = *GetHandlerNodeNext(*((std.dn._Node**)((nint)@this + 20)));
	*GetHandlerNodeNext(*((std.dn._Node**)((nint)@this + 20))) = *((std.dn._Node**)((nint)@this + 20));
	*GetHandlerNodePrev(*((std.dn._Node**)((nint)@this + 20))) = *((std.dn._Node**)((nint)@this + 20));
	*((int*)((nint)@this + 24)) = 0;
	while (pNodeToDel != *((std.dn._Node**)((nint)@this + 20)))
	{
		std.dn._Node* pNextNode = *GetHandlerNodeNext(pNodeToDel);
		DestroyHandlerNodeValue((std.dq*)((nint)@this + 8), pNodeToDel);
		FreeHandlerNode((std.dq*)((nint)@this + 8), pNodeToDel, 1u);
		pNodeToDel = pNextNode;
	}
}

/// <summary>
/// Returns the address of the value slot at offset 8 of the current node. It first calls
/// _invalid_parameter_noinfo when the iterator is unbound or sits on the end node at offset 20 of
/// its container.
/// </summary>
internal static unsafe EventHandler** GetHandlerReference(std.dg.dh* @this)
{
	if (!IteratorIsValid((std._Iterator_base_aux*)@this))
	{
		_invalid_parameter_noinfo();
	}
	if (*((std.dn._Node**)((nint)@this + 4)) == *((std.dn._Node**)((nint)GetIteratorContainer((std._Iterator_base_aux*)@this) + 20)))
	{
		_invalid_parameter_noinfo();
	}
	EventHandler** __retval = GetHandlerNodeValue(*((std.dn._Node**)((nint)@this + 4)));
	return __retval;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool HandlerIteratorNotEqual(std.dg.dh* @this, std.dg.dh* _Right)
{
	return !HandlerIteratorEqual(@this, _Right);
}

/// <summary>
/// Applies the same two checks as GetHandlerReference, then returns the message pointer slot of the
/// current node.
/// </summary>
internal static unsafe CbmBookmarkBase.Message** GetMessageReference(std.bs.de* @this)
{
	if (!IteratorIsValid((std._Iterator_base_aux*)@this))
	{
		_invalid_parameter_noinfo();
	}
	if (*((std.bv._Node**)((nint)@this + 4)) == *((std.bv._Node**)((nint)GetIteratorContainer((std._Iterator_base_aux*)@this) + 20)))
	{
		_invalid_parameter_noinfo();
	}
	CbmBookmarkBase.Message** __retval = GetMessageNodeValue(*((std.bv._Node**)((nint)@this + 4)));
	return __retval;
}

/// <summary>
/// Moves to the next node after the same two checks, so stepping from the end position is reported
/// through _invalid_parameter_noinfo.
/// </summary>
internal static unsafe std.bs.de* AdvanceMessageIterator(std.bs.de* @this)
{
	if (!IteratorIsValid((std._Iterator_base_aux*)@this))
	{
		_invalid_parameter_noinfo();
	}
	if (*((std.bv._Node**)((nint)@this + 4)) == *((std.bv._Node**)((nint)GetIteratorContainer((std._Iterator_base_aux*)@this) + 20)))
	{
		_invalid_parameter_noinfo();
	}
	*((std.bv._Node**)((nint)@this + 4)) = *GetMessageNodeNext(*((std.bv._Node**)((nint)@this + 4)));
	return @this;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool MessageIteratorNotEqual(std.bs.de* @this, std.bs.de* _Right)
{
	return !MessageIteratorEqual(@this, _Right);
}

/// <summary>
/// These destroy helpers forward through the base layers to FreeMessageListAux and
/// FreeHandlerListAux. RunMessageQueue calls the message one after ClearMessageList.
/// </summary>
internal static unsafe void DestroyMessageListHead(std.bt* @this)
{
	DestroyMessageListBase((std.bu*)@this);
}

internal static unsafe void DestroyHandlerListHead(std.dl* @this)
{
	DestroyHandlerListBase((std.dm*)@this);
}

internal static unsafe void DestroyMessageListBase(std.bu* @this)
{
	DestroyMessageListNodes((std.bv*)@this);
}

internal static unsafe void DestroyHandlerListBase(std.dm* @this)
{
	DestroyHandlerListNodes((std.dn*)@this);
}

internal static unsafe void DestroyMessageListNodes(std.bv* @this)
{
	FreeMessageListAux((std.bw*)@this);
}

internal static unsafe void DestroyHandlerListNodes(std.dn* @this)
{
	FreeHandlerListAux((std.dp*)@this);
}

internal static unsafe std.bv._Node** GetMessageNodeNext(std.bv._Node* _Pnode)
{
	std.bv._Node** __retval = (std.bv._Node**)(_Pnode);
	return __retval;
}

internal static unsafe std.bv._Node** GetMessageNodePrev(std.bv._Node* _Pnode)
{
	std.bv._Node** __retval = (std.bv._Node**)((nint)_Pnode + 4);
	return __retval;
}

internal static unsafe CbmBookmarkBase.Message** GetMessageNodeValue(std.bv._Node* _Pnode)
{
	CbmBookmarkBase.Message** __retval = (CbmBookmarkBase.Message**)((nint)_Pnode + 8);
	return __retval;
}

/// <summary>
/// Reads the count at offset 24, which InsertMessageByPriority raises and ClearMessageNodes sets to
/// 0.
/// </summary>
internal static unsafe uint GetMessageQueueCount(std.bs* @this)
{
	uint __retval = (uint)(*((int*)((nint)@this + 24)));
	return __retval;
}

/// <summary>
/// Frees every node, then the head node itself, and nulls the head pointer at offset 20. The
/// structure cannot be iterated or filled again until a new head is made, as in BM_Initialize.
/// </summary>
internal static unsafe void ClearMessageList(std.bs* @this)
{
	ClearMessageNodes(@this);
	DestroyMessageNodeLink((std.ca*)((nint)@this + 12), GetMessageNodeNext(*((std.bv._Node**)((nint)@this + 20))));
	DestroyMessageNodeLink((std.ca*)((nint)@this + 12), GetMessageNodePrev(*((std.bv._Node**)((nint)@this + 20))));
	FreeMessageNode((std.bz*)((nint)@this + 8), *((std.bv._Node**)((nint)@this + 20)), 1u);
	*((std.bv._Node**)((nint)@this + 20)) = null;
}

internal static unsafe std.CopyAssignHelperA* CopyAllocatorBase(std.CopyAssignHelperA* @this)
{
	return @this;
}

[SpecialName]
internal static unsafe std.CopyAssignHelperA* CopyAllocatorBase(std.CopyAssignHelperA* @this, std.CopyAssignHelperA* other)
{
	return @this;
}

/// <summary>
/// Frees one node with delete; count is ignored, and callers pass 1.
/// </summary>
internal static unsafe void FreeMessageNode(std.bz* @this, std.bv._Node* _Ptr, uint count)
{
	delete((void*)_Ptr);
}

/// <summary>
/// Leaves the message untouched, because ReleaseMessageNode is empty; the message block itself is
/// freed only through DeleteMessage.
/// </summary>
internal static unsafe void DestroyMessageNodeValue(std.bz* @this, std.bv._Node* _Ptr)
{
	ReleaseMessageNode(_Ptr);
}

internal static unsafe std.dn._Node** GetHandlerNodeNext(std.dn._Node* _Pnode)
{
	std.dn._Node** __retval = (std.dn._Node**)(_Pnode);
	return __retval;
}

internal static unsafe std.dn._Node** GetHandlerNodePrev(std.dn._Node* _Pnode)
{
	std.dn._Node** __retval = (std.dn._Node**)((nint)_Pnode + 4);
	return __retval;
}

internal static unsafe EventHandler** GetHandlerNodeValue(std.dn._Node* _Pnode)
{
	EventHandler** __retval = (EventHandler**)((nint)_Pnode + 8);
	return __retval;
}

/// <summary>
/// Does the same for the handler chain as ClearMessageList does for messages: it frees the nodes,
/// then the head, and nulls the pointer at 20.
/// </summary>
internal static unsafe void ClearHandlerList(std.dg* @this)
{
	ClearHandlerNodes(@this);
	DestroyHandlerNodeLink((std.dr*)((nint)@this + 12), GetHandlerNodeNext(*((std.dn._Node**)((nint)@this + 20))));
	DestroyHandlerNodeLink((std.dr*)((nint)@this + 12), GetHandlerNodePrev(*((std.dn._Node**)((nint)@this + 20))));
	FreeHandlerNode((std.dq*)((nint)@this + 8), *((std.dn._Node**)((nint)@this + 20)), 1u);
	*((std.dn._Node**)((nint)@this + 20)) = null;
}

internal static unsafe std.CopyAssignHelperB* CopyHandlerAllocatorBase(std.CopyAssignHelperB* @this)
{
	return @this;
}

[SpecialName]
internal static unsafe std.CopyAssignHelperB* CopyHandlerAllocatorBase(std.CopyAssignHelperB* @this, std.CopyAssignHelperB* other)
{
	return @this;
}

internal static unsafe void FreeHandlerNode(std.dq* @this, std.dn._Node* _Ptr, uint count)
{
	delete((void*)_Ptr);
}

internal static unsafe void DestroyHandlerNodeValue(std.dq* @this, std.dn._Node* _Ptr)
{
	ReleaseHandlerNode(_Ptr);
}

internal static unsafe std.dg.dh* AdvanceHandlerIterator(std.dg.dh* @this)
{
	if (!IteratorIsValid((std._Iterator_base_aux*)@this))
	{
		_invalid_parameter_noinfo();
	}
	if (*((std.dn._Node**)((nint)@this + 4)) == *((std.dn._Node**)((nint)GetIteratorContainer((std._Iterator_base_aux*)@this) + 20)))
	{
		_invalid_parameter_noinfo();
	}
	*((std.dn._Node**)((nint)@this + 4)) = *GetHandlerNodeNext(*((std.dn._Node**)((nint)@this + 4)));
	return @this;
}

/// <summary>
/// Reports through _invalid_parameter_noinfo when the left iterator is unbound or the two iterators
/// belong to different containers, then compares the node pointers at offset 4.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool HandlerIteratorEqual(std.dg.dh* @this, std.dg.dh* _Right)
{
	if (!IteratorIsValid((std._Iterator_base_aux*)@this) || !IteratorsEqual((std._Iterator_base_aux*)@this, (std._Iterator_base_aux*)_Right))
	{
		_invalid_parameter_noinfo();
	}
	return *((std.dn._Node**)((nint)@this + 4)) == *((std.dn._Node**)((nint)_Right + 4));
}

internal static unsafe std.dg.di* InitializeHandlerListIterator(std.dg.di* @this, std.dn._Node* _Pnode, std.dg* _Plist)
{
	InitializeHandlerIterator((std.dg.dh*)@this, _Pnode, _Plist);
	return @this;
}

internal static unsafe EventHandler** GetHandlerListIteratorValue(std.dg.di* @this)
{
	EventHandler** __retval = GetHandlerReference((std.dg.dh*)@this);
	return __retval;
}

internal static unsafe std.dg.di* AdvanceHandlerListIterator(std.dg.di* @this)
{
	AdvanceHandlerIterator((std.dg.dh*)@this);
	return @this;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool MessageIteratorEqual(std.bs.de* @this, std.bs.de* _Right)
{
	if (!IteratorIsValid((std._Iterator_base_aux*)@this) || !IteratorsEqual((std._Iterator_base_aux*)@this, (std._Iterator_base_aux*)_Right))
	{
		_invalid_parameter_noinfo();
	}
	return *((std.bv._Node**)((nint)@this + 4)) == *((std.bv._Node**)((nint)_Right + 4));
}

internal static unsafe std.bs.df* InitializeMessageListIterator(std.bs.df* @this, std.bv._Node* _Pnode, std.bs* _Plist)
{
	InitializeMessageIterator((std.bs.de*)@this, _Pnode, _Plist);
	return @this;
}

internal static unsafe CbmBookmarkBase.Message** GetMessageListIteratorValue(std.bs.df* @this)
{
	CbmBookmarkBase.Message** __retval = GetMessageReference((std.bs.de*)@this);
	return __retval;
}

internal static unsafe std.bs.df* AdvanceMessageListIterator(std.bs.df* @this)
{
	AdvanceMessageIterator((std.bs.de*)@this);
	return @this;
}

internal static unsafe void FreeAuxContainer(std.bx* @this, std._Aux_cont* _Ptr, uint count)
{
	delete((void*)_Ptr);
}

/// <summary>
/// Gets storage for _Count nodes from NewMessageNodes; BM_Initialize and InsertMessageByPriority
/// ask for 1.
/// </summary>
internal static unsafe std.bv._Node* AllocateMessageNodes(std.bz* @this, uint _Count)
{
	std.bv._Node* __retval = NewMessageNodes(_Count, null);
	return __retval;
}

internal static unsafe void AssignMessageNodeLink(std.ca* @this, std.bv._Node** _Ptr, std.bv._Node** _Val)
{
	ConstructMessageNodeLink(_Ptr, _Val);
}

internal static unsafe void DestroyMessageNodeLink(std.ca* @this, std.bv._Node** _Ptr)
{
	DestroyMessageNodeLinkStorage(_Ptr);
}

internal static unsafe std.dn._Node* AllocateHandlerNodes(std.dq* @this, uint _Count)
{
	std.dn._Node* __retval = NewHandlerNodes(_Count, null);
	return __retval;
}

internal static unsafe void AssignHandlerNodeLink(std.dr* @this, std.dn._Node** _Ptr, std.dn._Node** _Val)
{
	ConstructHandlerNodeLink(_Ptr, _Val);
}

internal static unsafe void DestroyHandlerNodeLink(std.dr* @this, std.dn._Node** _Ptr)
{
	DestroyHandlerNodeLinkStorage(_Ptr);
}

/// <summary>
/// Follows the same steps as InitializeListIteratorNode: clear the iterator, store the node at
/// offset 4, report a null list, then bind.
/// </summary>
internal static unsafe std.dg.dh* InitializeHandlerIterator(std.dg.dh* @this, std.dn._Node* _Pnode, std.dg* _Plist)
{
	InitializeHandlerIteratorBase((std.ds*)@this);
	*((std.dn._Node**)((nint)@this + 4)) = _Pnode;
	if (_Plist == null)
	{
		_invalid_parameter_noinfo();
	}
	BindIteratorToContainer((std._Iterator_base_aux*)@this, (std._Container_base_aux*)_Plist);
	return @this;
}

internal static unsafe std.dn._Node* GetHandlerIteratorNode(std.dg.dh* @this)
{
	std.dn._Node* __retval = *((std.dn._Node**)((nint)@this + 4));
	return __retval;
}

internal static unsafe std.bs.de* InitializeMessageIterator(std.bs.de* @this, std.bv._Node* _Pnode, std.bs* _Plist)
{
	InitializeMessageIteratorBase((std.du*)@this);
	*((std.bv._Node**)((nint)@this + 4)) = _Pnode;
	if (_Plist == null)
	{
		_invalid_parameter_noinfo();
	}
	BindIteratorToContainer((std._Iterator_base_aux*)@this, (std._Container_base_aux*)_Plist);
	return @this;
}

internal static unsafe std.bv._Node* GetMessageIteratorNode(std.bs.de* @this)
{
	std.bv._Node* __retval = *((std.bv._Node**)((nint)@this + 4));
	return __retval;
}

internal static unsafe std.ds* InitializeHandlerIteratorBase(std.ds* @this)
{
	InitializeHandlerIteratorParent((std.dv*)@this);
	return @this;
}

internal static unsafe std.du* InitializeMessageIteratorBase(std.du* @this)
{
	InitializeMessageIteratorParent((std.dw*)@this);
	return @this;
}

internal static unsafe std.dv* InitializeHandlerIteratorParent(std.dv* @this)
{
	InitializeIteratorBase((std._Iterator_base_aux*)@this);
	return @this;
}

internal static unsafe std.dw* InitializeMessageIteratorParent(std.dw* @this)
{
	InitializeIteratorBase((std._Iterator_base_aux*)@this);
	return @this;
}

/// <summary>
/// Reads the limit through the allocator at offset 16 of the queue structure.
/// </summary>
internal static unsafe uint GetMessageListMaxSize(std.bs* @this)
{
	uint __retval = GetAllocatorMaxCount((std.CopyAssignHelperA*)((nint)@this + 16));
	return __retval;
}

internal static unsafe void AssignMessagePointer(std.CopyAssignHelperA* @this, CbmBookmarkBase.Message** _Ptr, CbmBookmarkBase.Message** _Val)
{
	ConstructMessagePointer(_Ptr, _Val);
}

internal static unsafe uint GetHandlerListMaxSize(std.dg* @this)
{
	uint __retval = GetHandlerAllocatorMaxCount((std.CopyAssignHelperB*)((nint)@this + 16));
	return __retval;
}

internal static unsafe void AssignEventHandlerPointer(std.CopyAssignHelperB* @this, EventHandler** _Ptr, EventHandler** _Val)
{
	ConstructEventHandlerPointer(_Ptr, _Val);
}

/// <summary>
/// Both allocator limits return their positive constant unchanged; the fallback to 1 would apply
/// only to a zero constant.
/// </summary>
internal static unsafe uint GetAllocatorMaxCount(std.CopyAssignHelperA* @this)
{
	uint __count = 1073741823u;
	uint __retval = (0u < __count) ? __count : 1u;
	return __retval;
}

internal static unsafe uint GetHandlerAllocatorMaxCount(std.CopyAssignHelperB* @this)
{
	uint __count = 1073741823u;
	uint __retval = (0u < __count) ? __count : 1u;
	return __retval;
}

/// <summary>
/// Storage for the aux block comes from NewAuxContainers; BM_Initialize asks for one.
/// </summary>
internal static unsafe std._Aux_cont* AllocateAuxContainer(std.bx* @this, uint _Count)
{
	std._Aux_cont* __retval = NewAuxContainers(_Count, null);
	return __retval;
}

internal static unsafe void ReleaseMessageNode(std.bv._Node* _Ptr)
{
}

internal static unsafe void ReleaseHandlerNode(std.dn._Node* _Ptr)
{
}

internal static unsafe std.ca* InitializeMessageLinkAllocator(std.ca* @this, std.CopyAssignHelperA* allocator)
{
	return @this;
}

/// <summary>
/// Copies the node pointer in *_Val into the slot. BM_Initialize calls it with &amp;pHead for both
/// links, so a new head links to itself.
/// </summary>
internal static unsafe void ConstructMessageNodeLink(std.bv._Node** _Ptr, std.bv._Node** _Val)
{
	std.bv._Node** pPlace = (std.bv._Node**)PlacementNew(4u, (void*)_Ptr);
	if (pPlace != null)
	{
		*pPlace = *_Val;
	}
}

internal static unsafe void DestroyMessageNodeLinkStorage(std.bv._Node** _Ptr)
{
}

internal static unsafe std.dr* InitializeHandlerLinkAllocator(std.dr* @this, std.CopyAssignHelperB* allocator)
{
	return @this;
}

internal static unsafe void ConstructHandlerNodeLink(std.dn._Node** _Ptr, std.dn._Node** _Val)
{
	std.dn._Node** pPlace = (std.dn._Node**)PlacementNew(4u, (void*)_Ptr);
	if (pPlace != null)
	{
		*pPlace = *_Val;
	}
}

internal static unsafe void DestroyHandlerNodeLinkStorage(std.dn._Node** _Ptr)
{
}

internal static unsafe std.bz* InitializeMessageNodeAllocator(std.bz* @this, std.CopyAssignHelperA* allocator)
{
	return @this;
}

/// <summary>
/// Stores the message pointer into a node's value slot; the node holds only the pointer, not a copy
/// of the message.
/// </summary>
internal static unsafe void ConstructMessagePointer(CbmBookmarkBase.Message** _Ptr, CbmBookmarkBase.Message** _Val)
{
	CbmBookmarkBase.Message** pPlace = (CbmBookmarkBase.Message**)PlacementNew(4u, (void*)_Ptr);
	if (pPlace != null)
	{
		*pPlace = *_Val;
	}
}

internal static unsafe std.dq* InitializeHandlerNodeAllocator(std.dq* @this, std.CopyAssignHelperB* allocator)
{
	return @this;
}

internal static unsafe void ConstructEventHandlerPointer(EventHandler** _Ptr, EventHandler** _Val)
{
	EventHandler** pPlace = (EventHandler**)PlacementNew(4u, (void*)_Ptr);
	if (pPlace != null)
	{
		*pPlace = *_Val;
	}
}

internal static unsafe std.bx* InitializeAuxAllocator(std.bx* @this, std.CopyAssignHelperA* allocator)
{
	return @this;
}

internal static unsafe std.bx* InitializeAuxHandlerAllocator(std.bx* @this, std.CopyAssignHelperB* allocator)
{
	return @this;
}

/// <summary>
/// Records the current tick count at offset 16 as a signed 64-bit value, which GetMessageAge
/// measures from.
/// </summary>
internal static unsafe void StampMessageTime(CbmBookmarkBase.Message* @this)
{
	*((long*)((nint)@this + 16)) = (long)QSR_GetTickCount();
}

/// <summary>
/// Has no effect; ProcessBookmarkMessage calls it, and the empty bookmark and site-down handlers
/// below, before raising the event.
/// </summary>
internal static unsafe void HandleSiteDownEvent(CbmEventSiteDown* @this)
{
}

internal static unsafe void HandleBookmarkEvent(CbmEventBookmark* @this)
{
}

/// <summary>
/// Reads the owner at offset 8, the result at 24 and the context ID at 12, which
/// PostBookmarkMessage and SetMessageResult filled. It then completes the initialize; with no owner
/// it does nothing.
/// </summary>
internal static unsafe void HandleInitializeMessage(CbmMsgInitialize* @this)
{
	if (*((void**)((nint)@this + 8)) != null)
	{
		CompleteBookmarkInitialize(*((CbmBookmarkBase**)((nint)@this + 8)), (e_QSR_RESULT)(*((int*)((nint)@this + 24))), (uint)(*((int*)((nint)@this + 12))));
	}
}

/// <summary>
/// Frees the message block; ProcessBookmarkMessage calls this after the handler, because the
/// handler still reads the message.
/// </summary>
internal static unsafe void ReleaseTerminateMessage(CbmMsgTerminate* @this)
{
	DeleteMessage((CbmBookmarkBase.Message*)@this);
}

/// <summary>
/// Reads the same slots as HandleInitializeMessage and completes the terminate.
/// </summary>
internal static unsafe void HandleTerminateMessage(CbmMsgTerminate* @this)
{
	if (*((void**)((nint)@this + 8)) != null)
	{
		CompleteBookmarkTerminate(*((CbmBookmarkBase**)((nint)@this + 8)), (e_QSR_RESULT)(*((int*)((nint)@this + 24))), (uint)(*((int*)((nint)@this + 12))));
	}
}

internal static unsafe void ReleasePingMessage(CbmMsgPing* @this)
{
	DeleteMessage((CbmBookmarkBase.Message*)@this);
}

/// <summary>
/// Completes a ping with a DSP number of 0.
/// </summary>
internal static unsafe void HandlePingMessage(CbmMsgPing* @this)
{
	if (*((void**)((nint)@this + 8)) != null)
	{
		CompleteBookmarkPing(*((CbmBookmarkBase**)((nint)@this + 8)), (e_QSR_RESULT)(*((int*)((nint)@this + 24))), (uint)(*((int*)((nint)@this + 12))), 0u);
	}
}

internal static unsafe void ReleaseSiteDownMessage(CbmEventSiteDown* @this)
{
	DeleteMessage((CbmBookmarkBase.Message*)@this);
}

internal static unsafe void ProcessSiteDownEvent(CbmEventSiteDown* @this)
{
}

/// <summary>
/// Copies into a 256-byte name buffer and returns the strcpy_s result.
/// </summary>
internal static unsafe int CopyNameToBuffer(CppImplementationDetails.NameBuffer* _Dest, sbyte* _Source)
{
	int __retval = strcpy_s((sbyte*)_Dest, 256u, _Source);
	return __retval;
}

/// <summary>
/// Host entry point whose handle is the receiver block BM_Initialize returned. A null handle gives
/// QSR_RESULT_ERR_INVALID_CALL. Otherwise termination is queued and finishes later on the queue
/// thread, after which the handle must not be used.
/// </summary>
internal static unsafe e_QSR_RESULT BM_Terminate(s_QSR_InternalDll* hBM, uint nContextID)
{
	CbmBookmarkBase* pDll = (CbmBookmarkBase*)hBM;
	e_QSR_RESULT __retval = (pDll != null) ? TerminateReceiver(pDll, nContextID) : e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL;
	return __retval;
}

/// <summary>
/// A null handle gives QSR_RESULT_ERR_INVALID_CALL. Otherwise the site list is checked at once, and
/// a site-down event may be queued.
/// </summary>
internal static unsafe e_QSR_RESULT BM_UpdateListOfSites(s_QSR_InternalDll* hBM, s_SiteEx* paSites, int nSites)
{
	CbmBookmarkBase* pDll = (CbmBookmarkBase*)hBM;
	e_QSR_RESULT __retval = (pDll != null) ? UpdateReceiverListOfSites(pDll, paSites, nSites) : e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL;
	return __retval;
}

/// <summary>
/// Passed to both the server and the client constructor in BM_Initialize.
/// </summary>
internal const int BookmarksPortNumber = 7070;

/// <summary>
/// Converts through the system-time form and builds a DateTime of kind Unspecified. A field out of
/// range, such as a zero month, throws ArgumentOutOfRangeException from the DateTime constructor.
/// </summary>
internal static unsafe DateTime ConvertQsTimeToDateTime(s_QS_Time* pTime)
{
	s_QS_SystemTime sysTime;
	ConvertQSTimeToQSSystemTime(pTime, &sysTime);
	DateTime __retval = new DateTime(sysTime.wYear, sysTime.wMonth, sysTime.wDay, sysTime.wHour, sysTime.wMinute, sysTime.wSecond, sysTime.wMilliseconds);
	return __retval;
}

/// <summary>
/// Creates a receiver and returns its address in *phBM. A null settings string, callback or output
/// pointer gives QSR_RESULT_ERR_INVALID_CALL, and so do settings without a BookmarkDatabase
/// element, in which case the block is freed first. The return value only says whether the
/// initialize message was queued; the host learns the outcome later through the callback from the
/// queue thread.
/// </summary>
internal static unsafe e_QSR_RESULT BM_Initialize(sbyte* szBookmarkSettings, void* pfnCallback, void* pCallbackContext, uint nContextID, s_BM_DriverInformation* pDriverInformation, s_QSR_InternalDll** phBM)
{
	CbmBookmarksReceiver* pReceiver = null;
	string strBookmarkSettings = null;
	System.Xml.XmlDocument xDoc = null;
	System.Xml.XmlNodeList xList = null;
	BookmarkAlarmAndMacroCondition[] aConditions = null;
	std.bs* pList = null;
	std.bv._Node* pHead = null;
	CbmBookmarksServer pServer = null;
	CbmBookmarksClient pClient = null;
	if ((szBookmarkSettings == null) || (pfnCallback == null) || (phBM == null))
		return e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL;
	strBookmarkSettings = new string(szBookmarkSettings);
	// The receiver is a 1124-byte block laid out by offset. It holds the site type at 784, the
	// site ID at 788, a 16-byte address at 796, the reaction at 812 and the display time at 816.
	// The interface is at 852, the server and client handles at 856 and 860, and the conditions
	// handle at 864. A 256-byte site name at 868 ends exactly at 1124. Everything starts at zero
	// from memset.
	pReceiver = (CbmBookmarksReceiver*)AllocateMemory(1124u);
	memset((void*)pReceiver, 0, 1124u);
	if (!GetBookmarkDbFromSettings(strBookmarkSettings, (e_QS_SiteType*)((nint)pReceiver + 784), (s_QS_SiteID*)((nint)pReceiver + 788), (sbyte*)((nint)pReceiver + 868), (byte*)((nint)pReceiver + 796)))
	{
		delete((void*)pReceiver);
		return e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL;
	}
	// The settings string is parsed several times, by each helper here and again below for the
	// conditions, so all of these parses must accept the same XML.
	GetNotificationTypeFromSettings(strBookmarkSettings, (BookmarkReaction*)((nint)pReceiver + 812), (uint*)((nint)pReceiver + 816));
	xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(strBookmarkSettings);
	xList = xDoc.DocumentElement.SelectNodes("AlarmAndMacroCondition");
	// Each AlarmAndMacroCondition child of the root becomes one condition, in document order. The
	// normal GC handle stored at 864 keeps the array alive; OnBookmarkReceived reads it and
	// RunMessageQueue frees it.
	aConditions = new BookmarkAlarmAndMacroCondition[xList.Count];
	for (int i = 0; i < xList.Count; i++)
	{
		aConditions[i] = ConvertXmlNodeToBookmarkAlarmAndMacroCondition(xList[i]);
	}
	*((void**)((nint)pReceiver + 864)) = GCHandle.ToIntPtr(GCHandle.Alloc(aConditions)).ToPointer();
	*((void**)((nint)pReceiver + 40)) = pfnCallback;
	*((void**)((nint)pReceiver + 44)) = pCallbackContext;
	*((void**)((nint)pReceiver + 560)) = (void*)pReceiver;
	// the message queue: an empty list and its lock, and the events that wake the queue's thread
	pList = (std.bs*)((nint)pReceiver + 8);
	*((std._Aux_cont**)pList) = AllocateAuxContainer((std.bx*)((nint)pList + 4), 1u);
	// The aux block's first slot points back at the structure; BindIteratorToContainer later
	// copies that slot into each iterator.
	InitializeAuxContainer(*((std._Aux_cont**)pList), (std._Container_base_aux*)pList);
	// One head node is allocated and both of its links are set to the head itself; with the count
	// at 24 still zero, begin equals end.
	pHead = AllocateMessageNodes((std.bz*)((nint)pList + 8), 1u);
	AssignMessageNodeLink((std.ca*)((nint)pList + 12), GetMessageNodeNext(pHead), &pHead);
	AssignMessageNodeLink((std.ca*)((nint)pList + 12), GetMessageNodePrev(pHead), &pHead);
	*((std.bv._Node**)((nint)pList + 20)) = pHead;
	*((void**)((nint)pReceiver + 36)) = CreateEventA(null, 0, 1, null);
	*((void**)((nint)pReceiver + 772)) = CreateEventA(null, 0, 0, null);
	*((void**)((nint)pReceiver + 780)) = CreateEventA(null, 0, 1, null);
	// Of the events made just above, 36 starts set and is the queue lock, 772 starts clear and
	// wakes the thread, and 780 starts set and guards the signal counter. The thread receives the
	// receiver's address as a boxed IntPtr and runs until it handles the terminate message. As a
	// foreground thread by default, it keeps the process alive until then.
	new Thread(new ParameterizedThreadStart(RunMessageQueue)).Start(new IntPtr((void*)pReceiver));
	// the bookmark database site runs the server, the other sites connect to it
	((IBookmarksInterface*)((nint)pReceiver + 852))->pfnOnMessageReceived = (void*)(delegate*<IBookmarksInterface*, string, void>)&OnBookmarkReceived;
	// The 32-bit slot at 808 is bytes 12 to 15 of the address at 796, the four values taken from
	// SiteIP. With no SiteIP element they stay zero, and this receiver runs the server; any
	// nonzero byte there makes it a client of that address.
	if (*((int*)((nint)pReceiver + 808)) == 0)
		pServer = new CbmBookmarksServer(BookmarksPortNumber, (IBookmarksInterface*)((nint)pReceiver + 852), null);
	else
		pClient = new CbmBookmarksClient((byte*)((nint)pReceiver + 796), BookmarksPortNumber, (IBookmarksInterface*)((nint)pReceiver + 852), null);
	// Both handles are allocated even though one target is null. This lets DestroyServerHandle,
	// DestroyClientHandle and the Free calls in RunMessageQueue run unchanged on either kind of
	// receiver.
	AllocateServerHandle((ServerHandle*)((nint)pReceiver + 856), pServer);
	AllocateClientHandle((ClientHandle*)((nint)pReceiver + 860), pClient);
	if (pServer != null)
		pServer.Start();
	else
		pClient.Start();
	// The driver information block is optional; when the host passes one, it is filled before the
	// handle is returned.
	if (pDriverInformation != null)
		InitializeDriverInformation(pReceiver, pDriverInformation);
	*phBM = (s_QSR_InternalDll*)pReceiver;
	// *phBM is set before the message is posted, so the handle is valid even when the post fails;
	// the initialize completes later on the queue thread.
	return PostBookmarkMessage((CbmBookmarkBase*)pReceiver, CbmBookmarkBase.MessageID.ME_MsgInitialize, nContextID, null, 0u);
}

/// <summary>
/// Queues a ping. The host receives ME_MsgPing through the callback with the same context ID and a
/// DSP number of 0.
/// </summary>
internal static unsafe e_QSR_RESULT BM_Ping(s_QSR_InternalDll* hBM, uint nContextID)
{
	CbmBookmarkBase* pDll = (CbmBookmarkBase*)hBM;
	e_QSR_RESULT __retval = (pDll != null) ? PostBookmarkMessage(pDll, CbmBookmarkBase.MessageID.ME_MsgPing, nContextID, null, 0u) : e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL;
	return __retval;
}

// the receiver's IBookmarksInterface: a bookmark from the server or from a client
internal static unsafe void OnBookmarkReceived(IBookmarksInterface* @this, string sBookmarkXml)
{
	// The interface sits at offset 852 of the receiver, so subtracting 852 recovers the receiver's
	// address. This holds only for the interface BM_Initialize set up at that offset.
	CbmBookmarksReceiver* pReceiver = (CbmBookmarksReceiver*)((nint)@this - 852);
	GCHandle hConditions = GCHandle.FromIntPtr(new IntPtr(*((void**)((nint)pReceiver + 864))));
	CbmBookmarksServer pServer = GetServerHandleTarget((ServerHandle*)((nint)pReceiver + 856));
	// A server passes on the XML as received, before the matched conditions are added. On a client
	// receiver, or after DestroyServerHandle, the target is null and nothing is sent.
	if (pServer != null)
		pServer.SendMessage(sBookmarkXml);
	// The matched XML is encoded as UTF-8 with a zero byte added, so the host can read it as a
	// terminated string. The length includes that byte, so a 4-character ASCII text gives 5 bytes.
	byte[] aBookmark = System.Text.Encoding.UTF8.GetBytes(AddMatchedAlarmAndMacroConditions((BookmarkAlarmAndMacroCondition[])hConditions.Target, sBookmarkXml) + "\0");
	// fixed pins the array only while PostBookmarkMessage copies it into the message, which then
	// owns its own copy.
	fixed (byte* pBookmark = aBookmark)
	{
		PostBookmarkMessage((CbmBookmarkBase*)pReceiver, CbmBookmarkBase.MessageID.ME_EventBookmark, 0u, (void*)pBookmark, (uint)aBookmark.Length);
	}
}

// the bookmark XML with each alarm and macro condition that it matches
internal static string AddMatchedAlarmAndMacroConditions(BookmarkAlarmAndMacroCondition[] aConditions, string sBookmarkXml)
{
	System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
	xDoc.XmlResolver = null;
	xDoc.LoadXml(sBookmarkXml);
	// Each condition is tested against the original string, not against xDoc, so condition
	// elements appended earlier cannot change later results. With no conditions, or none that
	// match, the result is the same XML as reserialized by InnerXml.
	foreach (BookmarkAlarmAndMacroCondition pCondition in aConditions)
	{
		if (CheckLogicConditionForBookmark(pCondition.pLogicCondition, sBookmarkXml))
			xDoc.DocumentElement.AppendChild(ConvertBookmarkAlarmAndMacroConditionToXmlNode(xDoc, pCondition));
	}
	return xDoc.InnerXml;
}

/// <summary>
/// Allocates a message of 32 header bytes plus the payload and clears only the header, since the
/// copy then overwrites the payload bytes. The header gets the ID at 4, the owner at 8, the context
/// ID at 12, the time at 16 and the priority at 28. If the queue lock is not taken within 10
/// seconds, the message is freed and QSR_RESULT_ERR_INVALID_CALL is returned.
/// </summary>
internal static unsafe e_QSR_RESULT PostBookmarkMessage(CbmBookmarkBase* @this, CbmBookmarkBase.MessageID eMessageID, uint nContextID, void* pPayload, uint nPayloadSize)
{
	CbmBookmarkBase.Message* pMessage = (CbmBookmarkBase.Message*)AllocateMemory(32u + nPayloadSize);
	memset((void*)pMessage, 0, 32u);
	*((int*)((nint)pMessage + 4)) = (int)eMessageID;
	*((CbmBookmarkBase**)((nint)pMessage + 8)) = @this;
	*((int*)((nint)pMessage + 12)) = (int)nContextID;
	StampMessageTime(pMessage);
	// the host's messages go before the driver's events
	*((int*)((nint)pMessage + 28)) = (int)((eMessageID < CbmBookmarkBase.MessageID.ME_EventSiteDown) ? CbmBookmarkBase.Message.e_MessagePriority.ePriorityHigh : CbmBookmarkBase.Message.e_MessagePriority.ePriorityNormal);
	CopyMemory((void*)GetMessagePayload(pMessage), pPayload, nPayloadSize);
	if (!EnqueueMessage((MessageQueue*)((nint)@this + 4), pMessage))
	{
		DeleteMessage(pMessage);
		return e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL;
	}
	// The thread is signalled only after the message is in the queue, so when it wakes and drains,
	// the message is already there.
	SignalBookmarkEvents(@this);
	return e_QSR_RESULT.QSR_RESULT_OK;
}

// the queue's thread: dispatches the messages until the terminate message, then frees the receiver
internal static unsafe void RunMessageQueue(object pReceiver)
{
	CbmBookmarkBase* pThis = (CbmBookmarkBase*)((IntPtr)pReceiver).ToPointer();
	CbmBookmarkBase.Message* pMessage = null;
	bool bTerminated = false;
	while (!bTerminated)
	{
		// Sleeps until a post sets the event at 772, then drains the queue. A message posted
		// during the drain may be taken in the same pass; its signal then wakes the thread once
		// more, and that drain finds nothing.
		WaitForSingleObject(*((void**)((nint)pThis + 772)), uint.MaxValue);
		while (!bTerminated && ((pMessage = DequeueMessage((MessageQueue*)((nint)pThis + 4))) != null))
		{
			// The terminate check is read before dispatch because dispatch deletes the message.
			// The loop stops right after the terminate message has been handled.
			bTerminated = *((int*)((nint)pMessage + 4)) == (int)CbmBookmarkBase.MessageID.ME_MsgTerminate;
			DispatchBookmarkMessage(pThis, (uint)pMessage, *((CbmBookmarkBase**)((nint)pMessage + 8)));
		}
	}
	// Tear-down order: the handles and the conditions array are released first, then the list
	// nodes and their head, then the three events, and last the receiver block. After that, the
	// host's handle points at freed memory.
	FreeServerHandle((ServerHandle*)((nint)pThis + 856));
	FreeClientHandle((ClientHandle*)((nint)pThis + 860));
	GCHandle.FromIntPtr(new IntPtr(*((void**)((nint)pThis + 864)))).Free();
	ClearMessageList((std.bs*)((nint)pThis + 8));
	DestroyMessageListHead((std.bt*)((nint)pThis + 8));
	CloseHandle(*((void**)((nint)pThis + 36)));
	CloseHandle(*((void**)((nint)pThis + 772)));
	CloseHandle(*((void**)((nint)pThis + 780)));
	delete((void*)pThis);
}

// calls back the host
internal static unsafe void NotifyHost(CbmBookmarkBase* @this, uint nMessageID, e_QSR_RESULT eResult, uint nContextID, uint nDSPnumber, e_QS_DeviceType eDeviceType, uint nDeviceID, void* pMoreInfo)
{
	((delegate* unmanaged[Cdecl]<void*, uint, e_QSR_RESULT, uint, uint, e_QS_DeviceType, uint, void*, void>)(*((void**)((nint)@this + 40))))(*((void**)((nint)@this + 44)), nMessageID, eResult, nContextID, nDSPnumber, eDeviceType, nDeviceID, pMoreInfo);
}

/// <summary>
/// Runs the handler for the message ID and then frees the message. For the two events the host
/// receives a pointer into the payload, valid only during the callback, because the message is
/// freed right after. A site-down payload is the 8-byte site ID, and a bookmark payload is
/// zero-terminated UTF-8 XML. An ID without a case is neither handled nor freed here.
/// </summary>
internal static unsafe void ProcessBookmarkMessage(CbmBookmarkBase* pBookmark, CbmBookmarkBase.Message* pMessage)
{
	switch ((CbmBookmarkBase.MessageID)(*((int*)((nint)pMessage + 4))))
	{
	case CbmBookmarkBase.MessageID.ME_MsgInitialize:
		HandleInitializeMessage((CbmMsgInitialize*)pMessage);
		DeleteMessage(pMessage);
		break;
	case CbmBookmarkBase.MessageID.ME_MsgTerminate:
		HandleTerminateMessage((CbmMsgTerminate*)pMessage);
		ReleaseTerminateMessage((CbmMsgTerminate*)pMessage);
		break;
	case CbmBookmarkBase.MessageID.ME_MsgPing:
		HandlePingMessage((CbmMsgPing*)pMessage);
		ReleasePingMessage((CbmMsgPing*)pMessage);
		break;
	case CbmBookmarkBase.MessageID.ME_EventSiteDown:
		HandleSiteDownEvent((CbmEventSiteDown*)pMessage);
		ProcessSiteDownEvent((CbmEventSiteDown*)pMessage);
		RaiseBookmarkEvent(pBookmark, (uint)CbmBookmarkBase.MessageID.ME_EventSiteDown, 0u, default(e_QS_DeviceType), (void*)GetMessagePayload(pMessage), 0u);
		ReleaseSiteDownMessage((CbmEventSiteDown*)pMessage);
		break;
	case CbmBookmarkBase.MessageID.ME_EventBookmark:
		HandleBookmarkEvent((CbmEventBookmark*)pMessage);
		RaiseBookmarkEvent(pBookmark, (uint)CbmBookmarkBase.MessageID.ME_EventBookmark, 0u, default(e_QS_DeviceType), (void*)GetMessagePayload(pMessage), 0u);
		DeleteMessage(pMessage);
		break;
	}
}

// release the messages left in the queue
internal static unsafe void ReleaseQueuedMessages(CbmBookmarkBase* @this)
{
	CbmBookmarkBase.Message* pMessage = null;
	// Loops until DequeueMessage returns null, which happens on an empty queue or on a lock
	// timeout.
	while ((pMessage = DequeueMessage((MessageQueue*)((nint)@this + 4))) != null)
	{
		DeleteMessage(pMessage);
	}
}

/// <summary>
/// Unlinks whatever nodes remain, under the queue's lock.
/// </summary>
internal static unsafe void ClearBookmarkQueue(CbmBookmarkBase* @this)
{
	ClearMessageQueue((MessageQueue*)((nint)@this + 4));
}

// reset the number of signals
internal static unsafe void ResetSignalCount(CbmBookmarkBase* @this)
{
	// Under the 780 lock, the counter that SignalBookmarkEvents raises goes back to 0. If the lock
	// is not taken within 10 seconds, the counter keeps its value.
	if (WaitForSingleObject(*((void**)((nint)@this + 780)), 10000u) == 0u)
	{
		*((int*)((nint)@this + 776)) = 0;
		SetEvent(*((void**)((nint)@this + 780)));
	}
}

/// <summary>
/// Stops the server or client first, so OnBookmarkReceived no longer forwards anything, then queues
/// the terminate message. The queue thread frees the receiver later, not this method.
/// </summary>
internal static unsafe e_QSR_RESULT TerminateReceiver(CbmBookmarkBase* @this, uint nContextID)
{
	DestroyServerHandle((CbmBookmarksReceiver*)@this);
	DestroyClientHandle((CbmBookmarksReceiver*)@this);
	return PostBookmarkMessage(@this, CbmBookmarkBase.MessageID.ME_MsgTerminate, nContextID, null, 0u);
}

// the host's list of sites: an event when the bookmark database site is not in it
internal static unsafe e_QSR_RESULT UpdateReceiverListOfSites(CbmBookmarkBase* @this, s_SiteEx* paSites, int nSites)
{
	// Matches both parts of the site ID stored at 788. A list that contains it returns OK with
	// nothing queued. Otherwise, including when nSites is 0 or less, a site-down event carrying
	// the 8-byte ID is queued. For a stored ID 5/7, a list with 5/8 and 6/7 posts the event,
	// because both parts must match in one entry.
	s_QS_SiteID* pSiteID = (s_QS_SiteID*)((nint)@this + 788);
	for (int i = 0; i < nSites; i++)
	{
		if ((paSites[i].SiteID.Part1 == pSiteID->Part1) && (paSites[i].SiteID.Part2 == pSiteID->Part2))
			return e_QSR_RESULT.QSR_RESULT_OK;
	}
	return PostBookmarkMessage(@this, CbmBookmarkBase.MessageID.ME_EventSiteDown, 0u, (void*)pSiteID, 8u);
}

// insert a message before the first message of a lower priority
internal static unsafe void InsertMessageByPriority(MessageQueue* @this, CbmBookmarkBase.Message* pMessage)
{
	std.bs* pList = (std.bs*)((nint)@this + 4);
	std.bv._Node* pHead = *((std.bv._Node**)((nint)pList + 20));
	std.bv._Node* pNext = *GetMessageNodeNext(pHead);
	// Walks past every node whose priority value is greater than or equal to the new one, so
	// messages of equal priority keep arrival order. With queued values 2, 2, 1, a new 2 goes
	// after the second 2 and before the 1, while a new 1 reaches the head and goes last.
	while ((pNext != pHead) && (GetMessagePriority(*GetMessageNodeValue(pNext)) >= GetMessagePriority(pMessage)))
	{
		pNext = *GetMessageNodeNext(pNext);
	}
	// The new node is linked to the stopping node and its predecessor, and then both neighbours
	// are pointed at it. On an empty list the head is both neighbours, giving head, new, head.
	std.bv._Node* pPrev = *GetMessageNodePrev(pNext);
	std.bv._Node* pNode = AllocateMessageNodes((std.bz*)((nint)pList + 8), 1u);
	AssignMessageNodeLink((std.ca*)((nint)pList + 12), GetMessageNodeNext(pNode), &pNext);
	AssignMessageNodeLink((std.ca*)((nint)pList + 12), GetMessageNodePrev(pNode), &pPrev);
	AssignMessagePointer((std.CopyAssignHelperA*)((nint)pList + 16), GetMessageNodeValue(pNode), &pMessage);
	*GetMessageNodeNext(pPrev) = pNode;
	*GetMessageNodePrev(pNext) = pNode;
	*((int*)((nint)pList + 24)) = *((int*)((nint)pList + 24)) + 1;
}

/// <summary>
/// Frees a message block from PostBookmarkMessage with delete; the message must not be used
/// afterwards.
/// </summary>
internal static unsafe void DeleteMessage(CbmBookmarkBase.Message* @this)
{
	delete((void*)@this);
}
  #endregion
}
