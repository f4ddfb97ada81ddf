// The game's two scenes and the prefabs they use, built as their Unity scene files hold them:
// the objects with the game's components, the references the engine's scene fill cannot give
// (arrays, objects shared between components, which of several objects of a type), the values the
// Inspector holds, and the objects that start inactive. Sprites are left blank.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Belnoren;

/// <summary>
/// Builds the game's scenes in code. Register hands two scene builders to Engine under the names
/// "init" and "main", and each builder creates GameObjects, adds components and fills their fields.
/// MainScene first makes the camera, the event system and the canvas, then GameControl with its
/// restaurant and chef prefabs. It then passes GameControl and the canvas to helpers for the menu,
/// the round's screen, the pages, the popups and the services, and each helper stores what it
/// builds on GameControl's fields. The helpers depend on one another's results, so their order
/// matters: Panels hangs under the HUD that MainHud stores, IngameHud uses the log object, and
/// Services reads the chef prefabs.
/// </summary>
public static class Scenes {

	/// <summary>
	/// Restaurants sets how many scenario prefabs are built and, times
	/// GeneralStats.chefsPerRestaurant, how many chef prefabs. Skins sizes every per-skin array in
	/// SkinsPage and sets its page count.
	/// </summary>
	public const int Restaurants = 10, Skins = 59;

	public static void Register() {
		// The strings are the names the builders are registered under; InitScene goes with "init"
		// and MainScene with "main".
		Engine.RegisterScene("init", InitScene);
		Engine.RegisterScene("main", MainScene);
	}

	// ---------------------------------------------------------------- init

	static void InitScene() {
		// The curtain object is built before the loading object and stays at the scene root;
		// nothing keeps a reference to it here.
		New<Curtain>("Curtain");
		InitEntry entry = New<InitEntry>("Loading");
		// The loading text is a child of the loading object, and InitEntry reaches it through its
		// tex field.
		entry.tex = Txt("Text", entry.transform);
	}

	// ---------------------------------------------------------------- main

	static void MainScene() {
		// One camera serves the world, the canvas (through CanvasFix), the aspect corrector and
		// the camera controller, so all four share this object's Camera.
		GameObject cameraObject = Go("Main Camera");
		Camera camera = cameraObject.AddComponent<Camera>();
		// 5 matches the corrector's referenceSize below, so the starting size and the corrector's
		// reference agree.
		camera.orthographicSize = 5f;
		CameraController cameraController = cameraObject.AddComponent<CameraController>();
		cameraController.main = true;
		cameraController.cam = camera;
		// The corrector pairs two screen shapes with two sizes: 9 by 16 with referenceSize 5, and
		// 9 by 20 with inflexSize 6.
		AspectRatioCorrector corrector = cameraObject.AddComponent<AspectRatioCorrector>();
		corrector.cam = camera;
		corrector.referenceSize = 5f;
		corrector.inflexSize = 6f;
		corrector.startingWidth = 9;
		corrector.startingLength = 16;
		corrector.inflexWidth = 9;
		corrector.inflexLength = 20;

		// The event system starts inactive. GameControl gets the object itself in its eventSystem
		// field, not just the component.
		GameObject eventSystem = Go("EventSystem", null, false);
		eventSystem.AddComponent<EventSystem>();

		GameObject canvas = Go("Canvas");
		CanvasFix canvasFix = canvas.AddComponent<CanvasFix>();
		canvasFix.canvas = canvas.AddComponent<Canvas>();
		canvasFix.canvasCamera = camera;
		// The scaler is stored on CanvasFix and then handed to the corrector, so both components
		// act on the same CanvasScaler.
		canvasFix.canvasScaler = canvas.AddComponent<CanvasScaler>();
		// 1080 by 1920 is the layout every hard-coded UI offset in this class is measured against:
		// pages and skin pages sit 1080 apart, and the curtain rises 1920.
		canvasFix.canvasScaler.referenceResolution = new Vector2(1080, 1920);
		corrector.canvasScaler = canvasFix.canvasScaler;

		GameControl control = New<GameControl>("GameControl");
		control.eventSystem = eventSystem;
		// Scenario i is restaurant i, so GameControl can index scenarios directly by restaurant
		// number.
		control.scenarios = new GameObject[Restaurants];
		for (int i = 0; i < Restaurants; i++) {
			control.scenarios[i] = ScenarioPrefab(i);
		}
		// Chefs are numbered across restaurants. With k chefs per restaurant, chef i is passed
		// restaurant i / k; for k = 4, chefs 0 to 3 get 0 and chef 5 gets 1.
		control.characterPrefabs = new GameObject[Restaurants * GeneralStats.chefsPerRestaurant];
		for (int i = 0; i < control.characterPrefabs.Length; i++) {
			// Character adds its components to the prefab's own root, so the array holds the
			// prefabs Engine.Prefab returns, now filled.
			control.characterPrefabs[i] = Character(Engine.Prefab("Chef " + i).transform, i / GeneralStats.chefsPerRestaurant).gameObject;
		}
		control.exitPopup = ExitPopupPrefab();
		// The popup and its download button are kept on GameControl; the popup starts inactive
		// under the canvas.
		control.sailorCatsPopup = Go("SailorCatsPopup", canvas.transform, false);
		control.sailorcatsDownloadButton = Go("Download", control.sailorCatsPopup.transform);
		Txt("Text", control.sailorCatsPopup.transform).text = "Get our other game for a free skin";
		Txt("Label", control.sailorcatsDownloadButton.transform).text = "Download";
		// The log object starts inactive, and its debug texts are its children. IngameHud later
		// adds Cooking's debugClient under this same object, so it must exist before IngameHud
		// runs.
		GameObject log = control.logGO = Go("Log", canvas.transform, false);
		control.logText = Txt("Text", log.transform);
		control.debugTotal = Txt("Total", log.transform);
		control.debugRest = Txt("Rest", log.transform);
		control.debugRound = Txt("Round", log.transform);
		control.debugIngredients = Txt("Ingredients", log.transform);

		// These calls must run in this order. Panels parents itself to control.mainHUD, which only
		// MainHud sets, and Services reads control.characterPrefabs, filled above.
		MainHud(control, canvas.transform);
		IngameHud(control, canvas.transform);
		Panels(control, canvas.transform);
		Popups(control, canvas.transform);
		Services(control);
	}

	/// <summary>
	/// The menu: coins, level bar, the restaurant carousel with its buttons and the bottom menu.
	/// </summary>
	static void MainHud(GameControl control, Transform canvas) {
		// The menu HUD is a RectTransform directly under the canvas. Panels later puts the page
		// drag area under it, so the pages show and hide with the menu.
		RectTransform hud = control.mainHUD = Rect("MainHUD", canvas);

		control.coinsController = Coins("Coins", hud);
		GameObject level = control.lvlBarObject = Go("Level", hud);
		control.lvl = Txt("Number", level.transform);
		control.lvlBar = New<Image>("Bar", level.transform);
		control.record = Txt("Record", hud);
		control.storeButton = Go("Store", hud);
		// The store label uses entry 4 of "main_menu". The badge is a separate Image child that
		// GameControl keeps as storeNotification.
		Loc("Label", control.storeButton.transform, "main_menu", 4);
		control.storeNotification = New<Image>("Badge", control.storeButton.transform);

		MainMenuController menu = New<MainMenuController>("MainMenu", hud);
		// Five slots are centred on index 2. For i = 0..4, x is -4.5, -2.25, 0, 2.25, 4.5 and
		// scale is 0.6, 0.8, 1, 0.8, 0.6, so the middle chef is the largest and the rest shrink by
		// 0.2 per step away.
		menu.characterPositions = new Transform[5];
		for (int i = 0; i < 5; i++) {
			menu.characterPositions[i] = Go("Position" + i, menu.transform).transform;
			menu.characterPositions[i].localPosition = new Vector3((i - 2) * 2.25f, -1.5f, 0f);
			menu.characterPositions[i].localScale = Vector3.one * (1f - Mathf.Abs(i - 2) * 0.2f);
		}
		// The chefs container is a child of the menu object, next to the five position slots.
		menu.chefsContainer = New<ChefsContainer>("Chefs", menu.transform).transform;
		menu.animStartPos = -10f;
		menu.scenarioDelay = 0.3f;
		// The play, unlock, share and leaderboard buttons are children of the HUD, not of the menu
		// object, though MainMenuController holds them.
		menu.playButton = Go("Play", hud);
		menu.playButtonImage = menu.playButton.AddComponent<Image>();
		Loc("Label", menu.playButton.transform, "main_menu", 1);
		menu.unlockButton = Go("Unlock", hud);
		menu.unlockButtonText = Txt("Price", menu.unlockButton.transform);
		menu.shareButton = Go("Share", hud);
		menu.shareGem = New<Image>("Gem", menu.shareButton.transform);
		menu.leaderboardButton = Go("Leaderboard", hud);

		// This button starts inactive; only GameControl keeps a reference to it.
		control.firstTimePlayButton = Go("FirstPlay", hud, false);
		// The restaurant's curtain: closed over the restaurant, open when raised out of sight.
		IngameCurtainController curtain = New<IngameCurtainController>("RestaurantCurtain", hud);
		// Over one second the curtain follows a straight 0-to-1 curve between the two marker
		// transforms below.
		curtain.endAnimTime = 1f;
		curtain.startCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		curtain.curtain = Go("Curtain", curtain.transform).transform;
		// Closed is left at the curtain's origin; Open is placed 1920 up, one full
		// reference-screen height.
		curtain.startPos = Go("Closed", curtain.transform).transform;
		curtain.endPos = Go("Open", curtain.transform).transform;
		curtain.endPos.localPosition = new Vector3(0f, 1920f, 0f);

		// Bottom menu: skins, chefs, quests, upgrades, achievements.
		Transform bar = Go("Menu", hud).transform;
		// The order matches the page names in Panels, so menu button i goes with drag.panels[i].
		string[] names = { "Skins", "Chefs", "Quests", "Upgrades", "Achievements" };
		control.menuNotifications = new Image[5];
		control.menuButtonsBackground = new Image[5];
		control.menuButtonsIcons = new Image[5];
		for (int i = 0; i < 5; i++) {
			// Each button's background Image is named after its page and holds two children, the
			// Icon and the Badge; the three arrays share one index per button.
			control.menuButtonsBackground[i] = New<Image>(names[i], bar);
			control.menuButtonsIcons[i] = New<Image>("Icon", control.menuButtonsBackground[i].transform);
			control.menuNotifications[i] = New<Image>("Badge", control.menuButtonsBackground[i].transform);
		}
		// Only the Quests (index 2) and Achievements (index 4) buttons get localized labels,
		// entries 2 and 3 of "main_menu".
		Loc("Label", control.menuButtonsBackground[2].transform, "main_menu", 2);
		Loc("Label", control.menuButtonsBackground[4].transform, "main_menu", 3);
		// Icons are grey normally and white when their page is selected.
		control.menuButtonsIconColorNormal = Color.grey;
		control.menuButtonsIconColorSelected = Color.white;
	}

	/// <summary>
	/// The round's screen: clock, served clients, coins, the order preview, the ingredient buttons
	/// and the pause menu. It is parked off screen while the menu shows.
	/// </summary>
	static void IngameHud(GameControl control, Transform canvas) {
		// The round's HUD is a sibling of the menu HUD under the canvas.
		RectTransform hud = control.ingameHUD = Rect("IngameHUD", canvas);
		control.gameTimeText = Txt("Time", hud);
		control.timeAddedText = Txt("TimeAdded", hud);

		// Cooking sits at the scene root, not under the canvas. Its world-space objects hang under
		// its Game child, while its texts live in the HUD.
		Cooking cooking = New<Cooking>("Cooking");
		cooking.game = Go("Game", cooking.transform);
		cooking.clients = Txt("Clients", hud);
		// The client debug text goes into the log object that MainScene built, next to
		// GameControl's other debug texts.
		cooking.debugClient = Txt("Client", control.logGO.transform);
		IngameCoinsController coins = New<IngameCoinsController>("Coins", hud);
		coins.coinsText = Txt("Coins", coins.transform);
		coins.hardCoinsText = Txt("Gems", coins.transform);
		// Index 0 is the coin icon and 1 the gem icon, the same order Coins uses.
		coins.coinsTransform = new[] { Go("CoinIcon", coins.transform).transform, Go("GemIcon", coins.transform).transform };
		// The client's order: its burger, extra and shake.
		Transform order = control.interfaceOrderObject = Go("Order", cooking.game.transform).transform;
		cooking.interfaceBurguerParent = Go("Burger", order);
		cooking.interfaceExtra = New<SpriteRenderer>("Extra", order);
		// There are two separate Shake objects, both named "Shake": one in the order preview, one
		// directly under Game for the shake being made.
		cooking.interfaceShake = Shake("Shake", order);
		cooking.ingameShake = Shake("Shake", cooking.game.transform);
		cooking.burguerMovement = 0.3f;
		cooking.speedScaler = 10f;
		cooking.flechaOffset = 0.5f;
		cooking.ingredientAnimTime = 0.25f;
		cooking.ingredientAnimScaler = 0.2f;
		cooking.orderTableAnimDuration = 0.4f;
		cooking.orderTableAnimScale = 0.2f;
		// The client time bar uses three colours: green, then yellow, then red.
		cooking.clientTimeBarColors = new[] { Color.green, Color.yellow, Color.red };
		// Ten digit slots, left empty like all sprites here.
		cooking.numbers = new Sprite[10];
		// Between clients the tray slides out to the right and the next one's comes in from the left.
		cooking.bandejaEndPos = Go("TrayOut", cooking.transform).transform;
		// TrayOut sits 10 units right of Cooking's origin.
		cooking.bandejaEndPos.localPosition = new Vector3(10f, 0f, 0f);
		cooking.tutorialArrow = Go("TutorialArrow", hud).transform;
		// The moving arrow is a child of the tutorial arrow transform that Cooking holds, so
		// moving that transform carries the animated arrow.
		Go("Arrow", cooking.tutorialArrow).AddComponent<ArrowMovement>().movementScale = 0.2f;

		Transform buttons = Go("Buttons", hud).transform;
		// Nine burger buttons, one per IngredientArt entry and per ingredient prefab that
		// ScenarioPrefab builds.
		int n = 9;
		cooking.burguerIngredientsButtonsImage = new Image[n];
		cooking.burguerIngredientsButtons = new Button[n];
		cooking.burguerIngredientsButtonSpriteRenderers = new Transform[n];
		cooking.burguerIngredientsButtonLock = new Image[n];
		cooking.burguerIngredientsButtonsLimit = new LimitGroup[n];
		for (int i = 0; i < n; i++) {
			LimitGroup b = IngameButton("Ingredient" + i, buttons);
			cooking.burguerIngredientsButtonsImage[i] = b.GetComponent<Image>();
			cooking.burguerIngredientsButtons[i] = b.GetComponent<Button>();
			// Transform.Find looks up direct children by name, so these lookups depend on
			// IngameButton's "Sprite" and "Lock" children. If either name changes, Find returns
			// null and GetComponent throws. Burger buttons keep the Sprite's Transform, while the
			// other buttons keep its SpriteRenderer.
			cooking.burguerIngredientsButtonSpriteRenderers[i] = b.transform.Find("Sprite");
			cooking.burguerIngredientsButtonLock[i] = b.transform.Find("Lock").GetComponent<Image>();
			cooking.burguerIngredientsButtonsLimit[i] = b;
		}
		// The same counter is reused for the three extras.
		n = 3;
		cooking.extrasButtonImage = new Image[n];
		cooking.extrasButtons = new Button[n];
		cooking.extrasButtonSpriteRenderers = new SpriteRenderer[n];
		cooking.extrasButtonLock = new Image[n];
		cooking.extrasIngredientsButtonsLimit = new LimitGroup[n];
		cooking.colorButtonsLimit = new LimitGroup[n];
		for (int i = 0; i < n; i++) {
			LimitGroup b = IngameButton("Extra" + i, buttons);
			cooking.extrasButtonImage[i] = b.GetComponent<Image>();
			cooking.extrasButtons[i] = b.GetComponent<Button>();
			cooking.extrasButtonSpriteRenderers[i] = b.transform.Find("Sprite").GetComponent<SpriteRenderer>();
			cooking.extrasButtonLock[i] = b.transform.Find("Lock").GetComponent<Image>();
			cooking.extrasIngredientsButtonsLimit[i] = b;
			// Each extra gets a matching colour button in the same loop; only its LimitGroup is
			// kept.
			cooking.colorButtonsLimit[i] = IngameButton("Color" + i, buttons);
		}
		// Topping, syrup and milk are single buttons built the same way as the arrays' entries and
		// wired field by field.
		LimitGroup topping = cooking.toppingButtonLimit = IngameButton("Topping", buttons);
		cooking.toppingButtonImage = topping.GetComponent<Image>();
		cooking.toppingButton = topping.GetComponent<Button>();
		cooking.toppingButtonSpriteRenderers = topping.transform.Find("Sprite").GetComponent<SpriteRenderer>();
		cooking.toppingButtonLock = topping.transform.Find("Lock").GetComponent<Image>();
		LimitGroup sirup = cooking.sirupButtonLimit = IngameButton("Sirup", buttons);
		cooking.sirupButtonImage = sirup.GetComponent<Image>();
		cooking.sirupButton = sirup.GetComponent<Button>();
		cooking.sirupButtonSpriteRenderers = sirup.transform.Find("Sprite").GetComponent<SpriteRenderer>();
		cooking.sirupButtonLock = sirup.transform.Find("Lock").GetComponent<Image>();
		LimitGroup milk = cooking.milkButtonLimit = IngameButton("Milk", buttons);
		cooking.milkButtonImage = milk.GetComponent<Image>();
		cooking.milkButton = milk.GetComponent<Button>();
		cooking.milkButtonSpriteRenderers = milk.transform.Find("Sprite").GetComponent<SpriteRenderer>();
		cooking.milkButtonLock = milk.transform.Find("Lock").GetComponent<Image>();

		ShakeAdditionController addition = New<ShakeAdditionController>("ShakeSteps", hud);
		// Five slots and five checks are named Slot0..4 and Check0..4; there are four plus icons
		// and four colour sprites.
		addition.slots = Many<Image>("Slot", addition.transform, 5);
		addition.checkIcons = Many<Image>("Check", addition.transform, 5);
		addition.addIcons = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			addition.addIcons[i] = Go("Plus" + i, addition.transform);
		}
		addition.colors = new Sprite[4];

		// The pause object starts inactive. Its menu child is active, so it shows as soon as the
		// pause object does, while the shakes help stays hidden.
		Pause pause = New<Pause>("Pause", hud, false);
		pause.pauseMenu = Go("Menu", pause.transform);
		pause.shakeMenu = Go("Shakes", pause.transform, false);
		// Cooking and Pause hold the same one-element array, so a change to its element is seen by
		// both.
		cooking.colorHelpObjects = pause.colorHelpObjects = new[] { Go("ColorHelp", pause.shakeMenu.transform) };
	}

	/// <summary>
	/// The five pages under the menu, side by side: skins, chefs, quests, upgrades, achievements.
	/// </summary>
	static void Panels(GameControl control, Transform canvas) {
		// The drag area is a child of the menu HUD, which must already be set on control.
		DragController drag = New<DragController>("Panels", control.mainHUD);
		// The content rect is shared as the drag's content and GameControl's panelsContainer, so
		// dragging it moves every page.
		RectTransform content = drag.content = control.panelsContainer = Rect("Content", drag.transform);
		drag.panels = new RectTransform[5];
		string[] names = { "SkinsPage", "ChefsPage", "QuestsPage", "UpgradesPage", "AchievementsPage" };
		for (int i = 0; i < 5; i++) {
			drag.panels[i] = Rect(names[i], content);
			// Pages are spaced one reference width apart around the centre: x = -2160, -1080, 0,
			// 1080, 2160, with the quests page (index 2) at the origin.
			drag.panels[i].localPosition = new Vector3((i - 2) * 1080f, 0f, 0f);
		}
		// GameControl gets the page objects by the same index order, and for skins, quests and
		// achievements their RectTransforms too.
		control.skinsPanel = drag.panels[0].gameObject;
		control.skinsPanelRect = drag.panels[0];
		control.chefsPanel = drag.panels[1].gameObject;
		control.questsPanel = drag.panels[2].gameObject;
		control.questsPanelRect = drag.panels[2];
		control.newUpgradesPanel = drag.panels[3].gameObject;
		control.achievementsPanel = drag.panels[4].gameObject;
		control.achievementsPanelRect = drag.panels[4];
		// The achievements page scrolls, and the list transform under the ScrollRect is where rows
		// go.
		control.achievementsScrollRect = New<ScrollRect>("Scroll", drag.panels[4]);
		control.achievementsScroller = Go("List", control.achievementsScrollRect.transform).transform;
		// The veil is a child of the content, alongside the pages, at 1080 by 1200, and is
		// GameControl's only locked-page veil.
		RectTransform veil = Rect("LockedVeil", content);
		veil.sizeDelta = new Vector2(1080f, 1200f);
		control.lockedPanelVeils = new[] { veil };

		SkinsPage(drag.panels[0]);

		for (int i = 0; i < 4; i++) {
			ChefsUI chef = New<ChefsUI>("Chef" + i, drag.panels[1]);
			// Each chef entry gets its position 0 to 3 as its index.
			chef.index = i;
			chef.tname = Txt("Name", chef.transform);
			chef.qty = Txt("Progress", chef.transform);
		}

		UpgradesPanelController upgrades = New<UpgradesPanelController>("Upgrades", drag.panels[3]);
		upgrades.panels = new NewUpgradePanel[3];
		// The three upgrade panels are named Time, Tips and Gems in that array order.
		string[] kinds = { "Time", "Tips", "Gems" };
		for (int i = 0; i < 3; i++) {
			NewUpgradePanel p = upgrades.panels[i] = New<NewUpgradePanel>(kinds[i], upgrades.transform);
			p.actualUpgradeInfo = Txt("Now", p.transform);
			p.nextUpgradeInfo = Txt("Next", p.transform);
			p.finalUpgradeInfo = Txt("Final", p.transform);
			p.lvl = Txt("Level", p.transform);
			p.button = Go("Button", p.transform);
			// The price text is a child of the buy button, not of the panel.
			p.price = Txt("Price", p.button.transform);
			p.completed = Txt("Completed", p.transform);
		}

		// Quests is built last, into the quests page.
		Quests(drag.panels[2]);
	}

	static void SkinsPage(Transform page) {
		SkinsController skins = New<SkinsController>("Skins", page);
		// All per-skin arrays share one index, the skin number, and hold Skins entries.
		skins.skinsIndex = new int[Skins];
		skins.skinPosition = new int[Skins];
		skins.skinsPrices = new int[Skins];
		skins.priceIsSoft = new bool[Skins];
		skins.isKigurumi = new bool[Skins];
		skins.skinsBodies = new Sprite[Skins];
		skins.skinsBack = new Sprite[Skins];
		skins.skinsFront = new Sprite[Skins];
		skins.skinsBehindEyes = new Sprite[Skins];
		skins.skinsArms = new Sprite[Skins];
		for (int i = 0; i < Skins; i++) {
			// Index and position map each skin to itself, so its place in the list is its number.
			skins.skinsIndex[i] = i;
			skins.skinPosition[i] = i;
			// Skins 0-39 are sold, every second one for coins; 40 and up are earned outside
			// the store (installs, rating, the monthly calendar, following the game).
			skins.priceIsSoft[i] = i % 2 == 0;
			// Worked values: skin 0 costs 500 coins, skin 1 costs 10 in the other currency, skin 2
			// costs 1000, skin 3 costs 11, skin 38 costs 10000 and skin 39 costs 29; every skin
			// from 40 up gets -1.
			skins.skinsPrices[i] = i >= 40 ? -1 : skins.priceIsSoft[i] ? 500 + 250 * i : 10 + i / 2;
			// Every fifth skin, starting at 4 (4, 9, ..., 54), is a kigurumi, 11 in all.
			skins.isKigurumi[i] = i % 5 == 4;
		}
		// Eight tiles a page, the pages side by side; the first tile of the first page is the
		// "no skin" tile.
		ScreenSwipe swipe = New<ScreenSwipe>("Pages", skins.transform);
		swipe.content = Rect("Content", swipe.transform);
		// This rounds (Skins + 1) / 8 up: (59 + 1 + 7) / 8 = 8 pages.
		skins.menuPages = new SkinMenuPage[(Skins + 1 + 7) / 8];
		for (int p = 0; p < skins.menuPages.Length; p++) {
			SkinMenuPage menuPage = skins.menuPages[p] = New<SkinMenuPage>("Page" + p, swipe.content);
			// Skin pages are placed one reference width apart inside the swipe content.
			menuPage.transform.localPosition = new Vector3(p * 1080f, 0f, 0f);
			// The NoSkin object exists on every page but is active only on page 0.
			menuPage.nullPanel = Go("NoSkin", menuPage.transform, p == 0);
			menuPage.panels = new SkinPanel[8];
			for (int t = 0; t < 8; t++) {
				// On page 0, tiles 0 to 6 show skins 0 to 6 and tile 7 gets -1. On page p from 1
				// up, tile t shows skin 8p + t - 1, so page 1 holds 7..14 and page 7 holds 55..62,
				// of which 59..62 are past the last skin.
				int position = p == 0 ? (t == 7 ? -1 : t) : p * 8 + t - 1;
				bool used = position >= 0 && position < Skins;
				// Unused tiles are still fully built but start inactive, with skinID -1.
				SkinPanel panel = menuPage.panels[t] = New<SkinPanel>("Skin" + t, menuPage.transform, used);
				panel.skinID = used ? position : -1;
				panel.hands = Many<SpriteRenderer>("Hand", panel.transform, 2);
				panel.price = Txt("Price", panel.transform);
				panel.skinLockedColor = Color.black;
				panel.maniquiNormalColor = Color.white;
				panel.maniquiLockedColor = Color.grey;
			}
		}
	}

	/// <summary>
	/// The popups over the menu (all under one canvas that starts hidden), the store, the options,
	/// the calendar, the results panels.
	/// </summary>
	static void Popups(GameControl control, Transform canvas) {
		// Every popup under this object is hidden while it is inactive, whatever each popup's own
		// state.
		GameObject popups = control.popupCanvas = Go("PopupCanvas", canvas, false);

		CoinsPopup coinsPopup = New<CoinsPopup>("CoinsPopup", popups.transform, false);
		// The popup field points at the component's own object.
		coinsPopup.popup = coinsPopup.gameObject;
		coinsPopup.coinsController = Coins("Coins", coinsPopup.transform);
		coinsPopup.topText = Txt("Title", coinsPopup.transform);
		coinsPopup.coinNumberText = Txt("Amount", coinsPopup.transform);
		// The background is black at 60% alpha; the new-skin popup uses the same.
		coinsPopup.backgroundColor = new Color(0f, 0f, 0f, 0.6f);

		IngredientPopup ingredientPopup = New<IngredientPopup>("IngredientPopup", popups.transform, false);
		ingredientPopup.popup = ingredientPopup.gameObject;
		ingredientPopup.shake = Shake("Shake", ingredientPopup.transform);
		ingredientPopup.ingredientName = Txt("Name", ingredientPopup.transform);

		NewSkinPopupController newSkin = New<NewSkinPopupController>("NewSkinPopup", popups.transform, false);
		newSkin.popup = newSkin.gameObject;
		newSkin.coinsController = Coins("Coins", newSkin.transform);
		newSkin.popupTitle = Txt("Title", newSkin.transform);
		newSkin.backgroundColor = new Color(0f, 0f, 0f, 0.6f);

		SkinsPopupController skinPopup = New<SkinsPopupController>("SkinPopup", popups.transform, false);
		skinPopup.popup = skinPopup.gameObject;
		// The price and its currency are on the buy button (the store's skin); the label of the
		// button that opens another game or a social page is on that button.
		skinPopup.buyButton = Go("Buy", skinPopup.transform, false);
		skinPopup.priceText = Txt("Price", skinPopup.buyButton.transform);
		skinPopup.currency = New<Image>("Currency", skinPopup.buyButton.transform);
		skinPopup.description = Txt("Description", skinPopup.transform);
		skinPopup.installButton = Go("Get", skinPopup.transform, false);
		skinPopup.freeButtonText = Txt("Label", skinPopup.installButton.transform);

		ChefPopup chefPopup = New<ChefPopup>("ChefPopup", popups.transform, false);
		chefPopup.popup = chefPopup.gameObject;
		chefPopup.progress = Txt("Progress", chefPopup.transform);

		// Rate-us sits directly under the canvas, outside the popup canvas. Its first panel is
		// active and its second starts hidden.
		RateUsPoupup rate = New<RateUsPoupup>("RateUs", canvas, false);
		rate.panels = new[] { Go("PanelA", rate.transform), Go("PanelB", rate.transform, false) };

		StoreController store = New<StoreController>("Store", canvas, false);
		store.coinsController = Coins("Coins", store.transform);
		store.storeRect = Rect("Content", store.transform);
		// At 1080 by 2400 the store's content is taller than the 1920 reference height.
		store.storeRect.sizeDelta = new Vector2(1080f, 2400f);
		store.freePackACoins = Txt("FreeGems", store.storeRect);
		store.freePackBCoins = Txt("FreeCoins", store.storeRect);
		// Three coin packs and three gem packs, each with a quantity text and a price text, named
		// Coins0..2, CoinsPrice0..2, and so on.
		store.coinsQty = Many<Text>("Coins", store.storeRect, 3);
		store.coinsPrice = Many<Text>("CoinsPrice", store.storeRect, 3);
		store.hardCoinsQty = Many<Text>("Gems", store.storeRect, 3);
		store.hardCoinsPrice = Many<Text>("GemsPrice", store.storeRect, 3);
		// The all-restaurants banner and the day's skin offer's buy button carry their prices.
		store.banner = Go("AllRestaurants", store.storeRect);
		store.bannerPrice = Txt("Price", store.banner.transform);
		store.bannerRealPrice = Txt("FullPrice", store.banner.transform);
		store.skinPanel = Go("Skin", store.storeRect);
		store.skinBuyButton = Go("Buy", store.skinPanel.transform);
		store.skinPrice = Txt("Price", store.skinBuyButton.transform);
		store.hands = Many<SpriteRenderer>("Hand", store.storeRect, 2);

		// Options lives on its own root object, while its panel hangs under the canvas.
		GameObject optionsObject = Go("Options");
		Options options = optionsObject.AddComponent<Options>();
		OptionsPanel panel = New<OptionsPanel>("OptionsPanel", canvas, false);
		panel.gamecenterPanelTitleText = Txt("AccountTitle", panel.transform);
		panel.idText = Txt("Id", panel.transform);
		panel.versionText = Txt("Version", panel.transform);
		panel.languageSelectedText = Txt("Language", panel.transform);
		// Each Switch call appends its label's LocalizedText here, so the array Options receives
		// lists the labels in call order.
		System.Collections.Generic.List<LocalizedText> labels = new System.Collections.Generic.List<LocalizedText>();
		// Sound, Music, Notifications, ColourHelp and Account use entries 2, 3, 4, 5 and 8 of
		// "options_menu".
		panel.sfxSlider = Switch("Sound", panel.transform, 2, labels);
		panel.musicSlider = Switch("Music", panel.transform, 3, labels);
		panel.notificationsSlider = Switch("Notifications", panel.transform, 4, labels);
		panel.colorblindnessSlider = Switch("ColourHelp", panel.transform, 5, labels);
		panel.gPASliderButton = Switch("Account", panel.transform, 8, labels);
		options.localizedOptionsTexts = labels.ToArray();
		// The codes entry starts inactive. The panel holds its object, not the Code component.
		Code code = New<Code>("Code", panel.transform, false);
		panel.codes = code.gameObject;
		panel.codesButton = Go("CodeButton", panel.transform);
		Loc("Label", panel.codesButton.transform, "options_menu", 11);
		code.message = Txt("Message", code.transform);
		// The message is white normally, red on failure and green on success.
		code.messageColor = Color.white;
		code.failureColor = Color.red;
		code.successColor = Color.green;

		SpecialEventController calendar = New<SpecialEventController>("Calendar", canvas, false);
		calendar.timeLeft = Txt("TimeLeft", calendar.transform);
		calendar.hands = Many<SpriteRenderer>("Hand", calendar.transform, 2);
		// The first panel holds the five days, today's collect and the collect-all button; the
		// second, the collect-all offer with its four rewards and price.
		calendar.firstPanel = Go("Days", calendar.transform);
		Loc("Collect", calendar.firstPanel.transform, "special_event", 3);
		calendar.collectAllButton = Go("CollectAll", calendar.firstPanel.transform);
		calendar.secondPanel = Go("CollectAllOffer", calendar.transform, false);
		calendar.secondPanelPrice = Txt("Price", calendar.secondPanel.transform);
		// There are five day containers but only four day panels: days 1 to 4 get a
		// SpecialEventDayPanel with title and amount, and day 5 only gets the title text stored as
		// day5Text.
		calendar.panels = new SpecialEventDayPanel[4];
		calendar.panelsContainers = new Transform[5];
		for (int i = 0; i < 5; i++) {
			calendar.panelsContainers[i] = Go("Day" + (i + 1), calendar.firstPanel.transform).transform;
			if (i < 4) {
				calendar.panels[i] = calendar.panelsContainers[i].gameObject.AddComponent<SpecialEventDayPanel>();
				calendar.panels[i].topText = Txt("Title", calendar.panelsContainers[i]);
				calendar.panels[i].bottomText = Txt("Amount", calendar.panelsContainers[i]);
			}
		}
		// Day 5's title is a child of the fifth container.
		calendar.day5Text = Txt("Title", calendar.panelsContainers[4]);
		// Four currency images and four amounts, one per reward of the collect-all offer.
		calendar.secondPanelCurrencies = Many<Image>("Currency", calendar.secondPanel.transform, 4);
		calendar.secondPanelQtys = Many<Text>("Amount", calendar.secondPanel.transform, 4);

		ClienchefsGameOverController clients = New<ClienchefsGameOverController>("ClientsPanel", canvas, false);
		clients.levelBar = New<Image>("LevelBar", clients.transform);
		clients.levelBarText = Txt("Level", clients.transform);
		// Three client slots, each with a hearts text and a double icon as children.
		clients.clientsContainers = new Transform[3];
		clients.clientsExp = new Text[3];
		clients.clientsDoubleIcon = new Image[3];
		for (int i = 0; i < 3; i++) {
			clients.clientsContainers[i] = Go("Client" + i, clients.transform).transform;
			clients.clientsExp[i] = Txt("Hearts", clients.clientsContainers[i]);
			clients.clientsDoubleIcon[i] = New<Image>("Double", clients.clientsContainers[i]);
		}
		// HeartsController and the clients panel share the same level bar Image.
		New<HeartsController>("Hearts", clients.transform).lvlBar = clients.levelBar;

		// Unlike the other screens, GameOver starts active.
		GameOverUI gameOver = New<GameOverUI>("GameOver", canvas);
		// Adding a RectTransform replaces the object's plain Transform.
		gameOver.gameObject.AddComponent<RectTransform>();
		gameOver.newRecord = Go("NewRecord", gameOver.transform, false);
	}

	/// <summary>
	/// The three mission rows and the row prefab the achievements list is made of.
	/// </summary>
	static void Quests(Transform page) {
		// Three mission rows, each with a description, progress, prize and a colour helper.
		QuestController quests = New<QuestController>("Quests", page);
		quests.timeLeftText = Txt("TimeLeft", quests.transform);
		quests.missionPanels = new MissionPanel[3];
		for (int i = 0; i < 3; i++) {
			MissionPanel mission = quests.missionPanels[i] = New<MissionPanel>("Mission" + i, quests.transform);
			mission.description = Txt("Description", mission.transform);
			mission.progressionText = Txt("Progress", mission.transform);
			mission.prizeText = Txt("Prize", mission.transform);
			mission.colorHelper = New<ColorHelper>("ColorHelp", mission.transform);
		}
		// The achievement row is a prefab that QuestController holds; its panel component goes on
		// the prefab's root, with the texts as its children.
		GameObject row = quests.achievementPrefab = Engine.Prefab("Achievement");
		AchievementPanel achievement = row.AddComponent<AchievementPanel>();
		achievement.description = Txt("Description", row.transform);
		achievement.progressionText = Txt("Progress", row.transform);
		// Four logo backgrounds and three logo number slots, all blank.
		achievement.logoBackgrounds = new Sprite[4];
		achievement.logoNumbers = new Sprite[3];
	}

	/// <summary>
	/// The game's services and effects, each on its own object.
	/// </summary>
	static void Services(GameControl control) {
		// Each service is a separate root object with only its own component.
		New<MelvovexAudio>("Audio");
		New<Publi_IronSource>("Ads");
		New<Purchases>("Purchases");
		New<Analytics>("Analytics");
		New<DebugMenu>("DebugMenu");
		New<Tabulizer>("Tabulizer");
		New<ConfetiController>("Confetti");

		Beacon beacon = New<Beacon>("Beacon");
		// The beacon gets one engine prefab and the consent dialog that ConsentPrefab builds.
		beacon.gameAnalyticsPrefab = Engine.Prefab("GameAnalytics");
		beacon.consentPrefab = ConsentPrefab();

		HShare share = New<HShare>("Share");
		// The two share cameras are children of the share object.
		share.alternateCam = New<Camera>("ShareCamera", share.transform);
		share.shareCam = New<Camera>("NormalShareCamera", share.transform);
		// Both share cameras are disabled, so neither renders on its own every frame alongside the
		// main camera.
		share.alternateCam.enabled = share.shareCam.enabled = false;
		AlternateShare alternate = New<AlternateShare>("ShareCard");
		// The card starts inactive, and the chef container is a child of the card.
		alternate.all = Go("Card", alternate.transform, false);
		alternate.catContainer = Go("Chef", alternate.all.transform).transform;
		// Each array holds two colours, a pink and a blue; the pattern colours are slightly deeper
		// versions of the backgrounds at the same index.
		alternate.backgroundColors = new[] { new Color(1f, 0.8f, 0.85f, 1f), new Color(0.8f, 0.9f, 1f, 1f) };
		alternate.paternColors = new[] { new Color(1f, 0.7f, 0.75f, 1f), new Color(0.7f, 0.8f, 1f, 1f) };

		CoinsPool pool = New<CoinsPool>("CoinsPool");
		// Three coin type sprites, all blank.
		pool.coinTypeSprites = new Sprite[3];
		pool.coinScale = 0.5f;
		pool.randomOriginRadius = 0.5f;
		pool.speed = 1.5f;
		// A coin eases from its origin to its counter, bowing sideways most at mid-flight.
		pool.speedChange = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		// Sideways deviation is 0 at both ends and 1 at t = 0.5.
		pool.orthogonalDeviation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

		AnimationsController animations = New<AnimationsController>("Animations");
		// Angry hands scale by 0.1; the time scale is 2 for angry and 4 for very angry.
		animations.angryHandsScaler = 0.1f;
		animations.angryHandsTimeScaler = 2f;
		animations.veryAngryHandsTimeScaler = 4f;

		Veil veil = New<Veil>("Veil");
		veil.veilImage = veil.gameObject.AddComponent<Image>();
		// The veil and flash Images are disabled until their components turn them on.
		veil.veilImage.enabled = false;
		Flash flash = New<Flash>("Flash");
		flash.sr = flash.gameObject.AddComponent<Image>();
		flash.sr.enabled = false;

		ChestAnim chest = New<ChestAnim>("Chest");
		chest.chest = Go("Chest", chest.transform).transform;
		chest.chestSR = chest.chest.gameObject.AddComponent<SpriteRenderer>();
		// The background starts inactive, with the front as its child, so the front is hidden with
		// it.
		chest.backgroundBackground = New<SpriteRenderer>("Background", chest.transform, false);
		SpriteRenderer front = New<SpriteRenderer>("Front", chest.backgroundBackground.transform);
		chest.backgroundFront = front;
		chest.backgroundFrontColor = new Color(1f, 0.9f, 0.6f, 1f);
		// The front colour is pushed into the front's material as "_Color" and also given to the
		// MeshColorSetter on the same object, so both hold the same warm yellow.
		front.material.SetColor("_Color", chest.backgroundFrontColor);
		MeshColorSetter colorSetter = front.gameObject.AddComponent<MeshColorSetter>();
		colorSetter.renderer = front;
		colorSetter.color = chest.backgroundFrontColor;

		// The editor's chef tool, pointed at two chef prefabs as it was left.
		ChefMerger merger = New<ChefMerger>("ChefMerger");
		// This relies on Character having added a ChefController to every chef prefab, and on
		// there being at least two.
		merger.stubChef = control.characterPrefabs[0].GetComponent<ChefController>();
		merger.target = control.characterPrefabs[1];
	}

	// ---------------------------------------------------------------- prefabs

	/// <summary>
	/// A character as the chef and client prefabs hold it: a shadow and a body whose children are
	/// the face, the fire, the skin layers, the arms and the lock.
	/// </summary>
	static ChefController Character(Transform root, int restaurant) {
		// The chef's index is its restaurant, not its number among chefs.
		ChefController chef = root.gameObject.AddComponent<ChefController>();
		chef.index = restaurant;
		// The shadow and the body are siblings under the root; every other part is under the body,
		// so it moves with the body.
		New<SpriteRenderer>("Shadow", root);
		SpriteRenderer body = New<SpriteRenderer>("Body", root);
		Transform b = body.transform;
		chef.skinBack = New<SpriteRenderer>("SkinBack", b);
		chef.skinBody = New<SpriteRenderer>("SkinBody", b);
		chef.skinFront = New<SpriteRenderer>("SkinFront", b);
		chef.skinBehindEyes = New<SpriteRenderer>("SkinBehindEyes", b);
		// Many names them Eye0, Eye1 and FireEye0..5.
		chef.normalEyes = Many<SpriteRenderer>("Eye", b, 2);
		chef.normalMouth = New<SpriteRenderer>("Mouth", b);
		chef.fireEyes = Many<SpriteRenderer>("FireEye", b, 6);
		// Two fire objects; fireSpeed 2 is the chef's only speed value set here.
		chef.fire = new[] { Go("Fire0", b), Go("Fire1", b) };
		chef.fireSpeed = 2f;
		Transform arms = Go("Arms", b).transform;
		chef.armsRend = Many<SpriteRenderer>("Arm", arms, 2);
		// The arm transforms are the arm renderers' own transforms, so each skin arm below is
		// parented to and moves with its arm.
		chef.arms = new[] { chef.armsRend[0].transform, chef.armsRend[1].transform };
		chef.skinArms = new[] { New<SpriteRenderer>("SkinArm", chef.arms[0]), New<SpriteRenderer>("SkinArm", chef.arms[1]) };
		chef.armIdlePosition = Go("ArmIdle", b).transform;
		// Idle rests at (0.5, 0). Up is at (0.6, 0.5), turned 45 degrees about z.
		chef.armIdlePosition.localPosition = new Vector3(0.5f, 0f, 0f);
		chef.armUpPosition = Go("ArmUp", b).transform;
		chef.armUpPosition.localPosition = new Vector3(0.6f, 0.5f, 0f);
		chef.armUpPosition.localRotation = Quaternion.Euler(0f, 0f, 45f);
		chef.lockRenderer = New<SpriteRenderer>("Lock", b);
		chef.notification = New<SpriteRenderer>("Notification", b);
		// These four renderers are the ones listed for the locked look: the body, both arms and
		// the skin body.
		chef.lockedRenderers = new[] { body, chef.armsRend[0], chef.armsRend[1], chef.skinBody };
		chef.kigurumiHide = new[] { chef.skinBehindEyes };
		// An empty array rather than null, so code that loops over the extra parts finds none.
		chef.extraParts = new CharacterPart[0];
		return chef;
	}

	static GameObject ScenarioPrefab(int index) {
		// Each scenario root is an engine prefab named by its restaurant index, and index is
		// stored on its controller.
		GameObject root = Engine.Prefab("Scenario " + index);
		ScenarioContoller scenario = root.AddComponent<ScenarioContoller>();
		scenario.index = index;
		scenario.burguerIngredientPrefabs = new GameObject[9];
		for (int i = 0; i < 9; i++) {
			// Each ingredient is its own prefab named after the scenario and the ingredient
			// number. Its sprite is IngredientArt[i], so ingredient 0 is the bun and ingredient 7
			// the patty.
			GameObject prefab = Engine.Prefab("Scenario " + index + " Ingredient " + i);
			Ingredient ingredient = prefab.AddComponent<Ingredient>();
			ingredient.spriteRenderer = prefab.AddComponent<SpriteRenderer>();
			ingredient.spriteRenderer.sprite = Art(IngredientArt[i]);
			// The base is the prefab's own transform, and the next pivot sits 0.2 above it.
			ingredient.baseTransform = prefab.transform;
			ingredient.nextPivot = Go("Next", prefab.transform).transform;
			ingredient.nextPivot.localPosition = new Vector3(0f, 0.2f, 0f);
			scenario.burguerIngredientPrefabs[i] = prefab;
		}
		// The extras are in the order nuggets, fries, muffin.
		scenario.extraSprites = new[] { Art("nuggets"), Art("fries"), Art("muffin") };
		scenario.creamSprite = Art("cream");
		scenario.bandeja = Go("Tray", root.transform);
		scenario.clientStart = Go("ClientStart", root.transform).transform;
		// Clients start at (-4, 1) and end at (0, 1), the same height, four units apart.
		scenario.clientStart.localPosition = new Vector3(-4f, 1f, 0f);
		scenario.clientEnd = Go("ClientEnd", root.transform).transform;
		scenario.clientEnd.localPosition = new Vector3(0f, 1f, 0f);
		// There is one client per chef slot, built as a full Character with this restaurant's
		// index. A ClientController on the same object points back at that ChefController.
		scenario.clients = new ClientController[GeneralStats.chefsPerRestaurant];
		for (int i = 0; i < scenario.clients.Length; i++) {
			ChefController character = Character(Go("Client" + i, root.transform).transform, index);
			scenario.clients[i] = character.gameObject.AddComponent<ClientController>();
			scenario.clients[i].character = character;
		}
		return root;
	}

	static GameObject ExitPopupPrefab() {
		// The exit popup is a prefab with plain, unlocalized question and answer texts.
		GameObject root = Engine.Prefab("ExitPopup");
		root.AddComponent<ExitPopup>();
		Txt("Question", root.transform).text = "Exit the game?";
		Txt("Yes", root.transform).text = "Yes";
		Txt("No", root.transform).text = "No";
		return root;
	}

	/// <summary>
	/// The consent dialog: its three answers call Legal as their buttons' On Click lists, then close it.
	/// </summary>
	static GameObject ConsentPrefab() {
		GameObject root = Engine.Prefab("Consent");
		// Each answer's first listener records the choice through Legal.
		Answer(root, "Yes", "I agree").onClick.AddListener(Legal.HitConsent);
		Answer(root, "No", "I do not agree").onClick.AddListener(Legal.HitNoConsent);
		Answer(root, "Minor", "I am under 16").onClick.AddListener(Legal.HitMinor);
		// Passing true includes inactive buttons. Because the Close listeners are added after the
		// Legal ones, each answer runs its Legal call first.
		foreach (Button answer in root.GetComponentsInChildren<Button>(true)) answer.onClick.AddListener(root.Close);
		return root;
	}

	static Button Answer(GameObject dialog, string name, string label) {
		// Each answer is a Button on a child of the dialog, with its label as a Text child.
		Button button = New<Button>(name, dialog.transform);
		Txt("Text", button.transform).text = label;
		return button;
	}

	/// <summary>
	/// Closes a dialog. As a listener on the prefab's root, Instantiate points it at the copy's root.
	/// </summary>
	public static void Close(this GameObject dialog) {
		// Unity's Destroy takes effect at the end of the current frame, so the remaining listeners
		// of the same click still run.
		GameObject.Destroy(dialog);
	}

	// ---------------------------------------------------------------- parts

	static CoinsController Coins(string name, Transform parent) {
		CoinsController coins = New<CoinsController>(name, parent);
		// The coin and gem texts each sit inside their own box.
		coins.coinsText = Txt("Coins", Go("CoinsBox", coins.transform).transform);
		coins.hardCoinsText = Txt("Gems", Go("GemsBox", coins.transform).transform);
		// Each icon is put next to its text inside the text's box. Index 0 is the coins icon and 1
		// the gems icon.
		coins.coinsTransform = new[] { Go("Icon", coins.coinsText.transform.parent).transform, Go("Icon", coins.hardCoinsText.transform.parent).transform };
		return coins;
	}

	static Shake Shake(string name, Transform parent) {
		Shake shake = New<Shake>(name, parent);
		// One topping renderer, named Topping0.
		shake.toppings = Many<SpriteRenderer>("Topping", shake.transform, 1);
		// Shakes are pictured by their colours (Shake.DoColor's order): 0 red, 1 blue, 2 yellow, 3 milk.
		string[] colours = { "red", "blue", "yellow", "red+blue", "red+yellow", "blue+yellow", "red+blue+yellow" };
		shake.normalShakeSprites = new Sprite[7];
		shake.milkShakeSprites = new Sprite[7];
		for (int i = 0; i < 7; i++) {
			shake.normalShakeSprites[i] = Art(colours[i] + " shake");
			shake.milkShakeSprites[i] = Art("milk+" + colours[i] + " shake");
		}
		shake.milkSprite = Art("milk shake");
		// Both syrup arrays get a sprite named "syrup", but Art makes a separate Sprite for each
		// call.
		shake.bottomSirupSprites = new[] { Art("syrup") };
		shake.topSirupSprites = new[] { Art("syrup") };
		shake.colorHelper = New<ColorHelper>("ColorHelp", shake.transform);
		return shake;
	}

	/// <summary>
	/// An ingredient button of the round: its image, button, the sprite shown on it, its lock and
	/// the tutorial's highlight group.
	/// </summary>
	static LimitGroup IngameButton(string name, Transform parent) {
		GameObject go = Go(name, parent);
		// The button's Image and Button sit on the root object, together with the LimitGroup.
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		// The "Sprite" and "Lock" children must keep these names, because IngameHud finds them by
		// name.
		Go("Sprite", go.transform).AddComponent<SpriteRenderer>();
		New<Image>("Lock", go.transform);
		LimitGroup limit = go.AddComponent<LimitGroup>();
		// The LimitGroup's top is an extra empty child named Top.
		limit.top = Go("Top", go.transform).transform;
		return limit;
	}

	/// <summary>
	/// An off/on switch of the options with its label: [0] shows while off, [1] while on.
	/// </summary>
	static GameObject[] Switch(string name, Transform parent, int label, System.Collections.Generic.List<LocalizedText> labels) {
		Transform row = Go(name, parent).transform;
		// The label is a localized child of the row, and its LocalizedText is added to the
		// caller's list.
		labels.Add(Loc("Label", row, "options_menu", label).GetComponent<LocalizedText>());
		// Both state objects start active; Off is at index 0 and On at index 1.
		GameObject[] states = { Go("Off", row), Go("On", row) };
		Txt("Text", states[0].transform).text = "off";
		Txt("Text", states[1].transform).text = "on";
		return states;
	}

	// The burger layers' pictures, by ingredient number.
	static readonly string[] IngredientArt = { "bun", "top bun", "egg", "cheese", "lettuce", "bacon", "tomato", "patty", "onion" };

	/// <summary>
	/// A picture of the game's art, named after what it shows.
	/// </summary>
	static Sprite Art(string name) {
		// Every call makes a new 1 by 1 RGB24 texture without mipmaps and a sprite covering its
		// single pixel with its pivot at the corner. Nothing is shared or cached, so the sprite's
		// name is all that tells one picture from another.
		Sprite sprite = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGB24, false), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
		sprite.name = name;
		return sprite;
	}

	// ---------------------------------------------------------------- objects

	static GameObject Go(string name, Transform parent = null, bool active = true) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			// Without a parent the object stays at the scene root.
			go.transform.SetParent(parent);
		}
		if (!active) {
			// The object is deactivated after parenting. Components that New adds afterwards to an
			// inactive object do not get Awake until it is activated.
			go.SetActive(false);
		}
		return go;
	}

	static T New<T>(string name, Transform parent = null, bool active = true) where T : Component {
		// The component is added after the active state is set, so components on objects built
		// inactive do not wake at build time.
		return Go(name, parent, active).AddComponent<T>();
	}

	static T[] Many<T>(string name, Transform parent, int count) where T : Component {
		T[] all = new T[count];
		for (int i = 0; i < count; i++) {
			// Children get numbered names from 0: for example "Hand0" and "Hand1" for a count of
			// 2.
			all[i] = New<T>(name + i, parent);
		}
		return all;
	}

	static RectTransform Rect(string name, Transform parent) {
		// Adding a RectTransform replaces the new object's plain Transform, so its transform
		// becomes this RectTransform.
		return New<RectTransform>(name, parent);
	}

	static Text Txt(string name, Transform parent) {
		// Text is a UI Graphic, so adding it also brings the RectTransform and CanvasRenderer it
		// requires.
		return New<Text>(name, parent);
	}

	/// <summary>
	/// A label whose text is entry id (from 1) of a localization category.
	/// </summary>
	static Text Loc(string name, Transform parent, string category, int id) {
		Text text = Txt(name, parent);
		// The label's LocalizedText is on the same object as the Text and is given the category
		// and entry id.
		LocalizedText localized = text.gameObject.AddComponent<LocalizedText>();
		localized.index = category;
		localized.id = id;
		return text;
	}
}
