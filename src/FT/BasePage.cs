/*
 * Page base classes sharing JSFolder, the relative path to script files.
 */
namespace FT
{
    public class BasePage : System.Web.UI.Page
    {
        public const string JSFolder = "../JS/";
    }
}

namespace FT.EndUserDetails
{
    public class BasePage : FT.BasePage
    {
    }
}
