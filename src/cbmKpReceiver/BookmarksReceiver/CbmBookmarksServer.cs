using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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

    // start listening for clients
    public void Start()
    {
        // Listens on all interfaces. A port already in use throws here, before m_bRunning is set
        // and the thread starts.
        this.m_TcpListener = new TcpListener(IPAddress.Any, this.m_nPortNumber);
        this.m_TcpListener.Start();
        this.m_bRunning = true;
        this.m_pListeningThread = new Thread(new ThreadStart(ListeningThread));
        this.m_pListeningThread.Start();
    }

    // send a message got from the application to all clients
    public void SendMessage(string sMessage)
    {
        MemoryStream pStream = new MemoryStream();
        // The message is framed once, outside the lock, so the lock is held only while sending.
        // This is the same length-prefixed UTF-8 framing that ReadString expects.
        new BinaryWriter(pStream, Encoding.UTF8).Write(sMessage);
        byte[] aMessage = pStream.ToArray();
        this.m_pSyncEvent.WaitOne();
        // The loop runs over a copy, because failed sockets are removed from the list inside it.
        foreach (Socket pSocket in this.m_SocketsList.ToArray())
        {
            try
            {
                pSocket.Send(aMessage);
            }
            catch (SocketException)
            {
                // the client dropped
                this.m_SocketsList.Remove(pSocket);
                pSocket.Close();
            }
        }
        this.m_pSyncEvent.Set();
    }

    // stop the listening thread and close all sockets
    public void Destroy()
    {
        this.m_bRunning = false;
        // Returns only once the listening thread has left its loop. Before Start it returns at
        // once, because the event starts signalled.
        this.m_pThreadEvent.WaitOne();
        foreach (Socket pSocket in this.m_SocketsList)
            pSocket.Close();
        this.m_SocketsList.Clear();
        if (this.m_TcpListener != null)
        {
            this.m_TcpListener.Stop();
            this.m_TcpListener = null;
        }
        this.m_pThreadEvent.Set();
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
        Destroy();
    }

    /// <summary>
    /// One thread accepts clients, reads their messages and drops closed ones, all while holding
    /// m_pSyncEvent. The callbacks run only after the event is released.
    /// </summary>
    private unsafe void ListeningThread()
    {
        List<Socket> SocketsList;
        List<string> MessagesList;
        BinaryReader pReader;
        SocketsList = new List<Socket>();
        MessagesList = new List<string>();
        this.m_pThreadEvent.WaitOne();
        while (this.m_bRunning)
        {
            // The wait is timed so that m_bRunning is checked again at least once a second.
            if (!this.m_pSyncEvent.WaitOne(1000, false))
                continue;
            //wait for a new client or for data from the clients
            SocketsList.Clear();
            // The listener is always in the set, so Select never gets an empty list, which it
            // would reject.
            SocketsList.Add(this.m_TcpListener.Server);
            SocketsList.AddRange(this.m_SocketsList);
            // The timeout is one second in microseconds. Afterwards the list holds only the
            // readable sockets.
            System.Net.Sockets.Socket.Select(SocketsList, null, null, 1000000);
            foreach (Socket pSocket in SocketsList)
            {
                if (pSocket == this.m_TcpListener.Server)
                {
                    // A readable listener has a pending connection, so AcceptSocket does not block
                    // here.
                    this.m_SocketsList.Add(this.m_TcpListener.AcceptSocket());
                }
                else if (pSocket.Available == 0)
                {
                    // the client dropped
                    this.m_SocketsList.Remove(pSocket);
                    pSocket.Close();
                }
                else
                {
                    // The reader is left undisposed, and each pass makes a new stream on the same
                    // socket. ReadString blocks until a whole message has arrived.
                    pReader = new BinaryReader(new NetworkStream(pSocket), Encoding.UTF8);
                    try
                    {
                        do
                        {
                            MessagesList.Add(pReader.ReadString());
                        } while (pSocket.Available > 0);
                    }
                    catch (IOException)
                    {
                        // the client dropped in the middle of a message
                        this.m_SocketsList.Remove(pSocket);
                        pSocket.Close();
                    }
                }
            }
            this.m_pSyncEvent.Set();
            // let a thread that waits to send take the socket
            System.Threading.Thread.Sleep(1);
            // the callbacks may send to the clients
            foreach (string sMessage in MessagesList)
                IBookmarksInterface.OnMessageReceived(this.m_pCallbacksInterface, sMessage);
            // Cleared after the callbacks, so each message is delivered only once.
            MessagesList.Clear();
        } //end while(m_bRunning)
        this.m_pThreadEvent.Set();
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
