/*
 * Registers Swagger generation for a single v1 API document that includes XML comments, and
 * enables the Swagger UI; WebActivatorEx runs Register before application start.
 */
using System.Web.Http;
using Swashbuckle.Application;
using WebActivatorEx;

[assembly: PreApplicationStartMethod(typeof(VELLAREX.SwaggerConfig), "Register")]

namespace VELLAREX
{
	public class SwaggerConfig
	{
		public static void Register()
		{
			var thisAssembly = typeof(SwaggerConfig).Assembly;
			
			GlobalConfiguration.Configuration
				.EnableSwagger(c =>
					{
						c.SingleApiVersion("v1", "VELLAREX");
						c.IncludeXmlComments (GetXmlCommentsPath ());
					})
				.EnableSwaggerUi();
		}

		//Set the path of your xml document
		private static string GetXmlCommentsPath()
		{
			// The XML file is expected under App_Data in the application base directory.
			return string.Format(@"{0}\App_Data\XmlDocument.xml", System.AppDomain.CurrentDomain.BaseDirectory);
		}
	}
}
