/*
 * Reads the connection string and switches from configuration on each access. The switches use
 * Convert.ToBoolean, so a missing key gives false and any text other than true or false, in any
 * case, throws.
 */
using System;
using System.Configuration;

namespace FT.GenericBL
{
    public class GenericConfigManager
    {
        /// <summary>
        /// Throws NullReferenceException when the connection string entry is absent.
        /// </summary>
        public static string WEBADMIN_CONN_STRING { get { return ConfigurationManager.ConnectionStrings["WEBADMIN_CONN_STRING"].ConnectionString; } }
        public static bool IS_SSO_ENABLED { get { return Convert.ToBoolean(ConfigurationManager.AppSettings["IS_SSO_ENABLED"]); } }
        public static string SSO_HOST_IP_ADDRESS { get { return ConfigurationManager.AppSettings["SSO_HOST_IP_ADDRESS"]; } }
        public static bool IS_SSO_UPDATE_FROM_WEBADMIN { get { return Convert.ToBoolean(ConfigurationManager.AppSettings["IS_SSO_UPDATE_FROM_WEBADMIN"]); } }
        public static bool EXCEPTION_STACKTRACE_STATUS { get { return Convert.ToBoolean(ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]); } }
    }
}
