/*
 * Defines the event item shown in lists, its detail form, and the two requests that ask for a list
 * of events or a single event. The stored Chinese and English name and author columns are narrowed
 * to one by Language. The list and main image paths become full addresses from the configured
 * image domain with a version query. InitiativeComplete extends the list item with detail blocks,
 * related events in the list shape, and downloads.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VELLAREX.Models
{
    /// <summary>
    /// 館所活動
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Initiative
    {
        [PetaPoco.Column("EvNo"), JsonProperty("id")]
        public string EventId { get; set; }

        [PetaPoco.Column("Language")]
        public string Language { get; set; }

        [PetaPoco.Column("EvListImg")]
        public string EventListImg { get; set; }

        [JsonProperty("listImg")]
        public string OutputListImg
        {
            get
            {
                // An empty list image is returned as it is, whether null or "".
                return (string.IsNullOrEmpty(EventListImg)) ? EventListImg : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{EventListImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        [PetaPoco.Column("EvMainImg")]
        public string EventMainImg { get; set; }

        [JsonProperty("mainImg")]
        public string OutputMainImg
        {
            get
            {
                // An empty main image gives null, not the raw value that listImg returns.
                return (string.IsNullOrEmpty(EventMainImg)) ? null : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{EventMainImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        [PetaPoco.Column("EvName")]        
        public string EventName { get; set; }

        [PetaPoco.Column("EvNameEn")]
        public string EventNameEn { get; set; }

        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                return (Language == "TW") ? EventName : EventNameEn;
            }
        }

        [PetaPoco.Column("EvOrder"), JsonProperty("order")]
        public int EventOrder { get; set; }

        /// <summary>
        /// The year is passed through as a string, not parsed.
        /// </summary>
        [PetaPoco.Column("EvYear"), JsonProperty("year")]
        public string EvYear { get; set; }


        [PetaPoco.Column("EvAuthor")]
        public string EvAuthor { get; set; }

        [PetaPoco.Column("EvAuthorEn")]
        public string EvAuthorEn { get; set; }

        [JsonProperty("author")]
        public string OutputAuthor
        {
            get
            {
                return (Language == "TW") ? EvAuthor : EvAuthorEn;
            }
        }

        
    }

        
    [JsonObject(MemberSerialization.OptIn)]
    public class InitiativeComplete : Initiative
    {  
        [JsonProperty("detail")]
        public List<EventDetail> Detail { get; set; }

        /// <summary>
        /// Related events reuse the list shape, so each one carries its own Language and switches
        /// its own text.
        /// </summary>
        [JsonProperty("relations")]
        public List<Initiative> Relations { get; set; }

        [JsonProperty("downloads")]
        public List<Downloads> downloads { get; set; }
    }
    /// <summary>
    /// InitiativesRequest asks for a list through RequestList, and InitiativeRequest asks for one
    /// item through RequestSingle. Both need lang present in the JSON and non-empty for validation.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class InitiativesRequest : RequestList
    {
        [JsonProperty("lang"), JsonRequired, System.ComponentModel.DataAnnotations.Required]
        public string Language { get; set; }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class InitiativeRequest : RequestSingle
    {
        [JsonProperty("lang"), JsonRequired, System.ComponentModel.DataAnnotations.Required]
        public string Language { get; set; }
    }

}
