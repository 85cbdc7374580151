/*
 * Hosts the program's web API in a separate AppDomain and checks its HTTP behaviour through an
 * HttpClient. The checks cover status codes, result JSON, CORS and private-network headers, and
 * how each route passes its command and arguments to the BimController.OnWebApiRequest handler.
 * xUnit creates WebApiServer once, as a class fixture shared by every WebApiTests test. Its
 * constructor writes the config, starts the server inside the new domain and sets the client's
 * base address. Dispose stops the server in that domain, unloads the domain, then deletes the
 * config file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;
using Zalvavio.Core;
using Zalvavio.Services.Bim.Api;

namespace Zalvavio.Tests
{
    /// <summary>
    /// The program's web API started as XBimExplorerControl starts it, AppOwinWebApi.Startup() reading
    /// owin:HostAddress / owin:HostLocalPort, in an AppDomain whose config file (the test host's, with these
    /// settings added) names a free localhost port and one origin that browsers may call it from.
    /// </summary>
    public sealed class WebApiServer : IDisposable
    {
        /// <summary>
        /// Static because Start and Stop run inside the other domain through DoCallBack. This field
        /// is therefore the WebApi domain's copy, not the test domain's.
        /// </summary>
        static IDisposable server;
        readonly AppDomain domain;
        readonly string configFile = Path.GetTempFileName();
        public readonly HttpClient Client = new HttpClient();

        public WebApiServer()
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped again to
            // release that port for the server.
            var portListener = new TcpListener(IPAddress.Loopback, 0);
            portListener.Start();
            int port = ((IPEndPoint)portListener.LocalEndpoint).Port;
            portListener.Stop();
            // Copies the test host's own config and appends the three owin settings.
            var config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            config.Root.Add(XElement.Parse("<appSettings><add key='owin:HostAddress' value='localhost'/>" +
                $"<add key='owin:HostLocalPort' value='{port}'/><add key='owin:AllowedOrigins' value='http://tool.test'/></appSettings>"));
            config.Save(configFile);
            // Sharing the base directory lets the new domain load the same assemblies, while the
            // domain reads its settings from the generated file.
            domain = AppDomain.CreateDomain("WebApi", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            // Start is static, so the delegate carries no instance across the domain boundary.
            domain.DoCallBack(Start);
            // The trailing slash makes relative routes such as "LoadIfc" append to the base path
            // instead of replacing its last segment.
            Client.BaseAddress = new Uri($"http://localhost:{port}/api/Bim/");
        }

        // The handler stands where XBimExplorerControl's stands: it answers with the command and arguments that
        // reached it, or with the error its first argument names.
        static void Start()
        {
            // A first argument of "UserNotLogged" or "Fail" selects an error result. Any other
            // value gets a success whose data echoes the command name and arguments.
            BimController.OnWebApiRequest += async (command, args) =>
                (string)args[0] == "UserNotLogged" ? new Result(ErrorCode.UserNotLogged)
                : (string)args[0] == "Fail" ? new Result(ErrorCode.AjaxResponseErrorMessage)
                : new Result().SetSuccess(new { command, args });
            server = AppOwinWebApi.Startup();
        }

        /// <summary>
        /// The null check covers a Start that never assigned the server.
        /// </summary>
        static void Stop() => server?.Dispose();

        public void Dispose()
        {
            // Stop must run before the unload, while the server still lives in that domain. The
            // config file is deleted only after the domain is gone.
            domain.DoCallBack(Stop);
            AppDomain.Unload(domain);
            File.Delete(configFile);
        }
    }

    public class WebApiTests : IClassFixture<WebApiServer>
    {
        /// <summary>
        /// The backslashes are escaped for both C# and JSON, so the server receives the path
        /// C:\models\house.ifc.
        /// </summary>
        const string HouseBody = "{\"filePath\": \"C:\\\\models\\\\house.ifc\"}";
        const string HouseResult = "{\"Success\":true,\"Data\":{\"command\":\"LoadIfc\",\"args\":[\"C:\\\\models\\\\house.ifc\"]},\"Error\":null}";
        readonly HttpClient client;
        public WebApiTests(WebApiServer server) { client = server.Client; }

        Task<HttpResponseMessage> Send(string method, string route, string body = null, string origin = "http://tool.test")
        {
            var request = new HttpRequestMessage(new HttpMethod(method), route);
            request.Headers.Add("Origin", origin);
            // A preflight names the method it asks about, which is POST, as the API's routes use.
            if (method == "OPTIONS") request.Headers.Add("Access-Control-Request-Method", "POST");
            if (body != null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            return client.SendAsync(request);
        }

        /// <summary>
        /// HttpHeaders.GetValues throws on a missing header, so absence is tested with Contains
        /// instead.
        /// </summary>
        static string Header(HttpResponseMessage response, string name) => string.Join(",", response.Headers.GetValues(name));

        [Fact]
        public async Task SuccessAnswers200WithTheResultJsonAndCorsHeadersForAnAllowedOriginOnly()
        {
            var response = await Send("POST", "LoadIfc", HouseBody);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(HouseResult, await response.Content.ReadAsStringAsync());
            Assert.Equal("true", Header(response, "Access-Control-Allow-Private-Network"));
            Assert.Equal("http://tool.test", Header(response, "Access-Control-Allow-Origin"));
            // A browser's preflight is answered before the controller, with the private-network header too.
            var preflight = await Send("OPTIONS", "LoadIfc");
            Assert.Equal(HttpStatusCode.OK, preflight.StatusCode);
            Assert.Equal("true", Header(preflight, "Access-Control-Allow-Private-Network"));
            // A page of another origin is granted neither, so its browser neither sends nor reads the request.
            foreach (var other in new[] { await Send("OPTIONS", "LoadIfc", null, "http://page.test"), await Send("POST", "LoadIfc", HouseBody, "http://page.test") })
            {
                Assert.False(other.Headers.Contains("Access-Control-Allow-Origin"));
                Assert.False(other.Headers.Contains("Access-Control-Allow-Private-Network"));
            }
        }

        [Fact]
        public async Task ErrorsAnswer401WhenNotLogged503OtherwiseAnd400ForABodyThatIsNotJson()
        {
            var notLogged = await Send("POST", "CalculateFrontlets", "{\"filePath\": \"UserNotLogged\"}");
            Assert.Equal(HttpStatusCode.Unauthorized, notLogged.StatusCode);
            // The body carries the numeric error code, not its name.
            Assert.Contains("\"Code\":" + (int)ErrorCode.UserNotLogged, await notLogged.Content.ReadAsStringAsync());
            // The "Fail" handler result maps to 503. The unterminated "{" body maps to 400.
            Assert.Equal(HttpStatusCode.ServiceUnavailable, (await Send("POST", "GetWorkflowParameters", "{\"processId\": \"Fail\"}")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await Send("POST", "GetBuildingHeightData", "{")).StatusCode);
        }

        [Fact]
        public async Task LoadIfcTakesThePathFromTheUrlAsFromTheBody()
        {
            // "C%3A%5Cmodels%5Chouse.ifc" decodes to C:\models\house.ifc. With an empty body, this
            // must give the same result as the JSON form.
            var response = await Send("POST", "LoadIfc/C%3A%5Cmodels%5Chouse.ifc", "");
            Assert.Equal(HouseResult, await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task EveryRouteReachesTheHandlerWithItsCommand()
        {
            foreach (var command in new[] { "LoadIfc", "CalculatePermeabilityIndex", "CalculateFrontlets", "GetBuildingHeightData", "GetWorkflowParameters" })
            {
                // The body holds both filePath and processId with the same value, so every route
                // finds its parameter and echoes "a.ifc" as its first argument.
                var response = await Send("POST", command, "{\"filePath\": \"a.ifc\", \"processId\": \"a.ifc\"}");
                Assert.Contains($"\"command\":\"{command}\",\"args\":[\"a.ifc\"", await response.Content.ReadAsStringAsync());
            }
        }
    }
}
