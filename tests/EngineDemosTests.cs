/*
 * Tests the demo program by launching its executable with a redirected console, by calling
 * DemoSelector.StartDemo with a backend name and a demo name, and by invoking its entry point with
 * "-select". Run counts rendered frames through the render system's per-frame event and disposes
 * the window once a target frame is reached. Tests send keys through Drive at chosen frames and
 * check the window titles, scene nodes and labels only after Start has returned. A test that
 * changes the process-wide current directory restores it in a finally block.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Facilis.Graphics;
using Facilis.Graphics.Engine;
using Facilis.Graphics.Engine.Demos;
using Facilis.Graphics.Engine.Particles;
using Facilis.Graphics.Engine.UI;
using Xunit;
using Keys = Facilis.Graphics.Keys;

namespace Facilis.Tests
{
    /// <summary>
    /// Part 001: the console program and its scene-graph demos.
    /// </summary>
    public class EngineDemosTests
    {
        /// <summary>
        /// Runs the demo for the given frames, calling onFrame after each, then closes its window
        /// and disposes it as Program does.
        /// </summary>
        static void Run( DemoBase demo, int frames, Action<int> onFrame = null )
        {
            // The closure captures this counter, so the frame handler and the loop condition share
            // it across frames.
            int frame = 0;
            demo.RenderSystem.OnRenderingFrame += () =>
            {
                // The pre-increment makes the callback see 1 on the first frame, so onFrame and
                // frames count from 1.
                if ( onFrame != null ) onFrame( ++frame );
                else frame++;
                // The counter is incremented before this check, so a frames value of 0 or less
                // never disposes the window.
                if ( frame == frames ) demo.Window.Dispose();
            };
            // Start is expected to return only after the window is disposed at the last frame; the
            // demo is disposed only after that.
            demo.Start();
            demo.Dispose();
        }

        [Theory]
        [InlineData( "two" )]
        [InlineData( "7" )]
        public void MenuAnswerThatIsNoDemoNumberPrintsInvalidDemo( string answer )
        {
            // Redirecting the standard streams requires UseShellExecute to be false.
            ProcessStartInfo start = new ProcessStartInfo( "mono", "001_FacilisGraphicsEngineDemos.exe" ) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using ( Process program = Process.Start( start ) )
            {
                // Only one answer is written, and ReadToEnd returns only when the program closes
                // its output.
                program.StandardInput.WriteLine( answer );
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                // Empty entries are dropped, so a trailing newline adds no element; "7" is numeric
                // but is not one of the three listed numbers.
                Assert.Equal( new[] { "0 - Models", "1 - Actors", "2 - Particles", "Invalid demo" }, output.Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries ) );
            }
        }

        [Fact]
        public void ModelsLoadsItsMediaAndTurnsTheModelAboutY()
        {
            Models demo = (Models)DemoSelector.StartDemo( "OpenGL", "Models" );
            Assert.Equal( "Facilis.Graphics.OpenGL", demo.RenderSystem.GetType().Assembly.GetName().Name );
            Run( demo, 5 );
            Assert.Matches( @"^Facilis Engine Model Demo \d+$", demo.Window.Text );
            Assert.Equal( "HobgoblinModel", demo.Model.Mesh.MeshSubsets[ 0 ].MaterialName );
            // A turn about Y moves X into Z and leaves Y alone.
            Assert.True( demo.ModelNode.Rotation[ 0 ] < 1f && demo.ModelNode.Rotation[ 8 ] != 0f );
            // Read as a flat 4x4 matrix, index 5 is the Y-on-Y entry, so it stays 1 for a turn
            // about Y.
            Assert.Equal( 1f, demo.ModelNode.Rotation[ 5 ] );
        }

        [Fact]
        public void ActorsTurnsAndItsLabelFollowsTheAnimationLeftSwitchesTo()
        {
            Actors demo = (Actors)DemoSelector.StartDemo( "OpenGL", "Actors" );
            // Single throws unless the first overlay holds exactly one widget.
            LabelWidget label = (LabelWidget)demo.Scene.Overlays[ 0 ].Widgets.Single();
            string before = null;
            Run( demo, 6, frame =>
            {
                // The text is read before Left is pressed, so before holds the starting animation
                // and label.Text holds the one Left switched to.
                if ( frame == 2 )
                {
                    before = label.Text;
                    Drive.Press( demo.Window.Text, Keys.Left );
                }
            } );
            Assert.Equal( "Current Animation: stand", before );
            Assert.Equal( "Current Animation: flip", label.Text );
            Assert.Matches( @"^Facilis Engine Actor Demo \d+$", demo.Window.Text );
            Assert.True( demo.ActorNode.Rotation[ 0 ] < 1f );
        }

        [Fact]
        public void ParticlesSpinsFourEmittersAndLeftSwapsInThePlaneEmitterOnce()
        {
            Particles demo = (Particles)DemoSelector.StartDemo( "OpenGL", "Particles" );
            // Exactly one child of the root is expected to have four children, namely the emitter
            // group.
            SceneNode emitters = demo.Scene.RootSceneNode.Children.OfType<SceneNode>().Single( node => node.Children.Count == 4 );
            Assert.All( emitters.Children, child => Assert.True( ( (SpriteParticleEmitter)child ).Enabled ) );
            Run( demo, 6, frame =>
            {
                // Left is pressed on frames 3 through 6, so repeated presses must leave a single
                // plane emitter in place.
                if ( frame >= 3 ) Drive.Press( demo.Window.Text, Keys.Left );
            } );
            Assert.Matches( @"^Facilis Engine Particles Demo \d+$", demo.Window.Text );
            // Spinning about Z leaves Z alone.
            Assert.True( emitters.Rotation[ 0 ] < 1f && emitters.Rotation[ 10 ] == 1f );
            // After the swap the four-emitter group is no longer a child of the root.
            Assert.DoesNotContain( emitters, demo.Scene.RootSceneNode.Children );
            SpriteParticleEmitter plane = demo.Scene.RootSceneNode.Children.OfType<SpriteParticleEmitter>().Single();
            Assert.True( plane.Enabled );
        }

        [Fact]
        public void SkeletonsShowsTheFrameRateInItsTitle()
        {
            DemoBase demo = DemoSelector.StartDemo( "OpenGL", "Skeletons" );
            Run( demo, 3 );
            Assert.Matches( @"^Facilis Engine Skeletons Demo \d+$", demo.Window.Text );
        }

        [Fact]
        public void RightTogglesFullScreenIntoANewWindowThatStillTakesKeys()
        {
            DemoBase demo = DemoSelector.StartDemo( "OpenGL", "Skeletons" );
            Window first = demo.Window, second = null;
            Run( demo, 6, frame =>
            {
                // Right is pressed at frame 2, and by frame 4 demo.Window is expected to refer to
                // the new full-screen window.
                if ( frame == 2 ) Drive.Press( demo.Window.Text, Keys.Right );
                if ( frame == 4 )
                {
                    second = demo.Window;
                    // Pressing Right by the new window's title shows it still receives keys, and
                    // the press toggles to a third window.
                    Drive.Press( demo.Window.Text, Keys.Right );
                }
            } );
            Assert.NotSame( first, second );
            Assert.NotSame( second, demo.Window );
            // After Run disposes the last window, no form whose title begins with "Facilis" may
            // remain open.
            Assert.Empty( Drive.Forms( title => title.StartsWith( "Facilis" ) ) );
        }

        [Fact]
        public void Direct3D9IsLoadedByItsFileNameAndRunsADemo()
        {
            DemoBase demo = DemoSelector.StartDemo( "Direct3D9", "Skeletons" );
            Assert.Equal( "Facilis.Graphics.ManagedDirect3D9.D3D9RenderSystem", demo.RenderSystem.GetType().FullName );
            Run( demo, 3 );
            Assert.Matches( @"^Facilis Engine Skeletons Demo \d+$", demo.Window.Text );
        }

        [Theory]
        [InlineData( "Direct3D9", "Facilis.Graphics.ManagedDirect3D9.D3D9RenderSystem" )]
        [InlineData( "Xna Framework", "Facilis.Graphics.Xna.XnaRenderSystem" )]
        public void ABackendNotBesideTheExeIsLoadedFromItsProjectThreeLevelsUp( string backend, string renderSystem )
        {
            // CurrentDirectory is process-wide, so it is saved here and restored in the finally
            // block.
            string directory = Environment.CurrentDirectory;
            // Three levels below stubs/, where each backend's project builds, and no backend dll.
            Environment.CurrentDirectory = "../../../stubs/Facilis/bin/Debug";
            try
            {
                DemoBase demo = DemoSelector.StartDemo( backend, "Skeletons" );
                Assert.Equal( renderSystem, demo.RenderSystem.GetType().FullName );
                Run( demo, 1 );
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
        }

        [Fact]
        public void SelectShowsTheFormWhoseOkRunsTheChosenDemoAndComesBack()
        {
            // Counts the selector ticks that clicked Ok; the third idle tick closes the selector
            // instead.
            int runs = 0;
            string log = Drive.Log( () =>
            {
                Form selector = null;
                // Demo windows are closed every 300 ms, so each demo started by Ok ends and
                // control returns to the selector.
                using ( Drive.Every( 300, Drive.CloseDemoWindows ) )
                using ( Drive.Every( 100, () =>
                {
                    // While a demo window is still open, this tick does nothing.
                    if ( Drive.Forms( title => title.StartsWith( "Facilis" ) ).Any() ) return;
                    selector = Drive.Forms( title => title == "Select Demo" ).Single();
                    if ( runs++ < 2 ) Drive.Click( selector, "Ok" );
                    else selector.Close();
                } ) )
                {
                    // The entry point is invoked with "-select", so the selector form runs in this
                    // test process.
                    typeof( DemoSelector ).Assembly.EntryPoint.Invoke( null, new object[] { new[] { "-select" } } );
                }
            } );
            // One GLRenderSystem line is expected per Ok click, so two clicks give two lines.
            Assert.Equal( 2, log.Split( '\n' ).Count( line => line.StartsWith( "GLRenderSystem: " ) ) );
        }

        [Fact]
        public void UnknownBackendOrDemoNamesAreLoggedAndGiveNull()
        {
            DemoBase backend = null, demo = null;
            string log = Drive.Log( () =>
            {
                // An unknown backend name returns null before any demo is looked up.
                backend = DemoSelector.StartDemo( "Vulkan", "Models" );
                demo = DemoSelector.StartDemo( "OpenGL", "Planets" );
            } );
            Assert.Null( backend );
            Assert.Null( demo );
            Assert.Contains( "Unrecognized RenderSystem", log );
            Assert.Contains( "Unrecognized demo", log );
        }
    }
}
