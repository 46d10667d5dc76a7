/*
 * Shows a small Windows Forms window for choosing a render system, a demo and full-screen mode,
 * then builds and runs that demo. The constructor fills both lists and wires Ok and Cancel. Start
 * shows the form and keeps it responsive until it closes. Ok passes the selected strings to
 * StartDemo, which turns each string into an object through two switch statements. The list
 * strings and the case labels must match exactly, because StartDemo logs and returns null for any
 * name it does not know.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace Facilis.Graphics.Demos
{
    /// <summary>
    /// Used to display a form allowing the user to select a RenderSystem and a Demo to execute, and starts that demo.
    /// </summary>
    public class DemoSelector
    {
        /// <summary>
        /// The form and its controls are created together in the constructor and live as long as
        /// the selector; Start shows this form.
        /// </summary>
        private Form _form = null;
        private ListBox _renderSystemList = null;
        private ListBox _demoList = null;
        private CheckBox _fullScreenCheckBox = null;
        private Button _okButton = null;
        private Button _cancelButton = null;

        /// <summary>
        /// Builds the form: the RenderSystems, the demos under the names StartDemo matches, a
        /// full-screen choice, Ok and Cancel.
        /// </summary>
        public DemoSelector()
        {
            _form = new Form();
            _form.Text = "Select Demo";
            _form.ClientSize = new System.Drawing.Size( 260, 340 );

            _renderSystemList = new ListBox();
            _renderSystemList.Location = new System.Drawing.Point( 10, 250 );
            _renderSystemList.Size = new System.Drawing.Size( 150, 50 );
            // OpenGL is offered on every platform, while Direct3D9 and Xna Framework appear only
            // on Windows, where StartDemo loads them from paths built with backslashes.
            _renderSystemList.Items.Add( "OpenGL" );
            if ( Platform.Name == PlatformName.Windows )
            {
                _renderSystemList.Items.Add( "Direct3D9" );
                _renderSystemList.Items.Add( "Xna Framework" );
            }
            // Selecting the first entry means Ok always has a render system name to pass, even if
            // the user never touches the list.
            _renderSystemList.SelectedIndex = 0;
            _form.Controls.Add( _renderSystemList );

            _demoList = new ListBox();
            _demoList.Location = new System.Drawing.Point( 10, 10 );
            _demoList.Size = new System.Drawing.Size( 150, 230 );
            // Each string here is matched word for word by a case in StartDemo's second switch, so
            // renaming an entry means renaming its case too.
            _demoList.Items.AddRange( new object[] { "Simple Triangle", "Lighting and Texturing", "Fog", "Viewports", "Bitmap Fonts", "Multiple Windows", "Multitexturing", "Skyboxes", "Stenciling", "Dynamic Textures", "Swirl", "Normal Mapping", "Vertex Shaders", "Sprite Batches" } );
            // Like the render system list, a demo is preselected so Ok never passes an empty
            // choice.
            _demoList.SelectedIndex = 0;
            _form.Controls.Add( _demoList );

            _fullScreenCheckBox = new CheckBox();
            _fullScreenCheckBox.Text = "Full screen";
            _fullScreenCheckBox.Location = new System.Drawing.Point( 10, 305 );
            _form.Controls.Add( _fullScreenCheckBox );

            _okButton = new Button();
            _okButton.Text = "Ok";
            _okButton.Location = new System.Drawing.Point( 170, 10 );
            // Ok builds and runs the chosen demo from inside this handler, so the selector's
            // message loop is blocked until the demo returns.
            _okButton.Click += new EventHandler( OKButton_Click );
            _form.Controls.Add( _okButton );

            _cancelButton = new Button();
            _cancelButton.Text = "Cancel";
            _cancelButton.Location = new System.Drawing.Point( 170, 40 );
            _cancelButton.Click += new EventHandler( CancelButton_Click );
            _form.Controls.Add( _cancelButton );
        }

        private void OKButton_Click( object sender, EventArgs e )
        {
            // The demo's constructor runs it until its window closes, then disposes it.
            StartDemo( (String)_renderSystemList.SelectedItem, (String)_demoList.SelectedItem, _fullScreenCheckBox.Checked );
        }

        private void CancelButton_Click( object sender, EventArgs e )
        {
            // Environment.Exit ends the whole process with exit code 0 straight away, so in this
            // path Start never returns to its caller.
            Environment.Exit( 0 );
        }

        /// <summary>
        /// Shows the form and pumps Windows messages by hand until it is closed.
        /// </summary>
        public void Start()
        {
            // Show is modeless and returns at once, so the loop below keeps the form alive;
            // Created turns false once the form is closed and its handle is destroyed, which ends
            // the loop and lets Start return.
            _form.Show();
            while ( _form.Created )
                Application.DoEvents();
        }

        /// <summary>
        /// Starts the specified demo on the specified RenderSystem.
        /// </summary>
        /// <param name="renderSystemName">String containing the assembly name of the RenderSystem to use.</param>
        /// <param name="demoName">String containing name of the demo to load.</param>
        /// <param name="fullScreen">Boolean flag to start window full-screen or not.</param>
        /// <returns>Object instance of the demo loaded.</returns>
        public static DemoBase StartDemo( string renderSystemName, string demoName, bool fullScreen )
        {
            // This stays null only in the default case, and that case returns before the demo
            // switch runs.
            RenderSystem renderSystem = null;

            switch ( renderSystemName )
            {
                case "OpenGL":
                    {
                        // OpenGL is the one back end constructed directly; the other two are
                        // located by file and type name at run time.
                        renderSystem = new Facilis.Graphics.OpenGL.GLRenderSystem();
                    }
                    break;
                case "Direct3D9":
                    {
                        Assembly assembly;
                        // The DLL is looked for first in the current directory. Otherwise a path
                        // three folders up from it into the back end's own build output is used.
                        // Both paths are absolute because they start from
                        // Environment.CurrentDirectory, which Assembly.LoadFile requires.
                        if ( File.Exists( Environment.CurrentDirectory + "\\Facilis.Graphics.ManagedDirect3D9.dll" ) )
                        {
                            assembly = Assembly.LoadFile( Environment.CurrentDirectory + "\\Facilis.Graphics.ManagedDirect3D9.dll" );
                        }
                        else
                        {
                            assembly = Assembly.LoadFile( Environment.CurrentDirectory + "\\..\\..\\..\\Facilis.Graphics.ManagedDirect3D9\\bin\\Debug\\Facilis.Graphics.ManagedDirect3D9.dll" );
                        }
                        // The type is looked up by its full name, and the cast below works only if
                        // that type derives from RenderSystem.
                        Type type = assembly.GetType( "Facilis.Graphics.ManagedDirect3D9.D3D9RenderSystem" );
                        renderSystem = (RenderSystem)Activator.CreateInstance( type );
                    }
                    break;
                case "Xna Framework":
                    {
                        Assembly assembly;
                        // This follows the same pattern as Direct3D9, but the fallback path goes
                        // through an x86 build folder.
                        if ( File.Exists( Environment.CurrentDirectory + "\\Facilis.Graphics.Xna.dll" ) )
                        {
                            assembly = Assembly.LoadFile( Environment.CurrentDirectory + "\\Facilis.Graphics.Xna.dll" );
                        }
                        else
                        {
                            assembly = Assembly.LoadFile( Environment.CurrentDirectory + "\\..\\..\\..\\Facilis.Graphics.Xna\\bin\\x86\\Debug\\Facilis.Graphics.Xna.dll" );
                        }
                        Type type = assembly.GetType( "Facilis.Graphics.Xna.XnaRenderSystem" );
                        renderSystem = (RenderSystem)Activator.CreateInstance( type );
                    }
                    break;

                default:
                    {
                        // An unknown render system name is logged through the Logger singleton and
                        // reported to the caller as null, and no demo is created.
                        Singleton<Facilis.Logger>.Instance.Write( "Unrecognized RenderSystem selected in demo selection window." );
                        return null;
                    }
            }

            DemoBase demoBase = null;

            // Every demo class is given the same render system and full-screen flag; the labels
            // must match the strings added to the demo list.
            switch ( demoName )
            {
                case "Simple Triangle":
                    {
                        demoBase = new SimpleTriangle( renderSystem, fullScreen );
                    }
                    break;

                case "Lighting and Texturing":
                    {
                        demoBase = new LightingTexturing( renderSystem, fullScreen );
                    }
                    break;

                case "Fog":
                    {
                        demoBase = new Fog( renderSystem, fullScreen );
                    }
                    break;

                case "Viewports":
                    {
                        demoBase = new Viewports( renderSystem, fullScreen );
                    }
                    break;

                case "Bitmap Fonts":
                    {
                        demoBase = new BitmapFonts( renderSystem, fullScreen );
                    }
                    break;

                case "Multiple Windows":
                    {
                        demoBase = new MultipleWindows( renderSystem, fullScreen );
                    }
                    break;

                case "Multitexturing":
                    {
                        demoBase = new Multitexturing( renderSystem, fullScreen );
                    }
                    break;

                case "Skyboxes":
                    {
                        demoBase = new Skyboxes( renderSystem, fullScreen );
                    }
                    break;

                case "Stenciling":
                    {
                        demoBase = new Stenciling( renderSystem, fullScreen );
                    }
                    break;

                case "Dynamic Textures":
                    {
                        demoBase = new DynamicTextures( renderSystem, fullScreen );
                    }
                    break;

                case "Swirl":
                    {
                        demoBase = new Swirl( renderSystem, fullScreen );
                    }
                    break;

                case "Normal Mapping":
                    {
                        demoBase = new NormalMapping( renderSystem, fullScreen );
                    }
                    break;

                case "Vertex Shaders":
                    {
                        // The "Vertex Shaders" entry maps to the VertexShader class, whose name is
                        // singular.
                        demoBase = new VertexShader( renderSystem, fullScreen );
                    }
                    break;
                case "Sprite Batches":
                    {
                        demoBase = new SpriteBatches( renderSystem, fullScreen );
                    }
                    break;

                default:
                    {
                        // An unknown demo name is logged and gives null, in the same way as an
                        // unknown render system.
                        Singleton<Facilis.Logger>.Instance.Write( "Unrecognized demo selected in demo select window." );
                        return null;
                    }
            }

            // This returns the constructed demo, which the Ok handler ignores.
            return demoBase;
        }
    }
}
