// Stand-in for the scene-graph engine (see STANDIN in the README): it runs the frame and holds
// scenes, nodes, models, materials and the rest as plain objects; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Facilis.Graphics.Engine
{
    public class GraphicsEngine
    {
        private Timer _timer = null;
        private double _fpsTime = 0;
        private int _currentFrames = 0;

        public RenderSystem RenderSystem { get; private set; }
        public List<Window> RenderTargets { get; } = new List<Window>();
        public List<Scene> Scenes { get; } = new List<Scene>();
        public ResourceManager<Material> MaterialManager { get; private set; } = new ResourceManager<Material>();
        public ResourceManager<Shader> ShaderManager { get; private set; } = new ResourceManager<Shader>();
        public int FramesPerSecond { get; private set; }
        public double Deltatime { get; private set; }

        /// <summary>
        /// Loads the backend library from the working directory and creates its render system.
        /// </summary>
        public RenderSystem Initialise( string renderSystemAssemblyName )
        {
            Assembly assembly = Assembly.LoadFrom( Path.Combine( Environment.CurrentDirectory, renderSystemAssemblyName ) );
            RenderSystem = (RenderSystem)Activator.CreateInstance( assembly.GetTypes().First( type => type.IsSubclassOf( typeof( RenderSystem ) ) ) );
            RenderSystem.OnRenderingFrame += OnRenderingFrame;
            _timer = Timer.GetPlatformSpecific();
            return RenderSystem;
        }

        /// <summary>
        /// Updates the frame time and rate, then clears each viewport of each render target to the
        /// clear colour of the scene that holds the viewport's camera.
        /// </summary>
        private void OnRenderingFrame()
        {
            Deltatime = _timer.Tick();
            _fpsTime += Deltatime;
            _currentFrames++;
            if ( _fpsTime >= 1.0 )
            {
                FramesPerSecond = _currentFrames;
                _currentFrames = 0;
                _fpsTime = 0;
            }
            foreach ( Window target in RenderTargets )
            {
                foreach ( Viewport viewport in target.Viewports )
                {
                    target.BeginRendering( viewport );
                    foreach ( Scene scene in Scenes.Where( s => viewport.Camera != null && s.RootSceneNode.Holds( viewport.Camera.Eye ) ) )
                        target.ClearBuffers( Buffer.Color | Buffer.Depth, scene.ClearColor );
                    target.EndRendering();
                }
                target.PresentBuffers();
            }
        }

        /// <summary>
        /// Disposes the render system and empties the engine for the next initialisation.
        /// </summary>
        public void ShutDown()
        {
            RenderSystem.Dispose();
            RenderSystem = null;
            RenderTargets.Clear();
            Scenes.Clear();
            MaterialManager = new ResourceManager<Material>();
            ShaderManager = new ResourceManager<Shader>();
            FramesPerSecond = 0;
            _fpsTime = 0;
            _currentFrames = 0;
        }
    }

    public class ResourceManager<T>
    {
        private readonly List<T> _resources = new List<T>();

        public void AddResource( T resource )
        {
            _resources.Add( resource );
        }
    }

    public interface ITransformable
    {
    }

    public class TransformationNode : ITransformable
    {
        public List<ITransformable> Children { get; } = new List<ITransformable>();

        internal bool Holds( ITransformable item )
        {
            return Children.Contains( item ) || Children.OfType<TransformationNode>().Any( child => child.Holds( item ) );
        }
    }

    public class SceneNode : TransformationNode
    {
        public Vector3 Translation { get; set; }

        /// <summary>
        /// The rotations applied so far, one after another.
        /// </summary>
        public Matrix4 Rotation { get; private set; } = Matrix4.Identity;

        public SceneNode AddSceneNode()
        {
            return AddSceneNode( 0, 0, 0 );
        }

        public SceneNode AddSceneNode( float x, float y, float z )
        {
            SceneNode node = new SceneNode();
            node.Translation = new Vector3( x, y, z );
            Children.Add( node );
            return node;
        }

        public void Rotate( float angle, Vector3 axis )
        {
            Rotation *= Matrix3.FromAngleAxis( angle, axis );
        }
    }

    public abstract class Scene
    {
        public Color ClearColor { get; set; }
        public SceneNode RootSceneNode { get; } = new SceneNode();
        public List<UI.Widget> Overlays { get; } = new List<UI.Widget>();
    }

    public class BasicScene : Scene
    {
    }

    public class Camera
    {
        public Camera( RenderSystem renderSystem )
        {
        }

        public Matrix4 ProjectionMatrix { get; set; }
        public TransformationNode Eye { get; } = new TransformationNode();
        public TransformationNode Target { get; } = new TransformationNode();
    }

    public class MeshSubset
    {
        public string MaterialName { get; set; }
    }

    public class Mesh
    {
        public Mesh( string name )
        {
        }

        public List<MeshSubset> MeshSubsets { get; } = new List<MeshSubset>();

        /// <summary>
        /// Reads the model file, which is not decoded, as one subset.
        /// </summary>
        public void FromFile( string path )
        {
            File.ReadAllBytes( path );
            MeshSubsets.Add( new MeshSubset() );
        }
    }

    public class Model : ITransformable
    {
        public Model( Mesh mesh )
        {
            Mesh = mesh;
        }

        public Mesh Mesh { get; private set; }
    }

    public class Cube : ITransformable
    {
        public Cube( float width, float height, float depth )
        {
        }

        public string MaterialName { get; set; }
    }

    public abstract class ActorSubset : ITransformable
    {
        public string CurrentAnimation { get; set; }

        public void Dispose()
        {
        }
    }

    public class HardwareInterpolatedVertexActorSubset : ActorSubset
    {
        /// <summary>
        /// Reads the actor's model file, which is not decoded.
        /// </summary>
        public HardwareInterpolatedVertexActorSubset( string path )
        {
            File.ReadAllBytes( path );
        }
    }

    public class MaterialInstruction
    {
        public class States
        {
            public class Lighting : MaterialInstruction
            {
                public Lighting( bool enabled )
                {
                    Enabled = enabled;
                }

                public bool Enabled { get; private set; }
            }
        }

        /// <summary>
        /// Binds the texture read from the file to a texture stage.
        /// </summary>
        public class BindTexture : MaterialInstruction
        {
            public BindTexture( int stage, string path )
            {
                Stage = stage;
                Texture = Singleton<GraphicsEngine>.Instance.RenderSystem.CreateTexture( path );
            }

            public int Stage { get; private set; }
            public Texture Texture { get; private set; }
        }
    }

    public class Pass
    {
        public List<MaterialInstruction> Instructions { get; } = new List<MaterialInstruction>();

        public static Pass operator +( Pass pass, MaterialInstruction instruction )
        {
            pass.Instructions.Add( instruction );
            return pass;
        }
    }

    public class Technique
    {
        public List<Pass> Passes { get; } = new List<Pass>();
    }

    public class Material
    {
        private Material( string name )
        {
            Name = name;
        }

        public string Name { get; private set; }
        public List<Technique> Techniques { get; } = new List<Technique>();

        /// <summary>
        /// A material named by its file's first line, "material Name".
        /// </summary>
        public static Material FromFile( string path )
        {
            string[] words = File.ReadLines( path ).First().Split( ' ' );
            if ( words.Length != 2 || words[ 0 ] != "material" ) throw new FormatException( path + " does not start with \"material <Name>\"." );
            return new Material( words[ 1 ] );
        }

        public static Material SinglePassEmpty( string name )
        {
            Material material = new Material( name );
            material.Techniques.Add( new Technique() );
            material.Techniques[ 0 ].Passes.Add( new Pass() );
            return material;
        }
    }
}

namespace Facilis.Graphics.Engine.UI
{
    public class FontDescription
    {
        public string Name { get; set; }
        public int Height { get; set; }
    }

    public class TrueTypeFont
    {
        public TrueTypeFont( FontDescription description )
        {
            Description = description;
        }

        public FontDescription Description { get; private set; }
    }

    public class Widget
    {
        public Widget( Vector2 position, Vector2 size )
        {
        }

        public List<Widget> Widgets { get; } = new List<Widget>();
    }

    public class LabelWidget : Widget
    {
        public LabelWidget( Vector2 position, Vector2 size, TrueTypeFont font )
            : base( position, size )
        {
        }

        public string Text { get; set; }
    }
}

namespace Facilis.Graphics.Engine.Particles
{
    public class PlaneOrigin
    {
        public PlaneOrigin( float width, float height )
        {
        }
    }

    public class SpriteParticleEmitter : ITransformable
    {
        public SpriteParticleEmitter( bool enabled )
        {
            Enabled = enabled;
        }

        public bool Enabled { get; set; }
        public Vector3 Velocity { get; set; }
        public float Size { get; set; }
        public string TextureName { get; set; }
        public Color StartColorValue { get; set; }
        public Color EndColorValue { get; set; }
        public bool TransformLocal { get; set; }
        public PlaneOrigin ParticleOrigin { get; set; }
    }
}
