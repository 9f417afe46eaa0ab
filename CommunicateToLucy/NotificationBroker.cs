/*
 * Keeps one shared map from each notification name to a list of handler delegates; Register
 * appends to a name's list, Unregister removes from it, and PostNotification calls that list with
 * the sender and data.
 */
using System.Collections.Generic;

namespace ZalmeVan.CommunicateToLucy
{
    public class NotificationBroker
    {
        private static NotificationBroker _instance;
        private Dictionary<string, List<NotificationHandler>> subscriptionList = new Dictionary<string, List<NotificationHandler>>();
        private NotificationBroker()
        {
        }
        /// <summary>
        /// Created on first access, then the same instance is returned every time.
        /// </summary>
        public static NotificationBroker Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NotificationBroker();
                }
                return _instance;
            }
        }
        public void Register(NotificationHandler handler, string notificationName)
        {
            Preconditions.ThrowIfNull(handler);
            Preconditions.ThrowIfNullOrEmpty(notificationName);
            List<NotificationHandler> handlers;
            if (!subscriptionList.TryGetValue(notificationName, out handlers))
            {
                handlers = new List<NotificationHandler>();
                subscriptionList.Add(notificationName, handlers);
            }

            // Registering the same handler twice adds it twice, so it then runs twice per post.
            handlers.Add(handler);
        }
        public void Unregister(NotificationHandler handler, string notificationName)
        {
            Preconditions.ThrowIfNull(handler);
            Preconditions.ThrowIfNullOrEmpty(notificationName);
            List<NotificationHandler> handlers;
            if (subscriptionList.TryGetValue(notificationName, out handlers))
            {
                // Removes only the first matching entry; an emptied list stays under its name, and
                // an unknown name is ignored.
                handlers.Remove(handler);
            }
        }
        public void PostNotification(string notificationName, object sender = null, Dictionary<int, object> userInfo = null)
        {
            Preconditions.ThrowIfNullOrEmpty(notificationName);
            List<NotificationHandler> handlers;
            if (subscriptionList.TryGetValue(notificationName, out handlers))
            {
                // Handlers run in registration order over a copy of the list, so a handler may
                // register or unregister during the post; an unregistered name posts nothing, and an
                // exception from one handler stops the rest.
                new List<NotificationHandler>(handlers).ForEach(o => o(sender, userInfo));
            }
        }
    }
}
