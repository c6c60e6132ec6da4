/*
 * Tests the Games Platform screen over real HTTP against an in-process service: the environment
 * variable tells the app where the server listens and the platform singleton is cleared so each
 * test builds a new client. Most tests start the scene, press buttons and then issue wait before
 * reading output, because replies arrive in the background. Some tests call GamesPlatform.instance
 * directly with a callback, wait, and then inspect the captured result and lastViolations. Time
 * zone changes are undone in finally blocks so later tests see the machine's own zone.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using GamesPlatformService;
using Xunit;

// The Games Platform screen against the service stand-in, started here on a free port.
public class PlatformTests : GameTest
{
	/// <summary>
	/// Static, so one server is started once for the whole class and shared by all its tests.
	/// </summary>
	static readonly Server server = Server.Start( 0 );

	/// <summary>
	/// The reflection below looks the singleton up by the name _instance; if that field is renamed,
	/// GetField returns null and SetValue throws before any test runs.
	/// </summary>
	public PlatformTests()
	{
		// Points the app at this class's server.
		Environment.SetEnvironmentVariable( "GAMES_PLATFORM_URL", server.BaseUrl );
		// each test starts the app afresh, with no session or user from another test
		typeof( GamesPlatform ).GetField( "_instance", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
	}

	/// <summary>
	/// Without the wait, the session request would still be pending; P1 shows the End Session
	/// button absent after one frame and present after wait.
	/// </summary>
	string StartScreen()
	{
		return Start( "platform", "wait" );
	}

	string LogIn()
	{
		// P7 checks what this login prints and P9 relies on the token it leaves behind.
		return Do( "click Get HMAC App User", "wait" );
	}

	[Fact]
	public void P1_TheButtonsAppearOnceTheSessionIsMadeAndGoWhenItEnds()
	{
		Assert.DoesNotContain( "button End Session", Start( "platform", "frames 1", "screen" ) );
		var output = Do( "wait", "screen" );
		Assert.Contains( "Session created: True", output );
		Assert.Contains( "button End Session", output );

		// the end time goes in UTC, wherever the device is
		var zone = Environment.GetEnvironmentVariable( "TZ" );
		// Tokyo is nine hours ahead of UTC, so an end time written in local time would be off by
		// 32,400,000 ms and fail the one-minute check below.
		Environment.SetEnvironmentVariable( "TZ", "Asia/Tokyo" );
		// Clears the cached local zone so the changed TZ is read; the same call after restoring TZ
		// stops Tokyo time leaking into later tests.
		TimeZoneInfo.ClearCachedData();
		try
		{
			output = Do( "click End Session", "wait", "screen" );
		}
		finally
		{
			Environment.SetEnvironmentVariable( "TZ", zone );
			TimeZoneInfo.ClearCachedData();
		}
		Assert.Contains( "Session ended", output );
		// Captures the millisecond count inside the /Date(...)/ form; for the text session 7 ended
		// at /Date(1700000000000)/ group 1 is 1700000000000.
		var ended = long.Parse( Regex.Match( output, "session [0-9]+ ended at /Date\\(([0-9]+)\\)/" ).Groups[1].Value );
		// The reported end must lie between now and one minute earlier in UTC milliseconds; a
		// local offset of hours falls outside that range.
		Assert.InRange( DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - ended, 0, 60000 );
		// With the session ended, no button at all is drawn.
		Assert.DoesNotContain( "button", output );
	}

	[Fact]
	public void P1_ASessionRefusedWithViolationsReportsFailure()
	{
		StartScreen();
		bool? made = null;
		// The callback stores whether the session was made; starting as null lets Assert.False
		// tell a false answer from a callback that never ran.
		GamesPlatform.instance.createSession( -1, 0, ok => made = ok );
		Do( "wait" );
		Assert.False( made );
		// Assert.Single both requires exactly one violation and returns it for the type check.
		Assert.Equal( GamesPlatform.ViolationType.MinValue, Assert.Single( GamesPlatform.instance.lastViolations ).type );
	}

	[Fact]
	public void P2_StoreTreeCategoryTreeAndItemDetails()
	{
		StartScreen();
		var output = Do( "click Get Store Tree", "wait" );
		// Output lines print each object as <Outer+Type>: followed by its fields, so the store
		// tree is checked for a category and an item by id.
		Assert.Contains( "<GamesPlatform+CategoryDCv1>: id: 123", output );
		Assert.Contains( "<GamesPlatform+ItemDCv1>: id: 901", output );
		Assert.Contains( "<GamesPlatform+CategoryDCv1>: id: 125", Do( "click Get Category Tree", "wait" ) );
		Assert.Contains( "<GamesPlatform+ItemDCv1>: id: 901", Do( "click Get Item Details", "wait" ) );
	}

	[Fact]
	public void P3_CurrenciesAdjustmentsAndRedeeming()
	{
		StartScreen();
		Assert.Contains( "<GamesPlatform+CurrencyDCv1>: id: 19", Do( "click Get Currencies", "wait" ) );
		Assert.Contains( "<GamesPlatform+CurrencyAdjustmentDCv1>", Do( "click Get Currency Adjustments", "wait" ) );
		Assert.Contains( "Done redeeming currency adjustments", Do( "click Redeem Currency Adjustments", "wait" ) );
		// After redeeming, a second fetch is expected to print no adjustments, so redeeming
		// consumes them on the server.
		Assert.DoesNotContain( "<GamesPlatform+CurrencyAdjustmentDCv1>", Do( "click Get Currency Adjustments", "wait" ) );
	}

	[Fact]
	public void P4_TheServiceRecordsEachTrackingCall()
	{
		StartScreen();
		// Each tracking button is followed by wait so every request completes before the next
		// starts.
		var output = Do( "click Track Store View", "wait", "click Track Category Detail View", "wait", "click Track Category Click", "wait",
			"click Track Item Views", "wait", "click Track Item Clicks", "wait", "click Track IAP Purchase Error", "wait", "click Track Android IAP Purchase Error", "wait" );
		// The server logs each call as tracked plus its route, so each route checked here is under
		// Publisher/App/Tracking/.
		foreach( var path in new[] { "Store/View/Put", "Category/DetailView/Put", "Category/Click/Put", "Item/View/Put", "Item/Click/Put", "Item/InAppPurchase/Purchase/Error/Put", "Item/InAppPurchaseAndroid/Purchase/Error/Put" } )
			Assert.Contains( "tracked Publisher/App/Tracking/" + path, output );
		Assert.Contains( "Done tracking Android IAP purchase error", output );
	}

	[Fact]
	public void P5_ValidateAndTrackAPurchase()
	{
		StartScreen();
		Assert.Contains( "Item validated for purchase with violoation count: 0", Do( "click Validate Item for Purchase", "wait" ) );
		var output = Do( "click Track Item Purchase", "wait" );
		// The purchase line comes from the service and names item 901, the item the store tree
		// listed.
		Assert.Contains( "purchased ItemId=901", output );
		Assert.Contains( "Item track purchase with violoation count: 0", output );
	}

	[Fact]
	public void P6_ITunesProductIds()
	{
		StartScreen();
		Assert.Contains( "com.some.itemId", Do( "click Get iTunes Product Ids", "wait" ) );
	}

	[Fact]
	public void P7_AnHmacUserLogsInAndItsTokenOpensTheUserButtons()
	{
		StartScreen();
		var output = LogIn();
		Assert.Contains( "violations: 0", output );
		// The login result must carry a numeric user id and an upper-case hex token.
		Assert.Matches( "result: <GamesPlatform\\+LoginResultsDCv1>: userId: [0-9]+, authToken: [0-9A-F]+", output );
		// The user buttons only show after a frame has been drawn with the new token.
		Assert.Contains( "button Get App User Data", Do( "frames 1", "screen" ) );
	}

	[Fact]
	public void P7_AWrongSignatureIsRefused()
	{
		StartScreen();
		GamesPlatform.LoginResultsDCv1 result = null;
		// The signature passed here does not match, and the callback keeps the returned result for
		// inspection.
		GamesPlatform.instance.getHmacAppUserLogin( 1, Convert.ToBase64String( new byte[32] ), r => result = r );
		Do( "wait" );
		// A refused login still calls back, with a result whose token is null, and leaves no user
		// session.
		Assert.Null( result.authToken );
		Assert.Equal( GamesPlatform.ViolationType.InvalidFormat, Assert.Single( GamesPlatform.instance.lastViolations ).type );
		Assert.False( GamesPlatform.instance.hasUserSession );
	}

	[Fact]
	public void P8_AFacebookUserNeedsTheUnsetToken()
	{
		StartScreen();
		var output = Do( "click Get Facebook App User", "wait" );
		// The Facebook login needs an access token that is never set, so exactly one violation is
		// expected.
		Assert.Contains( "violations: 1", output );
		// the request with its token and the answer are not written to the log
		Assert.DoesNotContain( "response: ", output );
		var violation = Assert.Single( GamesPlatform.instance.lastViolations );
		// The violation names the AccessToken entity as Required.
		Assert.Equal( "AccessToken", violation.entity );
		Assert.Equal( GamesPlatform.ViolationType.Required, violation.type );
		// The login variant of the button is refused the same way.
		Assert.Contains( "violations: 1", Do( "click Get Facebook App User Login", "wait" ) );
	}

	[Fact]
	public void P9_UserDataLevelBalanceAndLogout()
	{
		StartScreen();
		LogIn();
		// no data stored yet: the service answers a null value
		Assert.Contains( "got app user data: ", Do( "frames 1", "click Get App User Data", "wait" ) );
		// Stored data is read back on the next get, and the response text stays out of the log.
		var output = Do( "click Put App User Data", "wait", "click Get App User Data", "wait" );
		Assert.Contains( "got app user data: some data here", output );
		Assert.DoesNotContain( "response: ", output );
		// Prints the appUserId the service was given for the Facebook auth mode.
		Assert.Contains( "put facebook auth mode. appUserId: ", Do( "click Put Facebook Auth Mode", "wait" ) );
		Assert.Contains( "tracked app user level", Do( "click Track App User Level", "wait" ) );
		// Balance is put, read and its change list counted in one run; each step waits for the
		// previous reply.
		output = Do( "click Put App User Balance", "wait", "click Get App User Balance", "wait", "click Get App User Balance Changes", "wait" );
		Assert.Contains( "get app user balance: <GamesPlatform+AppUserBalanceDCv1>: currencyId: 321, currentBalance: 12.5", output );
		Assert.Contains( "get app user balance changes: 1", output );

		// After logout and one frame, the user buttons are gone again.
		output = Do( "click Get App User Logout", "wait", "frames 1", "screen" );
		Assert.Contains( "app user logged out", output );
		Assert.DoesNotContain( "button Get App User Data", output );
	}

	[Fact]
	public void P9_AUserCallWithoutATokenAndAnUnknownItemAreRefused()
	{
		StartScreen();
		// Starts as a non-null marker so Assert.Null proves the callback ran and delivered null,
		// not that it never ran.
		string data = "unset";
		GamesPlatform.instance.getAppUserData( d => data = d );
		Do( "wait" );
		Assert.Null( data );

		// Item 424242 is unknown to the service, so validation is expected to report ItemId as not
		// existing.
		var item = new GamesPlatform.CustomItemValidationDCv1();
		item.itemId = 424242;
		item.quantity = 1;
		// The validation callback takes no result; the outcome is read from lastViolations after
		// the wait.
		GamesPlatform.instance.validateItemForPurchase( item, () => {} );
		Do( "wait" );
		Assert.Contains( GamesPlatform.instance.lastViolations, v => v.type == GamesPlatform.ViolationType.DoesNotExis && v.entity == "ItemId" );
	}
}
