/*
 * A lobby line for one gamer. It shows the name, in red with a suffix when the name passes
 * IsDeveloper unless focused, and the gamer's observer status beside it. The status is read from
 * the player object in the gamer's Tag only while a flag is set. The flag starts set, is cleared
 * by the next menu Update, and is set again by the parameterless Update. A gamer with no player
 * object counts as observer mode On.
 */
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class HostEntry : Text
    {
        const string Observer = "[Observer]";
        const string Permoff = "[Observer Mode Permanently Off]";
        const string HostMode = "[Host Mode]";
        GamerInfo _gamerInfo;
        bool _isDev;
        ObserverMode _observerMode;
        bool _update = true;

        public HostEntry(SpriteFont font, GamerInfo gamer) 
            : base(font, string.Empty)
        {
            _gamerInfo = gamer;
            string text = gamer.Name;
            if (text.IsDeveloper()) 
            {
                _isDev = true;
                text = string.Format("{0} [Ironwood]", text);
            }
            Text = text;
        }

        public override void Update(MenuScreen screen, bool hasFocus, Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (_update)
            {
                _observerMode = GetObserverMode();
                _update = false;
            }
            base.Update(screen, hasFocus, gameTime);
        }

        public void Update()
        {
            _update = true;
        }

        ObserverMode GetObserverMode()
        {
            var gamer = _gamerInfo.Gamer;
            var player = gamer.Tag as Prilerel.GameObjects.PlayerBase;
            if (player == null) return ObserverMode.On;
            return player.ObservationMode;
        }

        public override void Draw(MenuScreen screen, Microsoft.Xna.Framework.GameTime gameTime)
        {
            var color = _isDev ? Microsoft.Xna.Framework.Color.Red : LookAndFeel.Normal;
            if (HasFocus) color = LookAndFeel.Highlight;
            var position = Position;
            var canvas = screen.SpriteBatch;
            canvas.DrawShadowString(Font, Text, position, Scale, color, screen.TransitionAlpha);
            // The status text goes 300 units right of the name and is not drawn at all when the
            // mode is Off.
            position.X += 300;
            if (_observerMode != ObserverMode.Off)
            {
                var text = GetObserverText(_observerMode);
                canvas.DrawShadowString(Font, text, position, color, screen.TransitionAlpha);
            }
        }

        private string GetObserverText(ObserverMode mode)
        {
            // A host whose mode is On gets the host-mode label, and PermanentlyOff gets its own
            // label. Every other case, including a non-host with On, gets the observer label.
            if (_gamerInfo.Gamer.IsHost && _observerMode == ObserverMode.On)
            {
                return HostMode;
            }
            else if (_observerMode != ObserverMode.PermanentlyOff)
            {
                return Observer;
            }
            else
                return Permoff;
        }
    }
}
