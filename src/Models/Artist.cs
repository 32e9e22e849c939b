/*
 * Artist rows carry Chinese and English text side by side and expose one language, chosen by the
 * row's Language value. They also expose an image URL built under the configured image domain with
 * a version query. Birth and death years come from OutputDate, and ArtistEx pairs an exhibition
 * number with an artist number.
 */
using System.Collections.Generic;
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using PetaPoco;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Artist
    {
        [JsonProperty("id"), Column("VA_No")]
        public int VA_No { get; set; }

        [Column("Language")]
        public string Language { get; set; }

        [Column("VA_Pic")] 
        public string VA_Pic { get; set; }

        [JsonProperty("image")]
        public string OutputImg => 
            string.IsNullOrEmpty(VA_Pic) 
                ? null 
                : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{VA_Pic}" +
                  $"?v={DataHelper.GetVersion()}";
        
        [Column("VA_AuthCH")]
        public string VA_AuthCH { get; set; }

        [Column("VA_AuthEN")]
        public string VA_AuthEN { get; set; }
        
        /// <summary>
        /// Only the exact value "TW" selects the Chinese text; any other value, including null,
        /// falls back to English. The same rule applies to intro and cv.
        /// </summary>
        [JsonProperty("name")]
        public string OutputName => Language == "TW" ? VA_AuthCH : VA_AuthEN;

        [Column("VAS_BrfIntroCH")]
        public string VAS_BrfIntroCH { get; set; }

        [Column("VAS_BrfIntroEN")]
        public string VAS_BrfIntroEN { get; set; }
        
        [JsonProperty("intro")]
        public string OutputIntro => Language == "TW" ? VAS_BrfIntroCH : VAS_BrfIntroEN;

        [Column("VAS_CV_CH")]
        public string VAS_CV_CH { get; set; }

        [Column("VAS_CV_EN")]
        public string VAS_CV_EN { get; set; }
        
        [JsonProperty("cv")]
        public string OutputCV => Language == "TW" ? VAS_CV_CH : VAS_CV_EN;

        [Column("VA_Birthday")]
        public string VA_Birthday { get; set; }

        /// <summary>
        /// The stored date string goes through OutputDate, and only its DateYear is exposed; it is
        /// rebuilt on every read.
        /// </summary>
        [JsonProperty("birthYear")]
        public string OutPutBirthYear => new OutputDate(VA_Birthday).DateYear;

        [Column("VA_DeathDay")]
        public string VA_DeathDay { get; set; }
        
        [JsonProperty("deathYear")]
        public string OutPutDeathYear => new OutputDate(VA_DeathDay).DateYear;

        /// <summary>
        /// Serialized as exhibitions; nothing in this class fills it.
        /// </summary>
        [JsonProperty("exhibitions")]
        public List<Exhibition> Exhibitions { get; set; }
    }

    public class ArtistEx
    {
        [Column("ExNo")]
        public string ExNo { get; set; }

        [Column("VaNo")]
        public int VaNo { get; set; }
    }
}
