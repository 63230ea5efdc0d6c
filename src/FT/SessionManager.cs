/*
 * Reads the User the login stored in session; null before login.
 */
using System.Web;

namespace FT
{
    public class SessionManager
    {
        public static FT.TradingBL.User GetLoggedinUser
        {
            get { return (FT.TradingBL.User)HttpContext.Current.Session["LoggedinUser"]; }
        }
    }
}
