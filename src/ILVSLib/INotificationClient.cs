/*
 * Notification contract. NotificationsManager treats client id plus group id as a client's
 * identity, and delivers a message only to clients whose group id equals its ProjGID.
 */
using System;

namespace ILVSLib
{
    public interface INotificationClient
    {
        Guid NtfctnClientId { get; }
        Guid NtfctnGroupId { get; }
        NotificationClientClass NtfctnClass { get; }
        bool HandleNotification(INotificationMessage message);
    }

    public interface INotificationMessage
    {
        Guid ProjGID { get; }
    }
}
