/*
 * Exercises the apply endpoints over HTTP through Api, against tables prepared with Db. It covers
 * listing and reading open calls, multipart upload into the files root, and storing an application
 * across main, artist, artwork and image tables. It then checks that application and looks up its
 * status, confirms that a failing send keeps no rows, and runs sends, reads and uploads
 * concurrently. Application builds the send body; the rows then hold its absolute file links as
 * paths relative to the files root.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace VELLAREX.Tests
{
    public class ApplyTests
    {
        [Fact]
        public void ApplysAndApplyShowOnlyOpenCallsWithTheirSwitches()
        {
            // Only OPEN is both enabled and inside its dates: PAST ended in 2001 and OFF has
            // ApEnableYn 'N'.
            Db.Seed("eApplInfo",
                "insert into eApplInfo (ApNo,ApTitle,ApDateStart,ApDateEnd,ApEnableYn,ExTitleYn,AwImgYn) values " +
                "('OPEN','開放','2000-01-01','2100-01-01','Y','Y','N'),('PAST','過期','2000-01-01','2001-01-01','Y','Y','Y'),('OFF','停用','2000-01-01','2100-01-01','N','Y','Y')");

            Assert.Equal("OPEN", (string)Api.Post("/api/applys", new { })["data"].Single()["id"]);
            var open = Api.Post("/api/apply", new { id = "OPEN" })["data"];
            // exSetting.title follows ExTitleYn and awSetting.img follows AwImgYn, so OPEN gives Y
            // and N.
            Assert.Equal("Y", (string)open["exSetting"]["title"]);
            Assert.Equal("N", (string)open["awSetting"]["img"]);
            Assert.Equal("2000-01-01", (string)open["ApplyStartDate"]);
            // A call whose end date has passed answers with null data rather than an error status.
            Assert.Null((string)Api.Post("/api/apply", new { id = "PAST" })["data"]);
        }

        [Fact]
        public void UploadSavesEachFileUnderFileRootAndListsItsLink()
        {
            // The part names and original file names differ per part so the saved names and
            // contents can be told apart.
            var form = new MultipartFormDataContent
            {
                { new ByteArrayContent(Encoding.UTF8.GetBytes("front")), "f1", "front.jpg" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes("back")), "f2", "back.png" }
            };
            var response = Api.Send(new HttpRequestMessage(HttpMethod.Post, new System.Uri("/api/upload", System.UriKind.Relative)) { Content = form });
            var result = Newtonsoft.Json.Linq.JObject.Parse(response.Content.ReadAsStringAsync().Result);

            Assert.Equal(2, (int)result["count"]);
            // Each link is the files URL plus Apply/ and a generated name, so stripping that
            // prefix leaves the stored file name.
            var names = result["data"].Select(d => ((string)d).Substring("http://localhost/files/Apply/".Length)).ToList();
            // Generated names end in the part's position as four digits and keep its extension:
            // front.jpg becomes …0000.jpg and back.png becomes …0001.png.
            Assert.EndsWith("0000.jpg", names[0]);
            Assert.EndsWith("0001.png", names[1]);
            // /tmp/vellarex-files is the files root on disk that these links point into.
            Assert.Equal("back", File.ReadAllText(Path.Combine("/tmp/vellarex-files/Apply", names[1])));

            // A JSON body instead of multipart content is refused with 415.
            Api.Post("/api/upload", new { }, HttpStatusCode.UnsupportedMediaType);
            // An .aspx part is refused with 400, and the check below confirms that nothing with
            // that extension is written.
            var page = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("<%@ Page %>")), "f", "page.aspx" } };
            Assert.Equal(HttpStatusCode.BadRequest, Api.Send(new HttpRequestMessage(HttpMethod.Post, new System.Uri("/api/upload", System.UriKind.Relative)) { Content = page }).StatusCode);
            Assert.Empty(Directory.GetFiles("/tmp/vellarex-files/Apply", "*.aspx"));
        }

        [Fact]
        public void OverlappingUploadsKeepEachFile()
        {
            // Raising the per-host connection limit lets the 48 requests actually overlap instead
            // of queueing behind .NET's small default.
            ServicePointManager.DefaultConnectionLimit = 64;

            var uploads = Enumerable.Range(0, 48).Select(i => Task.Factory.StartNew(() =>
            {
                var form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("file" + i)), "f", "f.jpg" } };
                var response = Api.Send(new HttpRequestMessage(HttpMethod.Post, new System.Uri("/api/upload", System.UriKind.Relative)) { Content = form });
                return ((string)Newtonsoft.Json.Linq.JObject.Parse(response.Content.ReadAsStringAsync().Result)["data"].Single()).Split('/').Last();
            }, TaskCreationOptions.LongRunning)).ToArray();
            Task.WaitAll(uploads);

            // Distinct names, each holding its own content, show that concurrent uploads never
            // take the same file name.
            Assert.Equal(48, uploads.Select(u => u.Result).Distinct().Count());
            Assert.All(Enumerable.Range(0, 48), i => Assert.Equal("file" + i, File.ReadAllText(Path.Combine("/tmp/vellarex-files/Apply", uploads[i].Result))));
        }

        /// <summary>
        /// artistText becomes the second artist's text and applyId the call number. frontData has
        /// one link, backData none, and spaceData only the folder link. The second artwork's
        /// picture is a bare name without the URL prefix.
        /// </summary>
        static object Application(string artistText, string applyId = "AP1") => new
        {
            applyId, name = "Ann", email = "ann@example.test", identity = "A123", birthday = "1990-05-06",
            frontData = new { data = new[] { "http://localhost/files/Apply/front.jpg" } },
            backData = new { data = new string[0] },
            title = "T", content = "C", team = "Team", spaceData = new { data = new[] { "http://localhost/files/Apply/" } },
            dynamicValidateForm = new { domains = new[] { new { value = "first" }, new { value = artistText } } },
            uploadWorksForm = new { domains = new[]
            {
                new { author = "W1", pics = new[] { "http://localhost/files/Apply/p1.jpg", "http://localhost/files/Apply/p2.jpg" } },
                new { author = "W2", pics = new[] { "p3.jpg" } }
            } }
        };

        [Fact]
        public void SendStoresTheApplicationThatCheckAndStatusThenFind()
        {
            // The EVT01017/001 code row supplies the status text that apply/status returns after a
            // send.
            Db.Seed("eApplMain, eApplArtist, eApplArtwork, eApplArtworkImg, eCodeList",
                "insert into eCodeList values ('EVT01017','001','審核中','Pending',1,'Y','Y')");

            Assert.Equal(1, (int)Api.Post("/api/apply/send", Application("second"))["count"]);

            // The front link is stored relative to the files root and the empty back list as null.
            // The folder-only space link is stored as an empty string.
            Assert.Equal("Apply/front.jpg|null|", Db.Scalar("select apidfront || '|' || coalesce(apidback, 'null') || '|' || exspace from eApplMain where apno = 'AP1' and apbirthday = '1990-05-06'"));
            // Artists and artworks are numbered from 1 in the order they were sent.
            Assert.Equal("1:first,2:second", Db.Scalar("select string_agg(exseq || ':' || exartdesc, ',' order by exseq) from eApplArtist"));
            Assert.Equal("1:W1,2:W2", Db.Scalar("select string_agg(awseq || ':' || awname, ',' order by awseq) from eApplArtwork"));
            // Images are numbered per artwork, and the bare p3.jpg is still stored under Apply/.
            Assert.Equal("1.1:Apply/p1.jpg,1.2:Apply/p2.jpg,2.1:Apply/p3.jpg",
                Db.Scalar("select string_agg(awseq || '.' || dataseq || ':' || awimg, ',' order by awseq, dataseq) from eApplArtworkImg"));

            Assert.Equal(1, (int)Api.Post("/api/apply/check", new { applyId = "AP1", identity = "A123" })["count"]);
            // Status needs the email as well as id and identity; the next call shows that a wrong
            // email gives count 0 and null data.
            Assert.Equal("審核中", (string)Api.Post("/api/apply/status", new { applyId = "AP1", identity = "A123", email = "ann@example.test" })["data"]);
            var unknown = Api.Post("/api/apply/status", new { applyId = "AP1", identity = "A123", email = "other@example.test" });
            Assert.Equal(0, (int)unknown["count"]);
            Assert.Null((string)unknown["data"]);
        }

        [Fact]
        public void SendThatFailsPartWayLeavesNoRowBehind()
        {
            Db.Seed("eApplMain, eApplArtist, eApplArtwork, eApplArtworkImg", "");

            // The 5000-character artist text makes the send answer 400.
            Api.Post("/api/apply/send", Application(new string('x', 5000)), HttpStatusCode.BadRequest);

            // count(*) comes back as a 64-bit value, so Scalar is compared with 0L; no main row is
            // kept even though that row has no long text.
            Assert.Equal(0L, Db.Scalar("select count(*) from eApplMain"));
            Assert.Equal(0L, Db.Scalar("select count(*) from eApplArtist"));
        }

        [Fact]
        public void OverlappingSendsAndReadsEachRunOnTheirOwn()
        {
            Db.Seed("eApplMain, eApplArtist, eApplArtwork, eApplArtworkImg, eInitiative",
                "insert into eInitiative (EvNo,EvName,PublishDateSt,PublishDateEn,VerifyYn) values ('I1','創','2000-01-01','2100-01-01','Y')");
            ServicePointManager.DefaultConnectionLimit = 64;

            // Even-numbered sends are valid and odd ones carry the failing artist text; they run
            // alongside 32 reads of the initiatives list.
            var sends = Enumerable.Range(0, 8).Select(i => Task.Factory.StartNew(() => Api.Post("/api/apply/send",
                Application(i % 2 == 0 ? "second" : new string('x', 5000), "AP" + i), i % 2 == 0 ? HttpStatusCode.OK : HttpStatusCode.BadRequest), TaskCreationOptions.LongRunning)).ToArray();
            var reads = Enumerable.Range(0, 32).Select(i => Task.Factory.StartNew(() => (string)Api.Post("/api/Initiatives", new { lang = "TW" })["data"].Single()["id"], TaskCreationOptions.LongRunning)).ToArray();
            Task.WaitAll(sends.Concat<Task>(reads).ToArray());

            Assert.All(reads, read => Assert.Equal("I1", read.Result));
            // Only the even calls remain, each with 2 artists, 2 artworks and 3 images, so each
            // failed send undid only its own rows.
            Assert.Equal("AP0:2:2:3,AP2:2:2:3,AP4:2:2:3,AP6:2:2:3", Db.Scalar(
                "select string_agg(apno || ':' || (select count(*) from eApplArtist a where a.apno = m.apno) || ':' || " +
                "(select count(*) from eApplArtwork w where w.apno = m.apno) || ':' || (select count(*) from eApplArtworkImg g where g.apno = m.apno), ',' order by apno) from eApplMain m"));
        }
    }
}
