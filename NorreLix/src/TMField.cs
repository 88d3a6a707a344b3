/*
 * Describes one field of a fixed-length record. Start (1-based) and Length pick a slice of an
 * input line, and that slice can be replaced by a space-padded default or filtered down to the
 * characters held in chrKeepBaseType. RetriveFixText throws when the line is too short to hold the
 * whole field. RetriveFixTextVariableLength pads the missing part with spaces instead. Default and
 * DefaultFlag share the strDefault buffer, and padding at assignment uses the Length in force at
 * that moment. Both readers pad the default to Length again before using it.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace NorreLix
{
	/// <summary summary="Summary description for TMField.">
	/// </summary>
    [DefaultProperty("Name")]
    public class TMField
    {
        #region Properties

        string strName="";
	[Browsable(true), DefaultValue(""), Category("Global Settings"),Description("Field Name"),ReadOnly(false)]
        public string Name
        {
            get { return this.strName;}
            set {strName=value;}
        }
        
        /// <summary>
        /// Start is 1-based, because the readers take Substring(Start-1, Length). A Start of 0 is
        /// rejected by RetriveFixText.
        /// </summary>
        int intStart=0;
	[ReadOnly(false), Browsable(true), DefaultValue("0"), Category("Relative Position"), Description("For Fix connection only - Start position within file")]
        public int Start
        {
            get { return this.intStart;}
            set { this.intStart=value;}
        }
        
        int intEnd=0;
        [Browsable(true),DefaultValue("0"),Category("Relative Position"),Description("For Fix connection only - End position within file"),ReadOnly(false)]
        public int End
        {
            get { return this.intEnd;}
            set { this.intEnd=value;}
        }
        
        int intLength=0;
        [ReadOnly(false), Browsable(true), DefaultValue("0"), Category("Global Settings"),Description("For Fix fields only - Field length")]
        public int Length
        {
            get { return this.intLength;}
            set { this.intLength=value;}   
        }

        string strText="";
        [Browsable(true), DefaultValue("0"), ReadOnly(false), Category("Global Settings"), Description("Field content")]
        public string Text
        {
            get { return this.strText;}
            set { this.strText=value;}
        }
                            
        bool boolDefaultFlag=false;
        [Browsable(true), DefaultValue("false"), ReadOnly(false), Category("Insert"), Description("Default value exists and should be used for insert")]
        public bool DefaultFlag
        {
            get{ return this.boolDefaultFlag;}
            set
            {
                this.boolDefaultFlag=value;
                // Turning the flag off empties the stored default. Turning it on with no default
                // fills Length spaces, so Length 3 gives "   ".
                if(!boolDefaultFlag)
                    strDefault.Length=0;
                else //if default === X'<x2>' => no chance to get lenght now, so default value will be copied wherever the length should be
                {
                    if(this.strDefault.ToString()=="")
                    {
                        for(int i=0;i<this.intLength;i++)
                            this.strDefault.Append(" ");
                    }
                }
            }
        }
        
        System.Text.StringBuilder strDefault=new System.Text.StringBuilder();
        [ReadOnly(false), Browsable(true), DefaultValue("")
        ,Category("Insert"), Description("Default value")]
        public string Default
        {
            get {return this.strDefault.ToString();}
            set 
            {
                // Any assignment, even "", switches DefaultFlag on. With Length 5, "AB" is stored
                // as "AB   ". A value longer than Length is kept whole and is not cut.
                this.boolDefaultFlag=true; //set to ture if it has default value 
                strDefault.Length = 0;
                strDefault.Append(value);
                if (intLength>0)
                    if (strDefault.Length<intLength) 
                    {
                        for (int j=strDefault.Length;j<intLength;j++)
                            this.strDefault.Append(" ");
                    }
            }
        }
  
        bool boolNull=true;
        [Browsable(true),DefaultValue("true"),Category("Insert"),Description("Allow null value"),ReadOnly(false)]
        public bool AllowNull
        {
            get{ return this.boolNull;}
            set{ this.boolNull=value;}
        }
        
        string strKeep="";
        [DefaultValue(""),ReadOnly(false), Category("Process"), Description("Keep base type"),Browsable(false)]
        public string Keep
        {
            get{ return this.strKeep;}
            set{ this.strKeep=value;}
        }
        
        /// <summary>
        /// ProcessKeep keeps an input character only if it appears somewhere in this 255-slot
        /// array. Slots that were never filled hold '\0'.
        /// </summary>
        public char[] chrKeepBaseType=new char[255];
        
        /// <summary>
        /// Any value other than -1 makes both readers pass the extracted text through ProcessKeep.
        /// </summary>
        int intKeep=-1;
        [Browsable(false), ReadOnly(false), Category("Process"), Description("Keep base type"),DefaultValue("")]
        public int KeepIndex
        {
            get{ return this.intKeep;}
            set{ this.intKeep=value;}
        }

        string strReport="";
        [Browsable(false), ReadOnly(false), Category("Process"), Description("Report base type"),DefaultValue("")]
        public string Report
        {
            get{ return this.strReport;}
            set{ this.strReport=value;}
        }
        
        int intReport=-1;
        [Browsable(false),ReadOnly(false), Category("Process"), Description("Keep based type"),DefaultValue("")]
        public int ReportIndex
        {
            get{ return this.intReport;}
            set{ this.intReport=value;}
        }
        #endregion

        public TMField()
        {
        }

        //Retrieve smaller substring base on parameters (using for FIXED LENGTH formats only)
        public void RetriveFixText(string INString)
        {
            // An empty line gives empty Text even when a default is set, and the filter is not
            // applied.
            if(INString.Length<=0)
                this.strText="";
            else
            {
                // When a default is set, the input line is not read at all. Text becomes the
                // default, padded to Length.
                if(this.boolDefaultFlag) //if there is default value
                {
                    if(this.strDefault.Length<this.intLength) //if dafault lenght is less then defined lenght of the field
                    {
                        for(int i=strDefault.Length;i<this.intLength;i++) 
                            this.strDefault.Append(" ");
                    }
                    this.strText = this.strDefault.ToString();
                }
                else
                {
                    // The line must reach the last character of the field. For Start 3 and Length
                    // 4 it needs at least 6 characters, and Substring(2, 4) then takes characters
                    // 3 to 6.
                    if(this.intStart>0&&this.intLength>0&&INString.Length>=this.intStart+this.intLength-1) //standard fixed length fields can not be shorter then defined (besed on query production code)
                    {
                        this.strText = INString.Substring(this.intStart-1, this.intLength);
                    }
                    else//throw exception
                    {
                        // Source "FPException" is the same marker that TMOutputs and TMAggregate
                        // set on their errors.
                        ApplicationException tmEx = new ApplicationException("Field error:Invalid parameters (Start, Length or Overflow)");
                        tmEx.Source="FPException";
                        throw tmEx;
                    }
                }
                // The filter runs on the default text as well as on text read from the line.
                if(this.intKeep != -1)
                    this.Text = this.ProcessKeep(this.intKeep, this.strText.ToCharArray());
            }
        }
        
        //Retrieve smaller substring base on parameters (using for FIXED LENGTH formats only)
        public void RetriveFixTextVariableLength(string INString)
        {
            if(INString.Length<=0)
                this.strText="";
            else
            {
                if(this.boolDefaultFlag) //if there is default value
                {
                    if(this.strDefault.Length<this.intLength) //if dafault lenght is less then defined lenght of the field
                    {
                        for(int i=strDefault.Length;i<this.intLength;i++) 
                            this.strDefault.Append(" ");
                    }
                    strText = strDefault.ToString();
                }
                else
                {
                    if(this.intStart>0&&this.intLength>0&&INString.Length>=this.intStart+this.intLength-1) //standard fixed length fields can not be shorter then defined (besed on query production code)
                    {
                        this.strText = INString.Substring(this.intStart-1, this.intLength);
                    }
                    else//Pad missing characters in fix length reading
                    {
                        // strDefault serves as a scratch buffer here. After this branch the
                        // Default getter returns the padded text, while DefaultFlag stays false.
                        strDefault.Length = 0;
                        // The line reaches Start but ends inside the field. For Start 3, Length 4
                        // and "ABCDE", Substring(2) gives "CDE", which is padded to "CDE ".
                        if(INString.Length>=this.intStart&&INString.Length<=this.intStart+this.intLength-1)
                        {
                            strDefault.Append(INString.Substring(this.intStart-1));
                            this.strText=this.strDefault.ToString();
                            this.strText=this.Text.PadRight(intLength, ' ');
                        }
                        else
                        {
                            // The line ends before Start, so the field becomes Length spaces, e.g.
                            // four spaces for Length 4.
                            for(int i=0;i<this.intLength;i++)
                                strDefault.Append(" ");
                            this.strText=this.strDefault.ToString();
                        }
                    }
                }
                if(this.intKeep != -1)
                    this.Text = this.ProcessKeep(this.intKeep, this.strText.ToCharArray());
            }
        }
        
        /// <summary>
        /// Keeps, in their original order, only the characters found in chrKeepBaseType, checking
        /// each one by a linear scan of the array. If the array holds the digits 0 to 9, "12-34"
        /// becomes "1234".
        /// </summary>
        private string ProcessKeep(int Index, char[] INString)
        {
            StringBuilder strBuilder = new StringBuilder();
            int i = 0;
            int j = 0;
            bool flag = false;
            
            while(i<INString.Length)
            {
                flag = false;
                j = 0;
                while(flag==false && j<this.chrKeepBaseType.Length)
                {
                    if(chrKeepBaseType[j]==INString[i])
                        flag=true;
                    j++;
                }
                if(flag)
                    strBuilder.Append(INString[i]);
                i++;
            }
            return strBuilder.ToString();
        }
    }
}
