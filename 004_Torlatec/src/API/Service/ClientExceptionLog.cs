using System;
using System.IO;
using System.Text;

namespace Torlatec.API.Service
{
    /// <summary>
    /// Writes exception reports to a local folder instead of the server (Session.ReportException
    /// uses it when the user variable TorlatecLogs names the folder). Each report is appended to
    /// ClientExceptions.log there.
    /// </summary>
    public static class ClientExceptionLog
    {
        public static string LogPath;
        static readonly object lockObj = new object();

        public static void log(string Comment, string Message, string StackTrace, string LoginId, int UserId, int CompanyId, int ServerVersion)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} Login: {1} User: {2} Company: {3} Server version: {4}", DateTime.Now, LoginId, UserId, CompanyId, ServerVersion).AppendLine();
            if (Comment != null)
                sb.AppendLine(Comment);
            if (Message != null)
                sb.AppendLine(Message);
            if (StackTrace != null)
                sb.AppendLine(StackTrace);
            sb.AppendLine();
            lock (lockObj)
            {
                Directory.CreateDirectory(LogPath);
                File.AppendAllText(LogPath + "ClientExceptions.log", sb.ToString());
            }
        }
    }
}
