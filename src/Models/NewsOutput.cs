/*
 * Represents a news item read with PetaPoco and written by Json.NET, reducing Chinese and English
 * type and name columns to one output value by Language and wrapping the start and end date
 * strings in OutputDate objects. NewsComplete adds detail sections reused from the event model.
 */
using Newtonsoft.Json;
using VELLAREX.BLL;
using VELLAREX.Helper;
using PetaPoco;
using System.Collections.Generic;
using System.Web;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class News
    {
        [Column("EvNo")]
        [JsonProperty("id")]
        public string EventId { get; set; }
        [Column("EvType")]
        [JsonProperty("type")]
        public string EventType { get; set; }
        [Column("TypeDesc")]
        public string EventTypeDesc { get; set; }
        [Column("TypeDescEn")]
        public string EventTypeDescEn { get; set; }
        /// <summary>
        /// Here Language is the class's own column; any value other than "TW" gives the English
        /// text.
        /// </summary>
        [JsonProperty("typeDesc")]
        public string OutputTypeDesc
        {
            get
            {
                if (Language == "TW") return EventTypeDesc;
                else return EventTypeDescEn;
            }
        }
        [Column("Language")]
        public string Language { get; set; }
        
        [Column("EvName")]
        public string EventName { get; set; }
        [Column("EvNameEn")]
        public string EventNameEn { get; set; }
        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                if (Language == "TW") return EventName;
                else return EventNameEn;
            }
        }
        [Column("EvDateSt")]
        public string EventStartDate { get; set; }
        /// <summary>
        /// A new OutputDate is built from the raw string on every read, so the JSON always reflects
        /// the current EventStartDate.
        /// </summary>
        [JsonProperty("startDate")]
        public OutputDate OutPutStartDate
        {
            get
            {
                return new OutputDate(EventStartDate);
            }
        }
        [Column("EvDateEn")]
        public string EventEndDate { get; set; }
        [JsonProperty("endDate")]
        public OutputDate OutPutEndDate
        {
            get
            {
                return new OutputDate(EventEndDate);
            }
        }

        [Column("EvOrder")]
        [JsonProperty("order")]
        public int EventOrder { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class NewsComplete : News
    {
        [JsonProperty("detail")]
        public List<EventDetail> Detail { get; set; }

    }
}
