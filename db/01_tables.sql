-- The tables the code reads and writes, with the columns it names, in the plainest form the
-- SQL Server stand-in serves (bit columns are boolean, datetime the stand-in's domain).
create table tbl_master_contact (
    cnt_id serial primary key,
    cnt_internalId varchar(10),
    cnt_branchid integer,
    cnt_contactType varchar(10),
    cnt_shortName varchar(50),
    cnt_firstName varchar(50),
    cnt_middleName varchar(50),
    cnt_lastName varchar(50),
    cnt_UCC varchar(20)
);
create table tbl_master_employee (
    emp_id serial primary key,
    emp_contactId varchar(10),
    emp_dateofLeaving datetime,
    emp_replaceUser integer
);
create table tbl_trans_employeeCTC (
    emp_id serial primary key,
    emp_cntId varchar(10),
    emp_reportTo integer,
    emp_colleague integer,
    emp_Organization integer,
    emp_branch integer,
    emp_effectiveDate datetime,
    emp_effectiveuntil datetime
);
create table tbl_master_branch (
    branch_id serial primary key,
    branch_parentId integer,
    branch_code varchar(20),
    branch_description varchar(100),
    branch_cpemail varchar(100)
);
create table tbl_master_user (
    user_id integer primary key,
    user_name varchar(50),
    user_loginId varchar(50),
    user_password varchar(50),
    user_contactId varchar(10),
    user_group varchar(100),
    user_lastsegement integer,
    user_TimeForTickerRefrsh integer,
    user_superUser varchar(1),
    user_EntryProfile varchar(10),
    user_status integer default 0,
    user_lastIP varchar(50),
    User_InActive boolean default false,
    user_leavedate boolean default false
);
create table tbl_master_company (
    cmp_id integer primary key,
    cmp_internalid varchar(10),
    cmp_Name varchar(100),
    cmp_parentid varchar(10)
);
create table tbl_master_segment (
    seg_id integer primary key,
    seg_name varchar(50)
);
create table Master_Exchange (
    Exchange_ID integer primary key,
    Exchange_ShortName varchar(20)
);
create table Master_ExchangeSegments (
    ExchangeSegment_ID integer primary key,
    ExchangeSegment_ExchangeID integer,
    ExchangeSegment_Code varchar(10)
);
-- the segment, company, year and settlement each user last worked in
create table tbl_trans_LastSegment (
    ls_userid integer,
    ls_lastSegment integer,
    ls_userSegID varchar(10),
    ls_lastCompany varchar(10),
    ls_lastFinYear varchar(10),
    ls_lastSettlementNo varchar(10),
    ls_lastSettlementType varchar(2),
    ls_FundsPayinDate datetime,
    ls_LedgerView varchar(20)
);
create table tbl_master_userGroup (
    grp_id integer primary key,
    grp_name varchar(50),
    grp_segmentId integer
);
create table tbl_trans_menu (
    mnu_id integer primary key,
    mnu_menuName varchar(100),
    mnu_menuLink varchar(200),
    mun_parentId integer,
    mnu_segmentId integer,
    mnu_image varchar(100)
);
create table tbl_trans_access (
    acc_id serial primary key,
    acc_userGroupId integer,
    acc_menuId integer,
    acc_view varchar(20)
);
-- the sections of a form, and the fields of each section
create table tbl_section (
    sec_id integer primary key,
    sec_table_id integer,
    section_table_name varchar(50)
);
create table tbl_master_section (
    msec_id serial primary key,
    sec_id integer,
    field_label varchar(50),
    table_id integer,
    field_name varchar(50),
    field_type varchar(20)
);
create table tbl_master_message (
    msg_Id serial primary key,
    msg_createuser integer,
    msg_createdate datetime,
    msg_targetuser integer,
    msg_content varchar(2000),
    msg_messageread integer,
    msg_sourceid integer,
    msg_updateddate datetime,
    msg_parent_msg_Id integer,
    CreateDate datetime,
    CreateUser integer,
    LastModifyDate datetime,
    LastModifyUser integer
);
create table tbl_master_message_backup (like tbl_master_message);
create table Master_MainAccount (
    MainAccount_ReferenceID serial primary key,
    MainAccount_AccountType varchar(20),
    MainAccount_BankCashType varchar(20),
    MainAccount_BankAccountType varchar(20),
    MainAccount_ExchangeSegment integer,
    MainAccount_AccountCode varchar(20),
    MainAccount_AccountGroup varchar(20),
    MainAccount_Name varchar(100),
    MainAccount_BankAcNumber varchar(30),
    MainAccount_SubLedgerType varchar(20),
    MainAccount_IsTDS varchar(1),
    MainAccount_TDSRate numeric(6,2),
    MainAccount_IsFBT varchar(1),
    MainAccount_FBTRate numeric(6,2),
    MainAccount_RateOfInterest numeric(6,2),
    MainAccount_ContactID varchar(10),
    MainAccount_Nature varchar(20)
);
create table Master_SubAccount (
    SubAccount_ReferenceID serial primary key,
    SubAccount_MainAcReferenceID integer,
    SubAccount_Code varchar(20),
    SubAccount_Name varchar(100),
    SubAccount_IsTDS varchar(1),
    SubAccount_TDSRate numeric(6,2),
    SubAccount_IsFBT varchar(1),
    SubAccount_FBTRate numeric(6,2),
    SubAccount_RateOfInterest numeric(6,2),
    SubAccount_ContactID varchar(10),
    CreateDate datetime,
    CreateUser integer
);
create table Trans_AccountsLedger (
    AccountsLedger_ID serial primary key,
    AccountsLedger_TransactionDate datetime,
    AccountsLedger_FinYear varchar(10),
    AccountsLedger_CompanyID varchar(10),
    AccountsLedger_ExchangeSegmentID integer,
    AccountsLedger_MainAccountID varchar(20),
    AccountsLedger_SubAccountID varchar(20),
    AccountsLedger_TransactionType varchar(20),
    AccountsLedger_AmountCr numeric(18,2) default 0,
    AccountsLedger_AmountDr numeric(18,2) default 0,
    AccountsLedger_Currency integer
);
create table Tbl_Master_Exchange (
    Exh_CntId varchar(10) primary key,
    Exh_ShortName varchar(20)
);
create table Tbl_Master_CompanyExchange (
    Exch_InternalID integer primary key,
    Exch_CompID varchar(20),
    Exch_ExchID varchar(10),
    Exch_SegmentID varchar(10),
    Exch_TMCode varchar(20),
    exch_membershipType varchar(20)
);
create table Master_ProductTypes (
    ProductType_ID integer primary key,
    ProductType_Name varchar(50),
    ProductType_Code varchar(10)
);
create table Master_ProductSubTypes (
    ProductSubType_ID integer primary key,
    ProductSubType_Name varchar(50),
    ProductSubType_ApplicableType integer
);
create table Master_Products (
    Products_ID integer primary key,
    Products_Name varchar(100),
    Products_ProductTypeID integer,
    ProductSubType_ApplicableType integer
);
create table Master_Equity (
    Equity_SeriesID integer primary key,
    Equity_ExchSegmentID integer,
    Equity_TickerSymbol varchar(20),
    Equity_Series varchar(10),
    Equity_EffectUntil datetime,
    Equity_StrikePrice numeric(18,4)
);
create table Master_Commodity (
    Commodity_ProductSeriesID varchar(20) primary key,
    Commodity_ExchangeSegmentID integer,
    Commodity_Exchange integer,
    Commodity_TickerSymbol varchar(20),
    Commodity_Identifier varchar(20),
    Commodity_TickerSeries varchar(20),
    Commodity_StrikePrice numeric(18,4),
    Commodity_EffectiveDate datetime
);
create table tbl_master_email (
    eml_id serial primary key,
    eml_cntId varchar(20),
    eml_type varchar(20),
    eml_email varchar(100),
    eml_ccemail varchar(100),
    eml_status varchar(1)
);
create table tbl_master_groupmaster (
    gpm_id integer primary key,
    gpm_code varchar(20),
    gpm_emailid varchar(100),
    gpm_ccemailid varchar(100)
);
create table Trans_Emails (
    Emails_ID bigserial primary key,
    Emails_SenderEmailID varchar(100),
    Emails_Subject varchar(500),
    Emails_Content text,
    Emails_HasAttachement varchar(1),
    Emails_CreateApplication integer,
    Emails_CreateUser integer,
    Emails_CreateDateTime datetime,
    Emails_Type varchar(1),
    Emails_CompanyID varchar(10),
    Emails_Segment varchar(50)
);
create table Trans_EmailRecipients (
    EmailRecipients_ID serial primary key,
    EmailRecipients_MainID bigint,
    EmailRecipients_ContactLeadID varchar(20),
    EmailRecipients_ActivityID varchar(100),
    EmailRecipients_RecipientEmailID varchar(100),
    EmailRecipients_RecipientType varchar(3),
    EmailRecipients_SendDateTime datetime,
    EmailRecipients_Status varchar(1),
    EmailRecipients_SentDateTime datetime,
    EmailRecipients_AttemptNumber integer,
    EmailRecipients_LastUpdateDateTime datetime
);
create table Trans_EmailAttachment (
    EmailAttachment_ID serial primary key,
    EmailAttachment_MainID bigint,
    EmailAttachment_Path varchar(500)
);
create table Master_CdslClients (
    CdslClients_BenAccountNumber varchar(16) primary key,
    CdslClients_FirstHolderName varchar(100)
);
create table Master_NsdlClients (
    NsdlClients_BenAccountID varchar(16) primary key,
    NsdlClients_BenFirstHolderName varchar(100)
);
-- what a template's reserved words are filled from
alter table tbl_master_contact add cnt_salutation varchar(10), add cnt_dOB datetime, add cnt_clientAgreementDate datetime, add cnt_PAN varchar(20);
create table tbl_master_address (
    add_id serial primary key,
    add_cntId varchar(20),
    add_address1 varchar(100),
    add_address2 varchar(100),
    add_address3 varchar(100),
    add_city varchar(50),
    add_state varchar(50),
    add_country varchar(50),
    add_pin varchar(10)
);
create table tbl_master_phonefax (
    phf_id serial primary key,
    phf_cntId varchar(20),
    phf_type varchar(10),
    phf_countryCode varchar(5),
    phf_areaCode varchar(10),
    phf_phoneNumber varchar(20)
);
create table master_templateDetails (
    Tmplt_ID integer primary key,
    TMPLT_USEDFOR varchar(2),
    TMPLT_CONTENT text
);
create table Trans_SignedDocuments (
    SignedDocuments_ID serial primary key,
    FinancialYear varchar(10),
    CompanyID varchar(10),
    Segment_OR_DPID varchar(20),
    Segment_Name varchar(50),
    ContractDate datetime,
    ContractDate2 datetime,
    BranchID varchar(10),
    ContactID_OR_BenAccNumber varchar(20),
    DocumentType varchar(20),
    DocumentName varchar(200),
    DocumentPath varchar(500),
    CreateUser varchar(10),
    Signatory varchar(100),
    RecipientEmailID varchar(100),
    EmailCreateAppMenuId integer
);
-- a bulk mail template: the code reads its columns by position
create table tbl_master_bulkmail (
    bem_id integer primary key,
    bem_name varchar(50),
    bem_subject varchar(200),
    bem_bodyType varchar(1),
    bem_header varchar(500),
    bem_body text,
    bem_footer varchar(500),
    bem_fromEmail varchar(100),
    bem_fromName varchar(100),
    bem_createUser integer,
    bem_createTime datetime,
    bem_sendLater varchar(1),
    bem_replyTo varchar(100),
    bem_cc varchar(100),
    bem_bcc varchar(100),
    bem_status varchar(1),
    bem_lastModifyUser integer,
    bem_lastModifyTime datetime,
    bem_remarks varchar(200)
);
create table tbl_trans_emailsubscriptionlist (
    esl_id serial primary key,
    esl_masterid integer,
    esl_cntid varchar(20)
);
create table tbl_trans_BulkEmail (
    be_Id serial primary key,
    be_BulkTemplateId integer,
    be_status varchar(1),
    be_send_createTime datetime,
    be_send_createUser integer
);
create table tbl_trans_BulkAttachment (
    ba_id serial primary key,
    be_id integer,
    be_fileAttachment varchar(500)
);
