/*
 * Runs the greige master report end to end against a sample database shared by this class.
 * LoadArticle builds one article's data set in steps from the greige, finish, warp, yarn and
 * pattern loaders. WriteReport passes that set to GreigeMasterReport and reopens the workbook it
 * writes. Cell and Hidden then read single cells and row visibility, using 1-based positions. The
 * constructor copies the template into the path the report opens, and WriteReport deletes the
 * earlier output, so each test reads only the file it wrote. The last test calls
 * BuildPatternString directly on hand-built arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit build one SampleDatabase for the whole class and pass it to every
    /// test instance, so anything a test writes to the database is seen by the tests after it.
    /// </summary>
    public class GreigeMasterReportTests : IClassFixture<SampleDatabase>
    {
        // The code's fixed Windows paths are plain file names in the working folder here.
        private const string Template = @"C:\intex.w\Report\HLT\HLTStandard.xls";
        /// <summary>
        /// The output folder is named after the current year and the file after the article number.
        /// The year is fixed when this type is first initialised.
        /// </summary>
        private static readonly string Written = @"C:\intex.w\Report\工艺单\" + DateTime.Now.Year + @"\HL1001.xls";
        private readonly SampleDatabase db;

        public GreigeMasterReportTests(SampleDatabase db)
        {
            this.db = db;
            // The copy overwrites any existing file, so every test starts from the template
            // shipped in the build output's HLT folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HLT", "HLTStandard.xls"), Template, true);
        }

        /// <summary>The set ArticleTechnic.GetData builds for HL1001 RED F01 (GSDAT read as GetYarnMaster reads it).</summary>
        private DataSet LoadArticle()
        {
            var greige = db.Connect(new GreigeMasterData(db.OracleDB, db.Proxy, "        "));
            DataSet set = greige.LoadTableStructure(new DataSet());
            // Clone gives an empty table with WAFARBEN's columns, so the key row carries only
            // lookup values and is never added to the set itself.
            DataRow key = set.Tables["WAFARBEN"].Clone().Rows.Add();
            key["WAFART"] = "HL1001";
            key["WAFVAR"] = "01";
            // Colour and finish are padded to ten characters, the same width the report dictionary
            // uses in WriteReport.
            key["WAFZUSATZ"] = "RED       ";
            set = greige.BuildGreigeMasterData(set, key);
            // The same key row is reused: WAFZUSATZ switches from the colour to the finish before
            // the finish data is built.
            key["WAFZUSATZ"] = "F01       ";
            set = db.Connect(new FinishMasterData()).BuildFinishMasterData(set, key);

            var warp = db.Connect(new WarpMasterData());
            set = warp.LoadTableStructure(set);
            DataRow beam = set.Tables["BSFARB"].Clone().Rows.Add();
            // WASTKE is walked before BASTKE because building a beam adds its sub-beam links to
            // BASTKE, as WarpMasterDataTests shows. Select() returns a snapshot array, so rows
            // added to a table during its own loop are not visited.
            foreach (var link in new[] { ("WASTKE", "WAK"), ("BASTKE", "BAK") })
                foreach (DataRow row in set.Tables[link.Item1].Select())
                {
                    // The prefix picks the link table's column names. For example, "WAK" + "KART"
                    // reads WAKKART and "BAK" + "KART" reads BAKKART.
                    beam["BSFKART"] = row[link.Item2 + "KART"];
                    beam["BSFKVAR"] = row[link.Item2 + "KVAR"];
                    // The colour is read through GetGB2312Value rather than from the raw column.
                    beam["BSFKFARBE"] = warp.GetGB2312Value(row, link.Item2 + "KFARBE");
                    set = warp.BuildWarpMasterData(set, beam);
                }

            var yarn = db.Connect(new YarnMasterData());
            set = yarn.LoadTableStructure(set);
            foreach (string article in new[] { "Y100", "Y200", "Y300" })
            {
                DataRow colour = set.Tables["GSCOLOR"].Clone().Rows.Add();
                colour["GSCART"] = article;
                colour["GSCVAR"] = "01";
                // GSDAT is queried here through the proxy with a command of its own, then imported
                // into the set. The colourway and bill of material are loaded for the same article
                // afterwards.
                OracleCommand command = db.OracleDB.CreateCommand();
                command.CommandText = "SELECT GSART, GSVAR, GSMAT, GSNUMART, GSGARNNR, GSFACH, GSRECHNUM, GSRECHNR, GSGARNBEZ FROM INTEX.GSDAT WHERE GSART=:ArticleNum AND GSVAR=:ArticleVar";
                command.Parameters.Add("ArticleNum", OracleType.NVarChar).Value = article;
                command.Parameters.Add("ArticleVar", OracleType.NVarChar).Value = "01";
                DataTable gsdat = yarn.Connect2Proxy(command).Tables[0];
                gsdat.TableName = "GSDAT";
                // The two column names go in as a queue, in the order they are listed.
                yarn.DivideBy100(gsdat, new System.Collections.Queue(new[] { "GSGARNNR", "GSRECHNR" }));
                set = yarn.ImportDataTable(set, gsdat);
                set = yarn.GetYarnColorWay(set, colour);
                set = yarn.GetYarnBOM(set, colour);
            }

            var pattern = db.Connect(new PatternMasterData());
            set = pattern.LoadTableStructure(set);
            // Each tuple holds the pattern table, its key column and the key that is looked up.
            var patterns = new[]
            {
                ("WTSAER", "WTBSRFNR", "WP1"), ("WTLEIST", "WTLLEIST", "SEL1"), ("WTLEIST", "WTLLEIST", "SEL2"),
                ("SDDAT", "SDKEY", "TW2/1"), ("WTEINZ", "WTEEINZNR", "2"), ("WTSCHUSS", "WTSSFLGNR", "WF1"), ("WTPASS", "WTPPASSNR", "P8"),
            };
            var dt = new DataTable("Pattern");
            foreach (string c in new[] { "PatternTable", "PatternType", "PatternKeyName", "PatternKey" }) dt.Columns.Add(c);
            foreach (var p in patterns)
                set = pattern.BuildPatternMasterData(set, dt.Rows.Add(p.Item1, "", p.Item2, p.Item3));
            return set;
        }

        /// <summary>Runs the report as ArticleTechnic.GenerateReport does and reads the written sheet back.</summary>
        private ISheet WriteReport(string company, string format, Action<DataSet> change = null)
        {
            // The report reads its connection, article key, company, template path and format from
            // this dictionary. The same dictionary also builds the export agent below.
            var dic = new Dictionary<string, object>
            {
                ["OracleDB"] = db.OracleDB, ["proxy"] = db.Proxy, ["ArticleNum"] = "HL1001", ["ArticleVar"] = "01",
                ["ArticleColor"] = "RED       ", ["ArticleFin"] = "F01       ", ["Company"] = company,
                ["ExcelFile"] = @"HLT\HLTStandard.xls", ["FORMAT"] = format,
            };
            // File.Delete does not throw when the file is missing, so a clean first run works.
            // Deleting first ensures the file read back was written by this call.
            File.Delete(Written);
            DataSet set = LoadArticle();
            // The optional change runs after loading and before the report, so a test can reshape
            // the data the report sees.
            change?.Invoke(set);
            // The set is handed in already built, and the export agent comes from a
            // FinishMasterData made with the same dictionary.
            var report = new GreigeMasterReport(dic) { dsSource = set, exAgent = new FinishMasterData(dic).exAgent };
            report.WriteExcelReport("DirectPrint");
            // HSSFWorkbook reads the whole stream when it is constructed, so the returned sheet
            // stays usable after the stream is closed.
            using (var stream = File.OpenRead(Written))
                return new HSSFWorkbook(stream).GetSheetAt(0);
        }

        /// <summary>
        /// Positions are 1-based, as in the spreadsheet, and are shifted to NPOI's 0-based rows and
        /// cells. A missing row or cell reads as "".
        /// </summary>
        private static string Cell(ISheet sheet, int row, int col)
        {
            ICell cell = sheet.GetRow(row - 1)?.GetCell(col - 1);
            if (cell == null) return "";
            // numbers, also those the report hands over as text, compare to two decimals
            if (cell.CellType == CellType.Numeric)
                return Math.Round(cell.NumericCellValue, 2).ToString(CultureInfo.InvariantCulture);
            // Text that parses as a number is rounded too. For example, text "117.934" gives
            // "117.93". Text such as "TW2/1" or "HL1001" fails to parse and is returned unchanged.
            return double.TryParse(cell.StringCellValue, out double number) ? Math.Round(number, 2).ToString(CultureInfo.InvariantCulture) : cell.StringCellValue;
        }

        /// <summary>
        /// A hidden row shows as zero height. A row that was never created counts as visible.
        /// </summary>
        private static bool Hidden(ISheet sheet, int row) => sheet.GetRow(row - 1)?.ZeroHeight ?? false;

        [Fact]
        public void WriteExcelReportWritesTheArticlesProcessSheet()
        {
            ISheet sheet = WriteReport("HLT", "中样试制");
            // The sheet name joins article, variant, colour and finish with the padding dropped,
            // so "RED       " becomes RED.
            Assert.Equal("HL1001_01_RED_F01", sheet.SheetName);
            Assert.Equal(1, sheet.Workbook.NumberOfSheets);
            // Each tuple is (row, column, expected text), with positions 1-based as Cell takes
            // them.
            var cells = new (int, int, string)[]
            {
                (2, 3, "HL1001"), (3, 3, "RED"), (3, 19, "红色需对样，批差小于4级"), (4, 3, "柔软整理"), (4, 15, "棉100%"),
                (5, 3, "TW2/1"), (5, 11, "2/1右斜纹"), (5, 19, "斜纹向右"), (6, 3, "P8"), (6, 11, "八页顺穿"),
                (11, 15, "左平边+右平边"), (11, 9, "56"), (11, 3, "4056"), (13, 3, "SEL1"), (14, 27, "32"),
                (15, 3, "A20B28"), (15, 19, "48"), (16, 4, "40"), (16, 7, "20"),
                (12, 3, "117.93"), (12, 9, "41.9"), (12, 15, "110.42"), (373, 11, "3.5"), (395, 34, "2"),
                (400, 8, "HL1001.01"), (400, 25, "4000"), (400, 31, "上浆率10%"), (401, 12, "A40B20"), (401, 29, "经向红白间隔"),
                (402, 8, "HL1001.01-1"), (402, 21, "2"), (47, 9, "Y100/01/RED"), (47, 20, "大红"), (48, 32, "1200"),
                (355, 3, "Y300/01/BLK"), (355, 14, "黑色"), (356, 30, "28"),
            };
            // Comparing the whole sequence at once makes a failure list every cell that differs,
            // not only the first.
            Assert.Equal(cells, cells.Select(c => (c.Item1, c.Item2, Cell(sheet, c.Item1, c.Item2))));
            Assert.Contains("中样试制工艺卡", sheet.Header.Center);
            // The right header depends on the format: it is B-06 here and B-12 for 产品工艺 in the HWD
            // test.
            Assert.Equal("HL-EM-B-06", sheet.Header.Right.Trim());
            // HLT hides only the first row
            Assert.Equal(new[] { true, false, false }, new[] { 1, 49, 404 }.Select(r => Hidden(sheet, r)));
        }

        [Fact]
        public void ShortWeftPatternOrBeamWithoutAccessoryRowsStillGiveTheSheet()
        {
            ISheet sheet = WriteReport("HLT", "产品工艺", set =>
            {
                // An empty byte array leaves the weft pattern with no second part. Clearing BHSATZ
                // removes the beam accessory rows.
                set.Tables["WTSCHUSS"].Rows[0]["WTSSCHUSS02"] = new byte[0];
                set.Tables["BHSATZ"].Clear();
            });
            // the weft pattern cell keeps the pattern's name; the beam and everything after it still written
            Assert.Equal(new[] { "黑红排花", "4056", "HL1001.01-1" }, new[] { (15, 3), (11, 3), (402, 8) }.Select(c => Cell(sheet, c.Item1, c.Item2)));
        }

        [Fact]
        public void OtherCompaniesGetEmptyRowsHiddenAndHwdThePegPlanFromSetweave()
        {
            ISheet sheet = WriteReport("HWD", "产品工艺");
            // In an Excel header, &"name" sets the font and &22 sets the size, so only the text
            // after them is the title.
            Assert.Equal("&\"黑体\"&22产品工艺卡", sheet.Header.Center);
            Assert.Equal("HL-EM-B-12", sheet.Header.Right.Trim());
            // warp yarn rows 47-48 filled, 49 empty; weft rows 355-356 and 357; beams end after row 403
            Assert.Equal(new[] { false, false, true, false, true, false, true, true },
                new[] { 47, 48, 49, 356, 357, 403, 404, 1800 }.Select(r => Hidden(sheet, r)));
            // peg plan TW2/1: highest FN first from row 30, PG01-PG03 in columns 4-6
            Assert.Equal(new[] { "1", "", "1", "1", "1", "" }, new[] { (30, 4), (30, 5), (30, 6), (32, 4), (32, 5), (32, 6) }.Select(c => Cell(sheet, c.Item1, c.Item2)));
            // drafting P8: its name at row 29, column 24; D01-D08 down column 24 from row 30
            Assert.Equal(new[] { "顺穿", "1", "8", "" }, new[] { 29, 30, 37, 38 }.Select(r => Cell(sheet, r, 24)));
        }

        [Fact]
        public void PatternStringsShowTheWeftJumpBackAndTheWarpRepeatLevels()
        {
            // BuildPatternString is called on its own, without any data set, from the repeat
            // array, the count array and a table name that chooses the weft or warp reading.
            var report = new BaseReport();
            // weft: A2, B2, back to step 1 three times, then C4
            Array weftRepeat = Array.CreateInstance(typeof(int), 4, 698), weft = Array.CreateInstance(typeof(int), 22, 698);
            // The count arrays hold one count per step on the diagonal: [0,0]=2 is A2, [1,1]=2 is
            // B2 and [2,2]=4 is C4.
            weft.SetValue(2, 0, 0);
            weft.SetValue(2, 1, 1);
            // At step B, index 0 holds the step to jump back to (1, meaning A) and index 1 holds
            // the count (3). The expected string shows this gives (A2+B2)×3.
            weftRepeat.SetValue(1, 0, 1);
            weftRepeat.SetValue(3, 1, 1);
            weft.SetValue(4, 2, 2);
            Assert.Equal("(A2+B2)×3+C4", report.BuildPatternString(weftRepeat, weft, "WTSCHUSS"));
            // warp: A4, B4 closed at level 1 twice, C2, everything closed at level 2 three times
            Array warpRepeat = Array.CreateInstance(typeof(int), 4, 698), warp = Array.CreateInstance(typeof(int), 100, 698);
            warp.SetValue(4, 0, 0);
            warp.SetValue(4, 1, 1);
            // For warp, the first index is the level and the second is the step: [0,1]=2 closes
            // A4+B4 at level 1 twice, and [1,2]=3 closes everything through C2 at level 2 three
            // times.
            warpRepeat.SetValue(2, 0, 1);
            warp.SetValue(2, 2, 2);
            warpRepeat.SetValue(3, 1, 2);
            Assert.Equal("((A4+B4)×2+C2)×3", report.BuildPatternString(warpRepeat, warp, "WTSAER"));
        }
    }
}
