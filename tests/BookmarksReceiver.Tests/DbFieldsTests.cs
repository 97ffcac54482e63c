using System.Linq;
using System.Xml;
using Xunit;

public class DbFieldsTests
{
    [Fact]
    public void FieldsSurviveXmlAndNamesMapBothWays()
    {
        XmlDocument xDoc = new XmlDocument();
        BookmarkDbField[] aFields = Module1.GetPredefinedBookmarkFields();
        // There are 17 predefined fields; adding or removing one changes this count.
        Assert.Equal(17, aFields.Length);
        BookmarkDbField pDeviceName = aFields.Single(f => f.sFieldName == "DeviceName");
        BookmarkDbField pCopy = new BookmarkDbField();
        pCopy.FromXml(pDeviceName.ToXml(xDoc));
        Assert.Equal(
            ("DeviceName", BookmarkDbFieldType.eDbFieldString, true, true, true, false, false, false, true),
            (pCopy.sFieldName, pCopy.eFieldType, pCopy.bSearchable, pCopy.bShowInList, pCopy.bShowInPopup, pCopy.bManuallyEntered, pCopy.bMustEnterData, pCopy.bEditable, pCopy.bShowInCaseReport));
        // Display names and database names must map both ways.
        Assert.Equal("Device Name", Module1.GetBookmarkFieldDisplayName("DeviceName"));
        Assert.Equal("DeviceName", Module1.GetBookmarkFieldDatabaseName("Device Name"));
    }

    [Fact]
    public void PredefinedFieldsAreNumbersButForNamesAndTheAddress()
    {
        string[] aStrings = { "StartMacroName", "StopMacroName", "QS_DeviceAddress", "DeviceName", "SiteName" };
        BookmarkDbField[] aFields = Module1.GetPredefinedBookmarkFields();
        foreach (BookmarkDbField pField in aFields)
            Assert.Equal(aStrings.Contains(pField.sFieldName) ? BookmarkDbFieldType.eDbFieldString : BookmarkDbFieldType.eDbFieldNumber, pField.eFieldType);
        Assert.Equal(new[] { "BookmarkType", "QS_DeviceAddress", "DeviceName", "SiteName", "ShortLocalTime" }, aFields.Where(f => f.bSearchable).Select(f => f.sFieldName));
        Assert.Equal(new[] { "DeviceName", "SiteName", "LocalTime", "GMTime" }, aFields.Where(f => f.bShowInList && f.bShowInPopup && f.bShowInCaseReport).Select(f => f.sFieldName));
        // No predefined field is entered by hand, required or editable, and the list and popup
        // flags always agree.
        Assert.DoesNotContain(aFields, f => f.bShowInList != f.bShowInPopup || f.bManuallyEntered || f.bMustEnterData || f.bEditable);
    }

    [Fact]
    public void UnnamedFieldsMapThroughUnderscores()
    {
        // BookmarkSource has a display name of its own, other names map underscores to spaces, and
        // null or "" gives "".
        Assert.Equal("Event Source", Module1.GetBookmarkFieldDisplayName("BookmarkSource"));
        Assert.Equal("BookmarkSource", Module1.GetBookmarkFieldDatabaseName("Event Source"));
        Assert.Equal("Case Number", Module1.GetBookmarkFieldDisplayName("Case_Number"));
        Assert.Equal("Case_Number", Module1.GetBookmarkFieldDatabaseName("Case Number"));
        Assert.Equal("", Module1.GetBookmarkFieldDisplayName(null));
        Assert.Equal("", Module1.GetBookmarkFieldDatabaseName(""));
    }

    [Fact]
    public void FromXmlDefaultsMissingParts()
    {
        XmlDocument xDoc = new XmlDocument();
        // Type 3 reads as eDbFieldBoolean; a missing name reads as "" and missing flags read as
        // false, overwriting the values that were set before.
        xDoc.LoadXml("<BookmarksDatabaseField><BookmarksDatabaseFieldType>3</BookmarksDatabaseFieldType></BookmarksDatabaseField>");
        BookmarkDbField pField = new BookmarkDbField("Name", BookmarkDbFieldType.eDbFieldNumber, true, true, true, true, true, true, true);
        pField.FromXml(xDoc.DocumentElement);
        Assert.Equal(("", BookmarkDbFieldType.eDbFieldBoolean, false, false, false, false, false, false, false),
            (pField.sFieldName, pField.eFieldType, pField.bSearchable, pField.bShowInList, pField.bShowInPopup, pField.bManuallyEntered, pField.bMustEnterData, pField.bEditable, pField.bShowInCaseReport));
    }
}
