/*
 * Draws large alert icons on the HUD for low oxygen, low battery and observer mode. Update sets
 * nullable tint colours from the player's hours of air and total battery, and a null colour means
 * that icon is not drawn. Draw uses those colours and shows the observer icon whenever the player
 * is an observer. LoadContent must run before Draw, since it loads the textures and sets the
 * positions as fixed offsets from the centre Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Content;
using Prilerel.Network;
using CaldeLix.Particles;
using Prilerel.GameObjects;

namespace SpaceMiner.Screens.Hud
{
    public class HudWarning : HudItem
    {
        private Texture2D _observerAlert;
        private Texture2D _oxyCritAlert;
        private Texture2D _batCritAlert;
        private Color? _critOxyColor;
        private Color? _critBatColor;
        private Vector2 _observerPosition;
        private Vector2 _observerOrigin;
        private Vector2 _oxygenPosition;
        private Vector2 _oxygenOrigin;
        private Vector2 _batteryPosition;
        private Vector2 _batteryOrigin;
        private float _scale;
        private readonly Player _player;

        public HudWarning(Player player, Viewport viewport )
        {
            _player = player;
            Position = new Vector2(640, 360);
            // Sprite scale follows viewport height against 720; for example, a 1080-high viewport
            // gives 1.5. The positions themselves are not scaled.
            _scale = viewport.Height / 720f;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _oxyCritAlert = contentManager.Load("oxygen-critical-large");
            _oxygenPosition = Position + new Vector2(0, -110);
            // Rotation and scaling pivot on the texture's centre, with integer halves for odd
            // sizes.
            _oxygenOrigin = new Vector2(_oxyCritAlert.Width / 2, _oxyCritAlert.Height / 2);
            _batCritAlert = contentManager.Load("battery-critical-2-large");
            _batteryPosition = Position + new Vector2(0, 110);
            _batteryOrigin = new Vector2(_batCritAlert.Width / 2, _batCritAlert.Height / 2);
            _observerAlert = contentManager.Load("observation-mode-large");
            // Same spot as the oxygen alert, 110 above centre, so the two overlap when both are
            // shown.
            _observerPosition = Position + new Vector2(0, -110);
            _observerOrigin = new Vector2(_observerAlert.Width / 2, _observerAlert.Height / 2);
        }

        public override void Update(GameTime gameTime)
        {
            // Clears both colours each frame, so an alert vanishes once its value recovers.
            _critBatColor = _critOxyColor = _critBatColor = null;
            float hoursOfAir = _player.GetHoursOfAir(); 
            // Below 1.5 hours the icon is blue, and below 1.0 it is red; for example, 1.2 gives
            // blue, 0.8 gives red and 1.5 gives nothing.
            if (hoursOfAir < 1.5f)
            {
                _critOxyColor = (hoursOfAir < 1.0f)
                    ? Color.Red 
                    : GlobalHelpers.HudBlueColor;
                
            }
            float totalBattery = _player.GetTotalBattery();
            // Same two-step scheme: below 75 the icon is blue, and below 50 it is red.
            if (totalBattery < 75f)
            {
                _critBatColor = (totalBattery < 50f)
                    ? Color.Red
                    : GlobalHelpers.HudBlueColor;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (_critOxyColor != null)
            {
                spriteBatch.Draw(_oxyCritAlert, _oxygenPosition, null, _critOxyColor.Value, 0.0f, _oxygenOrigin, _scale, SpriteEffects.None, 0.0f);
            }

            if (_critBatColor != null)
            {
                spriteBatch.Draw(_batCritAlert, _batteryPosition, null, _critBatColor.Value, 0.0f, _batteryOrigin, _scale, SpriteEffects.None, 0.0f);
            }

            // Read live from the player rather than set in Update.
            if (_player.IsObserver)
            {
                spriteBatch.Draw(_observerAlert, _observerPosition, null, GlobalHelpers.HudBlueColor, 0.0f, _observerOrigin, _scale, SpriteEffects.None, 0.0f);
            }

        }
    }
}
