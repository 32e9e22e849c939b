/*
 * Defines the collection item shapes sent as JSON. CollectionForList holds the fields of a list
 * entry, and CollectionComplete adds the detail fields on top of it. Each row carries Chinese and
 * English columns plus a Language value, and computed getters pick one of each pair, so the output
 * has a single field per item. With OptIn serialization only members marked JsonProperty are
 * written, so the raw _TW and _EN columns stay out of the JSON. Image paths become full addresses
 * built from the configured image domain and a version query, and Refer holds the fields of a
 * cited book.
 */
using Newtonsoft.Json;
using VELLAREX.BLL;
using VELLAREX.Helper;
using System;
using System.Collections.Generic;

namespace VELLAREX.Models
{
    /// <summary>
    /// Inherits the list fields and their language switch. Language must be set, for example by
    /// PetaPoco through its Column mapping, before serializing, or every switched field here falls
    /// to its English column.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionComplete: CollectionForList
    {
        /// <summary>
        /// 內容描述
        /// </summary>
        [JsonProperty("CN_Desc")]
        public string CN_Desc
        {
            get
            {
                // Only the exact value "TW" picks the Chinese text. Any other value, including
                // null, "EN" or "tw", picks the English one, and a null column is returned as
                // null.
                return ( Language == "TW" ) ? CN_Description_TW : CN_Description_EN;
            }
        }

        /// <summary>
        /// 中文內容描述
        /// </summary>
        public string CN_Description_TW { get; set; }

        /// <summary>
        /// 英文內容描述
        /// </summary>
        public string CN_Description_EN { get; set; }
        

        /// <summary>
        /// 材料 ( 中 || 英 )
        /// </summary>
        [JsonProperty("CN_Material")]
        public string CN_Material
        {
            get
            {
                return (Language == "TW") ? CN_Material_TW : CN_Material_EN;
            }
        }

        /// <summary>
        /// 材料 中文
        /// </summary>
        public string CN_Material_TW { get; set; }

        /// <summary>
        /// 材料 英文
        /// </summary>
        public string CN_Material_EN { get; set; }

        [JsonProperty("CN_Consult")]
        public string CN_Consult
        {
            get
            {
                return ( Language == "TW" ) ? CN_Consult_TW : CN_Consult_EN;
            }
        }

        /// <summary>
        /// 備註查詢
        /// </summary>
        public string CN_Consult_TW { get; set; }

        /// <summary>
        /// 備註查詢英文
        /// </summary>
        public string CN_Consult_EN { get; set; }

        /// <summary>
        /// The record group codes are passed through as stored, with no language switch.
        /// </summary>
        [JsonProperty("CN_RecordGroups")]
        public string CN_RecordGroups { get; set; }

        [JsonProperty("CN_SubRecordGroups")]
        public string CN_SubRecordGroups { get; set; }      
     
        /// <summary>
        /// 套別
        /// </summary>
        [JsonProperty("CN_Set")]
        public string CN_Set { get; set; }



        /// <summary>
        /// 檔別
        /// </summary>
        [JsonProperty("CN_File")]
        public string CN_File { get; set; }
        

        /// <summary>
        /// 件別
        /// </summary>
        [JsonProperty("CN_Case")]
        public string CN_Case { get; set; }        

        
        /// <summary>
        /// 高
        /// </summary>
        [JsonProperty("CN_Size_H")]
        public string CN_Size_H { get; set; }

        /// <summary>
        /// 寬
        /// </summary>
        [JsonProperty("CN_Size_W")]
        public string CN_Size_W { get; set; }

        /// <summary>
        /// 深
        /// </summary>
        [JsonProperty("CN_Size_D")]
        public string CN_Size_D { get; set; }

        /// <summary>
        /// 尺寸描述
        /// </summary>
        [JsonProperty("CN_Size_Desc")]
        public string CN_SpecDesc { get; set; }

        /// <summary>
        /// VA_ID, VA_AuthCH, VA_AuthEN and VA_Auth are declared again here, hiding the base class
        /// members of the same names. Code that holds the object as CollectionForList reads and
        /// writes the base copies, not these.
        /// </summary>
        [JsonProperty("VA_ID")]
        public string VA_ID { get; set; }

        public string VA_AuthCH { get; set; }
        public string VA_AuthEN { get; set; }
        
        [JsonProperty("VA_Auth")]
        public string VA_Auth
        {
            get
            {
                return (Language == "TW") ? VA_AuthCH : VA_AuthEN;
            }
        }

        /// <summary>
        /// 參考文獻
        /// </summary>
        [JsonProperty("Relation")]
        public List<CRelation> Relations { get; set; }

        /// <summary>
        /// Written as "Images". The paths are kept as given, with no image domain or version added,
        /// unlike PreViewImage.
        /// </summary>
        [JsonProperty("Images")]
        public List<string> ImgPath { get; set; }
    }

    /// <summary>
    /// Base shape for a collection list entry. Every switched getter reads Language, so a row whose
    /// Language is missing or not "TW" serializes in English.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionForList
    {
        /// <summary>
        /// 藏品編號
        /// </summary>
        [JsonProperty("id")]
        public string CN_Rno { get; set; }

        /// <summary>
        /// 資源類型
        /// </summary>
        [JsonProperty("CN_Type")]
        public string CN_Type { get; set; }

        /// <summary>
        /// 類別 || 國籍與族群
        /// </summary>
        [JsonProperty("CN_Class")]
        public string CN_Class
        {
            get
            {
                // For example, Language "TW" returns CN_Class_TW, and Language "EN" returns
                // CN_Class_EN.
                return ( Language == "TW" ) ? CN_Class_TW : CN_Class_EN;
            }
        }

        /// <summary>
        /// 類別 || 國籍與族群 ( 中文 )
        /// </summary>
        public string CN_Class_TW { get; set; }

        /// <summary>
        /// 類別 || 國籍與族群 ( 英文 )
        /// </summary>
        public string CN_Class_EN { get; set; }

        /// <summary>
        /// 語言
        /// </summary>
        [PetaPoco.Column("Language")]
        public string Language { get; set; }

        /// <summary>
        /// 藏品名稱 ( 國 || 英 )
        /// </summary>
        [JsonProperty("CN_Title")]
        public string CN_Title
        {
            get
            {
                return ( Language == "TW" ) ? CN_Title_TW : CN_Title_EN ;
            }
        }

        /// <summary>
        /// 藏品名稱
        /// </summary>
        public string CN_Title_TW { get; set; }

        /// <summary>
        /// 藏品名稱(英文)
        /// </summary>
        public string CN_Title_EN { get; set; }

        /// <summary>
        /// 關鍵字眼
        /// </summary>
        [JsonProperty("tags")]
        public string CN_Keywords
        {
            get
            {
                // Written as "tags" rather than under its property name. The chosen column goes
                // out as one string; it is not split into separate keywords.
                return (Language == "TW") ? CN_Keywords_TW : CN_Keywords_EN;
            }
        }

        /// <summary>
        /// 中文關鍵字眼
        /// </summary>
        public string CN_Keywords_TW { get; set; }

        /// <summary>
        /// 英文關鍵字眼
        /// </summary>
        public string CN_Keywords_EN { get; set; }

        [JsonProperty("VA_Auth")]
        public string VA_Auth
        {
            get
            {
                return ( Language == "TW" ) ? VA_AuthCH : VA_AuthEN;
            }
        }
        public string VA_AuthCH { get; set; }
        public string VA_AuthEN { get; set; }

        /// <summary>
        /// Relative image path from storage. It has no JsonProperty, so it is not serialized and is
        /// only used to build PreViewImage.
        /// </summary>
        public string PreImage { get; set; }
        [JsonProperty("PreViewImage")]
        public string PreViewImage
        {
            get
            {
                // A null or empty path gives "" rather than null. Otherwise all trailing slashes
                // are cut from the domain and exactly one is added, so a domain ending in "/" with
                // path "a/b.jpg" yields the bare domain, then "/a/b.jpg?v=", then the value of
                // DataHelper.GetVersion, which is read on every get.
                return ( string.IsNullOrEmpty( PreImage ) ) ? "" : $"{ConfigManager.SystemSettings.ImageDomain.TrimEnd('/')}/{PreImage}" + $"?v={DataHelper.GetVersion()}";
            }
        }

        /// <summary>
        /// 年代斷代
        /// </summary>
        [JsonProperty("CN_Age")]
        public string CN_Age { get; set; }

        /// <summary>
        /// 年代描述
        /// </summary>
        [JsonProperty("CN_AgeDesc")]
        public string CN_AgeDesc { get; set; }
    }

    /// <summary>
    /// This class has no JsonObject OptIn attribute, so Json.NET uses its default opt-out mode and
    /// writes every public property. Here the JsonProperty names match the property names.
    /// </summary>
    public class Refer
    {
        /// <summary>
        /// 引用書刊
        /// </summary>
        [JsonProperty("CR_Book")]
        public string CR_Book { get; set; }

        /// <summary>
        /// 引用頁數
        /// </summary>
        [JsonProperty("CR_Page")]
        public string CR_Page { get; set; }

        /// <summary>
        /// ISBN
        /// </summary>
        [JsonProperty("CR_ISBN")]
        public string CR_ISBN { get; set; }

        /// <summary>
        /// 出版時間
        /// </summary>
        [JsonProperty("CR_Year")]
        public string CR_Year { get; set; }
    }
}
