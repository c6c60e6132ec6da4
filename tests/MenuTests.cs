/*
 * Exercises the menu scene by feeding GameTest click, swipe, frame and prefs commands and
 * searching the printed text. Each test gets its own prefs file from GameTest, so values set
 * through PlayerPrefs before Start only affect that test. A second Start in the same test reruns
 * the scene against the prefs the first run saved, which is how saving and later loading are
 * checked. Static switches on the billing binding are restored in finally blocks because the
 * engine's state outlives a test.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void M1_StartUpWritesTheUnlockTablesAndStartsTheServices()
	{
		var output = Start( "menu", "frames 1", "screen", "prefs" );
		// The unlock tables come out of the prefs dump as tab-separated lines of type, key and
		// value, so each assertion pins one written entry.
		Assert.Contains( "i\tBike unlock count\t2", output );
		Assert.Contains( "i\tBike unlock XP 1\t500", output );
		Assert.Contains( "i\tLevel unlock count\t3", output );
		Assert.Contains( "i\tLevel unlock XP 2\t2000", output );
		Assert.Contains( "IABAndroid.init", output );
		Assert.Contains( "MobclixAndroid.requestFullScreenAd", output );
		Assert.Contains( "FacebookAndroid.init", output );
		Assert.Contains( "label Your Points 0", output );
	}

	[Fact]
	public void M2_BikeChoiceWrapsAndIsSaved()
	{
		// Only the bike page is opened here; later Do calls start from that screen.
		Start( "menu", "click playGameTexture" );
		Assert.Contains( "bike1 active True", Do( "show bike1" ) );
		// From bike1, one click on next shows bike2.
		Assert.Contains( "bike2 active True", Do( "click nextTexture", "show bike2" ) );
		// one swipe, over two frames, moves one bike on
		Assert.Contains( "bike1 active True", Do( "swipe -40", "swipe -40", "frames 1", "show bike1" ) );
		Assert.Contains( "bike2 active True", Do( "swipe 40", "frames 1", "show bike2" ) );
		// Leaving the bike page and opening the level page stores the choice: bike1, after the
		// swipes, is saved as 1.
		Assert.Contains( "i\tselectedCar\t1", Do( "click backTexture", "click selectLevelTexture", "prefs" ) );
	}

	[Fact]
	public void M2_ABikeNeedsItsUnlockExperience()
	{
		// With no experience, bike2 cannot go on to level select, so the runner reports the button
		// as not drawn.
		Assert.Contains( "no button selectLevelTexture was drawn", Start( "menu", "click playGameTexture", "click nextTexture", "click selectLevelTexture" ) );

		PlayerPrefs.SetInt( "Player XP", 500 );
		// 500 is the figure M1 expects for the first bike unlock XP entry; with it set before the
		// second Start, bike2 goes through and is saved as 2.
		Assert.Contains( "i\tselectedCar\t2", Start( "menu", "click playGameTexture", "click nextTexture", "click selectLevelTexture", "prefs" ) );
	}

	[Fact]
	public void M3_LevelChoiceWrapsAndRaceLoadsAnUnlockedLevel()
	{
		Start( "menu", "click playGameTexture", "click selectLevelTexture" );
		// Going back from the first level is expected to wrap to level3.
		Assert.Contains( "level3 active True", Do( "click backTexture", "show level3" ) );
		// Level3 is locked with zero experience, so its race button is not drawn.
		Assert.Contains( "no button raceTexture was drawn", Do( "click raceTexture" ) );
		// Next from level3 wraps to level1, whose race button loads scene index 1 within two
		// frames.
		Assert.Contains( "label POSITION 1/3", Do( "click nextTexture", "click raceTexture", "frames 2", "screen" ) );
		Assert.Equal( 1, Application.loadedLevel );
	}

	[Fact]
	public void M3_TheLevelUnlockOpensTheNextLevel()
	{
		// A stored level unlock of 2 makes the second level, one click on next from the first,
		// raceable, and it loads as scene 2.
		PlayerPrefs.SetInt( "Level unlock", 2 );
		Start( "menu", "click playGameTexture", "click selectLevelTexture", "click nextTexture", "click raceTexture", "frames 2" );
		Assert.Equal( 2, Application.loadedLevel );
	}

	[Fact]
	public void M4_BillingAnswersUnpaidAndNothingUnlocks()
	{
		// Both buy buttons and the restore button run with the billing binding left unpaid.
		var output = Start( "menu", "click playGameTexture", "click buyTexture", "click selectLevelTexture", "click buyTexture", "click mainMenuTexture",
			"click otherOptionsTexture", "click restorePurchasesTexture", "prefs" );
		Assert.Contains( "IABAndroid: purchase failed: allbikesfull", output );
		Assert.Contains( "IABAndroid: purchase failed: alllevelsfull", output );
		Assert.Contains( "IABAndroid.restoreTransactions: 0 found", output );
		Assert.DoesNotContain( "Purchased", output );
	}

	[Fact]
	public void M4_APaidPurchaseUnlocksAllBikesAndLevels()
	{
		// Setting this static switch makes the billing binding answer purchases as paid; it is
		// reset in finally so other tests see it unpaid.
		IABAndroid.paid = true;
		try
		{
			var output = Start( "menu", "click playGameTexture", "click buyTexture", "click nextTexture", "click selectLevelTexture",
				"click buyTexture", "click backTexture", "click raceTexture", "frames 2" );
			// Buying all bikes lets bike2 through without experience, so it is saved as 2.
			Assert.Contains( "i\tselectedCar\t2", Do( "prefs" ) );
			Assert.Contains( "i\tPurchasedBikes\t1", Do( "prefs" ) );
			Assert.Contains( "i\tPurchasedLevels\t1", Do( "prefs" ) );
			// After buying all levels, back from level1 reaches level3, and that one now races.
			Assert.Equal( 3, Application.loadedLevel );
		}
		finally
		{
			IABAndroid.paid = false;
		}
	}

	[Fact]
	public void M5_TheQualityIsSavedAndAppliedAtTheNextStart()
	{
		// Picking low quality is expected to store Quality as 1.
		Assert.Contains( "i\tQuality\t1", Start( "menu", "click otherOptionsTexture", "click optionsTexture", "click lowQualityTexture", "prefs" ) );
		Start( "menu", "frames 1" );
		// The second Start reads that stored value and applies it as the fastest quality level.
		Assert.Equal( QualityLevel.Fastest, QualitySettings.currentLevel );
	}

	[Fact]
	public void M6_HelpCreditsLinksWebsiteAndPaidVersion()
	{
		Start( "menu", "click otherOptionsTexture" );
		Assert.Contains( "label helpTextures1", Do( "click helpTexture", "screen" ) );
		Assert.Contains( "label creditsMenuTexture", Do( "click mainMenuTexture", "click creditsTexture", "screen" ) );
		// Each link check returns to the main menu first, since every button opens from there.
		Assert.Contains( "OpenURL http://links.example/link2", Do( "click mainMenuTexture", "click linksTexture", "click link2" ) );
		Assert.Contains( "OpenURL http://www.motostuntteam.example", Do( "click mainMenuTexture", "click websiteTexture" ) );
		Assert.Contains( "OpenURL http://store.example/app/", Do( "click mainMenuTexture", "click paidVersionTexture" ) );
	}

	[Fact]
	public void M7_ShareOnFacebookPostsThenConfirms()
	{
		Start( "menu", "click otherOptionsTexture", "click shareTexture" );
		Assert.Contains( "FacebookAndroid.showLoginDialog", Do( "click loginButtonTexture" ) );
		Assert.Contains( "FacebookAndroid.logout", Do( "click logoutButtonTexture" ) );
		Assert.Contains( "link: http://www.motostuntteam.example, name: Moto Stunt Team's iPhone Game!, picture: http://www.motostuntteam.example/game/icon.png, caption: Check out MST's motorcycle game...",
			Do( "click postButtonTexture" ) );
		Assert.Contains( "box confirmLabelTexture", Do( "screen" ) );
		Assert.Contains( "button shareTexture", Do( "click confirmButtonTexture", "screen" ) );
	}

	[Fact]
	public void M8_ResetDataAndQuit()
	{
		PlayerPrefs.SetInt( "Player XP", 1500 );
		// The 1500 XP set beforehand is zeroed by Reset.
		Assert.Contains( "i\tPlayer XP\t0", Start( "menu", "click Reset", "prefs" ) );
		Assert.Contains( "Application.Quit", Do( "press escape" ) );
		// Quitting is recorded on the host rather than ending the test process, so the flag can be
		// read here.
		Assert.True( Host.QuitRequested );

		// A fresh Start proves the quit button alone also quits.
		Assert.Contains( "Application.Quit", Start( "menu", "click quitTexture" ) );
	}
}
