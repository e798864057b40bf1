// Does what the document shell does for the process-sheet screen: a window holding ArticleTechnic,
// the dictionary the shell hands over (connection, report server, company, Excel template), SetUp.
// The report server is the stand-in on the database file named by INTEX_DB, else intex.db, which
// is made from the sample when missing. Usage: WpfExample [company] (ZENVAREL asks for MANDANT and password).
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.IO;
using System.Windows;
using WPFExcelReport;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string database = Environment.GetEnvironmentVariable("INTEX_DB") ?? "intex.db";
        var screen = new ArticleTechnic();
        screen.SetUp(new Dictionary<string, object>
        {
            ["OracleDB"] = new OracleConnection(),
            ["proxy"] = File.Exists(database) ? new IntexReptServBLClient(database) : IntexReptServBLClient.CreateDatabase(database),
            ["Company"] = args.Length > 0 ? args[0] : "ZENVAREL",
            ["ExcelFile"] = "HLT\\HLTStandard.xls",
        });
        new Application().Run(new Window { Title = "工艺报表", Content = screen, Width = 1100, Height = 700 });
    }
}
