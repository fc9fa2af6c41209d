// Stand-in for the PrireDor relay on the 3CX server (not available here): a plain program, not the
// product. It serves, over an in-memory phone system loaded from phonesystem.json, the REST routes that
// PrireDor.Shared.Client calls for the wallboard (under /{apiVersion}/), the ten SignalR hubs its HubEvents
// classes connect to (at /{hubName}), and /control/... routes to act as a person at a phone would.
// POST ProductLicense always refuses: the licence check stays in force, and no setting changes that.
using System.Net;
using System.Text.Json;
using Newtonsoft.Json;
using PrireDor.Models;
using PrireDor.Models.TcxClones;
using PrireDor.RelayStandIn;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    // Settings and the data file are read beside the program, wherever it is started from.
    ContentRootPath = AppContext.BaseDirectory
});

var options = builder.Configuration.GetSection("Relay").Get<RelayOptions>() ?? new RelayOptions();
// Short command-line forms: --port N, --apiVersion NAME, --data PATH.
if (int.TryParse(builder.Configuration["port"], out var portArg)) options.Port = portArg;
if (!string.IsNullOrWhiteSpace(builder.Configuration["apiVersion"])) options.ApiVersion = builder.Configuration["apiVersion"]!;
if (!string.IsNullOrWhiteSpace(builder.Configuration["data"])) options.DataFile = builder.Configuration["data"]!;
options.ApiVersion = options.ApiVersion.Trim('/');
if (options.ApiVersion.Length == 0 || options.ApiVersion.Contains('/'))
    throw new InvalidOperationException("Relay:ApiVersion must be one path segment, e.g. \"api\"");

if (!IPAddress.TryParse(options.Host, out var listenAddress) || !IPAddress.IsLoopback(listenAddress))
    throw new InvalidOperationException($"Relay:Host must be a loopback address, not '{options.Host}'");

var dataPath = Path.IsPathRooted(options.DataFile) ? options.DataFile : Path.Combine(AppContext.BaseDirectory, options.DataFile);
var data = PhoneSystemData.Load(dataPath);
var publicKey = string.IsNullOrEmpty(options.PublicKey) ? data.PublicKey : options.PublicKey;

builder.WebHost.ConfigureKestrel(k => k.Listen(listenAddress, options.Port));
builder.Services.AddSingleton(options);
builder.Services.AddSingleton(new PhoneSystem(data));
builder.Services.AddSingleton(new TokenService(options, publicKey));
builder.Services.AddSingleton<RelayEvents>();
builder.Services.AddSingleton<ExporterCopy>();
builder.Services.AddSingleton<CallControl>();
builder.Services.AddSignalR()
    .AddJsonProtocol(o =>
    {
        // camelCase, enums as numbers (the defaults, as the clients read them); empty members left out.
        o.PayloadSerializerOptions.DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull;
        o.PayloadSerializerOptions.Converters.Add(new RuntimeTypeDnConverter());
    });

var app = builder.Build();
var log = app.Logger;
var pbx = app.Services.GetRequiredService<PhoneSystem>();
var tokens = app.Services.GetRequiredService<TokenService>();
var control = app.Services.GetRequiredService<CallControl>();

app.Use(TokenService.RequireBearer(options, tokens));

// REST answers are written with Newtonsoft (PascalCase), as the Client reads them.
var newtonsoft = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
IResult Json(object? value) => Results.Content(JsonConvert.SerializeObject(value, newtonsoft), "application/json");
IResult RawBool(bool value) => Results.Content(value ? "true" : "false", "application/json");
Dictionary<string, string> P(HttpContext ctx, string command) => ParamSegment.Parse(ParamSegment.RawTail(ctx, options.ApiVersion, command));

// "Undefined", "_Any" and "Everywhere" mean no filter; a name that is no status is an error.
bool TryStatusFilter(string? text, out ConnectionStatus? filter)
{
    filter = null;
    if (string.IsNullOrWhiteSpace(text)) return true;
    if (!Enum.TryParse<ConnectionStatus>(text.Trim(), true, out var s) || !Enum.IsDefined(s)) return false;
    if (s is not (ConnectionStatus.Undefined or ConnectionStatus._Any or ConnectionStatus.Everywhere)) filter = s;
    return true;
}

var api = app.MapGroup("/" + options.ApiVersion);

// ---------------------------------------------------------------- token and licence

api.MapPost("/Authenticate", async (HttpContext ctx) =>
{
    string? key = null;
    try
    {
        using var doc = await JsonDocument.ParseAsync(ctx.Request.Body);
        if (doc.RootElement.ValueKind == JsonValueKind.Object)
            foreach (var prop in doc.RootElement.EnumerateObject())
                if (string.Equals(prop.Name, "publicKey", StringComparison.OrdinalIgnoreCase) && prop.Value.ValueKind == JsonValueKind.String)
                    key = prop.Value.GetString();
    }
    catch (System.Text.Json.JsonException) { }
    if (!tokens.PublicKeyMatches(key))
    {
        log.LogWarning("Authenticate: public key refused");
        return Results.Unauthorized();
    }
    return Results.Json(new Dictionary<string, string> { ["token"] = tokens.Issue() });
});

// The stand-in has no licence to grant: it never answers "Authorized".
api.MapPost("/ProductLicense", async (HttpContext ctx) =>
{
    using var reader = new StreamReader(ctx.Request.Body);
    log.LogInformation("ProductLicense request {body}: refused", await reader.ReadToEndAsync());
    return Json("License not found");
});

// ---------------------------------------------------------------- PBX information

api.MapGet("/Get3CXVersion", () => Json(pbx.Data.Version));
api.MapGet("/GetParameterByName/{name}", (string name) =>
    pbx.GetParameter(name) is { } p ? Json(p) : Results.NotFound());
api.MapGet("/GetLanvoLixAIVoiceExtension", () =>
    Json(new ApiResponse<object>(string.IsNullOrEmpty(pbx.Data.AiVoiceExtension) ? "No AI voice extension" : "OK", pbx.Data.AiVoiceExtension ?? "")));
api.MapGet("/ExtensionRoles", () => Json(pbx.Data.ExtensionRoles));

// ---------------------------------------------------------------- directory

api.MapGet("/GetExtensions/{cloneDepth:int}", (int cloneDepth) => Json(pbx.GetExtensions(cloneDepth)));
api.MapGet("/GetExtensionByNumber/{ext}", (string ext) =>
    pbx.GetExtension(ext) is { } e ? Json(e) : Results.NotFound());
api.MapGet("/GetExtensionGroups/{cloneDepth:int}", (int cloneDepth) => Json(pbx.GetGroups(cloneDepth)));
api.MapGet("/GetQueuesMinimalInfo/{cloneDepth:int}", (int cloneDepth) => Json(pbx.GetQueues(cloneDepth)));
api.MapGet("/GetQueueExtension/{**p}", (HttpContext ctx) =>
{
    var p = P(ctx, "GetQueueExtension");
    var q = pbx.GetQueue(ParamSegment.Str(p, "queueNumber") ?? "", ParamSegment.Int(p, "cloneDepth", 1));
    return q != null ? Json(q) : Results.NotFound();
});
api.MapGet("/GetMyGroups/{**p}", (HttpContext ctx) =>
{
    var p = P(ctx, "GetMyGroups");
    return Json(pbx.GetMyGroups(ParamSegment.Str(p, "extNumber") ?? "", ParamSegment.Bool(p, "managerOnly", false), ParamSegment.Int(p, "cloneDepth", 1)));
});
api.MapGet("/IsSysAdmin/{ext}", (string ext) => Json(pbx.IsSysAdmin(ext) ?? false));
api.MapGet("/ValidatePassword/{**rest}", (HttpContext ctx) =>
{
    // user / Uri.EscapeDataString(password) / type, split before decoding so a "/" in the password stays in it.
    var parts = ParamSegment.RawTail(ctx, options.ApiVersion, "ValidatePassword").Split('/');
    if (parts.Length < 2) return Results.BadRequest();
    var user = Uri.UnescapeDataString(parts[0]);
    var type = parts.Length >= 3 ? Uri.UnescapeDataString(parts[^1]) : "web";
    var password = Uri.UnescapeDataString(string.Join("/", parts[1..(parts.Length >= 3 ? ^1 : ^0)]));
    return Json(pbx.ValidatePassword(user, password, type));
});
api.MapGet("/UpdateExtName/{**p}", async (HttpContext ctx) =>
{
    var p = P(ctx, "UpdateExtName");
    var ext = ParamSegment.Str(p, "extNumber");
    if (string.IsNullOrEmpty(ext)) return RawBool(false);
    var result = await control.RunAsync(() =>
        control.RenameExtension(ext, ParamSegment.Str(p, "newFirstName") ?? "", ParamSegment.Str(p, "newLastName") ?? ""));
    return RawBool(result.Body is true);
});

// ---------------------------------------------------------------- calls

api.MapGet("/GetCurrentUserStatus/{ext}", (string ext) =>
    pbx.GetCurrentUserStatus(ext) is { } s ? Json(s) : Results.NotFound());
api.MapGet("/GetActiveConnectionsByNumber/{**p}", (HttpContext ctx) =>
{
    var p = P(ctx, "GetActiveConnectionsByNumber");
    if (!TryStatusFilter(ParamSegment.Str(p, "filterByStatus"), out var filter)) return Results.BadRequest();
    return Json(pbx.GetConnections(ParamSegment.Str(p, "extNumber") ?? "", filter, ParamSegment.Int(p, "cloneDepth", 1)));
});
api.MapGet("/GetAllActiveConnectionsEverywhere/{**p}", (HttpContext ctx) =>
{
    var p = P(ctx, "GetAllActiveConnectionsEverywhere");
    if (!TryStatusFilter(ParamSegment.Str(p, "filterByStatus"), out var filter)) return Results.BadRequest();
    return Json(pbx.GetConnections(null, filter, ParamSegment.Int(p, "cloneDepth", 1)));
});

// ---------------------------------------------------------------- SignalR hubs (no token: HubBase sends none)

app.MapRelayHubs();

// ---------------------------------------------------------------- control routes (a person at a phone)

// Control answers are for people and scripts on this machine: "+" and quotes are written as they are.
var web = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
async Task<T?> Body<T>(HttpRequest request) where T : class
{
    using var reader = new StreamReader(request.Body);
    var text = await reader.ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? null : System.Text.Json.JsonSerializer.Deserialize<T>(text, web);
}
async Task<IResult> Run(Func<ControlResult> op)
{
    var r = await control.RunAsync(op);
    return Results.Json(r.Body, web, statusCode: r.Status);
}
IResult BadJson(Exception e) => Results.Json(new { error = "bad JSON body: " + e.Message }, web, statusCode: 400);

var ctl = app.MapGroup("/control");
ctl.MapGet("/state", () =>
{
    lock (pbx.Sync)
    {
        return Results.Json(new
        {
            extensions = pbx.Data.Extensions.Select(e => new
            {
                number = e.Number,
                name = $"{e.FirstName} {e.LastName}",
                role = e.Role,
                presence = e.Presence,
                inCall = pbx.IsInCall(e.Number),
                groups = pbx.Data.Groups.Where(g => g.Members.Contains(e.Number) || g.Managers.Contains(e.Number)).Select(g => g.Name)
            }),
            groups = pbx.Data.Groups.Select(g => new { id = g.Id, name = g.Name, members = g.Members, managers = g.Managers }),
            queues = pbx.Data.Queues.Select(q => new
            {
                number = q.Number,
                name = q.Name,
                agents = q.Agents.Select(a => new { number = a.Number, loggedIn = a.LoggedIn })
            }),
            calls = control.ListCalls()
        }, web);
    }
});
ctl.MapGet("/calls", () => { lock (pbx.Sync) return Results.Json(control.ListCalls(), web); });

ctl.MapPost("/extensions/{ext}/presence", async (string ext, HttpRequest req) =>
{
    PresenceRequest? body;
    try { body = await Body<PresenceRequest>(req); } catch (System.Text.Json.JsonException e) { return BadJson(e); }
    return await Run(() => control.SetPresence(ext, body?.Profile, body?.Message));
});
ctl.MapDelete("/extensions/{ext}", (string ext) => Run(() => control.DeleteExtension(ext)));

ctl.MapPost("/queues/{queue}/agents/{ext}/login", (string queue, string ext) => Run(() => control.SetQueueLogin(ext, queue, true)));
ctl.MapPost("/queues/{queue}/agents/{ext}/logout", (string queue, string ext) => Run(() => control.SetQueueLogin(ext, queue, false)));
ctl.MapPost("/agents/{ext}/login", (string ext) => Run(() => control.SetQueueLogin(ext, null, true)));
ctl.MapPost("/agents/{ext}/logout", (string ext) => Run(() => control.SetQueueLogin(ext, null, false)));

ctl.MapPut("/groups/{id:int}", async (int id, HttpRequest req) =>
{
    GroupRequest? body;
    try { body = await Body<GroupRequest>(req); } catch (System.Text.Json.JsonException e) { return BadJson(e); }
    return await Run(() => control.UpdateGroup(id, body?.Name, body?.Members, body?.Managers));
});
ctl.MapDelete("/groups/{id:int}", (int id) => Run(() => control.DeleteGroup(id)));

ctl.MapPost("/calls", async (HttpRequest req) =>
{
    CallRequest? body;
    try { body = await Body<CallRequest>(req); } catch (System.Text.Json.JsonException e) { return BadJson(e); }
    return await Run(() => control.StartCall(body?.From, body?.To, body?.Agent));
});
ctl.MapPost("/calls/{id:int}/answer", async (int id, HttpRequest req) =>
{
    AnswerRequest? body;
    try { body = await Body<AnswerRequest>(req); } catch (System.Text.Json.JsonException e) { return BadJson(e); }
    return await Run(() => control.AnswerCall(id, body?.Agent));
});
ctl.MapPost("/calls/{id:int}/end", (int id) => Run(() => control.EndCall(id)));

log.LogInformation("Stand-in relay (not the product): http://{host}:{port}/{api}/ and hubs at /{{hubName}}; {ext} extensions, {groups} groups, {queues} queues from {data}",
    options.Host, options.Port, options.ApiVersion, data.Extensions.Count, data.Groups.Count, data.Queues.Count, dataPath);
app.Run();

record PresenceRequest(string? Profile, string? Message);
record CallRequest(string? From, string? To, string? Agent);
record AnswerRequest(string? Agent);
record GroupRequest(string? Name, List<string>? Members, List<string>? Managers);
