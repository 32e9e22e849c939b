/*
 * Defines the JSON shapes for a featured album and for a record group, which share one layout.
 * Each has an id, an image, and Chinese and English name, summary and keyword columns, and
 * computed getters narrow each pair to one language by the Language value. The two differ in their
 * nested lists: a featured album carries detail and relation lists, and a record group carries
 * detail and directory lists. The record group also never writes its keywords. Image paths become
 * full addresses built from the configured image domain and a version query.
 */
using Newtonsoft.Json;
using VELLAREX.BLL;
using VELLAREX.Helper;
using System;
using System.Collections.Generic;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionFeatured
    {
        /// <summary>
        /// The album number is written as "id".
        /// </summary>
        [JsonProperty("id")]
        public string CF_No { get; set; }

        /// <summary>
        /// 語系
        /// </summary>
        [PetaPoco.Column("Language")]
        public string Language { get; set; }

        [JsonProperty("PreViewImage")]
        public string PreViewImage
        {
            get
            {
                // An empty or null CF_Img yields "". Otherwise the result is the domain with
                // trailing slashes removed, then "/", the path, and "?v=" followed by the current
                // version.
                return ( string.IsNullOrEmpty( CF_Img ) ) ? "" : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{CF_Img}" + $"?v={DataHelper.GetVersion()}";
            }
        }
        public string CF_Img { get; set; }

        [JsonProperty("CN_Title")]
        public string CN_Title
        {
            get
            {
                // Only "TW" picks the Chinese name; null or any other code falls back to the
                // English one.
                return (Language == "TW") ? CFName_TW : CFName_EN;
            }
        }

        /// <summary>
        /// 精選專輯中文名稱
        /// </summary>
        public string CFName_TW { get; set; }

        /// <summary>
        /// 精選專輯英文名稱
        /// </summary>
        public string CFName_EN { get; set; }

        [JsonProperty("CN_Desc")]
        public string CN_Desc
        {
            get
            {
                return (Language == "TW") ? CFInfo_TW : CFInfo_EN;
            }
        }
        /// <summary>
        /// 中文簡述
        /// </summary>
        public string CFInfo_TW { get; set; }

        /// <summary>
        /// 英文簡述
        /// </summary>
        public string CFInfo_EN { get; set; }


        /// <summary>
        /// Written under "CN_Keywords" here, while the CollectionForList list item writes its
        /// keywords as "tags".
        /// </summary>
        [JsonProperty("CN_Keywords")]
        public string CN_Keywords
        {
            get
            {
                return (Language == "TW") ? CN_Keywords_TW : CN_Keywords_EN;
            }
        }

        public string CN_Keywords_TW { get; set; }

        public string CN_Keywords_EN { get; set; }

        [JsonProperty("detail")]
        public List<EventDetail> DetailList { get; set; }

        [JsonProperty("relation")]
        public List<CRelation> RelationList { get; set; }

    }


    /// <summary>
    /// Same fields and getters as CollectionFeatured; only the nested lists and the keyword output
    /// differ.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionRecordGroup
    {
        [JsonProperty("id")]
        public string CF_No { get; set; }

        /// <summary>
        /// 語系
        /// </summary>
        [PetaPoco.Column("Language")]
        public string Language { get; set; }

        [JsonProperty("PreViewImage")]
        public string PreViewImage
        {
            get
            {
                return (string.IsNullOrEmpty(CF_Img)) ? "" : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{CF_Img}" + $"?v={DataHelper.GetVersion()}";
            }
        }
        public string CF_Img { get; set; }

        [JsonProperty("CN_Title")]
        public string CN_Title
        {
            get
            {
                return (Language == "TW") ? CFName_TW : CFName_EN;
            }
        }

        /// <summary>
        /// 精選專輯中文名稱
        /// </summary>
        public string CFName_TW { get; set; }

        /// <summary>
        /// 精選專輯英文名稱
        /// </summary>
        public string CFName_EN { get; set; }

        [JsonProperty("CN_Desc")]
        public string CN_Desc
        {
            get
            {
                return (Language == "TW") ? CFInfo_TW : CFInfo_EN;
            }
        }
        /// <summary>
        /// 中文簡述
        /// </summary>
        public string CFInfo_TW { get; set; }

        /// <summary>
        /// 英文簡述
        /// </summary>
        public string CFInfo_EN { get; set; }


        /// <summary>
        /// This property has no JsonProperty, so under OptIn it can be computed in code but is
        /// never written to the JSON.
        /// </summary>
        public string CN_Keywords
        {
            get
            {
                return (Language == "TW") ? CN_Keywords_TW : CN_Keywords_EN;
            }
        }

        public string CN_Keywords_TW { get; set; }

        public string CN_Keywords_EN { get; set; }
        /// <summary>
        /// Detail blocks here use CFDetail, not the EventDetail that CollectionFeatured uses.
        /// </summary>
        [JsonProperty("detail")]
        public List<CFDetail> DetailList { get; set; }

        [JsonProperty("dir")]
        public List<CFDir> DirList { get; set; }
    }
}
