/*
 * Checks rules shared by the read routes, through the API and through OutputDate in process:
 * default paging, language choice, the publish and verify filter, answers for an empty language,
 * null ordering, case-blind search and culture-independent date parts.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using VELLAREX.Models;
using Xunit;

namespace VELLAREX.Tests
{
    /// <summary>Rules the read jobs rest on, through the started program or in process.</summary>
    public class RuleTests
    {
        [Fact]
        public void PageBelowOneIsTheFirstAndSizeBelowOneIsTheDefaultPageSize()
        {
            // Eight rows, G1 to G8, all of type P, dated 2026-01-01 to 2026-01-08.
            var rows = string.Join(",", Enumerable.Range(1, 8).Select(i => $"('G{i}','P','2026-01-0{i}','n{i}','e{i}')"));
            Db.Seed("cGovOpenData, eFileDownload", "insert into cGovOpenData values " + rows);

            var data = Api.Post("/api/GovOpenData", new { G_Type = "P", page = 0, size = 0 });

            Assert.Equal(8, (int)data["count"]);
            // Page 0 falls back to page 1 and size 0 to six items, newest first, while count still
            // reports all eight.
            Assert.Equal(new[] { "G8", "G7", "G6", "G5", "G4", "G3" }, data["data"].Select(g => (string)g["G_No"]));
        }

        [Fact]
        public void TwGivesTheChineseFieldsAndAnyOtherLanguageTheEnglish()
        {
            Db.Seed("eInitiative",
                "insert into eInitiative (EvNo,EvName,EvNameEn,EvAuthor,EvAuthorEn,PublishDateSt,PublishDateEn,VerifyYn) values ('I1','創','Init','作','Author','2000-01-01','2100-01-01','Y')");

            var tw = Api.Post("/api/Initiatives", new { lang = "TW" })["data"].Single();
            // "JP" is not TW, so it gets the English fields.
            var en = Api.Post("/api/Initiatives", new { lang = "JP" })["data"].Single();

            Assert.Equal(new[] { "創", "作" }, new[] { (string)tw["name"], (string)tw["author"] });
            Assert.Equal(new[] { "Init", "Author" }, new[] { (string)en["name"], (string)en["author"] });
        }

        [Fact]
        public void OnlyRowsInsideTheirPublishWindowAndVerifiedAreListed()
        {
            // LATER starts in 2099, PAST ended in 2001 and UNVERIFIED has 'N', so only NOW
            // qualifies in each table.
            Db.Seed("ePublicArt, cBook",
                "insert into ePublicArt (EvNo,EvName,PublishDateSt,PublishDateEn,VerifyYn) values " +
                "('NOW','n','2000-01-01','2100-01-01','Y'),('LATER','l','2099-01-01','2100-01-01','Y'),('PAST','p','2000-01-01','2001-01-01','Y'),('UNVERIFIED','u','2000-01-01','2100-01-01','N');" +
                "insert into cBook (B_No,B_Type,PublishDateSt,PublishDateEn,ExVerifyYn) values ('NOW','001','2000-01-01','2100-01-01','Y'),('PAST','001','2000-01-01','2001-01-01','Y'),('UNVERIFIED','001','2000-01-01','2100-01-01','N')");

            Assert.Equal("NOW", (string)Api.Post("/api/publicarts", new { lang = "TW" })["data"].Single()["id"]);
            var books = Api.Post("/api/BookList", new { lang = "TW", B_Type = "001" });
            Assert.Equal(1, (int)books["count"]);
            Assert.Equal("NOW", (string)books["data"].Single()["B_No"]);
        }

        [Fact]
        public void AnEmptyLanguageAnswersOkWithAnEmptyBody()
        {
            // An empty lang is still answered with success, but with an empty body, which the
            // assertion sees as null.
            Assert.Null(Api.Post("/api/newsList", new { lang = "" }));
            Assert.Null(Api.Post("/api/Residency", new { lang = "", id = "R1" }));
        }

        [Fact]
        public void NullSortsFirstAscendingAndLastDescendingAsOnSqlServer()
        {
            Db.Seed("eEventMain, cBook",
                "insert into eEventMain (EvNo,EvType,EvName,EvDateSt) values ('N1','004','一','2026-01-01'),('N0','004','無',null),('N2','004','二','2026-02-01');" +
                "insert into cBook (B_No,B_Type,B_Name_TW,PublishDateSt,PublishDateEn,ExVerifyYn,ExOrder) values " +
                "('B1','001','一','2000-01-01','2100-01-01','Y',1),('B0','001','無','2000-01-01','2100-01-01','Y',null)");

            // Newest first puts N0, whose date is null, last.
            Assert.Equal(new[] { "N2", "N1", "N0" }, Api.Post("/api/newsList", new { lang = "TW" })["data"].Select(n => (string)n["id"]));
            // Ascending ExOrder puts B0, whose order is null, first.
            Assert.Equal(new[] { "無", "一" }, Api.Post("/api/BookList", new { lang = "TW", B_Type = "001" })["data"].Select(b => (string)b["B_Name"]));
        }

        [Fact]
        public void LikeSearchIgnoresCaseAsOnSqlServer()
        {
            Db.Seed("cBook",
                "insert into cBook (B_No,B_Type,B_Name_TW,B_Name_EN,PublishDateSt,PublishDateEn,ExVerifyYn) values ('B1','001','書','Book One','2000-01-01','2100-01-01','Y')");

            // "bOOK o" matches "Book One" despite the different case, on the EN name for an EN
            // request.
            Assert.Equal(1, (int)Api.Post("/api/BookList", new { lang = "EN", B_Type = "001", B_Name = "bOOK o" })["count"]);
        }

        [Fact]
        public void DatesSplitIntoYearMonthAndDayWhateverTheServerCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the date split must not depend on that culture's date format. The
            // finally block restores the thread's culture for later tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var date = new OutputDate("2026-05-06 10:00:00");
                // Month and day keep their leading zeros, giving 05 and 06.
                Assert.Equal(new[] { "2026", "05", "06" }, new[] { date.DateYear, date.DateMonth, date.DateDay });
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}
