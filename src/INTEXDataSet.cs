using System.Data;

namespace WPFExcelReport
{
    /// <summary>The typed tables the write side fills: WASTAMM, BSFARB, WDECK, PEGPLAN and DRAFTING.</summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            foreach (string name in new[] { "WASTAMM", "BSFARB", "WDECK", "PEGPLAN", "DRAFTING" })
                Tables.Add(name);
        }

        public DataTable WASTAMM => Tables["WASTAMM"];
        public DataTable BSFARB => Tables["BSFARB"];
        public DataTable WDECK => Tables["WDECK"];
        public DataTable PEGPLAN => Tables["PEGPLAN"];
        public DataTable DRAFTING => Tables["DRAFTING"];
    }
}
