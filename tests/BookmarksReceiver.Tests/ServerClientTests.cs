using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public unsafe class ServerClientTests
{
    static readonly ConcurrentDictionary<IntPtr, BlockingCollection<string>> Received = new ConcurrentDictionary<IntPtr, BlockingCollection<string>>();

    static void OnMessage(IBookmarksInterface* pThis, string sMessage) { Received[(IntPtr)pThis].Add(sMessage); }

    static IBookmarksInterface* NewCallbacks()
    {
        IBookmarksInterface* pCallbacks = (IBookmarksInterface*)Marshal.AllocHGlobal(sizeof(IBookmarksInterface));
        pCallbacks->pfnOnMessageReceived = (void*)(delegate*<IBookmarksInterface*, string, void>)&OnMessage;
        Received[(IntPtr)pCallbacks] = new BlockingCollection<string>();
        return pCallbacks;
    }

    static string Next(IBookmarksInterface* pCallbacks)
    {
        Assert.True(Received[(IntPtr)pCallbacks].TryTake(out string sMessage, 15000));
        return sMessage;
    }

    static int FreePort()
    {
        TcpListener pListener = new TcpListener(IPAddress.Loopback, 0);
        pListener.Start();
        int nPort = ((IPEndPoint)pListener.LocalEndpoint).Port;
        pListener.Stop();
        return nPort;
    }

    static CbmBookmarksClient StartClient(int nPort, IBookmarksInterface* pCallbacks)
    {
        byte* aAddress = stackalloc byte[16];
        aAddress[12] = 127;
        aAddress[15] = 1;
        CbmBookmarksClient pClient = new CbmBookmarksClient(aAddress, nPort, pCallbacks, null);
        pClient.Start();
        return pClient;
    }

    // the client sends once its thread has connected
    static void Send(CbmBookmarksClient pClient, string sMessage)
    {
        Assert.True(SpinWait.SpinUntil(() => pClient.SendMessage(sMessage), 15000));
    }

    static void Destroy(Action pDestroy)
    {
        Assert.True(Task.Run(pDestroy).Wait(15000));
    }

    [Fact]
    public void ServerHearsItsClientsAndSendsToEachOfThem()
    {
        int nPort = FreePort();
        IBookmarksInterface* pServerCallbacks = NewCallbacks();
        IBookmarksInterface* pFirstCallbacks = NewCallbacks();
        IBookmarksInterface* pSecondCallbacks = NewCallbacks();
        CbmBookmarksServer pServer = new CbmBookmarksServer(nPort, pServerCallbacks, null);
        pServer.Start();
        CbmBookmarksClient pFirst = StartClient(nPort, pFirstCallbacks);
        CbmBookmarksClient pSecond = StartClient(nPort, pSecondCallbacks);
        Send(pFirst, "first");
        Send(pSecond, "second");
        Assert.Equal(new[] { "first", "second" }, new[] { Next(pServerCallbacks), Next(pServerCallbacks) }.OrderBy());

        pServer.SendMessage("<Bookmark><DeviceName>Gate</DeviceName></Bookmark>");
        Assert.Equal("<Bookmark><DeviceName>Gate</DeviceName></Bookmark>", Next(pFirstCallbacks));
        Assert.Equal("<Bookmark><DeviceName>Gate</DeviceName></Bookmark>", Next(pSecondCallbacks));

        // a dropped client is released and the others still hear the server
        Destroy(pSecond.Destroy);
        pServer.SendMessage("after");
        Assert.Equal("after", Next(pFirstCallbacks));
        Destroy(pFirst.Destroy);
        Destroy(pServer.Destroy);
    }

    [Fact]
    public void ClientStartedFirstConnectsAndItsMessagesArriveApart()
    {
        int nPort = FreePort();
        IBookmarksInterface* pServerCallbacks = NewCallbacks();
        CbmBookmarksClient pClient = StartClient(nPort, NewCallbacks());
        Thread.Sleep(500);
        Assert.False(pClient.SendMessage("too early"));
        CbmBookmarksServer pServer = new CbmBookmarksServer(nPort, pServerCallbacks, null);
        pServer.Start();
        Send(pClient, "one");
        Assert.True(pClient.SendMessage("two"));
        Assert.Equal("one", Next(pServerCallbacks));
        Assert.Equal("two", Next(pServerCallbacks));
        Destroy(pServer.Destroy);
        Destroy(pClient.Destroy);
    }

    [Fact]
    public void SocketThreadsOutliveAPeerThatDropsMidMessageAndAClientWithNoAddress()
    {
        byte[] aTruncated = { 10, (byte)'<', (byte)'B' };
        int nPort = FreePort();
        IBookmarksInterface* pServerCallbacks = NewCallbacks();
        CbmBookmarksServer pServer = new CbmBookmarksServer(nPort, pServerCallbacks, null);
        pServer.Start();
        TcpClient pDropped = new TcpClient("127.0.0.1", nPort);
        pDropped.Client.Send(aTruncated);
        pDropped.Close();
        CbmBookmarksClient pClient = StartClient(nPort, NewCallbacks());
        Send(pClient, "after");
        Assert.Equal("after", Next(pServerCallbacks));
        Destroy(pClient.Destroy);
        Destroy(pServer.Destroy);

        // the client connects again after its server dropped
        TcpListener pListener = new TcpListener(IPAddress.Loopback, nPort);
        pListener.Start();
        IBookmarksInterface* pClientCallbacks = NewCallbacks();
        pClient = StartClient(nPort, pClientCallbacks);
        Socket pSocket = pListener.AcceptSocket();
        pSocket.Send(aTruncated);
        pSocket.Close();
        pSocket = pListener.AcceptSocket();
        new BinaryWriter(new NetworkStream(pSocket)).Write("after");
        Assert.Equal("after", Next(pClientCallbacks));
        Destroy(pClient.Destroy);
        pListener.Stop();

        CbmBookmarksClient pNowhere = new CbmBookmarksClient(null, nPort, NewCallbacks(), null);
        pNowhere.Start();
        Assert.False(pNowhere.SendMessage("nowhere"));
        Destroy(pNowhere.Destroy);
    }
}

static class Ordering
{
    public static string[] OrderBy(this string[] aValues)
    {
        Array.Sort(aValues, StringComparer.Ordinal);
        return aValues;
    }
}
