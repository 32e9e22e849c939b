/*
 * Lists and details initiative records from eInitiative; both endpoints show only rows whose
 * publish window contains the current time and whose VerifyYn is 'Y'. The detail endpoint loads
 * the main row first. Only when that row exists does it add grouped sections, related initiatives
 * and download files, all keyed by the same @Id. The language value is echoed into each row as a
 * Language column. Missing inputs give an empty 200 OK, and exceptions give a 400.
 */
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;

namespace VELLAREX.Controllers
{
    public class InitiativeController : ApiController
    {
        #region 透過動藝術創-List給使用者
        /// <summary>
        /// [JSON]透過動藝術創-List
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<Initiative>>))]
        [Route("api/Initiatives")]
        public IHttpActionResult GetInitiatives(InitiativesRequest param)
        {
            try
            {
                if (string.IsNullOrEmpty(param.Language)) return Ok();

                Response<List<Initiative>> Result = new Response<List<Initiative>>();

                string sql = string.Empty;

                // The "1=1" lets every further filter start with "and". The list has no paging and
                // no ORDER BY, so row order is whatever the database returns.
                sql = "select a.EvNo, a.EvName, a.EvNameEn, a.EvAuthor, a.EvAuthorEn, a.EvYear, a.EvOrder,\r\n" +
                         "a.EvMainImg, a.EvListImg, @Language as Language\r\n" +
                         "from eInitiative a\r\n" +
                         "where 1=1 ";
                sql += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and VerifyYn = 'Y' ";

                Result.Data = DBHelper.GetData<Initiative>(sql, param);
                // With no paging, Count is just the number of rows returned.
                Result.Count = Result.Data.Count;

                return Ok(Result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }            
        }

        /// <summary>
        /// [JSON]展覽與活動-Detail
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(InitiativeComplete))]
        [Route("api/Initiative")]
        public IHttpActionResult GetEvent(InitiativeRequest param)
        {
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }

            try
            {
                string sql = "select a.EvNo, a.EvMainImg, a.EvListImg, a.EvName, a.EvNameEn, a.EvAuthor, a.EvAuthorEn,\r\n" +
                        "a.EvYear, a.EvOrder, @Language as Language\r\n" +
                        "from eInitiative a\r\n" +
                                "WHERE a.EvNo = @Id and a.PublishDateSt <= getdate() and a.PublishDateEn >= getdate() and a.VerifyYn = 'Y' ";

                // A null RepData is returned as a null 200 body, and the three follow-up queries
                // are skipped.
                InitiativeComplete RepData = DBHelper.GetSingleData<InitiativeComplete>(sql, param);

                if (RepData != null)
                {
                    // The CASE replaces SectionType with '014' or '015' when SectionLink contains
                    // the matching substring and otherwise keeps the stored type. DetailGrouping
                    // therefore receives the replaced value.
                    sql = "SELECT DataSeq, (case when SectionLink like '%firstory%' then '014' \r\n" +
                            "when SectionLink like '%soundcloud%' then '015' else SectionType end) SectionType, \r\n" +
        "SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    RepData.Detail = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(sql, param), param.Language);

                    // Relations follow eRelation.RelateNo to other initiatives. The publish and
                    // verify conditions on EM in the WHERE clause drop relation rows whose target
                    // is missing or unpublished, despite the LEFT JOIN.
                    sql = "SELECT EM.EvNo, EvListImg, EvName, EvNameEn, EvAuthor, EvAuthorEn, EvYear, @Language as Language\r\n" +
                          "FROM eRelation R\r\n" +
                          "LEFT JOIN eInitiative EM ON EM.EvNo = R.RelateNo\r\n" +
                          "WHERE R.EvNo = @Id and EM.PublishDateSt <= getdate() and EM.PublishDateEn >= getdate() and EM.VerifyYn = 'Y' ORDER BY DataSeq ASC, RelateType ASC";
                    RepData.Relations = DBHelper.GetData<Initiative>(sql, param);
                    // Downloads are matched by EvNo only, not by language, and come back in
                    // DataSeq order.
                    sql = " select @Language as Language, DataSeq, FileName, FileNameEn, FileUrl from efileDownload where EvNo = @Id order by DataSeq ";
                    RepData.downloads = DBHelper.GetData<Downloads>(sql, param);


                }

                return Ok(RepData);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }
        #endregion

    }
}
