using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On each restaurant prefab: its ingredients, sprites and tray, and the restaurant's four chefs,
/// who come in as clients. clients[i] is chef slot i of the restaurant, the slot clientsServed
/// counts; the equipped chef cooks, so that slot never comes in as a client.
/// </summary>
public class ScenarioContoller : MonoBehaviour {

	public int index;
	public GameObject bandeja;
	public GameObject[] burguerIngredientPrefabs;
	public Sprite[] extraSprites;
	public Sprite creamSprite;
	public Sprite experienceIcon;

	public ClientController[] clients;
	// A client walks in from clientStart to clientEnd and back out.
	public Transform clientStart;
	public Transform clientEnd;

	int current = -1;

	void Start() {
		for (int i = 0; i < clients.Length; i++) {
			clients[i].SetEndAndInitial(clientStart.position, clientEnd.position);
			clients[i].SetPosition(0f);
		}
	}

	/// <summary>
	/// Brings in a random client other than the equipped chef and returns its slot.
	/// </summary>
	public int ShowRandomClient() {
		current = GameControl.GiveMeANumber(0, clients.Length - 1, new HashSet<int>() { GeneralStats.chefsEquipped.prefs[index].content });
		clients[current].ToNormal();
		clients[current].Show();
		return current;
	}

	/// <summary>
	/// The client leaves; with _hard (the round is abandoned) it is taken off at once.
	/// </summary>
	public void EndClient(bool _hard) {
		ClientController client = clients[current];
		client.Hide();
		if (_hard) {
			client.CancelInvoke();
			iTween.Stop(client.gameObject);
			client.SetPosition(0f);
		}
	}

	public void HideClients() {
		for (int i = 0; i < clients.Length; i++) {
			clients[i].Hide();
		}
	}

	public void LessThan50() {
		clients[current].StartAngry();
	}

	public void LessThan25() {
		clients[current].StartVeryAngry();
	}
}
