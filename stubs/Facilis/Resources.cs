// Stand-in for the render system's resources (see STANDIN in the README): each holds what the
// demo writes into it; disposing one twice is harmless.
using System;

namespace Facilis.Graphics
{
    public enum VertexElementFormat { Float2, Float3, Color, Vector2 = Float2, Vector3 = Float3 }
    public enum VertexElementUsage { Position, Normal, TextureCoordinate, Color }

    public class VertexElement
    {
        public VertexElement( VertexElementFormat format, VertexElementUsage usage )
        {
            Usage = usage;
            Type = format == VertexElementFormat.Float2 ? typeof( Vector2 ) : format == VertexElementFormat.Float3 ? typeof( Vector3 ) : typeof( Color );
        }

        public VertexElementUsage Usage { get; private set; }

        /// <summary>
        /// The type of the stream elements that this element reads.
        /// </summary>
        internal Type Type { get; private set; }
    }

    public class VertexDeclaration
    {
        internal VertexDeclaration( VertexElement[] elements )
        {
            Elements = elements;
        }

        public VertexElement[] Elements { get; private set; }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A fixed number of vertices; adding a vertex writes it at the position that Lock resets.
    /// </summary>
    public class VertexStream<T>
    {
        internal readonly T[] Data;
        private int _position = 0;

        internal VertexStream( int length )
        {
            Data = new T[ length ];
        }

        public T this[ int index ]
        {
            get { return Data[ index ]; }
            set { Data[ index ] = value; }
        }

        public void Lock()
        {
            _position = 0;
        }

        public void Unlock()
        {
        }

        public void Write( T[] values )
        {
            values.CopyTo( Data, _position );
            _position += values.Length;
        }

        public static VertexStream<T> operator +( VertexStream<T> stream, T value )
        {
            stream.Data[ stream._position++ ] = value;
            return stream;
        }

        public void Dispose()
        {
        }
    }

    public class IndexBuffer : VertexStream<short>
    {
        internal IndexBuffer( int length )
            : base( length )
        {
        }
    }

    /// <summary>
    /// A texture's texels; one read from a file keeps none, since the file is not decoded.
    /// </summary>
    public class Texture
    {
        private readonly Color[ , ] _texels;

        internal Texture( int width, int height )
        {
            _texels = new Color[ width, height ];
        }

        public Color this[ int x, int y ]
        {
            get { return _texels[ x, y ]; }
            set { _texels[ x, y ] = value; }
        }

        public void Lock()
        {
        }

        public void Unlock()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Shader source, not compiled: its entry point and each constant set must be declared in it.
    /// </summary>
    public class Shader
    {
        private readonly string _source;

        internal Shader( string source, string entryPoint )
        {
            if ( !source.Contains( entryPoint + "(" ) ) throw new ArgumentException( "The shader declares no entry point " + entryPoint + "." );
            _source = source;
        }

        public void SetConstant( string name, object value )
        {
            if ( !_source.Contains( name ) ) throw new ArgumentException( "The shader declares no constant " + name + "." );
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Queues sprites; each flush counts one draw call of four vertices a sprite.
    /// </summary>
    public class SpriteBatch
    {
        private readonly RenderSystem _renderSystem;
        private int _sprites = 0;

        internal SpriteBatch( RenderSystem renderSystem )
        {
            _renderSystem = renderSystem;
        }

        public void Begin( Texture texture )
        {
        }

        public void Render( Vector2 position, Vector2 size, Vector2 origin, float rotation, Color color )
        {
            _sprites++;
        }

        public void Flush()
        {
            if ( _sprites > 0 ) _renderSystem.Count( _sprites * 4 );
            _sprites = 0;
        }

        public void End()
        {
        }

        public void Dispose()
        {
        }
    }
}
