// Stand-in for the render system that the three backends share (see STANDIN in the README). It
// draws no pixels: it runs the frame loop, keeps the states the demos set, checks each draw call
// against the bound resources and counts it.
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace Facilis.Graphics
{
    public delegate void OnRenderingFrame();
    public delegate void OnRenderSystemReset( RenderSystem renderSystem );

    public enum PrimitiveType { TriangleList, TriangleStrip }
    public enum RenderMode { Fill, Wireframe }
    public enum LightType { Directional }
    public enum FaceCulling { None, CounterClockWise }
    public enum BlendingFactor { One, SrcAlpha }
    public enum CompareFunction { Always, Equal }
    public enum StencilOperation { Keep, Replace }
    public enum ShaderType { Vertex, Pixel, VertexShader = Vertex, PixelShader = Pixel }
    public enum MatrixCombo { WorldViewProjection, WorldViewInverse, Combo_WorldViewProjection = WorldViewProjection }

    [Flags]
    public enum Buffer { Color = 1, Depth = 2, Stencil = 4 }

    public class Capabilities
    {
        public bool FixedFunctionPipeline { get; internal set; }
    }

    /// <summary>
    /// The render states, kept as they are set.
    /// </summary>
    public class States
    {
        public RenderMode RenderMode { get; set; }
        public bool Lighting { get; set; }
        public Color LightingAmbientColor { get; set; }
        public bool Blending { get; set; }
        public BlendingFactor BlendingFactorSource { get; set; }
        public BlendingFactor BlendingFactorDestination { get; set; }
        public bool DepthWriting { get; set; } = true;
        public FaceCulling FaceCulling { get; set; }
        public Color PrimitiveEmissiveColor { get; set; }
        public bool Fog { get; set; }
        public Color FogColor { get; set; }
        public float FogStart { get; set; }
        public float FogEnd { get; set; }
        public bool StencilTest { get; set; }
        public CompareFunction StencilFunction { get; set; }
        public int StencilReference { get; set; }
        public StencilOperation StencilPass { get; set; }
    }

    public class HardwareLight
    {
        public bool Enabled { get; set; }
        public LightType LightType { get; set; }
        public Vector3 Position { get; set; }
    }

    public class TextureStage
    {
        public Texture Texture { get; set; }
    }

    public abstract class RenderSystem
    {
        private Window _mainWindow = null;
        private bool _disposed = false;
        private readonly Array[] _vertexStreams = new Array[ 8 ];
        private int _frames = 0;
        private int _drawCalls = 0;
        private long _vertices = 0;

        public event OnRenderingFrame OnRenderingFrame;
        public event OnRenderSystemReset OnRenderSystemReset;

        protected RenderSystem( bool fixedFunctionPipeline )
        {
            Capabilities = new Capabilities { FixedFunctionPipeline = fixedFunctionPipeline };
            HardwareLights = Enumerable.Range( 0, 8 ).Select( i => new HardwareLight() ).ToArray();
            TextureStages = Enumerable.Range( 0, 8 ).Select( i => new TextureStage() ).ToArray();
        }

        public Capabilities Capabilities { get; private set; }
        public States States { get; } = new States();
        public HardwareLight[] HardwareLights { get; private set; }
        public TextureStage[] TextureStages { get; private set; }
        public Matrix4 ProjectionMatrix { get; set; } = Matrix4.Identity;
        public Matrix4 ViewMatrix { get; set; } = Matrix4.Identity;
        public Matrix4 WorldMatrix { get; set; } = Matrix4.Identity;
        public Shader VertexShader { get; set; }
        public Shader PixelShader { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer IndexBuffer { get; set; }

        /// <summary>
        /// The first window made becomes the main window, whose closing ends the rendering loop.
        /// </summary>
        public Window CreateWindow( int width, int height, int bitsPerPixel, bool fullScreen )
        {
            Window window = new Window( this, width, height, fullScreen );
            if ( _mainWindow == null ) _mainWindow = window;
            return window;
        }

        /// <summary>
        /// Replaces the window with a new, visible one of the other full-screen setting.
        /// </summary>
        public Window ToggleFullScreen( Window window )
        {
            Window result = new Window( this, window.Width, window.Height, !window.FullScreen );
            result.Text = window.Text;
            result.Viewports.AddRange( window.Viewports );
            result.Form.BackColor = window.Form.BackColor;
            _mainWindow = result;
            result.Form.Show();
            window.Dispose();
            return result;
        }

        internal void Reset( Window window )
        {
            if ( window == _mainWindow && OnRenderSystemReset != null ) OnRenderSystemReset( this );
        }

        /// <summary>
        /// Raises a frame again and again until the render system is disposed or its main window
        /// is closed.
        /// </summary>
        public void StartRenderingLoop()
        {
            while ( true )
            {
                Application.DoEvents();
                if ( _disposed || _mainWindow.Form.IsDisposed ) return;
                _frames++;
                if ( OnRenderingFrame != null ) OnRenderingFrame();
            }
        }

        public Matrix4 CreatePerspectiveMatrix( float fieldOfView, float aspectRatio, float near, float far )
        {
            float scale = 1.0f / (float)Math.Tan( fieldOfView / 2 );
            Matrix4 r = Matrix4.Scaled( scale / aspectRatio, scale, far / ( far - near ) );
            r[ 11 ] = -near * far / ( far - near );
            r[ 14 ] = 1;
            r[ 15 ] = 0;
            return r;
        }

        public Matrix4 CreateOrthographicMatrix( float width, float height, float near, float far )
        {
            Matrix4 r = Matrix4.Scaled( 2 / width, 2 / height, 1 / ( far - near ) );
            r[ 11 ] = -near / ( far - near );
            return r;
        }

        public VertexDeclaration CreateVertexDeclaration( VertexElement[] elements )
        {
            return new VertexDeclaration( elements );
        }

        public VertexStream<T> CreateVertexStream<T>( int length )
        {
            return new VertexStream<T>( length );
        }

        public IndexBuffer CreateIndexStream( int length )
        {
            return new IndexBuffer( length );
        }

        /// <summary>
        /// Reads the image file; it is not decoded.
        /// </summary>
        public Texture CreateTexture( string path )
        {
            File.ReadAllBytes( path );
            // The texture is 0 by 0 whatever the image holds, unlike a Facilis backend, which
            // makes a texture of the image's size.
            return new Texture( 0, 0 );
        }

        public Texture CreateTexture( int width, int height )
        {
            return new Texture( width, height );
        }

        public Shader CreateShaderFromString( string source, string entryPoint, ShaderType type )
        {
            // The type is ignored and the source is only stored, so a shader that would not
            // compile is accepted here, unlike a Facilis backend, which compiles the source for
            // the given shader stage.
            return new Shader( source, entryPoint );
        }

        public Shader CreateShaderFromFile( string path, string entryPoint, ShaderType type )
        {
            return new Shader( File.ReadAllText( path ), entryPoint );
        }

        public SpriteBatch CreateSpriteBatch()
        {
            return new SpriteBatch( this );
        }

        public void SetVertexStream<T>( int index, VertexStream<T> stream )
        {
            _vertexStreams[ index ] = stream.Data;
        }

        /// <summary>
        /// Needs a vertex declaration and, for each of its elements, a stream bound at that
        /// element's index of the element's type holding start + count vertices.
        /// </summary>
        public void RenderPrimitives( PrimitiveType type, int start, int count )
        {
            if ( VertexDeclaration == null ) throw new InvalidOperationException( "No vertex declaration is set." );
            for ( int i = 0; i < VertexDeclaration.Elements.Length; i++ )
            {
                Array stream = _vertexStreams[ i ];
                if ( stream == null || stream.GetType().GetElementType() != VertexDeclaration.Elements[ i ].Type || stream.Length < start + count )
                    throw new InvalidOperationException( "Vertex stream " + i + " does not fit element " + VertexDeclaration.Elements[ i ].Usage + "." );
            }
            Count( count );
        }

        /// <summary>
        /// Needs an index buffer whose indices are all below count, besides what RenderPrimitives
        /// needs.
        /// </summary>
        public void RenderIndexedPrimitives( PrimitiveType type, int start, int count )
        {
            if ( IndexBuffer == null || IndexBuffer.Data.Any( index => index >= count ) )
                throw new InvalidOperationException( "The index buffer is missing or indexes past the vertices." );
            RenderPrimitives( type, start, count );
        }

        internal void Count( int vertices )
        {
            _drawCalls++;
            _vertices += vertices;
        }

        /// <summary>
        /// Writes what the render system saw into the log, once.
        /// </summary>
        public void Dispose()
        {
            if ( _disposed ) return;
            _disposed = true;
            // Nothing is released here, unlike a Facilis backend, whose disposal frees its
            // graphics device and the resources made from it.
            Singleton<Logger>.Instance.Write( GetType().Name + ": " + _frames + " frames, " + _drawCalls + " draw calls, " + _vertices + " vertices" );
        }
    }
}
