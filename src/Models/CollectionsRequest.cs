/*
 * Request body for a filtered collection list; under opt-in mode only members with JsonProperty
 * bind from JSON, and "lang" and "type" must both be present and non-null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionsRequest : RequestList
    {
        [Required]
        [JsonRequired]
        [JsonProperty("lang")]
        public string Language { get; set; }

        [JsonRequired]
        [JsonProperty("type")]
        public string CN_Type { get; set; }

        [JsonProperty("classes")]
        public List<string> ClassList { get; set; }
        /// <summary>
        /// Classes and Tags carry no JsonProperty, so they are never read from the request and stay
        /// null unless code assigns them.
        /// </summary>
        public string Classes { get; set; }

        [JsonProperty("ageStart")]
        public string AgeStart { get; set; }
        [JsonProperty("ageEnd")]
        public string AgeEnd { get; set; }

        [JsonProperty("tags")]
        public List<string> TagList { get; set; }
        public string Tags { get; set; }

        [JsonProperty("name")]
        public string CN_Name { get; set; }
        [JsonProperty("title")]
        public string CN_Title { get; set; }
    }
}
