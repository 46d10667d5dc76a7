/*
 * Shows a 64 by 64 texture, rewritten on the CPU every frame, on a quad facing the camera.
 * OnRenderSystemReset makes the vertex declaration, a four-vertex quad with positions and texture
 * coordinates, and an empty texture of that size, replacing any left from an earlier reset.
 * BeginRendering advances the stored time and fills every texel between Lock and Unlock. Only then
 * does it call the base, set a perspective camera and draw the quad as a triangle strip.
 */
using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// A quad showing a texture whose texels are recomputed from the elapsed time every frame.
    /// </summary>
    class DynamicTextures : DemoBase
    {
        private const int _textureSize = 64;

        private Texture _texture = null;
        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Vector2> _texCoordStream = null;
        /// <summary>
        /// Summed frame times. It is not set back on a reset, so the pattern carries on from where
        /// it was.
        /// </summary>
        private float _time = 0;

        public DynamicTextures( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Dynamic Textures Demo";

            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Float2, VertexElementUsage.TextureCoordinate )
            };

            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( 4 );
            if ( _texCoordStream != null ) _texCoordStream.Dispose();
            _texCoordStream = RenderSystem.CreateVertexStream<Vector2>( 4 );
            _positionStream.Lock();
            _texCoordStream.Lock();
            for ( int i = 0; i < 4; i++ )
            {
                // i from 0 to 3 gives the corners top-left (-1, 1), top-right, bottom-left and
                // bottom-right (1, -1), the order a triangle strip needs for one quad. The texture
                // coordinates run from 0 to 1 with v = 0 at the top, so i = 2 gives (0, 1).
                _positionStream += new Vector3( ( i % 2 ) * 2 - 1, 1 - ( i / 2 ) * 2, 0 );
                _texCoordStream += new Vector2( i % 2, i / 2 );
            }
            _texCoordStream.Unlock();
            _positionStream.Unlock();

            if ( _texture != null ) _texture.Dispose();
            _texture = RenderSystem.CreateTexture( _textureSize, _textureSize );
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Dynamic Textures Demo " + FramesPerSecond;

            // Three sine waves, one a colour channel, run across the texture as time passes.
            _time += (float)Deltatime;
            _texture.Lock();
            for ( int y = 0; y < _textureSize; y++ )
            {
                for ( int x = 0; x < _textureSize; x++ )
                {
                    // Each channel is 0.5 + 0.5 * sin, so it stays within 0 to 1. Dividing by 8
                    // makes one wave about 50 texels long, so the 64 texels show roughly 1.3
                    // waves. Green moves 1.3 times as fast as red, and blue's phase runs the other
                    // way along the diagonal. That is 4096 writes a frame.
                    _texture[ x, y ] = new Color( 0.5f + 0.5f * (float)Math.Sin( x / 8.0f + _time ), 0.5f + 0.5f * (float)Math.Sin( y / 8.0f + 1.3f * _time ), 0.5f + 0.5f * (float)Math.Sin( ( x + y ) / 8.0f - _time ), 1.0f );
                }
            }
            _texture.Unlock();

            base.BeginRendering();

            // With a 45-degree field of view and the eye 3 units away, the visible half-height at
            // the quad is 3 * tan(22.5°) ≈ 1.24. The quad's half-height of 1 therefore fills about
            // 80% of the window's height.
            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0, 0, -3 ), Vector3.ZeroLength, Vector3.UnitY );

            RenderSystem.TextureStages[ 0 ].Texture = _texture;
            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _texCoordStream );
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleStrip, 0, 4 );
        }

        public override void Dispose()
        {
            _vertexDeclaration.Dispose();
            _positionStream.Dispose();
            _texCoordStream.Dispose();
            // None of these is checked for null, so Dispose relies on OnRenderSystemReset having
            // created them.
            _texture.Dispose();

            base.Dispose();
        }
    }
}
