/*
 * Shapes event data read by PetaPoco into JSON responses. Event extends MainEvent with location,
 * tag, age, cost and notice fields, storing Chinese and English variants side by side and exposing
 * one of them through getters that test the inherited Language. EventComplete attaches child lists
 * for a full event view. Stored image and file paths become absolute URLs on each read by
 * prefixing ConfigManager's image domain. All classes here are opt-in, so raw column properties
 * without JsonProperty stay out of the output.
 */
using Newtonsoft.Json;
using VELLAREX.BLL;
using VELLAREX.Helper;
using PetaPoco;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace VELLAREX.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Event : MainEvent
    {
        [Column("EvMainImg")]
        public string EventMainImg { get; set; }
        [JsonProperty("mainImg")]
        public string OutputMainImg
        {
            get
            {
                // Yields null, not an empty string, when no main image is stored; otherwise it
                // gives the domain with trailing slashes trimmed, one "/", the stored path and
                // "?v=" plus DataHelper.GetVersion(), so the URL changes whenever the version
                // does.
                return string.IsNullOrEmpty(EventMainImg) ? null : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') +"/"+ EventMainImg + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
        [Column("EvLocationNo")]
        [JsonProperty("locationNo")]
        public string EventLocationNo { get; set; }
        [Column("LocationDesc")]
        public string EventLocationDesc { get; set; }
        [Column("LocationDescEn")]
        public string EventLocationDescEn { get; set; }
        /// <summary>
        /// Language is inherited from MainEvent; only "TW" picks the Chinese description, and every
        /// other value, null included, falls back to the English column.
        /// </summary>
        [JsonProperty("locationDesc")]
        public string OutputLocationDesc
        {
            get
            {
                if (Language == "TW") return EventLocationDesc;
                else return EventLocationDescEn;
            }
        }

        [Column("EvTagSet")]
        [JsonProperty("tagSet")]
        public string EventTagSet { get; set; }
        [Column("TagDesc")]
        public string EventTagDesc { get; set; }
        [Column("TagDescEn")]
        public string EventTagDescEn { get; set; }

        [JsonProperty("tagDesc")]
        public string OutputTagDesc
        {
            get
            {
                if (Language == "TW") return EventTagDesc;
                else return EventTagDescEn;
            }
        }
        [Column("EvAge")]
        [JsonProperty("age")]
        public string EventAge { get; set; }
        [Column("AgeDesc")]
        public string EventAgeDesc { get; set; }
        [Column("AgeDescEn")]
        public string EventAgeDescEn { get; set; }
        [JsonProperty("ageDesc")]
        public string OutputAgeDesc
        {
            get
            {
                if (Language == "TW") return EventAgeDesc;
                else return EventAgeDescEn;
            }
        }
        [Column("NumOfJoin")]
        [JsonProperty("joinNum")]
        public int NumberOfJoin { get; set; }
        [Column("EvCost")]
        [JsonProperty("cost")]
        public int EventCost { get; set; }
        [Column("NoticeDesc")]
        public string NoticeDesc { get; set; }
        [Column("NoticeDescEn")]
        public string NoticeDescEn { get; set; }
        /// <summary>
        /// The JSON key comes from JsonProperty, so renaming this lower-case property would not
        /// change the output.
        /// </summary>
        [JsonProperty("notice")]
        public string notice
        {
            get
            {
                if (Language == "TW") return  NoticeDesc;
                else return NoticeDescEn;
            }
        }

    }

    /// <summary>
    /// Adds detail sections, links, relations, sponsors, images, media and downloads to the event
    /// fields; none of the lists is created here, so each stays null until assigned.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventComplete : Event
    {
        [JsonProperty("detail")]
        public List<EventDetail> Detail { get; set; }

        [JsonProperty("links")]
        public List<EventLink> Links { get; set; }

        [JsonProperty("relations")]
        public List<EventRelation> Relations { get; set; }

        [JsonProperty("sponsors")]
        public List<SponsorTrans> Sponsors { get; set; }

        [JsonProperty("images")]
        public List<EventImages> images { get; set; }

        [JsonProperty("media")]
        public List<ExhibitionMedia> Media { get; set; }

        [JsonProperty("downloads")]
        public List<Downloads> downloads { get; set; }
        
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class EventImages
    {
        [JsonProperty("seq")]
        [Column("DataSeq")]
        public string DataSeq { get; set; }
        [Column("EvImg")]
        public string EvImg { get; set; }
        [JsonProperty("url")]
        public string outputUrl
        {
            get
            {
                // Applies the same null-on-empty rule and versioned URL as Event.OutputMainImg.
                return string.IsNullOrEmpty(EvImg) ? null : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') +"/"+ EvImg + string.Format("?v={0}", DataHelper.GetVersion());
            }
        }
    }

    /// <summary>
    /// FileType has no Column attribute, so PetaPoco matches it by name; the display name follows
    /// the same "TW"-or-English choice as the event fields.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Downloads
    {
        [Column("Language")]
        public string Language { get; set; }
        [JsonProperty("type")]
        public string FileType { get; set; }
        [JsonProperty("seq")]
        [Column("DataSeq")]
        public string DataSeq { get; set; }
        [Column("FileName")]
        public string FileName { get; set; }
        [Column("FileNameEn")]
        public string FileNameEn { get; set; }
        [JsonProperty("fileName")]
        public string OutputFileName
        {
            get
            {
                if (Language == "TW") return FileName;
                else return FileNameEn;
            }
        }
        [Column("FileUrl")]
        public string FileUrl { get; set; }
        [JsonProperty("url")]
        public string outputUrl
        {
            get
            {
                // Unlike the image URLs, download links get no version query; an empty FileUrl
                // returns null, and a path "docs/a.pdf" gives the trimmed domain plus
                // "/docs/a.pdf".
                return string.IsNullOrEmpty(FileUrl) ? null : ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + FileUrl;
            }
        }
    }

    /// <summary>
    /// One content block of a page; SectionType decides whether the content or the link is
    /// rewritten into an image-domain URL.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventDetail
    {
        [Column("DataSeq")]
        [JsonProperty("seq")]
        public string Sequence { get; set; }
        [Column("SectionType")]
        [JsonProperty("type")]
        public string SectionType { get; set; }
        [Column("SectionDesc")]
        public string SectionContent { get; set; }

        [JsonProperty("content")]
        public string OuputContent
        {
            get
            {
                // Same type match as CFDetail: only "002" and "006" are image sections.
                if ((SectionType == "002" || SectionType == "006") && !string.IsNullOrWhiteSpace(SectionContent)) return ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') +"/"+ SectionContent + string.Format("?v={0}", DataHelper.GetVersion());
                else return SectionContent;
            }
        }
        [Column("SectionLink")]
        public string SectionLink { get; set; }
        [JsonProperty("link")]
        public string OuputLink
        {
            get
            {
                // Whitespace-only links are returned as they are instead of producing a bare
                // domain URL.
                if ((SectionType == "003" || SectionType == "012") && !string.IsNullOrWhiteSpace(SectionLink)) return ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + SectionLink + string.Format("?v={0}", DataHelper.GetVersion());
                else return SectionLink;
            }
        }

        /// <summary>
        /// Lets a section nest further EventDetail sections, each applying the same URL rules when
        /// serialized.
        /// </summary>
        [JsonProperty("related")]
        public List<EventDetail> RelatedItems { get; set; }
    }

    /// <summary>
    /// Link names follow the "TW"-or-English rule; LinkUrl is written exactly as stored, with no
    /// domain prefix.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventLink
    {
        [Column("DataSeq")]
        [JsonProperty("seq")]
        public string Sequence { get; set; }

        [Column("LinkName")]
        public string LinkName { get; set; }
        [Column("LinkNameEn")]
        public string LinkNameEn { get; set; }
        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                if (Language == "TW") return LinkName;
                else return LinkNameEn;
            }
        }
        [Column("LinkUrl")]
        [JsonProperty("url")]
        public string LinkUrl { get; set; }
        [Column("Language")]
        public string Language { get; set; }
    }

    /// <summary>
    /// Points at one related item; RelateType is written beside it, and a related event or magazine
    /// object fills "event" or "megazine".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventRelation
    {
        [Column("DataSeq")]
        [JsonProperty("seq")]
        public string Sequence { get; set; }
        [Column("RelateType")]
        [JsonProperty("type")]
        public string RelateType { get; set; }
        [JsonProperty("event")]
        public MainEvent RelateEvent { get; set; }
        
        [JsonProperty("megazine")]
        public MainMegazine RelateMegazine { get; set; }
        /// <summary>
        /// Carries no JsonProperty, so under opt-in mode it never appears in the JSON.
        /// </summary>
        public MainMedia RelateMedia { get; set; }




    }
}
