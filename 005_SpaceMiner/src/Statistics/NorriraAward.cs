using Microsoft.Xna.Framework.Graphics;
using Prilerel.AwardSystem;
using SpaceMiner.GameObjects;

namespace SpaceMiner.Statistics
{
    /// <summary>
    /// Awards parent class...
    /// each award should be implemented here
    /// </summary>
    public abstract class NorriraAward : Awards
    {
        /// <summary>
        /// Bound once at construction to Player.PlayerOne, so that player must exist before any
        /// award is created.
        /// </summary>
        protected Player _player { get; private set; }
        protected PlayerLogger Logger { get; private set; }

        /// <summary>
        /// Absract class constructor for Awarded classes 
        /// to be a part of the Awards implementation.
        /// </summary>
        protected NorriraAward()
        {
            _player = Player.PlayerOne;
            Logger = _player.Logger;
        }
    }
}
