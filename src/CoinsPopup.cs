/*
 * Shows a popup for a soft- or hard-coin amount, with its own counter that animates the coins
 * flying in. PrepareFor fills the popup, opens it and starts the flight. The optional video button
 * plays a rewarded ad whose callback grants the amount and replays the flight. Close hides the
 * popup, brings back the main counter and runs the callbacks chosen in PrepareFor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsPopup : UI_Backable
{
	public CoinsController coinsController;
	public GameObject popup;
	public Image coinSpriteRenderer;
	public Sprite normalCoinSprite, hardCoinSprite;
	public Text topText, coinNumberText;
	public GameObject videoButton, niceButton;
	public Image background;
	public Color backgroundColor;
	bool specialEventcallback, softCoin;
	int qty;
	bool startAnim, avoidBackground;
	System.Action endAction;

	void OnEnable()
	{
		// Hiding the main counter runs its OnDisable and ends its flights. This popup's counter
		// draws its coins on the Popup layer at order 10.
		GameControl.instance.coinsController.gameObject.SetActive(false);
		coinsController.Initialize("Popup", 10);
	}

	public void PrepareFor(bool _softCoin, int _qty, bool _specialEventCallback = false, bool video = false, bool _startAnim = false, System.Action _endAction = null, bool _avoidBackground = false)
	{
		specialEventcallback = _specialEventCallback;
		softCoin = _softCoin;
		qty = _qty;
		startAnim = _startAnim;
		avoidBackground = _avoidBackground;
		// Registering only when the popup goes from hidden to shown keeps a repeated PrepareFor
		// from registering it again.
		if(!popup.activeSelf)
		{
			popup.SetActive(true);
			UI_Backable.Register(this);
		}
		if(!GameControl.instance.popupCanvas.activeSelf)
		{
			GameControl.instance.popupCanvas.SetActive(true);
		}
		background.color = !avoidBackground ? backgroundColor : new Color(1, 1, 1, 0);
		coinsController.StartAnim(softCoin ? 0 : 1, coinSpriteRenderer.gameObject.transform.position, qty);
		coinSpriteRenderer.sprite = softCoin ? normalCoinSprite : hardCoinSprite;
		topText.text = Localization.GetText("coins_popup", softCoin ? 1 : 0, false);
		coinNumberText.text = "" + qty + " " + Localization.GetText("store_menu", softCoin ? 1 : 2, false);
		// Exactly one button shows: the video one, and only when it was requested and an ad is
		// ready.
		niceButton.SetActive(!(video && Belnoren.Publi.ready));
		videoButton.SetActive(video && Belnoren.Publi.ready);
		endAction = _endAction;
	}

	public void VideoButton()
	{
		if(Belnoren.Publi.ready)
		{
			Belnoren.Publi.ShowRewardedAd(PubliCallback, ()=> Veil.instance.ActiveVeilWithTimer(5), ()=>Veil.instance.DisableVeil());
		}
	}

	public void PubliCallback()
	{
		StaticAnalytics.SeenVideo(softCoin ? "coinsPopup" : "gemsPopup", qty);
		StaticAnalytics.CalendarVideo(GeneralStats.specialEventProgression.content - 1, !softCoin);
		GameControl.instance.RefreshCoins();
		OnEnable();
		// The counter is reinitialized before the stats grow, so it starts from the old total and
		// the flight counts it up. When the last coin lands, the counter rereads GeneralStats,
		// which by then includes qty. Passing video false swaps in the plain button.
		PrepareFor(softCoin, qty, specialEventcallback, false, startAnim, endAction, avoidBackground);
		if(softCoin)
		{
			GeneralStats.AddCoins(qty);
		}
		else
		{
			GeneralStats.AddHardCoins(qty);
		}
		GameControl.instance.RefreshTexts();
		QuestController.instance.EvaluateAchievements();
		QuestController.instance.RefreshAchievementsPanel(true);
	}

	public override bool DoBack()
	{
		Close();
		return true;
	}

	public void Close()
	{
		MelvovexAudio.WEvent("button");
		GameControl.instance.coinsController.gameObject.SetActive(true);
		GameControl.instance.RefreshCoins();
		if(popup.activeSelf)
		{
			popup.SetActive(false);
		}
		GameControl.instance.popupCanvas.SetActive(false);
		ClienchefsGameOverController.instance.ClosedPopup();
		if(specialEventcallback)
		{
			SpecialEventController.instance.PopupCallback();
		}
		GameControl.instance.RefreshNotified();
		if(startAnim)
		{
			GameControl.instance.StartAnim();
		}
		if(endAction != null)
		{
			endAction();
		}
		if(avoidBackground)
		{
			QuestController.instance.chestAnimator.CloseBackground();
		}
	}

	void Update()
	{
		// Pulses the video button between 0.9 and 1.1 scale, one full cycle per second.
		videoButton.transform.localScale = Vector3.one * Mathf.Lerp(.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
	}
}
