using System;
using UnityEngine;

namespace Velnotia.Notifications
{
	/// <summary>
	/// A notification authored in the editor and kept in DataHolder, found by its name.
	/// </summary>
	[Serializable]
	public class NotificationInstance
	{
		public string name;
		public int id;
		public string title;
		public string body;
		public int delaySeconds;

		public void Print()
		{
			Debug.Log("Notification " + name + " (" + id + "): " + title + " | " + body + " in " + delaySeconds + "s");
		}
	}
}
