using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace WPFExcelReport
{
    /// <summary>What every report shares: its data, the Excel agent and the cell-filling helpers.</summary>
    public class BaseReport
    {
        public DataSet dsSource;
        public ExcelAgent exAgent;
        public Dictionary<string, object> dicOrigion;
        public string PatternTables = "";

        private readonly BaseFunction m_Base = new BaseFunction();

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
            dicOrigion = dicParamater;
        }

        /// <summary>
        /// The pattern grid's cell keys, two-digit row and three-digit column ("01001" to
        /// rows/cols), as the pattern keywords end; a full grid holds "0" in each cell, else "".
        /// </summary>
        public Dictionary<string, string> PatternMatrix(int rows, int cols, bool isFull)
        {
            var matrix = new Dictionary<string, string>();
            for (int r = 1; r <= rows; r++)
                for (int c = 1; c <= cols; c++)
                    matrix[Right("00" + r, 2) + Right("000" + c, 3)] = isFull ? "0" : "";
            return matrix;
        }

        /// <summary>
        /// Takes the queue in pairs, cell keyword then column name, and writes the row's value of
        /// each column into the keyword's cell: text decoded from GB2312 and trimmed, numbers as
        /// they are. The queue is drained.
        /// </summary>
        public void FillInCellbyQueue(Queue qu, DataRow dwSource)
        {
            while (qu.Count > 1)
            {
                string keyword = (string)qu.Dequeue();
                string column = (string)qu.Dequeue();
                object value = dwSource[column];
                if (value is string text)
                    value = GetGB2312Value(text.Trim());
                exAgent.SetCellValue(keyword, value, true);
            }
        }

        /// <summary>Takes the queue in pairs, cell keyword then value, and writes each value as it is.</summary>
        public void FillInCellbyQueue(Queue qu)
        {
            while (qu.Count > 1)
            {
                string keyword = (string)qu.Dequeue();
                exAgent.SetCellValue(keyword, qu.Dequeue(), true);
            }
        }

        /// <summary>
        /// The colour sequence of a pattern. Column j of aryPattern is step j: the row holding a count
        /// is the yarn position (row 0 = A, 1 = B, ... as the yarn rows are numbered), the value the
        /// ends or picks, so a step reads "A40". Steps are joined by "+". aryRepeat holds the repeats:
        /// for WTSCHUSS row 0 is the 1-based step the sequence jumps back to after step j and row 1
        /// how often that part is woven, giving "(A2+B2)×3"; for WTSAER rows 0-3 are repeat factors
        /// of four nesting levels, a factor above 1 at level n closing the part since the last close
        /// at level n or higher. Steps without a count are left out.
        /// </summary>
        public string BuildPatternString(Array aryRepeat, Array aryPattern, string tableName)
        {
            var tokens = new List<string>();
            var stepStart = new Dictionary<int, int>();
            int[] levelStart = new int[aryRepeat.GetLength(0)];
            for (int j = 0; j < aryPattern.GetLength(1); j++)
            {
                int row = 0;
                while (row < aryPattern.GetLength(0) && Convert.ToInt32(aryPattern.GetValue(row, j)) == 0) row++;
                if (row == aryPattern.GetLength(0)) continue;
                stepStart[j + 1] = tokens.Count;
                tokens.Add(YarnLetter(row) + Convert.ToInt32(aryPattern.GetValue(row, j)));

                if (tableName == "WTSCHUSS")
                {
                    int back = Convert.ToInt32(aryRepeat.GetValue(0, j));
                    int times = Convert.ToInt32(aryRepeat.GetValue(1, j));
                    if (times > 1 && stepStart.TryGetValue(back, out int start) && start < tokens.Count)
                        Collapse(tokens, start, times);
                    continue;
                }
                for (int n = 0; n < levelStart.Length; n++)
                {
                    int factor = Convert.ToInt32(aryRepeat.GetValue(n, j));
                    if (factor <= 1) continue;
                    Collapse(tokens, levelStart[n], factor);
                    for (int m = 0; m <= n; m++) levelStart[m] = tokens.Count;
                }
            }
            return string.Join("+", tokens);
        }

        /// <summary>Replaces tokens[start..] by one "(a+b)×times" token.</summary>
        private static void Collapse(List<string> tokens, int start, int times)
        {
            string group = "(" + string.Join("+", tokens.Skip(start)) + ")×" + times;
            tokens.RemoveRange(start, tokens.Count - start);
            tokens.Add(group);
        }

        /// <summary>A, B, ... Z, AA, AB ... for yarn row 0, 1, ...</summary>
        private static string YarnLetter(int row)
        {
            var letters = new StringBuilder();
            for (row++; row > 0; row = (row - 1) / 26)
                letters.Insert(0, (char)('A' + (row - 1) % 26));
            return letters.ToString();
        }

        /// <summary>
        /// The colour name (GSCBEZ, decoded) of the yarn "article/variant/colour" (decoded, as the
        /// report builds it), or "" when GSCOLOR has no such row.
        /// </summary>
        public string GetYarnDes(DataTable dtGSCOLOR, string yarn)
        {
            foreach (DataRow row in dtGSCOLOR.Rows)
            {
                string key = row["GSCART"].ToString().Trim() + "/" + row["GSCVAR"].ToString().Trim() + "/" + GetGB2312Value(row["GSCFARBE"].ToString().Trim());
                if (key == yarn)
                    return GetGB2312Value(row["GSCBEZ"].ToString().Trim());
            }
            return "";
        }

        /// <summary>
        /// Text in its stored form (GB2312 bytes as ISO-8859-1 characters) decoded; text the data
        /// classes already decoded (it holds characters above U+00FF) is left as it is.
        /// </summary>
        public string GetGB2312Value(string value) => value.Any(c => c > '\u00FF') ? value : m_Base.GetGB2312Value(value);

        public string Right(string value, int length) => m_Base.Right(value, length);

        public virtual void WriteExcelReport(string fileType)
        {
        }
    }
}
