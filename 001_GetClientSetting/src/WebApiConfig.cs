/*
 * Sets up routing both by attributes and by the api/{controller}/{id} template, and limits
 * responses to XML and JSON.
 */
using System.Web;
using System.Web.Http;
using System.Net.Http.Formatting;


namespace GetClientSetting
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API routes
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
            // With only these two formatters, XML comes first and is used when the Accept header
            // matches neither. A ?format=xml or ?format=json query forces one of them.
            config.Formatters.Clear();
            //XML フォーマッタの登録
            config.Formatters.Add(new XmlMediaTypeFormatter());
            //JSON フォーマッタの登録
            config.Formatters.Add(new JsonMediaTypeFormatter());


            config.Formatters.XmlFormatter.AddQueryStringMapping("format", "xml", "application/xml");
            config.Formatters.JsonFormatter.AddQueryStringMapping("format", "json", "application/json");


        }
    }
}
