/*
 * Shows one achievement: progress text and bar, a localized description with the current target
 * filled in, the tier sprites and the claim button's state. SetAchievement must be called before
 * Refresh or Button, since both read the stored achievement. Button claims through
 * QuestController, plays the coin animation, rebuilds the achievements panel and then redraws this
 * panel. Update makes the claim button pulse while the notification dot is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPanel : MonoBehaviour
{
    public Image progressionBar;
    public Text description;
    public Text progressionText;

    public CanvasGroup claimButton;

    public Image logoBackground;
    public Image hardCoinLogo;
    public Image logoNumber;

    public Sprite[] logoBackgrounds;
    public Sprite[] logoNumbers;

    public Image notification;

    QuestController.Achievement achievement;

    public void SetAchievement(QuestController.Achievement _achievement)
    {
        achievement = _achievement;
    }

    public void Button()
    {
        MelvovexAudio.WEvent("button");

        // DoAchievement returns the hard coins awarded; zero or less means nothing was claimed, so
        // the animation and the panel rebuild are skipped.
        int hcoins = QuestController.instance.DoAchievement(achievement.id);

        if(hcoins > 0)
        {
            GameControl.instance.coinsController.StartAnim(1, claimButton.transform.position, hcoins, false);

            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(false);
        }

        Refresh();
    }

    public void Refresh()
    {
        int currentmilestone = 0;

        for(int i = 0; i < achievement.qty.Length; i++)
        {
            if(achievement.progression.content >= achievement.qty[i])
            {
                currentmilestone += 1;
            }
        }

        // The tier shown is the number of tiers already claimed, clamped to 0..2 so it indexes the
        // first three qty entries; with claimedStatus 3 the last target, qty[2], is used.
        currentmilestone = achievement.claimedStatus.content;

        currentmilestone = Mathf.Clamp(currentmilestone, 0, 2);

        // Progress is capped at the target, e.g. qty[1] = 50 and progression 73 gives "50/50".
        progressionText.text = Mathf.Clamp(achievement.progression.content, 0, achievement.qty[currentmilestone]) + "/" + achievement.qty[currentmilestone];

        //Get Subject
        string content = Localization.GetText("quests_achievements_new", achievement.localizationIndex.Item1);

        // Item2 of -1 means the text has no {y} subject; otherwise the objective selects the
        // localization table and Item2 the entry in it.
        if(achievement.localizationIndex.Item2 != -1)
        {
            string indexContent = QuestController.GetLocalizationIndex(achievement.objective);

            content = content.Replace("{y}", Localization.GetText(indexContent, achievement.localizationIndex.Item2));
        }

        description.text = content.Replace("{x}", achievement.qty[currentmilestone] + "");

        // claimedStatus 0..2 means a tier is still open; 3 or more means all are claimed, so the
        // bar is full, the final background is used and the button is hidden.
        if(achievement.claimedStatus.content < 3)
        {
            // For example, progression 30 with target 50 gives a fill of 0.6; values past the
            // target stay at 1.
            progressionBar.fillAmount = (float)Mathf.Clamp(achievement.progression.content, 0, achievement.qty[currentmilestone]) / (float) achievement.qty[currentmilestone];

            logoBackground.sprite = logoBackgrounds[achievement.claimedStatus.content];
            logoNumber.enabled = true;
            logoNumber.sprite = logoNumbers[achievement.claimedStatus.content];
            hardCoinLogo.enabled = true;
            // The button is fully opaque and the dot shows only once the current target is
            // reached; otherwise the button is half transparent.
            if(achievement.progression.content >= achievement.qty[currentmilestone]){
                claimButton.alpha = 1;
                notification.enabled = true;
            }
            else{
                claimButton.alpha = 0.5f;
                notification.enabled = false;
            }
        }
        else
        {
            progressionBar.fillAmount = 1;
            logoBackground.sprite = logoBackgrounds[3];
            logoNumber.enabled = false;
            hardCoinLogo.enabled = false;
            claimButton.alpha = 0;
            notification.enabled = false;
        }
    }

    void Update()
    {
        // PingPong(t * 2, 1) rises from 0 to 1 in half a second and falls back in the next half,
        // so the scale swings between 0.9 and 1.1 once per second.
        claimButton.transform.localScale = Vector3.one * (notification.enabled ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1);
    }
}
