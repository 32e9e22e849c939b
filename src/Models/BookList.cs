/*
 * List rows for books with a name chosen by language and a versioned file URL, plus the list
 * request, which requires lang and B_Type in JSON.
 */
using System.ComponentModel.DataAnnotations;
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using PetaPoco;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class BookList
    {
        [Column("Language")]
        public string Language { get; set; }

        [JsonProperty("B_No"), Column("B_No")]
        public string B_No { get; set; }

        [JsonProperty("B_Name")]
        public string B_Name => Language == "TW" ? B_Name_TW : B_Name_EN;
        
        public string B_Name_TW { get; set; }
        public string B_Name_EN { get; set; }
        
        [JsonProperty("B_Inday"), Column("B_Inday")]
        public string B_Inday { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// An empty Path yields null; otherwise the path is appended to the image domain, with
        /// trailing slashes trimmed and a version query added.
        /// </summary>
        [JsonProperty("FilePath", Required = Required.Always)]
        public string FilePath => string.IsNullOrEmpty(Path)
            ? null
            : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{Path}" +
              $"?v={DataHelper.GetVersion()}";
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class BookListRequest : RequestList
    {
        [JsonProperty("lang", Required = Required.Always)]
        [Required]
        public string Language { get; set; }

        /// <summary>
        /// B_Type must be present in the JSON, but unlike Language it has no [Required] attribute,
        /// so model validation alone doesn't check it.
        /// </summary>
        [JsonProperty("B_Type", Required = Required.Always)]
        public string B_Type { get; set; }

        [JsonProperty("B_Name")]
        public string B_Name { get; set; }
    }
}
