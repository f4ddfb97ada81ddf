// The start: does the Unity player's part. It keeps the data folder, builds the scenes, runs the
// frame loop and turns typed lines into the input a person would give the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {

	public static void Main() {
		string data = Environment.GetEnvironmentVariable("KITCHEN_DATA");
		if (string.IsNullOrEmpty(data)) {
			data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".kitchen-game");
		}
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		// The device's screen, as WIDTHxHEIGHT (1080x1920 without it).
		string screen = Environment.GetEnvironmentVariable("KITCHEN_SCREEN");
		if (!string.IsNullOrEmpty(screen)) {
			string[] size = screen.Split('x');
			Screen.SetResolution(int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture), true);
		}

		Scenes.Register();
		Engine.Do(() => SceneManager.LoadScene("init"));
		Engine.Frame();

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == "quit") {
				break;
			}
			if (line.Length > 0) {
				Run(line);
			}
		}
	}

	/// <summary>
	/// One typed command. Whatever goes wrong is one line on the output; the game goes on.
	/// </summary>
	public static void Run(string line) {
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? line.Substring(line.IndexOf(words[1], words[0].Length, StringComparison.Ordinal)) : "";
		try {
			if (words[0] == "press" || words[0] == "type" && words[1] != "GUI" || words[0] == "drag" || words[0] == "click") {
				// Buttons, fields and the menu's swipes answer only while the game's event
				// system is on (it is off until the intro ends, and while animations block input).
				if (EventSystem.current == null || !EventSystem.current.isActiveAndEnabled) {
					Console.WriteLine("input is off: " + line);
					return;
				}
			}
			switch (words[0]) {
				case "wait":
					Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "press":
					Press(words[1], words.Skip(2).ToArray());
					break;
				case "type":
					if (words[1] == "GUI") {
						Engine.TypeGui(rest.Substring(words[1].Length).Trim());
					} else {
						Type(words[1], rest.Substring(words[1].Length).Trim());
					}
					break;
				case "tap":
					// The click is answered in the first frame's OnGUI and drawn in the second.
					Engine.Tap(rest);
					Engine.Frame();
					Engine.Frame();
					break;
				case "key":
					Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
					Engine.Frame();
					Engine.Frame();
					break;
				case "drag":
					Drag(words[1], Point(words, 2), Point(words, 4));
					break;
				case "click":
					Click(words[1], Point(words, 2));
					break;
				case "focus":
					if (words[1] != "on" && words[1] != "off") {
						throw new ArgumentException("focus on or focus off");
					}
					Engine.Focus(words[1] == "on");
					Engine.Frame();
					break;
				case "serve":
					Engine.Serve(words[1], rest.Substring(words[1].Length).Trim());
					break;
				case "show":
					foreach (string text in Texts()) {
						Console.WriteLine(text);
					}
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is OverflowException) {
			Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
		}
	}

	static Vector2 Point(string[] words, int i) {
		return new Vector2(float.Parse(words[i], CultureInfo.InvariantCulture), float.Parse(words[i + 1], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Calls a public method of the scene's component, or a public static method of a class, as a
	/// button wired to it would, then runs one frame.
	/// </summary>
	static void Press(string target, string[] args) {
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		Component receiver = Pick(typeName);
		System.Type type = receiver != null ? receiver.GetType() : GameType(typeName.Split('#')[0]);
		if (type == null) {
			Console.WriteLine("no component or class " + typeName);
			return;
		}
		if (receiver != null && !receiver.gameObject.activeInHierarchy) {
			Console.WriteLine(typeName + " is not on screen");
			return;
		}
		BindingFlags flags = BindingFlags.Public | BindingFlags.Static | (receiver != null ? BindingFlags.Instance : 0);
		MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
		if (method == null) {
			Console.WriteLine("no method " + methodName + " with " + args.Length + " arguments on " + typeName);
			return;
		}
		ParameterInfo[] parameters = method.GetParameters();
		object[] values = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++) {
			values[i] = i < args.Length ? Value(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
		}
		Engine.Do(() => method.Invoke(method.IsStatic ? null : receiver, values));
		Engine.Frame();
	}

	static object Value(string text, System.Type type) {
		if (type.IsEnum) {
			return Enum.Parse(type, text, true);
		}
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static System.Type GameType(string name) {
		return typeof(GameControl).Assembly.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && t.IsPublic);
	}

	/// <summary>
	/// The scene's component of that class; "Class#N" picks the N-th one on screen (from 0), as when
	/// several tiles or slots share a class.
	/// </summary>
	static Component Pick(string name) {
		string[] parts = name.Split('#');
		if (parts.Length == 1) {
			return Engine.Find(name);
		}
		return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>())
			.Where(c => c.GetType().Name == parts[0]).ElementAtOrDefault(int.Parse(parts[1], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// The scene's component of that class, if its object is active.
	/// </summary>
	static Component OnScreen(string typeName) {
		Component component = Pick(typeName);
		return component != null && component.gameObject.activeInHierarchy ? component : null;
	}

	/// <summary>
	/// Puts text into the InputField that the component's field names.
	/// </summary>
	static void Type(string target, string text) {
		int dot = target.LastIndexOf('.');
		Component component = OnScreen(target.Substring(0, dot));
		FieldInfo field = component?.GetType().GetField(target.Substring(dot + 1));
		if (field == null || field.FieldType != typeof(InputField)) {
			Console.WriteLine("no input field " + target);
			return;
		}
		Engine.Do(() => ((InputField)field.GetValue(component)).text = text);
	}

	/// <summary>
	/// A drag from one screen point to another, sent as the EventSystem sends it.
	/// </summary>
	static void Drag(string target, Vector2 from, Vector2 to) {
		Component component = OnScreen(target);
		if (!(component is IDragHandler)) {
			Console.WriteLine("no drag handler " + target);
			return;
		}
		Engine.Do(() => {
			PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = from };
			(component as IBeginDragHandler)?.OnBeginDrag(data);
			data.delta = to - from;
			data.position = to;
			((IDragHandler)component).OnDrag(data);
		});
		Engine.Frame();
		Engine.Do(() => (component as IEndDragHandler)?.OnEndDrag(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = to }));
		Engine.Frame();
	}

	static void Click(string target, Vector2 at) {
		Component component = OnScreen(target);
		if (!(component is IPointerClickHandler)) {
			Console.WriteLine("no click handler " + target);
			return;
		}
		Engine.Do(() => ((IPointerClickHandler)component).OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = at }));
		Engine.Frame();
	}

	/// <summary>
	/// What show prints: every active Text with something in it, after its object's path, then the
	/// buttons the debug menu drew in the last frame; then, in a round, the name of each picture the
	/// client's order shows.
	/// </summary>
	public static List<string> Texts() {
		var texts = new List<string>();
		foreach (GameObject go in Engine.SceneObjects().ToList()) {
			Text text = go.GetComponent<Text>();
			if (text != null && text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)) {
				texts.Add(PathOf(go.transform) + ": " + text.text.Replace("\n", " "));
			}
		}
		foreach (string label in Engine.GuiLabels) {
			texts.Add("GUI: " + label);
		}
		Transform order = GameControl.instance != null ? GameControl.instance.interfaceOrderObject : null;
		foreach (GameObject go in order != null && order.gameObject.activeInHierarchy ? Engine.SceneObjects(order.gameObject).ToList() : new List<GameObject>()) {
			SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
			Image image = go.GetComponent<Image>();
			Sprite art = renderer != null && renderer.enabled ? renderer.sprite : image != null && image.isActiveAndEnabled ? image.sprite : null;
			if (go.activeInHierarchy && art != null && !string.IsNullOrEmpty(art.name)) {
				texts.Add(PathOf(go.transform) + ": " + art.name);
			}
		}
		return texts;
	}


	static string PathOf(Transform t) {
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
