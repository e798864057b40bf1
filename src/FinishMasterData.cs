/*
 * Reads finishing-article data from Oracle through Connect2Proxy and merges the results into a
 * DataSet that the caller supplies. Both lookup methods take the article number and variant from a
 * WAFARBEN row. GetFinishMaster reads master rows from WASTAMM and hands named columns to the
 * DivideBy10, DivideBy100 and DivideBy1000 helpers. GetFinishColorWay replaces the WAFINISH table
 * with the colour-way rows whose WAFZUSATZ matches the input row. LoadWAASTAMM lists articles for
 * a user and builds its filter with GetUserIDList. All methods reuse the inherited orlReadCommand
 * and result fields, log exceptions through Tracer and return whatever they hold at that point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.OracleClient;
using System.Data;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public class FinishMasterData : BaseFunction
    {
        public FinishMasterData()
        { }

        public FinishMasterData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        { }

        public DataSet GetFinishMaster(DataSet dsTarget, DataRow dwWAFARBEN)
        {
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // WALAEAEND is aliased as FEnlongation, so the scaling queue below must use the
                // alias and not the column name.
                orlReadCommand.CommandText = @"SELECT WAART ,WAVAR,WAAENB,WAPROGRP,WAARTGRP,WARSTAKZ,WAVWART,WAVWVAR,WAFFDDIK,WAFFDDIS,WAFDDIM,WARFDDIK,WARFDDIS,WAFBRTL,WARWBRT,WAFGRQM,WARGRQM,WAFGRLFD,WARGRLFD,WABIND,WAEINZNR,WARSTDLG,WARSTDGW,WARFDDIS,WALAEAEND as FEnlongation FROM INTEX.WASTAMM WHERE WAART =:ArticleNum AND WAVAR=:ArticleVar";
                orlReadCommand.Parameters.Add("ArticleNum", OracleType.NVarChar).Value = dwWAFARBEN["WAFART"].ToString();
                orlReadCommand.Parameters.Add("ArticleVar", OracleType.NVarChar).Value = dwWAFARBEN["WAFVAR"].ToString();

                dsResult = Connect2Proxy(orlReadCommand);

                // Only the first result table is renamed and scaled, but the loop below imports
                // every returned table into dsTarget.
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "WASTAMM";
                    // Each queue holds column names only, so a column can be added to the right
                    // scaling step by enqueuing it here.
                    Queue NeedDivideBy10 = new Queue();
                    NeedDivideBy10.Enqueue("WAFBRTL");
                    NeedDivideBy10.Enqueue("WARWBRT");

                    Queue NeedDivideBy100 = new Queue();
                    NeedDivideBy100.Enqueue("WAFFDDIK");
                    NeedDivideBy100.Enqueue("WAFFDDIS");
                    NeedDivideBy100.Enqueue("WARFDDIK");
                    NeedDivideBy100.Enqueue("WARFDDIS");
                    NeedDivideBy100.Enqueue("FEnlongation");

                    Queue NeedDivideBy1000 = new Queue();
                    NeedDivideBy1000.Enqueue("WARSTDLG");
                    NeedDivideBy1000.Enqueue("WARSTDGW");

                    DivideBy10(dsResult.Tables[0], NeedDivideBy10);
                    DivideBy100(dsResult.Tables[0], NeedDivideBy100);
                    DivideBy1000(dsResult.Tables[0], NeedDivideBy1000);
                }

                foreach (DataTable dt in dsResult.Tables)
                {
                    dsTarget = ImportDataTable(dsTarget, dt);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;
        }

        public DataSet GetFinishColorWay(DataSet dsTarget, DataRow dwWAFARBEN)
        {
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT WAFART, WAFVAR,WAFZUART,WAFZUSATZ,WAFBEZ FROM INTEX.WAFARBEN WHERE WAFART = :ArticleNum AND WAFVAR=:ArticleVar ";
                orlReadCommand.Parameters.Add("ArticleNum", OracleType.NVarChar).Value = dwWAFARBEN["WAFART"].ToString();
                orlReadCommand.Parameters.Add("ArticleVar", OracleType.NVarChar).Value = dwWAFARBEN["WAFVAR"].ToString();

                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "WAFINISH";
                }

                foreach (DataTable dt in dsResult.Tables)
                {
                    // Any existing WAFINISH rows are cleared and committed, so the import below
                    // replaces the colour ways instead of adding to them. The check runs once per
                    // result table, and it is skipped when the query returns no tables.
                    if (dsTarget.Tables.Contains("WAFINISH"))
                    {
                        dsTarget.Tables["WAFINISH"].Clear();
                        dsTarget.AcceptChanges();
                    }
                }


                // Only rows whose WAFZUSATZ equals the input row's WAFZUSATZ are kept, so one
                // colour way is loaded out of all rows for the article and variant.
                dsTarget = ImportDataTable(dsTarget, FilterByColor(dsResult.Tables["WAFINISH"], "WAFZUSATZ", dwWAFARBEN["WAFZUSATZ"].ToString()));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>
        /// Builds a comma-separated list of quoted 8-character IDs for an SQL IN clause. The list
        /// starts with the user's own ID, followed by the HRBENID of each HRSTAMM row whose
        /// HRAUSWEISVER contains that ID. If the lookup fails or returns no table, only the user's
        /// own ID is returned.
        /// </summary>
        private string GetUserIDList(string userid)
        {
            DataSet ds = new DataSet();

            string Temp = "";
            Temp = Left(userid + "        ", 8);
            // Single quotes are doubled because the list is pasted into SQL text instead of being
            // bound as a parameter.
            string Result = "'" + Temp.Replace("'", "''") + "'";

            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT * FROM HRSTAMM WHERE HRAUSWEISVER like '%' || :CardID || ';%'";
                // The trimmed ID is padded to 20 characters before ';' is added. For example, "JS"
                // becomes "JS" plus 18 spaces, and it matches only entries stored in that padded
                // form.
                orlReadCommand.Parameters.Add("CardID", OracleType.NVarChar).Value = Left(Temp.Trim() + "                                         ", 20);
                setResult = Connect2Proxy(orlReadCommand);

                if (setResult.Tables.Count == 0)
                    return Result;

                DataTable dt = setResult.Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    Temp = dr["HRBENID"].ToString();
                    Temp = Left(Temp + "        ", 8);
                    // For example, user "JS" with one match "K1" gives 'JS      ','K1      '.
                    Result = Result + ",'" + Temp.Replace("'", "''") + "'";
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return Result;
        }

       
        public DataSet LoadWAASTAMM(string UsingID, string article = "")
        {
            DataSet dataSetArticle = new DataSet();
            DataSet tempResult = new DataSet();
            try
            {
                // Tabs and outer spaces are removed before padding, so the ID has the same
                // 8-character form that GetUserIDList and WANEUB use.
                UsingID = UsingID.Trim();
                UsingID = UsingID.Replace("\t", "");
                UsingID = Left(UsingID + "        ", 8);

                string UsingUser = GetUserIDList(UsingID);

                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT Distinct WAART as  ArtNum, WAVAR as ArtVar,WABEZ as ArtDes FROM INTEX.WASTAMM WHERE  WAKUNDNR='00000000' AND WAART like '%' || :Article || '%' AND warfertkz = 'E' AND WAFFERTKZ = 'E'  AND WANEUB IN (" + UsingUser + ") order by 1 desc";

                // This compares the inherited UserID and not UsingID. For an 8-character "ADMIN"
                // it removes the WANEUB filter and lists articles from all users.
                if (UserID == "ADMIN   ")
                {
                    orlReadCommand.CommandText = "SELECT Distinct WAART as  ArtNum, WAVAR as ArtVar,WABEZ as ArtDes FROM INTEX.WASTAMM WHERE  WAKUNDNR='00000000' AND WAART like '%' || :Article || '%' AND warfertkz = 'E' AND WAFFERTKZ = 'E' ";
                }
                // A null article becomes an empty string, so the LIKE pattern becomes '%%' and
                // matches every non-null WAART.
                orlReadCommand.Parameters.Add("Article", OracleType.NVarChar).Value = article ?? "";

                tempResult = Connect2Proxy(orlReadCommand);

                if (tempResult.Tables.Count > 0)
                {
                    tempResult.Tables[0].TableName = "ARTICLE";
                }
                // The results are merged into a new DataSet, so on failure the caller gets an
                // empty DataSet instead of partial data.
                dataSetArticle.Merge(tempResult);

            }

            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dataSetArticle;
        }


        /// <summary>
        /// Runs only the colour-way step for the given WAFARBEN row and returns its DataSet.
        /// </summary>
        public DataSet BuildFinishMasterData(DataSet dsTarget, DataRow dwWAFARBEN)
        {
            try
            {
                dsTarget = GetFinishColorWay(dsTarget, dwWAFARBEN);
            }
            catch(Exception ex) {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }
    }
}
