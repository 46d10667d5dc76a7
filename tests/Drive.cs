using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Keys = Facilis.Graphics.Keys;

// Windows Forms under Mono wants its windows pumped by one test at a time.
[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace Facilis.Tests
{
    /// <summary>
    /// Drives the demos' windows from inside their loops, as a user would, and reads the log.
    /// </summary>
    static class Drive
    {
        /// <summary>
        /// Runs the action every interval from inside whichever loop pumps the events.
        /// </summary>
        public static System.Windows.Forms.Timer Every( int milliseconds, Action action )
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = milliseconds };
            timer.Tick += ( sender, e ) => action();
            timer.Start();
            return timer;
        }

        public static Form[] Forms( Func<string, bool> title )
        {
            return Application.OpenForms.Cast<Form>().Where( form => title( form.Text ) ).ToArray();
        }

        /// <summary>
        /// The open forms whose title starts so and ends with the frame rate, which the demos
        /// write there once they have drawn a frame.
        /// </summary>
        public static Form[] Drawn( string title )
        {
            return Forms( text => text.StartsWith( title ) && char.IsDigit( text[ text.Length - 1 ] ) );
        }

        /// <summary>
        /// Closes the demo windows that have drawn, however slowly the machine started them.
        /// </summary>
        public static void CloseDemoWindows()
        {
            foreach ( Form form in Drawn( "Facilis" ) ) form.Close();
        }

        /// <summary>
        /// Raises the event on the one open form whose title starts so, as Windows Forms does when
        /// the user presses a key or a mouse button.
        /// </summary>
        public static void Raise( string title, string on, EventArgs e )
        {
            Form form = Forms( text => text.StartsWith( title ) ).Single();
            typeof( Control ).GetMethod( on, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( form, new object[] { e } );
        }

        public static void Press( string title, Keys key )
        {
            Raise( title, "OnKeyDown", new KeyEventArgs( (System.Windows.Forms.Keys)key ) );
        }

        public static void Click( Form form, string button )
        {
            form.Controls.OfType<Button>().Single( control => control.Text == button ).PerformClick();
        }

        /// <summary>
        /// What the code writes on standard output (the log) while the action runs.
        /// </summary>
        public static string Log( Action action )
        {
            TextWriter output = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut( log );
            try
            {
                action();
            }
            finally
            {
                Console.SetOut( output );
            }
            return log.ToString();
        }
    }
}
