/*
 * Request body for one public artwork, requiring "lang" on top of the base single-item fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PublicArtRequest : RequestSingle
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }


    }

}
