/*
 * Request body holding a MemberList array whose entries use the same names for JSON keys and
 * database columns.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PetaPoco;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class LineMemberRequest
    {
        [JsonProperty("MemberList")]
        public List<LineMemberList> Data { get; set; }
    }

    public class LineMemberList
    {
        [JsonProperty("Name"), Column("Name")]
        public string Name { get; set; }

        [JsonProperty("Email"), Column("Email")]
        public string Email { get; set; }

        [JsonProperty("TAG"), Column("TAG")]
        public string TAG { get; set; }

        [JsonProperty("Memo"), Column("Memo")]
        public string Memo { get; set; }

        /// <summary>
        /// CREATEDT is a non-nullable DateTime, so an entry without it deserializes as
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("CREATEDT"), Column("CREATEDT")]
        public DateTime CREATEDT { get; set; }

        [JsonProperty("UID"), Column("UID")]
        public string UID { get; set; }
    }
}
