/*
 * Serves two POST endpoints over exhibition data: a filtered, paged list and one detailed record.
 * The list action builds a SQL filter string step by step from the request. It runs that filter
 * once behind a COUNT to get the total, then behind a joined, grouped SELECT with OFFSET/FETCH
 * paging, and finally removes repeated tag descriptions in memory. The detail action loads one
 * exhibition by id and, only when found, runs further queries for body sections, links, related
 * items, sponsors, media, publications, artists, artworks with images, and downloads, attaching
 * each result to the returned object. Both actions pass the request object to DBHelper as the
 * parameter source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using VELLAREX.Models;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using VELLAREX.Helper;
using VELLAREX.BLL;


namespace VELLAREX.Controllers
{
    /// <summary>
    /// Keeps no fields, so each request builds its queries from scratch with nothing shared between
    /// calls.
    /// </summary>
    public class ExhibitionController : ApiController
    {
        /// <summary>
        /// 2.2美術資料展覽清單 #37
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<Models.Exhibition>>))]
        [Route("api/exhibitions")]
        public IHttpActionResult GetExhibitions(ExhibitionsRequest param)
        {
            // The database calls sit inside this try, so an exception from any of them ends in the
            // BadRequest of the catch below.
            try
            {
                // Language is required; without it the action returns 200 with no body rather than
                // a Response object.
                if (string.IsNullOrEmpty(param.Language))
                {
                    return Ok();
                }

                var ret = new Response<List<Models.Exhibition>>();
                // strSql holds only what follows "FROM eExhibition" (joins, WHERE and filters). It
                // is later prefixed once with the COUNT select and once with the full select, so
                // the count and the page use the same conditions.
                string strSql = string.Empty;
                if (param.TagList != null && param.TagList.Count > 0)
                {
                    // The list is flattened into the Tags property because the query reads @Tags
                    // from the param object; for example TagList ["A","B"] becomes "A;B", which
                    // STRING_SPLIT turns back into two rows.
                    param.Tags = string.Join(";", param.TagList);
                    // The match is a substring LIKE against ExTagSet, and the join gives one row
                    // per matching tag, so an exhibition matching two requested tags appears twice
                    // until COUNT(DISTINCT) or the later GROUP BY folds it back.
                    strSql += @" JOIN STRING_SPLIT(@Tags, ';') AS TG
                              ON ExTagSet LIKE '%'+TG.value+'%'";
                }

                // A WHERE is always emitted at this point, which is why every later condition can
                // begin with AND.
                if (string.IsNullOrWhiteSpace(param.Type)) //不限類別則取預設類別
                    strSql += " WHERE ExType in ( '001','004','005') ";
                else
                    strSql += " WHERE ExType = @Type";

                //依名稱
                if (!string.IsNullOrEmpty(param.ExhibitionName))
                {
                    // Any language other than "TW" searches the English name column instead.
                    if (param.Language == "TW")
                        strSql += " AND ExName LIKE '%'+@ExhibitionName+'%'";
                    else
                        strSql += " AND ExNameEn LIKE '%'+@ExhibitionName+'%'";
                }
                //展期
                if (param.IsFuture)
                {
                    //未來展
                    strSql += " AND ExDateSt > CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                }
                else if (param.IsClosed)
                {
                    //已結束展
                    strSql += " AND ExDateEn < CONVERT(date, '" + DateTime.Now.ToString("yyyy-MM-dd") + "')";
                }
                else if(param.Period !=null && param.Period.Count>0)
                {
                    // Only one date mode applies: IsFuture takes precedence over IsClosed, which
                    // takes precedence over Period. The first two compare against today's date
                    // from the server clock. The periods are ORed together inside one
                    // parenthesised group.
                    strSql += " AND (";
                    // Each period is an overlap test: an exhibition qualifies when it ends on or
                    // after StartDate and starts on or before EndDate. So a period from the 10th
                    // to the 20th matches an exhibition running from the 1st to the 12th.
                    foreach(var date in param.Period)
                    {
                        
                        strSql += "(";
                        // A missing StartDate leaves that side of the range open.
                        if (date.StartDate.HasValue)
                        {
                            strSql += " ExDateEn >= CONVERT(date, '" + date.StartDate.Value.ToString("yyyy-MM-dd") + "')";
                        }
                        if (date.EndDate.HasValue)
                        {
                            // AND is written only when both bounds exist, so a single bound gives
                            // one plain comparison.
                            if(date.StartDate.HasValue) strSql += " AND";
                            strSql += " ExDateSt <= CONVERT(date, '" + date.EndDate.Value.ToString("yyyy-MM-dd") + "')";
                        }
                        // Every period, including the last, is followed by " OR", which is trimmed
                        // after the loop.
                        strSql += ") OR";
                    }
                    // Cuts the three characters of the trailing " OR"; for example " AND ((a)
                    // OR(b) OR" becomes " AND ((a) OR(b)" and the next line closes the group.
                    strSql = strSql.Substring(0, strSql.Length - 3);
                    strSql += ")";
                }
                //沒有帶入條件時，預設取當天檔期的資料,避免輸入不存在的關鍵字會產生上述條件
                else if (param.ExhibitionName == null && (param.Type == null || param.Type == "001"))
                {
                    // Reached only when no date mode was chosen, the name is null and Type is null
                    // or "001". The list then shows only exhibitions running today. An
                    // empty-string name or a blank but non-null Type skips this default.
                    strSql += " AND ExDateSt <= getdate() and ExDateEn >= getdate() ";
                }
                // Added in every case: only rows marked 'Y' in ExVerifyYn and inside their publish
                // window are listed.
                strSql += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and ExVerifyYn = 'Y' ";

                //依照所在館所讀取
                if (!string.IsNullOrEmpty(param.LocationNo))
                    strSql += " AND ExLocationNo = @LocationNo";

                // Page and Count are normalised before either query runs; the OFFSET arithmetic
                // below needs both to be at least 1.
                if (param.Page < 1)
                    param.Page = 1;

                // A Count below 1 falls back to the configured default page size.
                if (param.Count < 1)
                    param.Count = BLL.ConfigManager.SystemSettings.DefaultPageSize;

                // DISTINCT keeps the total right when the tag join repeats an exhibition.
                string strSelect = @" SELECT COUNT(DISTINCT ExNo) FROM eExhibition";
                // The total covers every match, not just the requested page.
                ret.Count = DBHelper.GetCount(strSelect + strSql, param);

                // The heavier select with lookups and paging runs only when something matched.
                if (ret.Count > 0)
                {
                    // @Language is echoed back as a column named Language on each row.
                    strSelect = @"SELECT ExNo, ExType, ExListImg, ExMainImg, ExName, ExNameEn, CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn
                                     , ExLocationNo, ExTagSet, ExInfo, ExInfoEn, ExOrder, ExCost, ExShowTimes, BuyLink, @Language as Language
                                     , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn
                                     , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                            FROM eExhibition";

                    // These joins are placed in front of the filter so they precede its WHERE.
                    // CROSS APPLY splits ExTagSet on commas into one row per stored tag; isnull
                    // keeps untagged exhibitions as one empty-valued row. The left-joined tag
                    // descriptions are then gathered back by STRING_AGG.
                    var strJoins = @" LEFT JOIN eCodeList as ET
                             ON ExType = ET.CodeId AND ET.CodeKey = 'EVT01004'
                             LEFT JOIN eCodeList as L
                             ON ExLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                             CROSS APPLY STRING_SPLIT(isnull(ExTagSet,''),',') AS tags 
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = 'EVT01007'";
                    // The order matters: the joins must come after FROM and before the filter's
                    // own JOIN and WHERE.
                    strSql = strJoins + strSql;


                    // Every non-aggregated column is grouped so STRING_AGG can run. When the tag
                    // filter join is present, each stored tag is aggregated once per matching
                    // requested tag, which is why duplicates are removed after the query.
                    strSql += @" GROUP BY ExNo, ExType ,ExListImg ,ExMainImg ,ExName ,ExNameEn ,ExDateSt ,ExDateEn
                                     ,ExLocationNo ,ExTagSet ,ExInfo ,ExInfoEn ,ExOrder ,ExCost ,ExShowTimes ,BuyLink, ET.CodeDesc, ET.CodeDescEn, L.CodeDesc, L.CodeDescEn ";
                    //分頁
                    strSql += @" ORDER BY ExOrder ASC, ExDateSt DESC";
                    // Page 3 with Count 10 skips 20 rows and fetches rows 21 to 30, in ExOrder
                    // order and then latest start first.
                    strSql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                    strSql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                    // The same param object supplies @Tags, @Type, @ExhibitionName, @LocationNo
                    // and @Language to both queries.
                    ret.Data = DBHelper.GetData<Models.Exhibition>(strSelect + strSql, param);
                    

                    //處理重複tags
                    foreach (var item in ret.Data)
                    {
                        // Blank or whitespace-only descriptions are left as they are.
                        if (!string.IsNullOrWhiteSpace(item.ExhibitionTagDesc))
                        {
                            // Keeps the first occurrence of each comma-separated item, in order.
                            // Wrapping both sides in commas makes the test whole-item, so "Art" is
                            // not found inside "Modern Art". For example "A,B,A,C,B" becomes
                            // "A,B,C".
                            var tags = item.ExhibitionTagDesc.Split(',');
                            var tag = "";
                            for (int i = 0; i < tags.Length; i++)
                            {
                                if (("," + tag + ",").IndexOf("," + tags[i] + ",") < 0)
                                {
                                    // The comma goes in only between items, so the result never
                                    // starts with a comma.
                                    if (tag.Length > 0) tag += ",";
                                    tag += tags[i];
                                }

                            }
                            item.ExhibitionTagDesc = tag;
                        }
                        // The English list is deduplicated on its own, since the two STRING_AGG
                        // columns are built independently.
                        if (!string.IsNullOrWhiteSpace(item.ExhibitionTagDescEn))
                        {
                            var tagsEn = item.ExhibitionTagDescEn.Split(',');
                            var tagen = "";
                            for (int i = 0; i < tagsEn.Length; i++)
                            {
                                if (("," + tagen + ",").IndexOf("," + tagsEn[i] + ",") < 0)
                                {
                                    if (tagen.Length > 0) tagen += ",";
                                    tagen += tagsEn[i];
                                }

                            }
                            item.ExhibitionTagDescEn = tagen;
                        }
                    }
                    

                }
                else
                {
                    // No match yields an empty list next to a Count of 0 rather than a null Data.
                    ret.Data = new List<Models.Exhibition>();
                }

                // The Response carries the total match count and the current page of rows.
                return Ok(ret);
            }
            catch (Exception)
            {
                // Any exception, database errors included, becomes a bare 400 with no detail.
                return BadRequest();
            }
        }

        /// <summary>
        /// 2.3美術資料展覽 #43
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(ExhibitionComplete))]
        [Route("api/exhibition")]
        public IHttpActionResult GetExhibition(ExhibitionRequest param)
        {
            // Both Language and Id are required; missing either gives 200 with no body.
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }

            try
            {
                // The tag CROSS APPLY can yield several rows per exhibition; the GROUP BY below
                // folds them into one and STRING_AGG builds the tag lists. Compared with the list
                // query, this one also looks up notice and age descriptions and returns TourLink
                // and NumOfJoin.
                string strSql = @"SELECT ExNo, ExType, ExListImg, ExMainImg, ExName, ExNameEn, CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn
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

                strSql += @" GROUP BY ExNo, ExType ,ExListImg ,ExMainImg ,ExName ,ExNameEn ,ExDateSt ,ExDateEn
                                     ,ExLocationNo ,ExTagSet ,ExInfo ,ExInfoEn ,ExOrder ,ExCost ,ExShowTimes ,BuyLink, ET.CodeDesc, ET.CodeDescEn, L.CodeDesc, L.CodeDescEn, 
                                TourLink,  NT.CodeDesc, NT.CodeDescEn, ExAge, A.CodeDesc, A.CodeDescEn, NumOfJoin ";

                // When no row matches, retData stays null, every follow-up query is skipped, and
                // null is returned.
                var retData = DBHelper.GetSingleData<ExhibitionComplete>(strSql, param);

                if (retData != null)
                {
                    //活動主內文
                    strSql = @"SELECT DataSeq, SectionType, SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    // Body sections are filtered by the request language, unlike most of the other
                    // child tables here, which return both language columns.
                    var mainDetail = DBHelper.GetData<EventDetail>(strSql, param);
                    // DataHelper.DetailGrouping turns the flat, ordered section rows into the
                    // Detail structure for that language.
                    retData.Detail = DataHelper.DetailGrouping(mainDetail, param.Language);

                    //連結
                    strSql = @"SELECT DataSeq, LinkName, LinkNameEn, LinkUrl, @Language as Language FROM eLinks WHERE EvNo = @Id ORDER BY DataSeq ASC";
                    // Links keep both name columns plus the request language.
                    retData.Links = DBHelper.GetData<EventLink>(strSql, param);


                    //相關活動
                    if (retData.ExhibitionType == "002" || retData.ExhibitionType == "003") //如果展覽為座談、導覽
                    {
                        // Related exhibitions come from eExhibition here, with columns aliased to
                        // the Ev* names so both branches map into the same DBRelation shape.
                        // ExType fills both type and subtype, and both are looked up under the
                        // same code key.
                        strSql = @"SELECT R.DataSeq as DataSeq, RelateType, R.EvNo, ExType as EvType, ExType as EvSubType, 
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
                    }
                    else
                    {
                        // Otherwise related items of types 001 and 002 come from eEventMain, and
                        // the subtype lookup key depends on EvType. In both branches media rows
                        // (type 003) come from a separate join, so each relation row fills only
                        // the columns for its own type.
                        strSql = @"SELECT R.DataSeq as DataSeq, RelateType, R.EvNo, EvType, EvSubType, 
EvListImg, EvName, EvNameEn, 
CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn,
EvInfo,  EvInfoEn, EvOrder,  EvShowTimes, SignUpLink,
ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, 
ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn,
MediaNo, CONVERT(varchar, PublishDate, 120) as PublishDate, MediaOrder, 
MediaTitle, MediaTitleEn, MediaSubtitle, MediaSubtitleEn, MediaUrl, IsYT, MediaImg, 
R.RelateNo, LC.CodeDesc as LocationDesc, LC.CodeDescEn as LocationDescEn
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
                    }


                    // Each row is mapped by RelateType into one of RelateEvent, RelateMegazine or
                    // RelateMedia; a row of any other type is still added with only Sequence and
                    // RelateType set.
                    var relateEvent = DBHelper.GetData<DBRelation>(strSql, param);
                    retData.Relations = new List<EventRelation>();
                    foreach (var item in relateEvent)
                    {
                        var tmp = new EventRelation();
                        tmp.Sequence = item.Sequence;
                        tmp.RelateType = item.RelateType;
                        switch (tmp.RelateType)
                        {
                            case "001": //活動
                                // Location is the only field resolved by language here; the rest
                                // are copied as loaded.
                                tmp.RelateEvent = new MainEvent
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
                                    Location = param.Language == "TW" ? item.EventLocationDesc : item.EventLocationDescEn,
                                    EventInfo = item.EventInfo,
                                    EventInfoEn = item.EventInfoEn,
                                    EventOrder = item.EventOrder,
                                    EventShowTimes = item.EventShowTimes,
                                    SignUpLink = item.SignUpLink
                                }; break;
                            case "002": //展覽
                                // Only a subset of the loaded fields is copied for this type;
                                // dates, info and location are not.
                                tmp.RelateMegazine = new MainMegazine()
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
                                }; break;
                                
                                case "003": //媒體
                                // Media rows take their fields from the eMedia join rather than
                                // from RelateNo.
                                tmp.RelateMedia = new MainMedia()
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
                                }; break;

                        }
                        retData.Relations.Add(tmp);
                    }


                    //贊助單位
                    strSql = @"SELECT DataSeq, SpType, SpName, SpLogo, @Language as Language, T.CodeDesc as SponsorTypeDesc, T.CodeDescEn as SponsorTypeDescEn
                        FROM eSponsor
                        LEFT JOIN eCodeList as T
                        ON SpType = T.CodeId AND T.CodeKey = 'EVT01010'
                        WHERE EvNo = @Id ORDER BY SpType ASC, DataSeq ASC";
                    // Rows arrive ordered by SpType and then DataSeq, which sets the order inside
                    // each group.
                    var sponsor = DBHelper.GetData<EventSponsor>(strSql, param);
                    if (sponsor.Count > 0)
                    {
                        var count = 0;
                        var sponsors = new List<SponsorTrans>();
                        // Sponsors are grouped by type code, trying "001" through "098" in order.
                        // Each number is padded to three digits to match SpType, for example 7
                        // becomes "007". Rows whose SpType falls outside that form are never
                        // placed.
                        for (int type = 1; type < 99; type++)
                        {
                            var data = new List<SponsorData>();
                            string typeDesc = "";
                            foreach (var item in sponsor)
                            {
                                if (item.SponsorType == type.ToString().PadLeft(3, '0'))
                                {
                                    var spdata = new SponsorData()
                                    {
                                        DataSeq = item.Sequence,
                                        SponsorName = item.SponsorName,
                                        SponsorLogo = item.OutputLogo
                                    };
                                    // All rows in a group share SpType and so the same code lookup
                                    // row, which makes taking the heading from the last match
                                    // sufficient.
                                    typeDesc = item.OutputSponsorTypeDesc;
                                    data.Add(spdata);
                                    count++;
                                }
                            }
                            if (data.Count > 0)
                            {
                                sponsors.Add(new SponsorTrans() { SponsorType = typeDesc, data = data });
                            }

                            // Stops early once every sponsor has been placed, so with sponsors
                            // only under "001" and "002" the loop runs two passes.
                            if (count >= sponsor.Count)
                                break;
                        }
                        retData.Sponsors = sponsors;
                    }
                    else
                    {
                        // An empty list rather than null when the exhibition has no sponsors.
                        retData.Sponsors = new List<SponsorTrans>();
                    }

                    //#15500 展覽媒體
                    strSql = @" select @Language as Language, DataSeq, MediaUrl, MediaImg, MediaTitle, MediaTitleEn 
                             from eExMedia where ExNo = @Id order by DataSeq";
                    // Media and publications are returned as flat lists ordered by DataSeq.
                    retData.Media = DBHelper.GetData<ExhibitionMedia>(strSql, param);


                    //展覽出版品 #15523
                    strSql = @" select @Language as Language, DataSeq, pTitle, pTitleEn, pSubTitle, pSubTitleEn, pUrl, pImg 
                             from eExPublication where ExNo = @Id order by DataSeq";
                    retData.Publications = DBHelper.GetData<ExhibitionPublication>(strSql, param);


                    //展覽參展藝術家
                    strSql = @" select a.ExVaType, b.CodeDesc, b.CodeDescEn, a.DataSeq, a.VaNo, c.VA_AuthCH as VaNAme, c.VA_AuthEN as VaNameEn
                            from eArtList a
                            left join eCodeList b on b.CodeKey = 'EVT01016' and b.CodeId = a.ExVaType
                            left join cVarArt c on c.VA_No = a.VaNo
                            where 1=1 and a.ExNo = @Id
                            order by a.ExVaType, a.DataSeq ";
                    // Artists are grouped by ExVaType with the same padded-code loop as sponsors;
                    // here the header and the name are resolved to one language.
                    var tmpartlist = DBHelper.GetData<ArtistTmp>(strSql, param);
                    if (tmpartlist.Count > 0)
                    {
                        var count = 0;
                        var artlist = new List<ExArtlist>();
                        for (int type = 1; type < 99; type++)
                        {
                            string strheader = "";
                            var artists = new List<Artists>();
                            foreach (var item in tmpartlist)
                            {
                                if (item.ExVaType == type.ToString().PadLeft(3, '0'))
                                {
                                    var spdata = new Artists();                                    
                                    spdata.VaNo = item.VaNo;
                                    // Any language other than "TW" takes the English name.
                                    spdata.VaName = param.Language=="TW" ? item.VaName : item.VaNameEn;
                                    strheader = param.Language=="TW" ? item.CodeDesc : item.CodeDescEn;
                                    artists.Add(spdata);
                                    count++;
                                }
                            }
                            if (artists.Count > 0)
                            {
                                artlist.Add(new ExArtlist() { ExVaType = strheader, Artists = artists});
                            }

                            // Ends the type loop once every artist has been placed.
                            if (count >= tmpartlist.Count)
                                break;
                        }
                        retData.Artlist = artlist;
                    }
                    else
                    {
                        retData.Artlist = new List<ExArtlist>();
                    }


                    //#15539
                    strSql = @" select @Language as Language,
                            ExNo, AwSeq, AwName, AwNameEn, Author, AuthorEn, Years, Mate, MateEn, Spec, SpecEn, Credit, CreditEn
                            from eArtwork where ExNo = @Id ";
                    // Artworks load first, then one image query runs per artwork, using the
                    // artwork object itself as the source for @ExNo and @AwSeq.
                    var artworkList = DBHelper.GetData<ExArtwork>(strSql, param);
                    foreach(var artwork in artworkList)
                    {
                        artwork.images = new List<string>();
                        strSql = " select AwImg from eArtworkImg where ExNo = @ExNo and AwSeq = @AwSeq order by DataSeq ";
                        var tmpimages = DBHelper.GetData<string>(strSql, artwork);
                        foreach(var img in tmpimages)
                        {
                            if (!string.IsNullOrWhiteSpace(img))
                            {
                                // Each non-blank image path becomes an absolute URL: ImageDomain
                                // with any trailing slash removed, one slash, the path, then "?v="
                                // and DataHelper.GetVersion(). A domain ending in "/" and the path
                                // "a.jpg" give the domain followed by "/a.jpg?v=" and the version.
                                artwork.images.Add(ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + img + string.Format("?v={0}", DataHelper.GetVersion()));
                            }
                        }
                    }
                    retData.Artwork = artworkList;


                    //#15529 展覽資源下載
                    strSql = @" select @Language as Language, DataSeq, FileName, FileNameEn, FileUrl from efileDownload where EvNo = @Id order by DataSeq ";
                    // Downloads are matched on EvNo rather than ExNo.
                    retData.downloads = DBHelper.GetData<Downloads>(strSql, param);
                    foreach (var files in retData.downloads)
                    {
                        if (!string.IsNullOrWhiteSpace(files.FileUrl))
                        {
                            // The type comes from the text after the last dot, upper-cased. WAV,
                            // AAC or anything starting with M (MP3, MP4, MOV) count as Media, and
                            // everything else as Document. A blank URL or one without a dot leaves
                            // FileType unset.
                            int iPos = files.FileUrl.LastIndexOf('.');
                            if (iPos >= 0)
                            {
                                string strext = files.FileUrl.Substring(iPos + 1).ToUpper();
                                if (strext == "WAV" || strext == "AAC" || strext.StartsWith("M"))
                                {
                                    files.FileType = "Media";
                                }
                                else
                                {
                                    files.FileType = "Document";
                                }
                            }
                        }

                    }


                }

                // Returns the assembled object, or null when the id matched nothing.
                return Ok(retData);
            }
            catch (Exception)
            {
                // Any exception during the queries or the assembly becomes a bare 400.
                return BadRequest();
            }
        }
    }
}
