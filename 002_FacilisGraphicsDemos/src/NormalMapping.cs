/*
 * Lights a stone-wall quad per pixel. A vertex shader transforms each corner by a
 * world-view-projection matrix and passes the texture coordinate through. A pixel shader reads a
 * normal from a second texture, takes its diffuse term against a light direction and scales the
 * wall colour by it. OnRenderSystemReset builds the quad, loads both textures and compiles both
 * shaders from the strings in this class. BeginRendering advances the light angle, sets both
 * shader constants, binds the textures, shaders and streams, and draws the quad as a triangle
 * strip.
 */
using System;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// A quad lit per pixel from the normals in a normal-map texture, by a light that turns about
    /// it. It needs shaders, so it creates them on every backend.
    /// </summary>
    class NormalMapping : DemoBase
    {
        private Texture _colorTexture = null;
        private Texture _normalTexture = null;
        private VertexDeclaration _vertexDeclaration = null;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Vector2> _texCoordStream = null;
        private Shader _vertexShader = null;
        private Shader _pixelShader = null;
        /// <summary>
        /// Radians, summed from frame times and kept across resets.
        /// </summary>
        private float _lightAngle = 0;

        /// <summary>
        /// Compiled with the entry point Transform, and its uniform worldViewProj is filled by name
        /// each frame, so renaming either one here means changing the matching C# string as well.
        /// mul( position, worldViewProj ) treats the position as a row vector.
        /// </summary>
        private string _vertexShaderString = @"
            uniform extern float4x4 worldViewProj : WORLDVIEWPROJECTION;

            struct VS_OUTPUT
            {
                float4 position : POSITION;
                float2 textureCoordinate : TEXCOORD0;
            };

            VS_OUTPUT Transform( float4 position : POSITION, float2 textureCoordinate : TEXCOORD0 )
            {
                VS_OUTPUT Out = (VS_OUTPUT)0;
                Out.position = mul( position, worldViewProj );
                Out.textureCoordinate = textureCoordinate;
                return Out;
            }";

        /// <summary>
        /// The normal map stores each normal's components from -1..1 as colours from 0..1.
        /// </summary>
        private string _pixelShaderString = @"
            uniform extern float4 lightDirection;
            sampler colorSampler : register( s0 );
            sampler normalSampler : register( s1 );

            float4 Light( float2 textureCoordinate : TEXCOORD0 ) : COLOR
            {
                float3 normal = normalize( tex2D( normalSampler, textureCoordinate ).xyz * 2 - 1 );
                float diffuse = saturate( dot( normal, -normalize( lightDirection.xyz ) ) );
                return tex2D( colorSampler, textureCoordinate ) * diffuse;
            }";

        public NormalMapping( RenderSystem renderSystem, bool fullScreen ) : base( renderSystem, true, fullScreen )
        {
        }

        public override void OnRenderSystemReset( RenderSystem renderSystem )
        {
            base.OnRenderSystemReset( renderSystem );

            Window.Text = "Facilis Normal Mapping Demo";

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
                // Top-left (-1, 1) to bottom-right (1, -1) in strip order, with texture coordinate
                // (0, 0) at the top-left.
                _positionStream += new Vector3( ( i % 2 ) * 2 - 1, 1 - ( i / 2 ) * 2, 0 );
                _texCoordStream += new Vector2( i % 2, i / 2 );
            }
            _texCoordStream.Unlock();
            _positionStream.Unlock();

            if ( _colorTexture != null ) _colorTexture.Dispose();
            _colorTexture = RenderSystem.CreateTexture( "../../../Media/Textures/stone_wall.tga" );
            if ( _normalTexture != null ) _normalTexture.Dispose();
            // This map goes on stage 1 because the pixel shader samples normals from register s1
            // and colour from s0.
            _normalTexture = RenderSystem.CreateTexture( "../../../Media/Textures/NormalMap.tga" );

            if ( _vertexShader != null ) _vertexShader.Dispose();
            _vertexShader = RenderSystem.CreateShaderFromString( _vertexShaderString, "Transform", ShaderType.VertexShader );
            if ( _pixelShader != null ) _pixelShader.Dispose();
            // Entry points must match the function names in the strings. Light unpacks the sampled
            // normal from 0..1 to -1..1 and clamps the diffuse term to 0..1 with saturate, so
            // normals facing away from the light give black rather than a negative colour.
            _pixelShader = RenderSystem.CreateShaderFromString( _pixelShaderString, "Light", ShaderType.PixelShader );
        }

        public override void BeginRendering()
        {
            Window.Text = "Facilis Normal Mapping Demo " + FramesPerSecond;

            base.BeginRendering();

            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix( (float)Math.PI / 4, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f );
            RenderSystem.ViewMatrix = Matrix4.LookAt( new Vector3( 0, 0, -3 ), Vector3.ZeroLength, Vector3.UnitY );

            // In the normal map's frame, where the flat normal is +Z, the light's direction circles
            // that normal at 0.5 radians a second and always points into the face.
            _lightAngle += 0.5f * (float)Deltatime;
            // Set after this frame's view and projection are assigned, and the name must match the
            // uniform in _vertexShaderString.
            _vertexShader.SetConstant( "worldViewProj", MatrixCombo.WorldViewProjection );
            // The shader uses only the negated, normalised xyz, so the w of 0 is never read. For a
            // texel whose normal is the flat (0, 0, 1), the diffuse term is 1 / √2 ≈ 0.71 at every
            // angle. Only tilted normals brighten or darken as the light turns.
            _pixelShader.SetConstant( "lightDirection", new Vector4( (float)Math.Cos( _lightAngle ), (float)Math.Sin( _lightAngle ), -1, 0 ) );

            RenderSystem.TextureStages[ 0 ].Texture = _colorTexture;
            RenderSystem.TextureStages[ 1 ].Texture = _normalTexture;
            // Both shaders are bound every frame. The declaration's position and single texture
            // coordinate feed the vertex shader's POSITION and TEXCOORD0 inputs.
            RenderSystem.VertexShader = _vertexShader;
            RenderSystem.PixelShader = _pixelShader;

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
            _colorTexture.Dispose();
            _normalTexture.Dispose();
            _vertexShader.Dispose();
            // The shaders are released with the other resources, all created by
            // OnRenderSystemReset, which must have run before this.
            _pixelShader.Dispose();

            base.Dispose();
        }
    }
}
