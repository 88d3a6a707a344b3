/*
 * Keeps a list of typed batch variables. Add rejects duplicate names and unknown types, checks
 * that the value parses as its type, and stores the type's position in AllowedTypes as its
 * TypeIndex. Update checks a new value against that stored index before replacing the old one.
 * VariableDefinitions turns the list into declaration source text, and VarTable gives a DataTable
 * view that is rebuilt on every read. Name lookups are case-sensitive linear scans, while type
 * names match case-insensitively.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

namespace NorreLix
{
	/// <summary>
	/// Summary description for TMQLBatchVariables.
	/// </summary>
	public class TMQLBatchVariables
	{
        List<TMQLBatchVariable> AllVariables = new List<TMQLBatchVariable>();
        /// <summary>
        /// The order of this array defines TypeIndex 0 to 6, which the switches in Add, Update and
        /// VariableDefinitions depend on. Reordering it would mislabel every stored variable.
        /// </summary>
        string[] AllowedTypes = new string[] {"string", "int", "long", "decimal", "DateTime", "char", "bool"};
        
        /// <summary>
        /// Created on the first read of VarTable and then reused.
        /// </summary>
        DataTable dtAllVariables=null;
        
        #region Properties        
        
        [Browsable(true), DefaultValue(""), ReadOnly(false),Category("Global Settings")
        ,Description("Number of variables")]
        public int Count
        {
            get{return this.AllVariables.Count;}
        }
        
        [Browsable(true), DefaultValue(""), ReadOnly(false),Category("Global Settings")
        ,Description("list of variables")]
        public List<TMQLBatchVariable> Variables
        {
            get{return this.AllVariables;}
        }
	
        [Browsable(true), DefaultValue(""), Description("Table with all variables"),Category("Global Settings"),ReadOnly(false)]
        public DataTable VarTable
        {
            get
            {
                // Each read clears and refills the same table instance, so a table returned
                // earlier changes too.
                if(dtAllVariables==null)
                    CreateTable();
                else
                    dtAllVariables.Rows.Clear();
                DataRow dr = null;
                foreach(TMQLBatchVariable X in this.AllVariables)
                {
                    dr=dtAllVariables.NewRow();
                    dr[0]=X.Name;
                    dr[1]=X.Type;
                    dr[2]=X.Value;
                    
                    dtAllVariables.Rows.Add(dr);
                }
                return dtAllVariables;
            }
        }
        
        #endregion
        
        public TMQLBatchVariables()
        {
		}
        
        
        #region Public Methods
        /// <summary>
        /// Names are compared exactly, so "A" and "a" are different variables.
        /// </summary>
        public bool Exists(string Name)
        {
            bool flag = false;
            int i=0;
            while(i<this.AllVariables.Count&&!flag)
            {
                if(AllVariables[i].Name==Name)
                    flag=true;
                i++;
            }
            return flag;
        }
        
        /// <summary>
        /// Returns the position of the first variable with this name, or -1 if there is none.
        /// </summary>
        public int VariableIndex(string Name)
        {
            bool flag=false;
            int i=0;
            while(i<AllVariables.Count && !flag)
            {
                if(AllVariables[i].Name==Name)
                    flag=true;
                else
                    i++;
            }
            if(flag)
                return i;
            else
                return -1;
        }
        
        //Return the variable type value for the given variable NAME
        public string VarType(string Name)
        {
            // Returns the stored, normalised type name, such as "int" or "DateTime", or "" for an
            // unknown name.
            int i=0;
            while(i<AllVariables.Count)
            {
                if(AllVariables[i].Name==Name)
                    return AllVariables[i].Type;
                i++;
            }
            return "";
        }
        
        /// <summary>
        /// Checks run in a fixed order: duplicate name, then known type, then value. A failure at
        /// any step throws before anything is added.
        /// </summary>
        public void Add(string Name, string Type, string Value)
        {
            ApplicationException tmEx=null;
            if(this.Exists(Name))
            {
                tmEx=new ApplicationException("Variable "+Name+" is already defined.");
                tmEx.Source="System";
                throw tmEx;
            }                
            int i=0;
            bool flag=false;
            while(i<this.AllowedTypes.Length && !flag)
            {
                // The comparison ignores case, so "DATETIME" finds index 4. On success i holds
                // that index and is reused as the TypeIndex.
                if(AllowedTypes[i].ToUpper()==Type.ToUpper())
                    flag=true;
                else
                    i++;
            }
            if(!flag)//type not found
            {
                tmEx= new ApplicationException("Unknown data type "+Type);
                tmEx.Source="System";
                throw tmEx;
            }
            try
            {
                // Each parse only validates. Its result is discarded and the original text is
                // stored.
                switch(i)
                {
                    case(0):
                        break;
                    case(1):
                        int.Parse(Value,NumberStyles.Number,CultureInfo.CurrentCulture);
                        break;
                    case(2):
                        long.Parse(Value,NumberStyles.Number,CultureInfo.CurrentCulture);
                        break;
                    case(3):
                        decimal.Parse(Value,NumberStyles.Number,CultureInfo.CurrentCulture);
                        break;
                    case(4):
                        DateTime.Parse(Value,CultureInfo.CurrentCulture);
                        break;
                    case(5):
                        // char.Parse needs exactly one character, and bool.Parse accepts "true" or
                        // "false" in any case.
                        char.Parse(Value);
                        break;
                    case(6):
                        bool.Parse(Value);
                        break;
                    default:
                        break;
                }
            }
            catch(Exception ex)
            {
                tmEx=new ApplicationException("Invalid value "+Value+" for data type "+Type+"."+ex.Message);
                tmEx.Source="System";
                throw tmEx;
            }

            // The raw Type is passed on, and the constructor normalises its spelling.
            TMQLBatchVariable Variable = new TMQLBatchVariable(Name, Type, i, Value);
            this.AllVariables.Add(Variable);
        }

        
        public void Update(string Name, string Value)
        {
            ApplicationException tmEx=null;
            int u=0;
            if(!this.Exists(Name))
            {
                tmEx=new ApplicationException("Variable "+Name+" does not exist.");
                tmEx.Source="System";
                throw tmEx;
            }
            
            u=this.VariableIndex(Name);
            if(u==-1)
            {
                tmEx=new ApplicationException("Variable "+Name+" does not exist");
                tmEx.Source="System";
                throw tmEx;
            }
            // The new value is checked against the type fixed when the variable was added. The
            // type cannot be changed here.
            int TypeIndex = AllVariables[u].TypeIndex;

            try
            {
                switch(TypeIndex)
                {
                    case(0): //string
                        break;
                    case(1): //integer
                        int.Parse(Value,NumberStyles.Number,CultureInfo.CurrentCulture);
                        break;
                    case(2): //long integer
                        long.Parse(Value,NumberStyles.Number,CultureInfo.CurrentCulture);
                        break;
                    case(3): //decimal
                        decimal.Parse(Value,NumberStyles.Number,CultureInfo.CurrentCulture);
                        break;
                    case(4): //date
                        DateTime.Parse(Value,CultureInfo.CurrentCulture);
                        break;
                    case(5): //char
                        char.Parse(Value);
                        break;
                    case(6): //boolean
                        bool.Parse(Value);
                        break;
                    default:
                        break;
                }
            }
            catch(Exception ex) //value parsing error
            {
                tmEx=new ApplicationException("Invalid value "+Value+" for data type "+AllowedTypes[TypeIndex]+"."+ex.Message);
                tmEx.Source="System";
                throw tmEx;
            }
            // The value is replaced only after the check passes, so a failed update keeps the old
            // value.
            AllVariables[u].Value=Value;
        } //end of Update Method
        
        
	/// <summary>
	/// Builds one declaration per variable as source text, e.g. "decimal d = Decimal.Parse(\"1.5\",
	/// NumberStyles.Number, CultureInfo.CurrentCulture);". Strings and chars are escaped, bools
	/// lower-cased, and ints and longs written in their invariant form, so each value is a valid literal.
	/// </summary>
	public string VariableDefinitions()
        {
            // An empty list returns "".
            string str="";
            if(AllVariables!=null)
            {
                foreach(TMQLBatchVariable X in AllVariables)
                {
                    // The stored type name becomes the declared type, e.g. "int count = " or
                    // "DateTime d = ".
                    str = str + X.Type +" "+ X.Name +" = ";
                    switch (X.TypeIndex)
                    {
                        case 0: //string
                            // A verbatim literal only needs quotes doubled: He said "hi" becomes
                            // @"He said ""hi""".
                            str = str + "@\"" + X.Value.Replace("\"", "\"\"") + "\";\r\n";
                            break;
                        case 3:
                            // The decimal text is parsed again when the generated code runs, so
                            // that code needs NumberStyles and CultureInfo from
                            // System.Globalization in scope.
                            str = str + "Decimal.Parse(\"" + X.Value + "\", NumberStyles.Number, CultureInfo.CurrentCulture);\r\n";
                            break;
                        case 4: //datetime
                            str = str + "Convert.ToDateTime(\"" + X.Value + "\");\r\n";
                            break;
                        case 5: //char
                            // A single quote is written as '\'' and a backslash as '\\'.
                            str = str + "'" + X.Value.Replace("\\", "\\\\").Replace("'", "\\'") + "';\r\n";
                            break;
                        case 6: //boolean
                            // bool.Parse accepted "True", but a C# literal must be lower case, so
                            // it is written as true.
                            str = str + X.Value.ToLower() + ";\r\n";
                            break;
                        // The value passed the parse check, so it is parsed again the same way and
                        // written without group separators or decimals.
                        default: //(1) =>int, (2) => long
                            // For example, in a culture that groups with commas, "1,234" is
                            // written as 1234.
                            str = str + long.Parse(X.Value, NumberStyles.Number, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture) + ";\r\n";
                            break;
                    }
                }
            }
            return str;
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Builds three read-only string columns named Name, Type and Text. VarTable fills them by
        /// position 0 to 2, so their order matters.
        /// </summary>
        private void CreateTable()
        {
            this.dtAllVariables = new DataTable();
            DataColumn col;
            int i=0;
            for(i=0;i<3;i++)
            {
                col = new DataColumn();
                col.DataType=System.Type.GetType("System.String");
                col.ReadOnly = true;
                switch(i)
                {
                    case(0):
                        col.ColumnName = "Name";
                        break;
                    case(1):
                        col.ColumnName = "Type";
                        break;
                    case(2):
                        col.ColumnName = "Text";
                        break;
                }
                this.dtAllVariables.Columns.Add(col);
            }
        }
        #endregion
    }
}
