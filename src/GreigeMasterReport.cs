/*
 * Builds one article's master sheet in an Excel workbook from the tables in dsSource and writes
 * each value into a named or numbered cell through exAgent. WriteExcelReport makes sure the local
 * report folders exist and calls FTPShareFile. FTPShareFile calls CreateFile, which opens the
 * template, adds a sheet, runs FillInExcelData, saves, closes and copies the result to a
 * per-article file. FillInExcelData calls the FillIn helpers in an order that matters: the weft
 * pattern sets WeftEnds and the warp beam pass sets WarpEnds and WarpBeamEnds11 before the yarn
 * passes use them. Fields such as WAAENB, TotalSelvage, Jdense and Wdense are only ever added to,
 * so a second run on the same instance adds onto the first.
 */
#region NameSpace

using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Linq;
using System.Data;
using System.IO;
using System.Text;
using System.Diagnostics;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core;
using ReflectionStudio.Core.FTPClient;

#endregion

namespace WPFExcelReport
{
    /// <summary>
    /// Report for one article key (number, variant, colour, finish), whose data is expected in
    /// dsSource with tables named after their source tables.
    /// </summary>
    public class GreigeMasterReport : BaseReport
    {
        /// <summary>
        /// Used only by CheckFTPDir, which dereferences it directly, so a caller must assign it
        /// before calling that method.
        /// </summary>
        public FTPClient ftpClient;
        private byte[] b;
        /// <summary>
        /// Set from the last WASTAMM row in FillInComposition; any changer value equal to it is
        /// left out of WAAENB.
        /// </summary>
        private string WANEUB = "";
        private string WANEUD = "";
        /// <summary>
        /// Semicolon-terminated list of distinct changer names gathered from WASTAMM, WAFARBEN and
        /// BHSATZ, for example "U1;" and then "U1;U2;".
        /// </summary>
        private string WAAENB = "";
        private string WAAEND = "";
        private BaseFunction m_Base = new BaseFunction();
        /// <summary>
        /// Table names whose rows are written to cells with a two-digit row suffix; each name ends
        /// in ';' because FillInExcelData looks for tableName + ";".
        /// </summary>
        private string MultiRowTable = "WASTGA;WASTPASS;BASTGA;GASTGA;WTLEIST;BASTKE;";
        private int WarpBeamEnds11 = 0;	//WS31宽度
        private int TotalEnds = 0; 	    //总经根数 = 11宽度+选边根数
        private int TotalSelvage = 0;   //总选边根数
        /// <summary>
        /// Starts at 1 and is replaced from WARFDDIK in FillInExcelData before ComputeDense uses
        /// it.
        /// </summary>
        private double Warpdensity = 1; //经紧密度是米换算为厘米的值
        private double Weftdensity = 1; //纬紧密度是米换算为厘米的值
        /// <summary>
        /// Replaced by BSFDZ in the WS31 pass of FillInWarpBeam; the default of 1 is the divisor
        /// ComputeDense gets when no BSSATZ row matches.
        /// </summary>
        private double WarpEnds = 1; //经条密
        /// <summary>
        /// Replaced by WTSSRAPP of each WTSCHUSS row, so the last row's value is what
        /// FillInWeftYarn passes to ComputeDense.
        /// </summary>
        private double WeftEnds = 1; //纬条密
        /// <summary>
        /// Summed over every warp yarn group by both FillInWarpYarnBS08 and FillInWarpYarnWS31, and
        /// combined with Wdense into TotalDense.
        /// </summary>
        private double Jdense = 0;		//经排密
        private double Wdense = 0;		//纬排密
        private double TotalDense = 0;  //经纬总排密

        /// <summary>
        /// The four article keys are joined with "_" for the sheet name; ArticleNum alone names the
        /// copied file.
        /// </summary>
        private string ArticleNum = "";
        private string ArticleVar = "";
        private string ArticleColor = "";
        private string ArticleFin = "";
        private string strCompany = "";
        /// <summary>
        /// Template path relative to the report root; CreateFile overwrites it before handing it to
        /// exAgent.
        /// </summary>
        private string strExcelFile = "";

        /// <summary>
        /// Leaves every field at its initializer and passes no parameters to the base report.
        /// </summary>
        public GreigeMasterReport()
        {
        }

        /// <summary>
        /// Each of the six keys must be present and non-null: a missing key throws
        /// KeyNotFoundException and a null value fails on ToString.
        /// </summary>
        public GreigeMasterReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            ArticleNum = dicParamater["ArticleNum"].ToString().Trim();
            ArticleVar = dicParamater["ArticleVar"].ToString().Trim();
            ArticleColor = dicParamater["ArticleColor"].ToString().Trim();
            ArticleFin = dicParamater["ArticleFin"].ToString().Trim();
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
        }

        /// <summary>
        /// Writes the left and right selvage blocks from WTLEIST rows whose trimmed WTLLEIST equals
        /// WAKLLEIST or WAKRLEIST of the weaving beam row, adds their WTLFDZ to TotalSelvage and
        /// writes the joined description. When a side has no matching row, nothing is written for
        /// it and its description stays empty.
        /// </summary>
        private void FillInSelvage(DataRow dwWASTKE)
        {
            Queue qu;
            string SelvageType;
            string WTLBEZLeft, WTLBEZRight;
            string LeftSelvage;
            string RightSelvage;
            string UpLow;
            qu = new Queue();
            SelvageType = "";
            WTLBEZLeft = "";
            WTLBEZRight = "";
            LeftSelvage = "";
            RightSelvage = "";
            // Prefix of every cell name for the side being filled: "L" gives LEdgeName, LEdgeDes,
            // and so on; it is switched to "R" before the right side.
            UpLow = "L";

            LeftSelvage = dwWASTKE["WAKLLEIST"].ToString().Trim();
            RightSelvage = dwWASTKE["WAKRLEIST"].ToString().Trim();

            //左侧边
            IEnumerable<DataRow> selvages = from s in dsSource.Tables["WTLEIST"].AsEnumerable()
                           where s.Field<string>("WTLLEIST").Trim() == LeftSelvage
                           select s;
            // DataRow keeps reference equality, so Distinct removes only repeated references; rows
            // with equal data still both arrive here.
            selvages = selvages.Distinct();

            qu.Clear();
            int i = 0;
            foreach (DataRow dw in selvages)
            {
                // Only the first matching row is written and counted; a second match would write
                // the same cell names and add its WTLFDZ twice.
                if (i < 1)
                {
                    i++;
                    // The queue is filled in pairs: a cell name, then the column of dw whose value
                    // goes into it.
                    qu.Enqueue(UpLow + "EdgeName");
                    qu.Enqueue("WTLLEIST");
                    qu.Enqueue(UpLow + "EdgeDes");
                    qu.Enqueue("WTLBEZ");
                    WTLBEZLeft = GetGB2312Value(dw["WTLBEZ"].ToString().Trim());

                    qu.Enqueue(UpLow + "EdgeDraft");
                    qu.Enqueue("WTLPASSNR");
                    qu.Enqueue(UpLow + "EdgeWeave");
                    qu.Enqueue("WTLBDG");
                    qu.Enqueue(UpLow + "EdgeEnds");
                    qu.Enqueue("WTLFDZ");
                    qu.Enqueue(UpLow + "EdgeDent");
                    qu.Enqueue("WTLEINZNR");
                    // Convert.ToInt16 throws for a WTLFDZ that is not a whole number or is above
                    // 32767, and FillInSelvage has no handler of its own.
                    TotalSelvage += Convert.ToInt16(dw["WTLFDZ"].ToString()); //总选边根数
                    FillInCellbyQueue(qu, dw);
                }
            }

            //右侧边
            UpLow = "R";
            selvages = from s in dsSource.Tables["WTLEIST"].AsEnumerable()
                       where s.Field<string>("WTLLEIST").Trim() == RightSelvage
                       select s;
            selvages = selvages.Distinct();
            qu.Clear();
            i = 0;
            foreach (DataRow dw in selvages)
            {
                if (i < 1)
                {
                    i++;
                    qu.Enqueue(UpLow + "EdgeName");
                    qu.Enqueue("WTLLEIST");
                    qu.Enqueue(UpLow + "EdgeDes");
                    qu.Enqueue("WTLBEZ");
                    WTLBEZRight = GetGB2312Value(dw["WTLBEZ"].ToString().Trim());
                    qu.Enqueue(UpLow + "EdgeDraft");
                    qu.Enqueue("WTLPASSNR");
                    qu.Enqueue(UpLow + "EdgeWeave");
                    qu.Enqueue("WTLBDG");
                    qu.Enqueue(UpLow + "EdgeEnds");
                    qu.Enqueue("WTLFDZ");
                    qu.Enqueue(UpLow + "EdgeDent");
                    qu.Enqueue("WTLEINZNR");
                    FillInCellbyQueue(qu, dw);
                    TotalSelvage += Convert.ToInt16(dw["WTLFDZ"].ToString()); //总选边根数
                }
            }

            // A left description "A" and a right one "B" give "A+B"; a side with no match leaves
            // its half empty, for example "A+".
            SelvageType = WTLBEZLeft + "+" + WTLBEZRight;
            exAgent.SetCellValue("LRDes", SelvageType, true);
            exAgent.SetCellValue("TotalSelvage", TotalSelvage, true);
        }

        /// <summary>
        /// Writes the three WASTAMM text fields and the weave code, then looks up that weave in
        /// SDDAT (SDSA value 0109) to write its description and comment.
        /// </summary>
        private void FillInWeave(DataRow dwWASTAMM)
        {
            Queue qu;
            string leftTitle;
            string centerTitle;
            string rightTitle;

            qu = new Queue();
            var Weave = "";
            leftTitle = "Drafting";
            centerTitle = "WATEXTE1";
            // Removes pairs of spaces, so a run of four disappears while a run of three leaves one
            // space.
            rightTitle = GetGB2312Value(dwWASTAMM[centerTitle].ToString().Replace("  ", ""));
            exAgent.SetCellValue(leftTitle, rightTitle, true);
            leftTitle = "WAFTCOMS";
            centerTitle = "WATEXTE2";
            rightTitle = GetGB2312Value(dwWASTAMM[centerTitle].ToString().Replace("  ", ""));
            exAgent.SetCellValue(leftTitle, rightTitle, true);
            leftTitle = "LEdgeDraftCOMS";
            centerTitle = "WATEXTE3";
            rightTitle = GetGB2312Value(dwWASTAMM[centerTitle].ToString().Replace("  ", ""));
            exAgent.SetCellValue(leftTitle, rightTitle, true);

            Weave = dwWASTAMM["WABIND"].ToString().Trim();
            qu.Enqueue("WABIND");
            qu.Enqueue("WABIND");
            FillInCellbyQueue(qu, dwWASTAMM);
            leftTitle = "00";
            rightTitle = "V";
            // The padding lets Substring(0, 21) succeed for short codes and cuts longer ones to 21
            // characters. For example, "ABC" becomes "00", then "ABC" followed by 18 spaces, then
            // "V": 24 characters in all.
            Weave += "                                       ";
            Weave = leftTitle + Weave.Substring(0, 21) + rightTitle;

            var weaveDes = from s in dsSource.Tables["SDDAT"].AsEnumerable()
                           where s.Field<string>("SDSA") == "0109" && s.Field<string>("SDKEY") == Weave
                           select s;
            qu.Clear();
            foreach (var weave in weaveDes)
            {
                leftTitle = "WeaveDes";
                centerTitle = "SDDATEN";
                // Skips the first character and takes the next 40, so SDDATEN must be at least 41
                // characters long or Substring throws.
                rightTitle = GetGB2312Value(weave[centerTitle].ToString().Substring(1, 40).Trim());
                exAgent.SetCellValue(leftTitle, rightTitle, true);
                leftTitle = "WeaveCom";
                // Only runs of five spaces are removed; shorter runs stay in the comment.
                rightTitle = weave["COMMENTCN"].ToString().Replace("     ", "");
                exAgent.SetCellValue(leftTitle, rightTitle, true);
            }
        }

        /// <summary>
        /// Queues one FinishingDes/WAFBEZ pair per WAFINISH row; every row targets the same cell
        /// name.
        /// </summary>
        private void FillInFinish(DataTable dtFinish)
        {
            Queue qu = new Queue();
            qu.Clear();
            foreach (DataRow dw in dtFinish.Rows)
            {
                qu.Enqueue("FinishingDes");
                qu.Enqueue("WAFBEZ");
                FillInCellbyQueue(qu, dw);
            }
        }

        /// <summary>
        /// Writes ComCN to COMPOSITION for each WASTAMM row. It also records WANEUB and WANEUD and
        /// adds each new non-empty WAAENB that differs from WANEUB to the WAAENB list. Errors are
        /// logged and end the loop early.
        /// </summary>
        private void FillInComposition(DataTable dtWASTAMM)
        {
            try
            {
                Queue qu = new Queue();
                qu.Clear();
                foreach (DataRow dw in dtWASTAMM.Rows)
                {
                    qu.Enqueue("COMPOSITION");
                    qu.Enqueue("ComCN");
                    FillInCellbyQueue(qu, dw);

                    // WANEUB takes the last row's value; its changer WAAENB is collected when it is
                    // another user.
                    WANEUB = dw["WANEUB"].ToString().Trim();
                    WANEUD = dw["WANEUD"].ToString();
                    string WAAENBTmp = dw["WAAENB"].ToString().Trim();
                    if (WAAENBTmp != "")
                    {
                        if (WAAENBTmp != WANEUB)
                        {
                            // The ';' suffix in the lookup keeps a name from being appended twice.
                            if (WAAENB.Contains(WAAENBTmp + ";") == false)
                            {
                                WAAENB = WAAENB + WAAENBTmp + ";";
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }

        /// <summary>
        /// Writes WAFZUSATZ and COMS for each WAFARBEN row and adds each new WAFAENDBEN changer to
        /// WAAENB. The WAFCOLORIT cell is filled from the WAFZUSATZ column, not from a WAFCOLORIT
        /// column.
        /// </summary>
        private void FillInWeaveColor(DataTable dtWAFARBEN)
        {
            try
            {
                Queue qu = new Queue();
                qu.Clear();
                foreach (DataRow dw in dtWAFARBEN.Rows)
                {
                    qu.Enqueue("WAFZUSATZ");
                    qu.Enqueue("WAFZUSATZ");
                    qu.Enqueue("WAFCOLORIT");
                    qu.Enqueue("WAFZUSATZ");
                    qu.Enqueue("COMS");
                    qu.Enqueue("COMS");
                    FillInCellbyQueue(qu, dw);

                    string WAAENBTmp = dw["WAFAENDBEN"].ToString().Trim();
                    if (WAAENBTmp != "")
                    {
                        if (WAAENBTmp != WANEUB)
                        {
                            if (WAAENB.Contains(WAAENBTmp + ";") == false)
                            {
                                WAAENB = WAAENB + WAAENBTmp + ";";
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }

        /// <summary>
        /// Writes each WTSCHUSS row's name, repeat and colour count, then decodes its binary weft
        /// sequence through HandleWTSSCHUSS. The same two arrays are passed through every row, so a
        /// later row overwrites the columns an earlier one set.
        /// </summary>
        private void FillInWeftPattern(DataTable dtWTSCHUSS)
        {
            Dictionary<string, string> PatternQuery = PatternMatrix(22, 40, true);

            // Rows 0 and 1 take the pattern and repeat value of each step; ary is indexed by the
            // decoded row number, which must stay below 22.
            Array aryWRWR = Array.CreateInstance(typeof(Int32), 4, 698); //定义WS33_R数组
            Array ary = Array.CreateInstance(typeof(Int32), 22, 698); //定义WS33_P数组
            Queue queWRWR = new Queue();
            Queue qu = new Queue();

            qu.Clear();
            foreach (DataRow dwWTSCHUSS in dtWTSCHUSS.Rows)
            {
                qu.Enqueue("WeftPatternString");
                qu.Enqueue("WTSBEZ");
                qu.Enqueue("WPatternEnds");
                qu.Enqueue("WTSSRAPP");

                WeftEnds = Convert.ToDouble(dwWTSCHUSS["WTSSRAPP"].ToString());
                FillInCellbyQueue(qu, dwWTSCHUSS);

                string WTSANZFARB = dwWTSCHUSS["WTSANZFARB"].ToString();
                // Writes to the fixed cell at row 395, column 34, not to a named cell; each row
                // overwrites the previous count.
                exAgent.SetCellValue(395, 34, WTSANZFARB, false);
                // HandleWTSSCHUSS dequeues aryWRWR first and then ary and enqueues them back in
                // that order, so the two dequeues below must match it.
                queWRWR.Enqueue(aryWRWR);
                queWRWR.Enqueue(ary);
                queWRWR = HandleWTSSCHUSS(queWRWR, dwWTSCHUSS, "F_P", "F_R");
                aryWRWR = (Array)queWRWR.Dequeue();
                ary = (Array)queWRWR.Dequeue();
            }
        }

        /// <summary>
        /// Turns each byte into two lowercase hex digits; for example bytes 0x0A and 0xFF give
        /// "0aff". Callers uppercase slices of the result before parsing.
        /// </summary>
        public string Byte2String(byte[] arrByte)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in arrByte)
            {
                sb.Append(b > 0x0F ? Convert.ToString(b, 16) : '0' + Convert.ToString(b, 16));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Decodes the weft sequence held in the WTSSCHUSS01 and WTSSCHUSS02 byte columns into the
        /// two arrays, builds the pattern text and writes it to WeftPatternString. On a decode
        /// error it logs the error and still returns the arrays through the queue.
        /// </summary>
        public Queue HandleWTSSCHUSS(Queue WRWRQueue, DataRow dwWTSCHUSS, string PatternPre, string RepeatePre)
        {
            Array aryWRWR;
            Array ary;
            string strKeyWord = "";

            string WTSSCHUSS1 = "WTSSCHUSS01";
            b = (byte[])dwWTSCHUSS[WTSSCHUSS1];
            string Bit32 = Byte2String(b);
            string WTSSCHUSS2 = "WTSSCHUSS02";
            b = (byte[])dwWTSCHUSS[WTSSCHUSS2];
            Bit32 += Byte2String(b);

            int Begin = 0;
            aryWRWR = (Array)WRWRQueue.Dequeue();
            ary = (Array)WRWRQueue.Dequeue();
            string subBit32 = "";
            try
            {
                // Reads 100 steps of 16 hex digits each, so the two columns together need at least
                // 800 bytes; shorter data makes Substring throw partway through, after earlier
                // steps have been stored.
                for (int j = 1; j <= 100; j++)
                {
                    subBit32 = Bit32.Substring((j - 1) * 16, 16).ToUpper();
                    // A step "0002000500010003" gives a row number of 2−1=1, the value 5, pattern
                    // 1 and repeat 3. The result is ary[1, j−1]=5, aryWRWR[0, j−1]=1 and
                    // aryWRWR[1, j−1]=3.
                    int WTSSCHUSS_UP = Convert.ToInt16(subBit32.Substring(0, 4), 16) - 1;
                    int WTSSCHUSS_HOLEN = Convert.ToInt32(subBit32.Substring(4, 4), 16);
                    int WTSSCHUSS_WPATTERN = Convert.ToInt16(subBit32.Substring(8, 4), 16);
                    aryWRWR.SetValue(WTSSCHUSS_WPATTERN, 0, Begin + j - 1);
                    int WTSSCHUSS_WREPEAT = Convert.ToInt16(subBit32.Substring(12, 4), 16);
                    aryWRWR.SetValue(WTSSCHUSS_WREPEAT, 1, Begin + j - 1);
                    // A stored row number of 0 becomes −1 and means the step sets no value in ary.
                    if (WTSSCHUSS_UP > -1)
                    {
                        ary.SetValue(WTSSCHUSS_HOLEN, WTSSCHUSS_UP, Begin + j - 1);
                    }
                }
                string g = BuildPatternString(aryWRWR, ary, "WTSCHUSS");
                // The '+' signs in the text from BuildPatternString are removed before it is
                // written.
                g = g.Replace("+", "");
                strKeyWord = "WeftPatternString";

                exAgent.SetCellValue(strKeyWord, g, true);
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
            finally
            {
                // The arrays are re-queued, also after a failed record, so the caller can dequeue
                // them in the same order, aryWRWR first.
                WRWRQueue.Enqueue(aryWRWR);
                WRWRQueue.Enqueue(ary);
            }
            return WRWRQueue;
        }

        /// <summary>
        /// Decodes one byte column of 10 steps, 24 hex digits each (120 bytes). The first two
        /// fields put a value into aryWRWR at a given row. The other four are repeat counts, stored
        /// in ary rows 0–3 and written to cells.
        /// </summary>
        private Queue HandleWTBTAB(Queue WRWRQueue, string FieldName, DataRow dwWTSAER, string PatternPre, string RepeatePre)
        {
            Array aryWRWR;
            Array ary;
            string strKeyWord = "";
            string strColorRepeats = "";

            b = (byte[])dwWTSAER[FieldName];
            string Bit48 = Byte2String(b);
            // Characters 6–8 of the column name give the first step: a name with "011" there puts
            // its 10 steps at indexes 10–19.
            int Begin = Convert.ToInt16(FieldName.Substring(6, 3)) - 1;
            int BeginSub = Convert.ToInt16(FieldName.Substring(9, 3)) - 1;
            aryWRWR = (Array)WRWRQueue.Dequeue();
            ary = (Array)WRWRQueue.Dequeue();

            string subBit48 = "";
            try
            {
                for (int j = 1; j <= 10; j++)
                {
                    subBit48 = Bit48.Substring((j - 1) * 24, 24).ToUpper();
                    int HolenField = Convert.ToInt16(subBit48.Substring(0, 4), 16) - 1;
                    int HolenInt = Convert.ToInt32(subBit48.Substring(4, 4), 16);
                    if (HolenField > -1)
                    {
                        aryWRWR.SetValue(HolenInt, HolenField, Begin + j - 1);
                        string strHol = Right("00" + (HolenField + 1).ToString(), 2);
                        string strJ = Right("000" + (Begin + j).ToString(), 3);
                        // For example, with PatternPre "F_P", a row number of 2 and step index 10,
                        // the cell name is "F_P03011".
                        strKeyWord = PatternPre + strHol + strJ;
                        exAgent.SetCellValue(strKeyWord, HolenInt, true);
                    }
                    // These four fields are parsed as decimal, not hex, so each four-digit slice
                    // must hold decimal digits only or ToInt16 throws.
                    int Field1 = Convert.ToInt16(subBit48.Substring(8, 4));
                    ary.SetValue(Field1, 0, Begin + j - 1);
                    string str1 = "01";
                    string str2 = Right("000" + (Begin + j).ToString(), 3);
                    strKeyWord = RepeatePre + str1 + str2;
                    // A count of 0 is written as an empty cell rather than "0".
                    if (Field1 == 0)
                        strColorRepeats = "";
                    else
                        strColorRepeats = Field1.ToString();
                    exAgent.SetCellValue(strKeyWord, strColorRepeats, true);
                    int Field2 = Convert.ToInt16(subBit48.Substring(12, 4));
                    ary.SetValue(Field2, 1, Begin + j - 1);
                    str1 = "02";
                    str2 = Right("000" + (Begin + j).ToString(), 3);
                    strKeyWord = RepeatePre + str1 + str2;
                    if (Field2 == 0)
                        strColorRepeats = "";
                    else
                        strColorRepeats = Field2.ToString();
                    exAgent.SetCellValue(strKeyWord, strColorRepeats, true);
                    int Field3 = Convert.ToInt16(subBit48.Substring(16, 4));
                    ary.SetValue(Field3, 2, Begin + j - 1);
                    str1 = "03";
                    str2 = Right("000" + (Begin + j).ToString(), 3);
                    strKeyWord = RepeatePre + str1 + str2;
                    if (Field3 == 0)
                        strColorRepeats = "";
                    else
                        strColorRepeats = Field3.ToString();
                    exAgent.SetCellValue(strKeyWord, strColorRepeats, true);
                    int Field4 = Convert.ToInt16(subBit48.Substring(20, 4));
                    ary.SetValue(Field4, 3, Begin + j - 1);
                    str1 = "04";
                    str2 = Right("000" + (Begin + j).ToString(), 3);
                    strKeyWord = RepeatePre + str1 + str2;
                    if (Field4 == 0)
                        strColorRepeats = "";
                    else
                        strColorRepeats = Field4.ToString();
                    exAgent.SetCellValue(strKeyWord, strColorRepeats, true);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
            finally
            {
                WRWRQueue.Enqueue(aryWRWR);
                WRWRQueue.Enqueue(ary);
            }
            return WRWRQueue;
        }

        /// <summary>
        /// Returns the density share of one yarn, or 0 when no GSDAT row matches Yarn, which is the
        /// trimmed GSART and GSVAR joined by "/". When several rows match, the last one wins. For
        /// example, TTLdensity 200, YarnEnds 2, TTLEnds 4 and GSRECHNR 590.5 give 0.037×200×2/4×1 =
        /// 3.7.
        /// </summary>
        private double ComputeDense(double TTLdensity, double TTLEnds, double YarnEnds, string Yarn)
        {
            double Density = 0;
            double dZwirn = 0;
            //计算纬向但纱紧密度===============
            //0.037*(公斤/米)/(公斤/根)*纱线数*纱线的捻价的开平方
            //0.037 * 每米用纬公斤数(单位)/用纬根数(单位)*纱根数*根号(590.5/捻度(单位))
            //=================================
            var queGSDAT = from s in dsSource.Tables["GSDAT"].AsEnumerable()
                           where s["GSART"].ToString().Trim() + "/" + s["GSVAR"].ToString().Trim() == Yarn
                           select s;

            foreach (DataRow dw in queGSDAT)
            {
                dZwirn = Convert.ToDouble(dw["GSRECHNR"].ToString());
                // A GSRECHNR of 0 makes this infinite, since double division does not throw, and
                // the infinity then flows into Jdense or Wdense.
                dZwirn = Math.Sqrt(590.5 / dZwirn);
                Density = 0.037 * TTLdensity * YarnEnds / TTLEnds * dZwirn;
            }
            return Density;
        }

        /// <summary>
        /// Groups WASTGA rows by yarn article, variant, colour and WAGFOLGEPOS and sums net and
        /// gross weight and ends, keeping the highest wastage. It writes one numbered block per
        /// group, adds each group's share to Wdense and then writes the total. TgaType is not read.
        /// </summary>
        private void FillInWeftYarn(string TgaType, DataTable dtWastga)
        {
            string strGart, strGvar, Yarn, YarnNet;
            string strHM = "";

            var queWARPKS = from s in dtWastga.AsEnumerable()
                            group s by new { YarnArticle = s["WAGGART"], YarnVar = s["WAGGVAR"], YarnColor = s["WAGGFARBE"], YarnPos = s["WAGFOLGEPOS"] } into grp
                            select new { Yarn = grp.Key, TtlBAGKGNET = grp.Sum(dwWastga => dwWastga.Field<decimal>("WAGKGNET")), TtlBAGKGBRUT = grp.Sum(dwWastga => dwWastga.Field<decimal>("WAGKGBRUT")), TtlEnds = grp.Sum(dwWastga => dwWastga.Field<decimal>("WAGFDZ")), MaxWastage = grp.Max(dwWastga => dwWastga.Field<decimal>("WAGABF")) };
            int i = 0;
            string YarnPos = "";
            string AddInfos = "";
            Queue qu = new Queue();
            foreach (var v in queWARPKS)
            {
                i++;
                // Blocks are numbered 01, 02, … in grouping order, not from WAGFOLGEPOS; a
                // hundredth group gets "00".
                YarnPos = Right("00" + i.ToString(), 2);
                strGart = v.Yarn.YarnArticle.ToString();
                strGvar = v.Yarn.YarnVar.ToString();
                Yarn = v.Yarn.YarnArticle.ToString().Trim() + "/" + v.Yarn.YarnVar.ToString().Trim() + "/" + v.Yarn.YarnColor.ToString().Trim();

                // The article/variant key without colour, used by ComputeDense to find the yarn's
                // GSDAT row.
                strHM =  v.Yarn.YarnArticle.ToString().Trim() + "/" + v.Yarn.YarnVar.ToString().Trim();
                Yarn = GetGB2312Value(Yarn);

                // The GSDAT filter takes the untrimmed article and variant, while ComputeDense
                // compares trimmed values.
                DataRow[] GSDATs = dsSource.Tables["GSDAT"].Select("GSART='" + strGart + "' AND GSVAR='" + strGvar + "'");
                // A yarn without a GSDAT row shows no description.
                AddInfos = "";
                if (GSDATs.Count() > 0)
                {
                    AddInfos = GetGB2312Value(GSDATs[0]["GSGARNBEZ"].ToString().TrimEnd());

                }
                qu.Enqueue("WWAGGART" + YarnPos);
                // Unlike the other fill methods, this queue holds pairs of a cell name and a
                // finished value, and is written in one call after the loop.
                qu.Enqueue(Yarn + Environment.NewLine + AddInfos);
                qu.Enqueue("WAGGART" + YarnPos);
                qu.Enqueue(Yarn);
                qu.Enqueue("WeftYarnDes" + YarnPos);
                qu.Enqueue(GetYarnDes(dsSource.Tables["GSCOLOR"], Yarn));
                YarnNet = v.TtlBAGKGNET.ToString();
                string YarnGross = v.TtlBAGKGBRUT.ToString();
                string TtlEnds = v.TtlEnds.ToString();
                string MaxWastage = v.MaxWastage.ToString();
                Wdense += ComputeDense(Weftdensity, WeftEnds, Convert.ToDouble(TtlEnds), strHM);
                qu.Enqueue("WAGKGBNET" + YarnPos);
                qu.Enqueue(YarnNet);
                qu.Enqueue("WAGKGBRUT" + YarnPos);
                qu.Enqueue(YarnGross);
                qu.Enqueue("WAGFDZ" + YarnPos);
                qu.Enqueue(TtlEnds);
                qu.Enqueue("WAGABF" + YarnPos);
                qu.Enqueue(MaxWastage);
            }
            FillInCellbyQueue(qu);

            //计算纬排密
            exAgent.SetCellValue("Wdense", Wdense.ToString(), true);
        }

        /// <summary>
        /// Only "BS08" and "WS31" are handled; any other type writes nothing. FillInExcelData calls
        /// both on BASTGA, so Jdense sums over the two passes.
        /// </summary>
        private void FillInWarpYarn(string TgaType, DataTable dtBastga)
        {
            switch (TgaType)
            {
                case "BS08":
                    FillInWarpYarnBS08(TgaType, dtBastga);
                    break;
                case "WS31":
                    FillInWarpYarnWS31(TgaType, dtBastga);
                    break;
            }
        }

        /// <summary>
        /// Joins each BASTGA row to the WASTKE row with the same article, variant and colour,
        /// compared as untrimmed joined strings. Net and gross weight are divided by the beam's
        /// WAKEAFAKTR, while ends are summed unchanged. Each position gets a block, and the density
        /// share is added to Jdense.
        /// </summary>
        private void FillInWarpYarnWS31(string TgaType, DataTable dtBastga)
        {
            string strGart, strGvar, Yarn;
            string strHM = "";
            DataTable dtBeam = dsSource.Tables["WASTKE"];
            string KART = "WAKKART";
            string KVAR = "WAKKVAR";
            string KFARBE = "WAKKFARBE";
            string KANZ = "WAKEAFAKTR";

            var queWARPKS = from dwBastga in dtBastga.AsEnumerable()
                            let BeamArticle = dwBastga.Field<string>("BAGART") + dwBastga.Field<string>("BAGVAR") + dwBastga.Field<string>("BAGFARBE")
                            join dWBastke in dtBeam.AsEnumerable()
                            on BeamArticle equals dWBastke.Field<string>(KART) + dWBastke.Field<string>(KVAR) + dWBastke.Field<string>(KFARBE)
                            group new { dwBastga, dWBastke } by new { YarnPos = dwBastga["BAGPOS"], YarnArticle = dwBastga["BAGGART"], YarnVar = dwBastga["BAGGVAR"], YarnColor = dwBastga["BAGGFARBE"] } into grp
                            select new
                            {
                                Yarn = grp.Key,
                                TtlBAGKGNET = grp.Sum(r => r.dwBastga.Field<decimal>("BAGKGNET") / r.dWBastke.Field<decimal>(KANZ)),
                                TtlBAGKGBRUT = grp.Sum(r => r.dwBastga.Field<decimal>("BAGKGBRUT") / r.dWBastke.Field<decimal>(KANZ)),
                                TtlEnds = grp.Sum(r => r.dwBastga.Field<decimal>("BAGFDZ")),
                                MaxWastage = grp.Max(r => r.dwBastga.Field<decimal>("BAGABF"))
                            };
            int i = 0;
            string YarnPos = "";
            string AddInfos = "";
            Queue qu = new Queue();
            foreach (var v in queWARPKS)
            {
                i++;
                // The cell suffix is BAGPOS as stored, with no padding, so it must already match
                // the template's cell names.
                YarnPos = v.Yarn.YarnPos.ToString();
                strGart = v.Yarn.YarnArticle.ToString();
                strGvar = v.Yarn.YarnVar.ToString();
                Yarn = v.Yarn.YarnArticle.ToString().Trim() + "/" + v.Yarn.YarnVar.ToString().Trim() + "/" + v.Yarn.YarnColor.ToString().Trim();
                strHM = v.Yarn.YarnArticle.ToString().Trim() + "/" + v.Yarn.YarnVar.ToString().Trim();
                Yarn = GetGB2312Value(Yarn);

                DataRow[] GSDATs = dsSource.Tables["GSDAT"].Select("GSART='" + strGart + "' AND GSVAR='" + strGvar + "'");
                AddInfos = "";
                if (GSDATs.Count() > 0)
                {
                    AddInfos = GetGB2312Value(GSDATs[0]["GSGARNBEZ"].ToString().TrimEnd());
                }
                qu.Enqueue("WarpYarn" + YarnPos);
                qu.Enqueue(Yarn);
                qu.Enqueue("WWarpYarn" + YarnPos);
                qu.Enqueue(Yarn + Environment.NewLine + AddInfos);
                qu.Enqueue("WarpYarnDes" + YarnPos);
                qu.Enqueue(GetYarnDes(dsSource.Tables["GSCOLOR"], Yarn));
                string YarnNet = v.TtlBAGKGNET.ToString();
                string YarnGross = v.TtlBAGKGBRUT.ToString();
                string TtlEnds = v.TtlEnds.ToString();
                string MaxWastage = v.MaxWastage.ToString();
                Jdense += ComputeDense(Warpdensity, WarpEnds, Convert.ToDouble(TtlEnds), strHM);
                qu.Enqueue("WarpYarnNet" + YarnPos);
                qu.Enqueue(YarnNet);
                qu.Enqueue("WarpYarnGross" + YarnPos);
                qu.Enqueue(YarnGross);
                qu.Enqueue("WarpYarnTTL" + YarnPos);
                qu.Enqueue(TtlEnds);
                qu.Enqueue("MaxWastage" + YarnPos);
                qu.Enqueue(MaxWastage);
            }
            FillInCellbyQueue(qu);

            //计算经排密
            exAgent.SetCellValue("Jdense", Jdense.ToString(), true);
        }

        /// <summary>
        /// Same grouping as the WS31 pass, but joined to BASTKE, and net weight, gross weight and
        /// ends are multiplied by BAKANZ. For example, 1.5 kg net with BAKANZ 4 gives 6.0. It
        /// writes no WWarpYarn cell.
        /// </summary>
        private void FillInWarpYarnBS08(string TgaType, DataTable dtBastga)
        {
            string Yarn;
            string strHM = "";
            DataTable dtBeam = dsSource.Tables["BASTKE"];
            string KART = "BAKKART";
            string KVAR = "BAKKVAR";
            string KFARBE = "BAKKFARBE";
            string KANZ = "BAKANZ";

            var queWARPKS = from dwBastga in dtBastga.AsEnumerable()
                            let BeamArticle = dwBastga.Field<string>("BAGART") + dwBastga.Field<string>("BAGVAR") + dwBastga.Field<string>("BAGFARBE")
                            join dWBastke in dtBeam.AsEnumerable()
                            on BeamArticle equals dWBastke.Field<string>(KART) + dWBastke.Field<string>(KVAR) + dWBastke.Field<string>(KFARBE)
                            group new { dwBastga, dWBastke } by new { YarnPos = dwBastga["BAGPOS"], YarnArticle = dwBastga["BAGGART"], YarnVar = dwBastga["BAGGVAR"], YarnColor = dwBastga["BAGGFARBE"] } into grp
                            select new
                            {
                                Yarn = grp.Key,
                                TtlBAGKGNET = grp.Sum(r => r.dwBastga.Field<decimal>("BAGKGNET") * r.dWBastke.Field<decimal>(KANZ)),
                                TtlBAGKGBRUT = grp.Sum(r => r.dwBastga.Field<decimal>("BAGKGBRUT") * r.dWBastke.Field<decimal>(KANZ)),
                                TtlEnds = grp.Sum(r => r.dwBastga.Field<decimal>("BAGFDZ") * r.dWBastke.Field<decimal>(KANZ)),
                                MaxWastage = grp.Max(r => r.dwBastga.Field<decimal>("BAGABF"))
                            };
            int i = 0;
            string YarnPos = "";
            Queue qu = new Queue();
            foreach (var v in queWARPKS)
            {
                i++;
                YarnPos = v.Yarn.YarnPos.ToString();
                Yarn = v.Yarn.YarnArticle.ToString().Trim() + "/" + v.Yarn.YarnVar.ToString().Trim() + "/" + v.Yarn.YarnColor.ToString().Trim();
                strHM = v.Yarn.YarnArticle.ToString().Trim() + "/" + v.Yarn.YarnVar.ToString().Trim();
                Yarn = GetGB2312Value(Yarn);
                qu.Enqueue("WarpYarn" + YarnPos);
                qu.Enqueue(Yarn);
                qu.Enqueue("WarpYarnDes" + YarnPos);
                qu.Enqueue(GetYarnDes(dsSource.Tables["GSCOLOR"], Yarn));
                string YarnNet = v.TtlBAGKGNET.ToString();
                string YarnGross = v.TtlBAGKGBRUT.ToString();
                string TtlEnds = v.TtlEnds.ToString();
                string MaxWastage = v.MaxWastage.ToString();
                Jdense += ComputeDense(Warpdensity, WarpEnds, Convert.ToDouble(TtlEnds), strHM);
                qu.Enqueue("WarpYarnNet" + YarnPos);
                qu.Enqueue(YarnNet);
                qu.Enqueue("WarpYarnGross" + YarnPos);
                qu.Enqueue(YarnGross);
                qu.Enqueue("WarpYarnTTL" + YarnPos);
                qu.Enqueue(TtlEnds);
                qu.Enqueue("MaxWastage" + YarnPos);
                qu.Enqueue(MaxWastage);
            }
            FillInCellbyQueue(qu);

            //计算经排密
            exAgent.SetCellValue("Jdense", Jdense.ToString(), true);
        }

        /// <summary>
        /// Creates the fixed folder C:\intex.w\Report, then root\sub and root\sub\year when
        /// missing; CreateDirectory also creates any missing parent, including root itself. Errors
        /// are only logged.
        /// </summary>
        private void CheckDirectory(string root, string sub, string year)
        {
            try
            {
                string fileSavePath = root;
                fileSavePath = "C:\\intex.w\\Report";
                if (!Directory.Exists(fileSavePath)) Directory.CreateDirectory(fileSavePath);
                fileSavePath = root;
                fileSavePath = Path.Combine(fileSavePath, sub);
                if (!Directory.Exists(fileSavePath)) Directory.CreateDirectory(fileSavePath);
                fileSavePath = Path.Combine(fileSavePath, year);
                if (!Directory.Exists(fileSavePath)) Directory.CreateDirectory(fileSavePath);
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }

        /// <summary>
        /// Creates root, root/sub and root/sub/year on the FTP server where missing. When the year
        /// folder is new, it uploads ftp.txt from the application folder under a name made from a
        /// prefix, the year, and the unpadded month and day. The client is opened and logged in
        /// again afterwards, even when a step failed.
        /// </summary>
        public void CheckFTPDir(string root, string sub, string year)
        {
            string strTxtFile = PathHelper.ApplicationPath + "\\ftp.txt";
            string Month = DateTime.Now.Month.ToString();
            string Day = DateTime.Now.Day.ToString();
            // Month and day are not zero-padded, so month 1 with day 12 gives the same digits as
            // month 11 with day 2.
            string path = "/创建于" + year + Month + Day;
            string dir;
            try
            {
                dir = root;

                if (!ftpClient.DirectoryExists(dir))
                {
                    ftpClient.CreateDirectory(dir);
                }
                dir = dir + "/" + sub;
                if (!ftpClient.DirectoryExists(dir))
                {
                    ftpClient.CreateDirectory(dir);
                }
                dir = dir + "/" + year;
                if (!ftpClient.DirectoryExists(dir))
                {
                    ftpClient.CreateDirectory(dir);
                    ftpClient.PutFile(strTxtFile, dir + path);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
            finally
            {
                ftpClient.Open();
                ftpClient.Login();
            }
        }

        /// <summary>
        /// Makes sure the local Report folder tree exists, then builds the workbook through
        /// FTPShareFile; a fileType of "OpenExcel" also opens the result in Excel.
        /// </summary>
        public override void WriteExcelReport(string fileType)
        {
            string fileName = "";
            try
            {
                bool blnFileOpened = true;
                string fileSavePath = "";
                string sub = "工艺单";
                string year = DateTime.Now.Year.ToString();
                fileSavePath = Path.Combine(PathHelper.ApplicationPath, "Report");
                CheckDirectory(fileSavePath, sub, year);

                if (blnFileOpened)
                {
                    fileName = FTPShareFile("工艺单", year, fileType);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
            finally
            {
                if (File.Exists(fileName))
                {
                }
            }
        }

        /// <summary>
        /// Only for company "HWD": loads the weave data for the article's WABIND and first WASTPASS
        /// pass number. It writes the PEGPLAN grid and the DRAFTING columns to fixed sheet
        /// positions. An empty WASTAMM or WASTPASS table throws at Rows[0], and the error is
        /// logged.
        /// </summary>
        public void FillInWEAVEPATTERN(DataSet setData)
        {
            DataSet dsOutput = new DataSet();
            DataSet setWEAVEPATTERN = new DataSet();
            DataSet dsWeaveSource = new DataSet();
            INTEXDataSet setSource = new INTEXDataSet();
            if (strCompany != "HWD") // 目前只有江苏厂务
            {
                return;
            }


            try
            {
                DataRow dwWastamm = setData.Tables["WASTAMM"].Rows[0];
                DataRow dwWastpass = setData.Tables["WASTPASS"].Rows[0];
                string weaveType = dwWastamm["WABIND"].ToString();
                string draftNumber = dwWastpass["WSPPASS"].ToString();

                ARTICLEMASTERData articleMaster = new ARTICLEMASTERData();
                dsWeaveSource = articleMaster.LoadSetWEAVE();

                //query WEAVEPATTERN.FN
                setWEAVEPATTERN = articleMaster.QueryWeave(dsWeaveSource, weaveType, draftNumber);

                setSource.Merge(setWEAVEPATTERN);

                int pegRow = 29;
                int colNo = 3;
                string field = "";
                string fieldValue = "";

                // Rows are placed from the highest FN down: the first goes to sheet row 30, with
                // PG01 to PG16 in columns 4 to 19.
                var rows = setSource.PEGPLAN.AsEnumerable().OrderByDescending(dwTemp => dwTemp["FN"]);

                foreach (DataRow dw in rows)
                {
                    pegRow += 1;
                    colNo = 3;
                    for (int i = 1; i <= 16; i++)
                    {
                        colNo += 1;
                        field = "PG" + articleMaster.Right("00" + i.ToString(), 2);
                        if (dw.Table.Columns.Contains(field))
                        {
                            fieldValue = dw[field].ToString();
                            exAgent.SetCellValue(pegRow, colNo, fieldValue, false);
                        }
                    }
                }

                //Drafting FN
                colNo = 23;		//W(23)
                // Each DRAFTING row takes the next column, starting at 24, with D01 to D16 in
                // sheet rows 30 to 45; the DFADES cell at row 29, column 24 keeps the last row's
                // text.
                pegRow = 29;
                rows = setSource.DRAFTING.AsEnumerable().OrderByDescending(dwTemp => dwTemp["FN"]);

                foreach (DataRow dw in rows)
                {
                    exAgent.SetCellValue(29, 24, dw["DFADES"].ToString(), false);
                    colNo += 1;
                    for (int i = 1; i <= 16; i++)
                    {
                        field = "D" + articleMaster.Right("00" + i.ToString(), 2);
                        if (dw.Table.Columns.Contains(field))
                        {
                            fieldValue = dw[field].ToString();
                            exAgent.SetCellValue(pegRow + i, colNo, dw[field].ToString(), false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }

        /// <summary>
        /// Hides only row 1. A call with no arguments binds here rather than to the overload with
        /// an optional parameter.
        /// </summary>
        private void HideNullRow()
        {
            try
            {
                exAgent.HideRows(1, 1, 1, 1);
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }

        /// <summary>
        /// Scans three fixed sheet areas and hides rows whose value range reads as the string "0":
        /// warp rows 34–352, weft rows 355–365 (both ranges must be "0") and beam rows 400–1800. A
        /// value that is not a string fails the cast, and the exception ends the scan.
        /// </summary>
        private void HideNullRow(string Company = "HWD")
        {
            int StartHideCount = 0;
            int RowBegin = 1;
            int RowEnd = 1;
            try
            {
                StartHideCount = 0;
                RowBegin = 1;
                RowEnd = 1;


                object cellvalue = exAgent.GetCellValue(1, 1);
                object cellvalue1 = exAgent.GetCellValue(1, 1);
                object cellvalue2 = exAgent.GetCellValue(1, 1);
                #region 经纱左隐藏
                RowBegin = 34;
                RowEnd = 352;
                int cakCol = 2;
                int cakCol1 = 3;
                // Each warp row is tested alone, so empty rows between filled ones are hidden one
                // by one.
                for (int k = RowBegin; k <= RowEnd; k++)
                {
                    cellvalue = exAgent.GetRangeValue(k, k, 9, 38);

                    if ((string)cellvalue == "0")
                    {
                        if ((string)cellvalue == "0")
                        {
                            StartHideCount++;
                            exAgent.HideRows(k, cakCol, k, cakCol);
                        }
                    }
                }
                #endregion
                #region 纬纱左隐藏
                //纬纱左1
                RowBegin = 355;
                RowEnd = 365;
                cakCol = 17;
                cakCol1 = 23;
                for (int k = RowBegin; k <= RowEnd; k++)
                {
                    cellvalue = exAgent.GetRangeValue(k, k, 3, 4);
                    cellvalue1 = exAgent.GetRangeValue(k, k, 34, 35);
                    if ((string)cellvalue == "0" && (string)cellvalue1 == "0")
                    {
                        StartHideCount++;
                        exAgent.HideRows(k, cakCol, k, cakCol1);
                    }
                }
                #endregion
                #region 织轴隐藏
                int enlongment = 0;
                RowBegin = 400 + enlongment;
                RowEnd = 1800 + enlongment;
                //织轴
                for (int k = RowBegin; k <= RowEnd; k++)
                {
                    cellvalue = exAgent.GetRangeValue(k, k, 8, 34);

                    if ((string)cellvalue == "0")
                    {
                        // When the very first beam row is empty, the block starts one row higher,
                        // at 399.
                        if (k == RowBegin) k--;	//第一个单元格为空时，第一行也一并隐藏
                        exAgent.HideRows(k, cakCol, RowEnd, cakCol);
                        k = RowEnd;
                    }
                }
                #endregion

            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }

        /// <summary>
        /// Fills the whole sheet in dependency order. It writes the print date and the WASTAMM
        /// densities, then finish, colours and composition, the weft pattern (which sets WeftEnds)
        /// and the weaving beam with its sub-beams and selvages. Then come warp and weft yarns and
        /// total density, the weave grid, a column-by-column copy of the remaining tables, the page
        /// header and row hiding. sheetName is not read.
        /// </summary>
        private void FillInExcelData(string sheetName)
        {
            string field = "";
            string tableName = "";
            bool isMultiRow = false;
            bool isPattern = false;
            int rowNumber = 0;
            string tmpValue = "";
            Queue qu = new Queue();
            string ThisDay = "";
            Dictionary<string, string> PatternQuery = PatternMatrix(9, 40, true);
            Array ary = Array.CreateInstance(typeof(Int32), 4, 30); //定义WASTPATT数组
            Array aryWRWR = Array.CreateInstance(typeof(Int32), 9, 30); //定义WASTRHYTH数组

            field = "PrintDate";
            ThisDay = System.DateTime.Today.ToShortDateString();
            exAgent.SetCellValue(field, ThisDay, true);

            // The print date is written before this check, so an article without a WASTAMM row
            // leaves a sheet with only the date.
            if (dsSource.Tables["WASTAMM"].Rows.Count == 0) return;
            DataRow dwWASTAMM = dsSource.Tables["WASTAMM"].Rows[0];
            Warpdensity = Convert.ToDouble(dwWASTAMM["WARFDDIK"].ToString());
            // For example, a WARFDDIK of 50 becomes 50/2.54×10 ≈ 196.85.
            Warpdensity = Warpdensity / 2.54 * 10;
            Weftdensity = Convert.ToDouble(dwWASTAMM["WARFDDIS"].ToString());
            Weftdensity = Weftdensity / 2.54 * 10;
            string TE1ATZ = dwWASTAMM["FEnlongation"].ToString(); //伸缩率   TE1ATZ INTEX为伸率

            // The elongation goes to the fixed cell at row 373, column 11.
            exAgent.SetCellValue(373, 11, TE1ATZ, false);

            FillInFinish(dsSource.Tables["WAFINISH"]);

            // This runs before FillInComposition, so WANEUB is still empty here and every new
            // non-empty WAFAENDBEN is added to WAAENB.
            FillInWeaveColor(dsSource.Tables["WAFARBEN"]);

            FillInComposition(dsSource.Tables["WASTAMM"]);

            FillInWeftPattern(dsSource.Tables["WTSCHUSS"]);

            // Only the first WASTKE row is treated as the weaving beam; its selvages must be
            // filled after the beam because both feed TotalEnds.
            if (dsSource.Tables["WASTKE"].Rows.Count > 0)
            {
                FillInWarpBeam("WS31", dsSource.Tables["WASTKE"].Rows[0]);
                FillInSelvage(dsSource.Tables["WASTKE"].Rows[0]);

                // For example, WarpBeamEnds11 of 3000 plus TotalSelvage of 48 gives 3048.
                TotalEnds = WarpBeamEnds11 + TotalSelvage;
                field = "TotalEnds";
                exAgent.SetCellValue(field, TotalEnds, true);

            }
            else
            {
                Tracer.Verbose("", "WS31 设定错误");
            }

            FillInWarpYarn("BS08", dsSource.Tables["BASTGA"]);
            FillInWarpYarn("WS31", dsSource.Tables["BASTGA"]);	//经纱
            FillInWeftYarn("WS33", dsSource.Tables["WASTGA"]);	//纬纱

            // For example, Jdense 40 and Wdense 30 give 40+30−40×30/100 = 58.
            TotalDense = Jdense + Wdense - Jdense * Wdense / 100;
            field = "TotalDense";
            exAgent.SetCellValue(field, TotalDense, true);

            FillInWEAVEPATTERN(dsSource);

            #region Query Article Master Data
            // Every table not skipped below is copied column by column into cells named after the
            // columns.
            foreach (DataTable dw in dsSource.Tables)
            {
                tableName = dw.TableName;
                if (tableName == "ARTICLE" ||
                    tableName == "ARTICLECOLOR" ||
                    tableName == "ARTICLEVAR" ||
                    tableName == "ARTICLEFINISH" ||
                    tableName == "Pattern")
                {
                    continue;
                }
                isMultiRow = false;
                isPattern = false;
                rowNumber = 0;

                if (MultiRowTable.Contains(tableName + ";"))
                {
                    isMultiRow = true;
                }
                if (PatternTables.Contains(tableName + ";"))
                {
                    isPattern = true;
                }
                // These tables were already written by the dedicated fill methods above, so the
                // generic copy skips them.
                if (tableName == "WTSCHUSS" ||
                    tableName == "WAFINISH" ||
                    tableName == "BASTGA" ||
                    tableName == "WASTGA" ||
                    tableName == "WASTKE" ||
                    tableName == "WAFARBEN"
                    )
                {
                    continue;
                }
                foreach (DataRow r in dw.Rows)
                {
                    rowNumber++;
                    // WASTPASS rows go only through FillInDrafting, while WASTAMM rows go through
                    // FillInWeave and then through the generic copy.
                    if (tableName == "WASTPASS")
                    {
                        FillInDrafting(r);
                        continue;
                    }
                    if (tableName == "WASTAMM")
                    {
                        FillInWeave(r);
                    }
                    foreach (DataColumn c in r.Table.Columns)
                    {
                        field = c.ColumnName;
                        if (isMultiRow)
                        {
                            // Row 3 gives "003", cut to "03", so column WAGART fills cell
                            // WAGART03; a hundredth row gives "00".
                            tmpValue = "00" + rowNumber.ToString();
                            tmpValue = Right(tmpValue, 2);
                            field += tmpValue;
                        }
                        qu.Enqueue(field);
                        qu.Enqueue(c.ColumnName);
                        FillInCellbyQueue(qu, r);
                    }
                }

            }
            #endregion

            // The FORMAT entry must exist and be a string, or the cast throws. The first case
            // keeps the template header; the second and default cases each set their own centre
            // and right header text.
            String productType = (String)dicOrigion["FORMAT"];
            switch (productType)
            {
                case "产品工艺": break;
                case "中样试制":
                    {
                        exAgent.WorkSheet.PageSetup.CenterHeader = "&\"黑体\"&22中样试制工艺卡";
                        exAgent.WorkSheet.PageSetup.RightHeader = "HL-EM-B-06            ";
                        break;
                    }
                default: exAgent.WorkSheet.PageSetup.CenterHeader = "&\"黑体\"&22产品工艺卡";
                    exAgent.WorkSheet.PageSetup.RightHeader = "HL-EM-B-12            ";//HL-EM-B-06（中试）
                    break;
            }
            // Company "HLT" gets the overload that hides only row 1; every other company gets the
            // full scan of empty rows.
            if (exAgent != null)
            {
                if (this.strCompany == "HLT")
                {
                    HideNullRow();
                }

                else
                {
                    HideNullRow(this.strCompany);
                }
            }
        }

        /// <summary>
        /// Writes one warp beam block and then recurses into its sub-beams. "WS31" reads a WASTKE
        /// row and numbers the block 10+WAKPOS (WAKPOS 1 gives "11"). "BS09" reads a BASTKE row and
        /// numbers it BAKPOS (3 gives "03"). Colour notes, ends, the warp pattern and sub-beams are
        /// then looked up by the beam's article, variant and colour.
        /// </summary>
        private void FillInWarpBeam(string TkeyType, DataRow dwWarpBeam)
        {
            Queue qu;
            string WarpBeamSeries, WeaveKey, WeftKey;
            string WarpBeamArticle, WarpBeamVar, WarpBeamColor;
            string StrQuery;

            qu = new Queue();
            WarpBeamSeries = "";
            WeaveKey = "W_P";
            WeftKey = "W_R";
            WarpBeamArticle = "";
            WarpBeamVar = "";
            WarpBeamColor = "";
            // Any other type leaves these empty and queues no beam fields, yet the lookups below
            // still run with empty keys.
            WeaveKey = "";
            WeftKey = "";

            //WAKPOS、BAKPOS 决定了经纱数据的排列, 原来只考虑11宽度一个织轴, 
            if (TkeyType == "WS31")
            {
                WarpBeamSeries = dwWarpBeam["WAKPOS"].ToString();
                // A WAKPOS of 90 or more gives three digits, of which only the last two are kept,
                // so 90 gives "00".
                WarpBeamSeries = Right("00" + (10 + Convert.ToInt16(WarpBeamSeries)).ToString(), 2); ;
                WeaveKey = "W_P" + WarpBeamSeries;
                WeftKey = "W_R" + WarpBeamSeries;

                WarpBeamArticle = (dwWarpBeam["WAKKART"].ToString());
                WarpBeamVar = (dwWarpBeam["WAKKVAR"].ToString());
                // In the WS31 pass the colour is converted first, so the BSFARB and BASTKE matches
                // below compare against the converted text; the BS09 pass uses it unconverted.
                WarpBeamColor = GetGB2312Value(dwWarpBeam["WAKKFARBE"].ToString());

                qu.Enqueue("WarpBeamArticle" + WarpBeamSeries);
                qu.Enqueue("WAKKART");
                qu.Enqueue("WarpBeamVar" + WarpBeamSeries);
                qu.Enqueue("WAKKVAR");
                qu.Enqueue("WarpBeamColor" + WarpBeamSeries);
                qu.Enqueue("WAKKFARBE");
                qu.Enqueue("WeavingBeamFactor" + WarpBeamSeries);
                qu.Enqueue("WAKEAFAKTR");
                qu.Enqueue("WarpBeamPosition" + WarpBeamSeries);
                qu.Enqueue("WAKPOS");
            }

            if (TkeyType == "BS09")
            {
                WarpBeamSeries = dwWarpBeam["BAKPOS"].ToString();
                WarpBeamSeries = Right("00" + Convert.ToInt16(WarpBeamSeries).ToString().Trim(), 2);
                WeaveKey = "W_P" + WarpBeamSeries;
                WeftKey = "W_R" + WarpBeamSeries;

                WarpBeamArticle = (dwWarpBeam["BAKKART"].ToString());
                WarpBeamVar = (dwWarpBeam["BAKKVAR"].ToString());
                WarpBeamColor = (dwWarpBeam["BAKKFARBE"].ToString());

                qu.Enqueue("WarpBeamPattern" + WarpBeamSeries);
                qu.Enqueue("BAKPATT");
                qu.Enqueue("WarpBeamEnds" + WarpBeamSeries);
                qu.Enqueue("BAKKART");
                qu.Enqueue("WarpBeamWarpPattern" + WarpBeamSeries);
                qu.Enqueue("BAKKART");
                qu.Enqueue("WarpBeamArticle" + WarpBeamSeries);
                qu.Enqueue("BAKKART");
                qu.Enqueue("WarpBeamVar" + WarpBeamSeries);
                qu.Enqueue("BAKKVAR");
                qu.Enqueue("WarpBeamColor" + WarpBeamSeries);
                qu.Enqueue("BAKKFARBE");
                qu.Enqueue("WarpBeamFactor" + WarpBeamSeries);
                qu.Enqueue("BAKANZ");
                qu.Enqueue("WarpBeamPosition" + WarpBeamSeries);
                qu.Enqueue("BAKPOS");
            }
            FillInCellbyQueue(qu, dwWarpBeam);
            //Color Message
            var queBSFARB = from s in dsSource.Tables["BSFARB"].AsEnumerable()
                            where s.Field<string>("BSFKART") == WarpBeamArticle &&
                                s.Field<string>("BSFKVAR") == WarpBeamVar &&
                                s.Field<string>("BSFKFARBE") == WarpBeamColor
                            select s;
            qu.Clear();
            foreach (DataRow dwBSFARB in queBSFARB)
            {
                qu.Enqueue("BeamColorDes" + WarpBeamSeries);
                qu.Enqueue("BSFBEZ");
                FillInCellbyQueue(qu, dwBSFARB);

                StrQuery = "WarpBeamComments" + WarpBeamSeries;
                // Removes every newline and every space, including spaces between words.
                string strWarpBeamComments = dwBSFARB["COMMENTS"].ToString().Trim().Replace("\n", "").Replace(" ", "");
                exAgent.SetCellValue(StrQuery, strWarpBeamComments, true);
            }

            //accessories of WSH05 article
            DataRow dwtemp = dsSource.Tables["BHSATZ"].Rows.Count > 0 ? dsSource.Tables["BHSATZ"].Rows[0] : null;
            string WAAENBTmp = dwtemp == null ? "" : dwtemp["BHAENDBEN"].ToString().Trim();
            if (WAAENBTmp != "")
            {
                if (WAAENBTmp != WANEUB)
                {
                    if (WAAENB.Contains(WAAENBTmp + ";") == false)
                    {
                        WAAENB = WAAENB + WAAENBTmp + ";";
                    }
                }
            }

            //WSH03,WSH04 ARTICLE
            var Beams = from s in dsSource.Tables["BSSATZ"].AsEnumerable()
                        where s.Field<string>("BSKART") == WarpBeamArticle
                        select s;
            qu.Clear();
            string strBSSRFNR1 = "";
            foreach (DataRow dwBSSATZ in Beams)
            {
                if (TkeyType == "WS31")
                {
                    // Only the WS31 pass sets WarpEnds and WarpBeamEnds11, so TotalEnds uses the
                    // weaving beam's ends, not a sub-beam's from the BS09 recursion.
                    WarpEnds = Convert.ToDouble(dwBSSATZ["BSFDZ"].ToString());
                    WarpBeamEnds11 = Convert.ToInt16((dwBSSATZ["BSFDZ"].ToString()));
                }

                qu.Enqueue("WarpBeamEnds" + WarpBeamSeries);
                qu.Enqueue("BSFDZ");
                qu.Enqueue("WarpBeamPatternName" + WarpBeamSeries);
                qu.Enqueue("BSSRFNR");
                qu.Enqueue("WarpBeamBase" + WarpBeamSeries);
                qu.Enqueue("BSFAKTOR");

                FillInCellbyQueue(qu, dwBSSATZ);
                // The pattern number of the last matching BSSATZ row is kept; with no match it
                // stays empty and FillInWarpPattern looks for rows with an empty WTBSRFNR.
                strBSSRFNR1 = dwBSSATZ["BSSRFNR"].ToString(); ;
            }
            // The pattern text therefore goes to WarpBeamWarpPattern plus the series, for example
            // WarpBeamWarpPattern11, and the repeat goes to WTBSRAPP11.
            WeftKey = "WarpBeamWarpPattern" + WarpBeamSeries;
            FillInWarpPattern(WeftKey, WeaveKey, WeftKey, strBSSRFNR1, WarpBeamSeries);

            var queBASTKE = from s in dsSource.Tables["BASTKE"].AsEnumerable()
                            where s.Field<string>("BAKART") == WarpBeamArticle &&
                                s.Field<string>("BAKVAR") == WarpBeamVar &&
                                s.Field<string>("BAKFARBE") == WarpBeamColor
                            select s;
            // Each BASTKE row made from this beam is filled as a "BS09" sub-beam, which in turn
            // looks up its own sub-beams.
            foreach (DataRow dw in queBASTKE)
            {
                dwWarpBeam = dw;
                FillInWarpBeam("BS09", dwWarpBeam);
            }
        }

        /// <summary>
        /// Writes one drafting pass and its WTPASS description under a two-digit suffix from
        /// WSPPOS; for example position 2 fills WSPPASS02 and WTPBEZ02.
        /// </summary>
        private void FillInDrafting(DataRow dwWASTPASS)
        {
            Queue qu;
            string DraftNumber;
            qu = new Queue();
            string PassField = "";
            DraftNumber = "";
            PassField = dwWASTPASS["WSPPOS"].ToString();
            PassField = Right("00" + Convert.ToInt16(PassField).ToString().Trim(), 2);
            DraftNumber = dwWASTPASS["WSPPASS"].ToString();
            qu.Enqueue("WSPPASS" + PassField);
            qu.Enqueue("WSPPASS");
            FillInCellbyQueue(qu, dwWASTPASS);

            var PassDescription = from s in dsSource.Tables["WTPASS"].AsEnumerable()
                                  where s.Field<string>("WTPPASSNR") == DraftNumber
                                  select s;
            qu.Clear();
            foreach (DataRow dwWTPASS in PassDescription)
            {
                qu.Enqueue("WTPBEZ" + PassField);
                qu.Enqueue("WTPBEZ");
                FillInCellbyQueue(qu, dwWTPASS);
            }
        }

        /// <summary>
        /// Reads every WTSAER row for BeamPattern into a 100-row grid of thread counts and a 4-row
        /// grid of repeats. Each column is one of the 100 steps. It writes the CAD key, comment and
        /// first nine end counts per row, then the pattern text and the last row's repeat. A
        /// missing column throws and is logged, and then no pattern text is written.
        /// </summary>
        private void FillInWarpPattern(string PatternField, string PatternPre, string RepeatePre, string BeamPattern, string beamPos)
        {
            string fieldCell, strKeyWord, strColorRepeats, strPatt;
            string strHol, strJ;
            strPatt = "";
            strKeyWord = "";
            strColorRepeats = "";
            strHol = "";
            strJ = "";
            int JBegin;
            JBegin = 1;
            Dictionary<string, string> PatternQuery = PatternMatrix(22, 40, true);
            Array aryWRWR = Array.CreateInstance(typeof(Int32), 4, 698);
            Array ary = Array.CreateInstance(typeof(Int32), 100, 698);
            string WTSSRAPP = "";
            Queue aryWRWRQueue = new Queue();
            try
            {
                // The clone holds a copy of each matching row, but the cell values below are read
                // from the original rows.
                DataTable WTSAERTableService = dsSource.Tables["WTSAER"].Clone();
                var Beams = from s in dsSource.Tables["WTSAER"].AsEnumerable()
                            where s.Field<string>("WTBSRFNR") == BeamPattern
                            select s;

                foreach (DataRow dwWTSAER in Beams)
                {
                    WTSSRAPP = dwWTSAER["WTBSRAPP"].ToString();
                    DataRow dr = WTSAERTableService.Rows.Add();
                    dr.ItemArray = dwWTSAER.ItemArray;

                    WTSAERTableService.AcceptChanges();

                    aryWRWRQueue.Clear();
                    aryWRWRQueue.Enqueue("WarpBeamCADKEY" + beamPos);
                    aryWRWRQueue.Enqueue("WTBCADKEY1");
                    FillInCellbyQueue(aryWRWRQueue, dwWTSAER);
                    fieldCell = "WARPPATCOM" + beamPos;
                    strColorRepeats = dwWTSAER["COMMENTCN"].ToString().Trim();
                    exAgent.SetCellValue(fieldCell, strColorRepeats, true);

                    for (int h = 1; h <= 100; h++)
                    {
                        // Only steps 1–9 write end counts, to WarpYarnEnds01 to WarpYarnEnds09; a
                        // value of "0" leaves the cell untouched.
                        if (h < 10)
                        {
                            string strWTBGARN = "WTBGARN" + h.ToString();
                            string strWTBFDZ = "WTBFDZ" + h.ToString();
                            string strKeyWordWTBFDZ = "WarpYarnEnds" + Right("00" + h.ToString(), 2);
                            string strTmp = dwWTSAER[strWTBFDZ].ToString().Trim();
                            if (strTmp != "0")
                            {
                                exAgent.SetCellValue(strKeyWordWTBFDZ, dwWTSAER[strWTBFDZ].ToString(), true);
                            }
                        }
                        string WTBFNRstring = "WTBFNR" + h.ToString();
                        string WTBANZFAEstring = "WTBANZFAE" + h.ToString();
                        // WTBFNR is a 1-based row number up to 100; 0 becomes −1 and skips the
                        // store below.
                        int HolenPosition = Convert.ToInt16(dwWTSAER[WTBFNRstring].ToString()) - 1;
                        int HolenPatternInt = Convert.ToInt16(dwWTSAER[WTBANZFAEstring].ToString());

                        JBegin = (h - 1);
                        strHol = Right("00" + (HolenPosition + 1).ToString(), 2);
                        strJ = Right("000" + (JBegin + 1).ToString(), 3);
                        fieldCell = PatternPre + strHol + strJ;

                        if (HolenPosition > -1 && JBegin > -1)
                        {
                            ary.SetValue(HolenPatternInt, HolenPosition, JBegin);
                        }
                        strKeyWord = Right(strPatt, 4);

                        int j = h - 1;
                        int StrWTSSR = 0;

                        for (int n = 1; n < 5; n++)
                        {
                            // Step h and repeat n name the column by plain concatenation: h=10,
                            // n=1 reads WTBWDHFAKT101.
                            string strWTBWDHFAKT = "WTBWDHFAKT" + h.ToString() + n.ToString();
                            StrWTSSR = Convert.ToInt16(dwWTSAER[strWTBWDHFAKT].ToString());

                            aryWRWR.SetValue(StrWTSSR, n - 1, j);

                            strHol = Right("00" + n.ToString(), 2);
                            strJ = Right("000" + (j + 1).ToString(), 3);
                            strKeyWord = strHol + strJ;
                            fieldCell = RepeatePre + strKeyWord;

                            strColorRepeats = StrWTSSR.ToString();
                            if (StrWTSSR == 0)
                            {
                                strColorRepeats = "";
                            }
                        }
                    }
                }

                // Several matching rows share the same grid columns, so the text reflects the last
                // row written to each column.
                strKeyWord = BuildPatternString(aryWRWR, ary, "WTSAER");
                strKeyWord = strKeyWord.Replace("+", "");

                strPatt = PatternField;
                exAgent.SetCellValue(strPatt, strKeyWord, true);

                // The repeat cell takes the last two characters of PatternField, which is how the
                // beam series is carried over.
                strPatt = "WTBSRAPP" + Right(PatternField, 2);
                exAgent.SetCellValue(strPatt, WTSSRAPP, true);
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
        }

        /// <summary>
        /// Opens the fixed template and adds a sheet named after the joined article keys. It fills
        /// and saves the sheet, then copies the saved file to the sub folder/year/ArticleNum.xls
        /// path beside the template, replacing an existing file there. On error the workbook is
        /// closed, and the file name is returned, empty if the sheet was never created.
        /// </summary>
        private string CreateFile(string sheetname, string year,string localexcel)
        {
            string filename = "";
            try
            {
                string strSQLPath = "intex4htl";
                string TemplateFile = "Standard";
                strExcelFile = "HLT" + "\\" + "HLTStandard.xls";

                string TemplateFileFullName = "C:\\intex.w\\Report\\HLT\\HLTStandard.xls";

                sheetname = m_Base.Convert8859P1ToGB2312(ArticleNum + "_" + ArticleVar + "_" + ArticleColor + "_" + ArticleFin);
                exAgent.Open(TemplateFileFullName);
                exAgent.Company = this.strCompany;
                exAgent.strExcelFile = this.strExcelFile;

                string pathname = "工艺单" + "\\" + year + "\\" + this.ArticleNum + ".xls";
                // The target path is the workbook path with the template part replaced; if that
                // part does not appear, path stays equal to the workbook path.
                string path = exAgent.FileName.Replace(strExcelFile, pathname);
                // The previous file for the same article number is deleted before the new sheet is
                // created.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                exAgent.CreateNewSheet(pathname, TemplateFile, sheetname, strSQLPath,localexcel);

                filename = exAgent.FileName;

                exAgent.SetCurrentSheet(1);
                FillInExcelData(sheetname);

                exAgent.Save("");

                exAgent.Close();

                // The copy only happens when the saved workbook is a different file from the
                // target.
                if (filename != path)
                {
                    File.Copy(filename, path,true);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
                exAgent.Close();
            }
            return filename;
        }

        /// <summary>
        /// Builds the workbook and returns its file name, or an empty string when building fails.
        /// sub and year come from WriteExcelReport; only year reaches CreateFile.
        /// </summary>
        private string FTPShareFile(string sub, string year, string fileType)
        {
            string LocalExcelFile = ""; //本地Excel文件
            string filename = "";
            try
            {
                filename = CreateFile(ArticleNum, year,LocalExcelFile);
                LocalExcelFile = filename;
                // The file name goes to EXCEL.EXE unquoted as its command-line argument.
                if (fileType == "OpenExcel")
                    Process.Start("EXCEL.EXE", LocalExcelFile);
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }
            finally
            {
            }
            return LocalExcelFile;
        }
    }
}
