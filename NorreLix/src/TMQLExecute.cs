/*
 * Runs one parsed TMQL statement against text files with TMC profiles and keeps run counters in a
 * shared statistics struct. Execute compiles or registers the WHERE and function assemblies, picks
 * the source parser for extended commands, prepares both, and dispatches on the command word to
 * one private executor. Most executors share a loop: open the connection, read parsed lines, skip
 * invalid ones, honour TotalLines, FromLine and a header line, then test ExecuteWhere. Rewriting
 * commands write to a file named by TemporaryFileName, which then replaces the original.
 * ExecuteWhere and ExecuteFunction pass the current record's field texts to compiled code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;


namespace NorreLix
{
    // Execute SQL like TM Query Language
    public class TMQLExecute 
    {
        /// <summary>
        /// The executors fill these counters during a run. Only LinesScanned and LinesInvalid are
        /// reset when a scan starts. LinesProcessed goes on from its current value, and the
        /// TotalLines limit is compared with it. Because this is a struct, the Statistics property
        /// hands out a copy, so a caller holds a snapshot that later changes do not reach.
        /// </summary>
        public struct TMExecuteStatistics
        {
            // Total File(s) Bytes
            public long TotalBytes;
            // Lines Processed with Valid Where Clause
            public long LinesProcessed;
            // Bytes Processed;
            public long ProcessedBytes;
            // Lines Scanned
            public long LinesScanned;
            // Lines with Error (not having number of delimited fields equal to total number of fields in TMC file).
            public long LinesInvalid;
            // Time TMQL statement execution started.
            public DateTime StartTime;
            // Time TMQL statement execution ended.
            public DateTime EndTime;
            // List of counters if TMInMemory, TMInMemoryWrite and TMInMemoryRead are used.
            public List<int[]> ListOfCounters;
        }

        // Used if Compile code option is selected. It assures that generated code is not overwriten.
        private int intFunctionIndex = 0;
        // Used if Compile code option is selected. It assures that generated code is not overwriten.
        private int intWhereIndex = 0;
        // Is code generation option stored?
        private Boolean boolGenerateCode = false;
        // Path to DLLs folder where code will be generated.
        private string strDLLFolderPath = "";
        // Generated Where Clause dll file name in the form DLLs\where(number).dll
        private string strWhereClauseCode = "";
        // Generated Functions dll file name in the form DLLs\function(number).dll.
        private string strFunctionsCode = "";
        // Generated Extended Where Clause dll file name in the form DLLs\where(number).dll. 
        private string strExtWhereClauseCode = "";
        // Generated Extended Functions dll file name in the form DLLs\function(number).dll.     
        private string strExtFunctionsCode = "";
        // The TMQL statement parsed class connected to INSERT and most of the other TMQL commands.
        private TMQLParser TMQLStatement = new TMQLParser();
        // The extended TMQL statement parsed class connected to INSERT command.
        private TMQLParser TMQLStatementExt = new TMQLParser();
        // To hold select results
        private DataTable dtResultTable = new DataTable();
        // Generated function dll file name in the form DLLs\function(number).dll
        private string FunctionFileName = "";
        private TMExecuteStatistics tmeStatistics = new TMExecuteStatistics();

        // Splits the scanned records into temporary component files.
        private TMHSplitTemp TempHSplit = null;
        // TemporaryFileName
        private string TMFWhereFileName = "";
        /// <summary>
        /// Scratch row shared by two users. ExecuteSelect adds it to the result table, and TMFILE
        /// SPLIT and JOIN use it to build filtered copies of their component tables.
        /// </summary>
        private DataRow myRow;

        // Compiled functions assembly, instance and method.
        private Assembly Fassem;
        /// <summary>
        /// Instance of the compiled TMQLFunctionClassLibrary.Functions class. PrepareFunctions
        /// creates it only when code generation is on, and ExecuteFunction invokes FunctionsMethod
        /// on it when the statement does not keep DLLs.
        /// </summary>
        public object Fo;
        /// <summary>
        /// The Execute method of the compiled functions class. It receives the function index
        /// followed by the record values and returns an object whose text is the function result.
        /// </summary>
        public MethodInfo FunctionsMethod;
        // Compiled Where Clause assembly, instance and method.
        private Assembly Wassem;
        /// <summary>
        /// Instance of the compiled TMQLWhereClassLibrary.Where class. PrepareWhereClause sets it
        /// only in code generation mode, and ExecuteWhere uses it when KeepDLLs is off.
        /// </summary>
        public object Wo;
        /// <summary>
        /// The Execute method of the compiled WHERE class. Its result goes through
        /// Convert.ToBoolean, and a true result admits the current record.
        /// </summary>
        public MethodInfo WhereClauseMethod;
        // Parameters passed to the Where Clause.
        private object[] WhereParameters;

        // Partial read settings.
        private bool boolPartialRead = false;
        /// <summary>
        /// Number of matches SELECT keeps when partial read is on. The PartialReadCount setter only
        /// ever turns boolPartialRead on, so once a positive count has been set, this instance
        /// stays in partial read mode.
        /// </summary>
        private int intPartialReadCount = 0;
        /// <summary>
        /// Number of matching records SELECT skips before it starts keeping rows. Zero or less
        /// means no offset.
        /// </summary>
        private int intPartialReadOffset = 0;
        /// <summary>
        /// When false, SELECT stops scanning as soon as a match falls past the partial read window.
        /// When true the scan goes on, so the statistics still cover the whole file.
        /// </summary>
        private bool boolPartialReadContinue = true;

        // File names passed to the Where Clause for TMFILE SPLIT and JOIN.
        private string TMFileJoinWildcardFromFile = "";
        /// <summary>
        /// Second file name passed to the WHERE clause for TMFILE SPLIT and JOIN. For SPLIT it is
        /// the component name, and for JOIN it is the joined result file.
        /// </summary>
        private string TMFileJoinWildcardIntoFile = "";
        /// <summary>
        /// ExecuteTMFile sets this for SPLIT and JOIN. It makes ExecuteWhere pass the two
        /// per-component names above instead of the FROM and INTO values of the statement.
        /// </summary>
        private bool TMFileIsSplitJoin = false;

        /// <summary>
        /// Lines added by REPORT commands, in the order the commands ran. Nothing in this class
        /// clears the list.
        /// </summary>
        public List<string> BatchReport = new List<string>();
        // Characters removed from TMKEEP field names.
        private char[] SpecialCharacters = new char[] { ' ', '(', ')', '+', '-', '/', '*', ',', '[', ']', '{', '}', '\\', '=', '&', ';', '|', '!', '>', '<', '.', '"', '\'', '@', '#', '$', '%', '^', '_', '~', ':' };
        /// <summary>
        /// Global variables that the variable commands write to in MoveToGlobalVariables, which
        /// creates the collection when it is null. INSERT reads variables from the parser's own
        /// BatchVariables, not from this field.
        /// </summary>
        public TMQLBatchVariables BatchVariables = null;
        /// <summary>
        /// Staging list for the values a variable command produces before they are moved into
        /// BatchVariables. AddToTempVariables creates it on first use.
        /// </summary>
        public TMQLBatchVariables TempVariables = null;
        /// <summary>
        /// Registry of loaded DLLs. Execute calls it whenever CreateCode is false and the statement
        /// has a WHERE clause or functions. ExecuteWhere and ExecuteFunction go through it when
        /// KeepDLLs is set, so it must be assigned before any such call.
        /// </summary>
        public BatchDLLs WSActiveDLLs = null;

        /// <summary>
        /// Does no setup. The DLL folder, the DLL registry and the variable collections are all
        /// assigned through public members before Execute is called.
        /// </summary>
        public TMQLExecute()
        {
        }

        /// <summary>
        /// Component table of the last TMHSPLIT run. Only ExecuteTMHSplit creates TempHSplit, so
        /// reading this property before such a run throws a NullReferenceException.
        /// </summary>
        public System.Data.DataTable TMHSplitResults { get { return TempHSplit.FileComponents; } }
        /// <summary>
        /// The PartialReadCount setter clamps negatives to zero and switches partial reading on for
        /// any positive value. Example: setting -5 stores 0 and leaves the mode as it was, while
        /// setting 5 stores 5 and turns partial reading on.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Partial Read Count")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public int PartialReadCount { get { return intPartialReadCount; } set { intPartialReadCount = value; if (intPartialReadCount < 0) intPartialReadCount = 0; if (intPartialReadCount > 0) boolPartialRead = true; } }
        // If partial read is requested starting scanning from the following line.
        [System.ComponentModel.DescriptionAttribute("Partial Read Offset")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public int PartialReadOffset { get { return intPartialReadOffset; } set { intPartialReadOffset = value; } }
        // Sets the partial read continue on or off.
        [System.ComponentModel.CategoryAttribute("Appearance"),
        System.ComponentModel.DescriptionAttribute("Partial Read Continue")]
        public bool PartialReadContinue { get { return boolPartialReadContinue; } set { boolPartialReadContinue = value; } }

        // Path to DLLs folder where code will be generated.
        [System.ComponentModel.DescriptionAttribute("TMQL Execute Path")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public string DLLFolderPath { get { return strDLLFolderPath; } set { strDLLFolderPath = value.Trim(); if (!strDLLFolderPath.EndsWith(Path.DirectorySeparatorChar.ToString())) strDLLFolderPath = value.Trim() + Path.DirectorySeparatorChar; } }
        // Generated Where Clause dll file name in the form \DLLs\where#.dll
        [System.ComponentModel.CategoryAttribute("Appearance")]
        [System.ComponentModel.DescriptionAttribute("TMQL Where Clause Code")]
        public string WhereClauseCode { get { return strWhereClauseCode; } set { strWhereClauseCode = value; } }
        // Generated Functions dll file name in the form \DLLs\function#.dll
        [System.ComponentModel.DescriptionAttribute("TMQL Functions Code")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public string FunctionsCode { get { return strFunctionsCode; } set { strFunctionsCode = value; } }

        // Generated Extended Where Clause dll file name in the form DLLs\where#.dll
        [System.ComponentModel.DescriptionAttribute("TMQL Extended Where Clause Code")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public string WhereClauseCodeExt { get { return strExtWhereClauseCode; } set { strExtWhereClauseCode = value; } }
        // Generated Extended Functions dll file name in the form DLLs\function#.dll
        [System.ComponentModel.CategoryAttribute("Appearance")]
        [System.ComponentModel.DescriptionAttribute("TMQL Extended Functions Code")]
        public string FunctionsCodeExt { get { return strExtFunctionsCode; } set { strExtFunctionsCode = value; } }

        // Number for generated Functions dll file name in the form DLLs\function#.dll
        [System.ComponentModel.DescriptionAttribute("TMQL Function Index")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public int FunctionIndex { get { return intFunctionIndex; } set { intFunctionIndex = value; } }
        // Number for generated Where Clause dll file name in the form DLLs\where#.dll
        [System.ComponentModel.CategoryAttribute("Appearance")]
        [System.ComponentModel.DescriptionAttribute("TMQL Where Clause Index")]
        public int WhereIndex { get { return intWhereIndex; } set { intWhereIndex = value; } }

        /// <summary>
        /// Execute overwrites this flag with its CreateCode argument. When it is true,
        /// PrepareWhereClause and PrepareFunctions compile fresh numbered DLLs and load them for
        /// reflection calls. When it is false, the parser's DLL names are compiled once and reused.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("TMQL Where Clause Index")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public Boolean GenerateCode { get { return boolGenerateCode; } set { boolGenerateCode = value; } }

        // Execution results
        [System.ComponentModel.CategoryAttribute("Appearance")]
        [System.ComponentModel.DescriptionAttribute("Execution results")]
        public System.Data.DataTable ResultTable { get { return dtResultTable; } set { dtResultTable = value; } }

        // Execution results
        [System.ComponentModel.DescriptionAttribute("Execution results")]
        [System.ComponentModel.CategoryAttribute("Appearance")]
        public TMExecuteStatistics Statistics { get { return tmeStatistics; } }

        // Exts order is important. First the regular and then the external.
        public void Execute(TMQLParser INStatement, TMQLParser INStatementExt, Boolean CreateCode, string CodePath)
        {
            // Every failure below, compiler and executor errors alike, is rethrown as an
            // ApplicationException whose message starts with "TM Execute Error:". Only the message
            // of the inner exception is kept, not its type.
            try
            {
                boolGenerateCode = CreateCode;
                // Without code generation the DLL names come from the parser. A DLL is compiled
                // only when its file is missing from the DLL folder, so an existing file is reused
                // as it is. It is then registered once in WSActiveDLLs.
                if (!CreateCode)
                {

                    // Function DLLs are registered with a parameter count of 0, while WHERE DLLs
                    // are registered with the length of WhereParameters.
                    if ((INStatement != null) && (INStatement.CommandParsed.FunctionExists))
                    {
                        if (!File.Exists(strDLLFolderPath.Trim() + INStatement.CommandParsed.FunctionDLLName))
                        {
                            CompileFunctions(INStatement);
                        }
                        // Exists is checked first, so a DLL already registered by an earlier
                        // statement is not loaded again.
                        if (!WSActiveDLLs.Exists(strDLLFolderPath.Trim() + INStatement.CommandParsed.FunctionDLLName)) WSActiveDLLs.LoadSingle(strDLLFolderPath.Trim() + INStatement.CommandParsed.FunctionDLLName, 0);
                    }
                    // The parameter count registered for the WHERE DLL has to match the compiled
                    // Execute signature. When the file already exists, the count is read by
                    // reflection from TMQLWhereClassLibrary.Where.Execute.
                    if ((INStatement != null) && (INStatement.CommandParsed.WhereExists))
                    {
                        if (!File.Exists(strDLLFolderPath.Trim() + INStatement.CommandParsed.WhereClauseDLLName))
                        {
                            CompileWhereClause(INStatement);
                        }
                        else WhereParameters = new object[Assembly.LoadFrom(strDLLFolderPath.Trim() + INStatement.CommandParsed.WhereClauseDLLName).GetType("TMQLWhereClassLibrary.Where").GetMethod("Execute").GetParameters().Length];
                        // The WHERE DLL is registered with the parameter count taken from
                        // WhereParameters. CompileWhereClause sizes WhereParameters, so when it runs, it
                        // must run before this line; a DLL already built gives its own count.
                        if (!WSActiveDLLs.Exists(strDLLFolderPath.Trim() + INStatement.CommandParsed.WhereClauseDLLName)) WSActiveDLLs.LoadSingle(strDLLFolderPath.Trim() + INStatement.CommandParsed.WhereClauseDLLName, WhereParameters.Length);
                    }
                    // The extended statement is handled after the regular one. WhereParameters is
                    // a single field, so when both statements have a WHERE clause, the size left
                    // after this block is the extended statement's.
                    if ((INStatementExt != null) && (INStatementExt.CommandParsed.FunctionExists))
                    {
                        if (!File.Exists(strDLLFolderPath.Trim() + INStatementExt.CommandParsed.FunctionDLLName))
                        {
                            CompileFunctions(INStatementExt);
                        }
                        if (!WSActiveDLLs.Exists(strDLLFolderPath.Trim() + INStatementExt.CommandParsed.FunctionDLLName)) WSActiveDLLs.LoadSingle(strDLLFolderPath.Trim() + INStatementExt.CommandParsed.FunctionDLLName, 0);
                    }
                    if ((INStatementExt != null) && (INStatementExt.CommandParsed.WhereExists))
                    {
                        if (!File.Exists(strDLLFolderPath.Trim() + INStatementExt.CommandParsed.WhereClauseDLLName))
                        {
                            CompileWhereClause(INStatementExt);
                        }
                        else WhereParameters = new object[Assembly.LoadFrom(strDLLFolderPath.Trim() + INStatementExt.CommandParsed.WhereClauseDLLName).GetType("TMQLWhereClassLibrary.Where").GetMethod("Execute").GetParameters().Length];
                        if (!WSActiveDLLs.Exists(strDLLFolderPath.Trim() + INStatementExt.CommandParsed.WhereClauseDLLName)) WSActiveDLLs.LoadSingle(strDLLFolderPath.Trim() + INStatementExt.CommandParsed.WhereClauseDLLName, WhereParameters.Length);
                    }
                }
                // The compile checks above use the folder path as it was before this assignment,
                // and from here on CodePath is used. Unlike the DLLFolderPath setter, this
                // assignment adds no trailing separator, so names built later by concatenation
                // expect CodePath to end with one.
                strDLLFolderPath = CodePath;
                // A fresh list for each Execute. Only an extended INSERT with in-memory processing
                // adds counter arrays to it.
                tmeStatistics.ListOfCounters = new List<int[]>();
                // The connection's temporary path follows the code path.
                INStatement.Connection.TempPath = strDLLFolderPath;
                // For an extended command, INStatement is the destination side and is kept in
                // TMQLStatementExt. The source side becomes TMQLStatement: INStatementExt when it
                // is given, otherwise the command text reparsed into the parser already held in
                // TMQLStatement.
                if (INStatement.CommandParsed.IsExtended)
                {
                    TMQLStatementExt = INStatement;
                    if (INStatementExt == null) TMQLStatement.ParseQuery(INStatement.CommandParsed.Value.Trim());
                    else TMQLStatement = INStatementExt;
                }
                else TMQLStatement = INStatement;

                // WHERE is prepared before functions, so WhereParameters is already sized when the
                // functions are prepared and executed.
                if (TMQLStatement.CommandParsed.WhereExists) PrepareWhereClause(TMQLStatement, false);
                // Both preparation steps look at TMQLStatement, the source side, so an extended
                // command compiles the source statement's WHERE clause and functions.
                if (TMQLStatement.CommandParsed.FunctionExists) PrepareFunctions(TMQLStatement, false);

                // Dispatch uses INStatement's command word, not TMQLStatement's. A command word
                // not listed below falls through, and Execute returns without doing anything.
                switch (INStatement.CommandParsed.Command)
                {
                    case "SELECT":
                        ExecuteSelect();
                        return;
                    case "DELETE":
                        ExecuteDelete();
                        return;
                    case "UPDATE":
                        ExecuteUpdate();
                        return;
                    case "INSERT":
                        // The extended flag decides between two modes. INSERT either writes one
                        // record of constants or copies matching source records into the
                        // destination.
                        ExecuteInsert(INStatement.CommandParsed.IsExtended);
                        return;
                    case "TMVJOIN":
                        ExecuteTMVJoin();
                        return;
                    case "TMHSPLIT":
                        ExecuteTMHSplit();
                        return;
                    case "TMDEDUP":
                        ExecuteTMDeDup();
                        return;
                    case "TMKEEP":
                        ExecuteTMKeep();
                        return;
                    case "TMFILE":
                        ExecuteTMFile();
                        return;
                    // TMDIRECTORY is accepted but does no work here.
                    case "TMDIRECTORY":
                        return;
                    // ERROR and REPORT share one executor, which switches on the command word
                    // again.
                    case "ERROR":
                    case "REPORT":
                        ExecuteBatchSimpleCommand();
                        return;
                    // Typed declarations and the "_" form share ExecuteTMVariable. The "_" form
                    // assigns to variables that already exist, so their type is looked up instead
                    // of taken from the command word.
                    case "STRING":
                    case "INT":
                    case "LONG":
                    case "DECIMAL":
                    case "DATETIME":
                    case "CHAR":
                    case "BOOL":
                    case "_":
                        ExecuteTMVariable();
                        return;
                }
            }
            catch (Exception w)
            {
                // Source is set to TMSQLExecute, so the ERRORCOMMAND source set by the ERROR
                // command does not reach the caller. Its "<!>" marker survives only inside the
                // message.
                ApplicationException we = new System.ApplicationException("TM Execute Error:" + w.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // Start TMVariable implementation
        private void ExecuteTMVariable()
        {
            // Holds the exception being thrown, so the inner throw and the catch can both set its
            // Source.
            ApplicationException e = null;
            // True when any output is an aggregate. Several matching records are then allowed and
            // folded into aggregate values instead of raising the multiple-values error.
            Boolean vAggregate = false;
            try
            {
                // A FromInd of zero means there is no FROM part. Values then come from constants,
                // from the current text of connection fields, or from functions, and no file is
                // read.
                if (TMQLStatement.CommandParsed.FromInd == 0)
                {
                    tmeStatistics.StartTime = System.DateTime.Now;
                    String vType = TMQLStatement.CommandParsed.Command;
                    foreach (TMOutput vTMO in TMQLStatement.Output)
                    {
                        // The "_" form carries no type, so each variable's declared type is looked
                        // up in BatchVariables.
                        if (TMQLStatement.CommandParsed.Command == "_") vType = BatchVariables.VarType(vTMO.OutFieldName);
                        if (vTMO.Constant)
                        {
                            AddToTempVariables(vTMO.OutFieldName, vType, vTMO.Text);
                        }
                        else
                        {
                            if (vTMO.INFieldFunction.Trim() == "")
                            {
                                // No line is read in this branch, so the field text is whatever
                                // the connection's field array holds at this moment.
                                AddToTempVariables(vTMO.OutFieldName, vType, TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                            }
                            else
                            {
                                AddToTempVariables(vTMO.OutFieldName, vType, ExecuteFunction(vTMO.Index));
                            }
                        }
                        if (vTMO.IsAggregate) vAggregate = true;
                    }
                    // Staged values become global only after every output has been evaluated, so
                    // an exception part way through leaves BatchVariables untouched.
                    MoveToGlobalVariables();
                    tmeStatistics.EndTime = System.DateTime.Now;
                }
                else
                {
                    // With a FROM part the file is scanned as in SELECT. The WHERE clause must
                    // then pick exactly one record unless some output is an aggregate.
                    tmeStatistics.StartTime = System.DateTime.Now;
                    TMQLStatement.Connection.Open(true);
                    tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                    tmeStatistics.LinesScanned = 0;
                    tmeStatistics.LinesInvalid = 0;
                    // Aggregate mode is settled before the scan because the multiple-values check
                    // needs it at the first match.
                    foreach (TMOutput vTMO in TMQLStatement.Output)
                    {
                        if (vTMO.IsAggregate) vAggregate = true;
                    }
                    // The first line is read before the loop. Each branch below reads the next
                    // line itself before it continues, so EOF is always tested on fresh data.
                    TMQLStatement.Connection.ReadNextLineParsed();
                    while (!TMQLStatement.Connection.EOF)
                    {
                        tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                        // Lines whose field count does not fit the profile are counted and
                        // skipped. They are not counted as scanned and never reach the WHERE
                        // clause.
                        if (TMQLStatement.Connection.ParsedLengthError)
                        {
                            tmeStatistics.LinesInvalid++;
                            TMQLStatement.Connection.ReadNextLineParsed();
                        }
                        else
                        {
                            // Once TotalLines matches have been processed, the scan stops. A
                            // TotalLines of zero or less means no limit.
                            if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                            {
                                TMQLStatement.Connection.ReadNextLineParsed();
                                break;
                            }
                            tmeStatistics.LinesScanned++;
                            // FromLine counts scanned valid lines starting at 1, so FromLine 3
                            // skips the first two. When the file has column names in its first
                            // line, that line is skipped as well.
                            if (((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine)) || ((TMQLStatement.Connection.ColumnNamesInFirstLine) && (tmeStatistics.LinesScanned < 2)))
                            {
                                TMQLStatement.Connection.ReadNextLineParsed();
                                continue;
                            }
                            if (ExecuteWhere())
                            {
                                if ((tmeStatistics.LinesProcessed > 0) && (!vAggregate))
                                {
                                    TMQLStatement.Connection.Close();
                                    e = new System.ApplicationException("- Multiple values cannot be assigned to the variable. Use Offset or (more) specific WHERE clause");
                                    e.Source = "TMSQLExecute";
                                    throw e;
                                }
                                tmeStatistics.LinesProcessed++;
                                foreach (TMOutput vTMO in TMQLStatement.Output)
                                {
                                    if (vTMO.Constant)
                                    {
                                        // Without aggregates each output is staged at once, typed
                                        // with the command word. For the "_" form that word is
                                        // "_", which does no harm because MoveToGlobalVariables
                                        // updates those variables by name and ignores the type.
                                        if (!vAggregate) AddToTempVariables(vTMO.OutFieldName, TMQLStatement.CommandParsed.Command, vTMO.Text);
                                    }
                                    else
                                    {
                                        if (vTMO.INFieldFunction.Trim() == "")
                                        {
                                            if (!vAggregate) AddToTempVariables(vTMO.OutFieldName, TMQLStatement.CommandParsed.Command, TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                                            else
                                            {
                                                // In aggregate mode each non-aggregate output keeps
                                                // the value of the last matching record in
                                                // vTMO.Text, and that value is staged after the
                                                // scan.
                                                if (vTMO.IsAggregate)
                                                {
                                                    // Aggregate type 0 counts matches, so it is fed "1"
                                                    // for each match. Other types receive the field
                                                    // text.
                                                    if (vTMO.Aggregate.Type == 0) vTMO.Aggregate.Update("1");
                                                    else vTMO.Aggregate.Update(TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                                                }
                                                else vTMO.Text = TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text;
                                            }
                                        }
                                        else
                                        {
                                            if (!vAggregate) AddToTempVariables(vTMO.OutFieldName, TMQLStatement.CommandParsed.Command, ExecuteFunction(vTMO.Index));
                                            else
                                            {
                                                if (vTMO.IsAggregate)
                                                {
                                                    if (vTMO.Aggregate.Type == 0) vTMO.Aggregate.Update("1");
                                                    else vTMO.Aggregate.Update(ExecuteFunction(vTMO.Index));
                                                }
                                                else vTMO.Text = ExecuteFunction(vTMO.Index);
                                            }
                                        }
                                    }
                                }
                            }
                            TMQLStatement.Connection.ReadNextLineParsed();
                        }
                    }
                    // Aggregate results are staged only after the whole scan. If nothing matched
                    // in non-aggregate mode, nothing is staged. MoveToGlobalVariables then
                    // declares each output with an empty value when TempVariables is still null.
                    if (vAggregate)
                    {
                        foreach (TMOutput vTMO in TMQLStatement.Output)
                        {
                            if (vTMO.IsAggregate) AddToTempVariables(vTMO.OutFieldName, TMQLStatement.CommandParsed.Command, vTMO.Aggregate.Text);
                            else AddToTempVariables(vTMO.OutFieldName, TMQLStatement.CommandParsed.Command, vTMO.Text);
                        }
                    }
                    TMQLStatement.Connection.Close();
                    MoveToGlobalVariables();
                    tmeStatistics.EndTime = System.DateTime.Now;
                }
            }
            catch (Exception e1)
            {
                if (TMQLStatement.Connection.FieldArray != null) TMQLStatement.Connection.Close();
                // The message gets the "-Variable:" prefix, and Execute adds its own prefix in
                // front of it.
                e = new System.ApplicationException("-Variable:" + e1.Message);
                e.Source = "TMSQLExecute";
                throw e;
            }
        }

        private void AddToTempVariables(string Name, string Type, string Value)
        {
            try
            {
                // The collection is created lazily. A failure from its Add is rethrown with the "-
                // Add Variable:" prefix.
                if (TempVariables == null) TempVariables = new TMQLBatchVariables();
                TempVariables.Add(Name, Type, Value);
            }
            catch (Exception e1)
            {
                ApplicationException e = new System.ApplicationException("- Add Variable:" + e1.Message);
                e.Source = "TMSQLExecute";
                throw e;
            }
        }

        private void MoveToGlobalVariables()
        {
            // BatchVariables is created when the caller has not supplied one, and later statements
            // on this instance then share it.
            if (BatchVariables == null) BatchVariables = new TMQLBatchVariables();
            String vT;
            try
            {
                // Staged values are moved in the order they were added.
                if (TempVariables != null)
                {
                    foreach (TMQLBatchVariable vV in TempVariables.Variables)
                    {
                        // The "_" form changes the value of an existing variable by name. Typed
                        // commands add a new variable with its staged type.
                        if (TMQLStatement.CommandParsed.Command == "_") BatchVariables.Update(vV.Name, vV.Value);
                        else BatchVariables.Add(vV.Name, vV.Type, vV.Value);
                    }
                }
                else
                {
                    // With nothing staged, each output is still declared with an empty value. A
                    // typed declaration therefore creates its variables even when no record
                    // matched.
                    foreach (TMOutput vTMO in TMQLStatement.Output)
                    {
                        if (TMQLStatement.CommandParsed.Command == "_") BatchVariables.Update(vTMO.OutFieldName, "");
                        else
                        {
                            // The stored type name is the command word in lower case, except
                            // DATETIME, which becomes DateTime. Example: INT gives "int" and
                            // DECIMAL gives "decimal".
                            vT = TMQLStatement.CommandParsed.Command.ToLower();
                            if (vT == "datetime") vT = "DateTime";
                            BatchVariables.Add(vTMO.OutFieldName, vT, "");
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Failures from the variable collection are rethrown with the "- Move Variable:"
                // prefix.
                ApplicationException e = new System.ApplicationException("- Move Variable:" + e1.Message);
                e.Source = "TMSQLExecute";
                throw e;
            }
        }
        // End of TMVariable implementation

        private void ExecuteTMFile()
        {
            // TMFILE works on whole files. The first comma-separated item of Parameters names the
            // action. A second item, when present, is a flag whose meaning depends on the action.
            tmeStatistics.StartTime = System.DateTime.Now;

            // DELETE file_name
            // COPY from_file_name to_file_name
            // MOVE from_file_name to_file_name [OVERWRITE]
            // RENAME from_file_name to_file_name
            // CREATE file_name
            // SPLIT file_name
            // JOIN file_wild_card
            // INSERTLF file_name

            string[] cs = TMQLStatement.CommandParsed.Parameters.Split(',');
            // A FROM value wrapped in double quotes has the quotes removed. Example: "in data.txt"
            // in quotes becomes in data.txt. A value that is only a pair of quotes is left
            // unchanged.
            if (TMQLStatement.CommandParsed.From.Trim().EndsWith("\""))
            {
                char[] cs1 = TMQLStatement.CommandParsed.From.Trim().ToCharArray();
                if ((cs1[0] == '"') && (TMQLStatement.CommandParsed.From.Trim().Length > 2)) TMQLStatement.CommandParsed.From = TMQLStatement.CommandParsed.From.Trim().Substring(1, TMQLStatement.CommandParsed.From.Trim().Length - 2);
            }
            // INTO is unquoted here for every action except SPLIT. A SPLIT INTO can hold two
            // comma-separated parts and a code page, so SPLIT unquotes each part later.
            if (TMQLStatement.CommandParsed.Into != null)
            {
                if (cs[0].ToUpper().Trim() != "SPLIT")
                {
                if ((TMQLStatement.CommandParsed.Into.Trim().StartsWith("\"")) && (TMQLStatement.CommandParsed.Into.Trim().EndsWith("\"")))
                {
                    if (TMQLStatement.CommandParsed.Into.Trim().Length > 2) TMQLStatement.CommandParsed.Into = TMQLStatement.CommandParsed.Into.Trim().Substring(1, TMQLStatement.CommandParsed.Into.Trim().Length - 2);
                }
                }
            }

            try
            {
                FileInfo infl = null;
                TMConnection outtmic = null;
                // For actions other than JOIN and SPLIT, the WHERE clause is evaluated once,
                // against the FROM and INTO names, and a false result ends the command without
                // error. JOIN and SPLIT evaluate it per component later.
                if ((cs[0].ToUpper().Trim() != "JOIN") && (cs[0].ToUpper().Trim() != "SPLIT"))
                {
                    if (ExecuteWhere() == false)
                    {
                        tmeStatistics.EndTime = System.DateTime.Now;
                        return;
                    }
                }
                // Profile (TMC) file of the FROM file.
                string inTMC = "";
                // The profile of the FROM file is the same path with a .tmc extension. Example:
                // in/data.txt has the profile in/data.tmc.
                if ((cs[0].ToUpper().Trim() != "JOIN") && (cs[0].ToUpper().Trim() != "SPLIT"))
                {
                    infl = new FileInfo(TMQLStatement.CommandParsed.From.Trim());
                    inTMC = Path.ChangeExtension(TMQLStatement.CommandParsed.From.Trim(), ".tmc");
                }
                else TMFileIsSplitJoin = true;
                string outTMC = "";
                switch (cs[0].ToUpper().Trim())
                {
                    // DELETE file_name
                    case "DELETE":
                        // DELETE removes the file and, if one exists, its profile.
                        File.Delete(TMQLStatement.CommandParsed.From.Trim());
                        if (File.Exists(inTMC)) File.Delete(inTMC);
                        break;
                    // COPY from_file_name to_file_name
                    case "COPY":
                        // COPY with any second parameter overwrites an existing INTO file. Without
                        // one, File.Copy throws when the target already exists.
                        if (cs.Length > 1)
                        {
                            File.Copy(TMQLStatement.CommandParsed.From.Trim(), TMQLStatement.CommandParsed.Into.Trim(), true);
                        }
                        else
                        {
                            File.Copy(TMQLStatement.CommandParsed.From.Trim(), TMQLStatement.CommandParsed.Into.Trim());
                        }
                        // Addapt the profile if exists from file. In case the INTO file is not profiled or profile exists no problem.
                        if (File.Exists(inTMC))
                        {
                            // The FROM profile is loaded, pointed at the INTO file and saved as
                            // the INTO file's .tmc, so the copy can be read with the same field
                            // layout.
                            outtmic = new TMConnection(inTMC);
                            outtmic.ConnectionString = TMQLStatement.CommandParsed.Into.Trim();

                            outTMC = Path.ChangeExtension(TMQLStatement.CommandParsed.Into.Trim(), ".tmc");
                            outtmic.Name = outTMC;

                            outtmic.SaveProfile();
                        }
                        break;
                    // MOVE from_file_name to_file_name
                    // Addapt the profile if exists from file. In case the INTO file is not profiled or profile exists no problem.
                    case "MOVE":
                        // MOVE deletes an existing target only when the second parameter is
                        // OVERWRITE. Otherwise File.Move throws if the target exists.
                        if (cs.Length > 1)
                        {
                            if (cs[1].ToUpper().Trim() == "OVERWRITE")
                            {
                                if (File.Exists(TMQLStatement.CommandParsed.Into.Trim())) File.Delete(TMQLStatement.CommandParsed.Into.Trim());
                            }
                        }
                        File.Move(TMQLStatement.CommandParsed.From.Trim(), TMQLStatement.CommandParsed.Into.Trim());
                        if (File.Exists(inTMC))
                        {
                            outtmic = new TMConnection(inTMC);
                            outtmic.ConnectionString = TMQLStatement.CommandParsed.Into.Trim();

                            outTMC = Path.ChangeExtension(TMQLStatement.CommandParsed.Into.Trim(), ".tmc");
                            outtmic.Name = outTMC;

                            outtmic.SaveProfile();
                            // The old profile is removed only when its name differs from the new
                            // one. Moving to a path with the same base name therefore keeps the
                            // profile that was just saved.
                            if (inTMC != outTMC) File.Delete(inTMC);
                        }
                        break;
                    // RENAME from_file_name to_file_name
                    // Addapt the profile if exists from file. In case the INTO file is not profiled or profile exists no problem.
                    case "RENAME":
                        // RENAME with any second parameter first deletes an existing target.
                        string tmpfl = "";
                        if (cs.Length > 1)
                        {
                            if (File.Exists(TMQLStatement.CommandParsed.Into.Trim())) File.Delete(TMQLStatement.CommandParsed.Into.Trim());
                        }
                        try
                        {
                            infl = new FileInfo(TMQLStatement.CommandParsed.From.Trim());

                            // File.Replace needs a backup path. TMTEMP.BAK in the source folder
                            // serves as that path and is cleared both before and after the call.
                            tmpfl = Path.Combine(infl.DirectoryName, "TMTEMP.BAK");
                            if (File.Exists(tmpfl)) File.Delete(tmpfl);
                            // File.Replace requires the destination to exist, so an empty one is
                            // created first. The source's content then takes the destination's
                            // place, and the source name disappears.
                            if (!File.Exists(TMQLStatement.CommandParsed.Into.Trim()))
                            {
                                FileStream fs = File.Create(TMQLStatement.CommandParsed.Into.Trim());
                                fs.Close();
                                fs.Dispose();
                            }
                            File.Replace(TMQLStatement.CommandParsed.From.Trim(), TMQLStatement.CommandParsed.Into.Trim(), tmpfl);

                            if (File.Exists(inTMC))
                            {
                                outtmic = new TMConnection(inTMC);
                                outtmic.ConnectionString = TMQLStatement.CommandParsed.Into.Trim();

                                outTMC = Path.ChangeExtension(TMQLStatement.CommandParsed.Into.Trim(), ".tmc");
                                outtmic.Name = outTMC;

                                outtmic.SaveProfile();
                                if (inTMC != outTMC) File.Delete(inTMC);
                            }
                            if (File.Exists(tmpfl)) File.Delete(tmpfl);

                        }
                        catch (Exception exc)
                        {
                            // Errors are wrapped here and then wrapped again by the outer catch,
                            // so the final message reads "-TMFILE: RENAME -TMFILE:" followed by
                            // the inner text.
                            tmeStatistics.EndTime = System.DateTime.Now;
                            ApplicationException th = new System.ApplicationException("-TMFILE:" + exc.Message);
                            th.Source = "TMSQLExecute";
                            throw th;
                        }
                        break;
                    // CREATE with any second parameter creates the file or truncates an existing
                    // one. Without one, an existing file is left untouched.
                    case "CREATE":
                        FileStream ffs = null;
                        if (cs.Length > 1)
                        {
                            ffs = File.Create(TMQLStatement.CommandParsed.From.Trim());
                        }
                        else
                        {
                            if (!File.Exists(TMQLStatement.CommandParsed.From.Trim()))
                                ffs = File.Create(TMQLStatement.CommandParsed.From.Trim());
                        }
                        // The stream is closed at once because only the file's existence is
                        // wanted.
                        if (ffs != null)
                        {
                            ffs.Close();
                            ffs.Dispose();
                        }
                        break;
                    // SPLIT file_name
                    case "SPLIT":
                        // A FROM value may end in a code page suffix such as (CP1252). The suffix
                        // is cut out, then the brackets and every C and P letter are removed.
                        // Example: data.txt (CP1252) gives 1252, which is passed to
                        // Encoding.GetEncoding.
                        string inencoding = "";
                        Encoding fromencoding = null;
                        // Any FROM that ends in a closing bracket must contain (CP, compared in
                        // upper case, or the command fails.
                        if (TMQLStatement.CommandParsed.From.Trim().EndsWith(")"))
                        {
                            if (TMQLStatement.CommandParsed.From.Trim().ToUpper().IndexOf("(CP") < 0)
                            {
                                ApplicationException err = new System.ApplicationException("-TMFILE: FROM file code page must start with \"(CP\".");
                                err.Source = "TMSQLExecute";
                                throw err;
                            }
                            inencoding = TMQLStatement.CommandParsed.From.Trim().Substring(TMQLStatement.CommandParsed.From.Trim().ToUpper().IndexOf("(CP"));
                            inencoding = inencoding.ToUpper().Replace("(", "");
                            inencoding = inencoding.Trim().Replace("C", "");
                            inencoding = inencoding.Trim().Replace("P", "");
                            inencoding = inencoding.Trim().Replace(")", "").Trim();
                            try
                            {
                                fromencoding = Encoding.GetEncoding(inencoding);
                            }
                            catch (Exception exc)
                            {
                                tmeStatistics.EndTime = System.DateTime.Now;
                                ApplicationException th = new System.ApplicationException("-TMFILE: FROM file encoding error. " + exc.Message);
                                th.Source = "TMSQLExecute";
                                throw th;
                            }
                            TMQLStatement.CommandParsed.TMFSplit.ReadEncoding = fromencoding;
                        }
                        // The split source name is FROM without its code page suffix.
                        if (inencoding == string.Empty) TMQLStatement.CommandParsed.TMFSplit.FullFileName = TMQLStatement.CommandParsed.From;
                        else TMQLStatement.CommandParsed.TMFSplit.FullFileName = TMQLStatement.CommandParsed.From.Substring(0, TMQLStatement.CommandParsed.From.Trim().ToUpper().IndexOf("(CP"));
                        infl = new FileInfo(TMQLStatement.CommandParsed.From);

                        // The component files take the source file's extension.
                        TMQLStatement.CommandParsed.TMFSplit.FileExtension = infl.Extension;
                        // For SPLIT, INTO may name a destination folder, a start value for
                        // component names, or both. It may also end in a write code page, which is
                        // parsed like the FROM one.
                        if (TMQLStatement.CommandParsed.Into != null)
                        {
                            string inencodingout = "";
                            Encoding toencoding = null;
                            if (TMQLStatement.CommandParsed.Into.Trim().EndsWith(")"))
                            {
                                if (TMQLStatement.CommandParsed.Into.Trim().ToUpper().IndexOf("(CP") < 0)
                                {
                                    ApplicationException err = new System.ApplicationException("-TMFILE: INTO file code page must start with \"(CP\".");
                                    err.Source = "TMSQLExecute";
                                    throw err;
                                }
                                inencodingout = TMQLStatement.CommandParsed.Into.Trim().Substring(TMQLStatement.CommandParsed.Into.Trim().ToUpper().IndexOf("(CP"));
                                inencodingout = inencodingout.ToUpper().Replace("(", "");
                                inencodingout = inencodingout.Trim().Replace("C", "");
                                inencodingout = inencodingout.Trim().Replace("P", "");
                                inencodingout = inencodingout.Trim().Replace(")", "").Trim();
                                try
                                {
                                    toencoding = Encoding.GetEncoding(inencodingout);
                                }
                                catch (Exception exc)
                                {
                                    ApplicationException th = new System.ApplicationException("-TMFILE: INTO file encoding error. " + exc.Message);
                                    th.Source = "TMSQLExecute";
                                    throw th;
                                }
                                TMQLStatement.CommandParsed.TMFSplit.WriteEncoding = toencoding;
                                // The code page suffix is cut from INTO before its parts are read.
                                TMQLStatement.CommandParsed.Into = TMQLStatement.CommandParsed.Into.Substring(0, TMQLStatement.CommandParsed.Into.Trim().ToUpper().IndexOf("(CP"));

                            }
                            // Split returns one part for a value without commas, which is the
                            // one-part case. Three or more parts are rejected.
                            string[] vIntos = TMQLStatement.CommandParsed.Into.Trim().Split(',');
                            if ((vIntos.Length < 1) || (vIntos.Length > 2))
                            {
                                tmeStatistics.EndTime = System.DateTime.Now;
                                ApplicationException e = new System.ApplicationException("-TMFILE: INTO can have only one or two parameters (destination directory and/or component file name start value.");
                                e.Source = "TMSQLExecute";
                                throw e;
                            }
                            // If one parameter we need to determine if it's directory or file name..
                            if (vIntos.Length == 1)
                            {
                                if ((vIntos[0].Trim().StartsWith("\"")) && (vIntos[0].Trim().EndsWith("\"")))
                                {
                                    if (vIntos[0].Trim().Length > 2) vIntos[0] = vIntos[0].Trim().Substring(1, vIntos[0].Trim().Length - 2);
                                }
                                // With one part, an existing folder receives components named
                                // after the source file. Anything else is taken as the start of
                                // the component names, and the components are written next to the
                                // source.
                                if (Directory.Exists(vIntos[0]))
                                {
                                    TMQLStatement.CommandParsed.TMFSplit.FileName = Path.GetFileNameWithoutExtension(infl.Name);
                                    TMQLStatement.CommandParsed.TMFSplit.ResutDirectory = vIntos[0];
                                }
                                else
                                {
                                    TMQLStatement.CommandParsed.TMFSplit.FileName = vIntos[0];
                                    TMQLStatement.CommandParsed.TMFSplit.ResutDirectory = infl.DirectoryName;
                                }
                            }
                            if (vIntos.Length == 2)
                            {
                                if ((vIntos[0].Trim().StartsWith("\"")) && (vIntos[0].Trim().EndsWith("\"")))
                                {
                                    if (vIntos[0].Trim().Length > 2) vIntos[0] = vIntos[0].Trim().Substring(1, vIntos[0].Trim().Length - 2);
                                }
                                if ((vIntos[1].Trim().StartsWith("\"")) && (vIntos[1].Trim().EndsWith("\"")))
                                {
                                    if (vIntos[1].Trim().Length > 2) vIntos[1] = vIntos[1].Trim().Substring(1, vIntos[1].Trim().Length - 2);
                                }
                                // With two parts, the first is the folder and the second the name
                                // if the first is an existing folder. Otherwise the first is the
                                // name and the second the folder. Example: out,part with folder
                                // out existing gives folder out and name part, and part,out gives
                                // the same when part is not a folder.
                                if (Directory.Exists(vIntos[0]))
                                {
                                    TMQLStatement.CommandParsed.TMFSplit.FileName = vIntos[1];
                                    TMQLStatement.CommandParsed.TMFSplit.ResutDirectory = vIntos[0];
                                }
                                else
                                {
                                    TMQLStatement.CommandParsed.TMFSplit.FileName = vIntos[0];
                                    TMQLStatement.CommandParsed.TMFSplit.ResutDirectory = vIntos[1];
                                }
                            }
                        }
                        else
                        {
                            // Without INTO, components are named after the source and written to
                            // its folder.
                            TMQLStatement.CommandParsed.TMFSplit.FileName = Path.GetFileNameWithoutExtension(infl.Name);
                            TMQLStatement.CommandParsed.TMFSplit.ResutDirectory = infl.DirectoryName;
                        }
                        // The source is counted and the component table built before the WHERE
                        // clause filters it, so the WHERE clause sees the planned component names.
                        TMQLStatement.CommandParsed.TMFSplit.CountLines();
                        TMQLStatement.CommandParsed.TMFSplit.LoadResultsTable();
                        #region TMFILE SPLIT WHERE
                        // If WHERE we need to mark results table records that does not qualify WHERE
                        if (TMQLStatement.CommandParsed.WhereExists)
                        {
                            // The clone copies only the schema. Each component row keeps its first
                            // two columns. Its third column is copied when the WHERE clause
                            // accepts the component and set to "D" when it does not, so rejected
                            // components stay listed.
                            DataTable vNewResultFiles = TMQLStatement.CommandParsed.TMFSplit.ResultFiles.Clone();
                            foreach (DataRow vRow in TMQLStatement.CommandParsed.TMFSplit.ResultFiles.Rows)
                            {
                                // While TMFileIsSplitJoin is set, ExecuteWhere passes these two
                                // names as the FROM and INTO arguments.
                                TMFileJoinWildcardFromFile = TMQLStatement.CommandParsed.TMFSplit.FullFileName;
                                TMFileJoinWildcardIntoFile = vRow[0].ToString().Trim();
                                myRow = vNewResultFiles.NewRow();
                                myRow[0] = vRow[0];
                                myRow[1] = vRow[1];
                                if (ExecuteWhere()) myRow[2] = vRow[2];
                                else myRow[2] = "D";
                                vNewResultFiles.Rows.Add(myRow);
                            }
                            TMQLStatement.CommandParsed.TMFSplit.ResultFiles = vNewResultFiles;
                        }
                        #endregion
                        // Execute runs on the filtered table, which has replaced the original one.
                        TMQLStatement.CommandParsed.TMFSplit.Execute();
                        break;
                    // Join
                    case "JOIN":
                        // JOIN loads its components from FROM, which may be a wildcard. A FileInfo
                        // is built only when FROM has no asterisk, since a pattern does not name
                        // one file.
                        TMQLStatement.CommandParsed.TMFJoin.LoadFromComponent(TMQLStatement.CommandParsed.From);
                        infl = null;
                        if (!TMQLStatement.CommandParsed.From.Contains("*")) infl = new FileInfo(TMQLStatement.CommandParsed.From);
                        if (TMQLStatement.CommandParsed.Into != null)
                        {
                            string[] vIntos = TMQLStatement.CommandParsed.Into.Trim().Split(',');
                            if ((vIntos.Length < 1) || (vIntos.Length > 2))
                            {
                                tmeStatistics.EndTime = System.DateTime.Now;
                                ApplicationException e = new System.ApplicationException("-TMFILE: INTO can have only one or two parameters (destination directory and/or component file name start value.");
                                e.Source = "TMSQLExecute";
                                throw e;
                            }
                            // If one parameter we need to determine if it's directory or file name..
                            if (vIntos.Length == 1)
                            {
                                if ((vIntos[0].Trim().StartsWith("\"")) && (vIntos[0].Trim().EndsWith("\"")))
                                {
                                    if (vIntos[0].Trim().Length > 2) vIntos[0] = vIntos[0].Trim().Substring(1, vIntos[0].Trim().Length - 2);
                                }
                                // With one INTO part, an existing folder receives the result,
                                // named after the FROM file when FROM is a single file. Otherwise
                                // the part is the result name, and the folder comes from FROM when
                                // it is available.
                                if (Directory.Exists(vIntos[0]))
                                {
                                    if (infl != null) TMQLStatement.CommandParsed.TMFJoin.StartsWith = Path.GetFileNameWithoutExtension(infl.Name);
                                    TMQLStatement.CommandParsed.TMFJoin.ResutDirectory = vIntos[0];
                                }
                                else
                                {
                                    TMQLStatement.CommandParsed.TMFJoin.StartsWith = vIntos[0];
                                    if (infl != null) TMQLStatement.CommandParsed.TMFJoin.ResutDirectory = infl.DirectoryName;
                                }
                            }
                            // Two INTO parts are read as for SPLIT: the first part is the folder
                            // if it exists, and the name otherwise.
                            if (vIntos.Length == 2)
                            {
                                if ((vIntos[0].Trim().StartsWith("\"")) && (vIntos[0].Trim().EndsWith("\"")))
                                {
                                    if (vIntos[0].Trim().Length > 2) vIntos[0] = vIntos[0].Trim().Substring(1, vIntos[0].Trim().Length - 2);
                                }
                                if ((vIntos[1].Trim().StartsWith("\"")) && (vIntos[1].Trim().EndsWith("\"")))
                                {
                                    if (vIntos[1].Trim().Length > 2) vIntos[1] = vIntos[1].Trim().Substring(1, vIntos[1].Trim().Length - 2);
                                }
                                if (Directory.Exists(vIntos[0]))
                                {
                                    TMQLStatement.CommandParsed.TMFJoin.StartsWith = vIntos[1];
                                    TMQLStatement.CommandParsed.TMFJoin.ResutDirectory = vIntos[0];
                                }
                                else
                                {
                                    TMQLStatement.CommandParsed.TMFJoin.StartsWith = vIntos[0];
                                    TMQLStatement.CommandParsed.TMFJoin.ResutDirectory = vIntos[1];
                                }
                            }
                        }
                        else
                        {
                            if (infl != null)
                            {
                                TMQLStatement.CommandParsed.TMFJoin.StartsWith = Path.GetFileNameWithoutExtension(infl.Name);
                                TMQLStatement.CommandParsed.TMFJoin.ResutDirectory = infl.DirectoryName;
                            }
                        }
                        // When no result name has been set, the joined file is named
                        // FileJoinResult.
                        if (TMQLStatement.CommandParsed.TMFJoin.StartsWith.Trim() == string.Empty) TMQLStatement.CommandParsed.TMFJoin.StartsWith = "FileJoinResult";
                        // If WHERE we need to remove from results table records that does not qualify WHERE
                        if (TMQLStatement.CommandParsed.WhereExists)
                        {
                            // Unlike SPLIT, JOIN drops the components the WHERE clause rejects, so
                            // they are left out of the joined file. Each test gets the component
                            // as FROM and the join result as INTO.
                            DataTable vNewResultFiles = TMQLStatement.CommandParsed.TMFJoin.ResultFiles.Clone();
                            foreach (DataRow vRow in TMQLStatement.CommandParsed.TMFJoin.ResultFiles.Rows)
                            {
                                TMFileJoinWildcardFromFile = vRow[0].ToString().Trim();
                                TMFileJoinWildcardIntoFile = TMQLStatement.CommandParsed.TMFJoin.IntoFile;
                                if (ExecuteWhere())
                                {
                                    myRow = vNewResultFiles.NewRow();
                                    myRow[0] = vRow[0];
                                    myRow[1] = vRow[1];
                                    vNewResultFiles.Rows.Add(myRow);
                                }
                            }
                            TMQLStatement.CommandParsed.TMFJoin.ResultFiles = vNewResultFiles;
                        }
                        // Joins the components that remain in the filtered table.
                        TMQLStatement.CommandParsed.TMFJoin.Execute();
                        break;
                    // Insert Line Feed
                    case "INSERTLF":
                        // The code page is parsed as for SPLIT. inencoding was declared in the
                        // SPLIT section, and all sections of a switch share one scope, so it is
                        // reused here.
                        Encoding inputEncoding = null;
                        if (TMQLStatement.CommandParsed.From.Trim().EndsWith(")"))
                        {
                            if (TMQLStatement.CommandParsed.From.Trim().ToUpper().IndexOf("(CP") < 0)
                            {
                                ApplicationException err = new System.ApplicationException("-TMFILE: FROM file code page must start with \"(CP\".");
                                err.Source = "TMSQLExecute";
                                throw err;
                            }
                            inencoding = TMQLStatement.CommandParsed.From.Trim().Substring(TMQLStatement.CommandParsed.From.Trim().ToUpper().IndexOf("(CP"));
                            inencoding = inencoding.ToUpper().Replace("(", "");
                            inencoding = inencoding.Trim().Replace("C", "");
                            inencoding = inencoding.Trim().Replace("P", "");
                            inencoding = inencoding.Trim().Replace(")", "").Trim();
                            try
                            {
                                inputEncoding = Encoding.GetEncoding(inencoding);
                            }
                            catch (Exception exc)
                            {
                                tmeStatistics.EndTime = System.DateTime.Now;
                                ApplicationException th = new System.ApplicationException("-TMFILE: FROM file encoding error. " + exc.Message);
                                th.Source = "TMSQLExecute";
                                throw th;
                            }
                        }
                        // Only when a code page is given are the read encoding and the source name
                        // without its suffix passed on. Otherwise TMInsertLF keeps the settings it
                        // already has.
                        if (inputEncoding != null)
                        {
                            TMQLStatement.CommandParsed.TMInsertLF.ReadEncoding = inputEncoding;
                            TMQLStatement.CommandParsed.TMInsertLF.SourceFileName = TMQLStatement.CommandParsed.From.Trim().Substring(0, TMQLStatement.CommandParsed.From.Trim().ToUpper().IndexOf("(CP"));
                        }
                        TMQLStatement.CommandParsed.TMInsertLF.Execute();
                        break;
                }
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                tmeStatistics.EndTime = System.DateTime.Now;
                // The action word goes into the message. Example: a failing COPY gives "-TMFILE:
                // COPY " followed by the inner message.
                ApplicationException we = new System.ApplicationException("-TMFILE: " + cs[0].ToUpper() + " " + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // TMDELETE command is processed using temporary file. - Read - Write.
        private void ExecuteDelete()
        {
            // Declared outside the try so that the catch can close the temporary file.
            StreamWriter wr = null;
            try
            {
                // A missing file ends DELETE without error and without setting the statistics
                // times.
                if (!File.Exists(TMQLStatement.Connection.ConnectionString)) return;

                // Kept lines go to a temporary file, which replaces the original at the end.
                string outF = TemporaryFileName(TMQLStatement.Connection.ConnectionString);

                // The temporary file uses the profile's encoding, so kept lines are written back
                // in the original encoding.
                wr = new StreamWriter(outF, false, TMQLStatement.Connection.TMCFileEncoding);
                // Stopwatch implementation - Does not count on TMC compile, but includes DLL loading!
                tmeStatistics.StartTime = System.DateTime.Now;
                // As elsewhere in this class, Open(true) is used on connections that are read and
                // Open(false) on connections that are written.
                TMQLStatement.Connection.Open(true);
                tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                tmeStatistics.LinesScanned = 0;
                tmeStatistics.LinesInvalid = 0;
                TMQLStatement.Connection.ReadNextLineParsed();
                while (!TMQLStatement.Connection.EOF)
                {
                    tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                    // Lines that do not fit the profile are not written, so DELETE drops them too.
                    // They also count as processed, and therefore count toward TotalLines.
                    if (TMQLStatement.Connection.ParsedLengthError)
                    {
                        tmeStatistics.LinesInvalid++;
                        tmeStatistics.LinesProcessed++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    // Past the TotalLines limit, every line is copied unchanged. Example:
                    // TotalLines 2 with five matching lines deletes the first two and keeps the
                    // other three.
                    if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                    {
                        wr.WriteLine(TMQLStatement.Connection.InputLine);
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    tmeStatistics.LinesScanned++;
                    // Lines before FromLine, and a header line, are kept as they are. FromLine counts valid scanned
                    // lines, starting at 1.
                    if (((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine)) || ((TMQLStatement.Connection.ColumnNamesInFirstLine) && (tmeStatistics.LinesScanned < 2)))
                    {
                        wr.WriteLine(TMQLStatement.Connection.InputLine);
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    // A line the WHERE clause rejects is copied. Without a WHERE clause
                    // ExecuteWhere returns true, so every line past FromLine and the header is
                    // deleted.
                    if (!ExecuteWhere())
                    {
                        if (TMQLStatement.CommandParsed.WhereExists)
                        {
                            wr.WriteLine(TMQLStatement.Connection.InputLine);
                        }
                        else
                        {
                            tmeStatistics.LinesProcessed++;
                        }
                    }
                    else
                    {
                        tmeStatistics.LinesProcessed++;
                    }
                    TMQLStatement.Connection.ReadNextLineParsed();
                }
                // The writer and the connection are closed before the files are swapped. The
                // original is deleted, then the temporary file is moved to its name.
                wr.Close();
                wr.Dispose();
                TMQLStatement.Connection.Close();
                FileInfo fli = new FileInfo(TMQLStatement.Connection.ConnectionString);
                fli.Delete();
                FileInfo flo = new FileInfo(outF);
                flo.MoveTo(TMQLStatement.Connection.ConnectionString);
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                // The writer and the file are closed on failure, so the temporary file is not
                // left locked.
                if (wr != null) wr.Close();
                TMQLStatement.Connection.Close();
                ApplicationException we = new System.ApplicationException("-DELETE:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // TMVJOIN joins consecutive lines into single records; a marker line starts (FIRST) or ends the record.
        // A delimited profile is saved for the result file.
        private void ExecuteTMVJoin()
        {
            // With INTO, the result is appended to that file. Without INTO, a temporary file
            // replaces the FROM file at the end.
            StreamWriter wr = null;
            String transfileName;

            // iline is the number of source lines in the record being built. maxTMCFieldNumber
            // keeps the largest value, which becomes the field count of the saved profile.
            int iline;
            int maxTMCFieldNumber;

            // line holds the record being built. f turns true at the first marker line in FIRST
            // mode, and lines before that marker are dropped.
            StringBuilder line;
            Boolean f;
            try
            {
                tmeStatistics.StartTime = System.DateTime.Now;
                wr = null;
                transfileName = "";
                iline = 0;
                maxTMCFieldNumber = 0;
                if (TMQLStatement.CommandParsed.Into != null)
                {
                    // The append flag is true, so repeated runs add records to an existing INTO
                    // file.
                    wr = new StreamWriter(TMQLStatement.CommandParsed.Into.Trim(), true, TMQLStatement.Connection.TMCFileEncoding);
                }
                else
                {
                    transfileName = TemporaryFileName(TMQLStatement.CommandParsed.From);
                    wr = new StreamWriter(transfileName, false, TMQLStatement.Connection.TMCFileEncoding);
                }
                line = new StringBuilder();
                f = false;
                // The connection is pointed at FROM before it is opened, so the joined source is
                // FROM even if the profile named another file.
                TMQLStatement.Connection.ConnectionString = TMQLStatement.CommandParsed.From;
                TMQLStatement.Connection.Open(true);
                tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                tmeStatistics.LinesScanned = 0;
                tmeStatistics.LinesInvalid = 0;
                TMQLStatement.Connection.ReadNextLineParsed();
                while (!TMQLStatement.Connection.EOF)
                {
                    tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                    if (TMQLStatement.Connection.ParsedLengthError)
                    {
                        tmeStatistics.LinesInvalid++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                    {
                        break;
                    }
                    tmeStatistics.LinesScanned++;
                    // Only FromLine is applied here. A header line is treated like any other line.
                    if ((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine))
                    {
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if (ExecuteWhere())
                    {
                        // In FIRST mode a marker line starts a new record, and the previous record
                        // is written. In the other mode a marker line ends the current record.
                        if (TMQLStatement.TMVjoinMarkerPosition == "FIRST")
                        {
                            if (f)
                            {
                                switch (TMQLStatement.TMVJoinMarkerLinePosition)
                                {
                                    case "STARTS":
                                        // STARTS tests the start of the line, ENDS its end and
                                        // CONTAINS any position. With TMVJoinRemove the marker is
                                        // cut: the leading marker for STARTS, all text from the
                                        // first occurrence on for ENDS, and every occurrence for
                                        // CONTAINS.
                                        if (TMQLStatement.Connection.InputLine.StartsWith(TMQLStatement.TMVJoinMarker))
                                        {
                                            if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                            iline = 0;
                                            // Writing the buffer here emits the record built since
                                            // the previous marker. Example with marker M and
                                            // delimiter |: the lines M1, a, M2, b give M1|a when
                                            // M2 arrives, and M2|b at the end.
                                            wr.WriteLine(line);
                                            line.Length = 0;
                                            f = true;
                                            if (TMQLStatement.TMVJoinRemove)
                                            {
                                                // The length check skips the Substring when the line
                                                // is only the marker, and such a line starts an
                                                // empty record.
                                                if (TMQLStatement.Connection.InputLine.Length - TMQLStatement.TMVJoinMarker.Length > 0) line.Append(TMQLStatement.Connection.InputLine.Substring(TMQLStatement.TMVJoinMarker.Length, TMQLStatement.Connection.InputLine.Length - TMQLStatement.TMVJoinMarker.Length));
                                            }
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        iline++;
                                        break;
                                    case "ENDS":
                                        if (TMQLStatement.Connection.InputLine.EndsWith(TMQLStatement.TMVJoinMarker))
                                        {
                                            if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                            iline = 0;
                                            wr.WriteLine(line);
                                            line.Length = 0;
                                            f = true;
                                            if (TMQLStatement.TMVJoinRemove)
                                            {
                                                // An IndexOf greater than 0 means the marker does
                                                // not open the line. When it does open the line,
                                                // nothing is appended and the record starts empty.
                                                if (TMQLStatement.Connection.InputLine.IndexOf(TMQLStatement.TMVJoinMarker) > 0) line.Append(TMQLStatement.Connection.InputLine.Substring(0, TMQLStatement.Connection.InputLine.IndexOf(TMQLStatement.TMVJoinMarker)));
                                            }
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        iline++;
                                        break;
                                    case "CONTAINS":
                                        if (TMQLStatement.Connection.InputLine.Contains(TMQLStatement.TMVJoinMarker))
                                        {
                                            if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                            iline = 0;
                                            wr.WriteLine(line);
                                            line.Length = 0;
                                            f = true;
                                            if (TMQLStatement.TMVJoinRemove) line.Append(TMQLStatement.Connection.InputLine.Replace(TMQLStatement.TMVJoinMarker, ""));
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        iline++;
                                        break;
                                }
                                // Every line that passes the WHERE clause counts as processed,
                                // including lines dropped before the first marker.
                                tmeStatistics.LinesProcessed++;
                            }
                            else
                            {
                                // First marker line not yet found.
                                switch (TMQLStatement.TMVJoinMarkerLinePosition)
                                {
                                    // Lines before the first marker are ignored. The first marker
                                    // line resets the buffer and starts the line count at 1.
                                    case "STARTS":
                                        if (TMQLStatement.Connection.InputLine.StartsWith(TMQLStatement.TMVJoinMarker))
                                        {
                                            line.Length = 0;
                                            if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                            iline = 1;
                                            if (TMQLStatement.TMVJoinRemove)
                                            {
                                                if (TMQLStatement.Connection.InputLine.Length - TMQLStatement.TMVJoinMarker.Length > 0) line.Append(TMQLStatement.Connection.InputLine.Substring(TMQLStatement.TMVJoinMarker.Length, TMQLStatement.Connection.InputLine.Length - TMQLStatement.TMVJoinMarker.Length));
                                            }
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                            f = true;
                                        }
                                        break;
                                    case "ENDS":
                                        if (TMQLStatement.Connection.InputLine.EndsWith(TMQLStatement.TMVJoinMarker))
                                        {
                                            if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                            iline = 1;
                                            line.Length = 0;
                                            if (TMQLStatement.TMVJoinRemove)
                                            {
                                                if (TMQLStatement.Connection.InputLine.IndexOf(TMQLStatement.TMVJoinMarker) > 0) line.Append(TMQLStatement.Connection.InputLine.Substring(0, TMQLStatement.Connection.InputLine.IndexOf(TMQLStatement.TMVJoinMarker)));
                                            }
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                            f = true;
                                        }
                                        break;
                                    case "CONTAINS":
                                        if (TMQLStatement.Connection.InputLine.Contains(TMQLStatement.TMVJoinMarker))
                                        {
                                            if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                            iline = 1;
                                            line.Length = 0;
                                            if (TMQLStatement.TMVJoinRemove) line.Append(TMQLStatement.Connection.InputLine.Replace(TMQLStatement.TMVJoinMarker, ""));
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                            f = true;
                                        }
                                        break;
                                }
                                tmeStatistics.LinesProcessed++;
                            }
                        }
                        else
                        {
                            // Marker line closes the record.
                            switch (TMQLStatement.TMVJoinMarkerLinePosition)
                            {
                                // A closing marker line is appended to the record, then the record
                                // is written and the counters reset. Other lines are appended, and
                                // the first line of a record goes in without the delimiter.
                                case "STARTS":
                                    if (TMQLStatement.Connection.InputLine.StartsWith(TMQLStatement.TMVJoinMarker))
                                    {
                                        if (TMQLStatement.TMVJoinRemove)
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine.Substring(TMQLStatement.TMVJoinMarker.Length, TMQLStatement.Connection.InputLine.Length - TMQLStatement.TMVJoinMarker.Length));
                                            else line.Append(TMQLStatement.Connection.InputLine.Substring(TMQLStatement.TMVJoinMarker.Length, TMQLStatement.Connection.InputLine.Length - TMQLStatement.TMVJoinMarker.Length));
                                        }
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        wr.WriteLine(line);
                                        line.Length = 0;
                                        if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                        iline = 0;
                                    }
                                    else
                                    {
                                        if (line.Length == 0) line.Append(TMQLStatement.Connection.InputLine);
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        iline++;
                                    }
                                    break;
                                case "ENDS":
                                    if (TMQLStatement.Connection.InputLine.EndsWith(TMQLStatement.TMVJoinMarker))
                                    {
                                        if (TMQLStatement.TMVJoinRemove)
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine.Substring(0, TMQLStatement.Connection.InputLine.IndexOf(TMQLStatement.TMVJoinMarker)));
                                            else line.Append(TMQLStatement.Connection.InputLine.Substring(0, TMQLStatement.Connection.InputLine.IndexOf(TMQLStatement.TMVJoinMarker)));
                                        }
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        wr.WriteLine(line);
                                        line.Length = 0;
                                        if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                        iline = 0;
                                    }
                                    else
                                    {
                                        if (line.Length == 0) line.Append(TMQLStatement.Connection.InputLine);
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        iline++;
                                    }
                                    break;
                                case "CONTAINS":
                                    if (TMQLStatement.Connection.InputLine.Contains(TMQLStatement.TMVJoinMarker))
                                    {
                                        if (TMQLStatement.TMVJoinRemove)
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine.Replace(TMQLStatement.TMVJoinMarker, ""));
                                            else line.Append(TMQLStatement.Connection.InputLine.Replace(TMQLStatement.TMVJoinMarker, ""));
                                        }
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        wr.WriteLine(line);
                                        line.Length = 0;
                                        if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                                        iline = 0;
                                    }
                                    else
                                    {
                                        if (line.Length == 0) line.Append(TMQLStatement.Connection.InputLine);
                                        else
                                        {
                                            if (TMQLStatement.TMVJoinUseDelimiter) line.Append(TMQLStatement.TMVJoinDelimiter + TMQLStatement.Connection.InputLine);
                                            else line.Append(TMQLStatement.Connection.InputLine);
                                        }
                                        iline++;
                                    }
                                    break;
                            }
                            tmeStatistics.LinesProcessed++;
                        }
                    }
                    TMQLStatement.Connection.ReadNextLineParsed();
                }
                // In FIRST mode the last record has no following marker, so it is written here. In
                // the closing-marker mode, a trailing group with no marker line is not written.
                if ((f == true) && (TMQLStatement.TMVjoinMarkerPosition == "FIRST"))
                {
                    wr.WriteLine(line);
                    line.Length = 0;
                    if (iline > maxTMCFieldNumber) maxTMCFieldNumber = iline;
                    iline = 0;
                }
                wr.Close();
                wr.Dispose();
                TMQLStatement.Connection.Close();
                // Without INTO, the FROM file is replaced by the temporary file.
                if (transfileName != string.Empty)
                {
                    FileInfo fli = new FileInfo(TMQLStatement.Connection.ConnectionString);
                    fli.Delete();
                    FileInfo flo = new FileInfo(transfileName);
                    flo.MoveTo(TMQLStatement.Connection.ConnectionString);
                }
                tmeStatistics.EndTime = System.DateTime.Now;
                // Profile saved Only If Delimiter length is 1 or 2. If 2 it must be \s because delimiter will be read from file into class property as 1 char "\".
                if (tmeStatistics.LinesProcessed > 0)
                {
                    // The profile is stored only for a one-character delimiter, or a two-character
                    // one that starts with a backslash, such as \t.
                    if ((TMQLStatement.TMVJoinDelimiter.ToString().Length == 1) || ((TMQLStatement.TMVJoinDelimiter.ToString().Length == 2) && (TMQLStatement.TMVJoinDelimiter.ToString().StartsWith(@"\"))))
                    {
                        FileInfo filexinfo;
                        string strc;
                        TMConnection tmconn;
                        TMField fa;
                        // The profile goes next to the result file, with the .tmc extension.
                        if (TMQLStatement.CommandParsed.Into == null) filexinfo = new FileInfo(TMQLStatement.CommandParsed.From);
                        else filexinfo = new FileInfo(TMQLStatement.CommandParsed.Into);
                        strc = Path.ChangeExtension(filexinfo.FullName, ".tmc");
                        tmconn = new TMConnection();
                        tmconn.Type = "DELIMITED";
                        tmconn.Delimiter = TMQLStatement.TMVJoinDelimiter.ToString();
                        // The profile gets maxTMCFieldNumber delimited fields named FIELD0, FIELD1
                        // and so on. Example: records of at most three lines give FIELD0 to
                        // FIELD2.
                        tmconn.FieldArray = new TMField[maxTMCFieldNumber];
                        tmconn.Fields.Clear();
                        for (int m = 0; m < maxTMCFieldNumber; m++)
                        {
                            fa = new TMField();
                            fa.Name = "FIELD" + m.ToString();
                            tmconn.FieldArray[m] = fa;
                            tmconn.Fields.Add(fa);
                        }
                        if (TMQLStatement.CommandParsed.Into == null) tmconn.ConnectionString = TMQLStatement.CommandParsed.From;
                        else tmconn.ConnectionString = TMQLStatement.CommandParsed.Into;
                        tmconn.Name = strc;
                        tmconn.SaveProfile();
                    }
                }
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                tmeStatistics.EndTime = System.DateTime.Now;
                // The writer and the source file are closed on failure so neither is left open.
                if (wr != null) wr.Close();
                TMQLStatement.Connection.Close();
                // The "-TMVJOIN:" prefix is added here, and Execute adds its own prefix in front
                // of it.
                ApplicationException we = new System.ApplicationException("-TMVJOIN:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        private void ExecuteBatchSimpleCommand()
        {
            String stringToReport;
            try
            {
                tmeStatistics.StartTime = System.DateTime.Now;

                switch (TMQLStatement.CommandParsed.Command)
                {

                    // ERROR
                    // The first parameter is either a text or a function whose result is the error message.
                    case "ERROR":
                        // ERROR fires only when the WHERE clause accepts. Without a WHERE clause
                        // it fires every time.
                        if (ExecuteWhere())
                        {
                            // Only the first output is used: its text when it has no function,
                            // otherwise the result of function 0.
                            if (TMQLStatement.Output.Item(0).INFieldFunction.Trim() == "")
                            {
                                stringToReport = TMQLStatement.Output.Item(0).Text;
                            }
                            else
                            {
                                stringToReport = ExecuteFunction(0);
                            }
                            tmeStatistics.EndTime = System.DateTime.Now;
                            // The "<!>" marker and the ERRORCOMMAND source tag this as a
                            // user-raised error. Execute's catch wraps it again, so the caller
                            // sees "TM Execute Error:<!>" followed by the text.
                            ApplicationException bwe = new System.ApplicationException("<!>" + stringToReport);
                            bwe.Source = "ERRORCOMMAND";
                            throw bwe;
                        }
                        break;
                    case "REPORT":
                        if (ExecuteWhere())
                        {
                            if (TMQLStatement.Output.Item(0).INFieldFunction.Trim() == "")
                            {
                                // REPORT appends the text to BatchReport instead of throwing.
                                BatchReport.Add(TMQLStatement.Output.Item(0).Text);
                            }
                            else
                            {
                                BatchReport.Add(ExecuteFunction(0));
                            }
                        }
                        break;
                }
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (System.ExecutionEngineException e)
            {
                tmeStatistics.EndTime = System.DateTime.Now;
                ApplicationException we = new System.ApplicationException("-" + TMQLStatement.CommandParsed.Command + ":" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }

        }

        private void ExecuteSelect()
        {
            DataColumn[] dcId;
            int i;
            Boolean aggregate;
            try
            {
                // The array has two more columns than there are outputs, because @@RowID and
                // @@SeqID follow the output columns, in that order.
                dcId = new DataColumn[TMQLStatement.Output.Count + 2];
                i = 0;
                tmeStatistics.StartTime = System.DateTime.Now;
                aggregate = false;
                foreach (TMOutput vTMO in TMQLStatement.Output)
                {
                    dcId[i] = new DataColumn();
                    dcId[i].DataType = System.Type.GetType("System.String");
                    dcId[i].ReadOnly = false;
                    // Column names come from the output's field name, or FIELD plus the position.
                    // Columns are added to whatever ResultTable already holds, so a name it
                    // already contains makes Add throw.
                    if (vTMO.INFieldName.Trim().Length > 0) dcId[i].ColumnName = vTMO.INFieldName;
                    else dcId[i].ColumnName = "FIELD" + i.ToString();
                    dtResultTable.Columns.Add(dcId[i]);
                    if (vTMO.IsAggregate) aggregate = true;
                    i++;
                }
                dcId[i] = new DataColumn();
                // The ID columns are read-only. DataTable enforces that only after a row has been
                // added, so the code can still fill them on each new row.
                dcId[i].DataType = System.Type.GetType("System.Int64");
                dcId[i].ReadOnly = true;
                dcId[i].ColumnName = "@@RowID";
                dtResultTable.Columns.Add(dcId[i]);
                i++;
                dcId[i] = new DataColumn();
                dcId[i].DataType = System.Type.GetType("System.Int64");
                dcId[i].ReadOnly = true;
                dcId[i].ColumnName = "@@SeqID";
                dtResultTable.Columns.Add(dcId[i]);

                TMQLStatement.Connection.Open(true);
                tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                tmeStatistics.LinesScanned = 0;
                tmeStatistics.LinesInvalid = 0;

                // values is reused for each match. In aggregate mode it keeps the last match's
                // values for the final row.
                List<String> values = new List<String>();

                TMQLStatement.Connection.ReadNextLineParsed();
                while (!TMQLStatement.Connection.EOF)
                {
                    tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                    if (TMQLStatement.Connection.ParsedLengthError)
                    {
                        tmeStatistics.LinesInvalid++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    // SELECT stops reading once TotalLines matches have been processed.
                    if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                    {
                        break;
                    }
                    tmeStatistics.LinesScanned++;
                    if (((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine)) || ((TMQLStatement.Connection.ColumnNamesInFirstLine) && (tmeStatistics.LinesScanned < 2)))
                    {
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if (ExecuteWhere())
                    {
                        tmeStatistics.LinesProcessed++;
                        values.Clear();
                        foreach (TMOutput vTMO in TMQLStatement.Output)
                        {
                            if (vTMO.Constant) values.Add(vTMO.Text);
                            else
                            {
                                // Without braces, the first else belongs to the IsAggregate test
                                // and the second else to the test for a missing function. Plain
                                // fields are read directly, aggregate or not, and function outputs
                                // call ExecuteFunction.
                                if (vTMO.INFieldFunction.Trim() == "")
                                    if (!vTMO.IsAggregate)
                                {
                                    values.Add(TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                                }
                                else
                                {
                                    // Each aggregate is updated for every match, and its running
                                    // text is put into values, so values holds the running total
                                    // after each match.
                                    if (vTMO.Aggregate.Type == 0) vTMO.Aggregate.Update("1");
                                    else vTMO.Aggregate.Update(TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                                    values.Add(vTMO.Aggregate.Text);
                                }
                                else
                                {
                                    if (!vTMO.IsAggregate) values.Add(ExecuteFunction(vTMO.Index));
                                    else
                                    {
                                        if (vTMO.Aggregate.Type == 0) vTMO.Aggregate.Update("1");
                                        else vTMO.Aggregate.Update(ExecuteFunction(vTMO.Index));
                                        values.Add(vTMO.Aggregate.Text);
                                    }
                                }
                            }
                        }
                        // In aggregate mode no row is added per match. One row is built after the
                        // scan.
                        if (aggregate)
                        {
                            TMQLStatement.Connection.ReadNextLineParsed();
                            continue;
                        }
                        // Partial read limits which matches become rows. LinesProcessed has
                        // already been incremented, so it is the 1-based number of the current
                        // match.
                        if (!boolPartialRead)
                        {
                            myRow = dtResultTable.NewRow();
                            i = 0;
                            for (; i < values.Count; i++) myRow[i] = values[i];
                            // @@RowID is the scanned line number, which counts valid lines and the
                            // header. @@SeqID numbers result rows from 1.
                            myRow[i] = tmeStatistics.LinesScanned;
                            i++;
                            myRow[i] = dtResultTable.Rows.Count + 1;
                            dtResultTable.Rows.Add(myRow);
                            myRow.AcceptChanges();
                        }
                        else
                        {
                            if (intPartialReadOffset > 0)
                            {
                                // Offset mode skips Offset matches and keeps the next Count, as
                                // without an offset. Example: offset 10, count 5 keeps matches 11
                                // to 15, five rows.
                                if ((intPartialReadOffset < tmeStatistics.LinesProcessed) && (((intPartialReadCount + intPartialReadOffset) >= tmeStatistics.LinesProcessed)))
                                {
                                    myRow = dtResultTable.NewRow();
                                    i = 0;
                                    for (; i < values.Count; i++) myRow[i] = values[i];
                                    myRow[i] = tmeStatistics.LinesScanned;
                                    i++;
                                    myRow[i] = dtResultTable.Rows.Count + 1;
                                    dtResultTable.Rows.Add(myRow);
                                    myRow.AcceptChanges();
                                }
                                else
                                {
                                    // Past the window, the scan ends only when PartialReadContinue
                                    // is false. Otherwise it goes on, so the counters cover the
                                    // whole file.
                                    if (((intPartialReadCount + intPartialReadOffset) < tmeStatistics.LinesProcessed) && (!boolPartialReadContinue))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Without an offset the first Count matches are kept. Example:
                                // Count 5 keeps matches 1 to 5, and at match 6 the scan stops if
                                // PartialReadContinue is false.
                                if (intPartialReadCount >= tmeStatistics.LinesProcessed)
                                {
                                    myRow = dtResultTable.NewRow();
                                    i = 0;
                                    for (; i < values.Count; i++) myRow[i] = values[i];
                                    myRow[i] = tmeStatistics.LinesScanned;
                                    i++;
                                    myRow[i] = dtResultTable.Rows.Count + 1;
                                    dtResultTable.Rows.Add(myRow);
                                    myRow.AcceptChanges();
                                }
                                else
                                {
                                    if (!boolPartialReadContinue)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    TMQLStatement.Connection.ReadNextLineParsed();
                }
                // The single aggregate row is built from the last match's values.
                if (aggregate)
                {
                    myRow = dtResultTable.NewRow();
                    i = 0;
                    for (; i < values.Count; i++) 
                        myRow[i] = values[i];
                    // If nothing matched, values is empty: the aggregates give their value over no
                    // records (a count 0) and the other outputs stay empty.
                    for (; i < TMQLStatement.Output.Count; i++)
                        if (TMQLStatement.Output.Item(i).IsAggregate) myRow[i] = TMQLStatement.Output.Item(i).Aggregate.Text;
                    // The single aggregate row always gets @@RowID 1.
                    myRow[i] = 1;
                    i++;
                    // @@SeqID of the aggregate row is one more than the number of rows already in
                    // the table.
                    myRow[i] = dtResultTable.Rows.Count + 1;
                    dtResultTable.Rows.Add(myRow);
                    myRow.AcceptChanges();
                }
                TMQLStatement.Connection.Close();
                // AcceptChanges marks every row as unchanged, so the table reports no pending
                // edits to callers.
                dtResultTable.AcceptChanges();
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                ApplicationException we = new System.ApplicationException("-SELECT:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // Update.
        // Open original transaction file
        // Open output parallel temporary transaction file
        // Read line
        // Evaluate WHERE clause.
        // Change fields of matched records and write them to the temporary transaction file.
        // Write not matched records unchanged to the temporary transaction file.
        // In the end close both files. 
        // Delete original file - moves temporary transaction file to original transaction file.
        private void ExecuteUpdate()
        {
            StringBuilder text;
            string outF;
            StreamWriter wr = null;
            FileInfo fli, flo;
            try
            {
                text = new StringBuilder();
                text.Length = 0;
                // Updated and untouched lines go to a temporary file, which replaces the original
                // at the end.
                outF = TemporaryFileName(TMQLStatement.Connection.ConnectionString);
                wr = new StreamWriter(outF, false, TMQLStatement.Connection.TMCFileEncoding);
                // Stopwatch implementation - Does not count on TMC compile, but includes DLL loading!
                tmeStatistics.StartTime = System.DateTime.Now;
                TMQLStatement.Connection.Open(true);
                tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                tmeStatistics.LinesScanned = 0;
                tmeStatistics.LinesInvalid = 0;
                TMQLStatement.Connection.ReadNextLineParsed();
                while (!TMQLStatement.Connection.EOF)
                {
                    tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                    // Lines that do not fit the profile are not written, so UPDATE drops them from
                    // the file.
                    if (TMQLStatement.Connection.ParsedLengthError)
                    {
                        tmeStatistics.LinesInvalid++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    // Past TotalLines, lines are copied unchanged, so at most TotalLines records
                    // are updated.
                    if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                    {
                        wr.WriteLine(TMQLStatement.Connection.InputLine);
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    tmeStatistics.LinesScanned++;
                    if (((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine)) || ((TMQLStatement.Connection.ColumnNamesInFirstLine) && (tmeStatistics.LinesScanned < 2)))
                    {
                        wr.WriteLine(TMQLStatement.Connection.InputLine);
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if (ExecuteWhere())
                    {
                        tmeStatistics.LinesProcessed++;
                        // Each new value is written into the field array before the next output is
                        // evaluated, so later outputs and functions see earlier changes. Example:
                        // SET A = B, B = A gives both fields the old value of B.
                        foreach (TMOutput vTMO in TMQLStatement.Output)
                        {
                            text.Length = 0;
                            if (vTMO.Constant) 
                                text.Append(vTMO.Text);
                            else
                            {
                                if (vTMO.INFieldFunction.Trim() == "") 
                                    text.Append(TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                                else 
                                {
                                    text.Append(ExecuteFunction(vTMO.Index));
                                }
                            }
                            // OutFieldInd is the target field, while INFieldInd was the source
                            // field.
                            TMQLStatement.Connection.FieldArray[vTMO.OutFieldInd].Text = text.ToString();
                        }
                        // The record is rebuilt from all of its fields. A line the WHERE clause
                        // rejects is copied as it was read.
                        wr.WriteLine(TMQLStatement.Connection.AllFieldsText());
                    }
                    else wr.WriteLine(TMQLStatement.Connection.InputLine);
                    TMQLStatement.Connection.ReadNextLineParsed();
                }
                wr.Close();
                wr.Dispose();
                TMQLStatement.Connection.Close();
                // The swap deletes the original, then moves the temporary file to its name.
                fli = new FileInfo(TMQLStatement.Connection.ConnectionString);
                fli.Delete();
                flo = new FileInfo(outF);
                flo.MoveTo(TMQLStatement.Connection.ConnectionString);
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                // The writer and the file are closed on failure, so the temporary file is not
                // left locked.
                if (wr != null) wr.Close();
                TMQLStatement.Connection.Close();
                ApplicationException we = new System.ApplicationException("-UPDATE:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // Insert of a single record or, if extended, of records read from the source file into the destination file.
        private void ExecuteInsert(bool IsExtended)
        {
            int vVarIndex;
            int[] vCounters;
            int i;
            try
            {
                // Without extension, one record is written from the outputs, and vTMO.Index is the
                // destination field.
                if (!IsExtended)
                {
                    vVarIndex = -1;
                    tmeStatistics.StartTime = System.DateTime.Now;
                    TMQLStatement.Connection.Open(false);
                    foreach (TMOutput vTMO in TMQLStatement.Output)
                    {
                        vVarIndex = -1;
                        // Text that starts with an underscore is looked up in the parser's
                        // BatchVariables. A negative index means there is no such variable, and
                        // the text is written literally. Example: a declared _total writes its
                        // value, and an undeclared _x writes "_x".
                        if (vTMO.Text.StartsWith("_")) vVarIndex = TMQLStatement.BatchVariables.VariableIndex(vTMO.Text);
                        if (vVarIndex > -1) TMQLStatement.Connection.FieldArray[vTMO.Index].Text = TMQLStatement.BatchVariables.Variables[vVarIndex].Value;
                        else TMQLStatement.Connection.FieldArray[vTMO.Index].Text = vTMO.Text;
                    }
                    // The connection was opened with false and writes this single parsed record.
                    TMQLStatement.Connection.WriteLineParsed();
                    tmeStatistics.LinesProcessed++;
                    TMQLStatement.Connection.Close();
                    tmeStatistics.EndTime = System.DateTime.Now;
                }
                else
                {
                    // Before the source connection is opened, it takes the destination's crypto
                    // settings and temporary path, so both files are read and written with one set
                    // of settings.
                    TMQLStatement.Connection.TMCCryptoEnable = TMQLStatementExt.Connection.TMCCryptoEnable;
                    TMQLStatement.Connection.TMCCryptoIgnoreRead = TMQLStatementExt.Connection.TMCCryptoIgnoreRead;
                    TMQLStatement.Connection.TMCCryptoIgnoreWrite = TMQLStatementExt.Connection.TMCCryptoIgnoreWrite;
                    TMQLStatement.Connection.TMCCryptoHashAlgorithm = TMQLStatementExt.Connection.TMCCryptoHashAlgorithm;
                    TMQLStatement.Connection.TMCCryptoInitVector = TMQLStatementExt.Connection.TMCCryptoInitVector;
                    TMQLStatement.Connection.TMCCryptoKeySize = TMQLStatementExt.Connection.TMCCryptoKeySize;
                    TMQLStatement.Connection.TMCCryptoPassPhrase = TMQLStatementExt.Connection.TMCCryptoPassPhrase;
                    TMQLStatement.Connection.TMCCryptoPasswordIterations = TMQLStatementExt.Connection.TMCCryptoPasswordIterations;
                    TMQLStatement.Connection.TMCCryptoSaltValue = TMQLStatementExt.Connection.TMCCryptoSaltValue;
                    TMQLStatement.Connection.TempPath = TMQLStatementExt.Connection.TempPath;
                    i = 0;

                    // Stopwatch implementation - Does not count on TMC compile, but includes DLL loading!
                    tmeStatistics.StartTime = System.DateTime.Now;

                    // The source is opened for reading and the destination for writing.
                    TMQLStatement.Connection.Open(true);
                    tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                    TMQLStatementExt.Connection.Open(false);
                    tmeStatistics.LinesScanned = 0;
                    tmeStatistics.LinesInvalid = 0;
                    TMQLStatement.Connection.ReadNextLineParsed();
                    while (!TMQLStatement.Connection.EOF)
                    {
                        tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                        if (TMQLStatement.Connection.ParsedLengthError)
                        {
                            tmeStatistics.LinesInvalid++;
                            TMQLStatement.Connection.ReadNextLineParsed();
                            continue;
                        }
                        if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                        {
                            break;
                        }
                        tmeStatistics.LinesScanned++;
                        if (((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine)) || ((TMQLStatement.Connection.ColumnNamesInFirstLine) && (tmeStatistics.LinesScanned < 2)))
                        {
                            TMQLStatement.Connection.ReadNextLineParsed();
                            continue;
                        }
                        if (ExecuteWhere())
                        {
                            tmeStatistics.LinesProcessed++;
                            i = 0;  // Set destination field to first one in destination (to) file.
                            // Outputs map to destination fields by position, the k-th output
                            // filling the k-th destination field. The destination profile
                            // therefore needs at least as many fields as there are outputs.
                            foreach (TMOutput vTMO in TMQLStatement.Output)
                            {
                                if (vTMO.Constant) TMQLStatementExt.Connection.FieldArray[i].Text = vTMO.Text;
                                else
                                {
                                    if (vTMO.INFieldFunction.Trim() == "") TMQLStatementExt.Connection.FieldArray[i].Text = TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text;
                                    else
                                    {
                                        TMQLStatementExt.Connection.FieldArray[i].Text = ExecuteFunction(vTMO.Index);
                                    }
                                }
                                i++;
                            }
                            // In-memory processing runs after the fields are filled and before the
                            // record is written, so it sees the record about to be inserted.
                            if (TMQLStatementExt.CommandParsed.InMemoryExists)
                            {
                                TMQLStatementExt.InMemoryProcess.ProcessExtended(TMQLStatementExt, TMQLStatement);
                            }
                            TMQLStatementExt.Connection.WriteLineParsed();
                        }
                        TMQLStatement.Connection.ReadNextLineParsed();
                    }
                    // Write InMemory key statuses 
                    if (TMQLStatementExt.CommandParsed.InMemoryExists)
                    {
                        // After the scan, the first ten counters of each in-memory component are
                        // copied into ListOfCounters, one array per component, in component order.
                        i = 0;
                        int c = 0;
                        foreach (TMInMemoryProcessing.InMemoryComponent vComponent in TMQLStatementExt.InMemoryProcess.InMemoryComponents)
                        {
                            vCounters = new int[10];
                            for (c = 0; c < 10; c++) vCounters[c] = vComponent.Counters[c];
                            tmeStatistics.ListOfCounters.Add(vCounters);
                            i++;
                        }
                    }

                    TMQLStatement.Connection.Close();
                    TMQLStatementExt.Connection.Close();
                    tmeStatistics.EndTime = System.DateTime.Now;
                }
            }
            catch (Exception e)
            {
                ApplicationException we = new System.ApplicationException("-INSERT:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // TMHSPLIT mehod - this command must use TMC file that has delimited column that is used for virtual path building.
        private void ExecuteTMHSplit()
        {
            // A new splitter is made for each run, so TMHSplitResults reflects this run only. It
            // is created before the missing-file check.
            TempHSplit = new TMHSplitTemp(TMQLStatement);
            List<String> values;
            StreamWriter wr1;
            try
            {
                // A missing file ends TMHSPLIT without error.
                if (!File.Exists(TMQLStatement.Connection.ConnectionString)) return;
                values = new List<string>();
                tmeStatistics.StartTime = System.DateTime.Now;
                TMQLStatement.Connection.Open(true);
                tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                tmeStatistics.LinesScanned = 0;
                tmeStatistics.LinesInvalid = 0;
                TMQLStatement.Connection.ReadNextLineParsed();
                // If the TMC has ColumnNamesInFirstLine set to true read the header from TMC to avoid treating it as regular line.
                if (TMQLStatement.Connection.ColumnNamesInFirstLine && !TMQLStatement.Connection.EOF)
                {
                    TempHSplit.ContainsHeader = TMQLStatement.Connection.ColumnNamesInFirstLine;
                    TempHSplit.Header = TMQLStatement.Connection.InputLine;
                }
                while (!TMQLStatement.Connection.EOF)
                {
                    tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                    if (TMQLStatement.Connection.ParsedLengthError)
                    {
                        tmeStatistics.LinesInvalid++;
                        tmeStatistics.LinesScanned++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    // The header, and lines past the TotalLines limit, are skipped but counted as
                    // scanned, so FromLine counts the header.
                    if (((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines)&&(TMQLStatement.CommandParsed.TotalLines > 0))||((TMQLStatement.Connection.ColumnNamesInFirstLine)&&(tmeStatistics.LinesScanned == 0)))
                    {
                        TMQLStatement.Connection.ReadNextLineParsed();
                        tmeStatistics.LinesScanned++;
                        continue;
                    }
                    tmeStatistics.LinesScanned++;
                    if (((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine)))
                    {
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if (ExecuteWhere())
                    {
                        values.Clear();
                        // The output values are passed to GetStreamWriter, which returns the
                        // writer the raw line goes to.
                        foreach (TMOutput vTMO in TMQLStatement.Output)
                        {
                            if (vTMO.Constant) values.Add(vTMO.Text);
                            else
                            {
                                if (vTMO.INFieldFunction.Trim() == "") values.Add(TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                                else
                                {
                                    values.Add(ExecuteFunction(vTMO.Index));
                                }
                            }
                        }
                        wr1 = TempHSplit.GetStreamWriter(values, TMQLStatement.Connection.TMCFileEncoding);
                        wr1.WriteLine(TMQLStatement.Connection.InputLine);
                        tmeStatistics.LinesProcessed++;
                    }
                    TMQLStatement.Connection.ReadNextLineParsed();
                }
                // All component writers are closed before the source connection.
                TempHSplit.CloseStreamWriters();
                TMQLStatement.Connection.Close();
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                // Writers are closed on failure too, so component files are not left open.
                if (TempHSplit != null)
                TempHSplit.CloseStreamWriters();
                TMQLStatement.Connection.Close();
                ApplicationException we = new System.ApplicationException("-TMHSPLIT:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // TMDEDUP removes records whose selected values were already found, using a temporary file.
        private void ExecuteTMDeDup()
        {
            StreamWriter wr;
            ApplicationException we;
            // Unlike DELETE, TMDEDUP treats a missing file as an error.
            if (!File.Exists(TMQLStatement.Connection.ConnectionString))
            {
                we = new System.ApplicationException("-TMDEDUP: File " + TMQLStatement.Connection.ConnectionString + " does not exist");
                we.Source = "TMSQLExecute";
                throw we;
            }
            List<String> values = new List<String>();
            string outF = TemporaryFileName(TMQLStatement.Connection.ConnectionString);
            try
            {
                // Creating the writer has its own try, so the error message names the temporary
                // file.
                wr = new StreamWriter(outF, false, TMQLStatement.Connection.TMCFileEncoding);
            }
            catch (Exception e)
            {
                we = new System.ApplicationException("-TMDEDUP: Create File " + outF + " failed." + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
            try
            {
                tmeStatistics.StartTime = System.DateTime.Now;
                TMQLStatement.Connection.Open(true);
                tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                tmeStatistics.LinesScanned = 0;
                tmeStatistics.LinesInvalid = 0;
                // The dedup helper is created for each run, after the connection has been opened.
                TMDeDupTemp dedup = new TMDeDupTemp(TMQLStatement);
                TMQLStatement.Connection.ReadNextLineParsed();
                while (!TMQLStatement.Connection.EOF)
                {
                    tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                    // Lines that do not fit the profile are not written, so TMDEDUP drops them.
                    if (TMQLStatement.Connection.ParsedLengthError)
                    {
                        tmeStatistics.LinesInvalid++;
                        tmeStatistics.LinesScanned++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    // Past TotalLines, lines are copied. LinesProcessed counts the removed
                    // duplicates, so TotalLines caps how many lines are removed.
                    if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                    {
                        wr.WriteLine(TMQLStatement.Connection.InputLine);
                        tmeStatistics.LinesScanned++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    tmeStatistics.LinesScanned++;
                    // Lines before FromLine are copied without checks. No header handling is done,
                    // so a header goes through the WHERE clause like data.
                    if ((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine))
                    {
                        wr.WriteLine(TMQLStatement.Connection.InputLine);
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if (ExecuteWhere())
                    {
                        values.Clear();
                        foreach (TMOutput vTMO in TMQLStatement.Output)
                        {
                            if (vTMO.Constant) values.Add(vTMO.Text);
                            else
                            {
                                if (vTMO.INFieldFunction.Trim() == "") values.Add(TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text);
                                else
                                {
                                    values.Add(ExecuteFunction(vTMO.Index));
                                }
                            }
                        }
                        // A line is written when dedup.IsIn reports its output values as new.
                        // Otherwise it is left out and counted. Lines the WHERE clause rejects are
                        // copied without this check.
                        if (!dedup.IsIn(values)) wr.WriteLine(TMQLStatement.Connection.InputLine);
                        else tmeStatistics.LinesProcessed++;
                    }
                    else
                    {
                        wr.WriteLine(TMQLStatement.Connection.InputLine);
                    }
                    TMQLStatement.Connection.ReadNextLineParsed();
                }
                wr.Close();
                wr.Dispose();
                TMQLStatement.Connection.Close();
                // The swap deletes the original, then moves the temporary file to its name.
                FileInfo fli = new FileInfo(TMQLStatement.Connection.ConnectionString);
                fli.Delete();
                FileInfo flo = new FileInfo(outF);
                flo.MoveTo(TMQLStatement.Connection.ConnectionString);
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                if (wr != null) wr.Dispose();
                TMQLStatement.Connection.Close();
                we = new System.ApplicationException("-TMDEDUP:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // TMKEEP keeps only the selected columns (and values) of the qualifying records and rewrites the profile.
        private void ExecuteTMKeep()
        {
            ApplicationException we;
            if (!File.Exists(TMQLStatement.Connection.ConnectionString))
            {
                we = new System.ApplicationException("-TMKEEP: File " + TMQLStatement.Connection.ConnectionString + " does not exist.");
                we.Source = "TMSQLExecute";
                throw we;
            }
            // Declared outside the try so that the catch can close the output connection.
            TMConnection outConnection = new TMConnection();
            try
            {
                int i = 0;
                string outF = TemporaryFileName(TMQLStatement.Connection.ConnectionString);
                tmeStatistics.StartTime = System.DateTime.Now;
                TMQLStatement.Connection.Open(true);
                // The output connection starts as a copy of the source profile and then gets the
                // field list built from the outputs.
                TMQLStatement.Connection.Clone(outConnection);
                TMKeepAdjustClonedConnection(outConnection);
                // Output is written to a temporary file, which is swapped in at the end.
                outConnection.ConnectionString = outF;
                outConnection.Open(false);
                tmeStatistics.TotalBytes = TMQLStatement.Connection.TotalSizeInBytes;
                tmeStatistics.LinesScanned = 0;
                tmeStatistics.LinesInvalid = 0;
                TMQLStatement.Connection.ReadNextLineParsed();
                while (!TMQLStatement.Connection.EOF)
                {
                    tmeStatistics.ProcessedBytes = TMQLStatement.Connection.BytesProcessed;
                    // Invalid lines, lines past TotalLines, the header and lines the WHERE clause
                    // rejects are all left unwritten, so TMKEEP leaves only the kept records.
                    // Example: TotalLines 10 keeps the first ten matches.
                    if (TMQLStatement.Connection.ParsedLengthError)
                    {
                        tmeStatistics.LinesInvalid++;
                        tmeStatistics.LinesScanned++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if ((tmeStatistics.LinesProcessed >= TMQLStatement.CommandParsed.TotalLines) && (TMQLStatement.CommandParsed.TotalLines > 0))
                    {
                        tmeStatistics.LinesScanned++;
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    tmeStatistics.LinesScanned++;
                    // The header line is dropped and is not written to the output file.
                    if ((tmeStatistics.LinesScanned == 1) && (TMQLStatement.Connection.ColumnNamesInFirstLine))
                    {
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if ((TMQLStatement.CommandParsed.FromLine > 0) && (tmeStatistics.LinesScanned < TMQLStatement.CommandParsed.FromLine))
                    {
                        TMQLStatement.Connection.ReadNextLineParsed();
                        continue;
                    }
                    if (ExecuteWhere())
                    {
                        i = 0;
                        // Outputs fill the output fields by position, in the order
                        // TMKeepAdjustClonedConnection built them.
                        foreach (TMOutput vTMO in TMQLStatement.Output)
                        {
                            if (vTMO.Constant) outConnection.FieldArray[i].Text = vTMO.Text;
                            else
                            {
                                if (vTMO.INFieldFunction.Trim() == "") outConnection.FieldArray[i].Text = TMQLStatement.Connection.FieldArray[vTMO.INFieldInd].Text;
                                else
                                {
                                    outConnection.FieldArray[i].Text = ExecuteFunction(vTMO.Index);
                                }
                            }
                            i++;
                        }
                        outConnection.WriteLineParsed();
                        tmeStatistics.LinesProcessed++;
                    }
                    TMQLStatement.Connection.ReadNextLineParsed();
                }
                outConnection.Close();
                TMQLStatement.Connection.Close();
                FileInfo fli = new FileInfo(TMQLStatement.Connection.ConnectionString);
                fli.Delete();
                FileInfo flo = new FileInfo(outF);
                flo.MoveTo(TMQLStatement.Connection.ConnectionString);
                // The new profile is saved under the source profile's name, pointing at the
                // original path, and replaces the old field layout.
                outConnection.Name = TMQLStatement.Connection.Name;
                outConnection.ConnectionString = TMQLStatement.Connection.ConnectionString;
                outConnection.SaveProfile();
                tmeStatistics.EndTime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                outConnection.Close();
                TMQLStatement.Connection.Close();
                we = new System.ApplicationException("-TMKEEP:" + e.Message);
                we.Source = "TMSQLExecute";
                throw we;
            }
        }

        // Builds the output fields of the cloned connection from the TMKEEP output list.
        private void TMKeepAdjustClonedConnection(TMConnection OUTConnection)
        {
            int i = 0;
            // One field per output, in output order.
            OUTConnection.FieldArray = new TMField[TMQLStatement.Output.Count];
            TMField fa;
            foreach (TMOutput vTMO in TMQLStatement.Output)
            {
                fa = new TMField();
                // A plain field reference copies the source field's definition by its original
                // name. An alias renames it, and an alias of the form Name(Length) also sets the
                // length.
                if ((vTMO.INFieldName.Trim().Length > 0) && (!vTMO.Constant) && (vTMO.INFieldFunction.Trim().Length == 0))
                {
                    TMQLStatement.Connection.CloneField(vTMO.OriginalFieldName, fa);
                    if (vTMO.OriginalFieldName != vTMO.INFieldName)
                    {
                        fa.Name = vTMO.INFieldName;
                        TMKeepAdjustFieldName(fa);
                    }
                }
                else
                {
                    if (vTMO.Constant)
                    {
                        // A constant's field length is the length of its text, at least 1.
                        // Example: an empty constant gets length 1.
                        fa.Length = vTMO.Text.Length;
                        if (vTMO.INFieldName.Trim().Length > 0)
                        {
                            fa.Name = vTMO.INFieldName;
                            TMKeepAdjustFieldName(fa);
                        }
                        else fa.Name = "FIELD" + i.ToString();
                        if (fa.Length == 0) fa.Length += 1;
                    }
                    else
                    {
                        // A function output gets a new field with the default length, named by its
                        // alias or by FIELD plus its position.
                        if (vTMO.INFieldName.Trim().Length > 0)
                        {
                            fa.Name = vTMO.INFieldName;
                            TMKeepAdjustFieldName(fa);
                        }
                        else fa.Name = "FIELD" + i.ToString();
                    }
                }
                OUTConnection.FieldArray[i] = fa;
                OUTConnection.Fields.Add(fa);
                i++;
            }
            // Count is set to the number of outputs.
            OUTConnection.Count = i;
            // For fixed-width profiles, the field start and end positions are recomputed from the
            // new lengths. The first three characters of the type decide whether the profile is
            // fixed-width.
            if (OUTConnection.Type.ToUpper().Substring(0, 3) == "FIX")
            {
                OUTConnection.RecalculateFieldsStartEnd();
            }
        }

        // A field name in the form Name(Length) sets the field length; special characters are removed from the name.
        private void TMKeepAdjustFieldName(TMField INField)
        {
            // Example: Amount(12) splits into Amount and 12), so the length becomes 12 and the
            // name Amount. If the text in brackets is not a number, Convert throws and the error
            // is ignored. The brackets are then removed as special characters, so Amount(x)
            // becomes Amountx.
            if (INField.Name.EndsWith(")"))
            {
                string[] parts = INField.Name.Split('(');
                if ((parts.Length > 0) && (parts[parts.Length - 1].EndsWith(")")))
                {
                    try
                    {
                        INField.Length = Convert.ToInt32(parts[parts.Length - 1].Substring(0, parts[parts.Length - 1].Length - 1));
                        // Removes "(12)" from the name. Replace removes every occurrence of that
                        // text.
                        INField.Name = INField.Name.Replace("(" + parts[parts.Length - 1], "");
                    }
                    catch
                    {
                    }
                }
            }
            // Special characters are stripped last. Example: Net Amount_1 becomes NetAmount1.
            INField.Name = ReplaceSpecialCharacters(INField.Name);
        }

        private string ReplaceSpecialCharacters(string INString)
        {
            // Each character is compared with the list and kept only when it matches none of it.
            // Example: a.b-c gives abc, and an empty string gives an empty result.
            int j, i;
            Boolean found = false;
            StringBuilder result = new StringBuilder();
            char[] chars = INString.ToCharArray();
            i = 0;
            while (i < chars.Length)
            {
                j = 0;
                found = false;
                while ((j < SpecialCharacters.Length) && (!found))
                {
                    if (chars[i] == SpecialCharacters[j]) found = true;
                    j++;
                }
                if (!found) result.Append(chars[i]);
                i++;
            }
            return result.ToString();
        }

        // Where Clause is prepared (compiled) here and referenced for quick access and execution.
        private void PrepareWhereClause(TMQLParser INStatement, Boolean Extended)
        {
            // Does anything only in code generation mode. Otherwise ExecuteWhere uses the DLL that
            // Execute registered.
            if (!INStatement.CommandParsed.WhereExists) return;
            Microsoft.CSharp.CSharpCodeProvider provider;
            System.CodeDom.Compiler.ICodeCompiler compiler;
            System.CodeDom.Compiler.CompilerParameters cp;
            System.CodeDom.Compiler.CompilerResults compres;
            string src;
            string errors;
            ApplicationException Eap;
            string fnexec;
            TMStructuredError ss;
            int wc;
            // The switch uses TMQLStatement's command word rather than INStatement's.
            switch (TMQLStatement.CommandParsed.Command)
            {
                case "TMFILE":
                    if (boolGenerateCode)
                    {
                        // The index is moved past every existing whereN.dll, so a new file does
                        // not overwrite an old one while the index stays below 10000. Example:
                        // index 0 with where1.dll and where2.dll present gives where3.dll.
                        intWhereIndex++;
                        while (intWhereIndex < 10000)
                        {
                            if (File.Exists(strDLLFolderPath.Trim() + "where" + intWhereIndex.ToString() + ".dll")) intWhereIndex++;
                            else break;
                        }
                        TMFWhereFileName = strDLLFolderPath.Trim() + "where" + intWhereIndex.ToString() + ".dll";
                        // The generated name is exposed through WhereClauseCodeExt or
                        // WhereClauseCode.
                        if (Extended) strExtWhereClauseCode = TMFWhereFileName;
                        else strWhereClauseCode = TMFWhereFileName;
                        provider = new Microsoft.CSharp.CSharpCodeProvider();
                        compiler = provider.CreateCompiler();
                        cp = new System.CodeDom.Compiler.CompilerParameters();
                        cp.GenerateExecutable = false;
                        cp.GenerateInMemory = false;
                        cp.OutputAssembly = TMFWhereFileName;
                        // Set the class name
                        cp.MainClass = "TMQLWhereClassLibrary.Where";

                        // Every loaded assembly that has a file location is referenced, so the
                        // generated code can use any type loaded in the process, this library's
                        // included.
                        foreach (Assembly z in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            if (!z.IsDynamic && z.Location != "") cp.ReferencedAssemblies.Add(z.Location);
                        }
                        // Where clause, FROM file and INTO file.
                        WhereParameters = new object[3];
                        src = INStatement.CommandParsed.WhereClauseC;

                        // The parser's WhereClauseC text is compiled as C# source into the DLL
                        // file.
                        compres = compiler.CompileAssemblyFromSource(cp, src);
                        // Each non-warning compiler error is recorded on the parser as a
                        // structured error with its column. All of them are joined into one
                        // exception message.
                        if (compres.Errors.HasErrors)
                        {

                            errors = "\n Invalid Where Clause:\n";
                            foreach (System.CodeDom.Compiler.CompilerError compError in compres.Errors)
                            {
                                if (compError.IsWarning) continue;
                                try
                                {
                                    ss = new TMStructuredError();
                                    ss.ErrorCode = compError.ErrorNumber;
                                    ss.ErrorMessage = compError.ErrorText;
                                    ss.From = compError.Column;
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                catch (Exception e)
                                {
                                    ss = new TMStructuredError();
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    ss.ErrorCode = "TM0001";
                                    ss.From = -1;
                                    ss.ErrorMessage = "PrepareWhereClause procedure failed." + e.Message;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                errors = errors + compError.ToString() + "\n";

                            }
                            Eap = new ApplicationException(errors);
                            Eap.Source = "Compiler";
                            throw Eap;
                        }

                        // Load assembly
                        Wassem = Assembly.LoadFrom(TMFWhereFileName);
                        // The class is created with its parameterless constructor, and
                        // ExactBinding asks reflection for an exact match.
                        Wo = Wassem.CreateInstance("TMQLWhereClassLibrary.Where", false, System.Reflection.BindingFlags.ExactBinding, null, null, null, null);
                        WhereClauseMethod = Wassem.GetType("TMQLWhereClassLibrary.Where").GetMethod("Execute");
                    }
                    break;
                default:
                    if (boolGenerateCode)
                    {
                        intWhereIndex++;
                        while (intWhereIndex < 10000)
                        {
                            if (File.Exists(strDLLFolderPath.Trim() + "where" + intWhereIndex.ToString() + ".dll")) intWhereIndex++;
                            else break;
                        }
                        // The same numbering as the TMFILE branch, but the parameter array is
                        // sized from the field array.
                        fnexec = strDLLFolderPath.Trim() + "where" + intWhereIndex.ToString() + ".dll";
                        if (Extended) strExtWhereClauseCode = fnexec;
                        else strWhereClauseCode = fnexec;
                        provider = new Microsoft.CSharp.CSharpCodeProvider();
                        compiler = provider.CreateCompiler();
                        cp = new System.CodeDom.Compiler.CompilerParameters();
                        // !!! This parameter must be false. 
                        cp.GenerateExecutable = false;
                        cp.GenerateInMemory = false;
                        cp.OutputAssembly = fnexec;
                        // Set the class name
                        cp.MainClass = "TMQLWhereClassLibrary.Where";

                        foreach (Assembly z in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            if (!z.IsDynamic && z.Location != "") cp.ReferencedAssemblies.Add(z.Location);
                        }

                        // Count of Where Clause parameters: named fields, FIELD_# fields, _RowID, INFromFile and INIntoFile.
                        wc = 0;
                        // Example: three fields, two of them named, give 2+2+1 = 5 field slots.
                        // Adding _RowID and two file names makes 8, and the array is one larger
                        // for the WHERE text at index 0, 9 in all. ExecuteWhere fills the slots in
                        // the same order.
                        if (INStatement.Connection.FieldArray != null)
                        {
                            foreach (TMField el in INStatement.Connection.FieldArray)
                            {
                                if (el.Name.Length > 0)
                                {
                                    wc++;
                                }
                                wc++;
                            }
                            wc++;
                            wc = wc + 2;
                        }
                        // Without a field array, the array has one slot, which holds only the
                        // WHERE text.
                        WhereParameters = new object[wc + 1];

                        src = INStatement.CommandParsed.WhereClauseC;

                        compres = compiler.CompileAssemblyFromSource(cp, src);
                        if (compres.Errors.HasErrors)
                        {

                            errors = "\n Invalid Where Clause:\n";
                            foreach (System.CodeDom.Compiler.CompilerError compError in compres.Errors)
                            {
                                if (compError.IsWarning) continue;
                                try
                                {
                                    ss = new TMStructuredError();
                                    ss.ErrorCode = compError.ErrorNumber;
                                    ss.ErrorMessage = compError.ErrorText;
                                    ss.From = compError.Column;
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                catch (Exception e)
                                {
                                    ss = new TMStructuredError();
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    ss.ErrorCode = "TM0001";
                                    ss.From = -1;
                                    ss.ErrorMessage = "PrepareWhereClause procedure failed." + e.Message;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                errors = errors + compError.ToString() + "\n";

                            }
                            Eap = new ApplicationException(errors);
                            Eap.Source = "Compiler";
                            throw Eap;
                        }

                        // Load assembly
                        Wassem = Assembly.LoadFrom(fnexec);
                        Wo = Wassem.CreateInstance("TMQLWhereClassLibrary.Where", false, System.Reflection.BindingFlags.ExactBinding, null, null, null, null);
                        WhereClauseMethod = Wassem.GetType("TMQLWhereClassLibrary.Where").GetMethod("Execute");
                    }
                    break;
            }
        }

        // Compiles the Where Clause into the DLLs folder.
        public void CompileWhereClause(TMQLParser INStatement)
        {
            TMStructuredError ss;
            System.CodeDom.Compiler.CompilerResults compres;
            string errors;
            ApplicationException Eap;
            try
            {
                // The same compile as PrepareWhereClause, except that the file name comes from the
                // parser's WhereClauseDLLName and the assembly is not loaded. Execute registers it
                // with WSActiveDLLs afterwards.
                switch (INStatement.CommandParsed.Command)
                {
                    case "TMFILE":
                        TMFWhereFileName = strDLLFolderPath.Trim() + INStatement.CommandParsed.WhereClauseDLLName;
                        Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
                        System.CodeDom.Compiler.ICodeCompiler compiler = provider.CreateCompiler();
                        System.CodeDom.Compiler.CompilerParameters cp = new CompilerParameters();
                        cp.GenerateExecutable = false;
                        cp.GenerateInMemory = false;
                        cp.OutputAssembly = TMFWhereFileName;
                        cp.MainClass = "TMQLWhereClassLibrary.Where";
                        foreach (Assembly z in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            if (!z.IsDynamic && z.Location != "") cp.ReferencedAssemblies.Add(z.Location);
                        }
                        // 3 is for Where Clause, FromFile and IntoFile.
                        WhereParameters = new object[3];
                        string tmfsrc = INStatement.CommandParsed.WhereClauseC;
                        compres = compiler.CompileAssemblyFromSource(cp, tmfsrc);
                        // Compiler errors are recorded on the parser and thrown, and the outer
                        // catch then adds the DLL name in front of the message.
                        if (compres.Errors.HasErrors)
                        {
                            errors = "\n Invalid Where Clause:\n";
                            foreach (System.CodeDom.Compiler.CompilerError compError in compres.Errors)
                            {
                                if (compError.IsWarning) continue;
                                try
                                {
                                    ss = new TMStructuredError();
                                    ss.ErrorCode = compError.ErrorNumber;
                                    ss.ErrorMessage = compError.ErrorText;
                                    ss.From = compError.Column;
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                catch (Exception e)
                                {
                                    ss = new TMStructuredError();
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    ss.ErrorCode = "TM0001";
                                    ss.From = -1;
                                    ss.ErrorMessage = "PrepareWhereClause procedure failed." + e.Message;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                errors = errors + compError.ToString() + "\n";
                            }
                            Eap = new ApplicationException(errors);
                            Eap.Source = "Compiler";
                            throw Eap;
                        }
                        break;
                    default:
                        string fnexec = strDLLFolderPath.Trim() + INStatement.CommandParsed.WhereClauseDLLName;
                        Microsoft.CSharp.CSharpCodeProvider provider1 = new Microsoft.CSharp.CSharpCodeProvider();
                        System.CodeDom.Compiler.ICodeCompiler compiler1 = provider1.CreateCompiler();
                        System.CodeDom.Compiler.CompilerParameters cp1 = new CompilerParameters();
                        // !!! This parameter must be false. 
                        cp1.GenerateExecutable = false;
                        cp1.GenerateInMemory = false;
                        cp1.OutputAssembly = fnexec;
                        // Set the class name
                        cp1.MainClass = "TMQLWhereClassLibrary.Where";
                        foreach (Assembly z in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            if (!z.IsDynamic && z.Location != "") cp1.ReferencedAssemblies.Add(z.Location);
                        }
                        // Count of Where Clause parameters: named fields, FIELD_# fields, _RowID, INFromFile and INIntoFile.
                        int wc = 0;

                        if (INStatement.Connection.FieldArray != null)
                        {
                            foreach (TMField el in INStatement.Connection.FieldArray)
                            {
                                if (el.Name.Length > 0)
                                {
                                    wc++;
                                }
                                wc++;
                            }
                            wc++;
                            wc = wc + 2;
                        }
                        // WhereParameters is sized with the same count PrepareWhereClause uses,
                        // and Execute passes that length on when it registers the DLL.
                        WhereParameters = new object[wc + 1];
                        string src = INStatement.CommandParsed.WhereClauseC;
                        compres = compiler1.CompileAssemblyFromSource(cp1, src);

                        if (compres.Errors.HasErrors)
                        {

                            errors = "\n Invalid Where Clause:\n";
                            foreach (System.CodeDom.Compiler.CompilerError compError in compres.Errors)
                            {
                                if (compError.IsWarning) continue;
                                try
                                {
                                    ss = new TMStructuredError();
                                    ss.ErrorCode = compError.ErrorNumber;
                                    ss.ErrorMessage = compError.ErrorText;
                                    ss.From = compError.Column;
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                catch (Exception e)
                                {
                                    ss = new TMStructuredError();
                                    ss.Source = "Execute";
                                    ss.Segment = "Where";
                                    ss.Type = 0;
                                    ss.ErrorCode = "TM0001";
                                    ss.From = -1;
                                    ss.ErrorMessage = "PrepareWhereClause procedure failed." + e.Message;
                                    INStatement.CommandParsed.ErrorsStructures.Add(ss);
                                }
                                errors = errors + compError.ToString() + "\n";

                            }
                            Eap = new ApplicationException(errors);
                            Eap.Source = "Compiler";
                            throw Eap;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Every failure, the compiler error message included, is wrapped with the DLL
                // name.
                Eap = new System.ApplicationException("Where clause " + INStatement.CommandParsed.WhereClauseDLLName + " compile failed. " + e.Message);
                Eap.Source = "Compiler";
                throw Eap;
            }
        }

        // Execute compiled Where Clause for the current record.
        private Boolean ExecuteWhere()
        {
            // Without a WHERE clause every record qualifies.
            if (!TMQLStatement.CommandParsed.WhereExists) return true;
            // With KeepDLLs and no array yet, the array length comes from the count the DLL was
            // registered with.
            if ((TMQLStatement.KeepDLLs) && (WhereParameters == null)) WhereParameters = new object[WSActiveDLLs.NoParameters(strDLLFolderPath.Trim() + TMQLStatement.CommandParsed.WhereClauseDLLName)];
            int i;
            switch (TMQLStatement.CommandParsed.Command)
            {
                case "TMFILE":
                    // TMFILE passes three values: the WHERE text and two file names. SPLIT and
                    // JOIN pass the component pair, and other actions pass FROM and INTO, with an
                    // empty string when INTO is missing.
                    WhereParameters[0] = TMQLStatement.CommandParsed.Where;
                    if (TMFileIsSplitJoin)
                    {
                        WhereParameters[1] = TMFileJoinWildcardFromFile;
                        WhereParameters[2] = TMFileJoinWildcardIntoFile;
                    }
                    else
                    {
                        WhereParameters[1] = TMQLStatement.CommandParsed.From;
                        if (TMQLStatement.CommandParsed.Into != null) WhereParameters[2] = TMQLStatement.CommandParsed.Into;
                        else WhereParameters[2] = "";
                    }
                    break;
                default:
                    // Other commands pass the WHERE text, then the field texts. A named field is
                    // passed twice, once for its name and once as a positional FIELD_# parameter,
                    // and an unnamed field once. Example: fields Id and Name fill slots 1 to 4
                    // with Id, Id, Name, Name.
                    WhereParameters[0] = TMQLStatement.CommandParsed.Where;
                    i = 1;
                    if (TMQLStatement.Connection.FieldArray != null)
                    {
                        foreach (TMField el in TMQLStatement.Connection.FieldArray)
                        {
                            if (el.Name.Length > 0)
                            {
                                WhereParameters[i] = el.Text;
                                i++;
                            }
                            WhereParameters[i] = el.Text;
                            i++;
                        }
                        // _RowID
                        WhereParameters[i] = Statistics.LinesScanned.ToString();
                        i++;
                        // Extended statements pass an empty first file name and the connection's
                        // file second. Other statements pass the connection's file first and an
                        // empty second. ExecuteFunction uses the same order.
                        if (TMQLStatement.CommandParsed.IsExtended)
                        {
                            WhereParameters[i] = "";
                            i++;
                            WhereParameters[i] = TMQLStatement.Connection.ConnectionString;
                            i++;
                        }
                        else
                        {
                            WhereParameters[i] = TMQLStatement.Connection.ConnectionString;
                            i++;
                            WhereParameters[i] = "";
                            i++;
                        }
                    }
                    break;
            }
            if (TMQLStatement.KeepDLLs)
            {
                // With KeepDLLs the call goes through the registry by DLL path, otherwise through
                // the reflected method. Either way the result is converted with Convert.ToBoolean.
                if (Convert.ToBoolean(WSActiveDLLs.ExecuteWhereClause(strDLLFolderPath + TMQLStatement.CommandParsed.WhereClauseDLLName, WhereParameters))) return true;
                return false;
            }
            if (Convert.ToBoolean(WhereClauseMethod.Invoke(Wo, WhereParameters))) return true;
            return false;
        }

        // Prepare function for execution
        private void PrepareFunctions(TMQLParser INStatement, Boolean Extended)
        {
            // Runs only in code generation mode. Otherwise ExecuteFunction calls the DLL that
            // Execute registered.
            if (boolGenerateCode)
            {
                // The same numbering as for WHERE DLLs, with functionN.dll names and a separate
                // index.
                intFunctionIndex = intFunctionIndex + 1;
                while (intFunctionIndex < 10000)
                {
                    if (File.Exists(strDLLFolderPath.Trim() + "function" + intFunctionIndex.ToString() + ".dll")) intFunctionIndex++;
                    else break;
                }
                FunctionFileName = strDLLFolderPath.Trim() + "function" + intFunctionIndex.ToString() + ".dll";
                if (Extended)
                {
                    strExtFunctionsCode = FunctionFileName;
                }
                else
                {
                    strFunctionsCode = FunctionFileName;
                }
                Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
                System.CodeDom.Compiler.ICodeCompiler compiler = provider.CreateCompiler();

                System.CodeDom.Compiler.CompilerParameters parameters = new CompilerParameters();
                parameters.GenerateExecutable = false;
                parameters.GenerateInMemory = false;
                // Save the assembly as a physical file.
                parameters.OutputAssembly = strFunctionsCode;

                // Set the class name
                parameters.MainClass = "TMQLFunctionClassLibrary.Functions";

                // Add an assembly reference.
                foreach (Assembly z in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!z.IsDynamic && z.Location != "") parameters.ReferencedAssemblies.Add(z.Location);
                }

                String s = "";
                // @@RowID is not a valid C# identifier, so the generated source uses _RowID, the
                // name of the row number argument.
                s = INStatement.CommandParsed.FunctionC.Replace("@@RowID", "_RowID");
                System.CodeDom.Compiler.CompilerResults results = compiler.CompileAssemblyFromSource(parameters, s);
                if (results.Errors.HasErrors)
                {
                    String errors = " Parameter Function Error:\n";
                    foreach (System.CodeDom.Compiler.CompilerError compError in results.Errors)
                    {
                        if (compError.IsWarning) continue;
                        errors = errors + compError.ToString() + "\n";
                        // Each non-warning error is recorded on the parser with its number and
                        // text.
                        INStatement.CommandParsed.AddStructuredError(0, "Execute", "Command", -1, -1, compError.ErrorNumber, compError.ErrorText);
                    }
                    ApplicationException applicationException = new System.ApplicationException(errors);
                    applicationException.Source = "Compiler";
                    throw applicationException;
                }
                // The assembly is loaded from FunctionFileName, and its Functions.Execute method
                // is cached for ExecuteFunction.
                Fassem = Assembly.LoadFrom(FunctionFileName);
                Fo = Fassem.CreateInstance("TMQLFunctionClassLibrary.Functions", false, System.Reflection.BindingFlags.ExactBinding, null, null, null, null);
                FunctionsMethod = Fassem.GetType("TMQLFunctionClassLibrary.Functions").GetMethod("Execute");
            }
        }

        public void CompileFunctions(TMQLParser INStatement)
        {
            try
            {
                // Compiles to the parser's FunctionDLLName in the DLL folder without loading the
                // result. Execute then registers it with WSActiveDLLs.
                string fnexec = strDLLFolderPath.Trim() + INStatement.CommandParsed.FunctionDLLName;
                Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
                System.CodeDom.Compiler.ICodeCompiler compiler = provider.CreateCompiler();

                System.CodeDom.Compiler.CompilerParameters parameters = new CompilerParameters();
                parameters.GenerateExecutable = false;
                parameters.GenerateInMemory = false;
                // Save the assembly as a physical file.
                parameters.OutputAssembly = fnexec;

                // Set the class name
                parameters.MainClass = "TMQLFunctionClassLibrary.Functions";

                foreach (Assembly z in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!z.IsDynamic && z.Location != "") parameters.ReferencedAssemblies.Add(z.Location);
                }
                string s = "";
                s = INStatement.CommandParsed.FunctionC.Replace("@@RowID", "_RowID");
                System.CodeDom.Compiler.CompilerResults results = compiler.CompileAssemblyFromSource(parameters, s);
                if (results.Errors.HasErrors)
                {
                    string errors = " Parameter Function Error:\n";
                    foreach (System.CodeDom.Compiler.CompilerError compError in results.Errors)
                    {
                        if (compError.IsWarning) continue;
                        errors = errors + compError.ToString() + "\n";
                        INStatement.CommandParsed.AddStructuredError(0, "Execute", "Command", -1, -1, compError.ErrorNumber, compError.ErrorText);
                    }
                    ApplicationException applicationException = new System.ApplicationException(errors);
                    applicationException.Source = "Compiler";
                    throw applicationException;
                }
            }
            catch (Exception e)
            {
                ApplicationException applicationException = new System.ApplicationException("Function " + INStatement.CommandParsed.FunctionDLLName + " compile failed. " + e.Message);
                applicationException.Source = "Compiler";
                throw applicationException;
            }
        }

        // Execute function either from the loaded DLLs or from the compiled functions assembly.
        private string ExecuteFunction(int INFunctionIndex)
        {
            // Field slots are counted as in ExecuteWhere: two for a named field and one for an
            // unnamed one.
            int fields = 0;
            int params1 = 0;
            if (TMQLStatement.Connection.FieldArray != null)
            {
                foreach (TMField el in TMQLStatement.Connection.FieldArray)
                {
                    if (el.Name.Length > 0)
                    {
                        fields++;
                    }
                    fields++;
                }
            }
            else fields = -3;

            // The array holds the function index, the field slots, _RowID and two file names.
            // Example: three fields, two of them named, give 5 + 4 = 9 slots. Without a field
            // array, fields is -3, which gives one slot holding only the index.
            object[] FunctionParameters = new object[fields + 4];
            // The index, as text, tells the generated Execute which of the statement's functions
            // to run.
            FunctionParameters[0] = INFunctionIndex.ToString();
            params1 = 1;
            if (TMQLStatement.Connection.FieldArray != null)
            {
                foreach (TMField el in TMQLStatement.Connection.FieldArray)
                {
                    if (el.Name.Length > 0)
                    {
                        FunctionParameters[params1] = el.Text;
                        params1++;
                    }
                    FunctionParameters[params1] = el.Text;
                    params1++;
                }
                FunctionParameters[params1] = this.Statistics.LinesScanned.ToString();
                params1++;
                if (TMQLStatement.CommandParsed.IsExtended)
                {
                    FunctionParameters[params1] = "";
                    params1++;
                    FunctionParameters[params1] = TMQLStatement.Connection.ConnectionString;
                    params1++;
                }
                else
                {
                    FunctionParameters[params1] = TMQLStatement.Connection.ConnectionString;
                    params1++;
                    FunctionParameters[params1] = "";
                    params1++;
                }
            }
            object _obj;
            if (TMQLStatement.KeepDLLs)
            {
                // With KeepDLLs the function DLL is reached through the registry by path,
                // otherwise through the reflected method.
                _obj = WSActiveDLLs.ExecuteFunction(strDLLFolderPath + TMQLStatement.CommandParsed.FunctionDLLName, FunctionParameters);
            }
            else _obj = FunctionsMethod.Invoke(Fo, FunctionParameters);
            // The result is returned as text, and a null result makes ToString throw.
            return _obj.ToString();
        }

        // TemporaryFileName
        // Used to create a temporary file name to write intermediate result before writing to the original file name.
        // Temporary file name is formed by replacing the extension with "bak" (or "ba1" if the file already ends with BAK).
        private String TemporaryFileName(string OriginalFileName)
        {
            String TmpName = "";
            // The BAK test looks at the end of the whole name, not only the extension. Example:
            // notes.xbak gives notes.ba1.
            if (Path.GetExtension(OriginalFileName).Length > 0)
            {
                // Only the file's extension is replaced, so a dot in a folder name is kept.
                // Examples: "data.txt" becomes "data.bak", "data.bak" becomes "data.ba1", and
                // "data" becomes "data.bak". Two source files that differ only in their extension
                // map to the same temporary file.
                if (!OriginalFileName.ToUpper().EndsWith("BAK")) TmpName = Path.ChangeExtension(OriginalFileName, ".bak");
                else TmpName = Path.ChangeExtension(OriginalFileName, ".ba1");
            }
            else TmpName = OriginalFileName + ".bak";
            return TmpName;
        }

        // Crypto Settings for File encryption/decryption.
        #region SetEncryption(TMConnection TMC)
        // TMCrypto properties set.
        public void SetEncryption(TMConnection TMC, string TMCCryptoPassPhrase, string TMCCryptoSaltValue, string TMCCryptoHashAlgorithm, int TMCCryptoPasswordIterations, string TMCCryptoInitVector, int TMCCryptoKeySize)
        {
            // Turns encryption on and copies the given settings onto the connection. The read and
            // write ignore flags are left as they are.
            TMC.TMCCryptoEnable = true;
            TMC.TMCCryptoHashAlgorithm = TMCCryptoHashAlgorithm;
            TMC.TMCCryptoInitVector = TMCCryptoInitVector;
            TMC.TMCCryptoKeySize = TMCCryptoKeySize;
            TMC.TMCCryptoPassPhrase = TMCCryptoPassPhrase;
            TMC.TMCCryptoPasswordIterations = TMCCryptoPasswordIterations;
            TMC.TMCCryptoSaltValue = TMCCryptoSaltValue;
        }
        #endregion

        public void Dispose()
        {
            // Empties and disposes the result table only; connections and loaded assemblies are
            // untouched. The class declaration does not list IDisposable, so a using statement
            // will not call this method.
            dtResultTable.Clear();
            dtResultTable.AcceptChanges();
            dtResultTable.Dispose();
        }

        // Split data row in the delimited (TMC) file format to list of strings using supplied delimiter character (configurable), 
        // with the quote character.
        private List<string> SplitDelimitedTextLine(string Line, char Delimiter, char INQuote)
        {
            List<string> Process = new List<string>();
            // A null or empty line gives an empty list.
            if ((Line == null) || (Line.Length <= 0)) return Process;
            // A quote argument of D means no quoting. The line is split plainly, so delimiters
            // inside quotes still split.
            if (INQuote == 'D')
            {
                try
                {
                    string[] ss = Line.Split(Delimiter);
                    int i = 0;
                    for (; i < ss.Length; i++)
                    {
                        Process.Add(ss[i]);
                    }
                    return Process;
                }
                catch (Exception s)
                {
                    ApplicationException applicationException = new System.ApplicationException("Split Delimited Line:" + s.Message);
                    applicationException.Source = "System";
                    throw applicationException;
                }
            }

            // Any other value uses double quotes, except a single quote argument, which selects
            // single quotes.
            char quote = Convert.ToChar("\"");
            if (INQuote == Convert.ToChar("'")) quote = Convert.ToChar("'");
            // en is true while an unquoted field is read. quotext toggles at each quote inside a
            // quoted field, and a field ends at a quote followed by the delimiter only when
            // quotext is 0.
            Boolean en = true;
            Boolean empty = false;
            Boolean endLine = false;
            int n = 0;
            int elm = 0;
            StringBuilder StrB = new StringBuilder("", 10000);
            int quotext = 0;

            // A line that starts with a quote begins in quoted mode, and that quote is not stored.
            if (Line[n] == quote)
            {
                en = false;
                n++;
                quotext = 1;
            }

            int LastIndex = Line.Length - 1;
            try
            {
                while (!endLine)
                {
                    if (en)
                    {
                        if (Line[n] != Delimiter)
                        {
                            // In unquoted mode, a quote directly before a delimiter also ends the
                            // field, and the next field is read in quoted mode.
                            if ((n + 1 < Line.Length) && (Line[n] == quote) && (Line[n + 1] == Delimiter))
                            {
                                Process.Add(StrB.ToString());
                                StrB.Length = 0;
                                n += 2;
                                elm++;
                                en = false;
                            }
                            else
                            {
                                StrB.Append(Line[n]);
                                n++;
                            }
                        }
                        else
                        {
                            // A delimiter ends the field. If the next character is a quote, the
                            // next field is read in quoted mode.
                            Process.Add(StrB.ToString());
                            StrB.Length = 0;
                            n++;
                            elm++;
                            if (n < Line.Length)
                                if (Line[n] == quote)
                                {
                                    n++;
                                    en = false;
                                    quotext = 1;
                                }
                        }
                    }
                    else
                    {
                        if (Line[n] == quote)
                        {
                            if (quotext == 1) quotext = 0;
                            else quotext = 1;
                        }

                        // Worked example with a comma delimiter: "a,b",c opens in quoted mode and
                        // keeps the inner comma. It ends at the quote before the second comma,
                        // where quotext is 0, and gives a,b and c.
                        if ((n + 1 < Line.Length) && ((Line[n] == quote) && (Line[n + 1] == Delimiter) || (Line[n] == quote) && (n + 1 >= Line.Length)) && (quotext == 0))
                        {
                            Process.Add(StrB.ToString());
                            if ((Line[n] == quote) && (n + 1 >= Line.Length)) empty = true;
                            else
                            {
                                StrB.Length = 0;
                                n += 2;
                                elm++;
                                if (Line.Length < n)
                                    empty = true;
                                else
                                {
                                    if (LastIndex > n)
                                    {
                                        if (Line[n] == quote)
                                        {
                                            n++;
                                            en = false;
                                            quotext = 1;
                                        }
                                        else en = true;
                                    }
                                    else
                                    {
                                        en = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other characters, doubled quotes included, are stored as read.
                            StrB.Append(Line[n]);
                            n++;
                        }
                    }
                    // The loop ends past the last character, or in quoted mode at the last
                    // character. A newline character also ends the line.
                    if ((n > LastIndex) || !((n + 1 <= LastIndex) || (en == true))) endLine = true;
                    else
                    {
                        if (Line[n] == Convert.ToChar("\n")) { endLine = true; }
                    }
                }

                // The field still being built is added last. Example: a, gives a and an empty
                // field, and a,b gives a and b.
                if (!empty) Process.Add(StrB.ToString());

            }
            catch (Exception s)
            {
                ApplicationException applicationException = new System.ApplicationException("Split Delimited Line:" + s.Message);
                applicationException.Source = "System";
                throw applicationException;
            }
            return Process;
        }
    }
}
