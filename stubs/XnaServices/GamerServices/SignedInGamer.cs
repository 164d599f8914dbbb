// Stand-in for XNA 4.0's SignedInGamer (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have.
// The gamertag is the setting SPACEMINER_GAMERTAG (an environment variable), else the user's name.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }

        public SignedInGamer( PlayerIndex playerIndex )
        {
            PlayerIndex = playerIndex;
            string tag = Environment.GetEnvironmentVariable( "SPACEMINER_GAMERTAG" );
            Gamertag = string.IsNullOrEmpty( tag ) ? Environment.UserName : tag;
        }
    }
}
