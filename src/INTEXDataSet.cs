using System.Data;
using System.IO;

namespace WPFExcelReport
{
    /// <summary>
    /// The typed tables the write side fills: WASTAMM, BSFARB, WDECK, PEGPLAN and DRAFTING, with the columns
    /// and types of the schema file INTEXDataSet.xsd, which the assembly carries.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            using (Stream schema = typeof(INTEXDataSet).Assembly.GetManifestResourceStream("WPFExcelReport.INTEXDataSet.xsd"))
            {
                ReadXmlSchema(schema);
            }
        }

        public DataTable WASTAMM => Tables["WASTAMM"];
        public DataTable BSFARB => Tables["BSFARB"];
        public DataTable WDECK => Tables["WDECK"];
        public DataTable PEGPLAN => Tables["PEGPLAN"];
        public DataTable DRAFTING => Tables["DRAFTING"];
    }
}
