/*
 * Runs one timed cooking session. StartGame resets the session state, configures the ingredient,
 * extra, topping, syrup and milk buttons from the unlock prefs, and creates the first order
 * through CreatePedido. Each order is either a scripted tutorial order from CheckForTutorialOrder
 * or a random one. For a random order, DivideIngredients splits the size among
 * CreateBurguerSequence, CreateExtra and CreateShake, and each of these adds seconds to the
 * client's time. The tap handlers check each tap against actualOrder, pass the result to Tap for
 * the combo and on-fire state, and subtract penalizationSeconds on a miss; CheckEnd pays into the
 * prize pools once every part matches. Update counts down the session and client clocks and
 * animates the UI. When orderDelayTimer runs out it either creates the next order or calls
 * EndGame, which banks the coins, grants XP and level rewards, and opens the game-over panel.
 */
using System;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Component holding one cooking session's state. Awake stores it in the static instance field so
/// code can reach it as Cooking.instance. Most public fields are scene references set in the
/// inspector, and the tuning properties read ServerConfigs.
/// </summary>
public class Cooking : MonoBehaviour {
	/// <summary>
	/// Set in Awake; if two Cooking components wake, the later one overwrites the earlier.
	/// </summary>
	public static Cooking instance;

	/// <summary>
	/// interfaceExtra shows the extra the current order asks for, while ingameExtra shows the one
	/// the player has served. CreatePedido clears ingameExtra and Extra sets it on a correct tap.
	/// </summary>
	public SpriteRenderer interfaceExtra;
	public SpriteRenderer ingameExtra;
	/// <summary>
	/// The three check objects mark the burger, extra and shake parts of the current order as
	/// complete. Handlers treat an active check as that part being finished and penalise further
	/// taps on it, and CreatePedido deactivates all three for each new order.
	/// </summary>
	public GameObject burguerCheck;
	public GameObject extraCheck;
	public GameObject batidoCheck;
	/// <summary>
	/// interfaceShake draws the requested shake on the order panel. ingameShake draws what the
	/// player has poured so far and is reset by ResetBatido after a wrong shake tap.
	/// </summary>
	public Shake interfaceShake;
	public Shake ingameShake;
	public Text debugClient;
	/// <summary>
	/// Parent of the order-panel burger built by CreateUIBurguer; the first piece sits at its
	/// origin and the rest stack on each previous piece's nextPivot.
	/// </summary>
	public GameObject interfaceBurguerParent;
	public Transform ingameBurguerStart;
	public Transform burgerStart;
	/// <summary>
	/// Vertical gap in world units inserted above panel pieces 1 to 4. ChooseIngredient later
	/// shifts up to four panel pieces down by the same amount as the player progresses.
	/// </summary>
	public float burguerMovement;
	public GameObject game;
	public Sprite closedButtonSprite;
	public Sprite unlockedButtonSprite;
	/// <summary>
	/// The burger button arrays are parallel and indexed by ingredient id 0 to 8, the ids
	/// ChooseIngredient accepts. StartGame loops to burguerIngredientsButtonsImage.Length and
	/// indexes the others with the same i, so none of them may be shorter.
	/// </summary>
	public Image[] burguerIngredientsButtonsImage;
	public Button[] burguerIngredientsButtons;
	public Sprite[] burguerIngredientsButtonSprites;
	public Transform[] burguerIngredientsButtonSpriteRenderers;
	public Image[] burguerIngredientsButtonLock;
	public LimitGroup[] burguerIngredientsButtonsLimit;
	/// <summary>
	/// The extras button arrays are parallel in the same way and indexed by extra id, the value
	/// stored in Order.extraAdded.
	/// </summary>
	public Image[] extrasButtonImage;
	public Button[] extrasButtons;
	public Sprite[] extrasButtonSprites;
	public SpriteRenderer[] extrasButtonSpriteRenderers;
	public Image[] extrasButtonLock;
	public LimitGroup[] extrasIngredientsButtonsLimit;
	public Image toppingButtonImage;
	public Button toppingButton;
	public Sprite toppingButtonSprite;
	public SpriteRenderer toppingButtonSpriteRenderers;
	public Image toppingButtonLock;
	public LimitGroup toppingButtonLimit;
	public Image sirupButtonImage;
	public Button sirupButton;
	public Sprite sirupButtonSprite;
	public SpriteRenderer sirupButtonSpriteRenderers;
	public Image sirupButtonLock;
	public LimitGroup sirupButtonLimit;
	public Image milkButtonImage;
	public Button milkButton;
	public Sprite milkButtonSprite;
	public SpriteRenderer milkButtonSpriteRenderers;
	public Image milkButtonLock;
	public LimitGroup milkButtonLimit;
	/// <summary>
	/// Tutorial highlight targets for colors 0 to 2; color 3 uses milkButtonLimit instead.
	/// </summary>
	public LimitGroup[] colorButtonsLimit;
	public Image timeBar;
	public SpriteRenderer clientTimeBar;
	/// <summary>
	/// Arrow that Update places beside the next panel piece to add. flechaOffset shifts it left on
	/// x, and speedScaler sets how fast the arrow and the panel pieces ease toward their targets.
	/// </summary>
	public GameObject flecha;
	public float flechaOffset;
	public float speedScaler;
	/// <summary>
	/// Squash curve sampled over ingredientAnimTime seconds after each correct tap. A curve value c
	/// gives a scale of (1 + c*ingredientAnimScaler, 1 - c*ingredientAnimScaler).
	/// </summary>
	public AnimationCurve ingredientAnim;
	public float ingredientAnimScaler = 1f;
	public float ingredientAnimTime = 1f;
	public Text clients;
	public Pause pause;
	public RectTransform[] panelLimits;
	public LimitGroup tutorialIngredient;
	public Transform tutorialArrow;
	public GameObject tutorialVeil;
	public Transform tutorialIngredientMask;
	public Transform tutorialOrderMask;
	/// <summary>
	/// Client time bar colors: index 0 at order start, 1 once the client's time ratio drops to 0.4,
	/// and 2 once it drops to 0.25.
	/// </summary>
	public Color[] clientTimeBarColors;
	public Transform onFireTransform;
	public SpriteRenderer onFireDisplaySpriteRenderer;
	public Image comboDisplaySpriteRendererBase;
	public Sprite xSprite;
	public Sprite fireSprite;
	public Image comboDisplaySpriteRendererFirst;
	public Image comboDisplaySpriteRendererSecond;
	public Image comboDisplaySpriteRendererThird;
	/// <summary>
	/// Digit sprites indexed 0 to 9, read by Combo.
	/// </summary>
	public Sprite[] numbers;
	public IngameCoinsController ingameCoinsController;
	public Transform clientCoinsAnimPos;
	public Transform burguerContainer;
	public ShakeAdditionController shakeAddition;
	public ParticleSystem estellitas;
	public ParticleSystem.EmissionModule estellitasEm;
	/// <summary>
	/// StartGame sets each of these active or inactive to match Options.colorHelp.
	/// </summary>
	public GameObject[] colorHelpObjects;

	/// <summary>
	/// Orders served per client slot, indexed by the lastClient value that ShowRandomClient
	/// returned. StartGame allocates four slots and zeroes them, and EndGame adds each slot to the
	/// matching chef's progress.
	/// </summary>
	private int[] clientsServed;
	private int lastClient = -1;
	/// <summary>
	/// Burger pieces the player has stacked for the current order, in burguerSequence order, so
	/// entry k is the piece for position k.
	/// </summary>
	private List<Ingredient> spawnedIngredientsIngame = new List<Ingredient>();
	/// <summary>
	/// Position in actualOrder.burguerSequence that the next burger tap must match; it returns to 0
	/// on a wrong burger tap and on each new order.
	/// </summary>
	private int burguerSequenceIndex;
	/// <summary>
	/// Orders completed this session. CreatePedido uses it to grow normal order sizes and to shrink
	/// the beginner time multiplier.
	/// </summary>
	private int rounds;
	/// <summary>
	/// Every order created this session, in creation order. CreatePedido compares a new order with
	/// the last entry to avoid repeats, and Tap and CheckEnd read earlier entries for the on-fire
	/// streak. EndGame and the game-over panel read the whole list.
	/// </summary>
	private List<Order> orders = new List<Order>();
	private Order actualOrder;
	/// <summary>
	/// Consecutive orders that were not easy. Each one adds easyOrderAddedProbability to the chance
	/// that the next order is easy, and an easy order resets the count to 0.
	/// </summary>
	private int normalOrdersRow;
	/// <summary>
	/// Seconds left in the session. Update lowers it outside tutorials, wrong taps subtract
	/// penalizationSeconds, and CheckEnd may add a bonus from the client's leftover time.
	/// </summary>
	private float gameTime;
	/// <summary>
	/// Consecutive correct taps across orders, shown by Combo; any wrong tap resets it to 0.
	/// </summary>
	private int tapRow;
	private bool onFire;
	/// <summary>
	/// Coin pools for the session: base prizes, hard coins, tips and on-fire bonuses. EndGame pays
	/// all of them into GeneralStats.
	/// </summary>
	private int prizePoolNormal;
	private int prizePoolHard;
	private int prizePoolTip;
	private int prizePoolOnFire;
	/// <summary>
	/// Set on each frame the client's time is at zero; the next random order is then forced easy,
	/// and the flag is cleared once an easy order is drawn.
	/// </summary>
	private bool forceEasyOrder;
	/// <summary>
	/// Set when the current order times out after the session has closed, so that Update tweens the
	/// tray out and lets the delay branch end the game.
	/// </summary>
	private bool endedOrder;
	/// <summary>
	/// True once gameTime has reached zero; from then on a timed-out order ends instead of waiting.
	/// </summary>
	private bool closed;
	/// <summary>
	/// tutorialLimits and tutorialSequence are parallel: step i accepts only the tap string
	/// tutorialSequence[i] and highlights tutorialLimits[i]. While tutorialSequence is non-empty,
	/// the session and client clocks stand still, Pause is refused, and taps that do not match the
	/// step are ignored.
	/// </summary>
	private List<LimitGroup> tutorialLimits;
	private List<string> tutorialSequence;
	/// <summary>
	/// Index of the current tutorial step; RefreshVeil clears the sequence once the index passes
	/// its end.
	/// </summary>
	private int tutorialSequenceIndex;
	/// <summary>
	/// Order-panel burger pieces built by CreateUIBurguer, one per burguerSequence entry. CheckEnd
	/// and Update compare burguerSequenceIndex against this list's Count.
	/// </summary>
	private List<IngredientInstance> spawnedIngredients = new List<IngredientInstance>();
	public Transform comboDisplayerContainer;
	private float onFireDisplayTimeDef;
	/// <summary>
	/// onFireDisplayTime is copied into onFireDisplayTimeDef when on-fire starts, and
	/// onFireDisplayTimer counts down from it to animate the banner and then hide it.
	/// </summary>
	public float onFireDisplayTime = 0.5f;
	private float onFireDisplayTimer = -1f;
	public Transform burguerEndPos;
	public Transform extraEndPos;
	public Transform shakeEndPos;
	public Transform bandejaEndPos;
	public Transform extraStartPos;
	public Transform shakeStartPos;
	public Transform bandejaStartPos;
	public Transform orderTable;
	public SpriteRenderer orderTableVeil;
	public AnimationCurve orderTableAnim;
	public float orderTableAnimDuration;
	public float orderTableAnimScale;
	/// <summary>
	/// Seconds left of the order-table shake that plays after a mistake or a failed order.
	/// </summary>
	private float errorAnimTimer;
	/// <summary>
	/// Gap between orders. Handlers accept taps only while this is below zero. CheckEnd and the
	/// timeout path set it to orderDelay, and Update counts it down, then creates the next order or
	/// ends the game.
	/// </summary>
	private float orderDelayTimer = -1f;
	/// <summary>
	/// gameTime at session start, the value that fills the time bar completely.
	/// </summary>
	private float baseGameTimeFinal = -1f;
	/// <summary>
	/// Remaining time of the squash animation for the stacked burger, the extra and the shake; each
	/// timer starts at ingredientAnimTime on a correct tap.
	/// </summary>
	private float burguerAnimTimer = -1f;
	private float extraAnimTimer = -1f;
	private float shakeAnimTimer = -1f;
	/// <summary>
	/// Tutorial analytics labels with the time each was shown; EndGame sends them and StartGame
	/// clears them.
	/// </summary>
	private List<Tuple<string, int>> tutorialsCompleted = new List<Tuple<string, int>>();
	/// <summary>
	/// Unlock prefs whose introduction order has already been shown this session, so
	/// CheckForTutorialOrder does not repeat it; cleared in StartGame and EndGame.
	/// </summary>
	private List<Pref> tutorialsDone = new List<Pref>();


	/// <summary>
	/// Each tuning property below follows one pattern. The first read fetches a ServerFloat or
	/// ServerInt from ServerConfigs.GetVar with a key and a fallback value and caches it in the _p
	/// field, and every read returns its content.
	/// </summary>
	private ServerFloat orderBaseTime_p;
	public float orderBaseTime {
		get {
			if( orderBaseTime_p == null) {
				orderBaseTime_p = ServerConfigs.GetVar("server_orderBaseTime_p", 0.85f);
			}
			return orderBaseTime_p.content; 
		}
	}
		/// <summary>
		/// Returns the session's own list, not a copy, so callers see later orders and any change
		/// they make affects the session.
		/// </summary>
		internal List<Cooking.Order> GetLastOrders() {
			return this.orders;
		}
		/// <summary>
		/// Clears the session's order history; Leave calls it.
		/// </summary>
		internal void EraseOrders() {
			this.orders.Clear();
		}
	private ServerFloat secondsIngredient_p;
	/// <summary>
	/// Seconds of client time per burger ingredient, before the per-unlocked-ingredient bonus that
	/// CreateBurguerSequence adds.
	/// </summary>
	public float secondsIngredient {
		get {
			if( secondsIngredient_p == null) {
				secondsIngredient_p = ServerConfigs.GetVar("server_secondsIngredient_p", 0.35f);
			}
			return secondsIngredient_p.content; 
		}
	}
		private ServerFloat shakeBaseTime_p;
	/// <summary>
	/// Added once to the client time when an order gets a shake.
	/// </summary>
	public float shakeBaseTime {
		get {
			if( shakeBaseTime_p == null) {
				shakeBaseTime_p = ServerConfigs.GetVar("server_shakeBaseTime_p", 0.35f);
			}
			return shakeBaseTime_p.content; 
		}
	}
		private ServerFloat secondsTopping_p;
	/// <summary>
	/// Read under the key server_secondsToppingk_p. CreateShake adds it for a topping and also for
	/// a syrup.
	/// </summary>
	public float secondsTopping {
		get {
			if( secondsTopping_p == null) {
				secondsTopping_p = ServerConfigs.GetVar("server_secondsToppingk_p", 0.35f);
			}
			return secondsTopping_p.content; 
		}
	}
		private ServerFloat secondsExtra_p;
	public float secondsExtra {
		get {
			if( secondsExtra_p == null) {
				secondsExtra_p = ServerConfigs.GetVar("server_secondsExtra_p", 0.5f);
			}
			return secondsExtra_p.content; 
		}
	}
		private ServerFloat easyOrderBaseProbability_p;
	/// <summary>
	/// easyOrderBaseProbability and easyOrderAddedProbability give the chance of an easy order.
	/// With the fallbacks and three normal orders in a row, the chance is 0.25 + 0.15 * 3 = 0.70.
	/// </summary>
	public float easyOrderBaseProbability {
		get {
			if( easyOrderBaseProbability_p == null) {
				easyOrderBaseProbability_p = ServerConfigs.GetVar("server_easyOrderBaseProbability_p", 0.25f);
			}
			return easyOrderBaseProbability_p.content; 
		}
	}
		private ServerFloat easyOrderAddedProbability_p;
	public float easyOrderAddedProbability {
		get {
			if( easyOrderAddedProbability_p == null) {
				easyOrderAddedProbability_p = ServerConfigs.GetVar("server_easyOrderAddedProbability_p", 0.15f);
			}
			return easyOrderAddedProbability_p.content; 
		}
	}
		private ServerFloat normalOrderMinBaseIngredients_p;
	/// <summary>
	/// The four normalOrder values give the size range of a normal order as base plus added times
	/// rounds. With the fallbacks at round 10, the minimum is RoundToInt(3 + 7) = 10 and the
	/// maximum is RoundToInt(5 + 6.5) = 12.
	/// </summary>
	public float normalOrderMinBaseIngredients {
		get {
			if( normalOrderMinBaseIngredients_p == null) {
				normalOrderMinBaseIngredients_p = ServerConfigs.GetVar("server_normalOrderMinBaseIngredients_p", 3f);
			}
			return normalOrderMinBaseIngredients_p.content; 
		}
	}
		private ServerFloat normalOrderMinAddedIngredients_p;
	public float normalOrderMinAddedIngredients {
		get {
			if( normalOrderMinAddedIngredients_p == null) {
				normalOrderMinAddedIngredients_p = ServerConfigs.GetVar("server_normalOrderMinAddedIngredients_p", 0.7f);
			}
			return normalOrderMinAddedIngredients_p.content; 
		}
	}
		private ServerFloat normalOrderMaxBaseIngredients_p;
	public float normalOrderMaxBaseIngredients {
		get {
			if( normalOrderMaxBaseIngredients_p == null) {
				normalOrderMaxBaseIngredients_p = ServerConfigs.GetVar("server_normalOrderMaxBaseIngredients_p", 5f);
			}
			return normalOrderMaxBaseIngredients_p.content; 
		}
	}
		private ServerFloat normalOrderMaxAddedIngredients_p;
	public float normalOrderMaxAddedIngredients {
		get {
			if( normalOrderMaxAddedIngredients_p == null) {
				normalOrderMaxAddedIngredients_p = ServerConfigs.GetVar("server_normalOrderMaxAddedIngredients_p", 0.65f);
			}
			return normalOrderMaxAddedIngredients_p.content; 
		}
	}
		private ServerInt easyOrderMinIngredients_p;
	/// <summary>
	/// Inclusive size range for an easy order, before the clamp to minIngredients and
	/// maxIngredients.
	/// </summary>
	public int easyOrderMinIngredients {
		get {
			if( easyOrderMinIngredients_p == null) {
				easyOrderMinIngredients_p = ServerConfigs.GetVar("server_easyOrderMinIngredients_p", 1);
			}
			return easyOrderMinIngredients_p.content; 
		}
	}
		private ServerInt easyOrderMaxIngredients_p;
	public int easyOrderMaxIngredients {
		get {
			if( easyOrderMaxIngredients_p == null) {
				easyOrderMaxIngredients_p = ServerConfigs.GetVar("server_easyOrderMaxIngredients_p", 6);
			}
			return easyOrderMaxIngredients_p.content; 
		}
	}
		private ServerInt minIngredients_p;
	public int minIngredients {
		get {
			if( minIngredients_p == null) {
				minIngredients_p = ServerConfigs.GetVar("server_minIngredients_p", 1);
			}
			return minIngredients_p.content; 
		}
	}
		private ServerInt maxIngredients_p;
	public int maxIngredients {
		get {
			if( maxIngredients_p == null) {
				maxIngredients_p = ServerConfigs.GetVar("server_maxIngredients_p", 15);
			}
			return maxIngredients_p.content; 
		}
	}
		private ServerInt burguerMaxIngredients_p;
	/// <summary>
	/// Cap on the burger ingredients DivideIngredients may assign, lowered further by the
	/// locked-ingredient deduction.
	/// </summary>
	public int burguerMaxIngredients {
		get {
			if( burguerMaxIngredients_p == null) {
				burguerMaxIngredients_p = ServerConfigs.GetVar("server_burguerMaxIngredients_p", 8);
			}
			return burguerMaxIngredients_p.content; 
		}
	}
		private ServerFloat secondsMilk_p;
	public float secondsMilk {
		get {
			if( secondsMilk_p == null) {
				secondsMilk_p = ServerConfigs.GetVar("server_secondsMilk_p", 0.5f);
			}
			return secondsMilk_p.content; 
		}
	}
		private ServerFloat secondsMix_p;
	public float secondsMix {
		get {
			if( secondsMix_p == null) {
				secondsMix_p = ServerConfigs.GetVar("server_secondsMix_p", 0.5f);
			}
			return secondsMix_p.content; 
		}
	}
		private ServerFloat noobExtraTimeMax_p;
	/// <summary>
	/// Client time is multiplied by a value lerped from noobExtraTimeMax to noobExtraTimeMin as
	/// rounds goes from 0 to noobRoundsToMin. With the fallbacks, round 10 gives 3.5, and round 20
	/// or later gives 2 because Lerp clamps its parameter.
	/// </summary>
	public float noobExtraTimeMax {
		get {
			if( noobExtraTimeMax_p == null) {
				noobExtraTimeMax_p = ServerConfigs.GetVar("server_noobExtraTimeMax_p", 5f);
			}
			return noobExtraTimeMax_p.content; 
		}
	}
		private ServerFloat noobExtraTimeMin_p;
	public float noobExtraTimeMin {
		get {
			if( noobExtraTimeMin_p == null) {
				noobExtraTimeMin_p = ServerConfigs.GetVar("server_noobExtraTimeMin_p", 2f);
			}
			return noobExtraTimeMin_p.content; 
		}
	}
		private ServerInt noobRoundsToMin_p;
	public int noobRoundsToMin {
		get {
			if( noobRoundsToMin_p == null) {
				noobRoundsToMin_p = ServerConfigs.GetVar("server_noobRoundsToMin_p", 20);
			}
			return noobRoundsToMin_p.content; 
		}
	}
		private ServerFloat penalizationSeconds_p;
	/// <summary>
	/// Seconds removed from gameTime on each wrong tap; the fallback is 0.
	/// </summary>
	public float penalizationSeconds {
		get {
			if( penalizationSeconds_p == null) {
				penalizationSeconds_p = ServerConfigs.GetVar("server_penalizationSeconds_p", 0f);
			}
			return penalizationSeconds_p.content; 
		}
	}
		private ServerInt onFireTaps_p;
	/// <summary>
	/// onFireTaps, onFireTimeLeftPercent and onFireOrders set the on-fire streak: enough
	/// consecutive correct taps while the client's time ratio is at least the percent, with earlier
	/// orders finished above that same ratio.
	/// </summary>
	public int onFireTaps {
		get {
			if( onFireTaps_p == null) {
				onFireTaps_p = ServerConfigs.GetVar("server_onFireTaps_p", 15);
			}
			return onFireTaps_p.content; 
		}
	}
		private ServerFloat onFireTimeLeftPercent_p;
	public float onFireTimeLeftPercent {
		get {
			if( onFireTimeLeftPercent_p == null) {
				onFireTimeLeftPercent_p = ServerConfigs.GetVar("server_onFireTimeLeftPercent_p", 0.4f);
			}
			return onFireTimeLeftPercent_p.content; 
		}
	}
		private ServerInt onFireOrders_p;
	public int onFireOrders {
		get {
			if( onFireOrders_p == null) {
				onFireOrders_p = ServerConfigs.GetVar("server_onFireOrders_p", 3);
			}
			return onFireOrders_p.content; 
		}
	}
		private ServerInt maxIngredientsSubstractedForLockedIng_p;
	/// <summary>
	/// Largest number of burger slots DivideIngredients holds back when burger ingredients are
	/// locked; it scales down to 0 as more ingredients are unlocked.
	/// </summary>
	public int maxIngredientsSubstractedForLockedIng {
		get {
			if( maxIngredientsSubstractedForLockedIng_p == null) {
				maxIngredientsSubstractedForLockedIng_p = ServerConfigs.GetVar("server_maxIngredientsSubstractedForLockedIng_p", 0);
			}
			return maxIngredientsSubstractedForLockedIng_p.content; 
		}
	}
		private ServerFloat extraOrderTimePerBurguerUnlockedIngredient_p;
	/// <summary>
	/// Extra client seconds per burger ingredient, multiplied by how many of the five unlockable
	/// burger ingredients are unlocked.
	/// </summary>
	public float extraOrderTimePerBurguerUnlockedIngredient {
		get {
			if( extraOrderTimePerBurguerUnlockedIngredient_p == null) {
				extraOrderTimePerBurguerUnlockedIngredient_p = ServerConfigs.GetVar("server_extraOrderTimePerBurguerUnlockedIngredient_p", 0.05f);
			}
			return extraOrderTimePerBurguerUnlockedIngredient_p.content; 
		}
	}
		private ServerFloat extraCoinsPerUnlockedIngredient_p;
	/// <summary>
	/// Extra coins per order ingredient for each unlocked item that CheckEnd counts.
	/// </summary>
	public float extraCoinsPerUnlockedIngredient {
		get {
			if( extraCoinsPerUnlockedIngredient_p == null) {
				extraCoinsPerUnlockedIngredient_p = ServerConfigs.GetVar("server_extraCoinsPerUnlockedIngredient_p", 0.1f);
			}
			return extraCoinsPerUnlockedIngredient_p.content; 
		}
	}
		private ServerFloat extraTimePercent_p;
	/// <summary>
	/// Share of the client's leftover time added back to gameTime when an order is completed; the
	/// fallback 0 adds nothing.
	/// </summary>
	public float extraTimePercent {
		get {
			if( extraTimePercent_p == null) {
				extraTimePercent_p = ServerConfigs.GetVar("server_extraTimePercent_p", 0f);
			}
			return extraTimePercent_p.content; 
		}
	}
		private ServerFloat multiplier75_p;
	/// <summary>
	/// Tip multipliers for the bands of the client's time ratio in CheckEnd: above 0.75, above
	/// GameOverUI.angryClientPercent, above 0.25, and otherwise.
	/// </summary>
	public float multiplier75 {
		get {
			if( multiplier75_p == null) {
				multiplier75_p = ServerConfigs.GetVar("server_multiplier75_p", 1f);
			}
			return multiplier75_p.content; 
		}
	}
		private ServerFloat multiplier50_p;
	public float multiplier50 {
		get {
			if( multiplier50_p == null) {
				multiplier50_p = ServerConfigs.GetVar("server_multiplier50_p", 1f);
			}
			return multiplier50_p.content; 
		}
	}
		private ServerFloat multiplier25_p;
	public float multiplier25 {
		get {
			if( multiplier25_p == null) {
				multiplier25_p = ServerConfigs.GetVar("server_multiplier25_p", 1f);
			}
			return multiplier25_p.content; 
		}
	}
		private ServerFloat multiplier0_p;
	public float multiplier0 {
		get {
			if( multiplier0_p == null) {
				multiplier0_p = ServerConfigs.GetVar("server_multiplier0_p", 1f);
			}
			return multiplier0_p.content; 
		}
	}
		private ServerInt basePrize_p;
	/// <summary>
	/// basePrize and addedPrize form an order's coins as basePrize + (addedPrize + bonus) *
	/// ingredients.
	/// </summary>
	public int basePrize {
		get {
			if( basePrize_p == null) {
				basePrize_p = ServerConfigs.GetVar("server_basePrize_p", 0);
			}
			return basePrize_p.content; 
		}
	}
		private ServerFloat addedPrize_p;
	public float addedPrize {
		get {
			if( addedPrize_p == null) {
				addedPrize_p = ServerConfigs.GetVar("server_addedPrize_p", 1f);
			}
			return addedPrize_p.content; 
		}
	}
		private ServerFloat onFireMultiplier_p;
	/// <summary>
	/// The on-fire bonus is (onFireMultiplier - 1) times the order's coins plus tip, so the
	/// fallback 2 doubles the payout.
	/// </summary>
	public float onFireMultiplier {
		get {
			if( onFireMultiplier_p == null) {
				onFireMultiplier_p = ServerConfigs.GetVar("server_onFireMultiplier_p", 2f);
			}
			return onFireMultiplier_p.content; 
		}
	}
		private ServerFloat orderDelay_p;
	/// <summary>
	/// Seconds between an order ending and the next order or the end of the game; read under the
	/// key server_orderDelay.
	/// </summary>
	public float orderDelay {
		get {
			if( orderDelay_p == null) {
				orderDelay_p = ServerConfigs.GetVar("server_orderDelay", 0.7f);
			}
			return orderDelay_p.content; 
		}
	}
		private ServerInt gameTime0_p;
	/// <summary>
	/// Base session length in seconds, before StartGame adds the time upgrade.
	/// </summary>
	public int gameTime0 {
		get {
			if( gameTime0_p == null) {
				gameTime0_p = ServerConfigs.GetVar("server_gameTime0_p", 60);
			}
			return gameTime0_p.content; 
		}
	}
		private ServerFloat angryClientPercent_p;
	public float angryClientPercent {
		get {
			if( angryClientPercent_p == null) {
				angryClientPercent_p = ServerConfigs.GetVar("server_angryClientPercent_p", 0.25f);
			}
			return angryClientPercent_p.content; 
		}
	}
		/// <summary>
		/// Registers the instance and caches the particle emission module; Unity runs Awake before
		/// any Start.
		/// </summary>
		private void Awake() {
		Cooking.instance = this;
		this.estellitasEm = this.estellitas.emission;
	}

	/// <summary>
	/// Builds and displays the next order. It first resets shared state: the stacked burger is
	/// destroyed, the checks are hidden and the shake display is cleared. It then generates a
	/// tutorial order or a non-repeating random one, records it in orders, draws it on the panel,
	/// scales its client time by the beginner multiplier and shows a client.
	/// </summary>
	private void CreatePedido() {
		// Slides the tray and the served items in over 0.6 seconds while the rest of the order is
		// prepared.
		TweenIn();
		burguerSequenceIndex = 0;
		ingameExtra.sprite = null;
		burguerCheck.SetActive(false);
		extraCheck.SetActive(false);
		batidoCheck.SetActive(false);
		shakeAddition.ResetPanel();
		clientTimeBar.color = clientTimeBarColors[0];
		endedOrder = false;
		foreach (Ingredient ingredient in spawnedIngredientsIngame) {
			Destroy(ingredient.gameObject);
		}
		spawnedIngredientsIngame.Clear();
		bool easyOrder = false;
		interfaceShake.Reset();
		bool sameShake = true;
		bool sameBurguer = true;
		bool sameExtra = true;
		Order newOrder = null;
		// Returns null when no tutorial applies; otherwise it has already set actualOrder and the
		// tutorial steps.
		Order tutorialOrder = CheckForTutorialOrder();
		if (tutorialOrder != null) {
			newOrder = tutorialOrder;
		}
		// A tutorial order skips this loop entirely. Otherwise the loop keeps generating random
		// orders while the new one repeats the previous one. It counts as a repeat when the burger
		// stack is identical, the shake uses the same colours in any order, the topping and syrup
		// flags match, and the extra is the same. When there is no previous order, sameBurguer
		// is false, so one pass always suffices.
		while (tutorialOrder == null && (sameShake && sameBurguer && sameExtra)) {
			newOrder = new Order();
			// actualOrder must point at the new order before generation, because
			// CreateBurguerSequence and ResetBatido (called from CreateShake) work on actualOrder
			// rather than on newOrder.
			this.actualOrder = newOrder;
			newOrder.totalClientTime = orderBaseTime;
			GameControl.instance.log += "###################################\n\n";
			GameControl.instance.log += "tiempo de cliente reseteado a orderBaseTime: " + orderBaseTime + "\n\n";
			float randomNumber = UnityEngine.Random.value;
			// forceEasyOrder, set after a client ran out of time, makes the order easy regardless
			// of the roll.
			easyOrder = forceEasyOrder || randomNumber < easyOrderBaseProbability + easyOrderAddedProbability * normalOrdersRow;
			GameControl.instance.log += "Pedido facil: " + easyOrder + " easyOrderBaseProbability(" + easyOrderBaseProbability +") + easyOrderAddedProbability(" + easyOrderAddedProbability + ") * normales consecutivas(" + normalOrdersRow + ") es menor que (" + randomNumber + ")\n\n";
			if (!easyOrder) {
				// Random.Range on ints excludes the upper bound, hence the + 1 so the maximum
				// itself can be drawn.
				newOrder.ingredients = UnityEngine.Random.Range(Mathf.RoundToInt(normalOrderMinBaseIngredients + normalOrderMinAddedIngredients * rounds), Mathf.RoundToInt(normalOrderMaxBaseIngredients + normalOrderMaxAddedIngredients * rounds) + 1);
				GameControl.instance.log += "ingredients (pre corte): " + newOrder.ingredients;
				GameControl.instance.log += " random entre: " + Mathf.RoundToInt(normalOrderMinBaseIngredients + normalOrderMinAddedIngredients * rounds) + " y " + Mathf.RoundToInt(normalOrderMaxBaseIngredients + normalOrderMaxAddedIngredients * rounds);
				GameControl.instance.log += "\n\n";
			} else {
				forceEasyOrder = false;
				newOrder.ingredients = UnityEngine.Random.Range(easyOrderMinIngredients, easyOrderMaxIngredients + 1);
				GameControl.instance.log += "ingredients (pre corte): " + newOrder.ingredients;
				GameControl.instance.log += " random entre: " + easyOrderMinIngredients + " y " + easyOrderMaxIngredients;
				GameControl.instance.log += "\n\n";
			}
			// Clamps to minIngredients..maxIngredients (1..15 with the fallbacks), whichever
			// branch produced the size.
			newOrder.ingredients = Mathf.Clamp(newOrder.ingredients, minIngredients, maxIngredients);
			GameControl.instance.log += "ingredients (post corte): " + newOrder.ingredients;
			GameControl.instance.log += "\n\n";
			// Splits the count into burger, extra and shake ingredients, in that order; the three
			// may add up to less than the requested count.
			int[] divisionResult = DivideIngredients(newOrder.ingredients);
			int ingredientsBurguer = divisionResult[0];
			int extraIngredients = divisionResult[1];
			int shakeIngredients = divisionResult[2];
			// Each builder adds its own seconds to actualOrder.totalClientTime, so the client time
			// grows with what the order contains.
			CreateBurguerSequence(ingredientsBurguer);
			CreateExtra(newOrder, extraIngredients);
			CreateShake(newOrder, shakeIngredients);
			// Copy of the new shake colors from which the repeat check removes matches, so colors
			// are compared as a multiset regardless of slot order.
			List<int> remainderList = new List<int>();
			remainderList.Add(newOrder.color1);
			remainderList.Add(newOrder.color2);
			remainderList.Add(newOrder.color3);
			remainderList.Add(newOrder.color4);
			// sameBurguer is true when the burger stacks match, and the loop only repeats while
			// every one of the three flags is true.
			sameBurguer = orders.Count > 0 && orders[orders.Count - 1].burguerSequence.Count == newOrder.burguerSequence.Count;
			for (int i = 0; sameBurguer && i < orders[orders.Count - 1].burguerSequence.Count; i++) {
				if (orders[orders.Count - 1].burguerSequence[i] != newOrder.burguerSequence[i]) {
					sameBurguer = false;
				}
			}
			if (sameBurguer) {
				sameShake = remainderList.Contains(orders[orders.Count - 1].color1);
				remainderList.Remove(orders[orders.Count - 1].color1);
				sameShake = sameShake && remainderList.Contains(orders[orders.Count - 1].color2);
				remainderList.Remove(orders[orders.Count - 1].color2);
				sameShake = sameShake && remainderList.Contains(orders[orders.Count - 1].color3);
				remainderList.Remove(orders[orders.Count - 1].color3);
				sameShake = sameShake && remainderList.Contains(orders[orders.Count - 1].color4);
				sameShake = sameShake && newOrder.toppingAdded == orders[orders.Count - 1].toppingAdded && newOrder.siropeAdded == orders[orders.Count - 1].siropeAdded;
				sameExtra = orders[orders.Count - 1].extraAdded == newOrder.extraAdded;
				GameControl.instance.log += "RESET~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ \n\n";
			}
		}
		// Only the accepted order is recorded; repeats rejected by the loop are discarded.
		orders.Add(newOrder);
		// A tutorial order leaves easyOrder false, so it counts toward normalOrdersRow.
		if (!easyOrder) {
			normalOrdersRow++;
		} else {
			normalOrdersRow = 0;
		}

		ingameShake.Reset();
		CreateUIBurguer();

		// The panel shake is drawn only when at least one color is requested, and the topping and
		// syrup are drawn only on top of it.
		if (newOrder.color1 != -1 || newOrder.color2 != -1 || newOrder.color3 != -1 || newOrder.color4 != -1) {
			interfaceShake.DoColor(newOrder.color1,newOrder.color2,newOrder.color3,newOrder.color4);
			if (newOrder.toppingAdded != -1) {
				interfaceShake.DoTopping(newOrder.toppingAdded);
			}
			if (newOrder.siropeAdded != -1) {
				interfaceShake.DoSirup(newOrder.siropeAdded);
			}
		}
		
		if (newOrder.extraAdded > -1) {
			interfaceExtra.sprite = GameControl.instance.actualScenario.extraSprites[newOrder.extraAdded];
		} else {
			interfaceExtra.sprite = null;
		}
		// Applied after every part's seconds are added, so the beginner multiplier scales the
		// whole client time. Example: 4 s of parts at round 10 with the fallbacks gives 4 * 3.5 =
		// 14 s.
		newOrder.totalClientTime *= Mathf.Lerp(noobExtraTimeMax, noobExtraTimeMin, (float)rounds / (float)noobRoundsToMin);
		GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total * lerp de noobExtraTimeMax(" + noobExtraTimeMax + ") a noobExtraTimeMin(" + noobExtraTimeMin + ") en el punto " + ((float)rounds / (float)noobRoundsToMin).ToString("F2");
		GameControl.instance.log += "\n\n";
		// Recounts the order from its actual content, because generation can use fewer parts than
		// planned and tutorial orders never planned a count. CheckEnd pays per ingredient from
		// this value.
		newOrder.ingredients = newOrder.burguerSequence.Count + (newOrder.color1 != -1 ? 1 : 0) + (newOrder.color2 != -1 ? 1 : 0) + (newOrder.color3 != -1 ? 1 : 0) + (newOrder.color4 != -1 ? 1 : 0) + (newOrder.siropeAdded != -1 ? 1 : 0) + (newOrder.toppingAdded != -1 ? 1 : 0) + (newOrder.extraAdded != -1 ? 1 : 0);
		GameControl.instance.log += "ingredientes finales (" + newOrder.ingredients + ")";
		GameControl.instance.log += "\n\n";
		// The client starts with the full time, and Update counts it down.
		newOrder.leftClientTime = newOrder.totalClientTime;
		debugClient.text = "t_cliente: " + newOrder.totalClientTime;
		// The returned slot index is later used as the index into clientsServed.
		lastClient = GameControl.instance.actualScenario.ShowRandomClient();
		GameControl.instance.chef.HappyFace();
	}

	/// <summary>
	/// Rebuilds the order-panel burger from actualOrder.burguerSequence. Old pieces are destroyed,
	/// the panel object is placed and scaled to the screen, and one piece per entry is stacked
	/// above the previous one.
	/// </summary>
	private void CreateUIBurguer() {
		for (int i = 0; i < spawnedIngredients.Count; i++) {
			Destroy(spawnedIngredients[i].ingredient.gameObject);
		}
		spawnedIngredients.Clear();
		GameControl.instance.interfaceOrderObject.transform.position = GameControl.instance.interfaceOrderPosition.transform.position;
		// The scale follows the screen aspect: width/height divided by 0.5625, clamped to
		// 0.8205..1, times the camera's orthographic size over 4.1. An aspect of 0.5625 gives a
		// factor of 1; an aspect of 0.45 gives 0.8, which is clamped up to 0.8205.
		GameControl.instance.interfaceOrderObject.transform.localScale = Vector2.one * Mathf.Clamp((float)Screen.width / (float)Screen.height /0.5625f,.82051283f,1f) * Camera.main.orthographicSize / 4.1f;

		for (int i = 0; i < actualOrder.burguerSequence.Count; i++) {
			IngredientInstance ing = new IngredientInstance();
			ing.ingredient = Instantiate(GameControl.instance.actualScenario.burguerIngredientPrefabs[actualOrder.burguerSequence[i]]).GetComponent<Ingredient>();
			ing.ingredient.transform.parent = interfaceBurguerParent.transform;
			ing.ingredient.gameObject.transform.localScale = Vector3.one;
			if (i == 0) {
				ing.targetPos = interfaceBurguerParent.transform.position;
				ing.ingredient.transform.localPosition = Vector3.zero;
				ing.originalPos = interfaceBurguerParent.transform.position;
			} else {
				// Pieces 1 to 4 get an extra burguerMovement gap above the previous piece; from
				// piece 5 on, they sit directly on its nextPivot. ChooseIngredient later moves
				// pieces down by the same gap.
				if (i > 4) {
					ing.targetPos = spawnedIngredients[i - 1].ingredient.nextPivot.transform.position;
					ing.ingredient.transform.position = spawnedIngredients[i - 1].ingredient.nextPivot.position;
					ing.originalPos = spawnedIngredients[i - 1].ingredient.nextPivot.position;
				} else {
					ing.targetPos = spawnedIngredients[i - 1].ingredient.nextPivot.transform.position + Vector3.up * burguerMovement;
					ing.ingredient.transform.position = spawnedIngredients[i - 1].ingredient.nextPivot.position + Vector3.up * burguerMovement;
					ing.originalPos = spawnedIngredients[i - 1].ingredient.nextPivot.position + Vector3.up * burguerMovement;
				}
			}
			spawnedIngredients.Add(ing);
			// Higher pieces get higher sorting orders, so they draw over the pieces below.
			ing.ingredient.spriteRenderer.sortingOrder = i;
		}
	}

	/// <summary>
	/// Fills the shake part of newOrder from a budget of shakeIngredients. It picks a first color,
	/// then draws the further-colors group, the topping and the syrup in random order, each at most
	/// once. ColorPicker limits colors to combinations of unlocked shakes, and each part adds its
	/// seconds to the client time.
	/// </summary>
	private void CreateShake(Order newOrder, int shakeIngredients) {
		int shakeIngredientsRemainder = shakeIngredients;
		// Clears progress on actualOrder, which CreatePedido has pointed at newOrder, and empties
		// ingameShake.
		ResetBatido();
		if (shakeIngredientsRemainder > 0) {
			// Each color starts at weight 1 and rises to 5 when a listed shake pref has the value
			// 2 (which GiveLvlReward sets and EndGame turns into 1), or when the active shake
			// quest index is one of the listed values. lowerColorWeights, the weight of the
			// further-colors row, also rises to 5 whenever any color is boosted.
			float[] colorWeights = new float[]{ 1, 1, 1, 1 };
			float lowerColorWeights = 1f;
			float toppingProbability = 1f;
			float sirupProbability = 1f;
			int activeShakeQuest = QuestController.instance.ActiveShakeQuest();
			if (GeneralStats.unlockedShakeState.prefs[1].content == 2 || GeneralStats.unlockedShakeState.prefs[3].content == 2 || GeneralStats.unlockedShakeState.prefs[4].content == 2 || GeneralStats.unlockedShakeState.prefs[5].content == 2 || GeneralStats.unlockedShakeState.prefs[8].content == 2 || GeneralStats.unlockedShakeState.prefs[10].content == 2 || GeneralStats.unlockedShakeState.prefs[11].content == 2 ||
			    activeShakeQuest == 0 || activeShakeQuest == 3 || activeShakeQuest == 5 || activeShakeQuest == 6 || activeShakeQuest == 7 || activeShakeQuest == 10 || activeShakeQuest == 12 || activeShakeQuest == 13) {
				colorWeights[0] = 5f;
				lowerColorWeights = 5f;
			}
			if (GeneralStats.unlockedShakeState.prefs[2].content == 2 || GeneralStats.unlockedShakeState.prefs[3].content == 2 || GeneralStats.unlockedShakeState.prefs[4].content == 2 || GeneralStats.unlockedShakeState.prefs[7].content == 2 || GeneralStats.unlockedShakeState.prefs[9].content == 2 || GeneralStats.unlockedShakeState.prefs[10].content == 2 || GeneralStats.unlockedShakeState.prefs[11].content == 2 ||
			    activeShakeQuest == 2 || activeShakeQuest == 4 || activeShakeQuest == 5 || activeShakeQuest == 6 || activeShakeQuest == 9 || activeShakeQuest == 11 || activeShakeQuest == 12 || activeShakeQuest == 13) {
				colorWeights[1] = 5f;
				lowerColorWeights = 5f;
			}
			if (GeneralStats.unlockedShakeState.prefs[2].content == 2 || GeneralStats.unlockedShakeState.prefs[1].content == 2 || GeneralStats.unlockedShakeState.prefs[4].content == 2 || GeneralStats.unlockedShakeState.prefs[6].content == 2 || GeneralStats.unlockedShakeState.prefs[9].content == 2 || GeneralStats.unlockedShakeState.prefs[8].content == 2 || GeneralStats.unlockedShakeState.prefs[11].content == 2 ||
			    activeShakeQuest == 1 || activeShakeQuest == 3 || activeShakeQuest == 4 || activeShakeQuest == 6 || activeShakeQuest == 8 || activeShakeQuest == 10 || activeShakeQuest == 11 || activeShakeQuest == 13) {
				colorWeights[2] = 5f;
				lowerColorWeights = 5f;
			}
			if (GeneralStats.unlockedShakeState.prefs[5].content == 2 || GeneralStats.unlockedShakeState.prefs[7].content == 2 || GeneralStats.unlockedShakeState.prefs[0].content == 2 || GeneralStats.unlockedShakeState.prefs[6].content == 2 || GeneralStats.unlockedShakeState.prefs[10].content == 2 ||  GeneralStats.unlockedShakeState.prefs[2].content == 2 || GeneralStats.unlockedShakeState.prefs[1].content == 2 || GeneralStats.unlockedShakeState.prefs[11].content == 2 ||
			    activeShakeQuest == 7 || activeShakeQuest == 8 || activeShakeQuest == 9 || activeShakeQuest == 10 || activeShakeQuest == 11 || activeShakeQuest == 12 || activeShakeQuest == 13 || activeShakeQuest == 14) {
				colorWeights[3] = 5f;
				lowerColorWeights = 5f;
			}
			// A topping or syrup pref with the value 2 doubles the weight of that row.
			if (GeneralStats.unlockedShakeState.prefs[12].content == 2) {
				toppingProbability = 2f;
			}
			if (GeneralStats.unlockedShakeState.prefs[13].content == 2) {
				sirupProbability = 2f;
			}

			newOrder.color1 = -1;
			newOrder.color2 = -1;
			newOrder.color3 = -1;
			newOrder.color4 = -1;
			// With no colors chosen yet, ColorPicker excludes only the colors that appear in no
			// unlocked shake.
			newOrder.color1 = GameControl.GiveMeANumber(0,3,new HashSet<int>(ColorPicker(-1,-1,-1,-1)), colorWeights[0], colorWeights[1], colorWeights[2], colorWeights[3]);

			// A negative draw means no color could be chosen, and the else branch leaves the order
			// without a shake.
			if (newOrder.color1 >= 0) {
				newOrder.totalClientTime += shakeBaseTime;
				GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + shakeBaseTime(" + shakeBaseTime + ")";
				GameControl.instance.log += "\n\n";
				newOrder.color1Done = -1;
				newOrder.color2Done = -1;
				newOrder.color3Done = -1;
				newOrder.color4Done = -1;
				newOrder.siropeAdded = -1;
				newOrder.toppingAdded = -1;
				shakeIngredientsRemainder--;
				var rows = new HashSet<int>();
				// Locked topping and syrup rows are excluded before the loop starts.
				if (!ShakeToppingActive()) {
					rows.Add(1);
				}
				if (!ShakeSirupActive()) {
					rows.Add(2);
				}
				// rows holds the rows excluded from the draw: locked ones and those already used.
				// Once all three are in, no further row can be drawn.
				while (shakeIngredientsRemainder > 0 && rows.Count < 3) {
					switch (GameControl.GiveMeANumber(0,2,rows, lowerColorWeights, toppingProbability, sirupProbability)) {
						case 0:
							// Weights for how many further colors to add: from 0 up to the
							// remaining budget, capped at 2, or at 3 once all 15 shakes are
							// unlocked. Example: a budget of 5 with 10 shakes unlocked gives
							// Min(5, 2) + 1 = 3 weights, for 0, 1 or 2 more colors.
							float[] shakeProbability = new float[Mathf.Min(shakeIngredientsRemainder, 3 - (UnlockedShakesIndex().Count >= 15 ? 0 : 1)) + 1];
							for (int i = 0; i < shakeProbability.Length; i++) {
								shakeProbability[i] = 1;
							}

							// When a listed pref has the value 2 or a listed quest is active, the
							// weight of the matching color count rises to Length + 2, if that
							// count fits in the array.
							if (GeneralStats.unlockedShakeState.prefs[0].content == 2 || activeShakeQuest == 14 || activeShakeQuest == 0 || activeShakeQuest == 1 || activeShakeQuest == 2) {
								if (shakeProbability.Length > 0) {
									shakeProbability[0] = shakeProbability.Length + 2;
								}
							}
							if (GeneralStats.unlockedShakeState.prefs[5].content == 2 || GeneralStats.unlockedShakeState.prefs[6].content == 2 || GeneralStats.unlockedShakeState.prefs[7].content == 2 || GeneralStats.unlockedShakeState.prefs[1].content == 2 || GeneralStats.unlockedShakeState.prefs[3].content == 2 || GeneralStats.unlockedShakeState.prefs[2].content == 2
								   || activeShakeQuest == 3 || activeShakeQuest == 4 || activeShakeQuest == 5 || activeShakeQuest == 7 || activeShakeQuest == 8 || activeShakeQuest == 9) {
								if (shakeProbability.Length > 1) {
									shakeProbability[1] = shakeProbability.Length + 2;
								}
							}
							if (GeneralStats.unlockedShakeState.prefs[4].content == 2 || GeneralStats.unlockedShakeState.prefs[8].content == 2 || GeneralStats.unlockedShakeState.prefs[3].content == 2 || GeneralStats.unlockedShakeState.prefs[9].content == 2 
								|| activeShakeQuest == 6 || activeShakeQuest == 10 || activeShakeQuest == 11 || activeShakeQuest == 12) {
								if (shakeProbability.Length > 2) {
									shakeProbability[2] = shakeProbability.Length + 2;
								}
							}
							if (GeneralStats.unlockedShakeState.prefs[11].content == 2 || activeShakeQuest == 13) {
								if (shakeProbability.Length > 3) {
									shakeProbability[3] = shakeProbability.Length + 2;
								}
							}
							// Number of further colors; the bounds match the array length above.
							int shakeStep = GameControl.GiveMeANumber(0, Mathf.Min(shakeIngredientsRemainder, 3 - (UnlockedShakesIndex().Count >= 15 ? 0 : 1)), new HashSet<int>(), shakeProbability);
							if (shakeStep > 0) {
								// Excludes the colors that cannot extend the current combination
								// into an unlocked shake, plus the colors already in other slots,
								// so no color repeats. A negative result becomes -1, but the
								// budget is still spent.
								newOrder.color2 = GameControl.GiveMeANumber(0, 3, new HashSet<int>(ColorPicker(newOrder.color1, newOrder.color2, newOrder.color3, newOrder.color4)){newOrder.color1, newOrder.color3, newOrder.color4}, colorWeights[0], colorWeights[1], colorWeights[2], colorWeights[3]);
								if (newOrder.color2 < 0) {
									newOrder.color2 = -1;
								}
								shakeIngredientsRemainder--;
								// Color index 3 costs an extra secondsMilk; color1 is checked here
								// together with color2.
								if (newOrder.color2 == 3 || newOrder.color1 == 3) {
									newOrder.totalClientTime += secondsMilk;
									GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + secondsMilk(" + secondsMilk + ")";
									GameControl.instance.log += "\n\n";
								}
							}
							if (shakeStep > 1) {
								newOrder.color3 = GameControl.GiveMeANumber(0, 3, new HashSet<int>(ColorPicker(newOrder.color1, newOrder.color2, newOrder.color3, newOrder.color4)){newOrder.color1, newOrder.color2, newOrder.color4}, colorWeights[0], colorWeights[1], colorWeights[2], colorWeights[3]);
								if (newOrder.color3 < 0) {
									newOrder.color3 = -1;
								}
								shakeIngredientsRemainder--;
								if (newOrder.color3 == 3) {
									newOrder.totalClientTime += secondsMilk;
									GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + secondsMilk(" + secondsMilk + ")";
									GameControl.instance.log += "\n\n";
								}
							}
							if (shakeStep > 2) {
								newOrder.color4 = GameControl.GiveMeANumber(0, 3, new HashSet<int>(ColorPicker(newOrder.color1, newOrder.color2, newOrder.color3, newOrder.color4)){newOrder.color1, newOrder.color2, newOrder.color3}, colorWeights[0], colorWeights[1], colorWeights[2], colorWeights[3]);
								if (newOrder.color4 < 0) {
									newOrder.color4 = -1;
								}
								shakeIngredientsRemainder--;
								if (newOrder.color4 == 3) {
									newOrder.totalClientTime += secondsMilk;
									GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + secondsMilk(" + secondsMilk + ")";
									GameControl.instance.log += "\n\n";
								}
							}
							// The color row is used once, whatever shakeStep was, including 0.
							rows.Add(0);
							break;
						case 1:
							// The topping and syrup are stored as index 0, and both cost
							// secondsTopping.
							newOrder.toppingAdded = 0;
							shakeIngredientsRemainder--;
							rows.Add(1);
							newOrder.totalClientTime += secondsTopping;
							GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + secondsTopping(" + secondsTopping + ")";
							GameControl.instance.log += "\n\n";
							break;
						case 2:
							newOrder.siropeAdded = 0;
							shakeIngredientsRemainder--;
							rows.Add(2);
							newOrder.totalClientTime += secondsTopping;
							GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + secondsTopping(" + secondsTopping + ")";
							GameControl.instance.log += "\n\n";
							break;
					}
				}
				// Mixing time is added once for any shake with more than one color.
				if (newOrder.color2 != -1 || newOrder.color3 != -1 || newOrder.color4 != -1) {
					newOrder.totalClientTime += secondsMix;
					GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + secondsMix(" + secondsMix + ")";
					GameControl.instance.log += "\n\n";
				}
			} else {
				newOrder.color1 = -1;
				newOrder.color2 = -1;
				newOrder.color3 = -1;
				newOrder.color4 = -1;
				newOrder.toppingAdded = -1;
				newOrder.siropeAdded = -1;
			}
		}
	}

	/// <summary>
	/// Gives newOrder an extra when extraIngredients is positive. The extra is drawn from 0 to 2
	/// among the unlocked extras; index 0 doubles its weight when zone pref 5 has the value 2, and
	/// index 2 when pref 6 does. The method also adds secondsExtra to the client time.
	/// </summary>
	private void CreateExtra(Order newOrder, int extraIngredients) {
		newOrder.extraAdded = -1;
		newOrder.extraDone = false;
		if (extraIngredients > 0) {
			float nuggetsProbability = 1f;
			float fritasProbability = 1f;
			float calabazuelaProbability = 1f;
			if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[5].content == 2) {
				nuggetsProbability = 2f;
			}
			if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[6].content == 2) {
				calabazuelaProbability = 2f;
			}
			newOrder.extraAdded = GameControl.GiveMeANumber(0,2,new HashSet<int>(ExtrasExcluded()), nuggetsProbability,fritasProbability,calabazuelaProbability);
			newOrder.extraDone = false;
			newOrder.totalClientTime += secondsExtra;
			GameControl.instance.log += "tiempo de cliente (" + newOrder.totalClientTime + ") : total + secondsExtra(" + secondsExtra + ")";
			GameControl.instance.log += "\n\n";
		}
	}

	/// <summary>
	/// Clears every shake done marker on actualOrder and empties the in-game shake, so after a
	/// wrong shake tap the player starts the shake over.
	/// </summary>
	private void ResetBatido() {
		UnityEngine.Debug.Log("RESET BATIDO");
		actualOrder.color1Done = -1;
		actualOrder.color2Done = -1;
		actualOrder.color3Done = -1;
		actualOrder.color4Done = -1;
		actualOrder.siropeDone = -1;
		actualOrder.toppingDone = -1;
		ingameShake.Reset();
	}

	/// <summary>
	/// Fills actualOrder.burguerSequence with ingredient ids between 0 at the bottom and 1 at the
	/// top, and adds the burger's client time.
	/// </summary>
	private void CreateBurguerSequence(int ingredients) {
		// Client time is (secondsIngredient + the bonus per unlocked burger ingredient) times the
		// count, where unlocked is 5 minus the excluded count. Example: two unlocked and five
		// ingredients with the fallbacks gives (0.35 + 0.05 * 2) * 5 = 2.25 s.
		actualOrder.totalClientTime += (secondsIngredient+extraOrderTimePerBurguerUnlockedIngredient * (5 - BurguerIngredientsExcluded().Count)) * ingredients;
		GameControl.instance.log += "tiempo de cliente(" + actualOrder.totalClientTime + "): total + secondsIngredient(" + secondsIngredient + ") * burguerIngredients(" + ingredients + ")\n\n";
		actualOrder.burguerSequence.Clear();
		// A count of zero or less leaves the order with no burger.
		if (ingredients <= 0) {
			return;
		}
		actualOrder.burguerSequence.Add(0);
		float comidaProbability = 1f;
		// The weights map to ids 0 to 8 in the order they are passed below; id 1 gets -100, but it
		// is excluded from the middle anyway.
		float pepinilloProbability = -100f;
		float tomateProbability = 1f;
		float pimientoProbability = 1f;
		float chedderProbability = 1f;
		float panChampinonProbability = 1f;
		float panArgentinoProbability = 1f;
		float panChampinonIzqarribaProbability = 1f;
		float panChampinonArribaProbability = 1f;

		// Only the first zone pref in this chain with the value 2 triples its weight: pref 4 for
		// id 2, pref 1 for id 4, pref 3 for id 5, pref 0 for id 6, and pref 2 for id 8.
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[4].content == 2) {
			tomateProbability = 3f;
		} else if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[1].content == 2) {
			chedderProbability = 3f;
		} else if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[3].content == 2) {
			panArgentinoProbability = 3f;
		} else if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[0].content == 2) {
			panChampinonProbability = 3f;
		} else if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[2].content == 2) {
			panChampinonArribaProbability = 3f;
		}
		// Draws count - 2 middle pieces. Each draw excludes locked ids, id 1 and the piece just
		// below it, so no id repeats back to back, and the last middle slot also excludes 0.
		// Example: a count of 5 gives [0, a, b, c, 1] with a != 0 and c != 0. A count of 1 or 2
		// still gives [0, 1].
		for (int i = 0; i < ingredients - 2; i++) {
			actualOrder.burguerSequence.Insert(i + 1, GameControl.GiveMeANumber(0, 8, new HashSet<int>(BurguerIngredientsExcluded()){actualOrder.burguerSequence[i], (ingredients - 2) == (i + 1) ? 0 : -1, 1}, comidaProbability, pepinilloProbability, tomateProbability, pimientoProbability, chedderProbability, panArgentinoProbability, panChampinonProbability, panChampinonIzqarribaProbability, panChampinonArribaProbability));
		}
		actualOrder.burguerSequence.Add(1);
	}

	/// <summary>
	/// Splits an order size into burger, extra and shake counts by repeatedly drawing a part that
	/// is still open; exc holds the closed parts. The loop stops when the budget is spent, when all
	/// three parts are closed, or when a pass adds nothing.
	/// </summary>
	private int[] DivideIngredients(int ingredients) {
		int[] returnValue = new int[3];
		int ingredientsRemainder = ingredients;
		var exc = new HashSet<int>();
		int ingredientsBurger = 0;
		int ingredientsExtra = 0;
		int ingredientsShake = 0;
		int last = -1;
		while (ingredientsRemainder > 0) {
			// Sanity check: logs an error and pauses the editor if the parts ever add up to more
			// than the size.
			if (ingredientsBurger + ingredientsExtra + ingredientsShake > ingredients) {
				Debug.LogError("1");
				Debug.Break();
			}
			// A pass that changed nothing ends the loop, so a burger draw that can add 0 cannot
			// spin forever.
			if (last == ingredientsRemainder) {
				break;
			}
			last = ingredientsRemainder;
			// The burger needs at least 3 pieces, so it closes when the budget left plus what it
			// already has cannot reach 3.
			if (ingredientsRemainder+ingredientsBurger < 3 && !exc.Contains(0)) {
				exc.Add(0);
			}
			if (exc.Count >= 3 && exc.Contains(0) && exc.Contains(1) && exc.Contains(2)) {
				break;
			}
			float actualProbability = 1f;
			if (ingredientsBurger > 0) {
				actualProbability = 1f;
			}
			// Draws 0 (burger), 1 (extra) or 2 (shake), skipping closed parts; all three weights
			// are 1.
			int actualStep = GameControl.GiveMeANumber(0, 2, exc, actualProbability, 1, 1f);
			int actualAdded = 0;
			switch (actualStep) {
				case 0:
					// Slots held back for locked burger ingredients:
					// maxIngredientsSubstractedForLockedIng when all five are excluded, and 0 when
					// none are.
					int lockedIngMax = Mathf.RoundToInt(Mathf.Lerp(maxIngredientsSubstractedForLockedIng, 0f, 1f-BurguerIngredientsExcluded().Count / 5f));
					// The first burger draw adds a base of 3, plus r in 1..Min(left - 3, cap - 3 -
					// lockedIngMax) when that minimum is positive. Later draws add r in
					// 1..Min(left, cap - burger - lockedIngMax), or nothing. Example: size 7, cap
					// 8 and no deduction give a first draw of 3 + r with r in 1..4.
					var cond = Mathf.Min(ingredientsRemainder - (ingredientsBurger < 3 ? 3 : 0), burguerMaxIngredients - (ingredientsBurger < 3 ? 3 : 0) - ingredientsBurger - lockedIngMax) > 0;
					var r = UnityEngine.Random.Range(1, Mathf.Min(ingredientsRemainder - (ingredientsBurger < 3 ? 3 : 0), burguerMaxIngredients - (ingredientsBurger < 3 ? 3 : 0) - ingredientsBurger - lockedIngMax) +1);
					actualAdded = (ingredientsBurger < 3 ? 3 : 0) + (cond ? r : 0);
					ingredientsBurger += actualAdded;
					ingredientsRemainder -= actualAdded;
					// Once the burger reaches its cap, it closes.
					if (ingredientsBurger >= burguerMaxIngredients - lockedIngMax) {
						exc.Add(0);
					}
					break;
				case 1:
					// The extra takes exactly one ingredient and closes.
					ingredientsExtra = 1;
					ingredientsRemainder--;
					exc.Add(1);
					break;
				case 2:
					// The shake takes 1..Min(left, cap - current), where the cap is 6 minus one
					// for each locked topping or syrup; it closes when full. Example: with both
					// locked, the cap is 4.
					actualAdded = UnityEngine.Random.Range(1, Mathf.Min(ingredientsRemainder, 6 - ((ShakeToppingActive() ? 0 : 1) + (ShakeSirupActive() ? 0 : 1)) - ingredientsShake) + 1);
					ingredientsShake += actualAdded;
					ingredientsRemainder -= actualAdded;
					UnityEngine.Debug.Log("4");
					if (ingredientsShake > 0 && ingredientsShake >= 6 - ((ShakeToppingActive() ? 0 : 1) + (ShakeSirupActive() ? 0 : 1))) {
						UnityEngine.Debug.Log("5");
						exc.Add(2);
					}
					break;
			}
		}
		GameControl.instance.log += "ingredientsBurguer(" + ingredientsBurger + ") extraIngredients(" + ingredientsExtra + ") shakeIngredients(" + ingredientsShake + ")";
		GameControl.instance.log += "\n\n";
		returnValue[0] = ingredientsBurger;
		returnValue[1] = ingredientsExtra;
		returnValue[2] = ingredientsShake;
		return returnValue;
	}

	/// <summary>
	/// Updates the tutorial overlay for the current step, or ends tutorial mode. Within the
	/// sequence, it places the arrow 0.5 above the step's limit group, shows the veil and order
	/// mask, and moves the ingredient mask onto the group. Past the end, it clears
	/// tutorialSequence, which is what the handlers and Update test to leave tutorial mode, and
	/// hides the overlay.
	/// </summary>
	private void RefreshVeil() {
		if (tutorialSequence != null && tutorialSequenceIndex >= 0 && tutorialSequenceIndex < tutorialSequence.Count) {
			tutorialArrow.transform.position = tutorialLimits[tutorialSequenceIndex].top.transform.position + Vector3.up * 0.5f;
			if (!tutorialVeil.activeSelf) {
				tutorialVeil.SetActive(true);
			}
			if (!tutorialOrderMask.gameObject.activeSelf) {
				tutorialOrderMask.gameObject.SetActive(true);
			}
			tutorialIngredientMask.position= tutorialLimits[tutorialSequenceIndex].transform.position + Vector3.up * (0.0128570041385976f);
		} else {
			if (tutorialSequence != null) {
				tutorialSequence.Clear();
			}
			// Parks the arrow off screen rather than disabling it.
			tutorialArrow.transform.position = new Vector3(30,30,0);
			if (tutorialVeil.activeSelf) {
				tutorialVeil.SetActive(false);
			}
			if (tutorialOrderMask.gameObject.activeSelf) {
				tutorialOrderMask.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns a scripted order or null. The first four orders ever, counted by the persistent
	/// ordersCompleted, teach the burger, the extra, the shake and a full order in turn. After
	/// that, each zone ingredient, then each shake, whose pref has the value 2 and is not in
	/// tutorialsDone gets one introduction order, checked in that order. Each branch sets
	/// actualOrder, the allowed tap sequence and its highlights, then calls RefreshVeil.
	/// </summary>
	private Order CheckForTutorialOrder() {
		if (GeneralStats.ordersCompleted.content <= 0) {
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			// Tutorial client time is four ingredient slots' worth, whatever the order contains.
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			actualOrder.burguerSequence.Add(0);
			actualOrder.burguerSequence.Add(7);
			actualOrder.burguerSequence.Add(1);
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("ChooseIngredient" + 0);
			this.tutorialSequence.Add("ChooseIngredient" + 7);
			this.tutorialSequence.Add("ChooseIngredient" + 1);
			// Limits are added in the same order as the sequence, so step i highlights the button
			// it expects.
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[0]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[7]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[1]);
			this.RefreshVeil();
			order.extraAdded = -1;
			order.extraDone = false;
			order.color1 = -1;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			// Recorded with the current time and sent to analytics in EndGame.
			this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:paso_1_hamburguesa",(int)StaticAnalytics.GetTime()));
			return order;
		} 
		if(GeneralStats.ordersCompleted.content <= 1) {
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			order.extraAdded = 1;
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("Extra" + 1);
			this.tutorialLimits.Add(extrasIngredientsButtonsLimit[1]);
			this.RefreshVeil();
			order.extraDone = false;
			order.color1 = -1;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:paso_2_patatas",(int)StaticAnalytics.GetTime()));
			return order;
		}
		if(GeneralStats.ordersCompleted.content <= 2) {
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			order.color1 = 0;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("Color" + 0);
			this.tutorialLimits.Add(this.colorButtonsLimit[0]);
			this.RefreshVeil();
			order.extraAdded = -1;
			order.extraDone = false;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:paso_3_batidoDeFresa",(int)StaticAnalytics.GetTime()));
			return order;
		} 
		if(GeneralStats.ordersCompleted.content <= 3) {
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			order.color1 = 0;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			actualOrder.burguerSequence.Add(0);
			actualOrder.burguerSequence.Add(7);
			actualOrder.burguerSequence.Add(1);
			order.extraAdded = 1;
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("ChooseIngredient" + 0);
			this.tutorialSequence.Add("ChooseIngredient" + 7);
			this.tutorialSequence.Add("ChooseIngredient" + 1);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[0]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[7]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[1]);
			// The full tutorial order expects the burger first, then the extra, then the color.
			this.tutorialSequence.Add("Extra" + 1);
			this.tutorialLimits.Add(extrasIngredientsButtonsLimit[1]);
			this.tutorialLimits.Add(this.colorButtonsLimit[0]);
			this.tutorialSequence.Add("Color" + 0);
			this.RefreshVeil();
			order.extraDone = false;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:paso_4_pedidoCompleto",(int)StaticAnalytics.GetTime()));
			return order;
		} 
		// Zone ingredient introductions. The pref is added to tutorialsDone at once, so each
		// introduction appears once until tutorialsDone is cleared, and EndGame sets the pref to 1
		// so it does not return in later sessions.
		if(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[0].content == 2 && !tutorialsDone.Contains(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[0])) {
			this.tutorialsDone.Add(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[0]);
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			actualOrder.burguerSequence.Add(0);
			actualOrder.burguerSequence.Add(7);
			// The new ingredient sits between 7 and the top 1; it is the same id that
			// CreateBurguerSequence boosts for this pref.
			actualOrder.burguerSequence.Add(6);
			actualOrder.burguerSequence.Add(1);
			order.extraAdded = -1;
			order.extraDone = false;
			order.color1 = -1;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("ChooseIngredient" + 0);
			this.tutorialSequence.Add("ChooseIngredient" + 7);
			this.tutorialSequence.Add("ChooseIngredient" + 6);
			this.tutorialSequence.Add("ChooseIngredient" + 1);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[0]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[7]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[6]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[1]);
			this.RefreshVeil();
			return order;
		} 
		if(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[1].content == 2 && !tutorialsDone.Contains(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[1])) {
			this.tutorialsDone.Add(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[1]);
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			actualOrder.burguerSequence.Add(0);
			actualOrder.burguerSequence.Add(7);
			actualOrder.burguerSequence.Add(4);
			actualOrder.burguerSequence.Add(1);
			order.extraAdded = -1;
			order.extraDone = false;
			order.color1 = -1;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("ChooseIngredient" + 0);
			this.tutorialSequence.Add("ChooseIngredient" + 7);
			this.tutorialSequence.Add("ChooseIngredient" + 4);
			this.tutorialSequence.Add("ChooseIngredient" + 1);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[0]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[7]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[4]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[1]);
			this.RefreshVeil();
			return order;
		} 
		if(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[2].content == 2 && !tutorialsDone.Contains(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[2])) {
			this.tutorialsDone.Add(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[2]);
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			actualOrder.burguerSequence.Add(0);
			actualOrder.burguerSequence.Add(7);
			actualOrder.burguerSequence.Add(8);
			actualOrder.burguerSequence.Add(1);
			order.extraAdded = -1;
			order.extraDone = false;
			order.color1 = -1;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("ChooseIngredient" + 0);
			this.tutorialSequence.Add("ChooseIngredient" + 7);
			this.tutorialSequence.Add("ChooseIngredient" + 8);
			this.tutorialSequence.Add("ChooseIngredient" + 1);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[0]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[7]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[8]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[1]);
			this.RefreshVeil();
			return order;
		} 
		if(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[3].content == 2 && !tutorialsDone.Contains(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[3])) {
			this.tutorialsDone.Add(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[3]);
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			actualOrder.burguerSequence.Add(0);
			actualOrder.burguerSequence.Add(7);
			actualOrder.burguerSequence.Add(5);
			actualOrder.burguerSequence.Add(1);
			order.extraAdded = -1;
			order.extraDone = false;
			order.color1 = -1;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("ChooseIngredient" + 0);
			this.tutorialSequence.Add("ChooseIngredient" + 7);
			this.tutorialSequence.Add("ChooseIngredient" + 5);
			this.tutorialSequence.Add("ChooseIngredient" + 1);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[0]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[7]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[5]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[1]);
			this.RefreshVeil();
			return order;
		} 
		if(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[4].content == 2 && !tutorialsDone.Contains(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[4])) {
			this.tutorialsDone.Add(GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[4]);
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * 4;
			actualOrder.burguerSequence.Clear();
			actualOrder.burguerSequence.Add(0);
			actualOrder.burguerSequence.Add(7);
			actualOrder.burguerSequence.Add(2);
			actualOrder.burguerSequence.Add(1);
			order.extraAdded = -1;
			order.extraDone = false;
			order.color1 = -1;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			if (tutorialLimits == null) {
				tutorialLimits = new List<LimitGroup>();
				tutorialSequence = new List<string>();
			}
			tutorialLimits.Clear();
			tutorialSequence.Clear();
			this.tutorialSequenceIndex = 0;
			this.tutorialSequence.Add("ChooseIngredient" + 0);
			this.tutorialSequence.Add("ChooseIngredient" + 7);
			this.tutorialSequence.Add("ChooseIngredient" + 2);
			this.tutorialSequence.Add("ChooseIngredient" + 1);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[0]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[7]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[2]);
			this.tutorialLimits.Add(burguerIngredientsButtonsLimit[1]);
			this.RefreshVeil();
			return order;
		} 
		// Picks the lowest shake pref index that has the value 2 and has not been introduced yet.
		int batidoTutorialIndex = -1;
		for (int i = 0; batidoTutorialIndex == -1 && i < GeneralStats.unlockedShakeState.prefs.Length; i++) {
			if (GeneralStats.unlockedShakeState.prefs[i].content == 2 && !tutorialsDone.Contains(GeneralStats.unlockedShakeState.prefs[i])) {
				batidoTutorialIndex = i;
			}
		}
		if (batidoTutorialIndex != -1) {
			Order order = new Order();
			this.actualOrder = order;
			order.totalClientTime = orderBaseTime;
			// Client time adds one ingredient slot per color in the introduced shake, plus
			// shakeBaseTime.
			int numColors = 1;
			if (batidoTutorialIndex == 1 || batidoTutorialIndex == 2 || batidoTutorialIndex == 3 || batidoTutorialIndex == 5 || batidoTutorialIndex == 6 || batidoTutorialIndex == 7) {
				numColors = 2;
			}
			if (batidoTutorialIndex == 8 || batidoTutorialIndex == 9 || batidoTutorialIndex == 10 || batidoTutorialIndex == 4) {
				numColors = 3;
			}
			if (batidoTutorialIndex == 11) {
				numColors = 4;
			}
			actualOrder.totalClientTime += (secondsIngredient + extraOrderTimePerBurguerUnlockedIngredient) * numColors;
			actualOrder.burguerSequence.Clear();
			order.extraAdded = -1;
			order.extraDone = false;
			order.totalClientTime += shakeBaseTime;
			order.color1 = 0;
			order.color2 = -1;
			order.color3 = -1;
			order.color4 = -1;
			if (batidoTutorialIndex == 0) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[0]);
				order.color1 = 3;
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				// PrepareFor receives the colors, with -1 for unused slots, plus the topping and
				// syrup flags for the addition panel.
				this.shakeAddition.PrepareFor(new int[]{3, -1, -1, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_blanco",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 1) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[1]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 0;
				order.color2 = 2;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.colorButtonsLimit[2]);
				this.tutorialSequence.Add("Color" + 2);
				this.shakeAddition.PrepareFor(new int[]{0,2, -1, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_naranja",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 2) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[2]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 1;
				order.color2 = 2;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[1]);
				this.tutorialSequence.Add("Color" + 1);
				this.tutorialLimits.Add(this.colorButtonsLimit[2]);
				this.tutorialSequence.Add("Color" + 2);
				this.shakeAddition.PrepareFor(new int[]{1,2, -1, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_verde",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 3) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[3]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 0;
				order.color2 = 1;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.colorButtonsLimit[1]);
				this.tutorialSequence.Add("Color" + 1);
				this.shakeAddition.PrepareFor(new int[]{0,1, -1, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_violeta",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 5) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[5]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 0;
				order.color2 = 3;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				this.shakeAddition.PrepareFor(new int[]{0,3, -1, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_rojomilkshake",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 6) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[6]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 2;
				order.color2 = 3;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[2]);
				this.tutorialSequence.Add("Color" + 2);
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				this.shakeAddition.PrepareFor(new int[]{2,3, -1, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_amarillomilkshake",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 7) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[7]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 1;
				order.color2 = 3;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[1]);
				this.tutorialSequence.Add("Color" + 1);
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				this.shakeAddition.PrepareFor(new int[]{1,3, -1, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_azulmilkshake",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 8) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[8]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 0;
				order.color2 = 2;
				order.color3 = 3;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.colorButtonsLimit[2]);
				this.tutorialSequence.Add("Color" + 2);
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				this.shakeAddition.PrepareFor(new int[]{0,2,3, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_naranjamilkshake",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 9) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[9]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 1;
				order.color2 = 2;
				order.color3 = 3;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[1]);
				this.tutorialSequence.Add("Color" + 1);
				this.tutorialLimits.Add(this.colorButtonsLimit[2]);
				this.tutorialSequence.Add("Color" + 2);
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				this.shakeAddition.PrepareFor(new int[]{1,2,3, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_verdemilkshake",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 10) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[10]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 0;
				order.color2 = 1;
				order.color3 = 3;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.colorButtonsLimit[1]);
				this.tutorialSequence.Add("Color" + 1);
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				this.shakeAddition.PrepareFor(new int[]{0,1,3, -1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_violetamilkshake",(int)StaticAnalytics.GetTime()));
			}
			// The steps ask for 0, 2, 1 while the order slots hold 0, 1, 2. Color fills whichever
			// slot matches, so any order satisfies the order itself, and only the sequence fixes
			// which tap is accepted.
			if (batidoTutorialIndex == 4) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[4]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 0;
				order.color2 = 1;
				order.color3 = 2;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.colorButtonsLimit[2]);
				this.tutorialSequence.Add("Color" + 2);
				this.tutorialLimits.Add(this.colorButtonsLimit[1]);
				this.tutorialSequence.Add("Color" + 1);
				this.shakeAddition.PrepareFor(new int[]{0,2, 1,-1}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_marron",(int)StaticAnalytics.GetTime()));
			}
			if (batidoTutorialIndex == 11) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[11]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.color1 = 0;
				order.color2 = 1;
				order.color3 = 2;
				order.color4 = 3;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.colorButtonsLimit[2]);
				this.tutorialSequence.Add("Color" + 2);
				this.tutorialLimits.Add(this.colorButtonsLimit[1]);
				this.tutorialSequence.Add("Color" + 1);
				this.tutorialLimits.Add(this.milkButtonLimit);
				this.tutorialSequence.Add("Color" + 3);
				this.shakeAddition.PrepareFor(new int[]{0,2, 1, 3}, false, false);
				this.tutorialsCompleted.Add(new Tuple<string, int>("Tutorial:batido_marronmilkshake",(int)StaticAnalytics.GetTime()));
			}
			// The topping and syrup are reset after the color branches, so only the two branches
			// below set them.
			order.color1Done = -1;
			order.color2Done = -1;
			order.color3Done = -1;
			order.color4Done = -1;
			order.siropeAdded = -1;
			order.toppingAdded = -1;
			// The topping step comes after the color because Topping accepts a tap only once every
			// color is done.
			if (batidoTutorialIndex == 12) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[12]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.toppingAdded = 0;
				order.totalClientTime += secondsTopping;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.tutorialLimits.Add(this.toppingButtonLimit);
				this.tutorialSequence.Add("Topping" + 0);
				this.shakeAddition.PrepareFor(new int[]{0, -1, -1, -1}, true, false);
			}
			// The syrup step comes before the color because Color rejects taps while an ordered
			// syrup is still missing.
			if (batidoTutorialIndex == 13) {
				tutorialsDone.Add(GeneralStats.unlockedShakeState.prefs[13]);
				if (tutorialLimits == null) {
					tutorialLimits = new List<LimitGroup>();
					tutorialSequence = new List<string>();
				}
				tutorialLimits.Clear();
				tutorialSequence.Clear();
				order.siropeAdded = 0;
				order.totalClientTime += secondsTopping;
				this.tutorialSequenceIndex = 0;
				this.tutorialLimits.Add(this.sirupButtonLimit);
				this.tutorialSequence.Add("Sirope" + 0);
				this.tutorialLimits.Add(this.colorButtonsLimit[0]);
				this.tutorialSequence.Add("Color" + 0);
				this.shakeAddition.PrepareFor(new int[]{0, -1, -1, -1}, false, true);
			}
			this.RefreshVeil();
			return order;
		}
		// No tutorial applies; RefreshVeil clears any leftover sequence and hides the overlay.
		RefreshVeil();
		return null;
	}

	/// <summary>
	/// Resets the session state, creates the first order, then configures every button from the
	/// unlock prefs.
	/// </summary>
	internal void StartGame() {
		ingameExtra.sprite = null;
		interfaceExtra.sprite = null;
		closed = false;
		orderDelayTimer = -1f;
		rounds = 0;
		foreach (var item in colorHelpObjects) {
			if (item.activeSelf != Options.colorHelp.content) {
				item.SetActive(Options.colorHelp.content);
			}
		}
		// Every pref unlocked by a zone level below the current one that is still 0 is set to 1,
		// not to the newly-unlocked value 2.
		for (int i = 0; i < GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content; i++) {
			if (UnlockPref(i) != null && UnlockPref(i).content == 0) {
				UnlockPref(i).SetValue(1,false);
			}
		}
		if (clientsServed == null) {
			clientsServed = new int[4];
		}
		for (int i = 0; i < clientsServed.Length; i++) {
			clientsServed[i] = 0;
		}
		shakeAddition.ResetPanel();
		this.tutorialsDone.Clear();
		ingameCoinsController.Initialize("InGameInterface",1);
		GameControl.instance.timeAddedTimer = -1f;
		GameControl.instance.timeAddedText.text = string.Empty;
		CancelCombo();
		prizePoolNormal = 0;
		prizePoolTip = 0;
		prizePoolHard = 0;
		prizePoolOnFire = 0;
		// Session length is gameTime0 plus the time upgrade at the current level; a player with no
		// completed orders gets 10 s.
		gameTime = gameTime0+GeneralStats.timeUpgrades[GeneralStats.timeUpgradeLvl.content].content;
		if (GeneralStats.ordersCompleted.content <= 0) {
			gameTime = 10;
		}
		baseGameTimeFinal = gameTime;
		GameControl.instance.log += "%%%%%% tiempo base de la partida: " + gameTime + "\n\n";
		GameControl.instance.debugTotal.text = "t_total: " + gameTime;
		GameControl.instance.debugRound.text = "ronda: " + rounds;
		onFire = false;
		ActivateOnFire(onFire);
		orders.Clear();
		tapRow = 0;
		forceEasyOrder = false;
		tutorialsCompleted.Clear();
		// The first order is created before the buttons are configured below.
		CreatePedido();
		var exc = BurguerIngredientsExcluded();
		// For each burger id, the button is interactive only when the id is not excluded. The
		// previous preview child is destroyed, and an unlocked id gets a fresh prefab preview
		// drawn on the interface layer.
		for (int i = 0; i < burguerIngredientsButtonsImage.Length; i++) {
			var active = !exc.Contains(i);
			if (burguerIngredientsButtons[i].interactable != active) {
				burguerIngredientsButtons[i].interactable = active;
			}
			if (burguerIngredientsButtonSpriteRenderers[i].childCount != 0) {
				Destroy(burguerIngredientsButtonSpriteRenderers[i].GetChild(0).gameObject);
			}
			if (active) {
				var ingredient = Instantiate(GameControl.instance.actualScenario.burguerIngredientPrefabs[i]).GetComponent<Ingredient>();
				ingredient.transform.SetParent(burguerIngredientsButtonSpriteRenderers[i].transform);
				ingredient.transform.localScale = Vector3.one;
				ingredient.transform.localPosition = Vector3.zero;
				ingredient.transform.localRotation = Quaternion.identity;
				ingredient.spriteRenderer.sortingLayerName = "InGameInterfaceSpriteRenderers";
				ingredient.spriteRenderer.sortingOrder = 0;
			}
			burguerIngredientsButtonsImage[i].sprite = active ? unlockedButtonSprite : closedButtonSprite;
			burguerIngredientsButtonLock[i].enabled = !active;
		}
		var exc2 = ExtrasExcluded();
		for (int i = 0; i < extrasButtonImage.Length; i++) {
			var active = !exc2.Contains(i);
			if (extrasButtons[i].interactable != active) {
				extrasButtons[i].interactable = active;
			}
			extrasButtonImage[i].sprite = active ? unlockedButtonSprite : closedButtonSprite;
			extrasButtonSpriteRenderers[i].sprite = active ? GameControl.instance.actualScenario.extraSprites[i] : null;
			extrasButtonLock[i].enabled = !active;
		}
		if (toppingButton.interactable != ShakeToppingActive()) {
			toppingButton.interactable = ShakeToppingActive();
		}
		toppingButtonImage.sprite = ShakeToppingActive() ? unlockedButtonSprite : closedButtonSprite;
		toppingButtonSpriteRenderers.sprite = ShakeToppingActive() ? GameControl.instance.actualScenario.creamSprite : null;
		toppingButtonLock.enabled = !ShakeToppingActive();
		if (sirupButton.interactable != ShakeSirupActive()) {
			sirupButton.interactable = ShakeSirupActive();
		}
		sirupButtonImage.sprite = ShakeSirupActive() ? unlockedButtonSprite : closedButtonSprite;
		sirupButtonSpriteRenderers.sprite = ShakeSirupActive() ? sirupButtonSprite : null;
		sirupButtonLock.enabled = !ShakeSirupActive();
		// The milk button depends on shake index 14, which UnlockedShakesIndex adds when shake
		// pref 0 is above 0.
		var active2 = UnlockedShakesIndex().Contains(14);
		if (milkButton.interactable != active2) {
			milkButton.interactable = active2;
		}
		milkButtonImage.sprite = active2 ? unlockedButtonSprite : closedButtonSprite;
		milkButtonSpriteRenderers.sprite = active2 ? milkButtonSprite : null;
		milkButtonLock.enabled = !active2;
		clients.text = "0";
		errorAnimTimer = 0f;
		orderTable.localPosition = new Vector3(0, 0, 0);
		orderTableVeil.color = new Color(orderTableVeil.color.r,orderTableVeil.color.g,orderTableVeil.color.b,0);
	}

	/// <summary>
	/// Returns the extra ids the player cannot get. Only the count of unlocked zone prefs 5 and 6
	/// matters: 0 excludes ids 0 and 2, 1 excludes id 2, and 2 excludes none. Id 1 is never
	/// excluded.
	/// </summary>
	public HashSet<int> ExtrasExcluded() {
		var exc = new HashSet<int>();
		int aux = 0;
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[5].content > 0) {
			aux++;
		}
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[6].content > 0) {
			aux++;
		}
		if (aux <= 0) {
			exc.Add(0);
			exc.Add(2);
		} else if (aux <= 1) {
			exc.Add(2);
		}
		return exc;
	}

	/// <summary>
	/// Returns the locked burger ids from the count of unlocked zone prefs 0 to 4. With 0 unlocked,
	/// ids 6, 4, 8, 5 and 2 are excluded; each further unlock frees the next id in that order,
	/// until 5 unlocked excludes none. Ids 0, 1, 3 and 7 are never excluded.
	/// </summary>
	public HashSet<int> BurguerIngredientsExcluded() {
		var exc = new HashSet<int>();
		int aux = 0;
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[0].content > 0) {
			aux++;
		}
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[1].content > 0) {
			aux++;
		}
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[2].content > 0) {
			aux++;
		}
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[3].content > 0) {
			aux++;
		}
		if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[4].content > 0) {
			aux++;
		}
		switch (aux) {
			case 0:
				exc.Add(6);
				exc.Add(4);
				exc.Add(8);
				exc.Add(5);
				exc.Add(2);
				break;
			case 1:
				exc.Add(4);
				exc.Add(8);
				exc.Add(5);
				exc.Add(2);
				break;
			case 2:
				exc.Add(8);
				exc.Add(5);
				exc.Add(2);
				break;
			case 3:
				exc.Add(5);
				exc.Add(2);
				break;
			case 4:
				exc.Add(2);
				break;
		}
		return exc;
	}

	/// <summary>
	/// Any value above 0, whether unlocked or newly unlocked, counts as active.
	/// </summary>
	public bool ShakeToppingActive() {
		return GeneralStats.unlockedShakeState.prefs[12].content > 0;
	}

	public bool ShakeSirupActive() {
		return GeneralStats.unlockedShakeState.prefs[13].content > 0;
	}

	/// <summary>
	/// Returns indices into milestonesShake: 0, 1 and 2 always, 14 for shake pref 0, and 3 to 13
	/// for prefs 1 to 11. The list has at most 15 entries, the count CreateShake compares against.
	/// </summary>
	public List<int> UnlockedShakesIndex() {
		var returnValue = new List<int>();
		returnValue.Add(0);
		returnValue.Add(1);
		returnValue.Add(2);
		if (GeneralStats.unlockedShakeState.prefs[0].content > 0) {
			returnValue.Add(14);
		}
		if (GeneralStats.unlockedShakeState.prefs[1].content > 0) {
			returnValue.Add(3);
		}
		if (GeneralStats.unlockedShakeState.prefs[2].content > 0) {
			returnValue.Add(4);
		}
		if (GeneralStats.unlockedShakeState.prefs[3].content > 0) {
			returnValue.Add(5);
		}
		if (GeneralStats.unlockedShakeState.prefs[4].content > 0) {
			returnValue.Add(6);
		}
		if (GeneralStats.unlockedShakeState.prefs[5].content > 0) {
			returnValue.Add(7);
		}
		if (GeneralStats.unlockedShakeState.prefs[6].content > 0) {
			returnValue.Add(8);
		}
		if (GeneralStats.unlockedShakeState.prefs[7].content > 0) {
			returnValue.Add(9);
		}
		if (GeneralStats.unlockedShakeState.prefs[8].content > 0) {
			returnValue.Add(10);
		}
		if (GeneralStats.unlockedShakeState.prefs[9].content > 0) {
			returnValue.Add(11);
		}
		if (GeneralStats.unlockedShakeState.prefs[10].content > 0) {
			returnValue.Add(12);
		}
		if (GeneralStats.unlockedShakeState.prefs[11].content > 0) {
			returnValue.Add(13);
		}
		return returnValue;
	}

	/// <summary>
	/// Returns the colors 0 to 3 that cannot extend the given colors toward an unlocked shake. A
	/// color stays allowed only if some unlocked milestone list is larger than the current
	/// combination, contains all of it, and contains that color. Example: with only shakes 0, 1 and
	/// 2 unlocked, an empty combination excludes {3}, and for combination {0} there is no larger
	/// unlocked list, so all four colors are excluded.
	/// </summary>
	private HashSet<int> ColorPicker(int color1, int color2, int color3, int color4) {
		var combo = new List<int>();
		if (color1 != -1) {
			combo.Add(color1);
		}
		if (color2 != -1) {
			combo.Add(color2);
		}
		if (color3 != -1) {
			combo.Add(color3);
		}
		if (color4 != -1) {
			combo.Add(color4);
		}
		combo.Sort();
		var unlocked = UnlockedShakesIndex();
		List<List<int>> unlocked2 = new List<List<int>>(unlocked.Count);
		foreach (var item in unlocked) {
			unlocked2.Add(milestonesShake[item]);
		}

		List<List<int>> contains = new List<List<int>>();
		for (int i = 0; i < unlocked2.Count; i++) {
			// Strictly larger, so a combination that already makes a complete shake allows no
			// further color from that shake.
			if (unlocked2[i].Count > combo.Count) {
				bool add = true;
				for (int j = 0; add && j < combo.Count; j++) {
					if(!unlocked2[i].Contains(combo[j])) {
						add = false;
					}
				}
				if (add) {
					contains.Add(unlocked2[i]);
				}
			}
		} 
		var exc = new HashSet<int>(){0,1,2,3}; 
		for (int i = 0; i < contains.Count; i++) {
			for (int j = 0; j < contains[i].Count; j++) {
				exc.Remove(contains[i][j]);
			}
		}
		return exc;
	}

	/// <summary>
	/// Marks the shake done when every requested color, syrup and topping matches its done value;
	/// if CheckEnd does not finish the order, the mini_order sound plays instead.
	/// </summary>
	private void CheckBatidoEnd() {
		if (actualOrder.color1Done == actualOrder.color1 && actualOrder.color2 == actualOrder.color2Done && actualOrder.color3 == actualOrder.color3Done && actualOrder.color4 == actualOrder.color4Done  && actualOrder.siropeAdded == actualOrder.siropeDone && actualOrder.toppingAdded == actualOrder.toppingDone) {
			batidoCheck.SetActive(true);
			if (!CheckEnd()) {
				MelvovexAudio.WEvent("mini_order", 0, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Handles an extra button. During a tutorial, a tap that is not the current step returns
	/// without penalty, and a matching tap advances the step first. Taps between orders are
	/// ignored. A matching extra that has not been served yet completes the extra part; anything
	/// else counts as a mistake.
	/// </summary>
	public void Extra(int index) {
		if (tutorialSequence != null && tutorialSequence.Count > 0) {
			if (tutorialSequence[tutorialSequenceIndex] != "Extra" + index) {
				return;
			}
			tutorialSequenceIndex++;
			RefreshVeil();
		}
		if (orderDelayTimer < 0f) {
			if (!extraCheck.activeSelf) {
				if (index == actualOrder.extraAdded) {
					actualOrder.extraDone = true;
					extraCheck.SetActive(true);
					ingameExtra.sprite = GameControl.instance.actualScenario.extraSprites[index];
					Tap(true);
					this.extraAnimTimer = this.ingredientAnimTime;
					MelvovexAudio.WEvent("ingredient", 0, 1f, 1f);
					if (!CheckEnd()) {
						MelvovexAudio.WEvent("mini_order", 0, 1f, 1f);
					}
				} else {
					Tap(false);
					MelvovexAudio.WEvent("miss",0,1f,1f);
					// A mistake costs penalizationSeconds of session time.
					this.gameTime -= this.penalizationSeconds;
					GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
					GameControl.instance.log += "\n\n";
				}
			} else {
				Tap(false);
				MelvovexAudio.WEvent("miss",0,1f,1f);
				this.gameTime -= this.penalizationSeconds;
				GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
				GameControl.instance.log += "\n\n";
			}
		}
	}

	/// <summary>
	/// Handles a syrup tap behind the same tutorial and delay gates. It succeeds only when the
	/// order asks for this syrup and it is not yet done; otherwise the whole shake is reset and the
	/// tap is penalised. An ordered syrup must come before the colors, because Color rejects taps
	/// until it is done.
	/// </summary>
	public void Sirope(int index) {
		if (tutorialSequence != null && tutorialSequence.Count > 0) {
			if (tutorialSequence[tutorialSequenceIndex] != "Sirope" + index) {
				return;
			}
			tutorialSequenceIndex++;
			RefreshVeil();
		}
		if (orderDelayTimer < 0f) {
			if (!batidoCheck.activeSelf) {
				if (index == actualOrder.siropeAdded && actualOrder.siropeDone == -1) {
					ingameShake.DoSirup(index);
					actualOrder.siropeDone = index;
					shakeAddition.Tapped();
					Tap(true);
					MelvovexAudio.WEvent("sirup",0,1f,1f);
					this.shakeAnimTimer = this.ingredientAnimTime;
					CheckBatidoEnd();
				} else {
					this.gameTime -= this.penalizationSeconds;
					GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
					GameControl.instance.log += "\n\n";
					Tap(false);
					MelvovexAudio.WEvent("miss",0,1f,1f);
					ResetBatido();
				}
			} else {
				Tap(false);
				MelvovexAudio.WEvent("miss",0,1f,1f);
				this.gameTime -= this.penalizationSeconds;
				GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
				GameControl.instance.log += "\n\n";
			}
		}
	}

	/// <summary>
	/// Handles a burger ingredient tap for ids 0 to 8; other ids do nothing. A match with the next
	/// sequence entry stacks a new piece on the previous one. A mismatch, including any tap when
	/// the order has no burger, destroys the stack, restores the panel pieces and penalises the
	/// tap.
	/// </summary>
	public void ChooseIngredient(int index) {
		if (tutorialSequence != null && tutorialSequence.Count > 0) {
			if (tutorialSequence[tutorialSequenceIndex] != "ChooseIngredient" + index) {
				return;
			}
			tutorialSequenceIndex++;
			RefreshVeil();
		}
		if (orderDelayTimer < 0f) {
			if (index == 0 || index == 1 || index == 3 || index == 4 || index == 6 || index == 7 || index == 2 || index == 5 || index == 8) {
				if (!burguerCheck.activeSelf) {
					// Count is checked first so that an empty sequence is never indexed.
					if (actualOrder.burguerSequence.Count > 0 && actualOrder.burguerSequence[burguerSequenceIndex] == index) {
						Ingredient ingredient = Instantiate(GameControl.instance.actualScenario.burguerIngredientPrefabs[actualOrder.burguerSequence[burguerSequenceIndex]]).GetComponent<Ingredient>();
						ingredient.transform.SetParent(burguerContainer);
						spawnedIngredientsIngame.Add(ingredient);
						ingredient.spriteRenderer.sortingOrder = burguerSequenceIndex;
						if (burguerSequenceIndex == 0) {
							ingredient.transform.position = ingameBurguerStart.position;
						} else {
							// Pieces after the first sit on the previous piece's nextPivot, which
							// is why spawnedIngredientsIngame must stay aligned with
							// burguerSequenceIndex.
							ingredient.transform.position = spawnedIngredientsIngame[burguerSequenceIndex - 1].nextPivot.transform.position;
						}
						burguerSequenceIndex++;
						burguerAnimTimer = ingredientAnimTime;
						Tap(true);
						MelvovexAudio.WEvent("ingredient", 0, 1f, 1f);
					} else {
						burguerSequenceIndex = 0;
						foreach (Ingredient ingredient in spawnedIngredientsIngame) {
							Destroy(ingredient.gameObject);
						}
						spawnedIngredientsIngame.Clear();
						for (int i = 0; i < spawnedIngredients.Count; i++) {
							// Panel pieces return to their build positions, undoing the downward
							// shifts below.
							spawnedIngredients[i].targetPos = spawnedIngredients[i].originalPos;
						}
						this.gameTime -= this.penalizationSeconds;
						GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
						GameControl.instance.log += "\n\n";
						tapRow = 0;
						Tap(false);
						MelvovexAudio.WEvent("miss",0,1f,1f);
					}
					// From the second correct piece onward, the panel pieces starting at the
					// newest placed position, at most four of them, move down by burguerMovement.
					// Example: after the third correct tap (index 3), pieces 2 to 5 move down.
					if (actualOrder.burguerSequence.Count > 0 && burguerSequenceIndex <= actualOrder.burguerSequence.Count && burguerSequenceIndex > 1) {
						for (int j = burguerSequenceIndex - 1; j < actualOrder.burguerSequence.Count && j < burguerSequenceIndex - 1 + 4; j++) {
							spawnedIngredients[j].targetPos = spawnedIngredients[j].targetPos + new Vector3(0, -burguerMovement);
						}
					}
					// All pieces are placed, so the burger part is done and CheckEnd may finish
					// the order.
					if (actualOrder.burguerSequence.Count > 0 && actualOrder.burguerSequence.Count <= burguerSequenceIndex) {
						burguerCheck.SetActive(true);
						if (!CheckEnd()) {
							MelvovexAudio.WEvent("mini_order", 0, 1f, 1f);
						}
					}
				} else {
					Tap(false);
					MelvovexAudio.WEvent("miss",0,1f,1f);
					this.gameTime -= this.penalizationSeconds;
					GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
					GameControl.instance.log += "\n\n";
				}
			}
		}
	}

	/// <summary>
	/// Handles a topping tap. It succeeds only when the order asks for the topping, it is not done
	/// yet, and every color is already done, so the topping always goes last. A failed tap resets
	/// the shake and is penalised.
	/// </summary>
	public void Topping(int index) {
		if (tutorialSequence != null && tutorialSequence.Count > 0) {
			if (tutorialSequence[tutorialSequenceIndex] != "Topping" + index) {
				return;
			}
			tutorialSequenceIndex++;
			RefreshVeil();
		}
		if (orderDelayTimer < 0f) {
			if (!batidoCheck.activeSelf) {
				if (index == actualOrder.toppingAdded && actualOrder.toppingDone == -1 && actualOrder.color1 == actualOrder.color1Done && actualOrder.color2 == actualOrder.color2Done && actualOrder.color3 == actualOrder.color3Done && actualOrder.color4 == actualOrder.color4Done) {
					ingameShake.DoTopping(index);
					actualOrder.toppingDone = index;
					shakeAddition.Tapped();
					Tap(true);
					MelvovexAudio.WEvent("cream",0,1f,1f);
					this.shakeAnimTimer = this.ingredientAnimTime;
					CheckBatidoEnd();
				} else {
					Tap(false);
					MelvovexAudio.WEvent("miss",0,1f,1f);
					this.gameTime -= this.penalizationSeconds;
					GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
					GameControl.instance.log += "\n\n";
					ResetBatido();
				}
			} else {
				Tap(false);
				MelvovexAudio.WEvent("miss",0,1f,1f);
				this.gameTime -= this.penalizationSeconds;
				GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
				GameControl.instance.log += "\n\n";
			}
		}
	}

	/// <summary>
	/// Handles a color tap. An ordered syrup must already be done, and an ordered topping must not
	/// be done yet. The tap fills the first slot that requests this color and is still empty, so
	/// colors may be poured in any order; otherwise the shake is reset and the tap is penalised.
	/// Example: an order of (0, 2) accepts 2 and then 0.
	/// </summary>
	public void Color(int color) {
		if (tutorialSequence != null && tutorialSequence.Count > 0) {
			if (tutorialSequence[tutorialSequenceIndex] != "Color" + color) {
				return;
			}
			tutorialSequenceIndex++;
			RefreshVeil();
		}
		if (orderDelayTimer < 0f) {
			if (!batidoCheck.activeSelf) {
				if (actualOrder.siropeAdded == -1 || actualOrder.siropeAdded == actualOrder.siropeDone) {
					if (actualOrder.toppingAdded == -1 || (actualOrder.toppingAdded != -1 && actualOrder.toppingDone == -1)) {
						if (actualOrder.color1 == color && actualOrder.color1Done == -1) {
							actualOrder.color1Done = color;
							ingameShake.DoColor(actualOrder.color1Done, actualOrder.color2Done, actualOrder.color3Done,actualOrder.color4Done);
							shakeAddition.Tapped();
							Tap(true);
							MelvovexAudio.WEvent("shake",0,1f,1f);
							this.shakeAnimTimer = this.ingredientAnimTime;
							CheckBatidoEnd();
						} else if (actualOrder.color2 == color && actualOrder.color2Done == -1) {
							actualOrder.color2Done = color;
							ingameShake.DoColor(actualOrder.color1Done, actualOrder.color2Done, actualOrder.color3Done,actualOrder.color4Done);
							shakeAddition.Tapped();
							Tap(true);
							MelvovexAudio.WEvent("shake",0,1f,1f);
							this.shakeAnimTimer = this.ingredientAnimTime;
							CheckBatidoEnd();
						} else if (actualOrder.color3 == color && actualOrder.color3Done == -1) {
							actualOrder.color3Done = color;
							ingameShake.DoColor(actualOrder.color1Done, actualOrder.color2Done, actualOrder.color3Done,actualOrder.color4Done);
							shakeAddition.Tapped();
							Tap(true);
							MelvovexAudio.WEvent("shake",0,1f,1f);
							this.shakeAnimTimer = this.ingredientAnimTime;
							CheckBatidoEnd();
						} else if (actualOrder.color4 == color && actualOrder.color4Done == -1) {
							actualOrder.color4Done = color;
							ingameShake.DoColor(actualOrder.color1Done, actualOrder.color2Done, actualOrder.color3Done,actualOrder.color4Done);
							shakeAddition.Tapped();
							Tap(true);
							MelvovexAudio.WEvent("shake",0,1f,1f);
							this.shakeAnimTimer = this.ingredientAnimTime;
							CheckBatidoEnd();
						} else {
							Tap(false);
							MelvovexAudio.WEvent("miss",0,1f,1f);
							ResetBatido();
							this.gameTime -= this.penalizationSeconds;
							GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
							GameControl.instance.log += "\n\n";
						}
					} else {
						Tap(false);
						MelvovexAudio.WEvent("miss",0,1f,1f);
						ResetBatido();
						this.gameTime -= this.penalizationSeconds;
						GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
						GameControl.instance.log += "\n\n";
					}
				} else {
					Tap(false);
					MelvovexAudio.WEvent("miss",0,1f,1f);
					ResetBatido();
					this.gameTime -= this.penalizationSeconds;
					GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
					GameControl.instance.log += "\n\n";
				}
			} else {
				Tap(false);
				MelvovexAudio.WEvent("miss",0,1f,1f);
				this.gameTime -= this.penalizationSeconds;
				GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total - penalizacion(" + penalizationSeconds + ")";
				GameControl.instance.log += "\n\n";
			}
		}
	}

	/// <summary>
	/// Applies a tap's effect on the streaks, and is ignored between orders. A good tap raises
	/// tapRow, may start on-fire, emits particles at the pointer while on fire, and updates the
	/// combo. A bad tap counts a fail on the order, starts the table shake, and ends the combo and
	/// on-fire.
	/// </summary>
	private void Tap(bool good) {
		if (orderDelayTimer < 0f) {
			if (good) {
				GameControl.instance.chef.Tap();
				tapRow++;
				// On-fire needs onFireTaps consecutive good taps and the current client at or
				// above onFireTimeLeftPercent. The session must also have more than onFireOrders
				// orders, and each earlier order checked must have finished at or above the same
				// ratio; the check walks back from the order before the current one, over at most
				// onFireOrders + 1 orders.
				if (!onFire && tapRow >= onFireTaps && actualOrder.leftClientTime / actualOrder.totalClientTime >= onFireTimeLeftPercent) {
					bool activate = orders.Count > onFireOrders;
					for (int i = 0, j = orders.Count - 2; j >= 0 && i <= onFireOrders; i++, j--) {
						if (!orders[j].finished || (orders[j].leftClientTime / orders[j].totalClientTime < onFireTimeLeftPercent)) {
							activate = false;
						}
					}
					if (activate) {
						onFire = true;
						ActivateOnFire(onFire);
					}
				}
				if (onFire) {
					// The screen pointer position is converted to world space, with z set to 0.
					var emitPos = CameraController.instance.cam.ScreenToWorldPoint(Input.mousePosition);
					emitPos.z= 0f;
					estellitas.transform.position = emitPos;
					estellitas.Emit(UnityEngine.Random.Range(4,7));
				}
				Combo(tapRow);
			} else {
				actualOrder.fails++;
				errorAnimTimer = orderTableAnimDuration;
				tapRow = 0;
				onFire = false;
				ActivateOnFire(onFire);
				GameControl.instance.chef.SadFace();
				CancelCombo();
			}
		}
	}

	private void CancelCombo() {
		comboDisplaySpriteRendererBase.gameObject.SetActive(false);
		comboDisplaySpriteRendererFirst.gameObject.SetActive(false);
		comboDisplaySpriteRendererSecond.gameObject.SetActive(false);
		comboDisplaySpriteRendererThird.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows row as up to three digit sprites; the hundreds and tens digits are hidden below 100
	/// and 10. Example: 137 gives 1, 3, 7, and 42 hides the first sprite and shows 4, 2. Values of
	/// 1000 or more wrap through % 1000. The container pops to 1.2 and Update eases it back to 1.
	/// </summary>
	private void Combo(int row) {
		int num1 = (row % 1000) / 100;
		int num2 = (row % 100) / 10;
		int num3 = row % 10;
		comboDisplaySpriteRendererBase.gameObject.SetActive(true);
		comboDisplaySpriteRendererFirst.gameObject.SetActive(row >= 100);
		comboDisplaySpriteRendererSecond.gameObject.SetActive(row >= 10);
		comboDisplaySpriteRendererThird.gameObject.SetActive(true);
		comboDisplaySpriteRendererFirst.sprite = numbers[num1];
		comboDisplaySpriteRendererSecond.sprite = numbers[num2];
		comboDisplaySpriteRendererThird.sprite = numbers[num3];

		comboDisplayerContainer.localScale = Vector3.one * 1.2f;
	}

	/// <summary>
	/// Switches the combo badge between xSprite and fireSprite and tells the chef. Only activation
	/// marks actualOrder as on fire and restarts the banner timer; deactivation leaves the order's
	/// flag as it is.
	/// </summary>
	private void ActivateOnFire(bool activate) {
		if (activate) {
			actualOrder.onFire = true;
			onFireDisplaySpriteRenderer.enabled = true;
			onFireDisplayTimeDef = onFireDisplayTime;
			onFireDisplayTimer = onFireDisplayTimeDef;
		}
		comboDisplaySpriteRendererBase.sprite = !activate ? xSprite : fireSprite;
		GameControl.instance.chef.ActivateFire(activate);
	}

	/// <summary>
	/// Finishes the order and returns true if all three parts match; otherwise it returns false and
	/// changes nothing. Completion grants a time bonus, may start on-fire, and pays coins, a tip,
	/// any on-fire bonus and possibly one hard coin into the pools. It then schedules the tray
	/// tween and the next order.
	/// </summary>
	private bool CheckEnd() {
		// An order without a burger passes here, because both counts are 0.
		if (burguerSequenceIndex >= spawnedIngredients.Count) {
			if (actualOrder.extraAdded == -1 || (actualOrder.extraAdded != -1 && actualOrder.extraDone)) {
				if (actualOrder.color1Done == actualOrder.color1 && actualOrder.color2 == actualOrder.color2Done && actualOrder.color3 == actualOrder.color3Done && actualOrder.color4 == actualOrder.color4Done && actualOrder.siropeAdded == actualOrder.siropeDone && actualOrder.toppingAdded == actualOrder.toppingDone) {
					if (gameTime > 0) {
						if (tutorialSequence == null || tutorialSequence.Count == 0) {
							if(GeneralStats.ordersCompleted.content >= 3) {
								// Time bonus, granted only outside tutorials and after three
								// completed orders: the ceiling of the leftover client seconds
								// times extraTimePercent. Example: 6.2 s left at 0.5 adds 4 s. A
								// bonus under 0.1, as with the fallback 0, is not shown.
								var sum = Mathf.CeilToInt(actualOrder.leftClientTime*extraTimePercent);
								gameTime += sum;
								if (sum >= 0.1f) {
									GameControl.instance.debugRest.text = "t_sumado: " + sum.ToString("F2");
									GameControl.instance.log += "tiempoDejuegoRestante(" + gameTime + ") : total + leftClientTime(" + actualOrder.leftClientTime + ") * extraTimePercent(" + extraTimePercent + ")";
									GameControl.instance.log += "\n\n";
									GameControl.instance.timeAddedTimer = 2f;
									GameControl.instance.timeAddedText.text = "+" + sum.ToString("F0");
								}
							}
						}
					}
					actualOrder.finished = true;
					if (!onFire && tapRow >= onFireTaps && actualOrder.leftClientTime / actualOrder.totalClientTime >= onFireTimeLeftPercent) {
						// Same streak test as in Tap, one order shorter, since the current order
						// is now finished.
						bool activate = orders.Count > onFireOrders-1;
						for (int i = 0,j = orders.Count - 2; j >= 0 && i <= onFireOrders-1; i++,j--) {
							if (!orders[j].finished || (orders[j].leftClientTime / orders[j].totalClientTime < onFireTimeLeftPercent)) {
								activate = false;
							}
						}
						if (activate) {
							onFire = true;
							ActivateOnFire(onFire);
						}
					}

					// The persistent count that gates the four opening tutorials and the time
					// bonus.
					GeneralStats.ordersCompleted.Add(1);

					rounds++;
					GameControl.instance.debugRound.text = "ronda: " + rounds;
					GameControl.instance.log += "rondas: " + rounds;
					GameControl.instance.log += ")\n\n";

					int hardCoinsEntered = 0;
					float random = UnityEngine.Random.value;
					// One hard coin is awarded when the client's time ratio is above
					// GameOverUI.angryClientPercent and a random roll falls below the gems upgrade
					// of the current level, read as a percent.
					if (actualOrder.leftClientTime / actualOrder.totalClientTime > GameOverUI.angryClientPercent && random < GeneralStats.gemsUpgrades[GeneralStats.gemsUpgradeLvl.content] / 100f) {
						hardCoinsEntered = 1;
						prizePoolHard += hardCoinsEntered;
					}

					// Tip multiplier band by the client's time ratio, checked from the highest
					// band down.
					float multiplier = multiplier0;
					if (actualOrder.leftClientTime / actualOrder.totalClientTime > 0.75f) {
						multiplier = multiplier75;
					} else if (actualOrder.leftClientTime / actualOrder.totalClientTime > GameOverUI.angryClientPercent) {
						multiplier = multiplier50;
					} else if (actualOrder.leftClientTime / actualOrder.totalClientTime > 0.25f) {
						multiplier = multiplier25;
					}

					// Counts the unlocked items: burger ingredients (0 to 5), extras (0 to 2), the
					// topping, the syrup, and shakes beyond the three base ones (0 to 12).
					var unlockedIng = (5 - BurguerIngredientsExcluded().Count) + (2 - ExtrasExcluded().Count) + (ShakeToppingActive() ? 1 : 0) + (ShakeSirupActive() ? 1 : 0) + (UnlockedShakesIndex().Count - 3);
					// Example with basePrize 0, addedPrize 1, extraCoinsPerUnlockedIngredient 0.1,
					// 4 unlocked items and 6 ingredients: 0 + (1 + 0.4) * 6 = 8.4, cast to 8. A
					// 10% tips upgrade then adds RoundToInt(0.8) = 1, giving 9.
					int finalPrize = (int)(basePrize + (addedPrize + extraCoinsPerUnlockedIngredient * unlockedIng) * (actualOrder.ingredients));
					finalPrize += Mathf.RoundToInt(finalPrize * (GeneralStats.tipsUpgrades[GeneralStats.tipsUpgradeLvl.content].content / 100f));
					prizePoolNormal += finalPrize;
					// The tip is the extra the multiplier adds, truncated: 9 at a multiplier of
					// 1.5 gives (int)4.5 = 4.
					int tipPrize = (int)((finalPrize * multiplier) - finalPrize);
					prizePoolTip += tipPrize;
					GameControl.instance.log += "prizePoolNormal(" + prizePoolNormal + "): total + basePrize(" + basePrize + ") + addedPrize(" + addedPrize + ") * ingredients * multiplier(" + multiplier + ") ";
					GameControl.instance.log += "\n\n";
					int prize = 0;
					if (onFire) {
						actualOrder.onFireFinished = true;
						actualOrder.onFire = true;
						// The bonus is (prize + tip) times (onFireMultiplier - 1): 9 + 4 = 13 at
						// the fallback 2 adds 13, so the animation shows 26.
						prize = (int)((finalPrize + tipPrize) * (onFireMultiplier - 1));
						prizePoolOnFire += prize;
						GameControl.instance.log += "prizePoolOnFire(" + prizePoolOnFire + "): total + (basePrize(" + basePrize + ") + addedPrize(" + addedPrize + ") * ingredients * multiplier(" + multiplier + ")) * (onFireMultiplier(" + onFireMultiplier + ") - 1) ";
						GameControl.instance.log += "\n\n";
					}
					clients.text = rounds + string.Empty;
					ingameCoinsController.StartAnim(0, clientCoinsAnimPos.position, prize + tipPrize + finalPrize, false);
					if (hardCoinsEntered != 0) {
						ingameCoinsController.StartAnim(1, clientCoinsAnimPos.position, hardCoinsEntered, false);
					}

					// The tray leaves after 0.2 s, and the next order waits orderDelay seconds,
					// counted down in Update.
					Invoke("TweenOut", 0.2f);
					orderDelayTimer = orderDelay;
					GameControl.instance.actualScenario.EndClient(false);
					// lastClient must be a valid slot returned by ShowRandomClient, within the
					// four entries.
					clientsServed[lastClient]++;
					MelvovexAudio.WEvent("order_complete", 0, 1f, 1f);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Total soft coins of the session so far; EndGame pays out the same sum.
	/// </summary>
	public int GetCoinsTotalPool() {
		return prizePoolNormal + prizePoolOnFire + prizePoolTip;
	}

	public int GetHardCoinsTotalPool() {
		return prizePoolHard;
	}

	/// <summary>
	/// Refused during a tutorial.
	/// </summary>
	public void Pause() {
		if (this.tutorialSequence != null && tutorialSequence.Count > 0) {
			return;
		}
		MelvovexAudio.WEvent("button",0,1f,1f);
		this.pause.PauseButton();
	}

	/// <summary>
	/// Leaves a session early. It restores normal time scale, cancels pending TweenOut invokes and
	/// the tray tween, snaps the items to their out position, clears any tutorial, and forgets the
	/// orders.
	/// </summary>
	public void Leave() {
		MelvovexAudio.WEvent("button",0,1f,1f);
		Time.timeScale = 1f;
		GameControl.instance.actualScenario.EndClient(true);
		CancelInvoke();
		ActivateOnFire(false);
		MelvovexAudio.WEvent("endgame",0,1f,1f);
		iTween.Stop(GameControl.instance.actualScenario.bandeja);
		SetPositionOut(1f);
		GameControl.instance.HardLeave();
		if(this.tutorialSequence != null) {
			this.tutorialSequence.Clear();
			this.RefreshVeil();
		}
		EraseOrders();
	}

	/// <summary>
	/// Ends the session after the last order. It pays out the pools, promotes newly unlocked prefs
	/// from 2 to 1, and grants one XP per finished order along with any level rewards. It then
	/// records analytics and the test record, credits chef progress, and opens the game-over
	/// panels.
	/// </summary>
	private void EndGame() {
		GameControl.instance.actualScenario.EndClient(false);
		ActivateOnFire(false);
		GeneralStats.AddCoins(prizePoolNormal + prizePoolOnFire + prizePoolTip);
		GeneralStats.AddHardCoins(prizePoolHard);
		// Promotion happens before ManageXP, so prefs unlocked by this session's level-ups keep
		// the value 2 and get their introduction orders and weight boosts in the next session.
		for (int i = 0; i < GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs.Length; i++) {
			if (GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[i].content == 2) {
				GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[i].SetValue(1, false);
			}
		}
		for (int i = 0; i < GeneralStats.unlockedShakeState.prefs.Length; i++) {
			if (GeneralStats.unlockedShakeState.prefs[i].content == 2) {
				GeneralStats.unlockedShakeState.prefs[i].SetValue(1, false);
			}
		}
		this.tutorialsDone.Clear();
		// Only orders that were completed count toward XP; a failed order adds nothing.
		var newRoundsForXP = 0;
		for (int i = 0; i < orders.Count;++i){
			if (orders[i].finished) {
				newRoundsForXP++;
			}
		}
		// Starting XP is read before ManageXP so the panel can show progress from where the
		// session began.
		int initialXP = GeneralStats.zonesActualXP.prefs[GeneralStats.actualScenario.content].content;
		List<Reward> allPrizes;
		ManageXP(newRoundsForXP, out allPrizes);
		StaticAnalytics.Played("Skins",string.Empty + GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].content);
		StaticAnalytics.Played("Restaurant",string.Empty + GameControl.instance.chef.index);
		StaticAnalytics.Played("Character",string.Empty + GeneralStats.GetChef(GameControl.instance.chef.index));
		foreach (var item in tutorialsCompleted) {
			StaticAnalytics.GameAnalyticsAux(item.Item1, item.Item2);
		}
		DoTesting();
		GameControl.instance.EndGame();
		MelvovexAudio.WEvent("endgame", 0, 1f, 1f);
		for (int i = 0; i < clientsServed.Length; i++) {
			// Client slot i of the current restaurant maps to chef index actualScenario *
			// chefsPerRestaurant + i.
			GeneralStats.chefs[GeneralStats.actualScenario.content*GeneralStats.chefsPerRestaurant+i].AddProgress(clientsServed[i]);
		}
		GameControl.instance.clienchefsPanel.PrepareFor(initialXP, allPrizes, clientsServed,newRoundsForXP,false);
		ChefsUI.RefreshAll(GeneralStats.actualScenario.content);
		EnterGameOver();
	}

	/// <summary>
	/// Adds XP to the current zone and levels up as thresholds are reached. Each pass adds at most
	/// what the current level still needs; reaching the threshold grants that level's reward,
	/// raises the level and resets XP to 0, and the remainder carries into the next pass. Example:
	/// threshold 10, XP 7 and 5 to give adds 3 and levels up, then 2 goes to the next level.
	/// </summary>
	public void ManageXP(int xpToGive, out List<Reward> rewards) {
		rewards = new List<Reward>();
		while (xpToGive > 0) {
			// Once the level reaches the length of lvlXP, the remaining XP is set to 0.
			if (GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content >= GeneralStats.lvlXP.Length) {
				xpToGive = 0;
			}
			int add = Mathf.Min(xpToGive, GeneralStats.lvlXP[Mathf.Min(GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content, GeneralStats.lvlXP.Length - 1)].content - GeneralStats.zonesActualXP.prefs[GeneralStats.actualScenario.content].content);
			if (GeneralStats.zonesActualXP.prefs[GeneralStats.actualScenario.content].content + add >= GeneralStats.lvlXP[Mathf.Min(GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content, GeneralStats.lvlXP.Length - 1)].content) {
				rewards.Add(GiveLvlReward(GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content));
				GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].Add(1);
				GeneralStats.zonesActualXP.prefs[GeneralStats.actualScenario.content].SetValue(0, false);
				StaticAnalytics.RestaurantLevel(GeneralStats.actualScenario.content.ToString(), GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content);
			} else {
				GeneralStats.zonesActualXP.prefs[GeneralStats.actualScenario.content].Add(add);
			}
			xpToGive -= add;
		}
	}

	/// <summary>
	/// Maps a zone level to the pref it unlocks. Levels 0 to 20 mix zone ingredient prefs and shake
	/// prefs, and any other level returns null.
	/// </summary>
	private PrefInt UnlockPref(int lvl) {
		if (lvl == 0) {
			return GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[0];
		} if (lvl == 1) {
			return GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[1];
		} if (lvl == 2) {
		    return GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[5];
		} if (lvl == 3) {
			return GeneralStats.unlockedShakeState.prefs[13];
		} if (lvl == 4) {
			return GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[2];
		} if (lvl == 5) {
			return GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[3];
		} if (lvl == 6) {
			return GeneralStats.unlockedShakeState.prefs[12];
		} if (lvl == 7) {
			return GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[6];
		} if (lvl == 8) {
			return GeneralStats.unlockedZoneIngredients[GeneralStats.actualScenario.content].prefs[4];
		} if (lvl == 9) {
			return GeneralStats.unlockedShakeState.prefs[1];
		} if (lvl == 10) {
			return GeneralStats.unlockedShakeState.prefs[2];
		} if (lvl == 11) {
			return GeneralStats.unlockedShakeState.prefs[3];
		} if (lvl == 12) {
			return GeneralStats.unlockedShakeState.prefs[4];
		} if (lvl == 13) {
			return GeneralStats.unlockedShakeState.prefs[0];
		} if (lvl == 14) {
			return GeneralStats.unlockedShakeState.prefs[5];
		} if (lvl == 15) {
			return GeneralStats.unlockedShakeState.prefs[6];
		} if (lvl == 16) {
			return GeneralStats.unlockedShakeState.prefs[7];
		} if (lvl == 17) {
			return GeneralStats.unlockedShakeState.prefs[8];
		} if (lvl == 18) {
			return GeneralStats.unlockedShakeState.prefs[9];
		} if (lvl == 19) {
			return GeneralStats.unlockedShakeState.prefs[10];
		} if (lvl == 20) {
			return GeneralStats.unlockedShakeState.prefs[11];
		}
		return null;
	}

	/// <summary>
	/// Builds the reward for reaching level lvl. For levels 0 to 20, a still-locked pref from
	/// UnlockPref is set to 2 and the reward describes that unlock; an already unlocked pref gives
	/// the alternate prize instead. Levels 21 to 23 give their own alternate prize, and higher
	/// levels reuse the last alternatePrizes entry.
	/// </summary>
	private Reward GiveLvlReward(int lvl) {
		Reward reward;
		reward = new Reward();
		reward.sirup = false;
		reward.cream = false;
		reward.gems = false;
		if(lvl == 0) {
			if(UnlockPref(0).content <= 0) {
				UnlockPref(0).SetValue(2,false);
				reward.type = 0;
				reward.index = 3;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 1) {
			if(UnlockPref(1).content <= 0) {
				UnlockPref(1).SetValue(2,false);
				reward.type = 0;
				reward.index = 4;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 2) {
			if(UnlockPref(2).content <= 0) {
				UnlockPref(2).SetValue(2,false);
				reward.type = 1;
				reward.index = 0;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 3) {
			if(UnlockPref(3).content <= 0) {
				UnlockPref(3).SetValue(2,false);
				reward.type = 2;
				reward.index = 0;
				reward.qty = 0;
				reward.sirup = true;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 4) {
			if(UnlockPref(4).content <= 0) {
				UnlockPref(4).SetValue(2,false);
				reward.type = 0;
				reward.index = 26;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 5) {
			if(UnlockPref(5).content <= 0) {
				UnlockPref(5).SetValue(2,false);
				reward.type = 0;
				reward.index = 25;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 6) {
			if(UnlockPref(6).content <= 0) {
				UnlockPref(6).SetValue(2,false);
				reward.type = 2;
				reward.index = 0;
				reward.qty = 0;
				reward.cream = true;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 7) {
			if(UnlockPref(7).content <= 0) {
				UnlockPref(7).SetValue(2,false);
				reward.type = 1;
				reward.index = 2;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 8) {
			if(UnlockPref(8).content <= 0) {
				UnlockPref(8).SetValue(2,false);
				reward.type = 0;
				reward.index = 24;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 9) {
			if(UnlockPref(9).content <= 0) {
				UnlockPref(9).SetValue(2,false);
				reward.type = 2;
				reward.index = 3;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 10) {
			if(UnlockPref(10).content <= 0) {
				UnlockPref(10).SetValue(2,false);
				reward.type = 2;
				reward.index = 4;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 11) {
			if(UnlockPref(11).content <= 0) {
				UnlockPref(11).SetValue(2,false);
				reward.type = 2;
				reward.index = 5;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 12) {
			if(UnlockPref(12).content <= 0) {
				UnlockPref(12).SetValue(2,false);
				reward.type = 2;
				reward.index = 6;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 13) {
			if(UnlockPref(13).content <= 0) {
				UnlockPref(13).SetValue(2,false);
				reward.type = 2;
				reward.index = 14;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 14) {
			if(UnlockPref(14).content <= 0) {
				UnlockPref(14).SetValue(2,false);
				reward.type = 2;
				reward.index = 7;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 15) {
			if(UnlockPref(15).content <= 0) {
				UnlockPref(15).SetValue(2,false);
				reward.type = 2;
				reward.index = 8;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 16) {
			if(UnlockPref(16).content <= 0) {
				UnlockPref(16).SetValue(2,false);
				reward.type = 2;
				reward.index = 9;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 17) {
			if(UnlockPref(17).content <= 0) {
				UnlockPref(17).SetValue(2,false);
				reward.type = 2;
				reward.index = 10;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 18) {
			if(UnlockPref(18).content <= 0) {
				UnlockPref(18).SetValue(2,false);
				reward.type = 2;
				reward.index = 11;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 19) {
			if(UnlockPref(19).content <= 0) {
				UnlockPref(19).SetValue(2,false);
				reward.type = 2;
				reward.index = 12;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 20) {
			if(UnlockPref(20).content <= 0) {
				UnlockPref(20).SetValue(2,false);
				reward.type = 2;
				reward.index = 13;
				reward.qty = 0;
			} else {
				GiveAlternatePrize(lvl,out reward);
			}
		} else if(lvl == 21) {
			GiveAlternatePrize(lvl,out reward);
		} else if(lvl == 22) {
			GiveAlternatePrize(lvl,out reward);
		} else if(lvl == 23) {
			GiveAlternatePrize(lvl,out reward);
		} else {
			GiveAlternatePrize(GeneralStats.alternatePrizes.Length-1,out reward);
		}
		return reward;
	}

	/// <summary>
	/// Pays alternatePrizes[lvl] at once, as hard coins when gemPrize[lvl] is set and as coins
	/// otherwise, refreshes the coin display, and describes the payment as a type 3 reward. lvl
	/// must be a valid index into both arrays.
	/// </summary>
	private void GiveAlternatePrize(int lvl, out Reward reward) {
		reward = new Reward();
		reward.gems = true;
		reward.sirup = false;
		reward.cream = false;
		reward.gems = GeneralStats.gemPrize[lvl].content;
		reward.type = 3;
		reward.index = 0;
		reward.qty = GeneralStats.alternatePrizes[lvl].content;
		if (GeneralStats.gemPrize[lvl].content) {
			GeneralStats.AddHardCoins(GeneralStats.alternatePrizes[lvl].content);
		} else {
			GeneralStats.AddCoins(GeneralStats.alternatePrizes[lvl].content);
		}
		GameControl.instance.RefreshCoins();
	}

	/// <summary>
	/// Switches GameControl to gameOver, which stops the playing block in Update. It then fills the
	/// game-over panel with coins plus tips, the on-fire bonus, hard coins and the count of
	/// unlocked extras and burger ingredients, and reports the session to quests.
	/// </summary>
	private void EnterGameOver() {
		GameControl.instance.status = GameControl.GameStatus.gameOver;
		GameControl.instance.gameOverPanel.rectTransform.anchoredPosition = Vector3.zero;
		GameControl.instance.gameOverPanel.PreparePanel(orders, prizePoolNormal + prizePoolTip, prizePoolOnFire, prizePoolHard, (2 - ExtrasExcluded().Count) + (5 - BurguerIngredientsExcluded().Count));
		QuestController.instance.EndGame(prizePoolNormal + prizePoolOnFire + prizePoolTip, prizePoolHard);
	}
	/// <summary>
	/// Tweens a value from 0 to 1 over 0.6 s on the bandeja object and moves the items out at each
	/// step; because the tween belongs to bandeja, Leave can stop it with iTween.Stop.
	/// </summary>
	private void TweenOut() {
		iTween.ValueTo(GameControl.instance.actualScenario.bandeja, iTween.Hash(new object[]
		{
			"from",
			0,
			"to",
			1,
			"easeType",
			iTween.EaseType.easeInOutCubic,
			"time",
			0.6f,
			"onupdate",
			new Action<float>(delegate (float x)
				{
					// Called for each tweened value x between 0 and 1.
					SetPositionOut(x);
				}
			)
		}));
	}

	/// <summary>
	/// The same tween with an ease-out curve, moving the items in through SetPositionIn.
	/// </summary>
	private void TweenIn() {
		iTween.ValueTo(GameControl.instance.actualScenario.bandeja, iTween.Hash(new object[]
		{
			"from",
			0,
			"to",
			1,
			"easeType",
			iTween.EaseType.easeOutCubic,
			"time",
			0.6f,
			"onupdate",
			new Action<float>(delegate (float x)
				{
				SetPositionIn(x);
				}
			)
		}));
	}

	/// <summary>
	/// Lerps the x of the burger container, extra, shake and bandeja from their start positions
	/// toward the end transforms' world x, used as a local target; at x = 1 they are fully out.
	/// </summary>
	private void SetPositionOut(float x) {
		burguerContainer.localPosition = new Vector3(Mathf.Lerp(ingameBurguerStart.localPosition.x,burguerEndPos.position.x,x), burguerContainer.localPosition.y, burguerContainer.localPosition.z);
		ingameExtra.transform.localPosition = new Vector3(Mathf.Lerp(extraStartPos.localPosition.x, extraEndPos.position.x , x), extraStartPos.localPosition.y, extraStartPos.localPosition.z);
		ingameShake.transform.localPosition = new Vector3(Mathf.Lerp(shakeStartPos.localPosition.x, shakeEndPos.position.x, x), ingameShake.transform.localPosition.y, ingameShake.transform.localPosition.z);
		GameControl.instance.actualScenario.bandeja.transform.localPosition = new Vector3(Mathf.Lerp(bandejaStartPos.localPosition.x, bandejaEndPos.position.x, x), GameControl.instance.actualScenario.bandeja.transform.localPosition.y, GameControl.instance.actualScenario.bandeja.transform.localPosition.z);
	}

	/// <summary>
	/// Mirror of SetPositionOut: the items start at the negated end x and reach their start
	/// positions at 1, so they enter from the opposite side. Example: an end x of 6 starts them at
	/// -6.
	/// </summary>
	private void SetPositionIn(float x) {
		burguerContainer.localPosition = new Vector3(Mathf.Lerp(-burguerEndPos.position.x,ingameBurguerStart.localPosition.x, x), burguerContainer.localPosition.y, burguerContainer.localPosition.z);
		ingameExtra.gameObject.transform.localPosition = new Vector3(Mathf.Lerp(-extraEndPos.position.x, extraStartPos.localPosition.x, x), ingameExtra.gameObject.transform.localPosition.y, ingameExtra.gameObject.transform.localPosition.z);
		ingameShake.transform.localPosition = new Vector3(Mathf.Lerp(-shakeEndPos.position.x, shakeStartPos.localPosition.x, x), ingameShake.transform.localPosition.y, ingameShake.transform.localPosition.z);
		GameControl.instance.actualScenario.bandeja.transform.localPosition = new Vector3(Mathf.Lerp(-bandejaEndPos.position.x, bandejaStartPos.localPosition.x, x), GameControl.instance.actualScenario.bandeja.transform.localPosition.y, GameControl.instance.actualScenario.bandeja.transform.localPosition.z);
	}

	/// <summary>
	/// Runs each frame. It eases the combo pop, the on-fire banner and the squash animations. While
	/// playing, it also runs the session and client clocks, the order delay and timeout handling,
	/// and moves the arrow and the panel pieces.
	/// </summary>
	private void Update() {
		comboDisplayerContainer.localScale = Vector3.Lerp(comboDisplayerContainer.localScale,Vector3.one,Time.deltaTime*10f);
		if (onFireDisplayTimer > 0f) {
			// The banner rises from y 1.51 to 2.34 as its timer runs out, then hides.
			onFireTransform.localPosition = Vector3.Lerp(new Vector3(0,1.51f,0), new Vector3(0, 2.34f, 0), 1f - (onFireDisplayTimer / onFireDisplayTimeDef));
			onFireDisplayTimer -= Time.deltaTime;
			if (onFireDisplayTimer < 0f) {
				onFireDisplaySpriteRenderer.enabled = false;
			}
		}

		if (errorAnimTimer > 0f) {
			// The table shake follows orderTableAnim scaled by orderTableAnimScale, and the veil
			// fades from alpha 0.25 to 0; both reset when the timer ends.
			orderTable.localPosition = new Vector3(orderTableAnim.Evaluate(1 - (errorAnimTimer / orderTableAnimDuration)) * orderTableAnimScale, 0, 0);
			orderTableVeil.color = new Color(orderTableVeil.color.r, orderTableVeil.color.g, orderTableVeil.color.b, Mathf.Lerp(0.25f, 0, 1 - (errorAnimTimer / orderTableAnimDuration)));
			errorAnimTimer -= Time.deltaTime;
			if (errorAnimTimer <= 0f) {
				orderTable.localPosition = new Vector3(0, 0, 0);
				orderTableVeil.color = new Color(orderTableVeil.color.r,orderTableVeil.color.g,orderTableVeil.color.b,0);
			}
		}
		if (burguerAnimTimer > 0f) {
			burguerAnimTimer -= Time.deltaTime;
			foreach (Ingredient ing in spawnedIngredientsIngame) {
				// The scale is not reset after the timer ends, so pieces return to size 1 only if
				// ingredientAnim ends at 0.
				ing.transform.localScale = new Vector3(1+ingredientAnim.Evaluate((ingredientAnimTime - burguerAnimTimer) / ingredientAnimTime) * ingredientAnimScaler, 1-ingredientAnim.Evaluate((ingredientAnimTime - burguerAnimTimer) / ingredientAnimTime)*ingredientAnimScaler, 1);
			}
		}
		if (shakeAnimTimer > 0f) {
			shakeAnimTimer -= Time.deltaTime;
			ingameShake.transform.localScale = new Vector3(1 + ingredientAnim.Evaluate((ingredientAnimTime - shakeAnimTimer) / ingredientAnimTime) * ingredientAnimScaler, 1 - ingredientAnim.Evaluate((ingredientAnimTime - shakeAnimTimer) / ingredientAnimTime) * ingredientAnimScaler, 1);
		}
		if(extraAnimTimer > 0f) {
			extraAnimTimer -= Time.deltaTime;
			ingameExtra.transform.localScale = new Vector3(1 + ingredientAnim.Evaluate((ingredientAnimTime - extraAnimTimer) / ingredientAnimTime) * ingredientAnimScaler, 1 - ingredientAnim.Evaluate((ingredientAnimTime - extraAnimTimer) / ingredientAnimTime) * ingredientAnimScaler, 1);
		}
		if (GameControl.instance.status == GameControl.GameStatus.playing) {
			// While on fire, the badge's y scale pulses between 1.08 and 0.76.
			comboDisplaySpriteRendererBase.transform.localScale = onFire ? new Vector3(comboDisplaySpriteRendererBase.transform.localScale.x, 1.08f - Mathf.PingPong(Time.timeSinceLevelLoad * 4f, 1f) * 0.32000005f, comboDisplaySpriteRendererBase.transform.localScale.z) : Vector3.one;
			// When gameTime runs out, the clock shows CLOSED and the sound plays once; the current
			// order can still be finished.
			if (gameTime > 0f && !closed) {
				GameControl.instance.gameTimeText.text = string.Empty + gameTime.ToString("F0");
			} else if (!closed) {
				GameControl.instance.gameTimeText.text = "CLOSED";
				closed = true;
				MelvovexAudio.WEvent("closed", 0, 1f, 1f);
			}
			// When the gap between orders ends, a new order follows while time remains; otherwise
			// the session ends. So the game ends only after the order in progress is completed or
			// times out.
			if (orderDelayTimer > 0f) {
				orderDelayTimer -= Time.deltaTime;
				if (orderDelayTimer <= 0f && gameTime > 0f) {
					CreatePedido();
				} else if (orderDelayTimer <= 0f) {
					EndGame();
				}
			}
			// Tutorial steps freeze the session clock and the client's time.
			if(tutorialSequence == null || tutorialSequence.Count == 0) {
				gameTime -= Time.deltaTime;
			}
			if (orderDelayTimer <= 0f) {
				// The previous ratio is kept so each of the two thresholds fires once, on the
				// frame it is crossed.
				var lastFrameLeftClientTime = actualOrder.leftClientTime;
				if (tutorialSequence == null || tutorialSequence.Count == 0) {
					actualOrder.leftClientTime = Mathf.Max(actualOrder.leftClientTime - Time.deltaTime, 0f);
				}
				if (lastFrameLeftClientTime / actualOrder.totalClientTime > 0.4 && actualOrder.leftClientTime / actualOrder.totalClientTime <= 0.4 ) {
					// LessThan50 is called when the ratio crosses 0.4, together with the warning
					// color.
					GameControl.instance.actualScenario.LessThan50();
					clientTimeBar.color = clientTimeBarColors[1];
				}
				if (lastFrameLeftClientTime / actualOrder.totalClientTime > 0.25f && actualOrder.leftClientTime / actualOrder.totalClientTime <= 0.25) {
					GameControl.instance.actualScenario.LessThan25();
					clientTimeBar.color = clientTimeBarColors[2];
				}
			}
			timeBar.fillAmount = gameTime / baseGameTimeFinal;
			clientTimeBar.transform.localScale = new Vector3(clientTimeBar.transform.localScale.x, actualOrder.leftClientTime / actualOrder.totalClientTime , clientTimeBar.transform.localScale.z);
			// A client at zero time makes the next order easy. Before closing, the order stays
			// open at zero time; after closing, it is marked ended, which fails it and shakes the
			// table.
			if (actualOrder.leftClientTime <= 0f && !endedOrder) {
				forceEasyOrder = true;
				if (closed) {
					endedOrder = true;
					errorAnimTimer = orderTableAnimDuration;
					GameControl.instance.chef.SadFace();
					MelvovexAudio.WEvent("order_failed",0,1f,1f);
				}
			} else if (onFire && (actualOrder.leftClientTime / actualOrder.totalClientTime < onFireTimeLeftPercent)) {
				onFire = false;
				ActivateOnFire(onFire);
			}
			// A failed order leaves like a completed one: the tray goes out after 0.2 s,
			// orderDelay starts and the clients are hidden. The delay branch above then ends the
			// game, since time is up.
			if (endedOrder && orderDelayTimer < 0f) {
				Invoke("TweenOut", 0.2f);
				orderDelayTimer = orderDelay;
				GameControl.instance.actualScenario.HideClients();
			}
			// The arrow shows only while burger pieces remain; it tracks the next panel piece and
			// eases only on y.
			if (flecha.activeSelf != (burguerSequenceIndex < spawnedIngredients.Count)) {
				flecha.SetActive(burguerSequenceIndex < spawnedIngredients.Count);
			}
			if (flecha.activeSelf) {
				flecha.transform.position = new Vector3(spawnedIngredients[burguerSequenceIndex].targetPos.x - flechaOffset, Mathf.Lerp(flecha.transform.position.y, spawnedIngredients[burguerSequenceIndex].targetPos.y, Time.deltaTime*speedScaler), 0);
			}
			// Panel pieces ease toward their targetPos each frame, so the shifts made in
			// ChooseIngredient animate.
			for (int i = 0; i < spawnedIngredients.Count; i++) {
				spawnedIngredients[i].ingredient.gameObject.transform.position = Vector3.Lerp(spawnedIngredients[i].ingredient.gameObject.transform.position, spawnedIngredients[i].targetPos, Time.deltaTime*speedScaler);
			}
		}
	}

	/// <summary>
	/// Summarises the session for Tabulizer.AddRecord. It passes order counts, the pools, the
	/// ingredient total, the id of the last claimed tutorial quest in array order, and the base
	/// time. For finished orders it adds the time bonus and the counts of orders above 0.75, at or
	/// below GameOverUI.angryClientPercent, and above 0.25.
	/// </summary>
	private void DoTesting() {

		int ordersCount = orders.Count;
		int fulfilledOrders = 0;
		int coins = prizePoolNormal;
		int onFireCoins = prizePoolOnFire;
		int tipCoins = prizePoolTip;
		int ingredients = 0;
		int status = -1;
		int time = Mathf.RoundToInt(baseGameTimeFinal);
		int timeExtra = 0;
		int angryClients = 0;
		int tipsClients = 0;
		int greaterThanGreen = 0;
		for (int i = 0; i < QuestController.instance.questsTutorial.Length; i++) {
			if (QuestController.instance.questsTutorial[i].claimed.content) {
				status = QuestController.instance.questsTutorial[i].id;
			}
		}
		for (int i = 0; i < orders.Count; i++) {
			Order order = orders[i];
			ingredients += order.ingredients;
			if (order.finished) {
				fulfilledOrders++;
				// Rounded to the nearest second here, while CheckEnd uses CeilToInt when granting
				// the bonus.
				timeExtra += Mathf.RoundToInt(order.leftClientTime*extraTimePercent);
				if (order.leftClientTime / order.totalClientTime > 0.75f) {
					greaterThanGreen++;
				}
				if (order.leftClientTime / order.totalClientTime <= GameOverUI.angryClientPercent) {
					angryClients++;
				}
				if (order.leftClientTime / order.totalClientTime > 0.25f) {
					tipsClients++;
				}
			}
		}
		Tabulizer.AddRecord(ordersCount,fulfilledOrders,coins,onFireCoins,tipCoins,ingredients,status,time,timeExtra,greaterThanGreen,angryClients,tipsClients);
	}

	/// <summary>
	/// One order: the requested parts and the player's progress on them. -1 means nothing requested
	/// or not yet done, and a part is complete when its done field equals its requested one.
	/// </summary>
	public class Order {
		public int color1 = -1;
		public int color2 = -1;
		public int color3 = -1;
		public int color4 = -1;
		public int color1Done = -1;
		public int color2Done = -1;
		public int color3Done = -1;
		public int color4Done = -1;
		public int siropeAdded = -1;
		public int siropeDone = -1;
		public int toppingAdded = -1;
		public int toppingDone = -1;
		public int extraAdded = -1;
		public bool extraDone;
		/// <summary>
		/// Burger ingredient ids from bottom to top; generated orders start with 0 and end with 1.
		/// </summary>
		public List<int> burguerSequence = new List<int>();
		/// <summary>
		/// Recounted by CreatePedido from the final content; CheckEnd pays per ingredient.
		/// </summary>
		public int ingredients;
		public float totalClientTime;
		public float leftClientTime;
		/// <summary>
		/// finished is set by CheckEnd, and onFire by ActivateOnFire or by completing the order on
		/// fire. onFireFinished is set only when the order is completed on fire, and fails counts
		/// bad taps.
		/// </summary>
		public bool finished;
		public bool onFire;
		public bool onFireFinished;
		public int fails;
	}

	/// <summary>
	/// An order-panel piece with the position it eases toward and the position it was built at; the
	/// build position is restored after a burger mistake.
	/// </summary>
	public class IngredientInstance {
		public Ingredient ingredient;
		public Vector3 targetPos;
		public Vector3 originalPos;
	}
	/// <summary>
	/// The colors (0 to 3) that make up each shake, indexed by the values UnlockedShakesIndex
	/// returns; ColorPicker limits generated shakes to these combinations. Entry 14, {3}, is the
	/// one tied to shake pref 0 and the milk button.
	/// </summary>
	public static List<List<int>> milestonesShake = new List<List<int>>() {
		new List<int>() {0},
		new List<int>() {2},
		new List<int>() {1},
		new List<int>() {0, 2},
		new List<int>() {2, 1},
		new List<int>() {0, 1},
		new List<int>() {0, 1, 2},
		new List<int>() {0, 3},
		new List<int>() {2, 3},
		new List<int>() {1, 3},
		new List<int>() {0, 2, 3},
		new List<int>() {1, 2, 3},
		new List<int>() {0, 1, 3},
		new List<int>() {0, 1, 2, 3},
		new List<int>() {3}
	};

	/// <summary>
	/// Level reward description filled by GiveLvlReward or GiveAlternatePrize: type, index and qty,
	/// with cream and sirup set for the topping and syrup unlocks and gems set for hard-coin
	/// alternate prizes.
	/// </summary>
	public struct Reward {
		public int type;
		public int index;
		public int qty;
		public bool cream;
		public bool sirup;
		public bool gems;
	}
}
