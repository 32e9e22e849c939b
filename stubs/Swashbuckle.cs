// Stand-in for Swashbuckle.Core, which no registry here serves: the members SwaggerConfig and the
// controllers call. GET swagger/docs/{apiVersion} builds a Swagger 2.0 document from Web API's
// ApiExplorer and the XML comments file; GET swagger/ui/index is a plain HTML page listing the
// operations, in place of the Swagger UI renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
    public class SwaggerResponseAttribute : Attribute
    {
        public SwaggerResponseAttribute(HttpStatusCode statusCode, string description = null, Type type = null)
        {
            StatusCode = (int)statusCode;
            Description = description;
            Type = type;
        }

        public int StatusCode { get; }
        public string Description { get; }
        public Type Type { get; }
    }
}

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        internal string Version = "v1";
        internal string Title = "";
        internal readonly List<string> XmlCommentsPaths = new List<string>();

        /// <summary>
        /// Returns nothing in this stub, unlike Swashbuckle, whose SingleApiVersion returns an
        /// InfoBuilder for further info settings.
        /// </summary>
        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        public void IncludeXmlComments(string filePath) => XmlCommentsPaths.Add(filePath);

        internal JObject BuildDocument(HttpConfiguration configuration)
        {
            var summaries = ReadSummaries();
            var apis = configuration.Services.GetApiExplorer().ApiDescriptions;
            var paths = new JObject();
            foreach (var api in apis.OrderBy(a => a.RelativePath))
            {
                var path = "/" + api.RelativePath.Split('?')[0];
                var operation = new JObject
                {
                    ["tags"] = new JArray(api.ActionDescriptor.ControllerDescriptor.ControllerName),
                    ["operationId"] = api.ActionDescriptor.ControllerDescriptor.ControllerName + "_" + api.ActionDescriptor.ActionName,
                    ["consumes"] = new JArray("application/json"),
                    ["produces"] = new JArray("application/json"),
                    ["parameters"] = new JArray(api.ParameterDescriptions.Select(p => new JObject
                    {
                        ["name"] = p.Name,
                        ["in"] = p.Source == ApiParameterSource.FromUri ? "query" : "body",
                        ["required"] = !p.ParameterDescriptor.IsOptional,
                        ["schema"] = new JObject { ["type"] = "object", ["title"] = p.ParameterDescriptor.ParameterType.Name }
                    })),
                    ["responses"] = Responses(api.ActionDescriptor)
                };
                var method = (api.ActionDescriptor as ReflectedHttpActionDescriptor)?.MethodInfo;
                if (method != null && summaries.TryGetValue(MemberName(method), out var summary))
                {
                    operation["summary"] = summary;
                }
                if (!(paths[path] is JObject item))
                {
                    paths[path] = item = new JObject();
                }
                item[api.HttpMethod.Method.ToLowerInvariant()] = operation;
            }
            // A controller's own summary describes its tag.
            var tags = apis.Select(a => a.ActionDescriptor.ControllerDescriptor).Distinct()
                .Where(c => summaries.ContainsKey("T:" + c.ControllerType.FullName))
                .Select(c => new JObject { ["name"] = c.ControllerName, ["description"] = summaries["T:" + c.ControllerType.FullName] });
            return new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = Version, ["title"] = Title },
                ["tags"] = new JArray(tags),
                ["paths"] = paths
            };
        }

        static JObject Responses(HttpActionDescriptor action)
        {
            var responses = new JObject();
            foreach (var attribute in action.GetCustomAttributes<SwaggerResponseAttribute>())
            {
                var response = new JObject { ["description"] = attribute.Description ?? "" };
                if (attribute.Type != null)
                {
                    response["schema"] = new JObject { ["type"] = "object", ["title"] = FriendlyName(attribute.Type) };
                }
                responses[attribute.StatusCode.ToString()] = response;
            }
            if (!responses.HasValues)
            {
                responses["200"] = new JObject { ["description"] = "OK" };
            }
            return responses;
        }

        static string FriendlyName(Type type) => type.IsGenericType
            ? type.Name.Split('`')[0] + "[" + string.Join(",", type.GetGenericArguments().Select(FriendlyName)) + "]"
            : type.Name;

        // The member name the C# compiler writes into the XML documentation file.
        static string MemberName(MethodInfo method)
        {
            var parameters = method.GetParameters();
            var name = "M:" + method.DeclaringType.FullName + "." + method.Name;
            return parameters.Length == 0 ? name : name + "(" + string.Join(",", parameters.Select(p => p.ParameterType.FullName)) + ")";
        }

        Dictionary<string, string> ReadSummaries()
        {
            var summaries = new Dictionary<string, string>();
            // Comment files that don't exist are skipped here, whereas Swashbuckle fails when a
            // configured XML comments file can't be read.
            foreach (var file in XmlCommentsPaths.Where(File.Exists))
            {
                foreach (var member in XDocument.Load(file).Descendants("member"))
                {
                    var summary = member.Element("summary");
                    if (summary != null)
                    {
                        summaries[(string)member.Attribute("name")] =
                            string.Join(" ", summary.Value.Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
            }
            return summaries;
        }
    }

    public class SwaggerEnabledConfiguration
    {
        readonly HttpConfiguration configuration;
        readonly SwaggerDocsConfig docsConfig;

        internal SwaggerEnabledConfiguration(HttpConfiguration configuration, SwaggerDocsConfig docsConfig)
        {
            this.configuration = configuration;
            this.docsConfig = docsConfig;
        }

        public void EnableSwaggerUi()
        {
            configuration.Routes.MapHttpRoute("swagger_ui", "swagger/ui/index", null, null,
                new DocumentHandler(configuration, docsConfig, "text/html", Page));
        }

        static string Page(JObject doc)
        {
            var html = new StringBuilder();
            var title = WebUtility.HtmlEncode((string)doc["info"]["title"]);
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(title).Append("</title></head><body>");
            html.Append("<h1>").Append(title).Append(" ").Append(WebUtility.HtmlEncode((string)doc["info"]["version"])).Append("</h1>");
            html.Append("<p><a href=\"../docs/").Append(WebUtility.HtmlEncode((string)doc["info"]["version"])).Append("\">Swagger 2.0 JSON</a></p><ul>");
            foreach (var path in ((JObject)doc["paths"]).Properties())
            {
                foreach (var operation in ((JObject)path.Value).Properties())
                {
                    html.Append("<li><b>").Append(operation.Name.ToUpperInvariant()).Append("</b> <code>")
                        .Append(WebUtility.HtmlEncode(path.Name)).Append("</code> ")
                        .Append(WebUtility.HtmlEncode((string)operation.Value["summary"] ?? "")).Append("</li>");
                }
            }
            return html.Append("</ul></body></html>").ToString();
        }

        internal class DocumentHandler : HttpMessageHandler
        {
            readonly HttpConfiguration configuration;
            readonly string mediaType;
            readonly SwaggerDocsConfig docsConfig;
            readonly Func<JObject, string> render;

            public DocumentHandler(HttpConfiguration configuration, SwaggerDocsConfig docsConfig, string mediaType, Func<JObject, string> render)
            {
                this.configuration = configuration;
                this.docsConfig = docsConfig;
                this.mediaType = mediaType;
                this.render = render;
            }

            /// <summary>
            /// Any apiVersion gets the same document in this stub, while Swashbuckle answers 404
            /// for a version it wasn't configured with.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = request.CreateResponse(HttpStatusCode.OK);
                response.Content = new StringContent(render(docsConfig.BuildDocument(configuration)), Encoding.UTF8, mediaType);
                return Task.FromResult(response);
            }
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
        {
            var docsConfig = new SwaggerDocsConfig();
            configure?.Invoke(docsConfig);
            httpConfig.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null,
                new SwaggerEnabledConfiguration.DocumentHandler(httpConfig, docsConfig, "application/json", doc => doc.ToString()));
            return new SwaggerEnabledConfiguration(httpConfig, docsConfig);
        }
    }
}
