/*
 * Forwards ConnectionInsertHub messages to subscribers of InsertEvent. The constructor creates the
 * connection, ConnectToHub binds ReceiveConnectionInsertEvent to RaiseEvent before opening it with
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
    /// Connection Insert Event
    /// </summary>
    public class ConnectionInsertEvents : HubBase
    {
        /// <summary>
        /// Static, so all instances share it; a second constructor call replaces the connection the
        /// first one built.
        /// </summary>
        private static HubConnection connection;
        public ConnectionInsertEvents()
        {
            connection = InitHub("ConnectionInsertHub");
        }


        public event EventHandler<ConnectionEventArgs> InsertEvent;
        public void RaiseEvent(ConnectionEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(ConnectionEventArgs e)
        {
            InsertEvent?.Invoke(this, e);
        }


        public async Task ConnectToHub()
        {

            // On adds a handler on each call, so calling ConnectToHub twice raises InsertEvent
            // twice per message.
            connection.On<ConnectionEventArgs>(HubClientMethodName.ReceiveConnectionInsertEvent.ToString(), (args) =>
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
