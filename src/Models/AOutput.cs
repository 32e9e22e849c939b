/*
 * Data models that PetaPoco fills from database columns through the Column attributes and that
 * Newtonsoft.Json writes as responses. Most output classes use opt-in serialization, so only
 * members with JsonProperty are written. The raw Chinese and English columns stay out of the JSON,
 * and computed Output getters take their place. These getters pick text by the row's Language
 * value and build image URLs from the configured ImageDomain with a version query from
 * DataHelper.GetVersion. OutputDate splits date strings into parts, MainResponse gathers the page
 * lists, and the request classes describe incoming JSON.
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
    /// <summary>
    /// Under opt-in mode, Language and the separate TW/En columns are read from the database but
    /// never serialized. Clients only see the computed values.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class MainEvent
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
        /// Returns the Chinese column only when Language is exactly "TW". Any other value, null
        /// included, gives the English column.
        /// </summary>
        [JsonProperty("typeDesc")]
        public string OutputTypeDesc
        {
            get
            {
                if (Language == "TW")
                    return EventTypeDesc;

                return EventTypeDescEn;
            }
        }

        [Column("Language")]
        public string Language { get; set; }

        [Column("EvSubType")]
        [JsonProperty("subType")]
        public string EventSubType { get; set; }

        [Column("SubTypeDesc")]
        public string EventSubTypeDesc { get; set; }

        [Column("SubTypeDescEn")]
        public string EventSubTypeDescEn { get; set; }

        [JsonProperty("subTypeDesc")]
        public string OutputSubTypeDesc
        {
            get
            {
                if (Language == "TW")
                    return EventSubTypeDesc;

                return EventSubTypeDescEn;
            }
        }

        [Column("EvListImg")]
        public string EventListImg { get; set; }

        [JsonProperty("listImg")]
        public string OutputListImg
        {
            get
            {
                // A null or empty path is returned as is. Otherwise trailing slashes are trimmed
                // from the domain and one '/' joins it to the path. For example, a domain ending
                // in "/" and the path a.jpg give domain/a.jpg?v=N. N is recomputed on every read,
                // so two serializations a second apart give different URLs.
                return string.IsNullOrEmpty(EventListImg) ? EventListImg : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{EventListImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        [Column("EvName")]
        public string EventName { get; set; }

        [Column("EvNameEn")]
        public string EventNameEn { get; set; }

        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                if (Language == "TW")
                    return EventName;

                return EventNameEn;
            }
        }

        [Column("EvDateSt")]
        public string EventStartDate { get; set; }

        [JsonProperty("startDate")]
        public OutputDate OutPutStartDate
        {
            // A new OutputDate is built on every read. A value that can't be parsed yields only
            // the original string.
            get { return new OutputDate(EventStartDate); }
        }

        [Column("EvDateEn")]
        public string EventEndDate { get; set; }

        [JsonProperty("endDate")]
        public OutputDate OutPutEndDate
        {
            get { return new OutputDate(EventEndDate); }
        }

        [Column("EvInfo")]
        public string EventInfo { get; set; }

        [Column("EvInfoEn")]
        public string EventInfoEn { get; set; }

        [JsonProperty("info")]
        public string OutputInfo
        {
            get
            {
                if (Language == "TW")
                    return EventInfo;

                return EventInfoEn;
            }
        }

        [Column("EvOrder")]
        [JsonProperty("order")]
        public int EventOrder { get; set; }

        [Column("EvShowTimes")]
        [JsonProperty("showTime")]
        public string EventShowTimes { get; set; }

        [Column("SignUpLink")]
        [JsonProperty("signUpLink")]
        public string SignUpLink { get; set; }

        /// <summary>
        /// The only JSON member here with no Column attribute.
        /// </summary>
        [JsonProperty("location")]
        public string Location { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MainMegazine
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

        [JsonProperty("typeDesc")]
        public string OutputTypeDesc
        {
            get
            {
                if (Language == "TW")
                    return EventTypeDesc;

                return EventTypeDescEn;
            }
        }

        [Column("Language")]
        public string Language { get; set; }

        [Column("EvListImg")]
        public string EventListImg { get; set; }

        [JsonProperty("listImg")]
        public string OutputListImg
        {
            get
            {
                // Same URL rule as MainEvent.OutputListImg.
                return string.IsNullOrEmpty(EventListImg) ? EventListImg : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{EventListImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        [Column("EvName")]
        public string EventName { get; set; }

        [Column("EvNameEn")]
        public string EventNameEn { get; set; }

        [JsonProperty("name")]
        public string OutputName
        {
            get
            {
                if (Language == "TW")
                    return EventName;

                return EventNameEn;
            }
        }

        [Column("EvOrder")]
        [JsonProperty("order")]
        public int EventOrder { get; set; }

        /// <summary>
        /// The same column is written as "volume" here but as "showTime" in MainEvent.
        /// </summary>
        [Column("EvShowTimes")]
        [JsonProperty("volume")]
        public string EventShowTimes { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MainMedia
    {
        [Column("MediaNo")]
        [JsonProperty("id")]
        public string MediaNo { get; set; }

        [Column("PublishDate")]
        public string PublishDate { get; set; }

        [JsonProperty("publishDate")]
        public OutputDate OutPutPublishDate
        {
            get { return new OutputDate(PublishDate); }
        }

        /// <summary>
        /// Unlike the int order fields in the other classes, this one is a string, so its JSON
        /// value is a string.
        /// </summary>
        [Column("MediaOrder")]
        [JsonProperty("order")]
        public string MediaOrder { get; set; }

        [Column("Language")]
        public string Language { get; set; }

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

                return MediaTitleEn;
            }
        }

        [Column("MediaSubtitle")]
        public string MediaSubtitle { get; set; }

        [Column("MediaSubtitleEn")]
        public string MediaSubtitleEn { get; set; }

        [JsonProperty("subTitle")]
        public string OutputSubTitle
        {
            get
            {
                if (Language == "TW")
                    return MediaSubtitle;

                return MediaSubtitleEn;
            }
        }

        [Column("MediaUrl")]
        public string MediaUrl { get; set; }

        [JsonProperty("url")]
        public string OutputUrl
        {
            get
            {
                // When IsYT is "Y", the URL is used as stored with no domain or version. Any other
                // IsYT value, null included, is treated as a local path.
                if (string.IsNullOrEmpty(MediaUrl) || IsYT == "Y")
                    return MediaUrl;
                else
                    return $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{MediaUrl}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        [Column("IsYT")]
        public string IsYT { get; set; }

        [Column("MediaImg")]
        public string MediaImg { get; set; }

        [JsonProperty("img")]
        public string OutputImg
        {
            get
            {
                // Follows the same empty check and domain prefix as OutputUrl, but with no IsYT
                // exception.
                return string.IsNullOrEmpty(MediaImg) ? MediaImg : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{MediaImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MainSlider
    {
        [Column("SdOrder")]
        [JsonProperty("order")]
        public int SliderOrder { get; set; }

        [Column("SdImg")]
        public string SliderImg { get; set; }

        [JsonProperty("img")]
        public string OutputImg
        {
            get
            {
                // Same URL rule as the other image getters.
                return string.IsNullOrEmpty(SliderImg) ? SliderImg : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{SliderImg}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        [Column("SdUrl")]
        [JsonProperty("url")]
        public string SliderUrl { get; set; }

        [Column("Language")]
        public string Language { get; set; }

        [Column("SlideTitle")]
        public string SlideTitle { get; set; }

        [Column("SlideTitleEn")]
        public string SlideTitleEn { get; set; }

        [JsonProperty("title")]
        public string OutputTitle
        {
            get
            {
                // Chooses between the TW and En titles in the same way as the other models.
                if (Language == "TW")
                    return SlideTitle;

                return SlideTitleEn;
            }
        }

        [Column("SlideSubtitle")]
        public string SlideSubtitle { get; set; }

        [Column("SlideSubtitleEn")]
        public string SlideSubtitleEn { get; set; }

        [JsonProperty("subTitle")]
        public string OutputSubTitle
        {
            get
            {
                if (Language == "TW")
                    return SlideSubtitle;

                return SlideSubtitleEn;
            }
        }
    }

    /// <summary>
    /// This class has no Column attributes, so it is filled in code and not mapped from a row.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class MainResponse
    {
        [JsonProperty("CurrentDate")]
        public string CurrentDate { get; set; }

        /// <summary>
        /// The JSON key is spelled differently from the property name. Renaming either key changes
        /// the response contract, because clients read the keys as written.
        /// </summary>
        [JsonProperty("OepnStatus")]
        public string OpenStatus { get; set; }

        [JsonProperty("OepnTime")]
        public string OpenTime { get; set; }

        [JsonProperty("exhibitions")]
        public List<MainExhibition> ExhibitionList { get; set; }

        [JsonProperty("events")]
        public List<MainEvent> EventList { get; set; }

        [JsonProperty("megazines")]
        public List<MainMegazine> MegazineList { get; set; }

        [JsonProperty("media")]
        public List<MainMedia> MediaList { get; set; }

        [JsonProperty("sliders")]
        public List<MainSlider> SliderList { get; set; }
    }

    /// <summary>
    /// This class has no opt-in attribute, so default serialization applies. JsonRequired makes
    /// Newtonsoft.Json throw during deserialization when "lang" is missing, and Required flags the
    /// property in data-annotation validation.
    /// </summary>
    public class MainRequest
    {
        [JsonProperty("lang")]
        [JsonRequired]
        [System.ComponentModel.DataAnnotations.Required]
        public string Language { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class OutputDate
    {
        /// <summary>
        /// OriginalDate is always kept, even when parsing fails or the input is empty. In those
        /// cases year, month and day stay null. TryParse uses the current culture, so whether an
        /// input like 03/05 reads as March or May depends on the server setting.
        /// </summary>
        public OutputDate(string date)
        {
            OriginalDate = date;

            if (!string.IsNullOrEmpty(date))
            {
                DateTime outputDate;

                if (DateTime.TryParse(date, out outputDate))
                {
                    // The invariant culture makes '/' in the format a literal slash, not the
                    // culture's date separator, so Split('/') always yields exactly three parts.
                    // The year has four digits, and month and day are zero-padded: month 3 becomes
                    // "03".
                    var inner = outputDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture).Split('/');

                    DateYear = inner[0];
                    DateMonth = inner[1];
                    DateDay = inner[2];
                }
            }
        }

        [JsonProperty("original")]
        public string OriginalDate { get; set; }

        [JsonProperty("year")]
        public string DateYear { get; set; }

        [JsonProperty("month")]
        public string DateMonth { get; set; }

        [JsonProperty("day")]
        public string DateDay { get; set; }
    }

    /// <summary>
    /// Missing keys leave Page and Count at zero. No defaults or range checks are applied in this
    /// class. Count is read from the JSON key "size".
    /// </summary>
    public class RequestList
    {
        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("size")]
        public int Count { get; set; }
    }

    public class RequestSingle
    {
        [JsonRequired]
        [JsonProperty("id")]
        [System.ComponentModel.DataAnnotations.Required]
        public string Id { get; set; }
    }

    /// <summary>
    /// Both bounds are nullable, so a missing "from" or "to" stays null and is not set to a default
    /// DateTime.
    /// </summary>
    public class DateRange
    {
        [JsonProperty("from")]
        public DateTime? StartDate { get; set; }

        [JsonProperty("to")]
        public DateTime? EndDate { get; set; }
    }

    /// <summary>
    /// Count is set separately from Data. It isn't derived from Data, so it can hold a total that
    /// differs from the number of items in Data.
    /// </summary>
    public class Response<T>
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }
    }

    /// <summary>
    /// ImageDomain is read through ConfigManager.SystemSettings by every image URL getter here. The
    /// getters trim its trailing slashes, so it may be configured with or without one.
    /// </summary>
    public class SystemSettings
    {
        public string ImageDomain { get; set; }

        public int DefaultPageSize { get; set; }

        public string FileRoot { get; set; }

        public string NewRule { get; set; }
    }
}
