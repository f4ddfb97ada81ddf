using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests {

	static QuestController Quests { get { return QuestController.instance; } }

	static string Row(GameRun game, int slot, string part) {
		string prefix = "Canvas/MainHUD/Panels/Content/QuestsPage/Quests/Mission" + slot + "/" + part + ": ";
		return game.Texts().Single(t => t.StartsWith(prefix)).Substring(prefix.Length);
	}

	[Fact]
	public void ARoundMeetsAQuestWhichIsClaimedForItsCoinsAndTheSetIsDealtAgainAfterItsChest() {
		using (GameRun game = new GameRun()) {
			Assert.Equal("Serve 3 clients", Row(game, 0, "Description"));
			game.PlayFirstRound();
			game.Press(() => GameControl.instance.Quests());
			Assert.Equal("3/3", Row(game, 0, "Progress"));
			// The round counts as an attempt at each quest, saved in its slot.
			Assert.Contains("\"activeQuests/2/questAttempts\":1", game.SavedPrefs());
			Assert.True(Quests.missionPanels[0].notifIcon.enabled);
			int coins = GeneralStats.coins.content;

			game.Press(() => Quests.Claim(0));
			Assert.Equal(coins + 20, GeneralStats.coins.content);
			Assert.True(Quests.missionPanels[0].checkIcon.enabled);
			Assert.True(Quests.GetTutorialQuestWithID(4).claimed.content);

			// Two more rounds' reports finish the other two quests of the set.
			game.Press(() => Quests.EndGame(300, 0));
			game.Press(() => Quests.EndGame(300, 0));
			game.Press(() => Quests.Claim(1));
			game.Press(() => Quests.Claim(2));
			Assert.Equal(coins + 120, GeneralStats.coins.content);
			Assert.Equal("Serve 10 clients", Row(game, 1, "Description"));

			game.Press(() => Quests.OpenChest());
			Engine.Run(3f);
			Assert.Equal(1, GeneralStats.claimedChests.content);
			Assert.True(Quests.skinPopup.gameObject.activeInHierarchy);
			Assert.Equal("Earn 100 coins", Row(game, 0, "Description"));
			Assert.Equal("Serve 3 Red shakes", Row(game, 1, "Description"));
			Assert.Equal("0/5", Row(game, 2, "Progress"));
			Assert.All(Quests.missionPanels, p => Assert.False(p.checkIcon.enabled));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AReachedAchievementTierIsClaimedOnItsRowForGemsAndShowsTheNextTier() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.Store());
			game.Press(() => StoreController.instance.BuyHardCoinsPack(0));
			Engine.Run(1f);
			UnityEngine.Purchasing.UnityPurchasing.DeliverPaid("kawaiikitchen.hardcoins0");
			Engine.Frame();
			game.Press(() => StoreController.instance.Close());
			game.Press(() => GameControl.instance.Achievements());

			AchievementPanel row = GameControl.instance.achievementsScroller.GetChild(0).GetComponent<AchievementPanel>();
			Assert.Equal("Earn 25 gems", row.description.text);
			Assert.Equal("25/25", row.progressionText.text);
			game.Press(() => row.Button());
			Assert.Equal(30, GeneralStats.hardCoins.content);
			Assert.Equal("Earn 100 gems", row.description.text);
			Assert.Equal("30/100", row.progressionText.text);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TiersPayInOrderOnlyWhenDueAndTheChestWaitsForTheLastClaimOfTheSet() {
		using (GameRun game = new GameRun()) {
			// Achievements: bronze, silver, gold in turn, nothing while the next target is unmet.
			// Play Games hears the progress the gems just made, not the one before.
			QuestController.Achievement gems = QuestController.achievements.Find(a => a.id == 2);
			game.Press(() => GeneralStats.AddHardCoins(100));
			Assert.Contains("ReportProgress achievement_2_1 100", Social.Calls);
			Assert.Equal(5, Quests.DoAchievement(2));
			Assert.Equal(10, Quests.DoAchievement(2));
			Assert.Equal(0, Quests.DoAchievement(2));
			game.Press(() => { GeneralStats.AddHardCoins(400); Quests.EvaluateAchievements(); });
			Assert.Equal(20, Quests.DoAchievement(2));
			Assert.Equal(0, Quests.DoAchievement(2));
			Assert.Equal(3, gems.claimedStatus.content);

			// Missions: an unfinished quest pays nothing; the set's claimed quests stay ticked and the
			// chest stays shut until the last one is claimed.
			int coins = GeneralStats.coins.content;
			game.Press(() => Quests.Claim(0));
			Assert.Equal(coins, GeneralStats.coins.content);
			foreach (QuestController.QuestInstance q in Quests.activeQuests) {
				q.progress.SetValue(q.qty);
			}
			game.Press(() => Quests.Claim(0));
			game.Press(() => Quests.Claim(1));
			game.Press(() => Quests.OpenChest());
			Assert.Equal(0, GeneralStats.claimedChests.content);
			Assert.True(Quests.activeQuests[0].claimed.content);
			Assert.Equal(4, Quests.activeQuests[0].extraInfo.content);

			game.Press(() => Quests.Claim(2));
			game.Press(() => GameControl.instance.Skins());
			Assert.True(GameControl.instance.menuNotifications[2].enabled);
			game.Press(() => GameControl.instance.Quests());
			game.Press(() => Quests.OpenChest());
			Engine.Run(3f);
			Assert.Equal(1, GeneralStats.claimedChests.content);
			Assert.Equal("ReportProgress achievement_6_0 100", Social.Calls.Last(c => c.Contains("achievement_6_0")));
			Assert.True(GeneralStats.chestClaimed.content);
			Assert.Equal(5, Quests.activeQuests[0].extraInfo.content);
			Assert.Equal(new[] { 2, 3 }, Quests.activeQuests.Skip(1).Select(q => q.index.content));
			Assert.DoesNotContain(Quests.activeQuests, q => q.claimed.content);

			// With the chest open, a claim deals the next quest into its slot at once.
			QuestController.QuestInstance slot = Quests.activeQuests[1];
			slot.progress.SetValue(slot.qty);
			game.Press(() => Quests.Claim(1));
			Assert.Equal(4, slot.index.content);
			Assert.False(slot.claimed.content);
			Assert.Equal(1, GeneralStats.claimedChests.content);

			// The set is dealt again at local noon and midnight, when the "New quests" notification is due.
			double left = System.TimeSpan.Parse(Quests.timeLeftText.text).TotalSeconds;
			Assert.InRange(left - new ResetNotification(5, 10).GetTime(), -2, 2);

			// A new cycle shuts the chest again for the next set.
			game.Press(() => QuestController.SetNewStartTimeAndCheckIfMustUpdateQuests(true));
			Assert.False(GeneralStats.chestClaimed.content);
			Assert.Empty(Engine.Errors);
		}
	}
}
