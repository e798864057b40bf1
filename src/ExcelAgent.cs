using System;

namespace WPFExcelReport
{
    /// <summary>Writes the report workbook (.xls) from its template.</summary>
    public class ExcelAgent
    {
        public string FileName = "";
        public string Company = "";
        public string strExcelFile = "";
        public ExcelWorkSheet WorkSheet;

        public void Open(string templateFile) => throw new NotImplementedException();
        public void CreateNewSheet(string path, string templateSheet, string sheetName, string sqlPath, string localFile) => throw new NotImplementedException();
        public void SetCurrentSheet(int index) => throw new NotImplementedException();
        public void SetCellValue(string keyword, object value, bool byKeyword) => throw new NotImplementedException();
        public void SetCellValue(int row, int col, object value, bool byKeyword) => throw new NotImplementedException();
        public object GetCellValue(int row, int col) => throw new NotImplementedException();
        public object GetRangeValue(int rowBegin, int rowEnd, int colBegin, int colEnd) => throw new NotImplementedException();
        public void HideRows(int rowBegin, int colBegin, int rowEnd, int colEnd) => throw new NotImplementedException();
        public void Save(string fileName) => throw new NotImplementedException();
        public void Close() => throw new NotImplementedException();
    }

    public class ExcelWorkSheet
    {
        public ExcelPageSetup PageSetup;
    }

    public class ExcelPageSetup
    {
        public string CenterHeader;
        public string RightHeader;
    }
}
