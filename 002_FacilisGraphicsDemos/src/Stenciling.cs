using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// A triangle written into the stencil buffer, then a square drawn only where the triangle set
    /// the stencil.
    /// </summary>
    class Stenciling : DemoBase
    {
        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Color> _colorStream = null;

        public Stenciling( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Stenciling Demo";

            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Color, VertexElementUsage.Color )
            };

            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            // Vertices 0 to 2 are the white triangle that masks; 3 to 6 are the square's strip.
            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( 7 );
            _positionStream.Lock();
            _positionStream += new Vector3( -1, -1, 0 );
            _positionStream += new Vector3( 1, -1, 0 );
            _positionStream += new Vector3( 0, 1, 0 );
            _positionStream += new Vector3( -0.5f, 1.5f, 0 );
            _positionStream += new Vector3( 1.5f, 1.5f, 0 );
            _positionStream += new Vector3( -0.5f, -0.5f, 0 );
            _positionStream += new Vector3( 1.5f, -0.5f, 0 );
            _positionStream.Unlock();

            if ( _colorStream != null ) _colorStream.Dispose();
            _colorStream = RenderSystem.CreateVertexStream<Color>( 7 );
            _colorStream.Lock();
            for ( int i = 0; i < 7; i++ )
                _colorStream += i < 3 ? Color.White : Color.Red;
            _colorStream.Unlock();
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Stenciling Demo " + FramesPerSecond;

            // The base clears the stencil buffer to zero with the colour and depth.
            base.BeginRendering();

            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0, 0, -4 ), Vector3.ZeroLength, Vector3.UnitY );

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _colorStream );

            RenderSystem.States.StencilTest = true;
            RenderSystem.States.StencilReference = 1;

            // The triangle always passes and writes the reference, 1, wherever it covers.
            RenderSystem.States.StencilFunction = CompareFunction.Always;
            RenderSystem.States.StencilPass = StencilOperation.Replace;
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleList, 0, 3 );

            // The square passes only where the stencil equals 1, and leaves it as it is.
            RenderSystem.States.StencilFunction = CompareFunction.Equal;
            RenderSystem.States.StencilPass = StencilOperation.Keep;
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleStrip, 3, 4 );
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
