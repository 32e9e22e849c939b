/*
 * Book detail output: BookData picks a name by language, turns its stored Path into a versioned
 * URL under the image domain, and carries a list of BDetail sections. Each BDetail uses its
 * SectionType code to decide whether its content or link becomes a URL or is returned as stored.
 * BookDataRequest carries the single-item request with a required lang.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using PetaPoco;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class BookData
    {
        [JsonProperty("id")]
        public string B_No { get; set; }

        [Column("Language")]
        public string Language { get; set; }

        /// <summary>
        /// Only "TW" selects B_Name_TW; any other Language value yields B_Name_EN.
        /// </summary>
        [JsonProperty("B_Name")]
        public string B_Name => Language == "TW" ? B_Name_TW : B_Name_EN;

        public string B_Name_TW { get; set; }
        public string B_Name_EN { get; set; }

        [JsonProperty("B_Author"), Column("B_Author")]
        public string B_Author { get; set; }
        
        [JsonProperty("B_Inday"), Column("B_Inday")]
        public string B_Inday { get; set; }
        
        [JsonProperty("B_Lang"), Column("B_Lang")]
        public string B_Lang { get; set; }

        [JsonProperty("B_Price"), Column("B_Price")]
        public string B_Price { get; set; }

        [JsonProperty("B_Issuer"), Column("B_Issuer")]
        public string B_Issuer { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Path is joined to the trimmed image domain with a version query, so "books/x.pdf"
        /// becomes "{domain}/books/x.pdf?v={version}"; an empty Path gives null.
        /// </summary>
        [JsonProperty("FilePath", Required = Required.Always)]
        public string FilePath => string.IsNullOrEmpty(Path)
            ? null
            : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{Path}" +
              $"?v={DataHelper.GetVersion()}";

        [JsonProperty("detail")]
        public List<BDetail> DetailList { get; set; }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class BookDataRequest : RequestSingle
    {
        [JsonProperty("lang", Required = Required.Always)]
        [Required]
        public string Language { get; set; }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class BDetail
    {
        /// <summary>
        /// Sequence and type are serialized as stored strings; SectionType must match the codes
        /// exactly, with no trimming, for the URL conversions to apply.
        /// </summary>
        [JsonProperty("seq"), Column("DataSeq")]
        public string Sequence { get; set; }
        
        [JsonProperty("type"), Column("SectionType")]
        public string SectionType { get; set; }
        
        /// <summary>
        /// Content is stored raw and its output form depends on SectionType, so a "002" section
        /// holding "img/p.jpg" becomes "{domain}/img/p.jpg?v={version}", while any other type
        /// passes through as stored.
        /// </summary>
        [Column("SectionDesc")]
        public string SectionContent { get; set; }

        /// <summary>
        /// Types "002" and "006" become image URLs. Blank content is returned unchanged.
        /// </summary>
        [JsonProperty("content")]
        public string OuputContent =>
            (SectionType == "002" || SectionType == "006") && !string.IsNullOrWhiteSpace(SectionContent) 
                ? $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{SectionContent}" +
                  $"?v={DataHelper.GetVersion()}"
                : SectionContent;

        /// <summary>
        /// For example, a "012" section with link "files/a.pdf" outputs
        /// "{domain}/files/a.pdf?v={version}".
        /// </summary>
        [Column("SectionLink")]
        public string SectionLink { get; set; }

        /// <summary>
        /// Types "003" and "012" are treated as file links under the image domain; other types
        /// return the link as stored.
        /// </summary>
        [JsonProperty("link")]
        public string OuputLink =>
            (SectionType == "003" || SectionType == "012") && !string.IsNullOrWhiteSpace(SectionLink) 
                ? $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{SectionLink}" +
                  $"?v={DataHelper.GetVersion()}"
                : SectionLink;
    }
}
