using System;

namespace Facilis.Graphics.Demos
{
    class Program
    {
        /// <summary>
        /// Shows the demo selection form until it is closed.
        /// </summary>
        [STAThread]
        static void Main()
        {
            new DemoSelector().Start();
        }
    }
}
