/*
 * Posts member lists to LineMemberPost and checks three things: new UIDs are added, a known UID is
 * updated in place, and a body without MemberList is refused with 400.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace VELLAREX.Tests
{
    public class LineMemberTests
    {
        [Fact]
        public void LineMemberPostStoresNewMembersUpdatesKnownOnesAndRefusesNoList()
        {
            Db.Seed("LineMember", "");
            var first = Api.Post("/api/LineMemberPost", new
            {
                MemberList = new[]
                {
                    new { Name = "Ann", Email = "ann@example.test", TAG = "a", Memo = "m", CREATEDT = "2026-01-02T03:04:05", UID = "U1" },
                    new { Name = "Bob", Email = "bob@example.test", TAG = "b", Memo = "n", CREATEDT = "2026-01-03T00:00:00", UID = "U2" }
                }
            });
            // The answer echoes the stored members in posted order.
            Assert.Equal(new[] { "U1", "U2" }, first.Select(r => (string)r["UID"]));
            Assert.Equal("Ann", (string)first[0]["Name"]);

            var again = Api.Post("/api/LineMemberPost", new
            {
                MemberList = new[] { new { Name = "Ann", Email = "new@example.test", TAG = "a", Memo = "m", CREATEDT = "2026-01-02T03:04:05", UID = "U1" } }
            });
            Assert.Equal("new@example.test", (string)again.Single()["Email"]);
            // Posting U1 again changes its email but adds no row, so the UID identifies a member.
            Assert.Equal(2L, Db.Scalar("select count(*) from LineMember"));
            Assert.Equal("new@example.test", Db.Scalar("select email from LineMember where uid = 'U1'"));

            // The third argument is the expected status; a body lacking MemberList must get 400.
            Api.Post("/api/LineMemberPost", new { other = 1 }, HttpStatusCode.BadRequest);
        }
    }
}
