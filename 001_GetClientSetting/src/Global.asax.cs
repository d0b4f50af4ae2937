/*
 * Runs once at application start and hands route and formatter setup to WebApiConfig.Register.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;

namespace GetClientSetting
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
