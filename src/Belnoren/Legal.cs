/*
 * Tracks the player's legal answer (minor, consent or refusal) in local preferences, exposes
 * whether consent is in effect, and reports each answer as a request to a stats endpoint.
 * Initialize lazily creates the shared preference fields, and the other entry points call it
 * before reading them. The three Hit methods store an answer, notify registered listeners only
 * when the effective consent flips, then send either a first-answer hit or a transition hit.
 * RefreshConsent fetches a remote text whose value can switch the consent requirement off.
 */
using System;
using UnityEngine;

namespace Belnoren {
	public static class Legal {

		private enum LegalState { yes, no, min };
		/// <summary>
		/// The minor flag wins over the consent flag, so a minor reads as min even if consent was
		/// stored earlier.
		/// </summary>
		private static LegalState state {
			get {
				if (minor.content)
					return LegalState.min;
				return consent.content ? LegalState.yes : LegalState.no;
			}
		}

		private static PrefBool minor;
		private static PrefBool consent;
		private static PrefBool askedFirst;
		private static Action onChangedConsent;

		public static bool consented {
			get {
				Initialize();
				// A hidden requirement counts as consent; otherwise the player must be non-minor
				// and have consented.
				return hideConsent || !minor.content && consent.content;
			}
		}

		public const string defaultConsentText = "n";
		public static PrefString consentText = null;
		public static bool hideConsent {
			get {
				// Reads consentText without calling Initialize, so Initialize must have run before
				// this getter is used.
				return consentText.content == "N" || consentText.content == "n";
			}
		}

		private const float timeOut = 3f;
		public static bool read = false;
		private static bool reading = false;
		public const string checkConsent = "https://functions.example/activeG_ANDROID";
		private const string stats_base = "https://functions.example/g_android_";

		public static bool Initialize() {

			if (minor == null) {
				minor = new PrefBool("legal_minor", Pref.MergeType.Local, false, false);
				consent = new PrefBool("legal_consent", Pref.MergeType.Local, false, false);
				askedFirst = new PrefBool("legal_asked", Pref.MergeType.Local, false, true);
				consentText = new PrefString("legal_text", Pref.MergeType.Local, defaultConsentText, true, string.Empty);
			}
			// Returns whether the player has answered before, so callers can decide whether to
			// ask.
			return askedFirst.content;
		}

		public static void Register(Action _onChangedConsent) {
			onChangedConsent += _onChangedConsent;
		}

		public static void Forget(Action _onChangedConsent) {
			onChangedConsent -= _onChangedConsent;
		}

		public static void HitMinor() {
			// State and consent are captured before writing, so listeners fire only on a real
			// change and the transition can be reported.
			var wasState = state;
			var wasConsented = consented;
			minor.SetValue(true, false);
			if (onChangedConsent != null && consented != wasConsented)
				onChangedConsent();
			// The first answer sends the plain state and marks the player as asked; later answers
			// send the old-to-new transition.
			if (!askedFirst.content) {
				SendBase(state);
				askedFirst.SetValue(true, false);
			} else {
				SendChange(wasState, state);
			}
		}

		public static void HitNoConsent() {
			var wasState = state;
			var wasConsented = consented;
			minor.SetValue(false, false);
			consent.SetValue(false, false);
			if (onChangedConsent != null && consented != wasConsented)
				onChangedConsent();
			if (!askedFirst.content) {
				SendBase(state);
				askedFirst.SetValue(true, false);
			} else {
				SendChange(wasState, state);
			}
		}

		public static void HitConsent() {
			var wasState = state;
			var wasConsented = consented;
			minor.SetValue(false, false);
			consent.SetValue(true, false);
			if (onChangedConsent != null && consented != wasConsented)
				onChangedConsent();
			if (!askedFirst.content) {
				SendBase(state);
				askedFirst.SetValue(true, false);
			} else {
				SendChange(wasState, state);
			}
		}

		public static void RefreshConsent(Action _callback = null, GameObject _caller = null) {
			Initialize();
			// read stays true once a text has arrived, and reading blocks overlapping requests, so
			// at most one fetch runs at a time.
			if (!read && !reading) {
				reading = true;
				Beacon.ReadFirebaseWS(checkConsent,
					(string text) => {
						read = true;
						consentText.SetValue(text, false);
					},
					(bool success) => {
						reading = false;
						// The callback runs only while the caller still exists; Unity compares a
						// destroyed object as null.
						if (_caller != null && _callback != null)
							_callback();
					}, timeOut);
			}
		}

		private static void SendBase(LegalState _state) {
			Initialize();
			// Google cloud
			string pathG = stats_base;
			pathG += LegalStateToString(_state);
			Beacon.ReadFirebaseWS(pathG,
				(string text) => { },
				(bool success) => {
					string g_total = stats_base + "total";
					Beacon.ReadFirebaseWS(g_total, (string text) => { }, (bool success2) => { }, timeOut);
				}, timeOut);
		}

		private static void SendChange(LegalState _oldState, LegalState _newState) {
			// Equal states send nothing, for example when consent is pressed twice.
			if (_newState == _oldState)
				return;
			Initialize();
			string pathG = stats_base;
			pathG += LegalStateToString(_oldState);
			// For example, a change from no to yes requests the base path followed by "no_yes".
			pathG += "_" + LegalStateToString(_newState);
			Beacon.ReadFirebaseWS(pathG, (string text) => { }, (bool success) => { }, timeOut);
		}

		private static string LegalStateToString(LegalState _state) {
			string state = string.Empty;
			switch (_state) {
				case LegalState.no: state = "no"; break;
				case LegalState.yes: state = "yes"; break;
				case LegalState.min: state = "min"; break;
			}
			return state;
		}

	}

}
