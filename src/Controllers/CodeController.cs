/*
 * Returns rows of the shared code table eCodeList, limited to codes flagged both DispYn and
 * EnableYn. GetCode accepts any code key. GetCCode serves only a fixed set of keys plus one
 * combined pseudo-key. Both return the list directly, without a Response envelope, and turn
 * exceptions into 400.
 */
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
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
    public class CodeController : ApiController
    {
        #region 系統共用代碼給使用者
        /// <summary>
        /// [JSON]系統共用代碼-artist-page
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(List<Code>))]
        [Route("api/code")]
        public IHttpActionResult GetCode(RequestSingle param)
        {
            try
            {
                // An empty Id defaults to the key "000", so the query always filters on some key;
                // it can return an empty list but never every code.
                if (string.IsNullOrEmpty(param.Id)) param.Id = "000";

                string sql = " SELECT CodeKey, CodeID, CodeDesc, CodeDescEn, CodeOrder FROM eCodeList ";
                sql += " WHERE CodeKey = @Id and DispYn = 'Y'and EnableYn = 'Y' ";
                sql += " ORDER BY  CodeOrder ASC";

                List<Code> Result = DBHelper.GetData<Code>(sql, param);

                return Ok(Result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// [JSON]系統共用代碼-net-artists-archive
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(List<Code>))]
        [Route("api/CollectionCode")]
        public IHttpActionResult GetCCode(RequestSingle param)
        {
            try
            {
                // An empty Id defaults to "INF01007", the first of the allowed keys below.
                if (string.IsNullOrEmpty(param.Id)) param.Id = "INF01007";
                string sql = string.Empty;
                // This pseudo-key is not stored in eCodeList. It selects two keys together,
                // ordered by CodeKey first so each key's codes stay grouped, and @Id is not used.
                if (param.Id == "INF01009_25")
                {
                    sql = " SELECT CodeKey, CodeID, CodeDesc, CodeDescEn, CodeOrder FROM eCodeList\r\n" +
                          "WHERE CodeKey IN('INF01009', 'INF01025') and DispYn = 'Y'and EnableYn = 'Y' \r\n" +
                          "ORDER BY  CodeKey,CodeOrder ASC";
                }
                else
                {
                    // Any Id outside the five listed keys yields an empty list, even if eCodeList
                    // holds that key.
                    sql = " SELECT CodeKey, CodeID, CodeDesc, CodeDescEn, CodeOrder FROM eCodeList\r\n" +
                          "WHERE CodeKey IN('INF01007', 'INF01009', 'INF01012', 'INF01024', 'INF01025') and DispYn = 'Y'and EnableYn = 'Y' \r\n" +
                          "AND CodeKey = @Id\r\n" +
                          "ORDER BY  CodeOrder ASC";
                }

                List<Code> Result = DBHelper.GetData<Code>(sql, param);

                return Ok(Result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        #endregion
    }
}
