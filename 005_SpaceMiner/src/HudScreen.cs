/*
 * Base for heads-up-display screens that hold named HudItem widgets, load their content, lay them
 * out, update them and draw them over a shared glass overlay. Items are keyed by the string form
 * of any key object, so enum members become their names and adding under an existing key replaces
 * the earlier item. LoadContent must run before any drawing, because it fills the two static
 * textures that every instance shares and then calls the subclass's ArrangeItems once the items
 * have loaded. Items flagged OffWhenFocusLost are neither updated nor drawn while another screen
 * covers this one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner
{
    public abstract class HudScreen : GameScreen
    {
        protected GameWorld World { get; private set; }
        private readonly Dictionary<string, HudItem> _items = new Dictionary<string, HudItem>();

        private static Texture2D _hudOverlay;
        private static Texture2D _hotBarBackPlate;

        protected HudScreen(GameWorld world)
        {
            World = world;
            IsHUD = true;
            TransitionOnTime = System.TimeSpan.FromSeconds(0.5);
            TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
            // The font is read from the static property when the screen is built, so the fonts
            // must already be loaded or the screen keeps a null font.
            Font = NorriRaFonts.SmallDigitalFont;
        }

        protected Dictionary<string, HudItem> Items
        {
            get { return _items; }
        }

        public void Add(object key, HudItem item)
        {
            // The indexer assignment overwrites an existing entry rather than throwing on a
            // duplicate key.
            _items[key.ToString()] = item;
        }

        public bool Remove(object key)
        {
            return _items.Remove(key.ToString());
        }

        public HudItem Get(object key)
        {
            HudItem item;
            // Returns null for an unknown key; callers that use the result directly will fail if
            // the item was never added.
            return _items.TryGetValue(key.ToString(), out item) ? item : null;
        }

        public virtual void LoadContent(ContentManager contentManager)
        {
            // These textures are static, so loading them from any HUD instance replaces them for
            // all instances.
            _hudOverlay = contentManager.Load<Texture2D>(@"HUD\HUD_FS_Glass");
            _hotBarBackPlate = contentManager.Load<Texture2D>(@"HUD\Hot_Bar_Backplate");

            foreach (var item in Items.Values)
                item.LoadContent(contentManager, Font);
            // Layout runs after every item has loaded its content, so item sizes are available to
            // the arrangement.
            ArrangeItems();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            foreach (var item in Items.Values)
            {
                if (coveredByOtherScreen && item.OffWhenFocusLost)
                    continue;
                item.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool coveredByOtherScreen)
        {
            spriteBatch.Draw(_hudOverlay, ScreenManager.GraphicsDevice.Viewport.Bounds, Color.White);

            foreach (var item in Items.Values)
            {
                if (coveredByOtherScreen && item.OffWhenFocusLost)
                    continue;
                item.Draw(spriteBatch, gameTime);
            }
        }

        /// <summary>
        /// Like Draw, but it also centres the hot bar backplate horizontally along the bottom edge;
        /// with a 1280-wide viewport and a 400-wide plate it lands at x = 440, flush with the
        /// bottom.
        /// </summary>
        public virtual void DrawTexture(GameTime gameTime, SpriteBatch spriteBatch, bool coveredByOtherScreen)
        {
            Rectangle bounds = ScreenManager.GraphicsDevice.Viewport.Bounds;

            spriteBatch.Draw(_hudOverlay, bounds, Color.White);
            spriteBatch.Draw(_hotBarBackPlate, 
                new Vector2((bounds.Width - _hotBarBackPlate.Width) / 2f, bounds.Height - _hotBarBackPlate.Height), 
                Color.White);

            foreach (var item in Items.Values)
            {
                if (coveredByOtherScreen && item.OffWhenFocusLost)
                    continue;
                item.Draw(spriteBatch, gameTime);
            }
        }

        /// <summary>
        /// Second update entry point that subclasses implement to push game state into their items.
        /// </summary>
        public abstract void Update(GameTime gameTime, bool covered);

        protected abstract void ArrangeItems();
    }
}
