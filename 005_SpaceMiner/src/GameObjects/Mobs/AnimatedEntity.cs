/*
 * An entity drawn and animated through an AnimatedModel. Frame ranges for each animation are kept
 * in AniFrameStart and AniFrameEnd, indexed by the AnimationType value. When CurrentAnimation
 * differs from LastAnimation, Update plays the matching clip segment and then advances the model
 * every call. Draw lights the model using player one's camera and light colour and the world's sun
 * and light levels.
 */
using Microsoft.Xna.Framework;
using CaldeLix.EntityObjects;

using Prilerel.Primitive.Animated;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Mobs
{
    public class AnimatedEntity : SMEntityBase
    {
        /// <summary>
        /// These arrays must hold an entry for every AnimationType value that CurrentAnimation can
        /// take, because SetAnimation indexes them directly.
        /// </summary>
        protected int[] AniFrameStart;
        protected int[] AniFrameEnd;

        public override void Draw(Player player, GameWorld world) 
        {
            // Light direction is a small upward vector rotated by player one's camera rotation.
            Vector3 lightDirection = Vector3.Transform(
                new Vector3(0.0f, 0.1f, 0.0f),
                Player.PlayerOne.PlayerController.Camera.cameraRotation
            );

            Vector3 viewVector = Vector3.Normalize(
                Player.PlayerOne.PlayerController.Camera.LookVector +
                Player.PlayerOne.PlayerController.PersonalDown * 0.2f
            );

            float level = 0.0f;
            Vector4 lightColor = Player.PlayerOne.GetLightColor(out level);

            // The translation is relative to the drawing player's camera, not to the world origin.
            Matrix viMatrix = Matrix.CreateWorld(
                 Position - player.PlayerController.Camera.position,
                Rotation,
                Vector3.Up
            );

            (_model as AnimatedModel).Draw(
                player.Camera, 
                viMatrix,
                world.LightDir, world.SunLevel(Position),
                viewVector, lightDirection, lightColor,
                level, world.LightLevel(Position));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (CurrentAnimation != LastAnimation)
            {
                SetAnimation();
                LastAnimation = CurrentAnimation;
            }
            (_model as AnimatedModel).Update(gameTime);
        }

        protected void SetAnimation()
        {
            AnimatedModel character = _model as AnimatedModel;
            character.PlayClipSegment(AniFrameStart[(int)CurrentAnimation], AniFrameEnd[(int)CurrentAnimation], LoopAnimation, false, false);
            // Clip length assumes 30 frames per second and counts both end frames. For example,
            // frames 10 to 39 give 30 frames, which is 1 second.
            _clipLength_sec = ((AniFrameEnd[(int)CurrentAnimation] - AniFrameStart[(int)CurrentAnimation]) + 1) / 30f;
        }
    }
}
