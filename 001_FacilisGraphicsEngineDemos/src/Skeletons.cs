/*
 * Shows the empty scene that DemoBase builds and adds nothing; each frame only updates the window
 * title with the frame rate.
 */
using Facilis;
using Facilis.Graphics;

namespace Facilis.Graphics.Engine.Demos
{
	public class Skeletons : DemoBase
	{
		public Skeletons( string renderSystemAssemblyName )
			: base( renderSystemAssemblyName )
		{
			Window.Text = "Facilis Engine Skeletons Demo";
		}

		public override void BeginRendering()
		{
			Window.Text = "Facilis Engine Skeletons Demo " + Singleton<GraphicsEngine>.Instance.FramesPerSecond;
			base.BeginRendering();
		}
	}
}
