/*
 * Creates the render system, an 800 by 600 window, a scene and a camera seen through one viewport,
 * and registers the window and the scene with the engine singleton. Subclasses call this
 * constructor first and then add their own scene nodes. The render system's per-frame event
 * reaches OnRenderingFrame, which calls BeginRendering, the hook most demos override. Start shows
 * the window and runs the rendering loop, and Dispose shuts down the engine.
 */
using System;
using Facilis;
using Facilis.Graphics;

namespace Facilis.Graphics.Engine.Demos
{
	public class DemoBase
	{
		private Camera _camera;
		private Window _window;
		private Viewport _viewport;
		private TransformationNode _cameraEyeNode;
		private TransformationNode _cameraTargetNode;
		private Scene _scene;
		private RenderSystem _renderSystem = null;
		private States _states = null;

		public DemoBase( string renderSystemAssemblyName )
		{
			_renderSystem = Singleton<GraphicsEngine>.Instance.Initialise( renderSystemAssemblyName );
			_window = _renderSystem.CreateWindow( 800, 600, 32, false );
			Singleton<GraphicsEngine>.Instance.RenderTargets.Add( _window );
			_scene = new BasicScene();
			_scene.ClearColor = Color.Black;
			Singleton<GraphicsEngine>.Instance.Scenes.Add( _scene );
			
			_camera = new Camera( this.RenderSystem );
			// Aspect ratio comes from the client area, so an 800 by 600 client gives 1.333; the
			// field of view is pi/4, with near and far planes at 1 and 1000.
			_camera.ProjectionMatrix = _renderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, ( (float)_window.ClientWidth ) / ( (float)_window.ClientHeight ), 1.0f, 1000.0f );

			_cameraTargetNode = _scene.RootSceneNode.AddSceneNode();
			_cameraTargetNode.Children.Add( _camera.Target );

			_cameraEyeNode = _scene.RootSceneNode.AddSceneNode( 60f, 60f, 60f );
			_cameraEyeNode.Children.Add( _camera.Eye );

			_viewport = new Viewport( 0f, 1f, 0f, 1f );
			_window.Viewports.Add( _viewport );
			_viewport.Camera = _camera;
			_window.OnKeyDown += new OnKeyEventHandler( OnKeyDown );

			_renderSystem.OnRenderingFrame += new OnRenderingFrame( OnRenderingFrame );
		}

		/// <summary>
		/// Overrides must call this base method, or BeginRendering stops running.
		/// </summary>
		protected virtual void OnRenderingFrame()
		{
			BeginRendering();
		}

		public virtual void OnKeyDown( Window sender, OnKeyInfo info )
		{
			switch ( info.Key )
			{
				case Keys.Right:
					_window = Singleton<GraphicsEngine>.Instance.RenderSystem.ToggleFullScreen( _window );
					// The returned window replaces the old one, so the key handler is attached
					// again to keep receiving keys after the toggle.
					_window.OnKeyDown += new OnKeyEventHandler( OnKeyDown );
					break;
			}
		}

		public void Start()
		{
			_window.Show();
			_renderSystem.StartRenderingLoop();
		}

		public virtual void Dispose()
		{
			Singleton<GraphicsEngine>.Instance.ShutDown();
		}

		public virtual void BeginRendering()
		{
		}

		public Camera Camera
		{
			get { return _camera; }
		}

		public float DeltaTime
		{
			get { return (float)Singleton<GraphicsEngine>.Instance.Deltatime; }
		}

		public RenderSystem RenderSystem
		{
			get { return _renderSystem; }
		}

		public States States
		{
			get { return _states; }
		}

		public Window Window
		{
			get { return _window; }
		}

		public Viewport Viewport
		{
			get { return _viewport; }
		}

		public TransformationNode CameraEyeNode
		{
			get{ return _cameraEyeNode; }
		}

		public TransformationNode CameraTargetNode
		{
			get { return _cameraTargetNode; }
		}

		public Scene Scene
		{
			get { return _scene; }
		}
	}
}
