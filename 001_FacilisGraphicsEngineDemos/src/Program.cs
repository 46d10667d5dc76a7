/*
 * Runs one demo from the console. It reads a demo number, and on Windows also a rendering backend
 * number, then passes the matching names to DemoSelector.StartDemo, runs the demo and shuts down
 * the logger. Any number that won't parse or is out of range prints a message and exits the
 * process.
 */
using System;
using Facilis;

namespace Facilis.Graphics.Engine.Demos
{
	class Program
	{
		/// <summary>
		/// Reads the demo number, then on Windows the rendering backend, and runs the chosen demo
		/// until its rendering loop returns; with -select the demo selection form asks instead.
		/// </summary>
		static void Main( string[] args )
		{
			if ( args.Length > 0 && args[0] == "-select" )
			{
				new DemoSelector().Start();
				return;
			}
			Console.WriteLine( "0 - Models" );
			Console.WriteLine( "1 - Actors" );
			Console.WriteLine( "2 - Particles" );
			String demoNumber = Console.ReadLine();
			int demoval = 0;
			try {
				// Text that is not an integer throws and exits; a number outside 0 to 2 parses and
				// is rejected by the switch below.
				demoval = Convert.ToInt32(demoNumber);
			} catch {
				Console.WriteLine( "Invalid demo" );
				Environment.Exit( 0 );
			}
			Console.WriteLine();
			String renderSystemName = "";
			if ( Platform.Name == PlatformName.Windows )
			{
				Console.WriteLine( "Select RenderSystem:" );
				Console.WriteLine( "0 - Managed Direct3D9" );
				Console.WriteLine( "1 - OpenGL" );
				Console.WriteLine( "2 - Xna" );
				// The raw reply is held here until the switch replaces it with a backend name that
				// StartDemo knows.
				renderSystemName = Console.ReadLine();
				int val = 0;
				try {
					val = Convert.ToInt32(renderSystemName);
				} catch {
					Console.WriteLine( "Invalid render system" );
					Environment.Exit( 0 );
				}
				switch ( val )
				{
				case 0:
					renderSystemName = "Direct3D9";
					break;
				case 1:
					renderSystemName = "OpenGL";
					break;
				case 2:
					renderSystemName = "Xna Framework";
					break;
				default:
					Console.WriteLine( "Invalid render system." );
					Environment.Exit( 0 );
					break;
				}
			}
			else
			{
				// Other platforms always use OpenGL without asking.
				renderSystemName = "OpenGL";
			}
			DemoBase demo = null;
			switch( demoval )
			{
			case 0:
				demo = DemoSelector.StartDemo( renderSystemName, "Models" );
				break;
			case 1:
				demo = DemoSelector.StartDemo( renderSystemName, "Actors" );
				break;
			case 2:
				demo = DemoSelector.StartDemo( renderSystemName, "Particles" );
				break;
			default:
				Console.WriteLine( "Invalid demo" );
				Environment.Exit( 0 );
				break;
			}
			demo.Start();
			demo.Dispose();

			Singleton<Logger>.Instance.ShutDown();
		}
	}
}
