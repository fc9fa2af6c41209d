/*
 * SetupRelay first opens and closes a SqlConnection to prove that the database answers. It then
 * blocks on creating the Exporter dependencies and four procedures, and returns false on any
 * exception. Connect starts the service library's call event listener on the thread pool. Connect
 * checks nothing itself, so running it only after SetupRelay returns true is left to the caller.
 */
using _BRIVOLIA_Competitive_Wallboard.Services;
using Microsoft.Data.SqlClient;
using Serilog;

namespace _BRIVOLIA_Competitive_Wallboard.Hubs
{
    /// <summary>
    /// Starts the call event listener of the service library against the relay, once the database answers.
    /// </summary>
    public class ServerWallBoardRelay : WallBoardRelay
    {
        private readonly ILogger _log;
        private readonly WallboardServiceLibrary _serviceLibrary;
        private readonly IDbAccess _dbAccess;

        public ServerWallBoardRelay(ILogger logger, WallboardServiceLibrary serviceLibrary, IDbAccess dbAccess)
        {
            // A null logger falls back to Serilog's static logger, tagged with this class.
            _log = logger ?? Log.ForContext<ServerWallBoardRelay>();
            _serviceLibrary = serviceLibrary;
            _dbAccess = dbAccess;
        }

        public override bool SetupRelay()
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_serviceLibrary._mySettings.ConnectionString))
                {
                    connection.Open();
                }
                // The report and statistics procedures read the Exporter database; they are (re)created at every start.
                string exporterDatabase = _serviceLibrary._mySettings.ExporterDatabaseName;
                // Dependencies are created before the procedures; because each call is blocked on
                // in turn, the first failure skips the remaining steps and SetupRelay returns
                // false.
                _dbAccess.EnsureExporterDependencies(exporterDatabase).GetAwaiter().GetResult();
                _dbAccess.CreateExtensionStatisticsSP(exporterDatabase).GetAwaiter().GetResult();
                _dbAccess.CreateQueueStatisticsSP(exporterDatabase).GetAwaiter().GetResult();
                _dbAccess.CreateExtensionCallLogReportSP(exporterDatabase).GetAwaiter().GetResult();
                _dbAccess.CreateQueueLogReportSP(exporterDatabase).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Method: SetupRelay, Error: " + ex.Message);
                return false;
            }
        }

        public override void Connect()
        {
            // Fire-and-forget: the task is discarded, so Connect returns at once and exceptions
            // from the listener are not observed here.
            _ = Task.Run(() => _serviceLibrary.StartCallEventListener());
        }
    }
}
