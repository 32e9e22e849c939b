/*
 * Single-artist request that adds a lang code, which both JSON deserialization and model
 * validation require.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ArtistRequest : RequestSingle
    {
        [JsonProperty("lang", Required = Required.Always)]
        [Required]
        public string Language { get; set; }
    }
}
