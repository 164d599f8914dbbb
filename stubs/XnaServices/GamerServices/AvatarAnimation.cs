// Stand-in for XNA 4.0's AvatarAnimation (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have.
// Avatars were an Xbox gamer service, so none is ever made; only the members the game names exist.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarAnimation
    {
        public IList<Matrix> BoneTransforms { get; private set; }
        public AvatarExpression Expression { get; private set; }

        AvatarAnimation()
        {
            BoneTransforms = new Matrix[0];
        }

        /// <summary>No avatar is ever made on this platform, so there is no animation to advance.</summary>
        public void Update(TimeSpan elapsed, bool loop)
        {
        }
    }
}
