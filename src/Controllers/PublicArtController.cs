/*
 * Lists and details public art records from ePublicArt, joined to eCodeList under a fixed code key
 * to attach type descriptions in both languages. Both endpoints show only rows inside their
 * publish window with VerifyYn 'Y'. The list can be narrowed by type and by exact name. Once the
 * main row is found, the detail adds grouped sections, related records and downloads. Missing
 * inputs give an empty 200 OK, and exceptions give a 400.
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
    public class PublicArtController : ApiController
    {
        #region 藝起走跳202 戶外公共藝術-List給使用者
        /// <summary>
        /// [JSON]戶外公共藝術-List
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<PublicArt>>))]
        [Route("api/publicarts")]
        public IHttpActionResult GetPublicArts(PublicArtsRequest param)
        {
            try
            {
                if (string.IsNullOrEmpty(param.Language)) return Ok();

                Response<List<PublicArt>> Result = new Response<List<PublicArt>>();

                string sql = string.Empty;
                
                // The LEFT JOIN keeps records whose EvType has no code row; their TypeDesc and
                // TypeDescEn come back null.
                sql = "select a.EvNo, a.EvType, a.EvMainImg, a.EvListImg, a.EvName, a.EvNameEn, a.EvAuthor, a.EvAuthorEn,\r\n" +
                         "a.EvYear, a.EvOrder, b.CodeDesc as TypeDesc, b.CodeDescEn as TypeDescEn, @Language as Language\r\n" +
                         "from ePublicArt a\r\n" +
                         "left join eCodeList b on b.CodeKey = 'EVT01018' and b.CodeId = a.EvType\r\n" +
                         "where 1=1 ";
                sql += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and VerifyYn = 'Y' ";

                // Filters are added only for non-blank values, so whitespace-only input counts as
                // absent; each filter binds a parameter from param.
                if(!string.IsNullOrWhiteSpace(param.Type))
                {
                    sql += " and a.EvType = @Type ";
                }
                if (!string.IsNullOrWhiteSpace(param.EventName))
                {
                    // EventName must equal EvName exactly; it is not a substring search and is not
                    // checked against EvNameEn.
                    sql += " and a.EvName = @EventName ";
                }

                Result.Data = DBHelper.GetData<PublicArt>(sql, param);
                // There is no paging or ORDER BY, so Count is the number of rows returned.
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
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(PublicArtComplete))]
        [Route("api/publicart")]
        public IHttpActionResult GetEvent(PublicArtRequest param)
        {
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }

            try
            {
                string sql = "select a.EvNo, a.EvType, a.EvMainImg, a.EvListImg, a.EvName, a.EvNameEn, a.EvAuthor, a.EvAuthorEn,\r\n" +
                        "a.EvYear, a.EvOrder, b.CodeDesc as TypeDesc, b.CodeDescEn as TypeDescEn, @Language as Language\r\n" +
                        "from ePublicArt a\r\n" +
                        "left join eCodeList b on b.CodeKey = 'EVT01018' and b.CodeId = a.EvType\r\n" +
                                "WHERE a.EvNo = @Id and a.PublishDateSt <= getdate() and a.PublishDateEn >= getdate() and a.VerifyYn = 'Y' ";

                PublicArtComplete RepData = DBHelper.GetSingleData<PublicArtComplete>(sql, param);

                // The follow-up queries run only when the main row exists; otherwise a null body
                // is returned with 200.
                if (RepData != null)
                {
                    // When SectionLink contains one of the two substrings, the row gets
                    // SectionType '014' or '015' in place of the stored value before
                    // DetailGrouping.
                    sql = "SELECT DataSeq, (case when SectionLink like '%firstory%' then '014' \r\n" +
                            "when SectionLink like '%soundcloud%' then '015' else SectionType end) SectionType, \r\n" +
        "SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    RepData.Detail = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(sql, param), param.Language);

                    // Related rows follow eRelation.RelateNo into ePublicArt and take their type
                    // descriptions from the same code key. The WHERE conditions on EM drop
                    // relations to missing or unpublished records.
                    sql = "SELECT EM.EvNo, EvType, EvListImg, EvName, EvNameEn, EvAuthor, EvAuthorEn, EvYear, \r\n" +
                          "EvOrder, ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, @Language as Language\r\n" +
                            "FROM eRelation R\r\n" +
                            "LEFT JOIN ePublicArt EM ON EM.EvNo = R.RelateNo\r\n" +
                            " LEFT JOIN eCodeList as ET\r\n" +
                             " ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01018'\r\n" +
                          "WHERE R.EvNo = @Id and EM.PublishDateSt <= getdate() and EM.PublishDateEn >= getdate() and EM.VerifyYn = 'Y' ORDER BY DataSeq ASC, RelateType ASC";
                    RepData.Relations = DBHelper.GetData<PublicArt>(sql, param);
                    // Downloads are keyed by EvNo only and ordered by DataSeq; the language is
                    // only echoed into each row.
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
