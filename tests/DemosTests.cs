/*
 * Drives each demo through DemoSelector.StartDemo, or through its selection form, while timers
 * send keys, raise mouse events and close the windows. Each test then checks the window caption,
 * the log text and the states the demo left in its render system. Demos gives one row per demo and
 * also sets the order the form's demo list must have. The log is read for the totals line that
 * RenderSystem.Dispose writes: frames, draw calls and vertices. Each total must equal frames times
 * the row's per-frame figure, so one frame that draws differently fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Facilis.Graphics;
using Facilis.Graphics.Demos;
using Xunit;
using Keys = Facilis.Graphics.Keys;

namespace Facilis.Tests
{
    /// <summary>
    /// Part 002: the selection form and its render-system demos.
    /// </summary>
    public class DemosTests
    {
        /// <summary>
        /// Each demo's name, its title, the draw calls and vertices it draws a frame, and what it
        /// leaves in the render system.
        /// </summary>
        public static IEnumerable<object[]> Demos()
        {
            // Element 0 of Matrix4.Identity is 1, and a rotation by angle a about UnitY puts cos a
            // there (t * x * x + c with x = 0), so a value below 1 shows the demo has changed its
            // world matrix from identity.
            Func<RenderSystem, bool> turned = renderSystem => renderSystem.WorldMatrix[ 0 ] < 1f;
            // Name and title differ only for Vertex Shaders and Sprite Batches, whose captions use
            // the singular; the rows must stay in the form's list order, which the selection-form
            // test compares element by element.
            yield return new object[] { "Simple Triangle", "Simple Triangle", 1, 3, turned };
            // This demo must draw on the fixed-function path: lighting on, light 0 enabled, a
            // texture in stage 0, no vertex shader, and declaration elements of position, normal
            // and texture coordinate in that order.
            yield return new object[] { "Lighting and Texturing", "Lighting and Texturing", 1, 100, (Func<RenderSystem, bool>)( renderSystem => turned( renderSystem ) && renderSystem.States.Lighting && renderSystem.HardwareLights[ 0 ].Enabled && renderSystem.TextureStages[ 0 ].Texture != null && renderSystem.VertexShader == null
                && renderSystem.VertexDeclaration.Elements.Select( element => element.Usage ).SequenceEqual( new[] { VertexElementUsage.Position, VertexElementUsage.Normal, VertexElementUsage.TextureCoordinate } ) ) };
            yield return new object[] { "Fog", "Fog", 6, 24, (Func<RenderSystem, bool>)( renderSystem => renderSystem.States.Fog && renderSystem.States.FogStart < renderSystem.States.FogEnd ) };
            yield return new object[] { "Viewports", "Viewports", 4, 48, turned };
            // Six vertices for each of the 20 characters of the string, 120 a frame, in a single
            // draw call.
            yield return new object[] { "Bitmap Fonts", "Bitmap Fonts", 1, 6 * "Facilis Bitmap Fonts".Length, (Func<RenderSystem, bool>)( renderSystem => renderSystem.TextureStages[ 0 ].Texture != null ) };
            yield return new object[] { "Multiple Windows", "Multiple Windows", 2, 6, turned };
            yield return new object[] { "Multitexturing", "Multitexturing", 1, 4, (Func<RenderSystem, bool>)( renderSystem => renderSystem.TextureStages[ 0 ].Texture != null && renderSystem.TextureStages[ 1 ].Texture != null ) };
            // States.DepthWriting starts true, so this checks that the demo turned depth writing
            // off as well as setting counter-clockwise culling.
            yield return new object[] { "Skyboxes", "Skyboxes", 6, 24, (Func<RenderSystem, bool>)( renderSystem => renderSystem.States.FaceCulling == FaceCulling.CounterClockWise && !renderSystem.States.DepthWriting ) };
            yield return new object[] { "Stenciling", "Stenciling", 2, 7, (Func<RenderSystem, bool>)( renderSystem => renderSystem.States.StencilTest && renderSystem.States.StencilFunction == CompareFunction.Equal ) };
            // Texel (0, 0) must be opaque and differ in red from texel (32, 0), so the texture is
            // not one flat colour.
            yield return new object[] { "Dynamic Textures", "Dynamic Textures", 1, 4, (Func<RenderSystem, bool>)( renderSystem => renderSystem.TextureStages[ 0 ].Texture[ 0, 0 ].A == 1f && renderSystem.TextureStages[ 0 ].Texture[ 0, 0 ].R != renderSystem.TextureStages[ 0 ].Texture[ 32, 0 ].R ) };
            // 50 draw calls of 4 vertices each give the 200.
            yield return new object[] { "Swirl", "Swirl", 50, 200, (Func<RenderSystem, bool>)( renderSystem => renderSystem.States.Blending && renderSystem.States.BlendingFactorDestination == BlendingFactor.One ) };
            yield return new object[] { "Normal Mapping", "Normal Mapping", 1, 4, (Func<RenderSystem, bool>)( renderSystem => renderSystem.VertexShader != null && renderSystem.PixelShader != null && renderSystem.TextureStages[ 1 ].Texture != null ) };
            // 4096 is 64 × 64, the vertex count of the grid checked in the Vertex Shaders test.
            yield return new object[] { "Vertex Shaders", "Vertex Shader", 1, 4096, (Func<RenderSystem, bool>)( renderSystem => renderSystem.VertexShader != null ) };
            yield return new object[] { "Sprite Batches", "Sprite Batch", 1, 4, (Func<RenderSystem, bool>)( renderSystem => true ) };
        }

        /// <summary>
        /// Starts the demo as the form does, runs the action every 100 ms while it runs, and closes
        /// its windows after the given time; returns the demo and the log.
        /// </summary>
        public static DemoBase Run( string renderSystem, string name, int milliseconds, out string log, Action tick = null )
        {
            DemoBase demo = null;
            log = Drive.Log( () =>
            {
                // A null tick becomes an empty action, so both timers are always created; the
                // using blocks keep them running until StartDemo returns.
                using ( Drive.Every( milliseconds, Drive.CloseDemoWindows ) )
                using ( Drive.Every( 100, tick ?? ( () => { } ) ) )
                    demo = DemoSelector.StartDemo( renderSystem, name, false );
            } );
            return demo;
        }

        [Theory]
        [MemberData( nameof( Demos ) )]
        public void EachDemoDrawsEveryFrameInItsTitledWindowUntilItCloses( string name, string title, int drawCallsPerFrame, int verticesPerFrame, Func<RenderSystem, bool> did )
        {
            string log;
            DemoBase demo = Run( "OpenGL", name, 200, out log );
            // The caption must end in a number, which the frames-per-second test shows is
            // FramesPerSecond.
            Assert.Matches( "^Facilis " + title + @" Demo \d+$", demo.Window.Text );
            // Only the OpenGL backend's totals line is read here; RenderSystem.Dispose prefixes it
            // with the class name.
            Match seen = Regex.Match( log, @"GLRenderSystem: (\d+) frames, (\d+) draw calls, (\d+) vertices" );
            long frames = long.Parse( seen.Groups[ 1 ].Value );
            Assert.True( frames > 0 );
            // With the Fog row and 10 frames, the log must show 60 draw calls and 240 vertices.
            Assert.Equal( frames * drawCallsPerFrame, long.Parse( seen.Groups[ 2 ].Value ) );
            Assert.Equal( frames * verticesPerFrame, long.Parse( seen.Groups[ 3 ].Value ) );
            Assert.True( did( demo.RenderSystem ) );
            // No window whose caption starts with Facilis may still be open after Run.
            Assert.Empty( Drive.Forms( text => text.StartsWith( "Facilis" ) ) );
        }

        [Fact]
        public void F1FlipsWireframeF2RebuildsOnTheNewWindowWhichTracksTheMouseAndEscapeCloses()
        {
            // step counts the 100 ms ticks; the first four send, in order, F1, F2, a left mouse
            // down and Escape.
            int step = 0;
            string log;
            DemoBase demo = Run( "OpenGL", "Simple Triangle", 5000, out log, () =>
            {
                string title = "Facilis Simple Triangle Demo";
                if ( step == 0 ) Drive.Press( title, Keys.F1 );
                if ( step == 1 ) Drive.Press( title, Keys.F2 );
                if ( step == 2 ) Drive.Raise( title, "OnMouseDown", new MouseEventArgs( MouseButtons.Left, 1, 10, 10, 0 ) );
                if ( step == 3 ) Drive.Press( title, Keys.Escape );
                step++;
            } );
            // Exactly 4 shows that no tick ran after Escape, so Escape ended the run and not the
            // 5000 ms close.
            Assert.Equal( 4, step );
            Assert.Equal( RenderMode.Wireframe, demo.RenderSystem.States.RenderMode );
            // One reset comes from showing the first window and one from the full-screen window
            // that F2 put in its place.
            Assert.Equal( 2, log.Split( '\n' ).Count( line => line == "reset" ) );
            // A mouse down is raised but never a mouse up, so the demo must still report the left
            // button as held.
            Assert.True( demo.LeftButtonDown );
            Assert.Contains( "Escape", log );
            Assert.Empty( Drive.Forms( text => text.StartsWith( "Facilis" ) ) );
        }

        [Fact]
        public void FramesPerSecondCountsTheFramesOfEachSecond()
        {
            string log;
            // 1300 ms lets more than a full second pass, so at least one per-second count has been
            // taken and written into the caption.
            DemoBase demo = Run( "OpenGL", "Simple Triangle", 1300, out log );
            Assert.True( demo.FramesPerSecond > 0 );
            Assert.Equal( "Facilis Simple Triangle Demo " + demo.FramesPerSecond, demo.Window.Text );
        }

        [Fact]
        public void VertexShadersRipplesAGridOfHalfCellTrianglesAndVDrawsItFlat()
        {
            bool pressed = false;
            string log;
            DemoBase demo = Run( "OpenGL", "Vertex Shaders", 300, out log, () =>
            {
                // V is pressed on the first tick only; after the run the demo must have no vertex
                // shader set.
                if ( !pressed ) Drive.Press( "Facilis Vertex Shader Demo", Keys.V );
                pressed = true;
            } );
            Assert.Null( demo.RenderSystem.VertexShader );
            IndexBuffer grid = demo.RenderSystem.IndexBuffer;
            // 63 × 63 cells, two triangles each and three indices per triangle: 23814 indices over
            // a 64 × 64 vertex grid.
            int[] indices = Enumerable.Range( 0, 63 * 63 * 6 ).Select( index => (int)grid[ index ] ).ToArray();
            // Every one of the 4096 vertices is used, and no index falls outside the grid.
            Assert.Equal( Enumerable.Range( 0, 64 * 64 ), indices.Distinct().OrderBy( index => index ) );
            // For the indices 0, 64 and 1 the points are (0, 0), (0, 1) and (1, 0), which gives 0
            // * 0 - 1 * 1 = -1.
            for ( int i = 0; i < indices.Length; i += 3 )
            {
                // Index 130 is column 130 % 64 = 2 and row 130 / 64 = 2.
                int[] x = indices.Skip( i ).Take( 3 ).Select( index => index % 64 ).ToArray();
                int[] y = indices.Skip( i ).Take( 3 ).Select( index => index / 64 ).ToArray();
                // Twice the signed area: every triangle is half a grid cell, all wound one way.
                Assert.Equal( -1, ( x[ 1 ] - x[ 0 ] ) * ( y[ 2 ] - y[ 0 ] ) - ( y[ 1 ] - y[ 0 ] ) * ( x[ 2 ] - x[ 0 ] ) );
            }
        }

        [Fact]
        public void TheFormListsEveryDemoAndItsOkRunsTheChosenOneFullScreenThenComesBack()
        {
            string[] demos = null, renderSystems = null;
            bool fullScreen = false;
            int ticks = 0;
            string log = Drive.Log( () =>
            {
                // The 300 ms timer closes the Swirl window and records whether it was borderless;
                // the stub Window removes the border only in full screen.
                using ( Drive.Every( 300, () =>
                {
                    foreach ( Form window in Drive.Drawn( "Facilis Swirl Demo" ) )
                    {
                        fullScreen = window.FormBorderStyle == FormBorderStyle.None;
                        window.Close();
                    }
                } ) )
                using ( Drive.Every( 100, () =>
                {
                    // The form is left alone while any demo window is open, so it is only touched
                    // before the demo starts and after it has closed.
                    if ( Drive.Forms( text => text.StartsWith( "Facilis" ) ).Any() ) return;
                    Form form = Drive.Forms( text => text == "Select Demo" ).Single();
                    // The first tick that gets past the check fills in and submits the form; the
                    // next one closes it, which ends Start.
                    if ( ticks++ > 0 )
                    {
                        form.Close();
                        return;
                    }
                    // Sorting by item count puts the backend list, which has fewer entries, ahead
                    // of the demo list.
                    ListBox[] lists = form.Controls.OfType<ListBox>().OrderBy( list => list.Items.Count ).ToArray();
                    renderSystems = lists[ 0 ].Items.Cast<string>().ToArray();
                    demos = lists[ 1 ].Items.Cast<string>().ToArray();
                    lists[ 1 ].SelectedItem = "Swirl";
                    form.Controls.OfType<CheckBox>().Single().Checked = true;
                    Drive.Click( form, "Ok" );
                } ) )
                    new DemoSelector().Start();
            } );
            // The form lists only OpenGL, even though StartDemo also accepts Direct3D9 and Xna
            // Framework by name.
            Assert.Equal( new[] { "OpenGL" }, renderSystems );
            Assert.Equal( Demos().Select( demo => (string)demo[ 0 ] ), demos );
            Assert.True( fullScreen );
            Assert.Matches( @"GLRenderSystem: \d+ frames, \d+ draw calls", log );
            // 2 means the form was filled in once and closed on the next free tick, and no tick
            // ran after that.
            Assert.Equal( 2, ticks );
        }

        [Fact]
        public void Direct3D9IsLoadedFromBesideTheExeAndRunsADemo()
        {
            string log;
            DemoBase demo = Run( "Direct3D9", "Skyboxes", 200, out log );
            Assert.Equal( "Facilis.Graphics.ManagedDirect3D9.D3D9RenderSystem", demo.RenderSystem.GetType().FullName );
            // [1-9]\d* rules out a frame count of zero, and the trailing [1-9] rules out a
            // draw-call total of zero.
            Assert.Matches( @"D3D9RenderSystem: [1-9]\d* frames, [1-9]", log );
        }

        [Theory]
        [InlineData( "Simple Triangle" )]
        [InlineData( "Swirl" )]
        [InlineData( "Lighting and Texturing" )]
        public void XnaHasNoFixedFunctionPipelineSoTheDemosDrawThroughTheirShaders( string name )
        {
            string log;
            DemoBase demo = Run( "Xna Framework", name, 200, out log );
            Assert.Matches( @"XnaRenderSystem: [1-9]\d* frames, [1-9]", log );
            // On this backend every listed demo must set both a vertex shader and a pixel shader.
            Assert.NotNull( demo.RenderSystem.VertexShader );
            Assert.NotNull( demo.RenderSystem.PixelShader );
        }

        [Fact]
        public void UnknownBackendOrDemoNamesAreLoggedAndGiveNull()
        {
            DemoBase backend = null, demo = null;
            string log = Drive.Log( () =>
            {
                // Vulkan is not a known backend and Planets is not a known demo; each call must
                // log why and return null without throwing.
                backend = DemoSelector.StartDemo( "Vulkan", "Swirl", false );
                demo = DemoSelector.StartDemo( "OpenGL", "Planets", false );
            } );
            Assert.Null( backend );
            Assert.Null( demo );
            Assert.Contains( "Unrecognized RenderSystem", log );
            Assert.Contains( "Unrecognized demo", log );
        }
    }
}
