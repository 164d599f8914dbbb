// Stand-in for XNA 4.0's GamerServicesDispatcher (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. The sign-in service itself is not rebuilt: this only records that the services were
// started, for which window, so that the code that checks IsInitialized runs as it did.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class GamerServicesDispatcher
    {
        public static bool IsInitialized { get; private set; }

        public static IntPtr WindowHandle { get; set; }

        /// <summary>Starts the gamer services once per process; a second call throws, as XNA's did.</summary>
        public static void Initialize( IServiceProvider serviceProvider )
        {
            if ( IsInitialized )
                throw new InvalidOperationException( "GamerServicesDispatcher is already initialized." );
            IsInitialized = true;
        }
    }
}
