// Stands in for Microsoft.Owin.Cors, which no registry here serves: UseCors(CorsOptions.AllowAll), which allows
// every origin, method and header, with credentials, and answers preflight OPTIONS requests itself.
using System.Threading.Tasks;
using Microsoft.Owin.Cors;

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        public static CorsOptions AllowAll { get; } = new CorsOptions();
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
                if (!request.Headers.TryGetValue("Origin", out var origin))
                {
                    await next();
                    return;
                }
                headers["Access-Control-Allow-Origin"] = origin;
                headers["Access-Control-Allow-Credentials"] = new[] { "true" };
                if (request.Method == "OPTIONS" && request.Headers.TryGetValue("Access-Control-Request-Method", out var method))
                {
                    headers["Access-Control-Allow-Methods"] = method;
                    if (request.Headers.TryGetValue("Access-Control-Request-Headers", out var requestHeaders))
                        headers["Access-Control-Allow-Headers"] = requestHeaders;
                    return;
                }
                await next();
            });
    }
}
