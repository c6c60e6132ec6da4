// Runs the example program in-process, as a player types at it, and returns what it printed.
// The engine's state is static, so the tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

public abstract class GameTest : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	readonly string prefs = Path.Combine( Path.GetTempPath(), Guid.NewGuid() + ".prefs" );

	protected GameTest()
	{
		Host.PrefsPath = prefs;
		Console.SetOut( output );
	}

	protected string Start( string scene, params string[] commands )
	{
		output.GetStringBuilder().Clear();
		Runner.Start( scene );
		var started = output.ToString();
		return started + Do( commands );
	}

	protected string Do( params string[] commands )
	{
		output.GetStringBuilder().Clear();
		foreach( var command in commands )
			Runner.Command( command );
		return output.ToString();
	}

	public void Dispose()
	{
		Console.SetOut( console );
		File.Delete( prefs );
	}
}
