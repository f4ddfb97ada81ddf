// Stands in for the studio's promo-code server: codes (payload "type|value|...", and whether expired) come
// from a test's PromoCodeServer.AddCode or from promocodes.json in Application.persistentDataPath
// ({"CODE": {"payload": "coins|100", "expired": false}, ...}); the codes redeemed on this device are kept in
// promocodes_redeemed.json there. Every answer comes on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class PromoCodeServer
{
	public static PromoCodeServer instance = new PromoCodeServer();

	public event Action<string> OnCodeRedeemSuccess;
	public event Action<string> OnCodeRedeemFailure;

	class PromoCode
	{
		public string payload { get; set; }
		public bool expired { get; set; }
	}

	static Dictionary<string, PromoCode> added = new Dictionary<string, PromoCode>(StringComparer.OrdinalIgnoreCase);

	// Test-facing: a code the server knows from now on (over one of the same name in promocodes.json).
	public static void AddCode(string code, string payload, bool expired = false)
	{
		added[code] = new PromoCode { payload = payload, expired = expired };
	}

	static string DataFile(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}

	static PromoCode Find(string code)
	{
		if (added.TryGetValue(code, out PromoCode found)) return found;
		if (!File.Exists(DataFile("promocodes.json"))) return null;
		Dictionary<string, PromoCode> codes = new Dictionary<string, PromoCode>(
			JsonSerializer.Deserialize<Dictionary<string, PromoCode>>(File.ReadAllText(DataFile("promocodes.json"))),
			StringComparer.OrdinalIgnoreCase);
		return codes.TryGetValue(code, out found) ? found : null;
	}

	public void RedeemPromoCode(string _code)
	{
		Debug.Log("[Promo codes] redeem " + _code);
		Engine.Post(() =>
		{
			PromoCode code = Find(_code);
			List<string> redeemed = File.Exists(DataFile("promocodes_redeemed.json"))
				? JsonSerializer.Deserialize<List<string>>(File.ReadAllText(DataFile("promocodes_redeemed.json")))
				: new List<string>();
			string failure = null;
			if (code == null)
				failure = "The code " + _code + " does not exist.";
			else if (redeemed.Exists(c => string.Equals(c, _code, StringComparison.OrdinalIgnoreCase)))
				failure = "The code " + _code + " was already redeemed on this device.";
			else if (code.expired)
				failure = "The code " + _code + " is no longer available.";

			if (failure != null)
			{
				Debug.Log("[Promo codes] failure: " + failure);
				OnCodeRedeemFailure?.Invoke(failure);
				return;
			}
			redeemed.Add(_code);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(DataFile("promocodes_redeemed.json"), JsonSerializer.Serialize(redeemed));
			Debug.Log("[Promo codes] success: " + code.payload);
			OnCodeRedeemSuccess?.Invoke(code.payload);
		});
	}
}
