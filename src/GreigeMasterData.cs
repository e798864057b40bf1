using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>Greige article master data: the article, its colourways and finishes, beams, weft and drafts.</summary>
    public class GreigeMasterData : BaseFunction
    {
        public GreigeMasterData(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID)
            : base(_OracleDB, _proxy, userID)
        {
        }

        /// <summary>Adds the greige tables, empty, with their columns.</summary>
        public DataSet LoadTableStructure(DataSet dsTarget)
        {
            // The queue holds pairs, a table name followed by its query.
            foreach (string table in new[] { "WASTAMM", "WAFARBEN", "WASTKE", "WASTGA", "WTGEW", "WASTPASS" })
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
        /// Merges the greige data of one colourway (WAFART, WAFVAR, WAFZUSATZ of the row) into the target:
        /// the article (WASTAMM, scaled as the finish data scales it, with FEnlongation and the decoded
        /// composition ComCN), the colourway (WAFARBEN with its comments COMS), its weaving beams (WASTKE),
        /// its weft (WASTGA), the weaving setup (WTGEW) and the drafts (WASTPASS).
        /// </summary>
        public DataSet BuildGreigeMasterData(DataSet dsTarget, DataRow dwWAFARBEN)
        {
            try
            {
                object art = dwWAFARBEN["WAFART"].ToString();
                object var = dwWAFARBEN["WAFVAR"].ToString();
                object color = dwWAFARBEN["WAFZUSATZ"].ToString();

                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT A.*, A.WALAEAEND AS FEnlongation FROM INTEX.WASTAMM A WHERE A.WAART=:ArticleNum AND A.WAVAR=:ArticleVar";
                orlReadCommand.Parameters.Add("ArticleNum", OracleType.NVarChar).Value = art;
                orlReadCommand.Parameters.Add("ArticleVar", OracleType.NVarChar).Value = var;
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    DataTable dtWASTAMM = dsResult.Tables[0];
                    dtWASTAMM.TableName = "WASTAMM";
                    // The same columns and divisors as FinishMasterData.GetFinishMaster.
                    Queue NeedDivideBy10 = new Queue(new[] { "WAFBRTL", "WARWBRT" });
                    Queue NeedDivideBy100 = new Queue(new[] { "WAFFDDIK", "WAFFDDIS", "WARFDDIK", "WARFDDIS", "FEnlongation" });
                    Queue NeedDivideBy1000 = new Queue(new[] { "WARSTDLG", "WARSTDGW" });
                    DivideBy10(dtWASTAMM, NeedDivideBy10);
                    DivideBy100(dtWASTAMM, NeedDivideBy100);
                    DivideBy1000(dtWASTAMM, NeedDivideBy1000);
                    dtWASTAMM.Columns.Add("ComCN", typeof(string));
                    foreach (DataRow dr in dtWASTAMM.Rows)
                    {
                        dr["ComCN"] = GetGB2312Value(dr, "WARBEM").Trim();
                    }
                    dsTarget = ImportDataTable(dsTarget, dtWASTAMM);
                }

                DataTable dtWAFARBEN = this.ReadTable("WAFARBEN", "WAFART", art, "WAFVAR", var, "WAFZUSATZ", color);
                dtWAFARBEN.Columns.Add("COMS", typeof(string));
                foreach (DataRow dr in dtWAFARBEN.Rows)
                {
                    // The comment key is the stored, blank-padded article, variant and colour.
                    dr["COMS"] = GetCommentsFromTXTIND("WAF", dr["WAFART"].ToString() + dr["WAFVAR"] + dr["WAFZUSATZ"]);
                }
                dsTarget = ImportDataTable(dsTarget, dtWAFARBEN);
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("WASTKE", "WAKART", art, "WAKVAR", var, "WAKZUSATZ", color));
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("WASTGA", "WAGART", art, "WAGVAR", var, "WAGZUSATZ", color));
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("WTGEW", "WTGART", art, "WTGVAR", var));
                dsTarget = ImportDataTable(dsTarget, this.ReadTable("WASTPASS", "WSPART", art, "WSPVAR", var));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>The article's colourways (WAFZUART 'C') as a new table shaped like the target: ArtNum, ArtVar, ArtColor, ColorDes.</summary>
        public DataTable GetGreigeColorWay(DataTable dtTarget, DataRow dwWAFARBEN)
        {
            return GetGreigeZusatz(dtTarget, dwWAFARBEN, "C", "ArtColor", "ColorDes");
        }

        /// <summary>The article's finishes (WAFZUART 'B') as a new table shaped like the target: ArtNum, ArtVar, ArtFin, FinishDes.</summary>
        public DataTable GetGreigeFinish(DataTable dtTarget, DataRow dwWAFARBEN)
        {
            return GetGreigeZusatz(dtTarget, dwWAFARBEN, "B", "ArtFin", "FinishDes");
        }

        /// <summary>
        /// Reads the WAFARBEN rows of one kind for the row's article and variant, colour or finish and its
        /// description decoded for display. The result is a copy of the target's structure, not the target:
        /// the screen clears its own table before it merges the result in.
        /// </summary>
        private DataTable GetGreigeZusatz(DataTable dtTarget, DataRow dwWAFARBEN, string zuart, string zusatz, string description)
        {
            DataTable dtResult = dtTarget.Clone();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT WAFART AS ArtNum, WAFVAR AS ArtVar, WAFZUSATZ AS " + zusatz + ", WAFBEZ AS " + description
                    + " FROM INTEX.WAFARBEN WHERE WAFART=:ArticleNum AND WAFVAR=:ArticleVar AND WAFZUART=:WAFZUART";
                orlReadCommand.Parameters.Add("ArticleNum", OracleType.NVarChar).Value = dwWAFARBEN["WAFART"].ToString();
                orlReadCommand.Parameters.Add("ArticleVar", OracleType.NVarChar).Value = dwWAFARBEN["WAFVAR"].ToString();
                orlReadCommand.Parameters.Add("WAFZUART", OracleType.NVarChar).Value = zuart;
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = dtResult.TableName;
                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        dr[zusatz] = GetGB2312Value(dr, zusatz).Trim();
                        dr[description] = GetGB2312Value(dr, description).Trim();
                    }
                    dtResult.Merge(dsResult.Tables[0], false, MissingSchemaAction.Add);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dtResult;
        }

        /// <summary>
        /// The greige data of the row's article and variant in the given colour (as BuildGreigeMasterData
        /// gives it), with the finish's colourway row as the screen reads it (WAFINISH).
        /// </summary>
        public DataSet GetData(DataRow dwWAFARBEN, string color, string finish)
        {
            DataSet dsTarget = new DataSet();
            try
            {
                dsTarget = LoadTableStructure(dsTarget);
                DataRow dwKey = dsTarget.Tables["WAFARBEN"].Clone().Rows.Add();
                dwKey["WAFART"] = dwWAFARBEN["WAFART"];
                dwKey["WAFVAR"] = dwWAFARBEN["WAFVAR"];
                dwKey["WAFZUSATZ"] = color;
                dsTarget = BuildGreigeMasterData(dsTarget, dwKey);

                FinishMasterData finishData = new FinishMasterData();
                finishData.OracleDB = OracleDB;
                finishData.proxy = proxy;
                dwKey["WAFZUSATZ"] = finish;
                dsTarget = finishData.BuildFinishMasterData(dsTarget, dwKey);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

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

    /// <summary>Reads and writes of whole rows that the greige and beam data share.</summary>
    internal static class TableAccess
    {
        /// <summary>The table's rows whose key columns hold the values, given as pairs of column and value.</summary>
        public static DataTable ReadTable(this BaseFunction data, string table, params object[] keys)
        {
            data.orlReadCommand = data.OracleDB.CreateCommand();
            string condition = "";
            for (int i = 0; i < keys.Length; i += 2)
            {
                condition += (i == 0 ? " WHERE " : " AND ") + keys[i] + "=:" + keys[i];
                data.orlReadCommand.Parameters.Add((string)keys[i], keys[i + 1] is string ? OracleType.NVarChar : OracleType.Number).Value = keys[i + 1];
            }
            data.orlReadCommand.CommandText = "SELECT * FROM INTEX." + table + condition;
            data.dsResult = data.Connect2Proxy(data.orlReadCommand);
            data.dsResult.Tables[0].TableName = table;
            return data.dsResult.Tables[0];
        }
    }
}
