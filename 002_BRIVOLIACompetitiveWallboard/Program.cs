/*
 * Starts the web host. It configures Serilog and Kestrel, reads a settings-table row to decide
 * whether to add a SQL Server log sink, and registers the wallboard's services before building the
 * request pipeline. Several values are read once at startup and kept for the life of the process:
 * the global settings object from the database, the IUserSettings built from configuration, and
 * static properties on MySettings, the licensing manager and WallboardServiceLibrary. The
 * WallBoardRelay singleton is resolved explicitly after the build, so its connection is attempted
 * before the server starts listening. A fallback policy requires a signed-in user everywhere,
 * which is why the hubs and controllers are mapped with AllowAnonymous.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.ResponseCompression;
using Serilog;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Handlers;
using Microsoft.AspNetCore.SignalR;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using _BRIVOLIA_Competitive_Wallboard.Quartz;
using _BRIVOLIA_Competitive_Wallboard.Hubs;
using MudBlazor.Services;
using _BRIVOLIA_Competitive_Wallboard.Security;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using System.Reflection;
using Blazored.SessionStorage;

namespace _BRIVOLIA_Competitive_Wallboard
{

    public class Program
    {

		#region Added
        private static readonly Assembly LanvoLix_Ami = typeof(LanvoLix.SocketAmi).Assembly;
		private static readonly Assembly LanvoLix_Ami2 = typeof(LanvoLix.AmiCommand.Action.Action).Assembly;
		#endregion Added

		static void Main(string[] args)
        {
			var builder = WebApplication.CreateBuilder(args);
			Log.Logger = new LoggerConfiguration().ReadFrom.Configuration(builder.Configuration).CreateLogger(); // the static logger the services and pages write to

			builder.WebHost.ConfigureKestrel(serverOptions =>
			{
				// 100 * 1024 * 1024 = 104,857,600 bytes, so a request body of up to 100 MiB is
				// accepted.
				serverOptions.Limits.MaxRequestBodySize = 100 * 1024 * 1024;
			});
			
            // Custom DB Logging
            int intIsLoggingOn = 0;
            string strLogging;
            // Only a stored value of exactly 1 turns the database sink on. A missing row, a null
            // Value (read as "0"), a non-numeric value that makes Convert.ToInt32 throw, or any
            // database error leaves intIsLoggingOn at 0, and startup continues.
            try
            {
                using (DBContext dbContext = new DBContext())
                {
                    var vOptionData = dbContext.settingsoptions.Where(r => r.NAME == "DBLogger").FirstOrDefault();
                    if (vOptionData != null)
                    {
                      strLogging = vOptionData.Value ?? "0";
                      intIsLoggingOn = Convert.ToInt32(strLogging);
                    }
                }

            }
            catch { }

            if (intIsLoggingOn == 1)
            {
                var sqlServerSinkOptions = new Serilog.Sinks.MSSqlServer.MSSqlServerSinkOptions
                {
                    TableName = "Logging"
                };

                // This logger is separate from the static Log.Logger set above and writes only to
                // the "Logging" table through the "ConnectionString" connection string.
                var logger = new LoggerConfiguration()
                                .WriteTo.MSSqlServer(builder.Configuration.GetConnectionString("ConnectionString"),
                                                 sinkOptions: sqlServerSinkOptions).CreateLogger();

                // Registering it with dispose: true makes the container dispose the logger when
                // the host shuts down.
                builder.Services.AddSerilog(logger, dispose: true);
            }


            // The task is not awaited, so startup carries on while the global XConfig data loads
            // in the background.
            _ = Task.Run(async () => await DatabaseHelpers.InitGlobalXConfigData()); //Init Global XConfig


			builder.Services.AddSingleton<WallBoardRelay>(services =>
            {
                // The factory runs on first resolution, which the GetRequiredService call after
                // Build forces at startup. If SetupRelay fails, only an error is logged and the
                // unconnected relay is still registered and returned.
                ServerWallBoardRelay? relay = new ServerWallBoardRelay(services.GetService<ILogger>()!, services.GetRequiredService<Services.WallboardServiceLibrary>(), services.GetRequiredService<Services.IDbAccess>());
                if (relay.SetupRelay())
                {
                        relay.Connect();
                }
                else
                    Log.Error($"\n*************************************\nERROR - WALLBOARD RELAY CAN NOT START\nDATABASE NOT SETUP OR CONNECTION TO DATABASE FAILED!!\n*************************************");

                return relay;

            });


			#region Added
			// Scoped, so each request scope (each circuit, in Blazor Server) gets its own handler
			// instance.
			builder.Services.AddScoped<IAntiforgeryHandler, IgnoreCrossSiteAntiforgeryHandler>(s =>
				 new IgnoreCrossSiteAntiforgeryHandler());
			#endregion Added
			
			
			#region Added
			builder.Services.AddRazorPages(options => {
			// Makes the MainDefault page answer at the site root as well, with one optional id
			// segment, e.g. "/" and "/42".
			options.Conventions.AddPageRoute("/MainDefault", "/{id?}");
			});

			builder.Services.AddAntiforgery();

			// Result blocks until the global settings are loaded. The loaded object is registered
			// as a singleton under its own type, so later changes in the database are not seen
			// until restart.
			using (DBContext dbContext = new DBContext())
			{
				builder.Services.AddSingleton(dbContext.GetGlobalSettings().Result);
			}


			builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
			.AddCookie(options =>
			{
				// With sliding expiration, ASP.NET Core reissues the cookie once more than half of
				// the 15 minutes has passed. For example, a request at minute 9 after sign-in
				// gives a new expiry at minute 24.
				options.ExpireTimeSpan = TimeSpan.FromMinutes(15);
				options.LoginPath = "/login";
				options.AccessDeniedPath = "/access-denied";
				options.SlidingExpiration = true;
			});
			
			builder.Services.AddAuthorization(options =>
			{
				// Applies to every endpoint that has no authorization metadata of its own; the hub
				// and controller mappings below opt out with AllowAnonymous.
				options.FallbackPolicy = new AuthorizationPolicyBuilder()
				.RequireAuthenticatedUser()
				.Build();
			});
			#endregion Added
			
            builder.Services.AddCascadingAuthenticationState();
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddDxBlazorComponents(options =>
            {
                options.UseMemoryCache = false;
            });
            builder.Services.AddMudServices();
            builder.Services.AddServerSideBlazor(opts =>
            {
                // Circuit limits: up to 500 render batches may await acknowledgement, and up to
                // 500 disconnected circuits are kept for 200 minutes. A JS interop call may run
                // for 1000 seconds, about 16.7 minutes.
                opts.DetailedErrors = true;
				opts.MaxBufferedUnacknowledgedRenderBatches = 500;
				opts.JSInteropDefaultCallTimeout = TimeSpan.FromSeconds(1000);
				opts.DisconnectedCircuitMaxRetained = 500;
				opts.DisconnectedCircuitRetentionPeriod = TimeSpan.FromMinutes(200);
            }).AddHubOptions(options => {
				// A client is dropped only after 1000 seconds without a message, and the handshake
				// may also take up to 1000 seconds.
				options.ClientTimeoutInterval = TimeSpan.FromSeconds(1000);
				options.HandshakeTimeout = TimeSpan.FromSeconds(1000);
				options.MaximumParallelInvocationsPerClient = 500;
                options.EnableDetailedErrors = true;
            });

			#region Added
			// WebSocket compression to reduce bandwidth usage; UseResponseCompression is applied in the middleware below.
			builder.Services.AddResponseCompression(options =>
			{
				// Compression is off for HTTPS responses by default, so without this flag the
				// HTTPS traffic would go uncompressed.
				options.EnableForHttps = true;
			});
			#endregion Added


            // AddHostedService and AddSingleton each create their own WallboardUpdaterService
            // instance, so the hosted service and the IQuartzJobFactory are different objects.
            builder.Services.AddHostedService<WallboardUpdaterService>();
            builder.Services.AddSingleton<IQuartzJobFactory, WallboardUpdaterService>();
          
            builder.Services.AddDbContext<DBContext>();
            // Built once from configuration. The ! operators only silence the compiler, so a
            // missing key leaves the property null, and a missing PrireDorPort reads as 0.
            builder.Services.AddSingleton<IUserSettings>(new UserSettings
            {
                ConnectionString = builder.Configuration.GetConnectionString("ConnectionString")!,
                FileLocationPath = builder.Configuration["FileLocationPath"]!,
                PrireDorProtocol = builder.Configuration["AppSettings:PrireDorProtocol"]!,
                PrireDorDnsName = builder.Configuration["AppSettings:PrireDorDnsName"]!,
                PrireDorPort = builder.Configuration.GetValue<int>("AppSettings:PrireDorPort"),
                ApiVersion = builder.Configuration["AppSettings:ApiVersion"]!,
                // the look of the header until Branding saves its own (as SiteSettingsController.ResetChanges has it; logo and header text as the Branding tab's reset)
                GradientTop = "#594ae2",
                GradientBottom = "#594ae2",
                GridColor = "#594ae2",
                MenuLogo = "Images/LanvoLix.png",
                HeaderClientText = "BRIVOLIA",
                PrefixHeader = "BRIVOLIA Competitive Wallboard"
            });
            MySettings.ConnectionString = builder.Configuration.GetConnectionString("ConnectionString")!; // the older pages' settings
            builder.Services.AddSingleton<Services.WallboardServiceLibrary>();
            builder.Services.AddSingleton<Services.DataAccess>();
            // Forwards IDataAccess to the DataAccess singleton, so both types resolve to one
            // shared instance.
            builder.Services.AddSingleton<Services.IDataAccess>(services => services.GetRequiredService<Services.DataAccess>());
            builder.Services.AddSingleton<Services.IDbAccess, Services.DbAccess>();
            builder.Services.AddScoped<Services.ChangelogService>();
            builder.Services.AddScoped<Pages.CustomDialog>();
            // Scoped, so each Blazor circuit gets its own authentication state provider.
            builder.Services.AddScoped<AuthenticationStateProvider, Authentication.CustomAuthenticationStateProvider>();
            builder.Services.AddBlazoredSessionStorage();
            builder.Services.AddControllers();
            // These static properties are set before Build, so they hold values before any service
            // is created.
            LanvoLix.Licensing.LanvoLixLicenseManager.RouteProbeAddress = builder.Configuration["Licensing:RouteProbeAddress"]!;
            Services.WallboardServiceLibrary.ProductVersionsUrl = builder.Configuration["Updater:ProductVersionsUrl"]!;

            var app = builder.Build();

            // Configure the HTTP request pipeline.
            if (!app.Environment.IsDevelopment())
            {
				// Runs only outside Development, where errors go to the /Error page and HSTS
				// headers are sent.
				app.UseHttpsRedirection();
				app.UseExceptionHandler("/Error", createScopeForErrors: true);
				// The default HSTS value is 30 days. You may want to change this for production scenarios, see https://aka.ms/aspnetcore-hsts.
				app.UseHsts();
            }

			#region Added
			// Placed before the static-file middleware, so static file responses can also be
			// compressed.
			app.UseResponseCompression();
			#endregion Added

            app.UseStaticFiles();
            // CreateDirectory creates the FileLocationPath folder if it does not exist and returns
            // it either way. Files in that folder are then served under /LanvoLixImageFiles.
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(Directory.CreateDirectory(builder.Configuration["FileLocationPath"]!).FullName),
                RequestPath = "/LanvoLixImageFiles"
            });
            app.UseRouting();

            app.MapBlazorHub().AllowAnonymous();
            app.MapHub<Services.WallboardServiceLibrary>("/LanvoLixCWallboardHub").AllowAnonymous();
            // Resolving the singleton here runs its factory, so SetupRelay and Connect happen
            // before app.Run.
            app.Services.GetRequiredService<WallBoardRelay>();

			#region Added
			app.UseAntiforgery();
			app.MapControllers().AllowAnonymous();
			app.UseAuthentication();
			app.UseAuthorization();
			app.MapRazorPages();
			#endregion Added

            // Any request that matches no other endpoint renders the MainDefault page.
            app.MapFallbackToPage("/MainDefault");
            app.Run();
        }
    }
}
