using System;
using UnityEngine;

namespace Velnotia.Notifications.IOS
{
	/// <summary>
	/// A notification authored in the editor for iOS and kept in IOSDataHolder.
	/// </summary>
	[Serializable]
	public class IOSNotificationInstance
	{
		public string name;
		public string title;
		public string body;
		public int delaySeconds;

		public void Print()
		{
			Debug.Log("iOS notification " + name + ": " + title + " | " + body + " in " + delaySeconds + "s");
		}
	}
}
