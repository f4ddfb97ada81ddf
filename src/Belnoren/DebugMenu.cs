/*
 * Runs an in-game debug overlay drawn with Unity's immediate-mode GUI. A static menu holds a list
 * of sections, each a DebugSection subclass that draws its own page and reacts to lifecycle calls.
 * Initiate must run first because it builds the section list and the stored switches; Start and
 * TickOpen both call it, and it does its work once. Every tenth TickOpen call toggles a stored
 * active flag. While that flag is set, OnGUI shows a "+" button that opens a tab bar of enabled
 * sections with the current one drawn below. A numeric prompt started by StartNumberWindow
 * replaces the menu until it is confirmed or cancelled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belnoren {

public class DebugMenu : MonoBehaviour {

	private const string build = "2018_12_05_03";

	public const bool debug = true;

	/// <summary>
	/// Filled once by Initiate. Positions in this list are what currentSection and the tab bar use,
	/// so a new section is added there.
	/// </summary>
	public static List<DebugSection> sections;

	static PrefBool debugActive;
	public static PrefBool debugEnabledAll;
	static ServerBool generalSwitch;
	static bool initiated;
	static bool onNumberWindow;
	static int numberWindowMax = 1;
	static int numberWindowMin;
	static System.Action<int> numberWindowAction;
	public static bool active {
		get {
			return debugActive.content;
		}
	}
	/// <summary>
	/// -1 means no section has been chosen yet. The first time the open menu is drawn, OnGUI turns
	/// it into 0 and calls Enter on that section.
	/// </summary>
	static int currentSection = -1;
	/// <summary>
	/// The prompt's text is kept as a string so partial input survives between frames. It is parsed
	/// only when OK is pressed.
	/// </summary>
	static string currentWindowNumber = "0";

	/// <summary>
	/// Opens a numeric prompt that takes over the overlay. A request with _min above _max or with
	/// no callback is ignored without feedback. A valid request replaces any prompt already open.
	/// </summary>
	public static void StartNumberWindow (int _min, int _max, int _current, System.Action<int> _onEnd) {
		if (_min > _max || _onEnd == null) {
			return;
		}

		onNumberWindow = true;
		numberWindowMax = _max;
		numberWindowMin = _min;
		currentWindowNumber = _current.ToString ();
		numberWindowAction = _onEnd;
	}

	/// <summary>
	/// True only when the server switch is on and either the all-sections pref or at least one
	/// section's own pref is set. With nothing enabled, the overlay draws nothing and sections get
	/// no Update.
	/// </summary>
	private static bool debugEnabled {
		get {
			if (debugEnabledAll.content) {
				return generalSwitch.content;
			} else {
				for (int index = 0; index < sections.Count; index++) {
					if (sections [index].sectionEnabled.content) {
						return generalSwitch.content;
					}
				}
				return false;
			}
		}
	}

	/// <summary>
	/// Counts TickOpen calls while debugging is enabled and is reset to zero on every tenth.
	/// </summary>
	static int openTaps;
	static EventSystem eventSystem;
	/// <summary>
	/// Index of the page of section tabs now shown, advanced by the "&gt;" button.
	/// </summary>
	static int page;

	/// <summary>
	/// Whether the full menu is open, as opposed to only the "+" button.
	/// </summary>
	public static bool showing;
	public static void Initiate () {

		// Repeated calls from Start and TickOpen keep the first list and prefs.
		if (!initiated) {

			sections = new List<DebugSection> (32);

			// Herein, build your sections and add them
			sections.Add (new DebugMenu_Data ());
			sections.Add (new DebugMenu_Kitchen ());

			debugEnabledAll = new PrefBool ("belnoren_debugmenu_enabledAll", Pref.MergeType.Local, false);
			debugActive = new PrefBool ("belnoren_debugmenu_active", Pref.MergeType.Local, false);
			generalSwitch = ServerConfigs.GetVar ("belnoren_debugmenu_generalSwitch", true);
			eventSystem = EventSystem.current;
			initiated = true;
		}
	}

	/// <summary>
	/// Every tenth call flips the stored active flag. If the flag turns off, the menu closes. The
	/// event system is then set to the opposite of showing, so UI input is blocked only while the
	/// menu is open.
	/// </summary>
	public static void TickOpen () {
		if (!initiated) {
			Initiate ();
		}
		if (debugEnabled) {
			openTaps++;
			if (openTaps >= 10) {
				debugActive.SetValue( !debugActive.content);
				showing = showing && debugActive.content;
				if (eventSystem == null) {
					eventSystem = EventSystem.current;
				}
				eventSystem.enabled = !showing;
				openTaps = 0;
			}
		}
	}
	public void Start () {
		Initiate ();
	}
	/// <summary>
	/// Ticks each enabled section every frame with unscaled time, so sections keep running when the
	/// time scale is zero, and tells each one whether it is the selected tab.
	/// </summary>
	public void Update () {
		if (initiated && debugEnabled) {
			for (int index = 0; index < sections.Count; index++) {
				if (debugEnabledAll.content || sections [index].sectionEnabled.content) {
					sections [index].Update (Time.unscaledDeltaTime, index == currentSection);
				}
			}
		}
	}
	void OnGUI () {
		if (initiated && debugEnabled && active) {
			if (onNumberWindow) {
				OnNumberWindow ();
			} else {
				if (showing == false) {
					// In the closed state only a square "+" button a tenth of the screen width
					// wide is drawn, at the left edge near mid-height. Opening the menu disables
					// the event system so taps don't reach the game UI, and calls Show on the last
					// selected section.
					if (GUI.Button (new Rect (0, Screen.height * 0.45f, Screen.width * 0.1f, Screen.width * 0.1f), "+")) {
						showing = true;
						if (eventSystem == null) {
							eventSystem = EventSystem.current;
						}
						eventSystem.enabled = false;
						if (currentSection >= 0) {
							sections [currentSection].Show ();
						}
					}
				} else {
					//Actual debug menu begins
					if (GUI.Button (new Rect (0, 0, Screen.width * 0.5f, Screen.height * 0.05f), "Build: " + build)) {
					}
					if (GUI.Button (new Rect (Screen.width * 0.5f, 0, Screen.width * 0.5f, Screen.height * 0.05f), "CLOSE")) {
						showing = false;
						eventSystem.enabled = true;
						sections [currentSection].Hide ();
					}
					int sectionCount = 0;
					foreach (DebugSection section in sections) {
						if (debugEnabledAll.content || section.sectionEnabled.content) {
							sectionCount++;
						}
					}
					// There are 9 tab slots in landscape-left and 5 otherwise, and one slot is
					// kept for ">" when enabled sections outnumber the slots. For example,
					// portrait with 7 enabled sections gives itemCount 4 and tabs a fifth of the
					// screen wide. Pages then cycle modulo 7/4+1 = 2: page 0 shows enabled
					// sections 0 to 3 and page 1 shows sections 4 to 6.
					int maxPerPage = Screen.orientation == ScreenOrientation.LandscapeLeft ? 9 : 5;
					bool hasNext = maxPerPage < sectionCount;
					int itemCount = maxPerPage == sectionCount ? maxPerPage : Mathf.Min (maxPerPage - 1, sectionCount);

					int width = Screen.width / maxPerPage;
					int previousSection = currentSection;
					int n = 0, counted = 0;
					// Skips the enabled sections that belong to earlier pages, then draws at most
					// itemCount tabs, with the selected one in yellow.
					for (int index = 0; index < sections.Count && n < itemCount; index++) {
						if (debugEnabledAll.content || sections [index].sectionEnabled.content) {
							if (counted >= page * itemCount) {
								GUI.color = (currentSection == index) ? Color.yellow : Color.white;
								if (GUI.Button (new Rect (width * n, Screen.height * 0.05f, width, Screen.height * 0.05f), sections [index].title)) {
									currentSection = index;
								}
								GUI.color = Color.white;
								n++;
							}
							counted++;
						}
					}
					if (hasNext && GUI.Button (new Rect (Screen.width - width, Screen.height * 0.05f, width, Screen.height * 0.05f), ">")) {
						//go to next page of sections
						page = (page + 1) % (sectionCount / itemCount + 1);
					}
					// On the first draw after opening with no selection, section 0 is picked and
					// entered.
					if (previousSection < 0) {
						previousSection = 0;
						currentSection = 0;
						sections [0].Enter ();
					}
					// On a tab change the new section is entered before the old one is exited.
					if (previousSection != currentSection) {
						sections [currentSection].Enter ();
						sections [previousSection].Exit ();
					}
					if (debugEnabledAll.content || sections [currentSection].sectionEnabled.content) {
						// Section content starts at 12.5% of the screen height, below the two 5%
						// rows used by the header and the tabs.
						sections [currentSection].Draw (Screen.height * 0.125f);
					}
				}
			}
		}
	}
	private static void OnNumberWindow () {
		// The prompt's field and its OK and Cancel buttons sit across the middle half of the
		// screen.
		currentWindowNumber = GUI.TextField (new Rect (Screen.width * 0.25f, Screen.height * 0.4f, Screen.width * 0.5f, Screen.height * 0.1f), currentWindowNumber);
		if (GUI.Button (new Rect (new Rect (Screen.width * 0.25f, Screen.height * 0.5f, Screen.width * 0.25f, Screen.height * 0.1f)), "OK", DebugSection.GetDefaultStyle())) {
			int selectedNumber = 0;
			// The callback runs only when the text parses as an int within the prompt's minimum
			// and maximum. Otherwise the prompt stays open, and Cancel closes it without calling back.
			if (int.TryParse (currentWindowNumber, out selectedNumber) && selectedNumber >= numberWindowMin && selectedNumber <= numberWindowMax) {
				onNumberWindow = false;
				numberWindowAction.Invoke (selectedNumber);
			}
		}
		if (GUI.Button (new Rect (new Rect (Screen.width * 0.5f, Screen.height * 0.5f, Screen.width * 0.25f, Screen.height * 0.1f)), "Cancel", DebugSection.GetDefaultStyle ())) {
			onNumberWindow = false;
		}
	}
}

/// <summary>
/// Base class for menu pages: subclasses override the empty hooks below. Each instance stores its
/// own enabled switch under a pref key built from id, so ids must differ between sections.
/// </summary>
public class DebugSection {
	public static GUIStyle style = new GUIStyle ("box");

	public string title;
	public string id;
	public PrefBool sectionEnabled;

	public DebugSection (string _title, string _id) {
		title = _title;
		id = _id;
		sectionEnabled = new PrefBool ("belnoren_debugmenu_sectionEnabled_" + id, Pref.MergeType.Local, false);
	}

	public virtual void Draw (float _y = 0, float _x = 0) {
		// Override this
		// Draw the debug content
	}
	public virtual void Enter () {
		// Override this
		// On enter section, it will be called. Use this to bring a canvas to life.
	} 
	public virtual void Exit () {
		// Override this
		// On leave section, it will be called. Use this to put a canvas to sleep.
	}
	public virtual void Show () {
		// Override this
		// When the debug menu is opened, this will be called regardless of current section
	}
	public virtual void Hide () {
		// Override this
		// When the debug menu is closed, this will be called regardless of current section
	}

	public virtual void Update (float _deltaTime, bool _active) {
		// Override this
		// Update cycle tick
		// The bool _active denotes if this is the active section or not
	}

	/// <summary>
	/// Lays buttons out left to right and wraps rows by advancing the caller's _x and _y. On the
	/// data page, a two-thirds-wide button plus a third-wide one brings _x to 1.00002 of the screen
	/// width. That passes Screen.width - 1, so the next button starts a new row at x 0.
	/// </summary>
	static public bool Button (ref float _x, ref float _y, float _width, float _height, string _content) {
		Rect area = new Rect (_x, _y, _width, _height);
		//we increase _x so the next button does not overlap
		_x += _width;
		//if _x is too big we break row
		if (_x >= Screen.width - 1) {
			_y += _height;
			_x = 0;
		}
		GetDefaultStyle ();
		return GUI.Button (area, _content, style);
	}

	/// <summary>
	/// The font size grows in steps of 12 for every 614 pixels of screen height, rounded. A
	/// 1080-pixel screen gives round(1.76) = 2, so 24; below 307 pixels it rounds to 0. It reads
	/// GUI.skin, so it must be called from OnGUI code.
	/// </summary>
	public static GUIStyle GetDefaultStyle () {
		style = GUI.skin.button;
		style.fontSize = Mathf.RoundToInt(Screen.height/614f) * 12;
		return style;
	}
}

/// <summary>
/// A data page that shows the time to the next sync, with buttons to sync or to erase local data,
/// cloud data or both; each erase needs repeated taps.
/// </summary>
public class DebugMenu_Data : DebugSection {
	public DebugMenu_Data () : base ("DATA", "data") { }

	/// <summary>
	/// Confirmation taps left for each erase button, reset to maxTaps whenever the page is entered.
	/// </summary>
	int sureLocal;
	int sureCloud;
	int sureAll;
	const int maxTaps = 3;

	public override void Enter () {
		sureLocal = maxTaps;
		sureCloud = maxTaps;
		sureAll = maxTaps;
	}

	public override void Draw (float _y = 0, float _x = 0) {
		float x = _x;
		float y = _y;
		float width = Screen.width * 0.33334f;
		float height = Screen.height * 0.1f;

		// Seconds left of a 900-second interval that runs from Octahedron.lastTime, rounded up for
		// the label. The value goes negative once the interval has passed.
		float nextSync = 900f - (Octahedron.realtimeSinceStartup - Octahedron.lastTime);
		
		if (DebugSection.Button (ref x, ref y, width * 2, height, "Next sync: " + Tools.SecondsToText(Mathf.CeilToInt(nextSync), true, true) + "\nAllowed: " + Octahedron.allowed + " Delayed: " + (Octahedron.delayedResult != null) + "\nSYNC NOW")) {
			Octahedron.Check (true);
		}

		// Unlike SYNC NOW, this raises the stored save count before checking.
		if (DebugSection.Button (ref x, ref y, width, height, "FORCE SYNC")) {
			SaveCentral.saveCount.SetValue (SaveCentral.saveCount.content + 1);
			Octahedron.Check (true);
		}

		// Each tap counts down, and the label shows "? " plus one more than the counter, so taps
		// read ?3, ?2 and ?1. The fourth tap, with the counter at 0, deletes all PlayerPrefs and
		// quits.
		if (DebugSection.Button (ref x, ref y, width, height, "ERASE LOCAL" + (sureLocal < maxTaps ? "? " + (sureLocal + 1) : ""))) {
			if (sureLocal == 0) {
				PlayerPrefs.DeleteAll ();
				Quit ();
			}
			sureLocal--;
		}

		// Uses the same countdown, but after erasing the cloud data the counter goes back to
		// maxTaps and the app keeps running.
		if (DebugSection.Button (ref x, ref y, width, height, "ERASE CLOUD" + (sureCloud < maxTaps ? "? " + (sureCloud + 1) : ""))) {
			if (sureCloud == 0) {
				Octahedron.Erase (null);
				sureCloud = maxTaps;
			} else {
				sureCloud--;
			}
		}

		// Local prefs are deleted and the app quits only inside the callback given to
		// Octahedron.Erase, after the cloud erase.
		if (DebugSection.Button (ref x, ref y, width, height, "ERASE ALL" + (sureAll < maxTaps ? "? " + (sureAll + 1) : ""))) {
			if (sureAll == 0) {
				Octahedron.Erase (() => {
					PlayerPrefs.DeleteAll ();
					Quit ();
				});
			}
			sureAll--;
		}
	}

	public static void Quit () {
		Application.Quit ();
	}

	static System.Action im;
}
}
