using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class FinishMasterDataTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public FinishMasterDataTests(SampleDatabase db) => this.db = db;

        private string[] Articles(string user, string article = "")
        {
            var data = db.Connect(new FinishMasterData());
            data.UserID = user;
            return data.LoadWAASTAMM(user, article).Tables["ARTICLE"].Rows.Cast<DataRow>()
                .Select(row => row["ArtNum"].ToString().Trim()).OrderBy(a => a).ToArray();
        }

        [Fact]
        public void AdminSeesEveryReleasedArticle()
        {
            Assert.Equal(new[] { "HL1001", "HL2002", "HL3003" }, Articles("ADMIN   "));
        }

        [Fact]
        public void UserSeesOwnArticlesAndThoseOfStaffWhoseCardListNamesThem()
        {
            Assert.Equal(new[] { "HL1001", "HL2002" }, Articles("USER1"));
            Assert.Equal(new[] { "HL2002" }, Articles("USER1", "2002"));
        }
    }
}
