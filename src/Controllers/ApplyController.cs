/*
 * Serves the public side of an application workflow as POST-only Web API actions: listing
 * application calls that are open today, reading one call's form settings, uploading attachments,
 * saving a submission and checking an existing one. Uploaded files are written under the
 * configured file root's Apply folder, and full URLs are returned to the client. SaveApply later
 * keeps only the part after the last '/' and stores it as 'Apply/<name>', so an upload normally
 * comes before a save. Each action catches every exception and answers with an empty 400, so
 * database or I/O errors never reach the caller in detail.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;
using PetaPoco;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;

namespace VELLAREX.Controllers
{
    public class ApplyController : ApiController
    {
        // The file types an application may upload; the folder is served as it is.
        static readonly string[] UploadTypes = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".pdf", ".doc", ".docx" };

        /// <summary>
        /// Lists enabled calls whose start and end dates both include today, newest start first;
        /// style 120 turns the dates into 'yyyy-mm-dd hh:mi:ss' strings.
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<ApplySetting>>))]
        [Route("api/applys")]
        public IHttpActionResult GetApplys()
        {
            try
            {
                Response<List<ApplySetting>> result = new Response<List<ApplySetting>>();
                string sql = $@" SELECT ApNo, ApTitle, ApInfo, ApImg, CONVERT(varchar, ApDateStart, 120) as ApDateStart, CONVERT(varchar, ApDateEnd, 120) as ApDateEnd
                            FROM eApplInfo WHERE ApEnableYn = 'Y' ";
                // Today is taken from the server's local clock as yyyy-MM-dd and both bounds are
                // inclusive, so a call ending today stays listed for the whole of that day.
                sql += $@" AND ApDateStart <= CONVERT(date, '{DateTime.Now.ToString("yyyy-MM-dd")}') AND ApDateEnd >= CONVERT(date, '{DateTime.Now.ToString("yyyy-MM-dd")}')";                
                sql += " ORDER BY ApDateStart DESC, ApNo DESC";
                // The query has no placeholders, so no parameter object is passed.
                result.Data = DBHelper.GetData<ApplySetting>(sql, null);
                
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<ApplyDetail>))]
        [Route("api/apply")]
        public IHttpActionResult GetApply(RequestSingle param)
        {
            try
            {
                Response<ApplyDetail> result = new Response<ApplyDetail>();
                string sql = $@"SELECT ApNo, ApTitle, ApInfo, ApTerms, ApImg, ApRegulations, ApSpace, CONVERT(varchar, ApDateStart, 120) as ApDateStart, CONVERT(varchar, ApDateEnd, 120) as ApDateEnd
                            , ExTitleYn, ExDescYn, ExArtYn, ExTeamYn, ExSpaceYn, AwNameYn, AwDescYn, AwImgYn, AwYearYn, AwMateYn, AwSpecYn, AwCreditYn, AwVideoLinkYn, AwVoiceLinkYn
                            FROM eApplInfo WHERE ApNo = @Id AND ApEnableYn = 'Y'";
                sql += $@" AND ApDateStart <= CONVERT(date, '{DateTime.Now.ToString("yyyy-MM-dd")}') AND ApDateEnd >= CONVERT(date, '{DateTime.Now.ToString("yyyy-MM-dd")}')";
                sql += " ORDER BY ApDateStart DESC, ApNo DESC";
                result.Data = DBHelper.GetSingleData<ApplyDetail>(sql, param);

                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<string>>))]
        [Route("api/upload")]
        public async Task<IHttpActionResult> UploadFiles()
        {
            try
            {
                // A request that is not multipart gets 415 before anything is read.
                if (!Request.Content.IsMimeMultipartContent())
                {
                    return StatusCode(HttpStatusCode.UnsupportedMediaType);
                }
                Response<List<string>> result = new Response<List<string>>();
                // Every part is buffered in memory before any file is written.
                var provider = new MultipartMemoryStreamProvider();
                await Request.Content.ReadAsMultipartAsync(provider);
                // Trailing backslashes are trimmed from FileRoot so the folder is always
                // '<root>\Apply'; it is created on first use.
                string filePath = $"{ConfigManager.SystemSettings.FileRoot.TrimEnd('\\')}\\Apply";
                if (!System.IO.Directory.Exists(filePath))
                    System.IO.Directory.CreateDirectory(filePath);
                int count = 0;
                // The base name is the number of milliseconds since 2020-01-01 UTC in hex,
                // followed by a 32-character dashless GUID. It is shared by every file in this
                // request, and a four-digit counter tells them apart: part 0 becomes
                // '<base>0000.png' and part 12 becomes '<base>0012.pdf'.
                var newFileName = Convert.ToString((long)DateTime.Now.ToUniversalTime().Subtract(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds, 16) + Guid.NewGuid().ToString("N");
                result.Data = new List<string>();
                foreach (var file in provider.Contents)
                {
                    // Only the extension of the client's file name is used; the quotes around it
                    // in Content-Disposition are stripped first.
                    var fileName = file.Headers.ContentDisposition.FileName.Trim('\"');
                    var fileType = System.IO.Path.GetExtension(fileName);
                    // The check ignores case, but the extension is kept in the stored name as
                    // sent. A name without an extension gives "" and is rejected. Parts before the
                    // rejected one have already been written to disk.
                    if (!UploadTypes.Contains(fileType.ToLowerInvariant()))
                        return BadRequest();
                    var newName = newFileName + count.ToString().PadLeft(4, '0') + fileType;
                    var buffer = await file.ReadAsByteArrayAsync();
                    // FileMode.Create replaces any existing file with the same name.
                    using (var fs = new System.IO.FileStream(filePath + "\\" + newName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        await fs.WriteAsync(buffer, 0, buffer.Length);
                    }

                    // The URL is ImageDomain without its trailing '/' plus '/Apply/<name>',
                    // matching the folder the file was written to.
                    result.Data.Add(ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/Apply/" + newName);
                    count++;
                }
                // Count equals the number of files saved; a request with no parts gives an empty
                // list and 0.
                result.Count = count;
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// All inserts run in one transaction that is committed only by scope.Complete. An
        /// exception before that point disposes the scope without committing, and the caller gets
        /// 400.
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<string>))]
        [Route("api/apply/send")]
        public IHttpActionResult SaveApply(ApplyData param)
        {
            try
            {
                Response<string> result = new Response<string>();
                using (ITransaction scope = DBHelper.db.GetTransaction())
                {
                    // File columns get the 'Apply/' prefix, so they are stored relative to the
                    // file root; the birthday is converted to a date, and the status is set to
                    // '001'.
                    string sql_Main = $@"insert into eApplMain(ApNo,ApName,ApEmail,ApId,ApIdFront,ApIdBack,ApBirthday,ExTitle,ExDesc,ExTeam,ExSpace,ApStatus)
                select @ApNo,@ApName,@ApEmail,@ApId,'Apply/' + @ApIdFront,'Apply/' + @ApIdBack,convert(date,@ApBirthday),@ExTitle,@ExDesc,@ExTeam,'Apply/' + @ExSpace,'001' ";
                    DBHelper.db.Execute(sql_Main, param);
                    // An empty file name leaves only 'Apply/' behind; these three updates reset
                    // such values to ''. They have no ApNo filter, so they apply to every row in
                    // eApplMain, not just the new one.
                    sql_Main = "update eApplMain set ApIdFront = '' where ApIdFront = 'Apply/' ";
                    DBHelper.db.Execute(sql_Main, param);
                    sql_Main = "update eApplMain set ApIdBack = '' where ApIdBack = 'Apply/' ";
                    DBHelper.db.Execute(sql_Main, param);
                    sql_Main = "update eApplMain set ExSpace = '' where ExSpace = 'Apply/' ";
                    DBHelper.db.Execute(sql_Main, param);
                    // Artists is optional: a null Artists, a null Domains or an empty list skips
                    // these inserts.
                    if (param.Artists?.Domains?.Any() ?? false)
                    {
                        // ExSeq is a 1-based string that follows the order of the request.
                        int count = 1;
                        string sql = $@"insert into eApplArtist(ApNo,ApId,ExSeq,ExArtDesc)
                select @ApNo,@ApId,@ExSeq,@ExArtDesc ";
                        foreach (var item in param.Artists.Domains)
                        {
                            ApplyArtist i = new ApplyArtist
                            {
                                ApNo = param.ApNo,
                                ApId = param.ApId,
                                ExSeq = count.ToString(),
                                ExArtDesc = item.Value
                            };
                            DBHelper.db.Execute(sql, i);
                            count++;
                        }
                    }
                    if (param.ArtWork?.Domains?.Any() ?? false)
                    {
                        int count = 1;
                        string sql = $@"insert into eApplArtwork(ApNo,ApId,AwSeq,AwName,AwDesc,AwYear,AwMate,AwSpec,AwCredit,AwVideoLink,AwVoiceLink)
                select @ApNo,@ApId,@AwSeq,@AwName,@AwDesc,@AwYear,@AwMate,@AwSpec,@AwCredit,@AwVideoLink,@AwVoiceLink ";               
                        string sql_Img = $@"insert into eApplArtworkImg(ApNo,ApId,AwSeq,DataSeq,AwImg)
                select @ApNo,@ApId,@AwSeq,@DataSeq,@AwImg ";
                        // Each artwork object is filled with the keys and AwSeq before insert, so
                        // the same object supplies the SQL parameters.
                        foreach (var item in param.ArtWork.Domains)
                        {
                            item.ApNo = param.ApNo;
                            item.ApId = param.ApId;
                            item.AwSeq = count.ToString();
                            DBHelper.db.Execute(sql, item);
                            if (item.Images?.Any() ?? false)
                            {
                                // DataSeq starts again at 1 for each artwork, so images are keyed
                                // by (AwSeq, DataSeq).
                                int subCount = 1;
                                foreach (var img in item.Images)
                                {
                                    ApplyWorkImage i = new ApplyWorkImage
                                    {
                                        ApNo = param.ApNo,
                                        ApId = param.ApId,
                                        AwSeq = count.ToString(),
                                        DataSeq = subCount.ToString(),
                                        AwImg = "Apply/" + img.Remove(0, img.LastIndexOf('/') + 1)
                                    };
                                    DBHelper.db.Execute(sql_Img, i);
                                    subCount++;
                                }
                            }
                            count++;
                        }
                    }
                    // Count 1 marks a committed save; Data stays null.
                    result.Count = 1;
                    scope.Complete();
                }     
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<string>))]
        [Route("api/apply/check")]
        public IHttpActionResult CheckApplyId(ApplyCheck param)
        {
            try
            {
                Response<string> result = new Response<string>();
                // The count of rows matching both ApNo and ApId is returned unchanged in Count.
                string sql = " SELECT COUNT(*) FROM eApplMain WHERE ApNo = @ApNo AND ApId = @ApId";
                result.Count = DBHelper.GetCount(sql, param);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<string>))]
        [Route("api/apply/status")]
        public IHttpActionResult CheckApplyStatus(ApplyStatusParam param)
        {
            try
            {
                Response<string> result = new Response<string>();
                // The stored status code is turned into its description from the code list under
                // key EVT01017. The left join gives a null description when the code has no entry.
                // ApNo, ApId and ApEmail must all match; if no row matches, Count stays 0 and Data
                // null.
                string sql = $@" select e.CodeDesc as ApStatus
                            from eApplMain m
                            left join eCodeList e on e.CodeKey = 'EVT01017' and e.CodeId = ApStatus
                            Where m.ApNo = @ApNo and ApId = @ApId and ApEmail = @ApEmail";
                var resultObj = DBHelper.GetSingleData<ApplyStatus>(sql, param);
                if (resultObj != null)
                {
                    result.Count = 1;
                    result.Data = resultObj.ApStatus;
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
