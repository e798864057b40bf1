/*
 * Gives each test class its own database file in the temp folder and hands out its proxy and
 * connection. Connect attaches both to any loader before use, and Dispose removes the file when
 * the class is done.
 */
using System;
using System.Data.OracleClient;
using System.IO;

namespace WPFExcelReport.Tests
{
    /// <summary>A fresh copy of the sample database behind the stand-in server, for one test class.</summary>
    public class SampleDatabase : IDisposable
    {
        public SampleDatabase()
        {
            // A GUID in the name keeps files from classes that run at the same time apart.
            File = Path.Combine(Path.GetTempPath(), "intex-" + Guid.NewGuid().ToString("N") + ".db");
            Proxy = IntexReptServBLClient.CreateDatabase(File);
        }

        public string File { get; }
        public IntexReptServBLClient Proxy { get; }
        public OracleConnection OracleDB { get; } = new OracleConnection();

        /// <summary>
        /// The same object is returned, so a loader can be made and connected in one expression.
        /// </summary>
        public T Connect<T>(T data) where T : BaseFunction
        {
            data.OracleDB = OracleDB;
            data.proxy = Proxy;
            return data;
        }

        /// <summary>
        /// The full System.IO name is needed because the File property hides the File class.
        /// </summary>
        public void Dispose() => System.IO.File.Delete(File);
    }
}
