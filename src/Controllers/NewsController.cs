/*
 * Serves news endpoints over eEventMain rows whose EvType is '004': a paged list that can be
 * narrowed by sub-type, and a single item with its detail sections in the requested language. The
 * list runs a count with the shared WHERE clause first. Only when that count is non-zero does it
 * reuse the clause, with ordering and paging added, for the data query.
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
    public class NewsController : ApiController
    {
        [HttpPost]
        [Route("api/newsList")]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<News>>))]
        public IHttpActionResult GetNewsList(NewsListRequest param)
        {
            try
            {
                // With no language, the caller gets a 200 with an empty body.
                if (string.IsNullOrEmpty(param.Language))
                {
                    return Ok();
                }
                Response<List<News>> response = new Response<List<News>>();

                string whereClause = string.Empty;
                // The base filter comes first, so the optional sub-type filter can be appended
                // with AND.
                whereClause += " WHERE EvType = '004' ";
                if (!string.IsNullOrEmpty(param.Type))
                {
                    whereClause += " AND EvSubType = @Type";
                }

                // A page below 1 becomes 1, and a count below 1 becomes the configured default.
                // For example, Page 2 with Count 10 later gives OFFSET 10 and FETCH NEXT 10.
                if (param.Page < 1)
                {
                    param.Page = 1;
                }

                if (param.Count < 1)
                {
                    param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                }

                string sqlClause = @" SELECT COUNT(*) FROM eEventMain";
                response.Count = DBHelper.GetCount(sqlClause + whereClause, param);

                if (response.Count > 0)
                {
                    // The sub-type is exposed under the EvType alias, and its description comes
                    // from the joined lookup.
                    sqlClause = @" select a.EvNo, a.EvSubType as EvType, a.EvName, a.EvNameEn, 
                        CONVERT(varchar, a.EvDateSt, 120) as EvDateSt, 
                        CONVERT(varchar, a.EvDateEn, 120) as EvDateEn, 
                        @Language as Language, b.CodeDesc as TypeDesc, b.CodeDescEn as TypeDescEn 
                            FROM eEventMain a
                    left join eCodeList b on b.CodeKey = 'EVT01009' and b.CodeId = a.EvSubType ";
                    whereClause += " ORDER BY EvDateSt DESC ";
                    whereClause += String.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                    whereClause += String.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);
                    response.Data = DBHelper.GetData<News>(sqlClause + whereClause, param);
                }
                else
                {
                    response.Data = new List<News>();
                }

                return Ok(response);
            }
            catch (Exception ex)
            {
                // Any exception produces a bare 400.
                return BadRequest();
            }
        }

        [HttpPost]
        [Route("api/news")]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(NewsComplete))]
        public IHttpActionResult GetNews(NewsRequest param)
        {
            // The item requires both a language and an id. Without them, the caller gets an empty
            // 200 before any query.
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }
            try
            {
                // The EvType filter means an id that belongs to a non-news event returns null,
                // just like an unknown id.
                string sqlClause = @" select a.EvNo, a.EvSubType as EvType, a.EvName, a.EvNameEn, 
                        CONVERT(varchar, a.EvDateSt, 120) as EvDateSt, 
                        CONVERT(varchar, a.EvDateEn, 120) as EvDateEn, 
                        @Language as Language, b.CodeDesc as TypeDesc, b.CodeDescEn as TypeDescEn 
                            FROM eEventMain a
                    left join eCodeList b on b.CodeKey = 'EVT01009' and b.CodeId = a.EvSubType 
                    where a.EvType = '004'
                    and a.EvNo = @Id ";

                NewsComplete news = DBHelper.GetSingleData<NewsComplete>(sqlClause, param);

                // Detail sections are loaded only for an existing item, filtered to the requested
                // language and grouped by DataHelper.DetailGrouping.
                if (news != null)
                {
                    sqlClause = "SELECT DataSeq, SectionType, SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    news.Detail = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(sqlClause, param), param.Language);
                }

                // A missing item produces a 200 with a null body.
                return Ok(news);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }
    }
}
