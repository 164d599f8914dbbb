// Stand-in for XNA 4.0's NetworkGamer (Microsoft.Xna.Framework.Net), which MonoGame does not have: only the
// members the game calls. Real sessions run through the engine's own network handler.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        public NetworkGamer( string gamertag )
        {
            Gamertag = gamertag;
        }

        /// <summary>Raised by Kick for the session that holds the gamer, which drops it.</summary>
        public event System.EventHandler Kicked;

        /// <summary>Removes the gamer from the session.</summary>
        public void Kick()
        {
            Kicked?.Invoke( this, System.EventArgs.Empty );
        }
    }
}
