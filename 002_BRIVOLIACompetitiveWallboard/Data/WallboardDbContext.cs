// Program.cs names this same context DBContext (new DBContext(), AddDbContext<DBContext>()): one EF Core context, two names.
global using DBContext = _BRIVOLIA_Competitive_Wallboard.Data.WallboardDbContext;

using _BRIVOLIA_Competitive_Wallboard.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// The EF Core context of the wallboard database. DbAccess builds it with its own options; DI and the
    /// parameterless constructor (Program.cs, as DBContext) let it find the connection itself:
    /// ConnectionStrings:DefaultConnection and DatabaseProvider ("sqlserver", or "mysql" through Pomelo).
    /// </summary>
    public class WallboardDbContext : DbContext
    {
        private readonly IConfiguration? _configuration;

        public WallboardDbContext(DbContextOptions<WallboardDbContext> options, IConfiguration configuration)
            : base(options)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// A context that reads appsettings.json from the program's folder.
        /// </summary>
        public WallboardDbContext()
        {
            // The file is optional. When it is missing, DatabaseProvider is null and OnConfiguring
            // throws.
            _configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .Build();
        }

        public DbSet<CallLogSummary> CallLogSummary { get; set; }
        public DbSet<QueueAgents> QueueAgents { get; set; }
        public DbSet<QueueCallsDay> QueueCallsDay { get; set; }
        public DbSet<QueueCallLogSummary> QueueCallLogSummary { get; set; }
        public DbSet<AgentPresenceStatus> AgentPresenceStatus { get; set; }
        public DbSet<SettingsOption> settingsoptions { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Options given by DbAccess or DI win; the configuration is read only when the context
            // was built without any.
            if (optionsBuilder.IsConfigured || _configuration == null)
                return;

            string? connectionString = _configuration.GetConnectionString("DefaultConnection");
            string? databaseProvider = _configuration.GetValue<string>("DatabaseProvider");
            // The match ignores case; any other value, including a missing setting, throws.
            switch (databaseProvider?.ToLower())
            {
                case "sqlserver":
                    optionsBuilder.UseSqlServer(connectionString);
                    break;
                case "mysql":
                    // AutoDetect opens a connection to read the server version every time a
                    // context is configured this way.
                    optionsBuilder.UseMySql(connectionString, ServerVersion.AutoDetect(connectionString));
                    break;
                default:
                    throw new InvalidOperationException("Unsupported database provider: " + databaseProvider);
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // One row per extension, per extension and queue pair, per queue number, and per
            // setting NAME.
            modelBuilder.Entity<CallLogSummary>().ToTable("CallLogSummary").HasKey(c => c.Extension);
            modelBuilder.Entity<QueueAgents>().ToTable("QueueAgents").HasKey(q => new { q.Extension, q.QueueNum });
            modelBuilder.Entity<QueueCallsDay>().ToTable("QueueCalls_Day").HasKey(q => q.Id);
            modelBuilder.Entity<QueueCallLogSummary>().ToTable("QueueCallLogSummary").HasKey(q => q.QueueNumber);
            modelBuilder.Entity<AgentPresenceStatus>().ToTable("AgentPresenceStatus").HasKey(a => a.Id);
            modelBuilder.Entity<SettingsOption>().ToTable("settingsoptions").HasKey(s => s.NAME);
        }

        /// <summary>
        /// The global options (table settingsoptions); empty when the table cannot be read.
        /// </summary>
        public async Task<List<SettingsOption>> GetGlobalSettings()
        {
            try
            {
                // Read without tracking, so changes to the returned objects are not saved.
                return await settingsoptions.AsNoTracking().ToListAsync();
            }
            catch (Exception ex)
            {
                // Errors end up as an empty list, so callers cannot tell a failure from an empty
                // table.
                Log.Error("Method: GetGlobalSettings, ERROR: " + ex.Message);
                return new List<SettingsOption>();
            }
        }
    }
}
