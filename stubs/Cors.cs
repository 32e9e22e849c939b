// Stand-in for Microsoft.AspNet.WebApi.Cors, which no registry here serves: EnableCorsAttribute and
// config.EnableCors, as a message handler that answers preflight OPTIONS requests and adds the
// Access-Control-Allow-* headers for the configured origins.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.Cors
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            Origins = Split(origins);
            Headers = Split(headers);
            Methods = Split(methods);
        }

        public string[] Origins { get; }
        public string[] Headers { get; }
        public string[] Methods { get; }

        static string[] Split(string list) =>
            (list ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();

        internal bool AllowsOrigin(string origin) => Origins.Contains("*") || Origins.Contains(origin);
    }

    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute defaultPolicy)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(defaultPolicy));
        }
    }

    public class CorsMessageHandler : DelegatingHandler
    {
        readonly EnableCorsAttribute policy;

        public CorsMessageHandler(EnableCorsAttribute policy)
        {
            this.policy = policy;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var origin = request.Headers.TryGetValues("Origin", out var values) ? values.FirstOrDefault() : null;
            if (origin == null || !policy.AllowsOrigin(origin))
            {
                return await base.SendAsync(request, cancellationToken);
            }

            HttpResponseMessage response;
            if (request.Method == HttpMethod.Options && request.Headers.Contains("Access-Control-Request-Method"))
            {
                var method = request.Headers.GetValues("Access-Control-Request-Method").First();
                if (!policy.Methods.Contains("*") && !policy.Methods.Contains(method, StringComparer.OrdinalIgnoreCase))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest);
                }
                response = request.CreateResponse(HttpStatusCode.OK);
                response.Headers.Add("Access-Control-Allow-Methods", method);
                if (request.Headers.TryGetValues("Access-Control-Request-Headers", out var headers))
                {
                    response.Headers.Add("Access-Control-Allow-Headers", string.Join(",", headers));
                }
            }
            else
            {
                response = await base.SendAsync(request, cancellationToken);
            }
            response.Headers.Add("Access-Control-Allow-Origin", policy.Origins.Contains("*") ? "*" : origin);
            return response;
        }
    }
}
