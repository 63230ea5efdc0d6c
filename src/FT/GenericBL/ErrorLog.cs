/*
 * Logs an exception through LogWriter, writing either the full ToString with stack trace or only
 * Message.
 */
using System;

namespace FT.GenericBL
{
    public class ErrorLog
    {
        public static void WriteLog(string strPage, string strMethod, bool bStackTrace, Exception ex)
        {
            FT.LogWriter.WriteLog(strPage, strMethod, bStackTrace ? ex.ToString() : ex.Message);
        }
    }
}
