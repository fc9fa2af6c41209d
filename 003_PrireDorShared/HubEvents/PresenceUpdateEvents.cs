/*
 * Turns presence update messages from presenceUpdateHub into UpdateEvent calls. The constructor
 * creates the connection, and ConnectToHub must then be awaited to register the handler and start
 * it; until then no events fire.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;

namespace PrireDor.Shared
{
    /// <summary>
    /// Presence Update Event
    /// </summary>
    public class PresenceUpdateEvents : HubBase
    {
        /// <summary>
        /// A static field, so creating another instance swaps the connection for all instances.
        /// </summary>
        private static HubConnection connection;
        public PresenceUpdateEvents()
        {
            connection = InitHub("presenceUpdateHub");
        }

        public event EventHandler<PresenceEventArgs> UpdateEvent;
        public void RaiseEvent(PresenceEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(PresenceEventArgs e)
        {
            UpdateEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            connection.On<PresenceEventArgs>(HubClientMethodName.ReceivePresenceUpdateEvent.ToString(), (args) =>
            {
                RaiseEvent(args);
            });

            // Connect to hub
            await TryInitialConnect(connection);
        }

    }
}
