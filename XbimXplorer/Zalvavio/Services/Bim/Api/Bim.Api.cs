/*
 * Runs a self-hosted OWIN Web API that takes BIM requests over HTTP POST and passes each one, as
 * an action name and an argument array, to whoever handles the static
 * BimController.OnWebApiRequest event. A global action filter turns model-binding errors into a
 * 400 Result and maps each returned Result to an HTTP status. The OWIN pipeline adds a
 * private-network header, then CORS, then Web API routing, in that order. Startup reads the host
 * from app settings and returns the running host, or null when starting throws.
 */
namespace Zalvavio.Services.Bim.Api
{
    using System.Threading.Tasks;
    using System.Web.Http;
    using Zalvavio.Core;
    using Zalvavio.Core.Extensions;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;
    using System.Web.Http.ModelBinding;
    using System.Web.Cors;
    using Microsoft.Owin;
    using Microsoft.Owin.Cors;
    using Microsoft.Owin.Hosting;
    using Owin;
    using Newtonsoft.Json;
    using Zalvavio.Bim;

    public class ApiInOutFormatterFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Changes the HttpConfiguration it is given, so it must get the config it is registered
        /// on: JSON is also served for text/html requests and uses JsonEx.Settings.
        /// </summary>
        public ApiInOutFormatterFilterAttribute(HttpConfiguration httpConfig)
        {
            httpConfig.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            httpConfig.Formatters.JsonFormatter.SerializerSettings = JsonEx.Settings;
        }

        public override void OnActionExecuting(HttpActionContext context)
        {
            ModelStateDictionary modelState = context.ModelState;
            // Setting context.Response here stops the action from running. With errors "A" and
            // "B", the message becomes "A B", sent as a 400 Result.
            if (!modelState.IsValid)
            {
                var errors = modelState.Values.SelectMany(m => m.Errors).Select(e => e.ErrorMessage).ToList().ToArray();
                string errorMessages = string.Join(" ", errors);
                Result result = new Result().SetError(ErrorCode.AjaxResponseErrorMessage, null, errorMessages, null);
                context.Response = context.Request.CreateResponse(HttpStatusCode.BadRequest, result);
            }
        }

        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            // Response can be null, for example when the action threw.
            if (context.Response != null)
            {
                ObjectContent content = context.Response.Content as ObjectContent;
                // Only Result bodies get a new status; other content keeps the status it already
                // has.
                if (content != null && content.ObjectType == typeof(Result))
                {
                    Result result = (Result)content.Value;
                    context.Response.StatusCode = HttpCommon.HttpStatusCodeFromResult(result);
                }
            }
        }
    }

    public static class HttpCommon
    {
        /// <summary>
        /// Success gives 200 and UserNotLogged gives 401. Every other error gives 503.
        /// </summary>
        public static HttpStatusCode HttpStatusCodeFromResult(Result result)
        {
            if (result.Success) return HttpStatusCode.OK;
            if (result.Error.Code == ErrorCode.UserNotLogged) return HttpStatusCode.Unauthorized;
            return HttpStatusCode.ServiceUnavailable;
        }
    }

    public class BimController : ApiController
    {
        /// <summary>
        /// Every action awaits this event and returns its Result. If several handlers are attached,
        /// only the last handler's task is returned.
        /// </summary>
        public static event OnWebApiRequestDelegate OnWebApiRequest;

        [HttpPost]
        public async Task<Result> LoadIfc(string id)
            => await OnWebApiRequest("LoadIfc", new object[] { id });

        /// <summary>
        /// The route's optional id picks between the two LoadIfc overloads: one takes the path as
        /// id, the other reads filePath from the JSON body.
        /// </summary>
        [HttpPost]
        public async Task<Result> LoadIfc(JObject data)
            => await OnWebApiRequest("LoadIfc", new object[] { (string)data["filePath"] });

        /// <summary>
        /// The empty second argument is passed to the handler as it stands.
        /// </summary>
        [HttpPost]
        public async Task<Result> CalculatePermeabilityIndex(JObject data)
            => await OnWebApiRequest("CalculatePermeabilityIndex", new object[] { (string)data["filePath"], "" });

        [HttpPost]
        public async Task<Result> CalculateFrontlets(JObject data)
            => await OnWebApiRequest("CalculateFrontlets", new object[] { (string)data["filePath"], "" });

        [HttpPost]
        public async Task<Result> GetBuildingHeightData(JObject data)
            => await OnWebApiRequest("GetBuildingHeightData", new object[] { (string)data["filePath"], "" });

        [HttpPost]
        public async Task<Result> GetWorkflowParameters(JObject data)
            => await OnWebApiRequest("GetWorkflowParameters", new object[] { (string)data["processId"] });

    }

    public class AppOwinWebApi
    {
        /// <summary>
        /// The caller keeps the returned host and disposes it to stop the server. If starting
        /// throws, the error is logged and null is returned.
        /// </summary>
        public static IDisposable Startup()
        {
            IDisposable owinApp = null;
            try
            {
                owinApp = WebApp.Start<AppOwinWebApi>(GetHostAddress());
            }
            catch (Exception e)
            {
                BaseLogEx.AddError(e);
            }
            return owinApp;
        }

        public static string GetHostAddress()
        {
            string strHostAddress = ConfigurationManager.AppSettings["owin:HostAddress"];
            if (strHostAddress == null)
            {
                BaseLogEx.AddInfo("AppOwinWebApi.Startup - WebAPI server not started (host address was not configured)");
                return null;
            }
            string strHostLocalPort = ConfigurationManager.AppSettings["owin:HostLocalPort"] ?? "80";
            return $"http://{strHostAddress}:{strHostLocalPort}/";
        }

        public static void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.Filters.Add(new ApiInOutFormatterFilterAttribute(config));

            // For example, POST api/Bim/GetWorkflowParameters reaches
            // BimController.GetWorkflowParameters with no id.
            config.Routes.MapHttpRoute("Default", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });

            // Browsers may call from the origins listed in owin:AllowedOrigins (separated by spaces or commas) only.
            CorsPolicy corsPolicy = new CorsPolicy { AllowAnyHeader = true, AllowAnyMethod = true, SupportsCredentials = true };
            foreach (string origin in (ConfigurationManager.AppSettings["owin:AllowedOrigins"] ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                corsPolicy.Origins.Add(origin);

            // Registered before CORS and Web API, so it runs on every request. The header is added
            // only when the first Origin value exactly matches a configured origin.
            appBuilder.Use(async (context, next) =>
            {
                IOwinContext owinContext = context;
                IDictionary<string, string[]> headers = owinContext.Response.Headers;
                if (owinContext.Request.Headers.TryGetValue("Origin", out string[] origin) && corsPolicy.Origins.Contains(origin[0]))
                    headers.Add("Access-Control-Allow-Private-Network", new[] { "true" });
                await next();
            });

            // Every request gets the same policy object, built once above.
            appBuilder.UseCors(new CorsOptions { PolicyProvider = new CorsPolicyProvider { PolicyResolver = request => Task.FromResult(corsPolicy) } });

            // Added last, so the header and CORS handling already run before any controller
            // action.
            appBuilder.UseWebApi(config);
        }
    }
}
