/*
 * Holds the settings of one service record, lets a DevExpress PropertyGridControl edit them, and
 * moves them to and from SQL Server. Every public property writes its private backing field and
 * sets welladexValueChanged. Load fills the backing fields straight from one row of TableName and
 * clears that flag, and Save clears it again after writing. Load reads columns by position, so the
 * column list in LoadParam and the reader indexes in Load must stay in the same order. Save never
 * reads the properties; it runs an UPDATE or INSERT built from the UpdateMapping, InsertFields and
 * InsertValues strings a caller has prepared. AdjustEditors walks the grid's category rows and
 * attaches check, masked text and lookup editors, filling each lookup through SQLLookUpEditValues;
 * MSSQLConnectionString and TALLETRAControlEnvironment must be set before Load or AdjustEditors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using System.ComponentModel;


namespace QuaraTia
{
    /// <summary>
    /// All editor objects are created with the instance and reused by every AdjustEditors call. The
    /// lookup DataTables, by contrast, are queried again and replaced on each call, so the instance
    /// keeps the tables from the most recent call.
    /// </summary>
    public class TALLETRAServiceProperties
    {
        #region LOCAL DECLARATION

        #region GLOBAL DECLARATION
        /// <summary>
        /// Used unchanged by Save, Load and every lookup query in AdjustEditors. Each of them opens
        /// its own SqlConnection from this string, so it must be set before any of them is called.
        /// </summary>
        public string MSSQLConnectionString = "";
        /// <summary>
        /// Selects the storage path in Save and Load. Only the value 2 is handled; any other value
        /// makes both methods throw an ApplicationException whose message contains the number.
        /// </summary>
        public int exnpsysRepositoryType = 2;
        /// <summary>
        /// Its LanguageID is appended to the WHERE clause of Load and of every lookup query, so
        /// rows of other languages are never returned. Save writes by HDRDisplayID alone and does
        /// not add this filter.
        /// </summary>
        public ControlEnvironment TALLETRAControlEnvironment;
        #endregion

        #region ADDITIONAL CONTROL RETURN PARAM
        public string exnpsysRepositoryDetails1;
        public string exnpsysRepositoryDetails2;
        public string exnpsysRepositoryDetails3;
        #endregion

        #region FLAG
        /// <summary>
        /// Dirty flag. Each property setter sets it to true, even when the new value equals the old
        /// one. Load and Save set it to false only after their database work has finished, so a
        /// call that throws leaves it as it was.
        /// </summary>
        public bool welladexValueChanged;
        #endregion

        #region LOCAL DECLARATION
        /// <summary>
        /// Built by CreateTable with one string column per property; it starts out null until that
        /// method runs.
        /// </summary>
        DataTable dtEntries;

        DataColumn myColumn;
        DataRow myRow;

        private string strDescription = "";
        private int intDisplayID = 0;

        /// <summary>
        /// Each repository editor is created once with the instance. AdjustEditors configures it
        /// and assigns it to the matching grid row, and later calls assign the same object again
        /// instead of creating a new one.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit DescriptionTextEdit = new RepositoryItemTextEdit();

        private bool blRushEnabled = false;

        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit RushEnabledCheckEdit = new RepositoryItemCheckEdit();

        private string strWeightFactor = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit WeightFactorTextEdit = new RepositoryItemTextEdit();

        private string strEstimatedCost = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit EstimatedCostTextEdit = new RepositoryItemTextEdit();

        private string strNomenclature = "";
        /// <summary>
        /// Lookup editors keep their list in a DataTable field next to them: column 0 of that table
        /// is the stored value and column 1 the text the user sees.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit NomenclatureLookUpEdit = new RepositoryItemLookUpEdit();
        /// <summary>
        /// Filled by AdjustEditors from TALLETRA_Setup_Nomenclature_HDR for the current language
        /// and used as the DataSource of NomenclatureLookUpEdit.
        /// </summary>
        DataTable NomenclatureDataTable;

        private string strProvider = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit ProviderLookUpEdit = new RepositoryItemLookUpEdit();
        /// <summary>
        /// Filled by AdjustEditors with the components of Type 44 for the current language;
        /// DisplayID is the stored key.
        /// </summary>
        DataTable ProviderDataTable;

        private bool blRequiresApproval = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit RequiresApprovalCheckEdit = new RepositoryItemCheckEdit();
        
        private bool blServiceFlipEnabled = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ServiceFlipEnabledCheckEdit = new RepositoryItemCheckEdit();

        private bool blClosingCodesRequired = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ClosingCodesRequiredCheckEdit = new RepositoryItemCheckEdit();

        private bool blTelephonicOnly = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit TelephonicOnlyCheckEdit = new RepositoryItemCheckEdit();

        private bool blQuickEntry = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit QuickEntryCheckEdit = new RepositoryItemCheckEdit();

        private bool blWhiteLabel = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit WhiteLabelCheckEdit = new RepositoryItemCheckEdit();

        private string strDocumentClassification = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit DocumentClassificationLookUpEdit = new RepositoryItemLookUpEdit();
        /// <summary>
        /// Filled by AdjustEditors with every column of the TripleID header rows of Type 2, so its
        /// first two columns decide key and text.
        /// </summary>
        DataTable DocumentClassificationDataTable;

        private string strStandard = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit StandardLookUpEdit = new RepositoryItemLookUpEdit();
        /// <summary>
        /// Standard and Rush each hold their own copy of the same TAT header query result, so the
        /// two editors never share a DataSource.
        /// </summary>
        DataTable StandardDataTable;

        private string strRush = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit RushLookUpEdit = new RepositoryItemLookUpEdit();
        DataTable RushDataTable;
        private bool blAPFlatRateEnabled = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit APFlatRateEnabledCheckEdit = new RepositoryItemCheckEdit();

        private bool blAPDetailedBilling = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit APDetailedBillingCheckEdit = new RepositoryItemCheckEdit();

        private bool blAPNegotiableRate = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit APNegotiableRateCheckEdit = new RepositoryItemCheckEdit();

        /// <summary>
        /// Starts at "0" rather than empty, unlike the other text fields. Load overwrites it with
        /// MaximumFee as text, and AdjustEditors assigns it no editor, so the grid's default editor
        /// is used for it.
        /// </summary>
        private string strAPMaximumFee = "0";

        private string strAPFlipService = "";
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit APFlipServiceLookUpEdit = new RepositoryItemLookUpEdit();
        /// <summary>
        /// Holds the service header list for the current language, keyed by HDRDisplayID, used by
        /// the APFlipService lookup.
        /// </summary>
        DataTable APFlipServiceDataTable;
        private bool blARFlatRateEnabled = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARFlatRateEnabledCheckEdit = new RepositoryItemCheckEdit();

        private bool blARDetailedBilling = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARDetailedBillingCheckEdit = new RepositoryItemCheckEdit();

        private bool blARNegotiableRate = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARNegotiableRateCheckEdit = new RepositoryItemCheckEdit();

        private bool blARContingency = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ARContingencyCheckEdit = new RepositoryItemCheckEdit();
        /// <summary>
        /// Filled from NoteID by Load. A NULL NoteID arrives as an empty string, which
        /// Convert.ToInt32 rejects, and the whole load then fails.
        /// </summary>
        private int intNote = 0;


        private bool blIsActive = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit IsActiveCheckEdit = new RepositoryItemCheckEdit();

        /// <summary>
        /// Not read or written by Load or Save; only the ServiceID property touches it.
        /// </summary>
        private int intServiceID = 0;

        private string strName = "";

        /// <summary>
        /// Default target of Save and Load. The header table used by Load(true) and by the lookup
        /// queries is written into those queries and does not follow this value.
        /// </summary>
        string strTableName = "TALLETRA_Setup_Service_Detail";
        /// <summary>
        /// Starts empty. Save puts it after SET exactly as given, so a caller must fill it before
        /// an existing row is saved.
        /// </summary>
        private string strUpdateMapping ="";
        /// <summary>
        /// Twenty-seven columns that Load reads by index 0 through 26, in this order. The isnull
        /// wrappers turn a NULL StandardTATSchedule or RushedTATSchedule into -1, so Standard or
        /// Rush loads as "-1" instead of an empty string. Inserting, removing or moving a column
        /// here shifts every later index in Load.
        /// </summary>
        private string strLoadParam = "[HDRDisplayID],[Description],[IsActive],[RushEnabled],[WeightFactor],[EstimatedCost],[Nomenclature],[ProviderID2],[RequiresApproval],[ServiceFlipEnabled],[ClosingCodesRequired],[TelephonicOnly],[QuickEntry],[WhiteLabelEligible],[DocumentClassID3],isnull([StandardTATSchedule],-1),isnull([RushedTATSchedule],-1),[APFlatRateEnabled],[APDtlRateEnabled],[APNegRateEnabled],[MaximumFee],[FlipService],[ARFlatRateEnabled],[ARDtlRateEnabled],[ARNegRateEnabled],[ARContingency],[NoteID]";
        /// <summary>
        /// Column list placed inside the parentheses of Save's INSERT; its entries must pair one to
        /// one, in order, with the values in InsertValues.
        /// </summary>
        private string strInsertFields = "";
        /// <summary>
        /// Value list placed inside values( ) of Save's INSERT; like UpdateMapping it is used
        /// exactly as the caller wrote it.
        /// </summary>
        private string strInsertValues = "";

        #endregion

        #endregion

        #region GLOBAL PROPERTIES

        #region CORE - GENERIC  PROPERTIES

        /// <summary>
        /// Key of the record. Save and Load compare it against HDRDisplayID; Load(false) reads by
        /// it, and Load(true) overwrites it with the key of the row found by Description.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Service index / identifier"), DefaultValue("")]
        public int DisplayID
        {
            get { return intDisplayID; }
            set { intDisplayID = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Core"), Description("Service name"), DefaultValue("")]
        public string Description
        {
            get { return strDescription; }
            set { strDescription = value; welladexValueChanged = true; }
        }
        
        /// <summary>
        /// Read from column 3 by Load and edited with RushEnabledCheckEdit.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Indicates whether or not service can be “rushed”. "), DefaultValue("")]
        public bool RushEnabled
        {
            get { return blRushEnabled; }
            set { blRushEnabled = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Stored as text. AdjustEditors gives its row a numeric mask, but Load keeps the value
        /// exactly as the database returns it, so the field can hold any text that came from the
        /// table.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Number from 0.5 to 3.0 which is defining service complexity relative to other services  and it’s used for correct load calculation"), DefaultValue("")]
        public string WeightFactor
        {
            get { return strWeightFactor; }
            set { strWeightFactor = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Text value edited through a currency mask set up in AdjustEditors; Load reads column 5
        /// into it.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Indicates which nomenclature should be used for activity tracking and detailed billing if enabled. Currently there are two identified (DEFAULT and DRATENIX)  "), DefaultValue("")]
        public string EstimatedCost
        {
            get { return strEstimatedCost; }
            set { strEstimatedCost = value; welladexValueChanged = true; }
        }


        /// <summary>
        /// Holds the key chosen in the nomenclature lookup, which uses HDRDisplayID as value member
        /// and Description as shown text; Load reads column 6 into it.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Nomenclature to used for activity tracking"), DefaultValue("")]
        public string Nomenclature
        {
            get { return strNomenclature; }
            set { strNomenclature = value; welladexValueChanged = true; }
        }



        /// <summary>
        /// Loaded from ProviderID2, column 7. AdjustEditors offers its choices from
        /// TALLETRA_Setup_DualID_Component rows with Type 44, using DisplayID as the stored key.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Indicates whether or not service can be outsources to the vendor (Drop down list with following choices: External – vendors  only are providing the service , Internal – only Northwind consultants are providing the service  and Mixed (vendor or consultant can provide the service) (NOTE:ProviderID2 / 44)."), DefaultValue("")]
        public string Provider
        {
            get { return strProvider; }
            set { strProvider = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Loaded from column 8; the AP and AR flags below follow the same pattern of a bit column
        /// read as "True"/"False" text and a check editor.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Indicates if service should be approved by QCM to make sure that service requested is appropriate. (Boolean value True / False). When original referral for a service type is inappropriate (situation with Voc Tools) and the referral is flipped to a different service type (i.e. referred for TSA but more appropriate for VE) – this is unrelated to a max fee , see below)."), DefaultValue("")]
        public bool RequiresApproval
        {
            get { return blRequiresApproval; }
            set { blRequiresApproval = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Core"), Description(" Indicates whether or not service can be changed (flipped) into another service when maximum fee is reached. (Boolean value True / False) ( Currently, This applies to Employer Services Only when max billing fee is reached for ACS it is then flipped into Disability Management Service)"), DefaultValue("")]
        public bool ServiceFlipEnabled
        {
            get { return blServiceFlipEnabled; }
            set { blServiceFlipEnabled = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Core"), Description("Contains indicator whether  or not closure codes should be assigned during service closing (Boolean True / False) Actual closure codes will be defined on the insurer / employer level (under Transaction tab)"), DefaultValue("")]
        public bool ClosingCodesRequired
        {
            get { return blClosingCodesRequired; }
            set { blClosingCodesRequired = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Core"), Description("Service is telephonic only. (Boolean True / False) TRUE only for the services which are provided exclusively via phone (I.e. Telephonic interview ) "), DefaultValue("")]
        public bool TelephonicOnly
        {
            get { return blTelephonicOnly; }
            set { blTelephonicOnly = value; welladexValueChanged = true; }
        }


        [ReadOnly(false), Category("Core"), Description("Indicates whether or not service goes thru full cycle (FALSE) or , after registration billing entry is made and closed (TRUE) (Boolean True / False)"), DefaultValue("")]
        public bool QuickEntry
        {
            get { return blQuickEntry; }
            set { blQuickEntry = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Its database column is WhiteLabelEligible, column 13, although the property and the grid
        /// row are named WhiteLabel.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Indicates whether or not service is eligible for “white label” program. (Boolean True / False) If it’s eligible and referral process determines that actual service is part of the “white label” processing than validation requirements might be less demanding. Currently, only HMS service is eligible for “white label”."), DefaultValue("")]
        public bool WhiteLabel
        {
            get { return blWhiteLabel; }
            set { blWhiteLabel = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Loaded from DocumentClassID3, column 14. Its lookup is filled with select *, so the
        /// first table column is taken as the key and the second as the shown text.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Indicates which document classification should be used by document management subsystem. It’s important that TAT schedule if associated with the service, if it’s using document events i.e. %REPORT…. to be in sync with document classification."), DefaultValue("")]
        public string DocumentClassification
        {
            get { return strDocumentClassification; }
            set { strDocumentClassification = value; welladexValueChanged = true; }
        }

        #endregion

        #region TAT - GENERIC PROPERTIES
        
        /// <summary>
        /// Loaded through isnull(StandardTATSchedule,-1), so a record without a standard schedule
        /// carries "-1". The lookup keys are HDRDisplayID values of TALLETRA_Setup_TAT_HDR.
        /// </summary>
        [ReadOnly(false), Category("TAT"), Description("Contains TAT schedule for standard handling, if service standard handling requires TAT schedule monitoring -  otherwise is empty"), DefaultValue("")]
        public string Standard
        {
            get { return strStandard; }
            set { strStandard = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Loaded through isnull(RushedTATSchedule,-1), column 16; it uses the same TAT header list
        /// as Standard but a separate editor and table.
        /// </summary>
        [ReadOnly(false), Category("TAT"), Description("Contains TAT schedule for rush handling, if service rush handling exists and requires TAT schedule monitoring  -  otherwise is empty"), DefaultValue("")]
        public string Rush
        {
            get { return strRush; }
            set { strRush = value; welladexValueChanged = true; }
        }

        #endregion

        #region PAYABLES - GENERIC PROPERTIES
        
        [ReadOnly(false), Category("Payables"), Description("Indicates whether or not subcontractors can charge flat rate for the service  (Boolean value True / False)"), DefaultValue("")]
        public bool APFlatRateEnabled
        {
            get { return blAPFlatRateEnabled; }
            set { blAPFlatRateEnabled = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Payables"), Description("Indicates whether or not nomenclature based entries will be used for billing (Boolean value True / False)"), DefaultValue("")]
        public bool APDetailedBilling
        {
            get { return blAPDetailedBilling; }
            set { blAPDetailedBilling = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Payables"), Description("Indicates whether or not rate should be negotiated with contractor prior to service start (Boolean value True / False)"), DefaultValue("")]
        public bool APNegotiableRate
        {
            get { return blAPNegotiableRate; }
            set { blAPNegotiableRate = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Text, not a number; no masked editor is attached to it, so the grid accepts whatever
        /// text is typed and Load keeps MaximumFee as the database renders it.
        /// </summary>
        [ReadOnly(false), Category("Payables"), Description("Contains maximum fee that can be charged for the service. If not zero, next field contains service ID of the service which this service should be “flipped “into"), DefaultValue("")]
        public string APMaximumFee
        {
            get { return strAPMaximumFee; }
            set { strAPMaximumFee = value; welladexValueChanged = true; }
        }

        /// <summary>
        /// Loaded from FlipService, column 21. Its lookup lists every service header of the current
        /// language, keyed by HDRDisplayID.
        /// </summary>
        [ReadOnly(false), Category("Payables"), Description("Service which this service should be converted into once “Maximum Fee” value is reached"), DefaultValue("")]
        public string APFlipService
        {
            get { return strAPFlipService; }
            set { strAPFlipService = value; welladexValueChanged = true; }
        }
        #endregion

        #region RECEIVABLES - GENERIC PROPERTIES
        /// <summary>
        /// The description text is built by concatenating three literals, which the compiler joins
        /// into one constant as attribute arguments require.
        /// </summary>
        [ReadOnly(false), Category("Receivables"), Description("Indicates whether or not customer can charged flat rate for the service (Boolean value True / False)  "
        + "NOTE: If flat rate is enabled schedule with flat rates must me associated with the service at insurer / employer setup level . It can be single value or list with multiple values. If list contains multiple values during referral processing proper flat rate can be selected. If not then Admin or Controller"
 +" must select proper flat rate before AR invoice is created."), DefaultValue("")]
        public bool ARFlatRateEnabled
        {
            get { return blARFlatRateEnabled; }
            set { blARFlatRateEnabled = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Receivables"), Description("Indicates whether or not nomenclature based entries will be used for billing (Boolean value True / False)"), DefaultValue("")]
        public bool ARDetailedBilling
        {
            get { return blARDetailedBilling; }
            set { blARDetailedBilling = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Receivables"), Description("Indicates whether or not rate should be negotiated with customer  (including contingency based files) prior to service start (Boolean value True / False)"), DefaultValue("")]
        public bool ARNegotiableRate
        {
            get { return blARNegotiableRate; }
            set { blARNegotiableRate = value; welladexValueChanged = true; }
        }

        [ReadOnly(false), Category("Receivables"), Description("Indicates whether or not rate is based on service results."), DefaultValue("")]
        public bool ARContingency
        {
            get { return blARContingency; }
            set { blARContingency = value; welladexValueChanged = true; }
        }
        #endregion
        
        #region NOTE PROPERTIES

        /// <summary>
        /// Hidden from the grid by Browsable(false), so it is set only by code or by Load from
        /// NoteID.
        /// </summary>
        [Browsable(false), ReadOnly(false), Category("Core"), Description("Note identifier"), DefaultValue("")]
        public int Note
        {
            get { return intNote; }
            set { intNote = value; welladexValueChanged = true; }
        }
        #endregion

        #region INTERNAL PROPORTIES

        /// <summary>
        /// Read from column 2 by Load, ahead of RushEnabled, although it is declared after the
        /// receivables flags here; its check editor is the last one AdjustEditors assigns.
        /// </summary>
        [ReadOnly(false), Category("Core"), Description("Is active or not"), DefaultValue("")]
        public bool IsActive
        {
            get { return blIsActive; }
            set { blIsActive = value; welladexValueChanged = true; }
        }


        /// <summary>
        /// Hidden from the grid; neither Load nor Save uses it, so its value lives only in this
        /// object.
        /// </summary>
        [Browsable(false), ReadOnly(false), Category("Core"), Description("Service identifier"), DefaultValue("")]
        public int ServiceID
        {
            get { return intServiceID; }
            set { intServiceID = value; welladexValueChanged = true; }
        }


        /// <summary>
        /// Hidden from the grid and not part of Load or Save, which use Description for the shown
        /// service text.
        /// </summary>
        [Browsable(false), ReadOnly(false), Category("Core"), Description("Name of the service"), DefaultValue("")]
        public string Name
        {
            get { return strName; }
            set { strName = value; welladexValueChanged = true; }
        }
        #endregion

        #region LINK
        //Link to the Data

        [Browsable(false), ReadOnly(false), Category("Link"), Description("Table where values are stored to "), DefaultValue("")]
        public string TableName
        {
            // Both Save and Load address this table, including Save's existence count; changing it
            // moves every read and write to the new table.
            get { return strTableName; }
            set { strTableName = value; welladexValueChanged = true; }
        }

        [Browsable(false), ReadOnly(false), Category("Link"), Description("values of the SET part of the update query"), DefaultValue("")]
        public string UpdateMapping
        {
            // The SET text of Save's UPDATE; because the setter also raises welladexValueChanged,
            // preparing it marks the object as changed.
            get { return strUpdateMapping; }
            set { strUpdateMapping = value; welladexValueChanged = true; }
        }


        [Browsable(false), ReadOnly(false), Category("Link"), Description("List of the fields to be loaded"), DefaultValue("")]
        public string LoadParam
        {
            // A replacement list must still deliver the same 27 columns in the same order and with
            // compatible values, since Load indexes the reader by position and converts each slot
            // to a fixed type.
            get { return strLoadParam; }
            set { strLoadParam = value; welladexValueChanged = true; }
        }

        [Browsable(false), ReadOnly(false), Category("Link"), Description("List of the fields for INSERT statement"), DefaultValue("")]
        public string InsertFields
        {
            get { return strInsertFields; }
            set { strInsertFields = value; welladexValueChanged = true; }
        }

        [Browsable(false), ReadOnly(false), Category("Link"), Description("List of values to insert"), DefaultValue("")]
        public string InsertValues
        {
            get { return strInsertValues; }
            set { strInsertValues = value; welladexValueChanged = true; }
        }

        #endregion


        #endregion

        #region FUNCTIONS
        #region PUBLIC

        #region Save (Write) data
        /// <summary>
        /// Writes the record with two statements on one connection: a count of rows whose
        /// HDRDisplayID equals DisplayID, then an UPDATE when the count is above zero or an INSERT
        /// when it is zero. Only the caller-built strings and DisplayID go into the SQL; the other
        /// properties are not read here. Any failure, including an unknown repository type, reaches
        /// the caller as an ApplicationException with Source "System".
        /// </summary>
        public void Save()
        {
            // SqlConnection is used.
            SqlConnection MSSQLConn = null;

            // SqlCommand is used.
            SqlCommand MSSQLComm = null;

            string strTemp;
            int intTemp;

            try
            {
                switch (exnpsysRepositoryType)
                {

                    case 2:

                        MSSQLConn = new SqlConnection(MSSQLConnectionString);
                        // The connection is opened once and shared by the count and the write, so
                        // both statements run in sequence on the same session.
                        MSSQLConn.Open();

                        //Check if HDR info exists
                        strTemp = "select count(*) from " + TableName + " where HDRDisplayID = " + intDisplayID.ToString();
                        MSSQLComm = new SqlCommand(strTemp, MSSQLConn);

                        // count(*) comes back as a boxed int, so the direct cast works. A count of
                        // 2 or more still takes the UPDATE path, and the UPDATE then changes every
                        // row with that HDRDisplayID.
                        intTemp = (int)MSSQLComm.ExecuteScalar();

                        // The closing single quote after UpdateMapping and after InsertValues is
                        // added here, so both strings must end inside an opened string literal.
                        // For example, UpdateMapping Description = 'Intake with DisplayID 7 gives
                        // UPDATE TALLETRA_Setup_Service_Detail set Description = 'Intake' where
                        // HDRDisplayID = 7.
                        if (intTemp > 0)
                            strTemp = "UPDATE " + TableName + " set " + UpdateMapping + "' where HDRDisplayID = " + intDisplayID.ToString();
                        else
                            strTemp = "INSERT INTO " + TableName + " (" + InsertFields + ") values(" + InsertValues + "')";


                        MSSQLComm = new SqlCommand(strTemp, MSSQLConn);
                        // Success is judged only by the absence of an exception; the number of
                        // affected rows returned here is not compared against anything.
                        intTemp = MSSQLComm.ExecuteNonQuery();

                        MSSQLConn.Close();

                        // Reached only after the statement has run and the connection has closed,
                        // so a save that throws leaves welladexValueChanged unchanged.
                        welladexValueChanged = false;
                        break;
                    default:
                        // This exception is thrown inside the try, so the catch below wraps it
                        // again. With exnpsysRepositoryType 5 the caller sees "Save properties
                        // failed:Save properties failed: Method 5 not recognized as valid.".
                        ApplicationException err = new ApplicationException("Save properties failed: Method " + exnpsysRepositoryType.ToString() + " not recognized as valid.");
                        err.Source = "System";
                        throw err;
                }
            }
            catch (Exception e)
            {
                // Disposing the connection also closes it when the failure came after Open. The
                // new exception keeps only the original message, not its type.
                if (MSSQLConn != null)
                    MSSQLConn.Dispose();

                if (MSSQLComm != null)
                    MSSQLComm.Dispose();


                ApplicationException err = new ApplicationException("Save properties failed:" + e.Message);
                err.Source = "System";
                throw err;
            }
               
        }
        #endregion
        

        #region Load data - Default method
        /// <summary>
        /// Shorthand for Load(false), which looks the record up by DisplayID.
        /// </summary>
        public void Load()
        {
            Load(false);    
        }
        #endregion

        #region Load data 
        /// <summary>
        /// Fills every backing field from one row of TableName. With FromDescription false the row
        /// is chosen by DisplayID and the current LanguageID; with true, by the first
        /// TALLETRA_Setup_Service_HDR header whose Description matches, again in the current
        /// language. Fields are assigned directly rather than through the properties, so
        /// welladexValueChanged is not raised and is cleared at the end. Any failure is rethrown as
        /// an ApplicationException starting with "Load properties failed:".
        /// </summary>
        public void Load(bool FromDescription)
        {
            // SqlConnection is used.
            SqlConnection MSSQLConn = null;

            // SqlCommand is used.
            SqlCommand MSSQLComm = null;



            string strTemp;
            SqlDataReader MSSQLReader;

            try
            {
                // As in Save, only case 2 reads from the database, and the default branch's
                // exception is wrapped a second time by the catch.
                switch (exnpsysRepositoryType)
                {

                    case 2:

                        // The DisplayID query reads the HDRDisplayID column first, so intDisplayID
                        // is reassigned with the same value it was searched by.
                        strTemp = "SELECT " + LoadParam + " FROM " + TableName + " where HDRDisplayID = " + intDisplayID.ToString() + " and LanguageID2 = " + TALLETRAControlEnvironment.LanguageID;

                        // Both TOP 1 clauses keep the result to one header and one detail row when
                        // descriptions repeat; with no ORDER BY, the server decides which one. If
                        // no header matches, the subquery yields NULL, the equality is never true
                        // and no row comes back.
                        if (FromDescription)
                            strTemp = "SELECT top 1 " + LoadParam + " FROM " + TableName + " where HDRDisplayID = (select top 1 HDRDIsplayID from  TALLETRA_Setup_Service_HDR where Description = @Description and LanguageID2 = " + TALLETRAControlEnvironment.LanguageID.ToString() + ") and LanguageID2 = " + TALLETRAControlEnvironment.LanguageID.ToString();

                        MSSQLConn = new SqlConnection(MSSQLConnectionString);
                        MSSQLConn.Open();

                        MSSQLComm = new SqlCommand(strTemp, MSSQLConn);
                        // Only the description travels as a parameter; the DisplayID and
                        // LanguageID values are written into the text of the query.
                        if (FromDescription)
                            MSSQLComm.Parameters.AddWithValue("@Description", strDescription ?? string.Empty);
                        MSSQLReader = MSSQLComm.ExecuteReader();
                        // The result of Read is not checked. When no row matches, the first
                        // indexer call below throws, and the catch turns that into an
                        // ApplicationException while every field keeps its earlier value.
                        MSSQLReader.Read();

                        //Locate values in appropriate property, starting with first one

                        intDisplayID = Convert.ToInt32(MSSQLReader[0].ToString());
                        // Each value is read as text and then converted. A bit column gives "True"
                        // or "False", which Convert.ToBoolean accepts, while a NULL gives an empty
                        // string that makes Convert.ToBoolean or Convert.ToInt32 throw. The load
                        // then stops part way, with the fields before that column already
                        // overwritten.
                        strDescription = MSSQLReader[1].ToString();
                        blIsActive = Convert.ToBoolean(MSSQLReader[2].ToString());
                        blRushEnabled = Convert.ToBoolean(MSSQLReader[3].ToString());
                        strWeightFactor = MSSQLReader[4].ToString();
                        strEstimatedCost= MSSQLReader[5].ToString();
                        strNomenclature= MSSQLReader[6].ToString();
                        strProvider= MSSQLReader[7].ToString();
                        blRequiresApproval = Convert.ToBoolean(MSSQLReader[8].ToString());
                        blServiceFlipEnabled = Convert.ToBoolean(MSSQLReader[9].ToString());
                        blClosingCodesRequired = Convert.ToBoolean(MSSQLReader[10].ToString());
                        blTelephonicOnly=Convert.ToBoolean(MSSQLReader[11].ToString());
                        blQuickEntry=Convert.ToBoolean(MSSQLReader[12].ToString());
                        blWhiteLabel=Convert.ToBoolean(MSSQLReader[13].ToString());
                        strDocumentClassification=MSSQLReader[14].ToString();
                        // Standard and Rush come from the isnull(...,-1) columns, so a missing
                        // schedule arrives here as "-1".
                        strStandard=MSSQLReader[15].ToString();
                        strRush=MSSQLReader[16].ToString();
                        blAPFlatRateEnabled=Convert.ToBoolean(MSSQLReader[17].ToString());
                        blAPDetailedBilling=Convert.ToBoolean(MSSQLReader[18].ToString());
                        blAPNegotiableRate=Convert.ToBoolean(MSSQLReader[19].ToString());
                        strAPMaximumFee=MSSQLReader[20].ToString();
                        strAPFlipService=MSSQLReader[21].ToString();
                        blARFlatRateEnabled=Convert.ToBoolean(MSSQLReader[22].ToString());
                        blARDetailedBilling=Convert.ToBoolean(MSSQLReader[23].ToString());
                        blARNegotiableRate=Convert.ToBoolean(MSSQLReader[24].ToString());
                        blARContingency=Convert.ToBoolean(MSSQLReader[25].ToString());
                        intNote=Convert.ToInt32(MSSQLReader[26].ToString());

                        // The reader is closed before the connection, and only on this success
                        // path; the catch below disposes just the connection and the command.
                        MSSQLReader.Close();
                        MSSQLReader.Dispose();
                        MSSQLConn.Close();

                        // Cleared after a successful load so that freshly read values do not count
                        // as user changes.
                        welladexValueChanged = false;
                        break;
                    default:
                        ApplicationException err = new ApplicationException("Load properties failed: Method " + exnpsysRepositoryType.ToString() + " not recognized as valid.");
                        err.Source = "System";
                        throw err;
                }
            }
            catch (Exception e)
            {
                if (MSSQLConn != null)
                    MSSQLConn.Dispose();

                if (MSSQLComm != null)
                    MSSQLComm.Dispose();

                ApplicationException err = new ApplicationException("Load properties failed:" + e.Message);
                err.Source = "System";
                throw err;
            }
        }
        #endregion

        #region Adjust UI editors by control constrains

        /// <summary>
        /// Gives selected grid rows their editors. For each property it scans the top-level rows,
        /// which the Category attributes turn into category rows, and their direct children for a
        /// row whose FieldName equals the property name, assigns the editor and stops at the first
        /// match. A property row at another depth, or one missing from the grid, is skipped without
        /// error. The five lookups each run their query before the search, whether or not the row
        /// is found, and SQL errors are not caught here.
        /// </summary>
        public void AdjustEditors(PropertyGridControl DisplayPropertyGrid)
        {
            int intRow;
            bool blFound;  //boolean to exit the loop in case the desired Property is found

            int intPos;

            blFound = false;
            intRow = 0;
            intPos = 0;

            // The & does not short-circuit, but both sides are plain checks, so the result matches
            // &&. After a match the inner loop's intRow++ runs, its condition then fails on
            // !blFound, and the outer loop ends the same way.
            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                // intRow restarts for each top-level row; it is declared outside the loop, so the
                // inner for needs no initializer.
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                   

                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "Description")
                    {
                        DescriptionTextEdit.Mask.BeepOnError = true;
                        DescriptionTextEdit.Mask.EditMask = "n";
                        // With MaskType.None the "n" EditMask is not applied and any text can be
                        // typed; BeepOnError only takes effect when a mask rejects input.
                        DescriptionTextEdit.Mask.MaskType = MaskType.None;
                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = DescriptionTextEdit;
                        blFound = true;
                    }  
                }
            }

                        // AutoHeight false lets the check editor take the row's height instead of
                        // computing its own; each check editor below is set up the same way before
                        // its search.
                        RushEnabledCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        // Same two-level search as for Description, repeated with a fresh blFound
                        // for each property so an earlier match does not stop the next search.
                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "RushEnabled")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = RushEnabledCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "WeightFactor")
                    {
                        WeightFactorTextEdit.Mask.BeepOnError = true;
                        WeightFactorTextEdit.Mask.EditMask = "n";
                        // Numeric mask with .NET format "n": digits with group separators and two
                        // decimals, so 1.5 shows as 1.50.
                        WeightFactorTextEdit.Mask.MaskType = MaskType.Numeric;
                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = WeightFactorTextEdit;
                        blFound = true;
                    }
                }
            }

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "EstimatedCost")
                    {
                        EstimatedCostTextEdit.Mask.BeepOnError = true;
                        // Currency format "c" follows the current culture, so 120 shows as $120.00
                        // under en-US.
                        EstimatedCostTextEdit.Mask.EditMask = "c";
                        EstimatedCostTextEdit.Mask.MaskType = MaskType.Numeric;
                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = EstimatedCostTextEdit;
                        blFound = true;
                    }
                }
            }


            NomenclatureLookUpEdit.AutoHeight = false;
            // Run on every call; the returned table replaces the previous one and becomes the
            // DataSource before the row search, so the list is bound even when the Nomenclature
            // row is not found.
            NomenclatureDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select HDRDisplayID,Description,ExtDescription from TALLETRA_Setup_Nomenclature_HDR where LanguageID2 = " + TALLETRAControlEnvironment.LanguageID);
            NomenclatureLookUpEdit.DataSource = NomenclatureDataTable; ;
            NomenclatureLookUpEdit.Name = "Nomenclature";

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "Nomenclature")
                    {
                        // A DataColumn's Caption equals its ColumnName unless set otherwise, so
                        // the display member is the Description column and the value member
                        // HDRDisplayID. The value written to Nomenclature is therefore the key,
                        // not the text.
                        NomenclatureLookUpEdit.DisplayMember = NomenclatureDataTable.Columns[1].Caption;
                        NomenclatureLookUpEdit.ValueMember = NomenclatureDataTable.Columns[0].Caption;
                        // DisableTextEditor blocks typing in the cell, so only keys present in the
                        // lookup table can be chosen from the drop-down.
                        NomenclatureLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                       
                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = NomenclatureLookUpEdit;
                        blFound = true;
                    }
                }
            }

            ProviderLookUpEdit.AutoHeight = false;
            // Only component rows of Type 44 are offered; DisplayID becomes the stored value and
            // Description the shown text.
            ProviderDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select DisplayID,Description,ExtDescription from TALLETRA_Setup_DualID_Component where Type = 44 and LanguageID2 =" + TALLETRAControlEnvironment.LanguageID);
            ProviderLookUpEdit.DataSource = ProviderDataTable; ;
            ProviderLookUpEdit.Name = "Provider";

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "Provider")
                    {
                        ProviderLookUpEdit.DisplayMember = ProviderDataTable.Columns[1].Caption;
                        ProviderLookUpEdit.ValueMember = ProviderDataTable.Columns[0].Caption;
                        ProviderLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = ProviderLookUpEdit;
                        blFound = true;
                    }
                }
            }

                        // RequiresApproval, ServiceFlipEnabled, ClosingCodesRequired,
                        // TelephonicOnly, QuickEntry and WhiteLabel each get their own check
                        // editor through the same search.
                        RequiresApprovalCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "RequiresApproval")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = RequiresApprovalCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        ServiceFlipEnabledCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "ServiceFlipEnabled")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = ServiceFlipEnabledCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        ClosingCodesRequiredCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "ClosingCodesRequired")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = ClosingCodesRequiredCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

            TelephonicOnlyCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "TelephonicOnly")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = TelephonicOnlyCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

            QuickEntryCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "QuickEntry")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = QuickEntryCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        WhiteLabelCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "WhiteLabel")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = WhiteLabelCheckEdit;
                                    blFound = true;
                                }
                            }
                        }


            DocumentClassificationLookUpEdit.AutoHeight = false;
            // select * makes the editor depend on the physical column order of
            // TALLETRA_Setup_TripleID_HDR: column 0 becomes the key and column 1 the shown text.
            // Rows are limited to Type 2 in the current language.
            DocumentClassificationDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select * from dbo.TALLETRA_Setup_TripleID_HDR where Type = 2 and LanguageID2 = " + TALLETRAControlEnvironment.LanguageID);
            DocumentClassificationLookUpEdit.DataSource = DocumentClassificationDataTable; ;
            DocumentClassificationLookUpEdit.Name = "DocumentClassification";

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "DocumentClassification")
                    {
                        DocumentClassificationLookUpEdit.DisplayMember = DocumentClassificationDataTable.Columns[1].Caption;
                        DocumentClassificationLookUpEdit.ValueMember = DocumentClassificationDataTable.Columns[0].Caption;
                        DocumentClassificationLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = DocumentClassificationLookUpEdit;
                        blFound = true;
                    }
                }
            }


            StandardLookUpEdit.AutoHeight = false;
            // Standard and Rush run the same TAT header query, but each keeps its own DataTable
            // and editor, so rebinding one never affects the other.
            StandardDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select HDRDisplayID,Description,ExtDescription from  dbo.TALLETRA_Setup_TAT_HDR where LanguageID2 = " + TALLETRAControlEnvironment.LanguageID);
            StandardLookUpEdit.DataSource = StandardDataTable; ;
            StandardLookUpEdit.Name = "Standard";

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "Standard")
                    {
                        StandardLookUpEdit.DisplayMember = StandardDataTable.Columns[1].Caption;
                        StandardLookUpEdit.ValueMember = StandardDataTable.Columns[0].Caption;
                        StandardLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = StandardLookUpEdit;
                        blFound = true;
                    }
                }
            }

            RushLookUpEdit.AutoHeight = false;
            // Second run of the TAT header query for the Rush row, into RushDataTable.
            RushDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select HDRDisplayID,Description,ExtDescription from  dbo.TALLETRA_Setup_TAT_HDR where LanguageID2 = " + TALLETRAControlEnvironment.LanguageID);
            RushLookUpEdit.DataSource = RushDataTable; ;
            RushLookUpEdit.Name = "Rush";

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "Rush")
                    {
                        RushLookUpEdit.DisplayMember = RushDataTable.Columns[1].Caption;
                        RushLookUpEdit.ValueMember = RushDataTable.Columns[0].Caption;
                        RushLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = RushLookUpEdit;
                        blFound = true;
                    }
                }
            }

                        // The three payables flags get their check editors here; APMaximumFee,
                        // which sits between them and APFlipService, gets none.
                        APFlatRateEnabledCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "APFlatRateEnabled")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = APFlatRateEnabledCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        APDetailedBillingCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "APDetailedBilling")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = APDetailedBillingCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        APNegotiableRateCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "APNegotiableRate")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = APNegotiableRateCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

            APFlipServiceLookUpEdit.AutoHeight = false;
            // The flip target list holds every service header of the language, including the
            // record being edited.
            APFlipServiceDataTable = SQLLookUpEditValues(MSSQLConnectionString, "select HDRDisplayID,Description,ExtDescription from  TALLETRA_Setup_Service_HDR where LanguageID2 = " + TALLETRAControlEnvironment.LanguageID);
            APFlipServiceLookUpEdit.DataSource = APFlipServiceDataTable; ;
            APFlipServiceLookUpEdit.Name = "APFlipService";

            blFound = false;
            intRow = 0;
            intPos = 0;

            for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
            {
                intRow = 0;
                for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                {
                    if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "APFlipService")
                    {
                        APFlipServiceLookUpEdit.DisplayMember = APFlipServiceDataTable.Columns[1].Caption;
                        APFlipServiceLookUpEdit.ValueMember = APFlipServiceDataTable.Columns[0].Caption;
                        APFlipServiceLookUpEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

                        DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = APFlipServiceLookUpEdit;
                        blFound = true;
                    }
                }
            }


                        // The four receivables flags are bound the same way as the payables flags,
                        // each searched independently.
                        ARFlatRateEnabledCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "ARFlatRateEnabled")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = ARFlatRateEnabledCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        ARDetailedBillingCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "ARDetailedBilling")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = ARDetailedBillingCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        ARNegotiableRateCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "ARNegotiableRate")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = ARNegotiableRateCheckEdit;
                                    blFound = true;
                                }
                            }
                        }

                        ARContingencyCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "ARContingency")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = ARContingencyCheckEdit;
                                    blFound = true;
                                }
                            }
                        }


                        // IsActive is handled last. DisplayID, APMaximumFee and the hidden
                        // properties get no editor here and keep the grid's default.
                        IsActiveCheckEdit.AutoHeight = false;
                        blFound = false;
                        intRow = 0;
                        intPos = 0;

                        for (intPos = 0; (intPos < DisplayPropertyGrid.Rows.Count & !blFound); intPos++)
                        {
                            intRow = 0;
                            for (; (intRow < DisplayPropertyGrid.Rows[intPos].ChildRows.Count & !blFound); intRow++)
                            {
                                if (DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.FieldName == "IsActive")
                                {
                                    DisplayPropertyGrid.Rows[intPos].ChildRows[intRow].Properties.RowEdit = IsActiveCheckEdit;
                                    blFound = true;
                                }
                            }
                        }
            

        }
        #endregion

        #endregion


        #region PRIVATE

        #region Create table for binding
        /// <summary>
        /// Builds dtEntries with one string column per property, including the hidden and link
        /// properties, in declaration order, and adds no rows. Calling it again replaces dtEntries
        /// with a new empty table.
        /// </summary>
        private void CreateTable()
        {
            dtEntries = new DataTable();

            dtEntries.Columns.Add("DisplayID", typeof(string));
            dtEntries.Columns.Add("Description", typeof(string));
            dtEntries.Columns.Add("RushEnabled", typeof(string));
            dtEntries.Columns.Add("WeightFactor", typeof(string));
            dtEntries.Columns.Add("EstimatedCost", typeof(string));
            dtEntries.Columns.Add("Nomenclature", typeof(string));
            dtEntries.Columns.Add("Provider", typeof(string));
            dtEntries.Columns.Add("RequiresApproval", typeof(string));
            dtEntries.Columns.Add("ServiceFlipEnabled", typeof(string));
            dtEntries.Columns.Add("ClosingCodesRequired", typeof(string));
            dtEntries.Columns.Add("TelephonicOnly", typeof(string));
            dtEntries.Columns.Add("QuickEntry", typeof(string));
            dtEntries.Columns.Add("WhiteLabel", typeof(string));
            dtEntries.Columns.Add("DocumentClassification", typeof(string));
            dtEntries.Columns.Add("Standard", typeof(string));
            dtEntries.Columns.Add("Rush", typeof(string));
            dtEntries.Columns.Add("APFlatRateEnabled", typeof(string));
            dtEntries.Columns.Add("APDetailedBilling", typeof(string));
            dtEntries.Columns.Add("APNegotiableRate", typeof(string));
            dtEntries.Columns.Add("APMaximumFee", typeof(string));
            dtEntries.Columns.Add("APFlipService", typeof(string));
            dtEntries.Columns.Add("ARFlatRateEnabled", typeof(string));
            dtEntries.Columns.Add("ARDetailedBilling", typeof(string));
            dtEntries.Columns.Add("ARNegotiableRate", typeof(string));
            dtEntries.Columns.Add("ARContingency", typeof(string));
            dtEntries.Columns.Add("Note", typeof(string));
            dtEntries.Columns.Add("IsActive", typeof(string));
            dtEntries.Columns.Add("ServiceID", typeof(string));
            dtEntries.Columns.Add("Name", typeof(string));
            dtEntries.Columns.Add("TableName", typeof(string));
            dtEntries.Columns.Add("UpdateMapping", typeof(string));
            dtEntries.Columns.Add("LoadParam", typeof(string));
            dtEntries.Columns.Add("InsertFields", typeof(string));
            dtEntries.Columns.Add("InsertValues", typeof(string));

            
        }

        #endregion


        #region SQL  drop down values
        /// <summary>
        /// Runs CommandString on a new connection and returns the first column of every row, in
        /// reader order, as a list; an empty result gives an empty list. On failure the connection
        /// is disposed and the same exception object is rethrown.
        /// </summary>
        private List<string> SQLDropDownValues(string ConnectionString, string CommandString)
        {
            
            List<string> DropDownList = new List<string>();
            SqlConnection dbConn = null;
            try
            {

                dbConn = new SqlConnection(ConnectionString);
                dbConn.Open();

                SqlCommand command = dbConn.CreateCommand();
                command.CommandText = CommandString;

                SqlDataReader dataReader = command.ExecuteReader();

                while (dataReader.Read())
                {
                    // The cast needs the first column to be a non-null character column; a number
                    // or a NULL throws InvalidCastException and ends the read.
                    DropDownList.Add((string)dataReader[0]);
                }

                dataReader.Close();

                dbConn.Close();

                return DropDownList;
            }
            catch (Exception e)
            {
                if (dbConn != null)
                    dbConn.Dispose();

                throw e;
            }
        }
        #endregion


        #region SQL  lookup values
        /// <summary>
        /// Runs CommandString through a SqlDataAdapter and returns the first filled table, with
        /// columns named as the query returns them; AdjustEditors relies on column 0 being the key
        /// and column 1 the text. A query with no rows still yields a table with its columns, which
        /// leaves the lookup with no choices.
        /// </summary>
        private DataTable SQLLookUpEditValues(string ConnectionString, string CommandString)
        {
            // A Dataset object.
            DataSet objDataSet = new DataSet();

            // SqlConnection is used.
            SqlConnection dbConn = null;

            // SqlDataAdapter is used.
            SqlDataAdapter objDataAdapter = null;

            // SqlCommand is used.
            SqlCommand dbComm = null;
            try
            {
                // Create a connection with the specified connection string.
                dbConn = new SqlConnection(ConnectionString);

                // Open the connection.
                dbConn.Open();

                // Commands are issued through the SqlCommand object
                // created from the connection, with the CommandString as its text.
                dbComm = dbConn.CreateCommand();
                // The command inherits the connection opened above, so the adapter's Fill leaves
                // it open and the explicit Close below ends it.
                dbComm.CommandText = CommandString;

                // Fill the data in data set by using SqlDataAdapter.
                objDataAdapter = new SqlDataAdapter(dbComm);

                // Clear the dataset before use.
                objDataSet.Clear();

                // Fill the dataset with the records.
                objDataAdapter.Fill(objDataSet);

                // Close the database connection.
                dbConn.Close();

                // Return the first table containing the records.
                return objDataSet.Tables[0];
            }
            catch (Exception e)
            {
                // Only the connection is disposed on failure, and the same exception object goes
                // on to AdjustEditors, which does not catch it.
                if (dbConn != null)
                    dbConn.Dispose();

                throw e;
            }
        }
        #endregion

        #endregion

        #endregion


    }
}
