/*
 * Puts four sprite particle emitters under one scene node that spins about Z each frame; each
 * pushes particles at speed 50 along a different axis. A fifth emitter, spawning from a 50 by 50
 * plane origin, is set up here. It joins the scene only when Left is pressed, and that key also
 * takes the four-emitter node out of the scene.
 */
using Facilis.Graphics.Engine.Particles;
using Facilis;

namespace Facilis.Graphics.Engine.Demos
{
	public class Particles : DemoBase
	{
		private SceneNode _emitterNode = null;
		private SpriteParticleEmitter _emitterBlue = null;
		private SpriteParticleEmitter _emitterRed = null;
		private SpriteParticleEmitter _emitterGreen = null;
		private SpriteParticleEmitter _emitterYellow = null;

		private SceneNode _planeNode = null;
		private SpriteParticleEmitter _planeEmitter = null;

		public Particles( string renderSystemAssemblyName )
			: base( renderSystemAssemblyName )
		{
			Window.Text = "Facilis Engine Particles Demo";
			_emitterNode = Scene.RootSceneNode.AddSceneNode();
			
			_emitterBlue = new SpriteParticleEmitter( false );
			_emitterBlue.Enabled = true;
			_emitterBlue.Velocity = new Vector3( 0, 50, 0 );
			_emitterBlue.Size = 10f; 
			_emitterBlue.TextureName = "../../../Media/Textures/Star.tga";
			_emitterBlue.StartColorValue = new Color( 0.5f, 0.5f, 1.0f, 1.0f );
			// The emitters differ only in start colour; every end colour is zero in all
			// components, alpha included.
			_emitterBlue.EndColorValue = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
			_emitterBlue.TransformLocal = true;
			_emitterNode.Children.Add( _emitterBlue );

			_emitterRed = new SpriteParticleEmitter( false );
			_emitterRed.Enabled = true;
			_emitterRed.Velocity = new Vector3( 0, -50, 0 );
			_emitterRed.Size = 10f;
			_emitterRed.TextureName = "../../../Media/Textures/Star.tga";
			_emitterRed.StartColorValue = new Color( 1.0f, 0.5f, 0.5f, 1.0f );
			_emitterRed.EndColorValue = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
			// Red is the only emitter of the four with TransformLocal set to false.
			_emitterRed.TransformLocal = false;
			_emitterNode.Children.Add( _emitterRed );

			_emitterGreen = new SpriteParticleEmitter( false );
			_emitterGreen.Enabled = true;
			_emitterGreen.Velocity = new Vector3( 0, 0, 50 );
			_emitterGreen.Size = 10f;
			_emitterGreen.TextureName = "../../../Media/Textures/Star.tga";
			_emitterGreen.StartColorValue = new Color( 0.5f, 1.0f, 0.5f, 1.0f );
			_emitterGreen.EndColorValue = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
			_emitterGreen.TransformLocal = true;
			_emitterNode.Children.Add( _emitterGreen );

			_emitterYellow = new SpriteParticleEmitter( false );
			_emitterYellow.Enabled = true;
			_emitterYellow.Velocity = new Vector3( 0, 0, -50 );
			_emitterYellow.Size = 10f;
			_emitterYellow.TextureName = "../../../Media/Textures/Star.tga";
			_emitterYellow.StartColorValue = Color.Yellow;
			_emitterYellow.EndColorValue = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
			_emitterYellow.TransformLocal = true;
			_emitterNode.Children.Add( _emitterYellow );

			_planeNode = new SceneNode();
			// The plane emitter is not enabled here; the Left key enables it when it adds the
			// emitter to the scene.
			_planeEmitter = new SpriteParticleEmitter( false );
			_planeEmitter.ParticleOrigin = new PlaneOrigin( 50, 50 );
			_planeEmitter.Velocity = new Vector3( 0, 0, 50 );
			_planeEmitter.Size = 5f;
			_planeEmitter.TextureName = "../../../Media/Textures/Star.tga";
			_planeNode.Children.Add( _planeEmitter );
		}

		public override void BeginRendering()
		{
			Window.Text = "Facilis Engine Particles Demo " + Singleton<GraphicsEngine>.Instance.FramesPerSecond;
			// The spin is 3 times frame time, six times faster than the Actors model: about 0.05
			// per frame at 60 frames a second.
			_emitterNode.Rotate( 3f * (float)Singleton<GraphicsEngine>.Instance.Deltatime, Vector3.UnitZ );
			base.BeginRendering();
		}

		public override void OnKeyDown( Window sender, OnKeyInfo info )
		{
			base.OnKeyDown( sender, info );
			switch ( info.Key )
			{
				case Keys.Left:
					// Checking Blue's Enabled flag makes the switch happen once: after the first
					// press it is false, so later presses do nothing.
					if ( _emitterBlue.Enabled )
					{
						// Removing the parent node takes all four emitters out of the scene
						// together; the plane emitter is added straight under the root, not under
						// its own node.
						Scene.RootSceneNode.Children.Remove( _emitterNode );
						_emitterBlue.Enabled = false;
						Scene.RootSceneNode.Children.Add( _planeEmitter );
						_planeEmitter.Enabled = true;
					}
					break;
			}
		}
	}
}
