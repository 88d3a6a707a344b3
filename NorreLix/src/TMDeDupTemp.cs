/*
 * Remembers each new key row passed to IsIn and reports whether an identical one came earlier, so
 * callers can drop repeated rows as they stream. The constructor picks the mode from the parser's
 * output count: one output uses a plain list of first values, and more than one builds a DataTable
 * with one string column per output. IsIn both checks and records, so a second call with the same
 * key returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace NorreLix
{
    /// <summary>
    /// TMDeDupTemp keeps track of the rows already seen so that
    /// duplicates can be filtered out in run-time
    /// </summary>
    public class TMDeDupTemp
    {
        
        
        /// <summary>
        /// Holds first values in single mode; Contains scans the list, so each lookup grows with
        /// the number of distinct values.
        /// </summary>
        List<string> SingleValues = new List<string>();
        DataTable dtDeDupTable = new DataTable();
        /// <summary>
        /// Number of values compared per row; it is 1 in single mode.
        /// </summary>
        int NoFields = 0;
        bool Single = false;

        /// <summary>
        /// De-duplication constructor based on TMQL Parser
        /// </summary>
        /// <param name="TMQLStatement">Instance of TMQLParser</param>       
        public TMDeDupTemp(TMQLParser TMQLStatement)
        {            

            // Zero or one output takes the single-value branch below.
            if (TMQLStatement.Output.Count > 1)
            {
                DataColumn[] newColumn = new DataColumn[TMQLStatement.Output.Count];
                int i = 0;
                foreach (TMOutput o in TMQLStatement.Output)
                {
                    newColumn[i] = new DataColumn();
                    newColumn[i].DataType = System.Type.GetType("System.String");
                    newColumn[i].ReadOnly = false;
                    // A blank field name becomes its position, so a blank second output becomes
                    // FIELD1.
                    if (o.INFieldName.Trim().Length > 0)
                        newColumn[i].ColumnName = o.INFieldName;
                    else
                        newColumn[i].ColumnName = "FIELD" + i.ToString();
                    // A name already taken (a field output twice, or a FIELDn name) is left to the
                    // table to make unique; the values are compared by position.
                    if (dtDeDupTable.Columns.Contains(newColumn[i].ColumnName)) newColumn[i].ColumnName = "";
                    dtDeDupTable.Columns.Add(newColumn[i]);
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
        }

        public bool IsIn(List<string> INRow)
        {
            if (Single)
            {
                // For inputs "A", "B", "A" this returns false, false, true.
                if (SingleValues.Contains(INRow[0]))
                {
                    return true;
                }
                else
                {
                    SingleValues.Add(INRow[0]);
                    return false;
                }
            }
            else
            {
                
                int i = 0;
                int j = 0;
                Boolean FoundRow = false;
                int NoFound = 0;

                // A full match leaves through the return inside the loop; otherwise every stored
                // row is scanned.
                while (i < dtDeDupTable.Rows.Count && (!FoundRow))
                {
                    NoFound = 0;
                    for (j = 0; j < NoFields; j++)
                    {
                        // Compares strings by value and case-sensitively; INRow needs at least
                        // NoFields entries.
                        if ((string)dtDeDupTable.Rows[i][j] == INRow[j])
                        {
                            NoFound++;
                        }
                    }

                    // Stored ("X","1") against input ("X","2") gives NoFound 1 of 2, so no match.
                    if (NoFound == NoFields)
                    {
                        return true;
                    }

                    i++;
                }

                if (!FoundRow)
                {
                    // The new key is stored before returning false, so the next identical row
                    // counts as a duplicate.
                    DataRow newRow = dtDeDupTable.NewRow();
                    for (j = 0; j < NoFields; j++)
                    {
                        newRow[j] = INRow[j];
                    }
                    dtDeDupTable.Rows.Add(newRow);
                    dtDeDupTable.AcceptChanges();
                    return false;
                }
                else
                    return true;
            }
        }
    }
}
