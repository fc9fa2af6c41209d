/*
 * Relays cdrHub messages as a .NET event. The constructor builds the connection with InitHub;
 * ConnectToHub registers a ReceiveCdrEvent handler that raises CdrEvent with the received
 * arguments, then starts the connection through TryInitialConnect.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;
using Models = PrireDor.Models;

namespace PrireDor.Shared
{
    /// <summary>
    /// CDR Event
    /// </summary>
    public class CdrEvents : HubBase
    {
        /// <summary>
        /// Static and public, so each new instance overwrites it for all instances and
        /// DisposeConnection disposes the last one stored.
        /// </summary>
        public static HubConnection connection;
        public CdrEvents()
        {
            connection = InitHub("cdrHub");
        }

        public event EventHandler<CdrEventArgs> CdrEvent;
        public void RaiseEvent(CdrEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(CdrEventArgs e)
        {
            CdrEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {
            connection.On<CdrEventArgs>(HubClientMethodName.ReceiveCdrEvent.ToString(), (args) =>
            {
                RaiseEvent(args);
            });

            // Connect to hub
            await TryInitialConnect(connection);
        }

        public async Task DisposeConnection()
        {
            await connection.DisposeAsync();
        }

    }
}
