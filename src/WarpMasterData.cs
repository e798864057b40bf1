using System;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>Beam master data: the beam (BSSATZ, BSFARB, BHSATZ), its sub-beams (BASTKE) and their yarns (BASTGA).</summary>
    public class WarpMasterData : BaseFunction
    {
        public WarpMasterData()
        {
        }

        public WarpMasterData(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {
        }

        public DataSet LoadTableStructure(DataSet dsTarget) => throw new NotImplementedException();
        public DataSet BuildWarpMasterData(DataSet dsTarget, DataRow dwBSFARB) => throw new NotImplementedException();
        public DataSet GetData(DataRow dwBSFARB) => throw new NotImplementedException();

        public DataSet InsertBSSATZ(DataRow dwBSFARB, string type, int ends, int beams) => throw new NotImplementedException();
        public DataSet InsertBSGROE(DataRow dwBSFARB) => throw new NotImplementedException();
        public DataSet InsertBHSATZ(DataRow dwDispo, DataRow dwBSSATZ, string pos, string type) => throw new NotImplementedException();
        public DataSet InsertBSFARB(DataRow dwBHSATZ, string colour) => throw new NotImplementedException();
        public DataSet InsertBASTKE(DataRow dwParent, DataRow dwChild, int index) => throw new NotImplementedException();
        public DataSet UpdateBSSATZ(DataRow dwBSSATZ, string type) => throw new NotImplementedException();
        public DataSet InsertBASTGA(DataRow dwBASTGA) => throw new NotImplementedException();
    }
}
