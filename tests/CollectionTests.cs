/*
 * Checks the collection endpoints against one shared seed. The tests cover code values resolved to
 * names in the requested language, and single items with artist, images and related items. They
 * also cover the unfiltered, filtered and advanced lists, featured items, and record groups folded
 * into folders. Every test except the last reseeds through SeedCollections. C004 is the only
 * unpublished item and shows up in no result, not even as a relation.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VELLAREX.Tests
{
    public class CollectionTests
    {
        /// <summary>
        /// Class codes come from INF01009 and INF01025, keywords from INF01024 and consult values
        /// from INF01022. C001's third image has the flag 0, and C001 relates to the unpublished
        /// C004 and to C002. The group-order rows put RG alone first, then S2, then S1.
        /// </summary>
        static void SeedCollections() => Db.Seed(
            "eCodeList, cCollection, cCollectionImgs, cCollectionRelated, cCollectionFeatured, cCollectionFeaturedDetail, cCollectionFeaturedCP, CollectionRecordGroupOrder, cVarArt",
            "insert into eCodeList values ('INF01009','C1','油畫','Oil',1,'Y','Y'),('INF01025','C2','水墨','Ink',1,'Y','Y'),('INF01024','K1','山','Mountain',1,'Y','Y')," +
            "('INF01024','K2','水','Water',2,'Y','Y'),('INF01022','001','可','Yes',1,'Y','Y');" +
            "insert into cVarArt (VA_No,VA_AuthCH,VA_AuthEN) values (7,'王','Wang');" +
            "insert into cCollection (CN_Rno,CN_Type,CN_Class,CN_Keywords,CN_Material_S,CN_Title_TW,CN_Title_EN,CN_Description_EN,CN_Age,CN_SpecDesc,CN_RecordGroups,CN_SubRecordGroups,CN_Set,CN_File,VA_No,CN_Consult,Is_Publish,Is_Featured,MODIFYDT) values " +
            "('C001','1','C1,C2','K1,K2','紙','山水','Landscape','hills','1900','大','RG','SUB','S1','',7,'001',1,0,'2026-01-01')," +
            "('C002','1','C1','K2','紙','水','Water',null,'1950','小','RG','SUB','S2','',7,'001',1,1,'2026-01-02')," +
            "('C003','2','C2','K1','紙','花','Flower',null,'1800','中','RG','','','',null,'001',1,0,'2026-01-03')," +
            "('C004','1','C1','K1','紙','藏','Hidden',null,'1800','中','RG','','','',null,'001',0,0,'2026-01-04');" +
            "insert into cCollectionImgs values ('C001','001',1,'c1.jpg'),('C001','002',1,'c1b.jpg'),('C001','003',0,'c1c.jpg'),('C002','001',1,'c2.jpg');" +
            "insert into cCollectionRelated values ('C001','C004','001'),('C001','C002','002');" +
            "insert into cCollectionFeatured values ('F1','f.jpg','精華','Featured','介紹','Info','','K1',1,1,'2026-01-01'),('G1','g.jpg','群組','Group','介紹','Info','RG','K2',2,1,'2026-01-02');" +
            "insert into cCollectionFeaturedDetail values ('F1','TW','001','002','p.jpg',null),('F1','TW','002','002','q.jpg',null),('G1','TW','001','001','群文',null);" +
            "insert into cCollectionFeaturedCP values ('F1','C002','002'),('F1','C001','001');" +
            "insert into CollectionRecordGroupOrder values ('RG','SUB','S2','',1,1,1,1),('RG','SUB','S1','',1,1,2,1),('RG','','','',0,0,0,0)");

        /// <summary>
        /// Gives the id of each entry in data, in response order.
        /// </summary>
        static string[] Ids(string path, object body) => Api.Post(path, body)["data"].Select(c => (string)c["id"]).ToArray();

        [Fact]
        public void GetCollectionHasCodeNamesArtistImagesAndRelations()
        {
            SeedCollections();

            var item = Api.Post("/api/GetCollection", new { lang = "TW", id = "C001" })["data"];

            // A comma-separated code list maps to the TW names in the same order, and its codes
            // may come from different code types.
            Assert.Equal("油畫,水墨", (string)item["CN_Class"]);
            Assert.Equal("山,水", (string)item["tags"]);
            Assert.Equal("可", (string)item["CN_Consult"]);
            Assert.Equal("王", (string)item["VA_Auth"]);
            Assert.Equal("大", (string)item["CN_Size_Desc"]);
            // The first flagged image becomes the preview, with a ?v= query on its link. Images
            // holds the remaining flagged ones, so the unflagged c1c.jpg appears nowhere.
            Assert.StartsWith("http://localhost/files/c1.jpg?v=", (string)item["PreViewImage"]);
            // The relation to the unpublished C004 is dropped.
            Assert.Equal(new[] { "C002" }, item["Relation"].Select(r => (string)r["id"]));
            Assert.StartsWith("http://localhost/files/c1b.jpg?v=", (string)item["Images"].Single());
        }

        [Fact]
        public void NotSearchReadsFeaturedForTypes3And4EverythingForStarAndOneTypeOtherwise()
        {
            SeedCollections();

            // Type 3 reads the featured row seeded with 1 after its keywords, and type 4 reads the
            // one seeded with 2.
            Assert.Equal(new[] { "F1" }, Ids("/api/CollectionList_NotSearch", new { lang = "TW", type = "3" }));
            Assert.Equal(new[] { "G1" }, Ids("/api/CollectionList_NotSearch", new { lang = "TW", type = "4" }));
            // Both "*" and an empty type list every published item in the same order.
            Assert.Equal(new[] { "C002", "C003", "C001" }, Ids("/api/CollectionList_NotSearch", new { lang = "TW", type = "*" }));
            Assert.Equal(new[] { "C002", "C003", "C001" }, Ids("/api/CollectionList_NotSearch", new { lang = "TW", type = "" }));
            Assert.Equal(new[] { "C003" }, Ids("/api/CollectionList_NotSearch", new { lang = "TW", type = "2" }));
            Assert.Equal(3, (int)Api.Post("/api/CollectionList_NotSearch", new { lang = "TW", type = "*" })["count"]);
        }

        [Fact]
        public void CollectionListFiltersTheViewAndReadsFeaturedFor3And4()
        {
            SeedCollections();

            // C003 has no artist, so the author name Wang, matched against the English author,
            // leaves C002 and C001.
            Assert.Equal(new[] { "C002", "C001" }, Ids("/api/CollectionList", new { lang = "TW", type = "1", classes = new[] { "C1" }, tags = new[] { "K2" }, name = "Wang" }));
            // C001 is dated 1900 and its title has 山, while C003 (1800) falls outside 1850–1920.
            Assert.Equal(new[] { "C001" }, Ids("/api/CollectionList", new { lang = "TW", title = "山", ageStart = "1850", ageEnd = "1920" }));
            var featured = Api.Post("/api/CollectionList", new { lang = "TW", type = "4", tags = new[] { "K2" } })["data"].Single();
            Assert.Equal("G1", (string)featured["id"]);
            // The featured row's keyword codes come back as names, K2 becoming 水.
            Assert.Equal("水", (string)featured["tags"]);

            // Whole codes only, and an item matching several classes or tags is listed once.
            Db.Exec("insert into cCollection (CN_Rno,CN_Type,CN_Class,CN_Keywords,CN_Title_TW,Is_Publish,Is_Featured,MODIFYDT) values ('C005','1','C11','K1','十一',1,0,'2026-01-05');" +
                "insert into cCollectionFeatured values ('G2','g2.jpg','二','Two','介紹','Info','','K1,K2',2,1,'2026-01-03')");
            // C005's class C11 starts with C1 but isn't that code, so it is excluded. C001, which
            // matches both classes and both tags, is listed once, and count agrees.
            var several = Api.Post("/api/CollectionList", new { lang = "TW", type = "1", classes = new[] { "C1", "C2" }, tags = new[] { "K1", "K2" } });
            Assert.Equal(new[] { "C002", "C001" }, several["data"].Select(c => (string)c["id"]));
            Assert.Equal(2, (int)several["count"]);
            // G2, carrying both K1 and K2, is listed once, and the partial code K matches nothing
            // on its own.
            Assert.Equal(new[] { "G2", "G1" }, Ids("/api/CollectionList", new { lang = "TW", type = "4", tags = new[] { "K1", "K2", "K" } }));
        }

        [Fact]
        public void CollectionListAdvancedSearchesTitlesDescriptionsAndAuthors()
        {
            SeedCollections();

            // An English search also matches the English description: hills contains hill.
            Assert.Equal(new[] { "C001" }, Ids("/api/CollectionList_Advanced", new { lang = "EN", title = "hill" }));
            // 王 matches the Chinese author name even in an EN search, finding both items by artist
            // 7.
            Assert.Equal(new[] { "C002", "C001" }, Ids("/api/CollectionList_Advanced", new { lang = "EN", title = "王" }));
        }

        [Fact]
        public void GetCollectionFeaturedHasGroupedDetailAndItsItemsInOrder()
        {
            SeedCollections();

            var featured = Api.Post("/api/GetCollectionFeatured", new { lang = "TW", id = "F1" })["data"];

            Assert.Equal("精華", (string)featured["CN_Title"]);
            // The keyword code K1 is returned as its TW name.
            Assert.Equal("山", (string)featured["CN_Keywords"]);
            // The two TW detail rows share their fourth value, 002, and come back as one entry
            // with one related item.
            Assert.Single(featured["detail"]);
            Assert.Single(featured["detail"][0]["related"]);
            // Items follow the sequence in cCollectionFeaturedCP, so C001 (001) comes before C002
            // (002) although it was inserted second.
            Assert.Equal(new[] { "C001", "C002" }, featured["relation"].Select(r => (string)r["id"]));
        }

        [Fact]
        public void RecordGroupItemsAreFoldedIntoNamedFoldersInTheGroupOrder()
        {
            SeedCollections();

            var group = Api.Post("/api/GetCollectionRecordGroup", new { lang = "TW", id = "G1" })["data"];

            Assert.Equal("群文", (string)group["detail"].Single()["content"]);
            var dirs = group["dir"].Select(d => (string)d["DirName"] + ":" + string.Join(",", d["relation"].Select(r => (string)r["id"])));
            // Folder names join group, sub group and set with >, and folders follow their order
            // rows. C003, which has no sub group or set, falls into the bare RG folder.
            Assert.Equal(new[] { "RG:C003", "RG>SUB>S2:C002", "RG>SUB>S1:C001" }, dirs);
        }

        [Fact]
        public void AnEmptyLanguageOrIdAnswersOkWithAnEmptyResponse()
        {
            // Runs without seeding: an empty id or lang answers count 0 and null data, with no
            // error status.
            foreach (var path in new[] { "/api/GetCollection", "/api/GetCollectionFeatured", "/api/GetCollectionRecordGroup" })
            {
                var empty = (JObject)Api.Post(path, new { lang = "TW", id = "" });
                Assert.Equal(0, (int)empty["count"]);
                Assert.Equal(JTokenType.Null, empty["data"].Type);
                Assert.Equal(0, (int)Api.Post(path, new { lang = "", id = "C001" })["count"]);
            }
        }
    }
}
