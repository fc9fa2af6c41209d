/*
 * Forwards ConnectionDeleteHub messages to subscribers of DeleteEvent. The constructor creates the
 * connection, ConnectToHub binds ReceiveConnectionDeleteEvent to RaiseEvent and then opens it with
 * TryInitialConnect, and DisposeConnection disposes it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;
using Models = PrireDor.Models;

namespace PrireDor.Shared
{
    /// <summary>
    /// Connection Delete Event
    /// </summary>
    public class ConnectionDeleteEvents : HubBase
    {
        /// <summary>
        /// Shared by every instance; constructing another one replaces it, and DisposeConnection
        /// disposes whichever connection was stored last.
        /// </summary>
        private static HubConnection connection;
        public ConnectionDeleteEvents()
        {
            connection = InitHub("ConnectionDeleteHub");
        }


        public event EventHandler<ConnectionEventArgs> DeleteEvent;
        public void RaiseEvent(ConnectionEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(ConnectionEventArgs e)
        {
            DeleteEvent?.Invoke(this, e);
        }


        public async Task ConnectToHub()
        {

            connection.On<ConnectionEventArgs>(HubClientMethodName.ReceiveConnectionDeleteEvent.ToString(), (args) =>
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
