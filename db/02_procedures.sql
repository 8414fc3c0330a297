-- The stored procedures the code calls, as PostgreSQL functions that the SQL Server stand-in calls
-- by name with the parameters by name.

-- one row: the branch and every branch under it, comma-separated
create function Hr_GetBranchSubTree(branchid integer) returns table (BranchList text) language sql stable as $$
    with recursive tree(id) as (
        select $1
        union all
        select b.branch_id from tbl_master_branch b join tree on b.branch_parentId = tree.id)
    select string_agg(id::text, ',' order by id) from tree
$$;

-- one row: the employee and every employee still working who reports to them, directly or not, comma-separated
create function Hr_GetEmployeeSubTree(empid integer) returns table (EmployeeList text) language sql stable as $$
    with recursive tree(id) as (
        select $1
        union all
        select e.emp_id from tbl_trans_employeeCTC c
            join tbl_master_employee e on e.emp_contactId = c.emp_cntId
            join tree on c.emp_reportTo = tree.id
        where c.emp_effectiveuntil is null and (e.emp_dateofLeaving is null or e.emp_dateofLeaving = '1900-01-01'))
    select string_agg(id::text, ',' order by id) from tree
$$;

-- queues an email; its id comes back in @result
create function InsertTransEmail(Emails_SenderEmailID text, Emails_Subject text, Emails_Content text, Emails_HasAttachement text,
    Emails_CreateApplication text, Emails_CreateUser text, Emails_Type text, Emails_CompanyID text, Emails_Segment text, out result bigint)
language sql as $$
    insert into Trans_Emails (Emails_SenderEmailID, Emails_Subject, Emails_Content, Emails_HasAttachement, Emails_CreateApplication,
        Emails_CreateUser, Emails_CreateDateTime, Emails_Type, Emails_CompanyID, Emails_Segment)
    values ($1, $2, $3, $4, nullif($5, '')::integer, nullif($6, '')::integer, getdate(), $7, $8, $9)
    returning Emails_ID
$$;

-- queues the emails of three XML documents (as DataSet.GetXml writes them) with their recipients and
-- attachments, joined by RelKeyID; selects each new email's id
create function Insert_Emails(EmailsXML xml, RecipientsXML xml, AttachmentsXML xml) returns table (NewEmailID bigint) language plpgsql as $$
declare
    e record;
begin
    for e in select * from xmltable('/NewDataSet/Emails' passing EmailsXML columns rel text path 'RelKeyID',
        sender text path 'Emails_SenderEmailID', subject text path 'Emails_Subject', content text path 'Emails_Content',
        attached text path 'Emails_HasAttachement', app text path 'Emails_CreateApplication', creator text path 'Emails_CreateUser',
        kind text path 'Emails_Type', company text path 'Emails_CompanyID', segment text path 'Emails_Segment')
    loop
        NewEmailID := InsertTransEmail(e.sender, e.subject, e.content, e.attached, e.app, e.creator, e.kind, e.company, e.segment);
        insert into Trans_EmailRecipients (EmailRecipients_MainID, EmailRecipients_ContactLeadID, EmailRecipients_ActivityID,
            EmailRecipients_RecipientEmailID, EmailRecipients_RecipientType, EmailRecipients_Status, EmailRecipients_AttemptNumber)
        select NewEmailID, r.contact, r.activity, r.email, r.kind, r.status, nullif(r.attempt, '')::integer
        from xmltable('/NewDataSet/EmailRecipients' passing RecipientsXML columns rel text path 'RelKeyID',
            contact text path 'EmailRecipients_ContactLeadID', activity text path 'EmailRecipients_ActivityID',
            email text path 'EmailRecipients_RecipientEmailID', kind text path 'EmailRecipients_RecipientType',
            status text path 'EmailRecipients_Status', attempt text path 'EmailRecipients_AttemptNumber') r
        where r.rel = e.rel;
        insert into Trans_EmailAttachment (EmailAttachment_MainID, EmailAttachment_Path)
        select NewEmailID, a.path
        from xmltable('/NewDataSet/EmailAttachment' passing AttachmentsXML columns rel text path 'RelKeyID',
            path text path 'EmailAttachment_Path') a
        where a.rel = e.rel;
        return next;
    end loop;
end
$$;

-- the words a template's #...# stand for, of one contact
create function Fetch_TemplateReservedWord(TemplateID text, ContactID text, CompanyID text) returns table (Salutation text,
    FirstName text, MiddleName text, LastName text, ClientCode text, Addres1 text, Addres2 text, Addres3 text, City text, State text,
    Country text, Pin text, ISDCode text, STDCode text, TelephoneNumber text, MobNumber text, DateOfBirth text,
    ClientAgrementDate text, PANNumber text, CurrentDate text) language sql stable as $$
    select c.cnt_salutation, c.cnt_firstName, c.cnt_middleName, c.cnt_lastName, c.cnt_UCC, a.add_address1, a.add_address2,
        a.add_address3, a.add_city, a.add_state, a.add_country, a.add_pin, t.phf_countryCode, t.phf_areaCode, t.phf_phoneNumber,
        m.phf_phoneNumber, tsql_convert(c.cnt_dOB, 103), tsql_convert(c.cnt_clientAgreementDate, 103), c.cnt_PAN,
        tsql_convert(getdate(), 103)
    from tbl_master_contact c
        left join tbl_master_address a on a.add_cntId = c.cnt_internalId
        left join tbl_master_phonefax t on t.phf_cntId = c.cnt_internalId and t.phf_type = 'Residence'
        left join tbl_master_phonefax m on m.phf_cntId = c.cnt_internalId and m.phf_type = 'Mobile'
    where c.cnt_internalId = $2
$$;

-- a signed document (contract note, bill, ledger) to be mailed; returns the rows stored
create function insert_SignedDocuments(FinancialYear text, CompanyID text, Segment_OR_DPID text, BranchID text,
    ContactID_OR_BenAccNumber text, DocumentType text, DocumentName text, DocumentPath text, "user" text, Signatory text,
    RecipientEmailID text, Segment_Name text default null, ContractDate datetime default null, EmailCreateAppMenuId integer default null)
returns rowcount language sql as $$
    with stored as (
        insert into Trans_SignedDocuments (FinancialYear, CompanyID, Segment_OR_DPID, Segment_Name, ContractDate, BranchID,
            ContactID_OR_BenAccNumber, DocumentType, DocumentName, DocumentPath, CreateUser, Signatory, RecipientEmailID, EmailCreateAppMenuId)
        values ($1, $2, $3, $12, $13, $4, $5, $6, $7, $8, $9, $10, $11, $14) returning 1)
    select count(*)::rowcount from stored
$$;

-- a document of a quarter, from one contract date to another
create function insert_quaterlydocuments(FinancialYear text, CompanyID text, Segment_OR_DPID text, Segment_Name text,
    ContractDate datetime, ContractDate2 datetime, BranchID text, ContactID_OR_BenAccNumber text, DocumentType text,
    DocumentName text, DocumentPath text, "user" text, Signatory text, RecipientEmailID text, EmailCreateAppMenuId integer)
returns rowcount language sql as $$
    with stored as (
        insert into Trans_SignedDocuments (FinancialYear, CompanyID, Segment_OR_DPID, Segment_Name, ContractDate, ContractDate2, BranchID,
            ContactID_OR_BenAccNumber, DocumentType, DocumentName, DocumentPath, CreateUser, Signatory, RecipientEmailID, EmailCreateAppMenuId)
        values ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15) returning 1)
    select count(*)::rowcount from stored
$$;
