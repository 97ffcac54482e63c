// The host's part, to try the receiver driver: loads the settings, starts the driver, hands it a
// list of sites, terminates it, and prints what the driver calls back. The driver keeps the
// 32-bit layout of the C++ module, so this runs on a 32-bit runtime only.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

unsafe class BookmarksHostExample
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void HostCallback(IntPtr pContext, uint nMessageID, e_QSR_RESULT eResult, uint nContextID, uint nDSPnumber, e_QS_DeviceType eDeviceType, uint nDeviceID, IntPtr pMoreInfo);

    static readonly AutoResetEvent Called = new AutoResetEvent(false);

    static void OnDriverCall(IntPtr pContext, uint nMessageID, e_QSR_RESULT eResult, uint nContextID, uint nDSPnumber, e_QS_DeviceType eDeviceType, uint nDeviceID, IntPtr pMoreInfo)
    {
        Console.WriteLine("host called back: {0}, {1}, context {2}", (CbmBookmarkBase.MessageID)nMessageID, eResult, nContextID);
        if (nMessageID == (uint)CbmBookmarkBase.MessageID.ME_EventBookmark)
            Console.WriteLine(Marshal.PtrToStringAnsi(pMoreInfo));
        Called.Set();
    }

    static int Main(string[] args)
    {
        if (IntPtr.Size != 4)
        {
            Console.Error.WriteLine("The receiver driver needs a 32-bit runtime.");
            return 1;
        }
        HostCallback pCallback = OnDriverCall;
        IntPtr szSettings = Marshal.StringToHGlobalAnsi(File.ReadAllText(args.Length > 0 ? args[0] : "settings.xml"));
        s_BM_DriverInformation driverInformation;
        s_QSR_InternalDll* hBM = null;
        e_QSR_RESULT eResult = Module1.BM_Initialize((sbyte*)szSettings, Marshal.GetFunctionPointerForDelegate(pCallback).ToPointer(), null, 1u, &driverInformation, &hBM);
        Console.WriteLine("BM_Initialize: " + eResult);
        if (eResult != e_QSR_RESULT.QSR_RESULT_OK)
            return 1;
        Called.WaitOne();
        // the bookmark database site (1, 2) is not in the list: the driver raises a site-down event
        s_SiteEx site = new s_SiteEx { SiteID = new s_QS_SiteID { Part1 = 3, Part2 = 4 } };
        Console.WriteLine("BM_UpdateListOfSites: " + Module1.BM_UpdateListOfSites(hBM, &site, 1));
        Called.WaitOne();
        Console.WriteLine("BM_Terminate: " + Module1.BM_Terminate(hBM, 2u));
        Called.WaitOne();
        Marshal.FreeHGlobal(szSettings);
        GC.KeepAlive(pCallback);
        return 0;
    }
}
