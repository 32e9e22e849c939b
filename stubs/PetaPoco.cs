// Stand-in for PetaPoco, which no registry here serves: only the members this project calls,
// handing the work to NPoco (PetaPoco's fork, which maps and binds parameters the same way).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;

namespace PetaPoco
{
    /// <summary>Names the result column a property is read from.</summary>
    public class ColumnAttribute : NPoco.ColumnAttribute
    {
        public ColumnAttribute(string name) : base(name) { }
    }

    /// <summary>A transaction that commits on Complete and rolls back when disposed without it.</summary>
    public interface ITransaction : IDisposable
    {
        void Complete();
    }

    public class Database
    {
        readonly NPoco.Database db;

        /// <summary>Reads the connection string and its providerName from config by name.</summary>
        public Database(string connectionStringName)
        {
            var setting = ConfigurationManager.ConnectionStrings[connectionStringName]
                ?? throw new InvalidOperationException("No connection string named " + connectionStringName);
            var factory = DbProviderFactories.GetFactory(setting.ProviderName);
            db = new NPoco.Database(setting.ConnectionString, new PlainDatabaseType(setting.ProviderName), factory)
            {
                EnableAutoSelect = false
            };
        }

        public List<T> Fetch<T>(string sql, params object[] args) => db.Fetch<T>(sql, args);

        public T SingleOrDefault<T>(string sql, params object[] args) => db.SingleOrDefault<T>(sql, args);

        public T ExecuteScalar<T>(string sql, params object[] args) => db.ExecuteScalar<T>(sql, args);

        public int Execute(string sql, params object[] args) => db.Execute(sql, args);

        public ITransaction GetTransaction() => new Transaction(db.GetTransaction());

        // NPoco's defaults ('@' parameters); every query here is written whole, so no dialect is needed.
        class PlainDatabaseType : NPoco.DatabaseType
        {
            readonly string providerName;
            public PlainDatabaseType(string providerName) { this.providerName = providerName; }
            public override string GetProviderName() => providerName;
        }

        class Transaction : ITransaction
        {
            readonly NPoco.ITransaction inner;
            public Transaction(NPoco.ITransaction inner) { this.inner = inner; }
            public void Complete() => inner.Complete();
            public void Dispose() => inner.Dispose();
        }
    }
}
