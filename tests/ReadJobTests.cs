/*
 * Seeds rows for each read route and posts to it, checking which rows are published and how they
 * are ordered, paged, translated and nested. The routes cover the home page, code lists, news,
 * books, open data, articles, initiatives, public art and residencies.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VELLAREX.Tests
{
    /// <summary>The first read jobs, each on rows the test puts into the stand-in database.</summary>
    public class ReadJobTests
    {
        /// <summary>
        /// Publish start and end that keep rows published on any run day before 2100.
        /// </summary>
        const string Window = "'2000-01-01','2100-01-01'";

        [Fact]
        public void MainListsPublishedExhibitionsEventsMediaAndSlides()
        {
            // EX3 is verified, but its publish window begins in 2099, so the home page must leave
            // it out.
            Db.Seed("eCodeList, eExhibition, eEventMain, eMedia, eSlides",
                "insert into eCodeList values ('EVT01004','001','展覽','Exhibition',1,'Y','Y');" +
                "insert into eExhibition (ExNo,ExType,ExName,ExNameEn,ExDateSt,ExOrder,ExVerifyYn,PublishDateSt,PublishDateEn) values " +
                $"('EX1','001','展一','Ex One','2026-01-02',2,'Y',{Window}),('EX2','001','展二','Ex Two','2026-01-03',1,'Y',{Window})," +
                "('EX3','001','展三','Ex Three','2026-01-03',1,'Y','2099-01-01','2100-01-01');" +
                $"insert into eEventMain (EvNo,EvType,EvName,EvNameEn,EvOrder,VerifyYn,PublishDateSt,PublishDateEn) values ('EV1','001','活','Event',1,'Y',{Window});" +
                "insert into eMedia (MediaNo,PublishDate,MediaOrder,MediaTitle,MediaTitleEn) values ('M1','2026-05-01',1,'影','Video');" +
                "insert into eSlides (SdOrder,SdImg,SdUrl,SlideTitle,SlideTitleEn,StartDate,EndDate) values (1,'s.jpg','https://museum.example/a','標','Title','2000-01-01','2100-01-01')");

            var main = Api.Post("/api/main", new { lang = "EN" });

            // EX2 has order 1 and EX1 has order 2, so exhibitions sort by ExOrder, with EX3
            // absent.
            Assert.Equal(new[] { "EX2", "EX1" }, main["exhibitions"].Select(e => (string)e["id"]));
            Assert.Equal("Ex Two", (string)main["exhibitions"][0]["name"]);
            // typeDesc is the EN name of type 001 in code group EVT01004.
            Assert.Equal("Exhibition", (string)main["exhibitions"][0]["typeDesc"]);
            // The start date comes split into parts; 2026-01-03 gives the year "2026".
            Assert.Equal("2026", (string)main["exhibitions"][0]["startDate"]["year"]);
            Assert.Equal("EV1", (string)main["events"].Single()["id"]);
            Assert.Equal("Video", (string)main["media"].Single()["title"]);
            // For EN the slide URL gets "/EN" inserted right after the host, ahead of the original
            // path.
            Assert.Equal("https://museum.example/EN/a", (string)main["sliders"].Single()["url"]);
        }

        [Fact]
        public void CodeAndCollectionCodeListTheShownCodesInOrder()
        {
            // Code 3 has 'N' in the sixth column, and the codes are inserted out of order.
            Db.Seed("eCodeList",
                "insert into eCodeList values ('EVT01002','2','二','Two',2,'Y','Y'),('EVT01002','1','一','One',1,'Y','Y'),('EVT01002','3','三','Three',3,'N','Y')," +
                "('INF01009','C1','類','Class',1,'Y','Y'),('INF01025','C2','類二','Class2',1,'Y','Y'),('INF01007','T1','型','Type',1,'Y','Y')");

            // Codes come back by their order value, 1 then 2, and the 'N' code is left out.
            Assert.Equal(new[] { "1", "2" }, Api.Post("/api/code", new { id = "EVT01002" }).Select(c => (string)c["codeId"]));
            // The id "INF01009_25" names two groups, INF01009 and INF01025, with the suffix
            // replacing the last two digits, so C1 and C2 come back together.
            Assert.Equal(new[] { "C1", "C2" }, Api.Post("/api/CollectionCode", new { id = "INF01009_25" }).Select(c => (string)c["codeId"]));
            // An empty id returns only the INF01007 code here.
            Assert.Equal("T1", (string)Api.Post("/api/CollectionCode", new { id = "" }).Single()["codeId"]);
        }

        [Fact]
        public void NewsListPagesNewestFirstAndNewsHasItsDetail()
        {
            // N1 to N3 are type 004 news, with N3 in subtype 02; E1 is a type 001 event.
            Db.Seed("eCodeList, eEventMain, eEventDetail",
                "insert into eCodeList values ('EVT01009','01','公告','Notice',1,'Y','Y');" +
                "insert into eEventMain (EvNo,EvType,EvSubType,EvName,EvNameEn,EvDateSt) values " +
                "('N1','004','01','一','One','2026-01-01'),('N2','004','01','二','Two','2026-02-01'),('N3','004','02','三','Three','2026-03-01'),('E1','001','01','活','Ev','2026-04-01');" +
                "insert into eEventDetail values ('N1','TW','001','001','內容',null),('N1','EN','001','001','Text',null)");

            // The three news rows newest first are N3, N2, N1, so page 2 of size 2 holds only N1,
            // and E1 is not counted.
            var page = Api.Post("/api/newsList", new { lang = "TW", page = 2, size = 2 });
            Assert.Equal(3, (int)page["count"]);
            Assert.Equal("N1", (string)page["data"].Single()["id"]);
            // type filters on the subtype: 01 matches N1 and N2.
            Assert.Equal(2, (int)Api.Post("/api/newsList", new { lang = "TW", type = "01" })["count"]);

            var news = Api.Post("/api/news", new { lang = "TW", id = "N1" });
            Assert.Equal("一", (string)news["name"]);
            // typeDesc is the TW name of subtype 01 in EVT01009.
            Assert.Equal("公告", (string)news["typeDesc"]);
            Assert.Equal("內容", (string)news["detail"].Single()["content"]);
        }

        [Fact]
        public void BookListAndBookDataAnswerInTheRequestedLanguage()
        {
            Db.Seed("cBook, cBookDetail",
                "insert into cBook (B_No,B_Type,B_Name_TW,B_Name_EN,B_Inday,B_Img,B_Img2,PublishDateSt,PublishDateEn,ExVerifyYn,ExOrder) values " +
                $"('B1','001','書一','Book One','2026-01-02','b1.jpg','b1b.jpg',{Window},'Y',2),('B2','001','書二','Book Two','2026-01-03','b2.jpg','b2b.jpg',{Window},'Y',1);" +
                "insert into cBookDetail values ('B1','TW','001','001','細節',null),('B1','EN','001','001','Detail',null)");

            var list = Api.Post("/api/BookList", new { lang = "TW", B_Type = "001" });
            // B2 has ExOrder 1, so it comes before B1.
            Assert.Equal(new[] { "書二", "書一" }, list["data"].Select(b => (string)b["B_Name"]));
            // B_Inday is formatted as year/month/day, separated by slashes.
            Assert.Equal("2026/01/03", (string)list["data"][0]["B_Inday"]);
            // The name search matches "Two" in B2's English name even for a TW request.
            Assert.Equal(1, (int)Api.Post("/api/BookList", new { lang = "TW", B_Type = "001", B_Name = "Two" })["count"]);

            var book = Api.Post("/api/BookData", new { lang = "TW", id = "B1" })["data"];
            Assert.Equal("書一", (string)book["B_Name"]);
            Assert.Equal("細節", (string)book["detail"].Single()["content"]);
            // FilePath is built from the second image column, b1b.jpg, with a version query
            // appended.
            Assert.StartsWith("http://localhost/files/b1b.jpg?v=", (string)book["FilePath"]);
        }

        [Fact]
        public void GovOpenDataListsItemsWithTheirFiles()
        {
            // G1 has two file rows, the second without a path.
            Db.Seed("cGovOpenData, eFileDownload",
                "insert into cGovOpenData values ('G1','A','2026-01-01','一','One'),('G2','A','2026-02-01','二','Two'),('G3','B','2026-03-01','三','Three');" +
                "insert into eFileDownload values ('G1','001','f.pdf','f.pdf','files/f.pdf'),('G1','002','g.pdf','g.pdf',null)");

            var data = Api.Post("/api/GovOpenData", new { G_Type = "A" });
            Assert.Equal(2, (int)data["count"]);
            // Items sort newest first by date, and G3, of type B, is excluded.
            Assert.Equal(new[] { "G2", "G1" }, data["data"].Select(g => (string)g["G_No"]));
            // G2 has no file rows, so its Files is an empty array.
            Assert.Empty(data["data"][0]["Files"]);
            // G1's row without a path is left out, and Language carries the third file column,
            // "f.pdf".
            Assert.Equal("f.pdf", (string)data["data"][1]["Files"].Single()["Language"]);
        }

        [Fact]
        public void ArticleGroupsItsDetailSections()
        {
            // Sections 006, 007 and 010 come in that order, and 010 carries a short video link.
            Db.Seed("eCodeList, eEventDetail",
                "insert into eCodeList values ('EVT01011','A01','與藝','Art Walk',1,'Y','Y');" +
                "insert into eEventDetail values ('A01','EN','001','006','p.jpg',null),('A01','EN','002','007','Name',null),('A01','EN','003','010','v','https://youtu.be/xyz')");

            var article = Api.Post("/api/article", new { lang = "EN", id = "A01" });
            // The article name comes from code A01 in EVT01011.
            Assert.Equal("Art Walk", (string)article["articleNameEn"]);
            var detail = article["detail"];
            // 007 nests under the 006 before it, so only 006 and 010 stay top level. The short
            // video link is rewritten to an embed link.
            Assert.Equal(new[] { "006", "010" }, detail.Select(d => (string)d["type"]));
            Assert.Equal("Name", (string)detail[0]["related"].Single()["content"]);
            Assert.Equal("https://www.youtube.com/embed/xyz", (string)detail[1]["link"]);
        }

        [Fact]
        public void InitiativesAndPublicArtsListDetailAndRelateInTheRequestedLanguage()
        {
            // I1 relates to I2 and P1 relates to P2. P1 has one download whose TW and EN file
            // names differ.
            Db.Seed("eCodeList, eInitiative, ePublicArt, eRelation, eFileDownload",
                "insert into eCodeList values ('EVT01018','001','雕','Statue',1,'Y','Y');" +
                $"insert into eInitiative (EvNo,EvName,EvNameEn,EvOrder,PublishDateSt,PublishDateEn,VerifyYn) values ('I1','創一','Init One',1,{Window},'Y'),('I2','創二','Init Two',2,{Window},'Y');" +
                $"insert into ePublicArt (EvNo,EvType,EvName,EvNameEn,EvOrder,PublishDateSt,PublishDateEn,VerifyYn) values ('P1','001','公一','PA One',1,{Window},'Y'),('P2','001','公二','PA Two',2,{Window},'Y');" +
                "insert into eRelation values ('I1','I2','001','001'),('P1','P2','001','001');" +
                "insert into eFileDownload values ('P1','001','p.pdf','pe.pdf','files/p.pdf')");

            Assert.Equal(2, (int)Api.Post("/api/Initiatives", new { lang = "TW" })["count"]);
            var initiative = Api.Post("/api/Initiative", new { lang = "TW", id = "I1" });
            Assert.Equal("創一", (string)initiative["name"]);
            Assert.Equal("創二", (string)initiative["relations"].Single()["name"]);

            // The name filter is given the TW name while the answer is in English, so the search
            // covers the TW name whatever the language.
            Assert.Equal(new[] { "PA One" }, Api.Post("/api/publicarts", new { lang = "EN", name = "公一" })["data"].Select(p => (string)p["name"]));
            var art = Api.Post("/api/publicart", new { lang = "TW", id = "P1" });
            Assert.Equal("公二", (string)art["relations"].Single()["name"]);
            // The relation's typeDesc is the TW name of EvType 001 in EVT01018.
            Assert.Equal("雕", (string)art["relations"].Single()["typeDesc"]);
            // A TW request gets the TW file name, p.pdf, not pe.pdf.
            Assert.Equal("p.pdf", (string)art["downloads"].Single()["fileName"]);
        }

        [Fact]
        public void ResidenciesFilterAndResidencyHasArtworkImages()
        {
            // Both residencies are in cycle 002, with R1 in country 001 and R2 in 002. R1's two
            // artwork images are inserted with sequence 002 first.
            Db.Seed("eCodeList, eResidencies, eArtwork, eArtworkImg, eEventDetail",
                "insert into eCodeList values ('EVT01019','001','日本','Japan',1,'Y','Y'),('EVT01022','002','2026','2026',1,'Y','Y');" +
                "insert into eResidencies (ExNo,ExCountry,ExCycle,ExArtist,ExArtistEn,ExOrder,PublishDateSt,PublishDateEn,ExVerifyYn) values " +
                $"('R1','001','002','藝','Artist',2,{Window},'Y'),('R2','002','002','藝二','Artist Two',1,{Window},'Y');" +
                "insert into eArtwork (ExNo,AwSeq,AwName,AwNameEn) values ('R1','1','作','Work');" +
                "insert into eArtworkImg values ('R1','1','002','w2.jpg'),('R1','1','001','w1.jpg')");

            var list = Api.Post("/api/Residencies", new { lang = "TW", cycle = "002" });
            // R2 has order 1, so it comes first.
            Assert.Equal(new[] { "R2", "R1" }, list["data"].Select(r => (string)r["id"]));
            Assert.Equal("R1", (string)Api.Post("/api/Residencies", new { lang = "TW", country = "001" })["data"].Single()["id"]);
            // Count stays 2, while size 1 on page 2 returns R1.
            var second = Api.Post("/api/Residencies", new { lang = "TW", cycle = "002", page = 2, size = 1 });
            Assert.Equal(2, (int)second["count"]);
            Assert.Equal("R1", (string)second["data"].Single()["id"]);

            var residency = Api.Post("/api/Residency", new { lang = "EN", id = "R1" });
            // CountryDesc is the EN name of country 001 from EVT01019.
            Assert.Equal("Japan", (string)residency["CountryDesc"]);
            var work = residency["artWork"].Single();
            Assert.Equal("Work", (string)work["artworkName"]);
            // Images come back by their sequence column, 001 before 002, not by insert order. The
            // file name is cut out of each URL before its query string.
            Assert.Equal(new[] { "w1.jpg", "w2.jpg" }, work["images"].Select(i => ((string)i).Split('/').Last().Split('?')[0]));
        }
    }
}
