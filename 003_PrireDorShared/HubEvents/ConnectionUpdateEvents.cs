/*
 * Forwards ConnectionUpdateHub messages to subscribers of UpdateEvent. The constructor creates the
 * connection, ConnectToHub binds ReceiveConnectionUpdateEvent to RaiseEvent before opening it with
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
    /// Connection Update Event
    /// </summary>
    public class ConnectionUpdateEvents : HubBase
    {
        /// <summary>
        /// Static, so all instances share it; a second constructor call replaces the connection the
        /// first one built.
        /// </summary>
        private static HubConnection connection;
        public ConnectionUpdateEvents()
        {
            connection = InitHub("ConnectionUpdateHub");
        }

        public event EventHandler<ConnectionEventArgs> UpdateEvent;
        public void RaiseEvent(ConnectionEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(ConnectionEventArgs e)
        {
            UpdateEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            // On adds a handler on each call, so calling ConnectToHub twice raises UpdateEvent
            // twice per message.
            connection.On<ConnectionEventArgs>(HubClientMethodName.ReceiveConnectionUpdateEvent.ToString(), (args) =>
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
