/*
 * Appends one timestamped line per call to a per-day file named yyyyMMdd.log in App_Data under the
 * application base folder, creating that folder first.
 */
using System;
using System.IO;

namespace FT
{
    public class LogWriter
    {
        public static void WriteLog(string strPage, string strMethod, string strText)
        {
            string strFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            Directory.CreateDirectory(strFolder);
            File.AppendAllText(Path.Combine(strFolder, DateTime.Now.ToString("yyyyMMdd") + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strPage + " " + strMethod + ": " + strText + Environment.NewLine);
        }
    }
}
