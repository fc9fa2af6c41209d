/*
 * Runs the external processes the tests depend on and gives the tests ways to reach them. The
 * constructor points the program's static addresses at the test configuration, launches three
 * built programs from the solution's stubs folder on ports taken from appsettings.json, then
 * blocks until each port accepts connections. Tests then use NewSettings or NewServices to build
 * program objects against the same database, read and poll it with QueryAsync and
 * WaitForValueAsync, drive the relay with ControlAsync and share one started call-event listener.
 * Dispose kills the process trees and deletes the temporary data folder.
 */
using System.Diagnostics;
using System.Net.Sockets;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>
    /// Starts the SQL Server, relay and key manager stand-ins (built with the solution) on the ports of the tests'
    /// appsettings.json, with the databases made from the project's schema scripts, for one test run.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        /// <summary>
        /// Found once by walking up from the test output folder until a folder holds the solution
        /// file.
        /// </summary>
        public static readonly string Root = FindRoot();
        public IConfiguration Configuration { get; } = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
        public string ConnectionString => Configuration.GetConnectionString("ConnectionString")!;
        /// <summary>
        /// The relay is reached on the loopback address at the same port the relay process is
        /// started with.
        /// </summary>
        public string RelayUrl => $"http://127.0.0.1:{Configuration["AppSettings:PrireDorPort"]}";
        /// <summary>
        /// Collects the standard output lines of every started process; writers lock the list
        /// because the handlers run on other threads.
        /// </summary>
        public List<string> Output { get; } = new List<string>();

        private readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// A new folder for each run, so database files and agent photos never carry over from one
        /// run to another.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "wallboard-tests-" + Guid.NewGuid().ToString("N"));

        public StandIns()
        {
            // the addresses the code names, pointed at this machine as Program.cs points them
            LanvoLix.Licensing.LanvoLixLicenseManager.RouteProbeAddress = Configuration["Licensing:RouteProbeAddress"]!;
            WallboardServiceLibrary.ProductVersionsUrl = Configuration["Updater:ProductVersionsUrl"]!;
            // The build configuration is the name of the folder above the output folder
            // (bin/Debug/net10.0 gives Debug), so the processes come from the same configuration
            // as the tests.
            string configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent!.Name;
            string Output(string project) => Path.Combine(Root, "stubs", project, "bin", configuration, "net10.0");
            var sql = new SqlConnectionStringBuilder(ConnectionString);
            // The port is the part after the comma in the data source, so "host,14330" gives
            // 14330. Each --script pairs a database name with the script that creates it.
            Start(Output("SqlServer"), "SqlServerStandIn.dll", "--port", sql.DataSource.Split(',')[1], "--data", dataFolder,
                "--script", $"{sql.InitialCatalog}={Path.Combine(Root, "002_BRIVOLIACompetitiveWallboard", "Database", "Wallboard.sql")}",
                "--script", $"BRIVOLIA Custom Presence Status={Path.Combine(Root, "002_BRIVOLIACompetitiveWallboard", "Database", "CustomPresence.sql")}",
                "--script", $"Exporter={Path.Combine(Root, "stubs", "Exporter", "Exporter.sql")}");
            // The relay reads the Exporter database on the same server, through a copy of the
            // connection string with only the catalog changed.
            Start(Output("Relay"), "Relay.dll", "--port", Configuration["AppSettings:PrireDorPort"]!,
                "--Relay:ExporterConnectionString=" + new SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = "Exporter" });
            // GetLeftPart(Authority) keeps scheme, host and port and drops any path, leaving a
            // bare address for --urls.
            Start(Output("KeyManager"), "KeyManager.dll", "--urls", new Uri(Configuration["Licensing:KeyManagerUrl"]!).GetLeftPart(UriPartial.Authority));
            // The ports are awaited only after all three processes are started, so the processes
            // start up in parallel.
            WaitForPort(int.Parse(sql.DataSource.Split(',')[1]));
            WaitForPort(int.Parse(Configuration["AppSettings:PrireDorPort"]!));
            WaitForPort(new Uri(Configuration["Licensing:KeyManagerUrl"]!).Port);
        }

        /// <summary>The settings object as Program registers it: in-memory values from the configuration, the rest from the settings table.</summary>
        public UserSettings NewSettings() => new UserSettings
        {
            ConnectionString = ConnectionString,
            FileLocationPath = Path.Combine(dataFolder, "files"),
            PrireDorProtocol = Configuration["AppSettings:PrireDorProtocol"]!,
            PrireDorDnsName = Configuration["AppSettings:PrireDorDnsName"]!,
            PrireDorPort = int.Parse(Configuration["AppSettings:PrireDorPort"]!),
            ApiVersion = Configuration["AppSettings:ApiVersion"]!
        };

        /// <summary>
        /// Null until the first call, then the one task that every later and concurrent caller
        /// awaits.
        /// </summary>
        private Task<WallboardServiceLibrary> listener;

        /// <summary>The service library as the program's relay start runs it (once per process: its relay client is static).</summary>
        public Task<WallboardServiceLibrary> StartedListenerAsync()
        {
            // The lock only guards the ??=, so two tests can't start two listeners; a failed start
            // stays cached as a faulted task and fails every later await.
            lock (processes)
                return listener ??= StartListenerAsync();
        }

        private async Task<WallboardServiceLibrary> StartListenerAsync()
        {
            var (settings, dataAccess, dbAccess) = NewServices();
            var library = new WallboardServiceLibrary(settings, dataAccess, dbAccess);
            // SetupRelay must succeed before the listener starts; a false from either call fails
            // the test that awaits this.
            var relay = new _BRIVOLIA_Competitive_Wallboard.Hubs.ServerWallBoardRelay(null, library, dbAccess);
            Assert.True(relay.SetupRelay());
            Assert.True(await library.StartCallEventListener());
            return library;
        }

        public async Task<string> ControlAsync(string path, string json = null)
        {
            using var http = new HttpClient();
            // Sends an empty JSON object when no body is given; a non-success status fails the
            // test with the response body as the message.
            var response = await http.PostAsync(RelayUrl + "/control/" + path, new StringContent(json ?? "{}", System.Text.Encoding.UTF8, "application/json"));
            string body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, body);
            return body;
        }

        public (UserSettings settings, DataAccess dataAccess, DbAccess dbAccess) NewServices()
        {
            var settings = NewSettings();
            // Each call makes new accessors over one fresh settings object that both of them
            // share.
            return (settings, new DataAccess(Configuration, settings), new DbAccess(Configuration, settings));
        }

        public async Task<List<Dictionary<string, object>>> QueryAsync(string sql, params (string name, object value)[] parameters)
        {
            using var connection = new SqlConnection(ConnectionString);
            await connection.OpenAsync();
            using var command = new SqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            using var reader = await command.ExecuteReaderAsync();
            var rows = new List<Dictionary<string, object>>();
            while (await reader.ReadAsync())
                rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.GetValue(i), StringComparer.OrdinalIgnoreCase));
            return rows;
        }

        public async Task<int> ExecuteAsync(string sql)
        {
            using var connection = new SqlConnection(ConnectionString);
            await connection.OpenAsync();
            using var command = new SqlCommand(sql, connection);
            return await command.ExecuteNonQueryAsync();
        }

        /// <summary>Waits until the query's first value equals the expected text (events travel asynchronously).</summary>
        public async Task<string> WaitForValueAsync(string sql, string expected, int seconds = 20)
        {
            string last = null;
            // Polls every 200 ms until the deadline and returns the last value seen, so a timeout
            // gives back the differing value instead of throwing; a query with no rows counts as
            // null.
            for (var stop = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < stop; await Task.Delay(200))
            {
                var rows = await QueryAsync(sql);
                last = rows.Count == 0 ? null : Convert.ToString(rows[0].Values.First());
                if (last == expected)
                    break;
            }
            return last;
        }

        private void Start(string folder, string dll, params string[] arguments)
        {
            // Runs the dll through the dotnet host with its output folder as the working
            // directory; ArgumentList passes each argument as is, so paths with spaces need no
            // quoting.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(folder, dll));
            foreach (var argument in arguments)
                start.ArgumentList.Add(argument);
            var process = Process.Start(start)!;
            process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
            // Standard error is read and dropped so its redirected stream keeps draining.
            process.ErrorDataReceived += (_, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            processes.Add(process);
        }

        private static void WaitForPort(int port)
        {
            // Tries a TCP connection every 200 ms for up to 60 seconds; a refused connection
            // raises SocketException and the loop tries again.
            for (var stop = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < stop; Thread.Sleep(200))
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException)
                {
                }
            }
            throw new TimeoutException($"port {port} did not open");
        }

        private static string FindRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            // If no folder up to the root holds the solution file, Parent becomes null and the
            // next check throws.
            while (!File.Exists(Path.Combine(folder.FullName, "BRIVOLIACompetitiveWallboard.sln")))
                folder = folder.Parent!;
            return folder.FullName;
        }

        public void Dispose()
        {
            foreach (var process in processes)
            {
                // Kill(true) ends the whole process tree; an InvalidOperationException from a
                // process that can no longer be killed is ignored.
                try { process.Kill(true); process.WaitForExit(5000); } catch (InvalidOperationException) { }
            }
            // An IOException while deleting is ignored, so cleanup never fails the run.
            try { Directory.Delete(dataFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
