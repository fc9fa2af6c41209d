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

        public ServerWallBoardRelay(ILogger logger, WallboardServiceLibrary serviceLibrary)
        {
            _log = logger ?? Log.ForContext<ServerWallBoardRelay>();
            _serviceLibrary = serviceLibrary;
        }

        public override bool SetupRelay()
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_serviceLibrary._mySettings.ConnectionString))
                {
                    connection.Open();
                }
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
            _ = Task.Run(() => _serviceLibrary.StartCallEventListener());
        }
    }
}
