/*
 * Debug panel section labeled KITCHEN that draws buttons through the inherited Button helper and,
 * when one returns true, writes saved progress directly. The buttons cover coins, ingredient, skin
 * and chef unlocks, per-chef progress, quests and achievement tiers. After most writes it asks
 * GameControl or QuestController to refresh, so the screens and achievement checks see the new
 * values.
 */
using Belnoren;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugMenu_Kitchen : DebugSection
{
    public DebugMenu_Kitchen() : base("KITCHEN", "kitchen")
    {

    }

    public override void Draw(float _y = 0, float _x = 0)
    {
        float x = _x;
        float y = _y;
        // Each button is a third of the screen width and a tenth of its height, e.g. 360 by 192 on
        // a 1080x1920 screen. Button moves x and y by reference to place the next one.
        float wBase = (Screen.width * 0.5f);
        float w = (Screen.width * 0.3334f);
        float h = (Screen.height * 0.1f);

        if (Button(ref x, ref y, w, h, "COINS\n10000"))
        {
            // The balance is written first, then the coin display refreshes and achievements are
            // re-evaluated against it.
            GeneralStats.AddCoins(10000);
            GameControl.instance.RefreshCoins();
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
        }

        if (Button(ref x, ref y, w, h, "HARD COINS\n10000"))
        {
            GeneralStats.AddHardCoins(10000);
            GameControl.instance.RefreshCoins();
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
        }
        if (Button(ref x, ref y, w, h, "UnlockIngredients"))
        {
            // Writes 1 to every ingredient pref in every zone and to every shake-state pref, then
            // re-evaluates achievements.
            for (int i = 0; i < GeneralStats.unlockedZoneIngredients.Length; i++)
            {
                for (int j = 0; j < GeneralStats.unlockedZoneIngredients[i].prefs.Length; j++)
                {
                    GeneralStats.unlockedZoneIngredients[i].prefs[j].SetValue(1, false);
                }
            }

            for (int k = 0; k < GeneralStats.unlockedShakeState.prefs.Length; k++)
            {
                GeneralStats.unlockedShakeState.prefs[k].SetValue(1, false);
            }

            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
        }

        if (Button(ref x, ref y, w, h, "Share"))
        {
            AlternateShare.instance.PrepareForSkin(0, null, true);
        }
        if (Button(ref x, ref y, w, h, "Unlock Skins"))
        {
            for (int i = 0; i < GeneralStats.skinsUnlocked.prefs.Length; i++)
            {
                GeneralStats.skinsUnlocked.prefs[i].SetValue(true, false);
            }
        }

        if (Button(ref x, ref y, w, h, "Unlock Clients"))
        {
            for (int i = 0; i < GeneralStats.chefs.Length; i++)
            {
                // Each chef is pushed to its own MaxProgress.
                GeneralStats.chefs[i].SetProgress(GeneralStats.chefs[i].MaxProgress());
            }
        }

        for (int i = 0; i < GeneralStats.chefsPerRestaurant; i++)
        {
            if (Button(ref x, ref y, w, h, "Chef " + i))
            {
                // Picks the chef of the current scenario: with chefsPerRestaurant 3 and scenario
                // 2, button 1 edits chef 7. index is declared inside the loop, so each callback
                // keeps its own value.
                int index = GeneralStats.actualScenario.content * GeneralStats.chefsPerRestaurant + i;
                DebugMenu.StartNumberWindow(0, int.MaxValue, GeneralStats.chefs[index].Progress(), (int newProgress) =>
                {
                    GeneralStats.chefs[index].SetProgress(newProgress);
                });
            }
        }

        if (Button(ref x, ref y, w, h, "ResetQuests"))
        {
            QuestController.SetNewStartTimeAndCheckIfMustUpdateQuests(true);
        }
        if (Button(ref x, ref y, w, h, "CompleteQuests"))
        {
            // Needs at least three active quests; with fewer, this throws an index error.
            QuestController.instance.activeQuests[0].progress.SetValue(9999, false);
            QuestController.instance.activeQuests[1].progress.SetValue(9999, false);
            QuestController.instance.activeQuests[2].progress.SetValue(9999, false);
            QuestController.instance.RefreshMissionsPanel();
        }

        if (Button(ref x, ref y, w, h, "Complete Bronzes"))
        {
            for (int i = 0; i < QuestController.achievements.Count; i++)
            {
                if (QuestController.achievements[i].claimedStatus.content == 0)
                {
                    // Adds the gap to the bronze threshold, so progression lands exactly on
                    // qty[0]: at 12 with qty[0] 50 it adds 38. Above the threshold the gap is
                    // negative and pulls progression back down. Only achievements whose
                    // claimedStatus is 0 are touched.
                    QuestController.achievements[i].progression.Add(QuestController.achievements[i].qty[0] - QuestController.achievements[i].progression.content);
                }
            }
            QuestController.instance.RefreshAchievementsPanel(true);
        }

        if (Button(ref x, ref y, w, h, "Complete Silver"))
        {
            for (int i = 0; i < QuestController.achievements.Count; i++)
            {
                if (QuestController.achievements[i].claimedStatus.content == 1)
                {
                    // Same as bronze, for claimedStatus 1 and threshold qty[1]; gold below uses 2.
                    QuestController.achievements[i].progression.Add(QuestController.achievements[i].qty[1] - QuestController.achievements[i].progression.content);
                }
            }
            QuestController.instance.RefreshAchievementsPanel(true);
        }

        if (Button(ref x, ref y, w, h, "Complete Gold"))
        {
            for (int i = 0; i < QuestController.achievements.Count; i++)
            {
                if (QuestController.achievements[i].claimedStatus.content == 2)
                {
                    QuestController.achievements[i].progression.Add(QuestController.achievements[i].qty[2] - QuestController.achievements[i].progression.content);
                }
            }
            QuestController.instance.RefreshAchievementsPanel(true);
        }
    }
}
