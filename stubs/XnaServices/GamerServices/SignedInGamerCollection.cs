// Stand-in for XNA 4.0's SignedInGamerCollection (Microsoft.Xna.Framework.GamerServices), which MonoGame does
// not have: the signed-in gamers, looked up by controller.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        public SignedInGamerCollection( params SignedInGamer[] gamers ) : base( new List<SignedInGamer>( gamers ) ) { }

        /// <summary>The gamer signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach ( SignedInGamer gamer in this )
                    if ( gamer.PlayerIndex == index )
                        return gamer;
                return null;
            }
        }
    }
}
