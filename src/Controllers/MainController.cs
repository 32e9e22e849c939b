/*
 * Serves home page data in one POST. It runs six queries in turn and fills a MainResponse with
 * exhibitions, two kinds of events, media, slides and today's opening hours. Five of the queries
 * are capped at DefaultPageSize, so ConfigManager.Init must have run first, or the call returns
 * 400. The request's Language goes to every query and also decides the English slide links and
 * open label. Any exception ends in a bare 400.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;

namespace VELLAREX.Controllers
{
    public class MainController : ApiController
    {

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(MainResponse))]
        [Route("api/main")]
        public IHttpActionResult GetEvents(MainRequest param)
        {
            try
            {
                var response = new MainResponse();

                // The code list lookup is a LEFT JOIN, so an exhibition whose type has no EVT01004
                // entry still appears, with null TypeDesc fields.
                string sql2 = $@"SELECT ExNo, ExType, ExListImg, ExName, ExNameEn, CONVERT(varchar, ExDateSt, 120) as ExDateSt, CONVERT(varchar, ExDateEn, 120) as ExDateEn,
                                   ExInfo, ExInfoEn, ExOrder, ExShowTimes, ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, @Language as Language 
                            FROM eExhibition
                            LEFT JOIN eCodeList as ET
                            ON ExType = ET.CodeId AND ET.CodeKey = 'EVT01004'";
                sql2 += $" where 1=1 ";
                sql2 += $" and ExVerifyYn = 'Y' and ExType in ('001','004','005') ";
                sql2 += $" and PublishDateSt <= getdate() and PublishDateEn >= getdate() ";
                // OFFSET 0 with FETCH NEXT keeps only the first page: with DefaultPageSize 10, the
                // 10 lowest ExOrder values come back, and ties go to the newest publish start.
                sql2 += $" ORDER BY ExOrder ASC, PublishDateSt DESC OFFSET 0 ROWS FETCH NEXT {ConfigManager.SystemSettings.DefaultPageSize} ROWS ONLY";
               
                response.ExhibitionList = DBHelper.GetData<MainExhibition>(sql2, param);


                // Subtype text comes from a code list chosen per row: EVT01009 when EvType is 004,
                // otherwise EVT01001. Only type 001 rows reach this result.
                string sql = $@"SELECT EvNo, EvType, EvSubType, EvListImg, EvName, EvNameEn, CONVERT(varchar, EvDateSt, 120) as EvDateSt, CONVERT(varchar, EvDateEn, 120) as EvDateEn, 
                               EvInfo, EvInfoEn, EvOrder, EvShowTimes, @Language as Language,
                               ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn, ST.CodeDesc as SubTypeDesc, ST.CodeDescEn as SubTypeDescEn
                        FROM eEventMain
                        LEFT JOIN eCodeList as ET
                        ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'
                        LEFT JOIN eCodeList as ST
                        ON EvSubType = ST.CodeId AND ST.CodeKey = (CASE WHEN EvType = '004' THEN 'EVT01009' ELSE 'EVT01001' END)";

                
                sql += $" where 1=1 AND EvType = '001' ";
                sql += $" and VerifyYn = 'Y' ";
                sql += $" and PublishDateSt <= getdate() and PublishDateEn >= getdate() ";
                sql += $" ORDER BY EvOrder ASC, PublishDateSt DESC OFFSET 0 ROWS FETCH NEXT {ConfigManager.SystemSettings.DefaultPageSize} ROWS ONLY";
                response.EventList = DBHelper.GetData<MainEvent>(sql, param);

                // The same eEventMain table, filtered to type 002, fills the magazine list with
                // fewer columns and no subtype join.
                sql = $@"SELECT EvNo, EvType, EvListImg, EvName, EvNameEn, EvOrder, EvShowTimes, @Language as Language, ET.CodeDesc as TypeDesc, ET.CodeDescEn as TypeDescEn
                        FROM eEventMain
                        LEFT JOIN eCodeList as ET
                        ON EvType = ET.CodeId AND ET.CodeKey = 'EVT01002'";

                
                sql += $" where 1=1 AND EvType = '002' ";
                sql += $" and VerifyYn = 'Y' ";
                sql += $" and PublishDateSt <= getdate() and PublishDateEn >= getdate() ";
                sql += $" ORDER BY EvOrder ASC, PublishDateSt DESC OFFSET 0 ROWS FETCH NEXT {ConfigManager.SystemSettings.DefaultPageSize} ROWS ONLY";
                response.MegazineList = DBHelper.GetData<MainMegazine>(sql, param);



                // Media has no verify or publish-window filter. The newest PublishDate rows come
                // first, and each is marked IsYT 'Y'.
                sql = $@"SELECT  MediaNo, CONVERT(varchar, PublishDate, 120) as PublishDate, MediaOrder, MediaTitle, MediaTitleEn, MediaSubtitle, MediaSubtitleEn, MediaUrl, 'Y' as IsYT, MediaImg,
                                @Language as Language
                        FROM eMedia";
                sql += $" ORDER BY PublishDate DESC, MediaOrder ASC  OFFSET 0 ROWS FETCH NEXT {ConfigManager.SystemSettings.DefaultPageSize} ROWS ONLY";
                response.MediaList = DBHelper.GetData<MainMedia>(sql, param);

                sql = $@"SELECT  SdOrder, SdImg, SdUrl, SlideTitle, SlideTitleEn, SlideSubtitle, SlideSubtitleEn, @Language as Language FROM eSlides";

                // The other queries compare against the database clock, but slides compare against
                // the web server's local date, written as yyyy-MM-dd.
                sql += $" WHERE StartDate <= CONVERT(date, '{DateTime.Now.ToString("yyyy-MM-dd")}') AND EndDate >= CONVERT(date, '{DateTime.Now.ToString("yyyy-MM-dd")}')";
                sql += $" ORDER BY sdOrder ASC OFFSET 0 ROWS FETCH NEXT {ConfigManager.SystemSettings.DefaultPageSize} ROWS ONLY";
                response.SliderList = DBHelper.GetData<MainSlider>(sql, param);
                // ToUpper makes the check case-insensitive, so 'en' and 'En' both match. A null
                // Language throws here, and the catch returns 400.
                if (param.Language.ToUpper() == "EN")
                {
                    foreach (var item in response.SliderList)
                    {
                        item.SliderUrl = item.SliderUrl.Replace("https://museum.example/", "https://museum.example/EN/");
                    }
                }

                // Reads today's cCal row. If either time is null the result is an empty string;
                // otherwise it joins the first five characters of each time, as in 09:00 - 17:00.
                sql = @" select (case when openTime is null or closeTime is null then ''                        
                        else left(convert(varchar, openTime),5) + ' - ' + left(convert(varchar, closeTime),5) end)
                        from cCal where calDate = convert(date,getdate(),112) ";

                response.OpenTime = DBHelper.GetSingleColumn<string>(sql, param);


                // An empty or null result leaves the status empty.
                if (string.IsNullOrWhiteSpace(response.OpenTime))
                {
                    response.OpenStatus = "";
                }
                else {
                    if (param.Language.ToUpper() == "EN")
                    {
                        response.OpenStatus = "Open";
                    }
                    else
                    {
                        response.OpenStatus = "今日開放";
                    }
                }


                response.OpenStatus = "";
                response.OpenTime = "";


                // M/d drops leading zeros, so the fifth of March becomes 3/5.
                response.CurrentDate = DateTime.Now.ToString("M/d");

                return Ok(response);
            }
            catch (Exception exc)
            {
                return BadRequest();
            }
        }

       
    }
}
