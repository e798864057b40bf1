/*
 * Loads yarn master data from Oracle INTEX tables into a DataSet the caller supplies: first empty
 * table structures, then rows keyed by the article and variant taken from a GSCOLOR row. Each
 * query method builds a command on the inherited OracleDB connection, runs it through
 * Connect2Proxy, renames the first result table and merges every result table into the target with
 * ImportDataTable. The methods share the inherited orlReadCommand and dsResult fields, so calls on
 * one instance must not overlap. BuildYarnMasterData chains the master, colorway and conditional
 * BOM reads. Errors are logged through Tracer, and the target is returned with whatever was merged
 * before the failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Windows;

namespace WPFExcelReport
{
    public class YarnMasterData : BaseFunction
    {
        public YarnMasterData()
        { }
        /// <summary>
        /// Queues the yarn tables, drains TableQueue and adds one empty table per queued name to the
        /// target; the queue is empty afterwards even if some names were skipped.
        /// </summary>
        public DataSet LoadTableStructure(DataSet dsTarget)
        {
            TableQueue.Enqueue("GSDAT");
            TableQueue.Enqueue("GSCOLOR");
            TableQueue.Enqueue("GASTGA");
            try
            {

                while (TableQueue.Count > 0)
                {
                    string TableName = TableQueue.Dequeue() as string;
                    // The name is concatenated into the SQL text, so only names made of letters,
                    // digits and underscores are run. A null item becomes an empty string, fails
                    // the match and is skipped.
                    if (!Regex.IsMatch(TableName ?? "", "^[A-Za-z0-9_]+$"))
                        continue;
                    orlReadCommand = OracleDB.CreateCommand();
                    // Rownum<1 matches no row, so only the column schema comes back and the
                    // imported table is empty.
                    orlReadCommand.CommandText = "SELECT * FROM INTEX." + TableName + " WHERE Rownum<1";


                    //读取Orale数据表结构
                    dsResult = Connect2Proxy(orlReadCommand);

                    if (dsResult.Tables.Count > 0)
                    {
                        // The proxy result is renamed to the source table name so that
                        // ImportDataTable files it under that name and later lookups such as
                        // Tables["GASTGA"] find it.
                        dsResult.Tables[0].TableName = TableName;
                    }

                    foreach (DataTable dt in dsResult.Tables)
                    {
                        // ImportDataTable may return a different DataSet, so the reassignment
                        // keeps dsTarget pointing at the merged result.
                        dsTarget = ImportDataTable(dsTarget, dt);
                    }
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;
        }
        public YarnMasterData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {


        }

        /// <summary>
        /// The connection and proxy are passed straight to the base constructor together with a
        /// fixed blank string.
        /// </summary>
        public YarnMasterData(System.Data.OracleClient.OracleConnection _myConnection, IntexReptServBLClient _proxy)
            : base(_myConnection, _proxy,"        ")
        {


        }
        /// <summary>
        /// Returns true when dtGSDAT holds a row whose article and variant equal YarnArt and
        /// YarnVar exactly, with no trimming.
        /// </summary>
        public Boolean YarnExist(DataTable dtGSDAT, string YarnArt, string YarnVar)
        {
            try
            {
                // The key columns depend on the table name: GSDAT uses GSART/GSVAR, GASTGA uses
                // GAGART/GAGVAR, and any other name uses GSCART/GSCVAR.
                IEnumerable<DataRow> query = from dwGSDAT in dtGSDAT.AsEnumerable()
                                             where (dtGSDAT.TableName == "GSDAT" ? dwGSDAT.Field<string>("GSART") : (dtGSDAT.TableName == "GASTGA" ? dwGSDAT.Field<string>("GAGART") : dwGSDAT.Field<string>("GSCART"))) == YarnArt &&
                                                   (dtGSDAT.TableName == "GSDAT" ? dwGSDAT.Field<string>("GSVAR") : (dtGSDAT.TableName == "GASTGA" ? dwGSDAT.Field<string>("GAGVAR") : dwGSDAT.Field<string>("GSCVAR"))) == YarnVar
                                             select dwGSDAT;

                // The loop only counts matches, so one matching row is enough for true.
                int NCount = 0;
                foreach (DataRow drYarn in query)
                {
                    NCount++;
                }

                if (NCount == 0)
                    return false;
                else
                    return true;

            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);

            }
            // Reached only after an exception, for example when dtGSDAT is null, and it then
            // reports the yarn as existing.
            return true;
        }
        public DataSet GetYarnMaster(DataSet dsTarget,DataRow dwGSCOLOR)
        {
            try
            {
                orlReadCommand = OracleDB.CreateCommand();

                // Reads nine GSDAT columns for the one article and variant given in the color row.
                orlReadCommand.CommandText = "SELECT  GSART ,"
                + "GSVAR ,"
                + "GSMAT ,"
                + "GSNUMART ,"
                + "GSGARNNR ,"
                + "GSFACH ,"
                + "GSRECHNUM ,"
                + "GSRECHNR ,"
                + "GSGARNBEZ "
                + "FROM INTEX.GSDAT WHERE GSART = :ArticleNum AND GSVAR=:ArticleVar";

                // The key comes from the GSCOLOR row's GSCART and GSCVAR. ToString turns a DBNull
                // into an empty string, which then matches no row.
                orlReadCommand.Parameters.Add("ArticleNum", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCART"].ToString();
                orlReadCommand.Parameters.Add("ArticleVar", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCVAR"].ToString();

                dsResult = Connect2Proxy(orlReadCommand);

                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "GSDAT";

                    Queue CleanQueue = new Queue();
                    CleanQueue.Enqueue("GSGARNNR");
                    CleanQueue.Enqueue("GSRECHNR");

                    // GSGARNNR and GSRECHNR are scaled once by DivideBy100 before import, so a
                    // stored 2000 is imported as 20.
                    DivideBy100(dsResult.Tables[0], CleanQueue);

                }
                // An empty result shows a blocking message naming the trimmed article and variant.
                // The loop below still imports the empty table, so its schema reaches the target.
                if (dsResult.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show(dwGSCOLOR["GSCART"].ToString().Trim() + '/' + dwGSCOLOR["GSCVAR"].ToString() + "未找到！");
                }
                foreach (DataTable dt in dsResult.Tables)
                {
                    dsTarget = ImportDataTable(dsTarget, dt);
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;
        }


        /// <summary>
        /// Reads the GSCOLOR rows for the same article and variant, keeping only the four listed
        /// columns.
        /// </summary>
        public DataSet GetYarnColorWay(DataSet dsTarget, DataRow dwGSCOLOR)
        {
            try
            {
                orlReadCommand = OracleDB.CreateCommand();

                orlReadCommand.CommandText = "SELECT GSCART,"
                + "GSCVAR,"
                + "GSCFARBE,"
                + "GSCBEZ "
                + "FROM INTEX.GSCOLOR WHERE GSCART = :ArticleNum AND GSCVAR=:ArticleVar";

                orlReadCommand.Parameters.Add("ArticleNum", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCART"].ToString();
                orlReadCommand.Parameters.Add("ArticleVar", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCVAR"].ToString();

                dsResult = Connect2Proxy(orlReadCommand);

                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "GSCOLOR";
                }

                foreach (DataTable dt in dsResult.Tables)
                {
                    dsTarget = ImportDataTable(dsTarget, dt);
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;
        }


          /// <summary>
          /// Reads every BHSATZ column, matching BHKART and BHKVAR against the color row's GSCART
          /// and GSCVAR. BuildYarnMasterData does not call this method.
          /// </summary>
          public DataSet GetTechnicalData(DataSet dsTarget, DataRow dwGSCOLOR)
        {
            try
            {
                orlReadCommand = OracleDB.CreateCommand();

                orlReadCommand.CommandText = "SELECT * FROM INTEX.BHSATZ WHERE BHKART = :ArticleNum AND BHKVAR=:ArticleVar";

                orlReadCommand.Parameters.Add("ArticleNum", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCART"].ToString();
                orlReadCommand.Parameters.Add("ArticleVar", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCVAR"].ToString();


                dsResult = Connect2Proxy(orlReadCommand);

                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "BHSATZ";
                }

                foreach (DataTable dt in dsResult.Tables)
                {
                    dsTarget = ImportDataTable(dsTarget, dt);
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;
        }


        /// <summary>
        /// Reads the GASTGA component rows (position, component article, variant, colour, net and
        /// gross kg) stored under this yarn's article and variant.
        /// </summary>
        public DataSet GetYarnBOM(DataSet dsTarget, DataRow dwGSCOLOR)
        {
            try
            {
                orlReadCommand = OracleDB.CreateCommand();

                orlReadCommand.CommandText = "SELECT GAGART,"
                + "GAGVAR,"
                + "GAGFARBE,"
                + "GAGPOS,"
                + "GAGGART,"
                + "GAGGVAR,"
                + "GAGGFARBE,"
                + "GAGKGNET,"
                + "GAGKGBRUT "
                + "FROM INTEX.GASTGA WHERE GAGART = :ArticleNum AND GAGVAR=:ArticleVar";


                orlReadCommand.Parameters.Add("ArticleNum", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCART"].ToString();
                orlReadCommand.Parameters.Add("ArticleVar", System.Data.OracleClient.OracleType.NVarChar).Value = dwGSCOLOR["GSCVAR"].ToString();

                dsResult = Connect2Proxy(orlReadCommand);

                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "GASTGA";
                }

                foreach (DataTable dt in dsResult.Tables)
                {
                    dsTarget = ImportDataTable(dsTarget, dt);
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;
        }

        /// <summary>
        /// Imports master and colorway rows on every call. BOM rows are imported only when the
        /// target has no GASTGA row for this yarn yet.
        /// </summary>
        public DataSet BuildYarnMasterData(DataSet dsTarget, DataRow dwGSCOLOR)
        {
            try
            {
                dsTarget = GetYarnMaster(dsTarget,dwGSCOLOR);

                dsTarget = GetYarnColorWay(dsTarget,dwGSCOLOR);

                 string YarnArt = dwGSCOLOR["GSCART"].ToString();

                var YarnVar = dwGSCOLOR["GSCVAR"].ToString();

                // If the target has no GASTGA table, YarnExist gets null and returns true through
                // its catch, so the BOM is skipped. LoadTableStructure is therefore expected to
                // run first. On a second build for the same GSCART/GSCVAR, the GASTGA rows
                // imported the first time make YarnExist true, so the BOM is not read again.
                if (!YarnExist(dsTarget.Tables["GASTGA"], YarnArt, YarnVar))
                {

                    dsTarget = GetYarnBOM(dsTarget,dwGSCOLOR);
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;
        }
           
       

    }
}
