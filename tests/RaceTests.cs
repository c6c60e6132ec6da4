using Xunit;

public class RaceTests : GameTest
{
	[Fact]
	public void R4_WaypointsCountInOrderAndThePositionComparesWithTheAI()
	{
		Assert.Contains( "label POSITION 1/3", Start( "race", "frames 1", "screen" ) );
		Assert.Contains( "label POSITION 2/3", Do( "trigger EnemyBike Waypoint0", "frames 1", "screen" ) );
		Assert.Contains( "label POSITION 2/3", Do( "trigger player Waypoint1", "frames 1", "screen" ) );
		Assert.Contains( "label POSITION 1/3", Do( "trigger player Waypoint0", "trigger player Waypoint1", "frames 1", "screen" ) );

		Assert.Contains( "label 2", Do( "frames 120", "screen" ) );
		Assert.Contains( "label 0", Do( "trigger player Waypoint2", "frames 1", "screen" ) );
	}
}
