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
