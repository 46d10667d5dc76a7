/*
 * Draws a fixed string as a row of textured quads cut from a 16 by 16 grid of glyphs.
 * OnRenderSystemReset builds a vertex declaration, a position stream and a texture coordinate
 * stream holding six vertices a character, then loads the font texture. Each later reset replaces
 * all of these. BeginRendering sets an orthographic camera on the origin, binds the texture, the
 * declaration and both streams, and draws every vertex as a triangle list. Dispose releases all
 * four resources, so a reset must have run before it.
 */
using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// A line of text drawn as one textured quad per character from a bitmap font texture.
    /// </summary>
    class BitmapFonts : DemoBase
    {
        /// <summary>
        /// The font texture holds 16 by 16 cells, one glyph a character code from 0 to 255.
        /// </summary>
        private const int _cellsPerEdge = 16;
        /// <summary>
        /// Its 20 characters give 120 vertices: the stream sizes and the draw count both follow
        /// _text.Length, so a longer string only needs to still fit the view's width.
        /// </summary>
        private const string _text = "Facilis Bitmap Fonts";

        private Texture _fontTexture = null;
        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Vector2> _texCoordStream = null;

        public BitmapFonts( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Bitmap Fonts Demo";

            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Float2, VertexElementUsage.TextureCoordinate )
            };

            // Each resource is disposed before it is replaced, so repeated resets release the old
            // objects. On the first reset the fields are still null and are skipped.
            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            // Two triangles a character, six vertices, centred on the origin.
            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( _text.Length * 6 );
            if ( _texCoordStream != null ) _texCoordStream.Dispose();
            _texCoordStream = RenderSystem.CreateVertexStream<Vector2>( _text.Length * 6 );
            _positionStream.Lock();
            _texCoordStream.Lock();
            for ( int i = 0; i < _text.Length; i++ )
            {
                // Characters are 0.5 units wide and the row is centred. With 20 characters, i = 0
                // gives left = (0 - 10) * 0.5 = -5, and the last quad ends at 4.5 + 0.5 = 5.
                float left = ( i - _text.Length / 2.0f ) * 0.5f;
                // The character's code gives its cell: column code % 16 and row code / 16.
                float u = ( _text[ i ] % _cellsPerEdge ) / (float)_cellsPerEdge;
                // Both divisions by _cellsPerEdge before the cast are integer divisions, since a
                // char divided by an int gives an int. For 'F', code 70, u = 6 / 16 = 0.375 and v
                // = 4 / 16 = 0.25.
                float v = ( _text[ i ] / _cellsPerEdge ) / (float)_cellsPerEdge;
                float cell = 1.0f / _cellsPerEdge;
                Vector3[] corners = { new Vector3( left, 0.25f, 0 ), new Vector3( left + 0.5f, 0.25f, 0 ), new Vector3( left, -0.25f, 0 ), new Vector3( left + 0.5f, -0.25f, 0 ) };
                Vector2[] cellCorners = { new Vector2( u, v ), new Vector2( u + cell, v ), new Vector2( u, v + cell ), new Vector2( u + cell, v + cell ) };
                // Corners are indexed top-left, top-right, bottom-left, bottom-right, so 0,1,2 and
                // 2,1,3 are the quad's two triangles, both listed in the same turning order. Each
                // texture coordinate goes with the position of the same corner.
                foreach ( int corner in new[] { 0, 1, 2, 2, 1, 3 } )
                {
                    _positionStream += corners[ corner ];
                    _texCoordStream += cellCorners[ corner ];
                }
            }
            _texCoordStream.Unlock();
            _positionStream.Unlock();

            if ( _fontTexture != null ) _fontTexture.Dispose();
            _fontTexture = RenderSystem.CreateTexture( "../../../Media/Textures/Font.tga" );
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Bitmap Fonts Demo " + FramesPerSecond;

            base.BeginRendering();

            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0, 0, -10 ), Vector3.ZeroLength, Vector3.UnitY );
            // The view is 12 units high and 12 times the window's aspect ratio wide, which is 16
            // units for a 4:3 window, so the 10-unit row fits.
            RenderSystem.ProjectionMatrix = RenderSystem.CreateOrthographicMatrix( 12.0f * Window.ClientWidth / Window.ClientHeight, 12.0f, 0, 100.0f );

            RenderSystem.TextureStages[ 0 ].Texture = _fontTexture;
            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _texCoordStream );
            // The count equals the six vertices a character written in OnRenderSystemReset.
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleList, 0, _text.Length * 6 );
        }

        public override void Dispose()
        {
            _vertexDeclaration.Dispose();
            _positionStream.Dispose();
            _texCoordStream.Dispose();
            _fontTexture.Dispose();

            base.Dispose();
        }
    }
}
