/*
 * Sends requests to the hosted API to check three things: its Swagger document and UI page, its
 * cross-origin headers on a plain POST and on a preflight, and when FileWatchManager calls its
 * handler for a temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using VELLAREX.BLL;
using Xunit;

namespace VELLAREX.Tests
{
    public class HostTests
    {
        [Fact]
        public void SwaggerDocsListEveryRouteWithItsSummary()
        {
            var response = Api.Send(new HttpRequestMessage(HttpMethod.Get, new Uri("/swagger/docs/v1", UriKind.Relative)));
            var doc = JObject.Parse(response.Content.ReadAsStringAsync().Result);

            Assert.Equal("2.0", (string)doc["swagger"]);
            var paths = ((JObject)doc["paths"]).Properties().Select(p => p.Name).ToList();
            // Only paths starting with /api/ are counted, and exactly 35 of them must be listed.
            Assert.Equal(35, paths.Count(p => p.StartsWith("/api/")));
            Assert.Equal("param", (string)doc["paths"]["/api/main"]["post"]["parameters"][0]["name"]);
            Assert.Equal("成功", (string)doc["paths"]["/api/main"]["post"]["responses"]["200"]["description"]);
            Assert.Contains("Home page endpoint", (string)doc["tags"].First(t => (string)t["name"] == "Main")["description"]);
            // The route summary must match in full, bracketed prefix included.
            Assert.Equal("[JSON]系統共用代碼-artist-page", (string)doc["paths"]["/api/code"]["post"]["summary"]);

            var page = Api.Send(new HttpRequestMessage(HttpMethod.Get, new Uri("/swagger/ui/index", UriKind.Relative)));
            // Checked in the raw HTML of the UI page, not in the JSON document.
            Assert.Contains("/api/CollectionList_Advanced", page.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void CrossOriginPostAndPreflightGetCorsHeaders()
        {
            var post = new HttpRequestMessage(HttpMethod.Post, new Uri("/api/code", UriKind.Relative))
            {
                Content = new StringContent("{\"Id\":\"NONE\"}", System.Text.Encoding.UTF8, "application/json")
            };
            post.Headers.Add("Origin", "http://example.test");
            // A cross-origin POST is answered with "*" for any origin, even when the posted code
            // id matches nothing.
            Assert.Equal("*", Api.Send(post).Headers.GetValues("Access-Control-Allow-Origin").Single());

            var preflight = new HttpRequestMessage(HttpMethod.Options, new Uri("/api/main", UriKind.Relative));
            preflight.Headers.Add("Origin", "http://example.test");
            preflight.Headers.Add("Access-Control-Request-Method", "POST");
            preflight.Headers.Add("Access-Control-Request-Headers", "content-type");
            var answer = Api.Send(preflight);
            // The preflight succeeds with 200 and echoes the requested headers, but sends no
            // Allow-Methods header.
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal("*", answer.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("content-type", answer.Headers.GetValues("Access-Control-Allow-Headers").Single());
            Assert.False(answer.Headers.Contains("Access-Control-Allow-Methods"));
        }

        [Fact]
        public void FileWatchManagerRunsHandlerAtOnceAndAfterAChange()
        {
            // A GUID-named folder keeps separate runs from seeing each other's files.
            var folder = Path.Combine(Path.GetTempPath(), "watch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.config"), "1");
            var runs = 0;

            // Interlocked keeps the count correct if the handler runs on another thread than the
            // test. Disposing the registration ends the watch.
            using (FileWatchManager.Register(folder, () => Interlocked.Increment(ref runs)))
            {
                // Register calls the handler once before returning, so the count is already 1.
                Assert.Equal(1, runs);
                File.WriteAllText(Path.Combine(folder, "a.config"), "2");
                // Polls every 500 ms for up to 40 rounds, about 20 seconds, and stops as soon as
                // the change has been handled.
                for (var i = 0; i < 40 && runs < 2; i++) Thread.Sleep(500);
                // Two runs: one at registration and one for the single write.
                Assert.Equal(2, runs);
            }
        }
    }
}
