/*
 * Picks a device-specific stylesheet from the request's user agent: a "Mobi" token means mobile,
 * and an iPad or a non-mobile Android agent means tablet.
 */
using System.Web;

namespace FT
{
    public class Utility
    {
        private static string UserAgent
        {
            get { return HttpContext.Current.Request.UserAgent ?? ""; }
        }

        public static bool IsMobileDevice()
        {
            return UserAgent.Contains("Mobi");
        }

        public static bool IsTabletDevice()
        {
            return UserAgent.Contains("iPad") || (UserAgent.Contains("Android") && !IsMobileDevice());
        }

        public static string IncludeCSS(string strName)
        {
            string strDevice = IsMobileDevice() ? "_Mobile" : IsTabletDevice() ? "_Tablet" : "";
            // For example, "styles" gives ../CSS/styles_Mobile.css on a phone and
            // ../CSS/styles.css on a desktop.
            return "<link href=\"../CSS/" + strName + strDevice + ".css\" rel=\"stylesheet\" type=\"text/css\" />";
        }
    }
}
