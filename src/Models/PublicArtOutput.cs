/*
 * Describes public artworks as read by PetaPoco and written by Json.NET, choosing Chinese or
 * English type, name and author text by Language and turning stored image paths into versioned
 * image-domain URLs. PublicArtComplete extends an artwork with detail sections, related artworks
 * and downloadable files.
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
    public class PublicArt
    {
        [Column("EvNo")]
        [JsonProperty("id")]
        public string EventId { get; set; }
        [Column("EvType")]
        [JsonProperty("type")]
        public string EventType { get; set; }
        [Column("TypeDesc")]
        public string EventTypeDesc { get; set; }
        [Column("TypeDescEn")]
        public string EventTypeDescEn { get; set; }
        [JsonProperty("typeDesc")]
        public string OutputTypeDesc
        {
            get
            {
                if (Language == "TW") return EventTypeDesc;
                else return EventTypeDescEn;
            }
        }
        [Column("Language")]
        public string Language { get; set; }
        [Column("EvListImg")]
        public string EventListImg { get; set; }
        [JsonProperty("listImg")]
        public string OutputListImg
        {
            get
            {
                // A null or empty list image is returned as stored, so the output may be null or
                // "", whereas OutputMainImg below gives null in both cases.
                return string.IsNullOrEmpty(EventListImg) ? EventListImg : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') +"/"+ EventListImg + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
        [Column("EvMainImg")]
        public string EventMainImg { get; set; }
        [JsonProperty("mainImg")]
        public string OutputMainImg
        {
            get
            {
                return string.IsNullOrEmpty(EventMainImg) ? null : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') +"/"+ EventMainImg + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }

        [Column("EvName")]
        public string EventName { get; set; }
        [Column("EvNameEn")]
        public string EventNameEn { get; set; }
        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                if (Language == "TW") return EventName;
                else return EventNameEn;
            }
        }

        [Column("EvOrder")]
        [JsonProperty("order")]
        public int EventOrder { get; set; }

        /// <summary>
        /// Year is kept as a string and written as stored, with no parsing.
        /// </summary>
        [Column("EvYear")]
        [JsonProperty("year")]
        public string EvYear { get; set; }

        [Column("EvAuthor")]
        public string EvAuthor { get; set; }
        [Column("EvAuthorEn")]
        public string EvAuthorEn { get; set; }
        /// <summary>
        /// Only "TW" returns EvAuthor; any other Language returns EvAuthorEn.
        /// </summary>
        [JsonProperty("author")]
        public string OutputAuthor
        {
            get
            {
                if (Language == "TW") return EvAuthor;
                else return EvAuthorEn;
            }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class PublicArtComplete : PublicArt
    {
        [JsonProperty("detail")]
        public List<EventDetail> Detail { get; set; }

        /// <summary>
        /// Relations holds plain PublicArt items, not complete ones, so related artworks carry no
        /// detail, relation or download lists of their own.
        /// </summary>
        [JsonProperty("relations")]
        public List<PublicArt> Relations { get; set; }

        [JsonProperty("downloads")]
        public List<Downloads> downloads { get; set; }
    }
}
