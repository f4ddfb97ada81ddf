/*
 * Drives the options screen. Each button handler plays the button sound and hands off to the
 * Options singleton or a static service, and UpdateOptionsBoard copies the prefs and server flags
 * back into paired on/off objects and labels. Opened registers the panel for back handling and
 * draws it, and Options.RefreshOptions calls UpdateOptionsBoard after every toggle. Server
 * switches are fetched lazily on first use. Close refreshes localized texts and quests and then
 * hides the panel, which is also what the back action does.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class OptionsPanel : UI_Backable {
    public static OptionsPanel instance;

    private static ServerBool m_rateStarsConfig;

    /// <summary>
    /// Fetched from ServerConfigs on first read with a default of false, then cached in
    /// m_rateStarsConfig for later reads.
    /// </summary>
    public static ServerBool rateStarsConfig {
        get {
            if(m_rateStarsConfig == null) {
                m_rateStarsConfig = ServerConfigs.GetVar("rateStars", false, ServerConfigs.ProviderType.Any);
            }
            return m_rateStarsConfig;
        }
    }
	public Text
        gamecenterPanelTitleText,
        idText,
        versionText;

	/// <summary>
	/// Each array is a pair: index 1 is shown when the setting is on, and index 0 when it is off.
	/// </summary>
	public GameObject[]
        sfxSlider,
        musicSlider,
		notificationsSlider,
        colorblindnessSlider,
		gPASliderButton;

	public Text languageSelectedText;

	public GameObject iosRestorePanel;

	public GameObject moreGames; 
    /// <summary>
    /// Static, so the server lookup happens once for every panel. It is filled on the first
    /// UpdateOptionsBoard.
    /// </summary>
    private static ServerBool moreGamesSwitch;

	public GameObject codes;
	public GameObject codesButton;

    /// <summary>
    /// Created with a default of false the first time a redraw finds it null.
    /// </summary>
    public ServerBool codesSwitch;

	public GameObject rateStars;

	/// <summary>
	/// instance keeps the first panel opened; later panels do not replace it.
	/// </summary>
	public void Opened(){
        if(instance == null) {
            instance = this;
        }

		Register(this);

		UpdateOptionsBoard();
	}
    
    public void RestorePurchases(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Purchases.instance.RestorePurchases();
    }

    /// <summary>
    /// Redraws everything from current state. Each SetActive is guarded by an activeSelf check, so
    /// objects already in the right state are left alone.
    /// </summary>
    public void UpdateOptionsBoard() {
        gamecenterPanelTitleText.text = Options.Gcen();

        UpdateSFXSliderButton();
        UpdateMusicSliderButton();
        UpdateNotificationsSliderButton();
        UpdateColorblindnessSliderButton();
        UpdateLanguageSelected();
        UpdateGPASliderButton();
        FillVersionText();
        FillIDText();

        if (moreGamesSwitch == null) {
            moreGamesSwitch = ServerConfigs.GetVar("moreGames", true, ServerConfigs.ProviderType.Any);
        }

        if (moreGames.activeSelf != moreGamesSwitch.content) {
            moreGames.SetActive(moreGamesSwitch.content);
        }

        if (codesSwitch == null) {
            codesSwitch = new ServerBool("activeCode", false, ServerConfigs.ProviderType.Any);
        }

		if(codesButton.activeSelf != codesSwitch.content){
			codesButton.SetActive(codesSwitch.content);
		}

        if(rateStars.activeSelf != rateStarsConfig.content) {
            rateStars.SetActive(rateStarsConfig.content);
        }

        // The restore panel is hidden on every redraw.
        if (iosRestorePanel.activeSelf)
            iosRestorePanel.SetActive(false);
    }

    private void UpdateSFXSliderButton() {
        if (sfxSlider[1].activeSelf != Options.sfx.content) {
            sfxSlider[1].SetActive(Options.sfx.content);
        }
        if (sfxSlider[0].activeSelf != !Options.sfx.content) {
            sfxSlider[0].SetActive(!Options.sfx.content);
        }
    }

    private void UpdateMusicSliderButton() {
        if (musicSlider[1].activeSelf != Options.music.content) {
            musicSlider[1].SetActive(Options.music.content);
        }
        if (musicSlider[0].activeSelf != !Options.music.content) {
            musicSlider[0].SetActive(!Options.music.content);
        }
    }

	private void UpdateNotificationsSliderButton() {
		if(notificationsSlider[1].activeSelf != Options.notificationsEnabled.content) {
			notificationsSlider[1].SetActive(Options.notificationsEnabled.content);
		}
		if(notificationsSlider[0].activeSelf != !Options.notificationsEnabled.content) {
			notificationsSlider[0].SetActive(!Options.notificationsEnabled.content);
		}
	}

    private void UpdateColorblindnessSliderButton() {
        if (colorblindnessSlider[1].activeSelf != Options.colorHelp.content) {
            colorblindnessSlider[1].SetActive(Options.colorHelp.content);
        }
        if (colorblindnessSlider[0].activeSelf != !Options.colorHelp.content) {
            colorblindnessSlider[0].SetActive(!Options.colorHelp.content);
        }
    }

    /// <summary>
    /// A language of -1 falls back to Localization.GetLang. Localization is then reinitialized and
    /// the title is read again.
    /// </summary>
    private void UpdateLanguageSelected() {
        languageSelectedText.text = Localization.GetText("languages", Options.language.content != -1 ? Options.language.content : Localization.GetLang(), false);
        Localization.Initialize();
        gamecenterPanelTitleText.text = Options.Gcen();
    }

    /// <summary>
    /// The on state needs both GCenter.ready and GCenter.logged; if either is false, the off object
    /// shows.
    /// </summary>
    private void UpdateGPASliderButton() {
        if (gPASliderButton[1].activeSelf != (GCenter.ready && GCenter.logged)) {
            gPASliderButton[1].SetActive(GCenter.ready && GCenter.logged);
        }
        if (gPASliderButton[0].activeSelf != !(GCenter.ready && GCenter.logged)) {
            gPASliderButton[0].SetActive(!(GCenter.ready && GCenter.logged));
        }
    }

    /// <summary>
    /// The button sound plays after the toggle, which has already set sfxVolume from the new value.
    /// </summary>
    public void ToggleSFXVolume() {
        Options.instance.ToggleSFXVolume();
        MelvovexAudio.WEvent("button", 0, 1, 1);
    }
    public void ToggleMusicVolume() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Options.instance.ToggleMusicVolume();
        // Options sets only the sfx volume, so the music volume is applied here from the new pref
        // value.
        MelvovexAudio.musicVolume = Options.music.content ? 1f : 0f;
    }

	public void ToggleNotifications(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Options.instance.ToggleNotifications();
	}

    public void ToggleColorblindness() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Options.instance.ToggleColorblindness();
        // Quests are reloaded after colorHelp changes.
        QuestController.instance.LoadQuests();
    }
	public void LerpToNextLanguage(){
		MelvovexAudio.WEvent("button", 0, 1, 1);
		Options.instance.NextLanguage();
		// NextLanguage has already redrawn the board; this sets the label again without mapping -1
		// to GetLang.
		languageSelectedText.text = Localization.GetText("languages", Options.language.content, false);
	}

	public void LerpToPreviousLanguage() {
		MelvovexAudio.WEvent("button", 0, 1, 1);
		Options.instance.PreviousLanguage();
		languageSelectedText.text = Localization.GetText("languages", Options.language.content, false);
	}

	public void ToggleGPALog(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Options.instance.ToggleGPALog();
	}

	public void OpenMoreGamesURL(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Options.OpenMoreGamesURL();
	}

	public void OpenRanking(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Options.ShowAchievements();
	}
    
	public void RateApp(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        MelvovexAudio.WEvent("popup", 0, 1, 1);
		LocalizedText.RefreshAll();
        SkinsController.instance.rateUsPopup.Prepare(false, "options");
	}
    
	/// <summary>
	/// Shows the codes panel directly; only codesButton's visibility depends on codesSwitch.
	/// </summary>
	public void Code(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        LocalizedText.RefreshAll();
		MelvovexAudio.WEvent("popup", 0, 1, 1);
		codes.SetActive(true);
	}
    
	public void LikeTwitter(){
		MelvovexAudio.WEvent("button", 0, 1, 1);
		ExternalWebPlayerInteraction("twitter");
    }
	public void LikeFacebook(){
		MelvovexAudio.WEvent("button", 0, 1, 1);
		ExternalWebPlayerInteraction("facebook");
	}
	public void LikeInstagram(){
		MelvovexAudio.WEvent("button", 0, 1, 1);
        ExternalWebPlayerInteraction("instagram");
	}
	public void LikeWeb(){
        MelvovexAudio.WEvent("button", 0, 1, 1);
        ExternalWebPlayerInteraction("web");
	}

	/// <summary>
	/// Does nothing while the device reports no network reachability.
	/// </summary>
	public static void ExternalWebPlayerInteraction(string socialApp) {
        if(Application.internetReachability != NetworkReachability.NotReachable) {
            SocialManager.UrlClick(socialApp);
        }
	}

    public void FillVersionText() {
        versionText.text = Options.ApplicationVersion();
    }

    public void FillIDText() {
        idText.text = Options.ControlString();
    }

    /// <summary>
    /// Texts, quests and the achievements panel are refreshed before the panel hides, so the rest
    /// of the UI reflects any language or option changed here.
    /// </summary>
    public void Close() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
		LocalizedText.RefreshAll();
		GameControl.instance.RefreshLocalizedTexts();
        QuestController.instance.LoadQuests();
		QuestController.instance.RefreshAchievementsPanel(false);
        gameObject.SetActive(false);
    }

	/// <summary>
	/// Back always closes the panel and returns true to report the back action as handled.
	/// </summary>
	public override bool DoBack(){
		Close();
		return true;
	}

}
