/*
 * One named batch variable whose value is always kept as text, together with a type name and a
 * matching numeric type index. TMQLBatchVariables.Add validates the type and value before
 * constructing these. The property setters do no checks, so setting Type or TypeIndex directly can
 * leave the two out of step.
 */
using System;
using System.ComponentModel;

namespace NorreLix
{
	/// <summary>
	/// Summary description for TMQLBatchVariable.
	/// </summary>
	public class TMQLBatchVariable
	{
        string strName="";
        [Browsable(true), DefaultValue(""), ReadOnly(false),Category("Global Settings")
        ,Description("Variable Name")]
        public string Name
        {
            get{ return this.strName;}
            set{ this.strName=value;}
        }
        
        /// <summary>
        /// The constructor always replaces this initial "String".
        /// </summary>
        string strType ="String";
        [Browsable(true), DefaultValue(""), ReadOnly(false),Category("Global Settings")
        ,Description("Variable Type - String,Int,Long,Decimal,Bool,DateTime,Char,Bool")]
        public string Type
        {
            get{ return this.strType;}
            set{ this.strType=value;}
        }
        
        string strValue="";
        [Browsable(true), DefaultValue(""), ReadOnly(false),Category("Global Settings")
        ,Description("String representation of the value")]
        public string Value
        {
            get{ return this.strValue;}
            set{this.strValue=value;}
        }
        
        int intType=0;
        [Browsable(true), DefaultValue(""), ReadOnly(false),Category("Global Settings")
        ,Description(" Variable Type Index - 0 - string,1 - int,2 - long,3 - decimal, 4 - DateTime, 5 - char,6 - bool")]
        public int TypeIndex
        {
            get{ return this.intType;}
            set{this.intType=value;}
        }	
        
        public TMQLBatchVariable(string Name, string Type, int TypeIndex, string Value)
        {
            this.strName=Name;
            // The type name is lower-cased and "datetime" is spelled back as "DateTime". So "INT"
            // becomes "int" and "DATETIME" becomes "DateTime", matching the spellings in
            // AllowedTypes that VariableDefinitions writes as declaration types.
            this.strType = Type.ToLower();
            if (this.strType == "datetime")
                this.strType = "DateTime";
            this.strValue=Value;
            this.intType=TypeIndex;
        }

        }
}
