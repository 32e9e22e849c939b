/*
 * Reshapes a flat, ordered list of event detail sections into a nested structure, and supplies a
 * seconds-based version number. DetailGrouping walks the sections once. It folds some section
 * types under the nearest earlier parent, rewrites video links into embed form and sets aside type
 * "013" sections. A second pass loads code descriptions and artist records through DBHelper and
 * attaches generated author sections to those "013" sections. The model classes call GetVersion to
 * add a changing query value to image URLs.
 */
using VELLAREX.Models;
using PetaPoco;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELLAREX.Helper
{
    public static class DataHelper
    {
        /// <summary>
        /// Grouping depends on input order, because a child must come after its parent. Every
        /// item's RelatedItems is reset, so any children set earlier are discarded. Example: types
        /// 002, 002, 006, 007, 008 yield two top-level items. The first 002 holds the second 002,
        /// and the 006 holds the 007 and the 008.
        /// </summary>
        public static List<EventDetail> DetailGrouping(List<EventDetail> DetailGroup, string Language)
        {
            var returnValue = new List<EventDetail>();
            // The current parent changes only in the 002 and 006 cases, so other types in between
            // don't break a group: 006, 010, 007 still nests the 007 under the 006. It starts as a
            // blank item, so an early 007 or 008 stays at the top level.
            EventDetail tmpItem = new EventDetail();
            List<EventDetail> ArtworkExhibition = new List<EventDetail>();

            foreach (var item in DetailGroup)
            {
                item.RelatedItems = new List<EventDetail>();

                switch (item.SectionType)
                {
                    case "002":
                        if (tmpItem.SectionType == "002")
                        {
                            tmpItem.RelatedItems.Add(item);
                        }
                        else
                        {
                            tmpItem = item;
                            returnValue.Add(item);
                        }

                        break;
                    case "006":
                        tmpItem = item;
                        returnValue.Add(item);
                        break;
                    case "007":
                        if (tmpItem.SectionType == "006")
                        {
                            tmpItem.RelatedItems.Add(item);
                        }
                        else
                        {
                            returnValue.Add(item);
                        }

                        break;
                    case "008":
                        if (tmpItem.SectionType == "006")
                        {
                            tmpItem.RelatedItems.Add(item);
                        }
                        else
                        {
                            returnValue.Add(item);
                        }

                        break;
                    case "010":
                        // With "v=", everything after it, including any later query text, becomes
                        // the id. Otherwise the last '/' segment is used, so a link ending in /XYZ
                        // becomes an embed link ending in /XYZ. Empty links pass through
                        // unchanged.
                        if (!string.IsNullOrEmpty(item.SectionLink))
                        {
                            if (item.SectionLink.Contains("v="))
                            {
                                item.SectionLink = "https://www.youtube.com/embed/" + item.SectionLink.Substring(item.SectionLink.IndexOf("v=") + 2);
                            }
                            else
                            {
                                item.SectionLink = "https://www.youtube.com/embed/" + item.SectionLink.Split('/').Last();
                            }
                        }

                        returnValue.Add(item);
                        break;
                    case "013":
                        ArtworkExhibition.Add(item);
                        returnValue.Add(item);
                        break;
                    default:
                        returnValue.Add(item);
                        break;
                }
            }

            if (ArtworkExhibition.Any())
            {
                var codeList = DBHelper.GetData<Code>("SELECT CodeId, CodeDesc, CodeDescEn FROM eCodeList WHERE CodeKey = 'EVT01012'", null);
                // All the SectionLink values are sent as one list parameter and compared with
                // VA_No, so a single query covers every artist.
                var AuthorList = DBHelper.GetData<Artist>("SELECT VA_No, VA_Pic, VA_AuthCH, VA_AuthEN, VAS_BrfIntroCH, VAS_BrfIntroEN FROM cVarArt WHERE VA_No in (@0)", ArtworkExhibition.Select(a => a.SectionLink).ToList());

                string checkString = null;
                EventDetail head = null;

                // The sections form runs of equal consecutive SectionContent code ids. Only the
                // first of each run becomes the head and gets the localized description.
                // checkString keeps the raw id, so the rest of the run still matches it after the
                // head's text is replaced.
                foreach (var item in ArtworkExhibition)
                {
                    if (item.SectionContent != checkString)
                    {
                        checkString = item.SectionContent;
                        head = item;

                        var code = codeList.FirstOrDefault(c => c.CodeID == item.SectionContent);

                        if (code != null)
                        {
                            item.SectionContent = Language == "TW" ? code.CodeDesc : code.CodeDescEn;
                        }
                    }

                    var author = AuthorList.FirstOrDefault(a => a.VA_No.ToString() == item.SectionLink);

                    if (author != null)
                    {
                        // The 006, 007 and 008 nesting matches the shape the first pass builds. A
                        // section with no matching artist adds nothing.
                        head.RelatedItems.Add(new EventDetail
                        {
                            Sequence = item.Sequence,
                            SectionType = "006",
                            SectionContent = author.VA_Pic,
                            RelatedItems = new List<EventDetail>
                            {
                                new EventDetail
                                {
                                    Sequence = item.Sequence,
                                    SectionType = "007",
                                    SectionContent = Language == "TW" ? author.VA_AuthCH : author.VA_AuthEN,
                                    SectionLink = author.VA_No.ToString()
                                },
                                new EventDetail
                                {
                                    Sequence = item.Sequence,
                                    SectionType = "008",
                                    SectionContent = Language == "TW" ? author.VAS_BrfIntroCH : author.VAS_BrfIntroEN
                                }
                            }
                        });
                    }
                }

                // Drops each 013 section that has no children: every non-head item of a run, and
                // any head whose artists were all missing.
                returnValue = returnValue.Where(r => r.SectionType != "013" || r.RelatedItems.Any()).ToList();
            }

            return returnValue;
        }

        /// <summary>
        /// Returns whole seconds since the fixed UTC epoch; one day after it gives 86400.
        /// </summary>
        public static long GetVersion()
        {
            var time = DateTime.Now;
            time = time.ToUniversalTime();

            var epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan diff = time.Subtract(epoch);

            return (long)diff.TotalSeconds;
        }
    }
}
