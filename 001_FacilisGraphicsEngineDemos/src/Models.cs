/*
 * Loads a mesh from a model file into a Model on its own scene node. It registers a material, plus
 * a vertex and pixel shader pair, with the engine's managers, and spins the node about Y each
 * frame.
 */
using Facilis;
using Facilis.Graphics;

namespace Facilis.Graphics.Engine.Demos
{
	public class Models : DemoBase
	{
		private SceneNode _modelNode;
		private Model _model;

		public Models( string renderSystemAssemblyName )
			: base( renderSystemAssemblyName )
		{
			Window.Text = "Facilis Engine Model Demo";
			Mesh mesh = new Mesh( "test" );
			mesh.FromFile( "../../../Media/Models/tris.md2" );
			_model = new Model( mesh );
			_modelNode = Scene.RootSceneNode.AddSceneNode();
			_modelNode.Children.Add( _model );
			Material material = Material.FromFile( "../../../Media/Materials/HobgoblinModel.Material" );
			Singleton<GraphicsEngine>.Instance.MaterialManager.AddResource( material );
			Singleton<GraphicsEngine>.Instance.ShaderManager.AddResource( Singleton<GraphicsEngine>.Instance.RenderSystem.CreateShaderFromFile( "../../../Media/Shaders/PositionNormalTexture.Shaders", "Transform", ShaderType.VertexShader ) );
			Singleton<GraphicsEngine>.Instance.ShaderManager.AddResource( Singleton<GraphicsEngine>.Instance.RenderSystem.CreateShaderFromFile( "../../../Media/Shaders/PositionNormalTexture.Shaders", "ApplyTexture", ShaderType.PixelShader ) );
			// Links the first mesh subset to the registered material by name, so the mesh needs at
			// least one subset.
			Model.Mesh.MeshSubsets[0].MaterialName = "HobgoblinModel";
		}

		public SceneNode ModelNode
		{
			get { return _modelNode; }
		}

		public Model Model
		{
			get { return _model; }
		}

		protected override void OnRenderingFrame()
		{
			// Calling the base first keeps BeginRendering running; the rotation is 0.5 times frame
			// time, as in Actors.
			base.OnRenderingFrame();
			Window.Text = "Facilis Engine Model Demo " + Singleton<GraphicsEngine>.Instance.FramesPerSecond;
			_modelNode.Rotate( 0.5f * (float)Singleton<GraphicsEngine>.Instance.Deltatime, Vector3.UnitY );
		}
	}
}
