/*
 * Gives the tests two helpers: one posts JSON to a running HTTP service and checks the status
 * code, and the other runs raw SQL on a PostgreSQL database to reset tables and read single
 * values. Tests in the assembly run one at a time, so they never share these tables or the static
 * client at once.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELLAREX.Tests
{
    /// <summary>Calls the program that the README test command started.</summary>
    public static class Api
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("VELLAREX_URL") ?? "http://127.0.0.1:8080";
        /// <summary>
        /// One client serves every call, and any request that runs past 60 seconds fails.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public static HttpResponseMessage Send(HttpRequestMessage request)
        {
            // Callers pass only a relative path, which is added as text to BaseUrl.
            request.RequestUri = new Uri(BaseUrl + request.RequestUri.OriginalString);
            // .Result blocks until the response arrives, so the helpers stay synchronous.
            return client.SendAsync(request).Result;
        }

        public static JToken Post(string path, object body, HttpStatusCode expected = HttpStatusCode.OK)
        {
            var response = Send(new HttpRequestMessage(HttpMethod.Post, new Uri(path, UriKind.Relative))
            {
                Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json")
            });
            var text = response.Content.ReadAsStringAsync().Result;
            // On a mismatch, the failure message shows the path, the numeric status and the body.
            Assert.True(expected == response.StatusCode, $"{path}: {(int)response.StatusCode} {text}");
            // An empty body yields null instead of a parse error.
            return text.Length == 0 ? null : JToken.Parse(text);
        }
    }

    /// <summary>Puts the tests' own rows into the stand-in database.</summary>
    public static class Db
    {
        const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=vellarex;Username=vellarex;Password=vellarex";

        public static void Exec(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection)) command.ExecuteNonQuery();
            }
        }

        /// <summary>Empties the tables, then runs the inserts.</summary>
        public static void Seed(string tables, string inserts)
        {
            // For tables "a, b", this builds "delete from a;delete from b;" and then the inserts,
            // and sends them as one command.
            Exec(string.Join(";", tables.Split(',').Select(t => "delete from " + t.Trim())) + ";" + inserts);
        }

        public static object Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection)) return command.ExecuteScalar();
            }
        }
    }
}
