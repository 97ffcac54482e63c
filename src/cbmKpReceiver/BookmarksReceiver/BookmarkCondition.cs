/*
 * Holds one field test of a bookmark rule, stores it as a BookmarkCondition XML element and turns
 * it into an XPath predicate. ToXml writes the operator as its integer value and FromXml parses it
 * back, so the enum numbers are part of the stored format. SecondValue is written only for
 * eInRange, and Equals and ToString use it only for that operator too.
 */
using System;
using System.Xml;
using System.Xml.XPath;


/// <summary>
/// The explicit numbers are what ToXml writes and FromXml casts back, so changing them alters how
/// stored conditions read.
/// </summary>
public enum e_BookmarkOperator
{
    eEqual = 0,
    eNotEqual = 1,
    eContains = 2,
    eBigger = 3,
    eSmaller = 4,
    eInRange = 5,        
};

public class BookmarkCondition
{
    public string sFieldName;
    public e_BookmarkOperator eOperator; 
    public string sValue;
    public string sSecondValue;   // used only for in range operator 

    public XmlNode ToXml(XmlDocument xDoc)
    {
        XmlNode rootNode = null;
        XmlNode FieldNameNode;
        XmlNode OperatorNode;
        XmlNode ValueNode;
        XmlNode SecondValueNode;
        FieldNameNode = null;
        OperatorNode = null;
        ValueNode = null;
        SecondValueNode = null;

        rootNode = xDoc.CreateElement("BookmarkCondition");

        FieldNameNode = xDoc.CreateElement("FieldName");
        FieldNameNode.InnerText = sFieldName;
        rootNode.AppendChild(FieldNameNode);

        OperatorNode = xDoc.CreateElement("Operator");
        // Stored as the integer, e.g. eContains is written as "2".
        OperatorNode.InnerText = ((int)eOperator).ToString();
        rootNode.AppendChild(OperatorNode);

        ValueNode = xDoc.CreateElement("FieldValue");
        ValueNode.InnerText = sValue;
        rootNode.AppendChild(ValueNode);
        
        if (eOperator == e_BookmarkOperator.eInRange)
        {
            SecondValueNode = xDoc.CreateElement("SecondValue");
            SecondValueNode.InnerText = sSecondValue;
            rootNode.AppendChild(SecondValueNode);
        }
        
        return rootNode;

    }

    public void FromXml(XmlNode xNode)
    {
        XPathNavigator xNavigator = null;
        // A node with any other name leaves every field as it was.
        if (xNode.Name != "BookmarkCondition")
            return;
        xNavigator = xNode.CreateNavigator();
        if (xNavigator.MoveToChild("FieldName", ""))
        {
            this.sFieldName = xNavigator.Value;
            // Back to the condition element, so the next MoveToChild searches its children rather
            // than those of FieldName.
            xNavigator.MoveToParent();
        }
        else
            this.sFieldName = "";
        
        if(xNavigator.MoveToChild("Operator",""))
        {
            // Text that is not an integer makes Convert.ToInt32 throw; an integer with no named
            // member is still cast, and ToString then yields an empty string for it.
            eOperator = (e_BookmarkOperator) Convert.ToInt32(xNavigator.Value);
            xNavigator.MoveToParent();
        }
        else
            eOperator = e_BookmarkOperator.eEqual;

        if(xNavigator.MoveToChild("FieldValue",""))
        {
            this.sValue = xNavigator.Value;
            xNavigator.MoveToParent();
        }
        else
            this.sValue= "";
        
        if (xNavigator.MoveToChild("SecondValue", ""))
        {
            this.sSecondValue = xNavigator.Value;
            xNavigator.MoveToParent();
        }
        else
            this.sSecondValue = "";
    }

    /// <summary>
    /// An overload, not an override of object.Equals; strings compare ordinally, and sSecondValue
    /// counts only for eInRange, so two eEqual conditions that differ only in their second values
    /// are equal.
    /// </summary>
    public bool Equals(BookmarkCondition pComapreCondition)
    {
        if( pComapreCondition == null)
            return(false);

        if(pComapreCondition.eOperator == this.eOperator && pComapreCondition.sFieldName == this.sFieldName &&
            pComapreCondition.sValue == this.sValue)
        {
            if(this.eOperator == e_BookmarkOperator.eInRange)
            {
                if(pComapreCondition.sSecondValue == this.sSecondValue)
                {
                    return(true);
                }
                else
                    return(false);
            }
            else
                return(true);
        }
        else
            return(false);

    }


    public override string  ToString()
    {
        // An empty result means no predicate; a missing field name or value, or for eInRange a
        // missing second value, yields it.
        if (String.IsNullOrEmpty(this.sFieldName) || String.IsNullOrEmpty(this.sValue))
            return ("");
        switch (eOperator)
        {
            case e_BookmarkOperator.eEqual:
                {
                    return (String.Format("{0} = {1}", this.sFieldName, ToXPathLiteral(this.sValue)));
                }
            case e_BookmarkOperator.eNotEqual:
                {
                    return (String.Format("{0} != {1}", this.sFieldName, ToXPathLiteral(this.sValue)));
                }
            case e_BookmarkOperator.eContains:
                {
                    return (String.Format("contains({0}, {1})", this.sFieldName, ToXPathLiteral(this.sValue)));
                }
            case e_BookmarkOperator.eBigger:
                {
                    return (String.Format("{0} > {1}", this.sFieldName, ToXPathLiteral(this.sValue)));
                }
            case e_BookmarkOperator.eSmaller:
                {
                    return (String.Format("{0} < {1}", this.sFieldName, ToXPathLiteral(this.sValue)));
                }
            case e_BookmarkOperator.eInRange:
                {
                    if (String.IsNullOrEmpty(this.sSecondValue))
                        return ("");
                    // Both bounds are exclusive: with Speed, 10 and 20 the result is (Speed > '10'
                    // and Speed < '20'), which rejects exactly 10 and 20.
                    return (String.Format("({0} > {1} and {0} < {2})", this.sFieldName, ToXPathLiteral(this.sValue), ToXPathLiteral(this.sSecondValue)));
                }                                                                
        }
        return ("");
    }

    // the value as an XPath string literal, so that no quote in it ends it; a number compares as a number
    private static string ToXPathLiteral(string sValue)
    {
        // Single quotes are tried first, then double quotes; only a value holding both needs
        // concat.
        if (!sValue.Contains("'"))
            return ("'" + sValue + "'");
        if (!sValue.Contains("\""))
            return ("\"" + sValue + "\"");
        // Each single quote closes the current part, adds a double-quoted quote and opens a new
        // part: O'Neil "x" becomes concat('O', "'", 'Neil "x"').
        return ("concat('" + sValue.Replace("'", "', \"'\", '") + "')");
    }
}
