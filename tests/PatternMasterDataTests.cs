/*
 * Checks PatternMasterData against the sample database. It checks the table layout, then, for each
 * pattern kind, that building from a one-row Pattern key adds exactly one row to that kind's table
 * with the stored key and its comment.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class PatternMasterDataTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public PatternMasterDataTests(SampleDatabase db) => this.db = db;

        [Fact]
        public void LoadTableStructureAddsTheEmptySelvageTable()
        {
            DataTable table = db.Connect(new PatternMasterData()).LoadTableStructure(new DataSet()).Tables["WTLEIST"];
            Assert.Empty(table.Rows);
            // The column list is checked even though the table has no rows.
            Assert.Contains("WTLPASSNR", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        // The pattern kinds ArticleTechnic.GetData queues, keyed as it keys them (trimmed).
        [Theory]
        [InlineData("WTSAER", "WTBSRFNR", "WP1", "WP1", "经向红白间隔")]
        [InlineData("WTLEIST", "WTLLEIST", "SEL2", "SEL2", "")]
        [InlineData("SDDAT", "SDKEY", "TW2/1", "00TW2/1                V", "斜纹向右")]
        [InlineData("WTEINZ", "WTEEINZNR", "2", "2", "")]
        [InlineData("WTSCHUSS", "WTSSFLGNR", "WF1", "WF1", "")]
        [InlineData("WTPASS", "WTPPASSNR", "P8", "P8", "")]
        public void BuildPatternMasterDataReadsThePatternWithItsComment(string table, string keyName, string key, string stored, string comment)
        {
            var pattern = new DataTable("Pattern");
            foreach (string column in new[] { "PatternTable", "PatternType", "PatternKeyName", "PatternKey" }) pattern.Columns.Add(column);
            var data = db.Connect(new PatternMasterData());
            DataSet set = data.BuildPatternMasterData(data.LoadTableStructure(new DataSet()), pattern.Rows.Add(table, "", keyName, key));
            // Single fails unless exactly one row was added for the pattern.
            DataRow row = set.Tables[table].Rows.Cast<DataRow>().Single();
            Assert.Equal(stored, row[keyName].ToString().TrimEnd());
            Assert.Equal(comment, row["COMMENTCN"].ToString());
        }
    }
}
