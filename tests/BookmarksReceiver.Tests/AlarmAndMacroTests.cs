/*
 * Checks that an alarm-and-macro condition and its activation times come back unchanged through
 * the QS activation-time struct and through XML. It also checks when an activation time counts as
 * empty, and what the converters give for a default condition and for null input.
 */
using System.Xml;
using Xunit;

public class AlarmAndMacroTests
{
    [Fact]
    public unsafe void ConditionWithActivationTimesSurvivesXml()
    {
        // The two times differ by 3600000 ms, one hour, and the weekday mask 0x3e sets bits 1 to
        // 5.
        BookmarkActivationTime pTime = new BookmarkActivationTime { uStartTimeMiliSecs = 12924000000000, uEndTimeMiliSecs = 12924003600000, uWeekDays = 0x3e };
        s_QS_ActivationTime qsTime;
        pTime.ToQsActivationTime(&qsTime);
        BookmarkActivationTime pFromQs = new BookmarkActivationTime();
        // Going to s_QS_ActivationTime and back must lose nothing at millisecond precision for
        // these values.
        pFromQs.FromQsActivationTime(&qsTime);
        Assert.Equal((pTime.uStartTimeMiliSecs, pTime.uEndTimeMiliSecs, pTime.uWeekDays), (pFromQs.uStartTimeMiliSecs, pFromQs.uEndTimeMiliSecs, pFromQs.uWeekDays));

        BookmarkAlarmAndMacroCondition pCondition = new BookmarkAlarmAndMacroCondition { sMacroName = "Lock doors", bMarkAsAlarm = true, aActivationTimes = new[] { pFromQs }, sTriggerName = "Gate rule" };
        // pLogicCondition is written through without being assigned, so the test relies on a new
        // condition already holding one.
        pCondition.pLogicCondition.aLogicAndConditions = new[] { new BookmarkCondition { sFieldName = "AlarmType", eOperator = e_BookmarkOperator.eEqual, sValue = "3" } };
        XmlDocument xDoc = new XmlDocument();
        BookmarkAlarmAndMacroCondition pCopy = Module1.ConvertXmlNodeToBookmarkAlarmAndMacroCondition(Module1.ConvertBookmarkAlarmAndMacroConditionToXmlNode(xDoc, pCondition));
        // The logic conditions are compared by their serialized XML text rather than by object
        // identity.
        Assert.Equal(pCondition.pLogicCondition.ToXml(), pCopy.pLogicCondition.ToXml());
        Assert.Equal(("Lock doors", true, "Gate rule"), (pCopy.sMacroName, pCopy.bMarkAsAlarm, pCopy.sTriggerName));
        Assert.Equal((pTime.uStartTimeMiliSecs, pTime.uEndTimeMiliSecs, pTime.uWeekDays), (pCopy.aActivationTimes[0].uStartTimeMiliSecs, pCopy.aActivationTimes[0].uEndTimeMiliSecs, pCopy.aActivationTimes[0].uWeekDays));
        Assert.False(pCopy.aActivationTimes[0].IsEmpty());
    }

    [Fact]
    public void EmptyOnlyWithNoTimesAndNoDays()
    {
        // Empty needs all three fields at zero: a single weekday bit or a nonzero end time makes
        // it non-empty.
        Assert.True(new BookmarkActivationTime().IsEmpty());
        Assert.False(new BookmarkActivationTime { uWeekDays = 1 }.IsEmpty());
        Assert.False(new BookmarkActivationTime { uEndTimeMiliSecs = 1 }.IsEmpty());
    }

    [Fact]
    public void NoMacroReadsBackEmptyAndNoInputGivesNull()
    {
        XmlDocument xDoc = new XmlDocument();
        BookmarkAlarmAndMacroCondition pCopy = Module1.ConvertXmlNodeToBookmarkAlarmAndMacroCondition(Module1.ConvertBookmarkAlarmAndMacroConditionToXmlNode(xDoc, new BookmarkAlarmAndMacroCondition()));
        // A default condition reads back with an empty macro name and an empty array of activation
        // times, not with nulls.
        Assert.Equal(("", false, 0), (pCopy.sMacroName, pCopy.bMarkAsAlarm, pCopy.aActivationTimes.Length));
        Assert.Null(Module1.ConvertBookmarkAlarmAndMacroConditionToXmlNode(xDoc, null));
        Assert.Null(Module1.ConvertXmlNodeToBookmarkAlarmAndMacroCondition(null));
    }
}
