/*
 * Keeps this game's save data in a cloud realtime database, keyed by a per-player id reached
 * through anonymous sign-in. Initialize loads the persisted id prefs, and FinishLogin signs in,
 * which triggers the first Check. Check is throttled by interTime and resolves the id through
 * CheckIDs, MakeID or Register, each of which then calls Synchronize; Synchronize compares save
 * counters to choose between merging server data and uploading local prefs. The static processing,
 * lastTime and isOnError fields coordinate these asynchronous rounds, and SetProcessing(false,
 * ...) ends a round and fires its callbacks. DeadTrigger ends a round after timeOut if it is still
 * running, and each successful sync also starts the CheckUnlocks coroutine chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using Firebase.Auth;

public static class Octahedron
{
	/// <summary>
	/// Name of the child node that holds this game's data under each user, giving paths like
	/// /users/{id}/kawaiikitchen.
	/// </summary>
	public const string game = "kawaiikitchen";

	/// <summary>
	/// Cloud user key; ValidID treats it as missing when it is empty or four characters or fewer.
	/// </summary>
	public static PrefString id;
	/// <summary>
	/// GCenter.id that id was last linked under; comparing it with the current GCenter.id detects
	/// an account change.
	/// </summary>
	public static PrefString gc_id;
	/// <summary>
	/// Identifier.unique value recorded once the device reference has been found or written.
	/// </summary>
	public static PrefString rd_id;
	public static PrefBool registeredDevice;
	public static PrefBool hasCloudID;
	public static PrefBool hasCloudID_device;

	private static bool initialized 										= false;

	private static DateTime startTime;

	/// <summary>
	/// Minimum seconds between automatic sync rounds. A failed round moves lastTime back by half of
	/// this, so the retry comes 450 s later instead of 900 s.
	/// </summary>
	public const float interTime 											= 900.0f;

	/// <summary>
	/// actionEnd is a lasting listener; actionEndTemp gathers one-shot callbacks through += in
	/// Check and is cleared after it fires.
	/// </summary>
	public static Action<bool> actionEnd;
	private static Action<bool> actionEndTemp;
	public static bool processing 											= false;

	public static DatabaseReference reference;
	private static FirebaseAuth auth;
	private static FirebaseUser user;

	private static bool logged 												= false;
	private static bool logging 											= false;

	public static float lastTime 											= -1;
	/// <summary>
	/// Starts true so the first Login fetches the database reference and auth again before signing
	/// in.
	/// </summary>
	public static bool isOnError 											= true;

	/// <summary>
	/// Server snapshot fetched while allowed was false; CheckDelayed merges it once allowed becomes
	/// true.
	/// </summary>
	public static DataSnapshot delayedResult 								= null;
	private static int delayedResultServerCount;

	private static DependencyStatus m_firebaseDeps;

	private static bool checkedDependencies 								= false;

	public static bool allowed;

	/// <summary>
	/// Calls CheckDependencies only on first access and caches the status, so a status other than
	/// Available is never rechecked.
	/// </summary>
	public static bool firebaseDeps
	{
		get
		{
			if (!checkedDependencies)
			{
				m_firebaseDeps 												= FirebaseApp.CheckDependencies();
			}

			checkedDependencies 											= true;

			return m_firebaseDeps == DependencyStatus.Available;
		}
	}


	/// <summary>
	/// Every pref must be created here before use; Connected and Check call this while initialized
	/// is false. initialized is only set by FinishLogin, so without available dependencies later
	/// calls run Initialize again and recreate the prefs.
	/// </summary>
	public static void Initialize()
	{
		id																	= new PrefString("octahedron_firebase_id", Pref.MergeType.Local, null, true, string.Empty);
		gc_id																= new PrefString("octahedron_last_gc_id", Pref.MergeType.Local, null, true, string.Empty);
		rd_id																= new PrefString("octahedron_reference_device_id", Pref.MergeType.Local, null, true, string.Empty);
		registeredDevice													= new PrefBool("octahedron_registeredDevice", Pref.MergeType.Local, false, true);
		hasCloudID															= new PrefBool("octahedron_hasCloudID_gcc", Pref.MergeType.Local, false, true);
		hasCloudID_device													= new PrefBool("octahedron_hasCloudID_device", Pref.MergeType.Local, false, true);

		// Base for realtimeSinceStartup. It uses the wall clock, so a change to the system time
		// shifts every throttle interval.
		startTime															= DateTime.Now;

		if (firebaseDeps)
		{
			FinishLogin();
		}
	}

	private static void FinishLogin()
	{
		FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://cloud-save-db.example/");

		ChargeFirebase();

		initialized															= true;
		// Sets lastTime so that realtimeSinceStartup - lastTime is at least interTime, which makes
		// the first Check due at once.
		lastTime															= -interTime;

		if (!logged && !logging)
		{
			Login();
		}
	}

	private static void ChargeFirebase()
	{
		reference															= FirebaseDatabase.DefaultInstance.RootReference;
		auth																= FirebaseAuth.DefaultInstance;
	}

	/// <summary>
	/// Deletes this game's node for the current user and, on success, clears the local id and cloud
	/// flags before calling _onEnded. When there is no id, it only calls _onEnded. When
	/// dependencies are missing but an id exists, neither branch runs.
	/// </summary>
	public static void Erase(Action _onEnded)
	{
		if (firebaseDeps && !string.IsNullOrEmpty(id.content))
		{
			Dictionary<string, object> updates									= new Dictionary<string, object>();

			// A null value in a multi-path update deletes that node.
			updates["/users/" + id.content + "/kawaiikitchen"]					= null;

			reference.UpdateChildrenAsync(updates).ContinueWith((task) =>
			{
				if (task.IsFaulted || task.IsCanceled)
				{
					return;
				}
				else
				{
					hasCloudID.SetValue(false, false);
					hasCloudID_device.SetValue(false, false);

					id.SetValue(string.Empty, false);
				}

				if (_onEnded != null)
				{
					_onEnded();
				}
			});
		}
		else if (string.IsNullOrEmpty(id.content) && _onEnded != null)
		{
			_onEnded();
		}
	}

	/// <summary>
	/// The logging and logged guards allow only one anonymous sign-in at a time. A successful
	/// sign-in calls Check, which starts the first sync round.
	/// </summary>
	private static void Login()
	{
		if(isOnError)
		{
			ChargeFirebase();
		}

		if (!logged && !logging)
		{
			logging																= true;

			auth.SignInAnonymouslyAsync().ContinueWith(task =>
			{
				logging														= false;

				if (task.IsFaulted) 
				{
					isOnError												= true;

					return;
				}

				if (task.IsCanceled) 
				{
					isOnError												= true;

					return;
				}

				user														= task.Result;
				logged														= true;

				Check();
			});
		}
	}

	/// <summary>
	/// Callbacks fire only on a change from processing to not processing, but lastTime is updated
	/// on every end call. Example: success at 1000 s makes the next automatic round due at 1900 s;
	/// failure sets lastTime to 550, so it is due at 1450 s.
	/// </summary>
	public static void SetProcessing(bool _mode, bool _success)
	{
		if(_mode != processing)
		{
			if(!_mode)
			{
				ProcessEnd(_success);
			}
		}

		if (!_mode)
		{
			lastTime														= _success ? realtimeSinceStartup : realtimeSinceStartup - (interTime/2f);
		}

		processing															= _mode;
	}

    /// <summary>
    /// Changes the flag without firing callbacks or touching lastTime.
    /// </summary>
    public static void SetProcessingLight(bool _mode)
    {
        if (_mode != processing)
        {
        }

        processing = _mode;
    }

    private static void ProcessEnd(bool _success)
	{
		if(actionEnd != null)
		{
			actionEnd(_success);
		}

		if(actionEndTemp != null)
		{
			actionEndTemp(_success);

			actionEndTemp												= null;
		}
	}

	/// <summary>
	/// Catches and ignores every exception. When no valid linked id exists, it either syncs now or,
	/// while not allowed, makes the next Check due at once.
	/// </summary>
	public static void Connected()
	{
		try
		{
			if(!initialized)
			{
				Initialize();
			}

			if(!ValidID(gc_id.content))
			{
				if(allowed)
				{
					Check();
				}
				else
				{
					lastTime												= -interTime;
				}
			}
		}
		catch(Exception) {}
	}

	/// <summary>
	/// Runs on a throwaway CoroutineCaller. After timeOut seconds it ends any round still marked
	/// processing as a failure, then destroys its host object.
	/// </summary>
	public static System.Collections.IEnumerator DeadTrigger(CoroutineCaller _caller)
	{
		yield return new WaitForSeconds(timeOut);

		if(processing)
		{
			SetProcessing(false, false);
		}

		UnityEngine.Object.Destroy(_caller.gameObject);
	}

	private static void CheckDelayed()
	{
		if(allowed && delayedResult != null)
		{
			SaveCentral.Merge(delayedResult, delayedResultServerCount);

			delayedResult												= null;
		}
	}

	/// <summary>
	/// Seconds since Initialize, measured from wall-clock DateTime instead of Unity's timer.
	/// </summary>
	public static float realtimeSinceStartup
	{
		get
		{
			TimeSpan elapsed													= DateTime.Now.Subtract(startTime);

			return (float)elapsed.TotalSeconds;
		}
	}

	/// <summary>
	/// Order matters: Initialize, then any delayed merge, then register the callback, then the
	/// throttle test. The callback is kept in actionEndTemp even when no round starts, so it waits
	/// for the next round that ends.
	/// </summary>
	public static bool Check(bool force = false, Action<bool> _action = null)
	{
		if (firebaseDeps)
		{
			if (!initialized)
			{
				Initialize();
			}

			CheckDelayed();

			actionEndTemp												+= _action;

			// A valid GCenter id that is not yet linked pulls the next round forward to 10 s from
			// now: lastTime = now - 890, so now - lastTime = 890, which is 10 s short of 900.
			if (GCenter.id != gc_id.content && ValidID(GCenter.id) && !ValidID(gc_id.content) && realtimeSinceStartup - lastTime < interTime - 10f)
			{
				lastTime												= realtimeSinceStartup - (interTime - 10f);
			}

			bool result														= false;

			// A round starts only when signed in, idle, online, and either forced or past
			// interTime since lastTime.
			if (!logging && logged && !processing && (force || realtimeSinceStartup - lastTime >= interTime) && Application.internetReachability != NetworkReachability.NotReachable)					
			{
				// Marks the round as busy and starts the watchdog before any asynchronous work, so
				// a stalled callback still ends the round.
				SetProcessing(true, false);

				CoroutineCaller caller										= CoroutineCaller.Create();

				caller.StartCoroutine(DeadTrigger(caller));

				// True means the id is already valid. Otherwise MakeID runs, and it calls
				// Synchronize itself once an id is found or registered.
				if(CheckIDs())
				{
					Synchronize();
				}
			}
			else
			{
				if(!logged)
				{
					Login();
				}
			}

			return result;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Example: "abcd" is invalid and "abcde" is valid.
	/// </summary>
	public static bool ValidID(string _key)
	{
		return !string.IsNullOrEmpty(_key) && _key.Length > 4;
	}

	/// <summary>
	/// Resets local ids when a different valid GCenter id shows up, or when an id has neither cloud
	/// flag. It then starts asynchronous linking. The return value reflects id only at return time;
	/// the lookup started here may replace it later.
	/// </summary>
	public static bool CheckIDs()
	{
		if(gc_id.content != GCenter.id && ValidID(GCenter.id) && ValidID(gc_id.content))
		{
			gc_id.SetValue(null, false);
			id.SetValue(null, false);
			rd_id.SetValue(null, false);
			hasCloudID.SetValue(false, false);
			hasCloudID_device.SetValue(false, false);
		}

		if(ValidID(id.content) && !hasCloudID.content && !hasCloudID_device.content)
		{
			gc_id.SetValue(null, false);
			id.SetValue(null, false);
			rd_id.SetValue(null, false);
			hasCloudID.SetValue(false, false);
			hasCloudID_device.SetValue(false, false);
		}

		if (firebaseDeps)
		{
            Debug.Log(gc_id.content);
            Debug.Log(id.content);

            // An id that has no linked GCenter id but has a valid device identifier is treated as
            // already held by the device.
            if (ValidID(id.content) && !ValidID(gc_id.content) && ValidID(Identifier.unique))
            {
                hasCloudID_device.SetValue(true, false);
            }

            if (GCenter.id != gc_id.content && ValidID(GCenter.id) && !ValidID(gc_id.content))
			{
				// If the references map already has this GCenter id, its stored key becomes id,
				// and the device flag is cleared when the key differs so the device mapping is
				// rewritten. Otherwise the current id is published under GCenter.id.
				FirebaseDatabase.DefaultInstance.GetReference("references").Child(GCenter.id).GetValueAsync().ContinueWith(task =>
				{
					if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
					{
					    bool found												= false;

						DataSnapshot snapshot										= task.Result;

						if(snapshot != null && snapshot.Value != null && !string.IsNullOrEmpty(snapshot.Value.ToString()))
						{
							string cloudId										= snapshot.Value.ToString();

							if(cloudId != id.content)
							{
								hasCloudID_device.SetValue(false, false);
							}

							id.SetValue(cloudId, false);
							gc_id.SetValue(GCenter.id, false);
							hasCloudID.SetValue(true, false);

							found												= true;
						}

						if(!found)
						{
							UpdateGooglePlayReference();
						}
						else
						{
							UpdateDeviceReference();
						}
					}
				});
			}
			else
			{
				// With no account change, the device mapping is written only if the account link
				// exists and the device link does not.
				if (!hasCloudID_device.content && hasCloudID.content)
				{
					UpdateDeviceReference();
				}
			}

			if(ValidID(id.content))
			{
				return true;
			}
			else
			{
				// Returns false so Check skips Synchronize; MakeID calls it after resolving or
				// registering an id.
				MakeID();

				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Adds this device under users/{id}/devices with a UTC timestamp. registeredDevice is set only
	/// after a successful write, so a device that is already listed is looked up again on later
	/// calls.
	/// </summary>
	private static void CheckDevice()
	{
		if (ValidID(id.content) && !registeredDevice.content)
		{
			FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child("devices").GetValueAsync().ContinueWith(task =>
			{
				if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
				{
					bool found												= false;
					DataSnapshot devices										= task.Result;

					foreach (DataSnapshot r in devices.Children) 
					{
						if(r.Key == Identifier.unique)
						{
							found											= true;
						}
					}

					if (!found)
					{
						Dictionary<string, object> updates						= new Dictionary<string, object>();

						updates["/users/" + id.content + "/devices/" + Identifier.unique]	= DateTime.UtcNow.ToString();

						reference.UpdateChildrenAsync(updates).ContinueWith((task2) =>
						{
							if (!task2.IsFaulted)
							{
								registeredDevice.SetValue(true, false);
							}
						});
					}
				}

			});
		}
	}

	/// <summary>
	/// Looks up an existing key by GCenter id first, then by device identifier, and adopts it if
	/// found; otherwise it registers a new key. If neither id is valid, nothing starts, and the
	/// round ends only through DeadTrigger.
	/// </summary>
	private static void MakeID()
	{
		if(firebaseDeps)
		{
			if (ValidID(GCenter.id))
			{
				FirebaseDatabase.DefaultInstance.GetReference("references").Child(GCenter.id).GetValueAsync().ContinueWith(task =>
				{
					if (task.IsFaulted || task.IsCanceled) 
					{
						SetProcessing(false, false);
						isOnError												= true;							
					} 
					else if (task.IsCompleted)
					{
						DataSnapshot data = task.Result;

						if(data != null && task.Result.Value != null)
						{
							id.SetValue((string)task.Result.Value, false);
							gc_id.SetValue(GCenter.id, false);
							hasCloudID.SetValue(true, false);

							Synchronize();
						}
						else
						{
							Register();
						}
					}
				});
			}
			else
			{
				if (ValidID(Identifier.unique))
				{
					FirebaseDatabase.DefaultInstance.GetReference("references_devices").Child(Identifier.unique).GetValueAsync().ContinueWith(task =>
					{
						if (task.IsFaulted || task.IsCanceled)
						{
							SetProcessing(false, false);
							isOnError = true;
						}
						else if (task.IsCompleted)
						{
							DataSnapshot data = task.Result;

							if (data != null && task.Result.Value != null)
							{
								id.SetValue((string)task.Result.Value, false);
								rd_id.SetValue(Identifier.unique, false);
								hasCloudID_device.SetValue(true, false);

								Synchronize();
							}
							else
							{
								Register();
							}
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Requires hasCloudID_device, so a key is published for the account only when it came from
	/// this device's mapping.
	/// </summary>
	private static void UpdateGooglePlayReference()
	{
		if (ValidID(id.content) && hasCloudID_device.content)
		{
			Dictionary<string, object> updates									= new Dictionary<string, object>();

			updates["/references/" + GCenter.id]									= id.content;

			reference.UpdateChildrenAsync(updates).ContinueWith((task) =>
			{
				if (task.IsCompleted)
				{
					if (task.IsFaulted || task.IsCanceled)
					{
						SetProcessing(false, false);
						isOnError										= true;
					}
					else
					{
						gc_id.SetValue(GCenter.id, false);
						hasCloudID.SetValue(true, false);

						Synchronize();

						CheckDevice();
					}
				}
				else
				{
					SetProcessing(false, false);
					isOnError											= true;
				}
			});
		}
	}

	/// <summary>
	/// Requires hasCloudID, so the device is mapped only to a key already linked to the account.
	/// </summary>
	private static void UpdateDeviceReference()
	{
		if(ValidID(id.content) && hasCloudID.content)
		{
			Dictionary<string, object> updates									= new Dictionary<string, object>();

			updates["/references_devices/" + Identifier.unique]							= id.content;

			reference.UpdateChildrenAsync(updates).ContinueWith((task) =>
			{
				if (task.IsCompleted)
				{
					if (task.IsFaulted || task.IsCanceled)
					{
						SetProcessing(false, false);
						isOnError										= true;
					}
					else
					{
						rd_id.SetValue(Identifier.unique, false);
						hasCloudID_device.SetValue(true, false);

						Synchronize();

						CheckDevice();
					}
				}
				else
				{
					SetProcessing(false, false);
					isOnError											= true;
				}
			});
		}
	}

	/// <summary>
	/// Push().Key creates a new unique key on the client. Both reference maps are written in one
	/// multi-path update, so either both links appear or neither does, and local ids change only
	/// after the write succeeds.
	/// </summary>
	private static void Register()
	{
		if (firebaseDeps)
		{
			string key														= reference.Child("users").Push().Key;

			if(!string.IsNullOrEmpty(key))
			{
				Dictionary<string, object> updates									= new Dictionary<string, object>();

				if(ValidID(Identifier.unique))
				{
					updates["/references_devices/" + Identifier.unique]						= key;
				}

				if(ValidID(GCenter.id))
				{
					updates["/references/" + GCenter.id]					= key;
				}

				reference.UpdateChildrenAsync(updates).ContinueWith((task) =>
				{
					if (task.IsCompleted)
					{
						if (task.IsFaulted || task.IsCanceled)
						{
							SetProcessing(false, false);
							isOnError									= true;
						}
						else
						{
							if (ValidID(Identifier.unique))
							{
								rd_id.SetValue(Identifier.unique, false);
								hasCloudID_device.SetValue(true, false);
							}

							if (ValidID(GCenter.id))
							{
								gc_id.SetValue(GCenter.id, false);
								hasCloudID.SetValue(true, false);
							}

							id.SetValue(key, false);

							Synchronize();

							CheckDevice();
						}
					}
					else
					{
						SetProcessing(false, false);
						isOnError										= true;
					}
				});
			}
			else
			{
				SetProcessing(false, false);
				isOnError												= true;
			}
		}
	}

	/// <summary>
	/// _data is a server snapshot; its "?", "!" and "@" children are deleted along with the upload.
	/// Each pref adds its own paths through UploadReq. With "@" present, local ids are wiped right
	/// after the write is queued, without waiting for it, and CheckIDs starts resolving them again.
	/// </summary>
	public static void Upload(DataSnapshot _data = null)
	{
		if(firebaseDeps)
		{
			bool resetIds															= false;

		    Debug.Log("OCTAHEDRON UPLOAD");

            Dictionary<string, object> updates									= new Dictionary<string, object>();

			if(_data != null)
			{
				if(_data.HasChild("?"))
				{
					updates["/users/" + id.content + "/" + game + "/?"]			= null;
				}

				if(_data.HasChild("!"))
				{
					updates["/users/" + id.content + "/" + game + "/!"]			= null;
				}

				if(_data.HasChild("@"))
				{
					updates["/users/" + id.content + "/" + game + "/@"]			= null;

					resetIds														= true;
				}
			}

			foreach(Pref pref in SaveCentral.prefs.Values)
			{
				pref.UploadReq(updates, "/users/" + id.content + "/" + game + "/", false);
			}

			reference.UpdateChildrenAsync(updates).ContinueWith((task) =>
			{
				if (task.IsFaulted || task.IsCanceled)
				{
					SetProcessing(false, false);
				}
				else
				{
				    Debug.Log("OCTAHEDRON UPLOADED");

				    SetProcessing(false, true);

					SaveCentral.EndedUpload(task.IsCompleted);
				}
			});

			if(resetIds)
			{
				id.SetValue(string.Empty, false);
				hasCloudID.SetValue(false, false);
				hasCloudID_device.SetValue(false, false);
				gc_id.SetValue(string.Empty, false);
				rd_id.SetValue(string.Empty, false);

				lastTime													= -interTime;

				CheckIDs();
			}
		}
	}

	/// <summary>
	/// Reads only saveCountServer first. A missing value becomes -1. A different local count
	/// fetches the whole game node to merge, while an equal count uploads only when SaveCentral
	/// reports local changes.
	/// </summary>
	private static void Synchronize()
	{
		if(firebaseDeps)
		{
			FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child(game).Child("saveCountServer").GetValueAsync().ContinueWith(task =>
			{
				if(task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
				{
					int vers												= -1;

					if(task.Result != null && task.Result.Value != null)
					{
						// The database returns integers as long, so a long value is unboxed before
						// it is narrowed to int.
						vers												= (task.Result.Value is long) ? (int)(long)task.Result.Value : (int)task.Result.Value;
					}

					if(SaveCentral.saveCount.content != vers)
					{
						FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child(game).GetValueAsync().ContinueWith(task2 =>
						{
							if(task2.IsCompleted && !task2.IsFaulted && !task2.IsCanceled)
							{
								if(allowed)
								{
									SaveCentral.Merge(task2.Result, vers);
								}
								else
								{
									delayedResult						= task2.Result;
									delayedResultServerCount			= vers;

									SetProcessing(false, true);
								}
							}
							else
							{
								SetProcessing(false, false);
							}
						});
					}
					else
					{
						if(SaveCentral.NeedsUpdate())
						{
							// Both counters become one more than the larger of the two. Example:
							// server 7 and local 5 give 8 for both.
							SaveCentral.saveCount.SetValue((SaveCentral.saveCountServer.content > SaveCentral.saveCount.content ? SaveCentral.saveCountServer.content : SaveCentral.saveCount.content) + 1, false);
							SaveCentral.saveCountServer.SetValue(SaveCentral.saveCount.content, false);

							Upload();
						}
						else
						{
							SetProcessing(false, true);
						}
					}

					// Runs after every successful counter read, whichever branch was taken, and
					// clears the error flag.
					CheckUnlocks();

					isOnError												= false;
				}
				else
				{
					SetProcessing(false, false);

					isOnError												= true;
				}
			});
		}
	}

	/// <summary>
	/// Only {0} appears in these strings. It is filled with gc_id in the plain checks and with
	/// rd_id in the "2" checks.
	/// </summary>
	public const string hopCheck 											= "https://functions-one.example/gethop?id={0}";
	public const string hopCheck2 											= "https://functions-one.example/gethop2?id={0}";
	public const string sailorCheck 										= "https://functions-two.example/getsailor?id={0}";
	public const string sailorCheck2 										= "https://functions-two.example/getsailor2?id={0}";

	public static bool hasHop 												= false;
	public static bool hasSailor 											= false;
	public static bool newGame 												= true;

	/// <summary>
	/// Limit in seconds for both the DeadTrigger watchdog and each HTTP wait.
	/// </summary>
	private const float timeOut 											= 10f;

	/// <summary>
	/// Runs CheckSailor, CheckSailor2, CheckHappyHop and CheckHappyHop2 in sequence, each starting
	/// the next as a new coroutine, and calls _endAction once at the end. It calls _endAction at
	/// once when dependencies are missing, the id is invalid or the device is offline.
	/// </summary>
	public static void CheckUnlocks(Action _endAction = null)
	{
		if(firebaseDeps)
		{
			if(ValidID(id.content))
			{
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					Coroutiner.Instance.StartCoroutine(CheckSailor(_endAction));
				}
				else
				{
                    if (_endAction != null)
                    {
                        _endAction();
                    }
                }
			}
			else
			{
                if (_endAction != null)
                {
                    _endAction();
                }
            }
		}
		else
		{
            if (_endAction != null)
            {
                _endAction();
            }
        }
	}

	/// <summary>
	/// Skips the request when the flag is already known in this session or was persisted earlier.
	/// Any response with no error and a non-empty body counts as success and is stored in
	/// wasSailorInstalled, so later sessions skip the request too.
	/// </summary>
	private static System.Collections.IEnumerator CheckSailor(Action _endAction)
	{
		if (!hasSailor && !GeneralStats.wasSailorInstalled.content)
		{
			string url														= sailorCheck;
			url																= url.Replace("{0}", gc_id.content);
			url																= url.Replace("{1}", id.content);

			WWW www															= new WWW(url);

			float elapsed														= 0;
			bool failed														= false;

			while (!www.isDone)
			{
				if (elapsed > timeOut)
				{
					failed													= true;

					break;
				}
				else
				{
					// Time.deltaTime is scaled by Time.timeScale, so the timeout counts scaled
					// game time; at timeScale 0 the loop waits until the request finishes.
					elapsed														+= Time.deltaTime;
				}

				yield return null;
			}

			// A timeout disposes the request and leaves the flag unchanged, which is treated the
			// same as no result.
			if (failed)
			{
				www.Dispose();
			}
			else
			{
				if (www.error == null && !string.IsNullOrEmpty(www.text))
				{
					hasSailor												= true;

					GeneralStats.wasSailorInstalled.SetValue(true, false);
				}

				www.Dispose();
			}

		    Debug.Log("Check sailor " + hasSailor);

            Coroutiner.Instance.StartCoroutine(CheckSailor2(_endAction));
		}
		else
		{
			Coroutiner.Instance.StartCoroutine(CheckSailor2(_endAction));
		}
	}

	/// <summary>
	/// Same check as CheckSailor, using the device reference id rd_id in place of gc_id.
	/// </summary>
	private static System.Collections.IEnumerator CheckSailor2(Action _endAction)
	{
		if (!hasSailor && !GeneralStats.wasSailorInstalled.content)
		{
			string url														= sailorCheck2;
			url																= url.Replace("{0}", rd_id.content);
			url																= url.Replace("{1}", id.content);

			WWW www															= new WWW(url);

			float elapsed														= 0;
			bool failed														= false;

			while (!www.isDone)
			{
				if (elapsed > timeOut)
				{
					failed													= true;

					break;
				}
				else
				{
					elapsed														+= Time.deltaTime;
				}

				yield return null;
			}

			if (failed)
			{
				www.Dispose();
			}
			else
			{
				if (www.error == null && !string.IsNullOrEmpty(www.text))
				{
					hasSailor												= true;

					GeneralStats.wasSailorInstalled.SetValue(true, false);
				}

				www.Dispose();
			}

		    Debug.Log("Check sailor " + hasSailor);

            Coroutiner.Instance.StartCoroutine(CheckHappyHop(_endAction));
		}
		else
		{
			Coroutiner.Instance.StartCoroutine(CheckHappyHop(_endAction));
		}
	}

	/// <summary>
	/// Same pattern for hasHop, keyed by gc_id and persisted in wasHopInstalled.
	/// </summary>
	private static System.Collections.IEnumerator CheckHappyHop(Action _endAction)
	{
		if (!hasHop && !GeneralStats.wasHopInstalled.content)
		{
			string url														= hopCheck;
			url																= url.Replace("{0}", gc_id.content);
			url																= url.Replace("{1}", id.content);

			WWW www															= new WWW(url);

			float elapsed														= 0;
			bool failed														= false;

			while (!www.isDone)
			{
				if (elapsed > timeOut)
				{
					failed													= true;

					break;
				}
				else
				{
					elapsed														+= Time.deltaTime;
				}

				yield return null;
			}

			if (failed)
			{
				www.Dispose();
			}
			else
			{
				if (www.error == null && !string.IsNullOrEmpty(www.text))
				{
					hasHop													= true;

					GeneralStats.wasHopInstalled.SetValue(true, false);
				}

				www.Dispose();
			}

		    Coroutiner.Instance.StartCoroutine(CheckHappyHop2(_endAction));
		}
		else
		{
			Coroutiner.Instance.StartCoroutine(CheckHappyHop2(_endAction));
		}
	}

	/// <summary>
	/// Last link of the chain; _endAction is invoked here on every path.
	/// </summary>
	private static System.Collections.IEnumerator CheckHappyHop2(Action _endAction)
	{
		if (!hasHop && !GeneralStats.wasHopInstalled.content)
		{
			string url														= hopCheck2;
			url																= url.Replace("{0}", rd_id.content);
			url																= url.Replace("{1}", id.content);

			WWW www															= new WWW(url);

			float elapsed														= 0;
			bool failed														= false;

			while (!www.isDone)
			{
				if (elapsed > timeOut)
				{
					failed													= true;

					break;
				}
				else
				{
					elapsed														+= Time.deltaTime;
				}

				yield return null;
			}

			if (failed)
			{
				www.Dispose();
			}
			else
			{
				if (www.error == null && !string.IsNullOrEmpty(www.text))
				{
					hasHop													= true;

					GeneralStats.wasHopInstalled.SetValue(true, false);
				}

				www.Dispose();
			}

			if (_endAction != null)
			{
				_endAction();
			}
		}
		else
		{
			if (_endAction != null)
			{
				_endAction();
			}
		}
	}
}

/// <summary>
/// Throwaway host for the DeadTrigger coroutine. DontDestroyOnLoad keeps it alive across scene
/// loads until DeadTrigger destroys it.
/// </summary>
public class CoroutineCaller : MonoBehaviour
{
	public static CoroutineCaller Create()
	{
		var co															= new GameObject("AS_CoroutineCaller");

		DontDestroyOnLoad(co);

		return co.AddComponent<CoroutineCaller>();
	}
}
