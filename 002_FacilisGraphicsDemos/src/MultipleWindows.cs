/*
 * Draws the same vertex-coloured triangle, turning about the Y axis, into the demo's window and
 * into a second 400 by 300 window. OnRenderSystemReset makes the second window on its first call
 * only, and rebuilds the declaration and the three-vertex position and colour streams on every
 * call. BeginRendering sets the matrices and streams once, so both draws use the same state.
 * Dispose releases the second window along with the streams.
 */
using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// A turning triangle drawn each frame into the demo's window and into a second window beside it.
    /// </summary>
    class MultipleWindows : DemoBase
    {
        private Window _secondWindow = null;
        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Color> _colorStream = null;

        public MultipleWindows( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Multiple Windows Demo";

            // The second window is made once; later resets keep it.
            if ( _secondWindow == null )
            {
                _secondWindow = RenderSystem.CreateWindow( 400, 300, 32, false );
                _secondWindow.Text = "Facilis Multiple Windows Demo - Second Window";
                _secondWindow.Show();
            }

            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Color, VertexElementUsage.Color )
            };

            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( 3 );
            _positionStream.Lock();
            // Two base corners and an apex, matched in order to red, green and blue by the colour
            // stream.
            _positionStream += new Vector3( -1, -1, 0 );
            _positionStream += new Vector3( 1, -1, 0 );
            _positionStream += new Vector3( 0, 1, 0 );
            _positionStream.Unlock();

            if ( _colorStream != null ) _colorStream.Dispose();
            _colorStream = RenderSystem.CreateVertexStream<Color>( 3 );
            _colorStream.Lock();
            _colorStream += Color.Red;
            _colorStream += Color.Green;
            _colorStream += Color.Blue;
            _colorStream.Unlock();
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Multiple Windows Demo " + FramesPerSecond;

            // Both windows draw with this projection, which is built from the demo window's size
            // and not from the second window's 400 by 300.
            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0, 2, -3 ), Vector3.ZeroLength, Vector3.UnitY );
            // Multiplying into the current world matrix makes the turn add up over frames. At 0.5
            // radians a second, a full turn takes about 12.6 seconds.
            RenderSystem.WorldMatrix *= Matrix3.FromAngleAxis( 0.5f * (float)Deltatime, Vector3.UnitY );

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _colorStream );

            // The second window is drawn and presented whole before the demo's window begins.
            _secondWindow.BeginRendering( new Viewport( 0, 1, 0, 1 ) );
            // The second window is cleared to blue, the same colour as the triangle's apex.
            _secondWindow.ClearBuffers( Buffer.Color | Buffer.Depth, Color.Blue );
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleList, 0, 3 );
            _secondWindow.EndRendering();
            _secondWindow.PresentBuffers();

            base.BeginRendering();
            // Draws again with the matrices, declaration and streams set above, this time after
            // the base call for the demo's own window.
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleList, 0, 3 );
        }

        public override void Dispose()
        {
            _vertexDeclaration.Dispose();
            _positionStream.Dispose();
            _colorStream.Dispose();
            // The second window is created only once, so it is released only here, never on a
            // reset.
            _secondWindow.Dispose();

            base.Dispose();
        }
    }
}
