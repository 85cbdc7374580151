// Stands in for Owin (IAppBuilder) and Microsoft.Owin (IOwinContext), which no registry here serves:
// the middleware chain that Use builds, run for each request of the self-host in Hosting.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        OwinRequest Request { get; }
        OwinResponse Response { get; }
    }

    public class OwinRequest
    {
        public string Method { get; set; }
        public Uri Uri { get; set; }
        public IDictionary<string, string[]> Headers { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        public Stream Body { get; set; }
    }

    public class OwinResponse
    {
        public int StatusCode { get; set; } = 200;
        public IDictionary<string, string[]> Headers { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        public Stream Body { get; } = new MemoryStream();
    }

    public class OwinContext : IOwinContext
    {
        public OwinRequest Request { get; } = new OwinRequest();
        public OwinResponse Response { get; } = new OwinResponse();
    }
}

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(Func<IOwinContext, Func<Task>, Task> handler);
    }

    public class AppBuilder : IAppBuilder
    {
        readonly List<Func<IOwinContext, Func<Task>, Task>> middleware = new List<Func<IOwinContext, Func<Task>, Task>>();

        public IAppBuilder Use(Func<IOwinContext, Func<Task>, Task> handler)
        {
            middleware.Add(handler);
            return this;
        }

        /// <summary>Runs the request through the middleware from the given one on; past the last one it ends (404 unless one answered).</summary>
        public Task Invoke(IOwinContext context, int index = 0)
        {
            if (index == middleware.Count)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
            return middleware[index](context, () => Invoke(context, index + 1));
        }
    }
}
