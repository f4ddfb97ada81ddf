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

	/// <summary>One of the player's typed commands.</summary>
	public void Type(string command) {
		Program.Run(command);
	}

	/// <summary>What the player's show prints: "path: text" of every active Text.</summary>
	public List<string> Texts() {
		return Program.Texts();
	}

	public void Dispose() {
		if (ownData) {
			Directory.Delete(Data, true);
		}
	}
}
