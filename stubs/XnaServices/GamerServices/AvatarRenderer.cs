// Stand-in for XNA 4.0's AvatarRenderer (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have.
// Avatars were an Xbox gamer service: nothing here loads one, so no renderer is ever made and only the members
// the game names exist.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarRenderer
    {
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        AvatarRenderer()
        {
        }

        /// <summary>There is no avatar mesh on this platform to draw.</summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }
}
