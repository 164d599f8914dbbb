/*
 * Shows a death dialog that counts down to respawn and then waits for a menu select. Update drains
 * a 7000 ms delay and rewrites the message only when the whole second changes, recentering it each
 * time. When the delay turns negative it switches to the prompt and sets _show. HandleInput
 * respawns the player while TransitionPosition is 0 and hit points are at or below zero. Once
 * _show is set, a menu select resets the world's respawn state and closes the screen.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpaceMiner.GameObjects;

using Prilerel;
using Prilerel.Network;
using Prilerel.Screens;

namespace SpaceMiner
{
    public class DeathScreen : BlueDialog
    {
        private readonly StringBuilder _message = new StringBuilder(30);

        private bool _show;
        private Vector2 _messagePosition;
        private int _lastSecond;
        /// <summary>
        /// Remaining countdown in milliseconds. _lastSecond starts at 0, so the first frame differs
        /// and writes the label: 7000 - 16 = 6984 gives second 6 and "Respawn in 7".
        /// </summary>
        private float _delay = 7000f;

        public DeathScreen()
            : base("You have died")
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.8);            
            FadeBackground = 1.0f;
            ShowClose = false;
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // The hit point check stops repeat Respawn calls once the player's hit points are
            // above zero.
            if (TransitionPosition == 0 && Player.PlayerOne.HitPoints <= 0)
            {
                Player.PlayerOne.Respawn(gameTime);
            }

            // Until the countdown ends, input cannot close the screen.
            if (!_show)
            {
                return;
            }

            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex) && TransitionPosition == 0)
            {
                GameWorld.ResetRespawn();
                ExitScreen();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            if (_show)
                return;

            _delay -= gameTime.ElapsedGameTime.Milliseconds;
            // The int cast truncates toward zero, so the label shows second + 1: 999 ms gives
            // second 0 and "Respawn in 1". Values from -1 to -999 also give 0, which leaves the
            // label alone until the check below replaces it.
            int second = (int)_delay / 1000;
            bool changed = false;
            if (_lastSecond != second)
            {
                _lastSecond = second;
                _message.Set("Respawn in ");
                _message.AppendNumber(_lastSecond + 1);
                changed = true;
            }

            // Once _show is set, Update returns early on every later frame, so this prompt is
            // written only once.
            if (_delay < 0)
            {
                _message.Set("Press ENTER to respawn");
                _show = true;
                changed = true;
            }

            // Centering is recomputed only when the text changed, since the message length varies.
            if (changed)
            {
                _messagePosition = new Vector2(CenterHorizontal(_message), CenterVertical(_message));
            }            
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            SpriteBatch.DrawShadowString(Font, _message, _messagePosition, Scale, TextColor, TransitionAlpha);
        }
    }
}
