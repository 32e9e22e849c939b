/*
 * Holds one row of a related-item listing as read through PetaPoco, with Column attributes mapping
 * short database column names onto readable properties; the class has no JSON attributes and no
 * computed values.
 */
using Newtonsoft.Json;
using VELLAREX.BLL;
using VELLAREX.Helper;
using PetaPoco;
using System.Web;

namespace VELLAREX.Models
{
    public class ArtRelation
    {
        [Column("DataSeq")]
        public string Sequence { get; set; }
        [Column("EvNo")]
        public string EventId { get; set; }
        [Column("EvType")]
        public string EventType { get; set; }
        [Column("TypeDesc")]
        public string EventTypeDesc { get; set; }
        [Column("TypeDescEn")]
        public string EventTypeDescEn { get; set; }
        /// <summary>
        /// Has no Column attribute, so PetaPoco's default mapping matches it against a column of
        /// the same name.
        /// </summary>
        public string EventSubTypeDescEn { get; set; }
        [Column("EvListImg")]
        public string EventListImg { get; set; }
        [Column("EvName")]
        public string EventName { get; set; }
        [Column("EvNameEn")]
        public string EventNameEn { get; set; }
        [Column("EvOrder")]
        public int EventOrder { get; set; }
        [Column("PublishDate")]
        public string PublishDate { get; set; }
    }
}
