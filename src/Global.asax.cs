/*
 * Resolves the on-disk Configuration folder and registers it with FileWatchManager along with a
 * callback that runs ConfigManager.Init on that folder. It then applies the Web API routing setup.
 */
using System.Web;
using System.Web.Http;
using VELLAREX.BLL;

namespace VELLAREX
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            var configurationFolder = HttpContext.Current
                .Server.MapPath("~/Configuration/");
            
            FileWatchManager.Register(configurationFolder, 
                () => { ConfigManager.Init(configurationFolder); });

            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
