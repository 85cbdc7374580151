// Stands in for Microsoft.Owin.Cors (and the CorsPolicy of System.Web.Cors), which no registry here serves:
// UseCors with a policy provider; a request from an origin that the policy allows gets the CORS headers (the
// asked method and headers when the policy allows any, credentials when it supports them), and preflight OPTIONS
// requests are answered here; other origins get none.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Cors;
using Microsoft.Owin;
using Microsoft.Owin.Cors;

namespace System.Web.Cors
{
    public class CorsPolicy
    {
        public bool AllowAnyHeader { get; set; }
        public bool AllowAnyMethod { get; set; }
        public bool SupportsCredentials { get; set; }
        public IList<string> Origins { get; } = new List<string>();
    }
}

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        public CorsPolicyProvider PolicyProvider { get; set; }
    }

    public class CorsPolicyProvider
    {
        public Func<OwinRequest, Task<CorsPolicy>> PolicyResolver { get; set; }
    }
}

namespace Owin
{
    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
            => app.Use(async (context, next) =>
            {
                var request = context.Request;
                var headers = context.Response.Headers;
                var policy = await options.PolicyProvider.PolicyResolver(request);
                if (!request.Headers.TryGetValue("Origin", out var origin))
                {
                    await next();
                    return;
                }
                string[] method = null;
                bool preflight = request.Method == "OPTIONS" && request.Headers.TryGetValue("Access-Control-Request-Method", out method);
                if (policy.Origins.Contains(origin[0]))
                {
                    headers["Access-Control-Allow-Origin"] = origin;
                    if (policy.SupportsCredentials) headers["Access-Control-Allow-Credentials"] = new[] { "true" };
                    if (preflight && policy.AllowAnyMethod) headers["Access-Control-Allow-Methods"] = method;
                    if (preflight && policy.AllowAnyHeader && request.Headers.TryGetValue("Access-Control-Request-Headers", out var requestHeaders))
                        headers["Access-Control-Allow-Headers"] = requestHeaders;
                }
                if (!preflight) await next();
            });
    }
}
