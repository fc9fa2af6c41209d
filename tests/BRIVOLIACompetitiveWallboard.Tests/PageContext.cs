/*
 * Builds a bUnit host for the wallboard's Razor components, with the services the program
 * registers, backed by the settings, data access and database access from StandIns.NewServices.
 * Each PageContext gets its own settings and data objects, while the configuration and the
 * WallboardServiceLibrary passed in are shared. Session storage is an in-memory dictionary of JSON
 * strings. Tests can seed a login with SignIn before rendering and read afterwards what the pages
 * wrote, through SessionStore.Text.
 */
using System.Text.Json;
using _BRIVOLIA_Competitive_Wallboard.Authentication;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Pages;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Blazored.SessionStorage;
using Bunit;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using MudBlazor.Services;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>A page host with the services registered as Program registers them, over the stand-ins.</summary>
    public sealed class PageContext : BunitContext
    {
        /// <summary>
        /// This is the same instance that is registered as ISessionStorageService, so pages and the
        /// test read and write one dictionary.
        /// </summary>
        public SessionStore Session { get; } = new SessionStore();

        public PageContext(StandIns standIns, WallboardServiceLibrary library)
        {
            // Loose mode returns default results for JS calls that have no setup, so cookie reads
            // and other interop pass without each test mocking them.
            JSInterop.Mode = JSRuntimeMode.Loose;
            var (settings, dataAccess, dbAccess) = standIns.NewServices();
            Services.AddSingleton<IConfiguration>(standIns.Configuration);
            Services.AddSingleton<IUserSettings>(settings);
            // Registered both as its concrete type and as IDataAccess, so components that inject
            // either one share the same instance.
            Services.AddSingleton(dataAccess);
            Services.AddSingleton<IDataAccess>(dataAccess);
            Services.AddSingleton<IDbAccess>(dbAccess);
            Services.AddSingleton(library);
            Services.AddScoped<ChangelogService>();
            Services.AddScoped<CustomDialog>();
            // ProtectedSessionStorage needs the data protection services to be resolved.
            Services.AddDataProtection();
            Services.AddScoped<ProtectedSessionStorage>();
            Services.AddScoped<AuthenticationStateProvider, CustomAuthenticationStateProvider>();
            Services.AddSingleton<ISessionStorageService>(Session);
            Services.AddMudServices();
            Services.AddDevExpressBlazor();
            Services.AddLogging();
            // Gives components an IWebHostEnvironment whose web root is the application's wwwroot.
            Services.AddSingleton<IWebHostEnvironment>(new HostEnvironment());
        }

        /// <summary>What a successful login writes into the session (the pages are tried behind the licence check).</summary>
        public void SignIn(string extension, string userName, Role_Preferences roles)
        {
            // Every value is stored as JSON text, the way the storage service keeps it.
            // IsLoggedOut therefore holds the JSON string "false", not a boolean.
            Session.Values["LoginExtension"] = JsonSerializer.Serialize(extension);
            Session.Values["LoginUserName"] = JsonSerializer.Serialize(userName);
            Session.Values["IsLoggedOut"] = JsonSerializer.Serialize("false");
            Session.Values["Role_Preferences"] = JsonSerializer.Serialize(roles);
        }

        /// <summary>The README's try-it login: extension 103, a manager with every tab.</summary>
        public void SignInAsManager() =>
            SignIn("103", "103 David Moreau", new Role_Preferences { roleName = "managers", wallboard = true, queues = true, settings = true, reports = true, logs = true });

        internal sealed class HostEnvironment : IWebHostEnvironment
        {
            /// <summary>
            /// Built from StandIns.Root, so paths that components build from WebRootPath point at
            /// the application's real wwwroot folder. Both file providers are empty.
            /// </summary>
            public string WebRootPath { get; set; } = Path.Combine(StandIns.Root, "002_BRIVOLIACompetitiveWallboard", "wwwroot");
            public IFileProvider WebRootFileProvider { get; set; } = new NullFileProvider();
            public string ApplicationName { get; set; } = "BRIVOLIA_Competitive_Wallboard";
            public IFileProvider ContentRootFileProvider { get; set; } = new NullFileProvider();
            public string ContentRootPath { get; set; } = AppContext.BaseDirectory;
            public string EnvironmentName { get; set; } = "Development";
        }
    }

    /// <summary>The browser's sessionStorage, as the session storage service keeps it (JSON values by key).</summary>
    public sealed class SessionStore : ISessionStorageService
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        /// <summary>
        /// A missing key gives default(T). A present key is deserialized from its stored JSON.
        /// </summary>
        public ValueTask<T> GetItemAsync<T>(string key, CancellationToken cancellationToken = default) =>
            ValueTask.FromResult(Values.TryGetValue(key, out var json) ? JsonSerializer.Deserialize<T>(json) : default);

        /// <summary>
        /// Returns the stored JSON untouched, so a string value keeps its quotes. For example,
        /// "false" comes back as "\"false\"".
        /// </summary>
        public ValueTask<string> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default) =>
            ValueTask.FromResult(Values.TryGetValue(key, out var json) ? json : null);

        public ValueTask SetItemAsync<T>(string key, T data, CancellationToken cancellationToken = default)
        {
            Values[key] = JsonSerializer.Serialize(data);
            return ValueTask.CompletedTask;
        }

        public ValueTask SetItemAsStringAsync(string key, string data, CancellationToken cancellationToken = default)
        {
            Values[key] = data;
            return ValueTask.CompletedTask;
        }

        public ValueTask<bool> ContainKeyAsync(string key, CancellationToken cancellationToken = default) => ValueTask.FromResult(Values.ContainsKey(key));

        /// <summary>
        /// Decodes a stored JSON string for assertions, so "\"true\"" becomes true. It throws if
        /// the stored JSON is not a string.
        /// </summary>
        public string Text(string key) => Values.TryGetValue(key, out var json) ? JsonSerializer.Deserialize<string>(json) : null;
    }
}
