/*
 * Exposes application settings; each property reads its appSettings entry anew on every access,
 * and nothing is cached here, so a missing key comes back as null for the text properties.
 */
using System;
using System.Configuration;

namespace FT.GenericBL
{
    public class ConfigManager
    {
        /// <summary>
        /// Convert.ToInt32 gives 0 when the key is missing and throws FormatException when the text
        /// is not a number.
        /// </summary>
        public static int PASSWORD_LENGTH { get { return Convert.ToInt32(ConfigurationManager.AppSettings["PASSWORD_LENGTH"]); } }
        public static string SECRETQA_PDF_TEMPLATE_PATH { get { return ConfigurationManager.AppSettings["SECRETQA_PDF_TEMPLATE_PATH"]; } }
        public static string SECRETQA_PDF_TEMPLATE_TAGMAP_PATH { get { return ConfigurationManager.AppSettings["SECRETQA_PDF_TEMPLATE_TAGMAP_PATH"]; } }
        public static string FORGOTPWD_MAIL_ATTACHMENT_PATH { get { return ConfigurationManager.AppSettings["FORGOTPWD_MAIL_ATTACHMENT_PATH"]; } }
        /// <summary>
        /// Returned as raw text; the tests switch its Web.config value between ON and OFF.
        /// </summary>
        public static string PDF_PASSWORD_PROTECTION { get { return ConfigurationManager.AppSettings["PDF_PASSWORD_PROTECTION"]; } }
        public static string XPLAZA_ACTIVE_STATUS { get { return ConfigurationManager.AppSettings["XPLAZA_ACTIVE_STATUS"]; } }
        public static string FORGORPWD_FROM_MAILADDR { get { return ConfigurationManager.AppSettings["FORGORPWD_FROM_MAILADDR"]; } }
        public static string FORGOTPWD_MAIL_SUBJECT { get { return ConfigurationManager.AppSettings["FORGOTPWD_MAIL_SUBJECT"]; } }
    }
}
