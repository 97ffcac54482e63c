/*
 * Checks bookmark conditions through Module1: their XML round trip and equality, and the text and
 * XPath that each operator turns into. It also checks how single conditions and and/or lists match
 * a small bookmark XML.
 */
using System.Xml;
using Xunit;

public class ConditionsTests
{
    /// <summary>
    /// Every match below is traced against these two fields: AlarmValue 5 and DeviceName "Gate
    /// camera".
    /// </summary>
    const string Bookmark = "<Bookmark><AlarmValue>5</AlarmValue><DeviceName>Gate camera</DeviceName></Bookmark>";

    static BookmarkCondition Condition(string sField, e_BookmarkOperator eOperator, string sValue, string sSecondValue = null)
    {
        return new BookmarkCondition { sFieldName = sField, eOperator = eOperator, sValue = sValue, sSecondValue = sSecondValue };
    }

    [Fact]
    public void ConditionsSurviveXmlAndMatchABookmark()
    {
        XmlDocument xDoc = new XmlDocument();
        BookmarkCondition pRange = Condition("AlarmValue", e_BookmarkOperator.eInRange, "3", "9");
        BookmarkCondition pCopy = new BookmarkCondition();
        pCopy.FromXml(pRange.ToXml(xDoc));
        Assert.True(pCopy.Equals(pRange));
        // In range is exclusive at both ends, written as > and <.
        Assert.Equal("(AlarmValue > '3' and AlarmValue < '9')", pCopy.ToString());

        BookmarkLogicCondition pLogic = new BookmarkLogicCondition
        {
            aLogicAndConditions = new[] { pRange },
            eLogicOperator = e_LogicOperator.eLogicOr,
            aLogicOrConditions = new[] { Condition("DeviceName", e_BookmarkOperator.eEqual, "Gate camera"), Condition("AlarmValue", e_BookmarkOperator.eBigger, "7") },
        };
        BookmarkLogicCondition pLogicCopy = new BookmarkLogicCondition();
        pLogicCopy.FromXml(pLogic.ToXml());
        Assert.Equal(e_LogicOperator.eLogicOr, pLogicCopy.eLogicOperator);
        // The and-list is wrapped in its own parentheses and joined by the logic operator to the
        // or-list, whose items are joined by "or".
        Assert.Equal("Bookmark[((AlarmValue > '3' and AlarmValue < '9')) or (DeviceName = 'Gate camera' or AlarmValue > '7')]", pLogicCopy.ToXPathQuery());
        // 5 lies between 3 and 9, so the and-list alone makes the or-joined query true.
        Assert.True(Module1.CheckLogicConditionForBookmark(pLogicCopy, Bookmark));
        // The matcher also takes a condition given as an XML node, as well as a BookmarkCondition
        // object as in the cases below.
        Assert.True(Module1.DoesBookmarkMatchesCondition(pRange.ToXml(xDoc), Bookmark));
    }

    [Theory]
    [InlineData(e_BookmarkOperator.eEqual, "Gate camera", null, true)]
    [InlineData(e_BookmarkOperator.eNotEqual, "Gate camera", null, false)]
    [InlineData(e_BookmarkOperator.eContains, "camera", null, true)]
    [InlineData(e_BookmarkOperator.eEqual, "", null, false)]
    [InlineData(e_BookmarkOperator.eNotEqual, "Gate camera's", null, true)]
    public void EachOperatorMatchesTheDeviceName(e_BookmarkOperator eOperator, string sValue, string sSecondValue, bool bExpected)
    {
        Assert.Equal(bExpected, Module1.DoesBookmarkMatchesCondition(Condition("DeviceName", eOperator, sValue, sSecondValue), Bookmark));
    }

    [Theory]
    [InlineData(e_BookmarkOperator.eBigger, "4", null, true)]
    [InlineData(e_BookmarkOperator.eSmaller, "4", null, false)]
    [InlineData(e_BookmarkOperator.eInRange, "5", "9", false)]
    [InlineData(e_BookmarkOperator.eInRange, "4", "", false)]
    public void NumberOperatorsCompareTheAlarmValue(e_BookmarkOperator eOperator, string sValue, string sSecondValue, bool bExpected)
    {
        Assert.Equal(bExpected, Module1.DoesBookmarkMatchesCondition(Condition("AlarmValue", eOperator, sValue, sSecondValue), Bookmark));
    }

    [Fact]
    public void ContainsOnAMissingFieldDoesNotMatch()
    {
        // Contains on a field the bookmark lacks does not match.
        Assert.False(Module1.DoesBookmarkMatchesCondition(Condition("SiteName", e_BookmarkOperator.eContains, "a"), Bookmark));
    }

    [Fact]
    public void LogicOperatorJoinsTheAndAndTheOrLists()
    {
        BookmarkLogicCondition pLogic = new BookmarkLogicCondition
        {
            aLogicAndConditions = new[] { Condition("AlarmValue", e_BookmarkOperator.eEqual, "5") },
            aLogicOrConditions = new[] { Condition("DeviceName", e_BookmarkOperator.eEqual, "Lobby"), Condition("AlarmValue", e_BookmarkOperator.eSmaller, "2") },
        };
        // The and-list (AlarmValue = 5) is true, but neither or-item holds, since the name is not
        // Lobby and 5 is not < 2. Under the default operator that gives false.
        Assert.False(Module1.CheckLogicConditionForBookmark(pLogic, Bookmark));
        pLogic.eLogicOperator = e_LogicOperator.eLogicOr;
        // With the or operator, the true and-list alone suffices.
        Assert.True(Module1.CheckLogicConditionForBookmark(pLogic, Bookmark));
        pLogic.aLogicAndConditions = new[] { Condition("AlarmValue", e_BookmarkOperator.eEqual, "6") };
        // Now both lists are false.
        Assert.False(Module1.CheckLogicConditionForBookmark(pLogic, Bookmark));
        // an empty list leaves the other one to decide
        pLogic.aLogicOrConditions = new BookmarkCondition[0];
        Assert.False(Module1.CheckLogicConditionForBookmark(pLogic, Bookmark));
        pLogic.aLogicAndConditions = new BookmarkCondition[0];
        pLogic.aLogicOrConditions = new[] { Condition("DeviceName", e_BookmarkOperator.eEqual, "Lobby") };
        // With the and-list empty, the false or-list decides.
        Assert.False(Module1.CheckLogicConditionForBookmark(pLogic, Bookmark));
        // Both lists empty match any bookmark; a null condition matches none.
        Assert.True(Module1.CheckLogicConditionForBookmark(new BookmarkLogicCondition(), Bookmark));
        Assert.False(Module1.CheckLogicConditionForBookmark(null, Bookmark));
    }

    [Fact]
    public void XPathQueryOfOneListOrNone()
    {
        BookmarkLogicCondition pLogic = new BookmarkLogicCondition { aLogicOrConditions = new[] { Condition("AlarmValue", e_BookmarkOperator.eSmaller, "2"), Condition("DeviceName", e_BookmarkOperator.eNotEqual, "Lobby") } };
        // With only an or-list, the query is just that list inside the brackets.
        Assert.Equal("Bookmark[AlarmValue < '2' or DeviceName != 'Lobby']", pLogic.ToXPathQuery());
        pLogic.aLogicOrConditions[0] = Condition("DeviceName", e_BookmarkOperator.eContains, "Gate");
        // Contains becomes the XPath contains(field, 'value') call.
        Assert.Equal("Bookmark[contains(DeviceName, 'Gate') or DeviceName != 'Lobby']", pLogic.ToXPathQuery());
        // A condition with an empty field name makes the whole query empty.
        Assert.Equal("", new BookmarkLogicCondition { aLogicAndConditions = new[] { Condition("", e_BookmarkOperator.eEqual, "x") } }.ToXPathQuery());
    }

    [Fact]
    public void EqualsComparesTheSecondValueOnlyForInRange()
    {
        // The second value is ignored unless the operator is in range.
        Assert.True(Condition("AlarmValue", e_BookmarkOperator.eEqual, "3", "1").Equals(Condition("AlarmValue", e_BookmarkOperator.eEqual, "3", "2")));
        Assert.False(Condition("AlarmValue", e_BookmarkOperator.eInRange, "3", "1").Equals(Condition("AlarmValue", e_BookmarkOperator.eInRange, "3", "2")));
        // The same field and value under different operators are not equal.
        Assert.False(Condition("AlarmValue", e_BookmarkOperator.eEqual, "3").Equals(Condition("AlarmValue", e_BookmarkOperator.eBigger, "3")));
        Assert.False(Condition("AlarmValue", e_BookmarkOperator.eEqual, "3").Equals(null));
    }

    [Fact]
    public void FromXmlReadsOnlyABookmarkConditionAndDefaultsMissingParts()
    {
        XmlDocument xDoc = new XmlDocument();
        xDoc.LoadXml("<Root><Other/><BookmarkCondition><FieldValue>7</FieldValue></BookmarkCondition></Root>");
        BookmarkCondition pCondition = Condition("AlarmValue", e_BookmarkOperator.eBigger, "1");
        // FirstChild is <Other/>, which is not a BookmarkCondition, so the condition keeps its
        // values.
        pCondition.FromXml(xDoc.DocumentElement.FirstChild);
        Assert.Equal("AlarmValue > '1'", pCondition.ToString());
        pCondition.FromXml(xDoc.DocumentElement.LastChild);
        // Parts missing from the XML are reset to defaults: an empty field name, eEqual and an
        // empty second value.
        Assert.Equal(("", e_BookmarkOperator.eEqual, "7", ""), (pCondition.sFieldName, pCondition.eOperator, pCondition.sValue, pCondition.sSecondValue));
    }
}
