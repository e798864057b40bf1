/*
 * Checks FinishMasterData.LogIn against the sample user table: the right password gives that
 * user's HRSTAMM row, a wrong one an empty table.
 */
using System.Data;
using System.Linq;
using System.Security;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class BaseFunctionTests : IClassFixture<SampleDatabase>
    {
        private readonly SampleDatabase db;

        public BaseFunctionTests(SampleDatabase db) => this.db = db;

        private static SecureString Password(string text)
        {
            // LogIn takes the password as a SecureString, so the text is appended one character at
            // a time.
            var password = new SecureString();
            foreach (char c in text) password.AppendChar(c);
            return password;
        }

        [Fact]
        public void LogInGivesTheUsersRowOnlyWithTheRightPassword()
        {
            var data = db.Connect(new FinishMasterData());
            DataTable right = data.LogIn("00", "USER1   ", Password("pw1")).Tables["HRSTAMM"];
            Assert.Equal("V", right.Rows.Cast<DataRow>().Single()["HRSPRKZ"].ToString());
            // A wrong password must give an empty table, not a null set or an exception.
            Assert.Empty(data.LogIn("00", "USER1   ", Password("wrong")).Tables["HRSTAMM"].Rows);
        }
    }
}
