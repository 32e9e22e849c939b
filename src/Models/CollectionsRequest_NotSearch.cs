/*
 * List request without search filters, taking only "lang" and "type". "type" has JsonRequired but
 * no [Required], so an empty string there passes DataAnnotations validation, while an empty "lang"
 * is rejected.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionsRequest_NotSearch : RequestList
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }

        [JsonRequired]
        [JsonProperty("type")]
        public string CN_Type { get; set; }

    }

}
