/*
 * Serves published books through two POST endpoints: a paged, optionally name-filtered list for
 * one B_Type, and a single book with its section rows for one language. Both keep only rows whose
 * publish window contains the current database time and whose ExVerifyYn is 'Y'. The list runs a
 * count query and a page query built from the same filter string, so Result.Count is the total
 * across all pages while Result.Data holds one page.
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
    public class BookController : ApiController
    {
        #region Book給使用者
        /// <summary>
        /// [JSON]藝術出版品-檔案下載-List
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<BookList>>))]
        [Route("api/BookList")]
        public IHttpActionResult GetBookList(BookListRequest param)
        {
            try
            {
                // Without a type, the list returns an empty 200 OK rather than an envelope.
                if (string.IsNullOrEmpty(param.B_Type)) return Ok();

                // Non-positive paging values are corrected here, before the OFFSET arithmetic;
                // Count falls back to the configured default page size.
                if (param.Page < 1) param.Page = 1;
                if (param.Count < 1) param.Count = ConfigManager.SystemSettings.DefaultPageSize;



                Response<List<BookList>> Result = new Response<List<BookList>>();

                string where = string.Empty;
                // The optional name search matches either title column by substring. The
                // parentheses keep the OR inside the AND chain, and the same clause is appended to
                // both queries.
                if (!string.IsNullOrEmpty(param.B_Name))
                {
                    where += " AND (B_Name_TW LIKE '%'+@B_Name+'%'";
                    where += " OR B_Name_EN LIKE '%'+@B_Name+'%')";
                }

                string sqlCount = " SELECT COUNT(B_No) from cBook where B_Type = @B_Type and PublishDateSt <= getdate() and PublishDateEn >= getdate() and ExVerifyYn = 'Y' ";

                // The count query shares every filter with the page query, including the name
                // clause, so the total matches what paging walks through.
                Result.Count = DBHelper.GetCount(sqlCount + where, param);

                string sql = " select \r\n" +
                             " B_No,\r\n" +
                             " B_Name_TW,\r\n" +
                             " B_Name_EN,\r\n" +
                             " convert(varchar, B_Inday, 111) as B_Inday,\r\n" +
                             " B_Img as Path, @Language as Language\r\n" +
                             " from cBook  ";

                sql += " where B_Type = @B_Type and PublishDateSt <= getdate() and PublishDateEn >= getdate() and ExVerifyYn = 'Y'    " + where;
                sql += " ORDER BY  ExOrder asc";
                // Example: Page 3 with Count 10 gives OFFSET 20 and FETCH NEXT 10, which is rows
                // 21 to 30 in ExOrder order. OFFSET needs the ORDER BY placed just before it.
                sql += string.Format(" OFFSET {0} ROWS", (param.Page - 1) * param.Count);
                sql += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                Result.Data = DBHelper.GetData<BookList>(sql, param);

                return Ok(Result);
            }
            catch (Exception ex)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// [JSON]藝術出版品-檔案下載-Detail
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK,"成功", typeof(Response<BookData>))]
        [Route("api/BookData")]
        public IHttpActionResult GetCollectionFeatured(BookDataRequest param)
        {
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                // Here missing inputs return an empty Response envelope rather than an empty body.
                return Ok(new Response<BookData>());
            }

            try
            {
                Response<BookData> Result = new Response<BookData>();

                string sql = "select \r\n" +
                             "B_No,\r\n" +
                             "B_Name_TW,\r\n" +
                             "B_Name_EN,\r\n" +
                             "B_Author,\r\n" +
                             "convert(varchar, B_Inday, 111) as B_Inday,\r\n" +
                             "B_Lang,\r\n" +
                             "B_Price,\r\n" +
                             "B_Issuer,\r\n" +
                             "B_Img2 as Path, @Language as Language\r\n" +
                             "from cBook\r\n" +
                             "WHERE B_No = @Id and PublishDateSt <= getdate() and PublishDateEn >= getdate() and ExVerifyYn = 'Y' ";

                BookData RepData = DBHelper.GetSingleData<BookData>(sql, param);

                // RepData is null when the book is missing, unverified or outside its publish
                // window; the envelope then goes back with Count and Data unset.
                if(RepData != null)
                {
                    sql = " \r\n" +
                          "SELECT DataSeq, SectionType, SectionDesc, SectionLink \r\n" +
                          "FROM cBookDetail \r\n" +
                          "WHERE B_No = @Id and B_Lang = @Language \r\n" +
                          "ORDER BY DataSeq ASC, SectionType ASC ";

                    // Section rows are filtered by the requested language and returned as a flat
                    // list, without the DetailGrouping step the other detail endpoints use.
                    RepData.DetailList = DBHelper.GetData<BDetail>(sql, param);

                    Result.Count = 1;
                    Result.Data = RepData;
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
