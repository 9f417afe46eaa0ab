using System.Collections.Generic;

namespace ZalmeVan.CommunicateToLucy
{
    /// <summary>
    /// A handler that NotificationBroker calls with the sender and data of a posted notification.
    /// </summary>
    public delegate void NotificationHandler(object sender, Dictionary<int, object> userInfo);
}
