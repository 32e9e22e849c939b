/*
 * Returns one artist's profile together with every exhibition linked to that artist through
 * eArtList. The requested language is echoed back as a column on both the artist and its
 * exhibitions. The exhibition query runs only after the artist row is found. All failures become
 * an empty 400.
 */
using VELLAREX.Helper;
using VELLAREX.Models;
using System;
using System.Net;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;

namespace VELLAREX.Controllers
{
    public class ArtistController : ApiController
    {
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<Artist>))]
        [Route("api/artist")]
        public IHttpActionResult GetArtist(ArtistRequest param)
        {
            try
            {
                // A missing Language or Id gets a 200 with an empty response, just like an artist
                // that is not found.
                if(string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
                {
                    return Ok(new Response<Artist>());
                }
                Response<Artist> result = new Response<Artist>();
                // Null English fields and the CV become '' through isnull. Style 120 formats birth
                // and death dates as strings.
                string sql = $@" SELECT VA_No, VA_Pic, VA_AuthCH, isnull(VA_AuthEN,'') VA_AuthEN, VAS_BrfIntroCH, isnull(VAS_BrfIntroEN,'') VAS_BrfIntroEN, 
                                    isnull(VAS_CV_CH,'') VAS_CV_CH, isnull(VAS_CV_EN,'') VAS_CV_EN
                                    , CONVERT(varchar, VA_Birthday, 120) as VA_Birthday, CONVERT(varchar, VA_DeathDay, 120) as VA_DeathDay, @Language as Language
                             FROM cVarArt WHERE VA_No = @Id";
                var resultObj = DBHelper.GetSingleData<Artist>(sql, param);                
                
                // If no artist matches, Count stays 0 and Data null.
                if(resultObj != null)
                {
                    // STRING_SPLIT turns ExTagSet into one row per tag, and each tag is matched
                    // against code list EVT01007. GROUP BY then collapses the rows back to one per
                    // exhibition, and STRING_AGG rebuilds the tag descriptions; a set of '3,7'
                    // yields two rows and then 'descA,descB'. isnull makes a null tag set split
                    // into one empty value, so exhibitions without tags are not dropped by CROSS
                    // APPLY. Category uses the Chinese description when Language is 'TW' and the
                    // English one otherwise.
                    sql = $@" SELECT EX.ExNo, ExType, ExListImg, ExMainImg, ExName, ExNameEn, CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn
                                     , ExLocationNo, ExTagSet, ExInfo, ExInfoEn, ExOrder, ExCost, ExShowTimes, BuyLink, @Language as Language
                                     , ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, L.CodeDesc as LocationDesc, L.CodeDescEn as LocationDescEn
                                     , STRING_AGG(CT.CodeDesc, ',') as TagDesc, STRING_AGG(CT.CodeDescEn, ',') as TagDescEn
                                     , (case when @Language = 'TW' then CATE.CodeDesc else CATE.CodeDescEn end) as Category
                             FROM eExhibition EX
                             INNER JOIN eArtList AT
                             ON EX.ExNo = AT.ExNo AND AT.VaNo = @Id
                             LEFT JOIN eCodeList as ET
                             ON ExType = ET.CodeId AND ET.CodeKey = 'EVT01004'
                             LEFT JOIN eCodeList as L
                             ON ExLocationNo = L.CodeId AND L.CodeKey = 'EVT01003'
                             CROSS APPLY STRING_SPLIT(isnull(ExTagSet,''),',') AS tags 
                             LEFT JOIN eCodeList as CT
                             ON tags.VALUE = CT.CodeId AND CT.CodeKey = 'EVT01007'
                             LEFT JOIN eCodeList as CATE
                             ON EX.ExCategory = CATE.CodeId AND CATE.CodeKey = 'EVT01015'
                             GROUP BY EX.ExNo, ExType ,ExListImg ,ExMainImg ,ExName ,ExNameEn ,ExDateSt ,ExDateEn
                                     ,ExLocationNo ,ExTagSet ,ExInfo ,ExInfoEn ,ExOrder ,ExCost ,ExShowTimes ,BuyLink, ET.CodeDesc, ET.CodeDescEn, L.CodeDesc, L.CodeDescEn, CATE.CodeDesc, CATE.CodeDescEn
                             ORDER BY ExDateSt DESC";
                    // The same request object binds @Id and @Language again.
                    resultObj.Exhibitions = DBHelper.GetData<Exhibition>(sql, param);
                    result.Count = 1;
                    result.Data = resultObj;
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }
        
    }
}
