// The scenes, built in code in place of the engine's scene files: only the objects, tags, names
// and values that the scripts look up. The art is blank: a placeholder texture or sound is named
// after the field it fills.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Indexes 2 and 3 have no name here, but Register gives them the race builder too, so 1, 2 and
	/// 3 all build the same race.
	/// </summary>
	public const int Menu = 0, Race = 1, Facebook = 4, Platform = 5;

	/// <summary>
	/// Counts the GUITextures made in the current build, which sets their place on screen. Each
	/// builder that makes them sets it back to zero first, so layout starts again at the top left.
	/// </summary>
	static int guiTextures;

	// narrow enough that a rider docked alongside, 1.5 m off, does not touch
	static readonly Vector3 BikeSize = new Vector3( 0.8f, 1.5f, 2 ), CarSize = new Vector3( 1.4f, 1.4f, 4 );

	public static void Register()
	{
		// Registration only ties an index to a builder. The host calls the builder when that index
		// loads, so every load builds fresh objects.
		Host.RegisterScene( Menu, BuildMenu );
		for( int level = Race; level <= 3; level++ )
			Host.RegisterScene( level, BuildRace );
		Host.RegisterScene( Facebook, BuildFacebook );
		Host.RegisterScene( Platform, BuildPlatform );
	}

	static void BuildMenu()
	{
		guiTextures = 0;
		var showroom = Make( "Showroom" );
		var carsel = Add<carselection>( showroom );
		// Two bike models and three level previews hang under the showroom, and carselection shows
		// one at a time.
		carsel.bikes = new[] { Make( "bike1", null, showroom ), Make( "bike2", null, showroom ) };
		carsel.levels = new[] { Make( "level1", null, showroom ), Make( "level2", null, showroom ), Make( "level3", null, showroom ) };

		var menu = Make( "MainMenu" );
		var main = Add<mainmenu>( menu );
		main.carsel = carsel;
		main.load = Add<loading>( Make( "Loading" ) );
		main.helpTextures = new[] { MakeGUITexture( "helpTextures0", menu ), MakeGUITexture( "helpTextures1", menu ) };
		main.links = new[] { MakeLink( "link1", menu ), MakeLink( "link2", menu ) };
		// The XP thresholds match the bikes and levels arrays by index: two entries and three.
		main.bikeUnlockXP = new[] { 0, 500 };
		main.levelUnlockXP = new[] { 0, 1000, 2000 };
		main.enableFacebook = true;
		main.doesResetData = true;
		// Placeholders runs last, so it only fills fields that are still null after the
		// assignments above.
		Placeholders( main );
	}

	static void BuildFacebook()
	{
		guiTextures = 0;
		var facebook = Add<ACFacebook>( Make( "Facebook" ) );
		facebook.mainMenuLevelIndex = Menu;
		Placeholders( facebook );
	}

	static void BuildPlatform()
	{
		Add<GamesPlatformUI>( Make( "GamesPlatform" ) );
	}

	static void BuildRace()
	{
		guiTextures = 0;
		var control = Make( "LevelControl", "level control" );
		var pause = Add<pauseMenu>( control );
		Placeholders( pause );
		// The three pause buttons start hidden. They exist only because Placeholders made them on
		// the line before, so the order of these two lines matters.
		pause.resumeGameTexture.enabled = pause.restartGameTexture.enabled = pause.mainMenuTexture.enabled = false;
		Add<ranking>( control );
		Add<AudioSource>( control ).clip = Clip( "finishClip" );
		Add<ACGameTextHUD>( control );

		// Tagged "Input" because Car finds the ACInput with FindWithTag("Input").
		Placeholders( Add<ACInput>( Make( "Input", "Input" ) ) );

		var health = Make( "Health bar", "Health bar" );
		var healthBar = Add<ACHealthBar>( health );
		// Six health textures are made; the bar starts on the last of them.
		healthBar.healthBarTex = new Texture[6];
		for( int i = 0; i < 6; i++ )
			healthBar.healthBarTex[i] = Tex( "healthBarTex" + i );
		var healthTexture = Add<GUITexture>( health );
		healthTexture.texture = healthBar.healthBarTex[5];
		// On the 960 by 640 screen that Runner sets, the bar sits 10 px from the left at y 560,
		// 200 by 40.
		healthTexture.pixelInset = new Rect( 10, 560, 200, 40 );

		Make( "Respawn", "Respawn" );

		// the course, a closed loop of trigger gates: three up the start straight, one on each other side
		var waypoints = Make( "Waypoints", "Waypoints" );
		Add<DrawWaypointGizmos_Script>( waypoints );
		// Gates 0 to 2 run up z = 0, and gates 3 to 5 round the loop back toward the start.
		var gates = new[] { new Vector3( 0, 0, 100 ), new Vector3( 0, 0, 200 ), new Vector3( 0, 0, 300 ), new Vector3( 100, 0, 400 ), new Vector3( 200, 0, 200 ), new Vector3( 100, 0, 0 ) };
		for( int i = 0; i < gates.Length; i++ )
		{
			// across the track: wide in x on the sides that run north and south, wide in z on the others
			var across = i == 3 || i == 5 ? new Vector3( 4, 6, 20 ) : new Vector3( 20, 6, 4 );
			var waypoint = Solid( Make( "Waypoint" + i, null, waypoints, gates[i] ), across, true );
			// Gates 2 and 5 also become checkpoints: the end of the start straight and the last
			// gate before it.
			if( i == 2 || i == 5 )
				Add<ACCheckpoint>( waypoint );
		}
		// beside the start straight, off the track
		Solid( Make( "bounds", null, null, new Vector3( -70, 0, 200 ) ), new Vector3( 100, 10, 600 ), true );
		// The stunt gate at z 150 lies between gates 0 and 1 on the straight.
		Add<ACStuntTrigger>( Solid( Make( "StuntTrigger", null, null, new Vector3( 0, 0, 150 ) ), new Vector3( 20, 6, 4 ), true ) );

		// the AI: a car that starts when its trigger fires, and an enemy bike that always runs
		var car = AI( "AICar", waypoints, true, new Vector3( -3, 0, -10 ) );
		// The car's trigger at z 20 lies just ahead of its start at z -10. Its target is the AI
		// car's ACComputerControl.
		Add<ACCarTrigger>( Solid( Make( "CarTrigger", null, null, new Vector3( 0, 0, 20 ) ), new Vector3( 20, 6, 4 ), true ) ).target = car;
		AI( "EnemyBike", waypoints, false, new Vector3( 3, 0, -5 ) );

		var path = Make( "PedestrianPath" );
		Solid( Make( "PathPoint0", null, path, new Vector3( 10, 0, -5 ) ), new Vector3( 2, 2, 2 ), true );
		Solid( Make( "PathPoint1", null, path, new Vector3( 10, 0, 5 ) ), new Vector3( 2, 2, 2 ), true );
		var pedestrian = Solid( Make( "Pedestrian", null, null, new Vector3( 10, 1, -10 ) ), new Vector3( 0.6f, 2, 0.6f ), false );
		Add<Rigidbody>( pedestrian );
		var walker = Add<ACPedestrian>( pedestrian );
		walker.waypointContainer = path;
		walker.modelPrefab = Host.Prefab( "PedestrianModel" );
		Add<SkinnedMeshRenderer>( walker.modelPrefab );
		Add<Animation>( walker.modelPrefab ).AddClip( "walk", 1f, true );
		walker.ragdollPrefab = Host.Prefab( "PedestrianRagdoll" );
		// AddComponent returns the renderer, so .gameObject brings the Rigidbody back onto the
		// same ragdoll prefab.
		Add<Rigidbody>( Add<SkinnedMeshRenderer>( walker.ragdollPrefab ).gameObject );
		walker.modelMaterial = new Material();

		var meter = Add<speedMeter>( Make( "SpeedMeter" ) );
		meter.topSpeed = 200;
		meter.stopAngle = -120;
		meter.topSpeedAngle = 120;
		Placeholders( meter );
		Add<GUIText>( Make( "speedText" ) );

		Add<go>( Make( "Countdown" ) );

		// the player's vehicles, spawned by the camera at the Respawn point
		var ragdoll = Host.Prefab( "Ragdoll" );
		Add<SkinnedMeshRenderer>( ragdoll );
		// The body and head are tagged so that scripts can find them by tag.
		var ragdollBody = Make( "RagdollBody", "ragdoll rigidbody", ragdoll );
		Add<Rigidbody>( ragdollBody );
		Make( "RagdollHead", "ragdoll camera target", ragdollBody );
		var staticBike = Host.Prefab( "StaticBike" );
		Add<MeshRenderer>( staticBike );
		Add<Rigidbody>( Make( "StaticBikeWheel", null, staticBike ) );

		var camera = Make( "Main Camera", "MainCamera" );
		Add<Camera>( camera );
		var follow = Add<SmoothFollowNew>( camera );
		follow.tiltCompensation = true;
		// Both player vehicles share the one ragdoll prefab and the one static bike prefab.
		follow.playerBikes = new[] { Vehicle( "Bike", true, ragdoll, staticBike ), Vehicle( "Car", false, ragdoll, staticBike ) };

		// scenery
		Add<ObjectRotator>( Make( "Rotator" ) );
		Add<MeshRenderer>( Add<FuelCellGlowLookAt>( Make( "FuelCell" ) ).gameObject );
		var flag = Make( "Flag" );
		var flagAnimation = Add<Animation>( flag );
		flagAnimation.AddClip( "wave", 2f, false );
		flagAnimation.AddClip( "rest", 1f, false );
		Add<ACAnimLoop>( flag ).animations = new[] { "wave", "rest" };
		// The Skybox's ACLevel gets the camera transform as its parent.
		Add<ACLevel>( Make( "Skybox" ) ).parent = camera.transform;
	}

	static GameObject Vehicle( string name, bool isBike, GameObject ragdoll, GameObject staticBike )
	{
		var vehicle = Host.Prefab( name );
		// The "player" tag is how ACEnemy and ranking find the player's vehicle.
		vehicle.tag = "player";
		Solid( vehicle, isBike ? BikeSize : CarSize, false );
		// The bike weighs 1 and the car 50.
		Add<Rigidbody>( vehicle ).mass = isBike ? 1 : 50;
		var front = isBike ? Wheel( "FrontWheel", vehicle, new Vector3( 0, 0.5f, 1 ) ) : Wheel( "FrontLeftWheel", vehicle, new Vector3( -0.8f, 0.5f, 1.2f ) );
		// For a car, front and rear hold the front-left and front-right wheels. antiroll then
		// pairs these two as left and right.
		var rear = isBike ? Wheel( "RearWheel", vehicle, new Vector3( 0, 0.5f, -1 ) ) : Wheel( "FrontRightWheel", vehicle, new Vector3( 0.8f, 0.5f, 1.2f ) );
		if( isBike )
		{
			var controller = Add<ACBikeController>( vehicle );
			controller.frontWheelCollider = front;
			controller.rearWheelCollider = rear;
		}
		else
		{
			var car = Add<PlayerCar_Script>( vehicle );
			car.FrontLeftWheel = front;
			car.FrontRightWheel = rear;
			car.GearRatio = new[] { 4.31f, 2.71f, 1.88f, 1.41f, 1.13f, 0.93f };
			Add<fixZaxis>( vehicle );
			var anti = Add<antiroll>( vehicle );
			anti.WheelL = front;
			anti.WheelR = rear;
		}
		var player = Add<ACPlayer>( vehicle );
		player.m_HondaRagdoll = player.m_HarleyRagdoll = ragdoll.transform;
		player.m_HondaStaticBike = player.m_HarleyStaticBike = staticBike.transform;
		player.ragdollMaterial = player.bikeMaterial = new Material();
		// playerCheckpoints sits on the vehicle itself, where ranking's GetComponentInChildren
		// finds it.
		Add<playerCheckpoints>( vehicle );
		Add<Car>( vehicle );

		// ACAttack lives on the rider child. ACEnemy reaches it with GetComponentInChildren on the
		// player-tagged vehicle.
		var rider = Rider( "Rider", vehicle );
		var attack = Add<ACAttack>( rider );
		attack.tricks = new[] { "trick-superman", "trick-nohands" };
		attack.ragdollTransform = ragdoll.transform;
		attack.staticBikeTransform = staticBike.transform;
		Placeholders( attack );
		return vehicle;
	}

	static ACComputerControl AI( string name, GameObject waypoints, bool isCar, Vector3 position )
	{
		// AI vehicles are tagged "Enemy". ACEnemy sits on the rider child, so its transform.parent
		// is this vehicle, whose roll and Rigidbody it uses.
		var vehicle = Solid( Make( name, "Enemy", null, position ), isCar ? CarSize : BikeSize, false );
		Add<Rigidbody>( vehicle );
		var ai = Add<ACComputerControl>( vehicle );
		ai.isCar = isCar;
		ai.waypointContainer = waypoints;
		// A bike AI shares one collider for each side of an axle, two in all. A car then replaces
		// the front-right and rear-left with their own colliders, four in all.
		ai.FrontLeftWheel = ai.FrontRightWheel = Wheel( "FrontWheel", vehicle, new Vector3( -0.8f, 0.5f, 1.2f ) );
		ai.RearLeftWheel = ai.RearRightWheel = Wheel( "RearWheel", vehicle, new Vector3( 0.8f, 0.5f, -1.2f ) );
		if( isCar )
		{
			ai.FrontRightWheel = Wheel( "FrontRightWheel", vehicle, new Vector3( 0.8f, 0.5f, 1.2f ) );
			ai.RearLeftWheel = Wheel( "RearLeftWheel", vehicle, new Vector3( -0.8f, 0.5f, -1.2f ) );
			var anti = Add<antiroll>( vehicle );
			anti.WheelL = ai.FrontLeftWheel;
			anti.WheelR = ai.FrontRightWheel;
		}

		var rider = Rider( name + "Rider", vehicle );
		var enemy = Add<ACEnemy>( rider );
		enemy.tricks = new[] { "trick-superman", "trick-nohands" };
		// The health bar child gets a renderer and material. ACEnemy reads and swaps that
		// material's main texture.
		enemy.m_HealthBar = Make( name + "HealthBar", null, rider );
		Add<MeshRenderer>( enemy.m_HealthBar ).material = new Material();
		Placeholders( enemy );
		return ai;
	}

	// a wheel collider with its visible wheel
	static WheelCollider Wheel( string name, GameObject vehicle, Vector3 position )
	{
		var collider = Add<WheelCollider>( Make( name + "Collider", null, vehicle, position ) );
		Add<WheelAlignment_Script>( Make( name, null, vehicle, position ) ).CorrespondingCollider = collider;
		return collider;
	}

	// a rider with every clip the scripts play
	static GameObject Rider( string name, GameObject vehicle )
	{
		var rider = Make( name, null, vehicle );
		Add<SkinnedMeshRenderer>( rider );
		var animation = Add<Animation>( rider );
		foreach( var clip in new[] { "mount-bike:1", "drive-hit1:0.5", "drive-hit2:0.5", "crash:1.5", "drive-crash-standup:2", "kick-right:1", "punch-left:1", "stoppie 180:2", "backwards:1", "drive-left:1", "drive-right:1", "drive-nitro:1", "trick-superman:1.5", "trick-nohands:2" } )
			animation.AddClip( clip.Split( ':' )[0], float.Parse( clip.Split( ':' )[1], System.Globalization.CultureInfo.InvariantCulture ), false );
		// drive-loop is the only clip added as looping.
		animation.AddClip( "drive-loop", 1f, true );
		return rider;
	}

	static GameObject Make( string name, string tag = null, GameObject parent = null, Vector3 position = default( Vector3 ) )
	{
		var go = new GameObject( name );
		if( tag != null )
			go.tag = tag;
		if( parent != null )
			go.transform.parent = parent.transform;
		// The position is set after parenting and defaults to zero.
		go.transform.position = position;
		return go;
	}

	static T Add<T>( GameObject go ) where T : Component
	{
		return (T)go.AddComponent( typeof( T ) );
	}

	// a box collider and a renderer, as waypoints and triggers have
	static GameObject Solid( GameObject go, Vector3 size, bool isTrigger )
	{
		var collider = Add<Collider>( go );
		collider.size = size;
		collider.isTrigger = isTrigger;
		Add<MeshRenderer>( go ).material = new Material();
		return go;
	}

	static Texture2D Tex( string name )
	{
		var texture = new Texture2D( 64, 64 );
		texture.name = name;
		return texture;
	}

	static AudioClip Clip( string name )
	{
		var clip = new AudioClip();
		clip.name = name;
		return clip;
	}

	static GUITexture MakeGUITexture( string name, GameObject parent )
	{
		var texture = Add<GUITexture>( Make( name, null, parent ) );
		texture.texture = Tex( name );
		// Textures are laid out eight to a row, 115 px apart, in rows 90 px apart. With the
		// counter at 9, the texture lands at column 1, row 1, which is (125, 100).
		texture.pixelInset = new Rect( 10 + guiTextures % 8 * 115, 10 + guiTextures / 8 * 90, 100, 80 );
		guiTextures++;
		return texture;
	}

	static Link MakeLink( string name, GameObject parent )
	{
		var link = new Link();
		link.guiTexture = MakeGUITexture( name, parent );
		link.url = "http://links.example/" + name;
		return link;
	}

	// every unset GUITexture, texture, sound and audio source field gets a blank one named after it
	static void Placeholders( Component component )
	{
		foreach( FieldInfo field in component.GetType().GetFields() )
		{
			// A field that already holds a value is kept.
			if( field.GetValue( component ) != null )
				continue;
			// GUITexture must match exactly, while the Texture test also takes subclasses such as
			// Texture2D. An AudioSource field gets a new source on the component's own object,
			// with a blank clip.
			if( field.FieldType == typeof( GUITexture ) )
				field.SetValue( component, MakeGUITexture( field.Name, component.gameObject ) );
			else if( typeof( Texture ).IsAssignableFrom( field.FieldType ) )
				field.SetValue( component, Tex( field.Name ) );
			else if( field.FieldType == typeof( AudioClip ) )
				field.SetValue( component, Clip( field.Name ) );
			else if( field.FieldType == typeof( AudioSource ) )
			{
				var source = Add<AudioSource>( component.gameObject );
				source.clip = Clip( field.Name );
				field.SetValue( component, source );
			}
		}
	}
}
