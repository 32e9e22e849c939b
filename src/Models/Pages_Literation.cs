/*
 * Defines a code table entry and the literature event shapes. Unlike the other models, neither
 * Code nor Article chooses a language. Both the Chinese and English texts are written, each under
 * its own name, and the client picks one. ArticleComplete adds detail blocks, and ArticleRequest
 * asks for one article with a required lang.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VELLAREX.Models
{

    /// <summary>
    /// 標籤檔
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Code
    {

        [PetaPoco.Column("CodeKey")]
        [JsonProperty("id")]
        public string CodeKey { get; set; }

        [PetaPoco.Column("CodeID")]
        [JsonProperty("codeId")]
        public string CodeID { get; set; }

        [PetaPoco.Column("CodeDesc")]
        [JsonProperty("desc")]
        public string CodeDesc { get; set; }

        /// <summary>
        /// The English text is written as "descEn" next to "desc"; no getter picks between them.
        /// </summary>
        [PetaPoco.Column("CodeDescEn")]
        [JsonProperty("descEn")]
        public string CodeDescEn { get; set; }

        [PetaPoco.Column("CodeOrder")]
        [JsonProperty("order")]
        public int CodeOrder { get; set; }

    }

    /// <summary>
    /// 文學及公民文化活動
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Article
    {
        [PetaPoco.Column("EvNo"), JsonProperty("id")]
        public string EventId { get; set; }

        [PetaPoco.Column("EvName"),JsonProperty("articleName")]
        public string EvName { get; set; }

        /// <summary>
        /// The English name is written beside the Chinese one as "articleNameEn".
        /// </summary>
        [PetaPoco.Column("EvNameEn"), JsonProperty("articleNameEn")]
        public string EvNameEn { get; set; }

    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ArticleComplete : Article
    {
        [JsonProperty("detail")]
        public List<EventDetail> Detail { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ArticleRequest : RequestSingle
    {
        /// <summary>
        /// Json.NET rejects a missing or null lang while reading, and validation also rejects an
        /// empty one.
        /// </summary>
        [JsonProperty("lang"), JsonRequired, System.ComponentModel.DataAnnotations.Required]
        public string Language { get; set; }
    }
}
