/*
 * Runs a loop for the life of the host that recalculates call-log and queue call-log summaries
 * through IDbAccess. Each pass uses the current values of the shared user settings (timezone,
 * filters, SLA). It then waits Frequency seconds before the next pass. Any failure waits 5 seconds
 * and retries, so the loop keeps running until the stopping token is cancelled.
 */
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    public class WallboardUpdaterService : BackgroundService, Quartz.IQuartzJobFactory
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IDbAccess _dbAccess;
        private readonly _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings;

        public WallboardUpdaterService(IServiceProvider serviceProvider, IDbAccess _dbAccess, _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings)
        {
            _serviceProvider = serviceProvider;
            this._dbAccess = _dbAccess;
            this._mySettings = _mySettings;
        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // A new scope per pass, so the scoped WallboardDbContext is disposed at the
                    // end of each iteration.
                    using var scope = _serviceProvider.CreateScope();
                    var _context = scope.ServiceProvider.GetRequiredService<WallboardDbContext>();
                    // Settings are read afresh on every pass, so changes made through the settings
                    // endpoints take effect on the next cycle.
                    await _dbAccess.UpdateCallLogSummary(_mySettings.SelectedTimezone, _mySettings.ExcludePlayFile, _mySettings.Shiftresult, _mySettings.CallCountStartTimeForSettings, _mySettings.CallCountEndTimeForSettings, _mySettings.isInternalCall, _mySettings.MinCallDuration);
                    await _dbAccess.UpdateQueueCallLogSummary(_mySettings.AnsweredSLA, 0, _mySettings.SelectedTimezone);

                    // Frequency is in seconds: 30 gives a 30000 ms wait. When shutdown cancels
                    // this delay, the catch's own delay throws at once on the cancelled token, and
                    // the exception ends ExecuteAsync.
                    await Task.Delay(_mySettings.Frequency * 1000, stoppingToken);
                }
                catch (Exception)
                {
                    await Task.Delay(5000, stoppingToken);
                }
            }
        }
    }
}
