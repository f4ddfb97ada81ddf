/*
 * Helpers for a per-frame cached clock, elapsed-time formatting, powers of two and outlined IMGUI
 * debug text.
 */
using System;
using UnityEngine;

namespace Belnoren {
	public static class Tools {

		static int nowSeconds_tick;
		static long nowSeconds_cache;
		public static long NowSeconds() {
			var t = Time.frameCount;
			// Recomputes at most once per frame; later calls in the same frame reuse the cached
			// value. DateTime.Now minus the epoch gives seconds on the local clock, not UTC.
			if (t != nowSeconds_tick) {
				var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
				nowSeconds_cache = (long)(DateTime.Now - epoch).TotalSeconds;
				nowSeconds_tick = t;
			}
			return nowSeconds_cache;
		}

		public static long NowDays() {
			var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			var now = DateTime.Now - epoch;
			return (long)now.TotalDays;
		}

		static GUIStyle debugTextStyle;

		/// <summary>
		/// For example, 3725 gives 1 hour, 125 left, 2 minutes and 5 seconds, so "01:02:05"; a zero
		/// field is dropped only when its flag is false.
		/// </summary>
		public static string SecondsToText(int _seconds, bool _hours = true, bool _minutes = true) {
			string text = string.Empty;
			int hours = _seconds / 3600;
			_seconds -= hours * 60 * 60;
			int minutes = _seconds / 60;
			_seconds -= minutes * 60;
			if (hours > 0 || _hours) {
				text += hours.ToString("00") + ":";
			}
			if (minutes > 0 || _minutes) {
				text += minutes.ToString("00") + ":";
			}
			text += _seconds.ToString("00");
			return text;
		}

		public static int Power2(int _power) {
			// C# uses only the low five bits of the shift count.
			return 1 << _power;
		}

		public static void DebugText(string _text, int _x, int _y, int _size = 20) {
			DebugText(_text, _x, _y, Color.white, _size);
		}

		public static void DebugText(string _text, int _x, int _y, Color _color, int _size = 20) {
			if (debugTextStyle == null) {
				debugTextStyle = new GUIStyle(GUI.skin.label);
			}
			// Font size scales with screen height against an 800 pixel base, so 20 at 1600 pixels
			// becomes 40.
			debugTextStyle.fontSize = Mathf.CeilToInt(_size * (Screen.height / 800f));
			GUI.color = Color.black;

			// Four black copies offset by one pixel form an outline behind the coloured text;
			// these GUI calls belong in OnGUI.
			GUI.Label(new Rect(_x - 1, _y, Screen.width, Screen.height), _text, debugTextStyle);
			GUI.Label(new Rect(_x + 1, _y, Screen.width, Screen.height), _text, debugTextStyle);
			GUI.Label(new Rect(_x, _y - 1, Screen.width, Screen.height), _text, debugTextStyle);
			GUI.Label(new Rect(_x, _y + 1, Screen.width, Screen.height), _text, debugTextStyle);
			GUI.color = _color;
			GUI.Label(new Rect(_x, _y, Screen.width, Screen.height), _text, debugTextStyle);
			GUI.color = Color.white;

		}

	}

}
