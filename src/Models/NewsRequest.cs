/*
 * Request body for fetching one news item, requiring a "lang" code on top of the base single-item
 * fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NewsRequest : RequestSingle
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }


    }

}
