using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace WPFExcelReport
{
    /// <summary>
    /// Writes the report workbook (.xls) from its template with NPOI. A template cell whose text is a
    /// plain name (letters, digits, '_') holds a keyword: when a sheet becomes current those cells are
    /// noted and emptied, and SetCellValue(keyword, value, true) writes every cell that held it, as
    /// often as it is called. Rows and columns are 1-based, as in Excel.
    /// </summary>
    public class ExcelAgent
    {
        public string FileName = "";
        public string Company = "";
        public string strExcelFile = "";
        public ExcelWorkSheet WorkSheet;

        private static readonly Regex Keyword = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");
        private IWorkbook workbook;
        private ISheet sheet;
        private readonly Dictionary<string, List<ICell>> keywordCells = new Dictionary<string, List<ICell>>();

        /// <summary>Reads the template workbook; FileName names it until CreateNewSheet names the report.</summary>
        public void Open(string templateFile)
        {
            using (var stream = File.OpenRead(templateFile))
                workbook = new HSSFWorkbook(stream);
            FileName = templateFile;
        }

        /// <summary>
        /// Makes the report sheet sheetName from the template sheet, first in the workbook, which is
        /// then saved as localFile or, when that is empty, as FileName with strExcelFile replaced by
        /// path (the caller derives its target the same way). sqlPath names the report server's data
        /// source and is not needed to write the workbook.
        /// </summary>
        public void CreateNewSheet(string path, string templateSheet, string sheetName, string sqlPath, string localFile)
        {
            int index = workbook.GetSheetIndex(templateSheet);
            workbook.SetSheetName(index, sheetName.Length > 31 ? sheetName.Substring(0, 31) : sheetName);
            workbook.SetSheetOrder(workbook.GetSheetName(index), 0);
            workbook.SetActiveSheet(0);
            workbook.SetSelectedTab(0);
            FileName = localFile != "" ? localFile : FileName.Replace(strExcelFile, path);
        }

        /// <summary>Makes the sheet at the 1-based index current and notes (and empties) its keyword cells.</summary>
        public void SetCurrentSheet(int index)
        {
            sheet = workbook.GetSheetAt(index - 1);
            WorkSheet = new ExcelWorkSheet(sheet);
            keywordCells.Clear();
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null) continue;
                foreach (ICell cell in row.Cells)
                {
                    if (cell.CellType != CellType.String || !Keyword.IsMatch(cell.StringCellValue)) continue;
                    if (!keywordCells.TryGetValue(cell.StringCellValue, out List<ICell> cells))
                        keywordCells[cell.StringCellValue] = cells = new List<ICell>();
                    cells.Add(cell);
                    cell.SetBlank();
                }
            }
        }

        /// <summary>Writes into the cells that held the keyword; a keyword the sheet lacks writes nothing.</summary>
        public void SetCellValue(string keyword, object value, bool byKeyword)
        {
            if (keywordCells.TryGetValue(keyword, out List<ICell> cells))
                foreach (ICell cell in cells) Write(cell, value);
        }

        /// <summary>Writes into the cell at the 1-based row and column.</summary>
        public void SetCellValue(int row, int col, object value, bool byKeyword)
        {
            IRow sheetRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            Write(sheetRow.GetCell(col - 1) ?? sheetRow.CreateCell(col - 1), value);
        }

        /// <summary>Numbers become numeric cells, an empty value an empty cell, anything else its text.</summary>
        private static void Write(ICell cell, object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    cell.SetBlank();
                    break;
                case decimal _:
                case double _:
                case float _:
                case int _:
                case long _:
                case short _:
                    cell.SetCellValue(Convert.ToDouble(value));
                    break;
                default:
                    string text = value.ToString();
                    if (text == "") cell.SetBlank();
                    else cell.SetCellValue(text);
                    break;
            }
        }

        /// <summary>The cell's text or number, or null when it is empty.</summary>
        public object GetCellValue(int row, int col)
        {
            ICell cell = sheet.GetRow(row - 1)?.GetCell(col - 1);
            if (cell == null) return null;
            switch (cell.CellType)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Formula: return cell.CellFormula;
                default: return null;
            }
        }

        /// <summary>How many cells of the range hold a value, as text ("0" for an empty range).</summary>
        public object GetRangeValue(int rowBegin, int rowEnd, int colBegin, int colEnd)
        {
            int count = 0;
            for (int r = rowBegin; r <= rowEnd; r++)
                for (int c = colBegin; c <= colEnd; c++)
                {
                    object value = GetCellValue(r, c);
                    if (value != null && value.ToString().Trim() != "") count++;
                }
            return count.ToString();
        }

        /// <summary>Hides the whole rows rowBegin to rowEnd; the columns only mark the range.</summary>
        public void HideRows(int rowBegin, int colBegin, int rowEnd, int colEnd)
        {
            for (int r = rowBegin; r <= rowEnd; r++)
                (sheet.GetRow(r - 1) ?? sheet.CreateRow(r - 1)).ZeroHeight = true;
        }

        /// <summary>Writes the workbook to fileName, or to FileName when that is empty.</summary>
        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName == "" ? FileName : fileName))
                workbook.Write(stream);
        }

        public void Close()
        {
            workbook?.Close();
            workbook = null;
            sheet = null;
            WorkSheet = null;
            keywordCells.Clear();
        }
    }

    /// <summary>The current sheet as the report reaches it: its page setup.</summary>
    public class ExcelWorkSheet
    {
        public ExcelPageSetup PageSetup;

        public ExcelWorkSheet(ISheet sheet)
        {
            PageSetup = new ExcelPageSetup(sheet);
        }
    }

    /// <summary>The sheet's printed header; the texts take Excel's header codes (&amp;"font"&amp;size).</summary>
    public class ExcelPageSetup
    {
        private readonly ISheet sheet;

        public ExcelPageSetup(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public string CenterHeader
        {
            get => sheet.Header.Center;
            set => sheet.Header.Center = value;
        }

        public string RightHeader
        {
            get => sheet.Header.Right;
            set => sheet.Header.Right = value;
        }
    }
}
