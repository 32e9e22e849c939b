/*
 * Defines the open data entry, its per-language files, and the list request filtered by type.
 * Names are written in both languages side by side. Each file path becomes a full address from the
 * configured image domain with a version query.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VELLAREX.Models
{

    /// <summary>
    /// 關於開放資料
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GovOpenData
    {
        [PetaPoco.Column("G_No")]
        [JsonProperty("G_No")]
        public string G_No { get; set; }

        /// <summary>
        /// G_Inday is kept as the stored string, with no date parsing.
        /// </summary>
        [PetaPoco.Column("G_Inday")]
        [JsonProperty("G_Inday")]
        public string G_Inday { get; set; }

        [PetaPoco.Column("G_Name")]
        [JsonProperty("G_Name")]
        public string G_Name { get; set; }

        [PetaPoco.Column("G_Name_EN")]
        [JsonProperty("G_Name_EN")]
        public string G_Name_EN { get; set; }

        [JsonProperty("Files")]
        public List<FileData> FilePath { get; set; }

    }

    [JsonObject(MemberSerialization.OptIn)]
    public class FileData
    {


        [JsonProperty("Language"), JsonRequired]
        public string Language { get; set; }

        /// <summary>
        /// Relative path from storage. It is not serialized and is only read by FilePath.
        /// </summary>
        public string Path { get; set; }

        [JsonProperty("FilePath"), JsonRequired]
        public string FilePath
        {
            get
            {
                // An empty or null Path gives null. Otherwise the result is the domain without
                // trailing slashes, then "/", the path, and "?v=" followed by the current version.
                return (string.IsNullOrEmpty(Path)) ? null : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{Path}" + $"?v={DataHelper.GetVersion()}";
            }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GovOpenDataRequest : RequestList
    {
        /// <summary>
        /// The type filter must be present and non-null in the JSON, and non-empty to pass
        /// validation.
        /// </summary>
        [JsonProperty("G_Type"), JsonRequired, System.ComponentModel.DataAnnotations.Required]
        public string G_Type { get; set; }
    }
}
