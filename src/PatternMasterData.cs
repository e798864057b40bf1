/*
 * Loads pattern master rows from an INTEX Oracle table named in a pattern descriptor row, runs the
 * query through the proxy and merges the result into the caller's DataSet. BuildPatternMasterData
 * delegates to GetPatternMaster, which checks the table and column names, shapes the key, queries,
 * and then has AddComments fill a COMMENTCN column per row. LoadTableStructure separately imports
 * the empty column layout of WTLEIST. The inherited orlReadCommand and dsResult fields are
 * overwritten on each call. Errors are logged through Tracer, and the incoming DataSet is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OracleClient;
using System.Windows;
using System.Windows.Controls;
using ReflectionStudio.Core.Events;
namespace WPFExcelReport
{
    public class PatternMasterData : BaseFunction
    {
        public PatternMasterData()
        {

        }
        public PatternMasterData(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {

        }

        public DataSet LoadTableStructure(DataSet dsTarget)
        {
            // TableQueue is read two items per loop pass, name first and then SQL, so entries must
            // be enqueued in pairs. RowNum<1 returns no rows, only the columns.
            TableQueue.Enqueue("WTLEIST");
            TableQueue.Enqueue("SELECT *  FROM INTEX.WTLEIST WHERE RowNum<1");
            try
            {
                #region Query each queued table
                while (TableQueue.Count > 0)
                {
                    string CurTableName = TableQueue.Dequeue() as string;
                    string CurSQL = TableQueue.Dequeue() as string;
                    orlReadCommand = OracleDB.CreateCommand();
                    orlReadCommand.CommandText = CurSQL;
                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        // Only the first result table gets the queued name.
                        dsResult.Tables[0].TableName = CurTableName;
                    }                 
                    foreach (DataTable dtTemp in dsResult.Tables)
                    {
                        dsTarget = ImportDataTable(dsTarget, dtTemp);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;

        }
        public PatternMasterData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {

        }



        public DataSet GetPatternMaster(DataSet dsTarget, DataRow dwPattern)
        {
            try
            {
                string Zeit = "00";
                string Status = "V";
                string TableName = dwPattern["PatternTable"].ToString();
                string PatternType = dwPattern["PatternType"].ToString();
                string PatternKeyName = dwPattern["PatternKeyName"].ToString();
                // The trailing spaces give the Substring calls below enough length to work on
                // short keys.
                string PatternKey = dwPattern["PatternKey"].ToString()+ "                                            ";
                // Table and column names are concatenated into the SQL because they cannot be
                // bound, so they are checked here. The key value itself is bound as a parameter.
                if (!IsPlainIdentifier(TableName) || !IsPlainIdentifier(PatternKeyName))
                {
                    throw new ArgumentException("Invalid pattern table or key column name.");
                }
                orlReadCommand = OracleDB.CreateCommand();
                if (TableName == "SDDAT")
                {
                    // The SDDAT key is always 24 characters: "00", then the first 21 characters of
                    // the padded key, then "V".
                    PatternKey = Zeit + PatternKey.Substring(0, 21) + Status;
                    orlReadCommand.CommandText = "SELECT * FROM INTEX." + TableName + " WHERE SDSA='0109' AND " + PatternKeyName + " =:PatternKey";
                }
                else
                {
                    // Keys for these two tables are padded and then cut to exactly 15 characters.
                    if (TableName == "WTSCHUSS" || TableName == "WTSAER")
                    {
                        PatternKey += "               ";
                        PatternKey = PatternKey.Substring(0, 15);
                    }
                    orlReadCommand.CommandText = "SELECT * FROM INTEX." + TableName + " WHERE " + PatternKeyName + "=:PatternKey";
                }
                // Binding as Char sends the padded key as a fixed-width value.
                orlReadCommand.Parameters.Add("PatternKey", OracleType.Char).Value = PatternKey;
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = TableName;
                    // COMMENTCN must exist before AddComments writes to it.
                    dsResult.Tables[TableName].Columns.Add("COMMENTCN", typeof(string));
                }
                // If no table came back, AddComments' Tables[0] throws inside its own try, and the
                // error is logged there.
                dsResult=AddComments(dsResult);
                    foreach (DataTable dtTemp in dsResult.Tables)
                    {
                        dsTarget.Merge(dtTemp);
                        
                       
                    }
                
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>
        /// Returns true only for a name that starts with a letter and contains only letters,
        /// digits, '_', '$' or '#'. For example, "WT_1" passes, while "1WT" and null fail.
        /// </summary>
        private static bool IsPlainIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name) || !char.IsLetter(name[0]))
                return false;
            return name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#');
        }

        private DataSet AddComments(DataSet dsSource)
        {
            try
            {
                // An empty WTBSRFNR skips the comment lookup for that row.
                string WTBSRFNR = "";
                string TXTIND = "SFG";
                foreach (DataRow dr in dsSource.Tables[0].Rows)
                {
                    if (dr.Table.Columns.Contains("WTBSRFNR"))
                    {
                        WTBSRFNR = dr["WTBSRFNR"].ToString().Trim();
                    }
                    // An SDKEY built as "00" + 21 key characters + "V" becomes "0109" + those 21
                    // characters + "V". If a trimmed SDKEY has fewer than 24 characters, Substring
                    // throws, and the remaining rows get no comment.
                    if (dr.Table.TableName == "SDDAT")
                    {
                        TXTIND = "SDF";
                        WTBSRFNR = dr["SDKEY"].ToString().Trim();
                        WTBSRFNR = "0109" + WTBSRFNR.Substring(2, 22);
                    }
                    if (WTBSRFNR != "")
                    {
                        dr["COMMENTCN"] = GetCommentsFromTXTIND(TXTIND, WTBSRFNR);

                    }



                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsSource;
        }

        /// <summary>
        /// Wraps GetPatternMaster, so any exception it lets through is logged and dsTarget is still
        /// returned.
        /// </summary>
        public DataSet BuildPatternMasterData(DataSet dsTarget, DataRow dwPattern)
        {
            try
            {
                dsTarget = GetPatternMaster(dsTarget, dwPattern);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return dsTarget;

        }

    }
}
