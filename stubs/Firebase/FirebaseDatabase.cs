// Stands in for the Firebase Realtime Database (the game's cloud-save server): one JSON tree, kept in
// firebase.json in Application.persistentDataPath so a later run reads it back. Writes apply at once;
// every task completes on a later frame. Nodes read back as Dictionary<string, object>, whole numbers as long.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		public static FirebaseDatabase DefaultInstance { get; private set; } = new FirebaseDatabase();

		static Dictionary<string, object> tree;
		static System.Random random = new System.Random();
		static long pushCount;

		public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

		public DatabaseReference GetReference(string path)
		{
			return RootReference.Child(path);
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "firebase.json"); } }

		static Dictionary<string, object> Tree
		{
			get
			{
				if (tree == null)
				{
					tree = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
						{
							tree = FromJson(doc.RootElement) as Dictionary<string, object> ?? tree;
						}
					}
				}
				return tree;
			}
		}

		static object FromJson(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> node = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						object v = FromJson(p.Value);
						if (v != null) node[p.Name] = v;
					}
					return node.Count > 0 ? node : null;
				case JsonValueKind.Array:
					return Stored(e.EnumerateArray().Select(FromJson).ToList());
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : Stored(e.GetDouble());
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		// What the server keeps for a value sent to it: null (nothing), a string, a bool, a long for
		// whole numbers, a double, or a node (lists become nodes keyed "0", "1", ...); empty nodes vanish.
		internal static object Stored(object value)
		{
			switch (value)
			{
				case null: return null;
				case string s: return s;
				case bool b: return b;
				case float _:
				case double _:
				case decimal _:
					double d = Convert.ToDouble(value);
					return d == Math.Floor(d) && Math.Abs(d) < 9e18 ? (object)(long)d : d;
				case IConvertible c when value.GetType().IsPrimitive || value is Enum:
					return Convert.ToInt64(c);
				case IDictionary dict:
					Dictionary<string, object> node = new Dictionary<string, object>();
					foreach (DictionaryEntry entry in dict)
					{
						object v = Stored(entry.Value);
						if (v != null) node[entry.Key.ToString()] = v;
					}
					return node.Count > 0 ? node : null;
				case IList list:
					Dictionary<string, object> items = new Dictionary<string, object>();
					for (int i = 0; i < list.Count; i++)
					{
						object v = Stored(list[i]);
						if (v != null) items[i.ToString()] = v;
					}
					return items.Count > 0 ? items : null;
				default:
					throw new ArgumentException("The database cannot store a value of type " + value.GetType().Name);
			}
		}

		internal static object Read(string[] path)
		{
			object node = Tree;
			foreach (string key in path)
			{
				Dictionary<string, object> dict = node as Dictionary<string, object>;
				if (dict == null || !dict.TryGetValue(key, out node)) return null;
			}
			return Copy(node);
		}

		internal static object Copy(object value)
		{
			Dictionary<string, object> dict = value as Dictionary<string, object>;
			return dict == null ? value : dict.ToDictionary(p => p.Key, p => Copy(p.Value));
		}

		internal static void Write(string[] path, object value)
		{
			if (path.Length == 0)
				tree = value as Dictionary<string, object> ?? new Dictionary<string, object>();
			else
				Set(Tree, path, 0, value);
		}

		static void Set(Dictionary<string, object> node, string[] path, int i, object value)
		{
			string key = path[i];
			if (i == path.Length - 1)
			{
				if (value == null) node.Remove(key); else node[key] = value;
				return;
			}
			Dictionary<string, object> child = node.TryGetValue(key, out object c) ? c as Dictionary<string, object> : null;
			if (child == null)
			{
				if (value == null) return;
				node[key] = child = new Dictionary<string, object>();
			}
			Set(child, path, i + 1, value);
			if (child.Count == 0) node.Remove(key);
		}

		internal static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Tree, new JsonSerializerOptions { WriteIndented = true }));
		}

		// A new key, unique and ordered by creation time, as Push gives.
		internal static string NewKey()
		{
			const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
			// Keys here are a fixed '-', ten base-62 time characters and nine random ones, unlike
			// Firebase push ids, which take eight time characters and twelve random ones from a
			// 64-character alphabet that includes '-' and '_'; both are 20 long.
			long stamp = DateTime.UtcNow.Ticks / 10000 * 1000 + pushCount++ % 1000;
			char[] key = new char[20];
			key[0] = '-';
			for (int i = 10; i > 0; i--, stamp /= 62) key[i] = chars[(int)(stamp % 62)];
			for (int i = 11; i < 20; i++) key[i] = chars[random.Next(62)];
			return new string(key);
		}

		internal static string Show(string[] path)
		{
			return "/" + string.Join("/", path);
		}
	}

	public class Query
	{
		internal readonly string[] path;

		internal Query(string[] path)
		{
			this.path = path;
		}

		public Task<DataSnapshot> GetValueAsync()
		{
			Debug.Log("[Firebase Database] read " + FirebaseDatabase.Show(path));
			return FirebaseApp.Later(() => new DataSnapshot(path.LastOrDefault(), FirebaseDatabase.Read(path)));
		}
	}

	public class DatabaseReference : Query
	{
		internal DatabaseReference(string[] path) : base(path) { }

		public string Key { get { return path.LastOrDefault(); } }

		/// <summary>
		/// This stub takes any characters in a path, unlike Firebase, which rejects keys holding
		/// '.', '#', '$', '[' or ']'.
		/// </summary>
		public DatabaseReference Child(string pathString)
		{
			return new DatabaseReference(path.Concat(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());
		}

		public DatabaseReference Push()
		{
			return Child(FirebaseDatabase.NewKey());
		}

		// Each key is a path under this reference; a null value deletes what is there.
		public Task UpdateChildrenAsync(IDictionary<string, object> update)
		{
			foreach (KeyValuePair<string, object> entry in update)
			{
				DatabaseReference target = Child(entry.Key);
				object value = FirebaseDatabase.Stored(entry.Value);
				FirebaseDatabase.Write(target.path, value);
				Debug.Log("[Firebase Database] " + (value == null ? "delete " + FirebaseDatabase.Show(target.path)
					: "set " + FirebaseDatabase.Show(target.path) + " = " + JsonSerializer.Serialize(value)));
			}
			FirebaseDatabase.Save();
			return FirebaseApp.Later(() => true);
		}
	}

	public class DataSnapshot
	{
		readonly string key;
		readonly object value;

		internal DataSnapshot(string key, object value)
		{
			this.key = key;
			this.value = value;
		}

		public string Key { get { return key; } }

		public object Value { get { return FirebaseDatabase.Copy(value); } }

		public IEnumerable<DataSnapshot> Children
		{
			get
			{
				Dictionary<string, object> node = value as Dictionary<string, object>;
				if (node == null) return Enumerable.Empty<DataSnapshot>();
				// Children come in ordinal key order here, so "10" comes before "2"; Firebase puts
				// keys that parse as 32-bit integers first, in numeric order, then the rest by
				// string.
				return node.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => new DataSnapshot(p.Key, p.Value)).ToList();
			}
		}

		public bool HasChild(string path)
		{
			object node = value;
			foreach (string k in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Dictionary<string, object> dict = node as Dictionary<string, object>;
				if (dict == null || !dict.TryGetValue(k, out node)) return false;
			}
			return true;
		}
	}
}
