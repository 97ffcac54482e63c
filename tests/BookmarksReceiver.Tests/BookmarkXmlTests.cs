/*
 * Builds raw bookmark headers and device infos byte by byte at fixed offsets, turns them into XML
 * and back, and checks the bytes match exactly. It also covers device-address text parsing and
 * printing, alarm-type names, and the device list and time that Module1 reads from a bookmark XML.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Xunit;

public class BookmarkXmlTests
{
    /// <summary>
    /// Writes a 4-byte int at the given byte offset of the buffer.
    /// </summary>
    static unsafe void Put(byte* p, int nOffset, int nValue) { *(int*)(p + nOffset) = nValue; }

    /// <summary>
    /// Writes the ASCII bytes without a terminating zero; the zero comes from the array being
    /// freshly allocated.
    /// </summary>
    static unsafe void Put(byte* p, int nOffset, string sValue) { Marshal.Copy(Encoding.ASCII.GetBytes(sValue), 0, (System.IntPtr)(p + nOffset), sValue.Length); }

    [Fact]
    public unsafe void HeaderSurvivesXml()
    {
        // Both buffers start zeroed, so every byte the test does not write must also come back as
        // zero for the comparison at the end.
        byte[] aHeader = new byte[1284];
        byte[] aCopy = new byte[1284];
        string sXml;
        fixed (byte* p = aHeader)
        {
            Put(p, 0, 1284); Put(p, 4, 2); Put(p, 8, 9);
            Put(p, 12, "Open gate"); Put(p, 44, 71); Put(p, 48, "Close gate"); Put(p, 80, 72);
            Put(p, 84, 3); Put(p, 88, 0xff00); Put(p, 92, 2); Put(p, 96, 40);
            Module1.StringToDeviceAddress("1,2:3,4,5", (s_QS_DeviceAddress*)(p + 100));
            Put(p, 120, "Gate camera"); Put(p, 376, "North site");
            // The two times differ by 7200000 ms, two hours; the trailing 123 ms checks that
            // milliseconds survive the round trip.
            Module1.MillisecsToQS_Time(13350000000123, (s_QS_Time*)(p + 696));
            Module1.MillisecsToQS_Time(13349992800123, (s_QS_Time*)(p + 704));
            Put(p, 712, -120); Put(p, 1008, "Analytics");
            sXml = Module1.ConvertBookmarkHeaderToXmlNode((s_QS_BookmarkHeader*)p);
        }
        fixed (byte* p = aCopy)
            Module1.ConvertBookmarkNodeToBookmarkHeader(sXml, (s_QS_BookmarkHeader*)p);
        // Byte equality covers every field written above, including the strings and the two times.
        Assert.Equal(aHeader, aCopy);
        XmlDocument xDoc = new XmlDocument();
        xDoc.LoadXml(sXml);
        // 1705526400 is the first time, 13350000000123 ms, cut to whole seconds (13350000000) less
        // 11644473600, the seconds from 1601 to 1970.
        Assert.Equal("1705526400", xDoc.SelectSingleNode("Bookmark/ShortLocalTime").InnerText);
        // The alarm type is expected as a name in Type_of_Alarm, not as its number.
        Assert.Equal("Sensor", xDoc.SelectSingleNode("Bookmark/Type_of_Alarm").InnerText);
    }

    [Fact]
    public unsafe void MacrosAndAlarmWithoutAnIdAreLeftOut()
    {
        byte[] aHeader = new byte[1284];
        fixed (byte* p = aHeader)
        {
            // Only a macro name is set and every other byte is zero; the XML must then have no
            // StartMacroName and no AlarmType element.
            Put(p, 12, "Open gate");
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(Module1.ConvertBookmarkHeaderToXmlNode((s_QS_BookmarkHeader*)p));
            Assert.Null(xDoc.SelectSingleNode("Bookmark/StartMacroName"));
            Assert.Null(xDoc.SelectSingleNode("Bookmark/AlarmType"));
            Assert.Null(Module1.ConvertBookmarkHeaderToXmlNode(null));
        }
    }

    [Fact]
    public unsafe void DeviceInfoAndSiteIdSurviveXml()
    {
        XmlDocument xDoc = new XmlDocument();
        byte[] aInfo = new byte[532];
        byte[] aCopy = new byte[532];
        // Part1 is above int.MaxValue, so it survives only if it is kept unsigned.
        s_QS_SiteID siteID = new s_QS_SiteID { Part1 = 4000000000, Part2 = 7 };
        s_QS_SiteID siteCopy;
        fixed (byte* p = aInfo)
        fixed (byte* pCopy = aCopy)
        {
            // The address mixes negative parts with 4000000000, and the text must read back
            // exactly as written.
            Module1.StringToDeviceAddress("-1,4000000000:3,-4,5", (s_QS_DeviceAddress*)p);
            Put(p, 20, "Gate camera"); Put(p, 276, "North site");
            Module1.XmlNodeToQsDeviceInfo(Module1.QsDeviceInfoToXmlNode(xDoc, (s_QS_DeviceInfo*)p), (s_QS_DeviceInfo*)pCopy);
            Assert.Equal("-1,4000000000:3,-4,5", Module1.DeviceAddressToString((s_QS_DeviceAddress*)pCopy));
        }
        Assert.Equal(aInfo, aCopy);
        Module1.SiteIdFromXml(Module1.SiteIdToXml(xDoc, &siteID), &siteCopy);
        Assert.Equal((siteID.Part1, siteID.Part2), (siteCopy.Part1, siteCopy.Part2));
    }

    [Fact]
    public unsafe void MalformedAddressIsNotRead()
    {
        byte[] aAddress = new byte[20];
        fixed (byte* p = aAddress)
        {
            // Three parts with no colon do not parse, so the address stays all zero and prints as
            // "0,0:0,0,0".
            Module1.StringToDeviceAddress("1,2,3", (s_QS_DeviceAddress*)p);
            Assert.Equal("0,0:0,0,0", Module1.DeviceAddressToString((s_QS_DeviceAddress*)p));
        }
    }

    [Fact]
    public void AlarmTypesHaveNames()
    {
        // A value with the high bit set still has a name, while 0x7 falls back to "Unknown".
        Assert.Equal("Loitering", Module1.GetAlarmTypeName((e_QS_AlarmType)0x80000105u));
        Assert.Equal("External Bookmark", Module1.GetAlarmTypeName((e_QS_AlarmType)0x0Cu));
        Assert.Equal("Unknown", Module1.GetAlarmTypeName((e_QS_AlarmType)0x7u));
    }

    [Fact]
    public unsafe void DevicesOfABookmarkAreListedOnce()
    {
        // The bookmark's own address 1,2:3,4,5 appears again among the related devices.
        const string sDevices = "<QS_DeviceAddress>1,2:3,4,5</QS_DeviceAddress><RelatedDevices><DeviceInfo><QS_DeviceAddress>1,2:3,4,6</QS_DeviceAddress></DeviceInfo>"
            + "<DeviceInfo><QS_DeviceAddress>1,2:3,4,5</QS_DeviceAddress></DeviceInfo></RelatedDevices>";
        string sTime = null;
        int nTime = 0;
        string[] aExpected = { "1,2:3,4,5", "1,2:3,4,6" };
        // The expected list holds each address once, in the order first seen.
        Assert.Equal(aExpected, Module1.GetBookmarkDevicesAndTime0("<Bookmark><ShortLocalTime>99</ShortLocalTime>" + sDevices + "</Bookmark>", ref sTime));
        Assert.Equal("99", sTime);
        Assert.Equal(new List<string>(aExpected), Module1.GetBookmarkDevicesAndTime("<Bookmark><ShortLocalTime>99</ShortLocalTime>" + sDevices + "</Bookmark>", &nTime));
        Assert.Equal(99, nTime);
        // Without ShortLocalTime, the array form still returns the devices and gives an empty time
        // string.
        Assert.Equal(aExpected, Module1.GetBookmarkDevicesAndTime0("<Bookmark>" + sDevices + "</Bookmark>", ref sTime));
        Assert.Equal("", sTime);
        // The list form gives null when ShortLocalTime is missing.
        Assert.Null(Module1.GetBookmarkDevicesAndTime("<Bookmark>" + sDevices + "</Bookmark>", &nTime));
    }
}
