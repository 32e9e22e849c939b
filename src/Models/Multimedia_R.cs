/*
 * Defines the residency list item, its detail shape, and the request that asks for one residency.
 * Each row pairs a code with Chinese and English descriptions for country, theme, media and cycle.
 * PetaPoco fills the stored columns by the names in the Column attributes, and under OptIn
 * serialization only the codes and the description chosen by each getter are written. The list
 * image becomes a full address from the configured image domain, and the start and end date
 * strings are wrapped in a new OutputDate each time they are read. ResidenciesComplete repeats the
 * list fields instead of inheriting them, then adds detail and artwork lists.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VELLAREX.Models
{

    /// <summary>
    /// 駐館10選
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Residencies
    {
        /// <summary>
        /// ExNo is both the stored key column and the "id" sent to clients.
        /// </summary>
        [PetaPoco.Column("ExNo"), JsonProperty("id")]
        public string ExhibitionId { get; set; }

        [PetaPoco.Column("Language")]
        public string Language { get; set; }

        /// <summary>
        /// The code goes out as "CountryNo" and the chosen text as "CountryDesc", so a client
        /// receives both.
        /// </summary>
        [PetaPoco.Column("ExCountry"), JsonProperty("CountryNo")]
        public string ExCountry { get; set; }

        /// <summary>
        /// PetaPoco maps by the column name in the attribute, not by the property name, which is
        /// why the two can differ.
        /// </summary>
        [PetaPoco.Column("CountryDesc")]
        public string ExCountryDesc { get; set; }

        [PetaPoco.Column("CountryDescEn")]
        public string ExCountryDescEn { get; set; }

        [JsonProperty("CountryDesc")]
        public string OutputCountryDesc
        {
            get
            {
                // Only "TW" picks the Chinese text; anything else, including null, picks the
                // English column.
                return (Language == "TW") ? ExCountryDesc : ExCountryDescEn;
            }
        }

        /// <summary>
        /// The JSON names "ThemeyNo", "MediayNo" and "CycleyNo" are what clients read, so changing
        /// them changes the output.
        /// </summary>
        [PetaPoco.Column("ExTheme"), JsonProperty("ThemeyNo")]
        public string ExTheme { get; set; }

        [PetaPoco.Column("ThemeDesc")]
        public string ExThemeDesc { get; set; }

        [PetaPoco.Column("ThemeDescEn")]
        public string ExThemeDescEn { get; set; }

        [JsonProperty("ThemeDesc")]
        public string OutputThemeDesc
        {
            get
            {
                return (Language == "TW") ? ExThemeDesc : ExThemeDescEn;
            }
        }

        [PetaPoco.Column("ExMedia"), JsonProperty("MediayNo")]
        public string ExMedia { get; set; }

        [PetaPoco.Column("MediaDesc")]
        public string ExMediaDesc { get; set; }

        [PetaPoco.Column("MediaDescEn")]
        public string ExMediaDescEn { get; set; }

        [JsonProperty("MediaDesc")]
        public string OutputMediaDesc
        {
            get
            {
                return (Language == "TW") ? ExMediaDesc : ExMediaDescEn;
            }
        }

        [PetaPoco.Column("ExCycle"), JsonProperty("CycleyNo")]
        public string ExCycle { get; set; }

        [PetaPoco.Column("CycleDesc")]
        public string ExCycleDesc { get; set; }

        [PetaPoco.Column("CycleDescEn")]
        public string ExCycleDescEn { get; set; }

        [JsonProperty("CycleDesc")]
        public string OutputCycleDesc
        {
            get
            {
                return (Language == "TW") ? ExCycleDesc : ExCycleDescEn;
            }
        }

        /// <summary>
        /// Stored relative path. It is not written itself and is only read by OutputListImg.
        /// </summary>
        [PetaPoco.Column("ExListImg")]
        public string ExhibitionListImg { get; set; }

        [JsonProperty("listImg")]
        public string OutputListImg
        {
            get
            {
                // Unlike the collection preview image, an empty path is returned unchanged, so
                // null stays null and "" stays "". Otherwise it gets the domain with trailing
                // slashes cut, then "/", the path, and "?v=" followed by the current version.
                return (string.IsNullOrEmpty(ExhibitionListImg)) ? ExhibitionListImg : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{ExhibitionListImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        /// <summary>
        /// Both artist columns are written, each under its own JsonProperty, and the chosen one is
        /// also written under "name".
        /// </summary>
        [JsonProperty("ExArtist"), PetaPoco.Column("ExArtist")]
        public string ExArtistName { get; set; }

        [JsonProperty("ExArtistEn"), PetaPoco.Column("ExArtistEn")]
        public string ExArtistEn { get; set; }

        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                return (Language == "TW") ? ExArtistName : ExArtistEn;
            }
        }

        /// <summary>
        /// Kept as the stored string and handed to OutputDate unchanged, including when it is null
        /// or empty.
        /// </summary>
        [PetaPoco.Column("ExDateSt")]
        public string ExhibitionStartDate { get; set; }

        [JsonProperty("startDate")]
        public OutputDate OutPutStartDate
        {
            get
            {
                // A new OutputDate is built on every read; nothing is cached between reads.
                return new OutputDate(ExhibitionStartDate);
            }
        }

        [PetaPoco.Column("ExDateEn")]
        public string ExhibitionEndDate { get; set; }

        [JsonProperty("endDate")]
        public OutputDate OutPutEndDate
        {
            get
            {
                return new OutputDate(ExhibitionEndDate);
            }
        }

        /// <summary>
        /// 循序
        /// </summary>
        [PetaPoco.Column("ExOrder"), JsonProperty("order")]
        public int ExhibitionOrder { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ResidencyRequest : RequestSingle
    {
        /// <summary>
        /// The lang value is checked twice. Json.NET throws while reading if it is missing or null,
        /// and the DataAnnotations Required check also fails model validation when it is empty.
        /// </summary>
        [JsonProperty("lang"), JsonRequired, System.ComponentModel.DataAnnotations.Required]
        public string Language { get; set; }
    }

    /// <summary>
    /// Detail shape for one residency. It copies the list fields instead of deriving from
    /// Residencies, so a mapping changed in one class is not picked up by the other. It has no
    /// artist or name fields.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ResidenciesComplete
    {
        [PetaPoco.Column("ExNo"), JsonProperty("id")]
        public string ExhibitionId { get; set; }

        [PetaPoco.Column("Language")]
        public string Language { get; set; }

        [PetaPoco.Column("ExListImg")]
        public string ExhibitionListImg { get; set; }

        [JsonProperty("listImg")]
        public string OutputListImg
        {
            get
            {                
                // Same rule as the list item: an empty path passes through unchanged, and any
                // other path is expanded to a full address.
                return (string.IsNullOrEmpty(ExhibitionListImg)) ? ExhibitionListImg : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{ExhibitionListImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        [PetaPoco.Column("ExDateSt")]
        public string ExhibitionStartDate { get; set; }

        [JsonProperty("startDate")]
        public OutputDate OutPutStartDate
        {
            get
            {
                return new OutputDate(ExhibitionStartDate);
            }
        }

        [PetaPoco.Column("ExDateEn")]
        public string ExhibitionEndDate { get; set; }

        [JsonProperty("endDate")]
        public OutputDate OutPutEndDate
        {
            get
            {
                return new OutputDate(ExhibitionEndDate);
            }
        }

        /// <summary>
        /// 循序
        /// </summary>
        [PetaPoco.Column("ExOrder"), JsonProperty("order")]
        public int ExhibitionOrder { get; set; }

        ///<summary>
        /// 國家代碼
        /// </summary>
        [PetaPoco.Column("ExCountry"), JsonProperty("CountryNo")]
        public string ExCountry { get; set; }

        ///<summary>
        /// 國家
        /// </summary>
        [PetaPoco.Column("CountryDesc")]
        public string ExCountryDesc { get; set; }

        /// <summary>
        /// English country text, which OutputCountryDesc returns whenever Language is not "TW".
        /// </summary>
        [PetaPoco.Column("CountryDescEn")]
        public string ExCountryDescEn { get; set; }

        [JsonProperty("CountryDesc")]
        public string OutputCountryDesc
        {
            get
            {
                return (Language == "TW") ? ExCountryDesc : ExCountryDescEn;
            }
        }



        ///<summary>
        /// 主題代碼
        /// </summary>
        [PetaPoco.Column("ExTheme"), JsonProperty("ThemeyNo")]
        public string ExTheme { get; set; }

        ///<summary>
        /// 主題
        /// </summary>
        [PetaPoco.Column("ThemeDesc")]
        public string ExThemeDesc { get; set; }

        [PetaPoco.Column("ThemeDescEn")]
        public string ExThemeDescEn { get; set; }

        [JsonProperty("ThemeDesc")]
        public string OutputThemeDesc
        {
            get
            {
                return (Language == "TW") ? ExThemeDesc : ExThemeDescEn;
            }
        }
        
        ///<summary>
        /// 形式代碼
        /// </summary>
        [PetaPoco.Column("ExMedia"), JsonProperty("MediayNo")]
        public string ExMedia { get; set; }

        ///<summary>
        /// 形式
        /// </summary>
        [PetaPoco.Column("MediaDesc")]
        public string ExMediaDesc { get; set; }

        [PetaPoco.Column("MediaDescEn")]
        public string ExMediaDescEn { get; set; }

        [JsonProperty("MediaDesc")]
        public string OutputMediaDesc
        {
            get
            {
                return (Language == "TW") ? ExMediaDesc : ExMediaDescEn;
            }
        }

        ///<summary>
        /// 週期代碼
        /// </summary>
        [PetaPoco.Column("ExCycle"), JsonProperty("CycleyNo")]
        public string ExCycle { get; set; }

        ///<summary>
        /// 週期
        /// </summary>
        [PetaPoco.Column("CycleDesc")]
        public string ExCycleDesc { get; set; }

        [PetaPoco.Column("CycleDescEn")]
        public string ExCycleDescEn { get; set; }

        [JsonProperty("CycleDesc")]
        public string OutputCycleDesc
        {
            get
            {
                return (Language == "TW") ? ExCycleDesc : ExCycleDescEn;
            }
        }

        /// <summary>
        /// Filled separately from the database row, and stays null until set.
        /// </summary>
        [JsonProperty("detail")]
        public List<EventDetail> Detail { get; set; }

        /// <summary>
        /// Written as "artWork", with a capital W.
        /// </summary>
        [JsonProperty("artWork")]
        public List<ExArtwork> Artwork { get; set; }     
    }
}
