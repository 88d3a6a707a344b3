/*
 * Parses one TMQL statement into a TMCommand. ParseQuery first scans the text for quoted literals
 * and // comments, then for dot-led functions, then for bracket groups. FillTMCommandStructure
 * then finds the leading keyword and the single position of each clause, and cuts out Parameters,
 * From, Where, Into, Set and Value. If that succeeds, CheckFileSection loads the source connection
 * into TMConn, CheckParameterSection checks the parameters and fills TMOut, and CheckWhereSection
 * compiles the WHERE clause. The steps share Command, TMC, TMConn and TMOut, so they must run in
 * ParseQuery's order, one statement per parser at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.ComponentModel;
using System.Reflection;

namespace NorreLix
{
    public partial class TMQLParser
    {
        //Output working variables
        TMOutput[] OutputFields;
        /// <summary>
        /// Scratch record that AreFunctionsOK reuses for each generated case. It stores the output
        /// index (FIndex) and the generated source line (From), so a compile error on that line can
        /// be traced back to its output field.
        /// </summary>
        TMStructuredError TempFE;
        
        //Result variables
        [Category("Appearance"), Description("TMQL Parsed Command")]
        public TMCommand CommandParsed { set { Command = value; } get { return Command; } }
        [Category("Appearance"), Description("TMQL Parsed Command is Correct or not")]
        public bool IsOK { get { return Command.IsOK; }set { Command.IsOK = value; } }
        [Category("Appearance"), Description("Connection is loaded")]
        public bool ConnectionIsLoaded { get { return boolConnectionIsLoaded; } set { boolConnectionIsLoaded = value; } }
        /// <summary>
        /// Text errors from all stages collect here, each message usually ending with a line break.
        /// The structured form of the same errors is kept in Command.ErrorsStructures.
        /// </summary>
        public string Errors { get { return Command.Errors; }set { Command.Errors = value; } }
        /// <summary>
        /// The current parse result. ParseQuery first fills a fresh TMCommand with the scan
        /// results, then swaps in the TMC object built by FillTMCommandStructure. After that,
        /// Command and TMC refer to the same object.
        /// </summary>
        TMCommand Command;
        /// <summary>
        /// Wraps TMConn. CreateConnectionOnTheFly assigns a new TMConnection to TMConn, so a
        /// reference taken from this property before parsing can differ from the one in use
        /// afterwards.
        /// </summary>
        public TMConnection Connection { get { return TMConn; } set { TMConn = value; } }
        /// <summary>
        /// Wraps TMOut. FillTMCommandStructure recreates TMOut on each parse, and the
        /// CheckParameters methods fill it with one TMOutput per parameter item, in list order.
        /// </summary>
        public TMOutputs Output { get { return TMOut; } set { TMOut = value; } }

        //Private members
        TMCommand TMC = new TMCommand();
        TMConnection TMConn = new TMConnection();
        /// <summary>
        /// The outputs of the current statement. AreFunctionsOK walks this list and emits one
        /// switch case for each output that carries a function expression.
        /// </summary>
        TMOutputs TMOut = new TMOutputs();
        /// <summary>
        /// Receives, through Initialize, the text between a leading [ and ] of the statement before
        /// the rest is parsed.
        /// </summary>
        public TMInMemoryProcessing InMemoryProcess = new TMInMemoryProcessing();
        /// <summary>
        /// Backing field of ConnectionIsLoaded. The parser itself never changes it.
        /// </summary>
        bool boolConnectionIsLoaded = false;
        /// <summary>
        /// Set for TMFILE and TMDIRECTORY so that CheckFileSection does not try to resolve their
        /// FROM text as a data connection. FillTMCommandStructure resets it on every call.
        /// </summary>
        public bool IsFileSysCommand = false;
        //TMV Parameters
        private string TMVJoinTemplate="<?xml version=\"1.0\" encoding=\"utf-16\" ?><Source name=\"\"><Connection></Connection><Type>FIX</Type><Fields><Field name =\"Line\"><Start>1</Start><End>20</End><Length>20</Length><Null>Yes</Null></Field></Fields></Source>";
        //TMT templates
        string _Template_1_FIX = "<?xml version=\"1.0\" encoding=\"utf-16\" ?><Source name=\"\"><Connection></Connection><Type>FIX</Type><Fields><Field name =\"Line\"><Start>1</Start><End>20</End><Length>20</Length><Null>Yes</Null></Field></Fields></Source>";
        /// <summary>
        /// _Template_1_FIX above and the four DELIMITED profiles here each define a source with one
        /// field named Line, with Null set to Yes. They differ only in type and delimiter.
        /// ResolveFileName loads one when the FROM text ends with its name in brackets, such as
        /// data.txt(_Template_1_TAB).
        /// </summary>
        string _Template_1_TAB = "<?xml version=\"1.0\" encoding=\"utf-16\" ?><Source name=\"\"><Connection></Connection><Type>DELIMITED</Type><Delimiter>TAB</Delimiter><Fields><Field name =\"Line\"><Start>0</Start><End>0</End><Length>0</Length><Null>Yes</Null></Field></Fields></Source>";
        string _Template_1_Comma = "<?xml version=\"1.0\" encoding=\"utf-16\" ?><Source name=\"\"><Connection></Connection><Type>DELIMITED</Type><Delimiter>,</Delimiter><Fields><Field name =\"Line\"><Start>0</Start><End>0</End><Length>0</Length><Null>Yes</Null></Field></Fields></Source>";
        string _Template_1_SemiColumn = "<?xml version=\"1.0\" encoding=\"utf-16\" ?><Source name=\"\"><Connection></Connection><Type>DELIMITED</Type><Delimiter>;</Delimiter><Fields><Field name =\"Line\"><Start>0</Start><End>0</End><Length>0</Length><Null>Yes</Null></Field></Fields></Source>";
        string _Template_1_Pipe = "<?xml version=\"1.0\" encoding=\"utf-16\" ?><Source name=\"\"><Connection></Connection><Type>DELIMITED</Type><Delimiter>|</Delimiter><Fields><Field name =\"Line\"><Start>0</Start><End>0</End><Length>0</Length><Null>Yes</Null></Field></Fields></Source>";
        //Parser parameters
        TMWhereClauseComponent TempComponent = new TMWhereClauseComponent();
        /// <summary>
        /// Result of NumberOfOccurrences for the last keyword searched: Count, FirstPosition and
        /// SecondPosition. Each call overwrites it, so callers read it immediately after the call.
        /// </summary>
        KeyWordStats StatementStats = new KeyWordStats();
        char[] SpecialCharacters = new char[] { ' ', '(', ')', '+', '-', '/', '*', ',', '[', ']', '{', '}', '\\', '=', '&', ';', '|', '!', '>', '<', '.', '"', '\'', '@', '#', '$', '%', '^', '_', '~', ':' };
        public bool KeepDLLs = false;
        /// <summary>
        /// When not empty, ParseQuery names the compiled assemblies after it. A prefix of Job1
        /// gives Job1FnCore.dll and Job1WhereCore.dll.
        /// </summary>
        public string DLLNameStartsWith = "";
        /// <summary>
        /// Template store, searched with kind TMT. After a hit, LastFound[2] holds the profile XML
        /// that is loaded into TMConn. The association lookups also resolve their template names
        /// here, so this store must be set whenever either association store is used.
        /// </summary>
        public TMPEntitiesFlex TemplateRepository = null;
        /// <summary>
        /// Maps a file extension (kind GLA) to a template name, found in LastFound[3]. It is
        /// consulted last, after the sibling .tmc file and DirectoryAssociations.
        /// </summary>
        public TMPEntitiesFlex GlobalAssociations = null;
        /// <summary>
        /// Maps a folder plus a file extension to a template name, found in LastFound[4].
        /// ResolveFileName walks up from the file's folder to find the nearest entry.
        /// </summary>
        public TMPEntitiesFlex DirectoryAssociations = null;
        /// <summary>
        /// TMVJOIN settings filled by CheckParametersTMVJOIN: marker position (FIRST or LAST),
        /// marker text, line position (STARTS, ENDS or CONTAINS), the REMOVE flag and an optional
        /// delimiter. They are not reset per parse, so an option left out of one TMVJOIN keeps the
        /// value set by an earlier one on the same parser.
        /// </summary>
        public string TMVjoinMarkerPosition = "FIRST";
        public string TMVJoinMarker = "";
        public string TMVJoinMarkerLinePosition = "STARTS";
        public bool TMVJoinRemove = false;
        /// <summary>
        /// Applies only when TMVJoinUseDelimiter is true, which happens only when a quoted
        /// delimiter option is given.
        /// </summary>
        public char TMVJoinDelimiter = ' ';
        public bool TMVJoinUseDelimiter = false;
        /// <summary>
        /// When true, no connection is loaded, and the field-based parameter checks for SELECT,
        /// TMDEDUP, TMHSPLIT, TMKEEP, DELETE, UPDATE and INSERT are skipped. The WHERE clause is
        /// checked for brackets but not compiled.
        /// </summary>
        public bool LateBinding = false;
        /// <summary>
        /// Variables declared by earlier statements. FillTMCommandStructure accepts the _name =
        /// value form only when this is set, and its VariableDefinitions text is inserted into both
        /// generated classes.
        /// </summary>
        public TMQLBatchVariables BatchVariables = null;
        public TMQLBatchVariables TempVariables = null;
        
        //Constructors
        public TMQLParser()
        {

        }
        /// <summary>
        /// Creates a parser bound to the template and association stores that ResolveFileName uses.
        /// The DLL prefix is empty, so compiled assembly names are not assigned.
        /// </summary>
        public TMQLParser(TMPEntitiesFlex INTemplateRepository, TMPEntitiesFlex INDirectoryAssociations, TMPEntitiesFlex INGlobalAssociations)
        {
            TemplateRepository = INTemplateRepository;
            DirectoryAssociations = INDirectoryAssociations;
            GlobalAssociations = INGlobalAssociations;
            KeepDLLs = false;
            DLLNameStartsWith = "";
            
        }
        /// <summary>
        /// Same as the previous constructor, but also sets the DLL options. A non-empty prefix
        /// makes ParseQuery assign FunctionDLLName and WhereClauseDLLName.
        /// </summary>
        public TMQLParser(TMPEntitiesFlex INTemplateRepository, TMPEntitiesFlex INDirectoryAssociations, TMPEntitiesFlex INGlobalAssociations,bool INKeepDLLs, string INDLLNameStartsWith)
        {
            TemplateRepository = INTemplateRepository;
            DirectoryAssociations = INDirectoryAssociations;
            GlobalAssociations = INGlobalAssociations;
            KeepDLLs = INKeepDLLs;
            DLLNameStartsWith = INDLLNameStartsWith;
        }

        /// <summary>
        /// Stores the late-binding and DLL options on the instance, then runs the normal parse.
        /// These options therefore also apply to later ParseQuery(string) calls on the same parser.
        /// </summary>
        public bool ParseQuery(string TMQuery,bool TMLateBinding,bool TMKeepDLL,string DLLNameStartsWith)
        {
            LateBinding = TMLateBinding;
            KeepDLLs = TMKeepDLL;
            this.DLLNameStartsWith = DLLNameStartsWith;
            
            try
            {
                return ParseQuery(TMQuery);
            }
            catch(Exception ex)
            {
                throw ex;
            }
            
        }
        //Query parser
        public bool ParseQuery(string TMQuery)
        {
            // Runs the parse stages in a fixed order, since each stage reads what the previous one
            // left in Command. A stage failure escapes as an ApplicationException with Source
            // TMSQLParse. Syntax problems instead come back as IsOK false, with messages.
            try{
                // A fresh command holds the text and the three span lists the scans produce. It is
                // replaced at the FillTMCommandStructure call, which builds the final command from
                // these lists.
                Command = new TMCommand();
                Command.Text = TMQuery;
                Command.ErrorsStructures = new List<TMStructuredError>();
                try
                {
                    // Literals and comments must be found first. The function scan, the bracket
                    // scan and the keyword search all ignore any position that IsInLiterals
                    // reports.
                    FindAllLiterals();
                }
                catch (Exception ex)
                {
                    // Wraps the failure so the message names the stage. The outer catch wraps it
                    // once more with the TM Parse Error prefix.
                    ApplicationException FPException = new ApplicationException("Find all Literals procedure failed. More details - " + ex.Message);
                    FPException.Source = "TMSQLParse";
                
                    throw FPException;
                }
                try
                {
                    // Needs AllLiterals, because a dot inside quotes or a comment must not start a
                    // function span.
                    FindAllFunctionsAndProperties();
                }
                catch (Exception ex)
                {
                    ApplicationException FPException = new ApplicationException("Find all Functions and Properties procedure failed. More details - " + ex.Message);
                    FPException.Source = "TMSQLParse";

                    throw FPException;
                }
                try
                {
                    // Needs both earlier lists. It throws when a ) has no open bracket before it,
                    // which ends the whole parse through the catch below.
                    FindAllLogicalGroups();
                }
                catch (Exception ex)
                {
                    ApplicationException FPException = new ApplicationException("Find all Logical Groups procedure failed. More details - " + ex.Message);
                    FPException.Source = "TMSQLParse";

                    throw FPException;
                }
                
                Command.FunctionExists = false;
                Command.WhereExists = false;
                Command.Where = "";
                // From here on, Command is the TMC object built by FillTMCommandStructure. Because
                // TMC and Command are the same instance for the remaining checks, later methods
                // use either name.
                Command=FillTMCommandStructure(TMQuery, Command.AllLiterals, Command.AllFunctionsAndProperties, Command.AllLogicalGroups,Command.ErrorsStructures);
                // For UPDATE, a TOP/OFFSET prefix sits in From, between UPDATE and SET, and
                // CheckTopAndOffset cuts it off there. Example: UPDATE TOP(5) data.csv SET a=1
                // gives From ' TOP(5) data.csv', then TotalLines 5 and From data.csv.
                if (Command.Command.Trim() == "UPDATE" && Command.IsOK) CheckTopAndOffset();
                // Connection, parameter and WHERE checks run only on a valid structure. The
                // connection comes first, because the parameter checks look up names in
                // TMConn.FieldArray and the WHERE compile builds its method signature from it.
                if (Command.IsOK)
                {
                    CheckFileSection();
                    CheckParameterSection();
                    CheckWhereSection();
                    // Assembly names are assigned only for a valid command. With an empty prefix
                    // they keep whatever value the command already had.
                    if (DLLNameStartsWith != string.Empty)
                    {
                        Command.FunctionDLLName = DLLNameStartsWith + "FnCore.dll";
                        Command.WhereClauseDLLName = DLLNameStartsWith + "WhereCore.dll";
                    }
                }
                // Cutting the clauses leaves the space that precedes the source name, e.g. ' f'
                // for SELECT a FROM f WHERE x. From is trimmed here even when the checks failed.
                Command.From = Command.From.Trim();
                }
            catch(Exception ex)
            {
                // Any exception from the stages above, including the stage wrappers, ends up here
                // as one ApplicationException.
                ApplicationException FPException = new ApplicationException("TM Parse Error:"+ex.Message);
                FPException.Source = "TMSQLParse";
                throw FPException;
            }
            

            // The reasons for a false result are in Errors and in Command.ErrorsStructures.
            return (Command.IsOK);
        }

        ///<summary>Finds all string literals in the TM query. It sets the AllLiterals list.</summary>
        private void FindAllLiterals()
        {
            // Spans are stored with inclusive From and To positions in Command.Text. Type 0 marks
            // a quoted literal and Type 1 a // comment, and IsInLiterals treats both kinds as
            // quoted.
            Command.AllLiterals = new List<TMSimpleComponent>();
            char[] TMQuery = Command.Text.ToCharArray(); //TM query is converted to char array.
            bool StringLiteral = false;
            bool CommentLine = false;
            // Starts as a space so that a quote at position 0 counts as following a delimiter and
            // opens a literal.
            char LastChar = System.Convert.ToChar(" ");
            char FirstChar = ' ';
            bool SingleQuotes=false;
            // A quote opens a literal only directly after one of these characters. The apostrophe
            // in O'Brien, or a quote right after = or a letter, is therefore plain text.
            char[] Delimiters = { ' ', '(', ')', '+', '-', '/', '*', ',', '[', ']', '{', '}' };
            TMSimpleComponent TempSimpleComponent = new TMSimpleComponent();
            int i = 0;
            while (i < Command.Text.Length)
            {
                // Inside a literal only the matching closing quote matters. The other kind of
                // quote and // are ordinary content.
                if (StringLiteral)
                {
                    if (SingleQuotes)
                    {
                        // A quote preceded by a backslash does not close the literal, so 'it\'s'
                        // stays one span.
                        if (LastChar != '\\' && TMQuery[i] == System.Convert.ToChar("'"))
                        {
                            StringLiteral = false;
                            TempSimpleComponent.To = i;
                            // TextAll keeps both quotes while Text drops them. 'ab' gives TextAll
                            // 'ab' (length 4) and Text ab. '' gives an empty Text, because its
                            // length is not above 2.
                            TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                            TempSimpleComponent.Length = TempSimpleComponent.TextAll.Length;
                            TempSimpleComponent.Text = "";
                            if (TempSimpleComponent.TextAll.Length > 2) TempSimpleComponent.Text = TempSimpleComponent.TextAll.Substring(1, TempSimpleComponent.TextAll.Length - 2);
                            TempSimpleComponent.IsOK = true;
                            TempSimpleComponent.Level = 0;
                            TempSimpleComponent.Type = 0;
                            Command.AllLiterals.Add(TempSimpleComponent);
                        }
                    }
                    else
                    {
                        if (LastChar != '\\' && TMQuery[i] == System.Convert.ToChar("\""))
                        {
                            StringLiteral = false;
                            TempSimpleComponent.To = i;
                            TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                            TempSimpleComponent.Length = TempSimpleComponent.TextAll.Length;
                            TempSimpleComponent.Text = "";
                            if (TempSimpleComponent.TextAll.Length > 2) TempSimpleComponent.Text = TempSimpleComponent.TextAll.Substring(1, TempSimpleComponent.TextAll.Length - 2);
                            TempSimpleComponent.IsOK = true;
                            TempSimpleComponent.Level = 0;
                            TempSimpleComponent.Type = 0;
                            Command.AllLiterals.Add(TempSimpleComponent);
                        }
                    }
                }
                else
                {
                    // A // outside any literal starts a comment at the first slash (From = i - 1).
                    // The current slash is added here and again by the shared append below, so
                    // TextAll begins with //.
                    if(TMQuery[i]=='/' && LastChar == '/' && !CommentLine)
                    {
                        CommentLine = true;
                TempSimpleComponent = new TMSimpleComponent();
                        TempSimpleComponent.From = i-1;
                        TempSimpleComponent.TextAll=TempSimpleComponent.TextAll+TMQuery[i];
                        TempSimpleComponent.IsOK=true;
                    }
                    // A comment ends at the next line feed, and To stops before it. With \r\n line
                    // endings the \r is still inside the span. Text keeps the leading //.
                    if(CommentLine && TMQuery[i] == '\n')
                    {
                        CommentLine = false;
                        TempSimpleComponent.To = i - 1;
                        TempSimpleComponent.Length = TempSimpleComponent.TextAll.Length;
                        TempSimpleComponent.Text = TempSimpleComponent.TextAll;
                        TempSimpleComponent.IsOK=true;
                        TempSimpleComponent.Level = 0;
                        TempSimpleComponent.Type=1;
                        Command.AllLiterals.Add(TempSimpleComponent);
                    }
                    // Quotes inside a comment are ignored. Otherwise a single or double quote
                    // after a delimiter starts a new span, and the shared append below adds the
                    // opening quote.
                    if (TMQuery[i] == System.Convert.ToChar("'") && !CommentLine)
                    {
                        if (IsInDelimiters(LastChar, Delimiters))
                        {
                    TempSimpleComponent = new TMSimpleComponent();
                            TempSimpleComponent.From = i;
                            TempSimpleComponent.IsOK=true;
                            StringLiteral = true;
                            SingleQuotes = true;
                        }
                    }
                    // For double-quoted literals, IsOK is set only when the literal closes.
                    if (TMQuery[i] == System.Convert.ToChar("\"") && !CommentLine)
                    {
                        if (IsInDelimiters(LastChar, Delimiters))
                        {
                    TempSimpleComponent = new TMSimpleComponent();
                            TempSimpleComponent.From = i;
                            StringLiteral = true;
                            SingleQuotes = false;
                        }
                    }
                }
                // Collects every character of an open literal or comment, including the opening
                // quote. The closing quote was already added in its own branch, and StringLiteral
                // is false by then.
                if (StringLiteral || CommentLine)
                {
                    TempSimpleComponent.TextAll =TempSimpleComponent.TextAll+TMQuery[i];
                }
            if (i > 1) FirstChar = LastChar;
                LastChar = TMQuery[i];
                i++;
            }
            // The text ended inside a literal, so i steps back to the last index. The span counts
            // as valid only if that last character is the matching quote that was not taken as a
            // close, e.g. one preceded by a backslash. An unterminated 'abc gives IsOK false,
            // TextAll 'abc and Text abc.
            if (StringLiteral)
            {
                i--;
                if ((TMQuery[i] == System.Convert.ToChar("'") && SingleQuotes) | (TMQuery[i] == System.Convert.ToChar("\"") && !SingleQuotes))
                {
                    TempSimpleComponent.To = i;
                    TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                    TempSimpleComponent.Length = TempSimpleComponent.TextAll.Length;
                    TempSimpleComponent.Text = "";
                    if (TempSimpleComponent.TextAll.Length > 2) TempSimpleComponent.Text = TempSimpleComponent.TextAll.Substring(1, TempSimpleComponent.TextAll.Length - 2);
                    TempSimpleComponent.IsOK = true;
                    TempSimpleComponent.Type=0;
                }
                else
                {
                    TempSimpleComponent.IsOK = false;
                    TempSimpleComponent.To = i;
                    TempSimpleComponent.Length = TempSimpleComponent.TextAll.Length;
                    TempSimpleComponent.Text = "";
                    if (TempSimpleComponent.TextAll.Length > 1) TempSimpleComponent.Text = TempSimpleComponent.TextAll.Substring(1);
                    TempSimpleComponent.Type = 0;
                }
                TempSimpleComponent.Level = 0;
                Command.AllLiterals.Add(TempSimpleComponent);
            }
            // A comment that runs to the end of the text. Here i equals the text length, so To is
            // the last index.
            if (CommentLine)
            {
                TempSimpleComponent.To = i-1;
                TempSimpleComponent.Length = TempSimpleComponent.TextAll.Length;
                TempSimpleComponent.Text = TempSimpleComponent.TextAll;
                TempSimpleComponent.IsOK = true;
                TempSimpleComponent.Level = 0;
                TempSimpleComponent.Type = 1;
                Command.AllLiterals.Add(TempSimpleComponent);
            }
        }
        ///<summary>Finds all Functions and Properties. It sets the AllFunctionsAndProperties list.</summary>
        private void FindAllFunctionsAndProperties()
        {
            // A span starts at an unquoted dot and covers the member name plus any bracketed
            // arguments. For a.Trim() the span is .Trim() with Text Trim(). Chained calls such as
            // .Trim().ToUpper() give two spans, because the first one ends at its closing bracket.
            Command.AllFunctionsAndProperties = new List<TMSimpleComponent>();
            char[] TMQuery = Command.Text.ToCharArray(); //TM query is converted to char array.
            bool IsFunctionsOrProperty = false;
            int BracketsOpen = 0;
            // Bracket depth within the current span. Only at depth 0 can a ) or an operator end
            // the span.
            int BracketDepth=0;
            TMSimpleComponent TempSimpleComponent=new TMSimpleComponent();
            int i = 0;
            while (i < Command.Text.Length)
            {
                // Characters inside literals never start or end a span, but they are still
                // appended while a span is open, so .Replace("a", "b") keeps its quoted arguments.
                if (!IsInLiterals(i))
                {
                    if (IsFunctionsOrProperty)
                    {
                        switch (TMQuery[i])
                        {
                            // A closing bracket that brings the depth back to 0 is the last
                            // character of the span, and the span is stored as complete.
                            case (')'):
                                BracketsOpen++;
                                BracketDepth--;
                                if (BracketDepth == 0)
                                {
                                    TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                                    TempSimpleComponent.Length++;
                                    TempSimpleComponent.To++;
                                    TempSimpleComponent.Text = TempSimpleComponent.TextAll.Substring(1);
                                    TempSimpleComponent.IsOK = true;
                                    IsFunctionsOrProperty = false;
                                    Command.AllFunctionsAndProperties.Add(TempSimpleComponent);
                                }
                                else
                                {
                                    TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                                    TempSimpleComponent.Length++;
                                    TempSimpleComponent.To++;
                                }
                                
                                break;
                            // At depth 0 these characters end the span without being included, so
                            // a.Length + 1 gives Length. Inside brackets they belong to the
                            // arguments. Other characters, such as , or =, are appended like
                            // letters.
                            case (' '):
                            case ('*'):
                            case ('+'):
                            case ('-'):
                            case ('/'):
                                if (BracketDepth == 0)
                                {
                                    TempSimpleComponent.Text = TempSimpleComponent.TextAll.Substring(1);
                                    TempSimpleComponent.IsOK = true;
                                    IsFunctionsOrProperty = false;
                                    Command.AllFunctionsAndProperties.Add(TempSimpleComponent);
                                }
                                else
                                {
                                    TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                                    TempSimpleComponent.Length++;
                                    TempSimpleComponent.To++;
                                }
                                break;
                            default:
                                // An opening bracket raises the depth and, like any other
                                // character, extends the span by one. To moves in step with
                                // Length.
                                if (TMQuery[i] == '(')
                                {
                                    BracketsOpen++;
                                    BracketDepth++;
                                }
                                TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                                TempSimpleComponent.Length++;
                                TempSimpleComponent.To++;
                                break;
                        }
                    }
                    else
                    {
                        char TempChar = TMQuery[i];
                        if (TempChar == '.')
                        {
                            // New span. IsOK stays false until a terminator or a closing bracket
                            // completes it.
                            TempSimpleComponent = new TMSimpleComponent();
                            TempSimpleComponent.IsOK = false;
                            IsFunctionsOrProperty = true;
                            TempSimpleComponent.From = i;
                            TempSimpleComponent.TextAll =TMQuery[i].ToString();
                            TempSimpleComponent.Length = 1;
                            TempSimpleComponent.To = i;
                        }
                    }
                }
                else
                {
                    {
                        if (IsFunctionsOrProperty)
                        {
                            TempSimpleComponent.TextAll = TempSimpleComponent.TextAll + TMQuery[i];
                            TempSimpleComponent.Length++;
                            TempSimpleComponent.To++;
                        }
                    }
                    
                }
                i++;
            }
            // A span still open at the end of the text, such as a trailing .Length, is stored as
            // well. Its Text is not filled in on this path, and IsOK depends on the last character
            // being ) with all brackets closed.
            if (IsFunctionsOrProperty)
            {
                if (TMQuery[i - 1] == ')' && BracketDepth == 0) TempSimpleComponent.IsOK = true;
                else TempSimpleComponent.IsOK = false;
                Command.AllFunctionsAndProperties.Add(TempSimpleComponent);
            }
        }
         ///<summary>Finds all Logical Groups (things in brackets). It sets the AllLogicalGroup list.</summary>
        private bool FindAllLogicalGroups()
        {
            // Pairs brackets that lie outside literals and function spans. Each ( adds an open
            // group (To -1) at the current nesting Level, and each ) closes the most recent open
            // group. For ((a)b) the inner group gets From 1, To 3, Level 1 and TextAll (a); the
            // outer gets From 0, To 5, Level 0.
            Command.AllLogicalGroups = new List<TMSimpleComponent>();
            char[] TMQuery = Command.Text.ToCharArray(); //TM query is converted to char array.
            TMSimpleComponent TempSimpleComponent=new TMSimpleComponent();
            int BracetLevel=0;
            int i = 0;
            int j=0;
            int ClosedBracketPosition = -1;
            while (i < Command.Text.Length)
            {
                if (!IsInLiterals(i) && !IsInFunctionsAndProperties(i))
                {
                    switch (TMQuery[i])
                    {
                        case '(':
                            TempSimpleComponent=new TMSimpleComponent();
                            TempSimpleComponent.From=i;
                            TempSimpleComponent.Level=BracetLevel;
                            TempSimpleComponent.To=-1;
                            TempSimpleComponent.IsOK=false;
                            TempSimpleComponent.Text="";
                            TempSimpleComponent.TextAll="";
                            TempSimpleComponent.Length=-1;
                            BracetLevel++;
                            Command.AllLogicalGroups.Add(TempSimpleComponent);
                            break;
                        case ')':
                            
                            // Searches backwards for the latest group whose To is still -1. Groups
                            // that are already closed are skipped.
                            j = Command.AllLogicalGroups.Count;
                            ClosedBracketPosition = -1;
                            while(j>0 && ClosedBracketPosition==-1)
                            {
                                if (Command.AllLogicalGroups[j - 1].To == -1) ClosedBracketPosition = j - 1;
                                else j--;
                            } 
                            // A ) with no open group before it ends the parse, and the message
                            // gives its position. A ( that is never closed is not an error here:
                            // its group keeps IsOK false and To -1.
                            if (j==0 || ClosedBracketPosition==-1)
                            {
                                ApplicationException FPException = new ApplicationException("Invalid position (" + i.ToString() + ")of the open bracket. ");
                                FPException.Source = "System";
                                throw FPException;
                            }
                            Command.AllLogicalGroups[ClosedBracketPosition].To = i;
                            Command.AllLogicalGroups[ClosedBracketPosition].IsOK = true;
                            // Length and TextAll include both brackets.
                            Command.AllLogicalGroups[ClosedBracketPosition].Length = Command.AllLogicalGroups[ClosedBracketPosition].To - Command.AllLogicalGroups[ClosedBracketPosition].From + 1;
                            Command.AllLogicalGroups[ClosedBracketPosition].TextAll = Command.Text.Substring(Command.AllLogicalGroups[ClosedBracketPosition].From, Command.AllLogicalGroups[ClosedBracketPosition].Length);
                            BracetLevel--;
                            break;
                        default:
                            break;
                    }
                }
                i++;
            }
            // Always returns true when it returns at all. ParseQuery ignores the value.
            return true;
        }
        ///<summary>Checks is the char in string literal. This is used by FindAllLogocalGroups.</summary>
        private bool IsInLiterals(int INCharPos)
        {
            // Checks every span in turn, with inclusive bounds. Comment spans count too, so a
            // keyword inside a // comment is treated as quoted text.
            int i = 0;
            int Count=Command.AllLiterals.Count;
            if (Count > 0)
            {
                i = 0;
                while (i<Count)
                {
                    if (INCharPos >= Command.AllLiterals[i].From && INCharPos <= Command.AllLiterals[i].To) return true;
                    i++;
                }
            }
            return false;
        }
        ///<summary>Checks is the char in functions and properties. This is used by FindAllLogicalGroups.</summary>
        private bool IsInFunctionsAndProperties(int INCharPos)
        {
            // Same inclusive test, against the function and property spans. FindAllLogicalGroups
            // uses it so that the brackets of a call such as .Substring(0,2) are not taken as
            // logical groups.
            int i = 0;
            int Count = Command.AllFunctionsAndProperties.Count;
            if (Count > 0)
            {
                i = 0;
            
                while (i<Count)
                {
                    if (INCharPos >= Command.AllFunctionsAndProperties[i].From && INCharPos <= Command.AllFunctionsAndProperties[i].To)
                        return true;
                    i++;
                }
            }
            return false;
        }
        ///<summary>Checks is the keyword (command component) in the query once and only once. This is used by FillTMCommandStructure.</summary>
        private bool NumberOfOccurrences(string INCommandComponent)
        {
            // Resets the counters first. Callers read Count to tell a missing keyword (0) from a
            // repeated one (more than 1), and SecondPosition gives the error position.
            StatementStats.Count=0;
            StatementStats.SecondPosition=-1;
            StatementStats.FirstPosition=-1;
            
            // Fast path, case-insensitive: when the first and last match are at the same index,
            // the keyword occurs at most once. The keywords passed in start with a space, so index
            // + 1 is the keyword's first letter, which must lie outside literals and comments.
            // FirstPosition is set to the index of the leading space.
            if (Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper()) == Command.Text.ToUpper().LastIndexOf(INCommandComponent.ToUpper()))
            {
                if (Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper()) > -1)
                {
                    if (!this.IsInLiterals(Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper()) + 1))
                    {
                        StatementStats.Count = 1;
                        StatementStats.FirstPosition = Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper());
                        return true;
                    }
                }
            }
            // Slow path: walks every match, skips those whose first letter is quoted, and counts
            // the rest. For SELECT a FROM f WHERE b == 'x FROM y' the second FROM lies inside
            // quotes, so Count is 1 and the method returns true.
            int i = 0;
            int PreviousIndex = 0;
            while (Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper(), PreviousIndex) > -1)
            {
                if (IsInLiterals(Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper(), PreviousIndex) + 1))
                {
                    PreviousIndex = Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper(), PreviousIndex) + 1;
                    continue;
                }
                i++;
                StatementStats.Count++;
                    // Positions stored in this loop are the match index + 1, i.e. the keyword's
                    // first letter, which is one more than the fast path stores. The search
                    // resumes one character after each match, so overlapping matches are also
                    // found.
                    PreviousIndex = Command.Text.ToUpper().IndexOf(INCommandComponent.ToUpper(), PreviousIndex) + 1;
                    if (i == 1) StatementStats.FirstPosition = PreviousIndex;
                    if (i == 2) StatementStats.SecondPosition = PreviousIndex;
            }
            // Exactly one counted occurrence means success. Zero or several return false, and
            // Count tells which case applies.
            if (StatementStats.Count == 1) return true;
            return false;
        }
        ///<summary>Fills the command structure. This is used by ParseQuery.</summary>
        private TMCommand FillTMCommandStructure(string INQuery, List<TMSimpleComponent> INAllLiterals, List<TMSimpleComponent> INAllFunctionsAndProperties, List<TMSimpleComponent> INAllLogicalGroups, List<TMStructuredError> INErrorsStructured)
        {
            // True once the leading keyword is recognised. It is separate from TMC.IsOK, which
            // turns false on any error found later.
            bool IsOK = false;
            // Set when INSERT finds its VALUES(...) source or its SELECT source.
            bool SelectFound = false;
            //Bool variables used for searhing the query for key words
            //Command structur that will be retuned.
            //A new command and output list for each query, so nothing is kept from the previous query.
            TMC = new TMCommand();
            // A new command and a new output list on each call, so nothing from a previous
            // statement survives in TMC or TMOut.
            IsFileSysCommand = false;
            TMOut = new TMOutputs();
            TMC.Command = "";
            // The new command reuses the span lists the scans already produced instead of
            // rescanning.
            TMC.AllFunctionsAndProperties = INAllFunctionsAndProperties;
            TMC.AllLiterals = INAllLiterals;
            TMC.AllLogicalGroups = INAllLogicalGroups;
            TMC.ErrorsStructures = INErrorsStructured;
            TMC.Text = INQuery;
            TMC.IsExtended = false;
            TMC.Where = "";
            // All clause substrings are cut from TempQuery, the trimmed statement, while keyword
            // tests use the upper-case copy. The clause positions come from NumberOfOccurrences,
            // which searches Command.Text.
            string TempQuery = INQuery.Trim();
            string TempUpperQuery = INQuery.ToUpper().Trim();
            TMC.IsOK = true;
            try
            {
                // Optional in-memory prefix. For [abc] SELECT * FROM f, InMemoryCommand becomes
                // abc, InMemoryProcess is initialised with it, and the rest is parsed as the
                // statement.
                if (TempQuery.StartsWith("["))
                {
                    TMC.InMemoryExists = true;
                    // The ] must come after the [. [] is accepted with an empty command text,
                    // while a missing ] ends parsing with IsOK false.
                    if (TempQuery.IndexOf("]") > 0)
                    {
                        TMC.InMemoryCommand = TempQuery.Substring(1, TempQuery.IndexOf("]") - 1);
                        InMemoryProcess.Initialize(TempQuery.Substring(1, TempQuery.IndexOf("]") - 1));
                        // Command.Text is replaced and the literals rescanned, so the keyword
                        // positions found later match the shortened statement that is being cut
                        // up.
                        TempQuery = TempQuery.Substring(TempQuery.IndexOf("]") + 1).Trim();
                        // Keywords and positions are then found in the statement without the [...] section.
                        TempUpperQuery = TempQuery.ToUpper();
                        Command.Text = TempQuery;
                        FindAllLiterals();
                    }
                    else
                    {
                        TMC.IsOK=false;
                        TMC.Errors = "Invalid In Memory Command - chracter ] is missing\r\n";
                        return TMC;
                    }
                 }
                // Detects the keyword by prefix. The tests run one after another and each match
                // overwrites TMC.Command. StartsWith does not require a following space, so any
                // statement that begins with the word matches.
                if (TempUpperQuery.StartsWith("TMFILE"))
                {
                    TMC.Command = "TMFILE";
                    // File-system commands are flagged so that CheckFileSection leaves their FROM
                    // text alone.
                    IsFileSysCommand = true;
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("TMDIRECTORY"))
                {
                    TMC.Command = "TMDIRECTORY";
                    IsFileSysCommand = true;
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("INSERT"))
                {
                    TMC.Command = "INSERT";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("SELECT"))
                {
                    TMC.Command = "SELECT";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("DELETE"))
                {
                    TMC.Command = "DELETE";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("UPDATE"))
                {
                    TMC.Command = "UPDATE";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("TMVJOIN"))
                {
                    TMC.Command = "TMVJOIN";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("TMHSPLIT"))
                {
                    TMC.Command = "TMHSPLIT";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("TMDEDUP"))
                {
                    TMC.Command = "TMDEDUP";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("TMKEEP"))
                {
                    TMC.Command = "TMKEEP";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("ERROR"))
                {
                    TMC.Command = "ERROR";
                    IsOK = true;
                }
                if (TempUpperQuery.StartsWith("REPORT"))
                {
                    TMC.Command = "REPORT";
                    IsOK = true;
                }
                // Variable types are tried only when no command keyword matched, which keeps
                // INSERT from being read as INT.
                if (!IsOK)
                {
                    if (TempUpperQuery.StartsWith("STRING"))
                    {
                        TMC.Command = "STRING";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                    if (TempUpperQuery.StartsWith("INT"))
                    {
                        TMC.Command = "INT";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                    if (TempUpperQuery.StartsWith("LONG"))
                    {
                        TMC.Command = "LONG";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                    if (TempUpperQuery.StartsWith("DECIMAL"))
                    {
                        TMC.Command = "DECIMAL";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                    if (TempUpperQuery.StartsWith("DATETIME"))
                    {
                        TMC.Command = "DATETIME";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                    if (TempUpperQuery.StartsWith("CHAR"))
                    {
                        TMC.Command = "CHAR";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                    if (TempUpperQuery.StartsWith("BOOL"))
                    {
                        TMC.Command = "BOOL";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                    // An assignment to an existing variable, e.g. _total = _total + 1, is
                    // recognised only when BatchVariables is set and the text contains =.
                    if (TempUpperQuery.StartsWith("_") && TempUpperQuery.Contains("=") && BatchVariables!=null)
                    {
                        TMC.Command = "_";
                        IsOK = true;
                        TMC.IsVariableDefinition = true;
                    }
                }
                //If command is OK
                if (IsOK)
                {
                    // The anchor clause is INTO for INSERT, SET for UPDATE and FROM for every
                    // other command. Keywords are searched with a space on each side, so they must
                    // be separated from their neighbours by spaces, not tabs or line breaks.
                    if (TMC.Command != "INSERT" && TMC.Command != "UPDATE")
                    {
                        if(NumberOfOccurrences(" FROM "))
                        {
                            TMC.FromInd = StatementStats.FirstPosition;
                        }
                        else
                        {
                            
                            // A missing FROM is an error, except for variable definitions, ERROR
                            // and REPORT, which may leave it out and get FromInd 0 and an empty
                            // From.
                            if (StatementStats.Count == 0)
                            {
                                if (!TMC.IsVariableDefinition && TMC.Command != "ERROR" && TMC.Command != "REPORT")
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += "FROM clause is missing\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", "FROM is missing");
                                }
                                else
                                {
                                    TMC.FromInd = 0;
                                    TMC.From = "";
                                }
                            }
                            // Several FROM occurrences outside quotes: the message reports the
                            // position of the second one found.
                            if (StatementStats.Count > 1)
                            {
                                TMC.Errors += "Multiple FROM clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                                TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count + " instances of the FROM");
                            }
                        }
                    }
                    else
                    {
                        if (TMC.Command != "UPDATE")
                        {
                            if (NumberOfOccurrences(" INTO "))
                            {
                                TMC.IntoInd = StatementStats.FirstPosition;
                            }
                            else
                            {
                                // An INSERT without exactly one INTO cannot be cut into its parts,
                                // so it is invalid whether INTO is missing or repeated.
                                TMC.IsOK = false;
                                if (StatementStats.Count == 0)
                                {
                                    TMC.Errors += "INTO clause is missing\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", "INTO is missing");
                                }
                                if (StatementStats.Count > 1)
                                {
                                    TMC.Errors += "Multiple INTO clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count+" instances of the INTO");
                                }
                            }
                        }
                        else
                        {
                            if (NumberOfOccurrences(" SET "))
                            {
                                TMC.SetInd = StatementStats.FirstPosition;
                            }
                            else
                            {
                                // UPDATE needs exactly one SET, for the same reason.
                                TMC.IsOK = false;
                                if (StatementStats.Count == 0)
                                {
                                    TMC.Errors += "SET clause is missing\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", "SET is missing");
                                }
                                if (StatementStats.Count > 1)
                                {
                                    TMC.Errors += "Multiple SET clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count + " instances of the SET");
                                
                                }
                            }
                        }
                    }
                        // WHERE is optional. A single occurrence records its position; several are
                        // an error.
                        if (NumberOfOccurrences(" WHERE "))
                        {
                            TMC.WhereInd = StatementStats.FirstPosition;
                        }
                        else
                        {
                            if (StatementStats.Count > 1)
                            {
                                TMC.Errors += "Multiple WHERE clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                                TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count + " instances of the WHERE");
                                TMC.IsOK = false;
                            }
                        }
                    
                    
                    // GROUP BY and ORDER BY are searched with surrounding spaces, including
                    // exactly one space between the two words.
                    if (NumberOfOccurrences(" GROUP BY "))
                    {
                        TMC.GroupByInd = StatementStats.FirstPosition;
                    }
                    else
                    {
                        if (StatementStats.Count > 1)
                        {
                            TMC.Errors += "Multiple GROUP BY clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                            TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count + " instances of the GROUP BY");
                            TMC.IsOK = false;
                        }
                    }
                    if (NumberOfOccurrences(" ORDER BY "))
                    {
                        TMC.SortByInd = StatementStats.FirstPosition;
                    }
                    else
                    {
                        if (StatementStats.Count > 1)
                        {
                            TMC.Errors += "Multiple ORDER BY clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                            TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count + " instances of the ORDER BY");
                            TMC.IsOK = false;
                        }
                    }
                     // WHERE must come after FROM when both are present. A WhereInd of 0 or less
                     // means there is no WHERE.
                     if (TMC.WhereInd <= TMC.FromInd && TMC.WhereInd>0)
                    {
                        TMC.IsOK=false;
                        TMC.Errors += " Invalid FROM and WHERE clause order\r\n";
                        TMC.AddStructuredError(0, "Parser", "Command", TMC.WhereInd, -1, "TM0004", "Invalid FROM and WHERE order");
                     }

                    // Stops before cutting, because the Substring lengths below assume that every
                    // position passed the checks so far.
                    if (!TMC.IsOK) return TMC;
                    // The position just after the keyword and its following space. Parameter
                    // errors use it as their location.
                    TMC.ParametersInd = TMC.Command.Length + 1;

                    //Make sure order by and group by are specified correctly.
                    if (TMC.SortByInd > 0 || TMC.GroupByInd > 0)
                    {
                        // GROUP BY and ORDER BY are allowed only in SELECT and INSERT, never both
                        // together, and must follow WHERE, or FROM when there is no WHERE. Each
                        // violation returns at once.
                        if (TMC.Command != "SELECT" && TMC.Command != "INSERT")
                        {
                            TMC.IsOK = false;
                            if (TMC.GroupByInd > 0)
                            {
                                TMC.Errors += TMC.Command + " command cannot have GROUP BY clause\r\n";
                                TMC.AddStructuredError(0, "Parser", "Command", TMC.GroupByInd, -1, "TM0005", TMC.Command + " command cannot have GROUP BY");
                            }
                            if (TMC.SortByInd > 0)
                            {
                                TMC.Errors += TMC.Command + " command cannot have ORDER BY clause\r\n";
                                TMC.AddStructuredError(0, "Parser", "Command", TMC.SortByInd, -1, "TM0005", TMC.Command + " command cannot have ORDER BY");
                            }
                            return TMC;
                        }
                        if (TMC.SortByInd > 0 && TMC.GroupByInd > 0)
                        {
                            TMC.IsOK = false;
                            TMC.Errors += " GROUP BY and ORDER BY cannot exist at the same time \r\n";
                            TMC.AddStructuredError(0, "Parser", "Command", TMC.GroupByInd, -1, "TM0006", "GROUP BY and ORDER BY cannot exist at the same time");
                            return TMC;
                        }

                        if (TMC.SortByInd > 0)
                        {
                            if (TMC.WhereInd > 0)
                            {
                                if (TMC.SortByInd < TMC.WhereInd)
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += " Invalid ORDER BY and WHERE clause order\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", TMC.SortByInd, -1, "TM0004", "Invalid order of ORDER BY and WHERE");
                                    return TMC;
                                }
                            }
                            else
                            {
                                if (TMC.SortByInd < TMC.FromInd)
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += " Invalid ORDER BY and FROM clause order\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", TMC.SortByInd, -1, "TM0004", "Invalid order of ORDER BY and FROM");
                                    return TMC;
                                }
                            }
                        }

                        if (TMC.GroupByInd > 0)
                        {
                            if (TMC.WhereInd > 0)
                            {
                                if (TMC.GroupByInd < TMC.WhereInd)
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += " Invalid GROUP BY and WHERE clause order\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", TMC.GroupByInd, -1, "TM0004", "Invalid order of GROUP BY and WHERE");
                                    return TMC;
                                }
                            }
                            else
                            {
                                if (TMC.GroupByInd < TMC.FromInd)
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += " Invalid GROUP BY and FROM clause order\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", TMC.GroupByInd, -1, "TM0004", "Invalid order of GROUP BY and FROM");
                                    return TMC;
                                }
                            }
                        }

                    }

                    int ToPos = 0;
                    switch (TMC.Command)
                    {

                        // Cuts a SELECT using the clause positions. For SELECT a FROM f ORDER BY a
                        // (length 26): FromInd is 8 and SortByInd 15, so SortBy is ' a', ToPos 11,
                        // Parameters ' a' and From ' f'.
                        case ("SELECT"):
                            ToPos = 0;
                            // The +9 skips the leading space and the two-word keyword, so GroupBy
                            // or SortBy runs to the end of the text. ToPos is the length of that
                            // tail, which is later left out of Where or From.
                            if (TMC.GroupByInd > 0)
                            {
                                TMC.GroupBy = TempQuery.Substring(TMC.GroupByInd+9, TempQuery.Length - TMC.GroupByInd-9);
                                ToPos = TempQuery.Length-TMC.GroupByInd;
                            }
                            if (TMC.SortByInd > 0)
                            {
                                TMC.SortBy = TempQuery.Substring(TMC.SortByInd + 9, TempQuery.Length - TMC.SortByInd - 9);
                                ToPos = TempQuery.Length - TMC.SortByInd;
                            }
                            // Parameters is everything between the keyword and the space before
                            // FROM, including the leading space.
                            TMC.Parameters = TempQuery.Substring(TMC.Command.Length, TMC.FromInd - TMC.Command.Length);

                            if (TMC.WhereInd > 0)
                            {
                                // +6 skips ' WHERE' and +5 skips ' FROM'. Where stops before any
                                // GROUP BY or ORDER BY tail, and From stops at the space before
                                // WHERE.
                                TMC.Where = TempQuery.Substring(TMC.WhereInd + 6, TempQuery.Length - TMC.WhereInd - 6 - ToPos);
                                TMC.From = TempQuery.Substring(TMC.FromInd + 5, TMC.WhereInd - TMC.FromInd - 5);
                            }
                            else
                            {
                                TMC.From = TempQuery.Substring(TMC.FromInd + 5, TempQuery.Length - TMC.FromInd - 5 - ToPos);
                            }
                            break;
                        // DELETE, and the TM commands below, take Where or From up to the end of
                        // the text, since grouping and sorting were already rejected for them.
                        case ("DELETE"):
                            ToPos = 0;
                            TMC.Parameters = TempQuery.Substring(TMC.Command.Length, TMC.FromInd - TMC.Command.Length);
                            if (TMC.WhereInd > 0)
                            {
                                TMC.Where = TempQuery.Substring(TMC.WhereInd + 6, TempQuery.Length - TMC.WhereInd - 6);
                                TMC.From = TempQuery.Substring(TMC.FromInd + 5, TMC.WhereInd - TMC.FromInd - 5);
                            }
                            else
                            {
                                TMC.From = TempQuery.Substring(TMC.FromInd + 5, TempQuery.Length - TMC.FromInd - 5);
                            }
                            break;
                        case ("TMVJOIN"):
                        case ("TMHSPLIT"):
                        case ("TMDEDUP"):
                        case ("TMKEEP"):
                        case ("TMFILE"):
                        case ("TMDIRECTORY"):
                            ToPos = 0;
                            TMC.Parameters = TempQuery.Substring(TMC.Command.Length, TMC.FromInd - TMC.Command.Length);
                            if (TMC.WhereInd > 0)
                            {
                                TMC.Where = TempQuery.Substring(TMC.WhereInd + 6, TempQuery.Length - TMC.WhereInd - 6);
                                TMC.From = TempQuery.Substring(TMC.FromInd + 5, TMC.WhereInd - TMC.FromInd - 5);
                            }
                            else
                            {
                                TMC.From = TempQuery.Substring(TMC.FromInd + 5, TempQuery.Length - TMC.FromInd - 5);
                            }
                            // TMVJOIN may name a target after its source. For From ' a.txt INTO
                            // b.txt' the INTO match is at 6, so Into becomes b.txt and From '
                            // a.txt'. The > 2 test requires some source text before INTO.
                            if (TMC.Command == "TMVJOIN" && TMC.From.ToUpper().Contains(" INTO "))
                            {
                                int y = TMC.From.ToUpper().IndexOf(" INTO ");
                                if (TMC.From.ToUpper().IndexOf(" INTO ") > 2)
                                {
                                    TMC.Into = TMC.From.Substring(y + 6);
                                    TMC.From =TMC.From.Substring(0, y);
                                    TMC.IntoInd = TMC.FromInd + 6;
                                }
                            }
                            break;
                        case ("INSERT"):

                            // An INSERT with a fixed VALUES list cannot carry GROUP BY or ORDER
                            // BY. With an INSERT ... SELECT source they are allowed.
                            if ((TMC.SortByInd > 0 || TMC.GroupByInd > 0) && TempQuery.ToUpper().IndexOf(" VALUES(") > 0 && TempQuery.Trim().Contains(")"))
                            {
                                TMC.IsOK = false;
                                TMC.Errors += " GROUP BY or ORDER BY cannot be part of the INSERT command with fix values \r\n";
                                TMC.AddStructuredError(0, "Parser", "Command", TempQuery.ToUpper().IndexOf(" VALUES("), -1, "TM0006", "GROUP BY or ORDER BY cannot be part of INSERT with VALUES clause");
                                return TMC;
                            }

                            // The fields lie between INSERT (6 characters) and INTO. For INSERT
                            // a,b INTO f VALUES('1','2'): IntoInd is 10, Parameters ' a,b',
                            // ValueInd 17, Value '1','2' and Into ' f'.
                            TMC.Parameters = TempQuery.Trim().Substring(6, TMC.IntoInd - 6);
                            
                            if (NumberOfOccurrences(" VALUES("))
                            {
                                // A VALUES( list must close at the very end of the statement. +8
                                // skips ' VALUES(', and the length leaves out the final ).
                                if (TempQuery.Trim().EndsWith(")"))
                                {
                                    SelectFound = true;
                                    TMC.ValueInd = StatementStats.FirstPosition;
                                    TMC.Value = TempQuery.Substring(TMC.ValueInd + 8, TempQuery.Length - TMC.ValueInd - 9);
                                    TMC.IsExtended = false;
                                }
                                else
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += " Value(s) must end with closed bracket \r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", StatementStats.FirstPosition, -1, "TM0005","Values must end with closed brackets");
                                    return TMC;
                                }
                            }
                            else
                            {
                                if (StatementStats.Count > 1)
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += "Multiple VALUES clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count + " instances of the VALUES");
                                    return TMC;
                                }
                            }
                            // INSERT ... SELECT: Value is the rest of the statement, starting at
                            // the space before SELECT, and IsExtended marks this form. A VALUES(
                            // list found earlier takes priority.
                            if (NumberOfOccurrences(" SELECT "))
                            {
                                if (!SelectFound)
                                {
                                    SelectFound = true;
                                    TMC.ValueInd = StatementStats.FirstPosition;
                                    TMC.Value = TempQuery.Substring(TMC.ValueInd, TempQuery.Length - TMC.ValueInd);
                                    TMC.IsExtended = true;
                                }
                            }
                            else
                            {
                                if (StatementStats.Count > 1)
                                {
                                    TMC.IsOK = false;
                                    TMC.Errors += "Multiple SELECT clause. Second instance at position " + StatementStats.SecondPosition + "\r\n";
                                    TMC.AddStructuredError(0, "Parser", "Command", StatementStats.SecondPosition, -1, "TM0002", StatementStats.Count + " instances of the SELECT in INSERT");
                                return TMC;
                                }
                            }
                            // No VALUES or SELECT source was found, so there is nothing to insert.
                            if (!SelectFound)
                            {
                                TMC.IsOK = false;
                                TMC.Errors += " VALUES or SELECT clause invalid or missing\r\n";
                                TMC.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", "VALUES or SELECT missing in INSERT");
                                return TMC;
                            }
                            // Into lies between ' INTO' (+5) and the source. From and FromInd
                            // point to it as well, so CheckFileSection resolves the target file as
                            // the connection.
                            TMC.Into = TempQuery.Trim().Substring(TMC.IntoInd + 5, TMC.ValueInd - TMC.IntoInd - 5);
                            TMC.From = TMC.Into;
                            TMC.FromInd = TMC.IntoInd;
                            break;
                        // For UPDATE f SET a=1 WHERE b>0, SetInd is 8 and WhereInd 16, so From is
                        // ' f', Set ' a=1' (+4 skips ' SET') and Where ' b>0'. Parameters receives
                        // the assignment list for CheckParametersUPDATE.
                        case ("UPDATE"):
                            TMC.Set = TempQuery.Trim().Substring(6, TMC.SetInd - 6);
                            TMC.From = TempQuery.Trim().Substring(6, TMC.SetInd - 6);
                            if (TMC.WhereInd > 0)
                            {
                                TMC.Where = TempQuery.Trim().Substring(TMC.WhereInd + 6, TempQuery.Length - TMC.WhereInd - 6);
                                TMC.Set = TempQuery.Trim().Substring(TMC.SetInd + 4, TMC.WhereInd - TMC.SetInd - 4);
                            }
                            else
                            {
                                TMC.Set = TempQuery.Trim().Substring(TMC.SetInd + 4, TempQuery.Length - TMC.SetInd - 4);
                            }
                            TMC.Parameters = TMC.Set;
                            break;
                        // Variable definitions, ERROR and REPORT are cut like SELECT when they
                        // have a FROM. Without one, Parameters is the rest after the keyword, e.g.
                        // INT _x = 5 gives ' _x = 5'. For an _ assignment the keyword is part of
                        // the variable name, so the whole text is kept.
                        case ("STRING"):
                        case ("INT"):
                        case ("LONG"):
                        case ("DECIMAL"):
                        case ("DATETIME"):
                        case ("CHAR"):
                        case ("BOOL"):
                        case ("_"):
                        case ("ERROR"):
                        case ("REPORT"):
                            ToPos = 0;
                            if (TMC.FromInd > 0)
                            {
                                TMC.Parameters = TempQuery.Trim().Substring(TMC.Command.Length, TMC.FromInd - TMC.Command.Length);
                                if (TMC.WhereInd > 0)
                                {
                                    TMC.Where = TempQuery.Trim().Substring(TMC.WhereInd + 6, TempQuery.Length - TMC.WhereInd - 6 - ToPos);
                                    TMC.From = TempQuery.Trim().Substring(TMC.FromInd + 5, TMC.WhereInd - TMC.FromInd - 5);
                                }
                                else
                                {
                                    TMC.From = TempQuery.Trim().Substring(TMC.FromInd + 5, TempQuery.Length - TMC.FromInd - 5-ToPos);
                                }
                            }
                            else
                            {
                                if (TMC.WhereInd > 0)
                                {
                                    
                                    TMC.Where = TempQuery.Trim().Substring(TMC.WhereInd + 6, TempQuery.Length - TMC.WhereInd - 6 - ToPos);
                                    if (TMC.Command != "_") TMC.Parameters = TempQuery.Trim().Substring(TMC.Command.Length, TMC.WhereInd - TMC.Command.Length);
                                    else TMC.Parameters = TempQuery.Trim().Substring(0, TMC.WhereInd - TMC.Command.Length);
                                }
                                else
                                {
                                    if (TMC.Command != "_") TMC.Parameters = TempQuery.Trim().Substring(TMC.Command.Length);
                                    else TMC.Parameters = TempQuery.Trim();
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // The leading word matched no known command or type.
                    TMC.IsOK=false;
                    TMC.Errors = "Invalid Command\r\n";
                    TMC.AddStructuredError(0, "Parser", "Command", 0, -1, "TM0003", " Command is missing or it's invalid");
                }
            }
            catch (Exception ex)
            {
                // Exceptions while cutting, such as a Substring that runs past the end, become an
                // error on the returned command instead of escaping.
                TMC.IsOK = false;
                TMC.Errors += "Fill Structure Failed. Reason: " + ex.Message;
                TMC.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0001", "ParserMain procedure failed." + ex.Message);
            }
            return TMC;
        }
        ///<summary>Check the from section in the TMQL.This is used from the ParseQuery procedure.</summary>
        private void CheckFileSection()
        {
            // File-system commands, ERROR and REPORT have no data connection to resolve, and
            // neither do variable definitions without FROM.
            if (IsFileSysCommand || Command.Command=="ERROR" || Command.Command=="REPORT") return;
            if (Command.IsVariableDefinition && Command.FromInd == 0)
            {
                return;
            }
            try
            {
                string TempString="";
                // Explicit CONNECTION= form: From ' CONNECTION=orders.tmc' gives orders.tmc (+11
                // skips CONNECTION=). From still has its leading space here, so the match is found
                // at a position above 0.
                int Position = Command.From.ToUpper().IndexOf("CONNECTION=");
                if (Position > 0)
                {
                     TempString = Command.From.Substring(Position+11, Command.From.Length -Position - 11);
                }
                else TempString=Command.From.Trim();
                // Late binding stops once the name is extracted. Nothing is loaded, and an empty
                // name is not reported.
                if(LateBinding)return;
                if (TempString.Trim() != "")
                {
                    // A connection supplied by the caller is kept as it is.
                    if (!boolConnectionIsLoaded)
                    {
                        // A name ending in .tmc is a saved profile and is loaded directly.
                        if (TempString.ToUpper().EndsWith(".TMC")) TMConn.LoadProfile(TempString);
                        else
                        {
                            // TMVJOIN reads its source as single-field lines, so the one-field FIX
                            // template is loaded. When the name carries a code-page suffix such as
                            // (CP-1252), that suffix is first removed from From.
                            if (Command.Command == "TMVJOIN")
                            {
                                TMConn.TMCFileEncoding=ResolveEncodingFromFileName(TempString);
                                if (Command.IsOK)
                                {
                                    if (TMConn.TMCFileEncoding == System.Text.Encoding.Default) TMConn.LoadXMLProfile(TMVJoinTemplate);
                                    else { Command.From=Command.From.Substring(0, Command.From.IndexOf("(")).Trim(); TMConn.LoadXMLProfile(TMVJoinTemplate); }
                                }
                            }
                            else ResolveFileName(TempString);
                        }
                    }
                }
                else
                {
                    // Nothing follows FROM.
                    Command.IsOK = false;
                    Command.Errors +=" Connection error - Connection not specified\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0003", "Connection is missing");
                }
            }
            catch (Exception ex)
            {
                // Profile loading failures are recorded on the command instead of being thrown.
                Command.IsOK = false;
                Command.Errors +=" Connection error - "+ex.Message+"\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "FileSection procedure failed."+ex.Message);
            }
        }
        ///<summary>Resolves the file name. This is used from the CheckFileSection procedure.</summary>
        private void ResolveFileName(string INName)
        {
            // Resolution order: name(template) when no file has the literal name, then a .tmc
            // profile next to the file, then DirectoryAssociations from the nearest folder
            // upwards, then GlobalAssociations by extension. The first hit loads TMConn and
            // returns.
            try
            {
                // A file whose real name ends with ) is used as it is. The template syntax is
                // tried only when no such file exists.
                if (INName.EndsWith(")") && !(File.Exists(INName)))
                {
                    //Check is if template with parameters.
                    if (INName.LastIndexOf("(") < 0)
                    {
                        Command.IsOK = false;
                        Command.Errors += " Connection error - File Name Resolve (template in) failed. Template open bracket missing. Invalid structure " + INName + "\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Template open bracket missing. Invalid structure " + INName);
                        return;
                    }
                    string[] TempStr = new string[2];
                    // Splits at the last (. data.txt(_Template_3_COMMA,H) gives data.txt and
                    // '_Template_3_COMMA,H)', with the ) still attached.
                    TempStr[0] = INName.Substring(0, INName.LastIndexOf("("));
                    TempStr[1] = INName.Substring(INName.LastIndexOf("(")+1).Trim();
                    // Only the ) is left, as in data.txt(), so no template was named.
                    if (TempStr[1].Length <= 1)
                    {
                        Command.IsOK = false;
                        Command.Errors += " Connection error - File Name Resolve (template in) failed. Template not specified. Invalid structure " + INName + "\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Template not specified. Invalid structure " + INName);
                        return;
                    }
                    // The data file itself must exist before any template is applied.
                    if (!File.Exists(TempStr[0].Trim()))
                    {
                        Command.IsOK = false;
                        Command.Errors +=" Connection error - File Name Resolve (template in) failed. File "+TempStr[0].Trim()+" does not exist.\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. File " + TempStr[0].Trim() + " does not exist.");
                        return;
                    }
                    // Marks the connection as built on the fly and not permanent. The built-in
                    // templates below are applied to this same connection.
                    TMConn.OnTheFly = true;
                    TMConn.Permanent = false;
                    // Drops the trailing ) so the template name can be compared.
                    TempStr[1] = TempStr[1].Substring(0, TempStr[1].Length - 1);
                    // Fixed names select the built-in one-field profiles declared at the top of
                    // the class, and the file becomes the connection string.
                    switch (TempStr[1].Trim())
                    {
                        case ("_Template_1_TAB"):
                            TMConn.LoadXMLProfile(_Template_1_TAB);
                            TMConn.ConnectionString = TempStr[0].Trim();
                            return;
                        case ("_Template_1_Comma"):
                            TMConn.LoadXMLProfile(_Template_1_Comma);
                            TMConn.ConnectionString = TempStr[0].Trim();
                            return;
                        case ("_Template_1_SemiColumn"):
                            TMConn.LoadXMLProfile(_Template_1_SemiColumn);
                            TMConn.ConnectionString = TempStr[0].Trim();
                            return;
                        case ("_Template_1_Pipe"):
                            TMConn.LoadXMLProfile(_Template_1_Pipe);
                            TMConn.ConnectionString = TempStr[0].Trim();
                            return;
                        case ("_Template_1_FIX"):
                            TMConn.LoadXMLProfile(_Template_1_FIX);
                            TMConn.ConnectionString = TempStr[0].Trim();
                            return;
                    }
                    // Other _Template_ names describe their own layout and are parsed by
                    // CreateConnectionOnTheFly.
                    if (TempStr[1].Trim().StartsWith("_Template_"))
                    {
                        if (CreateConnectionOnTheFly(TempStr[1], TempStr[0].Trim()))
                        {
                            return;
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " Connection error - File Name Resolve (template in) failed. Invalid template name " + TempStr[1] + "\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Invalid template name " + TempStr[1]);
                            return;
                        }
                    }
                    else
                    {
                        // Any other name is a stored template. After a hit, LastFound[2] holds its
                        // profile XML, and the file supplies ConnectionString and Name.
                        if (TemplateRepository != null)
                        {
                            if (TemplateRepository.IsInDirectory(TempStr[1].Trim(), "TMT"))
                            {
                                TMConn.LoadXMLProfile(TemplateRepository.LastFound[2].ToString());
                                TMConn.ConnectionString = TempStr[0].Trim();
                                TMConn.Name = TempStr[0].Trim();
                                return;
                            }
                            else
                            {
                                Command.IsOK = false;
                                Command.Errors += " Connection error - File Name Resolve (template in) failed. Template " + TempStr[1].Trim() + " not in repository.\r\n";
                                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Template " + TempStr[1].Trim() + " not in repository.");
                                return;
                            }
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " Connection error - File Name Resolve (template in) failed. Template repository not defined.\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Template repository not defined.");
                            return;
                        }
                    }
                }
                // A plain file name must exist, because its folder and extension drive the lookups
                // below.
                FileInfo TempFileInfo;
                if (File.Exists(INName)) TempFileInfo = new FileInfo(INName);
                else
                {
                    Command.IsOK = false;
                    Command.Errors +=" Connection error - File Name Resolve failed. File "+INName+" does not exist.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. File " + INName + " does not exist.");
                    return;
                }
                // A profile with the same base name and a .tmc extension next to the file wins;
                // for example, data.csv uses data.tmc.
                string TempFile = Path.ChangeExtension(TempFileInfo.FullName, ".tmc");
                if (File.Exists(TempFile))
                {
                    TMConn.LoadProfile(TempFile);
                    return;
                }
                // Profiles from here on come from templates and are not marked permanent.
                TMConn.Permanent = false;
                if (DirectoryAssociations != null)
                {
                    // Walks up the folders of the given name, nearest first, using the platform
                    // separator. For in\x\f.csv it asks for in\x and then for in, each with
                    // extension .csv. The first entry found decides, even when its template is
                    // missing from the repository.
                    bool ItemFound = false;
                    string TempItem=INName;
                    while (!ItemFound && TempItem.Length > 0)
                    {
                        if (TempItem.LastIndexOf(Path.DirectorySeparatorChar) > 0)
                        {
                            TempItem=TempItem.Substring(0, TempItem.LastIndexOf(Path.DirectorySeparatorChar));
                            if (DirectoryAssociations.IsInDirectory(TempItem, TempFileInfo.Extension))
                            {
                                ItemFound = true;
                                // LastFound[4] of the directory entry is the template name. It is
                                // resolved in TemplateRepository, which therefore must be set.
                                string TempString = DirectoryAssociations.LastFound[4].ToString();
                                if (TemplateRepository.IsInDirectory(TempString, "TMT"))
                                {
                                    TMConn.LoadXMLProfile(TemplateRepository.LastFound[2].ToString());
                                    TMConn.ConnectionString = INName.Trim();
                                    TMConn.Name = INName.Trim();
                                    return;
                                }
                                else
                                {
                                    Command.IsOK = false;
                                    Command.Errors += " Connection error - File Name Resolve failed. Template " + TempString + " does not exist in template repository.\r\n";
                                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. Template " + TempString + " does not exist in template repository.");
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // A name with no separator past position 0 tests the remaining text
                            // once, then ends the loop by clearing TempItem.
                            if (DirectoryAssociations.IsInDirectory(TempItem, TempFileInfo.Extension))
                            {
                                ItemFound = true;
                                string TempString = DirectoryAssociations.LastFound[4].ToString();
                                if (TemplateRepository.IsInDirectory(TempString, "TMT"))
                                {
                                    TMConn.LoadXMLProfile(TemplateRepository.LastFound[2].ToString());
                                    TMConn.ConnectionString = INName.Trim();
                                    TMConn.Name = INName.Trim();
                                    return;
                                }
                                else
                                {
                                    Command.IsOK = false;
                                    Command.Errors += " Connection error - File Name Resolve failed. Template " + TempString + " does not exist in template repository.\r\n";
                                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. Template " + TempString + " does not exist in template repository.");
                                    return;
                                }
                            }
                            else TempItem = "";
                        }
                    }
                    
                }
                // Lookup by extension with kind GLA. LastFound[3] is the template name.
                if (GlobalAssociations!=null)
                {
                    if (GlobalAssociations.IsInDirectory(TempFileInfo.Extension, "GLA"))
                    {
                        string TempString = GlobalAssociations.LastFound[3].ToString();
                        if (TemplateRepository.IsInDirectory(TempString, "TMT"))
                        {
                            TMConn.LoadXMLProfile(TemplateRepository.LastFound[2].ToString());
                            TMConn.ConnectionString = INName.Trim();
                            TMConn.Name = INName.Trim();
                            return;

                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors +=" Connection error - File Name Resolve failed. Template " + TempString + " does not exist in template repository.\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. Template " + TempString + " does not exist in template repository.");
                            return;
                        }
                    }
                }
                // Nothing matched. The message says which association stores were set.
                if (GlobalAssociations== null && DirectoryAssociations == null)
                {
                   Command.IsOK=false;
                    Command.Errors+=" Connection error - File Name Resolve failed. File "+INName+" template cannot be found. Global associations and Directory associations not set.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. File " + INName + " template cannot be found. Global associations and Directory associations not set.");
                    return;
                }
                if (GlobalAssociations != null && DirectoryAssociations == null)
                {
                   Command.IsOK=false;
                    Command.Errors +=" Connection error - File Name Resolve failed. File "+INName+". Extension "+TempFileInfo.Extension+" not found in Global associations.Directory associations not set.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. File " + INName + ". Extension " + TempFileInfo.Extension + " not found in global associations.Directory associations not set.");
                    return;
                }
                if (GlobalAssociations == null && DirectoryAssociations != null)
                {
                   Command.IsOK=false;
                    Command.Errors +=" Connection error - File Name Resolve failed. File "+INName+". Extension "+TempFileInfo.Extension+" not found in Directory associations.Global associations not set.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. File " + INName + ". Extension " + TempFileInfo.Extension + " not found in global associations.Directory associations not set.");
                    return;
                }
                if (GlobalAssociations != null && DirectoryAssociations != null)
                {
                   Command.IsOK=false;
                    Command.Errors +=" Connection error - File Name Resolve failed. File "+INName+". Extension "+TempFileInfo.Extension+" not found in Directory associations and Global associations.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve failed. File " + INName + ". Extension " + TempFileInfo.Extension + " not found in directory associations and global associations.");
                    return;
                }
            }
            catch (Exception ex)
            {
                    Command.IsOK=false;
                Command.Errors +=" Connection error - "+ex.Message+"\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve procedure failed."+ ex.Message);
            }
        }

        /// <summary>
        /// Builds a connection from a template name of the form
        /// _Template_&lt;count&gt;_&lt;layout&gt;[,options]. For _Template_3_COMMA,H,Q2 the count
        /// is 3 and the layout COMMA; H marks column names in the first line, and Q2 selects the
        /// double quote.
        /// </summary>
        private bool CreateConnectionOnTheFly(string INValue, string INFileName)
        {
            // All _Template_ text is removed, leaving 3_COMMA,H,Q2 in that example. The field
            // count is the text before the first remaining underscore.
            string TempValue = (INValue).Replace("_Template_", "");
            // A value with no further underscore, such as _Template_3, makes Substring throw, and
            // the catch in ResolveFileName reports it.
            string TempString = TempValue.Substring(0, TempValue.IndexOf("_"));
            string[] FieldLength = null;
            int NoFields = 0;
            try
            {
                // A non-numeric count fails here. FIX layouts ignore the count but still need a
                // number.
                NoFields = Convert.ToInt32(TempString);
            }
            catch
            {
                Command.IsOK = false;
                Command.Errors += " Connection error - File Name Resolve (template in) failed. Invalid number of fiels " + TempString + "\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Invalid number of fiels " + TempString);
                return false;
            }
            // What follows the count, with every underscore removed, holds the layout and the
            // options, e.g. COMMA,H,Q2.
            TempString = (TempValue.Substring(TempString.Length));
            TempString = TempString.Replace("_", "").Trim();
            // A new connection replaces TMConn, so settings made on the previous instance do not
            // carry over.
            TMConn = new TMConnection();
            TMConn.Permanent = false;
            // Each option is removed from the text once recognised, so only the layout remains for
            // the switch below. Order matters: ,SI and ,CC must be taken out before the checks
            // that reject any other ,S or ,C.
            if (TempString.Contains(",H"))
            {
                TempString = TempString.Replace(",H", "");
                TMConn.ColumnNamesInFirstLine=true;
            }
            // Quote options: Q0 is a space, Q1 a single quote, Q2 a double quote and Q3 the letter
            // D, which SplitDelimitedTextLine treats as plain splitting without quote handling.
            // Any other ,Q left over is an error.
            if (TempString.Contains(",Q0")) { TempString = TempString.Replace(",Q0", ""); TMConn.Quote = " "; }
            if (TempString.Contains(",Q1")) { TempString = TempString.Replace(",Q1", ""); TMConn.Quote = "'"; }
            if (TempString.Contains(",Q2")) { TempString = TempString.Replace(",Q2", ""); TMConn.Quote = "\""; }
            if (TempString.Contains(",Q3")) { TempString = TempString.Replace(",Q3", ""); TMConn.Quote = "D"; }
            if (TempString.Contains(",Q"))
            {
                Command.IsOK = false;
                Command.Errors += " Connection error - File Name Resolve (template in) failed. Invalid quotes. Allowed values Q0, Q1, Q2 or Q3.\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Invalid quotes. Allowed values Q0, Q1, Q2 or Q3.");
                return false;
            }
            if (TempString.Contains(",SI")) { TempString = TempString.Replace(",SI", ""); TMConn.SkipInvalidLine = true; }
            if (TempString.Contains(",S"))
            {
                Command.IsOK = false;
                Command.Errors += " Connection error - File Name Resolve (template in) failed. Invalid skip parameter. Only \"SI\" is allowed.\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Invalid skip parameter. Only \"SI\" is allowed.");
                return false;
            }
            bool CreateProfile = false;
            // CC saves the profile next to the data file. For data.txt the connection Name becomes
            // data.tmc, and SaveProfile runs once the fields are built.
            if (TempString.Contains(",CC"))
            {
                TempString = TempString.Replace(",CC", "");
                try
                {
                    FileInfo TF = new FileInfo(INFileName);
                    TMConn.Name = Path.ChangeExtension(TF.FullName, ".tmc");
                    CreateProfile = true;
                }
                catch
                {
                    Command.IsOK = false;
                    Command.Errors += " Connection error - File Name Resolve (template in) failed. Invalid file " + INFileName + ".\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Template with " + TempString.ToUpper() + " not recongnized ");
                    return false;
                }
            }
            if (TempString.Contains(",C"))
            {
                Command.IsOK = false;
                Command.Errors += " Connection error - File Name Resolve (template in) failed. Invalid create connection parameter. Only \"CC\" is allowed.\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Invalid create connection parameter. Only \"CC\" is allowed.");
                return false;
            }
            // DELIMITED unless the FIX layout below changes it.
            TMConn.Type = "DELIMITED";
            // The remaining text is the layout: TAB, COMMA, SEMICOLUMN or PIPE; DEL'x' for any
            // other single-character delimiter; or FIX'n,n,...' for fixed widths.
            switch (TempString.ToUpper())
            {
                case ("TAB"):
                    TMConn.Delimiter = "\t";
                    break;
                case ("COMMA"):
                    TMConn.Delimiter = ",";
                    break;
                case ("SEMICOLUMN"):
                    TMConn.Delimiter = ";";
                    break;
                case ("PIPE"):
                    TMConn.Delimiter = "|";
                    break;
                default:
                    // DEL'#' is exactly six characters long and uses # as the delimiter.
                    if (TempString.ToUpper().Trim().EndsWith("'") && TempString.ToUpper().Trim().StartsWith("DEL'") && TempString.ToUpper().Trim().Length == 6)
                    {
                        TMConn.Delimiter = TempString.Substring(4, 1);
                    }
                    else
                    {
                        // FIX'5,10,3' gives the widths 5, 10 and 3. Each must convert to a
                        // positive integer.
                        if (TempString.ToUpper().Trim().EndsWith("'") && TempString.ToUpper().Trim().StartsWith("FIX'"))
                        {
                            try
                            {
                                FieldLength = TempString.Substring(4, TempString.Length - 5).Split(',');
                                if (FieldLength.Length == 0)
                                {
                                    Command.IsOK = false;
                                    Command.Errors += " Connection error - File Name Resolve (template in) failed. Field length error.At least one field must be defined.\r\n";
                                    Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Field length error.At least one field must be defined.");
                                    return false;
                                }
                                TMConn.Type = "FIX";
                                int c = 0;
                                foreach (string S in FieldLength)
                                {
                                    try
                                    {
                                        c = Convert.ToInt32(S.Trim());
                                        if (c <= 0)
                                        {
                                            Command.IsOK = false;
                                            Command.Errors += " Connection error - File Name Resolve (template in) failed. Field length value "+S+" is not valid. Must be positive integer." + FieldLength[c].Trim() + "\r\n";
                                            Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Field length value "+S+" is not valid. Must be positive integer." + FieldLength[c].Trim());
                                            return false;
                                        }
                                    }
                                    catch
                                    {
                                        Command.IsOK = false;
                                        Command.Errors += " Connection error - File Name Resolve (template in) failed. Field length error." + FieldLength[c].Trim() + "\r\n";
                                        Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Field length error." + FieldLength[c].Trim());
                                                return false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Command.IsOK = false;
                                Command.Errors += " Connection error - File Name Resolve (template in) failed. Field length error." + ex.Message + "\r\n";
                                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Field length error." + ex.Message);
                                return false;
                            }
                            
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " Connection error - File Name Resolve (template in) failed. Template with " + TempString.ToUpper() + " not recongnized.\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "File Name Resolve (template in) failed. Template with " + TempString.ToUpper() + " not recongnized ");
                            return false;
                        }
                        }
                    break;
                    
            }
            // Delimited: NoFields fields named FIELD0, FIELD1 and so on, without positions.
            if (TMConn.Type == "DELIMITED")
            {
                TMConn.Count = NoFields;
                TMConn.FieldArray = new TMField[NoFields];
                TMConn.Fields.Clear();
                TMField TF;
                for (int i = 0; i < NoFields; i++)
                {
                    TF = new TMField();
                    TF.Name = "FIELD" + i.ToString();
                    TMConn.FieldArray[i] = TF;
                    TMConn.Fields.Add(TF);
                }
            }
            else
            {
                // Fixed: one field per width, with 1-based inclusive positions. Widths 5, 10 and 3
                // give FIELD0 1-5, FIELD1 6-15 and FIELD2 16-18. The count from the name is not
                // used here.
                TMConn.Count = FieldLength.Length;
                TMConn.FieldArray = new TMField[FieldLength.Length];
                TMConn.Fields.Clear();
                int St = 1;
                int En = 0;
                TMField TF;
                for (int i = 0; i < FieldLength.Length; i++)
                {
                    TF = new TMField();
                    TF.Name = "FIELD" + i.ToString();
                    TF.Start = St;
                    En =En + Convert.ToInt32(FieldLength[i]);
                    TF.End = En;
                    St =En + 1;
                    TF.Length = Convert.ToInt32(FieldLength[i]);
                    TMConn.FieldArray[i] = TF;
                    TMConn.Fields.Add(TF);
                }
            }
            // In both layouts the data file is the connection string.
            TMConn.ConnectionString = INFileName;
            // The profile is written and the connection marked permanent only with ,CC.
            if (CreateProfile)
            {
                TMConn.SaveProfile();
                TMConn.Permanent = true;
            }
            return true;
        }
        /// <summary>
        /// Reads a code page from a bracketed suffix of the name. data.txt(CP-1252) yields the
        /// encoding whose code page is 1252, compared against every entry of Encoding.GetEncodings.
        /// </summary>
        private Encoding ResolveEncodingFromFileName(string INFileName)
        {
            // The suffix must end the name, and its ) must lie more than five characters after the
            // first (. A short suffix such as (CP1) is therefore ignored and the default encoding
            // returned.
            if (INFileName.EndsWith(")") && INFileName.Contains("(") && INFileName.IndexOf("(") + 5 < INFileName.LastIndexOf(")"))
            {
                string Temp = INFileName.Substring(INFileName.IndexOf("(")).Trim().ToUpper();
                string Temp1 = Temp;
                // Removes C, P, spaces, brackets and - from the suffix, which normally leaves only
                // digits: (CP-1252) becomes 1252.
                Temp = Temp.Replace("C", "");
                Temp = Temp.Replace("P", "");
                Temp =Temp.Replace(" ", "");
                Temp =Temp.Replace("(", "");
                Temp = Temp.Replace("-", "");
                Temp = Temp.Replace(")", "").Trim();
                EncodingInfo encodingInfo;
                Encoding encoding;  
                 EncodingInfo[] TempEncodings=Encoding.GetEncodings();
                 int j = 0;
                 while (j<TempEncodings.Length)
                {
                    encodingInfo = TempEncodings[j];
                    encoding = encodingInfo.GetEncoding();  
                    if(encodingInfo.CodePage.ToString().Trim()==Temp) return encoding;
                    j++;
                }
                 // An unknown code page is reported, and the default encoding is still returned.
                 Command.IsOK=false;
                Command.Errors+=" Connection error - Invalid File Encoding "+Temp1+"\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.FromInd, -1, "TM0001", "Invalid File Encoding " + Temp1);
            }
            // Also the result when there is no suffix. CheckFileSection reads the default encoding
            // as no suffix given.
            return System.Text.Encoding.Default;
        }
        ///<summary>Checks the parameter section. Identifies command and calls the appropriate procedures. This is used from the ParseQuery procedure.</summary>
        private void CheckParameterSection()
        {
            try
            {
                // Dispatches on the command. Under late binding the checks that look fields up in
                // the connection are skipped, because no connection was loaded. TMVJOIN, TMFILE,
                // ERROR, REPORT and variable checks still run, and TMDIRECTORY has no check.
                switch (Command.Command)
                {
                    case ("SELECT"):
                        if (LateBinding) return;
                        CheckParametersSELECT();
                        break;
                    case ("TMDEDUP"):
                    case ("TMHSPLIT"):
                    case ("TMKEEP"):
                        if (LateBinding) return;
                        CheckParametersGENERIC();
                        break;
                    case ("DELETE"):
                        if (LateBinding) return;
                        CheckParametersDELETE();
                        break;
                    case ("UPDATE"):
                        if (LateBinding) return;
                        CheckParametersUPDATE();
                        break;
                    case ("INSERT"):
                        if (LateBinding) return;
                        CheckParametersINSERT();
                        break;
                    case ("TMVJOIN"):
                        CheckParametersTMVJOIN();
                        break;
                   case ("TMFILE"):
                        CheckParametersTMFILE();
                        break;
                    case ("TMDIRECTORY"):
                        break;
                    case ("ERROR"):
                    case ("REPORT"):
                        CheckParametersErrorAndReport();
                        break;
                    case ("STRING"):
                    case ("INT"):
                    case ("LONG"):
                    case ("DECIMAL"):
                    case ("DATETIME"):
                    case ("CHAR"):
                    case ("BOOL"):
                    case ("_"):
                        CheckParametersTMVariable();
                        break;
                    default:
                        break;
                }
                // Any check that met an expression sets FunctionExists, and all expressions are
                // then compiled together. AreFunctionsOK either returns true or throws, and a
                // throw lands in the catch below as a parameter error.
                if (Command.FunctionExists)
                {
                    if (Command.IsOK)
                    {
                        if (!AreFunctionsOK())
                        {
                            Command.IsOK = false;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors+=" Parametr(s) error - "+ex.Message+"\r\n";
                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0001", "Check Parameters procedure failed." + ex.Message);
            }
        }
        ///<summary>Checks the "ErrorAndReport" parameter section. This is used by CheckParameterSection procedure.</summary>
        private void CheckParametersErrorAndReport()
        {
            int i = 0;
            int j = 0;
            int k = 0;
            string TempString = "";
            bool AsFound=false;
            try
            {
                // ERROR and REPORT produce exactly one output: the message.
                OutputFields = new TMOutput[1];
                OutputFields[0] = new TMOutput();
                // i is the length of a TOP/OFFSET prefix. An empty message is rejected, and any
                // prefix is rejected by the next check, so any TOP or OFFSET is an error here.
                i = CheckTopAndOffset();
                if (Command.Parameters.Trim().Substring(i, Command.Parameters.Trim().Length-i).Length ==0)
                    {
                        Command.IsOK=false;
                        Command.Errors +=Command.Command+" Parametr(s) error - list is empty\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " message is missing ");
                        return;
                    }
                if (i > 0)
                    {
                        if (Command.Parameters.Trim().Substring(i, Command.Parameters.Trim().Length - i).Length > 0)
                        {
                            Command.IsOK = false;
                            Command.Errors += Command.Command + " Parametr(s) error - \"Top\" and / or \"Offest\" parameters are not supported\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " \"Top\" and / or \"Offest\" parameters are not supported ");
                            return;
                        }
                    }
                    // A message wholly enclosed in double quotes, with no unescaped quote inside,
                    // is constant text: ERROR "Bad row" stores Bad row.
                    if(Command.Parameters.Trim().StartsWith("\"") && Command.Parameters.Trim().EndsWith("\""))
                    {
                        if (Command.Parameters.Trim().Length > 1)
                        {
                            if (IsConstant(Command.Parameters.Trim(), '"'))
                            {
                                AsFound = true;
                                OutputFields[0].INFieldName = "";
                                OutputFields[0].Constant = true;
                                OutputFields[0].Text = "";
                                if (Command.Parameters.Trim().Length > 2) OutputFields[0].Text = Command.Parameters.Trim().Substring(1, Command.Parameters.Trim().Length - 2);
                            }
                        }
                    }
                    if (Command.Parameters.Trim().StartsWith("'") && Command.Parameters.Trim().EndsWith("'"))
                    {
                        if (Command.Parameters.Trim().Length > 1)
                        {
                            if (IsConstant(Command.Parameters.Trim(), '\''))
                            {
                                AsFound = true;
                                OutputFields[0].INFieldName = "";
                                OutputFields[0].Constant = true;
                                OutputFields[0].Text = "";
                                if (Command.Parameters.Trim().Length > 2) OutputFields[j].Text = Command.Parameters.Trim().Substring(1, Command.Parameters.Trim().Length - 2);
                            }
                        }
                    }
                    // Anything else, such as "Row " + _RowID, is a C# expression that
                    // AreFunctionsOK compiles later.
                    if(!AsFound)
                    {
                        OutputFields[0].INFieldFunction = Command.Parameters.Trim();
                        OutputFields[0].INFieldName = "";
                        Command.FunctionExists = true;
                    }

                for (k = 0; k < OutputFields.Length; k++)
                {
                    TMOut.Add(OutputFields[k]);
                }
                
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors += " " + Command.Command + " Parametr(s) error - " + ex.Message + " " + TempString + "\r\n";
                Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0001", "Check "+Command.Command+" parameters procedure failed." + ex.Message);
            }
        }
        ///<summary>Checks the "TMVariable" parameter section. This is used by CheckParameterSection procedure.</summary>
        private void CheckParametersTMVariable()
        {
            int i = 0;
            int j = 0;
            int k = 0;
            string TempString = "";
            bool FieldFound = false;
            bool AsFound = false;
            try
            {
                // Assignments to existing variables skip TOP/OFFSET parsing. For typed definitions
                // the list starts after any prefix.
                if (Command.Command != "_") i = CheckTopAndOffset();

                if (Command.Parameters.Trim().Length == 0)
                {
                    Command.IsOK = false;
                    Command.Errors += " Variable(s) definition error - list is empty\r\n";
                    Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0003", "Variable(s) definition parameter list is missing");
                }
                else
                {
                    string OutFieldName = "";
                    // Top-level commas separate definitions: INT _a = 1, _b = 2 gives _a = 1 and
                    // _b = 2.
                    string[] Values = SplitParameters(i);
                    OutputFields = new TMOutput[Values.Length];
                    j = 0;
                    while (j < Values.Length)
                    {
                        AsFound = false;
                        OutputFields[j] = new TMOutput();
                        OutputFields[j].Index = j;
                        // Each item needs an = after at least one character and must be longer
                        // than two characters. Other items are reported, and the loop moves on.
                        if (Values[j].IndexOf("=") > 0 && Values[j].Length > 2)
                        {
                            OutFieldName = Values[j].Substring(0, Values[j].IndexOf("=")).Trim();
                            // Variable names must start with _. A name that does not stops the
                            // whole list.
                            if (!OutFieldName.StartsWith("_"))
                            {
                                Command.IsOK = false;
                                Command.Errors += " Variable(s) definition error - variable name must start with character \"_\" " + OutFieldName + " " + TempString + "\r\n";
                                Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005", "Variable must start with character \"_\" "+OutFieldName+" "+TempString);
                                break;
                            }
                            OutputFields[j].OutFieldName = OutFieldName.Trim();
                            // For an assignment, the variable must already exist in
                            // BatchVariables.
                            if (Command.Command == "_")
                            {
                                if (BatchVariables == null)
                                {
                                    Command.IsOK = false;
                                    Command.Errors += " Variable(s) definition error - variable " + OutFieldName + " unknown (No. var = 0)." + TempString + "\r\n";
                                    Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005", "Variable  " + OutFieldName + " unknown (No. var = 0)." + TempString);
                                    break;
                                }
                                if (!BatchVariables.Exists(OutFieldName.Trim()))
                                {
                                    Command.IsOK = false;
                                    Command.Errors += " Variable(s) definition error - variable " + OutFieldName + " unknown (No. var = " + BatchVariables.Count.ToString() + ")" + TempString + "\r\n";
                                    Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005","Variable  " + OutFieldName + " unknown(No. var = "+BatchVariables.Count.ToString()+")"+TempString);
                                    break;
                                }

                            }
                            else
                            {
                                // For a definition, the name must not exist yet. An existing name
                                // is reported and the item skipped.
                                if (!AsFound && TempString.Trim().Length==0)
                                {
                                    if (BatchVariables == null || !BatchVariables.Exists(OutFieldName))
                                    {
                                        OutputFields[j].OutFieldInd = j;
                                        OutputFields[j].OutFieldName = OutFieldName;
                                        AsFound = true;
                                    }
                                }
                                if (!AsFound)
                                {
                                
                                    Command.IsOK = false;
                                    Command.Errors += " Variable(s) definition error - variable already defined " + OutFieldName + " " + TempString + "\r\n";
                                    Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005", "Variable already defined " + OutFieldName + " " + TempString);
                                    j++;
                                    continue;
                                }
                            }
                            AsFound = false;
                            // Continues with the value text after the first =.
                            Values[j] = Values[j].Substring(Values[j].IndexOf("=") + 1, Values[j].Length - (Values[j].IndexOf("=") + 1)).Trim();
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " Variable(s) definition error - Invalid Parameter " + Values[j] + "\r\n";
                            Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005", "Invalid Parameter " + Values[j]);
                            j++;
                            continue;
                        }
                        
                        // Quoted values are constants, and their text without the quotes goes to
                        // Text.
                        if (Values[j].StartsWith("\"") && Values[j].EndsWith("\""))
                        {
                            if (Values[j].Length > 1)
                            {
                                if (IsConstant(Values[j], '"'))
                                {
                                    AsFound = true;
                                    OutputFields[j].Constant = true;
                                    OutputFields[j].Text = "";
                                    if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                }
                            }
                        }
                        if (Values[j].StartsWith("'") && Values[j].EndsWith("'"))
                        {
                            if (Values[j].Length > 1)
                            {
                                if (IsConstant(Values[j], '\''))
                                {
                                    AsFound = true;
                                    OutputFields[j].Constant = true;
                                    OutputFields[j].Text = "";
                                    if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                }
                            }
                        }
                        // @FIELDn reads input field n from the connection. @FIELD2 gives
                        // INFieldInd 2 and, when that field has a name, its upper-case name.
                        if (Values[j].ToUpper().StartsWith("@FIELD") && Values[j].IndexOf(".") < 1 && Values[j].IndexOf("(") < 1 && Values[j].IndexOf("+") < 1)
                        {
                            if (Values[j].Length > 3)
                            {
                                OutputFields[j].Constant = false;
                                OutputFields[j].Text = "";
                                OutputFields[j].INFieldInd = Convert.ToInt32(Values[j].Substring(6, Values[j].Length - 6));
                                if (OutputFields[j].INFieldInd > TMConn.FieldArray.Length)
                                {
                                    TempString = TempString + "\r\nField " + Values[j] + " out of range";
                                    Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0007","Field "+Values[j]+" out of range");
                                }

                                if (TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().Length > 0) OutputFields[j].INFieldName = TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().ToUpper();
                                if (TempString.Trim().Length == 0)
                                {
                                    AsFound = true;
                                }
                            }
                            else
                            {
                                TempString += "\r\nField index missing";
                                Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0007", "Field index missing");
                            }
                        }
                        if (!AsFound)
                        {

                            // Aggregate wrappers are removed first. COUNT(...) is accepted as it
                            // is; other aggregates continue with their inner text.
                            Values[j] = ProcessAggregate(Values[j], OutputFields[j]);
                            if (OutputFields[j].IsAggregate)
                            {
                                if (OutputFields[j].Aggregate.Type == 0) AsFound = true;
                             }
                            // Any of ( + . _ * / - after the first character marks a C#
                            // expression, compiled later. A leading sign does not count, so INT _x
                            // = -5 stays a constant while INT _x = 2-1 is an expression.
                            if (Values[j].IndexOf("(") > 0 || Values[j].IndexOf("+") > 0 || Values[j].IndexOf(".") > 0
                                    || Values[j].IndexOf("_") > 0 || Values[j].IndexOf("*") > 0  || Values[j].IndexOf("/") > 0 || Values[j].IndexOf("-") > 0)
                            {
                                OutputFields[j].INFieldFunction = Values[j];
                                if (TempString.Trim().Length == 0)
                                {
                                    AsFound = true;
                                    Command.FunctionExists = true;
                                }
                            }
                            else
                            {
                                // With a connection loaded, a bare value must be a field name,
                                // compared without regard to case.
                                if (TMConn.FieldArray != null)
                                {
                                    FieldFound = false;
                                    k = 0;
                                    while (k < TMConn.FieldArray.Length && !FieldFound)
                                    {
                                        if (TMConn.FieldArray[k].Name.ToUpper() == Values[j].ToUpper())
                                        {
                                            OutputFields[j].INFieldInd = k;
                                            OutputFields[j].INFieldName = Values[j];
                                            FieldFound = true;
                                            AsFound = true;
                                        }
                                        k++;
                                    }
                                }
                                else
                                {
                                    // Without a connection, the value is checked against the
                                    // declared type. INT, LONG and DECIMAL parse with the current
                                    // culture and NumberStyles.Number, and a parse failure throws
                                    // to the catch below. Unquoted STRING and DATETIME values are
                                    // errors, while CHAR and BOOL values fall through unresolved.
                                    switch (Command.Command.Trim())
                                    {
                                        case "STRING":
                                            Command.IsOK = false;
                                            Command.Errors += "String variable value " + Values[j] + " invalid. Constant must be in double quotes." + TempString + "\r\n";
                                            Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005","String variable definiton "+Values[j]+" invalid. Constant must be in double quotes."+TempString);
                                            break;
                                        case "INT":
                                            Int32.Parse(Values[j], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
                                            AsFound = true;
                                            OutputFields[j].Constant = true;
                                            OutputFields[j].Text = Values[j];
                                            break;
                                        case "LONG":
                                            Int64.Parse(Values[j], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
                                            AsFound = true;
                                            OutputFields[j].Constant = true;
                                            OutputFields[j].Text = Values[j];
                                            break;
                                        case "DECIMAL":
                                            decimal.Parse(Values[j], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
                                            AsFound = true;
                                            OutputFields[j].Constant = true;
                                            OutputFields[j].Text = Values[j];
                                            break;
                                        case "DATETIME":
                                            Command.IsOK = false;
                                            Command.Errors += "DateTime variable value " + Values[j] + " invalid. Constant must be in double quotes." + TempString + "\r\n";
                                            Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005","DateTime variable definiton "+Values[j]+" invalid. Constant must be in double quotes." + TempString);
                                            break;
                                        // An _ assignment with no operator is also taken as an
                                        // expression.
                                        case "_":
                                            OutputFields[j].INFieldFunction = Values[j];
                                            if (TempString.Trim().Length == 0)
                                            {
                                                AsFound = true;
                                                Command.FunctionExists = true;
                                            }
                                            break;
                                    }
                                
                                }
                            }
                        }
                        // Any item still unresolved is reported, and the loop goes on with the
                        // next one.
                        if (!AsFound)
                        {
                            Command.IsOK = false;
                            Command.Errors += "Variable(s) definition error. Value " + Values[j] + " is invalid." + TempString + "\r\n";
                            Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0005", "Variable(s) definition error. Value " + Values[j] + " is invalid." + TempString);
                            
                        }
                        j++;
                    }

                    // All outputs are added in list order, including those that failed.
                    for (k = 0; k < OutputFields.Length; k++)
                    {
                        TMOut.Add(OutputFields[k]);
                    }
                }
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors += " Variable(s) definition error - " + ex.Message + " " + TempString + "\r\n";
                Command.AddStructuredError(0, "Parser", "Variable", Command.ParametersInd, -1, "VD0001", "VariableCheckParameters Procedure Failed." + ex.Message);
            }
        }
        ///<summary> Checks the "TMFILE" parameter. This is used by CheckParameterSection procedure.</summary>
        private void CheckParametersTMFILE()
        {
            string[] ParameterValues;
            string Temp = "";
            int i = 0;
            // Parameters is the comma list between TMFILE and FROM, e.g. COPY,OVERWRITE. The first
            // item names the action, which is stored in CommandPlus.
            ParameterValues = SplitParameters(0);
            if (ParameterValues.Length == 0)
            {
                Command.IsOK = false;
                Command.Errors+=" TMFILE Parametr(s) error - list is empty. List must contain at least action parameter (DELETE, COPY ...)\r\n";
                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " list is empty. List must contain at least action parameter (DELETE, COPY, MOVE ...) ");
            }
            else
            {
                Command.CommandPlus = ParameterValues[0].ToUpper().Trim();
                switch (ParameterValues[0].ToUpper().Trim())
                {
                    // DELETE takes no further items.
                    case "DELETE":
                        if (ParameterValues.Length > 1)
                        {
                            Command.IsOK = false;
                            i = 1;
                            while (i < ParameterValues.Length)
                            {
                                if (i == 1) Temp = ParameterValues[i];
                                else Temp = Temp + "," + ParameterValues[i];
                                i++;
                            }
                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " "+ParameterValues[0].ToUpper() + " does not support "+Temp+" parameter(s)");
                        }
                        return;
                    // COPY accepts only an optional OVERWRITE. Any longer list is rejected by the
                    // check that follows.
                    case "COPY":
                        bool Found;
                        if (ParameterValues.Length > 1)
                        {
                            if (ParameterValues.Length == 2)
                            {
                                if (ParameterValues[1].ToUpper() == "OVERWRITE") Found = true;
                                else Found = false;
                            }
                            else Found = true;
                            if (!Found)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed ");
                                return;
                            }
                        }
                        if (ParameterValues.Length > 2)
                        {


                            i = 1;
                            while (i < ParameterValues.Length)
                            {
                                if (i == 1) Temp = ParameterValues[i];
                                else Temp = Temp + "," + ParameterValues[i];
                                i++;
                            }
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s)");
                            return;

                        }
                        // The target comes from From. ' a.txt INTO outdir' gives Into outdir and
                        // From ' a.txt'. When outdir is an existing folder, the source file name
                        // is appended after a separator.
                        if (Command.From.ToUpper().Contains(" INTO "))
                        {
                            // IntoInd here is the position within From just after ' INTO ', not a
                            // position in the statement.
                            Command.IntoInd = Command.From.ToUpper().IndexOf(" INTO ") + 6;
                            Command.Into = Command.From.Substring(Command.IntoInd).Trim();
                            Command.From = Command.From.Substring(0, Command.IntoInd - 6);
                            if (Directory.Exists(Command.Into.Trim()))
                            {
                                FileInfo Source = new FileInfo(Command.From.Trim());
                                if (Command.Into.EndsWith(Path.DirectorySeparatorChar.ToString())) Command.Into = Command.Into + Source.Name;
                                else Command.Into = Command.Into + Path.DirectorySeparatorChar + Source.Name;
                            }
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - for " + ParameterValues[0].ToUpper() + " destination file is missing (\" INTO\") does not exist \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() +" "+ParameterValues[0].ToUpper() + " destination file is missing (\" INTO\") does not exist ");
                            return;
                        }
                        break;
                   // MOVE follows the same rules as COPY.
                   case "MOVE":
                        if (ParameterValues.Length > 1)
                        {
                            if (ParameterValues.Length == 2)
                            {
                                if (ParameterValues[1].ToUpper() == "OVERWRITE") Found = true;
                                else Found = false;
                            }
                            else Found = true;
                            if (!Found)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed ");
                                return;
                            }
                        }
                        if (ParameterValues.Length > 2)
                        {

                            Command.IsOK = false;
                            i = 1;
                            while (i < ParameterValues.Length)
                            {
                                if (i == 1) Temp = ParameterValues[i];
                                else Temp = Temp + "," + ParameterValues[i];
                                i++;
                            }
                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s)");
                            return;

                        }
                        if (Command.From.ToUpper().Contains(" INTO "))
                        {
                            Command.IntoInd = Command.From.ToUpper().IndexOf(" INTO ") + 6;
                            Command.Into = Command.From.Substring(Command.IntoInd).Trim();
                            Command.From = Command.From.Substring(0, Command.IntoInd - 6);
                            if (Directory.Exists(Command.Into.Trim()))
                            {
                                FileInfo Source = new FileInfo(Command.From.Trim());
                                if (Command.Into.EndsWith(Path.DirectorySeparatorChar.ToString())) Command.Into = Command.Into + Source.Name;
                                else Command.Into = Command.Into + Path.DirectorySeparatorChar + Source.Name;
                            }
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - for " + ParameterValues[0].ToUpper() + " destination file is missing (\" INTO\") does not exist \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() +" "+ ParameterValues[0].ToUpper() + " destination file is missing (\" INTO\") does not exist ");
                            return;
                        }
                        break;
                    // RENAME accepts OVERWRITE and needs INTO, but the target is not extended with
                    // the source name.
                    case "RENAME":
                        if (ParameterValues.Length > 1)
                        {
                            if (ParameterValues.Length == 2)
                            {
                                if (ParameterValues[1].ToUpper() == "OVERWRITE") Found = true;
                                else Found = false;
                            }
                            else Found = true;
                            if (!Found)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed ");
                                return;
                            }
                        }
                        if (ParameterValues.Length > 2)
                        {
                            i = 1;
                            while (i < ParameterValues.Length)
                            {
                                if (i == 1) Temp = ParameterValues[i];
                                else Temp = Temp + "," + ParameterValues[i];
                                i++;
                            }
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s)");
                            return;

                        }
                        if (Command.From.ToUpper().Contains(" INTO "))
                        {
                            Command.IntoInd = Command.From.ToUpper().IndexOf(" INTO ") + 6;
                            Command.Into = Command.From.Substring(Command.IntoInd).Trim();
                            Command.From = Command.From.Substring(0, Command.IntoInd - 6);
                                
                           
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - for " + ParameterValues[0].ToUpper() + " destination file is missing (\" INTO\") does not exist \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " destination file is missing (\" INTO\") does not exist ");
                            return;
                        }
                        break;
                    // CREATE accepts only OVERWRITE and needs no INTO.
                    case "CREATE":
                        if (ParameterValues.Length > 1)
                        {
                            if (ParameterValues.Length == 2)
                            {
                                if (ParameterValues[1].ToUpper() == "OVERWRITE") Found = true;
                                else Found = false;
                            }
                            else Found = true;
                            if (!Found)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " After " + ParameterValues[0].ToUpper() + " only OVERWRITE is allowed ");
                                return;
                            }
                        }
                        if (ParameterValues.Length > 2)
                        {
                            i = 1;
                            while (i < ParameterValues.Length)
                            {
                                if (i == 1) Temp = ParameterValues[i];
                                else Temp = Temp + "," + ParameterValues[i];
                                i++;
                            }
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s)");
                            return;

                        }
                        break;
                    // SPLIT needs FILES(n) or LINES(n), optionally followed by HEADER(ADD) or
                    // HEADER(SKIP). INTO is optional. SPLIT,FILES(4) gives CountIsNoFiles true and
                    // Count 4.
                    case "SPLIT":
                        if (ParameterValues.Length > 1)
                        {

                            if (ParameterValues[1].ToUpper().Trim().StartsWith("FILES")) Found = true;
                            else Found = ParameterValues[1].ToUpper().Trim().StartsWith("LINES");
                            if (!Found)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " second parameters must be FILES or LINES \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() +" "+ ParameterValues[0].ToUpper() + " second parameters must be FILES or LINES ");
                                return;
                            }
                            // Rejected only when there is neither a ( nor a trailing ). The next
                            // test then needs at least one character between the brackets, so
                            // FILES() fails.
                            if (!ParameterValues[1].Contains("(") && !ParameterValues[1].Trim().EndsWith(")"))
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " number of FILES /LINES must in brackets \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() +" "+ ParameterValues[0].ToUpper() + " number of FILES /LINES must in brackets ");
                                return;
                            }
                            else
                            {
                                if (ParameterValues[1].LastIndexOf(")") >= ParameterValues[1].IndexOf("(") + 2)
                                {
                                    Temp = ParameterValues[1].Substring(ParameterValues[1].IndexOf("(") + 1, ParameterValues[1].LastIndexOf(")") - ParameterValues[1].IndexOf("(") - 1);
                                    try
                                    {
                                        Command.TMFSplit = new TMSplitFile();
                                        if (ParameterValues[1].ToUpper().Trim().StartsWith("FILES")) Command.TMFSplit.CountIsNoFiles = true;
                                        else Command.TMFSplit.CountIsNoFiles = false;
                                        // Count must convert to a 64-bit integer. A failure is
                                        // reported with the bracket message.
                                        Command.TMFSplit.Count = Convert.ToInt64(Temp.Trim());
                                    }
                                    catch 
                                    {
                                        Command.IsOK = false;
                                        Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " number of FILES /LINES must in brackets \r\n";
                                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() +" "+ ParameterValues[0].ToUpper() + " number of FILES /LINES must in brackets ");
                                        return;
                                    }
                                }
                                else
                                {
                                    Command.IsOK = false;
                                    Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " number of FILES /LINES must in brackets \r\n";
                                    Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() +" "+ ParameterValues[0].ToUpper() + " number of FILES /LINES must in brackets ");
                                    return;
                                }
                                
                            }
                            if (ParameterValues.Length > 2)
                            {
                                if (ParameterValues[2].ToUpper().Trim() != "HEADER(ADD)" && ParameterValues[2].ToUpper().Trim() != "HEADER(SKIP)")
                                {
                                    Command.IsOK = false;
                                    i = 2;
                                    while (i < ParameterValues.Length)
                                    {
                                        if (i == 2) Temp = ParameterValues[i];
                                        else Temp = Temp + "," + ParameterValues[i];
                                        i++;
                                    }
                                    Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                                    Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s)");
                                    return;
                                }
                                // HEADER(ADD) sets FirstLineIsHeaderCopyIt; HEADER(SKIP) sets
                                // FirstLineIsHeaderSkipIt.
                                if (ParameterValues[2].ToUpper().Trim() == "HEADER(ADD)") Command.TMFSplit.FirstLineIsHeaderCopyIt = true;
                                else Command.TMFSplit.FirstLineIsHeaderSkipIt = true;
                            }
                            if (ParameterValues.Length > 3)
                            {

                                Command.IsOK = false;
                                i = 3;
                                while (i < ParameterValues.Length)
                                {
                                    if (i == 3) Temp = ParameterValues[i];
                                    else Temp = Temp + "," + ParameterValues[i];
                                    i++;
                                }
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s)");
                                return;
                            }
                            if (Command.From.ToUpper().Contains(" INTO "))
                            {
                                Command.IntoInd = Command.From.ToUpper().IndexOf(" INTO ") + 6;
                                Command.Into = Command.From.Substring(Command.IntoInd).Trim();
                                Command.From = Command.From.Substring(0, Command.IntoInd - 6);
                            }
                        }
                        else
                        {
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " second parameters must be FILES or LINES \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() +" "+ ParameterValues[0].ToUpper() + " second parameters must be FILES or LINES ");
                            return;
                        }
                        break;
                    // JOIN options: HEADER sets FirstLineIsHeader and REMOVE sets
                    // RemoveComponents. Both may be given, in either order, and any option sets
                    // TextFile. Without options, TMFJoin keeps its defaults.
                    case "JOIN":
                        Command.TMFJoin = new TMJoinFile();
                        if (ParameterValues.Length == 2)
                        {
                            Command.TMFJoin.TextFile = true;
                            if (ParameterValues[1].ToUpper().Trim() != "HEADER" && ParameterValues[1].ToUpper().Trim() != "REMOVE")
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " second parameters must be HEADER or REMOVE \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  Command.Command.ToUpper() +" "+ParameterValues[0].ToUpper() + " second parameters must be HEADER or REMOVE ");
                                return;
                            }
                            if (ParameterValues[1].ToUpper().Trim() != "HEADER")
                            {
                                Command.TMFJoin.FirstLineIsHeader = false;
                                Command.TMFJoin.RemoveComponents = true;
                            }
                            else
                            {
                                Command.TMFJoin.FirstLineIsHeader = true;
                                Command.TMFJoin.RemoveComponents = false;
                            }
                        }
                        if (ParameterValues.Length == 3)
                        {
                            Command.TMFJoin.TextFile = true;
                            if ((ParameterValues[1].ToUpper().Trim() != "HEADER" || ParameterValues[2].ToUpper().Trim() != "REMOVE")
                                && (ParameterValues[2].ToUpper().Trim() != "HEADER" || ParameterValues[1].ToUpper().Trim() != "REMOVE"))
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " second and third parameter can be HEADER and REMOVE only \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  Command.Command.ToUpper() +" "+ParameterValues[0].ToUpper() + " second and third parameters can be HEADER or REMOVE only ");
                                return;
                            }
                            Command.TMFJoin.FirstLineIsHeader = true;
                            Command.TMFJoin.RemoveComponents = true;
                        }
                        if (ParameterValues.Length > 3)
                        {
                            Command.IsOK = false;
                            i = 3;
                            while (i < ParameterValues.Length)
                            {
                                if (i == 3) Temp = ParameterValues[i];
                                else Temp = Temp + "," + ParameterValues[i];
                                i++;
                            }
                            Command.IsOK = false;
                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s) \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " " + ParameterValues[0].ToUpper() + " does not support " + Temp + " parameter(s)");
                            return;
                        }
                        if (Command.From.ToUpper().Contains(" INTO "))
                        {
                            Command.IntoInd = Command.From.ToUpper().IndexOf(" INTO ") + 6;
                            Command.Into = Command.From.Substring(Command.IntoInd).Trim();
                            Command.From = Command.From.Substring(0, Command.IntoInd - 6);
                        }
                        break;
                    // INSERTLF takes a type (FIXED gives Type 0, DELIMITED Type 1), a positive
                    // length, and then either FIRST(n)/LAST(n) or a one-character quoted
                    // delimiter, e.g. INSERTLF,FIXED,80,LAST(2). INTO is required and names the
                    // destination.
                    case "INSERTLF":
                        Command.TMInsertLF = new TMInsertDelimiter();
                        if (ParameterValues.Length > 1)
                        {
                            if (ParameterValues[1].ToUpper() == "FIXED") Found = true;
                            else Found = ParameterValues[1].ToUpper() == "DELIMITED";
                            if (!Found)
                            {
                                Command.Errors += " TMFILE Parametr(s) error - INSERTLF must be followed by \",Fixed\" or \",Delimited\" parameter \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", "INSERTLF must be followed by \",Fixed\" or \",Delimited\" parameter");
                                return;
                            }
                            if (ParameterValues[1].ToUpper() == "FIXED") Command.TMInsertLF.Type = 0;
                            else Command.TMInsertLF.Type = 1;
                            // The length must follow the type.
                            if (ParameterValues.Length < 3)
                            {
                                Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[1] + " must be followed by length parameter (positive integer) \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  ParameterValues[1] + " must be followed by length parameter (positive integer)");
                                return;
                            }
                            try
                            {
                                Command.TMInsertLF.Length = Convert.ToInt32((ParameterValues[2]));
                                if (Command.TMInsertLF.Length <= 0)
                                {
                                    Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[1] + " must be followed by length parameter (positive integer) \r\n";
                                    Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  ParameterValues[1] + " must be followed by length parameter (positive integer)");
                                    return;
                                }
                            }
                            catch
                            {
                                Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[1] + " must be followed by length parameter (positive integer) \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", ParameterValues[1] + " must be followed by length parameter (positive integer)");
                                return;
                            }
                            switch (Command.TMInsertLF.Type)
                            {
                                case (0):
                                    // For FIXED, the fourth item must be FIRST(...) or LAST(...),
                                    // and nothing may follow it.
                                    if (ParameterValues.Length > 4 || (!ParameterValues[3].ToUpper().StartsWith("LAST(") && !ParameterValues[3].ToUpper().StartsWith("FIRST(")) || !ParameterValues[3].ToUpper().EndsWith(")"))
                                    {
                                        Command.Errors += " TMFILE Parametr(s) error -  After \"Length\" parameter only Last(...) or First(...) parameter is allowed \r\n";
                                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", " After \"Length\" parameter only Last(...) or First(...) parameter is allowed ");
                                        return;
                                    }
                                    try
                                    {
                                        // n is the text between the first ( and the last ).
                                        // LAST(2) gives ExcludeNoChars 2, and n must be 0 or more.
                                        Command.TMInsertLF.ExcludeNoChars = Convert.ToInt32((ParameterValues[3].Substring(ParameterValues[3].IndexOf("(") + 1, ParameterValues[3].LastIndexOf(")") - ParameterValues[3].IndexOf("(") - 1)));

                                        if (Command.TMInsertLF.ExcludeNoChars < 0)
                                        {
                                            Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[4] + " must contain positive integer in brackets \r\n";
                                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  ParameterValues[1] + " must be followed by length parameter (positive integer)");
                                            return;
                                        }
                                    }
                                    catch
                                    {
                                        Command.Errors += " TMFILE Parametr(s) error - " + ParameterValues[4] + " must contain positive integer in brackets \r\n";
                                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", ParameterValues[1] + " must be followed by length parameter (positive integer)");
                                        return;
                                    }
                                    break;
                                case (1):
                                    // The delimiter must be a quoted character, three characters
                                    // in all, or four when it is a backslash escape.
                                    if (ParameterValues.Length > 4 || ParameterValues[3].Length > 4 || ParameterValues[3].Length < 3 || !ParameterValues[3].StartsWith("\"") || !ParameterValues[3].EndsWith("\""))
                                    {
                                        Command.Errors += " TMFILE Parametr(s) error -  After \"Length\" only delimiter, in double quotes, is allowed. Delimiter must be single character. Use \"\\\" as special character prefix. \r\n";
                                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", " After \"Length\" only delimiter, in double quotes, is allowed. It must be single character. Use \"\\\" as special character prefix. ");
                                        return;
                                    }
                                    try
                                    {

                                        // Backslash escapes map to control characters (\t, \0, \a,
                                        // \b, \f, \n, \r, \v) or to the single quote. Any other
                                        // pair leaves two characters, so Convert.ToChar throws and
                                        // the catch reports it.
                                        if (ParameterValues[3].StartsWith("\"\\"))
                                        {
                                            switch (ParameterValues[3].Substring(1, ParameterValues[3].Length - 2))
                                            {
                                                case ("\\t"):
                                                    Command.TMInsertLF.Delimiter = '\t';
                                                    break;
                                                case ("\\0"):
                                                    Command.TMInsertLF.Delimiter = '\0';
                                                    break;
                                                case ("\\'"):
                                                    Command.TMInsertLF.Delimiter = '\'';
                                                    break;
                                                case ("\\a"):
                                                    Command.TMInsertLF.Delimiter = '\a';
                                                    break;
                                                case ("\\b"):
                                                    Command.TMInsertLF.Delimiter = '\b';
                                                    break;
                                                case ("\\f"):
                                                    Command.TMInsertLF.Delimiter = '\f';
                                                    break;
                                                case ("\\n"):
                                                    Command.TMInsertLF.Delimiter = '\n';
                                                    break;
                                                case ("\\r"):
                                                    Command.TMInsertLF.Delimiter = '\r';
                                                    break;
                                                case ("\\v"):
                                                    Command.TMInsertLF.Delimiter = '\v';
                                                    break;
                                                default:
                                                    Command.TMInsertLF.Delimiter = Convert.ToChar((ParameterValues[3].Substring(1, ParameterValues[3].Length - 2)));
                                                    break;
                                            }
                                        }
                                        else Command.TMInsertLF.Delimiter = Convert.ToChar((ParameterValues[3].Substring(1, ParameterValues[3].Length - 2)));
                                    }
                                    catch
                                    {
                                        Command.Errors += " TMFILE Parametr(s) error -  After \"Length\" only delimiter is allowed. It must be single character. Use \"\\\" as special character prefix. \r\n";
                                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  " After \"Length\" only delimiter is allowed. It must be single character. Use \"\\\" as special character prefix. ");
                                        return;

                                    }
                                    break;
                            }
                            //Check for from and insert
                            if (Command.From.ToUpper().Contains(" INTO "))
                            {
                                // The source and destination names for the insertion come from the
                                // text on either side of INTO.
                                Command.IntoInd = Command.From.ToUpper().IndexOf(" INTO ") + 6;
                                Command.Into = Command.From.Substring(Command.IntoInd).Trim();
                                Command.TMInsertLF.DestinationFileName = Command.Into.Trim();
                                Command.From = Command.From.Substring(0, Command.IntoInd - 6);
                                Command.TMInsertLF.SourceFileName = Command.From.Trim();
                            }
                            else
                            {
                                Command.Errors += " TMFILE Parametr(s) error - Parameter \"into\" file is required. \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", " Parameter \"into\" file is required.");
                                return;
                            }
                        }
                        else
                        {
                            Command.Errors += " TMFILE Parametr(s) error - INSERTLF must be followed by \",Fixed\" or \",Delimited\" parameter \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", "INSERTLF must be followed by \",Fixed\" or \",Delimited\" parameter");
                            return;
                        }
                        break;
                    default:
                        { Command.IsOK = false;
                            Command.Errors+=" TMFILE Parametr(s) error - action parameter "+ParameterValues[0].ToUpper()+" is not recognized \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command.ToUpper() + " action parameter " + ParameterValues[0].ToUpper() + " is not recognized ");
                            break;
                        }
                }
            }
        }

        ///<summary> Checks the "TMJOIN" parameter. This is used by CheckParameterSection procedure.</summary>
        private void CheckParametersTMVJOIN()
        {
            int i = 0;
            int j = 0;
            bool ValidParameter = false;
            try
            {
                // A TOP/OFFSET prefix is allowed, and its length i is where the option list
                // starts.
                i = CheckTopAndOffset();

                if (Command.Parameters.Trim().Substring(i, Command.Parameters.Trim().Length - i).Length == 0)
                {
                    Command.IsOK = false;
                    Command.Errors += " TMVJoin Parametr(s) error - list is empty\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " list is empty ");
                }
                else
                {
                    // A comma delimiter ',' would be split by SplitParameters, which protects only
                    // double quotes. It is replaced by the placeholder 'CC' and restored when the
                    // options are read.
                    if (Command.Parameters.Contains("','"))
                    {
                        Command.Parameters=Command.Parameters.Replace("','", "'CC'");
                    }

                    string[] Values = SplitParameters(i);
                    if (!(Values.Length > 0))
                    {
                        Command.IsOK = false;
                        Command.Errors += " TMVJoin Parametr(s) error - list is empty. At least Marker must be specified. \r\n";
                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  Command.Command + " list is empty. At least Marker must be specified. ");
                    }
                    bool Skip = false;
                    // An optional FIRST or LAST before the marker sets the marker position;
                    // otherwise the first item is the marker.
                    if (Values[0].ToUpper().Trim() == "FIRST" || Values[0].ToUpper().Trim() == "LAST")
                    {
                        TMVjoinMarkerPosition = Values[0].ToUpper().Trim();
                        Skip = true;
                    }
                    int vl = 0;
                    if (Skip)
                    {
                        TMVJoinMarker = Values[1].Trim();
                        vl++;
                    }
                    else TMVJoinMarker = Values[0].Trim();
                    // The marker must be quoted and at least three characters long, so it holds at
                    // least one character: "HDR" gives HDR.
                    if (!TMVJoinMarker.StartsWith("\"") && !TMVJoinMarker.EndsWith("\"") || TMVJoinMarker.Length < 3)
                    {
                        Command.IsOK = false;
                        Command.Errors += " TMVJoin Parametr(s) error - marker missing or invalid. Marker must me string in double quotes. \r\n";
                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  Command.Command + " marker missing or invalid. Marker must me string in double quotes. ");
                        return;

                    }
                    TMVJoinMarker = (TMVJoinMarker.Substring(1));
                    TMVJoinMarker = TMVJoinMarker.Substring(0, TMVJoinMarker.Length - 1);
                    // Only a marker was given, so the remaining options keep their current values.
                    if (Values.Length == vl + 1) return;
                    bool Remove = false;
                    bool Separator = false;
                    bool IsCOntainsStartsEnds=false;
                    // Each further option may appear once: STARTS, ENDS or CONTAINS for where the
                    // marker sits in a line, REMOVE, or a single-quoted delimiter. Anything else
                    // stops with an error.
                    for (j = vl + 1; j < Values.Length; j++)
                    {
                        ValidParameter = false;
                        if (Values[j].ToUpper().Trim() == "STARTS" || Values[j].ToUpper().Trim() == "ENDS" || Values[j].ToUpper().Trim() == "CONTAINS")
                        {
                            if (IsCOntainsStartsEnds)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMVJoin Parametr(s) error - Line positioning (STARTS, ENDS or CONTAINS) can be specified only once \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " Line positioning (STARTS, ENDS or CONTAINS) can be specified only once ");
                                return;
                            }
                            TMVJoinMarkerLinePosition = Values[j].ToUpper().Trim();
                            IsCOntainsStartsEnds = true;
                            ValidParameter = true;
                        }
                        if (Values[j].ToUpper().Trim() == "REMOVE")
                        {
                            if (Remove)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMVJoin Parametr(s) error - REMOVE can be specified only once \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " REMOVE can be specified only once ");
                                return;
                            }
                            TMVJoinRemove = true;
                            Remove = true;
                            ValidParameter = true;
                        }
                        if (Values[j].ToUpper().Trim().StartsWith("'") || Values[j].ToUpper().Trim().EndsWith("'"))
                        {
                            if (Values[j] == "'CC'") Values[j] = "','";
                            if (Separator)
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMVJoin Parametr(s) error - Delimiter can be specified only once \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " Delimiter can be specified only once ");
                                return;
                            }
                            char[] TempValues = Values[j].ToCharArray();
                            // Accepted delimiter forms are 'x' (three characters) or a backslash
                            // pair such as '\t' (four characters).
                            if (!Values[j].Trim().EndsWith("'") || !Values[j].Trim().StartsWith("'") || Values[j].Trim().Length < 3 || Values[j].Trim().Length > 4 || (Values[j].Trim().Length == 4 && TempValues[1] != '\\'))
                            {
                                Command.IsOK = false;
                                Command.Errors += " TMVJoin Parametr(s) error - delimiter missing or invalid. Delimiter must me single quoted character or special character with backslash (\\) prefix. \r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  Command.Command + " delimiter missing or invalid. Delimiter must me single quoted character or special character with backslash (\\) prefix. ");
                                return;
                            }
                            TMVJoinUseDelimiter = true;
                            Separator = true;
                            // Only '\t' is translated. For any other backslash pair the inner text
                            // has two characters, so Convert.ToChar throws and the catch reports
                            // it.
                            if (Values[j] == "'\\t'") TMVJoinDelimiter = '\t';
                            else TMVJoinDelimiter = Convert.ToChar((Values[j].Substring(1, Values[j].Length - 2)));
                            ValidParameter = true;
                        }

                        if (!ValidParameter)
                        {
                            Command.IsOK = false;
                            Command.Errors += " TMVJoin Parametr(s) error - Invalid parameter "+Values[j]+" \r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  Command.Command + " Invalid parameter "+Values[j]);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors+=" TMVJoin Parameter(s) error -  parameters check failed. "+ex.Message+"\r\n";
                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003",  Command.Command + " parameters check failed "+ex.Message);
            }
        }

        ///<summary> Checks the "SELECT" parameter. This is used by CheckParameterSection procedure.</summary>
        private void CheckParametersSELECT()
        {
            int i = 0;
            int j = 0;
            int k = 0;
            string TempString = "";
            bool FieldFound = false;
            bool AsFound = false;
            string[] Values;
            string Field;
            string OrigField;
            try {
                // i is the length of a TOP/OFFSET prefix. For ' TOP(10) a, b' it is 8, so the
                // trimmed text from 8 is 'a, b', and the split also starts after the prefix.
                i = CheckTopAndOffset();
                
                if (Command.Parameters.Trim().Substring(i, Command.Parameters.Trim().Length-i).Length ==0)
                    {
                        Command.IsOK=false;
                        Command.Errors +=" SELECT Parametr(s) error - list is empty\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " parameters are missing ");
                    }
                else
                    {
                        Field = "";
                        Values = SplitParameters(i);
                        // SELECT * lists every connection field in order, keeps their names, and
                        // returns without any other check.
                        if (Values.Length == 1 && Values[0] == "*")
                        {
                            OutputFields = new TMOutput[TMConn.FieldArray.Length];
                            j = 0;
                            while (j < TMConn.FieldArray.Length)
                            {
                                OutputFields[j] = new TMOutput();
                                OutputFields[j].Index = j;
                                OutputFields[j].INFieldFunction = "";
                                OutputFields[j].INFieldInd = j;
                                OutputFields[j].INFieldName = TMConn.FieldArray[j].Name;
                                OutputFields[j].OriginalFieldName = TMConn.FieldArray[j].Name;
                                OutputFields[j].Constant = false;
                                TMOut.Add(OutputFields[j]);
                                j++;
                            }
                            return;
                        }
                        OutputFields = new TMOutput[Values.Length];
                        j = 0;
                        while (j < Values.Length)
                        {
                            AsFound = false;
                            Field = "";
                            OutputFields[j] = new TMOutput();
                            OrigField = "";
                            // AS sets the output name: Name.Trim() AS N stores N and continues
                            // with Name.Trim(). An alias that contains a space is reported, and
                            // the item keeps its AS text.
                            if (Values[j].ToUpper().IndexOf(" AS ") >0)
                            {
                                Field=Values[j].Substring(Values[j].ToUpper().IndexOf(" AS ") + 4).Trim();
                                if (Field.IndexOf(" ") > 0) TempString = TempString + " AS cannot have spaces";
                                else
                                {
                                    OrigField = Values[j].Substring(0, Values[j].ToUpper().IndexOf(" AS ")).Trim();
                                    Values[j] = Values[j].Substring(0, Values[j].ToUpper().IndexOf(" AS ")).Trim();
                                }
                            }

                            OutputFields[j].Index = j;
                            // Constants take the alias, possibly empty, as their name.
                            if (Values[j].StartsWith("\"") && Values[j].EndsWith("\""))
                            {
                                if (Values[j].Length > 1)
                                {
                                    if (IsConstant(Values[j],'"'))
                                    { 
                                        AsFound = true;
                                        OutputFields[j].INFieldName = Field;
                                        OutputFields[j].Constant = true;
                                        OutputFields[j].Text = "";
                                        if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                    }
                                }
                            }
                            if (Values[j].StartsWith("'") && Values[j].EndsWith("'"))
                            {
                                if (Values[j].Length > 1)
                                {
                                    if (IsConstant(Values[j],'\''))
                                    {
                                        AsFound = true;
                                        OutputFields[j].INFieldName =Field;
                                        OutputFields[j].Constant = true;
                                        OutputFields[j].Text = "";
                                        if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                    }
                                }
                            }
                            // @FIELDn needs at least one digit. The field's own name is used only
                            // when no alias was given.
                            if (Values[j].ToUpper().StartsWith("@FIELD") && Values[j].IndexOf(".") < 1 && Values[j].IndexOf("(") < 1 && Values[j].IndexOf("+") < 1)
                            {
                                if (Values[j].Length > 6)
                                {
                                    OutputFields[j].Constant = false;
                                    OutputFields[j].INFieldName = Field;
                                    OutputFields[j].Text = "";
                                    OutputFields[j].INFieldInd = Convert.ToInt32(Values[j].Substring(6, Values[j].Length - 6));
                                    if (OutputFields[j].INFieldInd > TMConn.FieldArray.Length) TempString = TempString + "\r\nField " + Values[j] + " out of range";

                                    if (Field == "") if (TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().Length > 0) OutputFields[j].INFieldName = TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().ToUpper();
                                    if (TempString.Trim().Length == 0)
                                    {
                                        AsFound = true;
                                    }
                                }
                                else
                                {
                                    TempString = TempString + "\r\nField index missing";
                                }
                            }
                            if (!AsFound)
                            {
                                // Aggregates mark the whole command as aggregate. SumN(Amount)
                                // continues as Amount and is then looked up as a field, while
                                // COUNT(...) is accepted at once.
                                Values[j]=ProcessAggregate(Values[j],OutputFields[j]);
                                if (OutputFields[j].IsAggregate)
                                {
                                    Command.IsAggregate = true;
                                    if (OutputFields[j].Aggregate.Type == 0) AsFound = true;

                                }
                                // Expression markers are a bracket, + or . after the first
                                // character, or any reference to the row-id or file helpers. @@R
                                // is rewritten to _R, so @@RowID matches the generated _RowID
                                // parameter.
                                if (Values[j].IndexOf("(") > 0 || Values[j].IndexOf("+") > 0 || Values[j].IndexOf(".") > 0 || Values[j].ToUpper().Contains("@@ROWID") || Values[j].ToUpper().Contains("_ROWID") || Values[j].ToUpper().Contains("_FROMFILE") || Values[j].ToUpper().Contains("_INTOFILE"))
                                {
                                    if (Values[j].Contains("@@R"))  Values[j]=Values[j].Replace("@@R","_R");

                                    OutputFields[j].INFieldFunction = Values[j];
                                    OutputFields[j].INFieldName = Field;
                                    if (TempString.Trim().Length == 0)
                                    {
                                        AsFound = true;
                                        Command.FunctionExists = true;
                                    }
                                }
                                else
                                {
                                    // A plain item must equal a connection field name, ignoring
                                    // case. The output name is the alias or the item itself, and
                                    // OriginalFieldName is the text before AS.
                                    OutputFields[j].INFieldName = Field;
                                    FieldFound = false;
                                    k = 0;
                                    while (k < TMConn.FieldArray.Length && !FieldFound)
                                    {
                                        if (TMConn.FieldArray[k].Name.ToUpper() == Values[j].ToUpper())
                                        {
                                            OutputFields[j].INFieldInd = k;
                                            if (Field == "") OutputFields[j].INFieldName = Values[j];
                                            if (OrigField != string.Empty) OutputFields[j].OriginalFieldName = OrigField;
                                            else OutputFields[j].OriginalFieldName = Values[j];
                                            FieldFound = true;
                                            AsFound = true;
                                        }
                                        k++;
                                    }
                                }
                            }
                            if (!AsFound)
                            {

                                Command.IsOK = false;
                                Command.Errors += "Invalid Field " + Values[j] + " " + TempString + "\r\n";
                                Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0007",  "Field " + Values[j]+" does not exist");
                            }
                            j++;
                        }

                        for (k = 0; k < OutputFields.Length; k++)
                        {
                            TMOut.Add(OutputFields[k]);
                        }
                    }
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors += " "+Command.Command+" Parametr(s) error - "+ex.Message+" "+TempString+"\r\n";
                Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0001", "Check "+Command.Command+" parameters procedure failed." + ex.Message);
            }
        }
        ///<summary> Processes the aggregate functions of a parameter. This is used by the SELECT and variable parameter checks.</summary>
        private string ProcessAggregate(string INParameter, TMOutput INOutputField)
        {
            // Recognises aggregate wrappers only when the item ends with ). COUNT(...) becomes
            // kind 0 and returns *. MIN, MAX and SUM become kinds 1, 2 and 3; suffixes I, L, N and
            // D give subtypes 0, 1, 2 and 3, and no suffix gives 2.
            string TempString = INParameter.ToUpper().Trim();
            int BracetPos = TempString.LastIndexOf(")");
            if (BracetPos < 0 || !TempString.EndsWith(")")) return INParameter;
            if (TempString.StartsWith("COUNT("))
                {
                    INOutputField.CreateAggregate(0, 0);
                    // The argument of COUNT is dropped and * is returned in its place.
                    return "*";
                }
                if (TempString.StartsWith("MIN"))
                {
                    if (TempString.StartsWith("MINI("))
                    {
                        INOutputField.CreateAggregate(1, 0);
                        // Returns the inner text in its original case. MinI(Qty) has length 9, so
                        // Substring(5, 3) gives Qty.
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("MINL("))
                    {
                        INOutputField.CreateAggregate(1, 1);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("MINN("))
                    {
                        INOutputField.CreateAggregate(1, 2);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    // The plain form has a four-character prefix, hence offset 4 and length minus
                    // 5.
                    if (TempString.StartsWith("MIN("))
                    {
                        INOutputField.CreateAggregate(1, 2);
                        return INParameter.Trim().Substring(4, TempString.Length - 5);
                    }
                    if (TempString.StartsWith("MIND("))
                    {
                        INOutputField.CreateAggregate(1, 3);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    // A MIN name that matches none of the forms is reported, and the text is
                    // returned unchanged.
                    Command.IsOK = false;
                    Command.Errors += " " + Command.Command + " Parametr(s) error - \"minimum\" aggregate functions allowed are MinI, MinN, MinD, MinL and Min.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0001", "\"Minimum\" aggregate functions allowed are MinI, MinN, MinD, MinL and Min ");
                
                }
                if (TempString.StartsWith("MAX"))
                {
                    if (TempString.StartsWith("MAXI("))
                    {
                        INOutputField.CreateAggregate(2, 0);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("MAXL("))
                    {
                        INOutputField.CreateAggregate(2, 1);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("MAXN("))
                    {
                        INOutputField.CreateAggregate(2, 2);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("MAX("))
                    {
                        INOutputField.CreateAggregate(2, 2);
                        return INParameter.Trim().Substring(4, TempString.Length - 5);
                    }
                    if (TempString.StartsWith("MAXD("))
                    {
                        INOutputField.CreateAggregate(2, 3);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    Command.IsOK = false;
                    Command.Errors += " " + Command.Command + " Parametr(s) error - \"maximum\" aggregate functions allowed are MaxI, MinN, MinD, MinL and Min.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0001", "\"Minimum\" aggregate functions allowed are MinI, MinN, MinD, MinL and Min ");
                }
                if (TempString.StartsWith("SUM"))
                {
                    if (TempString.StartsWith("SUMI("))
                    {
                        INOutputField.CreateAggregate(3, 0);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("SUML("))
                    {
                        INOutputField.CreateAggregate(3, 1);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("SUMN("))
                    {
                        INOutputField.CreateAggregate(3, 2);
                        return INParameter.Trim().Substring(5, TempString.Length - 6);
                    }
                    if (TempString.StartsWith("SUM("))
                    {
                        INOutputField.CreateAggregate(3, 2);
                        return INParameter.Trim().Substring(4, TempString.Length - 5);
                    }
                    Command.IsOK = false;
                    Command.Errors += " " + Command.Command + " Parametr(s) error - \"sum\" aggregate functions allowed are SumI, SumN, SumL and Sum.\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0001", "\"Sum\" aggregate functions allowed are SumI, SumN, SumL and Sum ");
                }
                // Items without a recognised aggregate prefix come back unchanged.
                return INParameter;
        }
         ///<summary> Checks the "GENERIC" parameter (TMHSPLIT, TMDEDUP and TMKEEP commands). This is used by CheckParameterSection procedure.</summary>
        private void CheckParametersGENERIC()
        {
            // TMDEDUP, TMHSPLIT and TMKEEP lists follow the SELECT rules for AS, constants,
            // @FIELDn, expressions and field names, but without aggregates and without the *
            // shortcut.
            int i = 0;
            int j = 0;
            int k = 0;
            string TempString = "";
            bool FieldFound = false;
            bool AsFound = false;
            string[] Values;
            string Field;
            string OrigField;
            try
            {
                i = CheckTopAndOffset();

                if (Command.Parameters.Trim().Substring(i, Command.Parameters.Trim().Length - i).Length == 0)
                {
                    Command.IsOK = false;
                    Command.Errors += Command.Command + " Parametr(s) error - list is empty\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0003", Command.Command + " parameters are missing ");
                }
                else
                {
                    Field = "";
                    Values = SplitParameters(i);
                    OutputFields = new TMOutput[Values.Length];
                    j = 0;
                    while (j < Values.Length)
                    {
                        AsFound = false;
                        Field = "";
                        OutputFields[j] = new TMOutput();
                        OrigField = "";
                        if (Values[j].ToUpper().IndexOf(" AS ") > 0)
                        {
                            Field = Values[j].Substring(Values[j].ToUpper().IndexOf(" AS ") + 4).Trim();
                            if (Field.IndexOf(" ") > 0) TempString = TempString + " AS cannot have spaces";
                            else
                            {
                                OrigField = Values[j].Substring(0, Values[j].ToUpper().IndexOf(" AS ")).Trim();
                                Values[j] = Values[j].Substring(0, Values[j].ToUpper().IndexOf(" AS ")).Trim();
                            }
                        }

                        OutputFields[j].Index = j;
                        if (Values[j].StartsWith("\"") && Values[j].EndsWith("\""))
                        {
                            if (Values[j].Length > 1)
                            {
                                if (IsConstant(Values[j], '"'))
                                {
                                    AsFound = true;
                                    OutputFields[j].INFieldName = Field;
                                    OutputFields[j].Constant = true;
                                    OutputFields[j].Text = "";
                                    if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                }
                            }
                        }
                        if (Values[j].StartsWith("'") && Values[j].EndsWith("'"))
                        {
                            if (Values[j].Length > 1)
                            {
                                if (IsConstant(Values[j], '\''))
                                {
                                    AsFound = true;
                                    OutputFields[j].INFieldName = Field;
                                    OutputFields[j].Constant = true;
                                    OutputFields[j].Text = "";
                                    if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                }
                            }
                        }
                        if (Values[j].ToUpper().StartsWith("@FIELD") && Values[j].IndexOf(".") < 1 && Values[j].IndexOf("(") < 1 && Values[j].IndexOf("+") < 1)
                        {
                            if (Values[j].Length > 6)
                            {
                                OutputFields[j].Constant = false;
                                OutputFields[j].INFieldName = Field;
                                OutputFields[j].Text = "";
                                OutputFields[j].INFieldInd = Convert.ToInt32(Values[j].Substring(6, Values[j].Length - 6));
                                if (OutputFields[j].INFieldInd > TMConn.FieldArray.Length) TempString = TempString + "\r\nField " + Values[j] + " out of range";

                                if (Field == "") if (TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().Length > 0) OutputFields[j].INFieldName = TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().ToUpper();
                                if (TempString.Trim().Length == 0)
                                {
                                    AsFound = true;
                                }
                            }
                            else
                            {
                                TempString = TempString + "\r\nField index missing";
                            }
                        }
                        if (!AsFound)
                        {
                            // Same expression markers and @@R rewriting as SELECT.
                            if (Values[j].IndexOf("(") > 0 || Values[j].IndexOf("+") > 0 || Values[j].IndexOf(".") > 0 || Values[j].ToUpper().Contains("@@ROWID") || Values[j].ToUpper().Contains("_ROWID") || Values[j].ToUpper().Contains("_FROMFILE") || Values[j].ToUpper().Contains("_INTOFILE"))
                            {
                                if (Values[j].Contains("@@R")) Values[j] = Values[j].Replace("@@R", "_R");

                                OutputFields[j].INFieldFunction = Values[j];
                                OutputFields[j].INFieldName = Field;
                                if (TempString.Trim().Length == 0)
                                {
                                    AsFound = true;
                                    Command.FunctionExists = true;
                                }
                            }
                            else
                            {
                                OutputFields[j].INFieldName = Field;
                                FieldFound = false;
                                k = 0;
                                while (k < TMConn.FieldArray.Length && !FieldFound)
                                {
                                    if (TMConn.FieldArray[k].Name.ToUpper() == Values[j].ToUpper())
                                    {
                                        OutputFields[j].INFieldInd = k;
                                        if (Field == "") OutputFields[j].INFieldName = Values[j];
                                        if (OrigField != string.Empty) OutputFields[j].OriginalFieldName = OrigField;
                                        else OutputFields[j].OriginalFieldName = Values[j];
                                        FieldFound = true;
                                        AsFound = true;
                                    }
                                    k++;
                                }
                            }
                        }
                        if (!AsFound)
                        {

                            Command.IsOK = false;
                            Command.Errors += "Invalid Field " + Values[j] + " " + TempString + "\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", -1, -1, "TM0007",  "Field " + Values[j]+" does not exist");
                        }
                        j++;
                    }

                    for (k = 0; k < OutputFields.Length; k++)
                    {
                        TMOut.Add(OutputFields[k]);
                    }
                }
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors += " " + Command.Command + " Parametr(s) error - " + ex.Message + " " + TempString + "\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0001", "Check " + Command.Command + " parameters procedure failed." + ex.Message);
            }
        }
        ///<summary> Checks the "TOP and OFFSET" parameter. This is used by a few procedures.</summary>
        private int CheckTopAndOffset()
        {
            // Returns the length of a leading TOP(...)/OFFSET(...) prefix so callers can start
            // their list after it. TOP is stored in TotalLines and OFFSET in FromLine.
            int Length=0;
            string Temp;
            // UPDATE keeps its prefix between UPDATE and SET, which lands in From. Other commands
            // keep it in Parameters.
            if (Command.Command.Trim() == "UPDATE") Temp = Command.From;
            else Temp = Command.Parameters;
            // Zero means the statement set no limit. Both values are reset on every call.
            Command.FromLine = 0;
            Command.TotalLines = 0;
            // INSERT accepts neither option.
            if ((Temp.ToUpper().IndexOf("TOP(") > 0 || Temp.ToUpper().IndexOf("OFFSET(") > 0) && Command.Command == "INSERT")
            {
                Command.IsOK = false;
                Command.Errors +=" INSERT Parameter(s) error - OFFSET or TOP not allowed\r\n";
                Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0006", "OFFSET or TOP not allowed in INSERT");
                return Length;
            }
            int OffsetIndex = 0;
            int TopIndex = 0;
            int TopEnd = 0;
            int OffsetEnd=0;
            try 
            {
                // A match is taken only after position 0. Parameters normally starts with the
                // space after the keyword, so a prefix right after the keyword is found at 1.
                if (Temp.ToUpper().IndexOf("TOP(") > 0)
                {
                    TopIndex = Temp.ToUpper().IndexOf("TOP(");
                    TopEnd = Temp.IndexOf(")", TopIndex);
                    if (TopEnd >= 0)
                    {
                        try
                        {
                            // Commas are removed before conversion, so TOP(1,000) gives 1000. TOP
                            // must be above 0 and OFFSET at least 0.
                            Command.TotalLines = Convert.ToInt32(Temp.Substring(TopIndex + 4, TopEnd - TopIndex - 4).Replace(",", ""));
                            if (Command.TotalLines <= 0)
                            {
                                Command.IsOK = false;
                                Command.Errors +=" TOP parameter value cannot be less or equal zero\r\n";
                                Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005",  "TOP parameter value cannot be less or equal zero");
                                return Length;
                            }
                        }
                        catch
                        {
                            Command.IsOK = false;
                            Command.Errors+=" TOP parameter must be positive integer\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005", "TOP parameter must be positive integer");
                            return Length;
                        }

                    }
                    else
                    {
                        Command.IsOK = false;
                        Command.Errors +=" TOP Parameter value invalid - TOP clause bracket missing\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005", "TOP clause bracket missing");
                        return Length;
                    }
                }
                if (Temp.ToUpper().IndexOf("OFFSET(") > 0)
                {
                    OffsetIndex = Temp.ToUpper().IndexOf("OFFSET(");
                    OffsetEnd = Temp.IndexOf(")", OffsetIndex);
                    if (OffsetEnd >= 0)
                    {
                        try
                        {
                            Command.FromLine = Convert.ToInt32(Temp.Substring(OffsetIndex + 7, OffsetEnd - OffsetIndex - 7).Replace(",", ""));
                            if (Command.FromLine < 0)
                            {
                                Command.IsOK = false;
                                Command.Errors+=" OFFSET parameter value must be positive integer\r\n";
                                Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005", "OFFSET parameter value must be positive integer");
                                return Length;
                            }
                        }
                        catch
                        {
                            Command.IsOK = false;
                            Command.Errors +=" OFFSET parameter value must be positive integer\r\n";
                            Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005", "OFFSET parameter value must be positive integer");
                            return Length;
                        }
                    }
                    else
                    {
                        Command.IsOK = false;
                        Command.Errors+=" OFFSET Parameter value invalid - OFFSET clause bracket missing\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005", "OFFSET clause bracket missing");
                        return Length;
                    }
                }
                // The prefix length is the end of whichever option comes later, plus one. ' TOP(5)
                // OFFSET(10) a' gives 18, TotalLines 5 and FromLine 10.
                if (OffsetIndex > 0 && TopIndex > 0)
                {
                    if (TopIndex < OffsetIndex) Length = OffsetEnd + 1;
                    else Length = TopEnd + 1;
                }
                else
                {
                    if (OffsetIndex > 0) Length = OffsetEnd + 1;
                    if (TopIndex > 0) Length = TopEnd + 1;
                }

                // The prefix may contain only the two options and spaces. ' a TOP(5)' leaves a
                // behind and is rejected, so TOP and OFFSET must come before the list.
                if (TopIndex > 0 || OffsetIndex > 0)
                {
                    string TempString =Temp.Substring(0,Length);
                    if (TopIndex > 0) TempString=TempString.Replace(TempString.Substring(TempString.ToUpper().IndexOf("TOP("), TopEnd - TopIndex + 1), "");
                    if (OffsetIndex > 0) TempString = TempString.Replace(TempString.Substring(TempString.ToUpper().IndexOf("OFFSET("), OffsetEnd - OffsetIndex + 1), "");
                    if (TempString.Trim().Length > 0)
                    {
                        Command.IsOK = false;
                        Command.Errors+=" TOP and / or Offset Parameter(s) error - value'" + TempString + "'not allowed\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005", "TOP and /or OFFSET value invalid");
                        return Length;
                    }
                }
             }
             catch (Exception ex) 
             { Command.IsOK = false;
                    Command.Errors+=" TOP and / or Offset Parameter(s) error - " + ex.Message + "\r\n";
                    Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0001", "TopAndOffset Procedure Failed. TOP and OFFSET value must be an integer."+ex.Message);
                        return Length;
             }
             // For UPDATE the prefix is cut from From, leaving the file name.
             if (Command.Command.Trim() == "UPDATE" && Length > 0) Command.From = Command.From.Substring(Length).Trim();
             return Length;
        }
        ///<summary> Checks if the parameter is constant. This is used by a few procedures.</summary>
        private bool IsConstant(string INString, char INQuote)
        {
            // Returns true when the text starts and ends with INQuote and every quote in between
            // is preceded by a backslash. "a\"b" passes; "a" + "b" fails.
            bool SingleQuotes = false; 
            int i=0;
            char[] TempString=INString.ToCharArray();
            char PrevChar = ' ';
            if (INString.Length < 2 || TempString[0] != INQuote) return false;
            while (i < TempString.Length)
            {
                if (i == 0) SingleQuotes = true;
                else {
                    // The last character is tested first, so a final quote always ends the
                    // constant, even when a backslash precedes it.
                    if (i == TempString.Length - 1 && TempString[i] == INQuote) return true;
                    if (TempString[i] == INQuote && PrevChar != '\\') return false;
                }
                PrevChar = TempString[i];
                i++;
            }
            return false;
        }
        ///<summary>Splits the parameters by com. If com is in double quotes it does not split. This is used by a few procedures.</summary>
        private string[] SplitParameters(int Offset)
        {
            // Splits Parameters, from Offset onwards, at commas outside brackets and double
            // quotes, trimming each item. a, Left(b,2), "x,y" gives three items. Single quotes
            // give no protection, and the buffer holds at most 1000 items.
            string[] Result = new string[1000];
            int i = 0;
            int j = 0;
            int k = 0;
            char[] TempString;
            bool doubleQuotes=false;
            if(Offset>0)  TempString = Command.Parameters.Substring(Offset).ToCharArray();
            else TempString = Command.Parameters.ToCharArray();
            string TempStr = "";
            while (i < TempString.Length)
            {
                if (TempString[i] == Convert.ToChar("(")) k++;
                if (TempString[i] == Convert.ToChar(")")) k--;
                if (TempString[i] == '"')
                {
                    if (doubleQuotes) doubleQuotes = false;
                    else doubleQuotes = true;
                }
                // Bracket depth k and the double-quote toggle decide whether a comma separates two
                // items.
                if (k == 0 && TempString[i] == Convert.ToChar(",") && !doubleQuotes)
                {
                    Result[j] = TempStr.Trim();
                    TempStr = "";
                    j++;
                }
                else TempStr = TempStr + TempString[i];
                i++;
            }
            // The text after the last comma is always added, so an empty list yields one empty
            // item.
            Result[j] = TempStr.Trim();
            j++;
            string[] Result1 = new string[j];
            i = 0;
            while (i < j)
            {
                Result1[i] = Result[i];
                i++;
            }
            return Result1;
        }
        ///<summary> Checks the "parameter" section of the delete command is OK. This is used by CheckParameterSection procedure.</summary>
        private int CheckParametersDELETE()
        {
                // DELETE accepts only a TOP/OFFSET prefix. For DELETE TOP(5) FROM f the prefix
                // length is 7 and the trimmed parameters TOP(5) are 6 characters long, so nothing
                // else is present.
                int j = 0;
                try
                {
                    j = CheckTopAndOffset();
                    
                    if (Command.Parameters.Trim().Length > j)
                    {
                        Command.IsOK=false;
                        Command.Errors+=" DELETE Parameter(s) error - Only TOP and / or OFFSET allowed as parameters\r\n";
                        Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0005", "Invalid DELETE parameter. Only TOP and / or OFFSET allowed.");
                        return j;
                    }
                }
                catch (Exception ex)
                {
                    Command.IsOK=false;
                    Command.Errors +=" DELETE Parameter(s) error - " + ex.Message + "\r\n";
                    Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0001", "DeleteParameterCheck Procedure Failed."+ex.Message);
                    return j;
                }
                return j;
        }
        ///<summary> Checks the "parameter" section of the update command is OK. This is used by CheckParameterSection procedure.</summary> 
        private int CheckParametersUPDATE()
        {
            // Each item of the SET list is target = value. The target is @FIELDn or a connection
            // field name (OutFieldInd, OutFieldName). The value is a constant, @FIELDn, an
            // expression with (, + or ., or a field name (INFieldInd, INFieldName). Always returns
            // 0.
            int i=0;
            int j = 0;
            int k = 0;
            string TempString = "";
            bool FieldFound = false;
            bool AsFound = false;
            string[] Values;
            string Field = "";
            try {
                if (Command.Parameters.Trim().Length ==0)
                    {
                        Command.IsOK=false;
                        Command.Errors +=" UPDATE Parametr(s) error - list is empty\r\n";
                        Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0003", "UPDATE parameter list is missing");
                    }
                else
                    {
                        Field = "";
                        Values = SplitParameters(i);
                        OutputFields = new TMOutput[Values.Length];
                        j = 0;
                        while (j < Values.Length)
                        {
                            AsFound = false;
                            OutputFields[j] = new TMOutput();
                            OutputFields[j].Index = j;
                            if (Values[j].IndexOf("=") > 0 && Values[j].Length > 2)
                            {
                                Field = Values[j].Substring(0, Values[j].IndexOf("=")).Trim();
                                // The @FIELD test runs on the whole item, whose left part is the
                                // target, so @FIELD1 = "x" targets field 1.
                                if (Values[j].ToUpper().StartsWith("@FIELD") && Values[j].IndexOf(".") < 1 && Values[j].IndexOf("(") < 1 && Values[j].IndexOf("+") < 1)
                                {
                                    if (Field.Length > 6)
                                    {
                                        OutputFields[j].OutFieldInd = Convert.ToInt32(Field.Substring(6, Field.Length - 6));
                                        if (OutputFields[j].OutFieldInd > TMConn.FieldArray.Length)
                                        {
                                            TempString = TempString + "\r\nField " + Field + " out of range";
                                            Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0007", "Field "+Field+" out of range");
                                        }
                                        if (TMConn.FieldArray[OutputFields[j].OutFieldInd].Name.Trim().Length > 0) OutputFields[j].OutFieldName = TMConn.FieldArray[OutputFields[j].OutFieldInd].Name.Trim().ToUpper();
                                        if (TempString.Trim().Length == 0)
                                        {
                                            AsFound = true;
                                        }
                                    }
                                    else
                                    {
                                        TempString += "\r\nField index missing";
                                        Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0007", "Field index missing");
                                    }

                                }
                                if (!AsFound && TempString.Trim().Length == 0)
                                {
                                    FieldFound = false;
                                    k = 0;
                                    while (k < TMConn.FieldArray.Length && !FieldFound)
                                    {
                                        if (TMConn.FieldArray[k].Name.ToUpper() == Field.ToUpper())
                                        {
                                            OutputFields[j].OutFieldInd = k;
                                            OutputFields[j].OutFieldName = Field;
                                            FieldFound = true;
                                            AsFound = true;
                                        }
                                        k++;
                                    }
                                }
                                if (!AsFound)
                                {
                                    Command.IsOK = false;
                                    Command.Errors += " UPDATE Parametr(s) error - Invalid Parameter " + Field + " " + TempString + "\r\n";
                                    Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005",  "Invalid Parameter "+Field+" "+TempString);
                                    j++;
                                    continue;
                                }
                                AsFound = false;
                                // Continues with the value after the first =.
                                Values[j] = Values[j].Substring(Values[j].IndexOf("=") + 1, Values[j].Length - (Values[j].IndexOf("=") + 1)).Trim();
                            }
                            else
                            {
                                Command.IsOK = false;
                                Command.Errors += " UPDATE Parametr(s) error - Invalid Parameter " + Values[j] + "\r\n";
                                Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0005", "Invalid Parameter "+Values[j]);
                                j++;
                                continue;
                            }
                            if (Values[j].StartsWith("\"") && Values[j].EndsWith("\""))
                            {
                                if (Values[j].Length > 1)
                                {
                                    if (IsConstant(Values[j], '"'))
                                    {
                                        AsFound = true;
                                        OutputFields[j].Constant = true;
                                        OutputFields[j].Text = "";
                                        if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                    }
                                }
                            }
                            if (Values[j].StartsWith("'") && Values[j].EndsWith("'"))
                            {
                                if (Values[j].Length > 1)
                                {
                                    if (IsConstant(Values[j], '\''))
                                    {
                                        AsFound = true;
                                        OutputFields[j].Constant = true;
                                        OutputFields[j].Text = "";
                                        if (Values[j].Length > 2) OutputFields[j].Text = Values[j].Substring(1, Values[j].Length - 2);
                                    }
                                }
                            }
                            if (Values[j].ToUpper().StartsWith("@FIELD") && Values[j].IndexOf(".") < 1 && Values[j].IndexOf("(") < 1 && Values[j].IndexOf("+") < 1)
                            {
                                if (Values[j].Length > 6)
                                {
                                    OutputFields[j].Constant = false;
                                    OutputFields[j].Text = "";
                                    OutputFields[j].INFieldInd = Convert.ToInt32(Values[j].Substring(6, Values[j].Length - 6));
                                    if (OutputFields[j].INFieldInd > TMConn.FieldArray.Length)
                                    {
                                        TempString = TempString + "\r\nField " + Values[j] + " out of range";
                                        Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0007", "Field "+Values[j]+" out of range");
                                        
                                    }
                                    if (TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().Length > 0) OutputFields[j].INFieldName = TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().ToUpper();
                                    if (TempString.Trim().Length == 0)
                                    {
                                        AsFound = true;
                                    }
                                }
                                else
                                {
                                    TempString = TempString + "\r\nField index missing";
                                    Command.AddStructuredError(0, "Parser", "Command", Command.ParametersInd, -1, "TM0007", "Field index missing");
                                }
                            }
                            if (!AsFound)
                            {
                                // Unlike SELECT, only (, + and . mark an expression here.
                                if (Values[j].IndexOf("(") > 0 || Values[j].IndexOf("+") > 0 || Values[j].IndexOf(".") > 0)
                                {
                                    OutputFields[j].INFieldFunction = Values[j];
                                    if (TempString.Trim().Length == 0)
                                    {
                                        AsFound = true;
                                        Command.FunctionExists = true;
                                    }
                                }
                                else
                                {
                                    FieldFound = false;
                                    k = 0;
                                    while (k < TMConn.FieldArray.Length && !FieldFound)
                                    {
                                        if (TMConn.FieldArray[k].Name.ToUpper() == Values[j].ToUpper())
                                        {
                                            OutputFields[j].INFieldInd = k;
                                            OutputFields[j].INFieldName = Values[j];
                                            FieldFound = true;
                                            AsFound = true;
                                        }
                                        k++;
                                    }
                                }
                            }

                            if (!AsFound)
                            {   
                                Command.IsOK = false;
                                Command.Errors += "Invalid Field " + Values[j] + " " + TempString + "\r\n";
                                Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0005",  "Invalid Field "+Values[j]+" "+TempString);
                            }
                            j++;
                        }
                        for (k = 0; k < OutputFields.Length; k++)
                        {
                            TMOut.Add(OutputFields[k]);
                        }
                    }
            }
            catch (Exception ex) 
            { 
                Command.IsOK = false;
                Command.Errors +=" UPDATE Parameter(s) error - " + ex.Message + " " + TempString + "\r\n";
                Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0001", "UpdateCheckParameters Procedure Failed." + ex.Message);
                return i;
            }
            return i;
        }
        ///<summary> Checks the "parameter" section of the insert command is OK. This is used by CheckParameterSection procedure.</summary>
        private void CheckParametersINSERT()
        {
            // Checks the INSERT field list against the connection, which is the INTO target, and
            // pairs it with a VALUES list.
            int i = 0;
            int j = 0;
            int k = 0;
            string TempString = "";
            bool FieldFound = false;
            bool AsFound = false;
            string[] Values;
            try {
                // Any TOP or OFFSET is an error for INSERT, and the result is then 0.
                i = CheckTopAndOffset();
                
                if (Command.Parameters.Trim().Substring(i, Command.Parameters.Trim().Length-i).Length ==0)
                    {
                        Command.IsOK=false;
                        Command.Errors +=" INSERT Parametr(s) error - list is empty "+TempString+"\r\n";
                        Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0005", "INSERT parameter list is empty");
                    }
                else
                    {
                        // * stands for every target field and expands to @FIELD0, @FIELD1 and so
                        // on.
                        if (Command.Parameters.Trim() == "*")
                        {
                            Values = new string[TMConn.FieldArray.Length];
                            j = 0;
                            for (j = 0; j < TMConn.FieldArray.Length; j++) Values[j] = "@FIELD" + j.ToString();
                        }
                        else
                        {
                            Values = SplitParameters(i);
                        }
                        j = 0;
                        OutputFields = new TMOutput[Values.Length];
                        while (j < Values.Length)
                        {
                            AsFound = false;
                            OutputFields[j] = new TMOutput();
                            OutputFields[j].Index = j;
                            // Fields are given as @FIELDn or as target field names. Constants and
                            // expressions are not accepted in this list.
                            if (Values[j].ToUpper().StartsWith("@FIELD") && Values[j].IndexOf(".") < 1 && Values[j].IndexOf("(") < 1 && Values[j].IndexOf("+") < 1)
                            {
                                if (Values[j].Length > 6)
                                {
                                    OutputFields[j].Constant = false;
                                    OutputFields[j].Text = "";
                                    OutputFields[j].INFieldInd = Convert.ToInt32(Values[j].Substring(6, Values[j].Length - 6));
                                    if (OutputFields[j].INFieldInd > TMConn.FieldArray.Length) TempString = TempString + "\r\nField " + Values[j] + " out of range";
                                    if (TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().Length > 0) OutputFields[j].INFieldName = TMConn.FieldArray[OutputFields[j].INFieldInd].Name.Trim().ToUpper();
                                    if (TempString.Trim().Length == 0)
                                    {
                                        AsFound = true;
                                    }
                                }
                                else
                                {
                                    TempString = TempString + "\r\nField index missing";
                                    Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0007",  "Field index missing"); 
                                }

                            }
                            if (!AsFound)
                            {
                                FieldFound = false;
                                k = 0;
                                while (k < TMConn.FieldArray.Length && !FieldFound)
                                {
                                    if (TMConn.FieldArray[k].Name.ToUpper() == Values[j].ToUpper())
                                    {
                                        OutputFields[j].INFieldInd = k;
                                        OutputFields[j].INFieldName = Values[j];
                                        FieldFound = true;
                                        AsFound = true;
                                    }
                                    k++;
                                }
                            }
                            if (!AsFound)
                            {
                                Command.IsOK = false;
                                Command.Errors += "Invalid Field " + Values[j] + " " + TempString + "\r\n";
                                Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0005", "Invalid Field " + Values[j]+ " " + TempString);
                            }
                            j++;
                        }
                        // For a VALUES list (not INSERT ... SELECT), the values are split on
                        // commas with single-quote handling and must match the fields one to one.
                        // '1','2' for a,b gives the texts 1 and 2.
                        if (!Command.Value.ToUpper().Trim().StartsWith("SELECT"))
                        {
                            List<string> NewArray = SplitDelimitedTextLine(Command.Value,',',Convert.ToChar("'"));
                            j = NewArray.Count;
                            if (OutputFields.Length == NewArray.Count)
                            {
                                j = 0;
                                while (j<OutputFields.Length)
                                {
                                    OutputFields[j].Text=NewArray[j];
                                    j++;
                                }
                            }
                            else
                            {
                                // A count mismatch is collected in TempString and reported below
                                // with IsOK false.
                                TempString = "\r\n Number of supplied values not equal to the number of input parameters";
                                Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0005",  "Number of supplied values not equal to the number of input parameters");    
                            }
                        }

                        for (k = 0; k < OutputFields.Length; k++)
                        {
                            TMOut.Add(OutputFields[k]);
                        }
                    }
                    if (TempString.Trim().Length > 0)
                    {
                        Command.IsOK=false;
                        Command.Errors +=" INSERT Parameter(s) error - "+TempString+"\r\n";
                        Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0005",  "INSERT Parameter(s) error - "+TempString);
                    }
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors +=" INSERT Parameter(s) error - " + ex.Message + " " + TempString + "\r\n";
                Command.AddStructuredError(0, "Parser", "Command",Command.ParametersInd, -1, "TM0001", "InsertCheckParameters Procedure Failed." + ex.Message);
            }
        }
        ///<summary> Checks the "where clause" section. This is used by the ParseQuery procedure.</summary>
        private void CheckWhereSection()
        {
            try 
            {
                // Only a non-empty WHERE is checked: brackets first, then the compile unless late
                // binding is on.
                if (Command.Where.Trim().Length > 0)
                {
                Command.WhereExists=true;
                // TMC and Command are the same object after ParseQuery's assignment, so TMC.Where
                // is the command's Where.
                if (!CheckBrackets(TMC.Where))
                {
                    Command.IsOK = false;
                    return;
                }
                if (LateBinding) 
                    return;
                    // @@RowID, in exactly this case, becomes _RowID, the row-id parameter of the
                    // generated Execute method.
                    TMC.Where = TMC.Where.Replace("@@RowID", "_RowID");
                    if (!WhereClauseCompiledOK())
                    {
                        Command.IsOK = false;
                        return;
                    }
                }
                else Command.WhereExists = false;
            }
            catch (Exception ex)
            {
                // Unexpected failures escape as an ApplicationException, which ParseQuery wraps
                // again.
                ApplicationException FPException = new ApplicationException("Check Where-" + ex.Message);
                FPException.Source = "TMSQLParse";

                throw FPException;
            }
        }

        private bool AreFunctionsOK()
        {
            // Wraps every output expression in a generated C# class and compiles it in memory to
            // find errors. TempFunctionPosition records the generated line of each expression.
            List<TMStructuredError> TempFunctionPosition = new List<TMStructuredError>();
            string BatchVariableType = "";
            // Create a C# code provider
            Microsoft.CSharp.CSharpCodeProvider oCSharpCodePrivoder = new Microsoft.CSharp.CSharpCodeProvider();
            // Create an ICodeComplier from the CSharpCodePrivoder object
            System.CodeDom.Compiler.ICodeCompiler oICodeComplier = oCSharpCodePrivoder.CreateCompiler();
            // Setup the compilation parameters
            System.CodeDom.Compiler.CompilerParameters oCompilerParameters = new System.CodeDom.Compiler.CompilerParameters();
            // An in-memory library with no executable entry point. The output name and main class
            // are fixed.
            oCompilerParameters.GenerateExecutable = false;
            oCompilerParameters.GenerateInMemory = true;
            oCompilerParameters.OutputAssembly = "strFunctionsCode";
            oCompilerParameters.MainClass = "TMQLFunctionClassLibrary.Functions";
            
            // Every loaded assembly that has a file location is referenced, so expressions may
            // call into any of them.
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && assembly.Location != "") oCompilerParameters.ReferencedAssemblies.Add(assembly.Location);
            }
            
            
            bool ProceduresOpenBefore = false;
            int FunctionsCount = 0;
            string Functions = "";
            // The 1-based number of the next generated line. Every appended line increments it, so
            // the line of each expression is known.
            int CurrentLine = 1;
                     //foreach property and function
            foreach (TMOutput INField in Output)
            {
                // Only outputs with a function expression get a case. The method header and
                // preamble are written once, before the first case.
                if (INField.INFieldFunction.Trim().Length > 0)
                {
                    if (!ProceduresOpenBefore)
                    {
                       // Execute receives the output index, then for each connection field its
                       // name (when set) and FIELD_k, then _RowID, INFromFile and INIntoFile.
                       // Fields Name and Qty give Execute(string FIndex,string Name,string
                       // FIELD_0,string Qty,string FIELD_1,string _RowID,string INFromFile,string
                       // INIntoFile). Field names must therefore be valid C# identifiers.
                       string FunctionDefinition="        public string Execute(string FIndex";
                        int FieldCount=0;
                        if (Connection.FieldArray != null)
                        {
                            foreach (TMField TM_F in Connection.FieldArray)
                            {
                                if (TM_F.Name.Length > 0)
                                {
                                      FunctionDefinition = FunctionDefinition + ",string " + TM_F.Name;
                                }
                                FunctionDefinition = FunctionDefinition + ",string FIELD_" + FieldCount.ToString();
                                FieldCount++;
                            }
                            FunctionDefinition = FunctionDefinition + ",string _RowID";
                            FieldCount++;
                            FunctionDefinition = FunctionDefinition + ",string INFromFile";
                            FieldCount++;
                            FunctionDefinition = FunctionDefinition + ",string INIntoFile";
                            FieldCount++;
                        }
                        FunctionDefinition = FunctionDefinition + ")\r\n";
                        Functions = Functions + "using System;\r\n";
                        CurrentLine++;
                        Functions = Functions + "using System.Collections.Generic;\r\n";
                        CurrentLine++;
                        Functions = Functions + "using System.IO;\r\n";
                        CurrentLine++;
                        Functions = Functions + "using System.Text;\r\n";
                        CurrentLine++;
                        Functions = Functions + "using System.Globalization;\r\n";
                        CurrentLine++;
                        
                        Functions=Functions+"namespace TMQLFunctionClassLibrary\r\n";
                        CurrentLine++;
                        Functions = Functions + "{\r\n";
                        CurrentLine++;
                        Functions = Functions + "    public class Functions\r\n";
                        CurrentLine++;
                        Functions = Functions + "    {\r\n";
                        CurrentLine++;
                        Functions = Functions + FunctionDefinition;
                        CurrentLine++;
                        Functions = Functions + "        {\r\n";
                        CurrentLine++;
                        if (BatchVariables != null)
                        {
                            // Variable definitions are inserted here, and CurrentLine assumes one
                            // line per variable.
                            Functions = Functions + BatchVariables.VariableDefinitions();
                            CurrentLine +=BatchVariables.Count;
                        }
                        // For an _ assignment the result variable Temp takes the declared type of
                        // the target variable; otherwise Temp is a string.
                        if (Command.Command == "_")
                        {
                            BatchVariableType = BatchVariables.VarType(INField.OutFieldName);
                            switch(BatchVariableType)
                            {
                                case("string"):
                                    Functions = Functions + "         string Temp=\"\";\r\n";
                                CurrentLine++;
                                break;
                                case("int"):
                                Functions = Functions + "         int Temp=0;\r\n";
                                CurrentLine++;
                                break;
                                case("long"):
                                Functions = Functions + "         long Temp=0L;\r\n";
                                CurrentLine++;
                                break;
                                case("decimal"):
                                Functions = Functions + "         decimal Temp=0;\r\n";
                                CurrentLine++;
                                break;
                                case("DateTime"):
                                Functions = Functions + "         DateTime Temp=DateTime.Now;\r\n";
                                CurrentLine++;
                                break;
                                case("char"):
                                Functions = Functions + "         char Temp=' ';\r\n";
                                CurrentLine++;
                                break;
                                case("bool"):
                                Functions = Functions + "         bool Temp=false;\r\n";
                                CurrentLine++;
                                break;
                                }
                         }
                        else Functions = Functions + "         string Temp=\"\";\r\n";
                        CurrentLine++;
                        Functions = Functions + "       try{\r\n";
                        CurrentLine++;
                        // _FromFile and _IntoFile wrap the file names when they are given, so
                        // expressions such as _FromFile.Name can use them.
                        if (Connection.FieldArray != null) {
                                Functions = Functions + "         FileInfo _FromFile = null;\r\n";
                                CurrentLine++;
                                Functions = Functions + "         if (INFromFile != String.Empty)\r\n";
                                CurrentLine++;
                                Functions = Functions + "           _FromFile = new FileInfo(INFromFile);\r\n";
                                CurrentLine++;
                                Functions = Functions + "         FileInfo _IntoFile = null;\r\n";
                                CurrentLine++;
                                Functions = Functions + "         if (INIntoFile != String.Empty)\r\n";
                                CurrentLine++;
                                Functions = Functions + "           _IntoFile = new FileInfo(INIntoFile);\r\n";
                                CurrentLine++;
                            }
                        Functions = Functions + "          switch(FIndex){\r\n";
                        CurrentLine++;
                        ProceduresOpenBefore = true;
                    }
                    // One case per expression output, keyed by its Index as text, assigning the
                    // expression to Temp.
                    Functions = Functions + "            case(\"" + INField.Index.ToString() + "\"):\r\n";
                    CurrentLine++;
                    Functions = Functions + "                 Temp = " + INField.INFieldFunction.Trim() + ";\r\n";
                    TempFE = new TMStructuredError();
                    TempFE.FIndex = INField.Index;
                    TempFE.From = CurrentLine; 
                    TempFE.Source = "Compiler";
                    TempFE.Segment = "Parameters";
                    TempFE.Type = 0;
                    TempFunctionPosition.Add(TempFE);
                    CurrentLine++;
                    Functions = Functions + "            break;\r\n";
                    CurrentLine++;
                    FunctionsCount++;
                }
            }
            if (ProceduresOpenBefore) {
                Functions = Functions + "            }\r\n";
                CurrentLine++;
               // A typed _ result is returned as text through ToString; string results are
               // returned directly.
               if (Command.Command == "_" && BatchVariableType != "string")
               {
                   Functions = Functions + "            return Temp.ToString();\r\n";
                   CurrentLine++;
               }
               else Functions = Functions + "            return Temp;\r\n";
                    CurrentLine++;
                    Functions = Functions + "        }\r\n";
                    CurrentLine++;
                    Functions = Functions + "        catch (Exception exception)\r\n";
                    CurrentLine++;
                    Functions = Functions + "        {\r\n";
                    CurrentLine++;
                    Functions = Functions + "        ApplicationException FPException = new ApplicationException(\"Invalid Function Clause:\" + exception.Message);\r\n";
                    CurrentLine++;
                    Functions = Functions + "           throw FPException;\r\n";
                    CurrentLine++;
                    Functions = Functions + "        }\r\n";
                    CurrentLine++;
                    Functions = Functions + "       }\r\n";
                    CurrentLine++;
                    // The TimeDifference helper is one long line appended after the cases, so it
                    // does not shift the recorded lines.
                    Functions = Functions + SFTimeDifferenceSTR();
                    Functions = Functions + "    }\r\n";
                    CurrentLine++;
                    Functions = Functions + "}\r\n";
                }
            
            // The generated source is kept on the command.
            Command.FunctionC=Functions;
            // Invoke compilation
            System.CodeDom.Compiler.CompilerResults oCompilerResults = oICodeComplier.CompileAssemblyFromSource(oCompilerParameters, Functions);
            
            // Each compile error becomes a structured entry, and all of them are then thrown as
            // one exception with Source Compiler, so this method never returns false.
            if (oCompilerResults.Errors.HasErrors)
            {
                string TempErrorString=" Parameter Function Error:\n";
                foreach (System.CodeDom.Compiler.CompilerError oCompilerError in oCompilerResults.Errors)
                {
                    if (oCompilerError.IsWarning) continue;
                    try
                    {
                        TMStructuredError TM_Error=null;
                        TM_Error = new TMStructuredError();
                        TM_Error.ErrorCode = oCompilerError.ErrorNumber;
                        TM_Error.ErrorMessage = oCompilerError.ErrorText;
                        TM_Error.Source = "Compiler";
                        TM_Error.Segment = "Paremeters";
                        TM_Error.Type = 0;
                        // From holds the compiler column shifted by a fixed amount. The line, not
                        // the column, is used to find the output index.
                        TM_Error.From = oCompilerError.Column - 25;
                        int FPSearch = 0;
                        bool FPFound = false;
                        TM_Error.FIndex = -1;
                        while(FPSearch<TempFunctionPosition.Count && !FPFound)
                        {
                         
                            // The error line is matched against the recorded expression lines to
                            // find the output index. Errors on other lines keep FIndex -1.
                            if (TempFunctionPosition[FPSearch].From == oCompilerError.Line) 
                            {
                                TM_Error.FIndex = TempFunctionPosition[FPSearch].FIndex;
                                FPFound = true;
                            }
                            FPSearch++;
                        }
                        Command.ErrorsStructures.Add(TM_Error);
                    }
                    catch 
                    {
                        TMStructuredError TM_Error = new TMStructuredError();
                        TM_Error.Source = "Parser";
                        TM_Error.Segment ="Parameters";
                        TM_Error.Type = 0;
                        TM_Error.ErrorCode = "TM0001";
                        TM_Error.From = -1;
                        TM_Error.FIndex = -1;
                        TM_Error.ErrorMessage="AreFunctionsOK Procedure Failed." + oCompilerError.ToString();
                        Command.ErrorsStructures.Add(TM_Error);
                    }
                    TempErrorString = TempErrorString + oCompilerError.ToString() + "\n";
                }
                ApplicationException FPException = new ApplicationException(TempErrorString);
                FPException.Source = "Compiler";
                throw FPException;
            }
            else
            {
                return true;
            }
        }
        ///<summary> Time difference function string. This is used by the AreFunctionsOK procedure.</summary>
        private string SFTimeDifferenceSTR()
        {
            // Source of a TimeDifference(StartDate, EndDate, Type) helper for the generated
            // function class, returning text. The pieces are joined without line breaks, so the
            // helper takes up a single line.
            string TempString = "";
            TempString = TempString + "        private string TimeDifference(DateTime StartDate, DateTime EndDate, string Type)";
            TempString = TempString + "        {";
            TempString = TempString + "            try";
            TempString = TempString + "            {";
            TempString = TempString + "                TimeSpan DSpan = EndDate - StartDate;";
            TempString = TempString + "                switch (Type.ToUpper())";
            TempString = TempString + "                {";
            TempString = TempString + "                    case \"YEARS\":";
            TempString = TempString + "                    case \"YEAR\":";
            // YEAR and MONTH compare calendar fields only. The last day of one year to the first
            // day of the next counts as 1 year, and MONTH adds 12 for each year of difference.
            TempString = TempString + "                        return (EndDate.Year - StartDate.Year).ToString();";
            TempString = TempString + "                    case \"MONTHS\":";
            TempString = TempString + "                    case \"MONTH\":";
            TempString = TempString + "                        return (EndDate.Month - StartDate.Month + (EndDate.Year - StartDate.Year) * 12).ToString();";
            TempString = TempString + "                    case \"DAYS\":";
            TempString = TempString + "                    case \"DAY\":";
            // DAYS is the whole days of the span, while HOURS, MINUTES, SECONDS and MILLISECONDS
            // are components, not totals. A span of 1 day 2 hours gives 2 for HOURS.
            TempString = TempString + "                        return DSpan.Days.ToString();";
            TempString = TempString + "                    case \"HOURS\":";
            TempString = TempString + "                    case \"HOUR\":";
            TempString = TempString + "                        return DSpan.Hours.ToString();";
            TempString = TempString + "                    case \"MINUTES\":";
            TempString = TempString + "                    case \"MINUTE\":";
            TempString = TempString + "                        return DSpan.Minutes.ToString();";
            TempString = TempString + "                    case \"SECONDS\":";
            TempString = TempString + "                    case \"SECOND\":";
            TempString = TempString + "                        return DSpan.Seconds.ToString();";
            TempString = TempString + "                    case \"MILLISECONDS\":";
            TempString = TempString + "                    case \"MILLISECOND\":";
            TempString = TempString + "                        return DSpan.Milliseconds.ToString();";
            TempString = TempString + "                }";
            // Any other Type throws.
            TempString = TempString + "                ApplicationException appex = new ApplicationException(\" Time difference type \"+Type+\" unknown.\");";
            TempString = TempString + "                throw appex;";
            TempString = TempString + "            }";
            TempString = TempString + "            catch (Exception ex)";
            TempString = TempString + "            {";
            TempString = TempString + "                throw ex;";
            TempString = TempString + "            }";
            TempString = TempString + "        }";
            return TempString;
        }
        ///<summary> Time difference function int. This is used by the WhereClauseCompiledOK procedure.</summary>
        private string SFTimeDifferenceINT()
        {
            // The same helper returning int, appended to the generated WHERE class so that
            // comparisons need no parsing.
            string TempString = "";
            TempString=TempString+"        private int TimeDifference(DateTime StartDate, DateTime EndDate, string Type)";
            TempString=TempString+"        {";
            TempString=TempString+"            try";
            TempString=TempString+"            {";
            TempString=TempString+"                TimeSpan DSpan = EndDate - StartDate;";
            TempString=TempString+"                switch (Type.ToUpper())";
            TempString=TempString+"                {";
            TempString=TempString+"                    case \"YEARS\":";
            TempString=TempString+"                    case \"YEAR\":";
            TempString=TempString+"                        return EndDate.Year - StartDate.Year;";
            TempString=TempString+"                    case \"MONTHS\":";
            TempString=TempString+"                    case \"MONTH\":";
            TempString=TempString+"                        return EndDate.Month - StartDate.Month + (EndDate.Year - StartDate.Year) * 12;";
            TempString=TempString+"                    case \"DAYS\":";
            TempString=TempString+"                    case \"DAY\":";
            TempString=TempString+"                        return DSpan.Days;";
            TempString=TempString+"                    case \"HOURS\":";
            TempString=TempString+"                    case \"HOUR\":";
            TempString=TempString+"                        return DSpan.Hours;";
            TempString=TempString+"                    case \"MINUTES\":";
            TempString=TempString+"                    case \"MINUTE\":";
            TempString=TempString+"                        return DSpan.Minutes;";
            TempString=TempString+"                    case \"SECONDS\":";
            TempString=TempString+"                    case \"SECOND\":";
            TempString=TempString+"                        return DSpan.Seconds;";
            TempString=TempString+"                    case \"MILLISECONDS\":";
            TempString=TempString+"                    case \"MILLISECOND\":";
            TempString=TempString+"                        return DSpan.Milliseconds;";
            TempString=TempString+"                }";
            TempString=TempString+"                ApplicationException appex = new ApplicationException(\" Time difference type \"+Type+\" unknown.\");";
            TempString=TempString+"                throw appex;";
            TempString=TempString+"            }";
            TempString=TempString+"            catch (Exception ex)";
            TempString=TempString+"            {";
            TempString=TempString+"                throw ex;";
            TempString=TempString+"            }";
            TempString=TempString+"        }";
            return TempString;
        }

         ///<summary> Compiles the "where clause" section. This is used by the CheckWhereSection procedure.</summary>
        private bool WhereClauseCompiledOK()
        {
            
            int i = 0;
            // Nothing to compile when there is no WHERE clause.
            if (!CommandParsed.WhereExists) return true;
            // Create a C# code provider
            Microsoft.CSharp.CSharpCodeProvider oCSharpCodePrivoder = new Microsoft.CSharp.CSharpCodeProvider();
            // Create an ICodeComplier from the CSharpCodePrivoder object
            System.CodeDom.Compiler.ICodeCompiler oICodeComplier = oCSharpCodePrivoder.CreateCompiler();
            // Setup the compilation parameters
            System.CodeDom.Compiler.CompilerParameters oCompilerParameters = new System.CodeDom.Compiler.CompilerParameters();
            oCompilerParameters.GenerateExecutable = false;
            oCompilerParameters.GenerateInMemory = true;
            oCompilerParameters.OutputAssembly = "WhereFileName";
            oCompilerParameters.MainClass = "TMQLWhereClassLibrary.Where";
            // References every loaded assembly that has a file location, as the function compile
            // does.
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && assembly.Location != "") oCompilerParameters.ReferencedAssemblies.Add(assembly.Location);
            }            
            string WhereMethod = "";
            string CSCode = "";
            // The WHERE text is inserted into if(...) inside a generated bool Execute method,
            // whose parameters depend on the command.
            switch (CommandParsed.Command)
            {
                // TMFILE conditions test files, e.g. WHERE _FromFile.Length > 0. Execute receives
                // only the file names; _FromFile is always built and _IntoFile when a target is
                // given. No TimeDifference helper is added here.
                case ("TMFILE"):
                    WhereMethod = "        public bool Execute(string WhereClause,string INFromFile,string INIntoFile)\r\n";
                    CSCode = "using System;\r\n";
                    CSCode = CSCode + "using System.Collections.Generic;\r\n";
                    CSCode = CSCode + "using System.Text;\r\n";
                    CSCode = CSCode + "using System.Text.RegularExpressions;\r\n";
                    CSCode = CSCode + "using System.IO;\r\n"; 
                    CSCode = CSCode + "using System.Globalization;\r\n";
                    CSCode =CSCode+"namespace TMQLWhereClassLibrary\r\n";
                    CSCode = CSCode + "{\r\n";
                    CSCode = CSCode + "    public class Where\r\n";
                    CSCode = CSCode + "    {\r\n";
                    CSCode = CSCode + WhereMethod;
                    CSCode = CSCode + "       {\r\n";
                    if (BatchVariables != null)
                    {
                        CSCode = CSCode + BatchVariables.VariableDefinitions();
                    }
                    CSCode = CSCode + "       bool Result = false;\r\n";
                    CSCode = CSCode + "       try{\r\n";
                    CSCode = CSCode + "         FileInfo _FromFile = new FileInfo(INFromFile);\r\n";
                    CSCode = CSCode + "         FileInfo _IntoFile = null;\r\n";
                    CSCode = CSCode + "         if (INIntoFile != String.Empty)\r\n";
                    CSCode = CSCode + "           _IntoFile = new FileInfo(INIntoFile);\r\n";
                    CSCode = CSCode + "         if(" + CommandParsed.Where + ")\r\n";
                    CSCode = CSCode + "                 Result = true;\r\n";
                    CSCode = CSCode + "         else\r\n";
                    CSCode = CSCode + "                 Result = false;\r\n";
                    CSCode = CSCode + "         return Result;\r\n";
                    CSCode = CSCode + "        }\r\n";
                    CSCode = CSCode + "        catch (Exception exception)\r\n";
                    CSCode = CSCode + "        {\r\n";
                    CSCode = CSCode + "        ApplicationException FPException = new ApplicationException(\"Invalid Where Clause:\" + exception.Message);\r\n";
                    CSCode = CSCode + "           throw FPException;\r\n";
                    CSCode = CSCode + "        }\r\n";
                    CSCode = CSCode + "       }\r\n";
                    CSCode = CSCode + "    }\r\n";
                    CSCode = CSCode + "}\r\n";
                    CommandParsed.WhereClauseC = CSCode;

                    break;
                default:
                    // Other commands get the same field parameters as the function class: each
                    // connection field by name when set and as FIELD_k, then _RowID, INFromFile
                    // and INIntoFile.
                    WhereMethod = "        public bool Execute(string WhereClause";
                     i=0;
                    if (Connection.FieldArray != null) {
                        foreach (TMField TM_F in Connection.FieldArray)
                        {
                            if (TM_F.Name.Length > 0)
                            {
                                WhereMethod = WhereMethod + ",string " + TM_F.Name;
                            }
                            WhereMethod = WhereMethod + ",string FIELD_" + i.ToString();
                            i++;
                        }
                        WhereMethod = WhereMethod + ",string _RowID";
                        i++;
                        WhereMethod = WhereMethod + ",string INFromFile";
                        i++;
                        WhereMethod = WhereMethod + ",string INIntoFile";
                        i++;
                    }
                    WhereMethod = WhereMethod + ")\r\n";
                    CSCode = "using System;\r\n";
                    CSCode = CSCode + "using System.Collections.Generic;\r\n";
                    CSCode = CSCode + "using System.Text;\r\n";
                    CSCode = CSCode + "using System.IO;\r\n"; 
                    CSCode = CSCode + "using System.Text.RegularExpressions;\r\n";
                    CSCode = CSCode + "using System.Globalization;\r\n";
                    CSCode =CSCode+"namespace TMQLWhereClassLibrary\r\n";
                    CSCode = CSCode + "{\r\n";
                    CSCode = CSCode + "    public class Where\r\n";
                    CSCode = CSCode + "    {\r\n";
                    CSCode = CSCode + WhereMethod;
                    CSCode = CSCode + "       {\r\n";
                    if (BatchVariables != null)
                    {
                        CSCode = CSCode + BatchVariables.VariableDefinitions();
                    }
                    CSCode = CSCode + "       bool Result = false;\r\n";
                    CSCode = CSCode + "       try{\r\n";
                    
                    if (Connection.FieldArray != null) {
                        CSCode = CSCode + "         FileInfo _FromFile = null;\r\n";
                        CSCode = CSCode + "         if (INFromFile != String.Empty)\r\n";
                        CSCode = CSCode + "           _FromFile = new FileInfo(INFromFile);\r\n";
                        CSCode = CSCode + "         FileInfo _IntoFile = null;\r\n";
                        CSCode = CSCode + "         if (INIntoFile != String.Empty)\r\n";
                        CSCode = CSCode + "           _IntoFile = new FileInfo(INIntoFile);\r\n";
                    }
                    // The condition is inserted as written, so it must be a valid C# boolean
                    // expression over those parameters and the batch variables.
                    CSCode = CSCode + "         if(" + CommandParsed.Where + ")\r\n";
                    CSCode = CSCode + "                 Result = true;\r\n";
                    CSCode = CSCode + "         else\r\n";
                    CSCode = CSCode + "                 Result = false;\r\n";
                    CSCode = CSCode + "         return Result;\r\n";
                    CSCode = CSCode + "        }\r\n";
                    CSCode = CSCode + "        catch (Exception exception)\r\n";
                    CSCode = CSCode + "        {\r\n";
                    CSCode = CSCode + "        ApplicationException FPException = new ApplicationException(\"Invalid Where Clause:\" + exception.Message);\r\n";
                    CSCode = CSCode + "           throw FPException;\r\n";
                    CSCode = CSCode + "        }\r\n";
                    CSCode = CSCode + "       }\r\n";
                    CSCode = CSCode + SFTimeDifferenceINT();
                    CSCode = CSCode + "    }\r\n";
                    CSCode = CSCode + "}\r\n";
                    // The generated source is kept on the command.
                    CommandParsed.WhereClauseC = CSCode;
                    break;
            }
            // Invoke compilation
            System.CodeDom.Compiler.CompilerResults oCompilerResults = oICodeComplier.CompileAssemblyFromSource(oCompilerParameters, CSCode);
            
            if (oCompilerResults.Errors.HasErrors)
            {
                string TempErrorString="\n Invalid Where Clause:\n";
                foreach (System.CodeDom.Compiler.CompilerError oCompilerError in oCompilerResults.Errors)
                {
                    if (oCompilerError.IsWarning) continue;
                    try
                    {
                        TMStructuredError TM_Error =null;
                        TM_Error = new TMStructuredError();
                        TM_Error.ErrorCode = oCompilerError.ErrorNumber;
                        TM_Error.ErrorMessage = oCompilerError.ErrorText;
                        TM_Error.Type = 0;
                        TM_Error.Source = "Compiler";
                        TM_Error.Segment = "Where";
                        // Turns the error column into a statement position. WhereInd + 6 skips '
                        // WHERE', and subtracting 13 accounts for the generated text before the
                        // condition on its line.
                        TM_Error.From = CommandParsed.WhereInd + 6 + oCompilerError.Column - 13; // ** for Where preamble
                        Command.ErrorsStructures.Add(TM_Error);
                    }
                    catch 
                    {
                        TMStructuredError TM_Error = null;
                        TM_Error=new TMStructuredError();
                        TM_Error.ErrorCode="";
                        TM_Error.From=-1;
                        TM_Error.Type = 0;
                        TM_Error.Source = "Parser";
                        TM_Error.Segment ="Where";
                        TM_Error.ErrorCode="TM0001";
                        TM_Error.ErrorMessage="WhereClauseCompiledOK procedure failed." + oCompilerError.ToString();
                        Command.ErrorsStructures.Add(TM_Error);
                    }
                    TempErrorString = TempErrorString + oCompilerError.ToString() + "\n";
                }
                // Errors are appended to the text errors and false is returned, after which
                // CheckWhereSection sets IsOK false.
                Command.Errors=Command.Errors+TempErrorString;
                return false;
            }
            else return true;
        }
         ///<summary> Parses the Where colause into simple components var, operator, bracket, constant and text. This method may not be used. It was used by
        /// mathcing the source to the target. The matching is performed on the native .Net data types.</summary>
        public void ParseWhereClause(string WhereClause)
        {
            // Split components ".", " ", =",",">","<","/","\","&","^","|","--","++",'','"",','$',"%"
            char[] NewWhereClauseArray = WhereClause.ToCharArray();
            bool FirstRun = true;
            char PrevChar = System.Convert.ToChar(" ");
            char FirstChar = System.Convert.ToChar(" ");
            string[] SystemObjects = new string[1];
            SystemObjects[0] = "Field";
            char[] Operators = new char[12];
            Operators[0] = System.Convert.ToChar(".");
            Operators[1] = System.Convert.ToChar(" ");
            Operators[2] = System.Convert.ToChar("=");
            Operators[3] = System.Convert.ToChar("<");
            Operators[4] = System.Convert.ToChar(">");
            Operators[5] = System.Convert.ToChar("!");
            Operators[6] = System.Convert.ToChar("&");
            Operators[7] = System.Convert.ToChar("|");
            Operators[8] = System.Convert.ToChar("+");
            Operators[9] = System.Convert.ToChar("-");
            Operators[10] = System.Convert.ToChar("*");
            Operators[11] = System.Convert.ToChar("/");
            int i = 0;
            try
            {
                while (i < WhereClause.Length)
                {



                    if (IsInDelimiters(NewWhereClauseArray[i], Operators))
                    {
                        TempComponent.Type = "FIELD";
                        Command.WhereClauseComponents.Add(TempComponent);
                        NewWhereComponent(0, i, "");
                    }
                    else UpdateWhereComponent(NewWhereClauseArray[i]);
                    FirstRun = false;
                    i++;
                }
            }
            catch (Exception ex)
            {
                Command.IsOK = false;
                Command.Errors +=" Where Parse Error. "+ex.Message+"\r\n";
                Command.AddStructuredError(0, "Parser", "Command",Command.WhereInd, -1, "TM0001", "ParseWhereClause Procedure Failed."+ex.Message);
            }
        }
        ///<summary>Starts the new where clause parsed component. This is used by the ParseWhereClause procedure.</summary>
        private void NewWhereComponent(int ParentID, int From, string Type)
        {
            TempComponent = new TMWhereClauseComponent();
            TempComponent.ParentID = ParentID;
            TempComponent.From = From;
            TempComponent.Type = Type;
            // ComponentID is the number of components already stored, i.e. the index this
            // component will have once added.
            if (Command.WhereClauseComponents.Count == 0) TempComponent.ComponentID = 0;
            else TempComponent.ComponentID = Command.WhereClauseComponents.Count;
        }
         ///<summary> Updates the new where clause parsed component. This is used by the ParseWhereClause procedure.</summary>
        private void UpdateWhereComponent(char InChar)
        {
            TempComponent.Text = TempComponent.Text + TempComponent + InChar;
            TempComponent.Length++;
            TempComponent.To++;
        }
        ///<summary> Checks if the the character is in delimiter. This is used by the ParseWhereClause procedure.</summary>
        private bool IsInDelimiters(char InChar, char[] Delimiters)
        {
            // Linear membership test. FindAllLiterals uses it to decide whether a quote follows a
            // delimiter.
            for (int i = 0; i < Delimiters.Length; i++) if (InChar == Delimiters[i]) return true;
            return false;
        }
        ///<summary> Checks if all brackets a re closed. This is used by the CheckWhereSection procedure.</summary>
        private bool CheckBrackets(string WhereClause)
        {
            char[] WhereClauseArray = WhereClause.ToCharArray();
            int OpenBrackets = 0;
            int ClosedBrackets = 0;
            bool FirstRun = true;
            bool StringLiteralSection = false;
            char PrevChar = System.Convert.ToChar(" ");
            char FirstChar = System.Convert.ToChar(" ");
            bool SingleQuotes = false;
            int i = 0;
            while (i < WhereClause.Length)
            {
                if (StringLiteralSection)
                {
                    if (SingleQuotes)
                    {
                        if ((WhereClauseArray[i] == System.Convert.ToChar(",") || WhereClauseArray[i] == System.Convert.ToChar(" ") || WhereClauseArray[i] == System.Convert.ToChar(")")) && PrevChar == System.Convert.ToChar("'"))
                        {
                            StringLiteralSection = false;
                        }
                    }
                    else
                    {
                        if ((WhereClauseArray[i] == System.Convert.ToChar(",") || WhereClauseArray[i] == System.Convert.ToChar(" ") || WhereClauseArray[i] == System.Convert.ToChar(")")) && PrevChar == System.Convert.ToChar("\""))
                        {
                            StringLiteralSection = false;
                        }
                    }
                }
                else
                {
                    if (WhereClauseArray[i] == System.Convert.ToChar("\'"))
                    {
                        if (PrevChar == System.Convert.ToChar(",") || PrevChar == System.Convert.ToChar(" ") || PrevChar == System.Convert.ToChar("("))
                        {
                            StringLiteralSection = true;
                            SingleQuotes = true;
                        }
                    }
                    if (WhereClauseArray[i] == System.Convert.ToChar("\""))
                    {
                        if (PrevChar == System.Convert.ToChar(",") || PrevChar == System.Convert.ToChar(" ") || PrevChar == System.Convert.ToChar("("))
                        {
                            StringLiteralSection = true;
                            SingleQuotes = false;
                        }
                    }
                }
                if (!StringLiteralSection)
                {
                    if (WhereClauseArray[i] == System.Convert.ToChar("(")) OpenBrackets++;
                    if (WhereClauseArray[i] == System.Convert.ToChar(")")) ClosedBrackets++;
                }
                if (i > 1) FirstChar = PrevChar;
                PrevChar = WhereClauseArray[i];
                FirstRun = false;
                i++;
            }
            if (OpenBrackets < ClosedBrackets)
            {
                Command.Errors +=" Number of open brackets is less than number of closed brackets \r\n";
                Command.AddStructuredError(0, "Parser", "Command",-1, -1, "TM0007", "Number of open brackets is less than number of closed brackets");
                TMC.IsOK = false;
                return false;
            }
            if (OpenBrackets > ClosedBrackets)
            {
                Command.Errors +=" Number of open brackets is greater than number of closed brackets \r\n";
                Command.AddStructuredError(0, "Parser", "Command",-1, -1, "TM0007", "Number of open brackets is greater than number of closed brackets");
                TMC.IsOK = false;
                return false;
            }
            return true;
        }
        ///<summary> Splits the delimited line into value array </summary>
        private List<string> SplitDelimitedTextLine(string Line, char Delimiter, char INQuote)
        {
            List<string> Result = new List<string>();
            if (Line != null && Line.Length > 0)
            {
                if (INQuote == 'D')
                {
                    try
                    {
                        string[] TempString = Line.Split(Delimiter);
                        for (int i = 0; i < TempString.Length; i++) Result.Add(TempString[i]);
                        return Result;
                    }
                    catch (Exception ex)
                    {
                        ApplicationException NEX = new ApplicationException("Split Delimited Line:" + ex.Message);
                        NEX.Source = "System";
                        throw NEX;
                    }
                }
                else
                {
                    char Quote = System.Convert.ToChar("\"");
                    if (INQuote == System.Convert.ToChar("'")) Quote = System.Convert.ToChar("'");
                    bool Insert = true;
                    bool EmptyValue = false;
                    bool ExitDo = false;
                    bool ExitWhile = false;
                    int CurPos = 0;
                    int PosOld = 0;
                    System.Text.StringBuilder FieldInsert = new System.Text.StringBuilder("", 10000);
                    int Quotes = 0;
                    if (Line[CurPos] == Quote)
                    {
                        Insert = false;
                        CurPos = CurPos + 1;
                        Quotes = 1;
                    }
                    int i = Line.Length - 1;
                    try
                    {
                        while (!ExitWhile)
                        {
                            if (Insert)
                            {
                                if (Line[CurPos] == Delimiter)
                                {
                                    Result.Add(FieldInsert.ToString());
                                    FieldInsert.Length = 0;
                                    CurPos = CurPos + 1;
                                    PosOld = PosOld + 1;
                                    EmptyValue = true;
                                    if (CurPos < Line.Length) if (Line[CurPos] == Quote)
                                        {
                                            CurPos = CurPos + 1;
                                            Insert = false;
                                            Quotes = 1;
                                        }
                                }
                                else
                                {
                                    if (CurPos + 1 < Line.Length)
                                    {
                                        if (Line[CurPos] == Quote && Line[CurPos + 1] == Delimiter)
                                        {
                                            Result.Add(FieldInsert.ToString());
                                            FieldInsert.Length = 0;
                                            CurPos = CurPos + 2;
                                            PosOld = PosOld + 1;
                                            EmptyValue = true;
                                            Insert = false;
                                        }
                                        else
                                        {
                                            FieldInsert.Append(Line[CurPos]);
                                            CurPos = CurPos + 1;
                                            EmptyValue = false;
                                        }
                                    }
                                    else
                                    {
                                        FieldInsert.Append(Line[CurPos]);
                                        CurPos = CurPos + 1;
                                        EmptyValue = false;
                                    }
                                }
                            }
                            else
                            {
                                if (Line[CurPos] == Quote)
                                {
                                    if (Quotes == 1) Quotes = 0;
                                    else Quotes = 1;
                                }

                                if (((CurPos + 1 < Line.Length && Line[CurPos] == Quote && Line[CurPos + 1] == Delimiter)
                                    || (Line[CurPos] == Quote && CurPos + 1 >= Line.Length)) && Quotes == 0)
                                {
                                    Result.Add(FieldInsert.ToString());
                                    if (Line[CurPos] == Quote && CurPos + 1 >= Line.Length) ExitDo = true;
                                    else
                                    {
                                        FieldInsert.Length = 0;
                                        CurPos = CurPos + 2;
                                        PosOld = PosOld + 1;
                                        EmptyValue = true;
                                        if (Line.Length < CurPos) ExitDo = true;
                                        else
                                            if (i <= CurPos)
                                            {
                                                Insert = true;
                                            }
                                            else
                                            {

                                                if (Line[CurPos] == Quote)
                                                {
                                                    CurPos = CurPos + 1;
                                                    Insert = false;
                                                    Quotes = 1;
                                                }
                                                else Insert = true;
                                            }
                                    }

                                }
                                else
                                {
                                    FieldInsert.Append(Line[CurPos]);
                                    CurPos = CurPos + 1;
                                    EmptyValue = false;
                                }
                            }
                            if (CurPos > i || !(CurPos + 1 <= i || Insert))
                            {
                                ExitWhile = true;
                            }
                            else
                            {
                                if (Line[CurPos] == System.Convert.ToChar("\n"))
                                {
                                    ExitWhile = true;
                                }
                            }
                        }
                        if (!ExitDo)
                            Result.Add(FieldInsert.ToString());
                    }
                    catch (Exception ex)
                    {
                        ApplicationException NEX = new ApplicationException("Split Delimited Line:" + ex.Message);
                        NEX.Source = "System";
                        throw NEX;
                    }
                    return Result;
                }
            }
            else return Result;
        }
    }
}
