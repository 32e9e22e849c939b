/*
 * Request body for an advanced collection search: "lang" must be present, while the age bounds and
 * the title and name filters are optional strings left null when omitted.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionsAdvancedRequest : RequestList
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }

        [JsonProperty("ageStart")]
        public string AgeStart { get; set; }
        [JsonProperty("ageEnd")]
        public string AgeEnd { get; set; }

        [JsonProperty("title")]
        public string CN_Title { get; set; }
        [JsonProperty("name")]
        public string CN_Name { get; set; }
    }

}
