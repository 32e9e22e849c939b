/*
 * Answers two POST endpoints that read event listings and one event's full record from SQL Server
 * through DBHelper. Each builds SQL text in code and passes the request object along with SQL that
 * names its properties as @ parameters. The listing action branches on the request's type code:
 * media alone, themes followed by media, and three event-table branches that differ in their date
 * defaults, period test and publication rule. Each listing first counts distinct matching keys
 * with the filter text, then, only if that count is positive, extends the same text with grouping,
 * ordering and OFFSET/FETCH paging, fetches one page and post-processes tag descriptions in
 * memory. The detail action loads one event by id and, if found, fills detail sections, links,
 * relations, grouped sponsors, images, downloads and media with further queries keyed by the same
 * id.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using static VELLAREX.Helper.DBHelper;

namespace VELLAREX.Controllers
{
    /// <summary>
    /// Web API controller with no fields, so nothing is shared between requests; each call builds
    /// its own SQL strings and response objects.
    /// </summary>
    public class EventController : ApiController
    {
        /// <summary>
        /// Returns one page of listing entries in a Response whose Count is the total number of
        /// matching distinct keys (for type "002", themes plus media) and whose Data is the page. A
        /// missing Language or Type gives an empty 200 with no body. With no request body, param is
        /// null, the first property read throws, and the catch at the end answers BadRequest,
        /// unlike GetEvent, which answers Ok. Page and Count are corrected on param itself, so
        /// later code in the same request sees the corrected values.
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<Event>>))]
        [Route("api/events")]
        public IHttpActionResult GetEvents(EventsRequest param)
        {
            try
            {
                if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Type))
                {
                    return Ok();
                }

                // Media-only branch: reads eMedia and renames its columns to the event column
                // names so the rows bind to the same Event type as the event-table branches.
                if(param.Type=="003")  //共筆分享媒體
                {
                    Response<List<Event>> response = new Response<List<Event>>();
                    string whereSql = string.Empty;
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        // The request tags are joined with ';' into Tags for STRING_SPLIT; e.g.
                        // TagList ["05","12"] gives "05;12". The JOIN keeps a row for every
                        // requested tag whose text occurs anywhere in EvTagSet, so an entry
                        // matching both tags appears twice, and a tag "1" also matches a set
                        // holding "12". The count uses DISTINCT and the page query groups by key
                        // to fold these copies back to one.
                        param.Tags = string.Join(";", param.TagList);
                        whereSql += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON EvTagSet LIKE '%'+TG.value+'%'";
                    }

                    // WHERE 1=1 lets each later condition begin with AND whichever ones are added,
                    // and it must come after the tag JOIN, because SQL allows no JOIN after WHERE.
                    whereSql += " WHERE 1=1 ";

                    if (!string.IsNullOrEmpty(param.EventName))
                    {
                        // Name search is a contains match: Language "TW" searches the Chinese
                        // title column, any other language value the English one.
                        if (param.Language == "TW")
                        {
                            whereSql += " AND MediaTitle LIKE '%'+@EventName+'%'";
                        }
                        else
                        {
                            whereSql += " AND MediaTitleEn LIKE '%'+@EventName+'%'";
                        }
                    }

                    // Paging values are corrected in place: a Page of 0 or less becomes 1, and a
                    // Count of 0 or less becomes the configured default page size.
                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }

                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }

                    var sqlstr = " SELECT COUNT(DISTINCT MediaNo) FROM eMedia";
                    // The count query uses the filter text before GROUP BY, ORDER BY and paging
                    // are added, so Count is the total over all pages, not the size of this page.
                    response.Count = DBHelper.GetCount((sqlstr + whereSql), param);
                    // With no matches, the page query and tag lookups are skipped and Data is set
                    // to an empty list rather than left null.
                    if (response.Count > 0)
                    {
                        // EvType is fixed to "003", the publish date becomes EvDateSt, and
                        // EvDateEn is computed as the server's current time plus ten days, so each
                        // media row carries an end date later than the query time. The join to
                        // code list key EVT01002 with CodeId '003' is not tied to the row, so
                        // every row gets the same type description.
                        sqlstr = @"	select MediaNo as EvNo, '003' as EvType, null as EvSubType,
									 MediaImg as EvListImg, null as EvMainImg, MediaTitle as EvName, MediaTitleEn as EvNameEn,
									 PublishDate as EvDateSt, GETDATE() + 10 as EvDateEn, null as EvLocation, EvTagSet,
									 MediaSubtitle as EvInfo, MediaSubtitleEn as EvInfoEn,
									 MediaOrder as EvOrder, null as EvAge, null as NumOfJoin,
									 null as EvCost, null as EvShowTimes, MediaUrl as SignUpLink,
									 @Language as Language, a.CodeDesc as TypeDesc, a.CodeDescEn as TypeDescEn									 
									 from eMedia
									 left join eCodeList a on a.CodeKey = 'EVT01002' and a.CodeId = '003' 
                        CROSS APPLY STRING_SPLIT(isnull(EvTagSet,''),',') AS tags
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = 'EVT01006' ";

                        // Grouping on every selected column that comes from a table folds the
                        // copies made by the tag-filter join and the tag split back into one row
                        // per media item, so the OFFSET and FETCH below count items, not joined
                        // rows.
                        whereSql += @" GROUP BY MediaNo, MediaImg , MediaTitle ,MediaTitleEn ,PublishDate 
                                      ,EvTagSet ,MediaSubtitle ,MediaSubtitleEn ,MediaOrder ,MediaUrl, a.CodeDesc, a.CodeDescEn
                                      ";

                        whereSql += " ORDER BY MediaOrder ASC, PublishDate DESC";
                        // OFFSET skips earlier pages: Page 3 with Count 10 gives OFFSET 20 ROWS
                        // FETCH NEXT 10 ROWS ONLY, i.e. rows 21 to 30 in MediaOrder order, newest
                        // publish date first among ties. SQL Server accepts OFFSET only after an
                        // ORDER BY, which is why the ORDER BY is appended just before.
                        whereSql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                        whereSql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                        response.Data = DBHelper.GetData<Event>(sqlstr + whereSql, param);

                        foreach (Event item in response.Data)
                        {
                            // An item whose tag set is blank or exactly "999" gets no tag
                            // descriptions; any other item has descriptions appended from the code
                            // list.
                            if (string.IsNullOrWhiteSpace(item.EventTagSet) || item.EventTagSet == "999")
                            {
                                continue;
                            }
                            else
                            {
                                // whereSql is reused as a scratch string because its filter text
                                // is no longer needed. The EVT01013 code list is read again for
                                // each tagged item, so a page with ten tagged items runs ten
                                // identical lookups.
                                whereSql = " select * from eCodeList where CodeKey = 'EVT01013' ";
                                var appTags = DBHelper.GetData<Code>(whereSql, param);
                                foreach (Code tagItem in appTags)
                                {
                                    // The match is a substring test on the raw tag set, not a
                                    // split on commas: with a set "012,020", codes "012" and "020"
                                    // match, and so would "01" or "2". Each match adds its
                                    // description in the order the code list returned it.
                                    if (item.EventTagSet.Contains(tagItem.CodeID))
                                    {
                                        // A comma is added only when the field already has text,
                                        // so matches A then B give "A,B" with no leading
                                        // separator. The Chinese and English fields are checked
                                        // separately, so a blank description on one side adds no
                                        // comma there until text arrives.
                                        if (!string.IsNullOrWhiteSpace(item.EventTagDesc)) item.EventTagDesc += ",";
                                        if (!string.IsNullOrWhiteSpace(item.EventTagDescEn)) item.EventTagDescEn += ",";
                                        item.EventTagDesc += tagItem.CodeDesc;
                                        item.EventTagDescEn += tagItem.CodeDescEn;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        response.Data = new List<Event>();
                    }

                    return Ok(response);    //印出共筆分享媒體
                }
                else if(param.Type=="002")  //主題策展
                {
                    // 主題策展 -start
                    Response<List<Event>> response = new Response<List<Event>>();

                    // Theme branch: reads eEventMain with EvType = @Type, here "002". As in every
                    // event-table branch, the count and page queries share this filter text.
                    string whereSql = string.Empty;
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        param.Tags = string.Join(";", param.TagList);
                        whereSql += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON EvTagSet LIKE '%'+TG.value+'%'";
                    }

                    // Unlike the media branch, the type condition opens the WHERE clause, so all
                    // later conditions start with AND.
                    whereSql += " WHERE EvType = @Type";
                    if (!string.IsNullOrEmpty(param.SubType))
                    {
                        // The subtype is an exact code match and applies only when the request
                        // gives one.
                        whereSql += " AND EvSubType = @SubType";
                    }

                    if (!string.IsNullOrEmpty(param.EventName))
                    {
                        if (param.Language == "TW")
                        {
                            whereSql += " AND EvName LIKE '%'+@EventName+'%'";
                        }
                        else
                        {
                            whereSql += " AND EvNameEn LIKE '%'+@EventName+'%'";
                        }
                    }
                    // At most one date filter applies, checked in order IsFuture, IsClosed,
                    // Period, then the default. The dates are sent as yyyy-MM-dd text, so IsFuture
                    // keeps entries starting after today and IsClosed those that ended before
                    // today.
                    if(param.IsFuture)
                    {
                        whereSql += " AND EvDateSt > CONVERT(date, '"+DateTime.Now.ToString("yyyy-MM-dd")+"')";
                    }else if(param.IsClosed)
                    {
                        whereSql += " AND EvDateEn < CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                    }
                    else if (param.Period != null && param.Period.Count > 0)
                    {
                        // Each range becomes one parenthesised overlap test, and the ranges are
                        // joined with OR: an entry qualifies if it ends on or after the range
                        // start and starts on or before the range end. With only a start the range
                        // is open toward the future; with only an end it is open toward the past.
                        whereSql += " AND (";
                        foreach (DateRange range in param.Period)
                        {
                            whereSql += "(";
                            if (range.StartDate.HasValue)
                            {
                                whereSql += " EvDateEn >= CONVERT(date, '" + range.StartDate.Value.ToString("yyyy-MM-dd")+"')";
                            }
                            if (range.EndDate.HasValue)
                            {
                                if (range.StartDate.HasValue)
                                {
                                    whereSql += " AND";
                                }
                                whereSql += " EvDateSt <= CONVERT(date, '" + range.EndDate.Value.ToString("yyyy-MM-dd") + "')";
                            }
                            whereSql += ") OR";
                        }
                        // Strips the " OR" (three characters) left after the last range before
                        // closing the group, so " AND ((a) OR(b) OR" becomes " AND ((a) OR(b))". A
                        // range with neither date produces "()", which SQL Server rejects, and the
                        // request then ends in the BadRequest at the end.
                        whereSql = whereSql.Substring(0, whereSql.Length - 3);
                        whereSql += ")";
                    }else if(param.EventName==null)
                    {
                        // Default with no date filter: themes that have already started. The test
                        // is for null, so an EventName of "" skips this default and also adds no
                        // name condition, which lists every date.
                        whereSql += " AND EvDateSt <= getdate() ";
                    }

                    // Applies on top of whichever date filter was chosen: only verified entries
                    // inside their publication window are listed.
                    whereSql += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and VerifyYn = 'Y' ";

                    // Location and age are exact code matches and are added only when the request
                    // sets them.
                    if (!string.IsNullOrEmpty(param.LocationNo))
                    {
                        whereSql += " AND EvLocationNo = @LocationNo";
                    }

                    if (!string.IsNullOrEmpty(param.Age))
                    {
                        whereSql += " AND EvAge = @Age";
                    }

                    if(param.Page<1)
                    {
                        param.Page = 1;
                    }

                    if(param.Count<1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }

                    var sqlstr = " SELECT COUNT(DISTINCT EvNo) FROM eEventMain";
                    // Counts distinct EvNo on eEventMain with only the tag-filter join. The lookup
                    // joins and the tag split exist only in the page query, so they cannot change
                    // this total.
                    response.Count = DBHelper.GetCount((sqlstr + whereSql), param);
                    if (response.Count > 0)
                    {
                        sqlstr = @"SELECT EvNo, EvType, EvSubType, EvListImg, EvMainImg, EvName, EvNameEn, CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn
                                     , EvLocationNo, EvTagSet, EvInfo, EvInfoEn, EvOrder, EvAge, NumOfJoin, EvCost, EvShowTimes, SignUpLink, @Language as Language
                                     , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn
                                     , L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn, A.CodeDesc as AgeDesc, A.CodeDescEn as AgeDescEn
                                     , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                                     , NT.CodeDesc as NoticeDesc, NT.CodeDescEn as NoticeDescEn
                            FROM eEventMain";

                        // The lookup joins are put in front of the filter text so that they come
                        // before the tag-filter JOIN and the WHERE clause; appending them would
                        // put JOINs after WHERE. Subtype names use key EVT01009 when EvType is
                        // "004" and EVT01001 otherwise. Tag names use EVT01013 for "002" and
                        // EVT01006 otherwise, joined once per comma-separated tag so STRING_AGG
                        // can gather them.
                        whereSql = @" LEFT JOIN eCodeList as ET
                             ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'
                             LEFT JOIN eCodeList as ST
                             ON EvSubType = ST.CodeId AND ST.CodeKey = (CASE WHEN EvType = '004' THEN 'EVT01009' ELSE 'EVT01001' END)
                             LEFT JOIN eCodeList as L
                             ON EvLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                             LEFT JOIN eCodeList as NT
                             on NoticeCode = NT.CodeId AND NT.CodeKey = 'EVT01014'
                             LEFT JOIN eCodeList as A
                             ON EvAge = A.CodeId AND A.CodeKey = 'EVT01005'
                             CROSS APPLY STRING_SPLIT(isnull(EvTagSet,''),',') AS tags 
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = (case when EvType = '002' then 'EVT01013' else 'EVT01006' end) " + whereSql;

                        // Every column selected outside STRING_AGG has to be listed here, so a
                        // column added to the SELECT above must also be added here or SQL Server
                        // rejects the query.
                        whereSql += @" GROUP BY EvNo, EvType ,EvSubType ,EvListImg ,EvMainImg ,EvName ,EvNameEn ,EvDateSt ,EvDateEn
                                     ,EvLocationNo ,EvTagSet ,EvInfo ,EvInfoEn ,EvOrder ,EvAge ,NumOfJoin ,EvCost ,EvShowTimes ,SignUpLink, ET.CodeDesc, ET.CodeDescEn
                                     ,ST.CodeDesc, ST.CodeDescEn, L.CodeDesc, L.CodeDescEn, A.CodeDesc, A.CodeDescEn,  NT.CodeDesc, NT.CodeDescEn ";
                        // Rows are ordered by EvOrder ascending, then the latest start first,
                        // which gives OFFSET a stable order.
                        whereSql += " ORDER BY EvOrder ASC, EvDateSt DESC";
                        whereSql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                        whereSql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                        response.Data = DBHelper.GetData<Event>(sqlstr + whereSql, param);

                        foreach (Event item in response.Data)
                        {
                            // The tag-filter join and the tag split multiply rows, so STRING_AGG
                            // can repeat names. This keeps the first occurrence of each, e.g.
                            // "Art,Music,Art" becomes "Art,Music". Whole names are compared,
                            // so "Art Fair,Art" stays as it is.
                            if (!string.IsNullOrWhiteSpace(item.EventTagDesc))
                            {
                                string[] tags = item.EventTagDesc.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    // Wrapping both the list so far and the candidate in commas
                                    // makes the search match whole entries only. The search is
                                    // case-sensitive, so "art" and "Art" both remain.
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDesc = NewTag;
                            }

                            if (!string.IsNullOrWhiteSpace(item.EventTagDescEn))
                            {
                                string[] tags = item.EventTagDescEn.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDescEn = NewTag;
                            }
                        }
                    }
                    else
                    {
                        response.Data = new List<Event>();
                    }
                    // 主題策展 -end

                    // 共筆分享媒體 -start
                    Response<List<Event>> response2 = new Response<List<Event>>();
                    // Media part of the "002" response, built like the "003" branch with the same
                    // corrected page number and size. A page can therefore hold up to Count themes
                    // followed by up to Count media.
                    whereSql = string.Empty;
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        // Tags is set to the same joined value as before, so the @Tags parameter
                        // matches the theme query.
                        param.Tags = string.Join(";", param.TagList);
                        whereSql += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON EvTagSet LIKE '%'+TG.value+'%'";
                    }

                    whereSql += " WHERE 1=1 ";

                    if (!string.IsNullOrEmpty(param.EventName))
                    {
                        if (param.Language == "TW")
                        {
                            whereSql += " AND MediaTitle LIKE '%'+@EventName+'%'";
                        }
                        else
                        {
                            whereSql += " AND MediaTitleEn LIKE '%'+@EventName+'%'";
                        }
                    }

                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }

                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }

                    // sqlstr is reused from the theme part and now counts distinct media under the
                    // media filter, independently of how many themes matched.
                    sqlstr = " SELECT COUNT(DISTINCT MediaNo) FROM eMedia";
                    response2.Count = DBHelper.GetCount((sqlstr + whereSql), param);
                    if (response2.Count > 0)
                    {
                        sqlstr = @"	select MediaNo as EvNo, '003' as EvType, null as EvSubType,
									 MediaImg as EvListImg, null as EvMainImg, MediaTitle as EvName, MediaTitleEn as EvNameEn,
									 PublishDate as EvDateSt, GETDATE() + 10 as EvDateEn, null as EvLocation, EvTagSet,
									 MediaSubtitle as EvInfo, MediaSubtitleEn as EvInfoEn,
									 MediaOrder as EvOrder, null as EvAge, null as NumOfJoin,
									 null as EvCost, null as EvShowTimes, MediaUrl as SignUpLink,
									 @Language as Language, a.CodeDesc as TypeDesc, a.CodeDescEn as TypeDescEn									 
									 from eMedia
									 left join eCodeList a on a.CodeKey = 'EVT01002' and a.CodeId = '003' 
                        CROSS APPLY STRING_SPLIT(isnull(EvTagSet,''),',') AS tags
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = 'EVT01006' ";

                        whereSql += @" GROUP BY MediaNo, MediaImg , MediaTitle ,MediaTitleEn ,PublishDate 
                                      ,EvTagSet ,MediaSubtitle ,MediaSubtitleEn ,MediaOrder ,MediaUrl, a.CodeDesc, a.CodeDescEn
                                      ";

                        whereSql += " ORDER BY MediaOrder ASC, PublishDate DESC";
                        whereSql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                        whereSql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                        response2.Data = DBHelper.GetData<Event>(sqlstr + whereSql, param);

                        // Media rows get tag descriptions from the code list in the same way as in
                        // the "003" branch, substring match and separate comma handling included.
                        foreach (Event item in response2.Data)
                        {
                            if (string.IsNullOrWhiteSpace(item.EventTagSet)||item.EventTagSet=="999")
                            {
                                continue;
                            }
                            else
                            {
                                whereSql = " select * from eCodeList where CodeKey = 'EVT01013' ";
                                var appTags = DBHelper.GetData<Code>(whereSql, param);
                                foreach (Code tagItem in appTags)
                                {
                                    if (item.EventTagSet.Contains(tagItem.CodeID))
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.EventTagDesc)) item.EventTagDesc += ",";
                                        if (!string.IsNullOrWhiteSpace(item.EventTagDescEn)) item.EventTagDescEn += ",";
                                        item.EventTagDesc += tagItem.CodeDesc;
                                        item.EventTagDescEn += tagItem.CodeDescEn;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        response2.Data = new List<Event>();
                    }
                    // 共筆分享媒體 -end

                    if (response2.Count > 0)
                    {
                        // Count becomes the sum of the two totals, and media are appended
                        // after the themes, not interleaved by order.
                        response.Count = response.Count + response2.Count;
                        foreach (Event item in response2.Data)
                        {
                            response.Data.Add(item);
                        }
                    }

                    return Ok(response);    //印出主題策展 + 共筆分享媒體
                }
                // 主題策展 + 共筆分享媒體 -end
                else if(param.Type=="001")  //活動
                {
                    //A.活動 -start
                    Response<List<Event>> response = new Response<List<Event>>();

                    // Event branch, type "001": same structure as the theme branch, but its
                    // default date filter keeps events that have not yet ended.
                    string whereSql = string.Empty;
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        param.Tags = string.Join(";", param.TagList);
                        whereSql += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON EvTagSet LIKE '%'+TG.value+'%'";
                    }

                    whereSql += " WHERE EvType = @Type";
                    if (!string.IsNullOrEmpty(param.SubType))
                    {
                        whereSql += " AND EvSubType = @SubType";
                    }

                    if (!string.IsNullOrEmpty(param.EventName))
                    {
                        if (param.Language == "TW")
                        {
                            whereSql += " AND EvName LIKE '%'+@EventName+'%'";
                        }
                        else
                        {
                            whereSql += " AND EvNameEn LIKE '%'+@EventName+'%'";
                        }
                    }
                    // The same ordered choice of date filter as in the theme branch; Period here
                    // also uses the overlap test.
                    if (param.IsFuture)
                    {
                        whereSql += " AND EvDateSt > CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                    }
                    else if (param.IsClosed)
                    {
                        whereSql += " AND EvDateEn < CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                    }
                    else if (param.Period != null && param.Period.Count > 0)
                    {
                        whereSql += " AND (";
                        foreach (DateRange range in param.Period)
                        {
                            whereSql += "(";
                            if (range.StartDate.HasValue)
                            {
                                whereSql += " EvDateEn >= CONVERT(date, '" + range.StartDate.Value.ToString("yyyy-MM-dd") + "')";
                            }
                            if (range.EndDate.HasValue)
                            {
                                if (range.StartDate.HasValue)
                                {
                                    whereSql += " AND";
                                }
                                whereSql += " EvDateSt <= CONVERT(date, '" + range.EndDate.Value.ToString("yyyy-MM-dd") + "')";
                            }
                            whereSql += ") OR";
                        }
                        whereSql = whereSql.Substring(0, whereSql.Length - 3);
                        whereSql += ")";
                    }
                    else if (param.EventName == null)
                    {
                        // Default with no date filter and a null name: events whose end is now or
                        // later, which includes events that have not started.
                        whereSql += " AND EvDateEn >= getdate() ";
                    }


                    // Type is "001" in this branch, so the else arm applies, checking the
                    // publication window and the verification flag.
                    if (param.Type != null && param.Type == "004")
                    {
                        whereSql += " and PublishYn = 'Y' ";
                    }
                    else
                    {
                        whereSql += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and VerifyYn = 'Y' ";
                    }

                    if (!string.IsNullOrEmpty(param.LocationNo))
                    {
                        whereSql += " AND EvLocationNo = @LocationNo";
                    }

                    if (!string.IsNullOrEmpty(param.Age))
                    {
                        whereSql += " AND EvAge = @Age";
                    }

                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }

                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }

                    var sqlstr = " SELECT COUNT(DISTINCT EvNo) FROM eEventMain";
                    // Counts distinct events under the event filters; Data stays an empty list
                    // when this is zero.
                    response.Count = DBHelper.GetCount((sqlstr + whereSql), param);
                    if (response.Count > 0)
                    {
                        sqlstr = @"SELECT EvNo, EvType, EvSubType, EvListImg, EvMainImg, EvName, EvNameEn, CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn
                                     , EvLocationNo, EvTagSet, EvInfo, EvInfoEn, EvOrder, EvAge, NumOfJoin, EvCost, EvShowTimes, SignUpLink, @Language as Language
                                     , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn
                                     , L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn, A.CodeDesc as AgeDesc, A.CodeDescEn as AgeDescEn
                                     , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                                     , NT.CodeDesc as NoticeDesc, NT.CodeDescEn as NoticeDescEn
                            FROM eEventMain";

                        whereSql = @" LEFT JOIN eCodeList as ET
                             ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'
                             LEFT JOIN eCodeList as ST
                             ON EvSubType = ST.CodeId AND ST.CodeKey = (CASE WHEN EvType = '004' THEN 'EVT01009' ELSE 'EVT01001' END)
                             LEFT JOIN eCodeList as L
                             ON EvLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                             LEFT JOIN eCodeList as NT
                             on NoticeCode = NT.CodeId AND NT.CodeKey = 'EVT01014'
                             LEFT JOIN eCodeList as A
                             ON EvAge = A.CodeId AND A.CodeKey = 'EVT01005'
                             CROSS APPLY STRING_SPLIT(isnull(EvTagSet,''),',') AS tags 
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = (case when EvType = '002' then 'EVT01013' else 'EVT01006' end) " + whereSql;

                        whereSql += @" GROUP BY EvNo, EvType ,EvSubType ,EvListImg ,EvMainImg ,EvName ,EvNameEn ,EvDateSt ,EvDateEn
                                     ,EvLocationNo ,EvTagSet ,EvInfo ,EvInfoEn ,EvOrder ,EvAge ,NumOfJoin ,EvCost ,EvShowTimes ,SignUpLink, ET.CodeDesc, ET.CodeDescEn
                                     ,ST.CodeDesc, ST.CodeDescEn, L.CodeDesc, L.CodeDescEn, A.CodeDesc, A.CodeDescEn,  NT.CodeDesc, NT.CodeDescEn ";

                        whereSql += " ORDER BY EvOrder ASC, EvDateSt DESC";

                        whereSql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                        whereSql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                        response.Data = DBHelper.GetData<Event>(sqlstr + whereSql, param);

                        // Tag descriptions come from STRING_AGG in the query and are reduced to
                        // first occurrences in the same way as in the theme branch.
                        foreach (Event item in response.Data)
                        {
                            if (!string.IsNullOrWhiteSpace(item.EventTagDesc))
                            {
                                string[] tags = item.EventTagDesc.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDesc = NewTag;
                            }

                            if (!string.IsNullOrWhiteSpace(item.EventTagDescEn))
                            {
                                string[] tags = item.EventTagDescEn.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDescEn = NewTag;
                            }
                        }
                    }
                    else
                    {
                        response.Data = new List<Event>();
                    }

                    return Ok(response);
                    //A.活動 -end

                }
                else if(param.Type=="004")   //工作坊+分享會-start
                {
                    // Workshop and sharing-session branch, type "004": differs from the event
                    // branch in its period test, its default date filter and its publication rule.
                    Response<List<Event>> response = new Response<List<Event>>();

                    string whereSql = string.Empty;
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        param.Tags = string.Join(";", param.TagList);
                        whereSql += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON EvTagSet LIKE '%'+TG.value+'%'";
                    }

                    whereSql += " WHERE EvType = @Type";
                    if (!string.IsNullOrEmpty(param.SubType))
                    {
                        whereSql += " AND EvSubType = @SubType";
                    }

                    if (!string.IsNullOrEmpty(param.EventName))
                    {
                        if (param.Language == "TW")
                        {
                            whereSql += " AND EvName LIKE '%'+@EventName+'%'";
                        }
                        else
                        {
                            whereSql += " AND EvNameEn LIKE '%'+@EventName+'%'";
                        }
                    }
                    if (param.IsFuture)
                    {
                        whereSql += " AND EvDateSt > CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                    }
                    else if (param.IsClosed)
                    {
                        whereSql += " AND EvDateEn < CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                    }
                    else if (param.Period != null && param.Period.Count > 0)
                    {
                        whereSql += " AND (";
                        foreach (DateRange range in param.Period)
                        {
                            whereSql += "(";
                            if (range.StartDate.HasValue)
                            {
                                // Here a range tests only the start date: an entry qualifies if it
                                // starts within the range. An entry that started before the range
                                // start but runs into the range is left out, unlike the overlap
                                // test in the other branches.
                                whereSql += " EvDateSt >= CONVERT(date, '" + range.StartDate.Value.ToString("yyyy-MM-dd") + "')";
                            }
                            if (range.EndDate.HasValue)
                            {
                                if (range.StartDate.HasValue)
                                {
                                    whereSql += " AND";
                                }
                                whereSql += " EvDateSt <= CONVERT(date, '" + range.EndDate.Value.ToString("yyyy-MM-dd") + "')";
                            }
                            whereSql += ") OR";
                        }
                        whereSql = whereSql.Substring(0, whereSql.Length - 3);
                        whereSql += ")";
                    }else if(param.EventName==null)
                    {
                        // Default with no date filter and a null name: entries running now, i.e.
                        // started and not yet ended.
                        whereSql += " AND EvDateSt <= getdate() and EvDateEn >= getdate() ";
                    }


                    if (param.Type != null && param.Type == "004")
                    {
                        // With Type "004" only PublishYn is checked; no publication window or
                        // verification flag applies in this branch.
                        whereSql += " and PublishYn = 'Y' ";
                    }
                    else
                    {
                        whereSql += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and VerifyYn = 'Y' ";
                    }

                    if (!string.IsNullOrEmpty(param.LocationNo))
                    {
                        whereSql += " AND EvLocationNo = @LocationNo";
                    }

                    if (!string.IsNullOrEmpty(param.Age))
                    {
                        whereSql += " AND EvAge = @Age";
                    }

                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }

                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }

                    var sqlstr = " SELECT COUNT(DISTINCT EvNo) FROM eEventMain";
                    // The count uses the same type, date and publish conditions as the page query
                    // that follows.
                    response.Count = DBHelper.GetCount((sqlstr + whereSql), param);
                    if (response.Count > 0)
                    {
                        sqlstr = @"SELECT EvNo, EvType, EvSubType, EvListImg, EvMainImg, EvName, EvNameEn, CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn
                                     , EvLocationNo, EvTagSet, EvInfo, EvInfoEn, EvOrder, EvAge, NumOfJoin, EvCost, EvShowTimes, SignUpLink, @Language as Language
                                     , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn
                                     , L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn, A.CodeDesc as AgeDesc, A.CodeDescEn as AgeDescEn
                                     , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                                     , NT.CodeDesc as NoticeDesc, NT.CodeDescEn as NoticeDescEn
                            FROM eEventMain";

                        whereSql = @" LEFT JOIN eCodeList as ET
                             ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'
                             LEFT JOIN eCodeList as ST
                             ON EvSubType = ST.CodeId AND ST.CodeKey = (CASE WHEN EvType = '004' THEN 'EVT01009' ELSE 'EVT01001' END)
                             LEFT JOIN eCodeList as L
                             ON EvLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                             LEFT JOIN eCodeList as NT
                             on NoticeCode = NT.CodeId AND NT.CodeKey = 'EVT01014'
                             LEFT JOIN eCodeList as A
                             ON EvAge = A.CodeId AND A.CodeKey = 'EVT01005'
                             CROSS APPLY STRING_SPLIT(isnull(EvTagSet,''),',') AS tags 
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = (case when EvType = '002' then 'EVT01013' else 'EVT01006' end) " + whereSql;

                        whereSql += @" GROUP BY EvNo, EvType ,EvSubType ,EvListImg ,EvMainImg ,EvName ,EvNameEn ,EvDateSt ,EvDateEn
                                     ,EvLocationNo ,EvTagSet ,EvInfo ,EvInfoEn ,EvOrder ,EvAge ,NumOfJoin ,EvCost ,EvShowTimes ,SignUpLink, ET.CodeDesc, ET.CodeDescEn
                                     ,ST.CodeDesc, ST.CodeDescEn, L.CodeDesc, L.CodeDescEn, A.CodeDesc, A.CodeDescEn,  NT.CodeDesc, NT.CodeDescEn ";

                        whereSql += " ORDER BY EvOrder ASC, EvDateSt DESC";

                        whereSql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                        whereSql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                        // Subtype descriptions for these rows use the EVT01009 code key, because
                        // the CASE in the join picks it for EvType "004".
                        response.Data = DBHelper.GetData<Event>(sqlstr + whereSql, param);

                        foreach (Event item in response.Data)
                        {
                            if (!string.IsNullOrWhiteSpace(item.EventTagDesc))
                            {
                                string[] tags = item.EventTagDesc.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDesc = NewTag;
                            }

                            if (!string.IsNullOrWhiteSpace(item.EventTagDescEn))
                            {
                                string[] tags = item.EventTagDescEn.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDescEn = NewTag;
                            }
                        }
                    }
                    else
                    {
                        response.Data = new List<Event>();
                    }

                    return Ok(response);
                }   //工作坊+分享會-end
                else
                {
                        // Branch for any other type code: overlap test for Period, entries running
                        // now by default, and the publication window with verification.
                        Response<List<Event>> response = new Response<List<Event>>();

                        string whereSql = string.Empty;
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        param.Tags = string.Join(";", param.TagList);
                        whereSql += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON EvTagSet LIKE '%'+TG.value+'%'";
                    }

                    whereSql += " WHERE EvType = @Type";
                    if (!string.IsNullOrEmpty(param.SubType))
                    {
                        whereSql += " AND EvSubType = @SubType";
                    }

                    if (!string.IsNullOrEmpty(param.EventName))
                    {
                        if (param.Language == "TW")
                        {
                            whereSql += " AND EvName LIKE '%'+@EventName+'%'";
                        }
                        else
                        {
                            whereSql += " AND EvNameEn LIKE '%'+@EventName+'%'";
                        }
                    }
                    if (param.IsFuture)
                    {
                        whereSql += " AND EvDateSt > CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                    }
                    else if (param.IsClosed)
                    {
                        whereSql += " AND EvDateEn < CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                    }
                    else if (param.Period != null && param.Period.Count > 0)
                    {
                        whereSql += " AND (";
                        foreach (DateRange range in param.Period)
                        {
                            whereSql += "(";
                            if (range.StartDate.HasValue)
                            {
                                whereSql += " EvDateEn >= CONVERT(date, '" + range.StartDate.Value.ToString("yyyy-MM-dd") + "')";
                            }
                            if (range.EndDate.HasValue)
                            {
                                if (range.StartDate.HasValue)
                                {
                                    whereSql += " AND";
                                }
                                whereSql += " EvDateSt <= CONVERT(date, '" + range.EndDate.Value.ToString("yyyy-MM-dd") + "')";
                            }
                            whereSql += ") OR";
                        }
                        whereSql = whereSql.Substring(0, whereSql.Length - 3);
                        whereSql += ")";
                    }
                    else if (param.EventName == null)
                    {
                        // Default with no date filter and a null name: entries started and not yet
                        // ended at the moment of the query.
                        whereSql += " AND EvDateSt <= getdate() and EvDateEn >= getdate() ";
                    }


                    // Type "004" has its own branch, so here the else arm runs and applies the
                    // publication window and verification flag.
                    if (param.Type != null && param.Type == "004")
                    {
                        whereSql += " and PublishYn = 'Y' ";
                    }
                    else
                    {
                        whereSql += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and VerifyYn = 'Y' ";
                    }

                    if (!string.IsNullOrEmpty(param.LocationNo))
                    {
                        whereSql += " AND EvLocationNo = @LocationNo";
                    }

                    if (!string.IsNullOrEmpty(param.Age))
                    {
                        whereSql += " AND EvAge = @Age";
                    }

                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }

                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }

                    var sqlstr = " SELECT COUNT(DISTINCT EvNo) FROM eEventMain";
                    // If the type code matches no rows, Count is 0 and Data becomes an empty list;
                    // an unknown code is not an error.
                    response.Count = DBHelper.GetCount((sqlstr + whereSql), param);
                    if (response.Count > 0)
                    {
                        sqlstr = @"SELECT EvNo, EvType, EvSubType, EvListImg, EvMainImg, EvName, EvNameEn, CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn
                                     , EvLocationNo, EvTagSet, EvInfo, EvInfoEn, EvOrder, EvAge, NumOfJoin, EvCost, EvShowTimes, SignUpLink, @Language as Language
                                     , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn
                                     , L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn, A.CodeDesc as AgeDesc, A.CodeDescEn as AgeDescEn
                                     , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                                     , NT.CodeDesc as NoticeDesc, NT.CodeDescEn as NoticeDescEn
                            FROM eEventMain";

                        whereSql = @" LEFT JOIN eCodeList as ET
                             ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'
                             LEFT JOIN eCodeList as ST
                             ON EvSubType = ST.CodeId AND ST.CodeKey = (CASE WHEN EvType = '004' THEN 'EVT01009' ELSE 'EVT01001' END)
                             LEFT JOIN eCodeList as L
                             ON EvLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                             LEFT JOIN eCodeList as NT
                             on NoticeCode = NT.CodeId AND NT.CodeKey = 'EVT01014'
                             LEFT JOIN eCodeList as A
                             ON EvAge = A.CodeId AND A.CodeKey = 'EVT01005'
                             CROSS APPLY STRING_SPLIT(isnull(EvTagSet,''),',') AS tags 
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = (case when EvType = '002' then 'EVT01013' else 'EVT01006' end) " + whereSql;

                        whereSql += @" GROUP BY EvNo, EvType ,EvSubType ,EvListImg ,EvMainImg ,EvName ,EvNameEn ,EvDateSt ,EvDateEn
                                     ,EvLocationNo ,EvTagSet ,EvInfo ,EvInfoEn ,EvOrder ,EvAge ,NumOfJoin ,EvCost ,EvShowTimes ,SignUpLink, ET.CodeDesc, ET.CodeDescEn
                                     ,ST.CodeDesc, ST.CodeDescEn, L.CodeDesc, L.CodeDescEn, A.CodeDesc, A.CodeDescEn,  NT.CodeDesc, NT.CodeDescEn ";

                        whereSql += " ORDER BY EvOrder ASC, EvDateSt DESC";

                        whereSql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                        whereSql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                        response.Data = DBHelper.GetData<Event>(sqlstr + whereSql, param);

                        foreach (Event item in response.Data)
                        {
                            if (!string.IsNullOrWhiteSpace(item.EventTagDesc))
                            {
                                string[] tags = item.EventTagDesc.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDesc = NewTag;
                            }

                            if (!string.IsNullOrWhiteSpace(item.EventTagDescEn))
                            {
                                string[] tags = item.EventTagDescEn.Split(',');
                                string NewTag = "";
                                for (int i = 0; i < tags.Length; i++)
                                {
                                    if (("," + NewTag + ",").IndexOf("," + tags[i] + ",") < 0)
                                    {
                                        if (NewTag.Length > 0) NewTag += ",";
                                        NewTag += tags[i];
                                    }
                                }
                                item.EventTagDescEn = NewTag;
                            }
                        }
                    }
                    else
                    {
                        response.Data = new List<Event>();
                    }

                    return Ok(response);
                }

            }
            catch (Exception)
            {
                // The exception is discarded and the client gets a 400 with no body, whether the
                // failure came from building the SQL, the database or a null request.
                return BadRequest();
            }
            
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(EventComplete))]
        [Route("api/event")]
        public IHttpActionResult GetEvent(EventRequest param)
        {
            // Language and Id are both required; without them, or without a body, the call
            // returns an empty success rather than an error.
            if (string.IsNullOrEmpty(param?.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }

            try
            {
                // The same columns and lookup joins as the listing queries, for one EvNo. The
                // GROUP BY below folds the rows made by the tag split into a single row with
                // aggregated tag descriptions.
                var sqlStr = @"SELECT EvNo, EvType, EvSubType, EvListImg, EvMainImg, EvName, EvNameEn, CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn
                             , EvLocationNo, EvTagSet, EvInfo, EvInfoEn, EvOrder, EvAge, NumOfJoin, EvCost, EvShowTimes, SignUpLink, @Language as Language
                             , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn
                             , L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn, A.CodeDesc as AgeDesc, A.CodeDescEn as AgeDescEn
                             , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                             , NT.CodeDesc as NoticeDesc, NT.CodeDescEn as NoticeDescEn
                        FROM eEventMain
                        LEFT JOIN eCodeList as ET
                        ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'
                        LEFT JOIN eCodeList as ST
                        ON EvSubType = ST.CodeId AND ST.CodeKey = (CASE WHEN EvType = '004' THEN 'EVT01009' ELSE 'EVT01001' END)
                        LEFT JOIN eCodeList as L
                        ON EvLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                        LEFT JOIN eCodeList as A
                        ON EvAge = A.CodeId AND A.CodeKey = 'EVT01005'
                        CROSS APPLY STRING_SPLIT(isnull(EvTagSet,''),',') AS tags 
                        LEFT JOIN eCodeList as CT
                        ON tags.VALUE = CT.CodeId AND CT.CodeKey = (case when EvType = '002' then 'EVT01013' else 'EVT01006' end)
                             LEFT JOIN eCodeList as NT
                             on NoticeCode = NT.CodeId AND NT.CodeKey = 'EVT01014'
                        WHERE EvNo = @Id";

                sqlStr += @" GROUP BY EvNo, EvType ,EvSubType ,EvListImg ,EvMainImg ,EvName ,EvNameEn ,EvDateSt ,EvDateEn
                                     ,EvLocationNo ,EvTagSet ,EvInfo ,EvInfoEn ,EvOrder ,EvAge ,NumOfJoin ,EvCost ,EvShowTimes ,SignUpLink, ET.CodeDesc, ET.CodeDescEn
                                     ,ST.CodeDesc, ST.CodeDescEn, L.CodeDesc, L.CodeDescEn, A.CodeDesc, A.CodeDescEn,  NT.CodeDesc, NT.CodeDescEn  ";

                // If this returns null, the block below is skipped and the action returns Ok with
                // null content.
                var response = DBHelper.GetSingleData<EventComplete>(sqlStr, param);

                if (response != null)
                {
                    sqlStr = "SELECT DataSeq, SectionType, SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    // Detail sections are filtered by both id and language and ordered by DataSeq,
                    // then SectionType, before DataHelper.DetailGrouping builds the Detail value
                    // from them and the language.
                    response.Detail = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(sqlStr, param), param.Language);

                    // Links are not filtered by language; both name columns come back, and the
                    // requested language travels with each row.
                    sqlStr = "SELECT DataSeq, LinkName, LinkNameEn, LinkUrl, @Language as Language FROM eLinks WHERE EvNo = @Id ORDER BY DataSeq ASC";
                    response.Links = DBHelper.GetData<EventLink>(sqlStr, param);

                    // Each relation row joins eEventMain only when RelateType is "001" or "002"
                    // and eMedia only when it is "003", so on any row the other side's columns are
                    // null. RelateNo holds the related item's key in both cases.
                    sqlStr = @"SELECT R.DataSeq as DataSeq, RelateType, R.EvNo, EvType, EvSubType, EvListImg, EvName, EvNameEn, CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn, SignUpLink,
                               EvInfo, EvInfoEn, EvOrder, EvShowTimes, ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn,
                               MediaNo, CONVERT(varchar, PublishDate, 120) as PublishDate, MediaOrder, MediaTitle, MediaTitleEn, MediaSubtitle, MediaSubtitleEn, MediaUrl, IsYT, MediaImg, EM.SignUpLink, R.RelateNo
                               , LC.CodeDesc as LocationDesc, LC.CodeDescEn as LocationDescEn

                        FROM eRelation R
                        LEFT JOIN eEventMain EM ON EM.EvNo = R.RelateNo AND R.RelateType IN ('001', '002')
                        LEFT JOIN eCodeList as ET
                        ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'
                        LEFT JOIN eCodeList as ST
                        ON EvSubType = ST.CodeId AND ST.CodeKey = (CASE WHEN EvType = '004' THEN 'EVT01009' ELSE 'EVT01001' END)
                        LEFT JOIN eMedia ME ON ME.MediaNo = R.RelateNo AND R.RelateType = '003'
                        LEFT JOIN eCodeList as LC
                        on EM.EvLocationNo = LC.CodeId and LC.CodeKey = 'EVT01003'

                        WHERE R.EvNo = @Id ORDER BY DataSeq ASC, RelateType ASC";

                    List<DBRelation> dBRelations = DBHelper.GetData<DBRelation>(sqlStr, param);

                    // Relations is always a list, empty when the event has no relation rows.
                    response.Relations = new List<EventRelation>();  //主題策展的相關活動 

                    foreach (DBRelation item in dBRelations)
                    {
                        EventRelation relation = new EventRelation();
                        relation.Sequence = item.Sequence;
                        relation.RelateType = item.RelateType;

                        // The switch fills at most one of RelateEvent, RelateMegazine or
                        // RelateMedia from the relation type. A row with any other type is still
                        // added, with only its sequence and type set.
                        switch (relation.RelateType)
                        {
                            case "001": //活動
                                // The related event's location text follows the request: Language
                                // "TW" takes the Chinese location description, any other value the
                                // English one.
                                relation.RelateEvent = new MainEvent()
                                {
                                    EventId = item.RelateNo,
                                    EventType = item.EventType,
                                    EventTypeDesc = item.EventTypeDesc,
                                    EventTypeDescEn = item.EventTypeDescEn,
                                    Language = param.Language,
                                    EventSubType = item.EventSubType,
                                    EventSubTypeDesc = item.EventSubTypeDesc,
                                    EventSubTypeDescEn = item.EventSubTypeDescEn,
                                    EventListImg = item.EventListImg,
                                    EventName = item.EventName,
                                    EventNameEn = item.EventNameEn,
                                    EventStartDate = item.EventStartDate,
                                    EventEndDate = item.EventEndDate,
                                    EventInfo = item.EventInfo,
                                    EventInfoEn = item.EventInfoEn,
                                    EventOrder = item.EventOrder,
                                    EventShowTimes = item.EventShowTimes,
                                    SignUpLink = item.SignUpLink,
                                    Location = (param.Language == "TW" ? item.EventLocationDesc : item.EventLocationDescEn)
                                };
                                break;
                            case "002": //策展
                                // A related theme carries only its type, list image, names, order
                                // and show times, with no subtype, dates, info or sign-up link.
                                relation.RelateMegazine = new MainMegazine()
                                {
                                    EventId = item.RelateNo,
                                    EventType = item.EventType,
                                    EventTypeDesc = item.EventTypeDesc,
                                    EventTypeDescEn = item.EventTypeDescEn,
                                    Language = param.Language,
                                    EventListImg = item.EventListImg,
                                    EventName = item.EventName,
                                    EventNameEn = item.EventNameEn,
                                    EventOrder = item.EventOrder,
                                    EventShowTimes = item.EventShowTimes
                                };
                                break;
                            case "003": //媒體
                                // A related media item is built from the eMedia columns only,
                                // since the event columns are null for type "003".
                                relation.RelateMedia = new MainMedia()
                                {
                                    MediaNo = item.MediaNo,
                                    PublishDate = item.PublishDate,
                                    MediaOrder = item.MediaOrder,
                                    Language = param.Language,
                                    MediaTitle = item.MediaTitle,
                                    MediaTitleEn = item.MediaTitleEn,
                                    MediaSubtitle = item.MediaSubtitle,
                                    MediaSubtitleEn = item.MediaSubtitleEn,
                                    MediaUrl = item.MediaUrl,
                                    IsYT = item.IsYT,
                                    MediaImg = item.MediaImg
                                };
                                break;
                            default:
                                break;
                        }

                        response.Relations.Add(relation);
                    }

                    // Sponsors come ordered by type, then sequence, so the members of each group
                    // below keep their DataSeq order.
                    sqlStr = @"SELECT DataSeq, SpType, SpName, SpLogo, @Language as Language, T.CodeDesc as SponsorTypeDesc, T.CodeDescEn as SponsorTypeDescEn
                        FROM eSponsor
                        LEFT JOIN eCodeList as T
                        ON SpType = T.CodeId AND T.CodeKey = 'EVT01010'
                        WHERE EvNo = @Id ORDER BY SpType ASC, DataSeq ASC";

                    var eventSponsors = DBHelper.GetData<EventSponsor>(sqlStr, param);
                    if (eventSponsors.Count > 0)
                    {
                        int count = 0;
                        List<SponsorTrans> trans = new List<SponsorTrans>();
                        // Groups sponsors by type code "001" to "098", made by zero-padding i to
                        // three digits. Each pass collects the sponsors with that code, and the
                        // loop stops once all have been placed. E.g. types 001, 001, 003: pass 1
                        // takes two (count 2), pass 2 finds none and adds no group, pass 3 takes
                        // one and count reaches 3. A sponsor whose type lies outside that range is
                        // never placed, so all 98 passes run.
                        for (int i = 1; i < 99; i++)
                        {
                            var sponsorData = new List<SponsorData>();
                            string SponsorTypeDesc = "";
                            foreach (EventSponsor sponsor in eventSponsors)
                            {
                                if (sponsor.SponsorType == i.ToString().PadLeft(3, '0'))
                                {
                                    SponsorData data = new SponsorData()
                                    {
                                        DataSeq = sponsor.Sequence,
                                        SponsorName = sponsor.SponsorName,
                                        SponsorLogo = sponsor.OutputLogo
                                    };
                                    // The group heading is the type description of the last
                                    // sponsor matched in this pass. All of them share one type
                                    // code and take the description from the same join, so they
                                    // carry the same text.
                                    SponsorTypeDesc = sponsor.OutputSponsorTypeDesc;
                                    sponsorData.Add(data);
                                    count++;
                                }
                            }

                            if (sponsorData.Count > 0)
                            {
                                trans.Add(new SponsorTrans()
                                {
                                    SponsorType = SponsorTypeDesc,
                                    data = sponsorData
                                });
                            }

                            if (count >= eventSponsors.Count)
                            {
                                break;
                            }
                        }
                        response.Sponsors = trans;
                    }
                    else
                    {
                        // Sponsors is an empty list rather than null when the event has none.
                        response.Sponsors = new List<SponsorTrans>();
                    }

                    sqlStr = @" select DataSeq, EvImg from eEventImg where EvNo = @Id order by DataSeq ";
                    // Images and downloads are returned in DataSeq order.
                    response.images = DBHelper.GetData<EventImages>(sqlStr, param);

                    sqlStr = @" select @Language as Language, DataSeq, FileName, FileNameEn, FileUrl from efileDownload where EvNo = @Id order by DataSeq ";
                    response.downloads = DBHelper.GetData<Downloads>(sqlStr, param);

                    // 聲音檔 (目前是用Document，由於FileType會造成前端判斷有誤，先手動判斷並修改)
                    foreach (var item in response.downloads)
                    {
                        if (!string.IsNullOrWhiteSpace(item.FileUrl))
                        {
                            // The type is read from the text after the last dot of the URL,
                            // upper-cased: WAV, AAC, or anything starting with M, such as MP3 or
                            // M4A, becomes "Media"; anything else becomes "Document". A URL that
                            // is blank or has no dot keeps the FileType it was loaded with. The
                            // last dot may lie outside the file name: for a URL ending ".../a.b/c"
                            // the text is "B/C", so the result is "Document".
                            int pos = item.FileUrl.LastIndexOf('.');
                            if (pos >= 0)
                            {
                                string val = item.FileUrl.Substring(pos + 1).ToUpper();
                                if (val == "WAV" || val == "AAC" || val.StartsWith("M"))
                                {
                                    item.FileType = "Media";
                                }
                                else
                                {
                                    item.FileType = "Document";
                                }
                            }
                        }
                    }

                    sqlStr = @" select @Language as Language, DataSeq, MediaUrl, MediaImg, MediaTitle, MediaTitleEn 
                             from eExMedia where ExNo = @Id order by DataSeq";
                    // Media attached to the event are read from eExMedia, matched on ExNo against
                    // the same id.
                    response.Media = DBHelper.GetData<ExhibitionMedia>(sqlStr, param);
                }

                return Ok(response);
            }
            catch (Exception)
            {
                // Any failure in any of these queries discards the partly built record and returns
                // a bare 400.
                return BadRequest();
            }
        }
    }
}
