/*
 * Checks YarnMasterData against the sample database: the empty yarn tables, loading a yarn's
 * colourway, bill of material and beam technical data into one set, and how YarnExist answers.
 * Yarn makes a loose GSCOLOR key row for an article with variant 01.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class YarnMasterDataTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public YarnMasterDataTests(SampleDatabase db) => this.db = db;

        private static DataRow Yarn(DataSet set, string article)
        {
            DataRow row = set.Tables["GSCOLOR"].Clone().Rows.Add();
            row["GSCART"] = article;
            row["GSCVAR"] = "01";
            return row;
        }

        [Fact]
        public void LoadTableStructureAddsTheEmptyYarnTables()
        {
            DataSet set = db.Connect(new YarnMasterData()).LoadTableStructure(new DataSet());
            // The order of the table names is part of the check.
            Assert.Equal(new[] { "GSDAT", "GSCOLOR", "GASTGA" }, set.Tables.Cast<DataTable>().Select(t => t.TableName));
            Assert.All(set.Tables.Cast<DataTable>(), t => Assert.Empty(t.Rows));
        }

        [Fact]
        public void LoadsTheYarnsColourwayBillOfMaterialAndTechnicalData()
        {
            var data = db.Connect(new YarnMasterData());
            DataSet set = data.LoadTableStructure(new DataSet());
            set = data.GetYarnColorWay(set, Yarn(set, "Y300"));
            set = data.GetYarnBOM(set, Yarn(set, "Y300"));
            // Technical data is loaded for the beam article HL1001.01, which adds BHSATZ to the
            // set.
            set = data.GetTechnicalData(set, Yarn(set, "HL1001.01"));
            Assert.Equal("黑色", data.GetGB2312Value(set.Tables["GSCOLOR"].Rows.Cast<DataRow>().Single(), "GSCBEZ").Trim());
            Assert.Equal(new[] { "Y100", "Y200" }, set.Tables["GASTGA"].Rows.Cast<DataRow>().Select(r => r["GAGGART"].ToString().Trim()));
            Assert.Equal("S", set.Tables["BHSATZ"].Rows.Cast<DataRow>().Single()["BHTYP"]);
        }

        [Fact]
        public void YarnExistMatchesTheKeyColumnsOfEachTableAndSaysYesOnError()
        {
            var data = db.Connect(new YarnMasterData());
            DataSet set = data.LoadTableStructure(new DataSet());
            set = data.GetYarnBOM(data.GetYarnColorWay(set, Yarn(set, "Y300")), Yarn(set, "Y300"));
            // The article is taken from the loaded row, so its padding matches the stored value.
            string y300 = set.Tables["GSCOLOR"].Rows[0]["GSCART"].ToString();
            Assert.True(data.YarnExist(set.Tables["GSCOLOR"], y300, "01"));
            Assert.True(data.YarnExist(set.Tables["GASTGA"], y300, "01"));
            Assert.False(data.YarnExist(set.Tables["GSDAT"], y300, "01"));
            // The values fill the first three columns in order, so the article and variant go into
            // the second and third.
            set.Tables["GSDAT"].Rows.Add("00", y300, "01");
            Assert.True(data.YarnExist(set.Tables["GSDAT"], y300, "01"));
            Assert.False(data.YarnExist(set.Tables["GSCOLOR"], y300, "02"));
            // The test expects a null table to answer true.
            Assert.True(data.YarnExist(null, y300, "01"));
        }
    }
}
