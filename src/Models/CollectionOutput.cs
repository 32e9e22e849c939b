/*
 * Defines collection result rows that PetaPoco fills and Json.NET writes out. Raw stored paths and
 * paired Chinese/English titles sit in plain properties, while read-only getters build the public
 * values on every read: stored paths become absolute by joining ConfigManager's image domain with
 * a "?v=" query from DataHelper.GetVersion(), and titles follow Language. CFDetail and CRelation
 * are opt-in, so only members tagged JsonProperty appear; CFDir and CFDirTemp use Json.NET's
 * default opt-out mode, so every public property is written.
 */
using Newtonsoft.Json;
using VELLAREX.BLL;
using VELLAREX.Helper;
using PetaPoco;
using System;
using System.Collections.Generic;
using System.Web;

namespace VELLAREX.Models
{

    [JsonObject(MemberSerialization.OptIn)]
    public class CFDetail
    {
        [Column("DataSeq")]
        [JsonProperty("seq")]
        public string Sequence { get; set; }
        [Column("SectionType")]
        [JsonProperty("type")]
        public string SectionType { get; set; }
        [Column("SectionDesc")]
        public string SectionContent { get; set; }

        [JsonProperty("content")]
        public string OuputContent
        {
            get
            {
                // Codes "002" and "006" mark image sections, and whitespace-only content is passed
                // through unchanged rather than made into a URL. TrimEnd followed by one "/"
                // leaves a single separator, so a domain ending in "/" with content "a/b.jpg"
                // yields the domain, "/a/b.jpg?v=" and the version.
                if ((SectionType == "002" || SectionType == "006") && !string.IsNullOrWhiteSpace(SectionContent)) return ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') +"/"+ SectionContent + string.Format("?v={0}", DataHelper.GetVersion());
                else return SectionContent;
            }
        }
        [Column("SectionLink")]
        public string SectionLink { get; set; }
        [JsonProperty("link")]
        public string OuputLink
        {
            get
            {
                // The types "003" and "012" are the section types whose link is a
                // stored file path; other links pass through unchanged.
                if ((SectionType == "003" || SectionType == "012") && !string.IsNullOrWhiteSpace(SectionLink)) return ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') +"/"+ SectionLink + string.Format("?v={0}", DataHelper.GetVersion());
                else return SectionLink;
            }
        }

        


    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CRelation
    {
        [JsonProperty("id")]
        public string CN_Rno { get; set; }
        [JsonProperty("age")]
        public string CN_Age { get; set; }
        [JsonProperty("CN_AgeDesc")]
        public string CN_AgeDesc { get; set; }
        [JsonProperty("CN_Type")]
        public string CN_Type { get; set; }
        [Column("Language")]
        public string Language { get; set; }
        /// <summary>
        /// Only the exact value "TW" selects CN_Title_TW; any other code, or a null Language,
        /// returns CN_Title_EN.
        /// </summary>
        [JsonProperty("CN_Title")]
        public string CN_Title
        {
            get
            {
                if (Language == "TW") return CN_Title_TW;
                else return CN_Title_EN;
            }
        }
        public string CN_Title_TW { get; set; }
        public string CN_Title_EN { get; set; }
        [JsonProperty("PreViewImage")]
        public string PreViewImage
        {
            get
            {
                // Returns an empty string, not null, when PreImage is null or empty; a
                // whitespace-only PreImage is still turned into a URL, unlike in the section
                // getters.
                return string.IsNullOrEmpty(PreImage) ? "" : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + PreImage + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
        public string PreImage { get; set; }

    }

    
    /// <summary>
    /// Groups CRelation rows under a directory name; without opt-in mode DirName is written under
    /// its own name, while RelationList is written as "relation".
    /// </summary>
    public class CFDir
    {
        public string DirName { get; set; }

        [JsonProperty("relation")]
        public List<CRelation> RelationList { get; set; }
    }
    
    
    public class CFDirTemp
    {
        [JsonProperty("id")]
        public string CF_No { get; set; }
        [Column("Language")]
        public string Language { get; set; }
        /// <summary>
        /// Because CFDirTemp does not opt in, this raw path, Language, both title variants and the
        /// age fields are serialized under their own names alongside the computed PreViewImage and
        /// CN_Title.
        /// </summary>
        public string CF_Img { get; set; }
        [JsonProperty("PreViewImage")]
        public string PreViewImage
        {
            get
            {
                return string.IsNullOrEmpty(CF_Img) ? "" : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + CF_Img + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
        [JsonProperty("CN_Type")]
        public string CN_Type { get; set; }
        [JsonProperty("CN_Title")]
        public string CN_Title
        {
            get
            {
                if (Language == "TW") return CN_Title_TW;
                else return CN_Title_EN;
            }
        }
        public string CN_Title_TW { get; set; }
        public string CN_Title_EN { get; set; }

        public string CN_Age { get; set; }
        public string CN_AgeDesc { get; set; }
        
        [JsonProperty("CN_RecordGroups")]
        public string CN_RecordGroups { get; set; }
        [JsonProperty("CN_SubRecordGroups")]
        public string CN_SubRecordGroups { get; set; }
        [JsonProperty("CN_Set")]
        public string CN_Set { get; set; }
        [JsonProperty("CN_File")]
        public string CN_File { get; set; }
        [JsonProperty("CN_Case")]
        public string CN_Case { get; set; }
    }

}
