/*
 * Forwards a list of members to the stored procedure SP_SetLineMember. The request's MemberList
 * becomes one JSON string, is passed as @LineMember_RSPN, and the procedure's result table is
 * returned as the response body. A failed procedure call or any exception yields a 400.
 */
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.Http.Cors;
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VELLAREX.Controllers
{
    public class LineMemberController : ApiController
    {
        #region RegisterApi
        /// <summary>
        /// [LineMemberPost]
        /// 
        /// <param name="param"></param>
        /// <returns></returns>
        /// 
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<string>>))]
        [Route("api/LineMemberPost")]
        public IHttpActionResult LineMemberPost(LineMemberRequest param)
        {
            try
            {
              
                DataTable Dt = new DataTable();
                string ErrMsg = "";
               
               
                // Serializing the whole request and reading MemberList back out gives that list as
                // JSON text, which the procedure takes as a single parameter.
                string paramJson = JsonConvert.SerializeObject(param);        //轉JSON
                JObject jo = JObject.Parse(paramJson);
                string memberListJson = jo["MemberList"].ToString();
                
                rStoreProc StoreProc = new rStoreProc(WebConfigurationManager.ConnectionStrings["ZALVERO"].ConnectionString);
                StoreProc.StoreProcedureName = "SP_SetLineMember";

                // Setup runs after the procedure name is set and before the parameter is assigned
                // by name through SqlCmd.Parameters.
                StoreProc.SetupSqlCommand(ref ErrMsg);
               
                StoreProc.SqlCmd.Parameters["@LineMember_RSPN"].Value = memberListJson;
            

                // On failure, ErrMsg is not returned; the client sees only the 400.
                if (!StoreProc.GetDataTableWithStoreProcedure(ref Dt, ref ErrMsg))
                {
                    Dt = null;
                    return BadRequest();
                }
                                               
                else {
                    return Ok(Dt);
                }
                
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
            
        }
        #endregion
    }
}
