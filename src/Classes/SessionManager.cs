using System.Web;
using FT.TradingTypes;

namespace FT.BaseManager
{
    public static class SessionManager
    {
        /// <summary>
        /// The user that the sign-in put into this session.
        /// </summary>
        public static User GetLoggedinUser
        {
            get { return (User)HttpContext.Current.Session["LoggedinUser"]; }
        }
    }
}
