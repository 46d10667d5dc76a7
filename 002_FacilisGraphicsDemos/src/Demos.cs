/*
 * Runs a set of graphics demos on one shared base class that owns a render system and a window.
 * The base constructor subscribes to the render system's reset and per-frame events and to the
 * window's input events. It then creates an 800×600 window, shows it, starts the rendering loop
 * and calls Dispose once StartRenderingLoop returns. Each frame the base times the frame, updates
 * a frames-per-second count and calls BeginRendering and then EndRendering; subclasses override
 * BeginRendering to draw. Subclasses rebuild their vertex declarations, streams, textures and
 * shaders in OnRenderSystemReset, disposing any earlier instance before replacing it. Shaders are
 * created and bound only when the render system reports no fixed-function pipeline.
 */
using System;
using Facilis;
using Facilis.Graphics;

using Buffer = Facilis.Graphics.Buffer;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// Per-star state for Swirl: Angle is the rotation about the view axis, and Distance is the
    /// offset along x before that rotation. Swirl shrinks Distance each frame and wraps it back up
    /// by 5 when it drops below zero.
    /// </summary>
    public class Star
    {
        public Color Color;
        public float Distance;
        public float Angle;

        public Star(float angle, float distance, Color colorValue)
        {
            Color = colorValue;
            Angle = angle;
            Distance = distance;
        }
    }

    /// <summary>
    /// Holds the window and render system and the frame timing shared by all demos. C# runs a
    /// derived class's field initializers before this constructor, so fields such as Swirl's star
    /// array and shader strings already exist when this constructor starts rendering.
    /// </summary>
    public abstract class DemoBase
    {
        private RenderSystem _renderSystem;
        private Window _window;
        private bool _fullScreen = false;
        private bool _leftButtonDown = false;
        private bool _allowFullScreen = true;
        /// <summary>
        /// Seconds gathered since the frames-per-second value was last updated; it is reset to zero
        /// once it reaches 1.0.
        /// </summary>
        private double _fpsTime = 0f;
        /// <summary>
        /// Frames counted in the current one-second window.
        /// </summary>
        private int _currentFrames = 0;
        private int _framesPerSecond = 0;
        /// <summary>
        /// Last value returned by the timer's Tick; it is treated as seconds because the FPS window
        /// closes when the sum reaches 1.0.
        /// </summary>
        private double _deltatime = 0.0f;
        private Timer _timer = Timer.GetPlatformSpecific();

        /// <summary>
        /// The order matters here: the reset and frame handlers are attached before the window is
        /// created and the loop is started, so that virtual overrides in subclasses receive those
        /// callbacks. Subclass constructor bodies run only after this constructor returns.
        /// </summary>
        public DemoBase(RenderSystem renderSystem, bool allowFullScreen, bool fullScreen)
        {
            _fullScreen = fullScreen;
            _allowFullScreen = allowFullScreen;
            _renderSystem = renderSystem;
            _renderSystem.OnRenderSystemReset += OnRenderSystemReset;
            _renderSystem.OnRenderingFrame += OnRenderingFrame;
            // Full screen is requested only when both flags are true. For example, allowFullScreen
            // false with fullScreen true gives a windowed 800×600 window.
            _window = _renderSystem.CreateWindow(800, 600, 32, (AllowFullScreen && _fullScreen));
            _window.OnClicked += OnClickedHandler;
            _window.OnKeyDown += OnKeyDownHandler;
            _window.OnMouseDown += OnMouseDownHandler;
            _window.OnMouseUp += OnMouseUpHandler;
            _window.Show();
            _window.MouseCursorVisible = false;
            _renderSystem.StartRenderingLoop();
            Dispose();
        }

        /// <summary>
        /// Any mouse-up event clears the flag, because info is not inspected to see which button it
        /// was.
        /// </summary>
        void OnMouseUpHandler(Window sender, OnMouseButtonInfo info)
        {
            _leftButtonDown = false;
        }

        /// <summary>
        /// Any mouse-down event sets the flag, whichever button was pressed.
        /// </summary>
        void OnMouseDownHandler(Window sender, OnMouseButtonInfo info)
        {
            _leftButtonDown = true;
        }

        /// <summary>
        /// True from a mouse-down until the next mouse-up on the current window.
        /// </summary>
        public bool LeftButtonDown
        {
            get { return _leftButtonDown; }
        }

        public virtual void OnRenderSystemReset(RenderSystem renderSystem)
        {

        }

        public virtual void OnClickedHandler(Window sender, OnMouseButtonInfo info)
        {

        }

        /// <summary>
        /// Writes each key to the console. F1 swaps between wireframe and fill, Escape disposes the
        /// window and render system, and F2 switches full screen. Other keys only get printed.
        /// </summary>
        public virtual void OnKeyDownHandler(Window sender, OnKeyInfo info)
        {
            Console.WriteLine(info.Key);
            switch (info.Key)
            {
                case Keys.F1:
                    // Render modes other than Wireframe and Fill are left unchanged by F1.
                    switch (_renderSystem.States.RenderMode)
                    {
                        case RenderMode.Wireframe:
                            _renderSystem.States.RenderMode = RenderMode.Fill;
                            break;
                        case RenderMode.Fill:
                            _renderSystem.States.RenderMode = RenderMode.Wireframe;
                            break;
                    }
                    break;
                case Keys.Escape:
                    Dispose();
                    break;
                case Keys.F2:
                    // ToggleFullScreen returns a window that replaces the stored one, so the click,
                    // key and mouse handlers are attached to the returned window again and it is shown.
                    _window = _renderSystem.ToggleFullScreen(_window);
                    _window.OnClicked += OnClickedHandler;
                    _window.OnKeyDown += OnKeyDownHandler;
                    _window.OnMouseDown += OnMouseDownHandler;
                    _window.OnMouseUp += OnMouseUpHandler;
                    _window.Show();
                    break;
            }
        }

        public RenderSystem RenderSystem
        {
            get { return _renderSystem; }
        }

        public Window Window
        {
            get { return _window; }
        }

        public bool AllowFullScreen
        {
            get { return _allowFullScreen; }
        }

        /// <summary>
        /// Stays 0 until the first one-second window closes in OnRenderingFrame.
        /// </summary>
        public int FramesPerSecond
        {
            get { return _framesPerSecond; }
        }

        /// <summary>
        /// Set once per frame at the start of OnRenderingFrame. The subclasses scale their motion
        /// by it, so animation speed is per second and not per frame.
        /// </summary>
        public double Deltatime
        {
            get { return _deltatime; }
        }

        /// <summary>
        /// Renders a frame
        /// </summary>
        public void OnRenderingFrame()
        {
            // Handles one frame: it takes the elapsed time and updates the FPS counters, then
            // draws. For example, with ticks of 0.016, frames 1 to 62 raise _currentFrames to 62
            // and _fpsTime to 0.992. Frame 63 brings _fpsTime to 1.008, which sets FramesPerSecond
            // to 63. The 0.008 excess is dropped rather than carried into the next window.
            _deltatime = _timer.Tick();

            _fpsTime += _deltatime;
            if (_fpsTime >= 1.0f)
            {
                _fpsTime = 0f;

                //update FPS, counting this frame too
                _framesPerSecond = _currentFrames + 1;
                _currentFrames = 0;
            }
            else //each tick 
            {
                _currentFrames++;
            }

            // Subclasses draw inside BeginRendering, so their drawing falls between the viewport
            // and clear in the base BeginRendering and the end-and-present in EndRendering.
            // Window.Update runs after the buffers are presented.
            BeginRendering();
            EndRendering();
            _window.Update();
        }

        /// <summary>
        /// Method that performs any rendering
        /// </summary>
        public virtual void BeginRendering()
        {
            // Subclass overrides either call this first to get a cleared target, or, as Swirl
            // does, repeat the viewport and clear themselves with their own buffer set.
            _window.BeginRendering(new Viewport(0, 1, 0, 1));
            _window.ClearBuffers(Buffer.Color | Buffer.Depth | Buffer.Stencil, Color.Black);
        }

        /// <summary>
        /// Method to finish rendering
        /// </summary>
        public virtual void EndRendering()
        {
            // Rendering is ended before the buffers are presented, so the frame that is shown
            // includes everything drawn in BeginRendering.
            _window.EndRendering();
            _window.PresentBuffers();
        }

        /// <summary>
        /// Disposes resource consuming resources
        /// </summary>
        public virtual void Dispose()
        {
            // The window is released before the render system that created it. Subclass overrides
            // release their own resources first and then call this method, so those resources are
            // disposed while the render system still exists.
            _window.Dispose();
            _renderSystem.Dispose();
        }
    }

    /// <summary>
    /// Demo class that demonstrates using shaders
    /// </summary>
    public class Swirl : DemoBase
    {
        /// <summary>
        /// Draws 50 additive, camera-facing star quads that spiral in toward the centre, each
        /// tinted by a random colour. The texture, streams, declaration and shaders below are null
        /// until the first render system reset creates them.
        /// </summary>
        private Texture _starTexture;
        private VertexStream<Vector3> _positionStream = null;
        private VertexStream<Vector2> _texCoordStream = null;
        private VertexDeclaration _vertexDeclaration = null;
        /// <summary>
        /// The vertex and pixel shaders remain null when the render system reports a fixed-function
        /// pipeline, because OnRenderSystemReset creates them only otherwise.
        /// </summary>
        private Shader _vertexShader = null;
        private Shader _pixelShader = null;
        /// <summary>
        /// The drawing loop in BeginRendering runs over every star in this array.
        /// </summary>
        private Star[] _stars = new Star[50];
        private float _spin = 0f;
        private Random _random = new Random();

        /// <summary>
        /// Vertex shader with entry point Transform: it multiplies each position by worldViewProj
        /// and passes the texture coordinate through unchanged.
        /// </summary>
        string _vertexShaderString =
            @"
            uniform extern float4x4 worldViewProj : WORLDVIEWPROJECTION;

            struct VS_OUTPUT
            {
                float4 position : POSITION;
	            float4 TextureCoordinate : TEXCOORD0;
            };

            VS_OUTPUT Transform(
                float4 Pos  : POSITION, 
	            float4 TextureCoordinate : TEXCOORD0 
                )
            {
                VS_OUTPUT Out = (VS_OUTPUT)0;

                Out.position = mul(Pos, worldViewProj);
                Out.TextureCoordinate = TextureCoordinate;          

                return Out;
            }";

        /// <summary>
        /// Pixel shader with entry point ApplyTexture: it samples the star texture and multiplies
        /// the result by emissiveColor, which BeginRendering sets for each star.
        /// </summary>
        string _pixelShaderString =
            @"
                uniform extern texture UserTexture;
                uniform extern float4 emissiveColor;

                sampler textureSampler = sampler_state
                {
                    Texture = <UserTexture>;
                    mipfilter = LINEAR; 
                };

                float4 ApplyTexture(float2 textureCoordinate : TEXCOORD0) : COLOR
                {
                    return tex2D(textureSampler, textureCoordinate).rgba*emissiveColor;
                }
            ";

        /// <summary>
        /// Swirl allows full screen, and all the work, including the rendering loop, happens in the
        /// base constructor.
        /// </summary>
        public Swirl(RenderSystem renderSystem, bool fullScreen)
            : base(renderSystem, true, fullScreen)
        {
        }

        public override void Dispose()
        {
            _positionStream.Dispose();
            _starTexture.Dispose();
            _texCoordStream.Dispose();
            _vertexDeclaration.Dispose();

            // The pixel shader is disposed under the vertex shader's null check because
            // OnRenderSystemReset creates both in the same branch.
            if (_vertexShader != null)
            {
                _vertexShader.Dispose();
                _pixelShader.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// Called after the rendersystem is reset...
        /// </summary>
        /// <param name="renderSystem"></param>
        public override void OnRenderSystemReset(RenderSystem renderSystem)
        {
            // Rebuilds every GPU resource after a reset and disposes the previous instance of each
            // first, so repeated resets replace resources rather than pile them up. The stars are
            // also reset to their starting spread.
            base.OnRenderSystemReset(renderSystem);
            Window.Text = "Facilis Swirl Demo";

            VertexElement[] ve;
            // Element 0 is a Vector3 position and element 1 a Vector2 texture coordinate; these
            // match the streams bound to slots 0 and 1 in BeginRendering.
            ve = new VertexElement[2]{
                                            new VertexElement(VertexElementFormat.Vector3,VertexElementUsage.Position),
                                            new VertexElement(VertexElementFormat.Vector2,VertexElementUsage.TextureCoordinate)
                                        };


            if (_vertexDeclaration != null) _vertexDeclaration.Dispose();
            _vertexDeclaration = RenderSystem.CreateVertexDeclaration(ve);

            if (_positionStream != null) _positionStream.Dispose();
            // The stream holds four vertices drawn as a triangle strip. BeginRendering rewrites
            // these positions each frame with billboard corners, so the values here hold only
            // until the first frame.
            _positionStream = RenderSystem.CreateVertexStream<Vector3>(4);

            _positionStream.Lock();
            _positionStream += new Vector3(-1, 1, 0);
            _positionStream += new Vector3(1, 1, 0);
            _positionStream += new Vector3(-1, -1, 0);
            _positionStream += new Vector3(1, -1, 0);
            _positionStream.Unlock();

            if (_texCoordStream != null) _texCoordStream.Dispose();
            _texCoordStream = RenderSystem.CreateVertexStream<Vector2>(4);
            _texCoordStream.Lock();
            // The texture coordinates pair by index with the billboard corners written in
            // BeginRendering: (+right,+up) gets (1,0), (−right,+up) gets (0,0), (+right,−up) gets
            // (1,1) and (−right,−up) gets (0,1).
            _texCoordStream += new Vector2(1, 0);
            _texCoordStream += new Vector2(0, 0);
            _texCoordStream += new Vector2(1, 1);
            _texCoordStream += new Vector2(0, 1);
            _texCoordStream.Unlock();

            if (_starTexture != null) _starTexture.Dispose();
            
            // The path is relative to the process's working directory.
            _starTexture = RenderSystem.CreateTexture("../../../Media/Textures/Star.tga");

            for (int i = 0; i < _stars.Length; i++)
            {

                // Distance is i/50×5, so star 0 starts at 0 and star 49 at 4.9, spreading the
                // stars over [0,5). The 50.0f divisor matches the array length; a different length
                // would change that span.
                _stars[i] = new Star(0, i / 50.0f * 5.0f, new Color((float)_random.NextDouble(), (float)_random.NextDouble(), (float)_random.NextDouble(), 1.0f));
            }

            // On a fixed-function pipeline no shaders are created, and drawing relies on the
            // render states alone.
            if (!RenderSystem.Capabilities.FixedFunctionPipeline)
            {
                if (_vertexShader != null) _vertexShader.Dispose();

                _vertexShader = RenderSystem.CreateShaderFromString(_vertexShaderString, "Transform", ShaderType.Vertex);

                if (_pixelShader != null) _pixelShader.Dispose();
                _pixelShader = RenderSystem.CreateShaderFromString(_pixelShaderString, "ApplyTexture", ShaderType.Pixel);
            }
        }

        public override void BeginRendering()
        {
            // This override does not call the base BeginRendering; it sets its own states and
            // matrices and then does the viewport and clear itself further down.
            Window.Text = "Facilis Swirl Demo " + FramesPerSecond;

            // Blending with SrcAlpha and One adds each star's colour onto what is already drawn,
            // so overlapping stars brighten. With depth writing off, stars do not hide one
            // another.
            RenderSystem.States.Lighting = true;
            RenderSystem.States.Blending = true;
            RenderSystem.States.BlendingFactorSource = BlendingFactor.SrcAlpha;
            RenderSystem.States.BlendingFactorDestination = BlendingFactor.One;
            RenderSystem.States.DepthWriting = false;
            // The camera sits at z = −10 and looks at the origin with y as up.
            RenderSystem.ViewMatrix = Matrix4.LookAt(new Vector3(0, 0, -10), Vector3.ZeroLength, Vector3.UnitY);
            float aspect = (float)Window.ClientWidth / (float)Window.ClientHeight;
            // The orthographic view is 12 units tall and 12×aspect wide. For an 800×600 client
            // area the aspect is 1.333, which gives a view 16 by 12 units.
            RenderSystem.ProjectionMatrix = RenderSystem.CreateOrthographicMatrix(12.0f * aspect, 12.0f, 0, 100.0f);

            // Elements 0, 4, 8 and 1, 5, 9 of the transposed view matrix are taken as the right
            // and up vectors. These span the quad so that it faces the camera.
            Matrix4 transposedView = RenderSystem.ViewMatrix.Transposed;
            Vector3 billboardUp = new Vector3(transposedView[1], transposedView[5], transposedView[9]);
            billboardUp.Normalise();
            Vector3 billboardRight = new Vector3(transposedView[0], transposedView[4], transposedView[8]);
            billboardRight.Normalise();
            // A scale of 1 gives a quad that reaches one unit out from its centre in each
            // direction, making it 2 by 2 units.
            Vector3 horizontalVector = billboardRight * 1;
            Vector3 verticalVector = billboardUp * 1;


            // The corners are written in the order (+h,+v), (−h,+v), (+h,−v), (−h,−v), which forms
            // a quad as a triangle strip and lines up with the texture coordinates.
            _positionStream.Lock();
            _positionStream += Vector3.ZeroLength + horizontalVector + verticalVector;
            _positionStream += Vector3.ZeroLength - horizontalVector + verticalVector;
            _positionStream += Vector3.ZeroLength + horizontalVector - verticalVector;
            _positionStream += Vector3.ZeroLength - horizontalVector - verticalVector;
            _positionStream.Unlock();

            Window.BeginRendering(new Viewport(0, 1, 0, 1));
            // Only colour and depth are cleared here, unlike the base, which also clears stencil.
            Window.ClearBuffers(Buffer.Color | Buffer.Depth, Color.Black);


            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream(0, _positionStream);
            RenderSystem.SetVertexStream(1, _texCoordStream);

            RenderSystem.TextureStages[0].Texture = _starTexture;

            // (0,0,−10) normalised is (0,0,−1), the direction from the origin toward the camera.
            Vector3 rotationAxis = new Vector3(0, 0, -10);
            rotationAxis.Normalise();

            for (int i = 0; i < _stars.Length; i++)
            {
                Star star = _stars[i];

                // The world matrix is reset for each star, combining a rotation by the star's
                // Angle about the view axis with an x offset of its Distance.
                RenderSystem.WorldMatrix = Matrix4.Identity;
                RenderSystem.WorldMatrix *= Matrix3.FromAngleAxis(star.Angle, rotationAxis);

                Matrix4 offset = Matrix4.Identity;
                offset.Translation = new Vector3(star.Distance, 0, 0);

                RenderSystem.WorldMatrix *= offset;

                // The fixed-function path takes its tint from this state, and the shader path
                // reads the same value back as emissiveColor.
                RenderSystem.States.PrimitiveEmissiveColor = star.Color;

                //check if were using shaders
                if (!RenderSystem.Capabilities.FixedFunctionPipeline)
                {
                    _vertexShader.SetConstant("worldViewProj", MatrixCombo.Combo_WorldViewProjection);
                    _pixelShader.SetConstant("emissiveColor", RenderSystem.States.PrimitiveEmissiveColor.ToVector4());
                    RenderSystem.VertexShader = _vertexShader;
                    RenderSystem.PixelShader = _pixelShader;
                }

                // Four vertices from index 0 drawn as a strip give one quad, which is two
                // triangles.
                RenderSystem.RenderPrimitives(PrimitiveType.TriangleStrip, 0, 4);
                _spin += ((float)Deltatime) * 2.0f;
                // The angle grows at (i/50)×2 per second, so star 0 does not turn while star 49
                // turns 1.96 per second. Distance shrinks by 2 per second, so a star starting at 5
                // reaches the centre in 2.5 seconds. The updates happen after drawing and show on
                // the next frame.
                star.Angle += ((i / 50.0f) * (float)Deltatime) * 2.0f;
                star.Distance -= ((float)Deltatime) * 2.0f;


                // A star that passes the centre moves back out by 5 and gets a new random colour;
                // for example, a Distance of −0.03 becomes 4.97.
                if (star.Distance < 0.0f)
                {
                    star.Distance += 5.0f;
                    star.Color = new Color((float)_random.NextDouble(), (float)_random.NextDouble(), (float)_random.NextDouble(), 1.0f);
                }
            }

        }
    }

    /// <summary>
    /// Draws one textured sprite that turns by Deltatime each frame, on the cleared target from the
    /// base BeginRendering.
    /// </summary>
    class SpriteBatches : DemoBase
    {
        SpriteBatch _spriteBatch = null;
        Texture _texture = null;
        float _spriteRotation = 0.0f;

        public SpriteBatches(RenderSystem renderSystem, bool fullScreen)
            : base(renderSystem, true, fullScreen)
        {

        }

        /// <summary>
        /// Recreates the sprite batch and texture after each reset, disposing the old ones first.
        /// </summary>
        public override void OnRenderSystemReset(RenderSystem renderSystem)
        {
            base.OnRenderSystemReset(renderSystem);
            Window.Text = "Facilis Sprite Batch Demo";

            if (_spriteBatch != null) _spriteBatch.Dispose();
            _spriteBatch = RenderSystem.CreateSpriteBatch();

            if (_texture != null) _texture.Dispose();

            _texture = RenderSystem.CreateTexture("../../../Media/Textures/Glass.tga");
        }

        public override void Dispose()
        {
            _spriteBatch.Dispose();
            _texture.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Method that performs rendering
        /// </summary>
        public override void BeginRendering()
        {
            // The base call runs first so that the clear happens before the sprite is drawn.
            base.BeginRendering();
            Window.Text = "Facilis Sprite Batch Demo " + FramesPerSecond;


            // The rotation grows by one unit per second of frame time.
            _spriteRotation += (float)Deltatime;
            // The sprite is drawn between Begin and End with the texture given to Begin; Flush is
            // called before End.
            _spriteBatch.Begin(_texture);
            _spriteBatch.Render(new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0, 0), _spriteRotation, Color.White);

            _spriteBatch.Flush();
            _spriteBatch.End();
        }
    }

    /// <summary>
    /// Draws a triangle with red, green and blue corners that turns about the y axis under a
    /// perspective camera.
    /// </summary>
    class SimpleTriangle : DemoBase
    {
        VertexStream<Vector2> _positionStream = null;
        VertexStream<Color> _colorStream = null;
        VertexDeclaration _vertexDeclaration = null;
        Shader _vertexShader = null;
        Shader _pixelShader = null;
        Matrix4 _worldMatrix = Matrix4.Identity;

        /// <summary>
        /// Vertex shader with entry point Transform: it rebuilds the position with w set to 1,
        /// multiplies it by worldViewProj and passes the vertex colour through.
        /// </summary>
        string _vertexShaderString =
            @"uniform extern float4x4 worldViewProj : WORLDVIEWPROJECTION;

            struct VS_INPUT
            {
	            float4 position  : POSITION;
	            float4 color0    : COLOR0;
            };

            struct VS_OUTPUT
            {
                float4 position : POSITION;
	            float4 color0    : COLOR0;
            };

            VS_OUTPUT Transform(
                VS_INPUT In )
            {
                VS_OUTPUT Out = (VS_OUTPUT)0;

                float4 p = float4(In.position.x, In.position.y, In.position.z, 1);
                Out.position = mul(p, worldViewProj);  
                Out.color0    = In.color0;  

                return Out;
            }";

        /// <summary>
        /// Pixel shader with entry point main: it outputs the colour interpolated from the
        /// vertices.
        /// </summary>
        string _pixelShaderString =
            @"
                struct VS_OUTPUT
                {
	                float4 hposition : POSITION;
	                float4 color0    : COLOR0;
                };

                struct PS_OUTPUT
                {
	                float4 color : COLOR;
                };


                PS_OUTPUT main( VS_OUTPUT IN )
                {
	                PS_OUTPUT OUT;

	                OUT.color = IN.color0;
                    //OUT.color = float4(0,1,0,1);
	                return OUT;
                }
            ";

        public SimpleTriangle(RenderSystem renderSystem, bool fullScreen)
            : base(renderSystem, true, fullScreen)
        {


        }

        /// <summary>
        /// Method that cleans up the demo
        /// </summary>
        public override void Dispose()
        {
            // The streams and declaration are disposed without a null check, while the shaders are
            // guarded because they stay null on a fixed-function pipeline.
            _colorStream.Dispose();
            _positionStream.Dispose();
            _vertexDeclaration.Dispose();

            if (_vertexShader != null) _vertexShader.Dispose();

            if (_pixelShader != null) _pixelShader.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Called after the rendersystem is reset...
        /// </summary>
        /// <param name="renderSystem"></param>
        public override void OnRenderSystemReset(RenderSystem renderSystem)
        {
            // Rebuilds the declaration, the two three-vertex streams and, when supported, the
            // shaders, disposing any earlier ones first.
            base.OnRenderSystemReset(renderSystem);
            Console.WriteLine("reset");
            Window.Text = "Facilis Simple Triangle Demo";

            VertexElement[] ve;

            // Element 0 is a Vector2 position and element 1 a colour; these match stream slots 0
            // and 1 in BeginRendering.
            ve = new VertexElement[2]{
                                            new VertexElement(VertexElementFormat.Vector2,VertexElementUsage.Position),
                                            new VertexElement(VertexElementFormat.Color,VertexElementUsage.Color)
                                        };

            if(_vertexDeclaration != null) _vertexDeclaration.Dispose();
            _vertexDeclaration = this.RenderSystem.CreateVertexDeclaration(ve);

            if(_positionStream != null) _positionStream.Dispose();
            _positionStream = this.RenderSystem.CreateVertexStream<Vector2>(3);

            _positionStream.Lock();
            _positionStream += new Vector2(-1, -1); // add triangle vertex
            _positionStream += new Vector2(1, -1);
            // These points form a triangle with its base along y = −1 and its apex at (0,1).
            _positionStream += new Vector2(0, 1);
            _positionStream.Unlock();

            if (_colorStream != null) _colorStream.Dispose();
            _colorStream = this.RenderSystem.CreateVertexStream<Color>(3);

            _colorStream.Lock();
            // The colours pair by index with the positions, so the bottom-left corner is red, the
            // bottom-right green and the apex blue. The pixel stage blends between them.
            _colorStream += Color.Red;
            _colorStream += Color.Green;
            _colorStream += Color.Blue;
            _colorStream.Unlock();

            if (!RenderSystem.Capabilities.FixedFunctionPipeline)
            {
                if(_vertexShader != null) _vertexShader.Dispose();
                _vertexShader = this.RenderSystem.CreateShaderFromString(_vertexShaderString, "Transform", ShaderType.Vertex);
                if (_pixelShader != null) _pixelShader.Dispose();
                _pixelShader = this.RenderSystem.CreateShaderFromString(_pixelShaderString, "main", ShaderType.Pixel);
            }
        }

        /// <summary>
        /// Method that performs rendering
        /// </summary>
        public override void BeginRendering()
        {
            Window.Text = "Facilis Simple Triangle Demo " + FramesPerSecond;
            // The base clear runs before the matrices are set and the triangle is drawn.
            base.BeginRendering();

            // The projection uses a π/4 (45°) field of view and the client area's aspect ratio,
            // recomputed each frame.
            this.RenderSystem.ProjectionMatrix = this.RenderSystem.CreatePerspectiveMatrix((float)Math.PI / 4.0f, (float)this.Window.ClientWidth / (float)this.Window.ClientHeight, 1.0f, 100.0f);

            // The camera sits at (0,2,−3), above and in front of the origin, looking at it.
            this.RenderSystem.ViewMatrix = Matrix4.LookAt(new Vector3(0, 2, -3), Vector3.ZeroLength, Vector3.UnitY);

            // The rotation is multiplied into the current WorldMatrix instead of replacing it, so
            // the turning builds up over frames at 0.5 per second; for example, 0.008 is added at
            // 0.016 seconds per frame.
            this.RenderSystem.WorldMatrix *= Matrix3.FromAngleAxis((0.5f * (float)Deltatime), Vector3.UnitY);

            //check if were using shaders
            if (!RenderSystem.Capabilities.FixedFunctionPipeline)
            {
                _vertexShader.SetConstant("worldViewProj", MatrixCombo.Combo_WorldViewProjection);
                RenderSystem.VertexShader = _vertexShader;
                RenderSystem.PixelShader = _pixelShader;
            }

            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream(0, _positionStream);
            RenderSystem.SetVertexStream(1, _colorStream);
            // Three vertices from index 0 drawn as a triangle list give exactly one triangle.
            RenderSystem.RenderPrimitives(PrimitiveType.TriangleList, 0, 3);
        }
    }

    /// <summary>
    /// Draws a cube of six textured faces around the camera, each face a four-vertex triangle strip
    /// with its own texture.
    /// </summary>
    class Skyboxes : DemoBase
    {
        VertexDeclaration _vertexDeclaration = null;
        VertexStream<Vector3> _positionStream = null;
        VertexStream<Vector2> _texCoordStream = null;
        Texture _topTexture = null;
        Texture _bottomTexture = null;
        Texture _leftTexture = null;
        Texture _rightTexture = null;
        Texture _frontTexture = null;
        Texture _backTexture = null;

        public Skyboxes(RenderSystem renderSystem, bool fullScreen)
            : base(renderSystem, true, fullScreen)
        {

        }

        /// <summary>
        /// Releases the streams, the declaration and all six face textures, then calls the base to
        /// release the window and render system.
        /// </summary>
        public override void Dispose()
        {
            _positionStream.Dispose();
            _texCoordStream.Dispose();
            _vertexDeclaration.Dispose();

            _topTexture.Dispose();
            _bottomTexture.Dispose();
            _leftTexture.Dispose();
            _rightTexture.Dispose();
            _frontTexture.Dispose();
            _backTexture.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Called after the rendersystem is reset...
        /// </summary>
        /// <param name="renderSystem"></param>
        public override void OnRenderSystemReset(RenderSystem renderSystem)
        {
            // Rebuilds the declaration, the 24-vertex position and texture-coordinate streams, the
            // culling state and the six face textures, disposing any earlier ones first.
            base.OnRenderSystemReset(renderSystem);

            Window.Text = "Facilis Skyboxes Demo";
            VertexElement[] ve;
            ve = new VertexElement[2]{
                                            new VertexElement(VertexElementFormat.Vector3,VertexElementUsage.Position),
                                            new VertexElement(VertexElementFormat.Vector2,VertexElementUsage.TextureCoordinate)
                                        };

            if (_vertexDeclaration != null) _vertexDeclaration.Dispose();
            _vertexDeclaration = renderSystem.CreateVertexDeclaration(ve);

            // There are six groups of four strip vertices on a cube from −1 to 1. In order they
            // lie on z = −1, z = +1, y = +1, y = −1, x = +1 and x = −1, matching draw offsets 0,
            // 4, 8, 12, 16 and 20 in BeginRendering.
            Vector3[] positions = new Vector3[24]
            {
                new Vector3 (-1.0f,  1.0f, -1.0f),
                new Vector3( 1.0f,  1.0f, -1.0f),
                new Vector3( -1.0f, -1.0f, -1.0f),
                new Vector3( 1.0f, -1.0f, -1.0f),

                new Vector3( -1.0f,  1.0f, 1.0f),
                new Vector3( -1.0f, -1.0f, 1.0f),
                new Vector3( 1.0f,  1.0f, 1.0f),
                new Vector3( 1.0f, -1.0f, 1.0f),

                new Vector3( -1.0f,  1.0f, 1.0f),
                new Vector3( 1.0f,  1.0f, 1.0f),
                new Vector3( -1.0f,  1.0f, -1.0f),
                new Vector3( 1.0f,  1.0f, -1.0f),

                new Vector3( -1.0f, -1.0f, 1.0f),
                new Vector3( -1.0f, -1.0f, -1.0f),
                new Vector3( 1.0f, -1.0f, 1.0f),
                new Vector3( 1.0f, -1.0f, -1.0f),

                new Vector3( 1.0f,  1.0f, -1.0f),
                new Vector3( 1.0f,  1.0f, 1.0f),
                new Vector3( 1.0f, -1.0f, -1.0f),
                new Vector3( 1.0f, -1.0f, 1.0f),

                new Vector3( -1.0f,  1.0f, -1.0f),
                new Vector3( -1.0f, -1.0f, -1.0f),
                new Vector3( -1.0f,  1.0f, 1.0f),
                new Vector3( -1.0f, -1.0f, 1.0f),
            };

            if (_positionStream != null) _positionStream.Dispose();
            _positionStream = renderSystem.CreateVertexStream<Vector3>(24);
            _positionStream.Lock();
            _positionStream.Write(positions);
            _positionStream.Unlock();

            // Each texture coordinate pairs by index with the position above it, so group n here
            // maps the texture onto face group n of the positions.
            Vector2[] texCoords = new Vector2[24]
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),

                new Vector2(1, 0),
                new Vector2(1, 1),
                new Vector2(0, 0),
                new Vector2(0, 1),

                new Vector2(1, 1),
                new Vector2(0, 1),
                new Vector2(1, 0),
                new Vector2(0, 0),

                new Vector2(1, 0),
                new Vector2(1, 1),
                new Vector2(0, 0),
                new Vector2(0, 1),

                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),

                new Vector2(1, 0),
                new Vector2(1, 1),
                new Vector2(0, 0),
                new Vector2(0, 1),
            };

            if (_texCoordStream != null) _texCoordStream.Dispose();
            _texCoordStream = renderSystem.CreateVertexStream<Vector2>(24);
            _texCoordStream.Lock();
            _texCoordStream.Write(texCoords);
            _texCoordStream.Unlock();

            // Culling is set once per reset here and not per frame, so it stays in effect for
            // every face drawn in BeginRendering.
            RenderSystem.States.FaceCulling = FaceCulling.CounterClockWise;

            if (_topTexture != null) _topTexture.Dispose();
            _topTexture = RenderSystem.CreateTexture("../../../Media/Textures/stevecube_UP.jpg");

            if (_bottomTexture != null) _bottomTexture.Dispose();
            _bottomTexture = RenderSystem.CreateTexture("../../../Media/Textures/stevecube_DN.jpg");

            if (_leftTexture != null) _leftTexture.Dispose();
            _leftTexture = RenderSystem.CreateTexture("../../../Media/Textures/stevecube_LF.jpg");

            if (_rightTexture != null) _rightTexture.Dispose();
            _rightTexture = RenderSystem.CreateTexture("../../../Media/Textures/stevecube_RT.jpg");

            if (_frontTexture != null) _frontTexture.Dispose();
            _frontTexture = RenderSystem.CreateTexture("../../../Media/Textures/stevecube_FR.jpg");

            if (_backTexture != null) _backTexture.Dispose();
            _backTexture = RenderSystem.CreateTexture("../../../Media/Textures/stevecube_BK.jpg");
        }

        /// <summary>
        /// Method that performs rendering
        /// </summary>
        public override void BeginRendering()
        {
            // The view and projection are set before the base clear, then depth writing is turned
            // off so the box does not occlude anything drawn after it.
            Window.Text = "Facilis Skyboxes Demo " + FramesPerSecond;
            RenderSystem.ViewMatrix = Matrix4.LookAt(new Vector3(0, -1, -1), Vector3.ZeroLength, Vector3.UnitY);
            RenderSystem.ProjectionMatrix = RenderSystem.CreatePerspectiveMatrix((float)Math.PI / 4.0f, (float)Window.ClientWidth / (float)Window.ClientHeight, 1.0f, 100.0f);
            base.BeginRendering();
            RenderSystem.States.DepthWriting = false;
            RenderSystem.WorldMatrix = Matrix4.Identity;
            // The translation (0,−1,−1) equals the eye position in the view matrix, and the scale
            // of 2 enlarges the cube around it.
            RenderSystem.WorldMatrix *= Matrix4.Translated(0, -1, -1);
            RenderSystem.WorldMatrix *= Matrix4.Scaled(2, 2, 2);


            RenderSystem.VertexDeclaration = _vertexDeclaration;
            RenderSystem.SetVertexStream(0, _positionStream);
            RenderSystem.SetVertexStream(1, _texCoordStream);

            // Each face is drawn by binding its texture and rendering its four-vertex strip. The
            // pairs are back at 0, front at 4, top at 8, bottom at 12, left at 16 and right at 20.
            RenderSystem.TextureStages[0].Texture = _backTexture;
            RenderSystem.RenderPrimitives(PrimitiveType.TriangleStrip, 0, 4);
            RenderSystem.TextureStages[0].Texture = _frontTexture;
            RenderSystem.RenderPrimitives(PrimitiveType.TriangleStrip, 4, 4);
            RenderSystem.TextureStages[0].Texture = _topTexture;
            RenderSystem.RenderPrimitives(PrimitiveType.TriangleStrip, 8, 4);
            RenderSystem.TextureStages[0].Texture = _bottomTexture;
            RenderSystem.RenderPrimitives(PrimitiveType.TriangleStrip, 12, 4);
            RenderSystem.TextureStages[0].Texture = _leftTexture;
            RenderSystem.RenderPrimitives(PrimitiveType.TriangleStrip, 16, 4);
            RenderSystem.TextureStages[0].Texture = _rightTexture;
            RenderSystem.RenderPrimitives(PrimitiveType.TriangleStrip, 20, 4);

        }
    }
}
