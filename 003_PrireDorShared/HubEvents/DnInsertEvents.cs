/*
 * Raises InsertEvent for each ReceiveDnInsertEvent message from dnInsertHub. The constructor
 * builds the connection; ConnectToHub registers the handler and only then starts the connection
 * with TryInitialConnect, so no message arrives unhandled.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;
using Models = PrireDor.Models;

namespace PrireDor.Shared
{
    /// <summary>
    /// Dn Insert Event
    /// </summary>
    public class DnInsertEvents : HubBase
    {
        /// <summary>
        /// Static: every instance uses and disposes the connection built by the most recent
        /// constructor.
        /// </summary>
        private static HubConnection connection;
        public DnInsertEvents()
        {
            connection = InitHub("dnInsertHub");
        }

        public event EventHandler<DnEventArgs> InsertEvent;
        public void RaiseEvent(DnEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(DnEventArgs e)
        {
            InsertEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            connection.On<DnEventArgs>(HubClientMethodName.ReceiveDnInsertEvent.ToString(), (args) =>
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
