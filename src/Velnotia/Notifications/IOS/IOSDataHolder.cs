/*
 * Holds a serializable list of iOS notification instances as a ScriptableObject asset. print asks
 * each one to print itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

namespace Velnotia.Notifications.IOS
{
    [Serializable]
    public class IOSDataHolder : ScriptableObject
    {
        public List<IOSNotificationInstance> notifications = new List<IOSNotificationInstance>();

        public void print()
        {
            foreach (var notif in notifications)
            {
                notif.Print();
            }
        }
    }

}
