/*
 * Read-side tests for ARTICLEMASTERData against the sample database, plus tests of the two XML
 * settings files it loads and saves. Each ArticleLookupTests test takes a fresh ARTICLEMASTERData
 * through Data, hands it key rows built by Row, and compares whole columns through Column, trimmed
 * and in row order, so a change in sort order fails a test as surely as a wrong value.
 * SettingsTests work on files in the application folder instead, and run inside Restoring, which
 * puts the shipped bytes back afterwards.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ReflectionStudio.Core;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class ArticleLookupTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public ArticleLookupTests(SampleDatabase db) => this.db = db;

        /// <summary>A row of a new table with the given columns and values, as the callers hand them in.</summary>
        internal static DataRow Row(string table, params string[] columnsAndValues)
        {
            var dt = new DataTable(table);
            // Names sit at even positions and each value follows its name: Row("WASTAMM", "WAART",
            // "HL1001", "WAVAR", "01") gives string columns WAART and WAVAR holding HL1001 and 01.
            for (int i = 0; i < columnsAndValues.Length; i += 2) dt.Columns.Add(columnsAndValues[i]);
            // Length / 2 values are added in column order; with an odd count the last name still
            // becomes a column and is left DBNull.
            return dt.Rows.Add(Enumerable.Range(0, columnsAndValues.Length / 2).Select(i => (object)columnsAndValues[2 * i + 1]).ToArray());
        }

        /// <summary>
        /// Every value is turned to a string and trimmed, so padded values equal the plain literals
        /// in the asserts and DBNull reads as an empty string; a table absent from the set makes
        /// Tables[table] null and the call throws.
        /// </summary>
        private static string[] Column(DataSet set, string table, string column) =>
            set.Tables[table].Rows.Cast<DataRow>().Select(r => r[column].ToString().Trim()).ToArray();

        /// <summary>
        /// A new ARTICLEMASTERData on every access, connected through the class fixture, so no call
        /// sees state left on the object by an earlier one; the fixture itself is one instance for
        /// all tests of this class.
        /// </summary>
        private ARTICLEMASTERData Data => db.Connect(new ARTICLEMASTERData());

        [Fact]
        public void ArticleLookupsReadByArticleAndByCreator()
        {
            // WANEUB is blank in this key row, yet QueryWASTAMM is expected to return the
            // article's creator USER1.
            DataRow article = Row("WASTAMM", "WAART", "HL1001", "WAVAR", "01", "WANEUB", "");
            Assert.Equal(new[] { "RED", "BLU", "F01", "F02" }, Column(Data.ListWAFARBEN(article), "WAFARBEN", "WAFZUSATZ"));
            Assert.Equal(new[] { "USER1" }, Column(Data.QueryWASTAMM(article), "WASTAMM", "WANEUB"));
            // Listing by creator takes part of an article number: "HL" with creator USER1 must
            // give HL1001 and HL4004 in table LISTARTICLE.
            DataSet listed = Data.GetWASTAMM(Row("WASTAMM", "WAART", "HL", "WANEUB", "USER1"));
            Assert.Equal(new[] { "HL1001", "HL4004" }, Column(listed, "LISTARTICLE", "WAART"));
            Assert.Equal(new[] { "全棉色织府绸", "试样未放行" }, Column(listed, "LISTARTICLE", "WABEZ"));
        }

        [Fact]
        public void YarnListsNameTheYarnsAndDecodeTheirColours()
        {
            Assert.Equal(new[] { "Y100", "Y200", "Y300" }, Column(Data.ListGSDAT(), "GSDAT", "GSART"));
            // AddBASTGA must give the same three yarns in the same order as ListGSDAT, with their
            // names in GSCBEZ.
            DataSet colours = Data.AddBASTGA();
            Assert.Equal(new[] { "Y100", "Y200", "Y300" }, Column(colours, "GSCOLOR", "GSCART"));
            Assert.Equal(new[] { "大红", "漂白", "黑色" }, Column(colours, "GSCOLOR", "GSCBEZ"));
        }

        [Fact]
        public void PatternListsDecodeTheirNamesAndBringTheArticlesColourways()
        {
            // Besides its own table, each pattern list is expected to carry a WAFARBEN table of
            // four rows.
            DataSet weft = Data.ListWTSCHUSS(), warp = Data.ListWTSAER();
            Assert.Equal(new[] { "黑红排花" }, Column(weft, "WTSCHUSS", "WTSBEZ"));
            Assert.Equal(new[] { "红白排花" }, Column(warp, "WTSAER", "WTBBEZ"));
            Assert.Equal(4, weft.Tables["WAFARBEN"].Rows.Count);
            Assert.Equal(4, warp.Tables["WAFARBEN"].Rows.Count);
        }

        [Fact]
        public void ReferenceListsReadWeavesDraftsArticlesAndDentings()
        {
            // The sample data holds two weaves and two drafts, and the order P8 before P4 is part
            // of the assert.
            Assert.Equal(new[] { "PL1/1", "TW2/1" }, Column(Data.GetRWABIND(), "WABIND", "WABINDKEY"));
            Assert.Equal(new[] { "P8", "P4" }, Column(Data.GetRWTPASS(), "WTPASS", "WTPPASSNR"));
            Assert.Equal(4, Data.GetRWADART().Tables["WADART"].Rows.Count);
            Assert.Equal(new[] { "2" }, Column(Data.GetRWTEINZ(), "WTEINZ", "WTEEINZNR"));
        }

        [Fact]
        public void QueryVKPOSReadsThePositionsArticleAndColourAndCreatesItsCoverageRowOnce()
        {
            // The key row names the position by its three VKPAUF columns, all as strings.
            DataRow position = Row("VKPOS", "VKPAUFKRS", "K1", "VKPAUFLFD", "000001", "VKPAUFPOS", "001");
            DataSet set = Data.QueryVKPOS(position);
            Assert.Equal(new[] { "HL1001" }, Column(set, "VAART", "VAAPART"));
            Assert.Equal(new[] { "F01" }, Column(set, "VAFARBEN", "VAFBESCHICH"));
            // Single throws unless the set holds exactly one coverage row.
            DataRow coverage = set.Tables["WDECK"].Rows.Cast<DataRow>().Single();
            // Strings are trimmed but other values are compared as they are, and object equality
            // checks type as well as value, so WDDAT must come back as the decimal 20261231, not
            // as a string or a long.
            Assert.Equal(new object[] { "HL1001", "01", "RED", 20261231m }, new[] { "WDART", "WDVAR", "WDFARBE", "WDDAT" }.Select(c => coverage[c] is string s ? s.Trim() : coverage[c]));
            // A second call with the same key must not add another WDECK row.
            Data.QueryVKPOS(position);
            // The count runs over the whole WDECK table of the fixture database and is compared as
            // a long, so 1L checks both the value and its type.
            Assert.Equal(1L, db.Proxy.RunCommand("SELECT COUNT(*) FROM WDECK", new Dictionary<string, object>()).Tables[0].Rows[0][0]);
        }
    }

    /// <summary>
    /// The class only names the collection: xUnit runs the tests of one collection one after
    /// another, and DisableParallelization keeps this collection from running alongside any other,
    /// as both tests rewrite files in the shared application folder.
    /// </summary>
    [CollectionDefinition("Settings files", DisableParallelization = true)]
    public class SettingsFiles
    {
    }

    /// <summary>The settings files in the output folder; each test puts the shipped file back.</summary>
    [Collection("Settings files")]
    public class SettingsTests
    {
        private static void Restoring(string name, System.Action test)
        {
            // The shipped bytes are read before the test runs, so a file that is not there throws
            // before anything changes; the finally block writes them back even when an assert
            // fails.
            string file = Path.Combine(PathHelper.ApplicationPath, name);
            byte[] shipped = File.ReadAllBytes(file);
            try { test(); }
            finally { File.WriteAllBytes(file, shipped); }
        }

        [Fact]
        public void SaveSetDispoWritesWhatLoadSetDispoReadsByID() => Restoring("SETDISPO.XML", () =>
        {
            var data = new ARTICLEMASTERData();
            DataTable dispo = data.LoadSetDispo().Tables["DATADISPO"];
            // The shipped SETDISPO.XML is expected to hold exactly one dispo row, with ABT WEB.
            Assert.Equal("WEB", dispo.Rows.Cast<DataRow>().Single()["ABT"]);
            // The new row gets ID "2" and ABT "SCH" in column order; the last assert reads it back
            // through LoadSetDispo("2") alone.
            dispo.Rows.Add("2", "SIZING", "001", "SCH");
            data.SaveSetDispo(dispo);
            Assert.Equal(2, data.LoadSetDispo().Tables["DATADISPO"].Rows.Count);
            Assert.Equal("SCH", data.LoadSetDispo("2").Tables["DATADISPO"].Rows.Cast<DataRow>().Single()["ABT"]);
        });

        [Fact]
        public void QueryWeavePicksThePegPlanAndDraftingOfSavedWeaves() => Restoring("SETWEAVE.XML", () =>
        {
            var data = new ARTICLEMASTERData();
            DataSet weave = data.LoadSetWEAVE();
            // The keys are passed with trailing spaces here and without them in the last call, so
            // QueryWeave is expected to match either form.
            DataSet picked = data.QueryWeave(weave, "TW2/1          ", "P8             ");
            Assert.Equal(3, picked.Tables["PEGPLAN"].Rows.Count);
            Assert.Equal("顺穿", picked.Tables["DRAFTING"].Rows.Cast<DataRow>().Single()["DFADES"]);
            // Values fill PEGPLAN's columns in order; after saving, the reloaded file must give
            // exactly this one peg-plan row for PL1/1.
            weave.Tables["PEGPLAN"].Rows.Add("PL1/1", "1", "1", "", "");
            data.SaveSetWEAVE(weave);
            Assert.Single(data.QueryWeave(data.LoadSetWEAVE(), "PL1/1", "P8").Tables["PEGPLAN"].Rows);
        });
    }
}
