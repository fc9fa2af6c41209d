/*
 * Raises DeleteEvent for each ReceiveDnDeleteEvent message from dnDeleteHub. The constructor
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
    /// Dn Delete Event
    /// </summary>
    public class DnDeleteEvents : HubBase
    {
        /// <summary>
        /// Static: every instance uses and disposes the connection built by the most recent
        /// constructor.
        /// </summary>
        private static HubConnection connection;
        public DnDeleteEvents()
        {
            connection = InitHub("dnDeleteHub");
        }

        public event EventHandler<DnEventArgs> DeleteEvent;
        public void RaiseEvent(DnEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(DnEventArgs e)
        {
            DeleteEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            connection.On<DnEventArgs>(HubClientMethodName.ReceiveDnDeleteEvent.ToString(), (args) =>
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
