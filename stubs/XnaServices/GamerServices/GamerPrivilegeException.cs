// Stand-in for XNA 4.0's GamerPrivilegeException (Microsoft.Xna.Framework.GamerServices), which MonoGame does
// not have: thrown when the signed-in gamer may not do what was asked.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException( string message ) : base( message ) { }
    }
}
