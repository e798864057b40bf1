// Stand-in for the document shell's WPF parts (DocumentBase, LongOperation, FilteringDataGrid): what the
// screen derives from and calls, so that its XAML compiles. WPF builds here but does not run.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReflectionStudio.Components.UserControls
{
    public class DocumentBase : UserControl
    {
        public ReflectionStudio.Core.FTPClient.FTPClient ftpClient;
        protected Dictionary<string, object> dicGlobalParameter;

        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
            dicGlobalParameter = dicParamater;
        }

        /// <summary>Makes the FTP client from the site, port and user the shell gave (blank when it gave none).</summary>
        public void SetUpFtp()
        {
            object site = "", port = 21, user = "";
            dicGlobalParameter?.TryGetValue("FtpSite", out site);
            dicGlobalParameter?.TryGetValue("FtpPort", out port);
            dicGlobalParameter?.TryGetValue("FtpUser", out user);
            ftpClient = new ReflectionStudio.Core.FTPClient.FTPClient(site?.ToString() ?? "", Convert.ToInt32(port ?? 21), user?.ToString() ?? "", "");
        }

        /// <summary>Connects and logs in with what the user typed; a refusal throws.</summary>
        public void CheckFtp(string site, string port, string user, PasswordBox password, bool isAdmin, string root)
        {
            ftpClient = new ReflectionStudio.Core.FTPClient.FTPClient(site, Convert.ToInt32(port), user, password.Password);
            ftpClient.Open();
            ftpClient.Login();
            if (dicGlobalParameter != null)
            {
                dicGlobalParameter["FtpSite"] = site;
                dicGlobalParameter["FtpPort"] = port;
                dicGlobalParameter["FtpUser"] = user;
                dicGlobalParameter["IsFtpAdmin"] = isAdmin;
            }
        }
    }
}

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>Shows a wait cursor over the element until disposed.</summary>
    public class LongOperation : IDisposable
    {
        private readonly FrameworkElement element;

        public LongOperation(FrameworkElement element, string text)
        {
            this.element = element;
            element.Cursor = Cursors.Wait;
            ReflectionStudio.Core.Events.Tracer.Speak(text);
        }

        public void Dispose() => element.Cursor = null;
    }
}

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid
    {
    }
}
