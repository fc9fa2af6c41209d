/*
 * Passes group delete messages from groupDeleteHub to local handlers. The constructor builds the
 * connection, ConnectToHub binds the receive method and then starts it, and each GroupEventArgs
 * arrives as DeleteEvent.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;

namespace PrireDor.Shared
{
    /// <summary>
    /// Group Delete Event
    /// </summary>
    public class GroupDeleteEvents : HubBase
    {
        /// <summary>
        /// Shared by every instance because it is static, so the latest constructor call decides
        /// which connection ConnectToHub uses.
        /// </summary>
        private static HubConnection connection;
        public GroupDeleteEvents()
        {
            connection = InitHub("groupDeleteHub");
        }

        public event EventHandler<GroupEventArgs> DeleteEvent;
        public void RaiseEvent(GroupEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(GroupEventArgs e)
        {
            DeleteEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            connection.On<GroupEventArgs>(HubClientMethodName.ReceiveGroupDeleteEvent.ToString(), (args) =>
            {
                RaiseEvent(args);
            });

            // Connect to hub
            await TryInitialConnect(connection);
        }

    }
}
