using System;

namespace UnhandledExceptionReporter
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main( string[] args )
        {
            // A fresh exception has no inner exception and was never thrown.
            using ( var game = new MyErrorHandler( new Exception() ) )
                game.Run();
        }
    }
}
