-- Part of the SQL Server stand-in: what T-SQL needs that PostgreSQL can be taught. Loaded into the
-- database before db/; the database's search_path puts schema compat before pg_catalog, so its
-- operators and aggregates take the place of PostgreSQL's own for the same argument types.
create schema if not exists compat;
set search_path = public, compat, pg_catalog;

create domain compat.datetime as timestamp(3);
create domain compat.money as numeric(19,4);
create domain compat.varbinary as bytea;
-- a procedure that returns rowcount reports its value as the rows it affected
create domain compat.rowcount as integer;

-- SQL Server's default collation: = and LIKE ignore case, = ignores trailing spaces
create function compat.ci_eq(a text, b text) returns boolean language sql immutable
as $$ select lower(rtrim(a)) operator(pg_catalog.=) lower(rtrim(b)) $$;
create function compat.ci_ne(a text, b text) returns boolean language sql immutable
as $$ select lower(rtrim(a)) operator(pg_catalog.<>) lower(rtrim(b)) $$;
create function compat.ci_like(a text, b text) returns boolean language sql immutable
as $$ select a operator(pg_catalog.~~*) b $$;
create function compat.ci_not_like(a text, b text) returns boolean language sql immutable
as $$ select a operator(pg_catalog.!~~*) b $$;
create operator compat.= (leftarg = text, rightarg = text, function = compat.ci_eq, commutator = operator(compat.=), negator = operator(compat.<>), restrict = eqsel, join = eqjoinsel);
create operator compat.<> (leftarg = text, rightarg = text, function = compat.ci_ne, commutator = operator(compat.<>), negator = operator(compat.=), restrict = neqsel, join = neqjoinsel);
create operator compat.~~ (leftarg = text, rightarg = text, function = compat.ci_like, negator = operator(compat.!~~));
create operator compat.!~~ (leftarg = text, rightarg = text, function = compat.ci_not_like, negator = operator(compat.~~));

-- a date compared with text, where '' stands for 1900-01-01 (the rewriter types '' after = and <> as text)
create function compat.dt_eq(d timestamp, t text) returns boolean language sql immutable
as $$ select d operator(pg_catalog.=) coalesce(nullif(t, '')::timestamp, timestamp '1900-01-01') $$;
create function compat.dt_ne(d timestamp, t text) returns boolean language sql immutable
as $$ select d operator(pg_catalog.<>) coalesce(nullif(t, '')::timestamp, timestamp '1900-01-01') $$;
create operator compat.= (leftarg = timestamp, rightarg = text, function = compat.dt_eq);
create operator compat.<> (leftarg = timestamp, rightarg = text, function = compat.dt_ne);

-- + joins strings; a date plus or minus a number moves it by days
create operator compat.+ (leftarg = text, rightarg = text, function = pg_catalog.textcat);
create function compat.add_days(d timestamp, n numeric) returns timestamp language sql immutable
as $$ select d + n * interval '1 day' $$;
create function compat.sub_days(d timestamp, n numeric) returns timestamp language sql immutable
as $$ select d - n * interval '1 day' $$;
create operator compat.+ (leftarg = timestamp, rightarg = numeric, function = compat.add_days);
create operator compat.- (leftarg = timestamp, rightarg = numeric, function = compat.sub_days);

-- COUNT(*) and sums of int come back as int
create function compat.to_int(n bigint) returns integer language sql immutable strict as $$ select n::integer $$;
create aggregate compat.count(*) (sfunc = pg_catalog.int8inc, stype = bigint, initcond = '0', finalfunc = compat.to_int);
create aggregate compat.count("any") (sfunc = pg_catalog.int8inc_any, stype = bigint, initcond = '0', finalfunc = compat.to_int);
create aggregate compat.sum(integer) (sfunc = pg_catalog.int4_sum, stype = bigint, finalfunc = compat.to_int);

create function compat.isnull(a anycompatible, b anycompatible) returns anycompatible language sql immutable
as $$ select coalesce(a, b) $$;
create function compat.getdate() returns timestamp language sql stable as $$ select localtimestamp(3) $$;
create function compat.len(s text) returns integer language sql immutable as $$ select length(rtrim(s)) $$;
create function compat.charindex(s text, t text, start integer default 1) returns integer language sql immutable
as $$ select case when strpos(lower(substr(t, greatest(start, 1))), lower(s)) = 0 then 0
                  else strpos(lower(substr(t, greatest(start, 1))), lower(s)) + greatest(start, 1) - 1 end $$;

-- DATEADD and DATEDIFF by days; 0 stands for 1900-01-01, as in SQL Server
create function compat.dateadd(unit text, n integer, d timestamp) returns timestamp language sql immutable
as $$ select case when lower(unit) in ('dd', 'd', 'day') then d + n * interval '1 day' end $$;
create function compat.dateadd(unit text, n integer, d integer) returns timestamp language sql immutable
as $$ select compat.dateadd(unit, n, timestamp '1900-01-01' + d * interval '1 day') $$;
create function compat.datediff(unit text, a timestamp, b timestamp) returns integer language sql immutable
as $$ select case when lower(unit) in ('dd', 'd', 'day') then b::date - a::date end $$;
create function compat.datediff(unit text, a integer, b timestamp) returns integer language sql immutable
as $$ select compat.datediff(unit, timestamp '1900-01-01' + a * interval '1 day', b) $$;

-- CONVERT(varchar, x, style) for the styles the code asks for
create function compat.tsql_convert(x numeric, style integer) returns text language sql immutable
as $$ select to_char(x, case when style = 1 then 'FM999,999,999,999,999,990.00' else 'FM999999999999999990.00' end) $$;
create function compat.tsql_convert(d timestamp, style integer) returns text language sql stable
as $$ select case when style in (0, 100) then to_char(d, 'Mon ') || lpad(to_char(d, 'FMDD'), 2) || to_char(d, ' YYYY ')
                                              || lpad(to_char(d, 'FMHH12'), 2) || to_char(d, ':MIAM')
                  else to_char(d, case style
                       when 1 then 'MM/DD/YY' when 101 then 'MM/DD/YYYY' when 2 then 'YY.MM.DD' when 102 then 'YYYY.MM.DD'
                       when 3 then 'DD/MM/YY' when 103 then 'DD/MM/YYYY' when 4 then 'DD.MM.YY' when 104 then 'DD.MM.YYYY'
                       when 5 then 'DD-MM-YY' when 105 then 'DD-MM-YYYY' when 6 then 'DD Mon YY' when 106 then 'DD Mon YYYY'
                       when 7 then 'Mon DD, YY' when 107 then 'Mon DD, YYYY' when 8 then 'HH24:MI:SS' when 108 then 'HH24:MI:SS'
                       when 10 then 'MM-DD-YY' when 110 then 'MM-DD-YYYY' when 11 then 'YY/MM/DD' when 111 then 'YYYY/MM/DD'
                       when 12 then 'YYMMDD' when 112 then 'YYYYMMDD' when 13 then 'DD Mon YYYY HH24:MI:SS:MS'
                       when 113 then 'DD Mon YYYY HH24:MI:SS:MS' when 14 then 'HH24:MI:SS:MS' when 114 then 'HH24:MI:SS:MS'
                       when 20 then 'YYYY-MM-DD HH24:MI:SS' when 120 then 'YYYY-MM-DD HH24:MI:SS'
                       when 21 then 'YYYY-MM-DD HH24:MI:SS.MS' when 121 then 'YYYY-MM-DD HH24:MI:SS.MS'
                       when 126 then 'YYYY-MM-DD"T"HH24:MI:SS.MS' end) end $$;
