/*
 * Covers saved progress in two ways. One test writes prefs in a run and reads them back in a new
 * run over the same data folder. The other builds a cloud save with Firebase Database and checks
 * how SaveCentral.Merge combines it with local prefs. CloudSave is the shared step: it writes
 * values under the player's save path and reads that node back as the snapshot Merge takes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Database;
using UnityEngine;
using Xunit;

public class SaveTests {

	[Fact]
	public void ProgressSetInOneRunIsReadInTheNext() {
		using (GameRun first = new GameRun()) {
			first.Press(() => GeneralStats.AddCoins(25));
			Assert.Equal(25, GeneralStats.coins.content);
			// Not written to disk at once: the engine writes it at the end of the frame.
			first.Press(() => (SaveCentral.GetPref("noads") as PrefBool).SetValue(true, false));
			using (GameRun second = new GameRun(first.Data)) {
				Assert.Equal(25, GeneralStats.coins.content);
				Assert.Equal(25, GeneralStats.totalCoins.content);
				Assert.True((SaveCentral.GetPref("noads") as PrefBool).content);
				Assert.Empty(Engine.Errors);
			}
		}
	}

	/// <summary>
	/// Each key is prefixed with the save path, so "coins" lands at
	/// /users/&lt;id&gt;/&lt;game&gt;/coins; one engine frame lets both the update and the read
	/// complete before Result is taken.
	/// </summary>
	static DataSnapshot CloudSave(Dictionary<string, object> values) {
		string save = "/users/" + Octahedron.id.content + "/" + Octahedron.game + "/";
		Dictionary<string, object> update = new Dictionary<string, object>();
		foreach (KeyValuePair<string, object> v in values) {
			update[save + v.Key] = v.Value;
		}
		FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(update);
		Task<DataSnapshot> read = FirebaseDatabase.DefaultInstance.GetReference(save).GetValueAsync();
		Engine.Frame();
		return read.Result;
	}

	[Fact]
	public void MergeTakesTheCloudValueByEachPrefsMergeType() {
		using (GameRun game = new GameRun()) {
			// The handler keeps the last sync state Merge reports, checked once Merge returns.
			SaveCentral.SyncState? state = null;
			SaveCentral.onMerge += s => state = s;
			game.Press(() => {
				GeneralStats.coins.SetValue(10);
				GeneralStats.record.SetValue(50);
				MainMenuController.instance.GoToScreen(2);
				GeneralStats.chefsProgression.prefs[0].SetValue(3);
				GeneralStats.chefsEquipped.prefs[1].SetValue(2);
			});
			// One second lets GoToScreen(2) settle, so actualScenario reads 2 locally before the
			// cloud snapshot is merged.
			Engine.Run(1f);
			Assert.Equal(2, GeneralStats.actualScenario.content);
			DataSnapshot cloud = CloudSave(new Dictionary<string, object> {
				{ "coins", 30 }, { "record", 20 }, { "actualScenaario", 1 }, { "options_music", false },
				{ "chefProgression/0", 5 }, { "chefsEquipped/1", 3 }, { "chefsEquipped/2", 1 } });
			// Merge is given 7 as the server's save count; both saveCount and saveCountServer read
			// 8 afterwards, one more than that.
			game.Press(() => SaveCentral.Merge(cloud, 7));
			Assert.Equal(SaveCentral.SyncState.Changed, state);
			Assert.Equal(30, GeneralStats.coins.content);                      // Greater
			Assert.Equal(50, GeneralStats.record.content);
			Assert.Equal(1, GeneralStats.actualScenario.content);              // Lower
			Assert.True(Options.music.content);                                // Local
			Assert.Equal(8, GeneralStats.chefsProgression.prefs[0].content);   // Incremental: 5 + 3
			Assert.Equal(2, GeneralStats.chefsEquipped.prefs[1].content);      // UploadChanges: changed here
			Assert.Equal(1, GeneralStats.chefsEquipped.prefs[2].content);      // not changed here
			Assert.Equal(8, SaveCentral.saveCount.content);
			Assert.Equal(8, SaveCentral.saveCountServer.content);
			// The merge ends the sync by uploading the result.
			Engine.Run(0.5f);
			Assert.False(Octahedron.processing);
			Assert.False(SaveCentral.NeedsUpdate());

			// Incremental adds what each side added since that upload (8): 2 in the cloud, 1 here.
			game.Press(() => GeneralStats.chefsProgression.prefs[0].Add(1));
			cloud = CloudSave(new Dictionary<string, object> { { "chefProgression/0", 10 } });
			game.Press(() => SaveCentral.Merge(cloud, 8));
			Assert.Equal(11, GeneralStats.chefsProgression.prefs[0].content);
			Engine.Run(0.5f);
			Assert.Empty(Engine.Errors);
		}
	}
}
