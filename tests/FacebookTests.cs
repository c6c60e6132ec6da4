/*
 * Drives the facebook scene through GameTest: the back button returns to the points menu, then a
 * fresh start logs in, posts once and confirms.
 */
using Xunit;

public class FacebookTests : GameTest
{
	[Fact]
	public void F1_LoginOpensThePostDialogOnceThenTheConfirmationGoesBack()
	{
		Assert.Contains( "label Your Points", Start( "facebook", "click backButtonTexture", "screen" ) );

		Start( "facebook", "frames 1" );
		try
		{
			var output = Do( "click loginButtonTexture", "frames 30", "screen" );
			Assert.Contains( "FacebookBinding.login", output );
			// Splitting on newlines and requiring exactly one matching line fails if thirty frames
			// open the post dialog twice.
			Assert.Single( output.Split( '\n' ), line => line.Contains( "showPostMessageDialogWithOptions" ) );
			foreach( var option in new[] { "link: http://www.motostudio.example", "picture: http://www.motostudio.example/game/appicon.png", "name: Moto Studio's iPhone Game!", "caption: Check out", "description: Hey its finally out" } )
				Assert.Contains( option, output );
			Assert.Contains( "box confirmLabelTexture", output );
			Assert.Contains( "label Your Points", Do( "click confirmButtonTexture", "screen" ) );
		}
		finally
		{
			// The login lives in static state shared by later tests, so it is undone even when an
			// assertion fails.
			FacebookBinding.logout();
		}
	}
}
