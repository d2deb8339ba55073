using System;
using System.IO;

namespace Fendavex.EmailFile
{
    public static class SimpleLog
    {
        /// <summary>
        /// The log file, Fendavex.EmailFile.log in the user's temp folder.
        /// </summary>
        private static readonly string LogFilePath = Path.Combine(Path.GetTempPath(), "Fendavex.EmailFile.log");

        public static void Log(string message)
        {
            File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
