/*
 * Base notification handler whose members are virtual so a platform subclass can override them;
 * here scheduling only writes a log line, and the clearing and rescheduling helpers do nothing.
 */
using System;
using UnityEngine;

public class NotificationHandler
{
    public enum NotificationType
    {
        DEFAULT = 0,
        ENERGY = 1,
        ONE_DAY = 2,
        SEVEN_DAY = 3,
        MONTH = 4,
        /// <summary>
        /// MAX comes after the last real type, so its value equals the number of types before it:
        /// five.
        /// </summary>
        MAX
    }

    public virtual void ScheduleLocalNotification(NotificationType type, string message, DateTime fireDate)
    {
        D.Log(string.Format("Scheduling notification {0} at {1} : {2}", type, fireDate.ToString(), message), false);
    }

    public virtual void DebugReusableNotification(string message, DateTime fireDate)
    {
    }

    public virtual void ClearAllLocalNotifications()
    {
    }

    public virtual void ReschedAllLocalNotifications()
    {
        ReschedNotificationForEnergyFull();
        ReschedNotificationForComeBackAndPlay();
    }

    protected void ReschedNotificationForComeBackAndPlay()
    {
    }

    protected void ReschedNotificationForEnergyFull()
    {
    }
}
