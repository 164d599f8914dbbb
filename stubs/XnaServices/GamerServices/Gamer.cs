// Stand-in for XNA 4.0's Gamer (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have: a
// player's identity. There is no sign-in service; the one local gamer is listed in SignedInGamers.
namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection( new SignedInGamer( PlayerIndex.One ) );
    }
}
