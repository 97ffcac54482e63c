using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;


// this class creates a TCP client, connects to the server
// and receives bookmarks notification
public partial class CbmBookmarksClient : IDisposable
{
    #region public members

    /// <summary>
    /// Both events start signalled. m_pSyncEvent guards m_TcpClient between the socket thread and
    /// SendMessage. m_pThreadEvent is held by the socket thread while it runs, so Destroy waits for
    /// that thread.
    /// </summary>
    public unsafe CbmBookmarksClient(byte* pszServerIp, int nPortNumber, IBookmarksInterface* pCallbacksInterface,
                                     s_DebugEntity* pDebugEntity)
    {
        this.m_nPortNumber = nPortNumber;
        this.m_bRunning = false;
        this.m_TcpClient = null;
        this.m_pSocketThread = null;
        this.m_pCallbacksInterface = pCallbacksInterface;
        this.m_pDebugEntity = pDebugEntity;
        // With no address, m_sServerIp stays null; CreateTcpClient then fails with
        // ArgumentNullException, and the thread retries every five seconds.
        if (pszServerIp != null)
        {
            this.m_sServerIp = String.Format("{0}.{1}.{2}.{3}", pszServerIp[12], pszServerIp[13], pszServerIp[14], pszServerIp[15]);
        }

        this.m_pSyncEvent = new AutoResetEvent(true);
        this.m_pThreadEvent = new AutoResetEvent(true);
    }

    // start the socket thread, which connects to the server
    public void Start()
    {
        this.m_bRunning = true;
        this.m_pSocketThread = new Thread(new ThreadStart(SocketThread));
        this.m_pSocketThread.Start();
    }

    // send a message to the server, false when not connected
    public bool SendMessage(string sMessage)
    {
        bool bRetVal = false;
        // Blocks while the socket thread holds the socket, which can be up to about one second of
        // Select.
        this.m_pSyncEvent.WaitOne();
        if (this.m_TcpClient != null)
        {
            try
            {
                // Write(string) puts a length prefix before the UTF-8 bytes, as ReadString on the
                // other side expects; "abc" goes out as 3 followed by three bytes. The writer is
                // not disposed, because disposing it would close the network stream.
                BinaryWriter pWriter = new BinaryWriter(this.m_TcpClient.GetStream(), Encoding.UTF8);
                pWriter.Write(sMessage);
                pWriter.Flush();
                bRetVal = true;
            }
            catch (IOException)
            {
                // the server dropped, the socket thread connects again
                this.m_TcpClient.Close();
                this.m_TcpClient = null;
            }
        }
        this.m_pSyncEvent.Set();
        return (bRetVal);
    }

    // stop the socket thread and close the socket
    public void Destroy()
    {
        this.m_bRunning = false;
        // Returns only after the socket thread has left its loop, which can take one Select
        // timeout or a five-second retry pause. Before Start the event is still signalled, so this
        // returns at once.
        this.m_pThreadEvent.WaitOne();
        if (this.m_TcpClient != null)
        {
            this.m_TcpClient.Close();
            this.m_TcpClient = null;
        }
        this.m_pThreadEvent.Set();
    }

    #endregion public members

    #region private members

    private string m_sServerIp;
    private int m_nPortNumber;
    private bool m_bRunning;
    private TcpClient m_TcpClient;
    private Thread m_pSocketThread;
    private AutoResetEvent m_pSyncEvent;
    private AutoResetEvent m_pThreadEvent;
    private unsafe IBookmarksInterface* m_pCallbacksInterface;
    private unsafe s_DebugEntity* m_pDebugEntity;

    #endregion private members

    #region private functions
    private void FreeDynamicMemory()
    {
        Destroy();
    }

    private bool CreateTcpClient()
    {
        try
        {
            this.m_TcpClient = new TcpClient(this.m_sServerIp, this.m_nPortNumber);
        }
        catch (Exception ex) when (ex is SocketException || ex is ArgumentNullException)
        {
            // no server there, or no server address
            this.m_TcpClient = null;
            return (false);
        }
        return (true);
    }

    // read the messages that the server sent
    private unsafe void HandleSocketEvent()
    {
        BinaryReader pReader;
        // Select reports a closed connection as readable with no bytes available.
        if (this.m_TcpClient.Client.Available == 0)
        {
            // the server closed the connection, connect again
            this.m_TcpClient.Close();
            this.m_TcpClient = null;
            return;
        }
        pReader = new BinaryReader(this.m_TcpClient.GetStream(), Encoding.UTF8);
        try
        {
            do
            {
                // Runs with m_pSyncEvent held, so a callback must not call SendMessage on this
                // client; that call would wait forever. ReadString blocks until a whole message
                // has arrived.
                IBookmarksInterface.OnMessageReceived(this.m_pCallbacksInterface, pReader.ReadString());
            } while (this.m_TcpClient.Client.Available > 0);
        }
        catch (IOException)
        {
            // the server dropped in the middle of a message, connect again
            this.m_TcpClient.Close();
            this.m_TcpClient = null;
        }
    }

    private unsafe void SocketThread()
    {
        List<Socket> SocketsList;
        bool bRetVal;
        bRetVal = false;
        SocketsList = new List<Socket>();
        this.m_pThreadEvent.WaitOne();
        while (this.m_bRunning)
        {
            // The wait is timed so that m_bRunning is checked again at least once a second.
            if ( !this.m_pSyncEvent.WaitOne(1000, false))
                continue;
            //wait for signal to get data from the socket
            if ( this.m_TcpClient == null )
            {
                bRetVal = CreateTcpClient();
                if (!bRetVal)
                {
                    // unlock the socket for other threads to work
                    this.m_pSyncEvent.Set();
                    System.Threading.Thread.Sleep(5000);
                    continue;
                }
            }
            SocketsList.Clear();
            SocketsList.Add(this.m_TcpClient.Client);
            // The timeout is in microseconds, so 1000000 is one second. When it expires, the list
            // is emptied.
            System.Net.Sockets.Socket.Select(SocketsList, null, null, 1000000);
            if (SocketsList.Count > 0)
            {
                HandleSocketEvent();
            }
            this.m_pSyncEvent.Set();
            // let a thread that waits to send take the socket
            System.Threading.Thread.Sleep(1);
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
