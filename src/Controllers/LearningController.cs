/*
 * Serves two POST endpoints over the exhibition tables: a filtered, paged list and one full
 * exhibition record. The list endpoint builds a single SQL tail of joins, WHERE and filters step
 * by step. It uses that tail first for a distinct count, then again, with lookup joins in front
 * and grouping, ordering and paging after it, to fetch the page, and finally removes repeated tag
 * descriptions in C#. The detail endpoint loads one exhibition and, only if it exists, runs
 * further queries keyed by the same @Id and reshapes several results into grouped lists. Both
 * endpoints return 400 on any exception.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;

namespace VELLAREX.Controllers
{
    /// <summary>
    /// The @ names in each query match properties of the object passed with it, such as param or an
    /// artwork, so those objects carry the query inputs.
    /// </summary>
    public class LearningController : ApiController
    {
        /// <summary>
        /// Returns a Response whose Count is the total number of distinct matching exhibitions and
        /// whose Data holds only the requested page of them.
        /// </summary>
        [HttpPost]
        [Route("api/learnings")]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<Exhibition>>))]
        public IHttpActionResult GetLearnings(ExhibitionsRequest param)
        {
            try
            {
                // With no language, nothing is queried and the caller gets a 200 with an empty
                // body, not an error.
                if (string.IsNullOrEmpty(param.Language))
                {
                    return Ok();
                }
                Response<List<Exhibition>> response = new Response<List<Exhibition>>();

                // Holds everything after "FROM eExhibition". The count query and the data query
                // share it, so both apply the same filters.
                string whereClause = string.Empty;
                if(param.TagList != null && param.TagList.Count > 0)
                {
                    // The tags are joined with ';' so the @Tags placeholder can be split back into
                    // rows. An exhibition matches when any tag occurs as a substring of ExTagSet,
                    // and each matching tag yields its own row, which is why the count uses
                    // DISTINCT and the data query groups.
                    param.Tags = string.Join(";", param.TagList);
                    whereClause += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON ExTagSet LIKE '%'+TG.value+'%'";
                }

                // A WHERE is always added here, so every later condition can safely begin with
                // AND.
                if (string.IsNullOrWhiteSpace(param.Type))
                {
                    whereClause += " WHERE ExType in ( '002','003') ";
                }
                else
                {
                    whereClause += " WHERE ExType = @Type";
                }

                if (!string.IsNullOrEmpty(param.ExhibitionName))
                {
                    // Only the exact value "TW" searches ExName. Any other language searches
                    // ExNameEn. The % wrapping makes this a contains match.
                    if (param.Language == "TW")
                    {
                        whereClause += @" AND ExName LIKE '%'+@ExhibitionName+'%'";
                    }
                    else
                    {
                        whereClause += @" AND ExNameEn LIKE '%'+@ExhibitionName+'%'";
                    }
                }

                // Only one date filter applies, checked in this order: IsFuture, then IsClosed,
                // then Period. Today's date is embedded as a yyyy-MM-dd literal, so "future" means
                // starting after today and "closed" means ending before today.
                if (param.IsFuture)
                {
                    whereClause += " AND ExDateSt > CONVERT(date, '" + System.DateTime.Now.ToString("yyyy-MM-dd") + "')";
                }
                else if (param.IsClosed)
                {
                    whereClause += " AND ExDateEn < CONVERT(date, '" + System.DateTime.Now.ToString("yyyy-MM-dd") + "')";
                }
                else if (param.Period != null && param.Period.Count > 0)
                {
                    // Each range is an overlap test: an exhibition is kept if it ends on or after
                    // the range start and starts on or before the range end. A missing start or
                    // end drops that half of the test, and the ranges are ORed together.
                    whereClause += " AND (";
                    foreach(DateRange range_ in param.Period)
                    {
                        whereClause += "(";
                        if (range_.StartDate.HasValue)
                        {
                            whereClause += " ExDateEn >= CONVERT(date, '" + range_.StartDate.Value.ToString("yyyy-MM-dd") + "')";
                        }

                        if (range_.EndDate.HasValue)
                        {
                            if (range_.StartDate.HasValue)
                            {
                                whereClause += " AND";
                            }
                            whereClause += " ExDateSt <= CONVERT(date, '" + range_.EndDate.Value.ToString("yyyy-MM-dd") + "')";
                        }
                        whereClause += ") OR";
                    }
                    // Each range ends with ") OR", so the last three characters " OR" are removed
                    // before the group is closed. For two ranges this gives " AND (( ...) OR(
                    // ...))".
                    whereClause = whereClause.Substring(0, whereClause.Length - 3);
                    whereClause += ")";
                }
                // The publish window and the verification flag apply on every path, whatever
                // filters came before.
                whereClause += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and ExVerifyYn = 'Y' ";
                if (!string.IsNullOrEmpty(param.LocationNo))
                {
                    whereClause += " AND ExLocationNo = @LocationNo";
                }

                // A page below 1 becomes the first page, and a count below 1 falls back to the
                // configured default page size.
                if (param.Page < 1)
                {
                    param.Page = 1;
                }

                if (param.Count < 1)
                {
                    param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                }

                // DISTINCT is needed because the tag filter join can return one exhibition several
                // times.
                string sqlClause = @" SELECT COUNT(DISTINCT ExNo) FROM eExhibition";
                response.Count = DBHelper.GetCount(sqlClause + whereClause, param);

                // When nothing matches, the data query is skipped and Data is set to an empty list
                // instead of null.
                if (response.Count > 0)
                {
                    sqlClause = @"SELECT ExNo, ExType, ExListImg, ExMainImg, ExName, ExNameEn, CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn
                                     , ExLocationNo, ExTagSet, ExInfo, ExInfoEn, ExOrder, ExCost, ExShowTimes, BuyLink, @Language as Language
                                     , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn
                                     , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                            FROM eExhibition";
                    // The lookup joins are placed in front of the accumulated tail because joins
                    // must come before the WHERE. CROSS APPLY splits ExTagSet on commas so each
                    // tag can be looked up. The isnull keeps untagged exhibitions: splitting an
                    // empty string still yields one row, while a null input would yield none and
                    // drop the exhibition.
                    whereClause = @" LEFT JOIN eCodeList as ET
                             ON ExType = ET.CodeId AND ET.CodeKey = 'EVT01004'
                             LEFT JOIN eCodeList as L
                             ON ExLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                             CROSS APPLY STRING_SPLIT(isnull(ExTagSet,''),',') AS tags 
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = 'EVT01007'" + whereClause;
                    // Grouping on every selected plain column folds the split-tag rows and the
                    // tag-filter rows back into one row per exhibition, while STRING_AGG collects
                    // the tag descriptions.
                    whereClause += " GROUP BY ExNo, ExType ,ExListImg ,ExMainImg ,ExName ,ExNameEn ,ExDateSt ,ExDateEn\r\n                                     ,ExLocationNo ,ExTagSet ,ExInfo ,ExInfoEn ,ExOrder ,ExCost ,ExShowTimes ,BuyLink, ET.CodeDesc, ET.CodeDescEn, L.CodeDesc, L.CodeDescEn ";
                    whereClause += " ORDER BY ExOrder ASC, ExDateSt DESC";
                    // The offset is derived from page and size. For example, Page 3 with Count 10
                    // skips 20 rows and then fetches 10.
                    whereClause += String.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                    whereClause += String.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);
                    response.Data = DBHelper.GetData<Exhibition>(sqlClause + whereClause, param);
                    // When the tag filter matches several tags, each split tag is aggregated once
                    // per match, so descriptions repeat. This loop keeps the first occurrence of
                    // each, so "A,B,A,B" becomes "A,B".
                    foreach (Exhibition ex in response.Data)
                    {
                        if (!string.IsNullOrWhiteSpace(ex.ExhibitionTagDesc))
                        {
                            string[] tags = ex.ExhibitionTagDesc.Split(',');
                            string tagDesc = "";
                            for (int i = 0; i < tags.Length; i++)
                            {
                                // Both sides are wrapped in commas so only whole entries match.
                                // For example, ",Art," is not found inside ",Modern Art,".
                                if (("," + tagDesc + ",").IndexOf("," + tags[i] + ",") < 0)
                                {
                                    if (tagDesc.Length > 0) tagDesc += ",";
                                    tagDesc += tags[i];
                                }
                                
                            }
                            ex.ExhibitionTagDesc = tagDesc;
                        }

                        // The same de-duplication is applied to the English descriptions.
                        if (!string.IsNullOrWhiteSpace(ex.ExhibitionTagDescEn))
                        {
                            string[] tags = ex.ExhibitionTagDescEn.Split(',');
                            string tagDesc = "";
                            for(int i=0; i<tags.Length; i++)
                            {
                                if (("," + tagDesc + ",").IndexOf("," + tags[i] + ",") < 0)
                                {
                                    if (tagDesc.Length > 0) tagDesc += ",";
                                    tagDesc += tags[i];
                                }                               
                            }
                            ex.ExhibitionTagDescEn = tagDesc;
                        }
                    }
                }
                else
                {
                    response.Data = new List<Exhibition>();
                }

                return Ok(response);
            }
            catch (Exception ex)
            {
                // The exception is discarded, and the caller receives a bare 400.
                return BadRequest();
            }
        }

        /// <summary>
        /// Returns the full exhibition with all related lists. If no exhibition has the given id,
        /// the body is null.
        /// </summary>
        [HttpPost]
        [Route("api/learning")]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(ExhibitionComplete))]
        public IHttpActionResult GetLearning(ExhibitionRequest param)
        {
            // A missing language or id returns a 200 with no body before any query runs.
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }
            try
            {
                // This joins the same type, location and tag lookups as the list query, plus the
                // notice and age lookups. It then groups on every plain column so the split tags
                // collapse into one row.
                string sqlClause = @"SELECT ExNo, ExType, ExListImg, ExMainImg, ExName, ExNameEn, CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn
                            , ExLocationNo, ExTagSet, ExInfo, ExInfoEn, ExOrder, ExCost, ExShowTimes, BuyLink, @Language as Language
                            , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn
                            , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                            , NT.CodeDesc as NoticeDesc, NT.CodeDescEn as NoticeDescEn, TourLink, ExAge, A.CodeDesc as AgeDesc, A.CodeDescEn as AgeDescEn,NumOfJoin
                        FROM eExhibition
                        LEFT JOIN eCodeList as ET
                        ON ExType = ET.CodeId AND ET.CodeKey = 'EVT01004'
                        LEFT JOIN eCodeList as L
                        ON ExLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                        CROSS APPLY STRING_SPLIT(isnull(ExTagSet,''),',') AS tags 
                        LEFT JOIN eCodeList as CT
                        ON tags.VALUE = CT.CodeId AND CT.CodeKey = 'EVT01007'
                        LEFT JOIN eCodeList as NT
                        on NoticeCode = NT.CodeId AND NT.CodeKey = 'EVT01014'
                        LEFT JOIN eCodeList as A
                        ON ExAge = A.CodeId AND A.CodeKey = 'EVT01005'
                        WHERE ExNo = @Id";
                sqlClause += " GROUP BY ExNo, ExType ,ExListImg ,ExMainImg ,ExName ,ExNameEn ,ExDateSt ,ExDateEn\r\n                                     ,ExLocationNo ,ExTagSet ,ExInfo ,ExInfoEn ,ExOrder ,ExCost ,ExShowTimes ,BuyLink, ET.CodeDesc, ET.CodeDescEn, L.CodeDesc, L.CodeDescEn, \r\n                                TourLink,  NT.CodeDesc, NT.CodeDescEn, ExAge, A.CodeDesc, A.CodeDescEn, NumOfJoin ";

                ExhibitionComplete ex = DBHelper.GetSingleData<ExhibitionComplete>(sqlClause, param);

                // The follow-up queries run only for an existing exhibition. Otherwise ex stays
                // null and Ok(null) is returned.
                if ( ex != null)
                {
                    // Only detail sections in the requested language are read, and they are
                    // ordered by sequence and then section type before DataHelper.DetailGrouping
                    // shapes them.
                    sqlClause = "SELECT DataSeq, SectionType, SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    ex.Detail = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(sqlClause, param),param.Language);

                    // Links are not filtered by language. Both name columns come back with the
                    // requested language echoed on each row.
                    sqlClause = "SELECT DataSeq, LinkName, LinkNameEn, LinkUrl, @Language as Language FROM eLinks WHERE EvNo = @Id ORDER BY DataSeq ASC";
                    ex.Links = DBHelper.GetData<EventLink>(sqlClause, param);

                    // One query serves all relation kinds. Types 001 and 002 join an exhibition
                    // row and type 003 joins a media row, so each row has the other side's columns
                    // null. ET and ST use the same lookup on ExType, so type and subtype
                    // descriptions are identical.
                    sqlClause = @"SELECT R.DataSeq as DataSeq, RelateType, R.EvNo, ExType as EvType, ExType as EvSubType, 
ExListImg as EvListImg, ExName as EvName, ExNameEn as EvNameEn, 
CONVERT(varchar, ExDateSt, 120) as EvDateSt, CONVERT(varchar, ExDateEn, 120) as EvDateEn,
ExInfo as EvInfo, ExInfoEn as EvInfoEn, ExOrder EvOrder, ExShowTimes as EvShowTimes, 
ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, 
ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn,
MediaNo, CONVERT(varchar, PublishDate, 120) as PublishDate, MediaOrder, 
MediaTitle, MediaTitleEn, MediaSubtitle, MediaSubtitleEn, MediaUrl, IsYT, MediaImg, 
R.RelateNo, LC.CodeDesc as LocationDesc, LC.CodeDescEn as LocationDescEn
                        FROM eRelation R
                        LEFT JOIN eExhibition EM ON EM.ExNo = R.RelateNo AND R.RelateType IN ('001', '002')
                        LEFT JOIN eCodeList as ET
                        ON ExType = ET.CodeId AND ET.CodeKey = 'EVT01004'
                        LEFT JOIN eCodeList as LC
                        on EM.ExLocationNo = LC.CodeId and LC.CodeKey = 'EVT01003'
                        LEFT JOIN eCodeList as ST
                        ON ExType = ST.CodeId AND ST.CodeKey = 'EVT01004'
                        LEFT JOIN eMedia ME ON ME.MediaNo = R.RelateNo AND R.RelateType = '003'
                        WHERE R.EvNo = @Id ORDER BY DataSeq ASC, RelateType ASC";
                    List<DBRelation> relList = DBHelper.GetData<DBRelation>(sqlClause, param);

                    ex.Relations = new List<EventRelation>();
                    // The relation type decides which single payload is filled. Rows of any other
                    // type are still added, but carry only their sequence and type.
                    foreach (DBRelation dbRel in relList)
                    {
                        EventRelation eventRel = new EventRelation();
                        eventRel.Sequence = dbRel.Sequence;
                        eventRel.RelateType = dbRel.RelateType;
                        switch (eventRel.RelateType)
                        {
                            case "001":
                                // The location text is chosen by language: "TW" gets the local
                                // description and anything else gets the English one.
                                eventRel.RelateEvent = new MainEvent
                                {
                                    EventId = dbRel.RelateNo,
                                    EventType = dbRel.EventType,
                                    EventTypeDesc = dbRel.EventTypeDesc,
                                    EventTypeDescEn = dbRel.EventTypeDescEn,
                                    Language = param.Language,
                                    EventSubType = dbRel.EventSubType,
                                    EventSubTypeDesc = dbRel.EventSubTypeDesc,
                                    EventSubTypeDescEn = dbRel.EventSubTypeDescEn,
                                    EventListImg = dbRel.EventListImg,
                                    EventName = dbRel.EventName,
                                    EventNameEn = dbRel.EventNameEn,
                                    EventStartDate = dbRel.EventStartDate,
                                    EventEndDate = dbRel.EventEndDate,
                                    EventInfo = dbRel.EventInfo,
                                    EventInfoEn = dbRel.EventInfoEn,
                                    EventOrder = dbRel.EventOrder,
                                    EventShowTimes = dbRel.EventShowTimes,
                                    Location = (param.Language == "TW") ? dbRel.EventLocationDesc : dbRel.EventLocationDescEn
                                };
                                break;
                            case "002":
                                eventRel.RelateMegazine = new MainMegazine
                                {
                                    EventId = dbRel.RelateNo,
                                    EventType = dbRel.EventType,
                                    EventTypeDesc = dbRel.EventTypeDesc,
                                    EventTypeDescEn = dbRel.EventTypeDescEn,
                                    Language = param.Language,
                                    EventListImg = dbRel.EventListImg,
                                    EventName = dbRel.EventName,
                                    EventNameEn = dbRel.EventNameEn,
                                    EventOrder = dbRel.EventOrder,
                                    EventShowTimes = dbRel.EventShowTimes
                                };
                                break;
                            case "003":
                                eventRel.RelateMedia = new MainMedia
                                {
                                    MediaNo = dbRel.MediaNo,
                                    PublishDate = dbRel.PublishDate,
                                    MediaOrder = dbRel.MediaOrder,
                                    Language = param.Language,
                                    MediaTitle = dbRel.MediaTitle,
                                    MediaTitleEn = dbRel.MediaTitleEn,
                                    MediaSubtitle = dbRel.MediaSubtitle,
                                    MediaSubtitleEn = dbRel.MediaSubtitleEn,
                                    MediaUrl = dbRel.MediaUrl,
                                    IsYT = dbRel.IsYT,
                                    MediaImg = dbRel.MediaImg
                                };
                                break;
                            default:
                                break;
                        }
                        ex.Relations.Add(eventRel);
                    }

                    sqlClause = @"SELECT DataSeq, SpType, SpName, SpLogo, @Language as Language, T.CodeDesc as SponsorTypeDesc, T.CodeDescEn as SponsorTypeDescEn
                        FROM eSponsor
                        LEFT JOIN eCodeList as T
                        ON SpType = T.CodeId AND T.CodeKey = 'EVT01010'
                        WHERE EvNo = @Id ORDER BY SpType ASC, DataSeq ASC";
                    // Sponsors are grouped by type in ascending code order. For example, types
                    // 001, 001 and 003 give a 001 group of two and a 003 group of one, and the
                    // loop stops at i = 3 once all three are placed.
                    List<EventSponsor> sponsors = DBHelper.GetData<EventSponsor>(sqlClause, param);
                    if (sponsors.Count > 0)
                    {
                        int ctr = 0;
                        List<SponsorTrans> trans = new List<SponsorTrans>();
                        // i is padded to three digits, so codes "001" through "098" are tried. ctr
                        // counts the sponsors placed so far and ends the loop early once every
                        // sponsor has a group.
                        for (int i = 1; i < 99; i++)
                        {
                            List<SponsorData> lst = new List<SponsorData>();
                            string sponsorType ="";
                            foreach (EventSponsor sponsor in sponsors)
                            {
                                if (sponsor.SponsorType == i.ToString().PadLeft(3,'0'))
                                {
                                    SponsorData data = new SponsorData
                                    {
                                        DataSeq = sponsor.Sequence,
                                        SponsorName = sponsor.SponsorName,
                                        SponsorLogo = sponsor.OutputLogo
                                    };
                                    // The group label comes from the matching sponsors. If several
                                    // match, the last one's description is used.
                                    sponsorType = sponsor.OutputSponsorTypeDesc;
                                    lst.Add(data);
                                    ctr++;
                                }
                            }
                            if(lst.Count > 0)
                            {
                                trans.Add(new SponsorTrans
                                {
                                    SponsorType = sponsorType,
                                    data = lst
                                });
                            }

                            if (ctr >= sponsors.Count)
                            {
                                break;
                            }
                        }
                        ex.Sponsors = trans;
                    }
                    else
                    {
                        ex.Sponsors = new List<SponsorTrans>();
                    }
                    //media                    
                    sqlClause = @" select @Language as Language, DataSeq, MediaUrl, MediaImg, MediaTitle, MediaTitleEn 
                             from eExMedia where ExNo = @Id order by DataSeq";
                    // Media rows are returned as stored, ordered by sequence, with the requested
                    // language echoed on each row.
                    ex.Media= DBHelper.GetData<ExhibitionMedia>(sqlClause, param);

                    //pubilication
                    sqlClause = @" select @Language as Language, DataSeq, pTitle, pTitleEn, pSubTitle, pSubTitleEn, pUrl, pImg 
                             from eExPublication where ExNo = @Id order by DataSeq";
                    // Publications are loaded the same way as media.
                    ex.Publications = DBHelper.GetData<ExhibitionPublication>(sqlClause, param);

                    //artlist
                    sqlClause = @" select a.ExVaType, b.CodeDesc, b.CodeDescEn, a.DataSeq, a.VaNo, c.VA_AuthCH as VaNAme, c.VA_AuthEN as VaNameEn
                            from eArtList a
                            left join eCodeList b on b.CodeKey = 'EVT01016' and b.CodeId = a.ExVaType
                            left join cVarArt c on c.VA_No = a.VaNo
                            where 1=1 and a.ExNo = @Id
                            order by a.ExVaType, a.DataSeq ";

                    // Artists are grouped by ExVaType with the same padded-code loop and early
                    // stop as sponsors. Artist names and group labels are picked by language, "TW"
                    // versus any other value.
                    List<ArtistTmp> artists = DBHelper.GetData<ArtistTmp>(sqlClause, param);
                    if (artists.Count > 0)
                    {
                        int ctr = 0;
                        List<ExArtlist> exList = new List<ExArtlist>();
                        for (int i = 1; i < 99; i++)
                        {
                            string exType = "";
                            List<Artists> lst = new List<Artists>();

                            foreach (ArtistTmp art in artists)
                            {
                                if (art.ExVaType == i.ToString().PadLeft(3, '0'))
                                {

                                    Artists it = new Artists();
                                    it.VaNo = art.VaNo;
                                    it.VaName = (param.Language == "TW") ? art.VaName : art.VaNameEn;
                                    exType = (param.Language == "TW") ? art.CodeDesc : art.CodeDescEn;
                                    lst.Add(it);
                                    ctr++;
                                }
                            }
                            if (lst.Count > 0)
                            {
                                exList.Add(new ExArtlist
                                {
                                    ExVaType = exType,
                                    Artists = lst
                                });
                            }

                            if (ctr >= artists.Count)
                            {
                                break;
                            }

                        }
                        ex.Artlist = exList;
                    }
                    else
                    {
                        ex.Artlist = new List<ExArtlist>();
                    }

                    sqlClause = @" select @Language as Language,
                            ExNo, AwSeq, AwName, AwNameEn, Author, AuthorEn, Years, Mate, MateEn, Spec, SpecEn, Credit, CreditEn
                            from eArtwork where ExNo = @Id ";

                    List<ExArtwork> artworks = DBHelper.GetData<ExArtwork>(sqlClause, param);

                    // Each artwork runs its own image query, with the artwork itself as the
                    // parameter source, so @ExNo and @AwSeq come from its own fields.
                    foreach (ExArtwork art in artworks)
                    {
                        art.images = new List<string>();
                        sqlClause = @" select AwImg from eArtworkImg where ExNo = @ExNo and AwSeq = @AwSeq order by DataSeq ";
                        List<string> images = DBHelper.GetData<string>(sqlClause, art);
                        foreach(string image in images)
                        {
                            if (!string.IsNullOrWhiteSpace(image))
                            {
                                // Blank image names are skipped. Trimming the domain's trailing
                                // slash means exactly one slash joins it to the image name, and a
                                // version query string is appended to every URL.
                                art.images.Add(ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + image + $"?v={DataHelper.GetVersion()}");
                            }
                        }
                    }

                    ex.Artwork = artworks;

                    // Download
                    sqlClause = @" select @Language as Language, DataSeq, FileName, FileNameEn, FileUrl from efileDownload where EvNo = @Id order by DataSeq ";

                    ex.downloads = DBHelper.GetData<Downloads>(sqlClause, param);
                    // The file type is derived from the text after the last dot, uppercased. A
                    // blank URL or one with no dot leaves FileType unset.
                    foreach(Downloads d in ex.downloads)
                    {
                        if (!string.IsNullOrWhiteSpace(d.FileUrl))
                        {
                            int pos = d.FileUrl.LastIndexOf('.');
                            if (pos >= 0)
                            {
                                string fileExt = d.FileUrl.Substring(pos + 1).ToUpper();
                                // WAV, AAC or any extension starting with M is treated as media.
                                // For example, "clip.mp4" gives "MP4", which is Media, while
                                // "guide.pdf" gives "PDF", which is Document.
                                if (fileExt == "WAV" || fileExt == "AAC" || fileExt.StartsWith("M"))
                                {
                                    d.FileType = "Media";
                                }
                                else
                                {
                                    d.FileType = "Document";
                                }
                            }
                        }
                    }
                }

                // This returns ex even when it is null, so a missing exhibition yields a 200 with
                // an empty body.
                return Ok(ex);
            }
            catch (Exception ex)
            {
                // The exception is discarded, and the caller receives a bare 400.
                return BadRequest();
            }
        }
    }
}
