/*
 * Builds SignalR client connections to the relay and starts them with a few retries. Subclasses
 * call InitHub, register their handlers, then call TryInitialConnect. The URL is read from
 * RelaySettings when InitHub runs, so those settings must be filled in first.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Serilog;

namespace PrireDor.Shared
{
    /// <summary>
    /// Base of the relay's hub event classes: one SignalR connection per hub, at {protocol}://{host}:{port}/{hubName}.
    /// </summary>
    public class HubBase
    {
        /// <summary>
        /// Number of StartAsync tries before TryInitialConnect gives up.
        /// </summary>
        private const int InitialConnectAttempts = 3;

        protected HubConnection InitHub(string hubName)
        {
            return new HubConnectionBuilder()
                .WithUrl($"{RelaySettings.RelayProtocol}://{RelaySettings.RelayDnsName}:{RelaySettings.RelayPort}/{hubName}")
                .WithAutomaticReconnect()
                .Build();
        }

        protected async Task TryInitialConnect(HubConnection connection)
        {
            for (int attempt = 1; attempt <= InitialConnectAttempts; attempt++)
            {
                try
                {
                    await connection.StartAsync();
                    return;
                }
                catch (Exception ex)
                {
                    Log.Error("HubBase: connect attempt {attempt} of {total} failed: {err}", attempt, InitialConnectAttempts, ex.Message);
                    // Waits 1 second after the first failure and 2 after the second, with no wait
                    // after the third. After the last failure the method returns without throwing,
                    // and the connection stays unstarted.
                    if (attempt < InitialConnectAttempts)
                        await Task.Delay(TimeSpan.FromSeconds(attempt));
                }
            }
        }
    }
}
