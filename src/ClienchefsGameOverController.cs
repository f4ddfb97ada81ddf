/*
 * Shows the end-of-round results: a portrait for each served chef other than the one equipped for
 * the selected chef, a level bar that fills across every level gained, and the reward and
 * chef-unlock popups earned along the way. PrepareFor computes everything up front as a list of
 * per-level segments. EnterPanel then calls ClosedPopup, which plays one segment at a time by
 * launching heart animations, and NextAnim shows the reward for the segment just played. When the
 * segments run out, CheckChefs shows each unlocked chef in turn and EndAnim reveals the continue
 * and video buttons. A watched video grants the same XP again and rebuilds the panel with the
 * double icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClienchefsGameOverController : UI_Backable {
	public static ClienchefsGameOverController instance;
	public int heartsScale = 1;
	public float startAnimDelay = 0.175f;
	public Image levelBar;
	public SpriteRenderer levelIcon;
	public Text levelBarText;
	/// <summary>
	/// clientsContainers, clientsExp and clientsDoubleIcon use the same slot numbers as clients,
	/// and the loops over clients.Length index them, so each needs at least three entries.
	/// </summary>
	public Transform[] clientsContainers;
	public Text[] clientsExp;
	public Image[] clientsDoubleIcon;
	/// <summary>
	/// Fixed at three slots. PrepareFor fills them in order and skips the equipped chef, so a slot
	/// number need not match the chef's index in clientsServed.
	/// </summary>
	ChefController[] clients = new ChefController[3];
	public GameObject videoButton;
	public GameObject continueButton;
	public HeartsController heartsController;

	List<Cooking.Reward> rewards;
	int initialXP;
	int[] clientsServed;
	int totalXPgiven;

	/// <summary>
	/// One level-bar segment: the fill fractions where the bar starts and stops, the hearts each
	/// slot sends (already multiplied by heartsScale), their sum, and the fill each heart is worth.
	/// </summary>
	struct AnimInfo {
		public float startPercent;
		public float finalPercent;
		public int[] heartsQty;
		public int heartsQtyTotal;
		public float heartPercentValue;
	}

	/// <summary>
	/// One entry for each level crossed plus one for the final partial level. animIndex is the next
	/// entry to play, so after the increment animIndex - 1 is the entry just played.
	/// </summary>
	List<AnimInfo> lvlAnims;
	int animIndex;
	/// <summary>
	/// Indices of chefs unlocked by this round; CheckChefs consumes them from the end.
	/// </summary>
	List<int> chefsUnlocked;

	bool doubleDone;
	/// <summary>
	/// Set whenever a reward or chef popup is shown, so EndAnim considers the rate-us popup at most
	/// once per sequence.
	/// </summary>
	bool rateUs;

	public ClienchefsGameOverController () { instance = this; }

	/// <summary>
	/// Must run before EnterPanel, because ClosedPopup reads lvlAnims and rewards without null
	/// checks. rewards.Count is treated as the number of levels gained: the starting level is the
	/// current zone level minus it.
	/// </summary>
	public void PrepareFor (int _initialXP, List<Cooking.Reward> _rewards, int[] _clientsServed, int _totalXPgiven, bool _doubleDone = false) {
		videoButton.SetActive (false);
		continueButton.SetActive (false);
		doubleDone = _doubleDone;
		totalXPgiven = _totalXPgiven;
		rewards = _rewards;
		initialXP = _initialXP;
		clientsServed = _clientsServed;
		levelIcon.sprite = GameControl.instance.actualScenario.experienceIcon;

		for (int i = 0; i < clients.Length; i++) {
			// Destroys portraits left by an earlier call, such as the one before the video replay,
			// so repeated calls don't stack instances.
			if (clients [i] != null) Destroy (clients [i].gameObject);
			clientsDoubleIcon [i].enabled = doubleDone;
		}
		int[] clientsQty = new int[clients.Length];
		int clientIndex = 0;
		if (chefsUnlocked == null) chefsUnlocked = new List<int> ();
		chefsUnlocked.Clear ();
		for (int i = 0; i < clientsServed.Length; i++) {

			// Skips the chef equipped for the selected main-menu chef; every other served chef
			// takes the next free slot.
			if (GeneralStats.chefsEquipped.prefs[MainMenuController.instance.ActualSelectedChef().index].content != i) {
				// Chefs are stored per restaurant in blocks of chefsPerRestaurant. For example,
				// scenario 2 with 4 chefs per restaurant and i = 1 gives index 9.
				int prefabIndex = GeneralStats.actualScenario.content * GeneralStats.chefsPerRestaurant + i;
				clients [clientIndex] = Instantiate (GameControl.instance.characterPrefabs [prefabIndex]).GetComponent<ChefController> ();
				clients [clientIndex].ActivateFire (false);
				clients [clientIndex].SetLocked (false);
				clients [clientIndex].SetLayer ("InGameInterfaceSpriteRenderers");
				clients [clientIndex].gameObject.transform.SetParent (clientsContainers [clientIndex].transform);
				clients [clientIndex].transform.localPosition = Vector3.zero;
				clients [clientIndex].transform.localScale = Vector3.one;
				clientsExp [clientIndex].text = "+" + clientsServed [i];
				clients [clientIndex].SetBlink (true, false);
				clientsQty [clientIndex] = clientsServed [i];
				// Progress was already increased by this round, so subtracting clientsServed gives
				// the value before it; the chef is listed only if it was below MaxProgress then,
				// reaches it now and was not unlocked otherwise (chefsState) before.
				if (!GeneralStats.chefs [prefabIndex].mainChef && GeneralStats.chefs [prefabIndex].Progress () - clientsServed [i] < GeneralStats.chefs [prefabIndex].MaxProgress () && GeneralStats.chefs [prefabIndex].Progress () >= GeneralStats.chefs [prefabIndex].MaxProgress () && GeneralStats.chefsState.prefs [prefabIndex].content == 0) {
					GeneralStats.chefs [prefabIndex].Unlock ();
					GeneralStats.chefs [prefabIndex].SetNew (true);
					chefsUnlocked.Add (prefabIndex);
				}
				clientIndex++;
			}
		}

		// Level before this round: zone level 5 with two rewards gives 3. The bar then starts at
		// initialXP divided by that level's requirement. A level past the end of lvlXP shows a
		// full bar and the last level number.
		int level = GeneralStats.zonesLevel.prefs [GeneralStats.actualScenario.content].content - rewards.Count;
		float v = (float)initialXP / GeneralStats.lvlXP [Mathf.Min (GeneralStats.lvlXP.Length - 1, level)].content;
		if (level >= GeneralStats.lvlXP.Length)
			v = 1;
		levelBar.fillAmount = v;
		levelBarText.text = Localization.GetText ("clienchefs", 1) + " " + (level >= GeneralStats.lvlXP.Length ? GeneralStats.lvlXP.Length : level + 1);
		animIndex = 0;
		if (lvlAnims == null) lvlAnims = new List<AnimInfo> ();
		lvlAnims.Clear ();

		// Pool of hearts shared by all segments; each segment takes what it needs from it.
		int totalHearts = 0;
		for (int i = 0; i < clientsQty.Length; i++) {
			totalHearts += clientsQty [i];
		}
		int currentXP = initialXP;
		// Builds rewards.Count + 1 segments: one per level crossed, each filling to 1, and a last
		// one ending at the zone's current XP. Example: initialXP 3, start-level requirement 10,
		// one reward, and current XP 2 of 8 give segments 0.3→1 with 7 hearts and 0→0.25 with 2
		// hearts.
		while (lvlAnims.Count <= rewards.Count) {
			AnimInfo anim = new AnimInfo ();
			int actualLevel = GeneralStats.zonesLevel.prefs [GeneralStats.actualScenario.content].content - (rewards.Count - lvlAnims.Count);
			anim.startPercent = actualLevel >= GeneralStats.lvlXP.Length ? 1 : (float)currentXP / GeneralStats.lvlXP [Mathf.Min (GeneralStats.lvlXP.Length - 1, actualLevel)].content;
			anim.finalPercent = actualLevel >= GeneralStats.lvlXP.Length ? 1 :
				(rewards.Count > lvlAnims.Count ? 1 : (float)GeneralStats.zonesActualXP.prefs [GeneralStats.actualScenario.content].content / GeneralStats.lvlXP [Mathf.Min (GeneralStats.lvlXP.Length - 1, GeneralStats.zonesLevel.prefs [GeneralStats.actualScenario.content].content)].content);

			// The XP still needed to finish a crossed level, or to reach the current XP in the
			// last segment. At max level, every remaining heart goes into this segment.
			int heartsToGive = actualLevel >= GeneralStats.lvlXP.Length ? totalHearts :
				rewards.Count > lvlAnims.Count ? GeneralStats.lvlXP [Mathf.Min (GeneralStats.lvlXP.Length - 1, actualLevel)].content - currentXP :
				GeneralStats.zonesActualXP.prefs [GeneralStats.actualScenario.content].content - currentXP;
			int xpLeft = heartsToGive;
			int c = 0;
			anim.heartsQty = new int[3];
			// Hands out hearts round-robin and skips empty slots. With slot counts {2, 5, 0} and 4
			// hearts, the slots get 2, 2 and 0, leaving {0, 3, 0} for later segments.
			while (heartsToGive > 0) {
				if (clientsQty [c] > 0) {
					totalHearts--;
					clientsQty [c]--;
					anim.heartsQty [c] += heartsScale;
					heartsToGive--;
				}
				c = (c + 1) % clientsQty.Length;
			}
			anim.heartsQtyTotal = anim.heartsQty [0] + anim.heartsQty [1] + anim.heartsQty [2];
			// Fill added per heart. A segment with no hearts gets 1, which is never used because
			// ClosedPopup skips such segments.
			anim.heartPercentValue = anim.heartsQtyTotal > 0 ? (anim.finalPercent - anim.startPercent) / anim.heartsQtyTotal : 1;
			lvlAnims.Add (anim);
			// Only the first segment starts partway; every later level starts from empty.
			currentXP = 0;
		}
	}

	public void StartHappy (int index) {
		clients [index].HappyFace ();
	}

	/// <summary>
	/// Registers with UI_Backable only on first activation, then starts or continues the sequence.
	/// </summary>
	public void EnterPanel () {
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
			UI_Backable.Register (this);
		}
		ClosedPopup ();
	}

	/// <summary>
	/// Advances the sequence: it plays the next segment or, once all segments are done, moves on to
	/// chef unlocks. The call is ignored while the panel is inactive.
	/// </summary>
	public void ClosedPopup () {
		if (!gameObject.activeSelf)
			return;
		if (lvlAnims.Count > animIndex) {
			levelBar.fillAmount = lvlAnims [animIndex].startPercent;
			heartsController.ResetBar ();
			int actualLevel = GeneralStats.zonesLevel.prefs [GeneralStats.actualScenario.content].content - (rewards.Count - animIndex);
			levelBarText.text = Localization.GetText ("clienchefs", 1) + " " + (actualLevel >= GeneralStats.lvlXP.Length ? GeneralStats.lvlXP.Length : actualLevel + 1);
			if (lvlAnims [animIndex].heartsQtyTotal > 0) {
				for (int i = 0; i < lvlAnims [animIndex].heartsQty.Length; i++) {
					// Starts one heart coroutine per slot at that slot's XP label, staggered by i
					// * startAnimDelay, and passes it the slot's heart count and the fill per
					// heart.
					StartCoroutine (heartsController.StartAnim (clientsExp [i].transform.position, lvlAnims [animIndex].heartsQty [i], lvlAnims [animIndex].heartPercentValue, i, i * startAnimDelay));
				}
				animIndex++;
			} else {
				animIndex++;
				NextAnim ();
			}
		} else {
			CheckChefs ();
		}
	}

	public void NextAnim () {
		// animIndex - 1 is the segment just played. Each segment before the last has the reward at
		// the same index; after the last segment the sequence moves on to CheckChefs.
		if (rewards.Count > animIndex - 1) {
			rateUs = true;
			// Type 0 is an ingredient chosen by quest objective, 1 an extra, 2 a shake and 3 a
			// currency popup. Types 0 to 2 play the sound and confetti first.
			switch (rewards [animIndex - 1].type) {
			case 0:
				switch ((QuestController.Objective)rewards [animIndex - 1].index) {
				case QuestController.Objective.Tomato:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (6, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Letuce:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (4, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Cheese:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (3, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Egg:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (2, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Beacon:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (5, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Onion:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (8, GeneralStats.actualScenario.content);
					break;
				}
				break;
			case 1:
				switch (rewards [animIndex - 1].index) {
				case 1:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForExtra (1, GeneralStats.actualScenario.content);
					break;
				case 0:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForExtra (0, GeneralStats.actualScenario.content);
					break;
				case 2:
					MelvovexAudio.WEvent ("wee");
					ConfetiController.instance.Play ();
					QuestController.instance.ingredientPopup.PreparePopupForExtra (2, GeneralStats.actualScenario.content);
					break;
				}
				break;
			case 2:
				MelvovexAudio.WEvent ("wee");
				ConfetiController.instance.Play ();
				QuestController.instance.ingredientPopup.PreparePopupForShake (Cooking.milestonesShake [rewards [animIndex - 1].index], rewards [animIndex - 1].sirup, rewards [animIndex - 1].cream, rewards [animIndex - 1].index);
				break;
			case 3:
				// The first argument is true for coins, so the gems flag is inverted.
				QuestController.instance.coinsPopup.PrepareFor (!rewards [animIndex - 1].gems, rewards [animIndex - 1].qty);
				break;
			}
		} else {
			CheckChefs ();
		}
	}

	public void ClosedChefPopup () {
		CheckChefs ();
	}

	/// <summary>
	/// Shows unlocked chefs one popup at a time, most recent first. ClosedChefPopup calls back
	/// here, so each close shows the next chef until the list is empty and EndAnim runs.
	/// </summary>
	public void CheckChefs () {
		if (chefsUnlocked.Count > 0) {
			rateUs = true;
			MelvovexAudio.WEvent ("wee");
			ConfetiController.instance.Play ();
			QuestController.instance.skinPopup.PrepareForChef (chefsUnlocked [chefsUnlocked.Count - 1]);
			chefsUnlocked.RemoveAt (chefsUnlocked.Count - 1);
		} else {
			EndAnim ();
		}
	}

	/// <summary>
	/// The rate-us popup needs a popup shown in this sequence, at least two claimed chests, the
	/// feature enabled, and no earlier showing. Clearing rateUs first keeps it to one offer.
	/// </summary>
	void EndAnim () {
		if (rateUs) {
			rateUs = false;
			if (GeneralStats.claimedChests.content >= 2 && GeneralStats.showRateUs.content && !GeneralStats.rateUsShowed.content) {
				SkinsController.instance.rateUsPopup.Prepare (true, "newChef");
			}
		}

		// The video offer stays hidden once the double has been used.
		videoButton.SetActive (Belnoren.Publi.ready && !doubleDone);
		continueButton.SetActive (true);
	}

	/// <summary>
	/// After the first finished game, the flag is set and no interstitial is shown. Later games try
	/// to show one and record it only if it was shown.
	/// </summary>
	public void Back () {
		GameControl.instance.ExitClienchefsPanel ();
		if (!GeneralStats.firstGameDone.content) {
			GeneralStats.firstGameDone.SetValue (true);
		} else {
			if (Belnoren.Publi.ShowInterstitial ()) {
				
				StaticAnalytics.SeenInterstitial ("gameOver");

			}
		}
	}

	public override bool DoBack () {
		// Back is accepted only after the sequence has finished and the continue button is
		// visible.
		if (continueButton.activeSelf) {
			Back ();
			return true;
		}
		return false;
	}

	void Update () {
		// PingPong over twice the elapsed time pulses the scale between 0.9 and 1.1 once per
		// second.
		videoButton.transform.localScale = Vector3.one * Mathf.Lerp (0.9f, 1.1f, Mathf.PingPong (Time.timeSinceLevelLoad * 2, 1));
	}

	public void Video () {
		if (Belnoren.Publi.ready) {
			Belnoren.Publi.ShowRewardedAd (PubliCallback, () => {
				Veil.instance.ActiveVeilWithTimer (5);
			}, () => {
				Veil.instance.DisableVeil ();
			});
		}
	}

	/// <summary>
	/// Grants the round's XP and chef progress a second time. The zone XP read before ManageXP
	/// becomes the new starting XP, so the replayed bar covers only the added amount. PrepareFor's
	/// unlock check still holds because progress has just risen by clientsServed again. doubleDone
	/// true shows the double icons and hides the video button.
	/// </summary>
	public void PubliCallback () {
		StaticAnalytics.SeenVideo ("doubleClients", totalXPgiven);
		List<Cooking.Reward> _rewards;
		int actualXP=GeneralStats.zonesActualXP.prefs [GeneralStats.actualScenario.content].content;
		Cooking.instance.ManageXP (totalXPgiven, out _rewards);
		for (int i = 0; i < clientsServed.Length; i++) {
			GeneralStats.chefs [GeneralStats.actualScenario.content * GeneralStats.chefsPerRestaurant + i].AddProgress (clientsServed [i]);
		}
		ChefsUI.RefreshAll (GeneralStats.actualScenario.content);
		PrepareFor (actualXP, _rewards, clientsServed, totalXPgiven, true);
		EnterPanel ();
	}
}
