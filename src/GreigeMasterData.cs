using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
            return this.AddTableStructures(dsTarget, "WASTAMM", "WAFARBEN", "WASTKE", "WASTGA", "WTGEW", "WASTPASS");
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

        /// <summary>The WTGEW table with a new weaving setup row for the article of dwUI (WAART, WAVAR), with defaults.</summary>
        public DataSet NewWS22(DataRow dwUI)
        {
            DataSet retVal = new DataSet();
            try
            {
                DataTable dtWTGEW = this.TableStructure("WTGEW");
                DataRow newRow = NewRowOfZeros(dtWTGEW);
                newRow["WTGMANDANT"] = "00";
                newRow["WTGART"] = dwUI["WAART"];
                newRow["WTGVAR"] = dwUI["WAVAR"];
                // Reed width and weft length follow the greige width CreateWASTAMM sets (1600), the weft
                // density on the loom its greige weft density (8000).
                newRow["WTGWBBRT"] = 1600;
                newRow["WTGWBF"] = 120;
                newRow["WTGFDISM"] = 8000;
                newRow["WTGFDLGS"] = 1600;
                // The weft pattern defaults to the article's own "ART.VAR" key, as WABIND does.
                newRow["WTGSFLG"] = ArticleKey(dwUI);
                dtWTGEW.Rows.Add(newRow);
                retVal.Merge(dtWTGEW);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>The WASTPASS table with the article's first draft, its own "ART.VAR" key (SaveWASTAMM registers it in WTPASS).</summary>
        public DataSet NewWASTPASS(DataRow dwUI)
        {
            DataSet retVal = new DataSet();
            try
            {
                DataTable dtWASTPASS = this.TableStructure("WASTPASS");
                DataRow newRow = NewRowOfZeros(dtWASTPASS);
                newRow["WSPMANDANT"] = "00";
                newRow["WSPART"] = dwUI["WAART"];
                newRow["WSPVAR"] = dwUI["WAVAR"];
                newRow["WSPPOS"] = 1;
                newRow["WSPPASS"] = ArticleKey(dwUI);
                dtWASTPASS.Rows.Add(newRow);
                retVal.Merge(dtWASTPASS);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>The WAFARBEN table with a new row of the given kind (WAFZUART: "C" colour, "B" finish) and value for the article of dwUI.</summary>
        public DataSet NewWAFARBEN(DataRow dwUI, string type, string value)
        {
            DataSet retVal = new DataSet();
            try
            {
                DataTable dtWAFARBEN = this.TableStructure("WAFARBEN");
                DataRow newRow = NewRowOfZeros(dtWAFARBEN);
                newRow["WAFMANDANT"] = "00";
                newRow["WAFART"] = dwUI["WAART"];
                newRow["WAFVAR"] = dwUI["WAVAR"];
                newRow["WAFZUART"] = type;
                newRow["WAFZUSATZ"] = value;
                newRow["WAFCOLORIT"] = value;
                newRow["WAFNEUBEN"] = dwUI["WANEUB"];
                newRow["WAFNEUDAT"] = dwUI["WANEUD"];
                newRow["WAFAENDBEN"] = dwUI["WANEUB"];
                newRow["WAFAENDDAT"] = dwUI["WANEUD"];
                dtWAFARBEN.Rows.Add(newRow);
                retVal.Merge(dtWAFARBEN);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        // The writes SaveWASTAMM makes, from here to UpdateWDECK, leave a failure to it: it logs it and reports the save as failed.
        /// <summary>Writes the article row, in the plant and department of the dispo row (WERK, ABT), and gives it back as stored.</summary>
        public DataSet InsertWASTAMM(DataRow dwWASTAMM, DataRow dwDispo)
        {
            DataSet retVal = new DataSet();
            this.InsertRow("WASTAMM", dwWASTAMM, "WAWERK", dwDispo["WERK"], "WAABT", dwDispo["ABT"]);
            retVal.Merge(this.ReadTable("WASTAMM", "WAMANDANT", dwWASTAMM["WAMANDANT"].ToString(),
                "WAART", dwWASTAMM["WAART"].ToString(), "WAVAR", dwWASTAMM["WAVAR"].ToString()));
            return retVal;
        }

        /// <summary>Registers the weave in SDDAT (SDSA '0109', key "00" + weave padded to 21 + "V") when it is not there yet.</summary>
        public void InsertWABIND(string wabind)
        {
            string key = "00" + Left(wabind + "                         ", 21) + "V";
            if (this.ReadTable("SDDAT", "SDSA", "0109", "SDKEY", key).Rows.Count > 0) return;
            // The description, read from the second character on, is the weave's name.
            this.InsertRow("SDDAT", null, "SDSA", "0109", "SDKEY", key, "SDDATEN", " " + wabind.Trim());
        }

        public DataSet InsertWTGEW(DataRow dwWTGEW)
        {
            DataSet retVal = new DataSet();
            this.InsertRow("WTGEW", dwWTGEW);
            retVal.Merge(this.ReadTable("WTGEW", "WTGMANDANT", dwWTGEW["WTGMANDANT"].ToString(),
                "WTGART", dwWTGEW["WTGART"].ToString(), "WTGVAR", dwWTGEW["WTGVAR"].ToString()));
            return retVal;
        }

        public DataSet InsertWASTPASS(DataRow dwWASTPASS)
        {
            DataSet retVal = new DataSet();
            this.InsertRow("WASTPASS", dwWASTPASS);
            retVal.Merge(this.ReadTable("WASTPASS", "WSPMANDANT", dwWASTPASS["WSPMANDANT"].ToString(), "WSPART", dwWASTPASS["WSPART"].ToString(),
                "WSPVAR", dwWASTPASS["WSPVAR"].ToString(), "WSPPOS", dwWASTPASS["WSPPOS"]));
            return retVal;
        }

        /// <summary>Registers the draft number in WTPASS when it is not there yet.</summary>
        public void InsertWTPASS(string passNumber)
        {
            if (this.ReadTable("WTPASS", "WTPMANDANT", MANDANT, "WTPPASSNR", passNumber).Rows.Count > 0) return;
            this.InsertRow("WTPASS", null, "WTPMANDANT", MANDANT, "WTPPASSNR", passNumber);
        }

        /// <summary>Writes every colour and finish row of the table and gives them back as stored.</summary>
        public DataSet InsertWAFARBEN(DataTable tbWAFARBEN)
        {
            DataSet retVal = new DataSet();
            foreach (DataRow dwWAFARBEN in tbWAFARBEN.Rows)
            {
                this.InsertRow("WAFARBEN", dwWAFARBEN);
                retVal.Merge(this.ReadTable("WAFARBEN", "WAFMANDANT", dwWAFARBEN["WAFMANDANT"].ToString(), "WAFART", dwWAFARBEN["WAFART"].ToString(),
                    "WAFVAR", dwWAFARBEN["WAFVAR"].ToString(), "WAFZUART", dwWAFARBEN["WAFZUART"].ToString(), "WAFZUSATZ", dwWAFARBEN["WAFZUSATZ"].ToString()));
            }
            return retVal;
        }

        /// <summary>
        /// Points the sales order's article (VAART) and colour (VAFARBEN) at the new greige article: its article and
        /// variant, and on the colour row also its colour and finish. Gives both rows back as stored.
        /// </summary>
        public DataSet UpdateVA0710(DataTable tbWAFARBEN, DataRow dwWASTAMM, DataRow dwVAART, DataRow dwVAFARBEN, string color, string finish)
        {
            DataSet retVal = new DataSet();
            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.CommandText = "UPDATE VAART SET VAAPART=:VAAPART, VAAPVAR=:VAAPVAR WHERE VAAMANDANT=:VAAMANDANT AND VAAKOLL=:VAAKOLL AND VAAART=:VAAART";
            orlReadCommand.Parameters.Add("VAAPART", OracleType.NVarChar).Value = dwWASTAMM["WAART"];
            orlReadCommand.Parameters.Add("VAAPVAR", OracleType.NVarChar).Value = dwWASTAMM["WAVAR"];
            orlReadCommand.Parameters.Add("VAAMANDANT", OracleType.NVarChar).Value = dwVAART["VAAMANDANT"];
            orlReadCommand.Parameters.Add("VAAKOLL", OracleType.NVarChar).Value = dwVAART["VAAKOLL"];
            orlReadCommand.Parameters.Add("VAAART", OracleType.NVarChar).Value = dwVAART["VAAART"];
            Connect2Proxy(orlReadCommand);
            retVal.Merge(this.ReadTable("VAART", "VAAMANDANT", dwVAART["VAAMANDANT"].ToString(), "VAAKOLL", dwVAART["VAAKOLL"].ToString(),
                "VAAART", dwVAART["VAAART"].ToString()));

            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.CommandText = "UPDATE VAFARBEN SET VAFPART=:VAFPART, VAFPVAR=:VAFPVAR, VAFFFARBE=:VAFFFARBE, VAFBESCHICH=:VAFBESCHICH "
                + "WHERE VAFMANDANT=:VAFMANDANT AND VAFKOLL=:VAFKOLL AND VAFART=:VAFART AND VAFFARBE=:VAFFARBE";
            orlReadCommand.Parameters.Add("VAFPART", OracleType.NVarChar).Value = dwWASTAMM["WAART"];
            orlReadCommand.Parameters.Add("VAFPVAR", OracleType.NVarChar).Value = dwWASTAMM["WAVAR"];
            orlReadCommand.Parameters.Add("VAFFFARBE", OracleType.NVarChar).Value = color;
            orlReadCommand.Parameters.Add("VAFBESCHICH", OracleType.NVarChar).Value = finish;
            orlReadCommand.Parameters.Add("VAFMANDANT", OracleType.NVarChar).Value = dwVAFARBEN["VAFMANDANT"];
            orlReadCommand.Parameters.Add("VAFKOLL", OracleType.NVarChar).Value = dwVAFARBEN["VAFKOLL"];
            orlReadCommand.Parameters.Add("VAFART", OracleType.NVarChar).Value = dwVAFARBEN["VAFART"];
            orlReadCommand.Parameters.Add("VAFFARBE", OracleType.NVarChar).Value = dwVAFARBEN["VAFFARBE"];
            Connect2Proxy(orlReadCommand);
            retVal.Merge(this.ReadTable("VAFARBEN", "VAFMANDANT", dwVAFARBEN["VAFMANDANT"].ToString(), "VAFKOLL", dwVAFARBEN["VAFKOLL"].ToString(),
                "VAFART", dwVAFARBEN["VAFART"].ToString(), "VAFFARBE", dwVAFARBEN["VAFFARBE"].ToString()));
            return retVal;
        }

        /// <summary>Points the sales position's coverage row (WDECK) at the new greige article and variant.</summary>
        public void UpdateWDECK(DataRow dwWDECK, DataRow dwWASTAMM)
        {
            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.CommandText = "UPDATE WDECK SET WDART=:WDART, WDVAR=:WDVAR WHERE WDMANDANT=:WDMANDANT AND WDSA=:WDSA AND WDUPOS=:WDUPOS "
                + " AND WDAUFKRS=:WDAUFKRS AND WDAUFLFD=:WDAUFLFD AND WDAUFPOS=:WDAUFPOS";
            orlReadCommand.Parameters.Add("WDART", OracleType.NVarChar).Value = dwWASTAMM["WAART"];
            orlReadCommand.Parameters.Add("WDVAR", OracleType.NVarChar).Value = dwWASTAMM["WAVAR"];
            foreach (string key in new[] { "WDMANDANT", "WDSA", "WDUPOS", "WDAUFKRS", "WDAUFLFD", "WDAUFPOS" })
            {
                orlReadCommand.Parameters.Add(key, OracleType.NVarChar).Value = dwWDECK[key];
            }
            Connect2Proxy(orlReadCommand);
        }

        /// <summary>Links the beam (BSFARB row) to the colourway (WAFARBEN row) at the colourway's next position, factor 1.</summary>
        public DataSet InsertWASTKE(DataRow dwWAFARBEN, DataRow dwBSFARB)
        {
            DataSet retVal = new DataSet();
            try
            {
                object[] colourway = { "WAKMANDANT", dwWAFARBEN["WAFMANDANT"].ToString(), "WAKART", dwWAFARBEN["WAFART"].ToString(),
                    "WAKVAR", dwWAFARBEN["WAFVAR"].ToString(), "WAKZUSATZ", dwWAFARBEN["WAFZUSATZ"].ToString() };
                decimal position = this.ReadTable("WASTKE", colourway).Rows.Count + 1;
                this.InsertRow("WASTKE", null, colourway.Concat(new object[] { "WAKPOS", position, "WAKKART", dwBSFARB["BSFKART"], "WAKKVAR", dwBSFARB["BSFKVAR"],
                    "WAKKFARBE", dwBSFARB["BSFKFARBE"], "WAKEAFAKTR", 1m }).ToArray());
                retVal.Merge(this.ReadTable("WASTKE", colourway.Concat(new object[] { "WAKPOS", position }).ToArray()));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        public DataSet InsertWASTGA(DataRow dwWASTGA)
        {
            DataSet retVal = new DataSet();
            try
            {
                this.InsertRow("WASTGA", dwWASTGA);
                retVal.Merge(this.ReadTable("WASTGA", "WAGMANDANT", dwWASTGA["WAGMANDANT"].ToString(), "WAGART", dwWASTGA["WAGART"].ToString(),
                    "WAGVAR", dwWASTGA["WAGVAR"].ToString(), "WAGZUSATZ", dwWASTGA["WAGZUSATZ"].ToString(), "WAGPOS", dwWASTGA["WAGPOS"]));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>The article's own key "ART.VAR", padded or cut to 15 characters, as CreateWASTAMM builds WABIND.</summary>
        private string ArticleKey(DataRow dwUI)
        {
            return Left(dwUI["WAART"].ToString().Trim() + "." + dwUI["WAVAR"].ToString().Trim() + "               ", 15);
        }

        /// <summary>A new row whose number columns are 0, so that none is left null.</summary>
        private static DataRow NewRowOfZeros(DataTable dtTarget)
        {
            DataRow newRow = dtTarget.NewRow();
            foreach (DataColumn dwC in dtTarget.Columns)
            {
                if (dwC.DataType == typeof(decimal)) newRow[dwC] = 0;
            }
            return newRow;
        }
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

        /// <summary>Adds the tables, empty, with their columns; a failure is logged and the set returned as it is so far.</summary>
        public static DataSet AddTableStructures(this BaseFunction data, DataSet dsTarget, params string[] tables)
        {
            try
            {
                foreach (string table in tables)
                {
                    dsTarget = data.ImportDataTable(dsTarget, data.TableStructure(table));
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>The table, empty, with its columns.</summary>
        public static DataTable TableStructure(this BaseFunction data, string table)
        {
            data.orlReadCommand = data.OracleDB.CreateCommand();
            data.orlReadCommand.CommandText = "SELECT * FROM INTEX." + table + " WHERE RowNum<1";
            data.dsResult = data.Connect2Proxy(data.orlReadCommand);
            data.dsResult.Tables[0].TableName = table;
            return data.dsResult.Tables[0];
        }

        /// <summary>
        /// Inserts one row into the table: every column of the table that the row (if any) or the extra values, given
        /// as pairs of column and value, hold a value for; an extra value wins over the row's. Each value is a parameter.
        /// </summary>
        public static void InsertRow(this BaseFunction data, string table, DataRow dwSource, params object[] values)
        {
            Dictionary<string, object> dicValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (dwSource != null)
            {
                foreach (DataColumn column in dwSource.Table.Columns) dicValues[column.ColumnName] = dwSource[column];
            }
            for (int i = 0; i < values.Length; i += 2) dicValues[(string)values[i]] = values[i + 1];

            DataTable dtStructure = data.TableStructure(table);
            OracleCommand orlWriteCommand = data.OracleDB.CreateCommand();
            List<string> columns = new List<string>();
            foreach (DataColumn column in dtStructure.Columns)
            {
                object value;
                if (!dicValues.TryGetValue(column.ColumnName, out value) || value == null || value == DBNull.Value) continue;
                columns.Add(column.ColumnName);
                orlWriteCommand.Parameters.Add(column.ColumnName, column.DataType == typeof(decimal) ? OracleType.Number : OracleType.NVarChar).Value = value;
            }
            orlWriteCommand.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (:" + string.Join(", :", columns) + ")";
            data.Connect2Proxy(orlWriteCommand);
        }
    }
}
