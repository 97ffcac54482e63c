/*
 * Holds a daily time window, as start and end milliseconds, plus a weekday bit mask. It copies
 * these values to and from an unmanaged s_QS_ActivationTime struct through Module1's time
 * conversion helpers. It also writes them to and reads them from an ActivationTime XML element as
 * raw decimal text.
 */
using System;
using System.Xml;
using System.Xml.XPath;



// the class stores the activation time data
// time format is in milliseconds
public class BookmarkActivationTime
{
    #region public members
    public ulong uStartTimeMiliSecs;
    public ulong uEndTimeMiliSecs;
    
    /// bit mask , according to wekday, 
    /// bit 0 is sunday , bit 1 is monday , and so on
    public uint uWeekDays;

    #endregion public members

    #region public functions

    /// <summary>
    /// The pointer must refer to a live struct, because it is dereferenced here without a check.
    /// </summary>
    public unsafe void FromQsActivationTime(s_QS_ActivationTime* pTime)
    {
        this.uStartTimeMiliSecs = Module1.QS_TimeToMillisecs(&pTime->StartTime);
        this.uEndTimeMiliSecs = Module1.QS_TimeToMillisecs(&pTime->EndTime);
        this.uWeekDays = (uint)pTime->uWeekDays;
    }

    public unsafe void ToQsActivationTime(s_QS_ActivationTime* pTime)
    {
        Module1.MillisecsToQS_Time(this.uStartTimeMiliSecs, &pTime->StartTime);
        Module1.MillisecsToQS_Time(this.uEndTimeMiliSecs, &pTime->EndTime);
        pTime->uWeekDays = (int)this.uWeekDays;
    }

    public XmlNode ToXml(XmlDocument xDoc)
    {
        XmlNode rootNode = null;
        XmlNode StartTimeNode;
        XmlNode EndTimeNode;
        XmlNode WeekDaysNode;
        StartTimeNode = null;
        WeekDaysNode = null;
        EndTimeNode = null;

        if (xDoc == null)
            return (null);

        // The element is created by xDoc but not attached to it, so the caller must append it. A
        // null document returns null instead of throwing.
        rootNode = xDoc.CreateElement("ActivationTime");
        StartTimeNode = xDoc.CreateElement("StartTime");
        StartTimeNode.InnerText = this.uStartTimeMiliSecs.ToString();
        rootNode.AppendChild(StartTimeNode);
        EndTimeNode = xDoc.CreateElement("EndTime");
        EndTimeNode.InnerText = this.uEndTimeMiliSecs.ToString();
        rootNode.AppendChild(EndTimeNode);
        WeekDaysNode = xDoc.CreateElement("DaysOfWeek");
        WeekDaysNode.InnerText = this.uWeekDays.ToString();
        rootNode.AppendChild(WeekDaysNode);
        return (rootNode);
    }

    public void FromXml(XmlNode xNode)
    {
        XPathNavigator xNavigator = null;
        if (xNode == null)
            return;
        xNavigator = xNode.CreateNavigator();
        // A missing child leaves the current field unchanged. MoveToParent after each read returns
        // the navigator to the ActivationTime node, so the next child search starts from there.
        // Empty, non-numeric or negative text makes Convert throw.
        if (xNavigator.MoveToChild("StartTime", ""))
        {
            this.uStartTimeMiliSecs = Convert.ToUInt64(xNavigator.Value);
            xNavigator.MoveToParent();
        }
        if (xNavigator.MoveToChild("EndTime", ""))
        {
            this.uEndTimeMiliSecs = Convert.ToUInt64(xNavigator.Value);
            xNavigator.MoveToParent();
        }
        if(xNavigator.MoveToChild("DaysOfWeek",""))
        {
            this.uWeekDays= Convert.ToUInt32(xNavigator.Value);
            xNavigator.MoveToParent();
        }
    }


    /// <summary>
    /// Returns true only when all three values are zero. A window from 0 to 0 ms with a non-zero
    /// weekday mask still counts as set.
    /// </summary>
    public bool IsEmpty()
    {
        if ( this.uWeekDays == 0x00 && this.uStartTimeMiliSecs == 0x00 && this.uEndTimeMiliSecs == 0x00)
            return (true);
        else
            return (false);
    }

    #endregion public functions
}
