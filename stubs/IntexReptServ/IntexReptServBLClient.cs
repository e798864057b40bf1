// Stand-in for the report server and its generated client (IntexReptServBLClient). The real server runs
// the module's Oracle commands; this one runs them on a SQLite database file, attached a second time as
// INTEX so that both INTEX.WASTAMM and WASTAMM resolve. The setting "IntexDatabase" (application
// settings, else the environment variable INTEX_DB) names the file; CreateDatabase lays out schema.sql
// and sample.sql, which lie beside this assembly.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

public class IntexReptServBLClient
{
    public IntexReptServBLClient()
        : this(ConfigurationManager.AppSettings["IntexDatabase"] ?? Environment.GetEnvironmentVariable("INTEX_DB"))
    {
    }

    public IntexReptServBLClient(string databaseFile)
    {
        if (string.IsNullOrEmpty(databaseFile))
            throw new ArgumentException("No database file: set IntexDatabase or INTEX_DB.");
        DatabaseFile = databaseFile;
    }

    public string DatabaseFile { get; }

    /// <summary>Makes a new database file with the schema and the sample data.</summary>
    public static IntexReptServBLClient CreateDatabase(string databaseFile)
    {
        if (File.Exists(databaseFile)) File.Delete(databaseFile);
        string folder = Path.GetDirectoryName(new Uri(typeof(IntexReptServBLClient).Assembly.CodeBase).LocalPath);
        var client = new IntexReptServBLClient(databaseFile);
        using (var connection = client.Open())
        {
            foreach (string script in new[] { "schema.sql", "sample.sql" })
            {
                using (var command = new SqliteCommand(File.ReadAllText(Path.Combine(folder, script)), connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
        return client;
    }

    private SqliteConnection Open()
    {
        var connection = new SqliteConnection("Data Source=" + DatabaseFile + ";Version=3");
        connection.Open();
        using (var attach = new SqliteCommand("ATTACH DATABASE :file AS INTEX", connection))
        {
            attach.Parameters.Add(new SqliteParameter(":file", DatabaseFile));
            attach.ExecuteNonQuery();
        }
        return connection;
    }

    /// <summary>
    /// Runs one command with its named values. A SELECT gives its rows as one table; any other
    /// statement runs and gives an empty set.
    /// </summary>
    public DataSet RunCommand(string commandText, IDictionary<string, object> parameters)
    {
        var result = new DataSet();
        string sql = Regex.Replace(commandText, @"\bRowNum\s*<\s*1\b", "1=0", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @":\s+([A-Za-z_]\w*)", ":$1");
        using (var connection = Open())
        using (var command = new SqliteCommand(sql, connection))
        {
            foreach (var parameter in parameters)
                command.Parameters.Add(new SqliteParameter(":" + parameter.Key, parameter.Value ?? DBNull.Value));
            using (var adapter = new SqliteDataAdapter(command))
            {
                adapter.Fill(result);
            }
        }
        return result;
    }
}
