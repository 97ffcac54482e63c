using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;


// this class creates a TCP server, listen for client connections
// and notify clients about the new bookmarks received by the server
public class CbmBookmarksServer : IDisposable
{
    #region public functions
    public unsafe CbmBookmarksServer(int nPortNumber, IBookmarksInterface* pCallbacksInterface,
                                     s_DebugEntity* pDebugEntity)
    {
        this.m_nPortNumber = nPortNumber;
        this.m_bRunning = false;
        this.m_TcpListener = null;
        this.m_pListeningThread = null;
        this.m_pCallbacksInterface = pCallbacksInterface;
        this.m_pDebugEntity = pDebugEntity;
        this.m_pSyncEvent = new AutoResetEvent(true);
        this.m_pThreadEvent = new AutoResetEvent(true);
        this.m_SocketsList = new List<Socket>();
    }
    #endregion public functions

    #region private members

    private int m_nPortNumber;
    private bool m_bRunning;
    private List<Socket> m_SocketsList;     // list for all clients
    private TcpListener m_TcpListener;      // our TCP listener 
    private Thread m_pListeningThread;      // listening thread , accepts new clients, receives messages from clients and release sockets of dropped clients
    private AutoResetEvent m_pSyncEvent;    // synchronization event for the socket for synchronize sending message got from the application to clients
    private AutoResetEvent m_pThreadEvent;  // synchronization event for thread for syncing the stop function 
    private unsafe IBookmarksInterface* m_pCallbacksInterface;
    private unsafe s_DebugEntity* m_pDebugEntity;

    #endregion private members

    #region private functions
    private void FreeDynamicMemory()
    {
    }
    #endregion

    #region IDisposable Members

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            FreeDynamicMemory();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    


    #endregion
}
