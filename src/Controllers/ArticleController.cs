/*
 * Returns one exhibition-style record by Id. Its name fields come from the shared code table under
 * one fixed code key. When that row exists, its detail sections for the requested language are
 * loaded and shaped by DataHelper.DetailGrouping. A missing Id or Language ends with an empty 200
 * OK, and any exception ends with a 400.
 */
using Swashbuckle.Swagger.Annotations;
using System;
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
    public class ArticleController : ApiController
    {
        #region 與藝同行-Detail
        /// <summary>
        /// [JSON]與藝同行-Detail
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(ArticleComplete))]
       [Route("api/article")]
        public IHttpActionResult GetArticle(EventRequest param)
        {
            // Both values are SQL parameters below, so the method stops before any query when
            // either is empty.
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }

            try
            {
                //藝展覽代碼檔採類別區分EVT01011唯一資料需求檢附
                string sql = "select CodeId as EvNo, CodeDesc as EvName, CodeDescEn as EvNameEn \r\n" +
                       "from eCodeList where CodeKey = 'EVT01011'\r\n" +
                       "and CodeId = @Id ";

                ArticleComplete RepData = DBHelper.GetSingleData<ArticleComplete>(sql, param);

                // A null RepData means no code row matched; it still goes back through Ok, so the
                // caller gets 200 with a null body.
                if (RepData != null)
                {                     

                    sql = "SELECT DataSeq, SectionType, SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    // Sections reach DetailGrouping sorted by DataSeq, then by SectionType.
                    RepData.Detail = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(sql, param), param.Language);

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
