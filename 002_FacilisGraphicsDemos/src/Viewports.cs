using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// One turning tetrahedron drawn into the four quarters of the window, each seen from its own
    /// eye point.
    /// </summary>
    class Viewports : DemoBase
    {
        /// <summary>
        /// Left, right, top and bottom of each quarter, as fractions of the window.
        /// </summary>
        private static readonly float[ , ] _quarters = { { 0, 0.5f, 0, 0.5f }, { 0.5f, 1, 0, 0.5f }, { 0, 0.5f, 0.5f, 1 }, { 0.5f, 1, 0.5f, 1 } };

        /// <summary>
        /// The eye point of each quarter: in front, at the side, above and from a corner.
        /// </summary>
        private static readonly Vector3[] _eyes = { new Vector3( 0, 0, -4 ), new Vector3( 4, 0, 0 ), new Vector3( 0, 4, -1 ), new Vector3( 3, 3, -3 ) };

        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Color> _colorStream = null;

        public Viewports( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Viewports Demo";

            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Color, VertexElementUsage.Color )
            };

            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            // Four corners and the three corners of each of the four faces, one colour a face.
            Vector3[] corners = { new Vector3( 0, 1, 0 ), new Vector3( -1, -1, -1 ), new Vector3( 1, -1, -1 ), new Vector3( 0, -1, 1 ) };
            int[] faces = { 0, 1, 2, 0, 2, 3, 0, 3, 1, 1, 3, 2 };
            Color[] colors = { Color.Red, Color.Green, Color.Blue, Color.Yellow };

            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( faces.Length );
            if ( _colorStream != null ) _colorStream.Dispose();
            _colorStream = RenderSystem.CreateVertexStream<Color>( faces.Length );
            _positionStream.Lock();
            _colorStream.Lock();
            for ( int i = 0; i < faces.Length; i++ )
            {
                _positionStream += corners[ faces[ i ] ];
                _colorStream += colors[ i / 3 ];
            }
            _colorStream.Unlock();
            _positionStream.Unlock();
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Viewports Demo " + FramesPerSecond;

            base.BeginRendering();

            // Each quarter keeps the window's aspect ratio.
            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            RenderSystem.WorldMatrix *= Matrix3.FromAngleAxis( 0.5f * (float)Deltatime, Vector3.UnitY );

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _colorStream );

            for ( int i = 0; i < _eyes.Length; i++ )
            {
                Window.BeginRendering( new Viewport( _quarters[ i, 0 ], _quarters[ i, 1 ], _quarters[ i, 2 ], _quarters[ i, 3 ] ) );
                Window.ClearBuffers( Buffer.Depth, Color.Black );
                RenderSystem.ViewMatrix = Matrix4.LookAt( _eyes[ i ], Vector3.ZeroLength, Vector3.UnitY );
                RenderSystem.RenderPrimitives( PrimitiveType.TriangleList, 0, 12 );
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
