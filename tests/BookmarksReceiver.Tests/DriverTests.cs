using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

// the host example starts the driver on the 32-bit runtime (example/run-driver)
public class DriverTests
{
    static string RunDriverScript([CallerFilePath] string sTestFile = "")
    {
        return Path.Combine(Path.GetDirectoryName(sTestFile), "..", "..", "example", "run-driver");
    }

    // the next line of the host's output that holds sText; null is the end of the output
    static string Next(BlockingCollection<string> pLines, string sText)
    {
        string sLine;
        do
        {
            Assert.True(pLines.TryTake(out sLine, 60000), "no output with " + sText);
            Assert.True(sLine != null, "the host stopped before " + sText);
        } while (!sLine.Contains(sText));
        return sLine;
    }

    [Fact]
    public void TheHostStartsTheDriverGetsABookmarkFromAPeerSiteAndTerminatesIt()
    {
        BlockingCollection<string> pLines = new BlockingCollection<string>();
        ProcessStartInfo pStart = new ProcessStartInfo("bash", RunDriverScript())
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
        };
        using (Process pHost = Process.Start(pStart))
        {
            pHost.OutputDataReceived += (sender, e) => pLines.Add(e.Data);
            pHost.BeginOutputReadLine();
            try
            {
                Next(pLines, "host called back: ME_MsgInitialize, QSR_RESULT_OK, context 1");
                using (TcpClient pPeer = new TcpClient("127.0.0.1", 7070))
                    new BinaryWriter(pPeer.GetStream(), Encoding.UTF8).Write("<Bookmark><AlarmType>2</AlarmType><DeviceName>Gate camera</DeviceName></Bookmark>");
                Next(pLines, "host called back: ME_EventBookmark");
                string sBookmark = Next(pLines, "<Bookmark>");
                Assert.StartsWith("<Bookmark><AlarmType>2</AlarmType><DeviceName>Gate camera</DeviceName><AlarmAndMacroCondition>", sBookmark);
                Assert.Contains("<MacroName>Open gate</MacroName>", sBookmark);

                pHost.StandardInput.WriteLine();
                Next(pLines, "host called back: ME_MsgPing, QSR_RESULT_OK, context 2");
                Next(pLines, "host called back: ME_EventSiteDown");
                Next(pLines, "host called back: ME_MsgTerminate, QSR_RESULT_OK, context 3");
                Assert.True(pHost.WaitForExit(60000));
                Assert.Equal(0, pHost.ExitCode);
            }
            finally
            {
                if (!pHost.HasExited)
                    pHost.Kill();
            }
        }
    }
}
