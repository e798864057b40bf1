using System;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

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

        /// <summary>Adds the beam tables, empty, with their columns.</summary>
        public DataSet LoadTableStructure(DataSet dsTarget)
        {
            // The queue holds pairs, a table name followed by its query.
            foreach (string table in new[] { "BSSATZ", "BSFARB", "BHSATZ", "BASTKE", "BASTGA" })
            {
                TableQueue.Enqueue(table);
                TableQueue.Enqueue("SELECT * FROM INTEX." + table + " WHERE RowNum<1");
            }
            try
            {
                while (TableQueue.Count > 0)
                {
                    string CurTaleName = TableQueue.Dequeue() as string;
                    string CurSQL = TableQueue.Dequeue() as string;
                    orlReadCommand = OracleDB.CreateCommand();
                    orlReadCommand.CommandText = CurSQL;
                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        dsResult.Tables[0].TableName = CurTaleName;
                    }
                    foreach (DataTable dtTemp in dsResult.Tables)
                    {
                        dsTarget = ImportDataTable(dsTarget, dtTemp);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>
        /// Merges one beam (BSFKART, BSFKVAR, BSFKFARBE of the row) into the target: its BSSATZ and BHSATZ
        /// rows, its colour row BSFARB with the comments COMMENTS, the links to its sub-beams (BASTKE) and
        /// its own yarns (BASTGA). The sub-beams themselves are read by their own call.
        /// </summary>
        public DataSet BuildWarpMasterData(DataSet dsTarget, DataRow dwBSFARB)
        {
            try
            {
                object kart = dwBSFARB["BSFKART"].ToString();
                object kvar = dwBSFARB["BSFKVAR"].ToString();
                // The callers hand the colour decoded for display; it is stored encoded.
                object farbe = ConvertGB2312To8859P1(dwBSFARB["BSFKFARBE"].ToString());

                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BSSATZ", "BSKART", kart, "BSKVAR", kvar));
                DataTable dtBSFARB = this.ReadTable("BSFARB", "BSFKART", kart, "BSFKVAR", kvar, "BSFKFARBE", farbe);
                dtBSFARB.Columns.Add("COMMENTS", typeof(string));
                foreach (DataRow dr in dtBSFARB.Rows)
                {
                    dr["COMMENTS"] = GetCommentsFromTXTIND("BSF", dr["BSFKART"].ToString() + dr["BSFKVAR"] + dr["BSFKFARBE"]);
                }
                dsTarget = ImportDataTable(dsTarget, dtBSFARB);
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BHSATZ", "BHKART", kart, "BHKVAR", kvar));
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BASTKE", "BAKART", kart, "BAKVAR", kvar, "BAKFARBE", farbe));
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("BASTGA", "BAGART", kart, "BAGVAR", kvar, "BAGFARBE", farbe));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>The beam's data as BuildWarpMasterData reads it, in a new set.</summary>
        public DataSet GetData(DataRow dwBSFARB)
        {
            return BuildWarpMasterData(new DataSet(), dwBSFARB);
        }

        public DataSet InsertBSSATZ(DataRow dwBSFARB, string type, int ends, int beams) => throw new NotImplementedException();
        public DataSet InsertBSGROE(DataRow dwBSFARB) => throw new NotImplementedException();
        public DataSet InsertBHSATZ(DataRow dwDispo, DataRow dwBSSATZ, string pos, string type) => throw new NotImplementedException();
        public DataSet InsertBSFARB(DataRow dwBHSATZ, string colour) => throw new NotImplementedException();
        public DataSet InsertBASTKE(DataRow dwParent, DataRow dwChild, int index) => throw new NotImplementedException();
        public DataSet UpdateBSSATZ(DataRow dwBSSATZ, string type) => throw new NotImplementedException();
        public DataSet InsertBASTGA(DataRow dwBASTGA) => throw new NotImplementedException();
    }
}
