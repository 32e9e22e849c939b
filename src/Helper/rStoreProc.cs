using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace VELLAREX.Helper
{
    /// <summary>
    /// Runs one stored procedure through the provider that config names for the connection string
    /// (System.Data.SqlClient on SQL Server). Its parameters are derived from the procedure.
    /// </summary>
    public class rStoreProc
    {
        readonly string connectionString;
        readonly DbProviderFactory factory;

        public string StoreProcedureName { get; set; }

        public DbCommand SqlCmd { get; private set; }

        public rStoreProc(string ConnectionString)
        {
            connectionString = ConnectionString;
            var setting = ConfigurationManager.ConnectionStrings.Cast<ConnectionStringSettings>()
                .FirstOrDefault(c => c.ConnectionString == ConnectionString);
            factory = DbProviderFactories.GetFactory(setting?.ProviderName ?? "System.Data.SqlClient");
        }

        /// <summary>
        /// Builds SqlCmd for StoreProcedureName with one parameter for each of the procedure's
        /// parameters, read through GetSchema("ProcedureParameters").
        /// </summary>
        public bool SetupSqlCommand(ref string ErrMsg)
        {
            try
            {
                var connection = factory.CreateConnection();
                connection.ConnectionString = connectionString;
                connection.Open();
                try
                {
                    SqlCmd = connection.CreateCommand();
                    SqlCmd.CommandType = CommandType.StoredProcedure;
                    SqlCmd.CommandText = StoreProcedureName;
                    var parameters = connection.GetSchema("ProcedureParameters", new[] { null, null, StoreProcedureName, null });
                    foreach (DataRow row in parameters.Rows)
                    {
                        var parameter = SqlCmd.CreateParameter();
                        parameter.ParameterName = (string)row["PARAMETER_NAME"];
                        SqlCmd.Parameters.Add(parameter);
                    }
                }
                finally
                {
                    connection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs SqlCmd and loads its result set into Dt; false with the message on failure.
        /// </summary>
        public bool GetDataTableWithStoreProcedure(ref DataTable Dt, ref string ErrMsg)
        {
            try
            {
                SqlCmd.Connection.Open();
                using (var reader = SqlCmd.ExecuteReader())
                {
                    Dt.Load(reader);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
            finally
            {
                SqlCmd?.Connection?.Close();
            }
        }
    }
}
