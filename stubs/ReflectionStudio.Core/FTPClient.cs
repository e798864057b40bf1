// Stand-in for the document shell's ReflectionStudio.Core FTP client: real FTP through the framework's
// FtpWebRequest, with only the members this module calls.
using System;
using System.IO;
using System.Net;

namespace ReflectionStudio.Core.FTPClient
{
    public class FTPClient
    {
        public FTPClient(string site, int port, string user, string password)
        {
            Site = site; Port = port; User = user; Password = password;
        }

        public string Site { get; }
        public int Port { get; }
        public string User { get; }
        public string Password { get; }
        public bool IsConnected { get; private set; }

        private FtpWebRequest Request(string path, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(new UriBuilder("ftp", Site, Port, path.StartsWith("/") ? path : "/" + path).Uri);
            request.Method = method;
            request.Credentials = new NetworkCredential(User, Password);
            request.UsePassive = true;
            request.KeepAlive = false;
            return request;
        }

        private void Run(string path, string method)
        {
            using (Request(path, method).GetResponse()) { }
        }

        public void Open() => IsConnected = true;

        /// <summary>Checks the credentials against the server; a refusal throws WebException.</summary>
        public void Login() => Run("/", WebRequestMethods.Ftp.PrintWorkingDirectory);

        public void Close() => IsConnected = false;

        public bool DirectoryExists(string dir)
        {
            try
            {
                Run(dir.TrimEnd('/') + "/", WebRequestMethods.Ftp.ListDirectory);
                return true;
            }
            catch (WebException ex) when (ex.Response is FtpWebResponse response && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return false;
            }
        }

        public void CreateDirectory(string dir) => Run(dir, WebRequestMethods.Ftp.MakeDirectory);

        public void PutFile(string localFile, string remoteFile)
        {
            var request = Request(remoteFile, WebRequestMethods.Ftp.UploadFile);
            using (var source = File.OpenRead(localFile))
            using (var target = request.GetRequestStream())
            {
                source.CopyTo(target);
            }
            using (request.GetResponse()) { }
        }
    }
}
