/*
 * Checks how remote config values reach the game. Each test writes the JSON served as
 * remoteconfig.json in the run's data folder, runs start-up until input is taken, then reads
 * scenario prices from GeneralStats. The first test carries a fetched price into a second run on
 * the same data. The second drives repeated fetches by advancing the engine clock past the
 * one-minute interval that the served JSON sets.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class RemoteTests {

	/// <summary>
	/// Overwrites the served file, so each later fetch reads whatever it holds at that moment.
	/// </summary>
	static void Serve(string data, string json) {
		File.WriteAllText(Path.Combine(data, "remoteconfig.json"), json);
	}

	[Fact]
	public void ThePriceFromTheServerIsReadAfterTheFetchAndKeptForTheNextRun() {
		using (GameRun first = new GameRun(toMenu: false)) {
			Serve(first.Data, "{\"scenarioPrices_1\": 7}");
			first.UntilInput();
			Assert.Equal(7, GeneralStats.scenarioPrices[1].content);
			Assert.Equal(25, GeneralStats.scenarioPrices[2].content);
			using (GameRun next = new GameRun(first.Data, toMenu: false)) {
				// Steps up to 600 frames until SaveCentral reports it is initialized, so the
				// asserts read loaded values and not defaults.
				for (int i = 0; i < 600 && !SaveCentral.initialized; i++) Engine.Frame();
				Assert.False(ServerConfigs.providers[0].getFirst);
				Assert.Equal(7, GeneralStats.scenarioPrices[1].content);
				Assert.Empty(Engine.Errors);
			}
		}
	}

	[Fact]
	public void WithoutAValueTheDefaultIsReadAndAFailedFetchKeepsTheCachedOne() {
		using (GameRun game = new GameRun(toMenu: false)) {
			// The server's own interval setting: a new fetch every minute.
			Serve(game.Data, "{\"configMinutesFirebase\": 1}");
			game.UntilInput();
			Assert.Equal(15, GeneralStats.scenarioPrices[1].content);
			Serve(game.Data, "{\"configMinutesFirebase\": 1, \"scenarioPrices_1\": 7}");
			Engine.Run(61f);
			Assert.Equal(7, GeneralStats.scenarioPrices[1].content);
			// The server cannot answer: the value cached from the last fetch stays.
			Serve(game.Data, "{");
			Engine.Run(61f);
			Assert.Equal(7, GeneralStats.scenarioPrices[1].content);
			// The server answers without the value: back to the default.
			Serve(game.Data, "{\"configMinutesFirebase\": 1}");
			Engine.Run(61f);
			Assert.Equal(15, GeneralStats.scenarioPrices[1].content);
			Assert.Empty(Engine.Errors);
		}
	}
}
