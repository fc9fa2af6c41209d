/*
 * Raises UpdateEvent for each queue login status message received on queueLoginStatusUpdateHub.
 * The constructor creates the connection, and ConnectToHub first registers the receive method and
 * then starts the connection, so subscribers should attach to UpdateEvent before messages begin.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using PrireDor.Models.Event;

namespace PrireDor.Shared
{
    /// <summary>
    /// Queue Login Status Update Event
    /// </summary>
    public class QueueLoginStatusUpdateEvents : HubBase
    {
        /// <summary>
        /// Static, so every instance uses the connection built by the most recent constructor.
        /// </summary>
        private static HubConnection connection;
        public QueueLoginStatusUpdateEvents()
        {
            connection = InitHub("queueLoginStatusUpdateHub");
        }

        public event EventHandler<QueueLoginStatusUpdateEventArgs> UpdateEvent;
        public void RaiseEvent(QueueLoginStatusUpdateEventArgs args)
        {
            OnEvent(args);
        }
        protected virtual void OnEvent(QueueLoginStatusUpdateEventArgs e)
        {
            UpdateEvent?.Invoke(this, e);
        }

        public async Task ConnectToHub()
        {

            connection.On<QueueLoginStatusUpdateEventArgs>(HubClientMethodName.ReceiveQueueLoginStatusUpdateEvent.ToString(), (args) =>
            {
                RaiseEvent(args);
            });

            // Connect to hub
            await TryInitialConnect(connection);
        }

    }
}
