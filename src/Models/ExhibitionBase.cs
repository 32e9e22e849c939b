/*
 * Defines the data shapes for exhibitions, events and their sponsors, media, publications,
 * artworks and artists, plus the JSON request bodies that select them. Properties tagged with
 * PetaPoco Column receive database columns. Under opt-in Json.NET serialization only members
 * tagged JsonProperty are written, so raw bilingual column pairs stay out of the output. Read-only
 * Output properties pick one side of each pair from the row's Language. Stored image paths become
 * absolute URLs on the configured image domain, with a version query added each time they are
 * read. ExhibitionComplete extends Exhibition, which extends MainExhibition, and gathers the child
 * lists into one detail response.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using PetaPoco;
using System.ComponentModel.DataAnnotations;
using VELLAREX.BLL;
using VELLAREX.Helper;

namespace VELLAREX.Models
{
    /// <summary>
    /// One sponsor row. Under opt-in mode only seq, type, typeDesc, name and logo reach JSON;
    /// Language and both raw description columns are loaded but not written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventSponsor
    {
        /// <summary>
        /// Row language read by OutputSponsorTypeDesc. The comparison is exact, so only "TW"
        /// selects SponsorTypeDesc; null, empty or "tw" all fall through to the En column.
        /// </summary>
        [Column("Language")]
        public string Language { get; set; }
        [Column("DataSeq")]
        [JsonProperty("seq")]
        public string Sequence { get; set; }
        [Column("SpType")]
        [JsonProperty("type")]
        public string SponsorType { get; set; }
        [Column("SponsorTypeDesc")]
        public string SponsorTypeDesc { get; set; }
        [Column("SponsorTypeDescEn")]
        public string SponsorTypeDescEn { get; set; }
        [JsonProperty("typeDesc")]
        public string OutputSponsorTypeDesc
        {
            get
            {
                if (this.Language == "TW")
                    return this.SponsorTypeDesc;
                else
                    return this.SponsorTypeDescEn;
            }
        }
        [Column("SpName")]
        [JsonProperty("name")]
        public string SponsorName { get; set; }
        [Column("SpLogo")]
        public string SponsorLogo { get; set; }
        [JsonProperty("logo")]
        public string OutputLogo
        {
            get
            {
                // A null or empty logo is returned unchanged, so JSON gets null or an empty
                // string. Otherwise every trailing slash is trimmed from ImageDomain, then one
                // slash, the stored path and "?v=" plus GetVersion's result are added, e.g. domain
                // "D//" and "s.png" give "D/s.png?v=" and the version. The stored path itself is
                // not trimmed. Configuration and version are read again on every get.
                return string.IsNullOrEmpty(this.SponsorLogo) ? this.SponsorLogo : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + this.SponsorLogo + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
    }
    /// <summary>
    /// Groups sponsors under one type code for output. Its keys, type and data, line up with
    /// EventSponsor's type, and SponsorData carries the matching seq, name and logo keys.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SponsorTrans
    {
        [JsonProperty("type")]
        public string SponsorType { get; set; }
        [JsonProperty("data")]
        public List<SponsorData> data { get; set; }
    }
    /// <summary>
    /// Has no JsonObject opt-in, so Json.NET writes every public property by default, each renamed
    /// here. SponsorLogo is written exactly as assigned, with no image-domain prefix added by this
    /// class.
    /// </summary>
    public class SponsorData
    {
        [JsonProperty("seq")]
        public string DataSeq { get; set; }
        [JsonProperty("name")]
        public string SponsorName { get; set; }
        [JsonProperty("logo")]
        public string SponsorLogo { get; set; }
    }
    /// <summary>
    /// List-query body for events. Because of JsonRequired, lang and type must be present and
    /// non-null in the JSON or deserialization throws. Required enforces the same rule again during
    /// data-annotation validation.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventsRequest: RequestList
    {
        [JsonProperty("lang")]
        [JsonRequired]
        [Required]
        public string Language { get; set; }
        [JsonProperty("type")]
        [JsonRequired]
        [Required]
        public string Type { get; set; }
        [JsonProperty("subType")]
        public string SubType { get; set; }
        [JsonProperty("name")]
        public string EventName { get; set; }
        /// <summary>
        /// These booleans default to false when the JSON omits them, so an absent flag cannot be
        /// told apart from an explicit false.
        /// </summary>
        [JsonProperty("isFuture")]
        public bool IsFuture { get; set; }
        [JsonProperty("isClosed")]
        public bool IsClosed { get; set; }
        [JsonProperty("period")]
        public List<DateRange> Period { get; set; }
        [JsonProperty("location")]
        public string LocationNo { get; set; }
        [JsonProperty("age")]
        public string Age { get; set; }
        [JsonProperty("tags")]
        public List<string> TagList { get; set; }
        /// <summary>
        /// Has no JsonProperty, so under opt-in mode it is never read from or written to JSON. Only
        /// code can set it, unlike TagList, which binds to the tags key.
        /// </summary>
        public string Tags { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class EventRequest : RequestSingle
    {
        [JsonProperty("lang")]
        [JsonRequired]
        [Required]
        public string Language { get; set; }
    }

    /// <summary>
    /// Flat row that maps event and media columns by name. It has no JsonObject opt-in, so
    /// serializing it would write every public property, with only EventLocationNo renamed to
    /// locationNo.
    /// </summary>
    public class DBRelation
    {
        [Column("DataSeq")]
        public string Sequence { get; set; }
        [Column("RelateType")]
        public string RelateType { get; set; }
        [Column("EvNo")]
        public string EventId { get; set; }
        [Column("EvType")]
        public string EventType { get; set; }
        [Column("TypeDesc")]
        public string EventTypeDesc { get; set; }
        [Column("TypeDescEn")]
        public string EventTypeDescEn { get; set; }
        [Column("EvSubType")]
        public string EventSubType { get; set; }
        [Column("SubTypeDesc")]
        public string EventSubTypeDesc { get; set; }
        [Column("SubTypeDescEn")]
        public string EventSubTypeDescEn { get; set; }
        [Column("EvListImg")]
        public string EventListImg { get; set; }
        [Column("EvName")]
        public string EventName { get; set; }
        [Column("EvNameEn")]
        public string EventNameEn { get; set; }
        [Column("EvDateSt")]
        public string EventStartDate { get; set; }
        [Column("EvDateEn")]
        public string EventEndDate { get; set; }
        [Column("EvInfo")]
        public string EventInfo { get; set; }
        [Column("EvInfoEn")]
        public string EventInfoEn { get; set; }
        /// <summary>
        /// EventOrder is an int while MediaOrder below is a string. Comparing the two in code
        /// therefore differs: numerically 9 comes before 10, but as text "10" sorts before "9".
        /// </summary>
        [Column("EvOrder")]
        public int EventOrder { get; set; }
        [Column("EvShowTimes")]
        public string EventShowTimes { get; set; }
        [Column("MediaNo")]
        public string MediaNo { get; set; }
        [Column("PublishDate")]
        public string PublishDate { get; set; }
        [Column("MediaOrder")]
        public string MediaOrder { get; set; }
        [Column("MediaTitle")]
        public string MediaTitle { get; set; }
        [Column("MediaTitleEn")]
        public string MediaTitleEn { get; set; }
        [Column("MediaSubtitle")]
        public string MediaSubtitle { get; set; }
        [Column("MediaSubtitleEn")]
        public string MediaSubtitleEn { get; set; }
        [Column("MediaUrl")]
        public string MediaUrl { get; set; }
        [Column("IsYT")]
        public string IsYT { get; set; }
        [Column("MediaImg")]
        public string MediaImg { get; set; }
        [Column("SignUpLink")]
        public string SignUpLink { get; set; }
        [Column("RelateNo")]
        public string RelateNo { get; set; }
        [Column("EvLocationNo")]
        [JsonProperty("locationNo")]
        public string EventLocationNo { get; set; }
        [Column("LocationDesc")]
        public string EventLocationDesc { get; set; }
        [Column("LocationDescEn")]
        public string EventLocationDescEn { get; set; }
    }
    /// <summary>
    /// Adds location, tag, cost, purchase and tour links, notice, join count and age to
    /// MainExhibition. Every bilingual pair here chooses its side through the Language property
    /// inherited from the base.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Exhibition : MainExhibition
    {  
        [Column("ExMainImg")]
        public string ExhibitionMainImg { get; set; }            
        [JsonProperty("mainImg")]
        public string OutputMainImg
        {
          get {
              // An empty or missing main image becomes null here, whereas the list, sponsor, media
              // and publication images pass an empty string through unchanged. JSON therefore gets
              // null for both the null and the empty case.
              return string.IsNullOrEmpty(this.ExhibitionMainImg)?null: ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + this.ExhibitionMainImg + string.Format("?v={0}", DataHelper.GetVersion());

            }
        }
        [Column("ExLocationNo")]
        [JsonProperty("locationNo")]
        public string ExhibitionLocationNo { get; set; }
        [Column("LocationDesc")]
        public string ExhibitionLocationDesc { get; set; }
        [Column("LocationDescEn")]
        public string ExhibitionLocationDescEn { get; set; }
        [JsonProperty("locationDesc")]
        public string OutputLocationDesc
        {
            get
            {
                // Same rule as the other Output properties: only the exact value "TW" picks the
                // non-En column, and any other value, including null, picks the En column.
                if (Language == "TW")
                    return ExhibitionLocationDesc;
                else
                    return ExhibitionLocationDescEn;
            }
        }

        [Column("ExTagSet")]
        [JsonProperty("tagSet")]
        public string ExhibitionTagSet { get; set; }
        [Column("TagDesc")]        
        public string ExhibitionTagDesc { get; set; }
        [Column("TagDescEn")]
        public string ExhibitionTagDescEn { get; set; }
        [JsonProperty("tagDesc")]
        public string OutputTagDesc
        {
            get
            {
                if (Language == "TW")
                    return ExhibitionTagDesc;
                else
                    return ExhibitionTagDescEn;
            }
        }
        [Column("ExCost")]
        [JsonProperty("cost")]
        public int ExhibitionCost { get; set; }
        [Column("BuyLink")]
        [JsonProperty("buyLink")]
        public string BuyLink { get; set; }
        [Column("TourLink")]
        [JsonProperty("tourLink")]
        public string TourLink { get; set; }
        [Column("NoticeDesc")]
        public string NoticeDesc { get; set; }
        [Column("NoticeDescEn")]
        public string NoticeDescEn { get; set; }
        /// <summary>
        /// The lowercase property is the JSON-facing one; NoticeDesc and NoticeDescEn above hold
        /// the raw columns and are not written.
        /// </summary>
        [JsonProperty("notice")]
        public string notice
        {
            get
            {
                if (Language == "TW")
                    return NoticeDesc;
                else
                    return NoticeDescEn;
            }
        }
        [Column("NumOfJoin")]
        [JsonProperty("joinNum")]
        public int NumberOfJoin { get; set; }
        [Column("ExAge")]
        [JsonProperty("age")]
        public string ExAge { get; set; }
        [Column("AgeDesc")]
        public string ExAgeDesc { get; set; }
        [Column("AgeDescEn")]
        public string ExAgeDescEn { get; set; }
        [JsonProperty("ageDesc")]
        public string OutputAgeDesc
        {
            get
            {
                if (Language == "TW")
                    return ExAgeDesc;
                else
                    return ExAgeDescEn;
            }
        }
    }

    /// <summary>
    /// Detail response that holds the Exhibition fields plus child collections. Nothing here
    /// initializes the lists, so any list that is left unassigned stays null.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExhibitionComplete : Exhibition
    {
        [JsonProperty("detail")]
        public List<EventDetail> Detail { get; set; }
        [JsonProperty("links")]
        public List<EventLink> Links { get; set; }
        [JsonProperty("relations")]
        public List<EventRelation> Relations { get; set; }
        [JsonProperty("sponsors")]
        public List<SponsorTrans> Sponsors { get; set; }
        [JsonProperty("media")]
        public List<ExhibitionMedia> Media { get; set; }
        [JsonProperty("publications")]
        public List<ExhibitionPublication> Publications { get; set; }
        [JsonProperty("artlist")]
        public List<ExArtlist> Artlist { get; set; }
        [JsonProperty("artWork")]
        public List<ExArtwork> Artwork { get; set; }
        [JsonProperty("downloads")]
        public List<Downloads> downloads { get; set; }
    }
    
    /// <summary>
    /// Media entry. OutputTitle follows Language. OutputImage uses the same absolute-URL rule as
    /// EventSponsor.OutputLogo and passes null or empty through unchanged.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExhibitionMedia
    {
        [Column("Language")]
        public string Language { get; set; }
        [Column("DataSeq")]
        [JsonProperty("seq")]
        public string Sequence { get; set; }
        [Column("MediaTitle")]
        public string MediaTitle { get; set; }
        [Column("MediaTitleEn")]
        public string MediaTitleEn { get; set; }
        [JsonProperty("title")]
        public string OutputTitle
        {
            get
            {
                if (Language == "TW")
                    return MediaTitle;
                else
                    return MediaTitleEn;
            }
        }
        [Column("MediaUrl")]
        [JsonProperty("url")]
        public string MediaUrl { get; set; }
        [Column("MediaImg")]
        public string MediaImg { get; set; }
        [JsonProperty("img")]
        public string OutputImage {
            get
            {
                return string.IsNullOrEmpty(this.MediaImg) ? this.MediaImg : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + this.MediaImg + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
 
    }
    /// <summary>
    /// Artwork row. ExNo, Language and the raw bilingual columns stay out of JSON. Five Output
    /// properties pick between the AwName, Author, Mate, Spec and Credit pairs by Language.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExArtwork
    {       
        [Column("ExNo")]
        public string ExNo { get; set; }
        [Column("Language")]
        public string Language { get; set; }
        [Column("AwSeq")]
        [JsonProperty("seq")]
        public string AwSeq { get; set; }

        [Column("AwName")]
        public string AwName { get; set; }
        [Column("AwNameEn")]
        public string AwNameEn { get; set; }
        [JsonProperty("artworkName")]
        public string OutputTitle
        {
            get
            {
                if (Language == "TW")
                    return AwName;
                else
                    return AwNameEn;
            }
        }
        [Column("Author")]
        public string Author { get; set; }
        [Column("AuthorEn")]
        public string AuthorEn { get; set; }
        [JsonProperty("author")]
        public string OutputAuthor
        {
            get
            {
                if (Language == "TW")
                    return Author;
                else
                    return AuthorEn;
            }
        }
        /// <summary>
        /// Years is written as stored, with no language switch.
        /// </summary>
        [JsonProperty("year")]
        [Column("Years")]
        public string Years { get; set; }
        [Column("Mate")]
        public string Mate { get; set; }
        [Column("MateEn")]
        public string MateEn { get; set; }
        [JsonProperty("mate")]
        public string outputMate
        {
            get
            {
                if (Language == "TW")
                    return Mate;
                else
                    return MateEn;
            }
        }
        [Column("Spec")]
        public string Spec { get; set; }
        [Column("SpecEn")]
        public string SpecEn { get; set; }
        [JsonProperty("spec")]
        public string outputSpec
        {
            get
            {
                if (Language == "TW")
                    return Spec;
                else
                    return SpecEn;
            }
        }
        /// <summary>
        /// This lowercase property is not serialized. The JSON key credit comes from outputCredit
        /// below, which picks between this value and CreditEn.
        /// </summary>
        [Column("Credit")]
        public string credit { get; set; }
        [Column("CreditEn")]
        public string CreditEn { get; set; }
        [JsonProperty("credit")]
        public string outputCredit
        {
            get
            {
                if (Language == "TW")
                    return credit;
                else
                    return CreditEn;
            }
        }
        /// <summary>
        /// Written as assigned. Nothing in this class fills it, so it stays null until other code
        /// sets it.
        /// </summary>
        [JsonProperty("images")]
        public List<string> images { get; set; }        
    }
    /// <summary>
    /// Publication entry. Title and subtitle follow Language, Url is written raw, and OutputImage
    /// applies the version-stamped image-domain rule to pImg.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExhibitionPublication
    {
        [Column("Language")]
        public string Language { get; set; }
        [Column("DataSeq")]
        [JsonProperty("seq")]
        public string Sequence { get; set; }
        [Column("pTitle")]
        public string Title { get; set; }
        [Column("pTitleEn")]
        public string TitleEn { get; set; }
        [JsonProperty("title")]
        public string OutputTitle
        {
            get
            {
                if (Language == "TW")
                    return Title;
                else
                    return TitleEn;
            }
        }
        [Column("pSubTitle")]
        public string SubTitle { get; set; }
        [Column("pSubTitleEn")]
        public string SubTitleEn { get; set; }
        [JsonProperty("subTitle")]
        public string OutputSubTitle
        {
            get
            {
                if (Language == "TW")
                    return SubTitle;
                else
                    return SubTitleEn;
            }
        }
        [Column("pUrl")]
        [JsonProperty("url")]
        public string Url { get; set; }
        [Column("pImg")]
        public string Image { get; set; }
        [JsonProperty("img")]
        public string OutputImage {
            get
            {
                // Null or empty passes through unchanged. Otherwise the result is the trimmed
                // ImageDomain, one slash, the stored path and a "?v=" version query.
                return string.IsNullOrEmpty(this.Image) ? this.Image : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + this.Image + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
    }

    /// <summary>
    /// List-query body for exhibitions. It has the same required lang and type rules as
    /// EventsRequest, but no subType or age filter.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExhibitionsRequest: RequestList
    {
        [JsonProperty("lang")]
        [JsonRequired]
        [Required]
        public string Language { get; set; }
        [JsonProperty("type")]
        [JsonRequired]
        [Required]
        public string Type { get; set; }
        [JsonProperty("name")]
        public string ExhibitionName { get; set; }
        [JsonProperty("isFuture")]
        public bool IsFuture { get; set; }
        [JsonProperty("isClosed")]
        public bool IsClosed { get; set; }
        [JsonProperty("period")]
        public List<DateRange> Period { get; set; }
        [JsonProperty("location")]
        public string LocationNo { get; set; }        
        [JsonProperty("tags")]
        public List<string> TagList { get; set; }
        /// <summary>
        /// Not bound from JSON under opt-in mode; only code sets it, while the tags key fills
        /// TagList.
        /// </summary>
        public string Tags { get; set; }        
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ExhibitionRequest : RequestSingle
    {
        [JsonProperty("lang")]
        [JsonRequired]
        [Required]
        public string Language { get; set; }
    }

    /// <summary>
    /// Groups artists under one ExVaType code. Language is mapped from the row but is neither
    /// serialized nor read by any property here.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExArtlist
    {
        [Column("Language")]
        public string Language { get; set; }
        [Column("ExVaType")]
        [JsonProperty("type")]
        public string ExVaType { get; set; }

        [JsonProperty("data")]
        public List<Artists> Artists { get; set; }
    }

    public class Artists
    {        
        /// <summary>
        /// Written under the key "Id" with a capital letter, unlike the lowercase keys used
        /// elsewhere in these models.
        /// </summary>
        [JsonProperty("Id")]
        public string VaNo { get; set; }
        [JsonProperty("vaName")]
        public string VaName { get; set; }        
    }
    /// <summary>
    /// Flat holder carrying both ExArtlist's ExVaType and Artists' VaNo and VaName in one row. It
    /// also holds description, sequence and English-name fields that neither of those classes has.
    /// With no JSON attributes, default serialization would write all seven properties under their
    /// own names.
    /// </summary>
    public class ArtistTmp
    {
        public string ExVaType { get; set; }
        public string CodeDesc { get; set; }
        public string CodeDescEn { get; set; }
        public string DataSeq { get; set; }
        public string VaNo { get; set; }
        public string VaName { get; set; }
        public string VaNameEn { get; set; }        
    }
}
