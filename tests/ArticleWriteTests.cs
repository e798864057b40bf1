/*
 * Write-side tests: articles are created through ARTICLEMASTERData, then read back through
 * GreigeMasterData and with raw SQL on the fixture's proxy. Create builds the screen row and the
 * dispo settings the creation needs, Load rebuilds an article's greige data from a WAFARBEN key,
 * and Values flattens any query into colon-joined strings for exact compares. All tests of the
 * class share one fixture database, so the creating tests each use their own article number and
 * mostly filter their queries on it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ReflectionStudio.Core.Events;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class ArticleWriteTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public ArticleWriteTests(SampleDatabase db) => this.db = db;

        /// <summary>
        /// Each call builds a new ARTICLEMASTERData acting as USER1, padded to eight characters.
        /// </summary>
        private ARTICLEMASTERData Article() => db.Connect(new ARTICLEMASTERData(db.OracleDB, db.Proxy, "USER1   "));

        private DataSet Load(string article, string colour)
        {
            // The greige reader runs with a blank user of eight spaces.
            var greige = db.Connect(new GreigeMasterData(db.OracleDB, db.Proxy, "        "));
            DataSet set = greige.LoadTableStructure(new DataSet());
            // Clone copies WAFARBEN's columns but not its rows, so the key row lives in a separate
            // table and leaves set unchanged.
            DataRow key = set.Tables["WAFARBEN"].Clone().Rows.Add();
            key["WAFART"] = article;
            key["WAFVAR"] = "01";
            key["WAFZUSATZ"] = colour;
            return greige.BuildGreigeMasterData(set, key);
        }

        private INTEXDataSet Create(string article, DataSet more = null)
        {
            var ui = new DataTable();
            // Three string columns and WANEUD as decimal; the values added below follow this
            // order, 20260201 going into WANEUD.
            foreach (string c in new[] { "WAART", "WAVAR", "WANEUB" }) ui.Columns.Add(c);
            ui.Columns.Add("WANEUD", typeof(decimal));
            INTEXDataSet setData = new INTEXDataSet();
            // CreateWASTAMM takes its dispo settings from setData, so the row with ID "1" is
            // merged in before the call; more, such as a QueryVKPOS result, is merged the same
            // way.
            setData.Merge(Article().LoadSetDispo("1"));
            if (more != null) setData.Merge(more);
            // setData goes by ref, so the set returned is whatever CreateWASTAMM left in the
            // variable.
            Article().CreateWASTAMM(ui.Rows.Add(article, "01", "USER1", 20260201m), ref setData, "RED", "F01");
            return setData;
        }

        /// <summary>
        /// Each row becomes its values trimmed and joined with ":", so a row (B, F01) gives "B:F01"
        /// and a DBNull gives an empty part, as in "00:HL5005.01:".
        /// </summary>
        private string[] Values(string sql) =>
            db.Proxy.RunCommand(sql, new Dictionary<string, object>()).Tables[0].Rows.Cast<DataRow>()
                .Select(row => string.Join(":", row.ItemArray.Select(v => v.ToString().Trim()))).ToArray();

        [Fact]
        public void CreatedArticleLandsInTheDatabaseWithItsWeaveAndDraftRegistered()
        {
            Create("HL5005");
            DataSet set = Load("HL5005", "RED");
            DataRow article = set.Tables["WASTAMM"].Rows.Cast<DataRow>().Single();
            // WAWERK/WAABT from the dispo row; WATSDSCH and WAFSTDGW as ValidateWASTAMM recalculated them
            Assert.Equal("001:WEB:HL5005.01:6299:3140", string.Join(":", new[] { "WAWERK", "WAABT", "WABIND", "WATSDSCH", "WAFSTDGW" }
                .Select(c => article[c].ToString().Trim())));
            Assert.Equal("RED", set.Tables["WAFARBEN"].Rows.Cast<DataRow>().Single()["WAFZUSATZ"].ToString().Trim());
            // WTGEW and WASTPASS must point at a weave and a draft named after the article itself,
            // HL5005.01.
            Assert.Equal("HL5005.01", set.Tables["WTGEW"].Rows.Cast<DataRow>().Single()["WTGSFLG"].ToString().Trim());
            Assert.Equal("HL5005.01", set.Tables["WASTPASS"].Rows.Cast<DataRow>().Single()["WSPPASS"].ToString().Trim());
            // Only the colourway's B row is checked, and it must hold the finish F01 passed to
            // CreateWASTAMM.
            Assert.Equal(new[] { "B:F01" }, Values("SELECT WAFZUART, WAFZUSATZ FROM WAFARBEN WHERE WAFART='HL5005' AND WAFZUART='B'"));
            // SDDAT and WTPASS are read raw to show the article's own weave and draft were
            // registered as new entries.
            Assert.Equal(new[] { "0109:00HL5005.01            V:HL5005.01" }, Values("SELECT * FROM SDDAT WHERE SDKEY LIKE '00HL5005%'"));
            Assert.Equal(new[] { "00:HL5005.01:" }, Values("SELECT * FROM WTPASS WHERE WTPPASSNR='HL5005.01'"));
        }

        [Fact]
        public void WeaveAndDraftAreRegisteredOnlyWhenMissing()
        {
            var greige = db.Connect(new GreigeMasterData(db.OracleDB, db.Proxy, "        "));
            // TW2/1 and P8 already exist in the sample data, so both inserts must leave the single
            // rows there; the weave is passed with trailing spaces and still matched.
            greige.InsertWABIND("TW2/1          ");
            greige.InsertWTPASS("P8");
            Assert.Single(Values("SELECT * FROM SDDAT WHERE SDKEY LIKE '00TW2/1%'"));
            Assert.Single(Values("SELECT * FROM WTPASS WHERE WTPPASSNR='P8'"));
        }

        [Fact]
        public void ArticleMadeForASalesPositionBecomesItsGreigeArticle()
        {
            var position = new DataTable();
            foreach (string c in new[] { "VKPAUFKRS", "VKPAUFLFD", "VKPAUFPOS" }) position.Columns.Add(c);
            // The QueryVKPOS result, with its VAART, VAFARBEN and WDECK rows, is merged into the
            // set that CreateWASTAMM works on.
            INTEXDataSet setData = Create("HL6006", Article().QueryVKPOS(position.Rows.Add("K1", "000001", "001")));

            // the planning article comes from the coverage row as it was
            Assert.Equal("HL1001", Load("HL6006", "RED").Tables["WASTAMM"].Rows[0]["WADART"].ToString().Trim());
            // These queries have no WHERE, so each asserts that the whole table holds one row and
            // that it names HL6006.
            Assert.Equal(new[] { "HL6006:01" }, Values("SELECT VAAPART, VAAPVAR FROM VAART"));
            Assert.Equal(new[] { "HL6006:01:RED:F01" }, Values("SELECT VAFPART, VAFPVAR, VAFFFARBE, VAFBESCHICH FROM VAFARBEN"));
            Assert.Equal(new[] { "HL6006:01" }, Values("SELECT WDART, WDVAR FROM WDECK"));
        }

        [Fact]
        public void ArticleFailingItsCheckStopsTheSaveWithItsMessageAndWritesNothing()
        {
            // Counts of the six tables an article creation writes, in one row, so before and after
            // compare as one string.
            const string count = "SELECT (SELECT COUNT(*) FROM WASTAMM), (SELECT COUNT(*) FROM WAFARBEN), (SELECT COUNT(*) FROM WTGEW), "
                + "(SELECT COUNT(*) FROM WASTPASS), (SELECT COUNT(*) FROM SDDAT), (SELECT COUNT(*) FROM WTPASS)";
            string[] before = Values(count);
            var messages = new List<string>();
            // EventDispatcher.Instance is one static object, so messages raised by tests running
            // in parallel can land here too; the lock guards the list and the assert uses Contains
            // rather than an exact list.
            System.EventHandler<StatusEventArgs> listen = (sender, e) => { lock (messages) messages.Add(e.Message); };
            EventDispatcher.Instance.StatusChanged += listen;
            // An empty article number must fail the check; removing the handler in finally keeps
            // it from outliving this test.
            try { Create(""); }
            finally { EventDispatcher.Instance.StatusChanged -= listen; }
            Assert.Contains("ValidateWASTAMM未通过检查:WAART 为空", messages);
            // Equal counts show nothing was written to any of the six tables.
            Assert.Equal(before, Values(count));
        }

        [Fact]
        public void SaveWhoseDatabaseWriteFailsIsNotReportedAsSaved()
        {
            // RAISE(ABORT) makes any insert into WTGEW for an article starting HL7007 fail with
            // the message disk full; the trigger stays in the fixture database, but only those
            // rows match it.
            db.Proxy.RunCommand("CREATE TRIGGER WTGEW_FULL BEFORE INSERT ON WTGEW WHEN NEW.WTGART LIKE 'HL7007%' BEGIN SELECT RAISE(ABORT, 'disk full'); END",
                new Dictionary<string, object>());
            // The failed write must come back as false from SaveWASTAMM, not as an exception.
            Assert.False(Article().SaveWASTAMM(Create("HL7007"), "RED", "F01"));
        }

        [Fact]
        public void WeftYarnsSavedLoadWithTheColourway()
        {
            DataTable weft = Load("HL1001", "BLU").Tables["WASTGA"];
            // Clone gives an empty table of the same columns, so the saved table holds only the
            // new row, a copy of the first weft yarn.
            DataRow yarn = weft.Clone().Rows.Add(weft.Rows[0].ItemArray);
            yarn["WAGPOS"] = 2m;
            yarn["WAGGART"] = "Y200";
            Article().SaveWASTGA(yarn.Table);
            // The reload is expected to list the existing Y300 first and the added Y200 second.
            Assert.Equal(new[] { "Y300", "Y200" }, Load("HL1001", "BLU").Tables["WASTGA"].Rows.Cast<DataRow>()
                .Select(r => r["WAGGART"].ToString().Trim()));
        }
    }
}
