/*
 * Web API setup that allows cross-origin requests from any origin, with any header and method,
 * then maps attribute routes before the conventional api/{controller}/{id} route.
 */
using System.Web.Http;
using System.Web.Http.Cors;

namespace VELLAREX
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // 啟用跨域存取
            config.EnableCors(new EnableCorsAttribute("*", "*", "*"));

            // Web API 路由
            config.MapHttpAttributeRoutes();

            // Because id is optional, api/{controller} alone also matches this route.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
