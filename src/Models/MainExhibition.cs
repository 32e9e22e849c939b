/*
 * Maps the shared exhibition columns and shapes their JSON output, and serves as the base that
 * Exhibition extends. Opt-in serialization writes only JsonProperty members, so raw bilingual
 * pairs are hidden. Read-only Output properties return one side of each pair: the exact value "TW"
 * in Language picks the first column, and any other value picks the En column. The list image
 * becomes an absolute, version-stamped URL on the configured image domain. Both date strings are
 * wrapped in new OutputDate objects on each read.
 */
using Newtonsoft.Json;
using VELLAREX.BLL;
using VELLAREX.Helper;
using PetaPoco;
using System;
using System.Web;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MainExhibition
    {
        [Column("ExNo")]
        [JsonProperty("id")]
        public string ExhibitionId { get; set; }
        [Column("ExType")]
        [JsonProperty("type")]
        public string ExhibitionType { get; set; }
        [Column("TypeDesc")]
        public string ExhibitionTypeDesc { get; set; }
        [Column("TypeDescEn")]
        public string ExhibitionTypeDescEn { get; set; }
        [JsonProperty("typeDesc")]
        public string OutputTypeDesc
        {
            get
            {
                if (Language == "TW")
                    return ExhibitionTypeDesc;
                else
                    return ExhibitionTypeDescEn;
            }
        }
        /// <summary>
        /// Reads the same ExhibitionTypeDesc pair as OutputTypeDesc, so subTypeDesc and typeDesc
        /// always carry identical text.
        /// </summary>
        [JsonProperty("subTypeDesc")]
        public string outputSubType {
            get
            {
                if (Language == "TW")
                    return ExhibitionTypeDesc;
                else
                    return ExhibitionTypeDescEn;
            }
        }
        [Column("Language")]
        public string Language { get; set; }
        [Column("ExListImg")]
        public string ExhibitionListImg { get; set; }
       
        
        [JsonProperty("listImg")]
        public string OutputListImg
        {
            get
            {
                // Null or empty passes through as stored. Otherwise the result is the ImageDomain
                // with its trailing slashes trimmed, one slash, the path, and "?v=" followed by
                // GetVersion's result.
                return string.IsNullOrEmpty(this.ExhibitionListImg) ? this.ExhibitionListImg : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + this.ExhibitionListImg + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
        /// <summary>
        /// ExName and ExNameEn are written under their own keys as well as through name, so both
        /// languages appear in JSON beside the selected one.
        /// </summary>
        [JsonProperty("ExName")]
        [Column("ExName")]
        public string ExhibitionName { get; set; }
        [JsonProperty("ExNameEn")]
        [Column("ExNameEn")]
        public string ExhibitionNameEn { get; set; }
        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                if (Language == "TW")
                    return ExhibitionName;
                else
                    return ExhibitionNameEn;
            }
        }
        [Column("ExDateSt")]
        public string ExhibitionStartDate { get; set; }
        [JsonProperty("startDate")]
        public OutputDate OutPutStartDate {
            get
            {
                // Builds a fresh OutputDate from the raw column string on every read. How null or
                // malformed text is handled is decided inside OutputDate.
                return new OutputDate(this.ExhibitionStartDate);
            }
        }
        [Column("ExDateEn")]
        public string ExhibitionEndDate { get; set; }
        [JsonProperty("endDate")]
        public OutputDate OutPutEndDate {
            get
            {
                return new OutputDate(this.ExhibitionEndDate);
            }
        }
        [Column("ExInfo")]
        public string ExhibitionInfo { get; set; }
        [Column("ExInfoEn")]
        public string ExhibitionInfoEn { get; set; }
        [JsonProperty("info")]
        public string OutputInfo {
            get
            {
                if (Language == "TW")
                    return ExhibitionInfo;
                else
                    return ExhibitionInfoEn;
            }
        }
        [Column("ExOrder")]
        [JsonProperty("order")]
        public int ExhibitionOrder { get; set; }
        [Column("ExShowTimes")]
        [JsonProperty("showTime")]
        public string ExhibitionShowTimes { get; set; }
        [Column("Category")]
        [JsonProperty("category")]
        public string Category { get; set; }
    }
}
