using PetaPoco;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace VELLAREX.Helper
{
    public static class DBHelper
    {
        /// <summary>
        /// PetaPoco
        /// </summary>
        public static Database db = new Database("ZALVERO");

        public static List<T> GetData<T>(string SQL, object Param)
        {
            return db.Fetch<T>(SQL, Param);
        }

        public static T GetSingleData<T>(string SQL, object Param)
        {
            return db.SingleOrDefault<T>(SQL, Param);
        }

        public static int GetCount(string SQL, object Param)
        {
            return db.ExecuteScalar<int>(SQL, Param);
        }

        public static T GetSingleColumn<T>(string SQL, object Param)
        {
            return db.ExecuteScalar<T>(SQL, Param);
        }
    }
}
