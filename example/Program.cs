// Starts the game on the engine stand-in: the scene named by the first argument (menu, race,
// facebook or platform; menu by default), then one typed command a line from standard input.
using System;

public static class Program
{
	public static void Main( string[] args )
	{
		if( Runner.Start( args.Length > 0 ? args[0] : "menu" ) )
			Runner.Run( Console.In );
	}
}
