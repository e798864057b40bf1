/*
 * Tests FinishMasterData's article list, its finish-master read and its finish build against the
 * sample database. Articles returns the trimmed ArtNum column of the ARTICLE table sorted, so the
 * list asserts ignore the query's own order, and Key builds the WAFARBEN key row the other two
 * calls take.
 */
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
            // ADMIN is passed padded to eight characters while USER1 below is not, so both forms
            // must be matched.
            Assert.Equal(new[] { "HL1001", "HL2002", "HL3003" }, Articles("ADMIN   "));
        }

        [Fact]
        public void UserSeesOwnArticlesAndThoseOfStaffWhoseCardListNamesThem()
        {
            Assert.Equal(new[] { "HL1001", "HL2002" }, Articles("USER1"));
            // The fragment "2002" narrows USER1's list to HL2002.
            Assert.Equal(new[] { "HL2002" }, Articles("USER1", "2002"));
        }

        private static DataRow Key(string article, string zusatz)
        {
            var table = new DataTable("WAFARBEN");
            foreach (string column in new[] { "WAFART", "WAFVAR", "WAFZUSATZ" }) table.Columns.Add(column);
            // The values fill article, variant "01" and the colourway or finish code, in column
            // order.
            return table.Rows.Add(article, "01", zusatz);
        }

        [Fact]
        public void GetFinishMasterScalesTheListedColumnsBy10And100And1000()
        {
            // Each expected value is a decimal, and Assert.Equal on object compares type as well
            // as value, so a double or a string would fail.
            DataRow row = db.Connect(new FinishMasterData()).GetFinishMaster(new DataSet(), Key("HL1001", "F01")).Tables["WASTAMM"].Rows[0];
            Assert.Equal(147m, row["WAFBRTL"]);
            Assert.Equal(133m, row["WAFFDDIK"]);
            Assert.Equal(3.5m, row["FEnlongation"]);
            Assert.Equal(18.4m, row["WARSTDGW"]);
            Assert.Equal(120m, row["WAFGRQM"]);
        }

        [Fact]
        public void BuildFinishMasterDataHoldsOnlyTheGivenFinishOfTheLastArticle()
        {
            var data = db.Connect(new FinishMasterData());
            DataSet set = data.BuildFinishMasterData(new DataSet(), Key("HL2002", "F01"));
            // The same set goes into the second call, yet WAFINISH must then hold a single row,
            // for HL1001, so the HL2002 finish from the first call is gone; the finish code passed
            // with trailing spaces still matches.
            DataRow row = data.BuildFinishMasterData(set, Key("HL1001", "F02  ")).Tables["WAFINISH"].Rows.Cast<DataRow>().Single();
            Assert.Equal("HL1001", row["WAFART"].ToString().Trim());
            // WAFBEZ is read through GetGB2312Value and trimmed before the compare.
            Assert.Equal("防皱整理", data.GetGB2312Value(row, "WAFBEZ").Trim());
        }
    }
}
