/*
 * Request body for a public art list: "lang" and "type" must be present and non-empty, while the
 * "name" filter is optional and stays null when omitted.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PublicArtsRequest : RequestList
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }

        [Required]
        [JsonRequired]
        [JsonProperty("type")]
        public string Type { get; set; }
        

        [JsonProperty("name")]
        public string EventName { get; set; }

    }

}
