/*
 * Request body for a news list: "lang" is mandatory, and "type" is optional, left null when the
 * client omits it.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NewsListRequest : RequestList
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

    }

}
