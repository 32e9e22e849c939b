-- Stand-in for SQL Server's built-ins on PostgreSQL: the T-SQL functions, operators and types the
-- project's queries use, so that they run unchanged through SqlServerStandIn.cs. psql runs this
-- file before db/schema.sql.

-- SQL Server's datetime: milliseconds, no time zone.
create domain datetime as timestamp(3);

create function getdate() returns timestamp language sql stable
as $$ select localtimestamp(3)::timestamp $$;

create function isnull(anycompatible, anycompatible) returns anycompatible language sql immutable
as $$ select coalesce($1, $2) $$;

-- NULL gives no row, '' one empty value.
create function string_split(string text, separator text) returns table(value text) language sql immutable
as $$ select unnest(case when string = '' then array[''] else string_to_array(string, separator) end) $$;

-- CONVERT(varchar, value[, style]) and CONVERT(date, value[, style]); the provider rewrites the head
-- of each CONVERT into one of these. Styles: 111 yyyy/mm/dd, 112 yyyymmdd, 120 yyyy-mm-dd hh:mi:ss.
create function tsql_convert_varchar(value timestamp, style integer default null) returns text language sql immutable
as $$ select case style when 111 then to_char(value, 'YYYY/MM/DD') when 112 then to_char(value, 'YYYYMMDD')
                        when 120 then to_char(value, 'YYYY-MM-DD HH24:MI:SS') else to_char(value, 'Mon DD YYYY HH12:MIAM') end $$;

create function tsql_convert_varchar(value date, style integer default null) returns text language sql immutable
as $$ select case style when 111 then to_char(value, 'YYYY/MM/DD') when 112 then to_char(value, 'YYYYMMDD')
                        else to_char(value, 'YYYY-MM-DD') end $$;

create function tsql_convert_varchar(value time, style integer default null) returns text language sql immutable
as $$ select to_char(value, 'HH24:MI:SS') || '.' || lpad((extract(microseconds from value)::bigint % 1000000 * 10)::text, 7, '0') $$;

create function tsql_convert_date(value text, style integer default null) returns date language sql immutable
as $$ select value::date $$;

create function tsql_convert_date(value timestamp, style integer default null) returns date language sql immutable
as $$ select value::date $$;

-- '+' on strings, and datetime + int counted in days.
create function tsql_concat(text, text) returns text language sql immutable as $$ select $1 || $2 $$;
create operator + (leftarg = text, rightarg = text, function = tsql_concat);

create function tsql_add_days(timestamp, integer) returns timestamp language sql immutable
as $$ select $1 + make_interval(days => $2) $$;
create operator + (leftarg = timestamp, rightarg = integer, function = tsql_add_days);

-- The '=' between text and int that SQL Server converts implicitly (the text becomes an int).
create function tsql_text_eq_int(text, integer) returns boolean language sql immutable as $$ select $1::integer = $2 $$;
create function tsql_int_eq_text(integer, text) returns boolean language sql immutable as $$ select $1 = $2::integer $$;
create operator = (leftarg = text, rightarg = integer, function = tsql_text_eq_int, commutator = =);
create operator = (leftarg = integer, rightarg = text, function = tsql_int_eq_text, commutator = =);

-- SP_SetLineMember(@LineMember_RSPN): the MemberList JSON array of LINE members (Name, Email, TAG,
-- Memo, CREATEDT, UID). Stores each in LineMember (db/schema.sql), updating a known UID and
-- inserting a new one, and returns the stored rows of this call. Anything but an array fails.
create function SP_SetLineMember(LineMember_RSPN text)
returns table("Name" varchar, "Email" varchar, "TAG" varchar, "Memo" varchar, "CREATEDT" timestamp, "UID" varchar)
language plpgsql as $$
declare member jsonb;
begin
  for member in select jsonb_array_elements(LineMember_RSPN::jsonb) loop
    return query update LineMember l
      set name = member->>'Name', email = member->>'Email', tag = member->>'TAG', memo = member->>'Memo',
          createdt = (member->>'CREATEDT')::timestamp
      where l.uid = member->>'UID'
      returning l.name, l.email, l.tag, l.memo, l.createdt::timestamp, l.uid;
    if not found then
      return query insert into LineMember (name, email, tag, memo, createdt, uid)
        values (member->>'Name', member->>'Email', member->>'TAG', member->>'Memo', (member->>'CREATEDT')::timestamp, member->>'UID')
        returning LineMember.name, LineMember.email, LineMember.tag, LineMember.memo, LineMember.createdt::timestamp, LineMember.uid;
    end if;
  end loop;
end $$;
