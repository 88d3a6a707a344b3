/*
 * Holds a field map that pairs IN and OUT fields with map fields, link fields and defaults, and
 * moves it to and from a small XML file. LoadMap reads the file in two passes: it first counts
 * Field elements to size INFieldArray and OUTFieldArray, then fills them and adds each field to
 * the matching TMapFields list. SaveMap writes the same shape by hand, so a saved map loads back.
 * INCount and OUTCount change only in LoadMap, while the MapINFields and MapOUTFields setters
 * replace the arrays without touching the counts.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

namespace NorreLix
{
	[DefaultProperty("MapName")]
	public class TMap
	{
		// *** TEXTMAKER Map OBJECT ***
		
		
		
		// - SCALAR VARIABLES -
		private string strType="APPLY";
		/// <summary>
		/// Type has no setter, so LoadMap and SaveMap are the only places that change the type
		/// value.
		/// </summary>
		private string strDLLName="";
		private string strMap="";
		private string strConnectionString="";
		private int intINFieldCount=0;
		private int intOUTFieldCount=0;
		private char[][] BaseTypes=new char[255][];
		private char[] BaseType=new char[255];
	
		private System.Collections.Hashtable BaseTypesCollection = new System.Collections.Hashtable();
	
		private List<string> DelimitedFieldsParsed = new List<string>();
		
		// - OBJECT VARIABLES -
		private TMapFields SourceFields=new TMapFields();
		
		public TMapFields INFields=new TMapFields();
		public TMapField[] INFieldArray;
		public TMapFields OUTFields=new TMapFields();
		public TMapField[] OUTFieldArray;

		[Description("All IN fields"), Category("Fields"),ReadOnly(false)]
		public TMapField[] MapINFields
		{
			get
			{
				return this.INFieldArray;
			}
			set
			{
				this.INFieldArray = value;
			}
		}

		[Description("All OUT fields"), ReadOnly(false),Category("Fields")]
		public TMapField[] MapOUTFields
		{
			get
			{
				return this.OUTFieldArray;
			}
			set
			{
				this.OUTFieldArray = value;
			}
		}

		[Category("Global Settings"),DefaultValue("APPLY"), Description("Mapping Type - APPLY"),ReadOnly(false)]
		public string Type
		{
			get
			{
				return(this.strType);
			}
		}
		
		[Description("DLL Name"), Category("Global Settings"),DefaultValue(""),ReadOnly(false)]
		public string DLLName
		{
			get
			{
				return(this.strDLLName);
			}
			set
			{
				this.strDLLName=value;
			}
		}
		
		[ReadOnly(false),Category("Global Settings"),DefaultValue(""),Description("Map Name")]
		public string MapName
		{
			get
			{
				return(this.strMap);
			}
			set
			{
				this.strMap=value;
			}
		}
		
		/// <summary>
		/// Index is 1-based: INField(1) returns INFieldArray[0], and 0 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public TMapField INField(int Index)
		{
			return(INFieldArray[Index-1]);
		}
		
		public TMapField OUTField(int Index)
		{
			return(OUTFieldArray[Index-1]);
		}
		
		
		[Browsable(false), Category("Global Settings"),Description("Total number of IN fields"),ReadOnly(true), DefaultValue("0")]
		public int INCount
		{
			get 
			{	
				return(this.intINFieldCount);
			}
		}
		
		[Category("Global Settings"), Description("Total number of OUT fields"),DefaultValue("0"),Browsable(false),ReadOnly(true)]
		public int OUTCount
		{
			get 
			{	
				return(this.intOUTFieldCount);
			}
		}

		
		
		
		
		
		public void LoadMap(string FileName)
		{
			
			try
			{
				XmlDocument WFxdc=new XmlDocument();
				// With no resolver set, the document loads without fetching any external DTD or
				// entity it references.
				WFxdc.XmlResolver=null;
				WFxdc.Load(FileName);
				XmlNode WFxnTop;
				// The root is taken as the second child node, which holds for files that start
				// with the XML declaration SaveMap writes. A file without a declaration, or with a
				// comment before the root, puts something else at this position.
				WFxnTop=WFxdc.ChildNodes[1];
				this.intINFieldCount=0;
				this.intOUTFieldCount=0;
				this.INFields.Clear();
				this.OUTFields.Clear();
				// Element names are compared case-insensitively. Map, Type and DLL are overwritten
				// only when present, so a file lacking one keeps the value from the previous load.
				foreach (XmlNode xnSection in WFxnTop.ChildNodes)
				{
					
					if (xnSection.Name.ToUpper()=="MAP")
						this.strMap=xnSection.InnerText;
					if (xnSection.Name.ToUpper()=="TYPE")
						this.strType=xnSection.InnerXml.ToUpper();
					if (xnSection.Name.ToUpper()=="DLL")
						this.strDLLName=xnSection.InnerText;
					
					if (xnSection.Name.ToUpper()=="INFIELDS")
						foreach( XmlNode WFxnSub in xnSection.ChildNodes)
						{
							if (WFxnSub.Name.ToUpper()=="FIELD")
							
								this.intINFieldCount++;
						}
					if (xnSection.Name.ToUpper()=="OUTFIELDS") 
						foreach( XmlNode WFxnSub in xnSection.ChildNodes)
						{
							if (WFxnSub.Name.ToUpper()=="FIELD")
							
								this.intOUTFieldCount++;
						}
					
				}
				INFieldArray=new TMapField[intINFieldCount];
				OUTFieldArray=new TMapField[intOUTFieldCount];
				int n=0;
				
				foreach (XmlNode xnSection in WFxnTop.ChildNodes)
				{
					if (xnSection.Name.ToUpper()=="INFIELDS")
					{
						// n restarts at 0 for each INFields section, while the first pass summed
						// all of them. A second INFields section therefore writes over the first
						// section's slots.
						n=0;
						foreach( XmlNode WFxnSub in xnSection.ChildNodes)
						{
							
							if (WFxnSub.Name.ToUpper()=="FIELD")
							{
								INFieldArray[n]=new TMapField();
								// The field name is the first attribute, whatever that attribute
								// is called; a Field with no attributes throws here.
								INFieldArray[n].Name=WFxnSub.Attributes[0].Value;
								
								foreach( XmlNode WFxnSub2 in WFxnSub.ChildNodes)
								{
									switch(WFxnSub2.Name.ToUpper())
									{
										case "MAPFIELD":
										INFieldArray[n].MapField=WFxnSub2.InnerText;
										break;
										case "LINKFIELD":
										INFieldArray[n].LinkField=WFxnSub2.InnerText;
										break;
										case "DEFAULT":
										// An empty Default element still sets DefaultFlag, but
										// Default keeps whatever value a new TMapField starts
										// with.
										INFieldArray[n].DefaultFlag=true;
										if (WFxnSub2.InnerText.Length>0) INFieldArray[n].Default=WFxnSub2.InnerText;
										break;
										case "LINKISOUTFIELD":
										// Convert.ToBoolean accepts True or False in any case,
										// which matches the "True" that SaveMap writes. Other text
										// throws FormatException, and the load fails.
										INFieldArray[n].LinkIsOutField=Convert.ToBoolean(WFxnSub2.InnerXml);
										break;
									}
									
								}
								
								this.INFields.Add(this.INFieldArray[n]);
								n++;
							}
						}
					}
					if (xnSection.Name.ToUpper()=="OUTFIELDS")
					{
						n=0;
						foreach( XmlNode WFxnSub in xnSection.ChildNodes)
						{
							
							if (WFxnSub.Name.ToUpper()=="FIELD")
							{
								OUTFieldArray[n]=new TMapField();
								OUTFieldArray[n].Name=WFxnSub.Attributes[0].Value;
								
								foreach( XmlNode WFxnSub2 in WFxnSub.ChildNodes)
								{
									switch(WFxnSub2.Name.ToUpper())
									{
										case "MAPFIELD":
										OUTFieldArray[n].MapField=WFxnSub2.InnerText;
										break;
										case "LINKFIELD":
										OUTFieldArray[n].LinkField=WFxnSub2.InnerText;
										break;
										case "DEFAULT":
										OUTFieldArray[n].DefaultFlag=true;
										if (WFxnSub2.InnerText.Length>0) OUTFieldArray[n].Default=WFxnSub2.InnerText;
										break;
										case "LINKISOUTFIELD":
										OUTFieldArray[n].LinkIsOutField=Convert.ToBoolean(WFxnSub2.InnerXml);
										break;
									}
								}
								
								this.OUTFields.Add(this.OUTFieldArray[n]);
								n++;
							}
						}
					}
				}
				
			}
			catch (Exception eOut)
			{
				ApplicationException ee = new ApplicationException("Load Map:" + eOut.Message);
				ee.Source = "System";
				throw(ee);	
			}
		}
		
		public void SaveMap(string SourceName)
		{
			StreamWriter WFsw = null;
			try
			{
				// The target path is also stored here and written as the name attribute of the
				// Source root.
				this.strConnectionString=SourceName;
				// Opening the writer truncates the file at once, so a failure after this point
				// leaves the file partly written.
				WFsw = new StreamWriter(SourceName,false,System.Text.Encoding.UTF8);
				WFsw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
				WFsw.WriteLine("<Source name=\"" + System.Security.SecurityElement.Escape(this.strConnectionString.Trim()) + "\">");
				
				WFsw.WriteLine("  <Map>" + System.Security.SecurityElement.Escape(this.strMap.Trim()) + "</Map>");
				
				// An empty Type is replaced with APPLY on this object as well as in the file. Type
				// is written without escaping.
				if (this.strType.Trim()=="") this.strType="APPLY";
				WFsw.WriteLine("  <Type>" + this.strType.Trim() + "</Type>");
				
				if (this.strDLLName.Trim()!="") WFsw.WriteLine("  <DLL>" + System.Security.SecurityElement.Escape(this.strDLLName.Trim()) + "</DLL>");
				
				// INFieldArray and OUTFieldArray must be assigned before saving, since their
				// Length is read. An empty array leaves out its whole section.
				if (this.INFieldArray.Length>0)
				{	
					WFsw.WriteLine("    <INFields>");
					
					foreach (TMapField WFtrf in this.INFieldArray)
					{
						// A blank Name is replaced by MapField on the field itself, so saving
						// changes the map in memory.
						if (WFtrf.Name.Trim()=="") WFtrf.Name=WFtrf.MapField;
						WFsw.WriteLine("      <Field name =\"" + System.Security.SecurityElement.Escape(WFtrf.Name) + "\">");
						WFsw.WriteLine("        <MapField>" + System.Security.SecurityElement.Escape(WFtrf.MapField) + "</MapField>");
						WFsw.WriteLine("        <LinkField>" + System.Security.SecurityElement.Escape(WFtrf.LinkField) + "</LinkField>");
						// LinkIsOutField is written only when it is true. Default is written
						// whenever DefaultFlag is set, even when empty, which LoadMap turns back
						// into DefaultFlag true.
						if (WFtrf.LinkIsOutField) WFsw.WriteLine("        <LinkIsOutField>" + WFtrf.LinkIsOutField.ToString() + "</LinkIsOutField>");
						if (WFtrf.DefaultFlag) WFsw.WriteLine("        <Default>" + System.Security.SecurityElement.Escape(WFtrf.Default) + "</Default>");
						WFsw.WriteLine("      </Field>");
					}
					WFsw.WriteLine("    </INFields>");
				}
				
				if (this.OUTFieldArray.Length>0)
				{
					WFsw.WriteLine("    <OUTFields>");
					
					foreach (TMapField WFtrf in this.OUTFieldArray)
					{
						if (WFtrf.Name.Trim()=="") WFtrf.Name=WFtrf.MapField;
						WFsw.WriteLine("      <Field name =\"" + System.Security.SecurityElement.Escape(WFtrf.Name) + "\">");
						WFsw.WriteLine("        <MapField>" + System.Security.SecurityElement.Escape(WFtrf.MapField) + "</MapField>");
						WFsw.WriteLine("        <LinkField>" + System.Security.SecurityElement.Escape(WFtrf.LinkField) + "</LinkField>");
						if (WFtrf.LinkIsOutField) WFsw.WriteLine("        <LinkIsOutField>" + WFtrf.LinkIsOutField.ToString() + "</LinkIsOutField>");
						if (WFtrf.DefaultFlag) WFsw.WriteLine("        <Default>" + System.Security.SecurityElement.Escape(WFtrf.Default) + "</Default>");
						WFsw.WriteLine("      </Field>");
					}
					WFsw.WriteLine("    </OUTFields>");
				}
				
				WFsw.WriteLine("</Source>");
				
				WFsw.Close();
				WFsw.Dispose();
				
			}
			catch (Exception eOut)
			{
				// Closing here releases the file handle before the error is wrapped and rethrown.
				if (WFsw != null) WFsw.Close();
				ApplicationException ee = new ApplicationException("Save Map:" + eOut.Message);
				ee.Source = "System";
				throw(ee);	
			}
			
		}
		
		
		
		public void DeleteMap(string ProfileName)
		{
			
			try
			{
				
				// File.Delete raises no error for a file that does not exist. Other failures, such
				// as a missing directory or denied access, come back as an ApplicationException
				// with Source System.
				File.Delete(ProfileName);
				
			}
			
			catch (Exception eOut)
			{
				ApplicationException ee = new ApplicationException("Delete Map:" + eOut.Message);
				ee.Source = "System";
				throw(ee);					
				
			}				
			
		}
		
		
		
	}
}
