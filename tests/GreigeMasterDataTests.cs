/*
 * Checks greige article data from the sample database: ARTICLEMASTERData.GetData for one article,
 * colourway and finish, and GreigeMasterData's colourway and finish lists. GetData must return
 * every related table, from the article row down to the warp beams and sub-beams linked to it.
 * Column trims each value and keeps row order, so the asserts check order as well.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class GreigeMasterDataTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public GreigeMasterDataTests(SampleDatabase db) => this.db = db;

        private static string[] Column(DataTable table, string column) =>
            table.Rows.Cast<DataRow>().Select(row => row[column].ToString().Trim()).ToArray();

        [Fact]
        public void ArticleDataHoldsTheColourwayWithItsWeavingAndWarpBeams()
        {
            var table = new DataTable();
            // Only the first three of the eight columns get values; the rest stay DBNull in the
            // row passed to GetData.
            foreach (string c in "WAART WAVAR WAFZUSATZ WAFART WAFVAR BSFKART BSFKVAR BSFKFARBE".Split(' ')) table.Columns.Add(c);
            DataRow row = table.Rows.Add("HL1001", "01", "RED");
            DataSet set = db.Connect(new ARTICLEMASTERData(db.OracleDB, db.Proxy)).GetData(row, "RED", "F01");

            DataRow article = set.Tables["WASTAMM"].Rows.Cast<DataRow>().Single();
            // Numbers are expected as decimals, and object-array equality compares type as well as
            // value, so 160m would not match a double 160.
            Assert.Equal(new object[] { 160m, 128m, 3.5m, 100m, "棉100%" },
                new[] { article["WARWBRT"], article["WARFDDIK"], article["FEnlongation"], article["WARSTDLG"], article["ComCN"] });
            DataRow colourway = set.Tables["WAFARBEN"].Rows.Cast<DataRow>().Single();
            Assert.Equal("红色需对样，批差小于4级", colourway["COMS"]);
            Assert.Equal(new[] { "HL1001.01" }, Column(set.Tables["WASTKE"], "WAKKART"));
            // The weft yarns must come in the order Y300, then Y100.
            Assert.Equal(new[] { "Y300", "Y100" }, Column(set.Tables["WASTGA"], "WAGGART"));
            Assert.Equal(new[] { "WF1" }, Column(set.Tables["WTGEW"], "WTGSFLG"));
            Assert.Equal(new[] { "P8" }, Column(set.Tables["WASTPASS"], "WSPPASS"));
            Assert.Equal(new[] { "F01" }, Column(set.Tables["WAFINISH"], "WAFZUSATZ"));
            // the weaving beam and, through its BASTKE link, the sub-beam, each once
            Assert.Equal(new[] { "HL1001.01", "HL1001.01-1" }, Column(set.Tables["BSSATZ"], "BSKART"));
            // The second beam has no comment and reads as an empty string after the ToString and
            // Trim in Column, as a DBNull would too.
            Assert.Equal(new[] { "上浆率10%", "" }, Column(set.Tables["BSFARB"], "COMMENTS"));
            Assert.Equal(new[] { "HL1001.01-1" }, Column(set.Tables["BASTKE"], "BAKKART"));
            // Two yarn rows belong to the weaving beam and one to the sub-beam.
            Assert.Equal(new[] { "HL1001.01", "HL1001.01", "HL1001.01-1" }, Column(set.Tables["BASTGA"], "BAGART"));
            // The filter expression must find exactly one BHSATZ row for the sub-beam;
            // Assert.Single fails on none or on more.
            Assert.Single(set.Tables["BHSATZ"].Select("BHKART='HL1001.01-1'"));
        }

        [Fact]
        public void ColourwaysAndFinishesAreDecodedCopiesThatSurviveTheScreenClearingItsTable()
        {
            var data = db.Connect(new GreigeMasterData(db.OracleDB, db.Proxy, "        "));
            DataSet ui = new DataSet();
            data.LoadTableStructure(ui);
            // Only article and variant are set on the key, so both colourways of HL1001 are
            // expected.
            DataRow key = ui.Tables["WAFARBEN"].Clone().Rows.Add();
            key["WAFART"] = "HL1001";
            key["WAFVAR"] = "01";

            var colours = new DataTable("ARTICLECOLOR");
            foreach (string c in new[] { "ArtNum", "ArtVar", "ArtColor", "ColorDes" }) colours.Columns.Add(c);
            DataTable result = data.GetGreigeColorWay(colours, key);
            // Clearing the table passed in must leave result with its two rows, so result cannot
            // be that same table object.
            colours.Clear();
            Assert.Equal(new[] { "RED:大红", "BLU:藏青" }, result.Rows.Cast<DataRow>().Select(r => r["ArtColor"] + ":" + r["ColorDes"]));

            var finishes = new DataTable("ARTICLEFINISH");
            // finishes has no columns when passed, yet the result must carry ArtFin and FinishDes,
            // in the order F01, F02.
            result = data.GetGreigeFinish(finishes, key);
            Assert.Equal(new[] { "F01:柔软整理", "F02:防皱整理" }, result.Rows.Cast<DataRow>().Select(r => r["ArtFin"] + ":" + r["FinishDes"]));
        }
    }
}
