/*
 * Forwards group update messages from groupUpdateHub as UpdateEvent. Construction builds the
 * connection, and ConnectToHub registers the handler before starting, so no message arrives before
 * a handler exists.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;

namespace PrireDor.Shared
{
    /// <summary>
    /// Group Update Event
    /// </summary>
    public class GroupUpdateEvents : HubBase
    {
        /// <summary>
        /// Static, so a second instance overwrites the first one's connection.
        /// </summary>
        private static HubConnection connection;
        public GroupUpdateEvents()
        {
            connection = InitHub("groupUpdateHub");
        }

        public event EventHandler<GroupEventArgs> UpdateEvent;
        public void RaiseEvent(GroupEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(GroupEventArgs e)
        {
            UpdateEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            connection.On<GroupEventArgs>(HubClientMethodName.ReceiveGroupUpdateEvent.ToString(), (args) =>
            {
                RaiseEvent(args);
            });

            // Connect to hub
            await TryInitialConnect(connection);
        }

    }
}
