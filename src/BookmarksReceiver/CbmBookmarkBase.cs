using System;
using System.Runtime.InteropServices;

// The driver's native objects, laid out as the 32-bit module lays them out
// (Module1 reaches their members by offset).

// the base of a driver that the host loads: its message queue, status and events
//   +4 MessageQueue, +40 the host's callback, +44 the host's callback context,
//   +560 the driver's handle, +564 Status,
//   +772 event: messages waiting, +776 number of signals, +780 event: lock of the signals
[StructLayout(LayoutKind.Sequential, Size = 784)]
internal struct CbmBookmarkBase
{
    // a message to the driver, or an event of the driver
    //   +4 MessageID, +8 owner (CbmBookmarkBase*), +12 context ID, +16 time stamp,
    //   +24 e_QSR_RESULT, +28 e_MessagePriority, +32 payload
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct Message
    {
        /// <summary>
        /// The priority is held as a 4-byte int at +28 of a message, so its values must stay those
        /// of the native module.
        /// </summary>
        internal enum e_MessagePriority { ePriorityNormal = 0, ePriorityHigh = 1 }
    }

    /// <summary>
    /// A zero-filled driver reads as STATUS_UNINITIALIZED, because that value is 0.
    /// </summary>
    internal enum Status { STATUS_UNINITIALIZED = 0, STATUS_READY = 1 }

    /// <summary>
    /// The IDs count on from 1 (ME_MsgTerminate = 2 through ME_EventBookmark = 5) and must match
    /// the native IDs, so any new ID goes at the end.
    /// </summary>
    internal enum MessageID { ME_MsgInitialize = 1, ME_MsgTerminate, ME_MsgPing, ME_EventSiteDown, ME_EventBookmark }
}

// the bookmarks receiver: a CbmBookmarkBase with
//   +784 e_QS_SiteType, +788 s_QS_SiteID, +796 IP (16 bytes) of the bookmark database site,
//   +812 BookmarkReaction, +816 time to display a bookmark,
//   +852 IBookmarksInterface, +856 ServerHandle, +860 ClientHandle,
//   +864 handle of the alarm and macro conditions, +868 name of the bookmark database site (256)
[StructLayout(LayoutKind.Sequential, Size = 1124)]
internal struct CbmBookmarksReceiver
{
}

/// <summary>
/// These messages span only the 32-byte Message header; any payload starts at +32, past the
/// declared size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct CbmMsgInitialize
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct CbmMsgTerminate
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct CbmMsgPing
{
}

// payload: the s_QS_SiteID of the site
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct CbmEventSiteDown
{
}

// payload: the bookmark XML
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct CbmEventBookmark
{
}

// the message queue: +4 list of CbmBookmarkBase.Message*, +32 event: lock of the list
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct MessageQueue
{
}

// gcroot<CbmBookmarksServer>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ServerHandle
{
}

// gcroot<CbmBookmarksClient>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ClientHandle
{
}
