// Stand-in for the engine's base library (see STANDIN in the README): only what the demos call.
using System;
using System.Diagnostics;

namespace Facilis
{
    /// <summary>
    /// One shared instance of a type.
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }

    /// <summary>
    /// Writes each line on standard output.
    /// </summary>
    public class Logger
    {
        public void Write( string message )
        {
            Console.WriteLine( message );
        }

        public void ShutDown()
        {
            Console.Out.Flush();
        }
    }

    public enum PlatformName
    {
        Windows,
        Unix
    }

    public static class Platform
    {
        public static PlatformName Name
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT ? PlatformName.Windows : PlatformName.Unix; }
        }
    }

    /// <summary>
    /// Measures the time between ticks.
    /// </summary>
    public class Timer
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public static Timer GetPlatformSpecific()
        {
            return new Timer();
        }

        /// <summary>
        /// Returns the seconds since the previous tick, or since the timer was made.
        /// </summary>
        public double Tick()
        {
            double seconds = _stopwatch.Elapsed.TotalSeconds;
            _stopwatch.Restart();
            return seconds;
        }
    }
}
