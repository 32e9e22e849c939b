/*
 * Data shapes for an application workflow, read from the database through PetaPoco column mappings
 * and written to or read from JSON through Newtonsoft attributes. ApplySetting and its subclass
 * ApplyDetail turn stored file paths into full URLs under ConfigManager's image domain with a
 * DataHelper version query, and wrap stored date strings in OutputDate. ApplyDetail regroups its
 * flag columns into nested ExhibitionSetting and ArtWorkSetting objects for output. ApplyData and
 * ApplyWorks carry a submitted form, where uploaded files arrive as DataObj lists and nested lists
 * arrive inside DomainObj wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using VELLAREX.BLL;
using VELLAREX.Helper;
using Newtonsoft.Json;
using PetaPoco;

namespace VELLAREX.Models
{
    /// <summary>
    /// Opt-out serialization writes every public property, so ApplyImage and the raw date strings
    /// also appear in the JSON under their property names, next to the mapped id, title, info, img,
    /// startDate and endDate.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ApplySetting
    {
        [JsonProperty("id"), Column("ApNo")] 
        public string ApplyNo { get; set; }
        
        [JsonProperty("title"), Column("ApTitle")]
        public string ApplyTitle { get; set; }
        
        [JsonProperty("info"), Column("ApInfo")]
        public string ApplyInfo { get; set; }
        
        [Column("ApImg")]
        public string ApplyImage { get; set; }

        /// <summary>
        /// Trailing slashes are trimmed from the domain so they don't double up with the joining
        /// slash: a domain ending in '/' and ApplyImage "a/b.jpg" yield
        /// "{domain}/a/b.jpg?v={version}". A null or empty ApplyImage gives null instead of a bare
        /// domain.
        /// </summary>
        [JsonProperty("img")]
        public string OutputApplyImage =>
            string.IsNullOrEmpty(ApplyImage)
                ? null
                : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{ApplyImage}" +
                  $"?v={DataHelper.GetVersion()}";
        
        [Column("ApDateStart")]
        public string ApplyStartDate { get; set; }

        /// <summary>
        /// A new OutputDate is built from the stored string on every read, so there is no cached
        /// value to keep in step with ApplyStartDate.
        /// </summary>
        [JsonProperty("startDate")]
        public OutputDate OutPutStartDate => new OutputDate(ApplyStartDate);

        [Column("ApDateEnd")]
        public string ApplyEndDate { get; set; }
        
        [JsonProperty("endDate")]
        public OutputDate OutPutEndDate => new OutputDate(ApplyEndDate);
    }
    
    /// <summary>
    /// Extends the listing fields with terms, the regulations and space file URLs, and the
    /// per-field flag columns that feed exSetting and awSetting.
    /// </summary>
    public class ApplyDetail : ApplySetting
    {
        [JsonProperty("terms"), Column("ApTerms")]
        public string ApplyTerms { get; set; }

        [Column("ApRegulations")]
        public string ApplyRegulations { get; set; }

        /// <summary>
        /// Regulations and space use the same domain, slash trimming and version query as the
        /// image, and are null when the stored path is empty.
        /// </summary>
        [JsonProperty("regulations")]
        public string OutputApplyRegulations =>
            string.IsNullOrEmpty(ApplyRegulations)
                ? null
                : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{ApplyRegulations}" +
                  $"?v={DataHelper.GetVersion()}";
        
        [Column("ApSpace")]
        public string ApplySpace { get; set; }

        [JsonProperty("space")]
        public string OutputApplySpace =>
            string.IsNullOrEmpty(ApplySpace)
                ? null
                : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{ApplySpace}" +
                  $"?v={DataHelper.GetVersion()}";
        
        /// <summary>
        /// The flag columns are kept as raw strings and copied unchanged into the nested settings
        /// objects; no conversion to bool happens here.
        /// </summary>
        [Column("ExTitleYn")]
        public string ExTitleYn { get; set; }

        [Column("ExDescYn")]
        public string ExDescYn { get; set; }

        [Column("ExArtYn")]
        public string ExArtYn { get; set; }

        [Column("ExTeamYn")]
        public string ExTeamYn { get; set; }

        [Column("ExSpaceYn")]
        public string ExSpaceYn { get; set; }

        [Column("AwNameYn")]
        public string AwNameYn { get; set; }

        [Column("AwDescYn")]
        public string AwDescYn { get; set; }

        [Column("AwImgYn")]
        public string AwImgYn { get; set; }

        [Column("AwYearYn")]
        public string AwYearYn { get; set; }

        [Column("AwMateYn")]
        public string AwMateYn { get; set; }

        [Column("AwSpecYn")]
        public string AwSpecYn { get; set; }

        [Column("AwCreditYn")]
        public string AwCreditYn { get; set; }

        [Column("AwVideoLinkYn")]
        public string AwVideoLinkYn { get; set; }

        [Column("AwVoiceLinkYn")]
        public string AwVoiceLinkYn { get; set; }
        
        /// <summary>
        /// Each read builds a fresh ExhibitionSetting from the flag properties, so edits made to
        /// the returned object are not written back.
        /// </summary>
        [JsonProperty("exSetting")]
        public ExhibitionSetting ExSetting => new ExhibitionSetting()
        {
            ExTitle = ExTitleYn,
            ExDesc = ExDescYn,
            ExArt =  ExArtYn,
            ExTeam = ExTeamYn,
            ExSpace = ExSpaceYn
        };

        /// <summary>
        /// The column AwImgYn feeds AwImage, which is serialized as img; the other flags map one to
        /// one by name.
        /// </summary>
        [JsonProperty("awSetting")]
        public ArtWorkSetting AwSetting => new ArtWorkSetting()
        {
            AwName = AwNameYn,
            AwDesc = AwDescYn,
            AwImage = AwImgYn,
            AwYear = AwYearYn,
            AwMate = AwMateYn,
            AwSpec = AwSpecYn,
            AwCredit = AwCreditYn,
            AwVideoLink = AwVideoLinkYn,
            AwVoiceLink = AwVoiceLinkYn
        };
    }
    
    public class ExhibitionSetting
    {
        [JsonProperty("title")]
        public string ExTitle { get; set; }

        [JsonProperty("desc")]
        public string ExDesc { get; set; }

        [JsonProperty("art")]
        public string ExArt { get; set; }

        [JsonProperty("team")]
        public string ExTeam { get; set; }

        [JsonProperty("space")]
        public string ExSpace { get; set; }
    }

    public class ArtWorkSetting
    {
        [JsonProperty("name")]
        public string AwName { get; set; }

        [JsonProperty("desc")]
        public string AwDesc { get; set; }

        [JsonProperty("img")]
        public string AwImage { get; set; }

        [JsonProperty("year")]
        public string AwYear { get; set; }

        [JsonProperty("mate")]
        public string AwMate { get; set; }

        [JsonProperty("spec")]
        public string AwSpec { get; set; }

        [JsonProperty("credit")]
        public string AwCredit { get; set; }

        [JsonProperty("videoLink")]
        public string AwVideoLink { get; set; }

        [JsonProperty("voiceLink")]
        public string AwVoiceLink { get; set; }
    }

    /// <summary>
    /// ApplyCheck and ApplyStatusParam read the same applyId and identity keys into ApNo and ApId;
    /// ApplyStatusParam adds email.
    /// </summary>
    public class ApplyCheck
    {
        [JsonProperty("applyId")]
        public string ApNo { get; set; }
        
        [JsonProperty("identity")]
        public string ApId { get; set; }
    }

    public class ApplyStatusParam
    {
        [JsonProperty("applyId")]
        public string ApNo { get; set; }
        
        [JsonProperty("identity")]
        public string ApId { get; set; }

        [JsonProperty("email")]
        public string ApEmail { get; set; }
        
    }
    
    public class ApplyStatus
    {
        [Column("ApStatus")]
        public string ApStatus { get; set; }
    }

    /// <summary>
    /// The computed properties ApIdFront, ApIdBack and ExSpace have no setter, so JSON input cannot
    /// set them; they derive from the frontData, backData and spaceData lists.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ApplyData
    {
        #region Apply

        [JsonProperty("applyId")] 
        public string ApNo { get; set; }

        [JsonProperty("name")]
        public string ApName { get; set; }

        [JsonProperty("email")]
        public string ApEmail { get; set; }

        [JsonProperty("identity")]
        public string ApId { get; set; }

        [JsonProperty("frontData")]
        public DataObj IdFront { get; set; }

        /// <summary>
        /// Keeps only the text after the last '/' of the first entry, so "upload/x/front.png" gives
        /// "front.png". With no '/', LastIndexOf returns -1, Remove(0, 0) runs, and the whole
        /// string is kept. A null DataObj, a null list or an empty list gives null, and entries
        /// after the first are ignored.
        /// </summary>
        public string ApIdFront =>
            IdFront?.Data != null && IdFront.Data.Any()
                ? IdFront.Data.First().Remove(0, IdFront.Data.First().LastIndexOf('/') + 1)
                : null;

        [JsonProperty("backData")]
        public DataObj IdBack { get; set; }

        public string ApIdBack =>
            IdBack?.Data != null && IdBack.Data.Any()
                ? IdBack.Data.First().Remove(0, IdBack.Data.First().LastIndexOf('/') + 1)
                : null;

        [JsonProperty("birthday")]
        public string ApBirthday { get; set; }

        #endregion

        #region Exhibition

        [JsonProperty("title")]
        public string ExTitle { get; set; }

        [JsonProperty("content")]
        public string ExDesc { get; set; }

        [JsonProperty("team")]
        public string ExTeam { get; set; }

        [JsonProperty("spaceData")]
        public DataObj Space { get; set; }

        /// <summary>
        /// Applies the same first-entry file name extraction as the identity images to the uploaded
        /// space files.
        /// </summary>
        public string ExSpace =>
            Space?.Data != null && Space.Data.Any()
                ? Space.Data.First().Remove(0, Space.Data.First().LastIndexOf('/') + 1)
                : null;

        #endregion

        /// <summary>
        /// ApStatus has no JSON name mapping, so it is read and written under its own property
        /// name.
        /// </summary>
        public string ApStatus { get; set; }

        /// <summary>
        /// Each artist arrives as a {"value": ...} item inside the "domains" array of
        /// dynamicValidateForm.
        /// </summary>
        [JsonProperty("dynamicValidateForm")]
        public DomainObj<ValueObj> Artists { get; set; }

        [JsonProperty("uploadWorksForm")]
        public DomainObj<ApplyWorks> ArtWork { get; set; }
    }
    
    public class ApplyArtist
    {
        public string ApNo { get; set; }
        public string ApId { get; set; }
        public string ExSeq { get; set; }
        public string ExArtDesc { get; set; }
    }
    
    [JsonObject(MemberSerialization.OptOut)]
    public class ApplyWorks
    {
        /// <summary>
        /// ApNo, ApId and AwSeq have no JSON names, so a submitted work fills them only if the
        /// input uses these exact property names.
        /// </summary>
        public string ApNo { get; set; }
        public string ApId { get; set; }
        public string AwSeq { get; set; }

        [JsonProperty("author")]
        public string AwName { get; set; }

        [JsonProperty("intro")]
        public string AwDesc { get; set; }

        [JsonProperty("year")]
        public string AwYear { get; set; }

        [JsonProperty("materials")]
        public string AwMate { get; set; }

        [JsonProperty("size")]
        public string AwSpec { get; set; }

        [JsonProperty("credit")]
        public string AwCredit { get; set; }

        [JsonProperty("videoUrl")]
        public string AwVideoLink { get; set; }

        [JsonProperty("soundUrl")]
        public string AwVoiceLink { get; set; }

        [JsonProperty("pics")]
        public List<string> Images { get; set; }
    }

    /// <summary>
    /// Carries the application, work and data sequence keys with one image value; no JSON or column
    /// attributes are applied.
    /// </summary>
    public class ApplyWorkImage 
    {
        public string ApNo { get; set; }
        public string ApId { get; set; }
        public string AwSeq { get; set; }
        public string DataSeq { get; set; }
        public string AwImg { get; set; }
    }

    public class DataObj 
    {
        [JsonProperty("data")]
        public List<string> Data { get; set; }
    }

    public class ValueObj {
        [JsonProperty("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Generic wrapper that matches the {"domains": [...]} shape used by both the artist and works
    /// forms.
    /// </summary>
    public class DomainObj<T>
    {
        [JsonProperty("domains")]
        public List<T> Domains { get; set; }
    }
}
