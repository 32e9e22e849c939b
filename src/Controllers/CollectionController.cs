/*
 * Serves collection data through POST JSON endpoints: one detail lookup each for a published item,
 * a type-1 featured entry and a type-2 record-group entry, plus paged lists of items or featured
 * entries. Each action builds SQL text, runs it through DBHelper with the request object supplying
 * the @ parameters, and wraps the result in a Response whose Count and Data the client reads. The
 * list actions first run a COUNT with the same filter fragment and run the page query only when
 * that count is positive. ORDER BY, OFFSET and FETCH are added last. The detail actions load the
 * main row first and fill its child lists only when that row exists, and exceptions inside the try
 * blocks become a bare 400 response.
 */
using VELLAREX.BLL;
using VELLAREX.Helper;
using VELLAREX.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using Swashbuckle.Swagger.Annotations;
using System.Net;

namespace VELLAREX.Controllers
{
    public class CollectionController : ApiController
    {
        /// <summary>
        /// 館藏品-詳細
        /// </summary>
        /// <param name="param"></param>
        /// <returns>Json up/fill array</returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<CollectionComplete>))]
        [Route("api/GetCollection")]
        public IHttpActionResult GetCollection(CollectionRequest param)
        {
            // The check runs before any query. A request without Language or Id gets a 200 with an
            // empty Response, so the client sees it the same way as an Id that does not exist.
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok(new Response<CollectionComplete>());
            }
            try
            {
                // Stays at its default Count and Data unless the main row is found further down.
                var r = new Response<CollectionComplete>();

                #region main
                // c1 splits the comma-separated CN_Class into single codes, looks each one up in
                // eCodeList under two code keys and joins the descriptions back with commas. For
                // example, a stored "A,B" gives two split rows and then one row "descA,descB".
                // Because c1 uses an inner join, an item with no matching code has no c1 row, and
                // the outer isnull turns the missing value into ''. c2 does the same for
                // CN_Keywords under one code key. The material columns are read straight from
                // CN_Material_S and CN_Material_S_EN. @Language is echoed as a column so the
                // mapped object carries the requested language.
                var SQL = @" 
                        with 
                        c1 as(
	                        select cn_rno,CN_Class,
	                        STRING_AGG(c1.CodeDesc,',') as CN_Class_TW, STRING_AGG(c1.CodeDescEn,',') as CN_Class_EN
	                        from cCollection
		                        cross apply string_split(CN_Class,',') as skey
	                        join eCodeList as c1 on CodeKey in('INF01009','INF01025') and skey.value = c1.CodeID
	                        group by cn_rno,CN_Class
                        ),c2 as(
                        select cn_rno,CN_Keywords,STRING_AGG(c2.CodeDesc,',') as CN_Keywords_TW, STRING_AGG(c2.CodeDescEn,',') as CN_Keywords_EN
                        from cCollection
		                        cross apply string_split(CN_Keywords,',') as sword
	                        left join eCodeList as c2 on c2.CodeKey = 'INF01024' and sword.value = c2.CodeID 
	                        group by  cn_rno,CN_Keywords
                        ),c3 as(
                        select cn_rno,CN_Material_M,STRING_AGG(c3.CodeDesc,',') as CN_Material_TW, STRING_AGG(c3.CodeDescEn,',') as CN_Material_EN
                        from cCollection
		                        cross apply string_split(CN_Material_M,',') as sword
	                        left join eCodeList as c3 on c3.CodeKey = 'INF01012' and sword.value = c3.CodeID 
	                        group by  cn_rno,CN_Material_M
                        )
                        select A.CN_Rno,A.CN_Type
                        --,A.CN_Class ,A.CN_Material_M ,A.CN_Keywords
                        ,isnull(c1.CN_Class_TW,'') as CN_Class_TW, isnull(c1.CN_Class_EN,'') as CN_Class_EN 
                        --,isnull(c3.CN_Material_TW,'') as CN_Material_TW, isnull(c3.CN_Material_EN,'') as CN_Material_EN
                        ,A.CN_Material_S as CN_Material_TW, A.CN_Material_S_EN as CN_Material_EN
						,isnull(c2.CN_Keywords_TW,'') as  CN_Keywords_TW, isnull(c2.CN_Keywords_EN,'') as CN_Keywords_EN
						,isnull(A.CN_Title_TW,'') as CN_Title_TW, isnull(A.CN_Title_EN,'') as CN_Title_EN
						,isnull(A.CN_Description_TW,'') as CN_Description_TW, isnull(A.CN_Description_EN,'') as CN_Description_EN
						,isnull(A.CN_Age,'') as CN_Age, isnull(A.CN_AgeDesc,'') as CN_AgeDesc
                        ,A.CN_Size_H, A.CN_Size_W, A.CN_Size_D  ,isnull(A.CN_SpecDesc,'') as CN_SpecDesc
                        ,isnull(A.CN_RecordGroups,'') as CN_RecordGroups, isnull(A.CN_SubRecordGroups,'') as CN_SubRecordGroups, isnull(A.CN_Set,'') as CN_Set, isnull(A.CN_File,'') as CN_File, isnull(A.CN_Case,'') as CN_Case, isnull(A.CN_CollType,'') as CN_CollType
						,A.VA_No as VA_ID, B.VA_AuthCH ,B.VA_AuthEN
						,isnull(CI.ImgPath,'') as PreImage
                        , @Language as Language 
                        , isnull(D.CodeDesc,'') as CN_Consult_TW, isnull(D.CodeDescEn,'') as CN_Consult_EN
                        from cCollection as A
						left join cVarArt as B on A.VA_No=B.VA_No 
						left join cCollectionImgs as CI on A.CN_Rno=CI.CN_Rno and CI.DataSeq='001' and CI.Is_Publish=1
                        left join c1 on A.CN_Rno=c1.CN_Rno 
                        left join c2 on A.CN_Rno=c2.CN_Rno 
                        left join c3 on A.CN_Rno=c3.CN_Rno 
                        left join eCodeList as D on D.CodeKey='INF01022' AND A.CN_Consult=D.CodeId 
 WHERE A.Is_Publish=1 AND A.CN_Rno = @Id ";

                // The main row is null when no published item has this CN_Rno, because the WHERE
                // tests both Is_Publish and @Id. In that case the relation block is skipped and r
                // goes back empty.
                var data = DBHelper.GetSingleData<CollectionComplete>(SQL, param);
                #endregion

                #region relations
                if (data != null)
                {
                    // Related items come from cCollectionRelated in the order of its dataseq.
                    // Although cCollection is left-joined, the WHERE tests B.Is_Publish, so a
                    // related number whose item is missing or unpublished gives no row. The
                    // preview image is the published image row with DataSeq '001'.
                    SQL = @" 
select 
	B.CN_Rno ,B.CN_Type,t3.CodeDesc as CN_Type_TW ,t3.CodeDescEn as CN_Type_EN 
	,isnull(B.CN_Title_TW,'') as CN_Title_TW, isnull(B.CN_Title_EN,'') as CN_Title_EN
	,isnull(CI.ImgPath,'') as PreImage ,isnull(B.CN_Age,'') as CN_Age , isnull(B.CN_AgeDesc,'') as CN_AgeDesc
    , @Language as Language 
	from cCollectionRelated AS A
	left join cCollection AS B on A.CN_Rno_Related =B.CN_Rno
	left join eCodeList as t3 on B.CN_Type=t3.CodeID and t3.CodeKey='INF01007'
	left join cCollectionImgs as CI on B.CN_Rno=CI.CN_Rno and CI.DataSeq='001' and CI.Is_Publish=1 
where B.Is_Publish=1 AND A.CN_Rno= @Id 
order by A.dataseq";
                    // Relations is replaced by the query result even when that result is empty.
                    data.Relations = DBHelper.GetData<CRelation>(SQL, param);

                    // Loads the remaining published images. DataSeq <> '001' leaves out the
                    // preview image that the main query already returned as PreImage. Because the
                    // WHERE tests CI.Is_Publish, an item without extra images yields no rows at
                    // all rather than one row with a null path.
                    SQL = @" 
select ISNULL(CI.ImgPath,'') AS ImgPath
from cCollection as A
LEFT JOIN cCollectionImgs as CI on A.CN_Rno=CI.CN_Rno and CI.DataSeq<>'001' and CI.Is_Publish=1 
where CI.Is_Publish=1 AND A.CN_Rno= @Id ";
                    // Each value is a bare stored path at this point, and the loop below rewrites
                    // it in place.
                    data.ImgPath = DBHelper.GetData<string>(SQL, param);
                    // Each non-empty path becomes an absolute URL: ImageDomain with its trailing
                    // slashes removed, then "/", the path and "?v=" plus DataHelper.GetVersion().
                    // For example, a domain "D//" and a path "p.jpg" give "D/p.jpg?v=N". Empty or
                    // null paths become "" instead of a bare domain. PreImage and the relation
                    // images are not prefixed here.
                    for (int i = 0; i < data.ImgPath.Count; i++)
                    	if (string.IsNullOrEmpty(data.ImgPath[i]))
                    		data.ImgPath[i] = "";
                    	else
                    		data.ImgPath[i] = ConfigManager.SystemSettings.ImageDomain.TrimEnd('/') + "/" + data.ImgPath[i] + string.Format("?v={0}", DataHelper.GetVersion());
                    // A found item is reported as Count 1 with the item as Data.
                    r.Count = 1;
                    r.Data = data;
                }
                #endregion

                return Ok(r);
            }
            catch (Exception)
            {
                // The exception is dropped and the client gets a 400 with no body, so errors must
                // be traced on the server side.
                return BadRequest();
            }   
        }

        /// <summary>
        /// 館藏品-列表(未查詢)
        /// </summary>
        /// <returns>Json up/fill array</returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<CollectionForList>>))]
        [Route("api/CollectionList_NotSearch")]
        public IHttpActionResult CollectionList_NotSearch(CollectionsRequest_NotSearch param)
        {
            try
            {
                // Unlike GetCollection, a missing Language gives a 200 with no body at all instead
                // of an empty Response.
                if (string.IsNullOrEmpty(param.Language))
                {
                    return Ok();
                }
                var r = new Response<List<CollectionForList>>();
                // The pieces that follow are added in a fixed order. SQLwhere first holds the
                // WHERE or AND filters used by the COUNT, and the joins are later placed in front
                // of it for the page query, so its start must stay valid for both.
                string SQLwhere = string.Empty;

                #region 類型檢查
                // The request types "3" and "4" are not stored item types. They choose the
                // featured-entry table instead of cCollection. The single | evaluates both
                // comparisons but gives the same result as ||.
                if (param.CN_Type == "3" | param.CN_Type == "4")
                {
                    #region 特色館
                    if (string.IsNullOrWhiteSpace(param.CN_Type))
                    {
                        SQLwhere += " WHERE A.IsPublish=1 AND ";
                    }
                    else
                    {
                        // The CASE maps request type '3' to stored type '1' and every other value
                        // that reaches here, which is only '4', to '2'. The featured table names
                        // its publish flag IsPublish, without the underscore that cCollection
                        // uses.
                        SQLwhere += " WHERE A.IsPublish=1 AND CN_Type = (case when @CN_Type='3' then '1' else '2' end) ";
                    }
                    // Page values below 1, including the 0 of an unset int, become page 1.
                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }
                    // A Count below 1 falls back to the configured default page size.
                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }
                    var SQL = @" SELECT COUNT(*)from cCollectionFeatured as A  ";
                    // At this point SQLwhere holds only the WHERE clause, so the count is taken
                    // over the featured rows alone.
                    r.Count = DBHelper.GetCount(SQL + SQLwhere, param);
                    if (r.Count > 0)
                    {
                        //搜尋條件
                        SQL = @"with c2 as(
                                    select CF_No,tags,STRING_AGG(c2.CodeDesc,',') as CN_Keywords_TW, STRING_AGG(c2.CodeDescEn,',') as CN_Keywords_EN
                                    from cCollectionFeatured
		                                    cross apply string_split(isnull(tags,''),',') as sword
	                                    left join eCodeList as c2 on c2.CodeKey = 'INF01024' and sword.value = c2.CodeID 
                                    where CN_Type=(case when @CN_Type='3' then '1' else '2' end) 
	                                    group by  CF_No,tags
                                    )
                                select 
	                                A.CF_No as CN_Rno, @CN_Type as CN_Type
	                                ,'' as CN_Class_TW, '' as CN_Class_EN, '' as CN_Material_TW, '' as CN_Material_EN
	                                , isnull(c2.CN_Keywords_TW,'') as  CN_Keywords_TW, isnull(c2.CN_Keywords_EN,'') as CN_Keywords_EN
	                                ,isnull(A.CFName_TW,'') as CN_Title_TW, isnull(A.CFName_EN,'') as CN_Title_EN 
	                                ,'' as VA_AuthCH ,'' as VA_AuthEN
                                    ,isnull(A.CF_Img,'') as PreImage ,'' as CN_Age ,'' as CN_AgeDesc
	                                , A.CF_RecordGroups
	                                , A.tags
	                                , @Language as Language 
                                from cCollectionFeatured AS A ";


                        // The c2 join must be placed in front of the WHERE already in SQLwhere,
                        // giving FROM ... AS A left join c2 ... WHERE ....
                        SQLwhere = " left join c2 on A.CF_No=c2.CF_No " + SQLwhere;

                        SQLwhere += " ORDER BY A.MODIFYDT DESC ";
                        // The offset skips the earlier pages. For example, Page 3 with Count 10
                        // gives OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY, which returns rows 21 to
                        // 30. Both values are ints written into the text, not parameters.
                        SQLwhere += string.Format(" OFFSET {0} ROWS", ((param.Page - 1) * param.Count));
                        SQLwhere += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);
                        r.Data = DBHelper.GetData<CollectionForList>(SQL + SQLwhere, param);
                    }
                    #endregion
                }
                else
                {
                    #region 館藏品
                    // Every fragment here begins with AND, because the base count and page queries
                    // already end in WHERE A.Is_Publish=1. An empty type and "*" both add a
                    // condition that is always true, so items of all types are listed.
                    if (string.IsNullOrWhiteSpace(param.CN_Type))
                    {
                        SQLwhere += " AND 1 =1 ";
                    }
                    else if (param.CN_Type == "*")
                    {
                        SQLwhere += " AND 1 =1 ";
                    }
                    else
                    {
                        SQLwhere += " AND A.CN_Type = @CN_Type ";
                    }
                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }
                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }
                    // The count runs before the joins are added, with the same Is_Publish filter
                    // as the page query.
                    var SQL = @" SELECT COUNT(*)from cCollection as A LEFT JOIN cVarArt as B on A.VA_No = B.VA_No where A.Is_Publish=1 ";
                    r.Count = DBHelper.GetCount(SQL + SQLwhere, param);
                    // With no matching rows, Data is left at its default and only Count (0) is
                    // returned.
                    if (r.Count > 0)
                    {
                        //搜尋條件

                        SQL = @"with 
                        c1 as(
	                        select cn_rno,CN_Class,
	                        STRING_AGG(c1.CodeDesc,',') as CN_Class_TW, STRING_AGG(c1.CodeDescEn,',') as CN_Class_EN
	                        from cCollection
		                        cross apply string_split(CN_Class,',') as skey
	                        join eCodeList as c1 on CodeKey in('INF01009','INF01025') and skey.value = c1.CodeID
	                        group by cn_rno,CN_Class
                        ),c2 as(
                        select cn_rno,CN_Keywords,STRING_AGG(c2.CodeDesc,',') as CN_Keywords_TW, STRING_AGG(c2.CodeDescEn,',') as CN_Keywords_EN
                        from cCollection
		                        cross apply string_split(CN_Keywords,',') as sword
	                        left join eCodeList as c2 on c2.CodeKey = 'INF01024' and sword.value = c2.CodeID 
	                        group by  cn_rno,CN_Keywords
                        )
                        select A.CN_Rno, A.CN_Type
                        --,A.CN_Class ,A.CN_Material_M ,A.CN_Keywords
                        ,isnull(c1.CN_Class_TW,'') as CN_Class_TW, isnull(c1.CN_Class_EN,'') as CN_Class_EN
						, isnull(c2.CN_Keywords_TW,'') as  CN_Keywords_TW, isnull(c2.CN_Keywords_EN,'') as CN_Keywords_EN
						,isnull(A.CN_Title_TW,'') as CN_Title_TW, isnull(A.CN_Title_EN,'') as CN_Title_EN 
						,B.VA_AuthCH ,B.VA_AuthEN
                        ,isnull(CI.ImgPath,'') as PreImage ,isnull(A.CN_Age,'') as CN_Age ,isnull(A.CN_AgeDesc,'') as CN_AgeDesc
                        ,@Language as Language 
                        from cCollection as A ";


                        // Joins and the Is_Publish filter are put in front of the type filter
                        // built earlier. The count query above joins only cVarArt, which does
                        // not change the number of rows.
                        SQLwhere = " left join cVarArt as B on A.VA_No=B.VA_No \r\n                            left join cCollectionImgs as CI on A.CN_Rno=CI.CN_Rno and CI.DataSeq='001' and CI.Is_Publish=1\r\n                            left join c1 on A.CN_Rno=c1.CN_Rno \r\n                            left join c2 on A.CN_Rno=c2.CN_Rno where A.Is_Publish=1 " + SQLwhere;



                        // Featured items come first, and within each group the most recently
                        // modified come first. A stable order is needed for OFFSET paging to split
                        // pages consistently.
                        SQLwhere += " ORDER BY A.Is_Featured desc , A.MODIFYDT desc ";
                        SQLwhere += string.Format(" OFFSET {0} ROWS", ((param.Page - 1) * param.Count));
                        SQLwhere += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);
                        r.Data = DBHelper.GetData<CollectionForList>(SQL + SQLwhere, param);
                    }
                    #endregion
                }
                #endregion
                // Count is the total over all pages, while Data holds only the requested page.
                return Ok(r);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// 館藏品-列表
        /// </summary>
        /// <returns>Json up/fill array</returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<CollectionForList>>))]
        [Route("api/CollectionList")]
        public IHttpActionResult CollectionList(CollectionsRequest param)
        {
            try
            {
                if (string.IsNullOrEmpty(param.Language))
                {
                    return Ok();
                }
                var r = new Response<List<CollectionForList>>();
                string SQLwhere = string.Empty;
                // q_Who collects JOIN clauses that are placed inside the derived table of the item
                // queries. SQLwhere collects conditions that follow the outer WHERE 1=1. They are
                // kept apart because they go to different places in the SQL.
                string q_Who = string.Empty;
                #region 類型檢查
                if (param.CN_Type == "3" | param.CN_Type == "4")
                {
                    #region 特色館
                    // TagList is joined with ';' into the Tags parameter, so ["a","b"] becomes
                    // "a;b". The separator differs from the comma used in the stored tags column,
                    // and STRING_SPLIT on ';' turns it back into one row per tag.
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        param.Tags = string.Join(";", param.TagList);
                        // In the featured branch the tag join is added before WHERE, so it sits
                        // between FROM and WHERE in both the count and the data query. It gives
                        // one row for each item with a whole code of its tags among the tags.
                        SQLwhere += @" JOIN (SELECT CF_No FROM cCollectionFeatured WHERE EXISTS (SELECT 1 FROM STRING_SPLIT(@Tags, ';') AS Query_key
                              WHERE ','+tags+',' LIKE '%,'+Query_key.value+',%')) AS Tagged ON A.CF_No = Tagged.CF_No";
                    }
                    if (string.IsNullOrWhiteSpace(param.CN_Type))
                    {
                        SQLwhere += " WHERE A.IsPublish=1 AND ";
                    }
                    else
                    {
                        SQLwhere += " WHERE A.IsPublish=1 AND CN_Type = (case when @CN_Type='3' then '1' else '2' end) ";
                    }

                    // The name is matched as a substring of either language's featured name. % and
                    // _ in the input act as LIKE wildcards, because the parameter is concatenated
                    // inside the pattern.
                    if (!string.IsNullOrEmpty(param.CN_Name))
                    {
                        SQLwhere += " AND (CFName_TW LIKE '%'+@CN_Name+'%'";
                        SQLwhere += " OR CFName_EN LIKE '%'+@CN_Name+'%' )";
                    }
                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }
                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }
                    var SQL = @" SELECT COUNT(*) from cCollectionFeatured as A  ";
                    // The count sees the tag join and the name filter as well, so Count matches
                    // the rows the page query can return.
                    r.Count = DBHelper.GetCount(SQL + SQLwhere, param);
                    if (r.Count > 0)
                    {
                        //搜尋條件
                        SQL = @"with c2 as(
                                    select CF_No,tags,STRING_AGG(c2.CodeDesc,',') as CN_Keywords_TW, STRING_AGG(c2.CodeDescEn,',') as CN_Keywords_EN
                                    from cCollectionFeatured
		                                    cross apply string_split(isnull(tags,''),',') as sword
	                                    left join eCodeList as c2 on c2.CodeKey = 'INF01024' and sword.value = c2.CodeID 
                                    where CN_Type=(case when @CN_Type='3' then '1' else '2' end) 
	                                    group by  CF_No,tags
                                    )
                                select 
	                                A.CF_No as CN_Rno, @CN_Type as CN_Type
	                                ,'' as CN_Class_TW, '' as CN_Class_EN, '' as CN_Material_TW, '' as CN_Material_EN
	                                , isnull(c2.CN_Keywords_TW,'') as  CN_Keywords_TW, isnull(c2.CN_Keywords_EN,'') as CN_Keywords_EN
	                                ,isnull(A.CFName_TW,'') as CN_Title_TW, isnull(A.CFName_EN,'') as CN_Title_EN 
	                                ,'' as VA_AuthCH ,'' as VA_AuthEN
                                    ,isnull(A.CF_Img,'') as PreImage ,'' as CN_Age ,'' as CN_AgeDesc
	                                , A.CF_RecordGroups
	                                , A.tags
	                                , @Language as Language 
                                from cCollectionFeatured AS A ";
                        // SQLwhere already holds the optional Tagged join followed by WHERE, so
                        // putting c2 in front keeps every join ahead of the WHERE.
                        SQLwhere = " left join c2 on A.CF_No=c2.CF_No " + SQLwhere;

                        SQLwhere += " ORDER BY A.MODIFYDT DESC ";
                        SQLwhere += string.Format(" OFFSET {0} ROWS", ((param.Page - 1) * param.Count));
                        SQLwhere += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);
                        r.Data = DBHelper.GetData<CollectionForList>(SQL + SQLwhere, param);
                    }
                    #endregion
                }
                else
                {
                    #region 館藏品

                    // In the item branch CN_Name searches the author name columns, while CN_Title
                    // below searches titles. The columns are those of the derived table aliased A,
                    // built from v_cCollection.
                    if (!string.IsNullOrEmpty(param.CN_Name))
                    {
                        SQLwhere += " AND (VA_AuthCH LIKE '%'+@CN_Name+'%' ";
                        SQLwhere += " OR VA_AuthEN LIKE '%'+@CN_Name+'%' )";
                    }
                    if (!string.IsNullOrEmpty(param.CN_Title))
                    {
                        SQLwhere += " AND (A.CN_Title_TW LIKE '%'+@CN_Title+'%'";
                        SQLwhere += " OR A.CN_Title_EN LIKE '%'+@CN_Title+'%')";
                    }

                    // The type fragments work the same way as in CollectionList_NotSearch: an
                    // empty value or "*" adds no real restriction.
                    if (string.IsNullOrWhiteSpace(param.CN_Type))
                    {
                        SQLwhere += " AND 1 =1 ";
                    }
                    else if (param.CN_Type == "*")
                    {
                        SQLwhere += " AND 1 =1 ";
                    }
                    else
                    {
                        SQLwhere += " AND A.CN_Type = @CN_Type ";
                    }

                    // ClassList is joined with ';' into the Classes parameter, and the join text
                    // is added to q_Who, not to SQLwhere.
                    if (param.ClassList != null && param.ClassList.Count > 0)
                    {
                        param.Classes = string.Join(";", param.ClassList);
                        if (!string.IsNullOrEmpty(param.Classes))
                        {
                            // Each value in ClassList becomes one row of STRING_SPLIT and is
                            // matched as a whole code of the comma-separated CN_Class, so a value
                            // "1" does not match a stored "11".
                            q_Who += @" JOIN STRING_SPLIT(@Classes, ';') AS QueryClass
                              ON ','+A.CN_Class+',' LIKE '%,'+QueryClass.value+',%' ";
                        }
                        else
                        {
                            SQLwhere += " AND (A.CN_Class_TW LIKE '%'+''+'%'";
                            SQLwhere += " OR A.CN_Class_EN LIKE '%'+''+'%')";
                        }
                    }

                    // TagList is handled the same way, through the Tags parameter and a second
                    // join in q_Who. An item must match both a class and a tag when both lists are
                    // sent.
                    if (param.TagList != null && param.TagList.Count > 0)
                    {
                        param.Tags = string.Join(";", param.TagList);
                        if (!string.IsNullOrEmpty(param.Tags))
                        {
                            // Tags are matched as whole codes of CN_Keywords in the same way as
                            // classes.
                            q_Who += @" JOIN STRING_SPLIT(@Tags, ';') AS Query_key
                              ON ','+A.CN_Keywords+',' LIKE '%,'+Query_key.value+',%' ";
                        }
                        else
                        {
                            SQLwhere += " AND (A.CN_Keywords_TW LIKE '%'+''+'%'";
                            SQLwhere += " OR A.CN_Keywords_EN LIKE '%'+''+'%')";
                        }
                    }

                    // Both bounds are inclusive, and either can be given without the other. They
                    // compare against the derived CN_Age column, where a null age has already
                    // become ''.
                    if (!string.IsNullOrEmpty(param.AgeStart))
                    {
                        SQLwhere += @" AND A.CN_Age >= @AgeStart ";
                    }

                    if (!string.IsNullOrEmpty(param.AgeEnd))
                    {
                        SQLwhere += @" AND A.CN_Age <= @AgeEnd ";
                    }

                    if (param.Page < 1)
                    {
                        param.Page = 1;
                    }
                    if (param.Count < 1)
                    {
                        param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                    }
                    // Any column that SQLwhere refers to, such as CN_Title_TW, VA_AuthCH, CN_Type,
                    // CN_Age, Is_Featured or MODIFYDT, must be selected in this derived table. A
                    // new filter on another column has to add it here and in the page query below.
                    var SQL = @"
                        select 
                        COUNT(*)
                        from 
                        (
                        select distinct
                        CN_Rno,
                        CN_Type
                        ,isnull(CN_Class_TW,'') as CN_Class_TW,isnull(CN_Class_EN,'') as CN_Class_EN
                        ,isnull(CN_Keywords_TW,'') as CN_Keywords_TW,isnull(CN_Keywords_EN,'') as CN_Keywords_EN
                        ,isnull(CN_Title_TW,'') as CN_Title_TW,isnull(CN_Title_EN,'') as CN_Title_EN 
                        ,VA_AuthCH ,VA_AuthEN
                        ,isnull(PreImage,'') as PreImage ,isnull(CN_Age,'') as CN_Age, isnull(CN_AgeDesc,'') as CN_AgeDesc
                        ,'' as tags
                        ,@Language as Language 
                        ,Is_Featured
                        ,MODIFYDT
                        from v_cCollection as A ";

                    // The class and tag joins go inside the derived table so that they filter
                    // v_cCollection before the outer WHERE. DISTINCT keeps one row for an item
                    // that matches several classes or tags.
                    SQL += q_Who;

                    // WHERE 1=1 lets every fragment in SQLwhere begin with AND, whichever filters
                    // are present.
                    SQL += ") as A  where 1=1 ";
                    r.Count = DBHelper.GetCount(SQL + SQLwhere, param);
                    // Paging and the data query run only when the count is positive.
                    if (r.Count > 0)
                    {
                        //搜尋條件

                        SQL = @"
                        select 
                        CN_Rno,CN_Type
                        ,CN_Class_TW,CN_Class_EN
                        ,CN_Keywords_TW,CN_Keywords_EN
                        ,CN_Title_TW,CN_Title_EN 
                        ,VA_AuthCH ,VA_AuthEN
                        ,PreImage 
                        ,CN_Age
                        ,tags
                        ,Language 
                        ,Is_Featured
                        ,MODIFYDT
                        from 
                        (
                        select distinct
                        CN_Rno,
                        CN_Type
                        ,isnull(CN_Class_TW,'') as CN_Class_TW,isnull(CN_Class_EN,'') as CN_Class_EN
                        ,isnull(CN_Keywords_TW,'') as CN_Keywords_TW,isnull(CN_Keywords_EN,'') as CN_Keywords_EN
                        ,isnull(CN_Title_TW,'') as CN_Title_TW,isnull(CN_Title_EN,'') as CN_Title_EN 
                        ,VA_AuthCH ,VA_AuthEN
                        ,isnull(PreImage,'') as PreImage ,isnull(CN_Age,'') as CN_Age, isnull(CN_AgeDesc,'') as CN_AgeDesc
                        ,'' as tags
                        ,@Language as Language 
                        ,Is_Featured
                        ,MODIFYDT
                        from v_cCollection as A ";

                        // The same q_Who joins are added again, because the page query rebuilds
                        // the derived table from scratch.
                        SQL += q_Who;

                        SQL += ") as A  where 1=1 ";
                        /*排序搜尋結果。*/


                        SQLwhere += " ORDER BY A.Is_Featured desc , A.MODIFYDT desc ";


                        // The same offset arithmetic as the other lists applies: (Page - 1) *
                        // Count rows are skipped.
                        SQLwhere += string.Format(" OFFSET {0} ROWS", ((param.Page - 1) * param.Count));
                        SQLwhere += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                        r.Data = DBHelper.GetData<CollectionForList>(SQL + SQLwhere, param);
                    }
                    #endregion
                }
                #endregion

                return Ok(r);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// 館藏品-列表-進階搜尋用
        /// </summary>
        /// <returns>Json up/fill array</returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<List<CollectionForList>>))]
        [Route("api/CollectionList_Advanced")]
        public IHttpActionResult CollectionList_Advanced(CollectionsAdvancedRequest param)
        {
            try
            {
                if (string.IsNullOrEmpty(param.Language))
                {
                    return Ok();
                }
                var r = new Response<List<CollectionForList>>();
                string SQLwhere = string.Empty;

                // The single search term is compared as a substring against authors, titles,
                // keywords, descriptions and age fields of v_cCollection.
                if (!string.IsNullOrEmpty(param.CN_Title))
                {
                    SQLwhere += " AND (VA_AuthCH LIKE '%'+@CN_Title+'%'";
                    SQLwhere += " OR VA_AuthEN LIKE '%'+@CN_Title+'%')";
                    SQLwhere += " OR (A.CN_Title_TW LIKE '%'+@CN_Title+'%'";
                    SQLwhere += " OR A.CN_Title_EN LIKE '%'+@CN_Title+'%')";
                    SQLwhere += " OR (A.CN_Keywords_TW LIKE '%'+@CN_Title+'%'";
                    SQLwhere += " OR A.CN_Keywords_EN LIKE '%'+@CN_Title+'%')";
                    SQLwhere += " OR (A.CN_Description_TW LIKE '%'+@CN_Title+'%'";
                    SQLwhere += " OR A.CN_Description_EN LIKE '%'+@CN_Title+'%')";
                    SQLwhere += " OR A.CN_Age LIKE '%'+@CN_Title+'%'";
                    SQLwhere += " OR (A.CN_AgeDesc LIKE '%'+@CN_Title+'%'";
                    SQLwhere += " OR A.CN_AgeDesc_EN LIKE '%'+@CN_Title+'%')";
                }
                // The page defaults match the other list actions.
                if (param.Page < 1)
                {
                    param.Page = 1;
                }
                if (param.Count < 1)
                {
                    param.Count = ConfigManager.SystemSettings.DefaultPageSize;
                }
                // The filter is appended straight after WHERE 1=1 on the view, without a derived
                // table or extra joins.
                var SQL = @"select 
                        COUNT(*)
                        from v_cCollection as A where 1=1 " + SQLwhere;

                r.Count = DBHelper.GetCount(SQL, param);
                // As in the other lists, the page query runs only when the count is positive.
                if (r.Count > 0)
                {
                    //搜尋條件

                    SQL = @"
                        select 
                        CN_Rno,
                        CN_Type
                        ,isnull(CN_Class_TW,'') as CN_Class_TW,isnull(CN_Class_EN,'') as CN_Class_EN
                        ,isnull(CN_Keywords_TW,'') as CN_Keywords_TW,isnull(CN_Keywords_EN,'') as CN_Keywords_EN
                        ,isnull(CN_Title_TW,'') as CN_Title_TW,isnull(CN_Title_EN,'') as CN_Title_EN 
                        ,VA_AuthCH ,VA_AuthEN
                        ,isnull(PreImage,'') as PreImage ,isnull(CN_Age,'') as CN_Age, isnull(CN_AgeDesc,'') as CN_AgeDesc
                        ,'' as tags
                        ,@Language as Language 
                        ,Is_Featured
                        ,MODIFYDT
                        from v_cCollection as A where 1=1 " + SQLwhere;

                    /*排序搜尋結果。*/
                    SQLwhere += " order by A.Is_Featured desc ,A.MODIFYDT desc ";

                    // Rows are cut after ordering by Is_Featured and then MODIFYDT, the same order
                    // as the item lists, so pages stay consistent between calls.
                    SQLwhere += string.Format(" OFFSET {0} ROWS", ((param.Page - 1) * param.Count));
                    SQLwhere += string.Format(" FETCH NEXT {0} ROWS ONLY", param.Count);

                    r.Data = DBHelper.GetData<CollectionForList>(SQL + SQLwhere, param);
                }
                return Ok(r);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// 典藏精華-詳細
        /// </summary>
        /// <param name="param"></param>
        /// <returns>Json up/fill array</returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<CollectionFeatured>))]
        [Route("api/GetCollectionFeatured")]
        public IHttpActionResult GetCollectionFeatured(CollectionRequest param)
        {
            // The Id here is a featured CF_No, not a collection item number.
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok(new Response<CollectionFeatured>());
            }
            try
            {
                var r = new Response<CollectionFeatured>();

                #region main
                // Only type-1 featured entries are matched, and the CTE limits itself to that type
                // as well. The keyword columns are not wrapped in isnull, so an entry without
                // matching codes can return them as null.
                var SQL = @" 
with c2 as(
    select CF_No,tags,STRING_AGG(c2.CodeDesc,',') as CN_Keywords_TW, STRING_AGG(c2.CodeDescEn,',') as CN_Keywords_EN
    from cCollectionFeatured
		    cross apply string_split(tags,',') as sword
	    left join eCodeList as c2 on c2.CodeKey = 'INF01024' and sword.value = c2.CodeID 
    where CN_Type=1 
	    group by  CF_No,tags
    )
select 
	A.CF_No, A.CF_Img, A.CFName_TW, A.CFName_EN
	, A.CFInfo_TW, A.CFInfo_EN, A.CF_RecordGroups
	, A.tags, c2.CN_Keywords_TW, c2.CN_Keywords_EN
	, @Language as Language 
from cCollectionFeatured AS A
left join c2 on A.CF_No=c2.CF_No 
WHERE A.IsPublish=1 AND A.CN_Type=1 AND A.CF_No = @Id ";

                // A null result, meaning no published type-1 entry with that CF_No, leaves r
                // empty.
                var data = DBHelper.GetSingleData<CollectionFeatured>(SQL, param);
                #endregion

                #region relations
                if (data != null)
                {
                    // Sections are read only in the requested language and sorted by DataSeq and
                    // then SectionType. DataHelper.DetailGrouping receives those rows together
                    // with the language, and its result becomes DetailList.
                    SQL = @" 
SELECT DataSeq, SectionType, SectionDesc, SectionLink 
FROM cCollectionFeaturedDetail 
WHERE CF_No = @Id and CFLang = @Language ORDER BY DataSeq ASC, SectionType ASC ";
                    data.DetailList = DataHelper.DetailGrouping(DBHelper.GetData<EventDetail>(SQL, param), param.Language);

                    // The join to cCollection keeps a highlight with no linked items from giving
                    // a row with null item fields.
                    SQL = @" 
select 
	C.CN_Rno ,C.CN_Type
--,t3.CodeDesc as CN_Type_TW ,t3.CodeDescEn as CN_Type_EN 
	,isnull(C.CN_Title_TW,'') as CN_Title_TW, isnull(C.CN_Title_EN,'') as CN_Title_EN
	,isnull(CI.ImgPath,'') as PreImage ,isnull(C.CN_Age,'') as CN_Age ,isnull(C.CN_AgeDesc,'') as CN_AgeDesc
    , @Language as Language 
	from cCollectionFeatured AS A
	left join cCollectionFeaturedCP AS B on A.CF_No =B.CF_No
	join cCollection AS C on B.CN_Rno=C.CN_Rno
	--left join eCodeList as t3 on C.CN_Type=t3.CodeID and t3.CodeKey='INF01007'
	left join cCollectionImgs as CI on C.CN_Rno=CI.CN_Rno and CI.DataSeq='001' and CI.Is_Publish=1 
where A.IsPublish=1 AND A.CN_Type=1 AND A.CF_No= @Id 
order by B.dataseq ";
                    // Linked items follow the dataseq order of cCollectionFeaturedCP and use the
                    // published '001' image as PreImage.
                    data.RelationList = DBHelper.GetData<CRelation>(SQL, param);
                    r.Count = 1;
                    r.Data = data;
                }
                #endregion

                return Ok(r);
            }
            catch (Exception)
            {
                return BadRequest();
            }   
        }


        /// <summary>
        /// 典藏精華-詳細
        /// </summary>
        /// <param name="param"></param>
        /// <returns>Json up/fill array</returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "成功", typeof(Response<CollectionRecordGroup>))]
        [Route("api/GetCollectionRecordGroup")]
        public IHttpActionResult GetCollectionRecordGroup(CollectionRequest param)
        {
            // This uses the same guard and Id meaning as GetCollectionFeatured, but it reads
            // type-2 featured entries.
            if (string.IsNullOrEmpty(param.Language) || string.IsNullOrEmpty(param.Id))
            {
                return Ok(new Response<CollectionRecordGroup>());
            }
            try
            {
                var r = new Response<CollectionRecordGroup>();

                #region main
                // This has the same shape as the highlight query, with the entry type fixed to 2
                // in the CTE and in the outer WHERE.
                var SQL = @" 
with c2 as(
    select CF_No,tags,STRING_AGG(c2.CodeDesc,',') as CN_Keywords_TW, STRING_AGG(c2.CodeDescEn,',') as CN_Keywords_EN
    from cCollectionFeatured
		    cross apply string_split(tags,',') as sword
	    left join eCodeList as c2 on c2.CodeKey = 'INF01024' and sword.value = c2.CodeID 
    where CN_Type=2 
	    group by  CF_No,tags
    )
select 
	A.CF_No, A.CF_Img, A.CFName_TW, A.CFName_EN
	, A.CFInfo_TW, A.CFInfo_EN, A.CF_RecordGroups
	, A.tags, c2.CN_Keywords_TW, c2.CN_Keywords_EN
	, @Language as Language 
from cCollectionFeatured AS A
left join c2 on A.CF_No=c2.CF_No 
WHERE A.IsPublish=1 AND A.CN_Type=2 AND A.CF_No = @Id ";

                var data = DBHelper.GetSingleData<CollectionRecordGroup>(SQL, param);
                #endregion

                #region relations
                if (data != null)
                {
                    SQL = @" 
SELECT DataSeq, SectionType, SectionDesc, SectionLink 
FROM cCollectionFeaturedDetail 
WHERE CF_No = @Id and CFLang = @Language ORDER BY DataSeq ASC, SectionType ASC ";
                    // Here the section rows are stored directly as a CFDetail list, without the
                    // DataHelper.DetailGrouping step used for highlights.
                    data.DetailList = DBHelper.GetData<CFDetail>(SQL, param);

                    // C2 takes the published items whose CN_RecordGroups equals the entry's
                    // CF_RecordGroups. It gives one row per combination of RecordGroups,
                    // SubRecordGroups, Set and File, with qvalue holding their CN_Rno values
                    // joined by commas, and null parts become '' so they can group and join. C1
                    // adds the sort keys from CollectionRecordGroupOrder. The outer query splits
                    // qvalue back into one row per item, so items "5" and "7" in the same file
                    // give two rows. It then sorts by those keys, where nulls come first. Within
                    // one combination, the item order is not fixed by the ORDER BY.
                    SQL = @" 

With C2 as(
select　STRING_AGG(CN_Rno,',')as qvalue
, isnull(CN_RecordGroups,'') as CN_RecordGroups,isnull(CN_SubRecordGroups,'') as CN_SubRecordGroups
,isnull(CN_Set,'') as CN_Set,isnull(CN_File,'') as CN_File 
from cCollection
where CN_RecordGroups=(select CF_RecordGroups from cCollectionFeatured where CF_No=@Id AND CN_Type=2) 
    and Is_Publish=1
group by CN_RecordGroups,CN_SubRecordGroups,CN_Set,CN_File
),C1 as(
	select C2.*,Order_RecordGroups ,Order_SubRecordGroups ,Order_Set ,Order_File
	from C2
	left join CollectionRecordGroupOrder as T1 on C2.CN_RecordGroups=T1.CN_RecordGroups and C2.CN_SubRecordGroups=T1.CN_SubRecordGroups 
		and C2.CN_Set=T1.CN_Set and C2.CN_File=T1.CN_File
)
select A.cn_rno  as CF_No,C1.qvalue 
	,C1.CN_RecordGroups ,C1.CN_SubRecordGroups ,C1.CN_Set ,C1.CN_File
    ,A.CN_Type 
	--,t3.CodeDesc as CN_Type_TW ,t3.CodeDescEn as CN_Type_EN 
	,isnull(A.CN_Title_TW,'') as CN_Title_TW, isnull(A.CN_Title_EN,'') as CN_Title_EN
	,isnull(CI.ImgPath,'') as CF_Img ,isnull(A.CN_Age,'') as CN_Age  ,isnull(A.CN_AgeDesc,'') as CN_AgeDesc
	, @Language as Language 
	from C1
		cross apply string_split(C1.qvalue,',') as qv
		left join cCollection as A on A.CN_Rno=qv.value and Is_Publish=1 
		left join eCodeList as t3 on A.CN_Type=t3.CodeID and t3.CodeKey='INF01007'
		left join cCollectionImgs as CI on A.CN_Rno=CI.CN_Rno and CI.DataSeq='001' and CI.Is_Publish=1 
		group by A.cn_rno,C1.qvalue
        ,A.CN_Type 
		--,t3.CodeDesc ,t3.CodeDescEn 
		,C1.CN_RecordGroups ,C1.CN_SubRecordGroups ,C1.CN_Set ,C1.CN_File
		,A.CN_Title_TW ,A.CN_Title_EN ,CI.ImgPath ,A.CN_Age ,A.CN_AgeDesc
        ,Order_RecordGroups ,Order_SubRecordGroups ,Order_Set ,Order_File
	order by Order_RecordGroups ,Order_SubRecordGroups ,Order_Set ,Order_File 
--CN_RecordGroups,CN_SubRecordGroups,CN_Set,CN_File ";

                    // The rows arrive ordered by folder, and the loop below depends on that to put
                    // each folder's items together.
                    var list = DBHelper.GetData<CFDirTemp>(SQL, param);
                    data.DirList = new List<CFDir>();
                    // DirName holds the folder name of the previous row. dir is the folder
                    // currently being filled.
                    string DirName = string.Empty;
                    CFDir dir = new CFDir();
                    foreach (var l in list)
                    {
                        // The folder name joins the non-empty hierarchy parts with '>'. For
                        // example, "R", "", "S", "F", "" gives "R>S>F>", and TrimEnd turns it into
                        // "R>S>F".
                        string dn = ((string.IsNullOrEmpty(l.CN_RecordGroups) ? "" : l.CN_RecordGroups + ">") +
                            (string.IsNullOrEmpty(l.CN_SubRecordGroups) ? "" : l.CN_SubRecordGroups + ">") +
                            (string.IsNullOrEmpty(l.CN_Set) ? "" : l.CN_Set + ">") +
                            (string.IsNullOrEmpty(l.CN_File) ? "" : l.CN_File + ">") +
                            (string.IsNullOrEmpty(l.CN_Case) ? "" : l.CN_Case));
                        dn = dn.TrimEnd('>');
                        // In this query CF_No carries the item's CN_Rno, and CF_Img carries its
                        // '001' preview image, so both are copied into the CRelation fields of the
                        // same meaning.
                        var relation = new CRelation { CN_Rno = l.CF_No, CN_Age = l.CN_Age, CN_AgeDesc = l.CN_AgeDesc, CN_Type = l.CN_Type, Language = l.Language, CN_Title_TW = l.CN_Title_TW, CN_Title_EN = l.CN_Title_EN, PreImage = l.CF_Img };
                        // A new folder is started whenever the name changes from the previous row.
                        // Two non-adjacent runs with the same name therefore become two folders.
                        if (DirName != dn)
                        {
                            // The finished folder is added only when it has a name, which skips
                            // the placeholder created before the loop.
                            if (!string.IsNullOrEmpty(dir.DirName))
                                data.DirList.Add(dir);
                            DirName = dn;
                            dir = new CFDir { DirName = dn, RelationList = new List<CRelation>() };
                        }
                        dir.RelationList.Add(relation);
                    }
                    // Adds the last open folder, which the loop never closes itself; an empty list
                    // opened none.
                    if (!string.IsNullOrEmpty(dir.DirName))
                        data.DirList.Add(dir);
                    // A found entry is reported as Count 1, even though DirList may hold many
                    // folders.
                    r.Count = 1;
                    r.Data = data;
                }
                #endregion

                return Ok(r);
            }
            catch (Exception)
            {
                return BadRequest();
            }   
        }

    }
}
