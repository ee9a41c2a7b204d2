/*
 * Static registry that routes messages to clients registered for the message's project.
 */
using System.Collections.Generic;
using System.Linq;

namespace ILVSLib.Notifications
{
    public static class NotificationsManager
    {
        static readonly List<INotificationClient> m_Clients = new List<INotificationClient>();

        public static void AddNotificationClient(INotificationClient client)
        {
            // Re-registering a client with the same client and group ids replaces the earlier one
            // instead of adding a duplicate.
            m_Clients.RemoveAll(c => c.NtfctnClientId == client.NtfctnClientId && c.NtfctnGroupId == client.NtfctnGroupId);
            m_Clients.Add(client);
        }

        public static void SendNotification(INotificationMessage message)
        {
            // Iterates a snapshot, so a handler may register clients during delivery. The return
            // value of HandleNotification is not checked.
            foreach (INotificationClient client in m_Clients.Where(c => c.NtfctnGroupId == message.ProjGID).ToList())
                client.HandleNotification(message);
        }
    }
}
