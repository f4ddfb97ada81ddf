// Stands in for Firebase Authentication: anonymous sign-in with a user id made once per data folder
// (kept in firebase_user.txt in Application.persistentDataPath).
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
	public class FirebaseUser
	{
		public string UserId;
	}

	public class FirebaseAuth
	{
		public static FirebaseAuth DefaultInstance { get; private set; } = new FirebaseAuth();

		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			Debug.Log("[Firebase] anonymous sign-in requested");
			return FirebaseApp.Later(() =>
			{
				string file = Path.Combine(Application.persistentDataPath, "firebase_user.txt");
				if (!File.Exists(file))
				{
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				}
				FirebaseUser user = new FirebaseUser { UserId = File.ReadAllText(file).Trim() };
				Debug.Log("[Firebase] signed in anonymously as " + user.UserId);
				return user;
			});
		}
	}
}
