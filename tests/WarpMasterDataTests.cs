using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class WarpMasterDataTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public WarpMasterDataTests(SampleDatabase db) => this.db = db;

        private static string[] Column(DataTable table, string column) =>
            table.Rows.Cast<DataRow>().Select(row => row[column].ToString().Trim()).ToArray();

        [Fact]
        public void BeamReadsItsOwnRowsSoTheScreenCanBuildSubBeamsWhileWalkingTheLinks()
        {
            var warp = db.Connect(new WarpMasterData());
            DataSet set = warp.LoadTableStructure(new DataSet());
            DataRow key = set.Tables["BSFARB"].Clone().Rows.Add();
            key["BSFKART"] = "HL1001.01";
            key["BSFKVAR"] = "01";
            key["BSFKFARBE"] = "RED";
            set = warp.BuildWarpMasterData(set, key);
            Assert.Equal(new[] { "上浆率10%" }, Column(set.Tables["BSFARB"], "COMMENTS"));
            Assert.Equal(new[] { "Y100", "Y200" }, Column(set.Tables["BASTGA"], "BAGGART"));

            // as ArticleTechnic.GetData does: each sub-beam built into the same set while its links are walked
            foreach (DataRow link in set.Tables["BASTKE"].Rows)
            {
                key["BSFKART"] = link["BAKKART"];
                key["BSFKVAR"] = link["BAKKVAR"];
                key["BSFKFARBE"] = warp.GetGB2312Value(link, "BAKKFARBE");
                set = warp.BuildWarpMasterData(set, key);
            }
            Assert.Equal(new[] { "HL1001.01", "HL1001.01-1" }, Column(set.Tables["BSSATZ"], "BSKART"));
            Assert.Equal(new[] { "HL1001.01", "HL1001.01-1" }, Column(set.Tables["BHSATZ"], "BHKART"));
            Assert.Equal(new[] { "Y100", "Y200", "Y100" }, Column(set.Tables["BASTGA"], "BAGGART"));
        }
    }
}
