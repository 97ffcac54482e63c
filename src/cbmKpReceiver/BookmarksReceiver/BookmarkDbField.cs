/*
 * Describes one bookmark database column: its name, its value type and eight flags for searching,
 * display in the list, popup and case report, manual entry, required entry and editing. Each of
 * the four constructors leaves any flag it is not given as false, and the type as string when no
 * type is given. A field is carried as a BookmarksDatabaseField XML element with one child per
 * member. ToXml and FromXml use the same child element names, so a field written by one is read
 * back by the other.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Saved to XML by integer value, so declaration order fixes the stored numbers: string 0,
/// date-time 1, number 2, boolean 3. Reordering or inserting members changes how saved XML is read.
/// </summary>
public enum BookmarkDbFieldType { eDbFieldString, eDbFieldDateTime, eDbFieldNumber , eDbFieldBoolean};

public class BookmarkDbField
{
    public string sFieldName;
    public BookmarkDbFieldType eFieldType;
    public bool bSearchable;
    public bool bShowInList;
    public bool bShowInPopup;
    public bool bManuallyEntered;
    public bool bMustEnterData;
    public bool bEditable;
    public bool bShowInCaseReport;

    /// <summary>
    /// Sets every member from its argument, and is the only constructor that can set a flag to
    /// true.
    /// </summary>
    public BookmarkDbField(string sFieldName, BookmarkDbFieldType eFieldType, bool bSearchable, bool bShowInList, bool bShowInPopup,
                           bool bManuallyEntered, bool bMustEnterData, bool bEditable, bool bShowInCaseReport)
    {
        this.sFieldName = sFieldName;
        this.eFieldType = eFieldType;
        this.bSearchable = bSearchable;
        this.bShowInList = bShowInList;
        this.bShowInPopup = bShowInPopup;
        this.bManuallyEntered = bManuallyEntered;
        this.bMustEnterData = bMustEnterData;
        this.bEditable = bEditable;
        this.bShowInCaseReport = bShowInCaseReport;
    }

    /// <summary>
    /// Creates a field with the given name and type and all eight flags false. For example,
    /// ("Date", eDbFieldDateTime) gives a date-time field with every flag off.
    /// </summary>
    public BookmarkDbField(string sFieldName, BookmarkDbFieldType eFieldType)
    {
        this.sFieldName = sFieldName;
        this.eFieldType = eFieldType;
        this.bSearchable = false;
        this.bShowInList = false;
        this.bShowInPopup = false;
        this.bManuallyEntered = false;
        this.bMustEnterData = false;
        this.bEditable = false;
        this.bShowInCaseReport = false;
    }

    public BookmarkDbField(string sFieldName)
    {
        this.sFieldName = sFieldName;
        this.eFieldType = BookmarkDbFieldType.eDbFieldString;
        this.bSearchable = false;
        this.bShowInList = false;
        this.bShowInPopup = false;
        this.bManuallyEntered = false;
        this.bMustEnterData = false;
        this.bEditable = false;
        this.bShowInCaseReport = false;
    }

    /// <summary>
    /// Sets an empty name, string type and all flags false. This is the same state FromXml leaves
    /// when the node has none of the expected children.
    /// </summary>
    public BookmarkDbField()
    {
        this.sFieldName = "";
        this.eFieldType = BookmarkDbFieldType.eDbFieldString;
        this.bSearchable = false;
        this.bShowInList = false;
        this.bShowInPopup = false;
        this.bManuallyEntered = false;
        this.bMustEnterData = false;
        this.bEditable = false;
        this.bShowInCaseReport = false;
    }

    /// <summary>
    /// xDoc is dereferenced without a check, so a null document throws NullReferenceException. The
    /// returned element is created by xDoc but not appended to it. Flags are written with
    /// bool.ToString as "True" or "False".
    /// </summary>
    public XmlNode ToXml(XmlDocument xDoc)
    {
        XmlNode rootNode;
        XmlNode node;
        rootNode = null;
        node = null;

        //--------------------------
        // Create the root node
        //--------------------------
        rootNode = xDoc.CreateElement("BookmarksDatabaseField");
        //--------------------------
        // Add the field name
        //--------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldName");
        node.InnerText = this.sFieldName;
        rootNode.AppendChild(node);
        //--------------------------
        // Add the field type
        //--------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldType");
        // Written as the enum's integer, so eDbFieldNumber becomes "2".
        node.InnerText = ((int)this.eFieldType).ToString();
        rootNode.AppendChild(node);
        //--------------------------
        // Add the Is Searchable field
        //--------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldSearchable");
        node.InnerText = this.bSearchable.ToString();
        rootNode.AppendChild(node);
        //---------------------------
        // Add the Show In List field
        //---------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldShowInList");
        node.InnerText = this.bShowInList.ToString();
        rootNode.AppendChild(node);
        //---------------------------
        // Add the Show in popup filed
        //---------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldShowInPopup");
        node.InnerText = this.bShowInPopup.ToString();
        rootNode.AppendChild(node);
        //---------------------------
        // Add the Manually Entered field
        //---------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldManuallyEnter");
        // The element name ends in ManuallyEnter, not ManuallyEntered. FromXml looks up the same
        // name, so a change here must be matched there.
        node.InnerText = this.bManuallyEntered.ToString();
        rootNode.AppendChild(node);
        //---------------------------
        // Add the must enter field
        //---------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldMustEnter");
        node.InnerText = this.bMustEnterData.ToString();
        rootNode.AppendChild(node);
        //---------------------------
        // Add the Editable field
        //---------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldEditable");
        node.InnerText = this.bEditable.ToString();
        rootNode.AppendChild(node);
        //---------------------------
        // Add the Show In Case Report field
        //---------------------------
        node = xDoc.CreateElement("BookmarksDatabaseFieldShowInCaseReport");
        node.InnerText = this.bShowInCaseReport.ToString();
        rootNode.AppendChild(node);

        //---------------------------
        // return the result XML
        //---------------------------
        return rootNode;
    }
    /// <summary>
    /// Reads each member from a direct child of xNode selected by name, and xNode must not be null.
    /// A missing child resets the member to its constructor default instead of keeping its old
    /// value. A conversion exception stops the read midway, leaving earlier members updated and
    /// later ones untouched.
    /// </summary>
    public void FromXml(XmlNode xNode)
    {
        XmlNode node;
        XmlNode node1;
        XmlNode node2;
        XmlNode node3;
        XmlNode node4;
        XmlNode node5;
        XmlNode node6;
        XmlNode node7;
        node = null;
        node1 = null;
        node2 = null;
        node3 = null;
        node4 = null;
        node5 = null;
        node6 = null;
        node7 = null;
        //------------------------
        // read the field name
        //------------------------
        node = xNode.SelectSingleNode("BookmarksDatabaseFieldName");
        if (node != null)
            this.sFieldName = node.InnerText;
        else
            this.sFieldName = "";
        //------------------------
        // read the field type
        //------------------------
        node1 = xNode.SelectSingleNode("BookmarksDatabaseFieldType");
        // The number is cast to the enum without a range check, so "7" yields a value outside the
        // four declared members. Non-integer text throws FormatException.
        if (node1 != null)
            this.eFieldType = (BookmarkDbFieldType)Convert.ToInt32(node1.InnerText);
        else
            this.eFieldType = BookmarkDbFieldType.eDbFieldString;
        //-------------------------
        // read the Is Searchable field
        //-------------------------
        node2 = xNode.SelectSingleNode("BookmarksDatabaseFieldSearchable");
        // Convert.ToBoolean accepts "True" and "False" in any letter case, which matches what
        // ToXml writes. Text such as "1" or "yes" throws FormatException.
        if (node2 != null)
            this.bSearchable = Convert.ToBoolean(node2.InnerText);
        else
            this.bSearchable = false;
        //-------------------------
        // read the Show In List field
        //-------------------------
        node3 = xNode.SelectSingleNode("BookmarksDatabaseFieldShowInList");
        if (node3 != null)
            this.bShowInList = Convert.ToBoolean(node3.InnerText);
        else
            this.bShowInList = false;
        //-------------------------
        // read the show in popup field
        //-------------------------
        node4 = xNode.SelectSingleNode("BookmarksDatabaseFieldShowInPopup");
        if (node4 != null)
            this.bShowInPopup = Convert.ToBoolean(node4.InnerText);
        else
            this.bShowInPopup = false;
        //-------------------------
        // read the manually enter field fieldname
        //-------------------------
        node5 = xNode.SelectSingleNode("BookmarksDatabaseFieldManuallyEnter");
        if (node5 != null)
            this.bManuallyEntered = Convert.ToBoolean(node5.InnerText);
        else
            this.bManuallyEntered = false;
        //-------------------------
        // read the must enter field 
        //-------------------------
        node6 = xNode.SelectSingleNode("BookmarksDatabaseFieldMustEnter");
        if (node6 != null)
            this.bMustEnterData = Convert.ToBoolean(node6.InnerText);
        else
            this.bMustEnterData = false;
        //-------------------------
        // read the Editable field 
        //-------------------------
        node7 = xNode.SelectSingleNode("BookmarksDatabaseFieldEditable");
        if (node7 != null)
            this.bEditable = Convert.ToBoolean(node7.InnerText);
        else
            this.bEditable = false;
        //-------------------------
        // read the show in case report field 
        //-------------------------
        XmlNode node8;
        // Follows the same rule as the flags above: an absent element means false, and any text
        // other than True or False throws.
        node8 = xNode.SelectSingleNode("BookmarksDatabaseFieldShowInCaseReport");
        if (node8 != null)
            this.bShowInCaseReport = Convert.ToBoolean(node8.InnerText);
        else
            this.bShowInCaseReport = false;        
    }
}
