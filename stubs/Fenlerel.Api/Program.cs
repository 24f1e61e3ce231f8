// Stand-in for the app's backend API server (the real one is not available here): an ASP.NET Core app serving the
// JSON calls of API.md at the paths the app's GlobalSettings/EndPointHelper use, from in-memory state seeded from
// seed.json, plus the local card form pages that stand in for the hosted card gateway, and static images and CSS.
// Start: dotnet run --project stubs/Fenlerel.Api -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Common.Models.Requests;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Api
{
    public static class Program
    {
        /// <summary>Newtonsoft defaults (member names as declared), with Local-kind dates written as UTC.</summary>
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { Converters = { new UtcDateTimeConverter() } };

        public static void Main(string[] args) => BuildApp(args, Path.Combine(AppContext.BaseDirectory, "seed.json")).Run();

        /// <summary>Builds the server; static files come from the wwwroot folder beside the seed file. Without a
        /// --urls setting it listens on http://127.0.0.1:5080. Tests: BuildApp(new[] { "--urls", "http://127.0.0.1:0" },
        /// seedPath), StartAsync, read app.Urls, and inspect app.Services.GetRequiredService&lt;Store&gt;() under lock (store).</summary>
        public static WebApplication BuildApp(string[] args, string seedPath)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(seedPath));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = folder,
                WebRootPath = Path.Combine(folder, "wwwroot")
            });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.AddSingleton(sp => new Store(seedPath, sp.GetRequiredService<ILogger<Store>>()));
            var app = builder.Build();
            app.UseStaticFiles();
            MapRoutes(app, app.Services.GetRequiredService<Store>());
            return app;
        }

        static void MapRoutes(WebApplication app, Store s)
        {
            // 3.1 sign-in (no token)
            Anon(app, "api/mobile/login", (b, _) => s.Login(Read<LoginRequest>(b)));
            Anon(app, "api/mobile/login/facebook", (b, _) => s.LoginFacebook(Read<FacebookLoginRequest>(b)));
            Anon(app, "api/mobile/login/apple", (b, _) => s.LoginApple(Read<AppleLoginRequest>(b)));
            Anon(app, "api/mobile/login/google", (b, _) => s.LoginGoogle(Read<GoogleLoginRequest>(b)));
            Anon(app, "api/mobile/register", (b, _) => s.Register(Read<RegisterRequest>(b)));
            Anon(app, "api/merchant/login", (b, _) => s.MerchantLogin(Read<User>(b)));

            // 3.2 the customer's account
            Auth(app, "api/mobile/profile", (c, b) => s.Profile(c));
            Auth(app, "api/mobile/profile/update", (c, b) => s.UpdateProfile(c, Read<UpdateProfileRequest>(b)));
            Auth(app, "api/mobile/profile/fingerprint", (c, b) => s.SetFingerPrint(c, Read<UpdateFingerPrintRequest>(b)));
            Auth(app, "api/mobile/profile/marketing", (c, b) => s.SetMarketing(c, Read<UpdateMarketingEnabledRequest>(b)));
            Auth(app, "api/mobile/addresses", (c, b) => s.GetAddresses(c));
            Auth(app, "api/mobile/addresses/add", (c, b) => s.AddAddress(c, Read<AddAddressRequest>(b)));
            Auth(app, "api/mobile/addresses/update", (c, b) => s.UpdateAddress(c, Read<UpdateAddressRequest>(b)));
            Auth(app, "api/mobile/addresses/delete", (c, b) => s.DeleteAddress(c, Read<AddressRequest>(b)));
            Auth(app, "api/mobile/addresses/lookup", (c, b) => s.LookupPostcode(Read<AddressLookupRequest>(b)));
            Auth(app, "api/mobile/cards", (c, b) => s.GetCards(c));
            Auth(app, "api/mobile/cards/delete", (c, b) => s.DeleteCard(c, Read<DeletePaymentCardRequest>(b)));
            Auth(app, "api/mobile/cards/default", (c, b) => s.SetDefaultCard(c, Read<DeletePaymentCardRequest>(b)));
            Auth(app, "api/mobile/security-code/check", (c, b) => s.CheckCode(c, Read<SecurityCodeRequest>(b)));
            Auth(app, "api/mobile/security-code/exists", (c, b) => s.HasCode(c));
            Auth(app, "api/mobile/security-code/add", (c, b) => s.AddCode(c, Read<SecurityCodeRequest>(b)));
            Auth(app, "api/mobile/security-code/change", (c, b) => s.ChangeCode(c, Read<ChangeSecurityCodeRequest>(b)));
            Auth(app, "api/mobile/security-code/reset", (c, b) => s.ResetCode(c));
            Auth(app, "api/mobile/account/delete", (c, b) => s.DeleteAccount(c));
            Auth(app, "api/mobile/password/change", (c, b) => s.ChangePassword(c, Read<ChangePasswordRequest>(b)));
            Anon(app, "api/mobile/password/forgot", (b, _) => s.ForgotPassword(Read<ForgotPasswordRequest>(b)));
            Anon(app, "api/mobile/password/check-code", (b, _) => s.CheckResetCode(Read<ForgotPasswordSetNewRequest>(b)));
            Anon(app, "api/mobile/password/reset", (b, _) => s.ResetPassword(Read<ForgotPasswordSetNewRequest>(b)));

            // 3.3 venues, consent; 3.4 catalogue and orders
            Get(app, "api/mobile/venues", ctx => s.Venues(Number(ctx, "latitude"), Number(ctx, "longitude"), QueryGuid(ctx, "categoryId"), BaseUrl(ctx)));
            Get(app, "api/mobile/venues/{id:guid}/schedules", ctx => s.SchedulesOf(RouteGuid(ctx)));
            Get(app, "api/mobile/venues/{id:guid}/schedule-instances", ctx => s.InstancesOfVenue(RouteGuid(ctx)));
            Get(app, "api/mobile/venues/{id:guid}/terminals", ctx => s.TerminalsOf(RouteGuid(ctx)));
            Get(app, "api/mobile/venues/{id:guid}/events", ctx => s.EventsOf(RouteGuid(ctx), BaseUrl(ctx)));
            Get(app, "api/mobile/schedule-instances/{id:guid}", ctx => s.InstancesFor(RouteGuid(ctx)));
            Get(app, "api/mobile/events/{id:guid}/terminals", ctx => s.TerminalsOfEvent(RouteGuid(ctx)));
            Get(app, "api/mobile/terminals/{id:guid}", ctx => s.TerminalById(RouteGuid(ctx)));
            Get(app, "api/mobile/terminals/{id:guid}/menu", ctx => s.Menu(RouteGuid(ctx), QueryGuid(ctx, "eventId")));
            Get(app, "api/mobile/terminals/{id:guid}/menu-legacy", ctx => s.Menu(RouteGuid(ctx), null));
            Get(app, "api/mobile/terminals/{id:guid}/slots", ctx => s.Slots(RouteGuid(ctx), QueryGuid(ctx, "eventId")));
            Get(app, "api/mobile/terminals/{id:guid}/tables", ctx => s.Tables(RouteGuid(ctx), QueryGuid(ctx, "eventId")));
            Get(app, "api/mobile/categories", ctx => s.Categories(BaseUrl(ctx)));
            Get(app, "api/mobile/config", ctx => s.Seed.RemoteConfig);
            Anon(app, "api/mobile/delivery-seat", (b, _) => s.Seats(Read<DeliverySeatRequest>(b)));
            Auth(app, "api/mobile/consent", (c, b) => s.GetConsent(c, Read<PlaceOrderRequest>(b)));
            Auth(app, "api/mobile/consent/submit", (c, b) => s.SubmitConsent(c, Read<AcceptConsentResponse>(b)));
            Auth(app, "api/mobile/orders/place", (c, b) => s.PlaceOrder(c, Read<PlaceOrderRequest>(b)));
            Auth(app, "api/mobile/orders/get", (c, b) => s.GetOrder(c, Read<GetCustomerOrderRequest>(b)));
            Auth(app, "api/mobile/orders", (c, b) => s.GetOrders(c));
            Auth(app, "api/mobile/orders/hide", (c, b) => s.HideOrders(c, Read<HideCustomerOrdersRequest>(b)));

            // 3.5 merchant (the merchant token)
            app.MapGet("api/merchant/orders", ctx => Merchant(ctx, s, (u, b) => s.MerchantOrders(u)));
            app.MapPut("api/merchant/orders/status", ctx => Merchant(ctx, s, (u, b) => s.UpdateOrderStatus(u, Read<OrderViewModel>(b))));
            app.MapPut("api/merchant/orders/message", ctx => Merchant(ctx, s, (u, b) => s.SendMessage(u, Read<OrderViewModel>(b))));

            // 3.7 the local card form standing in for the hosted card gateway (W2-W4; W1 is wwwroot/css/callevan.css)
            app.MapGet("Callevan/HostedForm", ctx => Html(ctx, CardForm(ctx.Request.Query)));
            app.MapPost("Callevan/HostedForm", async ctx =>
            {
                var form = await ctx.Request.ReadFormAsync();
                PaymentCards card;
                lock (s)
                {
                    card = s.AddCard(form["PaymentReference"], form["CardNumber"], form["ExpiryDate"], form["CardName"]);
                }
                var target = card != null ? (string)form["RetOKAddress"] : (string)form["RetNotOKAddress"];
                ctx.Response.Redirect(string.IsNullOrEmpty(target) ? (card != null ? "/Callevan/Added" : "/Callevan/NotAdded") : target);
            });
            app.MapGet("Callevan/Added", ctx => Html(ctx, Page("Card added", "Your card has been added. You can close this page.")));
            app.MapGet("Callevan/NotAdded", ctx => Html(ctx, Page("Card not added", "Your card could not be added. Please check the details and try again.")));
        }

        // ---- plumbing ------------------------------------------------------------------------------------------

        static void Anon(WebApplication app, string path, Func<string, HttpContext, object> handler) =>
            app.MapPost(path, async ctx =>
            {
                var body = await BodyText(ctx);
                var store = ctx.RequestServices.GetRequiredService<Store>();
                string json;
                lock (store)
                {
                    json = ToJson(handler(body, ctx));
                }
                await WriteJson(ctx, json);
            });

        static void Get(WebApplication app, string path, Func<HttpContext, object> handler) =>
            app.MapGet(path, async ctx =>
            {
                var store = ctx.RequestServices.GetRequiredService<Store>();
                string json;
                lock (store)
                {
                    json = ToJson(handler(ctx));
                }
                await WriteJson(ctx, json);
            });

        /// <summary>A customer call: 401 with an empty body for a missing or unknown bearer token; 403 for a staff token,
        /// which the server knows but which has no customer.</summary>
        static void Auth(WebApplication app, string path, Func<Customer, string, object> handler) =>
            app.MapPost(path, async ctx =>
            {
                var body = await BodyText(ctx);
                var store = ctx.RequestServices.GetRequiredService<Store>();
                string json;
                lock (store)
                {
                    var customer = store.CustomerForToken(Bearer(ctx));
                    if (customer == null)
                    {
                        ctx.Response.StatusCode = store.MerchantForToken(Bearer(ctx)) != null ? StatusCodes.Status403Forbidden : StatusCodes.Status401Unauthorized;
                        return;
                    }
                    json = ToJson(handler(customer, body));
                }
                await WriteJson(ctx, json);
            });

        static async Task Merchant(HttpContext ctx, Store store, Func<User, string, object> handler)
        {
            var body = await BodyText(ctx);
            string json;
            lock (store)
            {
                var user = store.MerchantForToken(Bearer(ctx));
                if (user == null)
                {
                    ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                json = ToJson(handler(user, body));
            }
            await WriteJson(ctx, json);
        }

        static async Task<string> BodyText(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body);
            return await reader.ReadToEndAsync();
        }

        /// <summary>Deserializes a request body; null for an empty, odd ("") or malformed body.</summary>
        public static T Read<T>(string body) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(body ?? "", JsonSettings);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Serializes a reply (made while the store is locked, so shared objects are not changed meanwhile).</summary>
        public static string ToJson(object value) => JsonConvert.SerializeObject(value, JsonSettings);

        static Task WriteJson(HttpContext ctx, string json)
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(json);
        }

        static string Bearer(HttpContext ctx)
        {
            var header = (string)ctx.Request.Headers.Authorization;
            return header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        static string BaseUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";

        static Guid RouteGuid(HttpContext ctx) => Guid.Parse((string)ctx.Request.RouteValues["id"]);

        static Guid? QueryGuid(HttpContext ctx, string name) => Guid.TryParse(ctx.Request.Query[name], out var id) ? id : null;

        static double Number(HttpContext ctx, string name) =>
            double.TryParse(ctx.Request.Query[name], NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0;

        static Task Html(HttpContext ctx, string html)
        {
            ctx.Response.ContentType = "text/html; charset=utf-8";
            return ctx.Response.WriteAsync(html);
        }

        static string Page(string title, string text) =>
            $"<!DOCTYPE html><html><head><meta name=\"viewport\" content=\"width=device-width\"><link rel=\"stylesheet\" href=\"/css/callevan.css\">" +
            $"<title>{title}</title></head><body><h1>{title}</h1><p>{text}</p></body></html>";

        static string CardForm(IQueryCollection query)
        {
            string Hidden(string name) => $"<input type=\"hidden\" name=\"{name}\" value=\"{WebUtility.HtmlEncode(query[name])}\">";
            var css = string.IsNullOrEmpty(query["CssUrl"]) ? "/css/callevan.css" : WebUtility.HtmlEncode(query["CssUrl"]);
            return "<!DOCTYPE html><html><head><meta name=\"viewport\" content=\"width=device-width\">" +
                $"<link rel=\"stylesheet\" href=\"{css}\"><title>Add a card</title></head><body><h1>Add a card</h1>" +
                "<form method=\"post\" action=\"/Callevan/HostedForm\">" +
                Hidden("PaymentReference") + Hidden("RetOKAddress") + Hidden("RetNotOKAddress") +
                "<label>Card number <input name=\"CardNumber\" inputmode=\"numeric\" autocomplete=\"cc-number\"></label>" +
                "<label>Expiry (MM/YY) <input name=\"ExpiryDate\" placeholder=\"MM/YY\" autocomplete=\"cc-exp\"></label>" +
                "<label>Name on card <input name=\"CardName\" autocomplete=\"cc-name\"></label>" +
                "<button type=\"submit\">Add card</button></form></body></html>";
        }
    }

    /// <summary>Writes Local-kind dates as UTC ("Z"); UTC dates keep "Z", Unspecified ones (venue wall-clock slot
    /// times) get no suffix. Never used for reading.</summary>
    public class UtcDateTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(DateTime) || objectType == typeof(DateTime?);

        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var date = (DateTime)value;
            writer.WriteValue(date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date);
        }
    }
}
