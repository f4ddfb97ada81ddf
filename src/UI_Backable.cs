using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Android back-key stack. Screens register when they open; the back key goes to the topmost one
/// still live: it is dropped when its DoBack reports the back as handled and kept when not.
/// Destroyed entries are dropped and hidden ones skipped, so a screen closed by its own button
/// does not take the next back press.
/// </summary>
public class UI_Backable : MonoBehaviour {

	static List<UI_Backable> stack = new List<UI_Backable>();

	public static void Register(UI_Backable _backable) {
		stack.Add(_backable);
	}

	public static void PerformBack() {
		for (int i = stack.Count - 1; i >= 0; i--) {
			if (stack[i] == null) {
				stack.RemoveAt(i);
			} else if (stack[i].isActiveAndEnabled) {
				// DoBack may register new screens; they are added above i, so i still points at
				// this entry afterwards.
				if (stack[i].DoBack()) {
					stack.RemoveAt(i);
				}
				return;
			}
		}
	}

	/// <summary>
	/// Returns true when the back press closed this screen.
	/// </summary>
	public virtual bool DoBack() {
		return false;
	}
}
