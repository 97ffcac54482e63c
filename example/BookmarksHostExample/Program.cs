// The host's part, to try the receiver driver: loads the settings, starts the driver and keeps it
// loaded until Enter, then pings it, hands it a list of sites and terminates it, and prints what the
// driver calls back. The driver keeps the 32-bit layout of the C++ module, so this runs on a 32-bit
// runtime only (example/run-driver).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;

unsafe class BookmarksHostExample
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void HostCallback(IntPtr pContext, uint nMessageID, e_QSR_RESULT eResult, uint nContextID, uint nDSPnumber, e_QS_DeviceType eDeviceType, uint nDeviceID, IntPtr pMoreInfo);

    static readonly BlockingCollection<uint> Calls = new BlockingCollection<uint>();

    static void WaitFor(CbmBookmarkBase.MessageID eMessageID)
    {
        while (Calls.Take() != (uint)eMessageID) ;
    }

    static void OnDriverCall(IntPtr pContext, uint nMessageID, e_QSR_RESULT eResult, uint nContextID, uint nDSPnumber, e_QS_DeviceType eDeviceType, uint nDeviceID, IntPtr pMoreInfo)
    {
        Console.WriteLine("host called back: {0}, {1}, context {2}", (CbmBookmarkBase.MessageID)nMessageID, eResult, nContextID);
        if (nMessageID == (uint)CbmBookmarkBase.MessageID.ME_EventBookmark)
            Console.WriteLine(Marshal.PtrToStringAnsi(pMoreInfo));
        Calls.Add(nMessageID);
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
        WaitFor(CbmBookmarkBase.MessageID.ME_MsgInitialize);
        // a peer site's client may send a bookmark to port 7070 meanwhile
        Console.WriteLine("Press Enter to stop the driver.");
        Console.ReadLine();
        Console.WriteLine("BM_Ping: " + Module1.BM_Ping(hBM, 2u));
        WaitFor(CbmBookmarkBase.MessageID.ME_MsgPing);
        // the bookmark database site (1, 2) is not in the list: the driver raises a site-down event
        s_SiteEx site = new s_SiteEx { SiteID = new s_QS_SiteID { Part1 = 3, Part2 = 4 } };
        Console.WriteLine("BM_UpdateListOfSites: " + Module1.BM_UpdateListOfSites(hBM, &site, 1));
        WaitFor(CbmBookmarkBase.MessageID.ME_EventSiteDown);
        Console.WriteLine("BM_Terminate: " + Module1.BM_Terminate(hBM, 3u));
        WaitFor(CbmBookmarkBase.MessageID.ME_MsgTerminate);
        Marshal.FreeHGlobal(szSettings);
        GC.KeepAlive(pCallback);
        return 0;
    }
}
