// Stands in for Microsoft.Owin.Hosting and the OWIN Web API host (UseWebApi), which no registry here serves:
// an HttpListener on the given URL whose requests run through the IAppBuilder's middleware, the last of which
// hands them to ASP.NET Web API's HttpServer; disposing what WebApp.Start returns stops it.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var app = new AppBuilder();
            // Invoked with no instance, so only a static Configuration method works here. Katana's
            // WebApp.Start also creates a TStartup and calls an instance Configuration.
            typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(null, new object[] { app });
            return new HttpListenerHost(url, app);
        }
    }

    class HttpListenerHost : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly AppBuilder app;

        public HttpListenerHost(string url, AppBuilder app)
        {
            this.app = app;
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(Listen);
        }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext listenerContext;
                try { listenerContext = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(listenerContext));
            }
        }

        async Task Serve(HttpListenerContext listenerContext)
        {
            var context = new OwinContext();
            var listenerRequest = listenerContext.Request;
            context.Request.Method = listenerRequest.HttpMethod;
            context.Request.Uri = new Uri(listenerRequest.Url, listenerRequest.RawUrl);
            context.Request.Body = listenerRequest.InputStream;
            foreach (string name in listenerRequest.Headers)
                context.Request.Headers[name] = listenerRequest.Headers.GetValues(name);
            try
            {
                await app.Invoke(context);
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            var response = listenerContext.Response;
            response.StatusCode = context.Response.StatusCode;
            foreach (var header in context.Response.Headers)
            {
                if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) response.ContentType = header.Value.First();
                else foreach (var value in header.Value) response.Headers.Add(header.Key, value);
            }
            response.ContentLength64 = context.Response.Body.Length;
            context.Response.Body.Position = 0;
            await context.Response.Body.CopyToAsync(response.OutputStream);
            response.Close();
        }

        public void Dispose() => listener.Close();
    }
}

namespace System.Web.Http
{
    using System.Web.Http.Controllers;
    using System.Web.Http.Dispatcher;

    public static class WebApiAppBuilderExtensions
    {
        /// <summary>
        /// Unlike the Web API OWIN host's UseWebApi, which only adds the Web API middleware, this
        /// one also replaces the configuration's controller type resolver and never calls the next
        /// middleware.
        /// </summary>
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            // Where WPF is absent (Mono), looking into a type built on WPF throws; such a type is no controller.
            configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(type =>
            {
                try { return type.IsClass && type.IsVisible && !type.IsAbstract && typeof(IHttpController).IsAssignableFrom(type) && type.Name.EndsWith("Controller"); }
                catch (TypeLoadException) { return false; }
            }));
            var server = new HttpMessageInvoker(new HttpServer(configuration));
            return app.Use(async (context, next) =>
            {
                var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), context.Request.Uri)
                {
                    Content = new StreamContent(context.Request.Body)
                };
                foreach (var header in context.Request.Headers)
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using (var response = await server.SendAsync(request, default))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    foreach (var header in response.Headers)
                        context.Response.Headers[header.Key] = header.Value.ToArray();
                    if (response.Content == null) return;
                    await response.Content.CopyToAsync(context.Response.Body);
                    foreach (var header in response.Content.Headers)
                        context.Response.Headers[header.Key] = header.Value.ToArray();
                }
            });
        }
    }
}
