// Stand-in for XNA 4.0's AvatarExpression (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have:
// the face of an avatar. Avatars were an Xbox gamer service; this only carries the type the game names.
namespace Microsoft.Xna.Framework.GamerServices
{
    public struct AvatarExpression
    {
    }
}
