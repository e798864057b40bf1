/*
 * Reads article, customer-order and beam data from Oracle and writes new article and beam records.
 * Read methods build a parameterised OracleCommand, run it through the inherited Connect2Proxy,
 * rename the first returned table and merge it into a new DataSet, in places first re-reading
 * ISO-8859-1 text as GB2312. CreateWASTAMM fills a default WASTAMM row and passes the set to
 * SaveWASTAMM, which checks it, recalculates derived values and saves through the shared m_GM.
 * NewWEAVINGBeam and NewWARPBeam chain WarpMasterData inserts, with later steps using rows that
 * earlier ones returned. Most failures are logged and yield partial or empty results rather than
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using System.IO;
using System.Data.OracleClient;


using ReflectionStudio.Core.Events;


namespace WPFExcelReport
{
    /// <summary>
    /// Builds on BaseFunction and uses its OracleDB, proxy, UserID, Connect2Proxy, orlReadCommand,
    /// setINTEX and Left members throughout.
    /// </summary>
    public class ARTICLEMASTERData : WPFExcelReport.BaseFunction
    {
        /// <summary>
        /// GreigeMasterData used by CreateWASTAMM and SaveWASTAMM. It is assigned only in the two
        /// constructors that take connection settings, so after the parameterless constructor it
        /// stays null.
        /// </summary>
        GreigeMasterData m_GM;
        private string TrisInclude = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        public ARTICLEMASTERData()
        {
        }
        /// <summary>
        /// The base constructor runs first, so m_GM is created from the OracleDB, proxy and UserID
        /// values that exist once it has finished. userID defaults to eight spaces.
        /// </summary>
        public ARTICLEMASTERData(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID = "        ")
            : base(_OracleDB, _proxy, userID)
        {
            m_GM = new GreigeMasterData(OracleDB, proxy, UserID);
        }
        /// <summary>
        /// Works like the connection constructor, except that the base class takes its settings
        /// from the dictionary. m_GM is then created from the resulting OracleDB, proxy and UserID.
        /// </summary>
        public ARTICLEMASTERData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
            m_GM = new GreigeMasterData(OracleDB, proxy, UserID);
        }
        /// <summary>
        /// Returns the WAFARBEN rows for the WAART and WAVAR columns of the given row, so any row
        /// that carries those two columns will do, as ListWTSCHUSS and ListWTSAER rely on. Any
        /// failure is logged, and the result is an empty DataSet.
        /// </summary>
        public DataSet ListWAFARBEN(System.Data.DataRow dwWASTAMM)
        {
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            System.Data.DataTable dtValue = null;

            try
            {
                OracleCommand sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT * FROM WAFARBEN WHERE WAFART =: WAFART AND WAFVAR=:WAFVAR";
                sqlQuery.Parameters.Add("WAFART", OracleType.NVarChar).Value = dwWASTAMM["WAART"].ToString();
                sqlQuery.Parameters.Add("WAFVAR", OracleType.NVarChar).Value = dwWASTAMM["WAVAR"].ToString();
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];

                    //恢复原来的值
                    dtValue.TableName = "WAFARBEN";
                    byte[] sourceBytes;
                    string strGB;
                    string F_Name = "";
                    foreach (System.Data.DataRow drV in dtValue.Rows)
                    {
                        F_Name = "WAFZUSATZ";
                        // ISO-8859-1 turns each character up to U+00FF into one byte of the same
                        // value, and those bytes are then read as GB2312, which restores the
                        // stored Chinese text. Any character above U+00FF would become '?'. Trim
                        // runs first, so padding does not reach the decoder.
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString().Trim());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        drV[F_Name] = strGB;
                    }
                    // The decoding changed the rows of dtValue in place, so the merged copy
                    // carries the GB2312 text. Merge matches tables by name, which is why the
                    // table was renamed before merging.
                    retVal.Merge(set);
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }   ////获取品种的颜色和整理信息   

        /// <summary>
        /// 查询WASTAMM数据表
        /// </summary>
        /// <param name="dwWASTAMM">品号</param>
        /// <returns>查询结果</returns>
        public DataSet QueryWASTAMM(System.Data.DataRow dwWASTAMM)
        {
            // Looks up WASTAMM rows whose WAART and WAVAR both equal the values in the given row.
            // Those values are passed untrimmed, unlike GetWASTAMM, which trims WAART and matches
            // it with LIKE.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            System.Data.DataTable dtValue = null;

            string codeWANEUB;
            string codeWAART;
            string codeWAVAR = "  ";
            // These column reads come before the try, so a row without WANEUB, WAART or WAVAR
            // throws to the caller instead of being logged.
            codeWANEUB = dwWASTAMM["WANEUB"].ToString();
            codeWAART = dwWASTAMM["WAART"].ToString();
            codeWAVAR = dwWASTAMM["WAVAR"].ToString();

            try
            {
                OracleCommand sqlQuery = OracleDB.CreateCommand();
                // ORDER BY 1,2,3,4 sorts by the first four WASTAMM columns by position, so the
                // order follows the table's column layout rather than named columns.
                sqlQuery.CommandText = "SELECT * FROM WASTAMM WHERE WAART = :WAART AND WAVAR=:WAVAR" +
                    " ORDER BY 1,2,3,4";
                sqlQuery.Parameters.Add("WAART", OracleType.NVarChar).Value = codeWAART;
                sqlQuery.Parameters.Add("WAVAR", OracleType.NVarChar).Value = codeWAVAR;
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "WASTAMM";
                }

                // Merge runs even when no table came back, so the caller gets an empty DataSet,
                // never null.
                retVal.Merge(set);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }   ////获取品种信息   

        /// <summary>
        /// 查询VKPOS数据表
        /// </summary>
        /// <param name="dwInput">客单</param>
        /// <returns>查询结果</returns>
        public DataSet QueryVKPOS(System.Data.DataRow dwInput)
        {
            // Loads one customer-order position and, for each VKPOS row found, its VAART and
            // VAFARBEN data and its WDECK row, all merged into one DataSet. QueryWDECK is called
            // with its default flagCreate of true, so reading an order can insert a WDECK row when
            // none exists yet.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            System.Data.DataTable dtValue = null;

            OracleCommand sqlQuery;

            // This label joins the three key parts with "/" and is used only in the status
            // messages. It is built outside the try, so a row that lacks any of the three columns
            // throws to the caller.
            String F_Name = dwInput["VKPAUFKRS"].ToString() + "/" +
                dwInput["VKPAUFLFD"].ToString() + "/" +
                dwInput["VKPAUFPOS"].ToString();
            try
            {
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("客单" + F_Name + "开始读取信息",
                    StatusEventType.Debug);
                sqlQuery = OracleDB.CreateCommand();
                // VKPMANDANT is fixed to '00' and VKPSA to two spaces. Only the three order-key
                // parts come from the input row.
                sqlQuery.CommandText = "SELECT * FROM VKPOS  WHERE VKPMANDANT='00' AND VKPSA='  ' "
                    + " AND VKPAUFKRS=:VKPAUFKRS AND VKPAUFLFD=:VKPAUFLFD AND VKPAUFPOS=:VKPAUFPOS";
                sqlQuery.Parameters.Add("VKPAUFKRS", OracleType.NVarChar).Value = dwInput["VKPAUFKRS"].ToString();
                sqlQuery.Parameters.Add("VKPAUFLFD", OracleType.NVarChar).Value = dwInput["VKPAUFLFD"].ToString();
                sqlQuery.Parameters.Add("VKPAUFPOS", OracleType.NVarChar).Value = dwInput["VKPAUFPOS"].ToString();
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "VKPOS";
                    // VKPOS is merged before the loop, so it stays in the result even if a later
                    // lookup fails.
                    retVal.Merge(set);


                    DataSet setTemp;
                    foreach (System.Data.DataRow drV in dtValue.Rows)
                    {
                        setTemp = QueryVA0710(drV);
                        ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("客单" + F_Name + "读取品种信息",
                            StatusEventType.Debug);
                        retVal.Merge(setTemp);

                        // Takes the first VAFARBEN row that QueryVA0710 returned. If that table is
                        // missing or empty, this line throws and the catch logs it. The result
                        // then keeps only what was merged so far, and no WDECK lookup runs for
                        // this row or for later rows.
                        System.Data.DataRow dwVAFARBEN = setTemp.Tables["VAFARBEN"].Rows[0];
                        // "K" and "00" match QueryWDECK's defaults. The VAFARBEN row supplies the
                        // article fields that are written if a WDECK row has to be inserted.
                        setTemp = QueryWDECK(drV, dwVAFARBEN, "K", "00");
                        ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("客单" + F_Name + "读取可用性信息",
                            StatusEventType.Debug);
                        retVal.Merge(setTemp);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }   ////获取订单坯布的PositionOrder信息   
        /// <summary>
        /// Runs two lookups keyed by the VKPOS row's VKPMANDANT, VKPKOLL and VKPART, and adds
        /// VKPFARBE for the second one. They return the tables VAART and VAFARBEN. The column
        /// values are passed as objects rather than strings, so they reach the parameters
        /// unchanged.
        /// </summary>
        public DataSet QueryVA0710(System.Data.DataRow dwVKPOS)
        {
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            System.Data.DataTable dtValue = null;

            try
            {
                OracleCommand sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT * FROM VAART  WHERE VAAMANDANT=:VAAMANDANT AND VAAKOLL=:VAAKOLL AND VAAART=:VAAART";
                sqlQuery.Parameters.Add("VAAMANDANT", OracleType.NVarChar).Value = dwVKPOS["VKPMANDANT"];
                sqlQuery.Parameters.Add("VAAKOLL", OracleType.NVarChar).Value = dwVKPOS["VKPKOLL"];
                sqlQuery.Parameters.Add("VAAART", OracleType.NVarChar).Value = dwVKPOS["VKPART"];
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "VAART";
                }
                // VAART is merged before the second query, so a failure there still leaves the
                // VAART rows in the result.
                retVal.Merge(set);

                sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT * FROM VAFARBEN  WHERE VAFMANDANT=:VAFMANDANT AND VAFKOLL=:VAFKOLL AND VAFART=:VAFART AND VAFFARBE=:VAFFARBE";
                sqlQuery.Parameters.Add("VAFMANDANT", OracleType.NVarChar).Value = dwVKPOS["VKPMANDANT"];
                sqlQuery.Parameters.Add("VAFKOLL", OracleType.NVarChar).Value = dwVKPOS["VKPKOLL"];
                sqlQuery.Parameters.Add("VAFART", OracleType.NVarChar).Value = dwVKPOS["VKPART"];
                sqlQuery.Parameters.Add("VAFFARBE", OracleType.NVarChar).Value = dwVKPOS["VKPFARBE"];
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "VAFARBEN";
                }
                retVal.Merge(set);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }   ////获取订单ArticleOrder和ColorOrder实体信息   
        /// <summary>
        /// Returns the WDECK rows for an order position. With flagCreate true and no row present,
        /// it first inserts one and then reads it back, so the caller sees the stored row. WDSA and
        /// WDUPOS are part of both the lookup key and the inserted row.
        /// </summary>
        public DataSet QueryWDECK(System.Data.DataRow dwVKPOS, System.Data.DataRow dwVAFARBEN, string WDSA = "K", string WDUPOS = "00", bool flagCreate = true)
        {
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            System.Data.DataTable dtValue = null;

            try
            {
                OracleCommand sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT * FROM WDECK  WHERE WDMANDANT=:WDMANDANT AND WDSA=:WDSA AND WDUPOS=:WDUPOS " +
                    " AND WDAUFKRS=:WDAUFKRS AND WDAUFLFD=:WDAUFLFD AND WDAUFPOS=:WDAUFPOS";
                sqlQuery.Parameters.Add("WDMANDANT", OracleType.NVarChar).Value = dwVKPOS["VKPMANDANT"];
                sqlQuery.Parameters.Add("WDSA", OracleType.NVarChar).Value = WDSA;
                sqlQuery.Parameters.Add("WDUPOS", OracleType.NVarChar).Value = WDUPOS;
                sqlQuery.Parameters.Add("WDAUFKRS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFKRS"];
                sqlQuery.Parameters.Add("WDAUFLFD", OracleType.NVarChar).Value = dwVKPOS["VKPAUFLFD"];
                sqlQuery.Parameters.Add("WDAUFPOS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFPOS"];
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "WDECK";
                }
                // With flagCreate false, or when a row already exists, the selected WDECK table is
                // returned as it came back.
                if (flagCreate == true && dtValue.Rows.Count == 0)
                {
                    sqlQuery = OracleDB.CreateCommand();
                    // Apart from the thirteen bound parameters, every column receives a fixed
                    // literal, such as 'B' for WDTYP and 'F' for WDWAKZ, with padded strings or
                    // zeros elsewhere.
                    sqlQuery.CommandText = "INSERT INTO WDECK(WDMANDANT, WDSA, WDAUFKRS, WDAUFLFD, WDAUFPOS, WDTYP, WDUPOS, WDKUNDNR, " +
                        "WDWERK, WDABT, WDWAKZ, WDART, WDDESS, WDCOLORIT, WDFARBE, WDBESCHICH, " +
                        "WDVAR, WDZUSTAND, WDDAT, WDLO, WDZS, WDAFOLGE, WDBEDARF, WDZUGET, " +
                        "WDRESERV, WDVERBR, WDANZSTK, WDKZBEDARF, WDURAUFKRS, WDURAUFLFD, WDURAUFPOS, " +
                        "WDVKNPOS, WDPGLKZ, WDABRKZ, WDDISPOKZ, WDERLKZ, WDSLPOS, WDPRART, " +
                        "WDPRVAR, WDBEDBAS, WDLAGE, WDVARFR, WDBEDST, WDFILLER)" +
                        "VALUES (:WDMANDANT, :WDSA, :WDAUFKRS, :WDAUFLFD, :WDAUFPOS, 'B', :WDUPOS, '00000000', " +
                        "'   ', '   ', 'F', :WDART, :WDDESS," +
                        ":WDCOLORIT, :WDFARBE,:WDBESCHICH,:WDVAR, "+
                        " '    ', :WDDAT, '  ', ' ', '000', 0, 0, 0, 0, '000', ' ', '  ', '000000', " +
                        "'000', 0, ' ', ' ', ' ', ' ', 0, '                    ', " +
                        "'  ', '00000000', '00', ' ', ' ', '000000000      ')";
                    // The parameters are added in a different order from their placeholders.
                    // System.Data.OracleClient binds ':name' placeholders by name, so the order
                    // here does not matter.
                    sqlQuery.Parameters.Add("WDMANDANT", OracleType.NVarChar).Value = dwVKPOS["VKPMANDANT"];
                    sqlQuery.Parameters.Add("WDSA", OracleType.NVarChar).Value = WDSA;
                    sqlQuery.Parameters.Add("WDUPOS", OracleType.NVarChar).Value = WDUPOS;
                    sqlQuery.Parameters.Add("WDAUFKRS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFKRS"];
                    sqlQuery.Parameters.Add("WDAUFLFD", OracleType.NVarChar).Value = dwVKPOS["VKPAUFLFD"];
                    sqlQuery.Parameters.Add("WDAUFPOS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFPOS"];

                    // The article fields come from the VAFARBEN row: WDART from VAFPART, WDVAR
                    // from VAFPVAR, WDDESS from VAFDESS, WDCOLORIT from VAFCOLORIT, WDFARBE from
                    // VAFFFARBE and WDBESCHICH from VAFBESCHICH.
                    sqlQuery.Parameters.Add("WDART", OracleType.NVarChar).Value = dwVAFARBEN["VAFPART"];
                    sqlQuery.Parameters.Add("WDVAR", OracleType.NVarChar).Value = dwVAFARBEN["VAFPVAR"];
                    sqlQuery.Parameters.Add("WDDESS", OracleType.NVarChar).Value = dwVAFARBEN["VAFDESS"];
                    sqlQuery.Parameters.Add("WDCOLORIT", OracleType.NVarChar).Value = dwVAFARBEN["VAFCOLORIT"];
                    sqlQuery.Parameters.Add("WDFARBE", OracleType.NVarChar).Value = dwVAFARBEN["VAFFFARBE"];
                    sqlQuery.Parameters.Add("WDBESCHICH", OracleType.NVarChar).Value = dwVAFARBEN["VAFBESCHICH"];

                    // WDDAT takes the position's VKPLIEFTERM value.
                    sqlQuery.Parameters.Add("WDDAT", OracleType.NVarChar).Value = dwVKPOS["VKPLIEFTERM"];

                    // The DataSet returned by the insert is replaced by the re-select below, which
                    // then becomes the result.
                    set = this.Connect2Proxy(sqlQuery);

                    sqlQuery = OracleDB.CreateCommand();
                    sqlQuery.CommandText = "SELECT * FROM WDECK  WHERE WDMANDANT=:WDMANDANT AND WDSA=:WDSA AND WDUPOS=:WDUPOS " +
                        " AND WDAUFKRS=:WDAUFKRS AND WDAUFLFD=:WDAUFLFD AND WDAUFPOS=:WDAUFPOS";
                    sqlQuery.Parameters.Add("WDMANDANT", OracleType.NVarChar).Value = dwVKPOS["VKPMANDANT"];
                    sqlQuery.Parameters.Add("WDSA", OracleType.NVarChar).Value = WDSA;
                    sqlQuery.Parameters.Add("WDUPOS", OracleType.NVarChar).Value = WDUPOS;
                    sqlQuery.Parameters.Add("WDAUFKRS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFKRS"];
                    sqlQuery.Parameters.Add("WDAUFLFD", OracleType.NVarChar).Value = dwVKPOS["VKPAUFLFD"];
                    sqlQuery.Parameters.Add("WDAUFPOS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFPOS"];
                    set = this.Connect2Proxy(sqlQuery);
                    // Renamed so that the merged result lands in a table named WDECK, the same as
                    // in the plain select path.
                    if (set.Tables.Count > 0) set.Tables[0].TableName = "WDECK";
                }
                retVal.Merge(set);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 查询GSDAT数据表
        /// </summary>
        /// <returns>查询结果</returns>
        public DataSet ListGSDAT()
        {
            // Returns the distinct GSART, GSVAR and GSGARNBEZ combinations from GSDAT, sorted by
            // GSART and then GSVAR, in a table named GSDAT. The completion status is raised even
            // when no table came back.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            System.Data.DataTable dtValue = null;

            OracleCommand sqlQuery;

            try
            {
                sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT DISTINCT GSART,GSVAR,GSGARNBEZ FROM GSDAT  ORDER BY 1,2";
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "GSDAT";

                    retVal.Merge(set);
                }
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("查询GSDAT完成", ReflectionStudio.Core.Events.StatusEventType.Cerate);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 查询WTSCHUSS数据表
        /// </summary>
        /// <returns>查询结果</returns>
        public DataSet ListWTSCHUSS()
        {
            // Loads all WTSCHUSS rows with WTSSFLGNR and WTSBEZ decoded to GB2312. For each row it
            // also merges the WAFARBEN rows that ListWAFARBEN finds from that row's WAART and
            // WAVAR. Those results build up in one WAFARBEN table because every call returns them
            // under the same name.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            DataSet getSet4WAFARBEN = new DataSet();
            System.Data.DataTable dtValue = null;

            OracleCommand sqlQuery;            

            try
            {
                sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT * FROM WTSCHUSS  ORDER BY 1,2,3,4";
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "WTSCHUSS";
                    byte[] sourceBytes;
                    string strGB;
                    string F_Name = "";
                    foreach (System.Data.DataRow drV in dtValue.Rows)
                    {

                        F_Name = "WTSSFLGNR";
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString().Trim());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        drV[F_Name] = strGB;
                        F_Name = "WTSBEZ";
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString().Trim());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        drV[F_Name] = strGB;

                        // ListWAFARBEN has its own try. A row without WAART or WAVAR, or a failed
                        // lookup, therefore yields an empty set there, and this loop carries on
                        // with the next row.
                        getSet4WAFARBEN = ListWAFARBEN(drV);
                        retVal.Merge(getSet4WAFARBEN);
                    }
                    // WTSCHUSS is merged after the loop. Its decoded values were written into the
                    // rows of set, so the decoded text is what gets merged.
                    retVal.Merge(set);
                }
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("查询WTSCHUSS完成", ReflectionStudio.Core.Events.StatusEventType.Cerate);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Follows the ListWTSCHUSS pattern for WTSAER, decoding WTBSRFNR and WTBBEZ. Here the
        /// values are not trimmed before decoding, so trailing padding stays in the decoded text.
        /// The completion status is raised only when a table came back.
        /// </summary>
        public DataSet ListWTSAER()
        {
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            DataSet getSet4WAFARBEN = new DataSet();
            System.Data.DataTable dtValue = null;

            OracleCommand sqlQuery;            

            try
            {
                sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT * FROM WTSAER  ORDER BY 1,2,3,4";
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "WTSAER";
                    byte[] sourceBytes;
                    string strGB;
                    string F_Name = "";
                    foreach (System.Data.DataRow drV in dtValue.Rows)
                    {

                        F_Name = "WTBSRFNR";
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        drV[F_Name] = strGB;
                        F_Name = "WTBBEZ";
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        drV[F_Name] = strGB;

                        getSet4WAFARBEN = ListWAFARBEN(drV);
                        retVal.Merge(getSet4WAFARBEN);
                    }
                    retVal.Merge(set);
                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("查询WTSAER完成", ReflectionStudio.Core.Events.StatusEventType.Cerate);
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 获取插筘信息
        /// </summary>
        /// <returns>执行结果</returns>
        public DataSet GetRWABIND()
        {
            // Reads key and description pairs from SDDAT where SDSA is '0109' and SDKEY starts
            // with "00" and ends with "V". Oracle SUBSTR counts from 1, so WABINDKEY holds 15
            // characters from position 3, which skips the two leading characters. DESCRIPTION
            // holds 49 characters of SDDATEN from position 2. DISTINCT removes repeated triples.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            try
            {
                // orlReadCommand is a field inherited from the base class rather than a local
                // variable. Each GetR* call replaces whatever command it held before.
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT DISTINCT SDSA,SUBSTR(SDKEY,3,15) AS WABINDKEY,SUBSTR(SDDATEN,2,49) AS DESCRIPTION FROM "
                    + "SDDAT WHERE SDSA='0109' AND SDKEY LIKE '00%' AND SDKEY LIKE '%V' ORDER BY 1,2,3";
                set = this.Connect2Proxy(orlReadCommand);
                if (set.Tables.Count > 0)
                {
                    set.Tables[0].TableName = "WABIND";
                }
                retVal.Merge(set);
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("查询WABIND完成", ReflectionStudio.Core.Events.StatusEventType.Cerate);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }   //插筘信息

        /// <summary>
        /// 获取WTPASS信息
        /// </summary>
        /// <returns>执行结果</returns>
        public DataSet GetRWTPASS()
        {
            // Returns every WTPASS row for WTPMANDANT '00' in a table named WTPASS.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT * FROM WTPASS WHERE WTPMANDANT='00'";
                set = this.Connect2Proxy(orlReadCommand);
                if (set.Tables.Count > 0)
                {
                    set.Tables[0].TableName = "WTPASS";
                }
                retVal.Merge(set);
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("查询WTPASS完成", ReflectionStudio.Core.Events.StatusEventType.Cerate);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 获取WADART信息
        /// </summary>
        /// <returns>执行结果</returns>
        public DataSet GetRWADART()
        {
            // Lists the distinct WADART and WADVAR pairs used in WASTAMM for WAMANDANT '00', in a
            // table named WADART. There is no ORDER BY, so the rows come back in whatever order
            // Oracle returns them.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT DISTINCT WADART,WADVAR FROM WASTAMM WHERE WAMANDANT='00'";
                set = this.Connect2Proxy(orlReadCommand);
                if (set.Tables.Count > 0)
                {
                    set.Tables[0].TableName = "WADART";
                }
                retVal.Merge(set);
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("查询WADART完成", ReflectionStudio.Core.Events.StatusEventType.Cerate);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 获取WTEINZ信息
        /// </summary>
        /// <returns>执行结果</returns>
        public DataSet GetRWTEINZ()
        {
            // Returns all WTEINZ rows, unfiltered and unsorted, under the table name WTEINZ.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT * FROM WTEINZ";
                set = this.Connect2Proxy(orlReadCommand);
                if (set.Tables.Count > 0)
                {
                    set.Tables[0].TableName = "WTEINZ";
                }
                retVal.Merge(set);
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("查询WTEINZ完成", ReflectionStudio.Core.Events.StatusEventType.Cerate);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 查询WASTAMM数据表
        /// </summary>
        /// <param name="dwWASTAMM">品号</param>
        /// <returns>查询结果</returns>
        public DataSet GetWASTAMM(System.Data.DataRow dwWASTAMM)
        {
            // Searches WASTAMM for articles whose WAART contains the trimmed WAART of the given
            // row and whose WANEUB equals the row's WANEUB. It returns WAART, WAVAR, WABEZ and
            // WARBEM in a table named LISTARTICLE, with WABEZ and WARBEM decoded to GB2312.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            System.Data.DataTable dtValue = null;

            try
            {
                string codeWANEUB = dwWASTAMM["WANEUB"].ToString();
                string codeWAART = dwWASTAMM["WAART"].ToString().Trim();

                OracleCommand sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT WAART,WAVAR,WABEZ,WARBEM FROM WASTAMM WHERE WAART LIKE :WAART "
                    +" AND WANEUB=:WANEUB ORDER BY 1,2,3,4";
                // For example, WAART "AB " becomes the pattern "%AB%", which matches both "AB12"
                // and "XAB". An empty WAART gives "%%", which matches every non-null WAART for
                // that WANEUB.
                sqlQuery.Parameters.Add("WAART", OracleType.NVarChar).Value = "%" + codeWAART + "%";
                sqlQuery.Parameters.Add("WANEUB", OracleType.NVarChar).Value = codeWANEUB;
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dtValue = set.Tables[0];
                    dtValue.TableName = "LISTARTICLE";

                    //恢复原来的值
                    byte[] sourceBytes;
                    string strGB;
                    string F_Name = "";
                    foreach (System.Data.DataRow drV in dtValue.Rows)
                    {
                        F_Name = "WABEZ";
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString().Trim());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        drV[F_Name] = strGB;
                        F_Name = "WARBEM";
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString().Trim());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        drV[F_Name] = strGB;
                    }
                    retVal.Merge(set);
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }   ////获取品种信息   
        /// <summary>
        /// Returns all GSCOLOR rows, with GSCBEZ decoded to GB2312, in a table named GSCOLOR.
        /// </summary>
        public DataSet AddBASTGA(System.Data.DataRow dwBASTGA = null)
        {
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            DataTable dt = null;
            OracleCommand sqlQuery;
            byte[] sourceBytes;
            string strGB;
            string F_Name = "";

            try
            {
                sqlQuery = OracleDB.CreateCommand();
                sqlQuery.CommandText = "SELECT GSCART,GSCVAR,GSCFARBE,GSCBEZ FROM GSCOLOR";
                set = this.Connect2Proxy(sqlQuery);
                if (set.Tables.Count > 0)
                {
                    dt = set.Tables[0];
                    dt.TableName = "GSCOLOR";
                    F_Name = "";
                    foreach (System.Data.DataRow drV in dt.Rows)
                    {
                        F_Name = "GSCBEZ";
                        sourceBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(drV[F_Name].ToString().Trim());
                        strGB = Encoding.GetEncoding("gb2312").GetString(sourceBytes);
                        // A description that is blank after trimming and decoding becomes "." so
                        // the column never holds an empty string. For example, "   " trims to ""
                        // and is stored as ".".
                        if (strGB == "") { strGB = "."; }
                        drV[F_Name] = strGB;
                    }
                }
                retVal.Merge(set);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 新建一条WEAVINGBeam记录，编辑织轴属性；因为要获取WDECK中的信息，因此需要指定经轴编号。
        /// </summary>
        /// <param name="setData">数据集</param>
        /// <param name="dwWAFARBEN">需要修改的记录</param>
        /// <returns>执行结果</returns>
        public DataSet NewWEAVINGBeam(DataSet setData, System.Data.DataRow dwWAFARBEN, bool IsSectionWarp = false, 
            int SizingBeamYarnEnds = 0, int numWbeam = 1)
        {
            // Creates beam records for a WAFARBEN row through WarpMasterData in a fixed chain:
            // BSSATZ, BSGROE, BHSATZ from the first BSSATZ row, BSFARB from the first BHSATZ row,
            // then WASTKE linking the WAFARBEN row to the first BSFARB row. IsSectionWarp selects
            // type "S" instead of "W" and, only then, also creates numWbeam warp beams from the
            // new BSFARB row through NewWARPBeam. Each stage returns early, with what was merged
            // so far, when its table is empty.
            DataSet retVal = new DataSet();
            DataSet getSet = new DataSet();
            WarpMasterData warp = new WarpMasterData(this.OracleDB, proxy);

            // This read comes before the try, so setData must hold a DATADISPO table with at least
            // one row, or the exception reaches the caller. Its first row is the dispo record
            // handed to every InsertBHSATZ call.
            DataRow row = setData.Tables["DATADISPO"].Rows[0];
            DataRow newRow, dwSizingBeam,dwRefBHSATZ;
            string zusatz;
            GreigeMasterData gm;
            try
            {
                // The WarpMasterData was created without a user, so it is given this instance's
                // UserID before any insert runs.
                warp.UserID = this.UserID;                

                //编辑BSSATZ记录，WezegarnKey需要补足30位
                if (IsSectionWarp)
                {
                    // setINTEX.BSFARB supplies only the column layout. The row is not added to
                    // that table here and serves as the key source for the BSSATZ and BSGROE
                    // inserts.
                    newRow = setINTEX.BSFARB.NewRow();
                    // BSFKART is WAFART trimmed, then a dot, then WAFVAR with trailing whitespace
                    // removed, then fourteen spaces, all handed to Left with length 20. For
                    // example, "ABC" and "01" give "ABC.01" plus fourteen spaces, exactly 20
                    // characters.
                    string sKART = Left(dwWAFARBEN["WAFART"].ToString().Trim() + "."
                        + dwWAFARBEN["WAFVAR"].ToString().TrimEnd(new char[0]) + "              ", 20);
                    newRow["BSFMANDANT"] = dwWAFARBEN["WAFMANDANT"];
                    newRow["BSFKART"] = sKART;
                    newRow["BSFNEUB"] = dwWAFARBEN["WAFNEUBEN"];
                    newRow["BSFNEUD"] = dwWAFARBEN["WAFNEUDAT"];
                    newRow["BSFAENB"] = dwWAFARBEN["WAFNEUBEN"];
                    newRow["BSFAEND"] = dwWAFARBEN["WAFNEUDAT"];

                    //使用SECTION         的WARPMasterData，除了BSSATZ的UCTYP不一样，编辑BSSATZ记录以外，其他都一样
                    getSet = warp.InsertBSSATZ(newRow, "S", SizingBeamYarnEnds,numWbeam);
                    retVal.Merge(getSet);

                    //插入尺寸
                    getSet = warp.InsertBSGROE(newRow);
                    retVal.Merge(getSet);

                    // retVal started empty, so its first BSSATZ row is one returned by the inserts
                    // in this call. BHSATZ is then built from that row and the dispo row, using "1
                    // " and the same type letter as the BSSATZ step.
                    if (retVal.Tables["BSSATZ"].Rows.Count == 0) return retVal;
                    dwSizingBeam = retVal.Tables["BSSATZ"].Rows[0];
                    //新建BHSATZ
                    getSet = warp.InsertBHSATZ(row, dwSizingBeam, "1 ", "S");
                    retVal.Merge(getSet);

                    if (retVal.Tables["BHSATZ"].Rows.Count == 0) return retVal;
                    dwRefBHSATZ = retVal.Tables["BHSATZ"].Rows[0];
                    //新建BSFARB
                    zusatz = dwWAFARBEN["WAFZUSATZ"].ToString();
                    // WAFZUSATZ from the WAFARBEN row is passed to InsertBSFARB as it is, neither
                    // trimmed nor decoded.
                    getSet = warp.InsertBSFARB(dwRefBHSATZ, zusatz);
                    retVal.Merge(getSet);

                    if (retVal.Tables["BSFARB"].Rows.Count == 0) return retVal;
                    newRow = retVal.Tables["BSFARB"].Rows[0];
                    //新建WASTKE
                    gm = new GreigeMasterData(this.OracleDB, proxy, "        ");
                    // A separate GreigeMasterData with an eight-space user does the WASTKE insert.
                    // This method does not use m_GM.
                    getSet = gm.InsertWASTKE(dwWAFARBEN, newRow);
                    retVal.Merge(getSet);

                    // Only the section branch goes on to NewWARPBeam, passing the dispo row and
                    // the new BSFARB row. Its results are merged before returning.
                    getSet = NewWARPBeam(row, newRow, numWbeam);
                    retVal.Merge(getSet);

                    return retVal;
                }
                else
                {
                    // The weaving branch repeats the section steps with type "W" and stops after
                    // WASTKE without creating warp beams.
                    newRow = setINTEX.BSFARB.NewRow();
                    string sKART = Left(dwWAFARBEN["WAFART"].ToString().Trim() + "."
                        + dwWAFARBEN["WAFVAR"].ToString().TrimEnd(new char[0]) + "              ", 20);
                    newRow["BSFMANDANT"] = dwWAFARBEN["WAFMANDANT"];
                    newRow["BSFKART"] = sKART;
                    newRow["BSFNEUB"] = dwWAFARBEN["WAFNEUBEN"];
                    newRow["BSFNEUD"] = dwWAFARBEN["WAFNEUDAT"];
                    newRow["BSFAENB"] = dwWAFARBEN["WAFNEUBEN"];
                    newRow["BSFAEND"] = dwWAFARBEN["WAFNEUDAT"];

                    //使用WEAVING的WARPMasterData
                    getSet = warp.InsertBSSATZ(newRow, "W", SizingBeamYarnEnds, numWbeam);
                    retVal.Merge(getSet);

                    //插入尺寸
                    getSet = warp.InsertBSGROE(newRow);
                    retVal.Merge(getSet);

                    if (retVal.Tables["BSSATZ"].Rows.Count == 0) return retVal;
                    dwSizingBeam = retVal.Tables["BSSATZ"].Rows[0];
                    //新建BHSATZ
                    getSet = warp.InsertBHSATZ(row, dwSizingBeam, "1 ", "W");
                    retVal.Merge(getSet);

                    if (retVal.Tables["BHSATZ"].Rows.Count == 0) return retVal;
                    dwRefBHSATZ = retVal.Tables["BHSATZ"].Rows[0];
                    //新建BSFARB
                    zusatz = dwWAFARBEN["WAFZUSATZ"].ToString();
                    getSet = warp.InsertBSFARB(dwRefBHSATZ, zusatz);
                    retVal.Merge(getSet);

                    if (retVal.Tables["BSFARB"].Rows.Count == 0) return retVal;
                    newRow = retVal.Tables["BSFARB"].Rows[0];
                    //新建WASTKE
                    gm = new GreigeMasterData(this.OracleDB, proxy, "        ");
                    getSet = gm.InsertWASTKE(dwWAFARBEN, newRow);
                    retVal.Merge(getSet);
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 新建一条WARPBeam记录，编辑经轴属性；因为要获取WDECK中的信息，因此需要指定经轴编号。需要将WEAvingBeam的信息作为当前WarpBeam的MuttBeam
        /// </summary>
        /// <param name="dwDispo">指派记录</param>
        /// <param name="dwBSFARB">织轴记录</param>
        /// <param name="numWbeam">经轴数量</param>
        /// <returns>执行结果</returns>
        public DataSet NewWARPBeam(DataRow dwDispo, DataRow dwBSFARB,  int numWbeam = 0)
        {
            // Creates numWbeam weaving beams from one BSFARB row. Each beam goes through BSSATZ,
            // BHSATZ, BSFARB and then BASTKE, and BASTKE links the source row to the new BSFARB
            // row using the beam number. With the default numWbeam of 0 the loop does not run, and
            // an empty DataSet is returned.
            DataSet retVal = new DataSet();
            DataSet getSet = new DataSet();
            WarpMasterData warp = new WarpMasterData(this.OracleDB, proxy);
            string sSchl = "";

            // A detached copy of the source row: Clone copies the table schema without any rows,
            // and ItemArray copies the values. Changing BSFKART below therefore leaves dwBSFARB
            // untouched.
            DataRow tmpWBSFARB = dwBSFARB.Table.Clone().NewRow();
            tmpWBSFARB.ItemArray = dwBSFARB.ItemArray;
            // Passed to every InsertBSSATZ call in the loop in the position where NewWEAVINGBeam
            // passes SizingBeamYarnEnds, followed by a fixed 50 where it passes numWbeam.
            int RealNyWdrht = 640;// 80 *8;
            try
            {
                warp.UserID = this.UserID;
                sSchl = dwBSFARB["BSFKART"].ToString().Trim();
                // i runs from 1 to numWbeam inclusive, so a zero or negative count skips the loop.
                for (int i = 1; i < numWbeam+1; i++)
                {
                    // For example, source BSFKART "ABC.01" with i = 2 gives "ABC.01-2" followed by
                    // spaces, handed to Left with 20. sSchl was trimmed once before the loop, so
                    // every beam key starts from the source key and not from the previous beam's
                    // key.
                    tmpWBSFARB["BSFKART"] = Left(sSchl + "-" + i.ToString() +  "                          ", 20);

                    //编辑织机轴
                    getSet = warp.InsertBSSATZ(tmpWBSFARB, "W",RealNyWdrht,50);
                    retVal.Merge(getSet);

                    // This count check looks at the accumulated retVal, while the row it then uses
                    // comes from this iteration's getSet.
                    if (retVal.Tables["BSSATZ"].Rows.Count == 0) return retVal;
                    DataRow dwRstBSSATZ = getSet.Tables["BSSATZ"].Rows[0];
                    //新建BHSATZ
                    getSet = warp.InsertBHSATZ(dwDispo, dwRstBSSATZ, "1 ", "W");
                    retVal.Merge(getSet);

                    if (retVal.Tables["BHSATZ"].Rows.Count == 0) return retVal;
                    DataRow MuttBHSATZ = getSet.Tables["BHSATZ"].Rows[0];
                    //新建BSFARB
                    string strZusatz = dwBSFARB["BSFKFARBE"].ToString();
                    // The source row's BSFKFARBE goes into the InsertBSFARB argument that
                    // NewWEAVINGBeam fills from WAFZUSATZ, and it is the same for every beam.
                    getSet = warp.InsertBSFARB(MuttBHSATZ, strZusatz);
                    retVal.Merge(getSet);

                    if (retVal.Tables["BSFARB"].Rows.Count == 0) return retVal;
                    // The newly inserted BSFARB row replaces the working copy, so the next
                    // iteration's BSSATZ insert starts from this row's values. Only BSFKART is
                    // reset from sSchl.
                    tmpWBSFARB = getSet.Tables["BSFARB"].Rows[0];
                    // BASTKE receives the original source row, the new BSFARB row and the beam
                    // number i.
                    getSet = warp.InsertBASTKE(dwBSFARB, tmpWBSFARB,i);
                    retVal.Merge(getSet);

                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Checks a WASTAMM row field by field and stops at the first hard failure, leaving its
        /// message in MsgValidate. It then writes derived values back into the row. It returns true
        /// only after every recalculation succeeds. Any exception, such as text that
        /// Convert.ToInt64 cannot parse, is logged and gives false.
        /// </summary>
        private bool ValidateWASTAMM(System.Data.DataRow dwInput, ref string MsgValidate)
        {
            bool retVal = false;
            try
            {

                // Every check compares the trimmed text of the value. A numeric column is
                // therefore rejected only when its text is exactly "0".
                if (dwInput["WAMANDANT"].ToString().Trim() == "")
                {
                    MsgValidate = "MANDANT 为空";
                    return retVal;
                }
                if (dwInput["WAART"].ToString().Trim() == "")
                {
                    MsgValidate = "WAART 为空";
                    return retVal;
                }
                if (dwInput["WAART"].ToString().Trim() == "")
                {
                    MsgValidate = "WAART 为空";
                    return retVal;
                }
                if (dwInput["WAVAR"].ToString().Trim() == "")
                {
                }
                if (dwInput["WADART"].ToString().Trim() == "")
                {
                    MsgValidate = "计划物料不能为空";
                    return retVal;
                }
                // An empty WABEZ sets a message but does not stop validation, so the row can still
                // pass with that message left in MsgValidate.
                if (dwInput["WABEZ"].ToString().Trim() == "")
                {
                    MsgValidate = "描述不能为空";
                }
                if (dwInput["WARWBRT"].ToString().Trim() == "0")
                {
                    MsgValidate = "坯布幅宽不能为0";
                    return retVal;
                }
                if (dwInput["WAFBRTL"].ToString().Trim() == "0")
                {
                    MsgValidate = "成品幅宽不能为0";
                    return retVal;
                }
                if (dwInput["WARFDDIK"].ToString().Trim() == "0")
                {
                    MsgValidate = "坯布经密>0";
                    return retVal;
                }
                if (dwInput["WARFDDIS"].ToString().Trim() == "0")
                {
                    MsgValidate = "坯布纬密>0";
                    return retVal;
                }
                if (dwInput["WAFFDDIK"].ToString().Trim() == "0")
                {
                    MsgValidate = "成品经密>0";
                    return retVal;
                }
                if (dwInput["WAFFDDIS"].ToString().Trim() == "0")
                {
                    MsgValidate = "成品纬密>0";
                    return retVal;
                }
                if (dwInput["WABIND"].ToString().Trim() == "")
                {
                    MsgValidate = "请输入插筘法";
                    return retVal;
                }
                if (dwInput["WAEINZNR"].ToString().Trim() == "0")
                {
                    MsgValidate = "请输入花型";
                    return retVal;
                }
                if (dwInput["WALAEAEND"].ToString().Trim() == "0")
                {
                    MsgValidate = "整理缩率必须输入";
                    return retVal;
                }
                // A zero WATSDSCH is set to 7800 with a warning message, and validation continues.
                // The calculation below then replaces that value again.
                if (dwInput["WATSDSCH"].ToString().Trim() == "0")
                {
                    dwInput["WATSDSCH"] = 7800;
                    MsgValidate = "每卷千纬数要仔细计算";
                }

                //重新计算相关的量
                Int64 WARGRLFD = System.Convert.ToInt64(dwInput["WARGRLFD"].ToString());
                // WARGRQM is WARGRLFD divided by WARWBRT/1000, then rounded. With 157 and 1600
                // that is 157 / 1.6 = 98.125, stored as "98". Math.Round without a mode rounds
                // halves to the even neighbour.
                Int64 WARWBRT = System.Convert.ToInt64(dwInput["WARWBRT"].ToString());
                string WARGRQM = dwInput["WARGRQM"].ToString();
                WARGRQM = System.Math.Round(WARGRLFD / (0.001 * WARWBRT), 0).ToString();
                dwInput["WARGRQM"] = WARGRQM;

                Int64 WARSTDLG = System.Convert.ToInt64(dwInput["WARSTDLG"].ToString());
                string WARSTDGW = dwInput["WARSTDGW"].ToString();
                // WARSTDGW is WARGRLFD × WARSTDLG × 0.001, so 157 × 200000 × 0.001 gives 31400.
                WARSTDGW = System.Math.Round(WARGRLFD * WARSTDLG * 0.001, 0).ToString();
                dwInput["WARSTDGW"] = WARSTDGW;

                Int64 WARFDDIS = System.Convert.ToInt64(dwInput["WARFDDIS"].ToString());
                string WATSDSCH = dwInput["WATSDSCH"].ToString();
                // This depends only on WARSTDLG and WARFDDIS. With 200000 and 8000 the steps give
                // 2000, then 200000, then 1.6e9, then 1.6e7, then about 6299213 after dividing by
                // 2.54, and about 6299.2 after × 0.001, stored as "6299".
                WATSDSCH = System.Math.Round(10 * WARSTDLG * 0.001 * 100 * WARFDDIS * 0.01 / 2.54 * 0.001, 0).ToString();
                dwInput["WATSDSCH"] = WATSDSCH;

                Int64 WAFGRLFD = System.Convert.ToInt64(dwInput["WAFGRLFD"].ToString());
                Int64 WAFSTDLG = System.Convert.ToInt64(dwInput["WAFSTDLG"].ToString());
                Int64 WAFBRTL = System.Convert.ToInt64(dwInput["WAFBRTL"].ToString());
                string WAFGRQM = dwInput["WAFGRQM"].ToString();
                // The same formula as WARGRQM, applied to the finished values: WAFGRLFD 157 over
                // WAFBRTL 1600 also gives 98.
                WAFGRQM = System.Math.Round(WAFGRLFD / (0.001 * WAFBRTL), 0).ToString();
                dwInput["WAFGRQM"] = WAFGRQM;

                string WAFSTDGW = dwInput["WAFSTDGW"].ToString();
                // Compared with WARSTDGW there is an extra factor of 0.1, so 157 × 200000 × 0.001
                // × 0.1 gives 3140.
                WAFSTDGW = System.Math.Round(WAFGRLFD * WAFSTDLG * 0.001 * 0.1, 0).ToString();
                dwInput["WAFSTDGW"] = WAFSTDGW;

                retVal = true;
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }


        /// <summary>
        /// Checks a WTGEW row in the same first-failure style, with zero tested as the text "0". It
        /// computes nothing and returns true when no check stops it.
        /// </summary>
        private bool ValidateWTGEW(System.Data.DataRow dwInput, ref string MsgValidate)
        {
            bool retVal = false;
            try
            {
                if (dwInput["WTGMANDANT"].ToString().Trim() == "")
                {
                    MsgValidate = "MANDANT 为空";
                    return retVal;
                }
                if (dwInput["WTGART"].ToString().Trim() == "")
                {
                    MsgValidate = "ART 为空";
                    return retVal;
                }
                if (dwInput["WTGVAR"].ToString().Trim() == "")
                {
                }
                if (dwInput["WTGWBBRT"].ToString().Trim() == "0")
                {
                    MsgValidate = "筘幅>0";
                    return retVal;
                }
                if (dwInput["WTGWBF"].ToString().Trim() == "0")
                {
                    MsgValidate = "筘齿密度>0";
                    return retVal;
                }
                if (dwInput["WTGFDISM"].ToString().Trim() == "0")
                {
                    MsgValidate = "机上纬密>0";
                    return retVal;
                }
                if (dwInput["WTGFDLGS"].ToString().Trim() == "0")
                {
                    MsgValidate = "底纬幅宽>0";
                    return retVal;
                }
                if (dwInput["WTGFDLFS"].ToString().Trim() == "0")
                {
                }
                if (dwInput["WTGSFLG"].ToString().Trim() == "")
                {
                    MsgValidate = "请输入纬向排花>0";
                    return retVal;
                }
                if (dwInput["WTGSMTRS"].ToString().Trim() == "0")
                {
                }

                retVal = true;
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

#region Section

        /// <summary>
        /// Updates each BSSATZ row with type "S", then inserts each BASTGA row, all through one
        /// WarpMasterData. A failure part-way is only logged, and the calls already made are not
        /// undone by this method.
        /// </summary>
        public void SaveBASTGA(DataSet setData)
        {
            try
            {
                WarpMasterData warp = new WarpMasterData(this.OracleDB, proxy);

                foreach (DataRow newRow in setData.Tables["BSSATZ"].Rows)
                {
                    warp.UpdateBSSATZ(newRow, "S");
                }

                foreach (DataRow newRow in setData.Tables["BASTGA"].Rows)
                {
                    warp.InsertBASTGA(newRow);
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Inserts every row of tbWASTGA through a new GreigeMasterData with an eight-space user.
        /// With the default null argument the loop throws, the catch logs it, and nothing is
        /// inserted.
        /// </summary>
        public void SaveWASTGA(DataTable tbWASTGA = null)
        {
            try
            {
                GreigeMasterData Greige = new GreigeMasterData(this.OracleDB, proxy, "        ");

                foreach (DataRow newRow in tbWASTGA.Rows)
                {
                    Greige.InsertWASTGA(newRow);
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }
#endregion 

        /// <summary>
        /// 获取工艺相关的数据信息
        /// </summary>
        /// <param name="dwART">品种记录</param>
        /// <param name="color">颜色</param>
        /// <param name="finish">整理</param>
        /// <returns>执行结果</returns>
        public DataSet GetData(DataRow dwART,string color, string finish)
        {
            // First gathers the GreigeMasterData table structures and data for the article, colour
            // and finish. It then adds the WarpMasterData structures and, for each WASTKE row and
            // then each BASTKE row, the beam data for that row's key. dwART serves as a working
            // row: its WAFART, WAFVAR and BSFK* columns are overwritten along the way. It must
            // have those columns, and the caller sees the last values written.
            DataSet retVal = new DataSet();
            DataSet set = new DataSet();
            // The title is built before the try, so a dwART without WAART, WAVAR or WAFZUSATZ
            // throws to the caller. WAFZUSATZ is decoded here only for the status title.
            string title = (dwART["WAART"].ToString().Trim() + "/"
                            + dwART["WAVAR"].ToString().Trim() + "/"
                            + Convert8859P1ToGB2312(dwART["WAFZUSATZ"].ToString().Trim())).Trim();
            try
            {
                retVal.Clear();

                GreigeMasterData greige = new GreigeMasterData(this.OracleDB, proxy, "        ");//reserved parameters
                // LoadTableStructure gets the empty DataSet, and its result replaces retVal, so
                // the tables exist before any data is merged in.
                retVal = greige.LoadTableStructure(retVal);

                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始品种:" + title+ "信息", ReflectionStudio.Core.Events.StatusEventType.Debug);

                // The WA* key is copied into the WAF* columns of the same row before that row is
                // passed to greige.GetData.
                dwART["WAFART"] = dwART["WAART"];
                dwART["WAFVAR"] = dwART["WAVAR"];
                dwART["WAFZUSATZ"] = dwART["WAFZUSATZ"];
                set = greige.GetData(dwART, color, finish);
                retVal.Merge(set);
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("品种" + title + "主数据已经读取", ReflectionStudio.Core.Events.StatusEventType.Cerate);

                // Created with the parameterless constructor, then given this instance's
                // connection and proxy by assignment. Its UserID is not set here.
                WarpMasterData warp = new WarpMasterData();
                warp.OracleDB = this.OracleDB;
                warp.proxy = this.proxy;
                retVal = warp.LoadTableStructure(retVal);
                //织轴信息
                if (retVal.Tables.Contains("WASTKE"))
                {
                    // Each WASTKE row's WAKK* key is written into dwART's BSFK* columns before
                    // warp.GetData is called, and the result is merged straight into retVal.
                    foreach (System.Data.DataRow dwS in retVal.Tables["WASTKE"].Rows)
                    {
                        dwART["BSFKART"] = dwS["WAKKART"];
                        dwART["BSFKVAR"] = dwS["WAKKVAR"];
                        // WAKKFARBE goes through GetGB2312Value, while the other two key parts are
                        // copied raw.
                        dwART["BSFKFARBE"] = warp.GetGB2312Value(dwS, "WAKKFARBE");

                        set = warp.GetData(dwART);
                        retVal.Merge(set);
                        ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("品种" + title + "织轴信息已经读取",
                            StatusEventType.Cerate);
                    }
                }
                //经轴信息
                DataSet warpSet = new DataSet();
                // BASTKE rows are read after the WASTKE loop, so they include any rows that those
                // warp.GetData calls merged in. Their results collect in warpSet and reach retVal
                // in a single merge after the loop, which leaves retVal's BASTKE rows unchanged
                // while they are being enumerated.
                if (retVal.Tables.Contains("BASTKE"))
                {
                    foreach (System.Data.DataRow dwSWarp in retVal.Tables["BASTKE"].Rows)
                    {
                        set = new DataSet();
                        dwART["BSFKART"] = dwSWarp["BAKKART"];
                        dwART["BSFKVAR"] = dwSWarp["BAKKVAR"];
                        dwART["BSFKFARBE"] = warp.GetGB2312Value(dwSWarp, "BAKKFARBE");

                        set = warp.GetData(dwART);
                        warpSet.Merge(set);
                        ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("品种" + title + "经轴信息已经读取",
                            StatusEventType.Cerate);
                    }
                    retVal.Merge(warpSet);
                }
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 读取指派表信息
        /// </summary>
        /// <param name="setID">指派记录编号</param>
        /// <returns>结果记录</returns>
        public DataSet LoadSetDispo(string setID = "")
        {
            // Reads SETDISPO.XML from the application folder and renames its first table to
            // DATADISPO. It returns the whole set, or, when setID is non-blank, only the rows
            // whose ID equals setID. A missing file gives an empty DataSet.
            DataSet setSET = new DataSet();
            DataSet retVal = new DataSet();
            try
            {
                //读取配置文件信息
                string xmlPath = Path.Combine(ReflectionStudio.Core.PathHelper.ApplicationPath, "SETDISPO.XML");
                if (File.Exists(xmlPath))
                {
                    setSET.ReadXml(xmlPath);
                    setSET.Tables[0].TableName = "DATADISPO";
                    if (setID.Trim().Length > 0)
                    {
                        System.Data.DataRow[] rowset = setSET.Tables["DATADISPO"].Select("ID='" + setID + "'");
                        // Merging the DataRow array copies those rows, together with their table's
                        // schema, into retVal under DATADISPO.
                        retVal.Merge(rowset);
                    }
                    else
                    {
                        retVal.Merge(setSET);
                    }
                }

            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// 保存指派表信息
        /// </summary>
        /// <param name="tbDispo">指派表</param>
        public void SaveSetDispo(System.Data.DataTable tbDispo)
        {
            // Replaces SETDISPO.XML with the given table. The table is merged into a new DataSet,
            // any existing file is deleted, and WriteXml writes the table under its own name.
            // LoadSetDispo renames the first table to DATADISPO on reading anyway.
            DataSet setSET = new DataSet();
            try
            {
                setSET.Merge(tbDispo);

                //配置文件信息
                string xmlPath = Path.Combine(ReflectionStudio.Core.PathHelper.ApplicationPath, "SETDISPO.XML");
                if (File.Exists(xmlPath))
                {
                    File.Delete(xmlPath);
                }
                setSET.WriteXml(xmlPath);

            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Returns the contents of SETWEAVE.XML from the application folder with the table names
        /// the file carries, or an empty DataSet when the file is missing. QueryWeave expects the
        /// PEGPLAN and DRAFTING tables to be in it.
        /// </summary>
        public DataSet LoadSetWEAVE()
        {
            DataSet setWEAVE = new DataSet();
            DataSet retVal = new DataSet();
            try
            {
                //读取配置文件信息
                string xmlPath = Path.Combine(ReflectionStudio.Core.PathHelper.ApplicationPath, "SETWEAVE.XML");
                if (File.Exists(xmlPath))
                {
                    setWEAVE.ReadXml(xmlPath);
                    retVal.Merge(setWEAVE);
                }

            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Selects the PEGPLAN rows whose PGAART matches and the DRAFTING rows whose DFAART
        /// matches, and merges both into one result. If the DRAFTING step fails, the PEGPLAN rows
        /// already merged are still returned.
        /// </summary>
        public DataSet QueryWeave(DataSet setWEAVE, string PGAART, string DFAART)
        {
            DataSet retVal = new DataSet();
            try
            {
                DataRow[] dws = setWEAVE.Tables["PEGPLAN"].Select("PGAART='" + PGAART + "'");
                retVal.Merge(dws);

                DataRow[] dwd = setWEAVE.Tables["DRAFTING"].Select("DFAART='" + DFAART + "'");
                retVal.Merge(dwd);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Writes the whole DataSet, with all its tables, to SETWEAVE.XML in the application
        /// folder.
        /// </summary>
        public void SaveSetWEAVE(DataSet setWEAVE)
        {
            try
            {
                //配置文件信息
                string xmlPath = Path.Combine(ReflectionStudio.Core.PathHelper.ApplicationPath, "SETWEAVE.XML");
                if (File.Exists(xmlPath))
                {
                }
                setWEAVE.WriteXml(xmlPath);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Builds a new article inside setData. It adds a WASTAMM row with fixed defaults, then
        /// merges the WS22 and WASTPASS rows and two WAFARBEN rows from m_GM, one with "C" and
        /// color and one with "B" and finish. Finally it calls SaveWASTAMM on the whole set. The
        /// save outcome is not returned; SaveWASTAMM reports it through status events or a message
        /// box.
        /// </summary>
        public void CreateWASTAMM(DataRow dwUI, ref INTEXDataSet setData,string color,string finish)
        {
            DataRow dwDECK = null;
            try
            {
                // An existing WDECK row, if setData has one, later supplies WADART and WADVAR in
                // place of the UI article.
                if (setData.WDECK.Rows.Count > 0)
                {
                    dwDECK = setData.WDECK.Rows[0];
                }

                DataRow newRow = setData.WASTAMM.NewRow();
                newRow["WAMANDANT"] = "00";

                newRow["WAART"] = dwUI["WAART"];
                newRow["WAVAR"] = dwUI["WAVAR"];
                newRow["WABEZ"] = "  ";    //AS400显示乱码问题
                newRow["WARBEM"] = "  ";

                // WABIND defaults to the article key WAART.WAVAR padded with spaces and handed to
                // Left with 15. For example, "ABC" and "01" make a value that starts with
                // "ABC.01".
                string sKART = newRow["WAART"].ToString().Trim() + "."
                            + newRow["WAVAR"].ToString().Trim() +
                    "                               ";
                newRow["WABIND"] = Left(sKART, 15);

                // Every Decimal column is set to 0 first so that none stays DBNull. The
                // assignments below then overwrite the columns that need other defaults.
                foreach (System.Data.DataColumn dwC in setData.WASTAMM.Columns)
                {
                    if (dwC.DataType == System.Type.GetType("System.Decimal"))
                    {
                        newRow[dwC.ColumnName] = 0;
                    }
                }

                // WABEZ and WARBEM end up as 40 spaces, replacing the two-space values set above.
                // ValidateWASTAMM only records a message for a blank WABEZ, so this does not block
                // saving.
                newRow["WABEZ"] = "                                        ";
                newRow["WARBEM"] = "                                        ";

                //坯布规格
                newRow["WARWBRT"] = 1600;
                // All of these defaults are non-zero, so they clear ValidateWASTAMM's zero checks.
                // Some are recomputed there: WARGRQM and WAFGRQM stay 98 and WARSTDGW stays 31400,
                // but WATSDSCH changes from 3940 to 6299 and WAFSTDGW from 31400 to 3140.
                newRow["WAFBRTL"] = 1600;
                newRow["WARFDDIK"] = 12000;
                newRow["WARFDDIS"] = 8000;
                newRow["WAFFDDIK"] = 12000;
                newRow["WAFFDDIS"] = 8000;
                newRow["WAEINZNR"] = "2              ";
                newRow["WALAEAEND"] = 500;

                newRow["WAFDDIM"] = "INC";
                newRow["WAFSTDLG"] = 200000;newRow["WARSTDLG"] = 200000;
                newRow["WAFFERTKZ"] = "E";newRow["WARFERTKZ"] = "E";
                newRow["WAGASTA"] = "V";newRow["WAMASTA"] = "V";newRow["WAKESTA"] = "V";
                newRow["WAMATPRF"] = " ";
                newRow["WABRTPRF"] = " ";
                newRow["WASTKGP"] = " ";
                newRow["WASCHLIP"] = " ";newRow["WASCHLIA"] = " ";
                newRow["WALIEFNR"] = "        ";
                newRow["WAEG"] = "N";
                newRow["WAGFKZ"] = "J";
                newRow["WAFRBST"] = "C";


                newRow["WAPROGRP"] = "HWD";
                newRow["WAARTGRP"] = "HWD";
                newRow["WARSTDGW"] = "31400";newRow["WAFSTDGW"] = "31400";
                newRow["WARGRQM"] = 98;newRow["WAFGRQM"] = 98;
                newRow["WARGRLFD"] = 157;newRow["WAFGRLFD"] = 157;
                newRow["WARGWTOL"] = 200;
                newRow["WATSDSCH"] = 3940;

                //perhaps , we could update the self-set DELIVERY information, WDECK
                newRow["WADART"] = dwUI["WAART"];
                newRow["WADVAR"] = dwUI["WAVAR"];
                if (dwDECK != null)
                {
                    newRow["WADART"] = dwDECK["WDART"];
                    newRow["WADVAR"] = dwDECK["WDVAR"];
                }
                newRow["WAAENB"] = dwUI["WANEUB"];
                newRow["WAAEND"] = dwUI["WANEUD"];
                newRow["WANEUB"] = dwUI["WANEUB"];
                newRow["WANEUD"] = dwUI["WANEUD"];

                // The WASTAMM row is added before the m_GM calls. The WS22, WASTPASS and WAFARBEN
                // rows produced from dwUI are merged into setData, so SaveWASTAMM finds them by
                // table name.
                setData.WASTAMM.Rows.Add(newRow);
                setData.Merge(m_GM.NewWS22(dwUI));
                setData.Merge(m_GM.NewWASTPASS(dwUI));
                setData.Merge(m_GM.NewWAFARBEN(dwUI, "C", color));
                setData.Merge(m_GM.NewWAFARBEN(dwUI, "B", finish));

                SaveWASTAMM(setData,color,finish);
            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Validates the first rows of WASTAMM, WTGEW and WASTPASS and requires WAFARBEN rows. It
        /// then saves through m_GM in a fixed order: WASTAMM, WABIND, WTGEW, WASTPASS, WTPASS,
        /// WAFARBEN, and finally the VA0710 and WDECK updates when a VAART row is present. It
        /// returns false at the first missing row or failed check, and true once every call has
        /// run.
        /// </summary>
        public bool SaveWASTAMM(DataSet setData,string color, string finish)
        {
            DataSet retVal = new DataSet();
            DataSet getSet = new DataSet();
            System.Data.DataTable newWAFARBEN = null;
            DataRow dwWASTAMM;
            bool flag = false;
            string strMSGValidate = "";
            DataRow dwVAART = null;
            DataRow dwVAFARBEN = null;
            DataRow dwWDECK = null;
            DataRow dwWTGEW = null;
            DataRow dwWASTPASS = null;

            // This read comes before the try, so a missing or empty DATADISPO table throws to the
            // caller. The first DATADISPO row is passed to InsertWASTAMM.
            DataRow dwPara = setData.Tables["DATADISPO"].Rows[0];
            try
            {
                if (setData.Tables["WASTAMM"].Rows.Count == 0)
                {
                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("WASTAMM没有数据",
                        StatusEventType.Error);
                    return false;
                }
                dwWASTAMM = setData.Tables["WASTAMM"].Rows[0];

                if (setData.Tables["WTGEW"].Rows.Count == 0)
                {
                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("WTGEW没有数据",
                        StatusEventType.Error);
                    return false;
                }
                dwWTGEW = setData.Tables["WTGEW"].Rows[0];

                if (setData.Tables["WASTPASS"].Rows.Count == 0)
                {
                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("WASTPASS没有数据",
                        StatusEventType.Error);
                    return false;
                }
                dwWASTPASS = setData.Tables["WASTPASS"].Rows[0];

                // VAFARBEN and WDECK are examined only when a VAART table is present, and they are
                // then expected to exist as tables too. Without a VAART row, the order-related
                // updates at the end are skipped.
                if (setData.Tables.Contains("VAART"))
                {
                    if (setData.Tables["VAART"].Rows.Count > 0)
                    {
                        dwVAART = setData.Tables["VAART"].Rows[0];
                    }
                    if (setData.Tables["VAFARBEN"].Rows.Count > 0)
                    {
                        dwVAFARBEN = setData.Tables["VAFARBEN"].Rows[0];
                    }
                    if (setData.Tables["WDECK"].Rows.Count > 0)
                    {
                        dwWDECK = setData.Tables["WDECK"].Rows[0];
                    }

                }

                if (setData.Tables["WAFARBEN"].Rows.Count == 0)
                {
                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("WAFARBEN没有数据",
                        StatusEventType.Error);
                    return false;
                }
                newWAFARBEN = setData.Tables["WAFARBEN"];

                // ValidateWASTAMM also rewrites the derived weights in dwWASTAMM, so InsertWASTAMM
                // saves the recalculated values.
                flag = ValidateWASTAMM(dwWASTAMM, ref strMSGValidate);
                if (!flag)
                {
                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("ValidateWASTAMM未通过检查:" + strMSGValidate,
                        StatusEventType.Error);
                    return false;
                }
                // A failed WTGEW check is shown in a message box, while the other failures here
                // raise status events.
                dwWTGEW = setData.Tables["WTGEW"].Rows[0];
                flag = ValidateWTGEW(dwWTGEW, ref strMSGValidate);
                if (!flag)
                {
                    MessageBox.Show("请完善资料::" + strMSGValidate);
                    return false;
                }
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存InsertWASTAMM", StatusEventType.Debug);
                getSet = m_GM.InsertWASTAMM(dwWASTAMM,dwPara);
                retVal.Merge(getSet);

                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存InsertWABIND", StatusEventType.Cerate);
                // Only the WABIND text is passed here. InsertWTPASS likewise receives just the
                // WSPPASS value of the WASTPASS row.
                m_GM.InsertWABIND(dwWASTAMM["WABIND"].ToString());

                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存InsertWTGEW", StatusEventType.Cerate);
                getSet = m_GM.InsertWTGEW(dwWTGEW);
                retVal.Merge(getSet);

                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存InsertWASTPASS", StatusEventType.Cerate);
                getSet = m_GM.InsertWASTPASS(dwWASTPASS);
                retVal.Merge(getSet);
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存InsertWTPASS", StatusEventType.Cerate);
                m_GM.InsertWTPASS(dwWASTPASS["WSPPASS"].ToString());


                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存InsertWAFARBEN", StatusEventType.Cerate);
                getSet = m_GM.InsertWAFARBEN(newWAFARBEN);
                retVal.Merge(getSet);

                // dwVAFARBEN and dwWDECK may still be null here if their tables were empty, and
                // they are passed on as they are.
                if (dwVAART != null)
                {
                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存UpdateVA0710", StatusEventType.Cerate);
                    getSet = m_GM.UpdateVA0710(newWAFARBEN, dwWASTAMM, dwVAART, dwVAFARBEN, color, finish);

                    ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("开始保存UpdateWDECK", StatusEventType.Cerate);
                    m_GM.UpdateWDECK(dwWDECK, dwWASTAMM);
                }
                ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus("保存完成", StatusEventType.Error);

            }
            catch (System.Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                // A later insert or update that threw leaves the article not fully saved.
                return false;
            }
            return true ;
        }

    }
}
