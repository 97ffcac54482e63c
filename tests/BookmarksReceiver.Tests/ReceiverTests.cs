using System.Xml;
using Xunit;

public class ReceiverTests
{
    static BookmarkAlarmAndMacroCondition OnDevice(string sDeviceName, string sMacroName)
    {
        BookmarkAlarmAndMacroCondition pCondition = new BookmarkAlarmAndMacroCondition { sMacroName = sMacroName, bMarkAsAlarm = true };
        pCondition.pLogicCondition.aLogicAndConditions = new[] { new BookmarkCondition { sFieldName = "DeviceName", eOperator = e_BookmarkOperator.eEqual, sValue = sDeviceName } };
        return pCondition;
    }

    [Fact]
    public void ABookmarkCarriesTheAlarmAndMacroConditionsThatItMatches()
    {
        XmlDocument xDoc = new XmlDocument();
        xDoc.LoadXml(Module1.AddMatchedAlarmAndMacroConditions(new[] { OnDevice("Lobby", "Lights on"), OnDevice("Gate camera", "Open gate") },
            "<Bookmark><DeviceName>Gate camera</DeviceName></Bookmark>"));
        XmlNodeList xMatched = xDoc.SelectNodes("Bookmark/AlarmAndMacroCondition");
        Assert.Single(xMatched);
        Assert.Equal("Open gate", Module1.ConvertXmlNodeToBookmarkAlarmAndMacroCondition(xMatched[0]).sMacroName);
        Assert.Equal("Gate camera", xDoc.SelectSingleNode("Bookmark/DeviceName").InnerText);
    }

    [Fact]
    public unsafe void HostCallsWithoutAHandleOrABookmarkDatabaseAreRefused()
    {
        s_QSR_InternalDll* hBM = null;
        sbyte* szSettings = stackalloc sbyte[] { (sbyte)'<', (sbyte)'S', (sbyte)'/', (sbyte)'>', 0 };
        int nCallback = 0;
        Assert.Equal(e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL, Module1.BM_Initialize(szSettings, &nCallback, null, 1u, null, &hBM));
        Assert.True(hBM == null);
        Assert.Equal(e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL, Module1.BM_Initialize(null, &nCallback, null, 1u, null, &hBM));
        Assert.Equal(e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL, Module1.BM_Ping(null, 2u));
        Assert.Equal(e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL, Module1.BM_UpdateListOfSites(null, null, 0));
        Assert.Equal(e_QSR_RESULT.QSR_RESULT_ERR_INVALID_CALL, Module1.BM_Terminate(null, 3u));
    }
}
