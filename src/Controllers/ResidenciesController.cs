/*
 * Lists and details residency records from eResidencies. Country, media, theme and cycle codes are
 * each resolved through their own LEFT JOIN to eCodeList under a separate code key. The list
 * builds one WHERE string from optional exact-match filters plus the publish window and
 * ExVerifyYn. It uses that string first for a count; only when the count is positive does it
 * prepend the joins and append ordering and paging for the data query. The detail returns one
 * record with grouped sections and its artworks, and each artwork carries image URLs built from
 * the configured image domain.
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
    public class ResidenciesController : ApiController
    {
        #region 國際駐村給使用者
        /// <summary>
        /// [JSON]國際駐村-List
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<Residencies>>))]
        [Route("api/Residencies")]
        public IHttpActionResult GetResidencies(ResidenciesRequest param)
        {            
            try
            {
                // Without a language, the list returns an empty 200 OK instead of a Response
                // envelope.
                if (string.IsNullOrEmpty(param.Language)) return Ok();

                Response<List<Residencies>> Result = new Response<List<Residencies>>();                              
                // Starting with "WHERE 1=1" lets each optional filter be appended as an "and"
                // clause.
                string where = string.Empty;              
                where += " WHERE 1=1 ";              
                // Each filter applies only for a non-blank value and binds its own parameter from
                // param.
                if (!string.IsNullOrWhiteSpace(param.ExCountry))    //國家(單選)
                {                  
                    where += " and ExCountry = @ExCountry ";                  
                }            
                if (!string.IsNullOrWhiteSpace(param.ExCycle))      //年度(單選)
                {
                    where += " and ExCycle = @ExCycle ";
                }
                if (!string.IsNullOrWhiteSpace(param.ExMedia))      //媒材(單選)
                {
                    where += " and ExMedia = @ExMedia ";
                }
                if (!string.IsNullOrWhiteSpace(param.ExTheme))      //主題(單選)
                {
                   where += " and ExTheme = @ExTheme ";
                }
                where += " and PublishDateSt <= getdate() and PublishDateEn >= getdate() and ExVerifyYn = 'Y' ";
                // Paging is corrected before any use; Count falls back to the configured default
                // page size.
                if (param.Page < 1) param.Page = 1;
                if (param.Count < 1) param.Count = ConfigManager.SystemSettings.DefaultPageSize;

                string sql = " SELECT COUNT(*) FROM eResidencies";

                // The count query has no joins and uses the same WHERE string, so Result.Count is
                // the total of matching rows across all pages.
                Result.Count = DBHelper.GetCount(sql + where, param);
               
                // When nothing matches, the data query is skipped and Data is set to an empty
                // list, so Data is never null in the response.
                if (Result.Count > 0)
                {                
                    // The joins must sit between FROM and WHERE, so the filter string is rebuilt
                    // with the join text in front before ORDER BY and paging are appended. For
                    // example, Page 2 with Count 12 gives OFFSET 12 and FETCH NEXT 12.
                    sql = "SELECT ExNo, ExCountry, ExTheme, ExMedia, ExCycle, ExListImg, ExArtist, ExArtistEn, \r\n" +
                                  "CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn\r\n" +
                                    " ,ExOrder, @Language as Language\r\n" +
                                    " ,EA.CodeDesc as CountryDesc, EA.CodeDescEn as CountryDescEn\r\n" +
                                    " ,EB.CodeDesc as MediaDesc, EB.CodeDescEn as MediaDescEn\r\n" +
                                    " ,EC.CodeDesc as ThemeDesc, EC.CodeDescEn as ThemeDescEn\r\n" +
                                    " ,ED.CodeDesc as CycleDesc, ED.CodeDescEn as CycleDescEn\r\n" +
                                    "FROM eResidencies";

                    where = " LEFT JOIN eCodeList as EA\r\n" +
                             " ON ExCountry = EA.CodeId AND EA.CodeKey = 'EVT01019'\r\n" +
                             " LEFT JOIN eCodeList as EB\r\n" +
                             " ON ExMedia = EB.CodeId AND EB.CodeKey = 'EVT01020'\r\n" +
                             " LEFT JOIN eCodeList as EC\r\n" +
                             " ON ExTheme = EC.CodeId AND EC.CodeKey = 'EVT01021'\r\n" +
                             " LEFT JOIN eCodeList as Ed\r\n" +
                             " ON ExCycle = ED.CodeId AND ED.CodeKey = 'EVT01022'\r\n" +
                             "" + where;

                    where += " ORDER BY ExOrder ASC, ExDateSt DESC";
                    where += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                    where += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);
                    Result.Data = DBHelper.GetData<Residencies>(sql + where, param);
                }
                else
                {
                    Result.Data = new List<Residencies>();
                }                                      
                return Ok(Result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// [JSON]國際駐村-Detail
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(ResidenciesComplete))]
        [Route("api/Residency")]
        public IHttpActionResult GetResidency(ResidencyRequest param)
        {
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok();
            }

            try
            {
                // The detail lookup matches ExNo only; unlike the list, it applies no
                // publish-window or ExVerifyYn condition.
                string sql = "SELECT ExNo, ExCountry, ExTheme, ExMedia, ExCycle, ExListImg, ExArtist, ExArtistEn, \r\n" +
                             "CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn\r\n" +
                                " ,ExOrder, @Language as Language\r\n" +
                                " ,EA.CodeDesc as CountryDesc, EA.CodeDescEn as CountryDescEn\r\n" +
                                " ,EB.CodeDesc as MediaDesc, EB.CodeDescEn as MediaDescEn\r\n" +
                                " ,EC.CodeDesc as ThemeDesc, EC.CodeDescEn as ThemeDescEn\r\n" +
                                " ,ED.CodeDesc as CycleDesc, ED.CodeDescEn as CycleDescEn\r\n" +
                                "FROM eResidencies\r\n" +
                                 " LEFT JOIN eCodeList as EA\r\n" +
                                 " ON ExCountry = EA.CodeId AND EA.CodeKey = 'EVT01019'\r\n" +
                                 " LEFT JOIN eCodeList as EB\r\n" +
                                 " ON ExMedia = EB.CodeId AND EB.CodeKey = 'EVT01020'\r\n" +
                                 " LEFT JOIN eCodeList as EC\r\n" +
                                 " ON ExTheme = EC.CodeId AND EC.CodeKey = 'EVT01021'\r\n" +
                                 " LEFT JOIN eCodeList as Ed\r\n" +
                                 " ON ExCycle = ED.CodeId AND ED.CodeKey = 'EVT01022'\r\n" +
                            "WHERE ExNo = @Id";

                ResidenciesComplete RepData = DBHelper.GetSingleData<ResidenciesComplete>(sql, param);

                if (RepData != null)
                {
                    // Sections are read from eEventDetail by EvNo = @Id in DataSeq, then
                    // SectionType order, and passed to DetailGrouping with the request language.
                    sql = "SELECT DataSeq, SectionType, SectionDesc, SectionLink FROM eEventDetail WHERE EvNo = @Id and EvLang = @Language ORDER BY DataSeq ASC, SectionType ASC";
                    RepData.Detail = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(sql, param), param.Language);
                    sql = " select @Language as Language,\r\n" +
                          " ExNo, AwSeq, AwName, AwNameEn, Author, AuthorEn, Years, Mate, MateEn, Spec, SpecEn, Credit, CreditEn\r\n" +
                          " from eArtwork where ExNo = @Id ";

                    // Artwork rows are matched by ExNo only; the Language column just echoes the
                    // request value.
                    List<ExArtwork> exArtworks = DBHelper.GetData<ExArtwork>(sql, param);
                    foreach (ExArtwork exArtwork in exArtworks)
                    {
                        // images is created before the image query, so an artwork with no images
                        // still carries an empty list.
                        exArtwork.images = new List<string>();

                        // This query runs once per artwork. The artwork object supplies @ExNo and
                        // @AwSeq, and the images keep their DataSeq order.
                        sql = " select AwImg from eArtworkImg where ExNo = @ExNo and AwSeq = @AwSeq order by DataSeq ";                       
                        List<string> awImgs = DBHelper.GetData<string>(sql, exArtwork);
                        foreach (string awImg in awImgs)
                        {
                            // Blank image paths are skipped, so images can be shorter than the
                            // number of rows found.
                            if (!string.IsNullOrWhiteSpace(awImg))
                            {
                               // Trailing slashes on the domain are trimmed before one is added,
                               // so a domain "D/" and a path "a.jpg" give "D/a.jpg?v=" followed by
                               // the version value.
                               exArtwork.images.Add(ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + awImg + string.Format("?v={0}", DataHelper.GetVersion()));

                            }
                        }                                 
                    }
                    // Artwork is assigned only after every image list is filled.
                    RepData.Artwork = exArtworks;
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
