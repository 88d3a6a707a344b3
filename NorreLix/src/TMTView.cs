/*
 * Describes a text source layout for display in a property grid: FIX or DELIMITED type, delimiter,
 * quote style, header and invalid-line flags, field counts, encoding and the field list. Most
 * properties just store and return a backing field. Delimiter, Quote and FileEncoding translate
 * their stored character or encoding into display text. Nothing here keeps Count or LineLength in
 * step with FieldArray; each is set on its own.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

namespace NorreLix
{
	[DefaultProperty("Name")]
	public class TMTView
	{
		// - SCALAR VARIABLES -
		private String strType="";
		private int intFieldCount=0;
		/// <summary>
		/// Holds NUL until Delimiter is set; in that state the Delimiter getter returns a
		/// one-character string holding that NUL.
		/// </summary>
		private char charDelimiter =((char)0);
		/// <summary>
		/// A space means no quote style and 'D' means Disregard. Any other character reads back as
		/// None through Quote.
		/// </summary>
		public char charQuote=' ';
		private char[][] BaseTypes=new char[255][];
		private char[] BaseType=new char[255];
		private int intParsedLineLength=0;
		private Boolean boolSkipFirstLine=false;
		private bool boolSkipInvalidLine=false;
		private System.Collections.Hashtable BaseTypesCollection = new System.Collections.Hashtable();
		private String txtDescription="";
		private string strConnectionName="";
		private List<string> DelimitedFieldsParsed = new List<string>();
		public long TotalSizeInBytes=0;
		public int ExpectedLineLength=0;

		// - OBJECT VARIABLES -
		public System.Text.Encoding TMCFileEncoding=System.Text.Encoding.Default;
		public string TempPath="";
		public TMFields Fields=new TMFields();
		/// <summary>
		/// Null until it is assigned, so FieldNames needs it set first. ConnectionFields hands out
		/// and replaces this same array.
		/// </summary>
		public TMField[] FieldArray; 

		[ReadOnly(true), Category("Global Settings"), Browsable(false), Description("All fields")]
		public TMField[] ConnectionFields
		{
			get
			{
				return this.FieldArray;
			}
			set
			{
				this.FieldArray = value;
			}
		}
		
		[Category("Global Settings"), ReadOnly(true), Description("All fields"),Browsable(true)]
		public string FieldNames
		{
			get
			{
				// Joins the names with commas and no spaces. For example, fields Id, Name and City
				// give "Id,Name,City"; a single field gives just its name.
				if (FieldArray.Length==0) return "";
				string tempNames=FieldArray[0].Name;
				if (FieldArray.Length==1) return tempNames;
				for(int n=1;n<FieldArray.Length;n++)
				{
					tempNames=tempNames+","+FieldArray[n].Name;
				}
				return tempNames;
			}
		}		

		[Category("Global Settings")]
		[ReadOnly(true), DefaultValue("FIX"), Description("Type - FIX or DELIMITED. FIX, all lines have the same line length or DELIMITED, one character determines end of the field")]
		public string Type
		{
			get
			{
				return(this.strType);
			}
			set
			{
				this.strType=value;
			}
		}
		
		[ReadOnly(true), DefaultValue("false"),Category("Global Settings"),Browsable(false), Description("Template name")]
		public string Name
		{
			get
			{
				return(this.strConnectionName);
			}
			set
			{
				this.strConnectionName= value;
			}
		}
		
		[ReadOnly(true), DefaultValue("None"), 
		Category("Only for DELIMITED"),Description("Fields separator")]
		public string Delimiter
		{
			get
			{
				// Five separators get a readable label; any other character comes back as itself.
				switch (this.charDelimiter)
				{
					case ','  :  
							return("Comma (,)");
					case '\t' :
							return("TAB");
					case ';' :
							return("Semicolumn (;)");
					case ' ' :
							return("SPACE");
					case '|' :
							return("Pipe (|)");			
				}
				
				return(Convert.ToString(this.charDelimiter));
			}
			set
			{
				// Convert.ToChar needs a string of exactly one character. The labels the getter
				// returns, such as "Comma (,)", therefore cannot be set back and throw
				// FormatException.
				charDelimiter=Convert.ToChar(value);
			}
		}

		[ReadOnly(true),Category("Only for DELIMITED"), DefaultValue("false"),Description("Column names are in the first line")]
		public bool ColumnNamesInFirstLine
		{
			get
			{
				return(this.boolSkipFirstLine);
			}
			set
			{
				this.boolSkipFirstLine=value;
			}
		}
		
		[ReadOnly(true), DefaultValue("false"), Category("Global Settings"),Description("Skip lines with number of fields not equeal to defined number of fields for DELIMITED files or line length for FIX file type")]
		public Boolean SkipInvalidLine
		{
			get
			{
				return(this.boolSkipInvalidLine);
			}
			set
			{
				this.boolSkipInvalidLine=value;
			}
		}
		
		[ReadOnly(true), DefaultValue("None"), Category("Only for DELIMITED"),Description("None (quotes are used only for fields with delimiter within field),Single (every field starts and ends with Single Quote “'”),Double (every field starts and ends with Double Quote \"\"\") or Disregard (treat quotes as any other character regardless of the position)")]
		public string Quote
		{
			get
			{
				string tempQuote="";
				switch (Convert.ToString(this.charQuote))
				{
					case  " ":
					tempQuote="None";
					break;
					
					case "\"" :
					tempQuote="Double";
					break;
					
					case "'" :
					tempQuote="Single";
					break;
					
					case "D" :
					tempQuote="Disregard";
					break;
					default:
					tempQuote="None";
					break;
					
				}											
				return(tempQuote);				
			}
			set
			{
				// Matching ignores case. Unknown text is stored as a space, so it reads back as
				// None.
				switch (value.ToUpper())
				{
					case  "NONE":
					this.charQuote=Convert.ToChar(" ");
					break;
					
					case "DOUBLE" :
					this.charQuote=Convert.ToChar("\"");
					break;
					
					case "SINGLE" :
					this.charQuote=Convert.ToChar("'");
					break;
					
					case "DISREGARD" :
					this.charQuote=Convert.ToChar("D");
					break;
					
					default:
					this.charQuote=Convert.ToChar(" ");
					break;
					
				}											
			}
		}	

		[DefaultValue("0"),Browsable(true), Description("Total number of fields"),ReadOnly(true), Category("Global Settings")]
		public int Count
		{
			get 
			{	
				return(this.intFieldCount);
			}
			set
			{
				this.intFieldCount=value;
			}
		}
		
		[Category("Global Settings"),Browsable(false), Description("Line length for FIX or number of fields for DELIMITED file type."),ReadOnly(true), DefaultValue("0")]
		public int LineLength
		{
			get 
			{	
				// Per its description, this holds the line length for FIX or the number of fields
				// for DELIMITED; here it is only stored.
				return(this.intParsedLineLength);
			}
			set
			{
				this.intParsedLineLength=value;
			}
		}
		
		
		
		[ReadOnly(true), DefaultValue("0"), Browsable(true),
		Description("Default if file encoding is current ANSI page or Code Page"), 
		Category("Global Settings")]
		public string FileEncoding
		{
			get 
			{

				// Any encoding other than the default is shown by its code page; for example,
				// UTF-8 gives "Code Page 65001".
				if (this.TMCFileEncoding==System.Text.Encoding.Default)
				{
					return("Default");
				}
				else
				{
					return("Code Page " + this.TMCFileEncoding.CodePage.ToString());	
				}
				
			}
			
		}

		[ReadOnly(true),Description("Description"),DefaultValue(""), Category("Global Settings")]
		public string Description
		{
			get
			{
				return(this.txtDescription);
			}
			set
			{
				this.txtDescription=value;
			}
		}

	}
}
