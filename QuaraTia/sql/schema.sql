-- The tables that TALLETRAServiceProperties and FR_TALLETRAServiceProperties read and write, one row per service
-- and language (LanguageID2 = ControlEnvironment.LanguageID). Plain SQL: it runs on SQL Server and on SQLite.

-- The service settings; Load reads the first 27 columns in this order. Bit columns, HDRDisplayID and NoteID are
-- NOT NULL because Load converts their text; the id columns hold the value column of their lookup table.
CREATE TABLE TALLETRA_Setup_Service_Detail (
    HDRDisplayID int NOT NULL,
    Description nvarchar(100) NULL,
    IsActive bit NOT NULL,
    RushEnabled bit NOT NULL,
    WeightFactor decimal(4, 2) NULL,
    EstimatedCost money NULL,
    Nomenclature int NULL,
    ProviderID2 int NULL,
    RequiresApproval bit NOT NULL,
    ServiceFlipEnabled bit NOT NULL,
    ClosingCodesRequired bit NOT NULL,
    TelephonicOnly bit NOT NULL,
    QuickEntry bit NOT NULL,
    WhiteLabelEligible bit NOT NULL,
    DocumentClassID3 int NULL,
    StandardTATSchedule int NULL,
    RushedTATSchedule int NULL,
    APFlatRateEnabled bit NOT NULL,
    APDtlRateEnabled bit NOT NULL,
    APNegRateEnabled bit NOT NULL,
    MaximumFee money NULL,
    FlipService int NULL,
    ARFlatRateEnabled bit NOT NULL,
    ARDtlRateEnabled bit NOT NULL,
    ARNegRateEnabled bit NOT NULL,
    ARContingency bit NOT NULL,
    NoteID int NOT NULL,
    LanguageID2 int NOT NULL
);

-- The services (Load(true) finds a service by Description; the APFlipService lookup).
CREATE TABLE TALLETRA_Setup_Service_HDR (
    HDRDisplayID int NOT NULL,
    Description nvarchar(100) NULL,
    ExtDescription nvarchar(255) NULL,
    LanguageID2 int NOT NULL
);

-- The Nomenclature lookup.
CREATE TABLE TALLETRA_Setup_Nomenclature_HDR (
    HDRDisplayID int NOT NULL,
    Description nvarchar(100) NULL,
    ExtDescription nvarchar(255) NULL,
    LanguageID2 int NOT NULL
);

-- Components by Type; Type 44 is the Provider lookup.
CREATE TABLE TALLETRA_Setup_DualID_Component (
    DisplayID int NOT NULL,
    Description nvarchar(100) NULL,
    ExtDescription nvarchar(255) NULL,
    Type int NOT NULL,
    LanguageID2 int NOT NULL
);

-- Read with select *: column 0 is the value, column 1 the text. Type 2 is the DocumentClassification lookup.
CREATE TABLE TALLETRA_Setup_TripleID_HDR (
    HDRDisplayID int NOT NULL,
    Description nvarchar(100) NULL,
    ExtDescription nvarchar(255) NULL,
    Type int NOT NULL,
    LanguageID2 int NOT NULL
);

-- TAT schedules: the Standard and Rush lookups.
CREATE TABLE TALLETRA_Setup_TAT_HDR (
    HDRDisplayID int NOT NULL,
    Description nvarchar(100) NULL,
    ExtDescription nvarchar(255) NULL,
    LanguageID2 int NOT NULL
);
