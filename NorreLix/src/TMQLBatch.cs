/*
 * Turns the text lines of a TMQL batch into one entry per statement, parses each entry with
 * TMQLParser and runs it with TMQLExecute, logging errors, activity and per-statement statistics
 * in DataTables. CheckBatch must run first: it joins continuation lines, tags each statement with
 * its command word and source line range, and parses every statement up front, unless it sees a
 * '_' line or one of the later command words in AllCommands; in that case Execute parses each
 * statement just before running it. Between statements Execute carries BatchVariables,
 * BatchReport, the kept DLL set and the function and where indices from one executor to the next.
 * For transactional runs, disk files a statement touches are saved as numbered files under
 * BackupPath, and Restore moves those copies back or deletes files the run created. In up-front
 * mode the backup list comes from LoadDataSources, then LoadBackup, then Backup, while in per-line
 * mode Execute backs up each statement itself.
 */
using System; 
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;  
using System.IO; 
using CommonCollectionsProcessing;

namespace NorreLix
{
    public class TMQLBatch
    {
        #region CONSTANTS
        string BatchFileName = "";
        /// <summary>
        /// Shared by parsing and execution: CheckBatch and ParseQuery add parse errors, Execute
        /// clears it when it starts and adds run errors, and the Errors property exposes or
        /// replaces it.
        /// </summary>
        private DataTable dtParsingResults = new DataTable();
        private DataTable dtStatistics = new DataTable();
        private DataTable dtActivity = new DataTable();
        private DataTable dtReportLine = new DataTable();
        /// <summary>
        /// Scratch row reused by every Add/Update helper and by the ReportLines getter; it only has
        /// meaning between NewRow and Rows.Add.
        /// </summary>
        private DataRow myRow = null;
        /// <summary>
        /// Set true at the start of CheckBatch and before each statement in Execute; AddParseError
        /// and a failed ParseQuery set it false.
        /// </summary>
        private bool boParsedOK = false;
        /// <summary>
        /// Literal and comment spans of the line last passed to FindAllLiterals; IsInLiterals reads
        /// it, so it only ever describes that most recent line.
        /// </summary>
        private List<TMSimpleComponent> AllLiterals = new List<TMSimpleComponent>();
        /// <summary>
        /// Positions matter beyond match order: a first-line match at index 11 or later (STRING
        /// onward) switches the batch to per-line parsing, and so does a following statement whose
        /// match is at index 9 or later (ERROR onward).
        /// </summary>
        private string[] AllCommands = new string[] { "SELECT", "UPDATE", "INSERT","DELETE","TMHSPLIT","TMDEDUP","TMVJOIN","TMKEEP","TMFILE","ERROR","REPORT","STRING","INT","LONG","DECIMAL",
        "DATETIME","CHAR","BOOL","_"};
        /// <summary>
        /// Index of the last AllCommands entry tried by a matching loop; after a match it is that
        /// entry's position.
        /// </summary>
        private int AllCommandsIndex = -1;
        /// <summary>
        /// Words that, once found outside literals, let an INSERT statement stop absorbing the
        /// following lines unconditionally.
        /// </summary>
        private string[] InsertExtensions = new string[] { "SELECT", "VALUES" };
        /// <summary>
        /// Parser of the statement most recently handled by ParseQuery;
        /// CheckIfDLLExisitsAndDateTimeIsOK records its errors here and Execute runs it.
        /// </summary>
        private TMQLParser TMQLStatement;
        /// <summary>
        /// Parser of the second statement held in CommandParsed.Value when the main one is
        /// extended; Execute sets it to null for non-extended statements so an earlier one is not
        /// passed on.
        /// </summary>
        private TMQLParser TMQLStatementExt;
        /// <summary>
        /// Replaced with a new instance for every statement in Execute.
        /// </summary>
        private TMQLExecute TMQLExec = new TMQLExecute();
        /// <summary>
        /// Per-statement paging state that Execute resets before each statement. For a SELECT read
        /// in chunks, TotalRecords becomes the processed count when that exceeds ReadChunkSize,
        /// otherwise -1.
        /// </summary>
        long TotalRecords = 0;
        int ReadChunkSize = 10000;
        /// <summary>
        /// Chooses between a fixed row window and chunked reading for SELECT; Execute sets it false
        /// before each statement.
        /// </summary>
        bool ViewRefresh = false;
        int From = 0;
        int To = 10000;
        /// <summary>
        /// Passed into each TMQLExecute and read back after it runs, so the next statement's
        /// executor starts from the values the previous one left.
        /// </summary>
        int FunctionNameIndex = 1;
        int WhereNameIndex = 1;
        /// <summary>
        /// Folder for generated DLLs; Execute refuses to run while it is empty and creates the
        /// folder if it is missing.
        /// </summary>
        string strExecPath = "";
        /// <summary>
        /// Used as a plain string prefix for the BackupFile names, so it needs a trailing directory
        /// separator; a path ending in a separator gives names like BackupFile0 inside that folder.
        /// </summary>
        string strBackUpPath = "";
        /// <summary>
        /// Next number for a BackupFile name; it grows by one for each file copied or moved and
        /// nothing in this class resets it, so numbering continues across Backup calls.
        /// </summary>
        int intBackupTempIndex = 0;
        bool boExecuting = false;
        bool boExecuteFailed = false;
        /// <summary>
        /// Statement that Execute is on or last ran; its Start and End line numbers go into
        /// execution error rows. CheckBatch declares a local of the same name, so parsing leaves
        /// this field alone.
        /// </summary>
        private TMQLBatchLine blCurrentLine = new TMQLBatchLine();
        /// <summary>
        /// One entry per statement, built by CheckBatch; each entry's Index is 1-based and equals
        /// its list position plus one, which ParseQuery relies on to store parsers back.
        /// </summary>
        List<TMQLBatchLine> NormalizedLines = new List<TMQLBatchLine>();
        /// <summary>
        /// Disk files and connections the statements touch, built by LoadDataSources and read by
        /// LoadBackup.
        /// </summary>
        List<TMQLBatchDataSource> DataSources = new List<TMQLBatchDataSource>();
        /// <summary>
        /// Files to back up and restore, at most one element per Destination path.
        /// </summary>
        List<TMQLBackupRestoreElement> BackupElements = new List<TMQLBackupRestoreElement>();
        /// <summary>
        /// During up-front parsing, kept DLLs with a write time earlier than this are rejected; it
        /// defaults to the time the object was constructed.
        /// </summary>
        DateTime dtBatchLastModified = DateTime.Now;
        public BatchDLLs WSActiveDLLs;
        /// <summary>
        /// Shared with each TMQLExecute and replaced by what it returns, so values set by one
        /// statement reach the parsers and executors of later ones.
        /// </summary>
        public TMQLBatchVariables BatchVariables = null;
        /// <summary>
        /// Lines appended by REPORT statements across the batch; the same list is handed to each
        /// executor and read back afterwards.
        /// </summary>
        public List<string> BatchReport = new List<string>();
        bool bLateBinding = false;
        bool bTransactional = false;
        /// <summary>
        /// Only ever set to true, by CheckBatch, when a '_' line or a later command word is seen;
        /// it then stays true for this object and makes Execute parse each statement just before
        /// running it.
        /// </summary>
        bool bUsingVariables = false;
        /// <summary>
        /// When non-empty, parsers are told to keep DLLs named with this prefix plus the first line
        /// number of the statement.
        /// </summary>
        string strDLLNameStartsWith = "";
        /// <summary>
        /// Handed unchanged to every TMQLParser created here; the parameterless constructor leaves
        /// all three null.
        /// </summary>
        public TMPEntitiesFlex TemplateRepository = null;
        public TMPEntitiesFlex GlobalAssociations = null;
        public TMPEntitiesFlex DirectoryAssociations = null;
        #endregion

        #region STRUCTURES
        [Description("Execution path. Path to the folder where temp dlls will be stored (Application.UserAppDataPath + \\TMQLCode\\)"), Category("Execute"), ReadOnly(true),Browsable(true)]
        public string DLLTempPath
        {
             get { return strExecPath; }
             set { strExecPath = value; }
        }
         [Description("If DLLs should be kept than every DLL will start with this value. For TMTS workspace name goes here"), Category("Execute"), ReadOnly(true), Browsable(true)]
        public string DLLNameStartsWith
        {
             get { return strDLLNameStartsWith; }
             set { strDLLNameStartsWith = value; }
        }

        [Description("If Keep DLLs is TRUE must contain date and time when batch file was last time modified.")]
        [Category("Global Settings"), ReadOnly(false), Browsable(true)]
        public DateTime LastModified
        {
            get { return dtBatchLastModified; }
            set { dtBatchLastModified = value; }
        }

         /// <summary>
         /// Reads and writes strBackUpPath directly, so the same trailing-separator rule applies.
         /// </summary>
         [Description("Backup path. Path to the folder where backup files will be stored (Application.UserAppDataPath + \\TMQLBackup\\"), ReadOnly(true), Browsable(true), Category("Execute")]
        public string BackupPath
        {
            get { return strBackUpPath; }
            set { strBackUpPath = value; }
        }
        /// <summary>
        /// Execute replaces it for each statement before running it, so after a failure it still
        /// holds the failing statement's executor.
        /// </summary>
        [Browsable(true),  Description("TMQL Execute object which is currently being executed or the last object which was executed"),  ReadOnly(true),Category("Execute")]
        public TMQLExecute ExecutingObject
        {
            get { return TMQLExec; }
            set { TMQLExec = value; }
        }
          /// <summary>
          /// Set by Execute before each statement runs, so after a failure it points at the failing
          /// statement, whose lines the error row uses.
          /// </summary>
          [Browsable(true), Category("Execute"), Description("Batch line which is currently being executed or the last object which was executed"), ReadOnly(true)]
        public TMQLBatchLine ExecutingLine
        {
            get { return blCurrentLine; }
            set { blCurrentLine = value; }
        }
        /// <summary>
        /// Becomes true once Execute passes the path check and false whenever Execute returns or
        /// catches an error.
        /// </summary>
        [Browsable(true), Description("Batch is in execution (TRUE) or not (FALSE)"),  ReadOnly(true), Category("Execute")]
        public bool Executing
        {
            get { return boExecuting; }
        }
          /// <summary>
          /// Set true when the execution path is empty, reset to false once the path is accepted,
          /// and set true again on a parse failure or any exception Execute catches.
          /// </summary>
          [Browsable(true), Description("Execute failed (errors in Error table)"),  ReadOnly(true), Category("Execute")]
        public bool ExecutionFailed
        {
            get { return boExecuteFailed; }
        }
            /// <summary>
            /// ParseQuery expects each entry's Index to be its list position plus one, as
            /// CheckBatch numbers them, so a list set here needs the same numbering.
            /// </summary>
            [Category("Global Settings"), Browsable(true), Description("Get or set list of the TMQL statment list"),  ReadOnly(true)]
        public List<TMQLBatchLine> StatementList
        {
            get
            {
                return NormalizedLines;
            }
            set
            {
                NormalizedLines = value;
            }
        }
        /// <summary>
        /// AddParseError writes six columns by position, so a replacement table needs at least
        /// those six.
        /// </summary>
        [Browsable(true), Description("Parse error(s) table or parse and execute error table"), Category("Errors"),  ReadOnly(true)]
        public DataTable Errors
        {
            get
            {
                return dtParsingResults;
            }
            set
            {
                dtParsingResults = value;
            }
        }
        /// <summary>
        /// Rebuilt from BatchReport on every read: the same table instance is cleared and refilled
        /// each time.
        /// </summary>
        [ReadOnly(true), Description("Results of the REPORT TMQL statments (if any)"), Category("Errors"), Browsable(true)]
        public DataTable ReportLines
        {
            get
            {
                dtReportLine.Rows.Clear();
                foreach (string bLine in BatchReport)
                {
                    myRow = dtReportLine.NewRow();
                    myRow[0] = bLine;
                    dtReportLine.Rows.Add(myRow);
                }
                return dtReportLine;
            }
        }
        [Browsable(true), ReadOnly(true), Description("Execution statistics table"), Category("Execute")]
        public DataTable Statistics
        {
            get
            {
                return dtStatistics;
            }
        }
        [ Browsable(true), Category("Execute"),  ReadOnly(true), Description("Execution activity table")]
         public DataTable Activity
        {
            get
            {
                return dtActivity;
            }
        }
       
        
        /// <summary>
        /// Reflects the last CheckBatch or, after Execute, the current statement's parse, because
        /// Execute resets the flag before each statement.
        /// </summary>
        [ Category("Errors"), Browsable(true), Description("Return true if all lines (statements) were parsed with no errors"), ReadOnly(true)]
        public bool IsParseOK
        {
            get
            { return boParsedOK; }
        }
        /// <summary>
        /// CheckBatch passes it to each parser; in Execute and LoadDataSources a true value defers
        /// parsing and data source collection to run time.
        /// </summary>
        [Description("Get or set late binding indicator. False (default) will check all command parameters and files before execution. True - check before line is executed."), Browsable(true), Category("Global Settings"), ReadOnly(true)]
        public bool LateBinding
        {
            get { return bLateBinding; }
            set { bLateBinding = value; }
        }
        /// <summary>
        /// Only consulted in Execute's per-line mode, where each statement is backed up right
        /// before it runs.
        /// </summary>
        [Description("Create backup of files before execution and restore them if batch had any errors during the execution."), Category("Global Settings"), ReadOnly(true), Browsable(true)]
        public bool Transactional
        {
            get { return bTransactional; }
            set { bTransactional = value; }
        }
        [ReadOnly(true), Description("Return true if list of the statements is empty"), Category("Errors"), Browsable(true)]
        public bool IsListEmpty
        {
            get
            {
                if (NormalizedLines.Count > 0) { return false; }
                else { return true; }
            }
        }
        [ReadOnly(false), Description("List of backup files"), Category("System"), Browsable(true)]
        public List<TMQLBackupRestoreElement> BackupStructure
        {
            get { return BackupElements; }
            set { BackupElements = value; }
        }
        /// <summary>
        /// Setting this chooses the next BackupFile number; a lower value makes Backup delete and
        /// reuse existing BackupFile names.
        /// </summary>
        [Category("System"), ReadOnly(false), Browsable(true), Description("Backup temporary file index")]
        public int BackupFileIndex
        {
            get { return intBackupTempIndex; }
            set { intBackupTempIndex = value; }
        }

        #endregion
        /// <summary>
        /// Stored as an int in TMQLBackupRestoreElement.Action. Copy and Move save the file before
        /// execution and Restore moves it back; Delete saves nothing and Restore removes the file.
        /// </summary>
        enum BackupRestoreAction { None, Move, Copy, Delete };

        /// <summary>
        /// Replaces the empty field tables with ones that have the columns the Add helpers write by
        /// position.
        /// </summary>
        public TMQLBatch()
        {
            CreateTableParseResults();
            CreateTableStatistics();
            CreateTableActivity();
            CreateTableReportLine();
        }

        /// <summary>
        /// Same as the parameterless constructor, but the repositories are handed to every parser
        /// this batch creates.
        /// </summary>
        public TMQLBatch(TMPEntitiesFlex INTemplateRepository, TMPEntitiesFlex INDirectoryAssociations, TMPEntitiesFlex INGlobalAssociations)
        {
            TemplateRepository = INTemplateRepository;
            DirectoryAssociations = INDirectoryAssociations;
            GlobalAssociations = INGlobalAssociations;
            CreateTableParseResults();
            CreateTableStatistics();
            CreateTableActivity();
            CreateTableReportLine();
        }


        public bool CheckBatch(string[] BatchLines)
        {
            //First pass, clean comments and use result to do full normalizadion to have full comands in every line
            string strLine = "";
            NormalizedLines = new List<TMQLBatchLine>();
            string strNormalizedLine = "";
            bool bLineIsCommand = false;
            int intNormalizedLineStart = 0;
            bool bInsertCanHaveExtensions = false;
            string strCommand = "";
            int intLineIndex = 1;
            bool bNewLineIsCommand = false;
            // Starts true; AddParseError or a failed ParseQuery turns it false.
            boParsedOK = true;
            TMQLBatchLine blCurrentLine;
            try
            {
                AddActivity("Parse", DateTime.Now, "Parse Batch Start");
                //First pass - normalize batch - ignore comments and add all lines together
                foreach (string BatchLine in BatchLines)
                {
                    strLine = BatchLine;
                    // Only lines whose trimmed text begins with // are dropped; text after //
                    // later in a line stays in the statement.
                    if (BatchLine.Contains("//"))
                    {
                        if (BatchLine.Trim().StartsWith("//")) strLine = "";
                    }
                    // A blank or comment line closes any pending statement; End is the line
                    // before, since intLineIndex counts every input line from 1.
                    if (BatchLine.Trim() == string.Empty || strLine.Trim() == string.Empty)
                    {
                        if (bLineIsCommand)
                        {
                            blCurrentLine = new TMQLBatchLine();
                            blCurrentLine.CommandLine = strNormalizedLine;
                            blCurrentLine.Command = strCommand.ToUpper();
                            blCurrentLine.Start = intNormalizedLineStart;
                            blCurrentLine.End = intLineIndex - 1;
                            blCurrentLine.Index = NormalizedLines.Count + 1;
                            NormalizedLines.Add(blCurrentLine);
                            bLineIsCommand = false;
                            strCommand = "";
                        }
                        intLineIndex++;

                    }
                    else
                    {
                        if (!bLineIsCommand)
                        {
                            // Checked on the trimmed line, so an indented '_' line also becomes
                            // its own one-line entry; it never absorbs following lines because
                            // bLineIsCommand stays false.
                            if (strLine.Trim().StartsWith("_"))
                            {
                                blCurrentLine = new TMQLBatchLine();
                                blCurrentLine.CommandLine = strLine;
                                blCurrentLine.Command = "_";
                                blCurrentLine.Start = intLineIndex ;
                                blCurrentLine.End = intLineIndex ;
                                blCurrentLine.Index = NormalizedLines.Count + 1;
                                NormalizedLines.Add(blCurrentLine);
                                intLineIndex++;
                                bUsingVariables = true;
                                continue; //Do Not use curent line until next if we have difine command
                            }
                            strCommand = "";
                            AllCommandsIndex = -1;
                            // Matching uses StartsWith on the untrimmed, upper-cased line, so a
                            // command word must begin in the first column and be a whole word
                            // (INTO is not INT). The first entry in
                            // AllCommands that matches wins, so the order of the array matters.
                            foreach (string IDCommand in AllCommands)
                            {
                                AllCommandsIndex++;

                                if (strLine.ToUpper().StartsWith(IDCommand) && (strLine.Length == IDCommand.Length || !char.IsLetterOrDigit(strLine[IDCommand.Length])))
                                {
                                    strCommand = IDCommand;
                                    break;
                                }
                            }
                            // Indices above 10 are STRING through '_'; a match there switches the
                            // batch to per-line parsing.
                            if (AllCommandsIndex > 10) bUsingVariables = true;
                            //Check if command exists, if not error
                            if (strCommand==string.Empty)
                            {
                                // Stops at the first line that starts no known command;
                                // NormalizedLines keeps only the statements before it and no
                                // parser runs.
                                AddParseError("Error", "Parser", intLineIndex , intLineIndex , "TM00001", "Batch Parse - Invalid Command." + strLine);
                                return false;
                            }
                            bLineIsCommand = true;
                            intNormalizedLineStart = intLineIndex ;
                            if (strCommand == "INSERT")
                            {
                               // CheckLineForExtensions reads literal positions from AllLiterals,
                               // which it fills from the line first.
                               bInsertCanHaveExtensions = CheckLineForExtensions(strLine.ToUpper(), (strLine.IndexOf(strCommand) + 2), InsertExtensions);
                            }
                            // The statement text starts trimmed; continuation lines are appended
                            // after one space.
                            strNormalizedLine = strLine.Trim();
                        }
                        else
                        {
                            //If it's multiline insert check if current line has insert extension commands
                            if (strCommand == "INSERT" && !bInsertCanHaveExtensions)
                            {
                                // While an INSERT has not shown SELECT or VALUES outside literals,
                                // every following non-blank line is appended without a
                                // command-word check, so a SELECT line that feeds the INSERT stays
                                // part of it.
                                bInsertCanHaveExtensions = CheckLineForExtensions(strLine.ToUpper(), (strLine.IndexOf(strCommand) + 2), InsertExtensions);
                                strNormalizedLine = strNormalizedLine + " " + strLine.Trim();
                            }
                            else
                            {
                                bNewLineIsCommand = false;
                                AllCommandsIndex = -1;
                                foreach (string IDCommand in AllCommands)
                                {
                                    AllCommandsIndex++;

                                    // Unlike the first-line match, a '_' in the first column
                                    // matches here whatever follows it, so such a line directly
                                    // after a statement ends that statement and starts a new one.
                                    if (strLine.ToUpper().StartsWith(IDCommand) && (IDCommand == "_" || strLine.Length == IDCommand.Length || !char.IsLetterOrDigit(strLine[IDCommand.Length])))
                                    {
                                        bNewLineIsCommand = true;
                                        blCurrentLine = new TMQLBatchLine();
                                        blCurrentLine.CommandLine = strNormalizedLine;
                                        blCurrentLine.Command = strCommand.ToUpper();
                                        blCurrentLine.Start = intNormalizedLineStart;
                                        blCurrentLine.End = intLineIndex - 1;
                                        blCurrentLine.Index = NormalizedLines.Count + 1;
                                        NormalizedLines.Add(blCurrentLine);
                                        // The previous statement ends on the line before this one,
                                        // and the new one starts here.
                                        intNormalizedLineStart = intLineIndex;
                                        strCommand = IDCommand;
                                        if (strCommand == "INSERT") bInsertCanHaveExtensions = CheckLineForExtensions(strLine.ToUpper(), (strLine.IndexOf(strCommand) + 2), InsertExtensions);

                                        // Kept untrimmed here, unlike the trimmed start of a
                                        // statement that follows a blank line.
                                        strNormalizedLine = strLine;
                                        // This threshold is 8, so a following statement starting
                                        // with ERROR or REPORT also switches the batch to per-line
                                        // parsing.
                                        if (AllCommandsIndex > 8) bUsingVariables = true;
                                        break; //if new line is command exit foreach loop and go to new line check
                                    }
                                    
                                }
                                if (!bNewLineIsCommand) strNormalizedLine = strNormalizedLine + " " + strLine.Trim();
                            }//end if command insert extension

                        }
                        intLineIndex++;
                    }
                }
                // Flushes the statement still open when the input ends without a trailing blank
                // line.
                if (bLineIsCommand)
                {
                    blCurrentLine = new TMQLBatchLine();
                    blCurrentLine.CommandLine = strNormalizedLine;
                    blCurrentLine.Command = strCommand.ToUpper();
                    blCurrentLine.Start = intNormalizedLineStart;
                    blCurrentLine.End = intLineIndex - 1;
                    blCurrentLine.Index = NormalizedLines.Count + 1;
                    NormalizedLines.Add(blCurrentLine);
                }
                // In per-line mode nothing is parsed here, so the return value reflects only the
                // command-word check and no parser is stored on the entries.
                if (!bUsingVariables)
                {
                    foreach (TMQLBatchLine OneCommand in NormalizedLines)
                    {
                        AddActivity("Parse Query Start", DateTime.Now,OneCommand.CommandLine);
                        // ParseOnly false makes ParseQuery store the parser on the entry and check
                        // kept DLL dates; the statement's first line number goes into its DLL
                        // names.
                        ParseQuery(OneCommand, false, OneCommand.Start, false);
                        if (TMQLStatement.IsOK) AddActivity("Parse Query End", DateTime.Now, "OK - Late Binding " +bLateBinding.ToString());  else AddActivity("Parse Query End", DateTime.Now, "FAILED - Late Binding " + bLateBinding.ToString());
                    }
                }
            
                return boParsedOK;
            }
            catch (Exception e)
            {
                AddActivity("Batch Parse", DateTime.Now, e.Message);
                // Unexpected exceptions are logged in Activity and rethrown as an
                // ApplicationException with Source System, while parse errors go to the Errors
                // table instead.
                ApplicationException ex = new ApplicationException("Batch Parse Error:" + e.Message);
                ex.Source = "System";
                throw ex;

            }
        }


        /// <summary>
        /// Parses one statement into TMQLStatement and, when the result is extended, parses the
        /// text in CommandParsed.Value into TMQLStatementExt; type 0 errors of both go to Errors
        /// with the statement's line range. ParseOnly true (Execute's per-line mode) passes false
        /// as the late binding flag, skips the DLL date checks and does not store the parsers on
        /// the entry.
        /// </summary>
        private void ParseQuery(TMQLBatchLine QueryLine, bool ParseOnly, int BatchLineNo, bool FromExecute)
        {
            try
            {
                if (ParseOnly)
                { 
                if (DLLNameStartsWith != string.Empty)
                {
                    TMQLStatement = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, true, DLLNameStartsWith + BatchLineNo.ToString());
                    if (BatchVariables != null) TMQLStatement.BatchVariables = BatchVariables;
                    TMQLStatement.ParseQuery(QueryLine.CommandLine, false, true, DLLNameStartsWith + BatchLineNo.ToString());
                }
                else
                {
                    TMQLStatement = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, false, "");
                    if (BatchVariables != null) TMQLStatement.BatchVariables = BatchVariables;
                    TMQLStatement.ParseQuery(QueryLine.CommandLine, false, false, "");
                }
                }
                else
                {
                    if (DLLNameStartsWith != string.Empty)
                    {
                        TMQLStatement = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, true, DLLNameStartsWith + BatchLineNo.ToString());
                        if (BatchVariables != null) TMQLStatement.BatchVariables = BatchVariables;
                        TMQLStatement.ParseQuery(QueryLine.CommandLine, bLateBinding, true, DLLNameStartsWith + BatchLineNo.ToString());
                        // Only done outside ParseOnly mode, i.e. from CheckBatch; a kept DLL older
                        // than LastModified marks the statement failed.
                        CheckIfDLLExisitsAndDateTimeIsOK(TMQLStatement.CommandParsed.FunctionDLLName);
                        CheckIfDLLExisitsAndDateTimeIsOK(TMQLStatement.CommandParsed.WhereClauseDLLName);
                    }
                    else
                    {
                        TMQLStatement = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, false, "");
                        if (BatchVariables != null) TMQLStatement.BatchVariables = BatchVariables;
                        TMQLStatement.ParseQuery(QueryLine.CommandLine, bLateBinding, false, "");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the parser become a structured type 0 error on the statement, so
                // they are reported below like any other parse error rather than escaping.
                TMQLStatement.CommandParsed.AddStructuredError(0, "Parser", "Query", -1, -1, "TC00001", "Parsing Error." + e.Message);
                TMQLStatement.CommandParsed.IsOK = false;
            }

            //If second query exists
            try
            {
                // The second part gets its own parser, with Extended in its DLL name so that name
                // differs from the main statement's.
                if (TMQLStatement.CommandParsed.IsExtended)
                {
                    if (ParseOnly)
                    { 
                    if (DLLNameStartsWith != string.Empty)
                    {
                        TMQLStatementExt = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, true, DLLNameStartsWith + "Extended" + BatchLineNo.ToString());
                        if (BatchVariables != null) TMQLStatementExt.BatchVariables = BatchVariables;
                        TMQLStatementExt.ParseQuery(TMQLStatement.CommandParsed.Value, false, true, DLLNameStartsWith + "Extended" + BatchLineNo.ToString());
                    }
                    else
                    {
                        TMQLStatementExt = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, false, "");
                        if (BatchVariables != null) TMQLStatementExt.BatchVariables = BatchVariables;
                        TMQLStatementExt.ParseQuery(TMQLStatement.CommandParsed.Value, false, false, "");
                    }
                    }
                    else
                    {
                        if (DLLNameStartsWith != string.Empty)
                        {
                            TMQLStatementExt = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, true, DLLNameStartsWith + "Extended" + BatchLineNo.ToString()); 
                            if (BatchVariables != null) TMQLStatementExt.BatchVariables = BatchVariables;
                            TMQLStatementExt.ParseQuery(TMQLStatement.CommandParsed.Value, bLateBinding, true, DLLNameStartsWith + "Extended" + BatchLineNo.ToString());
                            // These checks write to TMQLStatement, not TMQLStatementExt, so a
                            // stale extended DLL is reported among the main statement's errors.
                            CheckIfDLLExisitsAndDateTimeIsOK(TMQLStatementExt.CommandParsed.FunctionDLLName);
                            CheckIfDLLExisitsAndDateTimeIsOK(TMQLStatementExt.CommandParsed.WhereClauseDLLName);
                        }
                        else
                        {
                            TMQLStatementExt = new TMQLParser(TemplateRepository, DirectoryAssociations, GlobalAssociations, false, "");
                            if (BatchVariables != null) TMQLStatementExt.BatchVariables = BatchVariables;
                            TMQLStatementExt.ParseQuery(TMQLStatement.CommandParsed.Value, bLateBinding, false, "");
                        }
                    }
                    // A failed second part fails the whole statement.
                    if (!TMQLStatementExt.CommandParsed.IsOK) TMQLStatement.CommandParsed.IsOK = false;
                }
            }
            catch (Exception e)
            {
                // Failures here are attached to the main statement with the label Extended Query.
                TMQLStatement.CommandParsed.AddStructuredError(0, "Parser", "Extended Query", TMQLStatement.CommandParsed.ValueInd, -1, "TC00001", "Parsing Insert Select Error." + e.Message);
                TMQLStatement.CommandParsed.IsOK = false;
            }

            //Report all parse erros in structure
            if (!TMQLStatement.IsOK)
            {
                // Only type 0 structured errors reach the table; each row spans the statement's
                // Start and End source lines.
                boParsedOK = false;
                foreach (TMStructuredError TMQLSError in TMQLStatement.CommandParsed.ErrorsStructures)
                {
                    if (TMQLSError.Type == 0)
                        AddParseError("Error", TMQLSError.Source, QueryLine.Start, QueryLine.End, TMQLSError.ErrorCode, TMQLSError.ErrorMessage);
                }
            }
            //Report all extension erros in structure
            if (TMQLStatement.CommandParsed.IsExtended) { 
            // The extended parser's own errors are listed with the same line range.
            if (!TMQLStatementExt.IsOK)
            {
                boParsedOK = false;
                foreach (TMStructuredError TMQLSError in TMQLStatementExt.CommandParsed.ErrorsStructures)
                {
                    if (TMQLSError.Type == 0)
                        AddParseError("Error", TMQLSError.Source, QueryLine.Start, QueryLine.End, TMQLSError.ErrorCode, TMQLSError.ErrorMessage);
                }
            }
            }
            if (!ParseOnly)
            {
                // Index - 1 maps the 1-based entry index back to its list position.
                NormalizedLines[QueryLine.Index - 1].ParsedStatament = TMQLStatement;
                if (TMQLStatement.CommandParsed.IsExtended) NormalizedLines[QueryLine.Index - 1].ParsedStatamentExtended = TMQLStatementExt;
            }

        }

        /// <summary>
        /// Returns true when no file exists at DLLName or its last write time is not earlier than
        /// LastModified. Otherwise, or if reading the file fails, it adds an error to TMQLStatement
        /// and marks that statement failed.
        /// </summary>
        private bool CheckIfDLLExisitsAndDateTimeIsOK(string DLLName)
        {
            try
            {
                if (!File.Exists(DLLName)) return true;

              
                FileInfo fiDLLInfo = new FileInfo(DLLName);
                // E.g. a DLL written at 09:00 for a batch last modified at 10:00 the same day
                // gives TCDLL02.
                if (fiDLLInfo.LastWriteTime<dtBatchLastModified)
                {
                    TMQLStatement.CommandParsed.AddStructuredError(0, "Parser", "DLL Check Query", 0, -1, "TCDLL02", "DLL " + DLLName + " is created (" + fiDLLInfo.LastWriteTime.ToShortDateString() + " " + fiDLLInfo.LastWriteTime.ToShortTimeString() + ")"
                        + "before batch was last time modified.(" + dtBatchLastModified.ToShortDateString() + " " +dtBatchLastModified.ToShortTimeString() + ")");
                    TMQLStatement.CommandParsed.IsOK = false;
                    return false;
                }
                 return true;
            }
            catch (Exception e)
            {
                TMQLStatement.CommandParsed.AddStructuredError(0, "Parser", "DLL Check Query", 0, -1, "TCDLL01", "DLL " + DLLName + " Check Failed." + e.Message);
                TMQLStatement.CommandParsed.IsOK = false;
                return false;
            }

        }

        /// <summary>
        /// Errors table: six string columns filled by position in AddParseError; the first, titled
        /// with spaces, holds the Type text such as Error.
        /// </summary>
        private void CreateTableParseResults()
        {
            dtParsingResults = new DataTable();
            DataColumn dc;
            for (int i = 0; i < 6; i++)
            {
                dc = new DataColumn();
                dc.DataType = Type.GetType("System.String");
                // AddParseError fills each row before adding it, and read-only columns accept
                // values only while a row is still detached.
                dc.ReadOnly = true;
                switch (i)
                {
                    case 0: dc.ColumnName = "    "; break;
                    case 1: dc.ColumnName = "Source"; break;
                    case 2: dc.ColumnName = "From"; break;
                    case 3: dc.ColumnName = "To"; break;
                    case 4: dc.ColumnName = "Code"; break;
                    case 5: dc.ColumnName = "Description"; break;
                }
                dtParsingResults.Columns.Add(dc);
            }
        }

        /// <summary>
        /// One row per executed statement: AddStatistics adds it before execution and
        /// UpdateStatistics overwrites it afterwards, so the columns stay writable.
        /// </summary>
        private void CreateTableStatistics()
        {
            dtStatistics = new DataTable();
            DataColumn dc;
            for (int i = 0; i < 6; i++)
            {
                dc = new DataColumn();
                dc.DataType = Type.GetType("System.String");
                dc.ReadOnly = false;
                switch (i)
                {
                    case 0: dc.ColumnName = "Start"; break;
                    case 1: dc.ColumnName = "End"; break;
                    case 2: dc.ColumnName = "Scanned"; break;
                    case 3: dc.ColumnName = "Processed"; break;
                    case 4: dc.ColumnName = "Invalid"; break;
                    case 5: dc.ColumnName = "Query"; break;
                }
                dtStatistics.Columns.Add(dc);
            }
        }

        /// <summary>
        /// Activity log written by AddActivity from both parsing and execution.
        /// </summary>
        private void CreateTableActivity()
        {
            dtActivity = new DataTable();
            DataColumn dc;
            for (int i = 0; i < 3; i++)
            {
                dc = new DataColumn();
                dc.DataType = Type.GetType("System.String");
                dc.ReadOnly = false;
                switch (i)
                {
                    case 0: dc.ColumnName = "Activity"; break;
                    case 1: dc.ColumnName = "Time"; break;
                    case 2: dc.ColumnName = "Details"; break;
                }
                dtActivity.Columns.Add(dc);
            }
        }

        /// <summary>
        /// Single column that the ReportLines getter fills from BatchReport.
        /// </summary>
        private void CreateTableReportLine()
        {
            dtReportLine = new DataTable();
            DataColumn dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.ColumnName ="Line";
            dc.ReadOnly = false;
            dtReportLine.Columns.Add(dc);
        }


        /// <summary>
        /// Appends one error row and marks parsing failed, with line numbers stored as text.
        /// CheckBatch, ParseQuery and Execute all use it, so execution errors also clear IsParseOK.
        /// </summary>
        private void AddParseError(string Type, string Source, int LineFrom, int LineTo, string ErrorCode, string ErrorMessage)
        {
            myRow = dtParsingResults.NewRow();
            myRow[0] = Type;
            myRow[1] = Source;
            myRow[2] = LineFrom.ToString();
            myRow[3] = LineTo.ToString();
            myRow[4] = ErrorCode;
            myRow[5] = ErrorMessage;
            dtParsingResults.Rows.Add(myRow);
            boParsedOK= false;
        }

        /// <summary>
        /// Adds the placeholder row for the statement about to run; End stays empty until
        /// UpdateStatistics fills it.
        /// </summary>
        private void AddStatistics(DateTime Start, DateTime End, long Scanned, long Processed, long Invalid, string Query)
        {
            myRow = dtStatistics.NewRow();
            myRow[0] = Start.ToShortTimeString();
            myRow[1] = "";
            myRow[2] = Scanned.ToString();
            myRow[3] = Processed.ToString();
            myRow[4] = Invalid.ToString();
            myRow[5] = Query;
            dtStatistics.Rows.Add(myRow);
        }

        public void AddActivity(string Activity, DateTime Start, string Details)
        {
            myRow = dtActivity.NewRow();
            myRow[0] = Activity;
            myRow[1] = Start.ToShortTimeString();
            myRow[2] = Details;
            dtActivity.Rows.Add(myRow);
        }

        /// <summary>
        /// Overwrites the last Statistics row, so it has to follow the AddStatistics call for the
        /// same statement with no other row added in between; on an empty table the index would be
        /// -1.
        /// </summary>
        private void UpdateStatistics(DateTime Start, DateTime End, long Scanned, long Processed, long Invalid, string Query)
        {
            myRow = dtStatistics.Rows[dtStatistics.Rows.Count - 1];
            myRow[0] = Start.ToShortTimeString();
            myRow[1] = End.ToShortTimeString();
            myRow[2] = Scanned.ToString();
            myRow[3] = Processed.ToString();
            myRow[4] = Invalid.ToString();
            myRow[5] = Query;
            dtStatistics.AcceptChanges();
        }

        /// <summary>
        /// Records the quoted literals and the // comment of LineText as TMSimpleComponent spans in
        /// AllLiterals, with From and To as inclusive character positions. TextAll keeps the quotes
        /// and Text the inner part; Type 0 is a literal, Type 1 a comment. E.g. in a 'xy' b the
        /// literal runs From 2 To 5, with TextAll 'xy' and Text xy.
        /// </summary>
        private void FindAllLiterals(string LineText)
        {

            //Add quotation marks and end of lines
            //two types of literals, normal like ("rrrrr') and special like ('r\'rr) (15-mai-08)
            AllLiterals = new List<TMSimpleComponent>();
            char[] LineChars = LineText.ToCharArray();

            bool boLiteral = false;
            bool boLiteralComents = false;
            // StartingDelimiter holds the previous character; starting as a space lets a quote in
            // the first column open a literal.
            char StartingDelimiter = System.Convert.ToChar(" ");
            char CurrentDelimiter = ' ';
            //If TRUE '\''; IF FALSE "\""
            bool SpecialLiteralMarker = false;
            // A quote opens a literal only right after one of these characters, so a quote inside
            // a word, as in ab'c, is plain text.
            char[] InLineDelimiters = new char[] { ' ', '(', ')', '+', '-', '/', '*', ',', '[', ']', '{', '}' };


            TMSimpleComponent scCurrentComponent = new TMSimpleComponent();
            int i = 0;
            for (; i < LineText.Length; i++)
            {
                if (boLiteral)
                {
                    if (SpecialLiteralMarker)
                    {
                        // A quote closes the literal unless the previous character is a backslash,
                        // so an escaped quote stays inside the literal along with its backslash.
                        if (StartingDelimiter != '\\' && LineChars[i] == System.Convert.ToChar("'"))
                        {
                            boLiteral = false;
                            scCurrentComponent.To = i;
                            // The closing quote is appended here because boLiteral is already
                            // false when the shared append below runs.
                            scCurrentComponent.TextAll = scCurrentComponent.TextAll + LineChars[i];
                            scCurrentComponent.Length = scCurrentComponent.TextAll.Length;
                            scCurrentComponent.Text = "";
                            // Text stays empty for an empty literal, whose TextAll is just the two
                            // quotes.
                            if (scCurrentComponent.TextAll.Length > 2) scCurrentComponent.Text = scCurrentComponent.TextAll.Substring(1, scCurrentComponent.TextAll.Length - 2);
                            scCurrentComponent.IsOK = true;
                            scCurrentComponent.Level = 0;
                            scCurrentComponent.Type = 0;
                            AllLiterals.Add(scCurrentComponent);
                        }
                    }
                    else
                    {
                        if (StartingDelimiter != '\\' && LineChars[i] == System.Convert.ToChar(@""""))
                        {
                            boLiteral = false;
                            scCurrentComponent.To = i;
                            scCurrentComponent.TextAll = scCurrentComponent.TextAll + LineChars[i];
                            scCurrentComponent.Length = scCurrentComponent.TextAll.Length;
                            scCurrentComponent.Text = "";
                            if (scCurrentComponent.TextAll.Length > 2) scCurrentComponent.Text = scCurrentComponent.TextAll.Substring(1, scCurrentComponent.TextAll.Length - 2);
                            scCurrentComponent.IsOK = true;
                            scCurrentComponent.Level = 0;
                            scCurrentComponent.Type = 0;
                            AllLiterals.Add(scCurrentComponent);
                        }
                    }

                }
                else
                {
                    // A second consecutive slash outside a literal starts a comment span beginning
                    // at the first slash; from then on quotes no longer open literals.
                    if (LineChars[i] == '/' && StartingDelimiter == '/' && !boLiteralComents)
                    {
                        boLiteralComents = true;
                        scCurrentComponent = new TMSimpleComponent();
                        scCurrentComponent.From = i - 1;
                        scCurrentComponent.TextAll = scCurrentComponent.TextAll + LineChars[i];
                        scCurrentComponent.IsOK = true;
                    }
                    // CheckBatch passes single lines, which hold no newline, so their comments run
                    // to the end of the line and are closed after the loop.
                    if (boLiteralComents && LineChars[i] == '\n')
                    {
                        boLiteralComents = false;
                        scCurrentComponent.To = i - 1;
                        scCurrentComponent.Length = scCurrentComponent.TextAll.Length;
                        scCurrentComponent.Text = scCurrentComponent.TextAll;
                        scCurrentComponent.IsOK = true;
                        scCurrentComponent.Level = 0;
                        scCurrentComponent.Type = 1;
                        AllLiterals.Add(scCurrentComponent);
                    }
                    //Array of delimiters to show lfat delimiter is inside
                    if (LineChars[i] == System.Convert.ToChar("'") && !boLiteralComents)
                    {
                        if (IsInDelimiters(StartingDelimiter, InLineDelimiters))
                        {
                            scCurrentComponent = new TMSimpleComponent();
                            scCurrentComponent.From = i;
                            scCurrentComponent.IsOK = true;
                            boLiteral = true;
                            SpecialLiteralMarker = true;
                        }
                    }
                    if (LineChars[i] == System.Convert.ToChar(@"""") && !boLiteralComents)
                    {
                        if (IsInDelimiters(StartingDelimiter, InLineDelimiters))
                        {
                            scCurrentComponent = new TMSimpleComponent();
                            scCurrentComponent.From = i;
                            boLiteral = true;
                            SpecialLiteralMarker = false;
                        }
                    }
                }
                // The opening quote and every character inside a literal or comment are
                // accumulated here.
                if (boLiteral || boLiteralComents)
                {
                    scCurrentComponent.TextAll = scCurrentComponent.TextAll + LineChars[i];

                }
                if (i > 1) CurrentDelimiter = StartingDelimiter;
                StartingDelimiter = LineChars[i];
            }
            // For a literal still open at the end: if the last character is its quote mark (e.g.
            // an escaped final quote, or a lone opening quote in the last column) it is recorded
            // as closed with that mark appended again; otherwise IsOK is false and Text is
            // everything after the opening quote, e.g. x 'ab gives Text ab.
            if (boLiteral)
            {
                i--;
                if ((LineChars[i] == System.Convert.ToChar("'") && SpecialLiteralMarker) || (LineChars[i] == System.Convert.ToChar(@"""") && !SpecialLiteralMarker))
                {
                    scCurrentComponent.To = i;
                    scCurrentComponent.TextAll = scCurrentComponent.TextAll + LineChars[i];
                    scCurrentComponent.Length = scCurrentComponent.TextAll.Length;
                    scCurrentComponent.Text = "";
                    if (scCurrentComponent.TextAll.Length > 2) scCurrentComponent.Text = scCurrentComponent.TextAll.Substring(1, scCurrentComponent.TextAll.Length - 2);
                    scCurrentComponent.IsOK = true;
                    scCurrentComponent.Type = 0;
                }
                else
                {
                    scCurrentComponent.IsOK = false;
                    scCurrentComponent.To = i;
                    scCurrentComponent.Length = scCurrentComponent.TextAll.Length;
                    scCurrentComponent.Text = "";
                    if (scCurrentComponent.TextAll.Length > 1) scCurrentComponent.Text = scCurrentComponent.TextAll.Substring(1);
                    scCurrentComponent.Type = 0;

                }
                scCurrentComponent.Level = 0;
                AllLiterals.Add(scCurrentComponent);
            }
            // An open comment ends at the last character, since i equals the line length after the
            // loop.
            if (boLiteralComents)
            {
                scCurrentComponent.To = i - 1;
                scCurrentComponent.Length = scCurrentComponent.TextAll.Length;
                scCurrentComponent.Text = scCurrentComponent.TextAll;
                scCurrentComponent.IsOK = true;
                scCurrentComponent.Level = 0;
                scCurrentComponent.Type = 1;
                AllLiterals.Add(scCurrentComponent);
            }
        }


        /// <summary>
        /// Linear membership test on the delimiter list.
        /// </summary>
        private bool IsInDelimiters(char InChar, char[] Delimiters)
        {
            for (int i = 0; i < Delimiters.Length; i++) if (InChar == Delimiters[i]) return true;
            return false;
        }

        /// <summary>
        /// True when INCharPos falls inside any recorded span, literal or comment, bounds included;
        /// with no spans it is false.
        /// </summary>
        private bool IsInLiterals(int INCharPos)
        {
            int intLiteralIndex = 0;
            int intAllLiteralsCount = AllLiterals.Count;
            if (!(intAllLiteralsCount > 0)) return false;

            for (intLiteralIndex = 0; intLiteralIndex < intAllLiteralsCount; intLiteralIndex++)
                if (INCharPos >= AllLiterals[intLiteralIndex].From && INCharPos <= AllLiterals[intLiteralIndex].To) return true;

            return false;
        }


        /// <summary>
        /// INLine arrives upper-cased from CheckBatch, so the search ignores case; upper-casing
        /// changes literal text but not positions. The whole line is searched, and a hit for any
        /// one word in Extensions is enough.
        /// </summary>
        private bool CheckLineForExtensions(string INLine, int StartFrom, string[] Extensions)
        {
            string LineFromExtensions = INLine.Substring(StartFrom);
            FindAllLiterals(INLine);
            foreach (string strExtension in Extensions)
            {
                if (NumberOfOccurrences(INLine, strExtension)) { 
                    return true;
                }
            }

            return false;//if no extension found
        }

        /// <summary>
        /// Despite its name it returns a bool: true only when INCommandComponent occurs exactly
        /// once outside literals and comments. It is a plain substring search, so the word inside a
        /// longer word also counts. E.g. INSERT INTO T VALUES ('VALUES') has two matches, the
        /// second in a literal, so one counts and the result is true; two matches outside literals,
        /// or none, give false.
        /// </summary>
        private bool NumberOfOccurrences(string CommandText, string INCommandComponent)
        {
            //Serach through all commands 
            int i = 0;
            int intOccurrencePosition = -1;
            // Fast path for a single match; the position tested is one past the match start, the
            // word's second character.
            if (CommandText.IndexOf(INCommandComponent) == CommandText.LastIndexOf(INCommandComponent) && CommandText.IndexOf(INCommandComponent) > -1)
            {
                if (!IsInLiterals(CommandText.IndexOf(INCommandComponent) + 1))
                {
                    i = 1;
                    intOccurrencePosition = CommandText.IndexOf(INCommandComponent);
                    return true;
                }
            }

            int intOccurrences = 0;
            int intIndexEnd = 0;
            int intIndexStart = 0;
            // Each step resumes one character after the previous match, so overlapping matches are
            // counted too.
            while (CommandText.IndexOf(INCommandComponent, intIndexStart) > -1)//read every command
            {
                if (!IsInLiterals(CommandText.IndexOf(INCommandComponent, intIndexStart) + 1))
                {
                    intOccurrences++;
                    i++;
                    intIndexStart = CommandText.IndexOf(INCommandComponent, intIndexStart) + 1;

                    if (intOccurrences == 1) intOccurrencePosition = intIndexStart;
                    if (intOccurrences == 2) intIndexEnd = intIndexStart;

                }
                else intIndexStart = CommandText.IndexOf(INCommandComponent, intIndexStart) + 1;
            }
            if (i == 1) return true;
            else return false;
        }

    
       
        
        #region BatchDataSource
        /// <summary>
        /// Rebuilds DataSources from the parsed lines. It reads ParsedStatament, which CheckBatch
        /// stores only when no variables are used; otherwise Execute backs up each statement.
        /// </summary>
        public  void LoadDataSources()
        {
            // Any earlier list is discarded; in late binding or per-line mode the list stays
            // empty, so LoadBackup then adds nothing.
            DataSources = new List<TMQLBatchDataSource>();
            if (NormalizedLines.Count>0)
            {
                //If LateBidning must parse structure to access component to load datasources
                if (bLateBinding || bUsingVariables)
                {
                }
                else
                {

                    TMQLBatchDataSource TMQLBDSource;
                    foreach (TMQLBatchLine OneCommand in NormalizedLines)
                    {
                        TMQLBDSource = new TMQLBatchDataSource();
                        TMQLBDSource.SourceCommand = OneCommand.ParsedStatament.CommandParsed.Command.ToUpper();
                        // TMFILE statements take their file from the From clause and may add the
                        // matching .tmc file as the connection.
                        if (TMQLBDSource.SourceCommand == "TMFILE")
                        {
                            TMQLBDSource = LoadTMFileCommand(TMQLBDSource, OneCommand.ParsedStatament, true);
                        }
                        else
                        {
                            // Connection types starting with FIX or DEL are disk files (Type 0):
                            // Name is the connection and the connection string is the file path.
                            // Everything else is Type 1: the connection string is the connection
                            // and TableName is the destination. ERROR, REPORT and variables have
                            // an empty type and are Type 1, so they are not backed up.
                            if (OneCommand.ParsedStatament.Connection.Type.ToUpper().StartsWith("FIX") || OneCommand.ParsedStatament.Connection.Type.ToUpper().StartsWith("DEL"))
                            {
                                TMQLBDSource.Type = 0;
                                TMQLBDSource.Connection = OneCommand.ParsedStatament.Connection.Name;
                                TMQLBDSource.Destination = OneCommand.ParsedStatament.Connection.ConnectionString;
                                TMQLBDSource.ConnectionPermanent = OneCommand.ParsedStatament.Connection.Permanent;
                            }
                            else
                            {
                                TMQLBDSource.Type = 1;
                                TMQLBDSource.Connection = OneCommand.ParsedStatament.Connection.ConnectionString;
                                TMQLBDSource.Destination = OneCommand.ParsedStatament.Connection.TableName;
                                TMQLBDSource.ConnectionPermanent = OneCommand.ParsedStatament.Connection.Permanent;
                            
                            }
                        
                        }
                        DataSources.Add(TMQLBDSource);

                        //If there is INTO and it's TMFILE
                        if (TMQLBDSource.SourceCommand == "TMFILE" && OneCommand.ParsedStatament.CommandParsed.Into != null)
                        {
                            // A TMFILE with an INTO clause adds a second disk-file source for the
                            // INTO path.
                            TMQLBDSource = new TMQLBatchDataSource();
                            TMQLBDSource = LoadTMFileCommand(TMQLBDSource,OneCommand.ParsedStatament, false);
                            DataSources.Add(TMQLBDSource);
                        }
                        // The second part of an extended statement gets its own source, classified
                        // by the first three characters of its connection type with the same
                        // FIX/DEL rule.
                        if (OneCommand.ParsedStatament.CommandParsed.IsExtended)
                        {
                            TMQLBDSource = new TMQLBatchDataSource();
                            TMQLBDSource.SourceCommand = OneCommand.ParsedStatamentExtended.CommandParsed.Command.ToUpper();
                            if (OneCommand.ParsedStatamentExtended.Connection.Type.ToUpper().Substring(0, 3) == "FIX" || OneCommand.ParsedStatamentExtended.Connection.Type.ToUpper().Substring(0, 3) == "DEL")
                            {
                                TMQLBDSource.Type = 0;
                                TMQLBDSource.Connection = OneCommand.ParsedStatamentExtended.Connection.Name;
                                TMQLBDSource.Destination = OneCommand.ParsedStatamentExtended.Connection.ConnectionString;
                                TMQLBDSource.ConnectionPermanent = OneCommand.ParsedStatamentExtended.Connection.Permanent;
                            }
                            else
                            {
                                TMQLBDSource.Type = 1;
                                TMQLBDSource.Connection = OneCommand.ParsedStatamentExtended.Connection.ConnectionString;
                                TMQLBDSource.Destination = OneCommand.ParsedStatamentExtended.Connection.TableName;
                                TMQLBDSource.ConnectionPermanent = OneCommand.ParsedStatamentExtended.Connection.Permanent;
                            }
                            DataSources.Add(TMQLBDSource);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Single-statement form of the classification, used by Backup(TMQLParser, TMQLParser); it
        /// ignores INTO and extended parts, which that caller handles itself.
        /// </summary>
        public TMQLBatchDataSource LoadDataSource(TMQLParser ParsedStatament)
        {
            TMQLBatchDataSource TMQLBDSource = new TMQLBatchDataSource();
            
            TMQLBDSource.SourceCommand = ParsedStatament.CommandParsed.Command.ToUpper();
            if (TMQLBDSource.SourceCommand == "TMFILE")
            {
                TMQLBDSource = LoadTMFileCommand(TMQLBDSource, ParsedStatament, true);
            }
            else
            {
                // Same rule as in LoadDataSources: FIX or DEL connection types are disk files
                // (Type 0) named by the connection string.
                if (ParsedStatament.Connection.Type.ToUpper().StartsWith("FIX") || ParsedStatament.Connection.Type.ToUpper().StartsWith("DEL"))
                {
                    TMQLBDSource.Type = 0;
                    TMQLBDSource.Connection = ParsedStatament.Connection.Name;
                    TMQLBDSource.Destination = ParsedStatament.Connection.ConnectionString;
                    TMQLBDSource.ConnectionPermanent = ParsedStatament.Connection.Permanent;
                }
                else
                {
                    TMQLBDSource.Type = 1;
                    TMQLBDSource.Connection = ParsedStatament.Connection.ConnectionString;
                    TMQLBDSource.Destination = ParsedStatament.Connection.TableName;
                    TMQLBDSource.ConnectionPermanent = ParsedStatament.Connection.Permanent;
                }
            
            }
            return TMQLBDSource;

        }

        /// <summary>
        /// Builds a disk-file source for a TMFILE statement from the From path when IsFrom is true,
        /// else from the Into path. Connection starts empty and not permanent.
        /// </summary>
        private TMQLBatchDataSource LoadTMFileCommand(TMQLBatchDataSource TMQLBDSource, TMQLParser ParsedStatament, bool IsFrom)
        {
            TMQLBDSource.Type = 0;
            TMQLBDSource.Connection = "";
            TMQLBDSource.ConnectionPermanent = false;
            TMQLBDSource.SourceCommand = ParsedStatament.CommandParsed.Command;
            string Data="";
            if (IsFrom) Data = ParsedStatament.CommandParsed.From.Trim(); else Data=ParsedStatament.CommandParsed.Into.Trim();
            // Only a trailing parenthesised part is removed, cut at the last opening parenthesis
            // and trimmed; e.g. in.txt (X) becomes in.txt.
            if (Data.EndsWith(")"))
            {
                Data = Data.Substring(0, Data.LastIndexOf("(")).Trim();
            }
            // For COPY, MOVE and RENAME, a sibling file with the .tmc extension (in.tmc for
            // in.txt) is recorded too, if it exists, so it can be backed up.
            if (ParsedStatament.CommandParsed.CommandPlus == "COPY" || ParsedStatament.CommandParsed.CommandPlus == "MOVE" || ParsedStatament.CommandParsed.CommandPlus == "RENAME")
            {
                System.IO.FileInfo fiCommandParsedInfo = new System.IO.FileInfo(Data);
                string strMetadata = System.IO.Path.ChangeExtension(Data, ".tmc");
                if (System.IO.File.Exists(strMetadata))
                {
                    //Check not to backup .tmc not to overwrite it
                    bool boIncludeMetadataFileAlreadyExist = false;
                    // If a backup element already names this .tmc as its connection, it is not
                    // claimed again, so only the first element backs it up.
                    foreach (TMQLBackupRestoreElement TMQLBREOne in BackupElements)
                    {
                        if (strMetadata ==TMQLBREOne.Connection)
                        {
                            boIncludeMetadataFileAlreadyExist = true;
                            break;
                        }

                    }
                    if (!boIncludeMetadataFileAlreadyExist)
                    {

                        // The .tmc becomes the source's connection and is marked permanent, which
                        // LoadBackup copies into IncludeConnection.
                        TMQLBDSource.Connection = strMetadata;
                        TMQLBDSource.ConnectionPermanent = true;
                    }
                }
            }

            TMQLBDSource.Destination = Data;
            TMQLBDSource.SourceCommand = ParsedStatament.CommandParsed.Command;
            return TMQLBDSource;
        }

         #endregion

        #region BACKUP
        /// <summary>
        /// Turns Type 0 sources into backup elements with an action chosen by command; non-disk
        /// sources are skipped. Elements are appended to BackupElements, which is not cleared here,
        /// so repeated calls keep earlier entries.
        /// </summary>
        public void LoadBackup()
        {
            TMQLBackupRestoreElement TMQLBRE;
            bool boAlreadyExistsInStructure = false;
            foreach (TMQLBatchDataSource TMQLBDS in DataSources)
            {
                TMQLBRE = new TMQLBackupRestoreElement();
                if (TMQLBDS.Type == 0) //If disk file
                {
                    TMQLBRE.Type = TMQLBDS.Type;
                    TMQLBRE.Connection = TMQLBDS.Connection;
                    TMQLBRE.Destination = TMQLBDS.Destination;
                    TMQLBRE.SourceCommand = TMQLBDS.SourceCommand.ToUpper();
                    // Starts from ConnectionPermanent, so a permanent connection, or a .tmc found
                    // by LoadTMFileCommand, is backed up along with the destination.
                    TMQLBRE.IncludeConnection = TMQLBDS.ConnectionPermanent ;
                    // SELECT and TMHSPLIT have no case here, so this switch assigns them no
                    // action.
                    switch (TMQLBDS.SourceCommand.ToUpper())
                    {
                        case "DELETE":
                            TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                            break;
                        case "UPDATE":
                            TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                            break;
                        case "INSERT":
                            // An INSERT into a missing file creates it, so restoring means
                            // deleting it, but not its .tmc, which existed before. This is decided
                            // when LoadBackup runs, so it must be called before execution.
                            if (System.IO.File.Exists(TMQLBDS.Destination)) { TMQLBRE.Action = (int)BackupRestoreAction.Copy; }
                            else { TMQLBRE.Action = (int)BackupRestoreAction.Delete; TMQLBRE.IncludeConnection = false; }
                            break;
                        case "TMVJOIN":
                            TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                            break;
                        case "TMKEEP":
                            TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                            break;
                        case "TMDEDUP":
                            TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                            break;
                        // A TMFILE target that does not exist yet is created by the run, so
                        // restoring deletes it; an existing one is copied.
                        case "TMFILE":
                            TMQLBRE.IncludeConnection =false;
                            if (System.IO.File.Exists(TMQLBDS.Destination)) TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                            else TMQLBRE.Action = (int)BackupRestoreAction.Delete;
                            //if TMFILE copies we have connection, include file and prevent overwriting
                            if (TMQLBDS.Connection.Trim() != string.Empty) TMQLBRE.IncludeConnection = true;
                            break;
                    }
                    //check if not already in structure
                    boAlreadyExistsInStructure = false;
                    // Elements are unique by Destination: the first one for a file keeps its
                    // action, and a later one can only switch on IncludeConnection.
                    foreach (TMQLBackupRestoreElement TMQLBREOne in BackupElements)
                    {
                        if (TMQLBREOne.Destination ==TMQLBRE.Destination)
                        {
                            if (TMQLBRE.IncludeConnection) TMQLBREOne.IncludeConnection = true;
                            boAlreadyExistsInStructure = true;
                            break;
                        }

                    }
                    if (!boAlreadyExistsInStructure)  BackupElements.Add(TMQLBRE);
                }
            }
        }

        /// <summary>
        /// Per-statement form used by Backup(TMQLParser, TMQLParser). It returns the new element,
        /// or null when the source is not a disk file or its Destination is already listed, so each
        /// file is backed up at most once per list.
        /// </summary>
        public TMQLBackupRestoreElement LoadBackup(TMQLBatchDataSource TMQLBDS)
        {
            TMQLBackupRestoreElement TMQLBRE = new TMQLBackupRestoreElement();
            bool boAlreadyExistsInStructure = false;

            if (TMQLBDS.Type == 0) //If disk file
            {
                TMQLBRE.Type = TMQLBDS.Type;
                TMQLBRE.Connection = TMQLBDS.Connection;
                TMQLBRE.Destination = TMQLBDS.Destination;
                TMQLBRE.SourceCommand = TMQLBDS.SourceCommand.ToUpper();
                TMQLBRE.IncludeConnection = TMQLBDS.ConnectionPermanent;
                switch (TMQLBDS.SourceCommand.ToUpper())
                {
                    case "DELETE":
                        TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                        break;
                    case "UPDATE":
                        TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                        break;
                    case "INSERT":
                        if (System.IO.File.Exists(TMQLBDS.Destination)) { TMQLBRE.Action = (int)BackupRestoreAction.Copy; }
                        else { TMQLBRE.Action = (int)BackupRestoreAction.Delete; TMQLBRE.IncludeConnection = false; }
                        break;
                    case "TMVJOIN":
                        TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                        break;
                    case "TMKEEP":
                        TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                        // Here TMKEEP also backs up its connection, which the batch-wide
                        // LoadBackup does not do.
                        TMQLBRE.IncludeConnection = true;
                        break;
                    case "TMDEDUP":
                        TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                        break;
                    case "TMFILE":
                        TMQLBRE.IncludeConnection = false;
                        if (System.IO.File.Exists(TMQLBDS.Destination)) TMQLBRE.Action = (int)BackupRestoreAction.Copy;
                        else TMQLBRE.Action = (int)BackupRestoreAction.Delete;
                        //if TMFILE copies we have connection, include file and prevent overwriting
                        if (TMQLBDS.Connection.Trim() != string.Empty) TMQLBRE.IncludeConnection = true;
                        break;
                }
                //check if not already in structure
                boAlreadyExistsInStructure = false;
                foreach (TMQLBackupRestoreElement TMQLBREOne in BackupElements)
                {
                    if (TMQLBREOne.Destination == TMQLBRE.Destination)
                    {
                        if (TMQLBRE.IncludeConnection) TMQLBREOne.IncludeConnection = true;
                        boAlreadyExistsInStructure = true;
                        break;
                    }

                }
                if (!boAlreadyExistsInStructure)
                {
                    BackupElements.Add(TMQLBRE);
                    return TMQLBRE;
                }
            }
            return null;
        }
        /// <summary>
        /// Saves every listed element in order into BackupPath: Copy copies the destination, Move
        /// moves it, Delete saves nothing. E.g. two copied files, the first with its connection,
        /// become BackupFile0 (file), BackupFile1 (connection) and BackupFile2. The first failure
        /// throws an ApplicationException and stops, and copies already made remain.
        /// </summary>
        public void Backup()
        {
            // An empty list returns before the path is checked, so no backup path is needed then.
            if (BackupElements.Count == 0) return;
            ApplicationException ex;
            // An empty or blank path throws before any folder or file is touched.
            if (BackupPath.Trim() == string.Empty)
            {
                ex = new ApplicationException("Backup path is not set");
                ex.Source = "System";
                throw ex;
            }
            if (!Directory.Exists(BackupPath))
            {
                try
                {
                    Directory.CreateDirectory(BackupPath);
                }
                catch (Exception ez)
                {
                    ex = new ApplicationException("Create Backup directory " + BackupPath + " failed." + ez.Message);
                    ex.Source = "System";
                    throw ex;

                }
            }
            //First Backup Destination file
            foreach (TMQLBackupRestoreElement TMQLBRE in BackupElements)
            {
                try
                {
                    //Buckup destination
                    if (File.Exists(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString())) File.Delete(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                    // A leftover file with the same name was deleted just above, because File.Copy
                    // and File.Move refuse an existing target.
                    if (TMQLBRE.Action == (int)BackupRestoreAction.Copy)
                    {
                        AddActivity("Backup ", DateTime.Now, "Action COPY - " + TMQLBRE.Destination + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        File.Copy(TMQLBRE.Destination, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        TMQLBRE.BackupFileName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                        // The counter moves on only when a file was saved, so the names stay
                        // consecutive.
                        intBackupTempIndex++;
                    }
                    if (TMQLBRE.Action == (int)BackupRestoreAction.Move)
                    {
                        AddActivity("Backup ", DateTime.Now, "Action MOVE - " + TMQLBRE.Destination + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        File.Move(TMQLBRE.Destination, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        TMQLBRE.BackupFileName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                        intBackupTempIndex++;
                    }

                }
                catch (Exception ex1)
                {
                    ex = new ApplicationException("File " + TMQLBRE.Destination + " backup failed." + ex1.Message);
                    ex.Source = "System";
                    throw ex;

                }
                //Backup connection if used same file
                if (TMQLBRE.IncludeConnection)
                {
                    try
                    {
                        if (File.Exists(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString())) File.Delete(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        if (TMQLBRE.Action == (int)BackupRestoreAction.Copy)
                        {
                            AddActivity("Backup ", DateTime.Now, "Action COPY - " + TMQLBRE.Connection + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                            // The connection is saved only for Copy or Move, and its error message
                            // names the destination file.
                            File.Copy(TMQLBRE.Connection, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                            TMQLBRE.BackupConnectionName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                            intBackupTempIndex++;

                        }
                        if (TMQLBRE.Action == (int)BackupRestoreAction.Move)
                        {
                            AddActivity("Backup ", DateTime.Now, "Action MOVE - " + TMQLBRE.Connection + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                            File.Move(TMQLBRE.Connection, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                            TMQLBRE.BackupConnectionName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                            intBackupTempIndex++;

                        }

                    }
                    catch (Exception ex1)
                    {
                        ex = new ApplicationException("File " + TMQLBRE.Destination + " backup failed." + ex1.Message);
                        ex.Source = "System";
                        throw ex;

                    }

                }
            }
        }


        /// <summary>
        /// Per-line backup of one statement during Execute: it registers the statement's file, its
        /// extended part's file and a TMFILE INTO file through LoadDataSource and LoadBackup, then
        /// saves each new element at once. A statement that failed to parse is skipped.
        /// </summary>
        public void Backup(TMQLParser INStatement, TMQLParser INStatementExt)
        {
            if (!INStatement.IsOK) return;
            ApplicationException ex;
            if (BackupPath.Trim() == string.Empty)
            {
                ex = new ApplicationException("Backup path is not set");
                ex.Source = "System";
                throw ex;
            }
            if (!Directory.Exists(BackupPath))
            {
                try
                {
                    Directory.CreateDirectory(BackupPath);
                }
                catch (Exception ez)
                {
                    ex = new ApplicationException("Create Backup directory " + BackupPath + " failed." + ez.Message);
                    ex.Source = "System";
                    throw ex;

                }
            }

            // LoadBackup returns null for non-disk or already listed files, which the checks below
            // skip.
            TMQLBatchDataSource TMQLBDS = LoadDataSource(INStatement);
            TMQLBackupRestoreElement TMQLBRE = LoadBackup(TMQLBDS);
            TMQLBatchDataSource TMQLBDSExt = null;
            TMQLBackupRestoreElement TMQLBREExt = null;
            // The extended part's file is registered only when the statement is extended, from the
            // parser Execute passed in.
            if (INStatement.CommandParsed.IsExtended)
            {
                TMQLBDSExt = LoadDataSource(INStatementExt);
                TMQLBREExt = LoadBackup(TMQLBDSExt);
            }
            //Add backup for TMFILE INTO TMQL 
            if (INStatement.CommandParsed.Command == "TMFILE" && INStatement.CommandParsed.Into != null) 
            {
                // For a TMFILE with INTO, the INTO file takes the slot of the extended element.
                TMQLBDSExt = new TMQLBatchDataSource();
                TMQLBDSExt = LoadTMFileCommand(TMQLBDSExt, INStatement, false);
                TMQLBREExt = LoadBackup(TMQLBDSExt);
            }

            if (TMQLBRE != null)
            {
                try
                {
                    BackupSingleElement(TMQLBRE);
                }
                catch (Exception ez)
                {
                    throw ez;
                }
            }
            if (TMQLBREExt != null)
            {
                try
                {
                    BackupSingleElement(TMQLBREExt);
                }
                catch (Exception ez)
                {
                    throw ez;
                }
            }


        }

        /// <summary>
        /// Same steps as one pass of Backup(): save the destination, then the connection when
        /// IncludeConnection is set, each under the next BackupFile number.
        /// </summary>
        private void BackupSingleElement(TMQLBackupRestoreElement TMQLBRE)
        {
            ApplicationException ex;
            try
            {
                //Buckup destination
                if (File.Exists(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString())) File.Delete(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                if (TMQLBRE.Action == (int)BackupRestoreAction.Copy)
                {
                    AddActivity("Backup ", DateTime.Now, "Action COPY - " + TMQLBRE.Destination + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                    File.Copy(TMQLBRE.Destination, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                    TMQLBRE.BackupFileName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                    intBackupTempIndex++;
                }
                if (TMQLBRE.Action == (int)BackupRestoreAction.Move)
                {
                    AddActivity("Backup ", DateTime.Now, "Action MOVE - " + TMQLBRE.Destination + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                    File.Move(TMQLBRE.Destination, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                    TMQLBRE.BackupFileName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                    intBackupTempIndex++;
                }

            }
            catch (Exception ex1)
            {
                ex = new ApplicationException("File " + TMQLBRE.Destination + " backup failed." + ex1.Message);
                ex.Source = "System";
                throw ex;

            }
            //Backup connection if used same file
            if (TMQLBRE.IncludeConnection)
            {
                try
                {
                    if (File.Exists(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString())) File.Delete(strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                    if (TMQLBRE.Action == (int)BackupRestoreAction.Copy)
                    {
                        AddActivity("Backup ", DateTime.Now, "Action COPY - " + TMQLBRE.Connection + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        File.Copy(TMQLBRE.Connection, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        TMQLBRE.BackupConnectionName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                        intBackupTempIndex++;

                    }
                    if (TMQLBRE.Action == (int)BackupRestoreAction.Move)
                    {
                        AddActivity("Backup ", DateTime.Now, "Action MOVE - " + TMQLBRE.Connection + " into " + strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        File.Move(TMQLBRE.Connection, strBackUpPath + "BackupFile" + intBackupTempIndex.ToString());
                        TMQLBRE.BackupConnectionName = strBackUpPath + "BackupFile" + intBackupTempIndex.ToString();
                        intBackupTempIndex++;

                    }

                }
                catch (Exception ex1)
                {
                    ex = new ApplicationException("File " + TMQLBRE.Destination + " backup failed." + ex1.Message);
                    ex.Source = "System";
                    throw ex;

                }

            }


        }


        /// <summary>
        /// Undoes the run from BackupElements: for Copy and Move elements the saved file is moved
        /// back over the current one, and for Delete elements the file is removed. The backups are
        /// moved rather than copied, so a second Restore of the same elements finds them gone. The
        /// first failure throws.
        /// </summary>
        public void Restore()
        {
            if (BackupElements.Count == 0) return;
            ApplicationException ex;
            foreach (TMQLBackupRestoreElement TMQLBRE in BackupElements)
            {
                //First Restore destination
                try
                {
                    // Each element restores its destination first, then its connection.
                    if (TMQLBRE.Action == (int)BackupRestoreAction.Move || TMQLBRE.Action == (int)BackupRestoreAction.Copy)
                    {
                        AddActivity("Restore ", DateTime.Now, TMQLBRE.Destination + " from " + TMQLBRE.BackupFileName);
                        // The current file is deleted first because File.Move does not overwrite.
                        if (File.Exists(TMQLBRE.Destination)) File.Delete(TMQLBRE.Destination);
                        File.Move(TMQLBRE.BackupFileName, TMQLBRE.Destination);
                    }
                    // Delete marks a file that did not exist when the backup list was built.
                    if (TMQLBRE.Action == (int)BackupRestoreAction.Delete)
                    {

                        AddActivity("Restore ", DateTime.Now, "Delete " + TMQLBRE.Destination);
                        if (File.Exists(TMQLBRE.Destination)) File.Delete(TMQLBRE.Destination);

                    }
                }
                catch (Exception ex1)
                {
                    ex = new ApplicationException("Restore file " + TMQLBRE.Destination + " failed." + ex1.Message);
                    ex.Source = "System";
                    throw ex;

                }
                //Restore connection if used same file
                if (TMQLBRE.IncludeConnection && TMQLBRE.Connection.Trim() != string.Empty)
                {
                    try
                    {
                        // Connection files are restored the same way, but only when
                        // IncludeConnection is set and a connection path exists.
                        if (TMQLBRE.Action == (int)BackupRestoreAction.Move || TMQLBRE.Action == (int)BackupRestoreAction.Copy)
                        {
                            AddActivity("Restore ", DateTime.Now, TMQLBRE.Connection + " from " + TMQLBRE.BackupConnectionName);
                            if (File.Exists(TMQLBRE.Connection)) File.Delete(TMQLBRE.Connection);
                            File.Move(TMQLBRE.BackupConnectionName, TMQLBRE.Connection);

                        }
                        if (TMQLBRE.Action == (int)BackupRestoreAction.Delete)
                        {

                            AddActivity("Restore ", DateTime.Now, "Delete" + TMQLBRE.Connection);
                            if (File.Exists(TMQLBRE.Connection)) File.Delete(TMQLBRE.Connection);

                        }
                    }
                    catch (Exception ex1)
                    {
                        ex = new ApplicationException("Backup file " + TMQLBRE.Destination + " failed." + ex1.Message);
                        ex.Source = "System";
                        throw ex;
                    }
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Execution
        /// </summary>
        public void Execute()
        {
            // Runs every statement in order and stops at the first failure. Errors are caught
            // here, not thrown: they go to Errors, ExecutionFailed becomes true and Executing
            // false.
            ApplicationException ex;
            try
            {
                AddActivity("Execute", DateTime.Now, "Execute Batch Start");
                // This throw is inside the try, so the catch below records it as a TE00001 row
                // against whichever line ExecutingLine held last.
                if (strExecPath == string.Empty)
                {
                    ex = new ApplicationException("Temporary execution path is empty. Suggested path - Application.UserAppDataPath + \\TMQLCode\\)");
                    ex.Source = "System";
                    boExecuteFailed = true;
                    throw ex;
                }
                boExecuting = true;
                if (!Directory.Exists(strExecPath))
                {
                    Directory.CreateDirectory(strExecPath);
                }
                boExecuteFailed = false;
                // Parse errors left from CheckBatch are cleared, so after Execute the table holds
                // only this run's errors.
                dtParsingResults.Rows.Clear();
                foreach (TMQLBatchLine OneCommand in NormalizedLines)
                {
                    AddActivity("Execute Query Start", DateTime.Now, OneCommand.CommandLine);
                    // A fresh executor for each statement, given the shared variables and report
                    // list so values from earlier statements carry over.
                    TMQLExec = new TMQLExecute();
                    TMQLExec.BatchVariables = BatchVariables;
                    TMQLExec.BatchReport = BatchReport;
                    blCurrentLine = OneCommand;
                    TotalRecords = 0;
                    ReadChunkSize = 10000;
                    ViewRefresh = false;
                    From = 0;
                    To = 10000;
                    // Reset for each statement, so IsParseOK describes the current one.
                    boParsedOK = true;
                    
                    //If we are using late binding must parse each statament before execution
                    if (bLateBinding || bUsingVariables)
                    {
                        // Parsed now with ParseOnly true: the parser is not stored on the entry
                        // and kept DLL dates are not checked.
                        ParseQuery(OneCommand, true, OneCommand.Start, true);
                        // Clears a parser left from an earlier extended statement, so a
                        // non-extended one passes null to the executor.
                        if (!TMQLStatement.CommandParsed.IsExtended) TMQLStatementExt = null;
                        // A parse failure stops the run here without reaching the catch; the later
                        // statements are skipped, and ParseQuery has already put this statement's
                        // errors in Errors.
                        if (!TMQLStatement.IsOK)
                        {
                            AddActivity("Execute Query Parse Failed", DateTime.Now, OneCommand.CommandLine);
                            boExecuteFailed = true;
                            boExecuting = false;
                            return;
                        }
                        //Backup Query and Extended Query is bTransactional
                        if (bTransactional) {
                            // The backup is made just before this statement runs, so it captures
                            // each file as earlier statements left it, unless the file was already
                            // listed.
                            if (TMQLStatement.CommandParsed.IsExtended) Backup(TMQLStatement, TMQLStatementExt); else Backup(TMQLStatement, null);
                        }
                    }
                    else { TMQLStatement = OneCommand.ParsedStatament; TMQLStatementExt = TMQLStatement.CommandParsed.IsExtended ? OneCommand.ParsedStatamentExtended : null; }

                    TMQLExec.DLLFolderPath = strExecPath;
                    TMQLExec.GenerateCode = true;
                    TMQLExec.FunctionIndex = FunctionNameIndex;
                    TMQLExec.WhereIndex = WhereNameIndex;
                    // SELECT statements read in pages: with ViewRefresh a fixed window of To -
                    // From rows from offset From, otherwise ReadChunkSize rows with continuation
                    // on.
                    if (TMQLStatement.CommandParsed.Command == "SELECT")
                    {
                        if (ViewRefresh)
                        {
                            TMQLExec.PartialReadContinue = false;
                            TMQLExec.PartialReadCount = To - From;
                            TMQLExec.PartialReadOffset = From;
                        }
                        else
                        {
                            TMQLExec.PartialReadCount=ReadChunkSize;
                            TMQLExec.PartialReadContinue = true;
                        }
                    }
                    // Placeholder row with zero counts; UpdateStatistics overwrites it after
                    // execution, and it stays a placeholder if execution throws.
                    AddStatistics(DateTime.Now, DateTime.Now, 0, 0, 0, OneCommand.CommandLine);
                    // If either part keeps DLLs, the executor shares WSActiveDLLs and gets false
                    // as its third argument, and the updated set is read back afterwards.
                    if (TMQLStatement.KeepDLLs || (TMQLStatementExt != null && TMQLStatementExt.KeepDLLs))
                    {
                        TMQLExec.WSActiveDLLs = this.WSActiveDLLs;
                        TMQLExec.Execute(TMQLStatement, TMQLStatementExt, false,strExecPath);
                    }
                    else TMQLExec.Execute(TMQLStatement, TMQLStatementExt, true, strExecPath);//regular execution - dlls must be removed
                    if (TMQLStatement.KeepDLLs || (TMQLStatementExt != null && TMQLStatementExt.KeepDLLs)) this.WSActiveDLLs = TMQLExec.WSActiveDLLs;
                    // Variables and report lines from this statement become the starting point for
                    // the next one.
                    BatchVariables = TMQLExec.BatchVariables;
                    BatchReport = TMQLExec.BatchReport;
                    UpdateStatistics(TMQLExec.Statistics.StartTime, TMQLExec.Statistics.EndTime,
                    TMQLExec.Statistics.LinesScanned, TMQLExec.Statistics.LinesProcessed, TMQLExec.Statistics.LinesInvalid, OneCommand.CommandLine);
                    AddActivity("Execute Query End", DateTime.Now, "OK");
                    FunctionNameIndex = TMQLExec.FunctionIndex;
                    WhereNameIndex = TMQLExec.WhereIndex;

                    // E.g. 25000 processed lines set TotalRecords to 25000, while 800 lines,
                    // within one 10000-row chunk, set it to -1.
                    if (TMQLStatement.CommandParsed.Command == "SELECT")
                    {
                        if (!ViewRefresh)
                        {
                            if (TMQLExec.Statistics.LinesProcessed > ReadChunkSize)
                            { 
                                TotalRecords = TMQLExec.Statistics.LinesProcessed; 
                            }
                            else TotalRecords = -1;
                        }
                    }

                }
                // Reached only when every statement ran; a parse failure returns earlier and
                // exceptions go to the catch.
                boExecuting = false;
            }
            catch (Exception e)
            {
                // A message carrying the :<!> marker is recorded with code CUSTOM and only the
                // text after the marker, against the statement's last line; e.g. X:<!>Bad value is
                // stored as Bad value. A marker at position 0 leaves the message whole.
                if (e.Message.Contains(":<!>"))
                {
                    AddActivity("Execute Query End", DateTime.Now, "Failed " + e.Message);
                    string temp = e.Message;
                    if (temp.IndexOf(":<!>") > 0) temp = temp.Substring(temp.IndexOf(":<!>") + 4);
                    AddParseError("Error", "Execute", blCurrentLine.End, blCurrentLine.End, "CUSTOM " , temp);
                }
                else {
                    AddActivity("Execute Query End", DateTime.Now, "Failed " + e.Message);
                    // Other failures keep the full message and the statement's whole line range.
                    AddParseError("Error", "Execute", blCurrentLine.Start, blCurrentLine.End, "TE00001" , e.Message);
                }
                boExecuting = false;
                boExecuteFailed = true;
            }
        }
    }
   
    
}
