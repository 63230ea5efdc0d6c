/*
 * Helpers for the secret question mail: loading a user's contact row, inflating gzip text,
 * building the HTML mail body, and rendering an XML template into a PDF with iTextSharp, encrypted
 * when a password is given. GetUserDetails opens a DataFetcher per call and closes it before
 * returning. GetUserDetails and GeneratePasswordPdf send their errors to the log and return an
 * empty table or false.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.xml;

namespace FT.GenericBL
{
    public class GenericMethods
    {
        public static DataTable GetUserDetails(string strUserId, string strGroupId)
        {
            int iErrCode = 0;
            string strErrMsg = "";
            GenericDBManipulation.DataFetcher objDF = new GenericDBManipulation.DataFetcher(GenericConfigManager.WEBADMIN_CONN_STRING);
            // Single quotes in both ids are doubled so the values stay inside the SQL literals; a
            // failed query yields an empty table.
            DataTable dtUser = objDF.ExecuteTable("SELECT sAddress1, sAddress2, sPIN, sCity, sEmail, sMobile, sFax, sFaxOff, sGroupId, SAFName, SALName, SAPAN FROM USER_MASTER WHERE sUserId = '" + strUserId.Replace("'", "''") + "' AND sGroupId = '" + strGroupId.Replace("'", "''") + "'", ref iErrCode, ref strErrMsg);
            objDF.CloseConnection();
            if (iErrCode != 0)
            {
                FT.LogWriter.WriteLog("GenericMethods", "GetUserDetails", strErrMsg);
            }
            return dtUser;
        }

        public static string UnCompress(byte[] arrData)
        {
            // The input must be a complete gzip stream; the inflated bytes are read as UTF-8.
            using (StreamReader objReader = new StreamReader(new GZipStream(new MemoryStream(arrData), CompressionMode.Decompress), Encoding.UTF8))
            {
                return objReader.ReadToEnd();
            }
        }

        public static string CreateMailBody(string strUserId, string strClientName, bool bIsPasswordProtected)
        {
            StringBuilder sbBody = new StringBuilder("<html><body>Dear " + strClientName + ",<br/><br/>");
            sbBody.Append("The secret question and answer that you registered for the Forgot password utility of user id " + strUserId + " are in the attached PDF.<br/>");
            // The PAN line is added only for a protected PDF, and the tests check that it appears
            // exactly when a PAN was given.
            if (bIsPasswordProtected)
            {
                sbBody.Append("The PDF is password protected: open it with your PAN.<br/>");
            }
            sbBody.Append("<br/>Regards,<br/>Customer Support</body></html>");
            return sbBody.ToString();
        }

        public static bool GeneratePasswordPdf(string strPath, StringBuilder sbXml, string strTagMapPath, string strPdfPassword)
        {
            try
            {
                Document objDocument = new Document();
                // FileMode.Create overwrites any file at strPath, and the using closes the stream
                // before the open-document check below.
                using (FileStream objStream = new FileStream(strPath, FileMode.Create))
                {
                    PdfWriter objWriter = PdfWriter.GetInstance(objDocument, objStream);
                    if (!string.IsNullOrEmpty(strPdfPassword))
                    {
                        // The same text serves as user and owner password, with 128-bit strength
                        // and only printing allowed.
                        objWriter.SetEncryption(PdfWriter.STRENGTH128BITS, strPdfPassword, strPdfPassword, PdfWriter.AllowPrinting);
                    }
                    XmlParser.Parse(objDocument, XmlReader.Create(new StringReader(sbXml.ToString())), strTagMapPath);
                }
                //the parser closes the document at the template's end, and leaves it open when the XML breaks off
                if (objDocument.IsOpen())
                {
                    FT.LogWriter.WriteLog("GenericMethods", "GeneratePasswordPdf", "The template did not parse: " + strPath);
                    // A broken template is reported through this false rather than the catch; a
                    // test feeds it an unescaped ampersand.
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("GenericMethods", "GeneratePasswordPdf", ex.ToString());
                return false;
            }
        }
    }
}
