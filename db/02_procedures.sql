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
