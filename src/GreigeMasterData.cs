using System;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>Greige article master data: the article, its colourways and finishes, beams, weft and drafts.</summary>
    public class GreigeMasterData : BaseFunction
    {
        public GreigeMasterData(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID)
            : base(_OracleDB, _proxy, userID)
        {
        }

        public DataSet LoadTableStructure(DataSet dsTarget) => throw new NotImplementedException();
        public DataSet BuildGreigeMasterData(DataSet dsTarget, DataRow dwWAFARBEN) => throw new NotImplementedException();
        public DataTable GetGreigeColorWay(DataTable dtTarget, DataRow dwWAFARBEN) => throw new NotImplementedException();
        public DataTable GetGreigeFinish(DataTable dtTarget, DataRow dwWAFARBEN) => throw new NotImplementedException();
        public DataSet GetData(DataRow dwWAFARBEN, string color, string finish) => throw new NotImplementedException();

        public DataSet NewWS22(DataRow dwUI) => throw new NotImplementedException();
        public DataSet NewWASTPASS(DataRow dwUI) => throw new NotImplementedException();
        public DataSet NewWAFARBEN(DataRow dwUI, string type, string value) => throw new NotImplementedException();
        public DataSet InsertWASTAMM(DataRow dwWASTAMM, DataRow dwDispo) => throw new NotImplementedException();
        public void InsertWABIND(string wabind) => throw new NotImplementedException();
        public DataSet InsertWTGEW(DataRow dwWTGEW) => throw new NotImplementedException();
        public DataSet InsertWASTPASS(DataRow dwWASTPASS) => throw new NotImplementedException();
        public void InsertWTPASS(string passNumber) => throw new NotImplementedException();
        public DataSet InsertWAFARBEN(DataTable tbWAFARBEN) => throw new NotImplementedException();
        public DataSet UpdateVA0710(DataTable tbWAFARBEN, DataRow dwWASTAMM, DataRow dwVAART, DataRow dwVAFARBEN, string color, string finish) => throw new NotImplementedException();
        public void UpdateWDECK(DataRow dwWDECK, DataRow dwWASTAMM) => throw new NotImplementedException();
        public DataSet InsertWASTKE(DataRow dwWAFARBEN, DataRow dwBSFARB) => throw new NotImplementedException();
        public DataSet InsertWASTGA(DataRow dwWASTGA) => throw new NotImplementedException();
    }
}
