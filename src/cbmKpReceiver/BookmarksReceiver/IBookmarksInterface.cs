using System;


// the callbacks that the bookmarks server and client call,
// implemented by the bookmarks receiver or by any other user of these classes
public unsafe struct IBookmarksInterface
{
    // void OnMessageReceived(IBookmarksInterface* pThis, string sMessage)
    public void* pfnOnMessageReceived;

    // a message (a bookmark XML) has been received from the other side of the connection
    public static void OnMessageReceived(IBookmarksInterface* pThis, string sMessage)
    {
        ((delegate*<IBookmarksInterface*, string, void>)pThis->pfnOnMessageReceived)(pThis, sMessage);
    }
}
