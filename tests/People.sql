-- The tests' own people: three companies and three branches, each under the one before; Asha heads
-- Bikash, who heads Chitra; Dev reported to Asha and left; Esha, Asha's colleague, is a superuser.
delete from tbl_master_company where cmp_id between 101 and 199;
delete from tbl_master_branch where branch_id between 101 and 199;
delete from tbl_master_contact where cnt_internalId like 'EMT%';
delete from tbl_master_employee where emp_id between 101 and 199;
delete from tbl_trans_employeeCTC where emp_cntId like 'EMT%';
delete from tbl_master_user where user_id between 201 and 299;
delete from tbl_master_segment where seg_id in (1, 4, 5, 6);
delete from Master_Exchange where Exchange_ID between 101 and 199 or Exchange_ShortName in ('NSE', 'Accounts', 'InvestPool', 'Store');
delete from Master_ExchangeSegments where ExchangeSegment_ID between 101 and 199 or ExchangeSegment_Code in ('CM', 'FO', 'ACC', 'STOR');
delete from tbl_trans_LastSegment where ls_userid between 201 and 299;
delete from tbl_master_userGroup where grp_id between 101 and 199;
delete from tbl_trans_menu where mnu_id between 301 and 399;
delete from tbl_trans_access where acc_userGroupId between 101 and 199;

insert into tbl_master_company (cmp_id, cmp_internalid, cmp_Name, cmp_parentid) values
    (101, 'COR0000101', 'Parent Co', null), (102, 'COR0000102', 'Child Co', 'COR0000101'), (103, 'COR0000103', 'Grandchild Co', 'COR0000102');
insert into tbl_master_branch (branch_id, branch_parentId, branch_code, branch_description, branch_cpemail) values
    (101, 0, 'HO', 'Head Office', 'ho@branch.test'), (102, 101, 'KOL', 'Kolkata', 'kol@branch.test'), (103, 102, 'SLT', 'Salt Lake', 'slt@branch.test');
insert into tbl_master_contact (cnt_internalId, cnt_branchid, cnt_contactType, cnt_shortName, cnt_firstName, cnt_middleName, cnt_lastName, cnt_UCC) values
    ('EMT0000101', 101, 'EM', 'ASHA', 'Asha', 'K', 'Roy', 'U101'),
    ('EMT0000102', 102, 'EM', 'BIKASH', 'Bikash', '', 'Sen', 'U102'),
    ('EMT0000103', 103, 'EM', 'CHITRA', 'Chitra', '', 'Das', 'U103'),
    ('EMT0000104', 102, 'EM', 'DEV', 'Dev', '', 'Paul', 'U104'),
    ('EMT0000105', 102, 'EM', 'ESHA', 'Esha', '', 'Bose', 'U105'),
    ('EMT0000106', 101, 'EM', 'FARID', 'Farid', '', 'Ali', 'U106'),
    ('EMT0000107', 101, 'EM', 'GITA', 'Gita', '', 'Jain', 'U107');
insert into tbl_master_employee (emp_id, emp_contactId, emp_dateofLeaving) values
    (101, 'EMT0000101', null), (102, 'EMT0000102', null), (103, 'EMT0000103', '1900-01-01'), (104, 'EMT0000104', '2020-06-30'),
    (105, 'EMT0000105', null), (106, 'EMT0000106', null), (107, 'EMT0000107', null);
insert into tbl_trans_employeeCTC (emp_cntId, emp_reportTo, emp_colleague, emp_Organization, emp_branch, emp_effectiveDate, emp_effectiveuntil) values
    ('EMT0000101', 0, 105, 101, 101, '2020-01-01', null),
    ('EMT0000102', 101, 0, 101, 102, '2020-01-01', null),
    ('EMT0000103', 102, 0, 102, 103, '2020-01-01', null),
    ('EMT0000104', 101, 0, 101, 102, '2019-01-01', '2020-06-30'),
    ('EMT0000105', 0, 101, 102, 102, '2020-01-01', null),
    ('EMT0000106', 101, 0, 101, 101, '2020-01-01', null),
    ('EMT0000107', 101, 0, 101, 101, '2020-01-01', null);
insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_contactId, user_group, user_lastsegement, user_TimeForTickerRefrsh, user_superUser, user_EntryProfile, user_status, user_lastIP, User_InActive) values
    (201, 'Asha Roy', 'asha', 'Secret1', 'EMT0000101', '101,102', 1, 30, 'N', 'F', 0, null, false),
    (202, 'Bikash Sen', 'bikash', 'Secret2', 'EMT0000102', '102', 4, 30, 'N', 'F', 0, null, false),
    (203, 'Chitra Das', 'chitra', 'Secret3', 'EMT0000103', '103', 5, 30, 'N', 'F', 0, null, false),
    (204, 'Dev Paul', 'dev', 'Secret4', 'EMT0000104', '101', 1, 30, 'N', 'F', 0, null, false),
    (205, 'Esha Bose', 'esha', 'Secret5', 'EMT0000105', '101,104', 6, 30, 'Y', 'F', 0, null, false),
    (206, 'Farid Ali', 'farid', 'Secret6', 'EMT0000106', '101', 1, 30, 'N', 'F', 1, '127.0.0.1', false),
    (207, 'Gita Jain', 'gita', 'Secret7', 'EMT0000107', '101', 1, 30, 'N', 'F', 0, null, true);

insert into tbl_master_segment (seg_id, seg_name) values (1, 'NSE-CM'), (4, 'Accounts'), (5, 'InvestPool'), (6, 'Store');
insert into Master_Exchange (Exchange_ID, Exchange_ShortName) values (101, 'NSE'), (102, 'Accounts'), (103, 'InvestPool'), (104, 'Store');
insert into Master_ExchangeSegments (ExchangeSegment_ID, ExchangeSegment_ExchangeID, ExchangeSegment_Code) values
    (101, 101, 'CM'), (102, 101, 'FO'), (107, 102, 'ACC'), (108, 103, 'ACC'), (109, 104, 'STOR');
insert into tbl_trans_LastSegment values
    (201, 1, '11', 'COR0000101', '2026-2027', '2026123', 'N', '2026-12-11', 'Summary'),
    (203, 5, '15', 'COR0000102', '2026-2027', '2026124', 'N', '2026-12-11', 'Detail');

insert into tbl_master_userGroup (grp_id, grp_name, grp_segmentId) values (101, 'Dealers', 1), (102, 'Accounts team', 4), (103, 'Pool team', 5), (104, 'Store team', 6);
insert into tbl_trans_menu (mnu_id, mnu_menuName, mnu_menuLink, mun_parentId, mnu_segmentId, mnu_image) values
    (301, 'Masters', 'frmMasters.aspx', 0, 1, 'masters.gif'),
    (302, 'Contacts', 'management/frmContacts.aspx', 301, 1, ''),
    (303, 'Contact Detail', 'management/frmX.aspx', 302, 1, ''),
    (304, 'Reports', 'frmReports.aspx', 0, 1, ''),
    (305, 'Work in progress', 'frmwipContacts.aspx', 0, 1, ''),
    (306, 'Hidden', 'frmHidden.aspx', 0, 1, ''),
    (311, 'Ledger', 'frmLedger.aspx', 0, 4, '');
insert into tbl_trans_access (acc_userGroupId, acc_menuId, acc_view) values
    (101, 301, 'All'), (101, 302, 'Modify'), (101, 303, null), (101, 304, 'View'), (101, 305, 'View'), (102, 311, 'View');

delete from tbl_master_email where eml_cntId like 'EMT%' or eml_cntId like '12010900%' or eml_cntId like 'IN300214%';
delete from tbl_master_groupmaster where gpm_id between 101 and 199;
insert into tbl_master_email (eml_cntId, eml_type, eml_email, eml_ccemail, eml_status) values
    ('EMT0000101', 'Official', 'asha@erp.test', null, null),
    ('EMT0000102', 'Official', 'bikash@erp.test', 'bikash.cc@erp.test', 'Y'),
    ('EMT0000103', 'Personal', 'chitra@home.test', null, 'N'),
    ('EMT0000103', 'Official', 'chitra@erp.test', null, null),
    ('1201090000012345', 'Official', 'ravi@client.test', null, null),
    ('IN30021410001234', 'Official', 'meera@client.test', 'meera.cc@client.test', null);
insert into tbl_master_groupmaster (gpm_id, gpm_code, gpm_emailid, gpm_ccemailid) values
    (101, 'GRP1', 'group1@erp.test', 'group1.cc@erp.test'), (102, 'GRP2', 'group2@erp.test', '');
