/*
 * Draws one four-colour quad six times at growing depths with fog on, so the farther copies fade
 * into grey. OnRenderSystemReset builds the declaration and the position and colour streams, and
 * turns fog on with its colour and range. BeginRendering does not call the base. It begins the
 * window itself and clears it to the fog colour, so fully fogged quads match the background. It
 * then sets a perspective camera and draws the same four vertices once for each world matrix.
 */
using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// A row of quads at growing depths fading into fog, in a window cleared to the fog colour.
    /// </summary>
    class Fog : DemoBase
    {
        /// <summary>
        /// Cleared to this colour, the farthest quads vanish into the fog.
        /// </summary>
        private Color _fogColor = new Color( 0.5f, 0.5f, 0.5f, 1.0f );

        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Color> _colorStream = null;

        public Fog( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Fog Demo";

            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Color, VertexElementUsage.Color )
            };

            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( 4 );
            _positionStream.Lock();
            // Corners go top-left, top-right, bottom-left, bottom-right, the order the triangle
            // strip draw needs. The colour stream below gives them red, yellow, green and blue in
            // that same order.
            _positionStream += new Vector3( -1, 1, 0 );
            _positionStream += new Vector3( 1, 1, 0 );
            _positionStream += new Vector3( -1, -1, 0 );
            _positionStream += new Vector3( 1, -1, 0 );
            _positionStream.Unlock();

            if ( _colorStream != null ) _colorStream.Dispose();
            _colorStream = RenderSystem.CreateVertexStream<Color>( 4 );
            _colorStream.Lock();
            _colorStream += Color.Red;
            _colorStream += Color.Yellow;
            _colorStream += Color.Green;
            _colorStream += Color.Blue;
            _colorStream.Unlock();

            // Fog starts 5 units from the eye and hides everything from 30 units on.
            RenderSystem.States.Fog = true;
            // The same field also gives the clear colour each frame, so changing only one of the
            // two places leaves a visible edge between the farthest quads and the background.
            RenderSystem.States.FogColor = _fogColor;
            RenderSystem.States.FogStart = 5.0f;
            RenderSystem.States.FogEnd = 30.0f;
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Fog Demo " + FramesPerSecond;

            Window.BeginRendering( new Viewport( 0, 1, 0, 1 ) );
            Window.ClearBuffers( Buffer.Color | Buffer.Depth, _fogColor );

            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            // The eye stands 1 unit up and 4 units before z = 0, and it looks down the row toward
            // z = 10.
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0, 1, -4 ), new Vector3( 0, 0, 10 ), Vector3.UnitY );

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _colorStream );

            // Six quads, each 6 units deeper than the last and alternately left and right.
            for ( int i = 0; i < 6; i++ )
            {
                // i = 0 puts a quad at x = -1.5, z = 0, about 4 units from the eye and so short of
                // the fog start. i = 5 puts one at x = 1.5, z = 30, about 34 units away and past
                // the fog end, so it shows only the fog colour.
                RenderSystem.WorldMatrix = Matrix4.Translated( ( i % 2 ) * 3.0f - 1.5f, 0, i * 6.0f );
                RenderSystem.RenderPrimitives( PrimitiveType.TriangleStrip, 0, 4 );
            }
        }

        public override void Dispose()
        {
            _vertexDeclaration.Dispose();
            _positionStream.Dispose();
            _colorStream.Dispose();

            base.Dispose();
        }
    }
}
