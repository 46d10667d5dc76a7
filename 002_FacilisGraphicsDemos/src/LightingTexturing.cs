/*
 * Draws a rotating open cylinder wrapped in a texture and lit by one directional light. It builds
 * separate position, normal and texture-coordinate streams that a single vertex declaration
 * describes. If the render system reports a fixed-function pipeline, it relies on the render
 * system's lighting states. Otherwise it compiles an inline vertex shader that does the lighting
 * and a pixel shader that multiplies the texture by that lit color. OnRenderSystemReset creates or
 * re-creates every resource, BeginRendering binds them and draws each frame, and Dispose releases
 * them.
 */
using System;
using System.Windows.Forms;

namespace Facilis.Graphics.Demos
{
    #region Class Declaration
    /// <summary>
    /// Demo of simple texturing.
    /// </summary>
    class LightingTexturing : DemoBase
    {
        #region Member Variables
        /// <summary>
        /// Texture used for texturing
        /// </summary>
        private Texture _texture = null;

        /// <summary>
        /// Cylinder position stream.
        /// </summary>
        VertexStream<Vector3> _positionStream = null;
        /// <summary>
        /// Cylinder normal stream.
        /// </summary>
        VertexStream<Vector3> _normalStream = null;
        /// <summary>
        /// Cylinder texture coordinate stream.
        /// </summary>
        VertexStream<Vector2> _texCoordStream = null;

        /// <summary>
        /// Cylinder vertex declaration.
        /// </summary>
        VertexDeclaration _vertexDeclaration = null;

        /// <summary>
        /// Vertex shader.
        /// </summary>
        Shader _vertexShader = null;
        /// <summary>
        /// Pixel shader.
        /// </summary>
        Shader _pixelShader = null;

        /// <summary>
        /// This is vertex shader source, compiled with entry point Transform only when there is no
        /// fixed-function pipeline. Its color output is dot(normal, light) plus an ambient 0.2, so
        /// a normal facing straight along the light gives 1.2 per channel. Placing worldViewInverse
        /// on the left of mul uses its transpose, which means normals are transformed by the
        /// inverse-transpose of the world-view matrix.
        /// </summary>
        private string _vertexShaderString = @"
            uniform extern float4x4 worldViewProj : WORLDVIEWPROJECTION;
            uniform extern float4x4 worldViewInverse;
            uniform extern float4 eyePosition;
            uniform extern float4 lightVector;

            struct VS_OUTPUT
            {
                float4 position : POSITION;
                float4 color : COLOR0;
	            float4 TextureCoordinate : TEXCOORD0;
            };

            VS_OUTPUT Transform(
                float4 Pos  : POSITION, 
                float4 Normal : NORMAL,
	            float4 TextureCoordinate : TEXCOORD0 
                )
            {
                VS_OUTPUT Out = (VS_OUTPUT)0;

                Out.position = mul(Pos, worldViewProj);
                Out.TextureCoordinate = TextureCoordinate;

                float4 normal = normalize( mul( worldViewInverse, Normal ).xyzz );
                float4 light = normalize( lightVector );
                float4 eye = eyePosition;
                //float4 half = normalize( light + eye );
                float diffuse = dot( normal, light );
                //float specular = dot( normal, half );
                //specular = pow( specular, 32 );
                float4 ambientColor = float4( 0.2, 0.2, 0.2, 0.2 );
                //float4 specularMaterial = float4( 1.0, 1.0, 1.0, 1.0 );

                Out.color = diffuse+ambientColor;	            

                return Out;
            }";
        /// <summary>
        /// This is pixel shader source with entry point ApplyTexture. It samples UserTexture at the
        /// interpolated coordinate and multiplies the sample by the lit color from the vertex
        /// shader, so lighting darkens or brightens the texture.
        /// </summary>
        private string _pixelShaderString = @"
                uniform extern texture UserTexture;
                sampler textureSampler = sampler_state
                {
                    Texture = <UserTexture>;
                    mipfilter = LINEAR; 
                };

                float4 ApplyTexture(float4 color : COLOR0, float2 textureCoordinate : TEXCOORD0) : COLOR
                {
                    //return tex2D(textureSampler, textureCoordinate).rgba;
                    return tex2D(textureSampler, textureCoordinate).rgba*color;
                }
            ";
        #endregion

        #region Constructors
        /// <summary>
        /// Initialises a new instance of the class.
        /// </summary>
        /// <param name="renderSystem">RenderSystem to create the vertex streams with.</param>
        /// <param name="fullScreen">Boolean flag indicating whether or not the window is in fullscreen mode or not</param>
        public LightingTexturing(RenderSystem renderSystem, bool fullScreen)
            : base(renderSystem, true, fullScreen)
        {
        }
        #endregion

        #region disposal Methods
        /// <summary>
        /// Cleans up all resources being held by the object.
        /// </summary>
        public override void Dispose()
        {
            // Both shaders are checked for null because they are created only without a
            // fixed-function pipeline. Every other resource is created on each reset.
            _vertexDeclaration.Dispose();

            _normalStream.Dispose();
            _positionStream.Dispose();
            _texCoordStream.Dispose();

            _texture.Dispose();
            if ( _pixelShader != null ) _pixelShader.Dispose();
            if ( _vertexShader != null ) _vertexShader.Dispose();

            base.Dispose();
        }
        #endregion

        #region Rendering Methods
        /// <summary>
        /// Initialises the vertex streams to be used to render the cylinder.
        /// </summary>
        /// <param name="renderSystem">renderSystem to create the resources</param>
        public override void OnRenderSystemReset(RenderSystem renderSystem)
        {
            // The base reset runs before any resource is created through RenderSystem.
            base.OnRenderSystemReset(renderSystem);

            Window.Text = "Facilis Lighting and Texturing Demo";

            // The declaration order is position, normal, texture coordinate, the same order as
            // streams 0, 1 and 2 bound in BeginRendering.
            VertexElement[] vertexElements =
            {
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Position ),
                new VertexElement( VertexElementFormat.Float3, VertexElementUsage.Normal ),
                new VertexElement( VertexElementFormat.Float2, VertexElementUsage.TextureCoordinate )
            };

            // Each resource is disposed before it is replaced, so a repeated reset does not leave
            // the previous one allocated.
            if ( _vertexDeclaration != null ) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration( vertexElements );

            if ( _positionStream != null ) _positionStream.Dispose();
            _positionStream = RenderSystem.CreateVertexStream<Vector3>( 50 * 2 * 3 * 4 );
            _positionStream.Lock();
            // Fifty columns each give two vertices, 100 in all, which are the 100 vertices drawn
            // in BeginRendering.
            for ( int x = 0; x < 50; x++ )
            {
                // Dividing by 49 rather than 50 puts x = 0 at angle 0 and x = 49 at angle 2π, so
                // the last pair of vertices meets the first and closes the cylinder. For example,
                // x = 1 gives about 0.128 radians.
                float angle = (float)( Math.PI * 2 * x ) / 49.0f;
                // Even indices lie on the bottom ring (y = -1) and odd indices on the top ring (y
                // = 1) of a unit-radius cylinder. This alternation is what lets a triangle strip
                // walk around the side.
                _positionStream[ 2 * x ] = new Vector3( (float)Math.Sin( angle ), -1.0f, (float)Math.Cos( angle ) );
                _positionStream[ 2 * x + 1 ] = new Vector3( (float)Math.Sin( angle ), 1.0f, (float)Math.Cos( angle ) );
            }
            _positionStream.Unlock();

            if ( _normalStream != null ) _normalStream.Dispose();
            _normalStream = RenderSystem.CreateVertexStream<Vector3>( 50 * 2 * 3 * 4 );
            _normalStream.Lock();
            for ( int x = 0; x < 50; x++ )
            {
                float angle = (float)( Math.PI * 2 * x ) / 49.0f;
                // The normals point straight out from the axis, with y = 0, and the top and bottom
                // vertices at one angle share the same normal.
                _normalStream[ 2 * x ] = new Vector3( (float)Math.Sin( angle ), 0.0f, (float)Math.Cos( angle ) );
                _normalStream[ 2 * x + 1 ] = new Vector3( (float)Math.Sin( angle ), 0.0f, (float)Math.Cos( angle ) );
            }
            _normalStream.Unlock();

            if ( _texCoordStream != null ) _texCoordStream.Dispose();
            _texCoordStream = RenderSystem.CreateVertexStream<Vector2>( 50 * 2 * 2 * 4 );
            _texCoordStream.Lock();
            for ( int i = 0; i < 50; i++ )
            {
                // u runs from 0 at i = 0 to 1 at i = 49, so the texture wraps around once. The
                // closing vertices reuse the first position but take u = 1, so the seam shows no
                // jump back to 0. v is 1 at the bottom and 0 at the top.
                _texCoordStream[ 2 * i ] = new Vector2( (float)i / 49.0f, 1.0f );
                _texCoordStream[ 2 * i + 1 ] = new Vector2( (float)i / 49.0f, 0.0f );
            }
            _texCoordStream.Unlock();

            if ( _texture != null ) _texture.Dispose();
            // The texture path is relative to the current directory.
            _texture = RenderSystem.CreateTexture( @"../../../Media/Textures/banana.tga" );

            // These fixed-function lighting states are set whichever path is used. The light's
            // direction is (4, 0, 0), which is the same vector the shader path receives as
            // lightVector.
            RenderSystem.States.Lighting = true;
            RenderSystem.States.LightingAmbientColor = new Color( 0.1f, 0.1f, 0.1f, 1.0f );

            RenderSystem.HardwareLights[ 0 ].Enabled = true;
            RenderSystem.HardwareLights[ 0 ].LightType = LightType.Directional;
            RenderSystem.HardwareLights[ 0 ].Position = new Vector3( 4.0f, 0f, 0f );

            // On the shader path both shaders are compiled here; with a fixed-function pipeline
            // they stay null and are never bound.
            if ( !RenderSystem.Capabilities.FixedFunctionPipeline )
            {
                if ( _vertexShader != null ) _vertexShader.Dispose();
                _vertexShader = RenderSystem.CreateShaderFromString( _vertexShaderString, "Transform", ShaderType.VertexShader );

                if ( _pixelShader != null ) _pixelShader.Dispose();
                _pixelShader = RenderSystem.CreateShaderFromString( _pixelShaderString, "ApplyTexture", ShaderType.PixelShader );
            }
        }

        /// <summary>
        /// Applies transformations to the world and view matrices, sets up the vertex streams and renders the result.
        /// </summary>
        public override void BeginRendering()
        {
            // This overwrites the title set at reset with one that includes the current frame
            // rate, each frame.
            Window.Text = "Facilis Lighting and Texturing Demo " + FramesPerSecond;

            base.BeginRendering();

            //Update transformation matrices
            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            // The camera sits at (0, 2, -3), looks at the origin, and has Y as up.
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0.0f, 2.0f, -3.0f ), Vector3.ZeroLength, Vector3.UnitY );
            // The rotation multiplies into the existing world matrix rather than replacing it, so
            // the cylinder's turn accumulates by 0.5 × Deltatime radians about Y each frame.
            RenderSystem.WorldMatrix *= Matrix3.FromAngleAxis( 0.5f * (float)Deltatime, Vector3.UnitY );

            RenderSystem.TextureStages[ 0 ].Texture = _texture;

            if ( !RenderSystem.Capabilities.FixedFunctionPipeline )
            {
                // Pos is multiplied by this combined matrix in Transform, so this is the value the
                // vertex positions depend on.
                _vertexShader.SetConstant( "worldViewProj", MatrixCombo.WorldViewProjection );
                // The shader transforms the normals with the inverse world-view matrix.
                _vertexShader.SetConstant( "worldViewInverse", MatrixCombo.WorldViewInverse );
                // The same light as the fixed-function one, so the diffuse term has a direction.
                _vertexShader.SetConstant( "lightVector", new Vector4( 4.0f, 0.0f, 0.0f, 0.0f ) );

                // Shaders are bound only on this path; with a fixed-function pipeline the lighting
                // states set at reset light the cylinder instead.
                RenderSystem.VertexShader = _vertexShader;
                RenderSystem.PixelShader = _pixelShader;
            }

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            // Stream slots 0, 1 and 2 must follow the element order of the vertex declaration.
            RenderSystem.SetVertexStream( 0, _positionStream );
            RenderSystem.SetVertexStream( 1, _normalStream );
            RenderSystem.SetVertexStream( 2, _texCoordStream );

            // Starting at vertex 0, 100 vertices are drawn: the 50 bottom/top pairs filled at
            // reset, in strip order.
            RenderSystem.RenderPrimitives( PrimitiveType.TriangleStrip, 0, 100 );
        }
        #endregion
    }
    #endregion
}
