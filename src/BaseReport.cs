using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    /// <summary>What every report shares: its data, the Excel agent and the cell-filling helpers.</summary>
    public class BaseReport
    {
        public DataSet dsSource;
        public ExcelAgent exAgent;
        public Dictionary<string, object> dicOrigion;
        public string PatternTables = "";

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
            dicOrigion = dicParamater;
        }

        public Dictionary<string, string> PatternMatrix(int rows, int cols, bool isFull) => throw new NotImplementedException();
        public void FillInCellbyQueue(Queue qu, DataRow dwSource) => throw new NotImplementedException();
        public void FillInCellbyQueue(Queue qu) => throw new NotImplementedException();
        public string BuildPatternString(Array aryRepeat, Array aryPattern, string tableName) => throw new NotImplementedException();
        public string GetYarnDes(DataTable dtGSCOLOR, string yarn) => throw new NotImplementedException();
        public string GetGB2312Value(string value) => throw new NotImplementedException();
        public string Right(string value, int length) => throw new NotImplementedException();
        public virtual void WriteExcelReport(string fileType) => throw new NotImplementedException();
    }
}
