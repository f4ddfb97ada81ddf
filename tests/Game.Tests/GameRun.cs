using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The game started as the player starts it: a fresh engine and its own data folder (or a given
/// one), the scenes of Scenes.cs, "init" loaded; by default it runs until the main menu is up.
/// </summary>
public sealed class GameRun : IDisposable {

	public readonly string Data;
	readonly bool ownData;

	public GameRun(string data = null, bool toMenu = true) {
		Fresh.Statics(typeof(Engine).Assembly, typeof(GameControl).Assembly, typeof(Scenes).Assembly);
		ownData = data == null;
		Data = data ?? Path.Combine(Path.GetTempPath(), "kitchen-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
		Application.persistentDataPath = Data;
		Scenes.Register();
		Engine.Do(() => SceneManager.LoadScene("init"));
		if (toMenu) {
			UntilInput();
		}
	}

	/// <summary>Whether the game takes input (its event system is on).</summary>
	public static bool InputOn {
		get { return EventSystem.current != null && EventSystem.current.isActiveAndEnabled; }
	}

	/// <summary>Runs frames until the game takes input (at most ten seconds), then one more second
	/// for the menu's intro.</summary>
	public void UntilInput() {
		for (int i = 0; i < 600 && !InputOn; i++) {
			Engine.Frame();
		}
		Engine.Run(1f);
	}

	/// <summary>Calls a handler as the player's press does: on the game's thread, then one frame.</summary>
	public void Press(Action handler) {
		Engine.Do(handler);
		Engine.Frame();
	}

	/// <summary>
	/// The first (tutorial) round through the cooking handlers: Play (unless started), its four lesson orders
	/// (the clock stands still while one is shown), then <see cref="EndRound"/>. With fewer orders the round
	/// is left open after them.
	/// </summary>
	public void PlayFirstRound(bool toMenu = true, bool started = false, int orders = 4) {
		if (!started) {
			Press(() => GameControl.instance.PlayButton());
		}
		// Each order's taps: ingredients by number, e an extra, c a colour.
		string[] lessons = { "071", "e", "c", "071ec" };
		for (int order = 0; order < orders; order++) {
			Engine.Run(3f);
			foreach (char tap in lessons[order]) {
				Press(() => {
					if (tap == 'e') Cooking.instance.Extra(1);
					else if (tap == 'c') Cooking.instance.Color(0);
					else Cooking.instance.ChooseIngredient(tap - '0');
				});
			}
		}
		if (orders == 4) {
			EndRound(toMenu);
		}
	}

	/// <summary>A round left to run past closing time; then, to the menu, the results, the clients panel and
	/// its continue button.</summary>
	public void EndRound(bool toMenu = true) {
		for (int i = 0; i < 12000 && GameControl.instance.status == GameControl.GameStatus.playing; i++) {
			Engine.Frame();
		}
		if (toMenu) {
			Engine.Run(3f);
			Press(() => GameControl.instance.ExitGameOver());
			Engine.Run(10f);
			Press(() => ClienchefsGameOverController.instance.Back());
			Engine.Run(3f);
		}
	}

	/// <summary>One of the player's typed commands.</summary>
	public void Type(string command) {
		Program.Run(command);
	}

	/// <summary>What the game sends to standard error (the stand-ins' lines) while it runs.</summary>
	public static string Printed(Action during) {
		TextWriter err = Console.Error;
		StringWriter printed = new StringWriter();
		Console.SetError(printed);
		try {
			during();
		} finally {
			Console.SetError(err);
		}
		return printed.ToString();
	}

	/// <summary>What the player's show prints: "path: text" of every active Text.</summary>
	public List<string> Texts() {
		return Program.Texts();
	}

	/// <summary>The device's saved prefs as the data folder holds them (prefs.json).</summary>
	public string SavedPrefs() {
		return File.ReadAllText(Path.Combine(Data, "prefs.json"));
	}

	public void Dispose() {
		if (ownData) {
			Directory.Delete(Data, true);
		}
	}
}
