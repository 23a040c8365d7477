namespace ASP
{
    /// <summary>
    /// The site's application class; Global.asax inherits it.
    /// </summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}
