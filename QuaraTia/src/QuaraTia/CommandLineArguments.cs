/*
 * Parses command-line tokens of the form NAME:value into a server name, an ordered list of
 * database names, a document GUID, a document key and an authentication mode. The constructor and
 * Parse(string[]) both store the array and then call Parse(), which walks every argument; the
 * getters only report what parsing has set. Fields are not reset between parses, so a name missing
 * from a later list keeps its earlier value. Names match case-insensitively, and unknown names or
 * tokens without a usable colon are ignored.
 */
using System ;

namespace QuaraTia
{
    /// <summary>
    /// This class encapsulates arguments used at the command line
    /// </summary>
    public class CommandLineArguments
    {
        #region Menber Data
        private string[]  args ;     //container for command line args
        private string    strServer  = "";
        /// <summary>
        /// -1 means not given or not recognised, 0 means Windows and 1 means SQL.
        /// </summary>
        private int       intAuth    = -1 ;
        /// <summary>
        /// Stays null until a DB token is parsed.
        /// </summary>
        private string[]  strDBs     ;
        private string    strDocGUID ;
        private string    strDocKey ;
        #endregion

        #region Propierties

        /// <summary>
        /// Argument List
        /// </summary>
        public string[] ArgList
        {
            // Only stores the array; Parse() must be called afterwards for the getters to change.
            set => args = value ;
        }
        
        /// <summary>
        /// Authentication Mode
        /// </summary>
        public int Authentication
        {
            get => intAuth ;
        }

        /// <summary>
        /// Server Name
        /// </summary>
        public string Server
        {
            get => strServer ;
        }

        /// <summary>
        /// Array of databases (In order)
        /// </summary>
        public string[] DBs
        {
            get => strDBs ;
        }

        /// <summary>
        /// Document guid
        /// </summary>
        public string DocGUID
        {
            get => strDocGUID ;
        }

        /// <summary>
        /// Document key
        /// </summary>
        public string DocKey
        {
            get => strDocKey ;
        }

        #endregion

        #region APIs

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ArgList">Command line arguments</param>
        public CommandLineArguments(string[] ArgList)
        {
            args = ArgList ;
            Parse() ;
        }
        
        /// <summary>
        /// Parses the argument list for certain tokens
        /// </summary>
        /// <param name="ArgList"></param>
        public void Parse(string[] ArgList)
        {
            args = ArgList;
            Parse() ;
        }

        public void Parse()
        {
            #region Var
            string strItem;
            string strTemp;
            #endregion

            #region Processing
            try
            {
                // A null args array makes this loop throw, and the catch below rethrows that
                // exception.
                foreach (string strArg in args)
                {
                    // Needs a colon at index 1 or later with at least one character after it, so
                    // "DB:" and ":x" are skipped. Only the first colon splits, so
                    // "SERVER:host:1433" sets the server to "host:1433".
                    if (strArg.IndexOf(':') >= 1 && strArg.Length - 1 != strArg.IndexOf(':'))
                    {
                        strItem = strArg.ToUpper().Substring(0, strArg.IndexOf(':'));

                        switch (strItem.Trim())
                        {
                            case "SERVER":
                                strServer = strArg.Substring(strArg.IndexOf(':') + 1).Trim();
                                break;
                            case "DB":
                                // Unlike the other values this one is not trimmed: "DB:a, b" gives
                                // "a" and " b", kept in the order they were typed.
                                strDBs = strArg.Substring(strArg.IndexOf(':') + 1).Split(',');
                                break;
                            case "DGUID":
                                strDocGUID = strArg.Substring(strArg.IndexOf(':') + 1).Trim();
                                break;
                            case "DKEY":
                                strDocKey  = strArg.Substring(strArg.IndexOf(':') + 1).Trim() ;
                                break;

                            case "AUTHENTICATION":
                                // The value is upper-cased, so "Windows" and "sql" both match; any
                                // other value sets -1, overriding an earlier valid token.
                                strTemp = strArg.Substring(strArg.IndexOf(':') + 1).Trim().ToUpper();
                                switch(strTemp)
                                {
                                    case "WINDOWS":
                                                     intAuth = 0 ;
                                                   break ;
                                    case "SQL":
                                                    intAuth = 1 ;
                                                   break ;
                                    default :
                                                    intAuth = -1;
                                                     break ;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex ;
            }
            #endregion
        }

        #endregion
    }
}
