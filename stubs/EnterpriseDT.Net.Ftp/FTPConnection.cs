// Stand-in for edtFTPnet's FTPConnection, which no registry here serves. It holds only the members
// that EventCal.upload calls and hands the FTP work to FluentFTP on the standard port.
using System.IO;

using FluentFTP;

namespace EnterpriseDT.Net.Ftp
{
    public class FTPConnection
    {
        private FtpClient _client = null;

        public string ServerAddress { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public void Connect()
        {
            _client = new FtpClient(ServerAddress, UserName, Password);
            _client.Connect();
        }

        public void ChangeWorkingDirectory(string dir)
        {
            _client.SetWorkingDirectory(dir);
        }

        public void UploadFile(string localPath, string remoteFile)
        {
            if (_client.UploadFile(localPath, remoteFile, FtpRemoteExists.Overwrite) == FtpStatus.Failed)
            {
                throw new IOException(string.Format("Upload of '{0}' as '{1}' failed.", localPath, remoteFile));
            }
        }

        public void Close()
        {
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
        }
    }
}
