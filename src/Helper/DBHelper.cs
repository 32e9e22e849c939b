/*
 * Gives each thread its own PetaPoco Database for the "ZALVERO" connection string, created on
 * first use, and wraps its Fetch, SingleOrDefault and ExecuteScalar calls so callers pass SQL and
 * one parameter object.
 */
using PetaPoco;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace VELLAREX.Helper
{
    public static class DBHelper
    {
        // A Database holds its connection and transaction: each request thread gets its own.
        [ThreadStatic]
        static Database threadDb;

        /// <summary>
        /// PetaPoco
        /// </summary>
        public static Database db => threadDb ?? (threadDb = new Database("ZALVERO"));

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
