// Stand-in for the render system's window (see STANDIN in the README): a real Windows Forms form
// that raises the engine's key and mouse events and shows the clear colour.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Facilis.Graphics
{
    public delegate void OnKeyEventHandler( Window sender, OnKeyInfo info );
    public delegate void OnMouseButtonEventHandler( Window sender, OnMouseButtonInfo info );

    /// <summary>
    /// Key codes, equal to those of Windows Forms.
    /// </summary>
    public enum Keys
    {
        Escape = 27,
        Left = 37,
        Right = 39,
        V = 86,
        F1 = 112,
        F2 = 113
    }

    public class OnKeyInfo
    {
        public OnKeyInfo( Keys key )
        {
            Key = key;
        }

        public Keys Key { get; private set; }
    }

    public class OnMouseButtonInfo
    {
    }

    public class Viewport
    {
        public Viewport( float left, float right, float top, float bottom )
        {
        }

        public Engine.Camera Camera { get; set; }
    }

    public class Window
    {
        private readonly RenderSystem _renderSystem;
        internal readonly Form Form = new Form();
        internal readonly int Width, Height;
        internal readonly bool FullScreen;

        public event OnKeyEventHandler OnKeyDown;
        public event OnMouseButtonEventHandler OnMouseDown;
        public event OnMouseButtonEventHandler OnMouseUp;
        public event OnMouseButtonEventHandler OnClicked;

        internal Window( RenderSystem renderSystem, int width, int height, bool fullScreen )
        {
            _renderSystem = renderSystem;
            Width = width;
            Height = height;
            FullScreen = fullScreen;
            Form.ClientSize = new System.Drawing.Size( width, height );
            if ( fullScreen )
            {
                Form.FormBorderStyle = FormBorderStyle.None;
                Form.WindowState = FormWindowState.Maximized;
            }
            Form.KeyDown += ( sender, e ) => { if ( OnKeyDown != null ) OnKeyDown( this, new OnKeyInfo( (Keys)e.KeyCode ) ); };
            Form.MouseDown += ( sender, e ) => { if ( OnMouseDown != null ) OnMouseDown( this, new OnMouseButtonInfo() ); };
            Form.MouseUp += ( sender, e ) => { if ( OnMouseUp != null ) OnMouseUp( this, new OnMouseButtonInfo() ); };
            Form.Click += ( sender, e ) => { if ( OnClicked != null ) OnClicked( this, new OnMouseButtonInfo() ); };
        }

        public string Text
        {
            get { return Form.Text; }
            set { Form.Text = value; }
        }

        public int ClientWidth
        {
            get { return Form.ClientSize.Width; }
        }

        public int ClientHeight
        {
            get { return Form.ClientSize.Height; }
        }

        public List<Viewport> Viewports { get; } = new List<Viewport>();

        public bool MouseCursorVisible { get; set; }

        /// <summary>
        /// Shows the window; on the render system's main window this raises its reset.
        /// </summary>
        public void Show()
        {
            Form.Show();
            _renderSystem.Reset( this );
        }

        public void BeginRendering( Viewport viewport )
        {
        }

        public void ClearBuffers( Buffer buffers, Color color )
        {
            System.Drawing.Color backColor = System.Drawing.Color.FromArgb( (int)( color.R * 255 ), (int)( color.G * 255 ), (int)( color.B * 255 ) );
            // In this stub, clearing only sets the form's background colour, and only when the
            // colour buffer is among those named; alpha is dropped and no buffer is actually
            // cleared, unlike a render system, which clears the named buffers.
            if ( ( buffers & Buffer.Color ) != 0 && Form.BackColor != backColor ) Form.BackColor = backColor;
        }

        public void EndRendering()
        {
        }

        /// <summary>
        /// Presenting does nothing in this stub, unlike a render system, which shows the rendered
        /// frame.
        /// </summary>
        public void PresentBuffers()
        {
        }

        public void Update()
        {
            Form.Update();
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
