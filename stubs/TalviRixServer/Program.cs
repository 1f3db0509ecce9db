// Stand-in for the TalviRix backend, which cannot be had: REST under /api/TalviRix/... and the
// WebSocket at /socket/Connect on one port, state in memory. Its JSON is the MeldaVex entities'
// JSON (their sources are compiled in) written with Newtonsoft. Every reply is HTTP 200 with a
// Root/Root<T> envelope: statusCode "0" on success, else an ErrorCode code and its description.
// Start: dotnet run --project stubs/TalviRixServer -- --urls http://127.0.0.1:5000
// Add --TestEndpoints true to open the test-only endpoints of TestOnly.cs.
using System.Text;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalviRixServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var store = new Store(app.Configuration, app.Logger);

            app.UseWebSockets();
            app.Use(async (ctx, next) =>
            {
                // Some callers join base and path into "//api/..."; collapse repeated slashes.
                var path = ctx.Request.Path.Value ?? "";
                while (path.Contains("//")) path = path.Replace("//", "/");
                ctx.Request.Path = path;
                try { await next(); }
                catch (Exception ex)
                {
                    app.Logger.LogError(ex, "request {Path} failed", path);
                    if (!ctx.Response.HasStarted) await Api.Write(ctx, Api.Fail(ErrorCode.SERVER_ERROR));
                }
            });

            AccountApi.Map(app, store);
            MeetingApi.Map(app, store);
            MiscApi.Map(app, store);
            Relay.Map(app, store);
            ImApi.Map(app, store);
            if (string.Equals(app.Configuration["TestEndpoints"], "true", StringComparison.OrdinalIgnoreCase))
                TestOnly.Map(app, store);

            app.Run();
        }
    }

    /// <summary>
    /// One call: the request body as JSON, the caller resolved from the token, the route values.
    /// </summary>
    public class Call
    {
        public HttpContext Http;
        public JToken Body;
        public TalviRix_User User;

        public string Route(string name) => Http.Request.RouteValues[name]?.ToString();

        /// <summary>The body as T (keys matched case-insensitively); a non-object body gives a blank T.</summary>
        public T Get<T>() where T : new() => Body is JObject o ? o.ToObject<T>() : new T();
    }

    /// <summary>
    /// Envelopes, body reading, token lookup and the route helpers every endpoint uses.
    /// </summary>
    public static class Api
    {
        public static Root Ok() => new Root { StatusCode = ErrorCode.SUCCESS, StatusMessage = Describe(ErrorCode.SUCCESS) };

        public static Root Ok<T>(T data) => new Root<T> { StatusCode = ErrorCode.SUCCESS, StatusMessage = Describe(ErrorCode.SUCCESS), Data = data };

        public static Root Fail(string code, string message = null) => new Root { StatusCode = code, StatusMessage = message ?? Describe(code) };

        public static string Describe(string code) => code.GetDescription<ErrorCode>();

        public static Task Write(HttpContext ctx, object reply)
        {
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(JsonConvert.SerializeObject(reply), Encoding.UTF8);
        }

        /// <summary>The body parsed as JSON whatever the Content-Type; text that is not JSON comes back as a JSON string; a form as an object.</summary>
        public static async Task<JToken> ReadBody(HttpRequest rq)
        {
            if (rq.HasFormContentType)
            {
                var form = await rq.ReadFormAsync();
                var o = new JObject();
                foreach (var kv in form) o[kv.Key] = kv.Value.ToString();
                return o;
            }
            var text = await new StreamReader(rq.Body, Encoding.UTF8).ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text)) return null;
            try { return JToken.Parse(text); }
            catch (JsonException) { return new JValue(text.Trim()); }
        }

        /// <summary>The login token: Authorization (Bearer or bare), header token or X-Token, or ?token=.</summary>
        public static string Token(HttpRequest rq)
        {
            string auth = rq.Headers.Authorization;
            if (!string.IsNullOrWhiteSpace(auth))
                return auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : auth.Trim();
            string t = rq.Headers["token"];
            if (string.IsNullOrEmpty(t)) t = rq.Headers["X-Token"];
            if (string.IsNullOrEmpty(t)) t = rq.Query["token"];
            return string.IsNullOrEmpty(t) ? null : t;
        }

        public static void Post(WebApplication app, Store store, string route, Func<Call, Root> handler) =>
            app.MapPost(route, ctx => Run(ctx, store, handler, true));

        public static void Get(WebApplication app, Store store, string route, Func<Call, Root> handler) =>
            app.MapGet(route, ctx => Run(ctx, store, handler, false));

        private static async Task Run(HttpContext ctx, Store store, Func<Call, Root> handler, bool body)
        {
            var call = new Call { Http = ctx, Body = body ? await ReadBody(ctx.Request) : null };
            Root reply;
            try
            {
                lock (store.Gate)
                {
                    call.User = store.UserByToken(Token(ctx.Request));
                    reply = handler(call);
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is FormatException)
            {
                // A body that does not fit the request type (e.g. a bad ObjectId or a non-numeric int).
                reply = Fail(ErrorCode.PARAMS_ERROR);
            }
            await Write(ctx, reply);
        }
    }
}
