-- The example's own rows: Ravi heads the Kolkata desk of Demo Broking, where Sita reports to him;
-- his group may view the ledger page of segment NSE-CM; the cash account has a few entries this year.
delete from tbl_master_company where cmp_id in (801, 802);
delete from tbl_master_branch where branch_id in (801, 802);
delete from tbl_master_contact where cnt_internalId in ('EMX0000801', 'EMX0000802');
delete from tbl_master_employee where emp_id in (801, 802);
delete from tbl_trans_employeeCTC where emp_cntId in ('EMX0000801', 'EMX0000802');
delete from tbl_master_user where user_id in (801, 802);
delete from tbl_trans_LastSegment where ls_userid = 801;
delete from tbl_master_userGroup where grp_id = 801;
delete from tbl_trans_menu where mnu_id = 801;
delete from tbl_trans_access where acc_userGroupId = 801;
delete from tbl_master_segment where seg_id = 1;
delete from Master_Exchange where Exchange_ID = 801 or Exchange_ShortName = 'NSE';
delete from Master_ExchangeSegments where ExchangeSegment_ID = 801 or ExchangeSegment_Code = 'CM';
delete from Trans_AccountsLedger where AccountsLedger_CompanyID = 'COR0000801';

insert into tbl_master_company values (801, 'COR0000801', 'Demo Broking', null), (802, 'COR0000802', 'Demo Commodities', 'COR0000801');
insert into tbl_master_branch (branch_id, branch_parentId, branch_code, branch_description) values (801, 0, 'DKOL', 'Demo Kolkata'), (802, 801, 'DHWH', 'Demo Howrah');
insert into tbl_master_contact (cnt_internalId, cnt_branchid, cnt_contactType, cnt_shortName, cnt_firstName, cnt_lastName)
    values ('EMX0000801', 801, 'EM', 'RAVI', 'Ravi', 'Ghosh'), ('EMX0000802', 802, 'EM', 'SITA', 'Sita', 'Mitra');
insert into tbl_master_employee (emp_id, emp_contactId) values (801, 'EMX0000801'), (802, 'EMX0000802');
insert into tbl_trans_employeeCTC (emp_cntId, emp_reportTo, emp_colleague, emp_Organization, emp_branch, emp_effectiveDate)
    values ('EMX0000801', 0, 0, 801, 801, '2024-04-01'), ('EMX0000802', 801, 0, 801, 802, '2024-04-01');
insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_contactId, user_group, user_lastsegement, user_superUser)
    values (801, 'Ravi Ghosh', 'ravi', 'Ledger#1', 'EMX0000801', '801', 1, 'N'), (802, 'Sita Mitra', 'sita', 'Ledger#2', 'EMX0000802', '801', 1, 'N');
insert into tbl_trans_LastSegment values (801, 1, '81', 'COR0000801', '2026-2027', '2026230', 'N', '2026-12-11', 'Summary');
insert into tbl_master_segment values (1, 'NSE-CM');
insert into Master_Exchange values (801, 'NSE');
insert into Master_ExchangeSegments values (801, 801, 'CM');
insert into tbl_master_userGroup values (801, 'Ledger desk', 1);
insert into tbl_trans_menu values (801, 'Ledger', 'reports/frmLedger.aspx', 0, 1, '');
insert into tbl_trans_access (acc_userGroupId, acc_menuId, acc_view) values (801, 801, 'View');
insert into Trans_AccountsLedger (AccountsLedger_TransactionDate, AccountsLedger_FinYear, AccountsLedger_CompanyID, AccountsLedger_ExchangeSegmentID,
        AccountsLedger_MainAccountID, AccountsLedger_TransactionType, AccountsLedger_AmountCr, AccountsLedger_AmountDr) values
    ('2026-04-01', '2026-2027', 'COR0000801', 801, 'SYSTM00001', 'OpeningBalance', 125000, 0),
    ('2026-06-12', '2026-2027', 'COR0000801', 801, 'SYSTM00001', 'Cash_Bank', 0, 20450.75),
    ('2026-11-30', '2026-2027', 'COR0000801', 801, 'SYSTM00001', 'Cash_Bank', 3200.50, 0);
