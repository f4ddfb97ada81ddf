/*
 * Runs a monthly login calendar that shows once per day after the first completed order, pays a
 * coin prize for each of four days and unlocks that month's skin on the fifth claim. Initialize
 * decides whether to show the calendar and paints every day panel from the stored progression
 * counter, which Collect then advances one claim at a time. A paid "collect all" path starts with
 * CollectAll, pays the first prize in CollectAllCallback and then pays one more prize on each
 * PopupCallback until the skin is granted. Prize amounts and currencies come from lazily cached
 * server variables with local defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Belnoren;

public class SpecialEventController : UI_Backable
{

    /// <summary>
    /// Set by Initialize so other code can reach the active calendar.
    /// </summary>
    public static SpecialEventController instance;
    /// <summary>
    /// Indexed by zero-based month: January is 0, so March (index 2) maps to skin 45.
    /// </summary>
    public static readonly int[] monthToSkinId = {43,44,45,46,47,48,49,50,51,52,53,54};
    /// <summary>
    /// Default prize amount and currency per coin day, used when the server gives no value; day 2
    /// pays 3 of the hard currency because its flag is false.
    /// </summary>
    static readonly int[] prizesQty_original = { 100, 3, 250, 500};
    static readonly bool[] softCoin_original = { true, false, true, true};
    static ServerInt[] prizesQty_p;
    static ServerBool[] softCoin_p;

    public GameObject collectAllButton;
    public SpriteRenderer body;
    public SpriteRenderer back;
    public SpriteRenderer front;
    public SpriteRenderer behindEyes;
    public SpriteRenderer[] hands;
    public Text timeLeft;
    public SpecialEventDayPanel[] panels;
    public Text day5Text;
    public Image day5selectedBackground;
    public GameObject firstPanel;
    public GameObject secondPanel;
    public Image[] secondPanelCurrencies;
    public Text[] secondPanelQtys;
    public Text secondPanelPrice;
    public Transform firstPanelCatPosition;
    public Transform secondPanelCatPosition;
    public Transform catContainer;
    public Transform[] panelsContainers;

    /// <summary>
    /// Built on first read, one server variable per default entry: index 1 reads
    /// "event_prizesQty_1" with default 3. Its length is fixed at four, so progression values 0 to
    /// 3 are coin days and 4 is the skin day.
    /// </summary>
    public static ServerInt[] prizesQty
    {
        get
        {
            if (prizesQty_p == null)
            {
                prizesQty_p = new ServerInt[prizesQty_original.Length];
                for (int i = 0; i < prizesQty_p.Length; i++)
                    prizesQty_p[i] = ServerConfigs.GetVar("event_prizesQty_" + i, prizesQty_original[i]);
            }
            return prizesQty_p;
        }
    }

    public static ServerBool[] softCoin
    {
        get
        {
            if (softCoin_p == null)
            {
                softCoin_p = new ServerBool[softCoin_original.Length];
                for (int i = 0; i < softCoin_p.Length; i++)
                    softCoin_p[i] = ServerConfigs.GetVar("event_softCoin_" + i, softCoin_original[i]);
            }
            return softCoin_p;
        }
    }

    int month;
    /// <summary>
    /// Starts negative so the first Update refreshes the countdown at once.
    /// </summary>
    float timer = -1;
    /// <summary>
    /// Index of the prize currently being paid during the collect-all sequence.
    /// </summary>
    int collectAllIndex;

    /// <summary>
    /// Returns true only when the calendar was opened. Nothing happens before any order is
    /// completed or if the calendar already ran on the current day count. A new month resets
    /// progression to 0. If this month's skin is already unlocked, the calendar stays hidden and
    /// returns false.
    /// </summary>
    public bool Initialize()
    {
        instance = this;
        month = (DateTime.Today.Month - 1);
        var days = Tools.NowDays();
        bool ret = false;
        if (GeneralStats.ordersCompleted.content > 0 && days != GeneralStats.lastSessionDaySpecialEvent.content)
        {
            // The day is recorded even when the skin check below hides the calendar, so it is not
            // tried again that day.
            GeneralStats.lastSessionDaySpecialEvent.SetValue(days, false);
            if (GeneralStats.lastMonthSpecialEvent.content != month)
            {
                GeneralStats.lastMonthSpecialEvent.SetValue(month, false);
                GeneralStats.specialEventProgression.SetValue(0, false);
            }
            if (!GeneralStats.skinsUnlocked.prefs[monthToSkinId[month]].content)
            {
                gameObject.SetActive(true);
                ret = true;

                UI_Backable.Register(this);
                // Hidden once progression reaches the skin day, since nothing is left to buy.
                collectAllButton.SetActive(GeneralStats.specialEventProgression.content < prizesQty.Length);

                body.sprite = SkinsController.instance.skinsBodiesDictionary[monthToSkinId[month]];
                back.sprite = SkinsController.instance.skinsBackDictionary[monthToSkinId[month]];
                front.sprite = SkinsController.instance.skinsFrontDictionary[monthToSkinId[month]];
                behindEyes.sprite = SkinsController.instance.skinsBehindEyesDictionary[monthToSkinId[month]];
                hands[0].sprite = SkinsController.instance.skinsArmsDictionary[monthToSkinId[month]];
                hands[1].sprite = SkinsController.instance.skinsArmsDictionary[monthToSkinId[month]];



                // For progression p, days before p get a tick and a faded currency icon, day p
                // gets the selected background and later days keep the normal one. With p = 2,
                // days 1 and 2 are ticked, day 3 is selected and day 4 is plain.
                for (int i = 0; i < panels.Length; i++)
                {
                    panels[i].bottomText.text = prizesQty[i].content.ToString();
                    panels[i].currency.sprite = softCoin[i].content ? panels[i].softCoin : panels[i].hardCoin;
                    secondPanelCurrencies[i].sprite = softCoin[i].content ? panels[i].softCoin : panels[i].hardCoin;
                    secondPanelQtys[i].text = prizesQty[i].content.ToString();
                    panels[i].normalBackground.enabled = GeneralStats.specialEventProgression.content != i;
                    // When i equals p this sprite is chosen but not shown, because the background
                    // is disabled on the line above.
                    panels[i].normalBackground.sprite = GeneralStats.specialEventProgression.content < i ? panels[i].normalBackgroundSprite : panels[i].collectedBackgroundSprite;
                    panels[i].selectedBackground.enabled = GeneralStats.specialEventProgression.content == i;
                    panels[i].tick.enabled = GeneralStats.specialEventProgression.content > i;
                    panels[i].currency.color = GeneralStats.specialEventProgression.content > i ? new Color(1, 1, 1, 0.5f) : Color.white;
                    panels[i].topText.text = Localization.GetText("special_event", 3).Replace("{x}", "" + (i + 1));
                }
                // Day 5 is the skin day and has no prize panel, so only its title and highlight
                // are set.
                day5Text.text = Localization.GetText("special_event", 3).Replace("{x}", "" + 5);
                day5selectedBackground.enabled = GeneralStats.specialEventProgression.content == 4;
                FirstPanel();
                // Called directly to fill in the countdown text before the first frame.
                Update();
            }
        }
        return ret;
    }

    /// <summary>
    /// Shows the prize view and moves the cat preview into its slot; the activeSelf checks skip
    /// redundant SetActive calls.
    /// </summary>
    public void FirstPanel()
    {
        if (!firstPanel.activeSelf)
        {
            firstPanel.SetActive(true);
        }
        if (secondPanel.activeSelf)
        {
            secondPanel.SetActive(false);
        }
        // SetParent keeps the world position by default, so the position is then snapped to the
        // anchor explicitly.
        catContainer.transform.SetParent(firstPanelCatPosition.transform);
        catContainer.position = firstPanelCatPosition.position;
    }

    /// <summary>
    /// Shows the collect-all offer with the store price and moves the cat preview into the offer's
    /// slot.
    /// </summary>
    public void SecondPanel()
    {
        if (firstPanel.activeSelf)
        {
            firstPanel.SetActive(false);
        }
        if (!secondPanel.activeSelf)
        {
            secondPanel.SetActive(true);
        }
        secondPanelPrice.text = Purchases.instance.GetPrice("kawaiikitchen.collectall");
        catContainer.transform.SetParent(secondPanelCatPosition.transform);
        catContainer.position = secondPanelCatPosition.position;
    }

    /// <summary>
    /// Backing out claims today's reward instead of discarding it.
    /// </summary>
    public override bool DoBack()
    {
        Collect();
        return true;
    }

    /// <summary>
    /// Progression is read before it is incremented, so it names the day being claimed. Values
    /// below 4 pay coins; 4 unlocks the skin and shows the popup and confetti. Either way
    /// progression then grows by one and the calendar closes, so p = 4 ends at 5.
    /// </summary>
    public void Collect()
    {
        StaticAnalytics.CalendarCollect(GeneralStats.specialEventProgression.content);
        if (GeneralStats.specialEventProgression.content < prizesQty.Length)
        {
            QuestController.instance.coinsPopup.PrepareFor(softCoin[GeneralStats.specialEventProgression.content].content, prizesQty[GeneralStats.specialEventProgression.content].content, false, false, true);

            if (softCoin[GeneralStats.specialEventProgression.content].content)
                GeneralStats.AddCoins(prizesQty[GeneralStats.specialEventProgression.content].content);
            else
                GeneralStats.AddHardCoins(prizesQty[GeneralStats.specialEventProgression.content].content);

            GameControl.instance.RefreshTexts();
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
        }
        else
        {
            int id = monthToSkinId[month];
            GeneralStats.skinsUnlocked.prefs[id].SetValue(true, false);
            GeneralStats.newSkinsUnlocked.prefs[id].SetValue(true, false);
            SkinsController.instance.RefreshPanels();
            GameControl.instance.RefreshNotified();
            QuestController.instance.skinPopup.PrepareForSkin(id, true);
            MelvovexAudio.WEvent("wee");
            ConfetiController.instance.Play();
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
            GameControl.instance.RefreshNotified();
            StaticAnalytics.Got("Skins", "" + id, GeneralStats.TotalOrders());
            GameControl.instance.RefreshTexts();
        }

        GeneralStats.specialEventProgression.Add(1);
        Close();
    }

    /// <summary>
    /// Starts the store purchase and rewinds the payout index for the collect-all sequence.
    /// </summary>
    public void CollectAll()
    {
        Purchases.instance.Buy("kawaiikitchen.collectall");
        collectAllIndex = 0;
    }

    /// <summary>
    /// Jumps progression straight to the skin day and marks the skin unlocked at once, then pays
    /// only prize 0 here; later prizes are paid through PopupCallback.
    /// </summary>
    public void CollectAllCallback()
    {
        StaticAnalytics.CalendarCollectAll(GeneralStats.specialEventProgression.content);
        GeneralStats.specialEventProgression.SetValue(4, false);
        QuestController.instance.coinsPopup.PrepareFor(softCoin[collectAllIndex].content, prizesQty[collectAllIndex].content, true, false, false);
        int id = monthToSkinId[month];
        GeneralStats.skinsUnlocked.prefs[id].SetValue(true, false);

        if (softCoin[collectAllIndex].content)
            GeneralStats.AddCoins(prizesQty[collectAllIndex].content);
        else
            GeneralStats.AddHardCoins(prizesQty[collectAllIndex].content);

        GameControl.instance.RefreshTexts();
        QuestController.instance.EvaluateAchievements();
        QuestController.instance.RefreshAchievementsPanel(true);

        Close();
    }

    /// <summary>
    /// Each call advances the payout index: calls one to three pay prizes 1 to 3, and the fourth
    /// call, with the index at 4, flags the skin as new and shows the skin popup.
    /// </summary>
    public void PopupCallback()
    {
        collectAllIndex += 1;
        if (collectAllIndex < prizesQty.Length)
        {
            QuestController.instance.coinsPopup.PrepareFor(softCoin[collectAllIndex].content, prizesQty[collectAllIndex].content, true, false, false);
            if (softCoin[collectAllIndex].content)
                GeneralStats.AddCoins(prizesQty[collectAllIndex].content);
            else
                GeneralStats.AddHardCoins(prizesQty[collectAllIndex].content);

            GameControl.instance.RefreshTexts();
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
        }
        else
        {
            int id = monthToSkinId[month];
            GeneralStats.newSkinsUnlocked.prefs[id].SetValue(true, false);
            SkinsController.instance.RefreshPanels();
            GameControl.instance.RefreshNotified();
            QuestController.instance.skinPopup.PrepareForSkin(id, true);
            MelvovexAudio.WEvent("wee");
            ConfetiController.instance.Play();
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
            GameControl.instance.RefreshNotified();
            StaticAnalytics.Got("Skins", "" + id, GeneralStats.TotalOrders());
            GameControl.instance.RefreshTexts();
        }
    }

    private void Update()
    {
        // The countdown text is rebuilt at most once per second, not every frame.
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            // The target is midnight local time on the first day of the next month. December rolls
            // over to January of the following year through the modulo and the year bump.
            DateTime firstDayOfNextMonth = new DateTime(DateTime.Now.Year + (DateTime.Now.Month == 12 ? 1 : 0), DateTime.Now.Month % 12 + 1, 1, 0, 0, 0, 0);
            TimeSpan remaining = firstDayOfNextMonth - DateTime.Now;
            timeLeft.text = QuestController.TimeLeftToStringLong((long)remaining.TotalSeconds);
            timer = 1;
        }

        // PingPong on twice the elapsed time goes from 0 to 1 and back each second, so the current
        // day's panel pulses between 0.9 and 1.1 scale.
        panelsContainers[GeneralStats.specialEventProgression.content].transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f));
    }

    /// <summary>
    /// Only hides the object; it stays registered and keeps its state for the next Initialize.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
