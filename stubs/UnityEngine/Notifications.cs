/*
 * Stand-in for the Unity engine: the device's notification service (a device, not rebuilt).
 * Registering prints what was asked for.
 */
using System;

namespace UnityEngine.iOS
{
    [Flags]
    public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }

    public static class NotificationServices
    {
        public static void RegisterForNotifications(NotificationType notificationTypes)
        {
            Console.WriteLine("Notifications: registered for " + notificationTypes);
        }
    }
}
