/*
 * Draws a flat 64 × 64 grid of points that a vertex shader loaded from file moves over time, and
 * the V key turns that shader on and off. At reset it builds a triangle-list index buffer over the
 * grid, a position-only stream and the shader. Each frame it rotates the world, advances an
 * accumulated time and passes it to the shader with the combined matrix, then draws the indexed
 * grid.
 */
using System;

namespace Facilis.Graphics.Demos
{
    class VertexShader : DemoBase
    {
        /// <summary>
        /// Everything in the grid is sized from this edge count: vertices, indices and the
        /// coordinate scale.
        /// </summary>
        private const int _verticesPerEdge = 64;
        /// <summary>
        /// One vertex per grid point (64 * 64 = 4096).
        /// </summary>
        private const int _numberVertices = _verticesPerEdge * _verticesPerEdge;
        /// <summary>
        /// Two triangles per grid cell (63 * 63 * 6 = 23814).
        /// </summary>
        private const int _numberIndices = ( _verticesPerEdge - 1 ) * ( _verticesPerEdge - 1 ) * 6;

        private Shader _vertexShader = null;

        private IndexBuffer _indexBuffer = null;

        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;

        /// <summary>
        /// This running total of Deltatime is sent to the shader as appTime.
        /// </summary>
        private float _time = 0;
        /// <summary>
        /// This starts true and is flipped by the V key.
        /// </summary>
        private bool _shaderEnabled = true;

        public VertexShader( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {            
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Vertex Shader Demo";

            if ( _indexBuffer != null ) _indexBuffer.Dispose();
            _indexBuffer = RenderSystem.CreateIndexStream( _numberIndices );
            _indexBuffer.Lock();
            int index = 0;
            // Both loops start at 1, so each (i, j) names the grid cell whose far corner is vertex
            // (i, j); this yields 63 × 63 cells.
            for ( int j = 1; j < _verticesPerEdge; j++ )
            {
                for ( int i = 1; i < _verticesPerEdge; i++ )
                {
                    // The six indices form two triangles per cell. For j = 1, i = 1 they are 0,
                    // 64, 1 and 1, 64, 65. The largest index, 4095, fits in a short.
                    _indexBuffer[ index++ ] = (short)( ( j - 1 ) * _verticesPerEdge + ( i - 1 ) );
                    _indexBuffer[ index++ ] = (short)( ( j ) * _verticesPerEdge + ( i - 1 ) );
                    _indexBuffer[ index++ ] = (short)( ( j - 1 ) * _verticesPerEdge + ( i ) );
                    _indexBuffer[ index++ ] = (short)( ( j - 1 ) * _verticesPerEdge + ( i ) );
                    _indexBuffer[ index++ ] = (short)( ( j ) * _verticesPerEdge + ( i - 1 ) );
                    _indexBuffer[ index++ ] = (short)( ( j ) * _verticesPerEdge + ( i ) );
                }
            }
            _indexBuffer.Unlock();

            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position )
            };

            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( _numberVertices );
            _positionStream.Lock();
            index = 0;
            // Vertices are produced row by row, j outer and i inner, which is the j × 64 + i order
            // the index buffer uses.
            for ( int j = 0; j < _verticesPerEdge; j++ )
            {
                for ( int i = 0; i < _verticesPerEdge; i++ )
                {
                    // Both x and y run from -π/2 to π/2, with z = 0. For example, i = 0 gives
                    // (0/63 − 0.5)π = −π/2, and i = 63 gives +π/2.
                    _positionStream += new Vector3( ( ( (float)i ) / ( _verticesPerEdge - 1 ) - 0.5f ) * (float)Math.PI, ( ( (float)j ) / ( _verticesPerEdge - 1 ) - 0.5f ) * (float)Math.PI, 0.0f );
                }
            }
            _positionStream.Unlock();

            if ( _vertexShader != null ) _vertexShader.Dispose();
            // The shader is read from a path relative to the current directory, with entry point
            // Ripple. It receives the appTime and worldViewProj constants set each frame.
            _vertexShader = RenderSystem.CreateShaderFromFile( @"../../../Media/Shaders/ripple.vs", "Ripple", ShaderType.VertexShader );
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Vertex Shader Demo " + FramesPerSecond;

            base.BeginRendering();

            //Update transformation matrices
            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 2.0f, 2.0f, 2.0f ), Vector3.ZeroLength, Vector3.UnitY );
            RenderSystem.WorldMatrix *= Matrix3.FromAngleAxis( 0.5f * (float)Deltatime, Vector3.UnitY );

            // The time keeps growing while the shader is switched off, so it carries on from there
            // when turned back on.
            _time += (float)Deltatime;
            _vertexShader.SetConstant( "appTime", _time );
            _vertexShader.SetConstant( "worldViewProj", MatrixCombo.WorldViewProjection );

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.IndexBuffer = _indexBuffer;

            // With the shader off, the grid is drawn with no vertex shader bound.
            if ( _shaderEnabled ) RenderSystem.VertexShader = _vertexShader;
            else RenderSystem.VertexShader = null;

            // The last argument is the vertex count, all 4096 grid points; the indices choose
            // which ones form triangles.
            RenderSystem.RenderIndexedPrimitives( PrimitiveType.TriangleList, 0, _numberVertices );
        }

        public override void OnKeyDownHandler( Window sender, OnKeyInfo info )
        {
            base.OnKeyDownHandler( sender, info );

            // Each V key press flips the flag, and the next frame picks it up.
            if ( info.Key == Keys.V ) _shaderEnabled = !_shaderEnabled;
        }

        #region IDisposable Members

        public override void Dispose()
        {
            _indexBuffer.Dispose();

            _positionStream.Dispose();
            _vertexDeclaration.Dispose();

            _vertexShader.Dispose();

            base.Dispose();
        }

        #endregion
    }
}
