/*
 * Base entity for the game's mobs. It holds the model, one queued sound and the cue now playing.
 * On each update it moves entities that another client controls using network data, then services
 * sound. UpdateSound turns a queued sound into a 3D cue, with player one as listener and this
 * entity as emitter. It drops the cue once the cue stops, so each entity plays at most one cue at
 * a time. Hit tests run the model's intersection with a matrix relative to the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;

using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
using Microsoft.Xna.Framework.Content;
using ZalbeTo;


namespace SpaceMiner.GameObjects.Mobs
{
    public class SMEntityBase : EntityBase
    {
        /// <summary>
        /// Starting at Death means an entity whose first animation is not Death gets its clip set
        /// on the first AnimatedEntity update.
        /// </summary>
        protected AnimationType LastAnimation = AnimationType.Death;
        protected Cue soundCue;

        private AudioListener listener = new AudioListener();
        private AudioEmitter emitter = new AudioEmitter();
        /// <summary>
        /// NULL_SND means nothing is queued. A single field holds the request, so a newer request
        /// replaces an older one that has not started yet.
        /// </summary>
        protected SoundType queuedSound = SoundType.NULL_SND;

        protected BaseModel _model;


        public virtual void Draw(Player player, GameWorld world) { }

        public virtual void Update(GameTime gameTime)
        {
            // Entities controlled by this client are not moved from network data here.
            if (_clientControllerID != LifeManager.ClientID)
            {
                UpdatePositionNetwork(gameTime);
            }

            UpdateSound();
        }

        public override void UpdateSound()
        {
            // With sound off the method returns early, so a queued sound stays queued until sound
            // is enabled again.
            if (!AudioManager.PlaySounds)
                return;

            if (soundCue == null)
            {
                if (queuedSound != SoundType.NULL_SND)
                {
                    // Construct sound cue using 3D position and velocity as Emitter, listener orientation from the camera.
                    soundCue = AudioManager.GetCue(queuedSound);

                    listener.Position = Player.PlayerOne.PlayerController.Position;
                    listener.Forward = Player.PlayerOne.PlayerController.Camera.LookVector;
                    // The listener's up vector is the negation of the player's PersonalDown.
                    listener.Up = -Player.PlayerOne.PlayerController.PersonalDown;
                    emitter.Position = this.Position;

                    soundCue.Apply3D(listener, emitter);
                    soundCue.Play();
                    // The request is cleared only after its cue has started.
                    queuedSound = SoundType.NULL_SND;
                }
                else
                {
                    return;
                }
            }
            // A finished cue is released, so the next queued sound can start on a later update.
            if (!soundCue.IsPlaying)
                soundCue = null;
        }

        public override EntityBase Clone(int id, Vector3 pos)
        {
            // Subclasses must override Clone(int, Vector3); this base version always throws.
            throw new System.Exception("You forgot to implement clone on your alien");
        }

        public override bool Intersect(
            Ray ray,
            Vector3 playerPosition,
            float rayLength,
            ref Vector3 hitPoint,
            ref Vector3 hitNormal
        )
        {
            // Uses the same player-relative placement as drawing, so the ray must be given
            // relative to playerPosition.
            Matrix mat = Matrix.CreateWorld(Position - playerPosition, Rotation, Vector3.Up);
            return _model.Intersect(ray, mat, rayLength, ref hitPoint, ref hitNormal);
        } 

        public SMEntityBase() { }


    }
}
