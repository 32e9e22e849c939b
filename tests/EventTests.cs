/*
 * Seeds code lists, events, exhibitions, media and artists, then posts to the event, exhibition,
 * learning, artist and article routes. It checks which rows are listed, how filters, paging and
 * tag names behave, and how detail answers nest. SeedEvents always writes the same five events and
 * one media row, and each test appends its own rows through the more argument.
 */
using System;
using System.Linq;
using Xunit;

namespace VELLAREX.Tests
{
    /// <summary>Events, exhibitions, learning and artist jobs, and the rules under them.</summary>
    public class EventTests
    {
        /// <summary>
        /// Publish start and end wide enough that every row using them counts as published on any
        /// run day before 2100.
        /// </summary>
        const string Window = "'2000-01-01','2100-01-01'";

        /// <summary>
        /// Each code row gives a group and code a TW name, an EN name and an order. The assertions
        /// read event tags from EVT01006, exhibition tags from EVT01007, locations from EVT01003,
        /// categories from EVT01015 and artwork section names from EVT01012.
        /// </summary>
        static readonly string Codes =
            "insert into eCodeList values ('EVT01002','001','活動','Event',1,'Y','Y'),('EVT01002','003','媒體','Media',3,'Y','Y')," +
            "('EVT01006','T1','音樂','Music',1,'Y','Y'),('EVT01006','T2','藝術','Art',2,'Y','Y'),('EVT01013','T1','主題','Topic',1,'Y','Y')," +
            "('EVT01003','L1','一樓','1F',1,'Y','Y'),('EVT01004','001','展覽','Exhibition',1,'Y','Y'),('EVT01004','002','講座','Talk',2,'Y','Y')," +
            "('EVT01007','T1','標','Tag',1,'Y','Y'),('EVT01015','C1','類','Cat',1,'Y','Y'),('EVT01012','K1','繪畫','Painting',1,'Y','Y');";

        /// <summary>
        /// Builds one values tuple for the column list in SeedEvents. The English name is the
        /// Chinese name plus " EN", the location is L1, the age is A1, the row is verified and
        /// published, and it sits inside Window. The tags argument is a comma list of codes.
        /// </summary>
        static string Event(string no, string type, string name, string start, string end, string tags, int order) =>
            $"('{no}','{type}','{name}','{name} EN','{start}','{end}','L1','{tags}',{order},'A1','Y','Y',{Window})";

        /// <summary>
        /// NOW runs across the present, SOON only starts in 2099 and PAST ended in 2001, which the
        /// date filter tests rely on. THEME is type 002 and SHOP type 004.
        /// </summary>
        static void SeedEvents(string more = "") =>
            Db.Seed("eCodeList, eEventMain, eMedia, eExhibition, eEventDetail, eLinks, eRelation, eSponsor, eEventImg, eFileDownload, eExMedia, eExPublication, eArtList, eArtwork, eArtworkImg, cVarArt",
                Codes + "insert into eEventMain (EvNo,EvType,EvName,EvNameEn,EvDateSt,EvDateEn,EvLocationNo,EvTagSet,EvOrder,EvAge,VerifyYn,PublishYn,PublishDateSt,PublishDateEn) values " +
                Event("NOW", "001", "現在", "2000-01-01", "2099-12-31", "T1,T2", 1) + "," +
                Event("SOON", "001", "未來", "2099-01-01", "2099-12-31", "T2", 2) + "," +
                Event("PAST", "001", "過去", "2001-01-01", "2001-12-31", "T1", 3) + "," +
                Event("THEME", "002", "策展", "2000-01-01", "2099-12-31", "T1", 1) + "," +
                Event("SHOP", "004", "工作坊", "2000-01-01", "2099-12-31", "T1", 1) + ";" +
                "insert into eMedia (MediaNo,PublishDate,MediaOrder,MediaTitle,MediaTitleEn,MediaUrl,EvTagSet) values ('M1','2026-05-01',1,'影','Video','https://y','T1');" + more);

        /// <summary>
        /// Posts to the event list and returns the ids in the data array, in answer order.
        /// </summary>
        static string[] Ids(object body) => Api.Post("/api/events", body)["data"].Select(e => (string)e["id"]).ToArray();

        [Fact]
        public void EventsListsEachType()
        {
            SeedEvents();

            // PAST is type 001 but is left out, so a list with no date filter drops events that
            // have ended.
            Assert.Equal(new[] { "NOW", "SOON" }, Ids(new { lang = "TW", type = "001" }));
            // Type 002 lists THEME together with the media row M1, while type 003 lists only M1.
            Assert.Equal(new[] { "THEME", "M1" }, Ids(new { lang = "TW", type = "002" }));
            Assert.Equal(new[] { "M1" }, Ids(new { lang = "TW", type = "003" }));
            Assert.Equal(new[] { "SHOP" }, Ids(new { lang = "TW", type = "004" }));
            // Every English name contains " EN", so the name filter keeps all rows. Size 1 on page
            // 1 then leaves only the first by order, NOW.
            var first = Api.Post("/api/events", new { lang = "EN", type = "001", page = 1, size = 1, location = "L1", age = "A1", name = "EN" });
            Assert.Equal("NOW", (string)first["data"].Single()["id"]);
            // Tag codes T1,T2 resolve to their EN names, joined by a comma in tag-set order.
            Assert.Equal("Music,Art", (string)first["data"][0]["tagDesc"]);
        }

        [Fact]
        public void DateFiltersChooseFutureThenClosedThenPeriod()
        {
            SeedEvents();
            var period = new[] { new { from = (DateTime?)new DateTime(2001, 6, 1), to = (DateTime?)null } };

            // With isFuture set, isClosed and the period are ignored, and only SOON, which has not
            // started, remains.
            Assert.Equal(new[] { "SOON" }, Ids(new { lang = "TW", type = "001", isFuture = true, isClosed = true, period }));
            // isClosed without isFuture keeps only the ended PAST.
            Assert.Equal(new[] { "PAST" }, Ids(new { lang = "TW", type = "001", isClosed = true, period }));
            // A period from 2001-06-01 with no end brings PAST back, since it ran until
            // 2001-12-31.
            Assert.Equal(new[] { "NOW", "SOON", "PAST" }, Ids(new { lang = "TW", type = "001", period }));
            var before = new[] { new { from = (DateTime?)null, to = (DateTime?)new DateTime(2001, 6, 1) } };
            // A period ending 2001-06-01 keeps the events that began by then, which excludes SOON.
            Assert.Equal(new[] { "NOW", "PAST" }, Ids(new { lang = "TW", type = "001", period = before }));
        }

        [Fact]
        public void TagNamesRepeatedByTheTagFilterAreListedOnce()
        {
            // FAIR is tagged T3,T2, and T3's TW name begins with T2's TW name. The last assertion
            // shows both names kept even though one contains the other.
            SeedEvents("insert into eCodeList values ('EVT01006','T3','藝術節','Art Fair',3,'Y','Y');" +
                "insert into eEventMain (EvNo,EvType,EvName,EvNameEn,EvDateSt,EvDateEn,EvLocationNo,EvTagSet,EvOrder,EvAge,VerifyYn,PublishYn,PublishDateSt,PublishDateEn) values " +
                Event("FAIR", "001", "節", "2000-01-01", "2099-12-31", "T3,T2", 4));

            // Filter tags T1, T2 and T3 match NOW twice and FAIR twice, yet count is 3 (NOW, SOON,
            // FAIR, with PAST ended), so each event is listed once.
            var list = Api.Post("/api/events", new { lang = "TW", type = "001", tags = new[] { "T1", "T2", "T3" } });
            var item = list["data"].First();

            Assert.Equal("NOW", (string)item["id"]);
            // NOW's tag names still appear once per tag, though two filter tags matched it.
            Assert.Equal("音樂,藝術", (string)item["tagDesc"]);
            Assert.Equal(3, (int)list["count"]);
            Assert.Equal("藝術節,藝術", (string)Api.Post("/api/events", new { lang = "TW", type = "001", tags = new[] { "T3" } })["data"].Single()["tagDesc"]);
        }

        [Fact]
        public void EventHasDetailLinksRelationsSponsorsImagesDownloadsAndMedia()
        {
            // Relations point with types 001, 002 and 003 to an event, a type 002 event and a
            // media row. Sponsors differ in their third column, giving one group of two and one of
            // one. The mp4 and pdf downloads are expected as Media and Document.
            SeedEvents(
                "insert into eEventDetail values ('NOW','TW','001','001','內容',null);" +
                "insert into eLinks values ('NOW','001','連結','Link','https://l');" +
                "insert into eRelation values ('NOW','SOON','001','001'),('NOW','THEME','002','002'),('NOW','M1','003','003');" +
                "insert into eSponsor values ('NOW','001','001','主辦','s.png'),('NOW','002','001','協辦','t.png'),('NOW','003','002','贊助','u.png');" +
                "insert into eEventImg values ('NOW','001','i.jpg');" +
                "insert into eFileDownload values ('NOW','001','a.mp4','a.mp4','f/a.mp4'),('NOW','002','b.pdf','b.pdf','f/b.pdf');" +
                "insert into eExMedia values ('NOW','001','https://y','m.jpg','媒','Med')");

            var ev = Api.Post("/api/event", new { lang = "TW", id = "NOW" });

            Assert.Equal("現在", (string)ev["name"]);
            Assert.Equal("內容", (string)ev["detail"].Single()["content"]);
            Assert.Equal("https://l", (string)ev["links"].Single()["url"]);
            Assert.Equal(new[] { "001", "002", "003" }, ev["relations"].Select(r => (string)r["type"]));
            Assert.Equal("未來", (string)ev["relations"][0]["event"]["name"]);
            // A type 002 relation is answered under the "megazine" key, spelled as the response
            // has it.
            Assert.Equal("策展", (string)ev["relations"][1]["megazine"]["name"]);
            Assert.Equal(new[] { 2, 1 }, ev["sponsors"].Select(s => s["data"].Count()));
            // An image URL is the files base followed by the file name; StartsWith allows anything
            // appended after it.
            Assert.StartsWith("http://localhost/files/i.jpg", (string)ev["images"].Single()["url"]);
            Assert.Equal(new[] { "Media", "Document" }, ev["downloads"].Select(d => (string)d["type"]));
            Assert.Equal("媒", (string)ev["media"].Single()["title"]);
        }

        /// <summary>
        /// X1 is an exhibition of type 001 and X2 of type 002, both in category C1 and tagged T1.
        /// Artist 7 has a birthday and artist 8 has none.
        /// </summary>
        static readonly string Exhibitions =
            "insert into eExhibition (ExNo,ExType,ExName,ExNameEn,ExDateSt,ExDateEn,ExLocationNo,ExTagSet,ExOrder,ExCategory,ExVerifyYn,PublishDateSt,PublishDateEn) values " +
            $"('X1','001','展一','Ex One','2026-01-01','2099-12-31','L1','T1',1,'C1','Y',{Window}),('X2','002','講一','Talk One','2026-01-01','2099-12-31','L1','T1',2,'C1','Y',{Window});" +
            "insert into cVarArt (VA_No,VA_Pic,VA_AuthCH,VA_AuthEN,VA_Birthday) values (7,'v.jpg','藝術家','Artist','1950-01-01'),(8,'w.jpg','藝二','Artist2',null);";

        [Fact]
        public void ExhibitionsAndExhibitionWithPublicationsArtistsArtworksAndRelations()
        {
            // The artist list rows carry different group codes, so artists 7 and 8 land in two
            // groups of one each.
            SeedEvents(Exhibitions +
                "insert into eExPublication values ('X1','001','刊','Pub','副','Sub','https://p','p.jpg');" +
                "insert into eArtList values ('X1',7,'001','001'),('X1',8,'002','002');" +
                "insert into eArtwork (ExNo,AwSeq,AwName,AwNameEn) values ('X1','1','作','Work');" +
                "insert into eArtworkImg values ('X1','1','001','aw.jpg');" +
                "insert into eRelation values ('X2','X1','001','001'),('X2','M1','003','002')");

            // X2 is type 002, so the type 001 exhibitions list holds only X1.
            Assert.Equal(new[] { "X1" }, Api.Post("/api/exhibitions", new { lang = "TW", type = "001" })["data"].Select(e => (string)e["id"]));
            var ex = Api.Post("/api/exhibition", new { lang = "TW", id = "X1" });
            Assert.Equal("刊", (string)ex["publications"].Single()["title"]);
            Assert.Equal(new[] { "藝術家", "藝二" }, ex["artlist"].Select(a => (string)a["data"].Single()["vaName"]));
            Assert.StartsWith("http://localhost/files/aw.jpg", (string)ex["artWork"].Single()["images"].Single());

            // An EN request gives the related exhibition's English name and turns its location
            // code L1 into the EN name.
            var talk = Api.Post("/api/exhibition", new { lang = "EN", id = "X2" });
            Assert.Equal("Ex One", (string)talk["relations"][0]["event"]["name"]);
            Assert.Equal("1F", (string)talk["relations"][0]["event"]["location"]);
        }

        [Fact]
        public void ExhibitionListsCountEveryMatchAndKeepUntaggedOnesAndTagNamesInsideOthers()
        {
            // X3 is tagged T3,T1, X4 has no tags, X5 is type 002 like X2, and only X4 is linked to
            // artist 7.
            SeedEvents(Exhibitions + "insert into eCodeList values ('EVT01007','T3','標籤','Tag set',3,'Y','Y');" +
                "insert into eExhibition (ExNo,ExType,ExName,ExDateSt,ExDateEn,ExTagSet,ExOrder,ExVerifyYn,PublishDateSt,PublishDateEn) values " +
                $"('X3','001','展三','2026-01-01','2099-12-31','T3,T1',3,'Y',{Window}),('X4','001','展四','2026-01-01','2099-12-31',null,4,'Y',{Window})," +
                $"('X5','002','講五','2026-01-01','2099-12-31','T3,T1',5,'Y',{Window});" +
                "insert into eArtList values ('X4',7,'001','001')");

            var first = Api.Post("/api/exhibitions", new { lang = "TW", type = "001", size = 2 });
            // Count covers all three type 001 rows, though size 2 returns only X1 and X3, by
            // order.
            Assert.Equal(3, (int)first["count"]);
            Assert.Equal(new[] { "X1", "X3" }, first["data"].Select(e => (string)e["id"]));
            // T3's name contains T1's, and both appear in tag-set order.
            Assert.Equal("標籤,標", (string)first["data"][1]["tagDesc"]);
            // The untagged X4 is still listed, on the second page.
            Assert.Equal("X4", (string)Api.Post("/api/exhibitions", new { lang = "TW", type = "001", size = 2, page = 2 })["data"].Single()["id"]);
            Assert.Equal("X4", (string)Api.Post("/api/artist", new { lang = "TW", id = "7" })["data"]["exhibitions"].Single()["id"]);

            // Learnings list type 002 rows from the exhibition table. X2 and X5 give count 2, and
            // page 2 of size 1 is X5.
            var learnings = Api.Post("/api/learnings", new { lang = "TW", type = "002", size = 1, page = 2 });
            Assert.Equal(2, (int)learnings["count"]);
            Assert.Equal("標籤,標", (string)learnings["data"].Single()["tagDesc"]);
        }

        [Fact]
        public void LearningsAndLearningListTalksWithTheirRelations()
        {
            SeedEvents(Exhibitions + "insert into eRelation values ('X2','X1','001','001')");

            Assert.Equal(new[] { "X2" }, Api.Post("/api/learnings", new { lang = "TW", type = "002" })["data"].Select(e => (string)e["id"]));
            var learning = Api.Post("/api/learning", new { lang = "TW", id = "X2" });
            Assert.Equal("講一", (string)learning["name"]);
            // The relation row from X2 to X1 is answered as an event carrying X1's name.
            Assert.Equal("展一", (string)learning["relations"].Single()["event"]["name"]);
        }

        [Fact]
        public void ArtistListsTheirExhibitionsWithTagAndCategoryNames()
        {
            SeedEvents(Exhibitions + "insert into eArtList values ('X1',7,'001','001')");

            var artist = Api.Post("/api/artist", new { lang = "TW", id = "7" })["data"];

            Assert.Equal("藝術家", (string)artist["name"]);
            // The birth year is the year part of the stored birthday, 1950-01-01.
            Assert.Equal("1950", (string)artist["birthYear"]);
            var ex = artist["exhibitions"].Single();
            Assert.Equal("X1", (string)ex["id"]);
            Assert.Equal("標", (string)ex["tagDesc"]);
            Assert.Equal("類", (string)ex["category"]);
        }

        [Fact]
        public void ArtworkSectionsTakeArtistsAndCodeNamesAndUnmatchedOnesAreDropped()
        {
            // Three type 013 sections follow. Two name code K1 with artists 7 and 8; the third
            // names code K2 and artist 99, neither of which is seeded.
            SeedEvents(Exhibitions +
                "insert into eCodeList values ('EVT01011','A01','與藝','Art Walk',1,'Y','Y');" +
                "insert into eEventDetail values ('A01','TW','001','013','K1','7'),('A01','TW','002','013','K1','8'),('A01','TW','003','013','K2','99')");

            var detail = Api.Post("/api/article", new { lang = "TW", id = "A01" })["detail"];

            // One top-level section named by K1 remains. Under it, each matched row carries its
            // artist's name, and the K2 row is gone.
            var head = detail.Single();
            Assert.Equal("繪畫", (string)head["content"]);
            Assert.Equal(new[] { "藝術家", "藝二" }, head["related"].Select(r => (string)r["related"][0]["content"]));
        }
    }
}
