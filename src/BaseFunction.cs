using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace WPFExcelReport
{
    /// <summary>
    /// What every data class shares: the connection that makes commands, the report server that runs
    /// them, the user, and the conversions of the text columns, which hold GB2312 bytes read as
    /// ISO-8859-1 characters.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsResult = new DataSet();
        public DataSet setResult = new DataSet();
        public Queue TableQueue = new Queue();
        public string UserID = "";
        public string MANDANT = "00";
        public string SPRACHKZ = "";
        public ExcelAgent exAgent;
        public INTEXDataSet setINTEX = new INTEXDataSet();

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private static readonly Encoding GB2312 = Encoding.GetEncoding("gb2312");

        public BaseFunction()
        {
        }

        public BaseFunction(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID)
        {
            OracleDB = _OracleDB;
            proxy = _proxy;
            UserID = userID;
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            OracleDB = (OracleConnection)DicGlobalPara["OracleDB"];
            proxy = (IntexReptServBLClient)DicGlobalPara["proxy"];
            exAgent = new ExcelAgent();
        }

        /// <summary>Hands the command, with its named values, to the report server and returns what it read.</summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            var parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in command.Parameters)
                parameters[parameter.ParameterName.TrimStart(':')] = parameter.Value;
            return proxy.RunCommand(command.CommandText, parameters);
        }

        /// <summary>Merges the table's rows into the set, adding the table or its missing columns.</summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            if (dtSource.DataSet != dsTarget)
                dsTarget.Merge(dtSource, false, MissingSchemaAction.Add);
            return dsTarget;
        }

        public void DivideBy10(DataTable dtSource, Queue columns) => DivideBy(dtSource, columns, 10);

        public void DivideBy100(DataTable dtSource, Queue columns) => DivideBy(dtSource, columns, 100);

        public void DivideBy1000(DataTable dtSource, Queue columns) => DivideBy(dtSource, columns, 1000);

        /// <summary>Divides each queued column of every row by the divisor; the queue is drained.</summary>
        private void DivideBy(DataTable dtSource, Queue columns, decimal divisor)
        {
            while (columns.Count > 0)
            {
                string column = (string)columns.Dequeue();
                if (!dtSource.Columns.Contains(column)) continue;
                foreach (DataRow row in dtSource.Rows)
                {
                    if (row[column] != DBNull.Value)
                        row[column] = Convert.ToDecimal(row[column]) / divisor;
                }
            }
        }

        public string Left(string value, int length) => value.Length <= length ? value : value.Substring(0, length);

        public string Right(string value, int length) => value.Length <= length ? value : value.Substring(value.Length - length);

        public string GetGB2312Value(DataRow row, string column) => GetGB2312Value(row[column].ToString());

        public string GetGB2312Value(string value) => Convert8859P1ToGB2312(value);

        public string Convert8859P1ToGB2312(string value) => GB2312.GetString(Latin1.GetBytes(value));

        public string ConvertGB2312To8859P1(string value) => Latin1.GetString(GB2312.GetBytes(value));

        /// <summary>The text lines stored in TXTIND for that type and key, in order, decoded and joined.</summary>
        public string GetCommentsFromTXTIND(string type, string key)
        {
            OracleCommand command = OracleDB.CreateCommand();
            command.CommandText = "SELECT TXTITXT FROM TXTIND WHERE TXTISIND=:TXTISIND AND TXTIKEY=:TXTIKEY ORDER BY TXTILFD";
            command.Parameters.Add("TXTISIND", OracleType.NVarChar).Value = type;
            command.Parameters.Add("TXTIKEY", OracleType.NVarChar).Value = key;
            DataSet set = Connect2Proxy(command);
            if (set.Tables.Count == 0) return "";
            return string.Concat(set.Tables[0].Rows.Cast<DataRow>().Select(row => GetGB2312Value(row["TXTITXT"].ToString().TrimEnd())));
        }

        /// <summary>A copy of the table with only the rows whose column holds the value, trailing blanks aside.</summary>
        public DataTable FilterByColor(DataTable dtSource, string column, string value)
        {
            DataTable result = dtSource.Clone();
            foreach (DataRow row in dtSource.Rows)
            {
                if (row[column].ToString().TrimEnd() == value.TrimEnd())
                    result.ImportRow(row);
            }
            return result;
        }

        /// <summary>The user's HRSTAMM row when the password matches, else an empty HRSTAMM table.</summary>
        public DataSet LogIn(string mandant, string userID, SecureString password)
        {
            IntPtr plain = Marshal.SecureStringToBSTR(password);
            try
            {
                OracleCommand command = OracleDB.CreateCommand();
                command.CommandText = "SELECT * FROM HRSTAMM WHERE HRMANDANT=:HRMANDANT AND HRBENID=:HRBENID AND HRPWD=:HRPWD";
                command.Parameters.Add("HRMANDANT", OracleType.NVarChar).Value = mandant;
                command.Parameters.Add("HRBENID", OracleType.NVarChar).Value = userID;
                command.Parameters.Add("HRPWD", OracleType.NVarChar).Value = Marshal.PtrToStringBSTR(plain);
                DataSet result = Connect2Proxy(command);
                result.Tables[0].TableName = "HRSTAMM";
                return result;
            }
            finally
            {
                Marshal.ZeroFreeBSTR(plain);
            }
        }
    }
}
