/*
 * Stores the game's option settings as static prefs and applies them. Initialize creates each pref
 * with its key and default, registers it with SaveCentral and sets the sfx volume, so it must run
 * before any toggle or getter reads these fields. The panel reaches the toggle and language
 * methods through instance, which Awake sets. Each of them writes a pref, and RefreshOptions then
 * reapplies the sfx volume and redraws board. In edit mode, setting refresh makes Update rebuild
 * hidden copies of the localized option texts for several language files under one container.
 */
using System.Collections.Generic;
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Update also runs in the editor, so ticking refresh in the inspector rebuilds the text copies
/// without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class Options : MonoBehaviour {
    /// <summary>
    /// Set by Awake. OptionsPanel calls the toggles through it, so it stays null until an Options
    /// component has woken.
    /// </summary>
    public static Options instance = null;
    public static PrefBool
        sfx,
        music,
        connected,
        notificationsEnabled;
    public static PrefInt language;
    public static PrefBool colorHelp;
    public static ServerString hopUrl;
    public static PrefBool firstTimeConnect;

    public OptionsPanel board;

    public LocalizedText[] localizedOptionsTexts;
    public Transform localizedOptionsTextsContainer;

    /// <summary>
    /// Inspector flag that Update consumes once and clears after a single rebuild.
    /// </summary>
    public bool refresh;

    private void Update() {
        if (refresh) {
            RefreshLocalizedOptionsText();
            refresh = false;
        }
    }

    /// <summary>
    /// Empties the container. Then, for language indices 5 through 9, it loads each localization
    /// file, indexes its '##' category headers and adds one copy of every LocalizedText holding
    /// that language's line.
    /// </summary>
    private void RefreshLocalizedOptionsText() {
        // Walks the children backwards so that destroying one does not shift the indices still to
        // visit.
        for (int i = localizedOptionsTextsContainer.childCount - 1; i >= 0; i--) {
            DestroyImmediate(localizedOptionsTextsContainer.GetChild(i).gameObject);
        }

        for (int l = 5; l < 10; l++) {
            string file = Localization.FileName(l);

            TextAsset resource = Resources.Load("Localization/" + file) as TextAsset;
            // resource is null when the file is absent from Resources, and reading text then
            // throws.
            string[] data = resource.text.Split('\n');

            Dictionary<string, int> categories = new Dictionary<string, int>();
            for (int i = 0; i < data.Length; i++) {
                string str = data[i];
                // Turns escaped \n sequences into real line breaks and trims trailing whitespace,
                // which includes the \r of CRLF files.
                data[i] = str.Replace("\\n", "\n").TrimEnd();
                if (str.StartsWith("##")) {
                    categories.Add(data[i].Substring(3).TrimEnd(), i + 2);
                }
            }

            for (int i = 0; i < localizedOptionsTexts.Length; i++) {
                // The copy loses its children and its LocalizedText, so only the Text that this
                // loop fills remains.
                GameObject go = Instantiate(localizedOptionsTexts[i].gameObject);
                for (int j = go.transform.childCount - 1; j >= 0; j--) {
                    DestroyImmediate(go.transform.GetChild(j).gameObject);
                }
                DestroyImmediate(go.GetComponent<LocalizedText>());
                Text text = go.GetComponent<Text>();
                go.transform.SetParent(localizedOptionsTextsContainer);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                // Alpha 0 keeps the copies invisible while they still sit in the hierarchy.
                text.color = new Color(1f, 1f, 1f, 0f);

                int dataPos = categories[localizedOptionsTexts[i].index];
                text.text = data[dataPos + localizedOptionsTexts[i].id - 1];
            }

        }
    }

    /// <summary>
    /// All prefs use the Local merge type. Every bool defaults to true except colorHelp, and
    /// language defaults to Localization.GetLang().
    /// </summary>
    public static void Initialize() {
        sfx = new PrefBool("options_sfx", Pref.MergeType.Local, true, true);
        music = new PrefBool("options_music", Pref.MergeType.Local, true, true);
        connected = new PrefBool("options_connected", Pref.MergeType.Local, true, true);
        firstTimeConnect = new PrefBool("options_firstTimeConnect", Pref.MergeType.Local, true, true);
        notificationsEnabled = new PrefBool("options_notifications", Pref.MergeType.Local, true, true);
        language = new PrefInt("options_language", Pref.MergeType.Local, Localization.GetLang(), true, string.Empty);
        colorHelp = new PrefBool("options_colorHelp", Pref.MergeType.Local, false, true);

        SaveCentral.AddPref(sfx);
        SaveCentral.AddPref(music);
        SaveCentral.AddPref(connected);
        SaveCentral.AddPref(firstTimeConnect);
        SaveCentral.AddPref(notificationsEnabled);
        SaveCentral.AddPref(language);
        SaveCentral.AddPref(colorHelp);

        // Only the sfx volume is pushed at startup; music volume is not touched here.
        MelvovexAudio.sfxVolume = sfx.content ? 1f : 0f;

        hopUrl = new ServerString("platonicStore", "https://play.google.com/store/apps/developer?id=Example+Studio" , ServerConfigs.ProviderType.Any);
    }
    private void Awake() {
        instance = this;
    }
    public void ToggleSFXVolume() {
        TogglePrefBool(sfx);
    }
    public void ToggleMusicVolume() {
        TogglePrefBool(music);
    }
    public void ToggleNotifications() {
        TogglePrefBool(notificationsEnabled);
    }
    public void ToggleColorblindness() {
        TogglePrefBool(colorHelp);
    }
    public void ToggleGPALog() {
        // connected stores the opposite of the current login state before GCenter.Toggle runs, so
        // it records the state expected after the toggle.
        connected.SetValue(!GCenter.logged, false);
        GCenter.Toggle();
        RefreshOptions();
    }
    public void TogglePrefBool(PrefBool prefBool) {
        // Flips the value, then RefreshOptions reapplies the sfx volume and redraws board, so
        // board must be assigned.
        prefBool.SetValue(prefBool.content ? false : true, false);
        RefreshOptions();
    }

    public void NextLanguage() {
        // Cycles through ten languages, with 9 + 1 wrapping to 0. Localization and the
        // LocalizedText options are reloaded before the board redraws, so it reads the new
        // strings.
        language.SetValue((language.content + 1) % 10, false);
        Localization.Initialize();
        LocalizedText.RefreshOptions();
        RefreshOptions();
    }
    public void PreviousLanguage() {
        // Mirror of NextLanguage: 0 wraps to 9.
        language.SetValue(language.content == 0 ? 9 : language.content - 1, false);
        Localization.Initialize();
        LocalizedText.RefreshOptions();
        RefreshOptions();
    }

    public static void RefreshOptionsStatic() {
        MelvovexAudio.sfxVolume = sfx.content ? 1f : 0f;
    }
    public void RefreshOptions() {
        RefreshOptionsStatic();
        board.UpdateOptionsBoard();
    }

    public static void OpenMoreGamesURL() {
        Application.OpenURL(hopUrl.content);
    }
    public static void ShowRankings() {
        GCenter.ShowLeaderboard();
    }
    public static void ShowAchievements() {
        GCenter.ShowAchievements();
    }

    /// <summary>
    /// Each click decrements Publi.noadsDebug and Testling.active, switches the version label to
    /// uppercase and ticks DebugMenu. When Testling.active reaches -10, it is set to 10.
    /// </summary>
    public void ClickVersion() {
        Publi.noadsDebug--;
        onVersion = true;
        board.UpdateOptionsBoard();
        Testling.active--;
        if (Testling.active == 0) {
        }
        if (Testling.active <= -10) {
            Testling.active = 10;
        }
        DebugMenu.TickOpen();
    }

    /// <summary>
    /// onVersion is never cleared in this class, so after one ClickVersion the uppercase prefix
    /// stays for the session.
    /// </summary>
    public static string ApplicationVersion() {
        string str = onVersion ? "VERSION " : "Version ";
        return str + Application.version + " - Android";
    }

    public static string Gcen() {
        return Localization.GetText("options_menu", 7, false);
    }

    /// <summary>
    /// Builds three lines. The first is the stored id, or a localized placeholder when it is empty.
    /// The second is Identifier.unique, starred when it differs from the stored rd_id. The third is
    /// starred when the stored gc_id differs from GCenter.id; it shows '#' plus the stored gc_id
    /// when that is longer than four characters, otherwise '|' plus GCenter.id.
    /// </summary>
    public static string ControlString() {
        string str = "Id: ";
        if (string.IsNullOrEmpty(Octahedron.id.content)) {
            str += Localization.GetText("cloud_messages", 0, false) + "\n";
        }
        else {
            str += Octahedron.id.content + "\n";
        }
        str += (Octahedron.rd_id.content != Identifier.unique ? "*" : string.Empty) + Identifier.unique + "\n";
        str += (Octahedron.gc_id.content != GCenter.id ? "*" : string.Empty) + (!string.IsNullOrEmpty(Octahedron.gc_id.content) && Octahedron.gc_id.content.Length > 4 ? "#" + Octahedron.gc_id.content : "|" + GCenter.id);
        return str;
    }

    private static bool onVersion;
}
