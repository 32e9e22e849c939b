/*
 * Request body for fetching one collection item, adding a mandatory "lang" code to the base
 * single-item request fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionRequest : RequestSingle
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }
    }

}
