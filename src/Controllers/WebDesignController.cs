/*
 * Returns a paged list of cGovOpenData records of one G_Type, newest G_Inday first, and attaches
 * each record's downloadable files from eFileDownload. A count query gives the total, and the page
 * query gives one page. One extra query per returned record fills FilePath. A missing G_Type gives
 * an empty 200 OK, and exceptions give a 400.
 */
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;

using System.Web;
using System.Web.Http;


namespace VELLAREX.Controllers
{
    public class WebDesignController : ApiController
    {
        #region 藝術網頁設計解您的數位化普及技藝-人人都可以List給使用者
        /// <summary>
        /// [JSON]藝術出版品-List
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<GovOpenData>>))]
        [Route("api/GovOpenData")]
        public IHttpActionResult GetWebDesign(GovOpenDataRequest param)
        {
            try
            {
                if (string.IsNullOrEmpty(param.G_Type)) return Ok();

                if (param.Page < 1) param.Page = 1;
                if (param.Count < 1) param.Count = ConfigManager.SystemSettings.DefaultPageSize;



                Response<List<GovOpenData>> Result = new Response<List<GovOpenData>>();

                // The count and page queries share the single G_Type filter; neither has a
                // publish-window condition.
                string sqlCount = " SELECT COUNT(G_No) from cGovOpenData where G_Type = @G_Type ";

                Result.Count = DBHelper.GetCount(sqlCount, param);

                string sql = " select G_No,convert(varchar, G_Inday, 111) as G_Inday,G_Name,G_Name_EN from cGovOpenData  ";

                sql += " where G_Type = @G_Type ";
                sql += " ORDER BY  G_Inday desc";
                // Page 2 with Count 10 skips 10 rows and fetches the next 10.
                sql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                sql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                Result.Data = DBHelper.GetData<GovOpenData>(sql, param);
                foreach(GovOpenData obj in  Result.Data)
                {
                    // FileName and FileUrl are aliased as Language and Path to fill FileData. Each
                    // record supplies @G_No, and rows with a null FileUrl are left out.
                    sql = "select FileName as Language,FileUrl as Path from eFileDownload where EvNo = @G_No and FileUrl is not null";
                    obj.FilePath = DBHelper.GetData<FileData>(sql, obj);
                }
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
