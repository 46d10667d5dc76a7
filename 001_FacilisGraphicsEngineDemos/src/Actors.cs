/*
 * Sets up an animated model that turns slowly on its own scene node, an unlit textured floor on a
 * node moved down by 25, and an overlay label naming the current animation. The constructor builds
 * all of this after DemoBase has created the window and scene. BeginRendering runs once per
 * rendered frame: it refreshes the title and the label and advances the rotation. The Left key
 * switches the animation to flip.
 */
using Facilis;
using Facilis.Graphics;
using Facilis.Graphics.Engine.UI;

namespace Facilis.Graphics.Engine.Demos
{
	/// <summary>
	/// An animated model on a textured floor, with a label that shows the current animation.
	/// </summary>
	public class Actors : DemoBase
	{
		private SceneNode _actorNode;
		private ActorSubset _actor;
		private Widget _backgroundWidget = null;
		private LabelWidget _currentAnimation = null;
		private TrueTypeFont _font = null;
		private SceneNode _floorNode = null;
		private Cube _floor = null;
		private Material _floorMaterial = null;

		public Actors( string renderSystemAssemblyName )
			: base( renderSystemAssemblyName )
		{
			Window.Text = "Facilis Engine Mesh Demo";
			_actor = new HardwareInterpolatedVertexActorSubset( "../../../Media/Models/tris.md2" );
			_actor.CurrentAnimation = "stand";
			_actorNode = Scene.RootSceneNode.AddSceneNode();
			_actorNode.Children.Add( _actor );
			_backgroundWidget = new Widget( new Vector2( 0f, 0f ), new Vector2( 1f, 1f ) );
			Scene.Overlays.Add( _backgroundWidget );
			FontDescription fd;
			fd = new FontDescription();
			fd.Name = "Times New Roman";
			fd.Height = 20;
			_font = new TrueTypeFont( fd );
			_currentAnimation = new LabelWidget( new Vector2( 0f, 0f ), new Vector2( 1f, 0.1f ), _font );
			_floorNode = Scene.RootSceneNode.AddSceneNode();
			_floorNode.Translation = new Vector3( 0f, -25f, 0f );
			_floor = new Cube( 100f, 1f, 100f );
			// The floor finds its material by this name, so it must match the name given to
			// SinglePassEmpty below, whose result is registered with the material manager.
			_floor.MaterialName = "floormaterial";
			_floorNode.Children.Add( _floor );
			_floorMaterial = Material.SinglePassEmpty( "floormaterial" );
			_floorMaterial.Techniques[0].Passes[0] += new MaterialInstruction.States.Lighting( false );
			_floorMaterial.Techniques[0].Passes[0] += new MaterialInstruction.BindTexture( 0, "../../../Media/Textures/stone_wall.tga" );
			Singleton<GraphicsEngine>.Instance.MaterialManager.AddResource( _floorMaterial );
			_backgroundWidget.Widgets.Add( _currentAnimation );
		}

		public SceneNode ActorNode
		{
			get { return _actorNode; }
		}

		public ActorSubset Actor
		{
			get { return _actor; }
		}

		public override void BeginRendering()
		{
			base.BeginRendering();
			Window.Text = "Facilis Engine Actor Demo " + Singleton<GraphicsEngine>.Instance.FramesPerSecond;
			_currentAnimation.Text = "Current Animation: " + _actor.CurrentAnimation;
			// Rotation is scaled by frame time so the speed stays steady: at 60 frames a second
			// DeltaTime is about 0.0167, giving about 0.0083 per frame and 0.5 per second.
			ActorNode.Rotate( 0.5f * DeltaTime, Vector3.UnitY );
		}

		public override void OnKeyDown( Window sender, OnKeyInfo info )
		{
			base.OnKeyDown( sender, info );
			switch ( info.Key )
			{
				case Keys.Left:
					// No key in this class switches back to stand.
					_actor.CurrentAnimation = "flip";
					break;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			_actor.Dispose();
		}
	}
}
