// The library example: opens a fresh copy of the sample database through the stand-in report server,
// lists the articles a user sees, loads one article's technical data and writes its process sheet.
//   mono ConsoleExample.exe [user] [article] [colour] [finish] [company] [format]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using WPFExcelReport;

internal static class Program
{
    private static int Main(string[] args)
    {
        string[] a = { "USER1", "HL1001", "RED", "F01", "HLT", "产品工艺" };
        Array.Copy(args, a, Math.Min(args.Length, a.Length));
        string user = a[0], article = a[1], colour = a[2], finish = a[3];

        string database = Path.Combine(Path.GetTempPath(), "intex-example.db");
        IntexReptServBLClient proxy = IntexReptServBLClient.CreateDatabase(database);
        var oracleDB = new OracleConnection();

        // the articles the user sees
        var finishData = new FinishMasterData { OracleDB = oracleDB, proxy = proxy, UserID = user };
        DataRow chosen = null;
        foreach (DataRow row in finishData.LoadWAASTAMM(user).Tables["ARTICLE"].Rows)
        {
            Console.WriteLine("{0} {1} {2}", row["ArtNum"].ToString().Trim(), row["ArtVar"], finishData.GetGB2312Value(row, "ArtDes").Trim());
            if (row["ArtNum"].ToString().Trim() == article) chosen = row;
        }
        if (chosen == null)
        {
            Console.Error.WriteLine(article + " is not among " + user + "'s articles.");
            return 1;
        }

        // its technical data, then its yarns and patterns as the screen reads them
        var key = new DataTable();
        foreach (string c in "WAART WAVAR WAFZUSATZ WAFART WAFVAR BSFKART BSFKVAR BSFKFARBE".Split(' ')) key.Columns.Add(c);
        DataSet set = new ARTICLEMASTERData(oracleDB, proxy).GetData(key.Rows.Add(article, chosen["ArtVar"], colour), colour, finish);
        set = AddYarns(set, oracleDB, proxy);
        set = AddPatterns(set, oracleDB, proxy);

        // the template under the name the report opens (a plain file name in the working folder here)
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HLT", "HLTStandard.xls"), @"C:\intex.w\Report\HLT\HLTStandard.xls", true);
        var dic = new Dictionary<string, object>
        {
            ["OracleDB"] = oracleDB, ["proxy"] = proxy, ["ArticleNum"] = article, ["ArticleVar"] = chosen["ArtVar"],
            ["ArticleColor"] = colour, ["ArticleFin"] = finish, ["Company"] = a[4], ["ExcelFile"] = @"HLT\HLTStandard.xls", ["FORMAT"] = a[5],
        };
        var report = new GreigeMasterReport(dic) { dsSource = set, exAgent = new FinishMasterData(dic).exAgent };
        report.WriteExcelReport("DirectPrint");
        string written = Path.GetFullPath(@"C:\intex.w\Report\工艺单\" + DateTime.Now.Year + @"\" + article + ".xls");
        Console.WriteLine(File.Exists(written) ? "Written: " + written : "Not written (see the errors above).");
        File.Delete(database);
        return File.Exists(written) ? 0 : 1;
    }

    /// <summary>GSDAT, GSCOLOR and GASTGA of every yarn the beams, the weft and the twists name.</summary>
    private static DataSet AddYarns(DataSet set, OracleConnection oracleDB, IntexReptServBLClient proxy)
    {
        var yarn = new YarnMasterData { OracleDB = oracleDB, proxy = proxy };
        set = yarn.LoadTableStructure(set);
        var uses = new[] { ("WASTGA", "WAGG"), ("BASTGA", "BAGG"), ("GASTGA", "GAGG") };
        for (bool added = true; added;)
        {
            added = false;
            foreach (var use in uses)
                foreach (DataRow row in set.Tables[use.Item1].Select())
                {
                    string art = row[use.Item2 + "ART"].ToString(), var = row[use.Item2 + "VAR"].ToString();
                    if (yarn.YarnExist(set.Tables["GSDAT"], art, var)) continue;
                    // YarnMasterData.GetYarnMaster names WPF's MessageBox and cannot run under Mono:
                    // its SELECT is made here, scaled as its comment says (GSGARNNR, GSRECHNR / 100).
                    OracleCommand command = oracleDB.CreateCommand();
                    command.CommandText = "SELECT GSART, GSVAR, GSMAT, GSNUMART, GSGARNNR, GSFACH, GSRECHNUM, GSRECHNR, GSGARNBEZ FROM INTEX.GSDAT WHERE GSART=:ArticleNum AND GSVAR=:ArticleVar";
                    command.Parameters.Add("ArticleNum", OracleType.NVarChar).Value = art;
                    command.Parameters.Add("ArticleVar", OracleType.NVarChar).Value = var;
                    DataTable gsdat = yarn.Connect2Proxy(command).Tables[0];
                    gsdat.TableName = "GSDAT";
                    yarn.DivideBy100(gsdat, new Queue(new[] { "GSGARNNR", "GSRECHNR" }));
                    set = yarn.ImportDataTable(set, gsdat);
                    DataRow colour = set.Tables["GSCOLOR"].Clone().Rows.Add();
                    colour["GSCART"] = art;
                    colour["GSCVAR"] = var;
                    set = yarn.GetYarnColorWay(set, colour);
                    if (!yarn.YarnExist(set.Tables["GASTGA"], art, var)) set = yarn.GetYarnBOM(set, colour);
                    added |= gsdat.Rows.Count > 0;
                }
        }
        return set;
    }

    /// <summary>The warp and weft patterns, selvages, weave, denting and drafts the set names, as ArticleTechnic.GetData reads them.</summary>
    private static DataSet AddPatterns(DataSet set, OracleConnection oracleDB, IntexReptServBLClient proxy)
    {
        var pattern = new PatternMasterData { OracleDB = oracleDB, proxy = proxy };
        set = pattern.LoadTableStructure(set);
        var keys = new[]
        {
            ("BSSATZ", "BSSRFNR", "WTSAER", "WarpPattern", "WTBSRFNR"), ("WASTKE", "WAKLLEIST", "WTLEIST", "SelvageLeftPattern", "WTLLEIST"),
            ("WASTKE", "WAKRLEIST", "WTLEIST", "SelvageRightPattern", "WTLLEIST"), ("WASTAMM", "WABIND", "SDDAT", "WeaveRepeat", "SDKEY"),
            ("WASTAMM", "WAEINZNR", "WTEINZ", "Denting", "WTEEINZNR"), ("WTGEW", "WTGSFLG", "WTSCHUSS", "WeftPattern", "WTSSFLGNR"),
            ("WASTPASS", "WSPPASS", "WTPASS", "DraftingNumber", "WTPPASSNR"),
        };
        var dt = new DataTable("Pattern");
        foreach (string c in new[] { "PatternTable", "PatternType", "PatternKeyName", "PatternKey" }) dt.Columns.Add(c);
        foreach (var k in keys)
            foreach (DataRow row in set.Tables[k.Item1].Rows)
                dt.Rows.Add(k.Item3, k.Item4, k.Item5, row[k.Item2].ToString().Trim());
        foreach (DataRow dr in dt.Rows)
            set = pattern.BuildPatternMasterData(set, dr);
        return set;
    }
}
