/*
 * Draws an entity's model without animation, placing it relative to the player-one camera and
 * rendering with that camera's view and projection matrices; Update only defers to the base
 * entity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace SpaceMiner.GameObjects.Mobs
{
    public class NonAnimatedEntity : SMEntityBase
    {
        public override void Draw(Player player, GameWorld world)
        {
            float argColor;
            Player.PlayerOne.GetLightColor(out argColor);

            if (thePath != null)
            {
                thePath.Position().asVector3();
            }

            // The translation is the entity position minus the camera position, so the model is
            // rendered in camera-relative coordinates to match a view matrix built around the
            // camera at the origin.
            Matrix transforms = Matrix.CreateTranslation(Position - Player.PlayerOne.PlayerController.Camera.position);
            _model.Render(Player.PlayerOne.PlayerController.Camera.viewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix, transforms);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
