/*
 * Holds the editable settings of one service record, moves them between private fields and a SQL
 * Server table, and configures a DevExpress property grid to edit them. Load selects one row by
 * HDRDisplayID, or by the service Description, in the current language and copies its columns by
 * position into the backing fields. Save counts matching rows, then issues either an UPDATE or an
 * INSERT built from the TableName, UpdateMapping, InsertFields and InsertValues strings. Every
 * property setter raises welladexValueChanged, and a successful Load or Save clears it.
 * AdjustEditors queries lookup tables filtered by LanguageID and attaches repository editors to
 * grid rows matched by property name, so TALLETRAControlEnvironment and MSSQLConnectionString must
 * be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using System.Data;
using System.Data.SqlClient;
using DevExpress.XtraVerticalGrid;

namespace QuaraTia
{
    /// <summary>
    /// One instance holds one service detail row in one language. The Category attributes on its
    /// properties (Central, TAT, AP, AR, Link) decide how a property grid groups the rows, and
    /// Browsable(false) keeps the Link group and a few ids out of the grid entirely.
    /// </summary>
    public class FR_TALLETRAServiceProperties
    {
        /// <summary>
        /// Supplies the LanguageID that filters every query in Load and AdjustEditors. It must be
        /// assigned before either method is called, otherwise reading LanguageID throws a
        /// NullReferenceException that Load wraps as a failed load.
        /// </summary>
        public ControlEnvironment TALLETRAControlEnvironment;
        public string exnpsysRepositoryDetails1, exnpsysRepositoryDetails2, exnpsysRepositoryDetails3;
        /// <summary>
        /// Dirty flag shared by all members. Each property setter sets it to true, even when the
        /// assigned value is unchanged. Load and Save set it back to false only on their success
        /// path, so after a thrown failure it keeps whatever value it had.
        /// </summary>
        public bool welladexValueChanged;
        /// <summary>
        /// Each Load, Save and lookup query opens its own SqlConnection with this string. With the
        /// empty default, opening the connection fails, so callers must set it before any database
        /// work.
        /// </summary>
        public string MSSQLConnectionString = "";
        /// <summary>
        /// Only the value 2 is handled by Load and Save. Any other value sends both methods into
        /// their else branch, which throws an ApplicationException.
        /// </summary>
        public int exnpsysRepositoryType = 2;

        #region Database load save methods
        /// <summary>
        /// Writes the record as an upsert in two statements on one connection. First it counts rows
        /// whose HDRDisplayID equals intDisplayID, then it runs UPDATE when the count is positive
        /// or INSERT when it is zero. The statement text comes from UpdateMapping, InsertFields and
        /// InsertValues, which nothing in this class fills on its own, so the caller must set them
        /// first. Any failure reaches the caller as an ApplicationException whose Source is
        /// "System" and whose message starts with "Save properties failed:".
        /// </summary>
        public void Save()
        {
            SqlConnection myConnection = null;
            SqlCommand mySQLCommand = null;
            string SQLCommand;
            int Result;
            try
            {
                // The repository type is checked before any connection is opened, so an
                // unsupported type never touches the database.
                if (this.exnpsysRepositoryType == 2)
                {
                    myConnection = new SqlConnection(MSSQLConnectionString);
                    myConnection.Open();
                    // For intDisplayID 5 and the default TableName this becomes "select count(*)
                    // from TALLETRA_Setup_Service_Detail where HDRDisplayID = 5". Unlike Load, the
                    // count ignores the language, so a row for any LanguageID counts as existing.
                    SQLCommand = ("select count(*) from " + TableName + " where HDRDisplayID = " + this.intDisplayID);
                    mySQLCommand = new SqlCommand(SQLCommand, myConnection);
                    // SQL Server's count(*) returns an int, and ExecuteScalar hands it back boxed,
                    // so the direct unboxing cast to int matches the column type.
                    Result = ((int) mySQLCommand.ExecuteScalar());
                    // A result of 1 or more takes the UPDATE branch. With several rows sharing the
                    // HDRDisplayID, the UPDATE's where clause uses the same id and so touches all
                    // of them.
                    if ((Result > 0))
                    {
                        // The SET list is taken verbatim from UpdateMapping and placed between "
                        // set " and the where clause. Nothing here escapes or validates it, so its
                        // syntax is the caller's responsibility.
                        SQLCommand = (
                                    "UPDATE " 
                                    + TableName 
                                    +" set " 
                                    + UpdateMapping 
                                    +"' where HDRDisplayID = " 
                                    + this.intDisplayID.ToString()) ;
                    }
                    else
                    {
                        // Reached when the count is 0. InsertFields becomes the column list and
                        // InsertValues the values list, so both strings must name the same columns
                        // in the same order.
                        SQLCommand = ("INSERT INTO " + TableName + " (" + InsertFields + ") values(" + InsertValues + "')");
                    }
                    // The count command is replaced by a new command on the same open connection.
                    // Result then receives the affected-row count, but the method's outcome does
                    // not depend on that number.
                    mySQLCommand = new SqlCommand(SQLCommand, myConnection);
                    Result = mySQLCommand.ExecuteNonQuery();
                    myConnection.Close();
                    // Reached only after the write completed without an exception, so the record
                    // is marked unchanged only once the database accepted the statement.
                    welladexValueChanged = false;
                }
                else
                {
                    // This exception is thrown inside the try, so the catch below catches and
                    // wraps it again. For type 3 the caller therefore sees "Save properties
                    // failed:Save properties failed: Method 3 not recognized as valid.".
                    ApplicationException Ex1 = new ApplicationException("Save properties failed: Method " + exnpsysRepositoryType.ToString() + " not recognized as valid.");
                    Ex1.Source = "System";
                    throw Ex1;
                }
            }
            catch (Exception Ex1)
            {
                // Either reference may still be null here, for example when the type check failed
                // before anything was created, hence the separate null checks before each Dispose.
                if (myConnection != null)
                {
                    myConnection.Dispose();
                }
                if (mySQLCommand != null)
                {
                    mySQLCommand.Dispose();
                }
                // Only the inner message text is carried over. The original exception is not
                // attached as InnerException, so its type and stack are not visible to the caller
                // of Save.
                ApplicationException Ex2 = new ApplicationException("Save properties failed:" + Ex1.Message);
                Ex2.Source = "System";
                throw Ex2;
            }

        }

        /// <summary>
        /// Convenience overload: it loads by the current intDisplayID rather than by description.
        /// </summary>
        public void Load()
        {
            Load(false);
        }

        /// <summary>
        /// Reads one row from TableName for the current LanguageID into the backing fields. With
        /// FromDescription false the row is chosen by intDisplayID. With true, the current
        /// intDisplayID is ignored and is overwritten by the HDRDisplayID of a service header whose
        /// Description equals strDescription in the same language. Fields are assigned directly
        /// rather than through the properties, so loading does not raise the change flag, and the
        /// flag is cleared at the end.
        /// </summary>
        public void Load(bool FromDescription)
        {
            SqlConnection myConnection = null;
            SqlCommand mySQLCommand = null;
            string SQLCommand;
            SqlDataReader myReader;
            try
            {
                if (this.exnpsysRepositoryType == 2)
                {
                    // Default query. For intDisplayID 7 and LanguageID 1 it reads "SELECT
                    // [HDRDisplayID],...,[NoteID] FROM TALLETRA_Setup_Service_Detail where
                    // HDRDisplayID = 7 and LanguageID2 = 1". The column list is LoadParam, whose
                    // order the positional reads below depend on.
                    SQLCommand = "SELECT " 
                        + LoadParam + " FROM " 
                        + TableName 
                        + " where HDRDisplayID = " 
                        + this.intDisplayID.ToString() 
                        + " and LanguageID2 = "
                        + TALLETRAControlEnvironment.LanguageID.ToString();
                    // The description lookup replaces the query built above. The inner select
                    // picks one header id from TALLETRA_Setup_Service_HDR for the description and
                    // language. The outer select then takes one detail row for that id, filtered
                    // to the same language again.
                    if (FromDescription == true)
                    {
                        SQLCommand = "SELECT top 1 "
                            + LoadParam
                            + " FROM "
                            + TableName
                            + " where HDRDisplayID = "
                            + "(select top 1 HDRDIsplayID from "
                            + " TALLETRA_Setup_Service_HDR where Description = @Description"
                            + " and LanguageID2 = " + TALLETRAControlEnvironment.LanguageID.ToString() + ")"
                            + " and LanguageID2 = " + TALLETRAControlEnvironment.LanguageID.ToString();
                    }
                    myConnection = new SqlConnection(MSSQLConnectionString);
                    myConnection.Open();
                    mySQLCommand = new SqlCommand(SQLCommand, myConnection);
                    // Only the description travels as a SQL parameter. A null strDescription is
                    // sent as an empty string, so the parameter always carries a value.
                    if (FromDescription == true)
                    {
                        mySQLCommand.Parameters.AddWithValue("@Description", this.strDescription ?? "");
                    }
                    // The reader keeps the connection busy until it is closed below, so no other
                    // command can run on this connection in between.
                    myReader = mySQLCommand.ExecuteReader();
                    // The return value of Read is not inspected. When no row matches, the first
                    // indexer access below throws, and the catch reports it as "Load properties
                    // failed:" followed by that message.
                    myReader.Read();

                    // Columns are read by position. With the default LoadParam, 0 is HDRDisplayID,
                    // 1 Description, 2 IsActive, 3 RushEnabled, and so on through 26 NoteID. Every
                    // value goes through ToString first, so a database NULL becomes an empty
                    // string before conversion.
                    this.intDisplayID = Convert.ToInt32(myReader[0].ToString());
                    this.strDescription = myReader[1].ToString();
                    // Convert.ToBoolean on a string accepts only "True" or "False", ignoring case.
                    // A bit column reads as a bool whose ToString gives exactly those words, while
                    // a NULL gives "" and throws FormatException. Fields assigned before the
                    // failing index keep their new values.
                    this.blIsActive = Convert.ToBoolean(myReader[2].ToString());
                    this.blRushEnabled = Convert.ToBoolean(myReader[3].ToString());
                    // Weight factor and estimated cost are kept as text. If the underlying columns
                    // are numeric, ToString follows the current culture, so 1.5 can read as "1,5"
                    // under a French culture.
                    this.strWeightFactor = myReader[4].ToString();
                    this.strEstimatedCost = myReader[5].ToString();
                    // Index 6 (Nomenclature) and index 7 (ProviderID2) are stored as text in the
                    // fields behind the Nomenclature and Fournisseur rows, whose lookup editors
                    // AdjustEditors sets up.
                    this.strNomenclature = myReader[6].ToString();
                    this.strProvider = myReader[7].ToString();

                    // Indexes 8 to 13 are the Central flags, read in LoadParam order:
                    // RequiresApproval, ServiceFlipEnabled, ClosingCodesRequired, TelephonicOnly,
                    // QuickEntry and WhiteLabelEligible. Each follows the same True/False string
                    // rule as index 2.
                    this.blRequiresApproval = Convert.ToBoolean(myReader[8].ToString());
                    this.blServiceFlipEnabled = Convert.ToBoolean(myReader[9].ToString());
                    this.blClosingCodesRequired = Convert.ToBoolean(myReader[10].ToString());
                    this.blTelephonicOnly = Convert.ToBoolean(myReader[11].ToString());
                    this.blQuickEntry = Convert.ToBoolean(myReader[12].ToString());
                    this.blWhiteLabel = Convert.ToBoolean(myReader[13].ToString());
                    // Indexes 14 to 16 hold DocumentClassID3, StandardTATSchedule and
                    // RushedTATSchedule. They back the ClassificationDeDocuments, Régulier and
                    // Urgent rows.
                    this.strDocumentClassification = myReader[14].ToString();
                    this.strStandard = myReader[15].ToString();
                    this.strRush = myReader[16].ToString();

                    // Indexes 17 to 21 form the AP group. MaximumFee (index 20) is kept as text
                    // and replaces the "0" default of strAPMaximumFee. FlipService (index 21)
                    // backs RetournerAutreServiceCP.
                    this.blAPFlatRateEnabled = Convert.ToBoolean(myReader[17].ToString());
                    this.blAPDetailedBilling = Convert.ToBoolean(myReader[18].ToString());
                    this.blAPNegotiableRate = Convert.ToBoolean(myReader[19].ToString());
                    this.strAPMaximumFee = myReader[20].ToString();
                    this.strAPFlipService = myReader[21].ToString();
                    // Indexes 22 to 25 form the AR group: flat rate, detailed billing, negotiable
                    // rate and contingency, all read with the same boolean rule.
                    this.blARFlatRateEnabled = Convert.ToBoolean(myReader[22].ToString());
                    this.blARDetailedBilling = Convert.ToBoolean(myReader[23].ToString());
                    this.blARNegotiableRate = Convert.ToBoolean(myReader[24].ToString());
                    this.blARContingency = Convert.ToBoolean(myReader[25].ToString());
                    // NoteID must be a non-null integer. A NULL arrives as "", which makes
                    // Convert.ToInt32 throw FormatException and aborts the load after all other
                    // fields were already overwritten.
                    this.intNote = Convert.ToInt32(myReader[26].ToString());


                    myReader.Close();
                    myReader.Dispose();

                    myConnection.Close();
                    // Freshly loaded values count as unchanged, so the dirty flag reflects only
                    // edits made after this point.
                    welladexValueChanged = false;
                }
                else
                {
                    // As in Save, this exception is caught and wrapped by the catch below. The
                    // caller sees the message prefixed twice: "Load properties failed:Load
                    // properties failed: Method ...".
                    ApplicationException Ex1 = new ApplicationException("Load properties failed: Method " + exnpsysRepositoryType.ToString() + " not recognized as valid.");
                    Ex1.Source = "System";
                    throw Ex1;
                }
            }
            catch (Exception Ex1)
            {
                // Disposing the connection here also covers the reader, which this method closes
                // only on its success path.
                if (myConnection != null)
                {
                    myConnection.Dispose();
                }
                if (mySQLCommand != null)
                {
                    mySQLCommand.Dispose();
                }
                // Only the message of the original exception survives. It is not attached as
                // InnerException, and Source is set to "System" as in Save.
                ApplicationException Ex2 = new ApplicationException("Load properties failed:" + Ex1.Message);
                Ex2.Source = "System";
                throw Ex2;
            }

        }
        #endregion

        #region Display & Adjust PropertyGrid
        /// <summary>
        /// Attaches a dedicated DevExpress repository editor to each known row of the grid and
        /// fills six lookup editors from SQL. Each block repeats one search: walk the top-level
        /// category rows in order and, inside each, their direct child rows until one whose
        /// FieldName equals the property name. That row gets the editor and the search stops. Rows
        /// nested deeper than one level are never examined, and a property with no matching row
        /// keeps the grid's default editor. The lookup tables are queried again on every call.
        /// </summary>
        public void AdjustEditors(PropertyGridControl DisplayPropertyGrid)
        {
            Boolean ValueAssigned = false;
            int ChildIndex = 0;
            int CatIndex = 0;

            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            // The & operator does not short-circuit, so both conditions are evaluated on every
            // pass. Neither condition has side effects, so the result is the same as with &&. For
            // example, with categories Central, TAT, AP and AR at indexes 0 to 3, the Description
            // row is found at CatIndex 0 and the outer loop ends after one pass.
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                // ChildIndex restarts at 0 for each category. After a match the for increment
                // still runs once, but the loop then exits and the value is not used.
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // FieldName holds the property name the row edits, so the comparison is exact
                    // and case-sensitive.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "Description")
                    {
                        // With MaskType None the description stays free text. The BeepOnError flag
                        // and the "n" mask string only take effect if the mask type is changed
                        // later.
                        DescriptionTextEdit.Mask.BeepOnError = true;
                        DescriptionTextEdit.Mask.EditMask = "n";
                        DescriptionTextEdit.Mask.MaskType = MaskType.None;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = DescriptionTextEdit;

                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }


            // AutoHeight is switched off on each check editor before its search, so the setting
            // applies even when the grid has no matching row.
            RushEnabledCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // Field names are the property names declared below, accents included.
                    // Renaming a property without changing the matching string here leaves its row
                    // on the default editor.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "UrgentActivé")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.RushEnabledCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // Matches the FacteurDePondération property, which stores the weight factor as
                    // a string.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "FacteurDePondération")
                    {
                        // A numeric mask with the standard "n" format: the row accepts only
                        // numbers, shown with group separators and the current culture's decimal
                        // separator, and an invalid keystroke beeps.
                        WeightFactorTextEdit.Mask.BeepOnError = true;
                        WeightFactorTextEdit.Mask.EditMask = "n";
                        WeightFactorTextEdit.Mask.MaskType = MaskType.Numeric;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = WeightFactorTextEdit;

                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // Matches EstimationDesCoûts, which also keeps its value as text in
                    // strEstimatedCost.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "EstimationDesCoûts")
                    {
                        EstimatedCostTextEdit.Mask.BeepOnError = true;
                        // The "c" format shows the value as currency in the current culture. For
                        // example, 1234.5 displays as $1,234.50 under an English (United States)
                        // culture.
                        EstimatedCostTextEdit.Mask.EditMask = "c";
                        EstimatedCostTextEdit.Mask.MaskType = MaskType.Numeric;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = EstimatedCostTextEdit;

                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            // The nomenclature list is queried before the row search, so the query runs even when
            // the grid has no Nomenclature row. Its three columns are HDRDisplayID, Description
            // and ExtDescription for the current language.
            NomenclatureLookUpEdit.AutoHeight = false;
            NomenclatureDataTable = SQLLookUpEditValues(MSSQLConnectionString,"select HDRDisplayID,Description,ExtDescription from TALLETRA_Setup_Nomenclature_HDR where LanguageID2 = " + this.TALLETRAControlEnvironment.LanguageID);
            this.NomenclatureLookUpEdit.DataSource = this.NomenclatureDataTable;
            NomenclatureLookUpEdit.Name = "Nomenclature";
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "Nomenclature")
                    {
                        // DataColumn.Caption defaults to the column name for tables filled by
                        // SqlDataAdapter. The lookup therefore shows column 1 (Description) and
                        // stores column 0 (HDRDisplayID).
                        this.NomenclatureLookUpEdit.DisplayMember = NomenclatureDataTable.Columns[1].Caption;
                        this.NomenclatureLookUpEdit.ValueMember = NomenclatureDataTable.Columns[0].Caption;
                        // DisableTextEditor stops typing in the lookup box, so the user can only
                        // pick one of the loaded rows.
                        this.NomenclatureLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.NomenclatureLookUpEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ProviderLookUpEdit.AutoHeight = false;
            // Provider choices come from the component rows whose Type is 44 in the current
            // language. They are keyed by DisplayID rather than HDRDisplayID, and that id becomes
            // the ValueMember below.
            ProviderDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select DisplayID,Description,ExtDescription from TALLETRA_Setup_DualID_Component where Type = 44 and LanguageID2 =" + this.TALLETRAControlEnvironment.LanguageID);
            this.ProviderLookUpEdit.DataSource = this.ProviderDataTable;
            ProviderLookUpEdit.Name = "Provider";
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // The grid row is named Fournisseur. Only the editor's Name and the backing
                    // field use the English word Provider.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "Fournisseur")
                    {
                        this.ProviderLookUpEdit.DisplayMember = ProviderDataTable.Columns[1].Caption;
                        this.ProviderLookUpEdit.ValueMember = ProviderDataTable.Columns[0].Caption;
                        this.ProviderLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.ProviderLookUpEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            // The six Central check editors that follow share one pattern: turn off AutoHeight,
            // then attach the editor to the first child row whose FieldName matches its property.
            RequiresApprovalCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "ApprobationRequise")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.RequiresApprovalCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ServiceFlipEnabledCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // Matches RetournerAutreServiceActivé, the Central flag. It is a different row
                    // from the AP lookup RetournerAutreServiceCP.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "RetournerAutreServiceActivé")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.ServiceFlipEnabledCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ClosingCodesRequiredCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "CodesDeFermetureRequis")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.ClosingCodesRequiredCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            TelephonicOnlyCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "TéléphoniqueSeulement")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.TelephonicOnlyCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            QuickEntryCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "EntréeRapide")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.QuickEntryCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            WhiteLabelCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "MarqueBlanche")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.WhiteLabelCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            DocumentClassificationLookUpEdit.AutoHeight = false;
            // Unlike the other lookups, this one selects every column. Which columns become
            // DisplayMember (index 1) and ValueMember (index 0) therefore depends on the column
            // order of TALLETRA_Setup_TripleID_HDR.
            DocumentClassificationDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select * from dbo.TALLETRA_Setup_TripleID_HDR where Type = 2 and LanguageID2 = " + this.TALLETRAControlEnvironment.LanguageID);
            this.DocumentClassificationLookUpEdit.DataSource = this.DocumentClassificationDataTable;
            DocumentClassificationLookUpEdit.Name = "DocumentClassification";
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "ClassificationDeDocuments")
                    {
                        this.DocumentClassificationLookUpEdit.DisplayMember = DocumentClassificationDataTable.Columns[1].Caption;
                        this.DocumentClassificationLookUpEdit.ValueMember = DocumentClassificationDataTable.Columns[0].Caption;
                        this.DocumentClassificationLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.DocumentClassificationLookUpEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            StandardLookUpEdit.AutoHeight = false;
            // The Standard and Rush lookups run the same query but each fills its own DataTable,
            // so the two editors do not share a data source.
            StandardDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select HDRDisplayID,Description,ExtDescription from  dbo.TALLETRA_Setup_TAT_HDR where LanguageID2 = " + this.TALLETRAControlEnvironment.LanguageID);
            this.StandardLookUpEdit.DataSource = this.StandardDataTable;
            StandardLookUpEdit.Name = "Standard";
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // The standard schedule row is named Régulier, not Standard, so the search
                    // compares against that accented name.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "Régulier")
                    {
                        this.StandardLookUpEdit.DisplayMember = StandardDataTable.Columns[1].Caption;
                        this.StandardLookUpEdit.ValueMember = StandardDataTable.Columns[0].Caption;
                        this.StandardLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.StandardLookUpEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            RushLookUpEdit.AutoHeight = false;
            // Same turnaround-schedule list as the Standard block, loaded a second time into
            // RushDataTable for the Urgent row.
            RushDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select HDRDisplayID,Description,ExtDescription from  dbo.TALLETRA_Setup_TAT_HDR where LanguageID2 = " + this.TALLETRAControlEnvironment.LanguageID);
            this.RushLookUpEdit.DataSource = this.RushDataTable;
            RushLookUpEdit.Name = "Rush";
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // Urgent is the schedule lookup, while UrgentActivé, handled earlier, is the
                    // rush flag. The names differ only by suffix, so the exact string comparison
                    // tells them apart.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "Urgent")
                    {
                        this.RushLookUpEdit.DisplayMember = RushDataTable.Columns[1].Caption;
                        this.RushLookUpEdit.ValueMember = RushDataTable.Columns[0].Caption;
                        this.RushLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.RushLookUpEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            // The AP flags get their check editors here. The AP maximum fee row (CoûtMaximalCP)
            // has no block in this method and keeps the grid's default editor.
            APFlatRateEnabledCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "TauxFixeActivéCP")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.APFlatRateEnabledCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            APDetailedBillingCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "FacturationDétailléeCP")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.APDetailedBillingCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            APNegotiableRateCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "TauxNégociableCP")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.APNegotiableRateCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            APFlipServiceLookUpEdit.AutoHeight = false;
            // Flip-service choices are the service headers themselves in the current language. The
            // list includes the service being edited.
            APFlipServiceDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select HDRDisplayID,Description,ExtDescription from  TALLETRA_Setup_Service_HDR where LanguageID2 = " + this.TALLETRAControlEnvironment.LanguageID);
            this.APFlipServiceLookUpEdit.DataSource = this.APFlipServiceDataTable;
            APFlipServiceLookUpEdit.Name = "APFlipService";
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // The value picked here is stored as text in strAPFlipService through the
                    // RetournerAutreServiceCP setter.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "RetournerAutreServiceCP")
                    {
                        this.APFlipServiceLookUpEdit.DisplayMember = APFlipServiceDataTable.Columns[1].Caption;
                        this.APFlipServiceLookUpEdit.ValueMember = APFlipServiceDataTable.Columns[0].Caption;
                        this.APFlipServiceLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.APFlipServiceLookUpEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ARFlatRateEnabledCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "TauxFixeActivéCR")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.ARFlatRateEnabledCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ARDetailedBillingCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "FacturationDétailléeCR")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.ARDetailedBillingCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ARNegotiableRateCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    // The match string is TauxNegotiableCR, spelled exactly as that property. It
                    // differs in spelling from TauxNégociableCP in the AP block, so each string
                    // must follow its own property name.
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "TauxNegotiableCR")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.ARNegotiableRateCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            ARContingencyCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "ContingenceCR")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.ARContingencyCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }

            // IsActive is handled last. Its row EstActif sits in Central like the first blocks, so
            // this search starts over from category 0.
            IsActiveCheckEdit.AutoHeight = false;
            ValueAssigned = false;
            ChildIndex = 0;
            CatIndex = 0;
            while ((ValueAssigned == false) & (CatIndex < DisplayPropertyGrid.Rows.Count))
            {
                for (ChildIndex = 0; ((ChildIndex < DisplayPropertyGrid.Rows[CatIndex].ChildRows.Count) & (ValueAssigned == false)); ChildIndex++)
                {
                    if (DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.FieldName == "EstActif")
                    {
                        DisplayPropertyGrid.Rows[CatIndex].ChildRows[ChildIndex].Properties.RowEdit = this.IsActiveCheckEdit;
                        ValueAssigned = true;
                    }
                }
                CatIndex++;
            }
        }
        #endregion
        #region Internal data, inner controls and properties

        /// <summary>
        /// Holds the table built by CreateTable. It stays null until that method runs.
        /// </summary>
        private System.Data.DataTable dtEntries;
        private System.Data.DataColumn myColumn;
        private System.Data.DataRow myRow;

        /// <summary>
        /// Builds a fresh, empty DataTable with one column per service setting plus the link
        /// settings (TableName, UpdateMapping, LoadParam, InsertFields, InsertValues), replacing
        /// any previous dtEntries. Every column is System.String, so flags and ids would be stored
        /// as text. No rows are added.
        /// </summary>
        private void CreateTable()
        {
            dtEntries = new System.Data.DataTable();
            // Create new Column of type string. 

            dtEntries.Columns.Add("DisplayID", typeof(System.String));
            dtEntries.Columns.Add("Description", typeof(System.String));
            dtEntries.Columns.Add("RushEnabled", typeof(System.String));
            dtEntries.Columns.Add("WeightFactor", typeof(System.String));
            dtEntries.Columns.Add("EstimatedCost", typeof(System.String));
            dtEntries.Columns.Add("Nomenclature", typeof(System.String));
            dtEntries.Columns.Add("Provider", typeof(System.String));
            dtEntries.Columns.Add("RequiresApproval", typeof(System.String));
            dtEntries.Columns.Add("ServiceFlipEnabled", typeof(System.String));
            dtEntries.Columns.Add("ClosingCodesRequired", typeof(System.String));
            dtEntries.Columns.Add("TelephonicOnly", typeof(System.String));
            dtEntries.Columns.Add("QuickEntry", typeof(System.String));
            dtEntries.Columns.Add("WhiteLabel", typeof(System.String));
            dtEntries.Columns.Add("DocumentClassification", typeof(System.String));
            dtEntries.Columns.Add("Standard", typeof(System.String));
            dtEntries.Columns.Add("Rush", typeof(System.String));
            dtEntries.Columns.Add("APFlatRateEnabled", typeof(System.String));
            dtEntries.Columns.Add("APDetailedBilling", typeof(System.String));
            dtEntries.Columns.Add("APNegotiableRate", typeof(System.String));
            dtEntries.Columns.Add("APMaximumFee", typeof(System.String));
            dtEntries.Columns.Add("APFlipService", typeof(System.String));
            dtEntries.Columns.Add("ARFlatRateEnabled", typeof(System.String));
            dtEntries.Columns.Add("ARDetailedBilling", typeof(System.String));
            dtEntries.Columns.Add("ARNegotiableRate", typeof(System.String));
            dtEntries.Columns.Add("ARContingency", typeof(System.String));
            dtEntries.Columns.Add("Note", typeof(System.String));
            dtEntries.Columns.Add("IsActive", typeof(System.String));
            dtEntries.Columns.Add("ServiceID", typeof(System.String));
            dtEntries.Columns.Add("Name", typeof(System.String));
            dtEntries.Columns.Add("TableName", typeof(System.String));
            dtEntries.Columns.Add("UpdateMapping", typeof(System.String));
            dtEntries.Columns.Add("LoadParam", typeof(System.String));
            dtEntries.Columns.Add("InsertFields", typeof(System.String));
            dtEntries.Columns.Add("InsertValues", typeof(System.String));
        }
        /// <summary>
        /// Runs CommandString and returns the first column of every row as a list of strings in
        /// reader order. An empty result gives an empty list. The direct cast needs that column to
        /// be a non-null string type: a NULL or a numeric value throws InvalidCastException, which
        /// disposes the connection and propagates as the same exception object.
        /// </summary>
        private List<string> SQLDropDownValues(string ConnectionString, string CommandString)
        {
            // load a list in memory based on the first column of a SQL query
            List<string> Result = new List<string>();
            SqlConnection DataConnection = null;

            try
            {
                DataConnection = new SqlConnection(ConnectionString);
                DataConnection.Open();
                SqlCommand Command = DataConnection.CreateCommand();
                Command.CommandText = CommandString;
                SqlDataReader Reader = Command.ExecuteReader();	// create the data reader

                // Each row contributes its first column only. Any further selected columns are
                // read by the server but ignored here.
                while (Reader.Read())
                {
                    Result.Add((string)Reader[0]);
                }

                // Cleanup when you're done
                Reader.Close();
                DataConnection.Close();
                return Result;
            }
            catch (Exception e)
            {
                // Only the connection is disposed on failure, and the exception is rethrown
                // unchanged rather than wrapped, unlike in Load and Save.
                if (DataConnection != null)
                {
                    DataConnection.Dispose();
                }
                // Throw the exception up the chain
                throw (e);
            }
        }

        /// <summary>
        /// Runs CommandString through a SqlDataAdapter into a new DataSet and returns its first
        /// table. AdjustEditors uses that table as the DataSource of a lookup editor. A query that
        /// returns no rows still yields a table with its columns, so the lookup is simply empty. A
        /// failure disposes the connection and rethrows the original exception.
        /// </summary>
        private System.Data.DataTable SQLLookUpEditValues(string ConnectionString, string CommandString)
        {
            // load a two dimentional dataset in memory based on the values of a SQL query
            System.Data.DataSet Result = new System.Data.DataSet();

            SqlConnection DataConnection = null;
            SqlDataAdapter adapter = null;
            SqlCommand Command = null;

            try
            {
                DataConnection = new SqlConnection(ConnectionString);
                DataConnection.Open();
                Command = DataConnection.CreateCommand();
                Command.CommandText = CommandString;
                // The adapter uses the connection already opened above. Fill leaves an open
                // connection open, which is why it is closed explicitly afterwards.
                adapter = new SqlDataAdapter(Command);
                Result.Clear();
                // Fill creates the table and its columns from the result schema, then adds one
                // DataRow per returned row.
                adapter.Fill(Result);
                // Cleanup when you're done
                DataConnection.Close();
                // Tables[0] is the first result set. A batch returning several result sets adds
                // more tables that are ignored here.
                return Result.Tables[0];
            }
            catch (Exception e)
            {
                // Mirrors SQLDropDownValues: the connection is disposed and the original exception
                // propagates.
                if (DataConnection != null)
                {
                    DataConnection.Dispose();
                }
                // Throw the exception up the chain
                throw (e);
            }
        }

        /// <summary>
        /// Backing fields for the grid properties below. Their initial values are what a new object
        /// shows before Load: empty strings, false, 0, or null for the lookup-backed strings.
        /// </summary>
        private string strDescription = "";
        /// <summary>
        /// Each editor instance is created once per object and reused by AdjustEditors on every
        /// call, so mask and lookup settings persist across calls.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit DescriptionTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit RushEnabledCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private string strWeightFactor = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit WeightFactorTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        private string strEstimatedCost = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit EstimatedCostTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();

        private string strNomenclature;
        /// <summary>
        /// Filled by AdjustEditors through SQLLookUpEditValues. Each lookup table stays null until
        /// that method runs.
        /// </summary>
        private System.Data.DataTable NomenclatureDataTable = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit NomenclatureLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
        private string strProvider;
        private System.Data.DataTable ProviderDataTable = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit ProviderLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
        private bool blRequiresApproval = false;
        private bool blServiceFlipEnabled = false;
        private bool blClosingCodesRequired = false;
        private bool blTelephonicOnly = false;
        private bool blQuickEntry = false;
        private bool blWhiteLabel = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit RequiresApprovalCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ServiceFlipEnabledCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ClosingCodesRequiredCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit TelephonicOnlyCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit QuickEntryCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit WhiteLabelCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private string strDocumentClassification;
        private System.Data.DataTable DocumentClassificationDataTable = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit DocumentClassificationLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
        private string strStandard;
        private System.Data.DataTable StandardDataTable = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit StandardLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
        private string strRush;
        private System.Data.DataTable RushDataTable = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit RushLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
        private bool blAPFlatRateEnabled = false;
        private bool blAPDetailedBilling = false;
        private bool blAPNegotiableRate = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit APFlatRateEnabledCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit APDetailedBillingCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit APNegotiableRateCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        /// <summary>
        /// The maximum fee starts as the text "0" rather than an empty string, and Load overwrites
        /// it from MaximumFee.
        /// </summary>
        private string strAPMaximumFee = "0";
        private string strAPFlipService;
        private System.Data.DataTable APFlipServiceDataTable = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit APFlipServiceLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
        private bool blARFlatRateEnabled = false;
        private bool blARDetailedBilling = false;
        private bool blARNegotiableRate = false;
        private bool blARContingency = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARFlatRateEnabledCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARDetailedBillingCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARNegotiableRateCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARContingencyCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit IsActiveCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        private string strName = "";
        /// <summary>
        /// Default target table. The count, UPDATE, INSERT and SELECT statements all take their
        /// table name from here through the TableName property.
        /// </summary>
        private string strTableName = "TALLETRA_Setup_Service_Detail";
        /// <summary>
        /// Empty by default, so Save's UPDATE branch needs the caller to supply the SET list
        /// through UpdateMapping first.
        /// </summary>
        private string strUpdateMapping = "";
        /// <summary>
        /// The column order is tied to the positional reads in Load: moving, adding or removing a
        /// name shifts every later index. The names are SQL Server bracket-quoted identifiers.
        /// </summary>
        private string strLoadParam = "[HDRDisplayID],[Description],[IsActive],[RushEnabled],[WeightFactor],[EstimatedCost],[Nomenclature],[ProviderID2],[RequiresApproval],[ServiceFlipEnabled],[ClosingCodesRequired],[TelephonicOnly],[QuickEntry],[WhiteLabelEligible],[DocumentClassID3],[StandardTATSchedule],[RushedTATSchedule],[APFlatRateEnabled],[APDtlRateEnabled],[APNegRateEnabled],[MaximumFee],[FlipService],[ARFlatRateEnabled],[ARDtlRateEnabled],[ARNegRateEnabled],[ARContingency],[NoteID]";
        private string strInsertFields = "";
        private string strInsertValues = "";
        /// <summary>
        /// Key used by Load and Save, compared with HDRDisplayID. Load also overwrites it from
        /// column 0, including when the row was found by description.
        /// </summary>
        private int intDisplayID = 0;
        /// <summary>
        /// Identificateur de service
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Index de service / identificateur"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public int AfficherID
        {
            // AfficherID is visible in the grid but has no block in AdjustEditors, so it uses the
            // grid's default editor. Changing it points the next Load or Save at another
            // HDRDisplayID.
            get { return (intDisplayID); }
            // Every property setter follows this shape: store the value, then raise
            // welladexValueChanged. No setter validates its input.
            set { intDisplayID = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Backing field for UrgentActivé, read from column 3 by Load.
        /// </summary>
        private bool blRushEnabled = false;
        /// <summary>
        /// Nom du service
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Nom du service"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string Description
        {
            // Description also supplies the @Description parameter when Load runs in description
            // mode.
            get { return (strDescription); }
            set { strDescription = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si un service peut être traité avec urgence
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique si oui ou non un service peut être traité avec urgence"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool UrgentActivé
        {
            // The property name UrgentActivé is the FieldName that AdjustEditors matches to give
            // this row its check editor.
            get { return (blRushEnabled); }
            set { blRushEnabled = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Nombre de 0.5 à 3.0 qui défini la complexité du service comparativement aux autres services et est utilisé pour bien calculer la charge de travail
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Nombre de 0.5 à 3.0 qui défini la complexité du service comparativement aux autres services et est utilisé pour bien calculer la charge de travail."),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string FacteurDePondération
        {
            // Stored as text. The numeric mask set in AdjustEditors limits what the grid accepts,
            // but any string assigned in code is kept as given.
            get { return (strWeightFactor); }
            set { strWeightFactor = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Estimation des coûts du service
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique quelle nomenclature devrait être utilisée pour faire le suivi des activités et le détail de la facture si activé. Actuellement il y a deux identificateurs (DÉFAUT et DRATENIX)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string EstimationDesCoûts
        {
            // Stored as text with a currency mask in the grid. Load fills it from column 5
            // (EstimatedCost).
            get { return (strEstimatedCost); }
            set { strEstimatedCost = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Nomenclature à utiliser pour le suivi des activités
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Nomenclature à utiliser pour le suivi des activités"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string Nomenclature
        {
            // Holds the text of the value picked in NomenclatureLookUpEdit, or of column 6 after
            // Load.
            get { return (strNomenclature); }
            set { strNomenclature = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Indique si le service est fourni par un fournisseur externe
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique si oui ou non le service peut être sous-traité au fournisseur externe ( menu déroulant ave les choix suivants : Externe – seul le fournisseur peut fournir le service, Interne – Seuls les consultants de Mivolia peuvent offrir le service et Mixte (fournisseur ou consultant peuvent fournir le service) (NOTE : IDfournisseur2 / 44)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string Fournisseur
        {
            // Receives the provider id as text, from column 7 (ProviderID2) or from the
            // Fournisseur lookup.
            get { return (strProvider); }
            set { strProvider = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si un service requiert l'approbation du gestionnaire
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique si le service doit être approuvé par le gestionnaire pour s’assurer que le service requis est approprié. (Valeur booléenne vrai/faux). Quand la référence d’origine pour un type de service est inappropriée (situation avec services professionnels) et la référence est retournée à un différent type de service (ex. référé pour une AHT mais plus approprié de faire une ÉVAPR) – ceci n’est pas lié au coût max – voir ci-bas)."),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool ApprobationRequise
        {
            get { return (blRequiresApproval); }
            set { blRequiresApproval = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si un service peut être changé pour un autre service quand le coût maximal est atteint
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique si oui ou non service peut être changé (retourné) à un autre service quand le coût max est atteint. (Valeur booléenne vrai/faux) (Actuellement, ceci s’applique seulement au service aux employeurs quand le frais de facturation max est atteint pour l’ACS c’est alors retourné au service de gestion d’invalidité)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool RetournerAutreServiceActivé
        {
            get { return (blServiceFlipEnabled); }
            set { blServiceFlipEnabled = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si les codes de fermetures sont requis lors de la fermeture du service 
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Contient des indicateurs à savoir si les codes de fermeture devraient être attribués ou non lors de la fermeture du service (vrai/faux booléen) Codes de fermeture actuels seront définis au niveau de l’assureur/employeur (sous l’onglet Transaction)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool CodesDeFermetureRequis
        {
            get { return (blClosingCodesRequired); }
            set { blClosingCodesRequired = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le sevice est fourni exclusivement par téléphone
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Service téléphonique seulement. (Vrai/faux booléen) VRAI seulement pour les services fournis exclusivement par téléphone (c-à-d. entrevue téléphonique)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool TéléphoniqueSeulement
        {
            get { return (blTelephonicOnly); }
            set { blTelephonicOnly = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le sevice passe par un cycle complet ou par une entrée directe
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique si oui ou non le service passe par un cycle complet (FAUX) ou, aprèsl’entrée de facturation enregistrée est faite et fermée (VRAI) (vrai/faux Booléen)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool EntréeRapide
        {
            get { return (blQuickEntry); }
            set { blQuickEntry = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si un service est offer dans le "marque blanche" de la copagnie
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique si oui ou non le service est éligible pour le programme \"marque blanche \". (Vrai/faux booléen) S’il est éligible et que le processus de référence détermine que le service actuel fait parti du traitement « marque blanche », alors les exigences de validation pourraient être moins exigeantes. Actuellement, seulement le service CST est éligible pour la \"marque blanche \""),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool MarqueBlanche
        {
            get { return (blWhiteLabel); }
            set { blWhiteLabel = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique la classification des documents pour ce service
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Indique quel classement de documents devrait être utilisé par le sous-système de gestion de documents. Il est important que le calendrier d’échéanciers, si associé au service et s’il utilise des événements de documents c-à-d. %rapport…., soit synchronisé avec la classification de documents."),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string ClassificationDeDocuments
        {
            // Receives the value picked in DocumentClassificationLookUpEdit or column 14 after
            // Load.
            get { return (strDocumentClassification); }
            set { strDocumentClassification = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique les échéances pour le traitement régulier
        /// </summary>
        [System.ComponentModel.Category("TAT"),
               System.ComponentModel.Description("Contient le calendrier des échéanciers pour le traitement régulier, si service régulier requiert un suivi du calendrier des échéanciers – sinon est vide"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string Régulier
        {
            // Backs the Régulier row, filled from column 15 (StandardTATSchedule).
            get { return (strStandard); }
            set { strStandard = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique les échéances pour le traitement urgent
        /// </summary>
        [System.ComponentModel.Category("TAT"),
               System.ComponentModel.Description("Contient le calendrier des échéanciers pour le traitement urgent, si service urgent existe et requiert un suivi du calendrier des échéanciers – sinon est vide"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string Urgent
        {
            // Backs the Urgent schedule row, filled from column 16 (RushedTATSchedule).
            get { return (strRush); }
            set { strRush = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le le taux fixe est défini au niveau du service pour la compagnie fournisseur
        /// </summary>
        [System.ComponentModel.Category("AP"),
               System.ComponentModel.Description("Indique si oui ou non les consultants externes peuvent charger le taux fixe pour ce service (Valeur booléenne Vrai/Faux)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool TauxFixeActivéCP
        {
            get { return (blAPFlatRateEnabled); }
            set { blAPFlatRateEnabled = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le le détail de l'estimation est utilisé ou non lors de la facturation
        /// </summary>
        [System.ComponentModel.Category("AP"),
               System.ComponentModel.Description("Indique si oui ou non la nomenclature basée sur les entrées sera utilisée pour la facturation (Valeur booléenne Vrai/Faux)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool FacturationDétailléeCP
        {
            get { return (blAPDetailedBilling); }
            set { blAPDetailedBilling = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le taux peut être négocié avec le fournisseur avant que le service ne soit fourni
        /// </summary>
        [System.ComponentModel.Category("AP"),
               System.ComponentModel.Description("Indique si oui ou non un taux pourrait être négocié avec le consultant externe l’entrepreneur avant le début du service  (Valeur booléenne Vrai/Faux)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool TauxNégociableCP
        {
            get { return (blAPNegotiableRate); }
            set { blAPNegotiableRate = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique le coût maximal payable au fournisseur pour ce service à partir duquel le service doit être converti
        /// </summary>
        [System.ComponentModel.Category("AP"),
               System.ComponentModel.Description("Contient le coût maximal qui peut être chargé pour ce service. Si ce n’est pas zéro, le prochain champ contient l’ID service du service auquel ce service devrait être retourné"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string CoûtMaximalCP
        {
            // No editor block exists for this row, so the grid edits it with its default string
            // editor. Load fills it from column 20.
            get { return (strAPMaximumFee); }
            set { strAPMaximumFee = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique depuis ou vers quel service convertir le service une fois la somme maximale atteinte
        /// </summary>
        [System.ComponentModel.Category("AP"),
               System.ComponentModel.Description("Service pour lequel ce service doit être converti dès que la valeur « coût maximal » est atteinte"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public string RetournerAutreServiceCP
        {
            // Text of the selected flip service id, filled from column 21 (FlipService) by Load.
            get { return (strAPFlipService); }
            set { strAPFlipService = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le le taux fixe est défini au niveau du service pour la compagnie cliente
        /// </summary>
        [System.ComponentModel.Category("AR"),
               System.ComponentModel.Description("Indique si oui ou non le client peut être chargé le taux fixe pour ce service (Valeur booléenne Vrai/Faux) NOTE : Si taux fixe est activé, calendrier avec taux fixes doit être associé avec le service assureur / employeur au niveau de la configuration. Ça peut être une valeur unique ou une liste avec valeurs multiples. Si la liste contient des valeurs multiples au moment du traitement de la référence, le taux fixe approprié peut être sélectionné. Sinon Admin ou le controlleur doiut choisir le bon taux fixe avant que la facture AR soit créée. "),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool TauxFixeActivéCR
        {
            get { return (blARFlatRateEnabled); }
            set { blARFlatRateEnabled = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le le détail de l'estimation est utilisé ou non lors de la facturation
        /// </summary>
        [System.ComponentModel.Category("AR"),
               System.ComponentModel.Description("Indique si oui ou non la nomenclature basée sur les entrées sera utilisée pour la facturation (Valeur booléenne Vrai/Faux)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool FacturationDétailléeCR
        {
            get { return (blARDetailedBilling); }
            set { blARDetailedBilling = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le taux peut être négocié avec le client avant que le service soit demandé
        /// </summary>
        [System.ComponentModel.Category("AR"),
               System.ComponentModel.Description("Indique si le taux peut ou ne peut pas être négocié avec le client (incluant dossiers de contingence) avant même que le service ne débute (Valeur Booléenne Vraie / Faux)"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool TauxNegotiableCR
        {
            get { return (blARNegotiableRate); }
            set { blARNegotiableRate = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Indique si le taux est basé en contingence
        /// </summary>
        [System.ComponentModel.Category("AR"),
               System.ComponentModel.Description("Indique si oui ou non le taux est basé sur les résultats du service"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool ContingenceCR
        {
            get { return (blARContingency); }
            set { blARContingency = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Identificateur de note
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Note identifier"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public int Note
        {
            // Hidden from the grid by Browsable(false). Load fills it from column 26 (NoteID).
            // Save writes it only if the caller's mapping strings include it.
            get { return (intNote); }
            set { intNote = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Field initializers run before the constructor wherever they sit in the class, so placing
        /// backing fields after their properties changes nothing.
        /// </summary>
        private int intNote = 0;

        /// <summary>
        /// Backing field for EstActif, read from column 2 (IsActive) by Load.
        /// </summary>
        private bool blIsActive = false;
        /// <summary>
        /// Est actif ou non
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Est actif ou non"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.ReadOnly(false)]
        public bool EstActif
        {
            get { return (blIsActive); }
            set { blIsActive = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Neither Load nor Save reads or writes this field. Its value only changes through the
        /// IDservice property.
        /// </summary>
        private int intServiceID = 0;
        /// <summary>
        /// Identificateur de service
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Identificateur de service"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public int IDservice
        {
            get { return (intServiceID); }
            set { intServiceID = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Nom du service
        /// </summary>
        [System.ComponentModel.Category("Central"),
               System.ComponentModel.Description("Nom du service"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public string Nom
        {
            // Like IDservice, strName is only changed through this property. Load does not touch
            // it.
            get { return (strName); }
            set { strName = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Table où sont stockées les données
        /// </summary>
        [System.ComponentModel.Category("Link"),
               System.ComponentModel.Description("Table where values are stored to "),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public string TableName
        {
            // Changing TableName redirects every statement in Load and Save, but not the lookup
            // queries in AdjustEditors, whose table names are fixed.
            get { return (strTableName); }
            set { strTableName = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Record updation column mapping tracker 
        /// </summary>
        [System.ComponentModel.Category("Link"),
               System.ComponentModel.Description("values of the SET part of the update query"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public string UpdateMapping
        {
            // Text placed between " set " and the where clause of Save's UPDATE.
            get { return (strUpdateMapping); }
            set { strUpdateMapping = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Record loading column mapping tracker 
        /// </summary>
        [System.ComponentModel.Category("Link"),
               System.ComponentModel.Description("List of the fields to be loaded"),
               System.ComponentModel.DefaultValue(""),
               System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public string LoadParam
        {
            // A replacement must still return at least 27 columns in the order Load indexes them
            // (0 to 26), or reading fails or assigns values to the wrong fields.
            get { return (strLoadParam); }
            set { strLoadParam = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Fields for INSERT statement
        /// </summary>
        [System.ComponentModel.Category("Link"),
               System.ComponentModel.Description("List of the fields for INSERT statement"),
               System.ComponentModel.DefaultValue(""),
                System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public string InsertFields
        {
            // Inserted verbatim inside the parentheses of Save's INSERT column list.
            get { return (strInsertFields); }
            set { strInsertFields = value; welladexValueChanged = true; }
        }
        /// <summary>
        /// Values for INSERT statement
        /// </summary>
        [System.ComponentModel.Category("Link"),
               System.ComponentModel.Description("List of values to insert"),
               System.ComponentModel.DefaultValue(""),
                System.ComponentModel.Browsable(false),
               System.ComponentModel.ReadOnly(false)]
        public string InsertValues
        {
            // Inserted verbatim after "values(" in Save's INSERT, so it must list values in the
            // same order as InsertFields.
            get { return (strInsertValues); }
            set { strInsertValues = value; welladexValueChanged = true; }
        }
        #endregion
    }
}
