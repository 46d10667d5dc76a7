/*
 * Shows one quad textured from two images at once: a stone wall on texture stage 0 and a glass
 * texture on stage 1. OnRenderSystemReset builds a declaration with a position and two texture
 * coordinate elements. It fills a position stream and two coordinate streams and loads both
 * textures, replacing anything from an earlier reset. BeginRendering calls the base and sets a
 * perspective camera. It binds one texture to each stage and the three streams in declaration
 * order, then draws the quad as a four-vertex triangle strip.
 */
using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// One quad with a base texture on stage 0 and a detail texture on stage 1, each read through
    /// its own texture coordinates.
    /// </summary>
    class Multitexturing : DemoBase
    {
        private Texture _baseTexture = null;
        private Texture _detailTexture = null;
        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Vector2> _baseTexCoordStream = null;
        private VertexStream<Vector2> _detailTexCoordStream = null;

        public Multitexturing( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Multitexturing Demo";

            // The two texture coordinate elements are read from streams 1 and 2, for stages 0 and 1.
            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Float2, VertexElementUsage.TextureCoordinate ),
                new VertexElement( VertexElementFormat.Float2, VertexElementUsage.TextureCoordinate )
            };

            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( 4 );
            _positionStream.Lock();
            // Top-left, top-right, bottom-left, bottom-right: the vertex order of a strip that
            // makes one quad.
            _positionStream += new Vector3( -1, 1, 0 );
            _positionStream += new Vector3( 1, 1, 0 );
            _positionStream += new Vector3( -1, -1, 0 );
            _positionStream += new Vector3( 1, -1, 0 );
            _positionStream.Unlock();

            if ( _baseTexCoordStream != null ) _baseTexCoordStream.Dispose();
            _baseTexCoordStream = RenderSystem.CreateVertexStream<Vector2>( 4 );
            if ( _detailTexCoordStream != null ) _detailTexCoordStream.Dispose();
            _detailTexCoordStream = RenderSystem.CreateVertexStream<Vector2>( 4 );
            // Both coordinate streams are filled in one loop, so vertex i gets its base and detail
            // coordinates together. They are unlocked in the reverse order of locking.
            _baseTexCoordStream.Lock();
            _detailTexCoordStream.Lock();
            for ( int i = 0; i < 4; i++ )
            {
                // The detail texture repeats four times across the quad.
                _baseTexCoordStream += new Vector2( i % 2, i / 2 );
                // i = 3, the bottom-right corner, gets base coordinate (1, 1) and detail
                // coordinate (4, 4).
                _detailTexCoordStream += new Vector2( ( i % 2 ) * 4, ( i / 2 ) * 4 );
            }
            _detailTexCoordStream.Unlock();
            _baseTexCoordStream.Unlock();

            if ( _baseTexture != null ) _baseTexture.Dispose();
            // Both paths are relative, so the textures are found only when the program's working
            // directory sits three levels below the folder holding Media.
            _baseTexture = RenderSystem.CreateTexture( "../../../Media/Textures/stone_wall.tga" );
            if ( _detailTexture != null ) _detailTexture.Dispose();
            _detailTexture = RenderSystem.CreateTexture( "../../../Media/Textures/Glass.tga" );
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Multitexturing Demo " + FramesPerSecond;

            base.BeginRendering();

            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0, 0, -3 ), Vector3.ZeroLength, Vector3.UnitY );

            // This class sets no stage operations, so how stage 1 blends over stage 0 depends on
            // the render system's stage settings.
            RenderSystem.TextureStages[ 0 ].Texture = _baseTexture;
            RenderSystem.TextureStages[ 1 ].Texture = _detailTexture;

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _baseTexCoordStream );
            // Stream indices 0, 1 and 2 follow the order of the declaration's elements, position
            // first.
            RenderSystem.SetVertexStream( 2, _detailTexCoordStream );
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleStrip, 0, 4 );
        }

        public override void Dispose()
        {
            _vertexDeclaration.Dispose();
            _positionStream.Dispose();
            _baseTexCoordStream.Dispose();
            _detailTexCoordStream.Dispose();
            _baseTexture.Dispose();
            // This releases every resource made in OnRenderSystemReset without a null check, so a
            // reset must have run first.
            _detailTexture.Dispose();

            base.Dispose();
        }
    }
}
