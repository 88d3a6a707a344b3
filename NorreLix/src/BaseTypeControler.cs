/*
 * Reads and writes named values in an XML file, loading the file again on every call. Both methods
 * walk the children of each top-level node that has children, which in practice is the root
 * element. They match elements whose "name" attribute equals Name exactly. RetrieveValue returns
 * the first match's inner text. SetValue overwrites every match, or appends a new Type element to
 * the root, and then saves the file. Failures come back as "ERROR:" plus the exception message
 * instead of being thrown.
 */
using System;
using System.Xml;

namespace NorreLix
{
	/// <summary>
	/// Summary description for BaseTypeControler.
	/// </summary>
	public class BaseTypeControler
	{
		public BaseTypeControler()
		{
		}
		
		public string RetrieveValue(string File, string Name)
		{
			XmlDocument xmlFile = new XmlDocument();
			// With no resolver set, external DTDs or entities that the file references are not
			// fetched while it loads.
			xmlFile.XmlResolver = null;
			try
			{
				xmlFile.Load(File);
				foreach(XmlNode Node in xmlFile)
				{
					if(Node.HasChildNodes)
					{
						foreach(XmlNode ChildNode in Node)
						{
							// A comment or a child without a name attribute is skipped.
							if(ChildNode.Attributes!=null && ChildNode.Attributes["name"]!=null && ChildNode.Attributes["name"].Value==Name)
								return ChildNode.InnerText;
						}
					}
				}
			}
			catch(Exception ex)
			{
				return "ERROR:"+ex.Message;
			}
			// A missing name and a match with empty text both return "", so a caller cannot tell
			// them apart.
			return "";
		}

		public string SetValue(string File, string Name, string Value)
		{
			XmlDocument xmlFile = new XmlDocument();
			xmlFile.XmlResolver = null;
			bool flag=false;
			try
			{
				xmlFile.Load(File);
				foreach(XmlNode Node in xmlFile)
				{
					if(Node.HasChildNodes)
					{
						foreach(XmlNode ChildNode in Node)
						{
							// Unlike RetrieveValue, this loop does not stop at the first hit, so
							// every element with a duplicate name gets Value.
							if(ChildNode.Attributes!=null && ChildNode.Attributes["name"]!=null && ChildNode.Attributes["name"].Value==Name)
							{
								ChildNode.InnerText=Value;
								flag=true;
							}
						}
					}
				}
				if(!flag)
				{
					XmlElement NewElement=xmlFile.CreateElement("Type");
					XmlAttribute NewAttribute=xmlFile.CreateAttribute("name");
					NewAttribute.Value=Name;
					NewElement.Attributes.Append(NewAttribute);
					NewElement.InnerText=Value;
					// If the file has no root element, DocumentElement is null. The exception that
					// follows is returned as an "ERROR:" string and the file is not saved.
					xmlFile.DocumentElement.AppendChild(NewElement);
				}
				xmlFile.Save(File);
			}
			catch(Exception ex)
			{
				return "ERROR:"+ex.Message;
			}
			return "";
		}
	}
}
