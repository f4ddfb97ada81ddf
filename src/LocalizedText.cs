using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the Text on its object with entry id (from 1) of category index, each time it is shown,
/// once more at Start (after GameControl has loaded the saved language) and whenever the language
/// changes.
/// </summary>
public class LocalizedText : MonoBehaviour {
    public string index;
    public int id;

    private static List<LocalizedText> live = new List<LocalizedText>();

    private void Awake() {
        live.Add(this);
    }

    private void OnEnable() {
        Refresh();
    }

    private void Start() {
        Refresh();
    }

    private void OnDestroy() {
        live.Remove(this);
    }

    public void Refresh() {
        GetComponent<Text>().text = Localization.GetText(index, id - 1, false);
    }

    public static void RefreshAll() {
        for (int i = 0; i < live.Count; i++) {
            live[i].Refresh();
        }
    }

    /// <summary>
    /// Only the options panel's texts, so the panel shows the new language at once.
    /// </summary>
    public static void RefreshOptions() {
        foreach (LocalizedText text in Options.instance.localizedOptionsTexts) {
            text.Refresh();
        }
    }
}
