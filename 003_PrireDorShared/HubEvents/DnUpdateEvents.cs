/*
 * Relays dn update messages from the relay's dnUpdateHub to local subscribers. The constructor
 * builds the connection, ConnectToHub registers the handler before starting it, and each received
 * DnEventArgs is raised as UpdateEvent.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;

namespace PrireDor.Shared
{
    /// <summary>
    /// Dn Update Event
    /// </summary>
    public class DnUpdateEvents : HubBase
    {
        /// <summary>
        /// Static, so each new instance replaces the connection held by earlier instances.
        /// </summary>
        private static HubConnection connection;
        public DnUpdateEvents()
        {
            connection = InitHub("dnUpdateHub");
        }

        public event EventHandler<DnEventArgs> UpdateEvent;
        public void RaiseEvent(DnEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(DnEventArgs e)
        {
            UpdateEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            connection.On<DnEventArgs>(HubClientMethodName.ReceiveDnUpdateEvent.ToString(), (args) =>
            {
                RaiseEvent(args);
            });

            // Connect to hub
            await TryInitialConnect(connection);
        }

    }
}
