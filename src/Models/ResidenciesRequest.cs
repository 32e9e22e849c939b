/*
 * List request for residencies with a required lang code and optional country, theme, cycle and
 * media values, each a plain string.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ResidenciesRequest : RequestList
    {
        [JsonProperty("lang", Required = Required.Always)]
        [Required]
        public string Language { get; set; }

        [JsonProperty("country")]
        public string ExCountry { get; set; }

        [JsonProperty("theme")]
        public string ExTheme { get; set; }

        [JsonProperty("cycle")]
        public string ExCycle { get; set; }

        [JsonProperty("media")]
        public string ExMedia { get; set; }
    }
}
