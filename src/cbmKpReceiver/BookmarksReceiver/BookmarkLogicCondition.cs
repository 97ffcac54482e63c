/*
 * Holds two groups of bookmark conditions, one joined internally by "and" and the other by "or",
 * plus the operator that joins the two groups. It converts this structure to an XML string, back
 * from one, and to an XPath predicate over Bookmark elements. Work on single conditions goes to
 * BookmarkCondition: its ToXml and FromXml for XML, and its ToString for query text. An empty
 * group is valid and simply drops out of the query.
 */
using System;
using System.Xml;
using System.Xml.XPath;



/// <summary>
/// The explicit values match the integers that ToXml writes and FromXml casts back.
/// </summary>
public enum e_LogicOperator 
{ 
    eLogicAnd = 0,
    eLogicOr = 1,
};

public class BookmarkLogicCondition
{
    public BookmarkCondition[] aLogicAndConditions;
    public e_LogicOperator eLogicOperator;
    public BookmarkCondition[] aLogicOrConditions;

    /// <summary>
    /// Starts with both groups empty and the And operator, so ToXPathQuery returns an empty string
    /// until conditions are added.
    /// </summary>
    public BookmarkLogicCondition()
    {
        this.aLogicAndConditions = new BookmarkCondition[0];
        this.eLogicOperator = e_LogicOperator.eLogicAnd;
        this.aLogicOrConditions = new BookmarkCondition[0];
    }

    /// <summary>
    /// Builds a standalone document and returns its InnerXml, with LogicAndConditions,
    /// LogicOrConditions and LogicOperator under a LogicCondition root. Empty groups still produce
    /// their container elements, which FromXml needs.
    /// </summary>
    public string ToXml()
    {
        XmlDocument xDoc = null;
        XmlNode rootNode = null;
        XmlNode ANDNode;
        XmlNode ORNode;
        XmlNode ConditionNode;
        XmlNode LogicNode;
        ANDNode = null;
        ORNode = null;
        ConditionNode = null;
        LogicNode = null;

        xDoc = new XmlDocument();
        rootNode = xDoc.CreateElement("LogicCondition");
        xDoc.AppendChild(rootNode);
        ANDNode = xDoc.CreateElement("LogicAndConditions");
        foreach (BookmarkCondition ANDCondition in this.aLogicAndConditions)
        {
            ANDNode.AppendChild(ANDCondition.ToXml( xDoc));
        }
        rootNode.AppendChild(ANDNode);

        ORNode = xDoc.CreateElement("LogicOrConditions");
        foreach(BookmarkCondition ORCondition in this.aLogicOrConditions)
        {
            ORNode.AppendChild(ORCondition.ToXml(xDoc));
        }
        rootNode.AppendChild(ORNode);
        LogicNode = xDoc.CreateElement("LogicOperator");
        LogicNode.InnerText = ((int)this.eLogicOperator).ToString();
        rootNode.AppendChild(LogicNode);
        string sReturnString = xDoc.InnerXml;
        return (sReturnString);
    }

    public void FromXml(string sXml)
    {
        XmlDocument xDoc = null;
        XmlNode rootNode = null;
        XmlNode ANDNode;
        XmlNode ORNode;
        XmlNodeList children;
        BookmarkCondition pCondition;
        XmlNode LogicNode;
        children = null;
        pCondition = null;
        ORNode = null;
        LogicNode = null;

        xDoc = new XmlDocument();
        xDoc.LoadXml(sXml);
        rootNode = xDoc.DocumentElement;
        // Both container elements must exist, or the next SelectNodes throws
        // NullReferenceException. Malformed text makes LoadXml throw XmlException. Only direct
        // children named BookmarkCondition are read. Each group's array is replaced, not merged.
        ANDNode = rootNode.SelectSingleNode("LogicAndConditions");
        children = ANDNode.SelectNodes("BookmarkCondition");
        this.aLogicAndConditions = new BookmarkCondition[children.Count];
        for (int nIndex = 0; nIndex < children.Count; ++nIndex)
        {
            pCondition = new BookmarkCondition();
            pCondition.FromXml(children[nIndex]);
            this.aLogicAndConditions.SetValue(pCondition, nIndex);
        }
        ORNode = rootNode.SelectSingleNode("LogicOrConditions");
        children = ORNode.SelectNodes("BookmarkCondition");
        this.aLogicOrConditions = new BookmarkCondition[children.Count];
        for (int nIndex = 0; nIndex < children.Count; ++nIndex)
        {
            pCondition = new BookmarkCondition();
            pCondition.FromXml(children[nIndex]);
            this.aLogicOrConditions.SetValue(pCondition, nIndex);
        }
        // Without a LogicOperator element the operator keeps its current value.
        LogicNode = rootNode.SelectSingleNode("LogicOperator");
        if (LogicNode != null)
            this.eLogicOperator = (e_LogicOperator)Convert.ToInt32(LogicNode.InnerText);              
    }

    public string ToXPathQuery()
    {
         string sCondition;
        string sReturnStr = null;
        sCondition = null;
        String sAND = null;
        String sOR = null;
        BookmarkCondition pCondition = null;
        sReturnStr = "";
        sAND = "";
        sOR = "";
        // Conditions whose ToString is null or empty are skipped, so they add no stray "and" or
        // "or".
        foreach( BookmarkCondition pCond in this.aLogicAndConditions)
        {
                pCondition = pCond;
                sCondition = pCondition.ToString();
                if (String.IsNullOrEmpty(sCondition))
                    continue;
                if (sAND == "")
                    sAND = sCondition;
                else
                    sAND += " and " + sCondition; 
        }


        foreach(BookmarkCondition pCond in this.aLogicOrConditions)
        {
            pCondition = pCond;
            sCondition = pCondition.ToString();
            if (String.IsNullOrEmpty(sCondition))
                continue;
            if (sOR == "")
                sOR = sCondition;
            else
                sOR += " or " + sCondition;                
        }
                
        // The operator only matters when both groups produce text. When one group is empty, the
        // other is used alone.
        if (this.eLogicOperator == e_LogicOperator.eLogicAnd)
            sReturnStr = "and";
        else if (this.eLogicOperator == e_LogicOperator.eLogicOr)
            sReturnStr = "or";
        
        if (String.IsNullOrEmpty(sAND) && String.IsNullOrEmpty(sOR))
            return ("");

        // With AND texts a and b, OR text c and the Or operator, the result is Bookmark[(a and b)
        // or (c)]. With no OR text, the result is Bookmark[a and b].
        if (String.IsNullOrEmpty(sAND) && !String.IsNullOrEmpty(sOR))
            sCondition = String.Format("{0}[{1}]", "Bookmark", sOR);
        else if (!String.IsNullOrEmpty(sAND) && String.IsNullOrEmpty(sOR))
            sCondition = String.Format("{0}[{1}]", "Bookmark", sAND);
        else
            sCondition = String.Format("{0}[({1}) {2} ({3})]", "Bookmark", sAND, sReturnStr, sOR);

        return (sCondition);
    }


}
