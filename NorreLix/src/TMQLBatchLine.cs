/*
 * Holds one command of a batch: its keyword, its full text, the source line range, its position in
 * a list, and two TMQLParser slots for the parsed form and its extended form. Both parsers are
 * created with every instance, so the parsed properties are not null unless a caller assigns null.
 * There is no logic beyond the properties, whose attributes drive how they appear in a property
 * grid.
 */
using System;
using System.ComponentModel;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Data.Common;

namespace NorreLix
{
    /// <summary>
    /// Summary description for TMQLBatchLine. 
    /// </summary>
    public class TMQLBatchLine
    {
        string strCommandLine = "";
        string strCommand = "";
        /// <summary>
        /// Start and End are stored as given, with no check that End is not below Start.
        /// </summary>
        int intStartLine = 0;
        int intEndLine = 0;
        int intIndex = 0;

        /// <summary>
        /// A fresh parser exists even for a line that is never parsed, so callers cannot rely on
        /// null to mean "not parsed".
        /// </summary>
        TMQLParser internalTMQLStatement = new TMQLParser();
        TMQLParser internalTMQLStatementExt = new TMQLParser();


        #region Public Properties
        [Browsable(true), ReadOnly(false), Category("Global Settings")
        , Description("Command keyword (SELECT, UPDATE,...")]
        public string Command
        {
            get { return this.strCommand; }
            set { this.strCommand = value; }
        }
        
        [Browsable(true), Category("Global Settings"),Description("Command string"),ReadOnly(false)]
        public string CommandLine
        {
            get { return this.strCommandLine;}
            set { this.strCommandLine=value;}
        }
        
        [Browsable(true), ReadOnly(false), Category("Global Settings"), Description("Command start line number")]
        public int Start
        {
            get { return this.intStartLine; }
            set { this.intStartLine = value; }
        }
        
        [Browsable(true), Category("Global Settings"), Description("Command end line number"),ReadOnly(false)]
        public int End
        {
            get { return this.intEndLine; }
            set { this.intEndLine = value; }
        }
        
        [Browsable(true), ReadOnly(false), Category("Global Settings"), Description("Command line index (none zero based index if it's part of the list, or zero if it's not)")]
        public int Index
        {
            get { return this.intIndex; }
            set { this.intIndex = value; }
        }
        
        [Browsable(true), Category("Global Settings"), Description("Command line parsed (TMQLParser object loaded if command is parsed)"),ReadOnly(false)]
        public TMQLParser ParsedStatament
        {
            get { return this.internalTMQLStatement; }
            set { this.internalTMQLStatement=value;}
        }

        [Browsable(true), Category("Global Settings"), Description("If command line parsed is extended conatins extended object"),ReadOnly(false)]
        public TMQLParser ParsedStatamentExtended
        {
            get { return this.internalTMQLStatementExt;}
            set { this.internalTMQLStatementExt=value;}
        }
        #endregion
    }
}
