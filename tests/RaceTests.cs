/*
 * Plays the race scene through text commands: held axes, touches, tilts, gate triggers, collisions
 * and frame counts, then reads show, screen and prefs output. Gate triggers sent by name let a
 * test move either rider round the course without driving it, which is how lap counting, positions
 * and race end are checked. Some tests reach into the scene directly, destroying or creating
 * objects, adding components or setting rotations between commands. PlayerPrefs values set before
 * Start feed high score, experience and bike choice, and are written to the per-test prefs file.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
	/// <summary>
	/// One lap is the six gate triggers in order for the object named player.
	/// </summary>
	static readonly string[] Lap = { "trigger player Waypoint0", "trigger player Waypoint1", "trigger player Waypoint2", "trigger player Waypoint3", "trigger player Waypoint4", "trigger player Waypoint5" };

	string[] ThreeLaps( string who )
	{
		// Repeats the lap three times, flattens it to eighteen commands and swaps the rider name
		// in; ThreeLaps("EnemyBike") runs from "trigger EnemyBike Waypoint0" to "trigger EnemyBike
		// Waypoint5" three times over.
		return Enumerable.Repeat( Lap, 3 ).SelectMany( l => l ).Select( c => c.Replace( "player", who ) ).ToArray();
	}

	[Fact]
	public void R1_TheChosenBikeSpawnsAndTheCameraFollowsWithTheTilt()
	{
		var output = Start( "race", "frames 2", "show player", "show Main Camera" );
		Assert.Contains( "Bike(Clone) active True position (0, 0, 0)", output );
		Assert.Contains( "Main Camera active True position (0, 5, -10)", output );
		// Tilting the device for thirty frames is expected to turn the camera to this rotation.
		Assert.Contains( "rotation (26.57, 0, 315)", Do( "tilt 0 -0.5 0", "frames 30", "show Main Camera" ) );
	}

	[Fact]
	public void R1_ARespawnPointThatAppearsLaterGetsTheBike()
	{
		Start( "race" );
		// Removing the respawn point before any frame runs leaves no place to spawn, and the test
		// expects neither a player nor error text.
		Object.Destroy( GameObject.Find( "Respawn" ) );
		var output = Do( "frames 2", "show player" );
		Assert.Contains( "no object player", output );
		Assert.DoesNotContain( "Error", output );
		// Only the tag matters for pickup: a bare object tagged Respawn gets the bike on the next
		// frame.
		new GameObject( "Respawn" ) { tag = "Respawn" };
		Assert.Contains( "Bike(Clone) active True", Do( "frames 1", "show player" ) );
	}

	[Fact]
	public void R2_ThrottleBrakeReverseCoastAndSteering()
	{
		// the enemy bike sent four gates ahead, off the start straight, so that it does not fight
		Start( "race", "frames 1", "trigger EnemyBike Waypoint0", "trigger EnemyBike Waypoint1", "trigger EnemyBike Waypoint2", "trigger EnemyBike Waypoint3", "touch throttleTexture" );
		// After 175 frames of throttle the bike is still reported stationary; the dial reads 199
		// only after 460 frames more.
		Assert.Contains( "velocity (0, 0, 0)", Do( "frames 175", "show player" ) );
		Assert.Contains( "text speedText: 199", Do( "frames 460", "screen" ) );
		// Releasing the throttle lets the speed fall, 199 to 185 over sixty frames.
		Assert.Contains( "text speedText: 185", Do( "release throttleTexture", "frames 60", "screen" ) );
		Assert.Contains( "animation stoppie 180", Do( "touch brakeTexture", "frames 10", "show Rider" ) );
		// Braking long enough carries the speed below zero, and the rider then plays the backwards
		// animation.
		var output = Do( "frames 290", "screen", "show Rider" );
		Assert.Contains( "text speedText: -5", output );
		Assert.Contains( "animation backwards", output );

		// Steering a bike at rest leaves it unrotated and still.
		Assert.Contains( "rotation (0, 0, 0) velocity (0, 0, 0)", Do( "release brakeTexture", "frames 30", "tilt 0 -1 0", "frames 30", "show player" ) );
		output = Do( "touch throttleTexture", "frames 30", "show player", "show Rider" );
		// With throttle applied the tilt now turns the bike, so its start pose no longer appears.
		Assert.DoesNotContain( "Bike(Clone) active True position (0, 0, 0) rotation (0, 0, 0)", output );
		Assert.Contains( "animation drive-right", output );
	}

	[Fact]
	public void R3_TheHudShowsSpeedScoreCheckpointTimePositionAndHealth()
	{
		var output = Start( "race", "frames 2", "screen" );
		// Every HUD element is checked in the same first screen: dial, needle, speed, score,
		// timer, position and full health bar.
		foreach( var shown in new[] { "texture dialTex", "texture needleTex", "text speedText: 0", "label SCORE 0", "label 0", "label POSITION 1/3", "texture healthBarTex5" } )
			Assert.Contains( shown, output );
	}

	[Fact]
	public void R4_ARideThroughTheGatesCountsThemAndThePositionComparesWithTheAI()
	{
		// Holding the Vertical axis at 1 keeps the throttle on for every frame that follows.
		Assert.Contains( "label POSITION 1/3", Start( "race", "axis Vertical 1", "frames 400", "screen" ) );
		// the enemy bike, past the rider its hits have crashed, has gone through one gate more
		Assert.Contains( "label POSITION 2/3", Do( "frames 200", "screen" ) );
		var output = Do( "frames 330", "screen" );
		Assert.Contains( "label 0", output );
		Assert.Contains( "label POSITION 2/3", output );
	}

	[Fact]
	public void R4_AWaypointOutOfOrderDoesNotCount()
	{
		Start( "race", "frames 1" );
		// One gate for the enemy and none for the player puts the player second.
		Assert.Contains( "label POSITION 2/3", Do( "trigger EnemyBike Waypoint0", "frames 1", "screen" ) );
		// Waypoint1 before Waypoint0 is not counted, so the player stays second.
		Assert.Contains( "label POSITION 2/3", Do( "trigger player Waypoint1", "frames 1", "screen" ) );
		// Taken in order, two gates against the enemy's one put the player first.
		Assert.Contains( "label POSITION 1/3", Do( "trigger player Waypoint0", "trigger player Waypoint1", "frames 1", "screen" ) );
	}

	[Fact]
	public void R5_HitsScoreTheLastCrashesTheEnemyAndTricksScoreWithACharge()
	{
		Start( "race", "axis Vertical 1", "frames 380" );
		// Four attacks forty frames apart near the enemy score 70 in all, and the last one crashes
		// the enemy rider.
		var output = Do( "press Attack", "frames 40", "press Attack", "frames 40", "press Attack", "frames 40", "press Attack", "frames 40", "screen", "show EnemyBikeRider" );
		Assert.Contains( "label SCORE 70", output );
		Assert.Contains( "texture trickTexture", output );
		Assert.Contains( "EnemyBikeRider active True", output );
		Assert.Contains( "animation crash", output );

		Assert.Contains( "animation trick-", Do( "press Trick", "show Rider" ) );
		// The trick uses the charge the hits built up, raising the score from 70 to 85.
		Assert.Contains( "label SCORE 85", Do( "frames 130", "screen" ) );
	}

	[Fact]
	public void R5_AnAttackOutOfRangeAndATrickWithoutChargeScoreNothing()
	{
		Start( "race", "axis Vertical 1", "frames 200" );
		// At this distance the kick animates but nothing is in reach.
		Assert.Contains( "animation kick-right", Do( "press Attack", "show Rider" ) );
		Assert.Contains( "label SCORE 0", Do( "frames 1", "screen" ) );
		// No hit has charged the trick, so pressing it starts no trick animation.
		Assert.DoesNotContain( "animation trick-", Do( "frames 60", "press Trick", "show Rider" ) );
	}

	[Fact]
	public void R6_TheEnemyHitsBackTheLastHitCrashesAndRemountRecovers()
	{
		Start( "race", "axis Vertical 1", "frames 380" );
		// The enemy has already cost one bar of health at this point.
		Assert.Contains( "texture healthBarTex4", Do( "screen" ) );
		Assert.Contains( "animation crash", Do( "frames 120", "show Rider" ) );
		Assert.Contains( "animation drive-crash-standup", Do( "frames 90", "show Rider" ) );
		// Remounting after the crash restores the full bar.
		Assert.Contains( "texture healthBarTex5", Do( "press Remount", "screen" ) );
	}

	[Fact]
	public void R7_NitroRunsForAWhileAndTheAIStopsTargeting()
	{
		Start( "race", "axis Vertical 1", "frames 330" );
		var output = Do( "press Nitro", "show Rider", "screen" );
		// The nitro button disappears while nitro runs.
		Assert.Contains( "animation drive-nitro audio nitroClip", output );
		Assert.DoesNotContain( "texture nitroTexture", output );
		// Health is still full a hundred frames later, as the enemy is no longer attacking; the
		// button is back a hundred frames after that.
		Assert.Contains( "texture healthBarTex5", Do( "frames 100", "screen" ) );
		Assert.Contains( "texture nitroTexture", Do( "frames 100", "screen" ) );
	}

	[Fact]
	public void R8_TheAIStartsFollowsTheGatesStuntsAndCrashes()
	{
		var output = Start( "race", "frames 240", "show AICar", "show EnemyBike" );
		// The computer car has not moved from its start yet, while the enemy bike has left its
		// start.
		Assert.Contains( "AICar active True position (-3, 0, -10)", output );
		Assert.DoesNotContain( "EnemyBike active True position (3, 0, -5)", output );

		// Sending activate to the car trigger starts the car, and it then leaves its start
		// position.
		Assert.Contains( "Activating car", Do( "send CarTrigger activate" ) );
		output = Do( "frames 300", "show AICar", "show EnemyBikeRider" );
		Assert.DoesNotContain( "position (-3, 0, -10)", output );
		Assert.Contains( "animation trick-", output );

		// gate by gate round the course and on into its second lap, past gate 0 and then gate 1 again
		Assert.Contains( "EnemyBike active True position (-1.3, 0.25, 150.27)", Do( "frames 1140", "show EnemyBike" ) );
		Assert.Contains( "EnemyBike active True position (-0.02, 0.25, 250.25)", Do( "frames 120", "show EnemyBike" ) );

		// rammed, both crash and then recover
		output = Do( "collide AICar EnemyBike 60", "frames 1", "show EnemyBike", "show AICar" );
		// Splitting on the animation name yields one more piece than there are matches, so 3
		// pieces mean both riders crashed.
		Assert.Equal( 2, output.Split( "animation crash" ).Length - 1 );
		Assert.Contains( "animation drive-loop", Do( "frames 300", "show EnemyBikeRider" ) );
	}

	[Fact]
	public void R8_AStuntDrawsAnyOfTheEnemysTricks()
	{
		Start( "race", "frames 240" );
		// Six rounds of stunt trigger, show and 130 frames, sent as one flat command list; both
		// trick animations are expected to appear across them.
		var output = Do( Enumerable.Repeat( new[] { "trigger EnemyBike StuntTrigger", "show EnemyBikeRider", "frames 130" }, 6 ).SelectMany( c => c ).ToArray() );
		Assert.Contains( "animation trick-superman", output );
		Assert.Contains( "animation trick-nohands", output );
	}

	[Fact]
	public void R8_AComputerCarChecksOffEachWaypointOnceALap()
	{
		Start( "race", "frames 1" );
		// The component is added to the car by hand and fed triggers directly, without frames
		// running between calls.
		var car = (ACComputerCheckpoints)GameObject.Find( "AICar" ).AddComponent( typeof( ACComputerCheckpoints ) );
		// Twenty fresh colliders on objects named Cube stand for the waypoints.
		var cubes = Enumerable.Range( 0, 20 ).Select( i => (Collider)new GameObject( "Cube" ).AddComponent( typeof( Collider ) ) ).ToArray();
		foreach( var cube in cubes )
			car.OnTriggerEnter( cube );
		// On the first pass each waypoint is renamed Cube1.
		Assert.All( cubes, cube => Assert.Equal( "Cube1", cube.gameObject.name ) );
		// the twentieth waypoint ends the lap, so the next lap checks them off again
		foreach( var cube in cubes )
			car.OnTriggerEnter( cube );
		Assert.All( cubes, cube => Assert.Equal( "Cube2", cube.gameObject.name ) );
	}

	[Fact]
	public void R9_AHardCollisionThrowsARagdollAndEndsTheGame()
	{
		Start( "race", "axis Vertical 1", "frames 240" );
		// A hard hit from the enemy bike swaps the player bike for a ragdoll and a static bike.
		var output = Do( "collide player EnemyBike 60", "frames 1", "show player", "show Ragdoll(Clone)", "show StaticBike(Clone)", "show Main Camera" );
		Assert.Contains( "Bike(Clone) active False", output );
		Assert.Contains( "Ragdoll(Clone) active True", output );
		Assert.Contains( "StaticBike(Clone) active True", output );
		// C# evaluates the first argument before the second, so the camera is read before and
		// after thirty frames and the two outputs must differ.
		Assert.DoesNotContain( Do( "show Main Camera" ), Do( "frames 30", "show Main Camera" ) );
		// The game-over screen follows 270 frames later.
		Assert.Contains( "label GAME OVER", Do( "frames 270", "screen" ) );
	}

	[Fact]
	public void R10_PauseFreezesTheRaceShowsTheBannerAndResumes()
	{
		Start( "race", "axis Vertical 1", "frames 240" );
		// another finger on the screen, listed after the pause touch
		var output = Do( "touch pauseTexture", "touch throttleTexture", "frames 2", "screen" );
		Assert.Contains( "MobclixAndroid.showBanner", output );
		Assert.Contains( "button resumeGameTexture", output );
		var paused = Do( "show player" );
		// While paused, sixty frames leave the player's output unchanged.
		Assert.Equal( paused, Do( "frames 60", "show player" ) );

		Assert.Contains( "MobclixAndroid.hideBanner", Do( "click resumeGameTexture" ) );
		// After resuming, one frame is enough to move the player.
		Assert.NotEqual( paused, Do( "frames 1", "show player" ) );
		// lifted, then tapped again, it pauses again
		Assert.Contains( "button resumeGameTexture", Do( "release pauseTexture", "release throttleTexture", "frames 1", "touch pauseTexture", "frames 2", "screen" ) );
		// Restart puts the bike back at the origin.
		Assert.Contains( "position (0, 0, 0)", Do( "release pauseTexture", "click restartGameTexture", "frames 1", "show player" ) );
		// The Pause input opens the same menu, from which the main menu is reached.
		Assert.Contains( "label Your Points", Do( "press Pause", "click mainMenuTexture", "frames 1", "screen" ) );
	}

	[Fact]
	public void R11_TheLastLapEndsTheRaceWithBonusHighScoreAndUnlocks()
	{
		Start( "race", "frames 1" );
		// Eighteen gate triggers finish three laps, and one frame lets the finish show before the
		// prefs are dumped.
		var output = Do( ThreeLaps( "player" ).Concat( new[] { "frames 1", "show LevelControl", "screen", "prefs" } ).ToArray() );
		Assert.Contains( "audio finishClip", output );
		Assert.Contains( "label Race Finished", output );
		// Finishing first with no prior score gives 2000, saved as the high score and as
		// experience.
		Assert.Contains( "label SCORE  2000", output );
		Assert.Contains( "label YOU GOT A HIGH SCORE!", output );
		Assert.Contains( "label YOU UNLOCKED A NEW LEVEL!", output );
		Assert.Contains( "i\tPlayer Score\t2000", output );
		Assert.Contains( "i\tPlayer XP\t2000", output );
		// 2000 experience reaches the second level unlock, which the menu tests expect at 2000 XP.
		Assert.Contains( "i\tLevel unlock\t2", output );
		Assert.Contains( "label Your Points 2000", Do( "click mainMenuTexture", "frames 1", "screen" ) );
	}

	[Fact]
	public void R11_SecondPlaceGetsItsBonusAndNoHighScoreOrUnlock()
	{
		PlayerPrefs.SetInt( "Player Score", 5000 );
		Start( "race", "frames 1" );
		// Three laps plus gate 0 of the next put the enemy ahead before the player finishes.
		Do( ThreeLaps( "EnemyBike" ).Append( "trigger EnemyBike Waypoint0" ).ToArray() );
		var output = Do( ThreeLaps( "player" ).Concat( new[] { "frames 1", "screen", "prefs" } ).ToArray() );
		Assert.Contains( "label SCORE  1000", output );
		Assert.DoesNotContain( "HIGH SCORE!", output );
		Assert.DoesNotContain( "NEW LEVEL", output );
		// The stored high score of 5000 beats the race's 1000, so it is kept and no unlock is
		// shown.
		Assert.Contains( "i\tPlayer Score\t5000", output );
	}

	[Fact]
	public void R12_LeavingTheBoundsEndsTheGame()
	{
		PlayerPrefs.SetInt( "Player Score", 300 );
		PlayerPrefs.SetInt( "Player XP", 700 );
		// steered off the track, into the bounds beside the start straight
		var output = Start( "race", "axis Vertical 1", "frames 240", "tilt 0 1 0", "frames 200", "screen" );
		Assert.Contains( "MobclixAndroid.displayFullScreenAd", output );
		Assert.Contains( "label GAME OVER", output );
		Assert.Contains( "label SCORE  0", output );
		Assert.Contains( "label HIGH SCORE  300", output );
		Assert.Contains( "label EXPERIENCE  700", output );
		// Restart from game over puts the bike back at the origin.
		Assert.Contains( "position (0, 0, 0)", Do( "click restartGameTexture", "frames 1", "show player" ) );
	}

	[Fact]
	public void R13_APedestrianWalksAndFallsAsARagdollWhenHit()
	{
		Assert.Contains( "Pedestrian active True position (10, 1, -8.48)", Start( "race", "frames 61", "show Pedestrian" ) );
		// at the end of its path it stays
		var end = Do( "frames 600", "show Pedestrian" );
		Assert.Contains( "position (10, 1, 3.72)", end );
		Assert.Equal( end, Do( "frames 60", "show Pedestrian" ) );
		// A hit from the player replaces the pedestrian with a ragdoll.
		var output = Do( "collide Pedestrian player 5", "frames 1", "show Pedestrian", "show PedestrianRagdoll(Clone)" );
		Assert.Contains( "Pedestrian active False", output );
		Assert.Contains( "PedestrianRagdoll(Clone) active True", output );
	}

	[Fact]
	public void R14_TheSceneryMoves()
	{
		var output = Start( "race", "frames 61", "show Rotator", "show FuelCell", "show Skybox", "show Flag" );
		// After 61 frames the rotator has turned and the fuel cell is tilted to these angles,
		// while the skybox sits at the camera's start position.
		Assert.Contains( "Rotator active True position (0, 0, 0) rotation (0, 55.92, 0)", output );
		Assert.Contains( "FuelCell active True position (0, 0, 0) rotation (333.43, 180, 0)", output );
		Assert.Contains( "Skybox active True position (0, 5, -10)", output );
		Assert.Contains( "animation wave", output );
		// The flag waves at first and rests seventy frames later.
		Assert.Contains( "animation rest", Do( "frames 70", "show Flag" ) );
	}

	[Fact]
	public void R15_TheCarDrivesAfterGoAndShiftsGears()
	{
		PlayerPrefs.SetInt( "selectedCar", 2 );
		// Selected car 2 spawns the car instead of the bike.
		Assert.Contains( "Car(Clone) active True position (0, 0, 0) rotation (0, 0, 0)", Start( "race", "axis Vertical 1", "frames 60", "show player" ) );
		// fixZaxis holds the roll within 10 degrees of the start
		GameObject.FindWithTag( "player" ).transform.rotation = Quaternion.Euler( 0, 0, 30 );
		Assert.Contains( "rotation (0, 0, 9)", Do( "frames 1", "show player" ) );
		// The car reports this figure once Countdown receives setgo.
		Assert.Contains( "139.21114", Do( "send Countdown setgo", "frames 1" ) );
		Assert.DoesNotContain( "rotation (0, 0, 0)", Do( "axis Horizontal 1", "frames 20", "show player" ) );
		var output = Do( "axis Horizontal 0", "frames 400", "show player" );
		// After steering and four hundred frames the car reports this figure and is still moving.
		Assert.Contains( "221.4022", output );
		Assert.DoesNotContain( "velocity (0, 0, 0)", output );
	}
}
