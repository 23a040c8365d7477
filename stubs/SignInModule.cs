// Stand-in for the full program's sign-in, which this project does not hold: signs each new session in
// as the user that the UserId query value names, else web.config's DefaultUserId, with web.config's OF
// and PMS connection strings.
using System.Configuration;
using System.Web;
using FT.TradingTypes;

namespace FT.BaseManager
{
    public class SignInModule : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.PostAcquireRequestState += (sender, e) =>
            {
                HttpContext context = app.Context;
                if (context.Session != null && context.Session["LoggedinUser"] == null)
                    context.Session["LoggedinUser"] = new User
                    {
                        UserUniqueId = context.Request.QueryString["UserId"] ?? ConfigurationManager.AppSettings["DefaultUserId"],
                        UserInfo = new UserInfo
                        {
                            OFConString = ConfigurationManager.AppSettings["OFConString"],
                            PMSConString = ConfigurationManager.AppSettings["PMSConString"]
                        }
                    };
            };
        }

        public void Dispose()
        {
        }
    }
}
