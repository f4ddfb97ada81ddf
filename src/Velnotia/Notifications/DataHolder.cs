using UnityEngine;
using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Velnotia.Notifications
{
	[Serializable]
	public class DataHolder : ScriptableObject
	{
		public List<NotificationInstance> notifications = new List<NotificationInstance>();

        public string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";

        public void print()
		{
			foreach(var notification in notifications)
			{
				notification.Print();
			}
		}
	}
}
