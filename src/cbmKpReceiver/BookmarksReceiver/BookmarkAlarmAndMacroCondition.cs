public class BookmarkAlarmAndMacroCondition
{
    public BookmarkLogicCondition pLogicCondition;       // the bookmark logic condition
    public string sMacroName;                            // the name of the macro to activate ( if empty not needed)
    public BookmarkActivationTime[] aActivationTimes;    // the times that the bookmark can be activated, used mainly for alarms
    public bool bMarkAsAlarm;                            // mark this bookmark as an alarm bookmark
    public string sTriggerName = "";  //name of the content rule

    public BookmarkAlarmAndMacroCondition()
    {
        pLogicCondition = new BookmarkLogicCondition();
        sMacroName = "";
        aActivationTimes = new BookmarkActivationTime[0];
    }
}
