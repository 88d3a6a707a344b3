using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace NorreLix
{
    /// <summary>
    /// Connection to a fixed, delimited or MS SQL data source described by a field layout.
    /// </summary>
    [
    DefaultProperty("ConnectionString")
    ]

    public class TMConnection
    {
        #region Local variables

        /// <summary>
        /// Connection type as set; LoadProfile stores it upper-cased, and every switch on it calls
        /// ToUpper, so FIX, DELIMITED and MSSQL match in any case.
        /// </summary>
        string strType = "";
        string stTableName = "";
        string strSQLDatabase = "";
        string strSQLServer = "";
        /// <summary>
        /// Holds a file path for FIX and DELIMITED, or a SQL Server connection string for MSSQL;
        /// LoadProfile replaces it with a built string whenever the profile has a Server element.
        /// </summary>
        string strConnectionString = "";
        /// <summary>
        /// Stays '\0' until a profile, the Delimiter setter or Clone assigns it; the word TAB in a
        /// profile becomes a tab char here.
        /// </summary>
        char charDelimiter;
        /// <summary>
        /// Number of fields in use; LoadFields, AllFieldsText and the header writer in OpenFile
        /// loop up to this value instead of FieldArray.Length, so it has to match the array, which
        /// the load methods keep true.
        /// </summary>
        int intFieldCount = 0;
        string txtDescription = "";
        /// <summary>
        /// Quote mode held in one char: a space for none, a double or single quote mark, or the
        /// letter D for Disregard, which makes reading split on the delimiter with no quote
        /// handling and no joining of lines.
        /// </summary>
        char charQuote = ' ';
        /// <summary>
        /// Cache of keep lists, one 255-char slot per distinct Keep name, indexed by a field's
        /// KeepIndex; a 256th distinct name would fall outside the array.
        /// </summary>
        char[][] BaseTypes = new Char[255][];
        /// <summary>
        /// Scratch buffer that LoadBaseType fills; it is cleared before each use and all 255 chars
        /// are copied on, so unused positions hold '\0'.
        /// </summary>
        char[] BaseType = new Char[255];
        XmlDocument docBaseType;
        /// <summary>
        /// Maps a Keep name to its slot in BaseTypes; its Count is also the next free slot, so
        /// entries are only ever added.
        /// </summary>
        System.Collections.Hashtable BaseTypesCollection = new System.Collections.Hashtable();
        private string strConnectionName = "";
        /// <summary>
        /// Set false by OpenFile, or true at once for an empty input file, and set true when
        /// ReadNextLineParsed runs out of lines or rows, on Close, and on an unknown type.
        /// </summary>
        bool boolEOF = false;
        /// <summary>
        /// Mode chosen by the last Open; Close uses it to decide whether to release the reading
        /// side or flush the writing side.
        /// </summary>
        bool boolRead = false;
        /// <summary>
        /// Reader and writer shared by Open, the read and write calls, LoadFieldsFromDelimitedLine
        /// and the file Encrypt and Decrypt methods, each of which assigns them, so only one of
        /// these can have a file open on an instance at a time.
        /// </summary>
        StreamReader sr;
        StreamWriter stwr;
        /// <summary>
        /// Last text read; for a delimited record spanning several physical lines it holds all of
        /// them joined with Environment.NewLine.
        /// </summary>
        string line;
        int intParsedLineLength;
        /// <summary>
        /// Values from the last SplitDelimitedTextLine call made by LoadFields.
        /// </summary>
        List<string> DelimitedFieldsParsed = new List<string>();
        /// <summary>
        /// Set by LoadFields only while SkipInvalidLine is on, marking a line with the wrong length
        /// or field count; for FIX lines the field texts are then left as they were.
        /// </summary>
        bool boolParsedLengthError;
        /// <summary>
        /// Exposed as ColumnNamesInFirstLine; when writing a DELIMITED file, OpenFile uses it to
        /// put a header of field names on a new or empty file.
        /// </summary>
        bool boolSkipFirstLine;
        /// <summary>
        /// Exposed as SkipInvalidLine; LoadFields and AllFieldsText use it to choose how short,
        /// long and single-field lines are handled.
        /// </summary>
        bool boolSkipInvalidLine;
        /// <summary>
        /// One view object reused by every TemplateView call.
        /// </summary>
        TMTView tmtCurrentView = new TMTView();
        /// <summary>
        /// Characters removed from field names by ReplaceSpecialCharacters before a name is written
        /// into a profile's name attribute.
        /// </summary>
        char[] SpecialCharacters = new Char[] { ' ', '(', ')', '+', '-', '/', '*', ',', '[', 
            ']', '{', '}', '\\', '=', '&', ';', '|', '!', '>', '<', '.', '"', '\'', '@', '#', '$', '%', '^','_', '~', ':', '\r', '\t' };

        SqlConnection SQLConn;
        SqlCommand command;
        SqlDataReader reader;
        /// <summary>
        /// Reusable buffer for the text of a delimited record whose quoted field runs over several
        /// physical lines.
        /// </summary>
        StringBuilder ComposedLine = new StringBuilder();

        /// <summary>
        /// Total size of file (if file type is text).
        /// </summary>
        public long TotalSizeInBytes;
        /// <summary>
        /// Indicate how far in the file we've processed.
        /// </summary>
        public long BytesProcessed;
        /// <summary>
        /// Indicate the expected line length.
        /// </summary>
        public int ExpectedLineLength;

        /// <summary>
        /// Indicate if we want the file to be encrypted using the cryptography properties. 
        /// </summary>
        public bool TMCCryptoEnable = false;
        /// <summary>
        /// Ignore the decryption upon reading a line.
        /// </summary>
        public bool TMCCryptoIgnoreRead = false;
        /// <summary>
        /// Ignore the encryption upon writing a line.
        /// </summary>
        public bool TMCCryptoIgnoreWrite = false;
        /// <summary>
        /// The pass phrase to use for cryptography.
        /// </summary>
        public string TMCCryptoPassPhrase;
        /// <summary>
        /// The salt value used for cryptography.
        /// </summary>
        public string TMCCryptoSaltValue;
        /// <summary>
        /// The hash algorithm to use.
        /// </summary>
        public string TMCCryptoHashAlgorithm;
        /// <summary>
        /// The Password Iterations.
        /// </summary>
        public int TMCCryptoPasswordIterations;
        /// <summary>
        /// The vector to use.
        /// </summary>
        public string TMCCryptoInitVector;
        /// <summary>
        /// The key size to use.
        /// </summary>
        public int TMCCryptoKeySize;

        /// <summary>
        /// Indicate if all fields have to go in a table for temporary files before doing a SQL Bulk Insert.
        /// </summary>
        public bool Permanent = true;
        /// <summary>
        /// Indicate if the connection do not use our components for batching which will be the case if false.
        /// </summary>
        public bool OnTheFly = false;
        /// <summary>
        /// Encoding System.Text.Default for ANSI code page - 1252.
        /// </summary>
        public Encoding TMCFileEncoding = Encoding.Default;
        /// <summary>
        /// Path for the temporary file used before a SQL Bulk Insert.
        /// </summary>
        public string TempPath = "";
        /// <summary>
        /// Indicate if the SQL table has to be (re)created before the SQL Bulk Insert.
        /// </summary>
        public bool SQLCreateTable = true;
        /// <summary>
        /// Field collection.
        /// </summary>
        public TMFields Fields = new TMFields();

        #endregion

        #region Properties
        /// <summary>
        /// Array of fields (same as field collection)
        /// </summary>
        public TMField[] FieldArray;
        /// <summary>
        /// The setter swaps only FieldArray; Fields and Count keep their old values, so code that
        /// replaces the array also needs to set Count before LoadFields or AllFieldsText run.
        /// </summary>
        [Description("All fields")]
        [Category("Global Settings")]
        [ReadOnly(false)]

        public TMField[] ConnectionFields
        {
            get
            {
                return FieldArray;
            }
            set
            {
                FieldArray = value;
            }

        }
        /// <summary>
        /// String indicating the connection type - MSSQL, FIX or DELIMITED 
        /// </summary>
        [DefaultValue("FIX")]
        [Category("Global Settings")]
        [Description("Connection Type - FIX,DELIMITED,MSSQL")]
        [ReadOnly(false)]

        public string Type
        {
            get
            {
                return strType;
            }
            set
            {
                strType = value;
            }

        }

        /// <summary>
        /// Table Name for MS SQL connection type 
        /// </summary>
        [ReadOnly(false)]
        [DefaultValue("")]
        [Description("Table or View Name - only for SQL Connection")]
        [Category("SQL Connection")]
        
        public string TableName
        {

            get
            {
                return stTableName;
            }
            set
            {
                stTableName = value;
            }
        }
        /// <summary>
        /// Database Name for SQL connection type
        /// </summary>
        [ReadOnly(false)]
        [Category("SQL Connection")]
        [DefaultValue("")]
        [Description("Database Name - only for SQL Connection")]
        
        public string DatabaseName
        {

            get
            {
                return strSQLDatabase;
            }
            set
            {
                strSQLDatabase = value;
            }
        }
        /// <summary>
        /// Server Name for SQL connection type
        /// </summary>
        [ReadOnly(false)]
        [Category("SQL Connection")]
        [Description("Server Name - only for SQL Connection")]
        [DefaultValue("")]
        
        public string ServerName
        {

            get
            {
                return strSQLServer;
            }
            set
            {
                strSQLServer = value;
            }
        }
        /// <summary>
        /// Name of the connection
        /// </summary>
        [Category("Global Settings")]
        [ReadOnly(false)]
        [Description("Connection string for SQL Connection or path and file name for text files. If empty for SQL connection will be created using Database, Server and Security properties.")]
        [DefaultValue("")]
        
        public string ConnectionString
        {

            get
            {
                return strConnectionString;
            }
            set
            {
                strConnectionString = value;
            }
        }
        /// <summary>
        /// Regular text connection description.
        /// </summary>
        [DefaultValue("")]
        [Category("Global Settings")]
        [Description("Connection description")]
        [ReadOnly(false)]
        
        public string Description
        {
            get
            {
                return txtDescription;
            }
            set
            {
                txtDescription = value;
            }
        }
        /// <summary>
        /// Connection Name
        /// </summary>
        
        public string Name
        {
            get
            {
                return strConnectionName;
            }
            set
            {
                strConnectionName = value;
            }
        }
        /// <summary>
        /// Delimiter string displayed as single character.
        /// </summary>
        [Category("Type Delimited")]
        [DefaultValue("None")]
        [Description("Delimiter if file type is delimited")]
        [ReadOnly(false)]
        
        public string Delimiter
        {
            get
            {
                 // A delimiter never set comes back as a one-character string holding '\0'.
                 return Convert.ToString(charDelimiter);
            }
            set
            {
               
                // Convert.ToChar accepts only a one-character string, so an empty value or the
                // word TAB throws here; a tab has to be passed as the tab character itself.
                charDelimiter = Convert.ToChar(value);
            }
        }
        /// <summary>
        /// Column names in first line.
        /// </summary>
        [Category("Type Delimited")]
        [DefaultValue("false")]
        [Description("Column names in first line if file type is delimited")]
        [ReadOnly(false)]
        
        public bool ColumnNamesInFirstLine
        {
            get
            {
                return boolSkipFirstLine;
            }
            set
            {
                boolSkipFirstLine = value;
            }
        }
        /// <summary>
        /// Skip invalid lines.
        /// </summary>
        [DefaultValue("false")]
        [Description("Invalid lines, lines with line length not equal to number of defined fields, will be skipped")]
        [ReadOnly(false)]
        [Category("Global Settings")]
        
        public bool SkipInvalidLine
        {
            get
            {
                return boolSkipInvalidLine;
            }
            set
            {
                boolSkipInvalidLine = value;
            }
        }
        /// <summary>
        /// Quote for delimited file displayed as single character.
        /// </summary>
        [DefaultValue("None")]
        [Description("Quote if file type is delimited")]
        [ReadOnly(false)]
        [Category("Type Delimited")]
        
        public string Quote
        {
            get
            {
                string retval = "";
                // Maps the stored char back to a display name; any char not listed reads as None.
                switch (Convert.ToString(charQuote))
                {
                    case " ":
                        retval = "None";
                        break;
                    case "\"":
                        retval = "Double";
                        break;
                    case "'":
                        retval = "Single";
                        break;
                    case "D":
                        retval = "Disregard";
                        break;
                    default:
                        retval = "None";
                        break;
                }

                return retval;
            }
            set
            {
                // Matching ignores case, and any unknown name stores a space, the same as None.
                switch (value.ToUpper())
                {
                    case "NONE":
                        charQuote = Convert.ToChar(" ");
                        break;
                    case "DOUBLE":
                        charQuote = Convert.ToChar("\"");
                        break;
                    case "SINGLE":
                        charQuote = Convert.ToChar("'");
                        break;
                    case "DISREGARD":
                        charQuote = Convert.ToChar("D");
                        break;
                    default:
                        charQuote = Convert.ToChar(" ");
                        break;

                }
            }
        }
        /// <summary>
        /// Return a TMField record for SSIS
        /// </summary>
        /// <param name="Index">The Index for the TMField you want returned. Index start at one.</param>
        /// <returns>A TMField record.</returns>
        public TMField Field(int Index)
        {
            
                // Index is one-based, so Field(1) is FieldArray[0]; 0 or a value past the array's
                // end throws IndexOutOfRangeException.
                return FieldArray[Index - 1];
        }
        #region Used by designer only
        /// <summary>
        /// Total number of fields in the field collection
        /// </summary>
        [Browsable(false)]
        [Description("Total number of fields")]
        [Category("Global Settings")]
        [ReadOnly(true)]
        [DefaultValue("0")]
        
        public int Count
        {
            get
            {
                return intFieldCount;
            }
            set
            {
                // Changes only the counter, not FieldArray; a value larger than the array makes
                // the loops in LoadFields and AllFieldsText index past its end.
                intFieldCount = value;
            }
        }
        /// <summary>
        /// If file type is fix ikt's line length, for delimited is number of fields and 0 for other file types.
        /// </summary>
        [Category("Global Settings")]
        [Browsable(false)]
        [Description("If file type is fix it's line length, for delimited is number of fields and 0 for other file types.")]
        [ReadOnly(true)]
        [DefaultValue("0")]
        
        public int ParsedLineLength
        {
            get
            {
                return intParsedLineLength;
            }
            set
            {
                intParsedLineLength = value;
            }
        }
        /// <summary>
        /// End of File indicator.
        /// </summary>
        [Description("End of File indicator")]
        [Browsable(false)]
        [Category("Global Settings")]
        [ReadOnly(true)]
        [DefaultValue("0")]
        
        public bool EOF
        {
            get
            {
                return boolEOF;
            }
        }
        /// <summary>
        /// Parsed Length Error indicator set to true if actual line length not equal to the sum of individual field length for fix file,
        /// actual number of fields not equal to the specified number of fields for delimited file or not set for other file types.
        /// </summary>
        [Description("Parsed Length Error indicator set to true if actual line length not equal to the sum of individual field length for fix file, actual number of fields not equal to the specified number of fields for delimited file or not set for other file types.")]
        [ReadOnly(true)]
        [DefaultValue("0")]
        [Browsable(false)]
        [Category("Global Settings")]
        
        public bool ParsedLengthError
        {
            get
            {
                return boolParsedLengthError;
            }
        }
        /// <summary>
        /// Line of text from the file.
        /// </summary>
        [Category("Global Settings")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Browsable(false)]
        [Description("Line of text from the file")]
        
        public string InputLine
        {
            get
            {
                // For encrypted files this is the text as stored, before DecryptLine; for a
                // multi-line delimited record it holds all of its physical lines.
                return line;
            }
        }
        /// <summary>
        /// Return the connection template(view).
        /// </summary>
        public TMTView TemplateView
        {
            get
            {

                // Copies the current settings into the shared view on each call, so a view
                // obtained earlier changes along with it; FieldArray must be set because Count
                // reads its Length.
                tmtCurrentView.ColumnNamesInFirstLine = boolSkipFirstLine;
                tmtCurrentView.ConnectionFields = FieldArray;
                tmtCurrentView.Count = FieldArray.Length;
                tmtCurrentView.Delimiter = charDelimiter.ToString();
                tmtCurrentView.Name = strConnectionName;
                tmtCurrentView.LineLength = ExpectedLineLength;
                tmtCurrentView.Description = txtDescription;
                tmtCurrentView.charQuote = charQuote;
                tmtCurrentView.SkipInvalidLine = boolSkipInvalidLine;
                tmtCurrentView.Type = strType;

                tmtCurrentView.TMCFileEncoding = TMCFileEncoding;

                return tmtCurrentView;
            }
        }
        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TMConnection()
        {
        }
        /// <summary>
        /// Constructor using defined profile name.
        /// </summary>
        /// <param name="ConnectionName">Connection profile file name with full path.</param>
        public TMConnection(string ConnectionName)
        {

            try
            {
                // Failures come back from LoadProfile already wrapped with the Load Profile
                // prefix.
                LoadProfile(ConnectionName);
            }
            catch(Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Constructor for physical files. This use a defined connection profile name and a file name.
        /// </summary>
        /// <param name="FileName">The File Name with full path to use.</param>
        /// <param name="TemplateName">The connection profile name to get the layout from.</param>
        public TMConnection(string FileName, string TemplateName)
        {
            try {
                // LoadProfile records TemplateName as the connection name, so the SaveProfile
                // below writes the profile back over the template file, now pointing at FileName.
                LoadProfile(TemplateName);
                strConnectionString = FileName;
                SaveProfile();
            } catch (Exception err) {
                throw err;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Load the connection profile from the file name with full path.
        /// You need to have write permissions to the directory where this file is for temorary work file purposes.
        /// </summary>
        /// <param name="FileName">File name with full path.</param>
        public void LoadProfile(string FileName)
        {
            bool boolSQLServer = false;
            XmlDocument doc = new XmlDocument();
            XmlNode child;
            XmlNode basetyperoot;
            int Index;

            try
            {
                // XmlDocument.Load throws for a missing file or malformed XML, and the catch below
                // rewraps that.
                doc.Load(FileName);

                // Takes the second top-level node as the Source root, matching what SaveProfile
                // writes: the XML declaration first, then the Source element.
                child = doc.ChildNodes[1];
                // The counter restarts so a reload counts only the new profile; this first pass
                // reads the settings and counts Field elements so the array can be sized before
                // the second pass fills it.
                intFieldCount = 0;
                foreach (XmlNode children in child.ChildNodes)
                {
                    // Element names are compared upper-cased, so Connection, CONNECTION and
                    // connection are read alike.
                    if (children.Name.ToUpper() == "CONNECTION") strConnectionString = children.InnerText;
                    if (children.Name.ToUpper() == "TYPE") strType = children.InnerXml.ToUpper();
                    if (children.Name.ToUpper() == "DELIMITER")
                    {
                        // The word TAB means a tab, an empty element means a space, and any other
                        // text has to be exactly one char for Convert.ToChar.
                        if (children.InnerText == "TAB")
                            charDelimiter = Convert.ToChar("\t");
                        else
                        {
                            if (children.InnerXml.Length == 0)
                                charDelimiter = ' ';
                            else
                                charDelimiter = Convert.ToChar(children.InnerText);
                        }
                    }
                    
                    // Convert.ToBoolean reads True or False in any case, as SaveProfile writes
                    // them; other text throws and aborts the load.
                    if (children.Name.ToUpper() == "NAMESINFIRSTLINE") boolSkipFirstLine = Convert.ToBoolean(children.InnerXml);
                    if (children.Name.ToUpper() == "SKIPINVALIDLINE") boolSkipInvalidLine = Convert.ToBoolean(children.InnerXml);
                    // Needs a single char, stored as is: a space, a quote mark, or D for
                    // Disregard.
                    if (children.Name.ToUpper() == "QUOTE") charQuote = Convert.ToChar(children.InnerXml);
                    if (children.Name.ToUpper() == "TABLENAME") stTableName = children.InnerText;
                    if (children.Name.ToUpper() == "DATABASE") strSQLDatabase = children.InnerText;
                    if (children.Name.ToUpper() == "SERVER")
                    {
                        strSQLServer = children.InnerText;
                        // A Server element makes the connection string be rebuilt after this loop,
                        // whatever the Connection element said.
                        boolSQLServer = true;

                    }
                    if (children.Name.ToUpper() == "TEMPPATH") TempPath = children.InnerText;
                    if (children.Name.ToUpper() == "DESCRIPTION")
                    {
                        // Angle brackets are stripped from the description, as the save methods
                        // also do.
                        txtDescription = children.InnerText.Replace("<", "");
                        txtDescription = txtDescription.Replace(">", "");
                    }
                    // The element holds a code page number, such as 1252, turned into an Encoding;
                    // without the element the current TMCFileEncoding stays.
                    if (children.Name.ToUpper() == "ENCODING") TMCFileEncoding = Encoding.GetEncoding(Convert.ToInt32(children.InnerXml));
                    if (children.Name.ToUpper() == "FIELDS")
                    {
                        foreach (XmlNode fieldnode in children.ChildNodes)
                        {
                            if (fieldnode.Name.ToUpper() == "FIELD") intFieldCount++;
                        }
                    }
                }
                //set connection string for SQL server data sources
                if (boolSQLServer)
                {
                    // Builds a Windows integrated-security connection string from the Server and
                    // Database values; with no Database element the catalog is whatever
                    // strSQLDatabase held before the load.
                    strConnectionString = "Integrated Security = true;Data Source = "
                        + strSQLServer
                        + "; Initial Catalog = "
                        + strSQLDatabase
                        + ";";

                }
                // Sized from the first pass; a profile with no Field elements gives an empty
                // array.
                FieldArray = new TMField[intFieldCount];
                //doc tag and load the information
                Index = 0;

                // Second pass: each Field element becomes a new TMField in document order, so
                // array positions follow the profile.
                foreach (XmlNode children in child.ChildNodes)
                {
                    if (children.Name.ToUpper() == "FIELDS")
                    {
                        foreach (XmlNode grandchildren in children.ChildNodes)
                        {
                            if (grandchildren.Name.ToUpper() == "FIELD")
                            {

                                FieldArray[Index] = new TMField();
                                // The field name is the first attribute of the Field element,
                                // which SaveProfile writes as name; a Field with no attribute
                                // fails the load.
                                FieldArray[Index].Name = grandchildren.Attributes[0].Value;
                                foreach (XmlNode fieldchild in grandchildren.ChildNodes)
                                {
                                    switch (fieldchild.Name.ToUpper())
                                    {
                                        // Start, End and Length must be integers; Convert.ToInt32
                                        // throws on other text.
                                        case "START":
                                            FieldArray[Index].Start = Convert.ToInt32(fieldchild.InnerXml);
                                            break;
                                        case "END":
                                            FieldArray[Index].End = Convert.ToInt32(fieldchild.InnerXml);
                                            break;
                                        case "LENGTH":
                                            FieldArray[Index].Length = Convert.ToInt32(fieldchild.InnerXml);
                                            break;
                                        case "DEFAULT":
                                            // An empty Default element still sets DefaultFlag;
                                            // only non-empty text replaces Default, so in that
                                            // case the field keeps TMField's own initial Default.
                                            FieldArray[Index].DefaultFlag = true;
                                            if (fieldchild.InnerText.Length > 0) FieldArray[Index].Default = fieldchild.InnerText;
                                            break;
                                        case "NULL":
                                            // Null defaults to allowed; only the text No, in any
                                            // case and ignoring surrounding spaces, turns it off.
                                            FieldArray[Index].AllowNull = true;
                                            if (fieldchild.InnerXml.ToUpper().Trim() == "NO") FieldArray[Index].AllowNull = false;
                                            break;
                                        case "KEEP":
                                            // Keep names a list of allowed char codes in
                                            // BaseTypes.xml; a name this connection has already
                                            // seen reuses its cached slot instead of reading the
                                            // file again.
                                            FieldArray[Index].Keep = fieldchild.InnerXml;

                                            //do we have this one already?
                                            if (BaseTypesCollection.ContainsKey(fieldchild.InnerXml))
                                            {
                                                //Yes, so don't reload available base types
                                                FieldArray[Index].KeepIndex = (int)BaseTypesCollection[fieldchild.InnerXml];
                                                // Copies the cached 255-char list into the field's
                                                // own array; continue then moves on to the field's
                                                // next child element.
                                                BaseTypes[FieldArray[Index].KeepIndex].CopyTo(FieldArray[Index].chrKeepBaseType, 0);
                                                continue;
                                            }
                                            //No, so we didn't already fetched this keep list from docBaseType

                                            docBaseType = new XmlDocument();
                                            // The relative path is resolved against the process's
                                            // current directory, and the file is read again for
                                            // each Keep name this connection has not seen yet.
                                            docBaseType.Load("BaseTypes.xml");
                                            // Same layout assumption as the profile: declaration
                                            // first, root element second.
                                            basetyperoot = docBaseType.ChildNodes[1];
                                            string BaseTypeKeep = "";
                                            foreach (XmlNode basetypenode in basetyperoot.ChildNodes)
                                            {
                                                // The first attribute of each list entry is its
                                                // name; with several matches the last one wins, and
                                                // with none BaseTypeKeep stays empty and
                                                // LoadBaseType throws, failing the load.
                                                if (basetypenode.Attributes[0].Value == fieldchild.InnerXml) BaseTypeKeep = basetypenode.InnerXml;
                                            }


                                            // Cleared so codes from a longer earlier list don't
                                            // remain after a shorter one.
                                            Array.Clear(BaseType, 0, BaseType.Length);
                                            LoadBaseType(BaseTypeKeep, BaseType);
                                            // The new slot index is the cache's current Count,
                                            // which is also recorded below as the field's
                                            // KeepIndex and as the map entry.
                                            BaseTypes[BaseTypesCollection.Count] = new char[BaseType.Length];

                                            for (int i = 0; i < BaseType.Length; i++)
                                            {
                                                BaseTypes[BaseTypesCollection.Count][i] = BaseType[i];
                                                FieldArray[Index].chrKeepBaseType[i] = BaseType[i];
                                            }
                                            FieldArray[Index].KeepIndex = BaseTypesCollection.Count;
                                            //Create an index for this base type list
                                            BaseTypesCollection.Add(fieldchild.InnerXml, BaseTypesCollection.Count);
                                            break;

                                    }




                                }
                                // Fields gets each new field here, but it is cleared and refilled
                                // from the array just below.
                                Fields.Add(FieldArray[Index]);
                                Index++;
                            }
                        }
                    }
                }

                // FIX expects the sum of field lengths, other types one per field: lengths 3, 5
                // and 2 give 10 for FIX and 3 for DELIMITED.
                ExpectedLineLength = 0;
                // Clearing drops fields from any earlier load, and the refill leaves Fields
                // holding the same objects as FieldArray, in the same order.
                Fields.Clear();
                foreach (TMField field in FieldArray)
                {


                    if (strType.ToUpper() == "FIX")
                        ExpectedLineLength += field.Length;
                    else
                        ExpectedLineLength++;

                    Fields.Add(field);
                }
                // Remembered so the parameterless SaveProfile writes back to this file.
                strConnectionName = FileName;




            }
            catch (Exception err)
            {
                
                    // Every failure is rethrown as an ApplicationException with a Load Profile
                    // prefix and Source System; only the original message is carried over.
                    ApplicationException LoadProfileErr = new ApplicationException("Load Profile:" + err.Message);
                    LoadProfileErr.Source = "System";
                    throw LoadProfileErr;
                
            }

        }

        /// <summary>
        /// Load the connection profile from an XML  string.
        /// </summary>
        /// <param name="XMLProfile">The XML Profile as string.</param>
        public void LoadXMLProfile(string XMLProfile)
        {
            bool boolSQLServer = false;
            XmlDocument doc = new XmlDocument();
            XmlNode child;
            XmlNode basetyperoot;
            int Index;

            try
            {
                // Parses the same Source layout as LoadProfile, from a string; the code below
                // repeats LoadProfile's two passes, so a change to the profile format has to be
                // made in both.
                doc.LoadXml(XMLProfile);

                child = doc.ChildNodes[1];
                intFieldCount = 0;
                foreach (XmlNode children in child.ChildNodes)
                {
                    if (children.Name.ToUpper() == "CONNECTION") strConnectionString = children.InnerText;
                    if (children.Name.ToUpper() == "TYPE") strType = children.InnerXml.ToUpper();
                    if (children.Name.ToUpper() == "DELIMITER")
                    {
                        // The TAB test reads InnerXml here where LoadProfile reads InnerText; for
                        // the plain word TAB both give the same text.
                        if (children.InnerXml == "TAB")
                            charDelimiter = Convert.ToChar("\t");
                        else
                        {
                            if (children.InnerXml.Length == 0)
                                charDelimiter = ' ';
                            else
                                charDelimiter = Convert.ToChar(children.InnerText);
                        }
                    }
                    if (children.Name.ToUpper() == "NAMESINFIRSTLINE") boolSkipFirstLine = Convert.ToBoolean(children.InnerXml);
                    if (children.Name.ToUpper() == "SKIPINVALIDLINE") boolSkipInvalidLine = Convert.ToBoolean(children.InnerXml);
                    if (children.Name.ToUpper() == "QUOTE") charQuote = Convert.ToChar(children.InnerXml);
                    if (children.Name.ToUpper() == "TABLENAME") stTableName = children.InnerText;
                    if (children.Name.ToUpper() == "DATABASE") strSQLDatabase = children.InnerText;
                    if (children.Name.ToUpper() == "SERVER")
                    {
                        strSQLServer = children.InnerText;
                        boolSQLServer = true;

                    }
                    if (children.Name.ToUpper() == "TEMPPATH") TempPath = children.InnerText;
                    if (children.Name.ToUpper() == "DESCRIPTION")
                    {
                        txtDescription = children.InnerText.Replace("<", "");
                        txtDescription = txtDescription.Replace(">", "");
                    }
                    if (children.Name.ToUpper() == "ENCODING") TMCFileEncoding = Encoding.GetEncoding(Convert.ToInt32(children.InnerXml));
                    if (children.Name.ToUpper() == "FIELDS")
                    {
                        foreach (XmlNode fieldnode in children.ChildNodes)
                        {
                            if (fieldnode.Name.ToUpper() == "FIELD") intFieldCount++;
                        }
                    }
                }
                //set connection string for SQL server data sources
                if (boolSQLServer)
                {
                    strConnectionString = "Integrated Security = true;Data Source = "
                        + strSQLServer
                        + "; Initial Catalog = "
                        + strSQLDatabase
                        + ";";

                }
                FieldArray = new TMField[intFieldCount];
                //doc tag and load the information
                Index = 0;

                foreach (XmlNode children in child.ChildNodes)
                {
                    if (children.Name.ToUpper() == "FIELDS")
                    {
                        foreach (XmlNode grandchildren in children.ChildNodes)
                        {
                            if (grandchildren.Name.ToUpper() == "FIELD")
                            {

                                FieldArray[Index] = new TMField();
                                FieldArray[Index].Name = grandchildren.Attributes[0].Value;
                                foreach (XmlNode fieldchild in grandchildren.ChildNodes)
                                {
                                    switch (fieldchild.Name.ToUpper())
                                    {
                                        case "START":
                                            FieldArray[Index].Start = Convert.ToInt32(fieldchild.InnerXml);
                                            break;
                                        case "END":
                                            FieldArray[Index].End = Convert.ToInt32(fieldchild.InnerXml);
                                            break;
                                        case "LENGTH":
                                            FieldArray[Index].Length = Convert.ToInt32(fieldchild.InnerXml);
                                            break;
                                        case "DEFAULT":
                                            FieldArray[Index].DefaultFlag = true;
                                            if (fieldchild.InnerText.Length > 0) FieldArray[Index].Default = fieldchild.InnerText;
                                            break;
                                        case "NULL":
                                            FieldArray[Index].AllowNull = true;
                                            if (fieldchild.InnerXml.ToUpper().Trim() == "NO") FieldArray[Index].AllowNull = false;
                                            break;
                                        case "KEEP":
                                            FieldArray[Index].Keep = fieldchild.InnerXml;

                                            //do we have this one already?
                                            if (BaseTypesCollection.ContainsKey(fieldchild.InnerXml))
                                            {
                                                //Yes, so don't reload available base types
                                                FieldArray[Index].KeepIndex = (int)BaseTypesCollection[fieldchild.InnerXml];
                                                BaseTypes[FieldArray[Index].KeepIndex].CopyTo(FieldArray[Index].chrKeepBaseType, 0);
                                                continue;
                                            }
                                            //No, so we didn't already fetched this keep list from docBaseType

                                            docBaseType = new XmlDocument();
                                            docBaseType.Load("BaseTypes.xml");
                                            basetyperoot = docBaseType.ChildNodes[1];
                                            string BaseTypeKeep = "";
                                            foreach (XmlNode basetypenode in basetyperoot.ChildNodes)
                                            {
                                                // The list name is matched against InnerText here
                                                // while LoadProfile uses InnerXml; the two differ
                                                // only when the name holds escaped characters.
                                                if (basetypenode.Attributes[0].Value == fieldchild.InnerText) BaseTypeKeep = basetypenode.InnerXml;
                                            }


                                            Array.Clear(BaseType, 0, BaseType.Length);
                                            LoadBaseType(BaseTypeKeep, BaseType);
                                            BaseTypes[BaseTypesCollection.Count] = new char[BaseType.Length];

                                            for (int i = 0; i < BaseType.Length; i++)
                                            {
                                                BaseTypes[BaseTypesCollection.Count][i] = BaseType[i];
                                                FieldArray[Index].chrKeepBaseType[i] = BaseType[i];
                                            }
                                            FieldArray[Index].KeepIndex = BaseTypesCollection.Count;
                                            //Create an index for this base type list
                                            BaseTypesCollection.Add(fieldchild.InnerXml, BaseTypesCollection.Count);
                                            break;

                                    }




                                }
                                Fields.Add(FieldArray[Index]);
                                Index++;
                            }
                        }
                    }
                }

                ExpectedLineLength = 0;
                Fields.Clear();
                foreach (TMField field in FieldArray)
                {


                    if (strType.ToUpper() == "FIX")
                        ExpectedLineLength += field.Length;
                    else
                        ExpectedLineLength++;

                    Fields.Add(field);
                }
                // No file backs this profile, so the name is empty and the parameterless
                // SaveProfile has no target; StreamWriter rejects an empty path and that save
                // fails.
                strConnectionName = "";




            }
            catch (Exception err)
            {



                // Wrapped exactly as in LoadProfile.
                ApplicationException LoadProfileErr = new ApplicationException("Load Profile:" + err.Message);
                LoadProfileErr.Source = "System";
                throw LoadProfileErr;


            }

        }

        /// <summary>
        /// Save the connection profile using the same name as it was loaded in.
        /// </summary>
        public void SaveProfile()
        {
            // Writes to the file the profile was loaded from, the template file after the
            // two-argument constructor, or an empty path after LoadXMLProfile.
            SaveProfile(strConnectionName);
        }
        /// <summary>
        /// Save the connection profile to the file name with full path.
        /// </summary>
        /// <param name="SourceName">The file name with full path</param>
        public void SaveProfile(string SourceName)
        {
            StreamWriter stwrSource = null;
            try
            {
                // TextToXML escapes the connection string, so a path containing & is saved with
                // &amp;, and the same text fills both the name attribute and the Connection
                // element.
                string cnString = TextToXML(strConnectionString.Trim());
                // Overwrites the file as UTF-16 (Encoding.Unicode), matching the encoding named in
                // the declaration on the next line.
                stwrSource = new StreamWriter(SourceName, false, System.Text.Encoding.Unicode);
                stwrSource.WriteLine("<?xml version=\"1.0\" encoding=\"utf-16\" ?>");
                stwrSource.WriteLine("<Source name=\"" + cnString + "\">");
                stwrSource.WriteLine("  <Connection>" + cnString + "</Connection>");
                stwrSource.WriteLine("  <Type>" + strType.Trim() + "</Type>");
                // Delimiter and Quote are saved only for DELIMITED connections; a later load
                // without them leaves the instance's current values.
                if (strType.Trim().ToUpper() == "DELIMITED")
                {
                    // A tab is saved as the word TAB, which LoadProfile turns back into a tab.
                    if (charDelimiter == Convert.ToChar("\t"))
                        stwrSource.WriteLine("  <Delimiter>TAB</Delimiter>");
                    else
                        stwrSource.WriteLine("  <Delimiter>" + TextToXML(charDelimiter.ToString()) + "</Delimiter>");
                 
                    // A space means None and is left out; on load a missing Quote element leaves
                    // charQuote unchanged.
                    if (charQuote != ' ')
                        stwrSource.WriteLine("  <Quote>" + charQuote.ToString() + "</Quote>");

                }
                // The two flags are written only when true; on load an absent element leaves the
                // instance's current value.
                if (boolSkipFirstLine) stwrSource.WriteLine("  <NamesInFirstLine>" + boolSkipFirstLine.ToString() + "</NamesInFirstLine>");
                if (boolSkipInvalidLine) stwrSource.WriteLine("  <SkipInvalidLine>" + boolSkipInvalidLine.ToString() + "</SkipInvalidLine>");
                if (stTableName.Trim() != "") stwrSource.WriteLine("  <TableName>" + TextToXML(stTableName.Trim()) + "</TableName>");
                if (strSQLDatabase.Trim() != "") stwrSource.WriteLine("  <Database>" + TextToXML(strSQLDatabase.Trim()) + "</Database>");
                if (strSQLServer.Trim() != "") stwrSource.WriteLine("  <Server>" + TextToXML(strSQLServer.Trim()) + "</Server>");
                if (TempPath.Trim() != "") stwrSource.WriteLine("  <TempPath>" + TextToXML(TempPath.Trim()) + "</TempPath>");
                if (txtDescription.Trim() != "")
                {
                    // Strips angle brackets from the stored description itself, not only from the
                    // saved copy.
                    txtDescription = txtDescription.Replace(">", "");
                    txtDescription = txtDescription.Replace("<", "");
                    stwrSource.WriteLine("  <Description>" + TextToXML(txtDescription.Trim()) + "</Description>");
                }
                // Encoding is saved as its code page only when it differs from Encoding.Default,
                // the field's initial value.
                if (TMCFileEncoding != System.Text.Encoding.Default)
                {
                    stwrSource.WriteLine("  <Encoding>" + TMCFileEncoding.CodePage.ToString() +"</Encoding>");
                }
                string cleanerName = "";
                // FieldArray has to be set; a connection with no fields writes no Fields element.
                if (FieldArray.Length > 0)
                {
                    stwrSource.WriteLine("    <Fields>");
                    foreach (TMField field in FieldArray)
                    {

                        // Field names lose every char in SpecialCharacters, so Unit Price ($) is
                        // saved as UnitPrice and reloads under that name.
                        cleanerName = ReplaceSpecialCharacters(field.Name);

                        

                        stwrSource.WriteLine("      <Field name =\"" + cleanerName + "\">");
                        stwrSource.WriteLine("        <Start>" + field.Start.ToString() + "</Start>");
                        stwrSource.WriteLine("        <End>" + field.End.ToString() + "</End>");
                        stwrSource.WriteLine("        <Length>" + field.Length.ToString() + "</Length>");
                        // Default is written only when DefaultFlag is set, and LoadProfile turns
                        // the element's presence back into the flag.
                        if (field.DefaultFlag) stwrSource.WriteLine("        <Default>" + TextToXML(field.Default) + "</Default>");
                        // Null is always written, as No or Yes, matching LoadProfile's test for
                        // No.
                        if (!field.AllowNull)
                            stwrSource.WriteLine("        <Null>No</Null>");
                        else
                            stwrSource.WriteLine("        <Null>Yes</Null>");
                        // Keep is written without escaping when not blank; field.Keep must not be
                        // null because Trim is called on it.
                        if (field.Keep.Trim().Length > 0) stwrSource.WriteLine("        <Keep>" + field.Keep.Trim() + "</Keep>");
                        stwrSource.WriteLine("      </Field>");
                    }
                    stwrSource.WriteLine("    </Fields>");
                }
                stwrSource.WriteLine("</Source>");
                stwrSource.Close();
                stwrSource.Dispose();
            }
            catch (Exception err)
            {
                // Releases the file handle before rethrowing; whatever was written so far stays in
                // the file.
                if (stwrSource != null) stwrSource.Close();
                ApplicationException SaveProfileErr = new ApplicationException("Save Profile:" + err.Message);
                SaveProfileErr.Source = "System";
                throw SaveProfileErr;
            }
            
        }
        private string TextToXML(string INText)
        {
            // Escapes text by letting XmlDocument serialize it: the text goes into a Source
            // element appended to a throwaway document, the document is saved to memory and read
            // back, and the characters between the Source tags are returned, so a<b & c comes back
            // as a&lt;b &amp; c.
            XmlDocument doc = new XmlDocument();
            // The scaffold has no Source element of its own, so the first and last Source tags
            // found below belong to the appended element.
            doc.LoadXml("<item><name>wrench</name></item>");

            XmlElement element = doc.CreateElement("Source");
            element.InnerText = INText;
            doc.DocumentElement.AppendChild(element);
            doc.PreserveWhitespace = true;
            Stream s = new MemoryStream();
            doc.Save(s);

            s.Seek(0, SeekOrigin.Begin);
            StreamReader stReader = new StreamReader(s);
            string myXMLString = stReader.ReadToEnd();


            // 8 is the length of <Source>, so the substring starts right after the opening tag and
            // ends just before the closing one.
            string returnString = myXMLString.Substring(myXMLString.IndexOf("<Source>") + 8, myXMLString.IndexOf("</Source>") - myXMLString.LastIndexOf("<Source>") - 8);

            return returnString;
        }

        private string ReplaceSpecialCharacters(string INString)
        {
            int i;
            bool boolDone = false;
            StringBuilder retXMLField = new StringBuilder();


            // Each char is kept only if a linear scan of SpecialCharacters finds no match, so
            // Order-Date 1 becomes OrderDate1.
            char[] chrArr = INString.ToCharArray();

            for(int j=0;j<chrArr.Length;j++)
            {
                i = 0;
                boolDone = false;
                while (i < SpecialCharacters.Length && !boolDone)
                {
                    if (chrArr[j] == SpecialCharacters[i]) boolDone = true;
                    i++;
                }
                // if we don't find it then we're ok
                if (!boolDone) retXMLField.Append(chrArr[j]);
            }

            return retXMLField.ToString();
            
        }



        /// <summary>
        /// Serialize Connection Profile
        /// </summary>

        public string SerializeProfile()
        {
            // Builds the same Source XML as SaveProfile but as one string without line breaks or
            // indentation, with Description placed before Type, in the layout LoadXMLProfile
            // parses.
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                string cnString;

                strBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-16\" ?>");
                cnString = TextToXML(strConnectionString.Trim());
                strBuilder.Append("<Source name=\"" + cnString + "\">");
                strBuilder.Append("<Connection>" + cnString + "</Connection>");
                if (txtDescription.Trim() != string.Empty)
                {
                    // As in SaveProfile, this also strips angle brackets from the instance's own
                    // description.
                    txtDescription = txtDescription.Replace(">", "");
                    txtDescription = txtDescription.Replace("<", "");
                    strBuilder.Append("<Description>" + TextToXML(txtDescription.Trim()) + "</Description>");
                }
                strBuilder.Append("<Type>" + strType.Trim() + "</Type>");
                if (strType.Trim().ToUpper() == "DELIMITED")
                {
                    if (charDelimiter == Convert.ToChar("\t"))
                        strBuilder.Append("<Delimiter>TAB</Delimiter>");
                    else
                        strBuilder.Append("<Delimiter>" + TextToXML(charDelimiter.ToString()) + "</Delimiter>");

                    if (charQuote != ' ')
                        strBuilder.Append("<Quote>" + charQuote.ToString() + "</Quote>");

                }
                if (boolSkipFirstLine) strBuilder.Append("<NamesInFirstLine>" + boolSkipFirstLine.ToString() +"</NamesInFirstLine>");
                if (boolSkipInvalidLine) strBuilder.Append("<SkipInvalidLine>" + boolSkipInvalidLine.ToString() + "</SkipInvalidLine>");
                if (stTableName.Trim()!="") strBuilder.Append( "<TableName>" + TextToXML(stTableName.Trim()) + "</TableName>");
                if (strSQLDatabase.Trim() != "") strBuilder.Append("<Database>" + TextToXML(strSQLDatabase.Trim()) + "</Database>");
                if (strSQLServer.Trim() != "") strBuilder.Append("<Server>" + TextToXML(strSQLServer.Trim()) + "</Server>");
                if (TempPath.Trim() != "") strBuilder.Append("<TempPath>" + TextToXML(TempPath.Trim()) + "</TempPath>");
                if (TMCFileEncoding != System.Text.Encoding.Default)
                {
                    strBuilder.Append("<Encoding>" + TMCFileEncoding.CodePage.ToString() + "</Encoding>");
                }
                string cleanerName = "";

                if (FieldArray.Length > 0)
                {
                    strBuilder.Append("<Fields>");
                    foreach (TMField field in FieldArray)
                    {

                        // Names are cleaned the same way as in SaveProfile.
                        cleanerName = ReplaceSpecialCharacters (field.Name);
                        
                        strBuilder.Append( "<Field name =\"" + cleanerName + "\">");
                        strBuilder.Append( "<Start>" + field.Start.ToString() + "</Start>");
                        strBuilder.Append( "<End>" + field.End.ToString() + "</End>");
                        strBuilder.Append( "<Length>" + field.Length.ToString() + "</Length>");
                        if (field.DefaultFlag) strBuilder.Append( "<Default>" + TextToXML(field.Default) + "</Default>");
                        if (!field.AllowNull)
                            strBuilder.Append("<Null>No</Null>");
                        else
                            strBuilder.Append("<Null>Yes</Null>");
                        if (field.Keep.Trim().Length > 0) strBuilder.Append("<Keep>" + field.Keep.Trim() + "</Keep>");
                        strBuilder.Append("</Field>");
                    }
                    strBuilder.Append("</Fields>");
                }
                strBuilder.Append("</Source>");
                return strBuilder.ToString();
            }
            catch (Exception err)
            {
                // Failures are reported with the Save Profile prefix.
                ApplicationException SaveProfileErr = new ApplicationException("Save Profile:" + err.Message);
                SaveProfileErr.Source = "System";
                throw SaveProfileErr;
            }
        }



        /// <summary>
        /// Load all fields from the input line using connection field information.
        /// </summary>
        /// <param name="INString">The line to parse with all fields in it.</param>
        public void LoadFields(string INString)
        {
            int i;


            try
            {
                // Cleared on every call, so ParsedLengthError describes only the current line.
                boolParsedLengthError = false;
                switch(Type.ToUpper())
                {
                    case "FIX":
                        // A FIX layout with a single field and SkipInvalidLine off takes the whole
                        // line as that field's text, whatever its length.
                        if (intFieldCount == 1 && !SkipInvalidLine)
                        {
                            FieldArray[0].Text = INString;
                            break;
                        }
                        // A line whose length differs from ExpectedLineLength is either flagged,
                        // with SkipInvalidLine on, leaving every field's text from the previous
                        // line, or handed to each field's RetriveFixTextVariableLength; with an
                        // expected 10 chars, a 9-char line and SkipInvalidLine on,
                        // ParsedLengthError becomes true and nothing is parsed.
                        if (INString.Length != ExpectedLineLength)
                        {
                            if (SkipInvalidLine)
                                boolParsedLengthError = true;
                            else
                            {
                                for (i = 0; i < intFieldCount; i++)
                                    FieldArray[i].RetriveFixTextVariableLength(INString);
                            }
                        }
                        else
                        {
                            // Lines of exactly the expected length go through each field's
                            // RetriveFixText.
                            for (i = 0; i < intFieldCount; i++)
                                FieldArray[i].RetriveFixText(INString);
                        }



                        break;
                    case "DELIMITED":
                        // A one-field layout keeps the line unsplit, delimiters and quotes
                        // included.
                        DelimitedFieldsParsed.Clear();
                        if (FieldArray.Length == 1)
                        {
                            FieldArray[0].Text = INString;
                            break;
                        }
                        // Splitting follows the current delimiter and quote mode.
                        DelimitedFieldsParsed = SplitDelimitedTextLine(INString, charDelimiter, charQuote );
                        // A count mismatch is only reported when SkipInvalidLine is on; the values
                        // below are still copied.
                        if (FieldArray.Length != DelimitedFieldsParsed.Count && SkipInvalidLine) boolParsedLengthError = true;

                        // Copies as many values as both sides have: extra values on the line are
                        // dropped, and fields with no value are handled next.
                        if (FieldArray.Length < DelimitedFieldsParsed.Count)
                        {
                            for (i = 0; i < FieldArray.Length; i++)
                                FieldArray[i].Text = DelimitedFieldsParsed[i];
                        }
                        else
                        {
                            for (i = 0; i < DelimitedFieldsParsed.Count; i++)
                                FieldArray[i].Text = DelimitedFieldsParsed[i];
                        }
                        // With SkipInvalidLine off, missing trailing fields are blanked; with it
                        // on they keep the previous line's text. For 4 fields and the line a,b,
                        // fields 3 and 4 become empty.
                        if (!SkipInvalidLine && FieldArray.Length > DelimitedFieldsParsed.Count)
                        {
                            for (i = DelimitedFieldsParsed.Count; i < FieldArray.Length; i++)
                                FieldArray[i].Text = "";
                        }

                        break;

                    case "MSSQL":
                        // INString is not used here; values come from the current reader row by
                        // column position, so the table's column order has to match the field
                        // order, and Convert.ToString turns DBNull into an empty string.
                        for (i = 0; i < intFieldCount; i++) FieldArray[i].Text = Convert.ToString(reader[i]);

                        break;

                }
            }
            catch (Exception err)
            {


                // Rewrapped with a Load Fields prefix.
                ApplicationException LoadFieldsErr = new ApplicationException("Load Fields:" + err.Message);
                LoadFieldsErr.Source = "System";
                throw LoadFieldsErr;

            }
        }
        /// <summary>
        /// Load all fields from the input line using connection field information after Decrypting it
        /// if Encrytion is enabled and has been done to the file.
        /// </summary>
        /// <param name="Line">The line to load in and decrypt.</param>
        /// <param name="Decrypt">Set true if we need to first decrypt the line and false if we need to load as is.</param>
        public void LoadFields(string Line, bool Decrypt)
        {
            // With Decrypt true the line must be Base64 text produced by EncryptLine under the
            // same crypto settings.
            if (Decrypt) 
                LoadFields(DecryptLine(Line));
            else
                LoadFields(Line);
        }

        /// <summary>
        /// Delete the file specified by the profile name.
        /// </summary>
        /// <param name="ProfileName">File name with full path.</param>
        public void DeleteProfile(string ProfileName)
        {
            try
            {
                // File.Delete does not throw when the file is missing; other failures are
                // rewrapped with a Delete Profile prefix.
                File.Delete(ProfileName);
            }
            catch (Exception err)
            {
                ApplicationException DeleteProfileErr = new ApplicationException("Delete Profile:" + err.Message);
                DeleteProfileErr.Source = "System";
                throw DeleteProfileErr;
            }
        }

        /// <summary>
        /// Clone this connection with OUTConnection
        /// </summary>
        /// <param name="OUTConnection">The Connection to Clone to. </param>
        public void Clone(TMConnection OUTConnection)
        {
            // Copies settings through the public properties, so Delimiter and Quote pass through
            // their string forms; TempPath, SQLCreateTable, Permanent, OnTheFly and the keep-list
            // cache are not copied.
            OUTConnection.ColumnNamesInFirstLine = ColumnNamesInFirstLine;
            OUTConnection.ConnectionString = ConnectionString;
            OUTConnection.Count = Count;
            OUTConnection.DatabaseName = DatabaseName;
            OUTConnection.Delimiter = Delimiter;
            OUTConnection.Name = Name;
            OUTConnection.txtDescription = txtDescription;
            OUTConnection.Quote = Quote;
            OUTConnection.ServerName = ServerName;
            OUTConnection.SkipInvalidLine = SkipInvalidLine;
            OUTConnection.TableName = TableName;
            OUTConnection.Type = Type;
            OUTConnection.TMCFileEncoding = TMCFileEncoding;
            OUTConnection.TMCCryptoEnable = TMCCryptoEnable;
            OUTConnection.TMCCryptoIgnoreRead = TMCCryptoIgnoreRead;
            OUTConnection.TMCCryptoIgnoreWrite = TMCCryptoIgnoreWrite;
            OUTConnection.TMCCryptoPassPhrase = TMCCryptoPassPhrase;
            OUTConnection.TMCCryptoSaltValue = TMCCryptoSaltValue;
            OUTConnection.TMCCryptoHashAlgorithm = TMCCryptoHashAlgorithm;
            OUTConnection.TMCCryptoPasswordIterations = TMCCryptoPasswordIterations;
            OUTConnection.TMCCryptoInitVector = TMCCryptoInitVector;
            OUTConnection.TMCCryptoKeySize = TMCCryptoKeySize;
            // The target gets a new array of new TMField objects, so setting values on the clone's
            // fields leaves this connection's fields as they are.
            OUTConnection.FieldArray = new TMField[FieldArray.Length];

            TMField Field;
            int Index = 0;
            foreach (TMField Source in FieldArray)
            {
                Field = new TMField();
                // Each field is copied by looking up its name, so with duplicate names every copy
                // takes the first such field's values.
                CloneField(Source.Name, Field);
                OUTConnection.FieldArray[Index] = Field;
                // Appends to the target's Fields without clearing it, so a target that already had
                // fields ends up with both old and new entries there.
                OUTConnection.Fields.Add(Field);
                Index++;
            }
        }
        /// <summary>
        /// Clone a specific TMField in this connection to OUTField.
        /// </summary>
        /// <param name="FieldName">The name of the field in this connection we wish to clone.</param>
        /// <param name="OUTField">The field to clone to.</param>
        public void CloneField(string FieldName, TMField OUTField)
        {
            int Index;
            // Lookup is by exact name; a name not found throws Field Does not Exist.
            Index = FieldIndex(FieldName);
            if (Index < 0)
            {
                ApplicationException err = new ApplicationException("Field Does not Exist:" + FieldName);
                err.Source = "System";
                throw err;
            }
            OUTField.AllowNull = FieldArray[Index].AllowNull;
            OUTField.Default = FieldArray[Index].Default;
            OUTField.DefaultFlag = FieldArray[Index].DefaultFlag;
            OUTField.End = FieldArray[Index].End;
            OUTField.Keep = FieldArray[Index].Keep;
            OUTField.KeepIndex = FieldArray[Index].KeepIndex;
            OUTField.Length = FieldArray[Index].Length;
            OUTField.Name = FieldArray[Index].Name;
            OUTField.Report = FieldArray[Index].Report;
            OUTField.ReportIndex = FieldArray[Index].ReportIndex;
            OUTField.Start = FieldArray[Index].Start;
            // Copies the current Text as well as the layout; chrKeepBaseType is not copied.
            OUTField.Text = FieldArray[Index].Text;


        }

        /// <summary>
        /// Return the index of the Field in the Default Fields array.
        /// </summary>
        /// <param name="FieldName">Field Name as listed in the connection.</param>
        /// <returns>Index Number of the field.</returns>
        public int FieldIndex(string FieldName)
        {
            int Index = 0;

            // Case-sensitive linear search returning the zero-based position of the first match,
            // or -1 when none matches.
            foreach(TMField field in FieldArray)
            {
                if (field.Name == FieldName)
                    return Index;
                Index++;
            }
            return -1;
        }
        
        /// <summary>
        /// Get all fields in one string and rebuilt in the connection text, fix and delimited it would use field quote and delimiter if delimited.
        /// </summary>
        /// <returns>One full line based on the connection print layout specified.</returns>
        public string AllFieldsText()
        {
            StringBuilder retval = new StringBuilder();

            switch(Type.ToUpper())
            {
                case "FIX":
                    // Mirrors LoadFields: a single FIX field with SkipInvalidLine off is written
                    // as is, without padding or cutting.
                    if (intFieldCount == 1 && !SkipInvalidLine)
                        retval.Append(FieldArray[0].Text);
                    else
                    {
                        for( int i=0; i< intFieldCount ;i++)
                        {
                                // Each FIX field is padded with spaces or cut to its Length: with
                                // Length 5, abc becomes abc plus two spaces and abcdefg becomes
                                // abcde.
                                if (FieldArray[i].Text.Length < FieldArray[i].Length)
                                {
                                    retval.Append(FieldArray[i].Text);
                                    retval.Append(Convert.ToChar(" "), FieldArray[i].Length - FieldArray[i].Text.Length);
                                }
                                else
                                    retval.Append(FieldArray[i].Text.Substring(0, FieldArray[i].Length));
                        }
                    }
                    break;
                case "MSSQL":
                    // Every field, the last included, is followed by a tab; with WriteLine's
                    // newline this gives the tab-then-newline row end that Close passes to BULK
                    // INSERT.
                    for(int i=0;i< intFieldCount ;i++)
                        retval.Append (FieldArray[i].Text + "\t");
                    break;
                case "DELIMITED":
                    for( int i=0; i< intFieldCount ;i++)
                    {

                        // With no quote mode a value is wrapped in double quotes only if it
                        // contains the delimiter; Double and Single wrap every value; Disregard
                        // falls to the default and writes it raw.
                        switch (charQuote)
                        {
                            case ' ':
                                if (FieldArray[i].Text.IndexOf(Convert.ToString(charDelimiter)) >= 0)
                                    retval.Append("\"" + FieldArray[i].Text + "\"");
                                else
                                    retval.Append(FieldArray[i].Text);
                                break;
                            case '\"':
                                retval.Append("\"" + FieldArray[i].Text + "\"");
                                break;
                            case '\'':
                                retval.Append("'" + FieldArray[i].Text + "'");
                                break;

                            default:
                                retval.Append(FieldArray[i].Text);
                                break;
                        }

                        // The delimiter goes between values only, not after the last one.
                        if (i != intFieldCount - 1)
                            retval.Append(Convert.ToString(charDelimiter));
                    }
                    break;
            }
            // An unknown type yields an empty string.
            return retval.ToString();
        }




        /// <summary>
        /// Load available options from the xml resource for each field.
        /// </summary>
        /// <param name="INString">Comma delimited list of options</param>
        /// <param name="OUTBT">Effective options from the list</param>
        private void LoadBaseType(string INString, char[] OUTBT)
        {
            int Index = 0;
            int Comma = 0;

            // Parses a comma-separated list of decimal char codes into OUTBT: for 65,66,67 the
            // loop converts 65 and then 66, and the last statement converts 67, giving A, B and C.
            while (INString.IndexOf(",", Comma + 1) > 0)
            {
                // While Comma is still 0, the first value runs from the start of the string to the
                // first comma.
                if (Comma == 0)
                    OUTBT[Index] = Convert.ToChar(Convert.ToInt16(INString.Substring(0, INString.IndexOf(",", Comma))));
                else
                    OUTBT[Index] = Convert.ToChar(Convert.ToInt16(INString.Substring(Comma + 1, INString.IndexOf(",", Comma + 1) - Comma - 1)));

                Index++;
                Comma = INString.IndexOf(",", Comma + 1);
            }
            // Converts the value after the last comma found; Convert.ToInt16 limits each code to
            // 32767 and throws on empty or non-numeric text.
            OUTBT[Index] = Convert.ToChar(Convert.ToInt16(INString.Substring(Comma + 1, INString.Length - Comma - 1)));


        }

        /// <summary>
        /// Return characters that match the keep list.
        /// </summary>
        /// <param name="Index">The base type Index to TMConnection.</param>
        /// <param name="INString">The characters to validate.</param>
        /// <returns></returns>
        private string Keep(int Index, char[] INString)
        {
            StringBuilder sb = new StringBuilder();
            // Keeps, in order, only the chars that appear in the keep list at BaseTypes[Index]:
            // with a list of A, B and C, CAT becomes CA.
            for (int i = 0; i < INString.Length; i++)
            {
                bool boolDone = false;
                int j = 0;
                while (!boolDone && j < BaseTypes[Index].Length)
                {
                    if (BaseTypes[Index][j] == INString[i]) boolDone = true;
                    j++;
                }
                if (boolDone) sb.Append(INString[i]);
            }


            return sb.ToString();

        }

        #region Text File Handling Routines
        /// <summary>
        /// Open text file for either read or write.
        /// </summary>
        /// <param name="Read">Read (true) or Write (false)</param>
        public void Open(bool Read)
        {
            // Only records the mode; OpenFile does the work.
            boolRead = Read;
            OpenFile();
        }

        /// <summary>
        /// Open text file for either read or write.
        /// </summary>
        /// <param name="Read">Read (true) or Write (false)</param>
        /// <param name="ConnectionString">The physical file name.</param>
        public void Open(bool Read, string ConnectionString)
        {
            boolRead = Read;
            // This overload first replaces the file path or SQL connection string.
            strConnectionString = ConnectionString;
            OpenFile();
        }

        private void OpenFile()
        {

            // Recomputes ExpectedLineLength from the current fields, as LoadProfile does, so
            // layout changes made after loading apply to this session.
            ExpectedLineLength = 0;
            try
            {
                switch(strType.ToUpper())
                {
                    case "FIX":
                    case "DELIMITED":
                        foreach (TMField field in FieldArray)
                        {
                            if (strType.ToUpper() == "FIX")
                                ExpectedLineLength += field.Length;
                            else
                                ExpectedLineLength++;
                        }

                        boolEOF = false;
                        if (boolRead)
                        {
                            // StreamReader uses TMCFileEncoding but still honours a byte-order
                            // mark at the start of the file.
                            sr = new StreamReader(strConnectionString, TMCFileEncoding);

                            // EOF is true at once for an empty file, so a read loop tested on EOF
                            // does not start.
                            boolEOF = sr.EndOfStream;

 
                            // File size in bytes, compared with BytesProcessed as reading
                            // advances; both restart on each open.
                            FileInfo n = new FileInfo(strConnectionString);

                            TotalSizeInBytes = n.Length;
                            BytesProcessed = 0;
                        }
                        else
                        {
                            
                            // A header is due when an existing file is empty, or when no file
                            // exists and ColumnNamesInFirstLine is on; an existing non-empty file
                            // gets no header.
                            bool boolFileDontExist = false;
                            if (File.Exists(strConnectionString))
                            {
                                FileInfo fileinfo = new FileInfo(strConnectionString);
                                if (fileinfo.Length <= 0)
                                    boolFileDontExist = true;
                            }
                            else
                                boolFileDontExist = boolSkipFirstLine;
                                
                                

                            // Opens in append mode, so rows go after any existing content and a
                            // missing file is created.
                            stwr = new StreamWriter(strConnectionString, true, TMCFileEncoding);
                            // Headers are only written for DELIMITED files.
                            if (boolSkipFirstLine && strType.ToUpper() == "DELIMITED" && boolFileDontExist)
                            {
                                StringBuilder strBuilder = new StringBuilder();

                                for (int i = 0; i < intFieldCount; i++)
                                {
                                    // Header names are quoted by the same rules AllFieldsText uses
                                    // for values.
                                    switch (charQuote)
                                    {
                                        case ' ':
                                            if (FieldArray[i].Name.IndexOf(Convert.ToString(charDelimiter)) >= 0)
                                                strBuilder.Append("\"" + FieldArray[i].Name + "\"");
                                            else
                                                strBuilder.Append(FieldArray[i].Name);
                                            break;
                                        case '\"':
                                            strBuilder.Append("\"" + FieldArray[i].Name + "\"");
                                            break;
                                        case '\'':
                                            strBuilder.Append("'" + FieldArray[i].Name + "'");
                                            break;

                                        default:
                                            strBuilder.Append(FieldArray[i].Name);
                                            break;
                                    }

                                    if (i != intFieldCount - 1) strBuilder.Append(Convert.ToString(charDelimiter));
                                }

                                // The header is encrypted like data lines, so an encrypted file
                                // decrypts line by line.
                                if (TMCCryptoEnable && !TMCCryptoIgnoreWrite)
                                    stwr.WriteLine(EncryptLine(strBuilder.ToString()));
                                else
                                    stwr.WriteLine(strBuilder.ToString());
                            }

                        }
                        break;
                    case "MSSQL":
                        boolEOF = false;
                        if (boolRead)
                        {
                            SQLConn = new SqlConnection();
                            SQLConn.ConnectionString = strConnectionString;
                            SQLConn.Open();
                            command = new SqlCommand();
                            // Reads the whole table or view; the name is bracketed with any ]
                            // doubled, so Order]Lines becomes [Order]]Lines].
                            command.CommandText = "select * from [" + stTableName.Trim().Replace("]", "]]") + "]";
                            command.Connection = SQLConn;
                            //One hour timeout.
                            command.CommandTimeout = 3600;
                            reader = command.ExecuteReader();




                        }
                        else
                        {
                            // Rows for MSSQL go to a temporary text file named after the table,
                            // under TempPath or the system temp folder, with a separator added
                            // when missing; Close later bulk-loads it.
                            if (TempPath.Trim().Length == 0)
                                TempPath = Path.GetTempPath();
                            else
                            {
                                if (!TempPath.EndsWith(Path.DirectorySeparatorChar.ToString())) TempPath += Path.DirectorySeparatorChar;
                            }
                            // Overwrites any earlier file of that name; BULK INSERT in Close reads
                            // this path on the SQL Server side, so it has to be reachable from
                            // there.
                            stwr = new StreamWriter(TempPath + stTableName, false, TMCFileEncoding);
                            
                        }
                        break;

                    default:
                        // An unknown type sets EOF so read loops stop, then fails.
                        boolEOF = true;
                        ApplicationException OpenFileErr = new ApplicationException("Unknown Connection Type " + strType);
                        OpenFileErr.Source = "System";
                        throw OpenFileErr;
                }


            }
            catch (Exception err)
            {
                // Releases whatever this instance holds, including objects left from earlier
                // sessions, before rewrapping the error with an Open File prefix.
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (stwr != null)
                {
                    stwr.Close();
                    stwr.Dispose();
                }
                if (SQLConn != null)
                {
                    SQLConn.Close();
                    SQLConn.Dispose();
                }


                ApplicationException OpenFileErr = new ApplicationException("Open File:" + err.Message);
                OpenFileErr.Source = "System";
                throw OpenFileErr;


            }

        }
        /// <summary>
        /// Close file.
        /// </summary>
        public void Close()
        {
            StringBuilder sb;
            try
            {
                switch(strType.ToUpper())
                {
                    case "FIX":
                    case "DELIMITED":

                        // EOF is set in every branch, so a read loop ends after Close.
                        boolEOF = true;
                        // Closes the side chosen by the last Open; a null reader or writer is
                        // skipped.
                        if (boolRead)
                        {
                            if (sr != null)
                            {
                                sr.Close();
                                sr.Dispose();
                            }
                        }
                        else
                        {
                            if (stwr != null)
                            {
                                stwr.Close();
                                stwr.Dispose();
                            }
                        }

                        break;
                    case "MSSQL":
                        boolEOF = true;
                        if (boolRead)
                        {
                            // For reads the connection, command and reader are released;
                            // ReadNextLineParsed already calls Close when the rows run out.
                            SQLConn.Close();
                            SQLConn.Dispose();
                            command.Dispose();
                            reader.Close();
                            reader.Dispose();
                        }
                        else
                        {
                            // Closing the writer first flushes every row to the temporary file
                            // before SQL Server reads it.
                            stwr.Close();
                            stwr.Dispose();
                            SQLConn = new SqlConnection(strConnectionString);

                            SQLConn.Open();

                            // With SQLCreateTable on, the table is dropped if present and
                            // recreated from the layout; otherwise rows are added to the existing
                            // table.
                            if (SQLCreateTable)
                            {
                                sb = CreateSQLDDL();
                                command = new SqlCommand(sb.ToString(), SQLConn);
                                command.CommandTimeout = 3600;
                                command.ExecuteNonQuery();
                            }
                            else
                                command = new SqlCommand("", SQLConn);

                            command.CommandTimeout = 3600;
                            // Loads the temporary file into the database's dbo table, doubling ]
                            // in the bracketed names and ' in the quoted path.
                            command.CommandText = "BULK INSERT "
                                + (strSQLDatabase.Length > 0 ? "[" + strSQLDatabase.Replace("]", "]]") + "]" : strSQLDatabase)
                                + ".dbo.[" + stTableName.Replace("]", "]]") + "]";
                            command.CommandText += "FROM '" + (TempPath + stTableName).Replace("'", "''") + "'";
                            // Tab between fields and tab plus newline at row end, the format
                            // AllFieldsText writes for MSSQL.
                            command.CommandText += "WITH (FIELDTERMINATOR = '\\t',ROWTERMINATOR = '\\t\\n')";

                            command.ExecuteNonQuery();
                            command.Dispose();
                            SQLConn.Close();
                            SQLConn.Dispose();
                        }
                        break;
                    default:
                        boolEOF = true;
                        ApplicationException CloseErr = new ApplicationException("Unknown Connection Type " + strType);
                        CloseErr.Source = "System";
                        throw CloseErr;
                        
                }

            }
            catch (Exception err)
            {
                // Disposes the SQL objects on failure before rewrapping with a Close File prefix;
                // the temporary file stays on disk.
                if (command != null) command.Dispose();
                if (SQLConn != null) SQLConn.Dispose();

                ApplicationException CloseErr = new ApplicationException("Close File:" + err.Message);
                CloseErr.Source = "System";
                throw CloseErr;
            }
        }
        /// <summary>
        /// Read next line from text file.
        /// </summary>
        public void ReadNextLineParsed()
        {
            try
            {
                switch(strType.ToUpper())
                {
                    case "FIX":
                        // FIX reads one physical line per record.
                        line = sr.ReadLine();
                        if (line != null)
                        {
                            if (TMCCryptoEnable && !TMCCryptoIgnoreRead)
                                LoadFields(DecryptLine(line));
                            else
                                LoadFields(line);
                            // Progress counts characters plus 2 for a CRLF line end, so it
                            // estimates bytes and drifts for multi-byte encodings or LF-only
                            // files.
                            BytesProcessed += line.Length + 2;
                        }
                        else
                        {
                            // At end of file the reader is closed here, so the caller only needs
                            // to check EOF.
                            boolEOF = true;
                            sr.Close();
                            sr.Dispose();

                        }
                        break;
                    case "DELIMITED":
                        line = sr.ReadLine();
                        if (line != null)
                        {
                            //and we are not ignoring missing quotes
                            // we need to read the line fragment with a space between
                            if (charQuote != 'D')
                            {
                                ComposedLine.Length = 0;
                                ComposedLine.Append(line);
                                string RecordLines = line;
                                while (!IsLineComplete(ComposedLine.ToString(), charDelimiter, charQuote))
                                {
                                    line = sr.ReadLine();
                                    // At end of file an unclosed record is parsed as far as it was
                                    // read.
                                    if (line == null) break;
                                    RecordLines += Environment.NewLine + line;
                                    if (ComposedLine.Length > 0) ComposedLine.Append(" " + line); else ComposedLine.Append(line);
                                }
                                // InputLine gives the whole record as read, all its lines.
                                line = RecordLines;
                                // Decryption is applied to the joined text.
                                if (TMCCryptoEnable && !TMCCryptoIgnoreRead)
                                    LoadFields(DecryptLine(ComposedLine.ToString()));
                                else
                                    LoadFields(ComposedLine.ToString());
                                BytesProcessed += ComposedLine.Length + 2;
                            }
                            else
                            {
                                // In Disregard mode each physical line is one record.
                                if (TMCCryptoEnable && !TMCCryptoIgnoreRead)
                                    LoadFields(DecryptLine(line));
                                else
                                    LoadFields(line);
                                BytesProcessed += line.Length + 2;
                            }
                        }
                        else
                        {
                            boolEOF = true;
                            sr.Close();
                            sr.Dispose();
                        }
                        break;
                    case "MSSQL":
                        // For MSSQL each call advances the reader one row; the text passed to
                        // LoadFields is ignored there.
                        if (reader.Read())
                            LoadFields("SQL");
                        else
                        {
                            boolEOF = true;
                            // No more rows: Close releases the connection, command and reader.
                            Close();
                        }
                        break;

                    default:
                        boolEOF = true;
                        ApplicationException ReadLineErr = new ApplicationException("Unknown Connection Type " + strType);
                        ReadLineErr.Source = "System";
                        throw ReadLineErr;
                }


            }

            catch (Exception err)
            {


                // Every error is rewrapped, so a LoadFields failure reads Read Parsed Line:Load
                // Fields: followed by the original message.
                ApplicationException ReadLineErr = new ApplicationException("Read Parsed Line:" + err.Message);
                ReadLineErr.Source = "System";
                throw ReadLineErr;
            }
        }
        /// <summary>
        /// Write a line to the connection based on its field layout.
        /// </summary>
        public void WriteLineParsed()
        {

            try
            {
                switch (strType.ToUpper())
                {
                    case "FIX":
                    case "DELIMITED":
                        // Text rows are encrypted into one Base64 line when encryption is on and
                        // not bypassed for writes.
                        if (TMCCryptoEnable && !TMCCryptoIgnoreWrite)
                            stwr.WriteLine(EncryptLine(AllFieldsText()));
                        else
                            stwr.WriteLine(AllFieldsText());
                        break;

                    case "MSSQL":
                        // MSSQL rows go unencrypted to the temporary file that Close bulk-inserts.
                        stwr.WriteLine(AllFieldsText());
                        break;

                    default:
                        ApplicationException WriteLineErr = new ApplicationException("Unknown Connection Type " + strType);
                        WriteLineErr.Source = "System";
                        throw WriteLineErr;

                }
            }
            catch (Exception err)
            {
                // The writer is disposed on failure, so later writes in this session fail until
                // Open is called again.
                if (stwr != null) stwr.Dispose();

                ApplicationException WriteLineErr = new ApplicationException("Write Line Parsed:" + err.Message);
                WriteLineErr.Source = "System";
                throw WriteLineErr;
            }
        }
        /// <summary>
        /// Return a list of values split from a delimited line based on a delimiter and quote character.
        /// </summary>
        /// <param name="Line">Line to split.</param>
        /// <param name="Delimiter">The delimiter character.</param>
        /// <param name="INQuote">The quoting character.</param>
        /// <returns>List Fields</returns>
        private List<string> SplitDelimitedTextLine(string Line, char Delimiter, char INQuote)
        {

            List<string> Fields = new List<string>();

            // An empty line gives no values, so LoadFields sees a count of 0.
            if (Line.Length <= 0)
                return Fields;

            if (Line == null)
                return Fields;

            // Disregard mode is a plain Split on the delimiter: a,"b,c" gives a, "b and c" with
            // the quotes kept.
            if (INQuote == 'D')
            {
                try
                {
                    string[] SplitString = Line.Split(Delimiter);
                    for (int i = 0; i < SplitString.Length; i++)
                        Fields.Add(SplitString[i]);
                    return Fields;
                }
                catch (Exception err)
                {

                    ApplicationException SplitErr = new ApplicationException("Split Delimited Line:" + err.Message);
                    SplitErr.Source = "System";
                    throw SplitErr;
                }
            }

            // The quote char is a single quote only in Single mode; None and Double both use the
            // double quote.
            char Quote = Convert.ToChar("\"");
            if (INQuote == Convert.ToChar("'")) Quote = Convert.ToChar("'");

            // boolNoQuote is true while reading an unquoted field; iStatus flips on each quote
            // inside a quoted field, and 0 after a quote means that quote can close the field;
            // boolLastAdded records that the last field was already added.
            bool boolNoQuote = true;
            bool boolIgnoreEOL = false;
            bool boolLastAdded = false;
            bool boolDone = false;

            int Position = 0;
            int PosChar = 0;

            StringBuilder sb = new StringBuilder("", 10000);

            int iStatus = 0;

            //If we start with a quote we means we are not skipping
            if(Line[Position] == Quote )
            {
                boolNoQuote=false;
                Position++;
                iStatus = 1;
            }

            // Index of the last char, used by the loop's end test.
            int MaxPosition = Line.Length - 1;
            
                
            try
            {
                while (!boolDone)
                {
                    if (boolNoQuote)
                    {
                        // we still haven't got a quote and we have to parse it…
                        //if it is not a quote, we are here because we are ignoring the lack of quote.
                        if (Line[Position] == Delimiter)
                        {

                            Fields.Add(sb.ToString());
                            sb.Length = 0;
                            

                            Position++;
                            //Count Fields
                            PosChar++;
                                                        
                            boolIgnoreEOL = true;
                            // do we have another quote
                            if (Position < Line.Length)
                                if (Line[Position] == Quote)
                                {
                                    Position++;
                                    boolNoQuote = false;
                                    iStatus = 1;
                                }
                        }
                        else
                        {
                            if (Position + 1 < Line.Length)
                            {
                                // A quote followed by the delimiter also ends an unquoted field,
                                // and the next field is then read in quoted mode.
                                if ((Line[Position] == Quote) && (Line[Position + 1] == Delimiter))
                                {
                                    Fields.Add(sb.ToString());
                                    sb.Length = 0;
                                    Position += 2;
                                    //Count Fields
                                    PosChar++;
                                    boolNoQuote = false;
                                    boolIgnoreEOL = true;
                                }
                                else
                                {
                                    sb.Append(Line[Position]);
                                    Position++;
                                    boolIgnoreEOL = false;
                                }
                            }
                            else
                            {
                                sb.Append(Line[Position]);
                                Position++;
                                boolIgnoreEOL = false;

                            }
                        }
                    }
                    else
                    {
                        // we got the quote, keep until the delimiter is found, an ending quote followed by a delimiter, 
                        // the other quote is searched than to the delimiter
                        if (Line[Position] == Quote)
                        {
                            // Each quote toggles iStatus, so after an opening quote the next quote
                            // sets it to 0 and a doubled quote sets it back to 1.
                            if (iStatus == 1)
                                iStatus = 0;
                            else
                                iStatus = 1;
                        }
                        // A quoted field ends at a quote that leaves iStatus at 0 and is followed
                        // by the delimiter or is the last char. For "a,b",c the inner comma is
                        // copied, the quote before the second comma closes the value a,b, and c is
                        // then read unquoted.
                        if ((((Position + 1 < Line.Length) && (Line[Position] == Quote) && (Line[Position + 1] == Delimiter)) || ((Line[Position] == Quote) && (Position + 1 >= Line.Length))) && iStatus == 0)
                        {
                            Fields.Add(sb.ToString());

                            // A closing quote at the very end adds the last field here, so it is
                            // not added again after the loop.
                            if (Line[Position] == Quote && Position + 1 >= Line.Length)
                                boolLastAdded = true;

                            else
                            {
                                // Skips the closing quote and the delimiter; if that reaches the
                                // end, the loop finishes in unquoted mode and adds an empty last
                                // value, so "a", gives a and an empty string.
                                sb.Length = 0;
                                Position += 2;
                                PosChar++;
                                boolIgnoreEOL = true;

                                if (Line.Length < Position)
                                    boolLastAdded = true;
                                else
                                {

                                    if (MaxPosition <= Position)
                                    {
                                        boolNoQuote = true;
                                    }
                                    else
                                    {
                                        // A quote right after the delimiter keeps the next field
                                        // in quoted mode with iStatus back in the open state.
                                        if (Line[Position] == Quote)
                                        {
                                            Position += 1;
                                            boolNoQuote = false;
                                            iStatus = 1;
                                        }
                                        else
                                            boolNoQuote = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other char, including a doubled quote, is copied, so "a""b"
                            // yields a""b with both inner quotes kept.
                            sb.Append(Line[Position]);
                            Position++;

                            boolIgnoreEOL = false;

                        }
                    }
                    // Parsing stops past the last char or, in quoted mode, when only the last char
                    // remains; for a line ending in a closing quote that char is the quote, which
                    // is then not copied.
                    if( Position > MaxPosition || !(Position + 1 <= MaxPosition || boolNoQuote))
                        boolDone = true;
                    else
                    { 
                        // A newline char inside the line also ends parsing.
                        if (Line[Position] == Convert.ToChar("\n") )
                            boolDone = true;
                    }


                }
                // Adds the field still in the buffer unless a closing quote at the end already
                // added it.
                if (!boolLastAdded) Fields.Add(sb.ToString());

                }
            catch (Exception err)
            {
                ApplicationException SplitErr = new ApplicationException("Split Delimited Line:" + err.Message);
                SplitErr.Source = "System";
                throw SplitErr;
            }
            return Fields;
            
        }
#endregion

        /// <summary>
        /// Creates Field Collection based on a delimited file. The delimiter and quote character need to be set first.
        /// </summary>
        /// <param name="NamesInLine">Indicate if field names are in the first line.</param>   
        public void LoadFieldsFromDelimitedLine(bool NamesInLine)
        {
            int Index = 0;
            string FieldName = "";
            string line;
            List<string> ParsedFields = new List<string>();

            try {
                // Reads the file at ConnectionString with the current Delimiter and Quote, which
                // have to be set first; empty lines before the first text line are skipped.
                sr = new StreamReader(strConnectionString, TMCFileEncoding);
                line = sr.ReadLine();
                while (line == string.Empty && line != null) line = sr.ReadLine();
                // A file with no non-empty line fails with File is invalid or empty.
                if (line == null)
                {
                    ApplicationException LoadDelimitedLineErr = new ApplicationException("File is invalid or empty.");
                    LoadDelimitedLineErr.Source = "System";
                    throw LoadDelimitedLineErr;
                }

                // Only this first line decides the field count; later lines are not read.
                ParsedFields = SplitDelimitedTextLine(line, charDelimiter, charQuote);
                Fields.Clear();
                // Replaces the layout: FieldArray, Fields and the count all describe the new
                // fields, which start with TMField's initial Length and other settings.
                FieldArray = new TMField[ParsedFields.Count];
                intFieldCount = ParsedFields.Count;
                foreach (string myField in ParsedFields)
                {
                    TMField myFld = new TMField();
                    // With NamesInLine, values become names and an empty value falls back to FIELD
                    // plus its index; without it every field is named that way, so id,,name gives
                    // id, FIELD1 and name.
                    if (NamesInLine)
                    {
                        if (ParsedFields[Index] != string.Empty)
                            FieldName = ParsedFields[Index];
                        else
                            FieldName = "FIELD" + Index.ToString();
                    }
                    else
                        FieldName = "FIELD" + Index.ToString();

                    myFld.Name = FieldName;
                    Fields.Add(myFld);
                    FieldArray[Index] = myFld;
                    Index++;
                }
                sr.Close();
                sr.Dispose();
            }
            catch (Exception err)
            {
                // Closes the reader and rewraps the error with a Load Fields From File prefix.
                if (sr != null) sr.Close();
                ApplicationException LoadDelimitedLineErr = new ApplicationException("Load Fields From File:" + err.Message);
                LoadDelimitedLineErr.Source = "System";
                throw LoadDelimitedLineErr;
            }

        }
        /// <summary>
        /// Return the text from the field based on the specified name, NOT TOO FAST. Loop to find the field.
        /// </summary>
        /// <param name="FieldName">Field Name.</param>
        /// <returns>The value of the field</returns>
        public string RetriveFieldValueByName(string FieldName)
        {
            int i = 0;
            bool boolDone = false;
            string retval = "";

            // Returns the Text of the first exact-name match, or an empty string when none
            // matches, which looks the same as an empty value.
            while (!boolDone && i < FieldArray.Length)
            {
                if (FieldArray[i].Name == FieldName)
                {
                    retval = FieldArray[i].Text;
                    boolDone = true;
                }
                i++;
            }


            return retval;
        }

        /// <summary>
        /// Returns the TMField matching the specified name.
        /// </summary>
        /// <param name="FieldName">The name of the field to return.</param>
        /// <returns>the TMField</returns>
        public TMField RetriveFieldByName(string FieldName)
        {
            int i = 0;
            bool boolDone = false;

            // Returns the first exact-name match, or null when none matches.
            while (!boolDone && i < FieldArray.Length)
            {
                if (FieldArray[i].Name == FieldName)
                {
                    boolDone = true;
                    return FieldArray[i];
                }
                i++;
            }

            return null;
        }
        /// <summary>
        /// Check if the field with specified name exists, NOT TOO FAST. Loop to find the field.
        /// </summary>
        /// <param name="FieldName">Field Name.</param>
        /// <returns>True if field exists otherwise false</returns>
        public bool FieldExist(string FieldName)
        {
            int i = 0;
            bool boolDone = false;

            // Exact, case-sensitive comparison, as in FieldIndex.
            while (!boolDone && i < FieldArray.Length)
            {
                if (FieldArray[i].Name == FieldName)
                {
                    return true;
                }
                i++;
            }


            return false;
        }
        /// <summary>
        /// Recalculates the beginning and ending position for fields based on their direction, great for fix and delimited. 
        /// </summary>
        public void RecalculateFieldsStartEnd()
        {
            int start = 1;
            int end = 0;
            int myLength = 0;

            // Lays fields end to end with one-based inclusive positions: lengths 3, 5 and 2 give
            // 1-3, 4-8 and 9-10.
            foreach (TMField field in FieldArray)
            {
                myLength = field.Length;
                end = start + myLength - 1;
                field.Start = start;
                field.End = end;
                start = start + myLength;
            }
        }
        /// <summary>
        /// Set the text of the field by its name.
        /// </summary>
        /// <param name="FieldName">The Field Name.</param>
        /// <param name="Value">Text to asssign.</param>
        public void SetFieldValueByName(string FieldName, string Value)
        {
            int i = 0;
            bool boolDone = false;
            // Sets only the first field with that exact name; an unknown name changes nothing and
            // raises no error.
            while (!boolDone && i < FieldArray.Length)
            {
                if (FieldArray[i].Name == FieldName)
                {
                    FieldArray[i].Text = Value;
                    boolDone = true;
                }
                i++;
            }
        }
#region Encryption / Decryption of text lines from files

        /// <summary>
        /// Encrypt a line based on TMConnection crypto properties.
        /// </summary>
        /// <param name="INText">Text to encrypt.</param>
        /// <returns>The entrypted Text.</returns>
        public string EncryptLine(string INText)
        {
            // IV and salt are taken as the ASCII bytes of their strings; the IV has to match
            // Rijndael's block size, 16 bytes by default, or CreateEncryptor throws.
            byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes(TMCCryptoInitVector);
            byte[] saltValueBytes = System.Text.Encoding.ASCII.GetBytes(TMCCryptoSaltValue);
            // The plaintext is encoded as UTF-8 whatever TMCFileEncoding is.
            byte[] TextBytes = System.Text.Encoding.UTF8.GetBytes(INText);

            // PasswordDeriveBytes stretches the pass phrase with the salt, the named hash and the
            // iteration count, and TMCCryptoKeySize / 8 bytes are taken as the key, so 256 gives
            // 32 bytes.
            PasswordDeriveBytes password = new PasswordDeriveBytes
               (TMCCryptoPassPhrase, saltValueBytes, TMCCryptoHashAlgorithm, TMCCryptoPasswordIterations);

            byte[] keyBytes = password.GetBytes(TMCCryptoKeySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            // CBC with the default PKCS7 padding; each line is encrypted on its own with the same
            // key and IV.
            symmetricKey.Mode = CipherMode.CBC;

            ICryptoTransform encryptor = symmetricKey.CreateEncryptor
                (keyBytes, initVectorBytes);

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream
                (memoryStream, encryptor, CryptoStreamMode.Write);


            cryptoStream.Write(TextBytes, 0, TextBytes.Length);

            // Flushing the final block writes the padding, which completes the ciphertext before
            // it is read out.
            cryptoStream.FlushFinalBlock();

            byte[] cipherTextBytes = memoryStream.ToArray();

            memoryStream.Close();
            cryptoStream.Close();



            // Base64 keeps the ciphertext on one text line, so an encrypted file keeps one line
            // per record.
            string cipherText = Convert.ToBase64String(cipherTextBytes);
            return cipherText;
        }
        /// <summary>
        /// Decrypt a line based on the TMConnection crypto properties.
        /// </summary>
        /// <param name="INText">Specified encrypted text to decrypt.</param>
        /// <returns>The decrypted text.</returns>
        public string DecryptLine(string INText)
        {
            byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes(TMCCryptoInitVector);
            byte[] saltValueBytes = System.Text.Encoding.ASCII.GetBytes(TMCCryptoSaltValue);
            // Input has to be Base64; other text throws FormatException.
            byte[] TextBytes = Convert.FromBase64String(INText);

            // Derives the key the same way as EncryptLine, so every crypto property has to match
            // those used when encrypting.
            PasswordDeriveBytes password = new PasswordDeriveBytes
               (TMCCryptoPassPhrase, saltValueBytes, TMCCryptoHashAlgorithm, TMCCryptoPasswordIterations);

            byte[] keyBytes = password.GetBytes(TMCCryptoKeySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;

            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            MemoryStream memoryStream = new MemoryStream(TextBytes);
            CryptoStream cryptoStream = new CryptoStream
               (memoryStream, decryptor, CryptoStreamMode.Read);

            // Plaintext is never longer than its ciphertext, so a buffer of the ciphertext's size
            // holds it; decryptedByteCount gives the real length.
            byte[] plainTextBytes = new byte[TextBytes.Length];

            int decryptedByteCount = cryptoStream.Read
               (plainTextBytes, 0, plainTextBytes.Length);

            memoryStream.Close();
            cryptoStream.Close();
            // Decoded as UTF-8 to match EncryptLine.
            string plainText = System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
            return plainText;
        }
        /// <summary>
        /// Encrypt the file specified in th connection profile.
        /// </summary>
        public void Encrypt()
        {
            try
            {
                // Each line is encrypted into a temporary file next to the original, the original
                // is deleted and the temporary file is renamed into its place; an existing file
                // with that temporary name is overwritten.
                string stringtempFile = TemporaryFileName(strConnectionString);


                sr = new StreamReader(strConnectionString, TMCFileEncoding);

                stwr = new StreamWriter(stringtempFile, false, TMCFileEncoding);


                line = sr.ReadLine();
                while (line != null)
                {
                    stwr.WriteLine(EncryptLine(line));
                    line = sr.ReadLine();
                }
                sr.Close();
                stwr.Close();
                sr.Dispose();
                stwr.Dispose();
                FileInfo destfile = new FileInfo(strConnectionString);
                // If an error happens before this step the original file is unchanged.
                destfile.Delete();
                FileInfo sourcefile = new FileInfo(stringtempFile);
                sourcefile.MoveTo(strConnectionString);
            }
            catch (Exception err)
            {
                // Closes both streams before rewrapping the error.
                if (sr != null) sr.Close();
                if (stwr != null) stwr.Close();
                ApplicationException EncryptErr = new ApplicationException("Load Fields From File:" + err.Message);
                EncryptErr.Source = "System";
                throw EncryptErr;
            }

        }
        /// <summary>
        /// Encrypt the file specified by the file name.
        /// NOTE: empty specified file name may result in an exception.
        /// </summary>
        /// <param name="FileName">The file name with full path to encrypt.</param>
        public void Encrypt(string FileName)
        {
            try
            {
                // Same steps as Encrypt(), on the given file instead of ConnectionString.
                string stringtempFile = TemporaryFileName(FileName);
                sr = new StreamReader(FileName, TMCFileEncoding);


                stwr = new StreamWriter(stringtempFile, false, TMCFileEncoding);


                line = sr.ReadLine();
                while (line != null)
                {
                    stwr.WriteLine(EncryptLine(line));
                    line = sr.ReadLine();
                }
                sr.Close();
                stwr.Close();
                sr.Dispose();
                stwr.Dispose();
                FileInfo destfile = new FileInfo(FileName);
                destfile.Delete();
                FileInfo sourcefile = new FileInfo(stringtempFile);
                sourcefile.MoveTo(FileName);
            }
            catch (Exception err)
            {
                if (sr != null) sr.Close();
                if (stwr != null) stwr.Close();
                ApplicationException EncryptErr = new ApplicationException("Load Fields From File:" + err.Message);
                EncryptErr.Source = "System";
                throw EncryptErr;
            }

        }
        /// <summary>
        /// Decrypt the file specified in the connection profile
        /// </summary>
        public void Decrypt()
        {
            try
            {
                // Same replace-through-a-temporary-file steps as Encrypt, with DecryptLine applied
                // to each line, so every line must be an EncryptLine result.
                string stringtempFile = TemporaryFileName(strConnectionString);

                sr = new StreamReader(strConnectionString, TMCFileEncoding);

                stwr = new StreamWriter(stringtempFile, false, TMCFileEncoding);


                line = sr.ReadLine();
                while (line != null)
                {
                    stwr.WriteLine(DecryptLine(line));
                    line = sr.ReadLine();
                }
                sr.Close();
                stwr.Close();
                sr.Dispose();
                stwr.Dispose();
                FileInfo destfile = new FileInfo(strConnectionString);
                destfile.Delete();
                FileInfo sourcefile = new FileInfo(stringtempFile);
                sourcefile.MoveTo(strConnectionString);
            }
            catch (Exception err)
            {
                if (sr != null) sr.Close();
                if (stwr != null) stwr.Close();
                ApplicationException DecryptErr = new ApplicationException("Load Fields From File:" + err.Message);
                DecryptErr.Source = "System";
                throw DecryptErr;
            }

        }
        /// <summary>
        /// Decrypt the file specified by the file name.
        /// NOTE: empty specified file name may result in an exception.
        /// </summary>
        /// <param name="FileName">The file name to decrypt.</param>
        public void Decrypt(string FileName)
        {
            try
            {
                // Same steps as Decrypt(), on the given file.
                string stringtempFile = TemporaryFileName(FileName);

                sr = new StreamReader(FileName, TMCFileEncoding);

                stwr = new StreamWriter(stringtempFile, false, TMCFileEncoding);


                line = sr.ReadLine();
                while (line != null)
                {
                    stwr.WriteLine(DecryptLine(line));
                    line = sr.ReadLine();
                }
                sr.Close();
                stwr.Close();
                sr.Dispose();
                stwr.Dispose();
                FileInfo destfile = new FileInfo(FileName);
                destfile.Delete();
                FileInfo sourcefile = new FileInfo(stringtempFile);
                sourcefile.MoveTo(FileName);
            }
            catch (Exception err)
            {
                if (sr != null) sr.Close();
                if (stwr != null) stwr.Close();
                ApplicationException DecryptErr = new ApplicationException("Load Fields From File:" + err.Message);
                DecryptErr.Source = "System";
                throw DecryptErr;
            }

        }
#endregion

#region Utilities or private methods
        private string TemporaryFileName(string OriginalFileName)
        {
            string stringtempFile="";

            // data.txt becomes data.bak, a name ending in bak such as data.bak becomes data.ba1 so
            // the temporary file differs from the source, and data with no extension becomes
            // data.bak.
            if (Path.GetExtension(OriginalFileName).Length > 0)
            {
                if (!OriginalFileName.ToUpper().EndsWith("BAK"))
                    stringtempFile = Path.ChangeExtension(OriginalFileName, ".bak");
                else
                    stringtempFile = Path.ChangeExtension(OriginalFileName, ".ba1");

            }
            else
                stringtempFile = OriginalFileName + ".bak";

            return stringtempFile;
        }

        private StringBuilder CreateSQLDDL()
        {
            StringBuilder sb = new StringBuilder();
            switch(Type.ToUpper())
            {
                // Builds a drop-if-exists followed by CREATE TABLE with one nullable varchar
                // column per field, sized by its Length and in field order; other types give an
                // empty builder.
                case "MSSQL":

                    // First drop the table if it exists
                    sb.Append("if exists (select * from dbo.sysobjects where id = object_id(N'[");
                    // Inside the N'...' literal both ] and ' are doubled; in the bracketed names
                    // only ] is.
                    sb.Append(stTableName.Replace("]", "]]").Replace("'", "''"));
                    sb.Append("]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
                    sb.Append("drop table [");
                    sb.Append(stTableName.Replace("]", "]]"));
                    sb.Append("]");
                    sb.Append("CREATE TABLE [" + stTableName.Replace("]", "]]") + "] (");
                    for (int i = 0; i < FieldArray.Length; i++)
                    {
                        sb.Append("[");
                        sb.Append(FieldArray[i].Name.Replace("]", "]]"));
                        sb.Append("] [varchar] (");
                        // Fields Id of length 5 and Name of length 30 give [Id] [varchar] (5)
                        // null,[Name] [varchar] (30) null.
                        sb.Append(FieldArray[i].Length);
                        sb.Append(") null");
                        if (i != FieldArray.Length - 1) sb.Append(",");
                    }
                    sb.Append(")\n");
                    break;
            }

            return sb;
        }

        private bool IsLineComplete(string INLine, char INDelimiter, char INQuote)
        {
            // Empty text counts as complete, so a blank line is a record of its own.
            if (INLine.Length <= 0) return true;
            if (INLine == null) return true;
            char Quote = Convert.ToChar("\"");
            // The quote char is chosen as in SplitDelimitedTextLine.
            if (INQuote == Convert.ToChar("'")) Quote = Convert.ToChar("'");

            bool boolInQuote = false;

            char[] chrArr = INLine.ToCharArray();

            int i = 0;

            int iStatus = 0;
            while (i < chrArr.Length)
            {
                if (!boolInQuote)
                {
                    // Outside quotes, a quote opens a quoted field only at the start or right
                    // after the delimiter; quotes elsewhere are ordinary chars.
                    if (i > 0)
                    {
                        if ((chrArr[i] == Quote) && (chrArr[i - 1] == INDelimiter))
                            boolInQuote = true;
                    }
                    else
                    {
                        if (chrArr[i] == Quote)
                            boolInQuote = true;
                    }
                    // Reset to 1 on each unquoted char, so a field opened on this char starts in
                    // the open state.
                    iStatus = 1;
                }
                else
                {

                    if (chrArr[i] == Quote)
                    {
                        // Inside quotes each quote toggles iStatus, as in the splitter.
                        if (iStatus == 1) iStatus = 0; else iStatus = 1;
                    }
                    if (iStatus == 0)
                    {
                        // A quote leaving iStatus at 0 closes the field when the delimiter follows
                        // it or it is the last char, so 1,"abc is incomplete and 1,"abc",2 is
                        // complete.
                        if (i < chrArr.Length - 1)
                        {
                            if ((chrArr[i] == Quote) && (chrArr[i + 1] == INDelimiter))
                                boolInQuote = false;
                        }
                        else
                        {
                            if (chrArr[i] == Quote)
                                boolInQuote = false;
                        }

                    }
                }
                i++;
            }
            // Complete means no quoted field is still open.
            return !boolInQuote;
        }
#endregion


        #endregion




    }

}
