/*
 * Checks WarpMasterData and the beam handling in ARTICLEMASTERData against the sample database.
 * The tests load one beam and walk its sub-beam links into the same set, create section and direct
 * weaving beams for new colourways and read them back, and save an edited beam with a new yarn
 * row. Column and Beams turn table rows into trimmed strings so a whole list compares in one
 * assert.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class WarpMasterDataTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public WarpMasterDataTests(SampleDatabase db) => this.db = db;

        /// <summary>
        /// Values are trimmed because the stored text is padded.
        /// </summary>
        private static string[] Column(DataTable table, string column) =>
            table.Rows.Cast<DataRow>().Select(row => row[column].ToString().Trim()).ToArray();

        [Fact]
        public void BeamReadsItsOwnRowsSoTheScreenCanBuildSubBeamsWhileWalkingTheLinks()
        {
            var warp = db.Connect(new WarpMasterData());
            DataSet set = warp.LoadTableStructure(new DataSet());
            // A loose key row with BSFARB's columns, reused for every beam built below.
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
            // BSSATZ and BHSATZ then hold the parent beam first and its sub-beam after it.
            Assert.Equal(new[] { "HL1001.01", "HL1001.01-1" }, Column(set.Tables["BSSATZ"], "BSKART"));
            Assert.Equal(new[] { "HL1001.01", "HL1001.01-1" }, Column(set.Tables["BHSATZ"], "BHKART"));
        }

        /// <summary>
        /// Each call makes a new connected ARTICLEMASTERData.
        /// </summary>
        private ARTICLEMASTERData Article() => db.Connect(new ARTICLEMASTERData(db.OracleDB, db.Proxy, "USER1   "));

        /// <summary>Makes the beams of the article's colourway, then loads its data back as the report reads it.</summary>
        private DataSet MakeBeams(string article, string colour, bool section, int ends, int beams)
        {
            var key = new DataTable();
            foreach (string c in "WAART WAVAR WAFZUSATZ WAFART WAFVAR BSFKART BSFKVAR BSFKFARBE".Split(' ')) key.Columns.Add(c);
            // Only the first five columns get values. The BSF columns stay null.
            DataRow row = key.Rows.Add(article, "01", colour, article, "01");
            var greige = db.Connect(new GreigeMasterData(db.OracleDB, db.Proxy, "        "));
            DataRow colourway = greige.BuildGreigeMasterData(new DataSet(), row).Tables["WAFARBEN"].Rows[0];
            // The flag chooses a section warp or a direct weaving beam. ends and beams become the
            // top beam's BSFDZ and BSANZ, as the asserts below show.
            Article().NewWEAVINGBeam(Article().LoadSetDispo(), colourway, section, ends, beams);
            return Article().GetData(row, colour, "");
        }

        private static string[] Beams(DataSet set) => set.Tables["BSSATZ"].Rows.Cast<DataRow>()
            .Select(r => r["BSKART"].ToString().Trim() + ":" + r["BSUCTYP"] + ":" + r["BSFDZ"] + ":" + r["BSANZ"]).ToArray();

        [Fact]
        public void SectionWarpGetsItsWarpBeamsLinkedUnderTheWeavingBeam()
        {
            DataSet set = MakeBeams("HL2002", "WHT", true, 3000, 2);
            Assert.Equal(new[] { "HL2002.01" }, Column(set.Tables["WASTKE"], "WAKKART"));
            // With the section flag, the weaving beam HL2002.01 is type S with 3000 ends and 2.
            // Its two warp beams get suffixes -1 and -2 and are type W.
            Assert.Equal(new[] { "HL2002.01:S:3000:2", "HL2002.01-1:W:640:50", "HL2002.01-2:W:640:50" }, Beams(set));
            Assert.Equal(new[] { "HL2002.01-1", "HL2002.01-2" }, Column(set.Tables["BASTKE"], "BAKKART"));
            Assert.Equal(new[] { "S:001:WEB", "W:001:WEB", "W:001:WEB" }, set.Tables["BHSATZ"].Rows.Cast<DataRow>()
                .Select(r => r["BHTYP"] + ":" + r["BHWERK"] + ":" + r["BHABT"]));
            Assert.Equal(new[] { "WHT", "WHT", "WHT" }, Column(set.Tables["BSFARB"], "BSFKFARBE"));
            // The size row is read straight from the database through the proxy, with no
            // parameters.
            Assert.Single(db.Proxy.RunCommand("SELECT * FROM BSGROE WHERE BSGKART='HL2002.01'", new Dictionary<string, object>()).Tables[0].Rows);
        }

        [Fact]
        public void WeavingBeamStandsAlone()
        {
            // Without the section flag there is one W beam carrying all 2000 ends and no sub-beam
            // links.
            DataSet set = MakeBeams("HL3003", "BLK", false, 2000, 1);
            Assert.Equal(new[] { "HL3003.01:W:2000:1" }, Beams(set));
            Assert.Empty(set.Tables["BASTKE"].Rows);
        }

        [Fact]
        public void SavedSectionBeamAndItsYarnsLoadBack()
        {
            var warp = db.Connect(new WarpMasterData());
            // Here the key row is added to the loaded BSFARB table, not to a clone.
            DataRow key = warp.LoadTableStructure(new DataSet()).Tables["BSFARB"].Rows.Add();
            key["BSFKART"] = "HL1001.01-1";
            key["BSFKVAR"] = "01";
            key["BSFKFARBE"] = "RED";
            DataSet edit = warp.GetData(key);
            // A decimal is assigned, matching the column's type.
            edit.Tables["BSSATZ"].Rows[0]["BSFDZ"] = 2400m;
            // the beam's one yarn row, turned into a second yarn: the only BASTGA row to insert
            DataRow yarn = edit.Tables["BASTGA"].Rows[0];
            yarn["BAGPOS"] = 2m;
            yarn["BAGGART"] = "Y200";
            Article().SaveBASTGA(edit);

            // Reloading with the same key shows what was saved: the new ends count on the beam,
            // and the original Y100 row next to the inserted Y200.
            DataSet set = warp.GetData(key);
            Assert.Equal(new[] { "HL1001.01-1:S:2400:1" }, Beams(set));
            Assert.Equal(new[] { "Y100", "Y200" }, Column(set.Tables["BASTGA"], "BAGGART"));
        }
    }
}
