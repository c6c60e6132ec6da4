// Does the engine's part for a player at a terminal: runs the frames and turns typed commands
// into input, clicks, triggers and collisions, and prints what is on the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Runner
{
	/// <summary>
	/// Each accepted first argument maps to the build index that Scenes registers. Start rejects
	/// any other name before it touches the host.
	/// </summary>
	static readonly Dictionary<string, int> levels = new Dictionary<string, int>()
	{
		{ "menu", Scenes.Menu }, { "race", Scenes.Race }, { "facebook", Scenes.Facebook }, { "platform", Scenes.Platform }
	};

	/// <summary>
	/// Remembers the finger id handed to each touched object name, so that release can lift just
	/// that finger. Ids come from the dictionary's size plus one at the time of the touch.
	/// </summary>
	static readonly Dictionary<string, int> touches = new Dictionary<string, int>();

	public static bool Start( string scene )
	{
		if( !levels.ContainsKey( scene ) )
		{
			Console.WriteLine( "unknown scene " + scene + ": menu, race, facebook or platform" );
			return false;
		}
		// The reset comes before scenes are registered and the screen is set up, so a second Start
		// begins with empty host state and no touches left from the last run.
		Host.Reset();
		touches.Clear();
		Scenes.Register();
		Host.Platform = RuntimePlatform.Android;
		Host.SetScreen( 960, 640 );
		// Each Host.Frame advances game time by a sixtieth of a second, so "frames 60" stands for
		// one second.
		Host.FrameStep = 1f / 60f;
		// a race started here, with no bike chosen in the menu yet, rides the first bike
		if( scene == "race" && PlayerPrefs.GetInt( "selectedCar" ) == 0 )
			PlayerPrefs.SetInt( "selectedCar", 1 );
		Host.Load( levels[scene] );
		return true;
	}

	public static void Run( TextReader input )
	{
		string line;
		// Reading stops at the end of input or as soon as a frame has asked to quit, so commands
		// after a quit are never read.
		while( !Host.QuitRequested && ( line = input.ReadLine() ) != null )
			Command( line );
	}

	// an unknown object or an unreadable number is told, and the run goes on
	public static void Command( string line )
	{
		// FormatException comes from int.Parse or float.Parse of a command's number.
		// ArgumentException comes from Find when no object matches.
		try
		{
			Execute( line );
		}
		catch( FormatException )
		{
			Console.WriteLine( "no number could be read in " + line );
		}
		catch( ArgumentException e )
		{
			Console.WriteLine( e.Message );
		}
	}

	static void Execute( string line )
	{
		var words = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		if( words.Length == 0 )
			return;
		// rest is everything after the command word with its inner spaces kept, so a name such as
		// "Main Camera" reaches Find whole. For "click  Start Race " it is "Start Race".
		string rest = line.Trim().Substring( words[0].Length ).Trim();

		switch( words[0] )
		{
			case "frames":
				Frames( int.Parse( words[1] ) );
				break;
			case "click":
				// The click is queued and one frame runs so the GUI can take it. If it is still
				// pending afterwards, no button of that name was drawn in that frame, and the
				// click is cleared so it cannot fire later. Otherwise a second frame lets the
				// clicked action take effect.
				Host.Click( rest );
				Host.Frame();
				if( Host.PendingClick != null )
				{
					Console.WriteLine( "no button " + rest + " was drawn" );
					Host.Click( null );
				}
				else
					Host.Frame();
				break;
			case "touch":
				var texture = Find( rest ).GetComponent<GUITexture>();
				var rect = texture.GetScreenRect();
				// The touch sits at the centre of the texture's screen rect and stays until a
				// release with the same name. A rect at (10, 10) sized 100 by 80 puts it at (60,
				// 50).
				touches[rest] = touches.Count + 1;
				Host.Touches.Add( new Touch( touches[rest], new Vector2( rect.x + rect.width / 2, rect.y + rect.height / 2 ), Vector2.zero, TouchPhase.Stationary ) );
				break;
			case "swipe":
				// A swipe is a moving touch at the screen centre that lasts exactly one frame. Its
				// id 99 keeps it apart from the low ids that touch hands out, and its delta is the
				// given x distance.
				var swipe = new Touch( 99, new Vector2( UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2 ), new Vector2( Number( words[1] ), 0 ), TouchPhase.Moved );
				Host.Touches.Add( swipe );
				Host.Frame();
				Host.Touches.Remove( swipe );
				break;
			case "axis":
				Host.SetAxis( words[1], Number( words[2] ) );
				break;
			case "hold":
				// Hold only changes the key state and runs no frame, while press is followed by
				// exactly one frame.
				Host.Hold( rest );
				break;
			case "press":
				Host.Press( rest );
				Host.Frame();
				break;
			case "release":
				Host.Release( rest );
				// A touch made under the same name is lifted too, so one release word ends both a
				// key and a touch.
				if( touches.ContainsKey( rest ) )
				{
					Host.Touches.RemoveAll( t => t.fingerId == touches[rest] );
					touches.Remove( rest );
				}
				break;
			case "tilt":
				Host.Acceleration = new Vector3( Number( words[1] ), Number( words[2] ), Number( words[3] ) );
				break;
			case "trigger":
				Host.Trigger( Find( words[1] ), Find( words[2] ) );
				break;
			case "collide":
				Host.Collide( Find( words[1] ), Find( words[2] ), Number( words[3] ) );
				break;
			case "send":
				Find( words[1] ).SendMessage( words[2] );
				break;
			case "screen":
				Screen();
				break;
			case "show":
				Show( Find( rest ) );
				break;
			case "prefs":
				if( File.Exists( Host.PrefsPath ) )
					Console.Write( File.ReadAllText( Host.PrefsPath ) );
				break;
			case "wait":
				// Frames run with a 5 ms pause each until the host has no pending requests or 10
				// seconds of wall-clock time have passed. At least one frame always runs.
				var until = DateTime.Now.AddSeconds( 10 );
				do
				{
					Host.Frame();
					Thread.Sleep( 5 );
				}
				while( Host.PendingRequests > 0 && DateTime.Now < until );
				break;
			default:
				Console.WriteLine( "unknown command " + words[0] );
				break;
		}
	}

	static void Frames( int count )
	{
		// The loop stops early once the game quits, so a large count never runs frames past a
		// quit.
		for( int i = 0; i < count && !Host.QuitRequested; i++ )
			Host.Frame();
	}

	static float Number( string text )
	{
		// Invariant culture makes "0.5" read the same whatever the machine's locale.
		return float.Parse( text, CultureInfo.InvariantCulture );
	}

	// by name or tag, active objects first
	static GameObject Find( string name )
	{
		// The sort key puts active objects (0) ahead of inactive ones (1). OrderBy is stable, so
		// among equals the host's object order decides.
		var found = Host.Objects.Where( o => o.name == name || o.tag == name ).OrderBy( o => o.activeInHierarchy ? 0 : 1 ).FirstOrDefault();
		if( found == null )
			throw new ArgumentException( "no object " + name );
		return found;
	}

	static void Screen()
	{
		// Only active objects are listed. A GUITexture with no texture assigned prints nothing.
		// Items drawn through the immediate GUI follow after all objects.
		foreach( var o in Host.Objects.Where( o => o.activeInHierarchy ) )
		{
			var texture = o.GetComponent<GUITexture>();
			if( texture != null && texture.enabled && texture.texture != null )
				Console.WriteLine( "texture " + texture.texture.name );
			var text = o.GetComponent<GUIText>();
			if( text != null && text.enabled )
				Console.WriteLine( "text " + o.name + ": " + text.text );
		}
		foreach( var item in Host.Drawn )
			Console.WriteLine( item.kind + " " + item.text );
	}

	static void Show( GameObject o )
	{
		var body = o.GetComponent<Rigidbody>();
		var animation = o.GetComponentInChildren( typeof( Animation ) ) as Animation;
		// The audio reported is the first source that is playing, searched among the object and
		// its children.
		var audio = o.GetComponentsInChildren( typeof( AudioSource ) ).Cast<AudioSource>().FirstOrDefault( a => a.isPlaying );
		Console.WriteLine( o.name + " active " + o.activeInHierarchy
			+ " position " + Format( o.transform.position )
			+ " rotation " + Format( o.transform.eulerAngles )
			+ " velocity " + ( body != null ? Format( body.velocity ) : "-" )
			+ " animation " + ( animation != null ? animation.playing : "-" )
			+ " audio " + ( audio != null && audio.clip != null ? audio.clip.name : "-" ) );
	}

	static string Format( Vector3 v )
	{
		// "0.##" prints at most two decimals and drops trailing zeros, so (1.5, 0, 2.456) prints
		// as (1.5, 0, 2.46).
		return string.Format( CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z );
	}
}
