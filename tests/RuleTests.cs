using System.Linq;
using Xunit;

namespace VELLAREX.Tests
{
    /// <summary>Rules the read jobs rest on, through the started program.</summary>
    public class RuleTests
    {
        [Fact]
        public void PageBelowOneIsTheFirstAndSizeBelowOneIsTheDefaultPageSize()
        {
            var rows = string.Join(",", Enumerable.Range(1, 8).Select(i => $"('G{i}','P','2026-01-0{i}','n{i}','e{i}')"));
            Db.Seed("cGovOpenData, eFileDownload", "insert into cGovOpenData values " + rows);

            var data = Api.Post("/api/GovOpenData", new { G_Type = "P", page = 0, size = 0 });

            Assert.Equal(8, (int)data["count"]);
            Assert.Equal(new[] { "G8", "G7", "G6", "G5", "G4", "G3" }, data["data"].Select(g => (string)g["G_No"]));
        }

        [Fact]
        public void TwGivesTheChineseFieldsAndAnyOtherLanguageTheEnglish()
        {
            Db.Seed("eInitiative",
                "insert into eInitiative (EvNo,EvName,EvNameEn,EvAuthor,EvAuthorEn,PublishDateSt,PublishDateEn,VerifyYn) values ('I1','創','Init','作','Author','2000-01-01','2100-01-01','Y')");

            var tw = Api.Post("/api/Initiatives", new { lang = "TW" })["data"].Single();
            var en = Api.Post("/api/Initiatives", new { lang = "JP" })["data"].Single();

            Assert.Equal(new[] { "創", "作" }, new[] { (string)tw["name"], (string)tw["author"] });
            Assert.Equal(new[] { "Init", "Author" }, new[] { (string)en["name"], (string)en["author"] });
        }

        [Fact]
        public void OnlyRowsInsideTheirPublishWindowAndVerifiedAreListed()
        {
            Db.Seed("ePublicArt",
                "insert into ePublicArt (EvNo,EvName,PublishDateSt,PublishDateEn,VerifyYn) values " +
                "('NOW','n','2000-01-01','2100-01-01','Y'),('LATER','l','2099-01-01','2100-01-01','Y'),('PAST','p','2000-01-01','2001-01-01','Y'),('UNVERIFIED','u','2000-01-01','2100-01-01','N')");

            Assert.Equal("NOW", (string)Api.Post("/api/publicarts", new { lang = "TW" })["data"].Single()["id"]);
        }

        [Fact]
        public void AnEmptyLanguageAnswersOkWithAnEmptyBody()
        {
            Assert.Null(Api.Post("/api/newsList", new { lang = "" }));
            Assert.Null(Api.Post("/api/Residency", new { lang = "", id = "R1" }));
        }
    }
}
