// Stand-in for SQL Server, which cannot be had here: a small ADO.NET provider over Npgsql that lets
// the project's T-SQL run unchanged on PostgreSQL. It rewrites what PostgreSQL cannot parse and what
// it reads otherwise than SQL Server (NULLs sort lowest, LIKE ignores case), sends string parameters
// untyped so PostgreSQL infers their type as SQL Server converts implicitly, runs stored procedures
// and answers GetSchema("ProcedureParameters"). init.sql beside it defines the T-SQL built-ins the
// queries call.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    public sealed class StandInProviderFactory : DbProviderFactory
    {
        public static readonly StandInProviderFactory Instance = new StandInProviderFactory();

        public override DbConnection CreateConnection() => new StandInConnection();
        public override DbCommand CreateCommand() => new StandInCommand();
        /// <summary>
        /// Unlike SqlClientFactory, which gives a SqlParameter, this gives an NpgsqlParameter, so
        /// parameters made here carry Npgsql types.
        /// </summary>
        public override DbParameter CreateParameter() => new NpgsqlParameter();
    }

    public sealed class StandInConnection : DbConnection
    {
        internal readonly NpgsqlConnection Inner = new NpgsqlConnection();

        public override string ConnectionString
        {
            get => Inner.ConnectionString;
            set => Inner.ConnectionString = value;
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new StandInTransaction(this, Inner.BeginTransaction(isolationLevel));

        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

        /// <summary>
        /// "ProcedureParameters" answers as SqlClient does, from PostgreSQL's catalog: restrictions
        /// are catalog, schema, procedure name and parameter name, and names carry their '@'. The
        /// OUT parameters of a function that returns a table are its result columns, not parameters.
        /// </summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (!string.Equals(collectionName, "ProcedureParameters", StringComparison.OrdinalIgnoreCase))
            {
                // Collections other than ProcedureParameters come from Npgsql, so their names and
                // columns are PostgreSQL's, not the ones SqlClient returns.
                return Inner.GetSchema(collectionName, restrictionValues);
            }
            using (var command = new NpgsqlCommand(@"
                select r.routine_catalog as ""SPECIFIC_CATALOG"", r.routine_schema as ""SPECIFIC_SCHEMA"",
                       r.routine_name as ""SPECIFIC_NAME"", p.ordinal_position as ""ORDINAL_POSITION"",
                       p.parameter_mode as ""PARAMETER_MODE"", '@' || p.parameter_name as ""PARAMETER_NAME"",
                       p.data_type as ""DATA_TYPE"", p.character_maximum_length as ""CHARACTER_MAXIMUM_LENGTH""
                from information_schema.parameters p
                join information_schema.routines r on r.specific_schema = p.specific_schema and r.specific_name = p.specific_name
                where r.routine_schema not in ('pg_catalog', 'information_schema') and p.parameter_mode <> 'OUT'
                  and (@name::text is null or lower(r.routine_name) = lower(@name::text))
                  and (@parameter::text is null or lower('@' || p.parameter_name) = lower(@parameter::text))
                order by r.routine_name, p.ordinal_position", Inner))
            {
                command.Parameters.AddWithValue("name", (object)Restriction(restrictionValues, 2) ?? DBNull.Value);
                command.Parameters.AddWithValue("parameter", (object)Restriction(restrictionValues, 3) ?? DBNull.Value);
                var table = new DataTable("ProcedureParameters");
                using (var reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }

        static string Restriction(string[] values, int index) =>
            values != null && values.Length > index ? values[index] : null;
    }

    public sealed class StandInTransaction : DbTransaction
    {
        readonly StandInConnection connection;
        internal readonly NpgsqlTransaction Inner;

        internal StandInTransaction(StandInConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        readonly NpgsqlCommand inner = new NpgsqlCommand();
        StandInConnection connection;
        StandInTransaction transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => inner.UpdatedRowSource; set => inner.UpdatedRowSource = value; }
        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbConnection DbConnection
        {
            get => connection;
            set
            {
                connection = (StandInConnection)value;
                inner.Connection = connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => transaction;
            set
            {
                transaction = (StandInTransaction)value;
                inner.Transaction = transaction?.Inner;
            }
        }

        public override void Cancel() => inner.Cancel();
        /// <summary>
        /// Prepare does nothing in this stub, while SqlCommand.Prepare prepares the command on the
        /// server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => inner.CreateParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            PrepareInner();
            return inner.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            PrepareInner();
            return inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            PrepareInner();
            return inner.ExecuteScalar();
        }

        void PrepareInner()
        {
            inner.CommandType = CommandType;
            inner.CommandText = CommandType == CommandType.StoredProcedure ? CommandText : Rewrite(CommandText);
            foreach (NpgsqlParameter parameter in inner.Parameters)
            {
                // SQL Server names positional parameters @0, @1 …; PostgreSQL names must not start
                // with a digit.
                var name = parameter.ParameterName.TrimStart('@');
                if (name.Length > 0 && char.IsDigit(name[0]))
                {
                    // The caller's parameter is renamed in place, so one named "@0" reads "p0"
                    // after the command runs, whereas SqlClient leaves parameter names as they
                    // were set.
                    parameter.ParameterName = "p" + name;
                }
                if (parameter.Value is string || parameter.Value == null || parameter.Value is DBNull)
                {
                    // String and null values lose any type the caller set on the parameter,
                    // whereas SqlClient sends the DbType it was given.
                    parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
                }
            }
        }

        static readonly Regex ConvertHead = new Regex(@"\bCONVERT\s*\(\s*(n?varchar|date)\s*,", RegexOptions.IgnoreCase);
        static readonly Regex CrossApply = new Regex(@"\bCROSS\s+APPLY\b", RegexOptions.IgnoreCase);
        static readonly Regex PositionalParameter = new Regex(@"@(\d+)\b");
        const string OrderByItemPattern = @"[\w.]+(?:\s+(ASC|DESC)\b)?";
        static readonly Regex OrderByItem = new Regex(OrderByItemPattern, RegexOptions.IgnoreCase);
        static readonly Regex OrderByList = new Regex(@"(\bORDER\s+BY\s+)(" + OrderByItemPattern + @"(?:\s*,\s*" + OrderByItemPattern + ")*)", RegexOptions.IgnoreCase);
        static readonly Regex Like = new Regex(@"\bLIKE\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rewrites the T-SQL that PostgreSQL cannot parse, sorts NULLs lowest in every ORDER BY
        /// item and makes LIKE ignore case, as SQL Server does; the rest passes as it is.
        /// </summary>
        public static string Rewrite(string sql)
        {
            sql = ConvertHead.Replace(sql, m => "tsql_convert_" + (m.Groups[1].Value.ToLowerInvariant() == "date" ? "date" : "varchar") + "(");
            sql = CrossApply.Replace(sql, "CROSS JOIN LATERAL");
            sql = OrderByList.Replace(sql, list => list.Groups[1].Value + OrderByItem.Replace(list.Groups[2].Value, item =>
                item.Value + (item.Groups[1].Value.Equals("DESC", StringComparison.OrdinalIgnoreCase) ? " NULLS LAST" : " NULLS FIRST")));
            sql = Like.Replace(sql, "ILIKE");
            sql = PositionalParameter.Replace(sql, "@p$1");
            return sql.Replace('\u3000', ' ');
        }
    }
}
