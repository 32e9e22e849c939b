/*
 * Checks how DataHelper.DetailGrouping turns a flat list of detail sections into a tree by section
 * type and rewrites video links. Each test builds its input with Sections and compares the tree
 * that Shape prints.
 */
using System.Collections.Generic;
using System.Linq;
using VELLAREX.Helper;
using VELLAREX.Models;
using Xunit;

namespace VELLAREX.Tests
{
    public class DetailGroupingTests
    {
        /// <summary>
        /// Each "type|link" string becomes one section whose Sequence is its index. With no bar the
        /// link is null, so "010|" followed by a link gives type 010 with that link, and "002"
        /// gives type 002 with no link.
        /// </summary>
        static List<EventDetail> Sections(params string[] typeAndLink) =>
            typeAndLink.Select((t, i) => new EventDetail { Sequence = i.ToString(), SectionType = t.Split('|')[0], SectionLink = t.Contains('|') ? t.Split('|')[1] : null }).ToList();

        /// <summary>
        /// Prints each type, then its nested sections in parentheses, recursing. A 002 holding two
        /// 002s prints "002(002 002)".
        /// </summary>
        static string Shape(IEnumerable<EventDetail> items) =>
            string.Join(" ", items.Select(i => i.SectionType + (i.RelatedItems.Any() ? "(" + Shape(i.RelatedItems) + ")" : "")));

        [Fact]
        public void A002RunNestsUnderTheFirst002()
        {
            // The last 002 comes after a 001 yet still lands under the first 002, not under the
            // 001.
            Assert.Equal("002(002 002) 001", Shape(DataHelper.DetailGrouping(Sections("002", "002", "001", "002"), "TW")));
        }

        [Fact]
        public void Sections007And008NestUnderTheLatest006AndStayTopLevelWithoutOne()
        {
            Assert.Equal("007 006 006(007 008)", Shape(DataHelper.DetailGrouping(Sections("007", "006", "006", "007", "008"), "TW")));
            // An 008 with no 006 before it stays top level and does not nest under the 002.
            Assert.Equal("002 008", Shape(DataHelper.DetailGrouping(Sections("002", "008"), "TW")));
        }

        [Fact]
        public void YouTubeLinksBecomeEmbedLinks()
        {
            var items = DataHelper.DetailGrouping(Sections("010|https://www.youtube.com/watch?v=abc", "010|https://youtu.be/xyz"), "TW");

            Assert.Equal(new[] { "https://www.youtube.com/embed/abc", "https://www.youtube.com/embed/xyz" }, items.Select(i => i.SectionLink));
        }
    }
}
