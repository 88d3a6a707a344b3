using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;

namespace NorreLix
{
    /// <summary>
    /// Handles the Horizontal Splitting Capabilities of the Engine
    /// Creates all files needed based on the filters derived from
    /// the output of the TMQL Statement
    /// </summary>
    public class TMHSplitTemp
    {
        List<string> SingleValues = new List<string>();
        List<int> Counters = new List<int>();
        List<StreamWriter> HSplitStreamWriter = new List<StreamWriter>();
        string strHeader = "";
        bool blContainsHeader = false;

        DataTable dtHSplitTable = new DataTable();
        DataTable dtFileComponents = new DataTable();

        int NoFields = 0;
        string FileNameStartsWith = "";
        string FileExtension = "";
        string Plus = "_";
        bool Single = false;
        DataRow myRow;

        /// <summary>
        /// SplitTemp object's constructor based on TMQLParser object.
        /// </summary>
        /// <param name="TMQLStatement">TMQL Parser Statement</param>
        public TMHSplitTemp(TMQLParser TMQLStatement)
        {
            // The connection string is read as the input file path; outputs sit beside it, e.g.
            // C:\in\data.csv gives prefix C:\in\data_ and extension .csv.
            FileInfo TempInfoFile = new FileInfo(TMQLStatement.Connection.ConnectionString);
            FileExtension = TempInfoFile.Extension.Trim();
            FileNameStartsWith = TempInfoFile.FullName.Substring(0, TempInfoFile.FullName.Length - TempInfoFile.Extension.Length) + Plus;

            if (TMQLStatement.Output.Count > 1)
            {
                DataColumn[] newColumn = new DataColumn[TMQLStatement.Output.Count];
                int i = 0;
                foreach (TMOutput o in TMQLStatement.Output)
                {
                    newColumn[i] = new DataColumn();
                    newColumn[i].DataType = System.Type.GetType("System.String");
                    newColumn[i].ReadOnly = false;
                    if (o.INFieldName.Trim().Length > 0)
                        newColumn[i].ColumnName = o.INFieldName;
                    else
                        newColumn[i].ColumnName = "FIELD" + i.ToString();
                    // A name already taken (a field split on twice, or a FIELDn name) is left to the
                    // table to make unique; the values are read by position.
                    if (dtHSplitTable.Columns.Contains(newColumn[i].ColumnName)) newColumn[i].ColumnName = "";
                    dtHSplitTable.Columns.Add(newColumn[i]);
                    i++;
                }

                NoFields = i;
                Single = false;
            }
            else
            {
                NoFields = 1;
                Single = true;
            }

            DataColumn newColumn2 = new DataColumn();
            newColumn2.DataType = System.Type.GetType("System.String");
            newColumn2.ReadOnly = false;
            newColumn2.ColumnName = "File Name";
            dtFileComponents.Columns.Add(newColumn2);
            newColumn2 = new DataColumn();
            newColumn2.DataType = System.Type.GetType("System.String");
            newColumn2.ReadOnly = false;
            newColumn2.ColumnName = "No. Lines";
            dtFileComponents.Columns.Add(newColumn2);
        }

        /// <summary>
        /// Returns a datatable with the names and number of lines
        /// per file created
        /// </summary>
        public DataTable FileComponents
        {
            get
            {
                int i = 0;
                int j = 0;
                string FileCreated;

                // Output order follows creation order, and Counters shares that index with
                // SingleValues and the table rows.
                // The rows are built afresh on every read, so reading the property twice lists
                // each file once.
                dtFileComponents.Rows.Clear();
                if (NoFields == 1)
                {   while (i < SingleValues.Count)
                    {                        
                        myRow = dtFileComponents.NewRow();
                        myRow[0] = FileNameStartsWith + SingleValues[i] + FileExtension;
                        myRow[1] = Counters[i].ToString();
                        dtFileComponents.Rows.Add(myRow);
                        i++;
                    }
                }
                else
                {
                    FileCreated = "";
                    while (i < dtHSplitTable.Rows.Count)
                    {
                        j = 0;
                        // Multi-field names join the values with underscores, e.g. EU and 2010
                        // give data_EU_2010.csv, matching the name built in GetStreamWriter.
                        FileCreated = FileNameStartsWith;
                        while (j < dtHSplitTable.Columns.Count)
                        {
                            if (j > 0)
                                FileCreated += Plus;
                            FileCreated += (string)dtHSplitTable.Rows[i][j];
                            j++;
                        }

                        myRow = dtFileComponents.NewRow();
                        myRow[0] = FileCreated + FileExtension;
                        myRow[1] = Counters[i].ToString();
                        dtFileComponents.Rows.Add(myRow);
                        i++;
                    }
                }

                return dtFileComponents;
            }
        }

        /// <summary>
        /// Gets and sets the header of the INPUT file
        /// </summary>
        public string Header
        {
            set
            {
                strHeader = value;
            }
            get
            {
                return strHeader;
            }
        }

        /// <summary>
        /// Gets and sets a boolean flag indicating whether the INPUT file
        /// contains a header.
        /// </summary>
        public Boolean ContainsHeader
        {
            set
            {
                blContainsHeader = value;
            }
            get
            {
                return blContainsHeader;
            }
        }

        /// <summary>
        /// Gets the StreamWriter matching the values of the current row,
        /// creating a new output file when the values are new.
        /// </summary>
        /// <param name="INRow">List of the values of the split fields for the current row</param>
        /// <param name="INEncoding">Encoding used for the created files</param>
        /// <returns>StreamWriter to use as output when HSplitting</returns>
        public StreamWriter GetStreamWriter(List<string> INRow, System.Text.Encoding INEncoding)
        {

            int i;
            StreamWriter newStreamWriter;
            if (Single)
            {
                i = 0;
                if (SingleValues.Contains(INRow[0]))
                {
                    // Values are added only when absent, so LastIndexOf finds the single entry
                    // whose index also selects the writer and counter.
                    i = SingleValues.LastIndexOf(INRow[0]);

                    Counters[i]++;
                    return HSplitStreamWriter[i];
                }
                else
                {
                    // The value is checked before the file is opened so no file is created for a
                    // rejected value.
                    CheckFileNamePart(INRow[0]);
                    // The file is created fresh, overwriting any existing file of that name.
                    newStreamWriter = new StreamWriter(FileNameStartsWith + INRow[0] + FileExtension, false, INEncoding);
                    HSplitStreamWriter.Add(newStreamWriter);

                    SingleValues.Add(INRow[0]);

                    
                    // A new file gets the header first and starts its count at 2, otherwise at 1:
                    // the header and the caller's current line, which the caller writes next.
                    if (blContainsHeader)
                    {
                        newStreamWriter.WriteLine(strHeader);
                        Counters.Add(2);
                    }
                    else
                        Counters.Add(1);

                    return newStreamWriter;
                }
            }
            else
            {
               
                i = 0;
                int j = 0;
                Boolean FoundRow = false;
                int NoFound = 0;

                // Same all-fields string match as de-duplication; the row index doubles as the
                // index into writers and counters.
                while (i < dtHSplitTable.Rows.Count && (!FoundRow))
                {
                    NoFound = 0;
                    for (j = 0; j < NoFields; j++)
                    {                       
                        if ((string)dtHSplitTable.Rows[i][j] == INRow[j])
                        {
                            NoFound++;
                        }
                    }
                    if (NoFound == NoFields)
                    {                       
                        Counters[i]++;
                        return HSplitStreamWriter[i];

                    }
                    i++;
                }

                // Every part is checked before the key is stored, so a rejected value leaves the
                // table, writers and counters unchanged.
                for (j = 0; j < NoFields; j++)
                {
                    CheckFileNamePart(INRow[j]);
                }

                DataRow newRow = dtHSplitTable.NewRow();
                string FileName = FileNameStartsWith;
                for (j = 0; j < NoFields; j++)
                {
                    newRow[j] = INRow[j];
                    if (j > 0)
                        FileName += Plus;
                    FileName += INRow[j];
                }
                FileName += FileExtension; 
                newStreamWriter = new StreamWriter(FileName, false, INEncoding);
                // The key row, writer and counter are appended together once the file is open, so
                // their indexes stay aligned.
                dtHSplitTable.Rows.Add(newRow);
                dtHSplitTable.AcceptChanges();
                HSplitStreamWriter.Add(newStreamWriter);

                

                // The count includes the header and the current line, as for a single field.
                if (blContainsHeader)
                {
                    newStreamWriter.WriteLine(strHeader);
                    Counters.Add(2);
                }
                else
                    Counters.Add(1);

                return newStreamWriter;
            }
        }

        /// <summary>
        /// Ensures a split field value can only form part of a file name
        /// and cannot change the folder the file is created in.
        /// </summary>
        /// <param name="value">Split field value</param>
        private static void CheckFileNamePart(string value)
        {
            if (value != null && value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Split field value cannot be used in a file name: " + value);
        }

        /// <summary>
        /// Closes the Stream Writers.
        /// </summary>
        public void CloseStreamWriters()
        {
            // Writers must be closed to flush buffered lines; the list is kept, so writers
            // returned earlier are closed after this.
            int i = 0;

            while (i < HSplitStreamWriter.Count)
            {
                HSplitStreamWriter[i].Close();
                HSplitStreamWriter[i].Dispose();
                i++;
            }
        }
    }
}
