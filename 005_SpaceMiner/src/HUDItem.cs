/*
 * Abstract HUD element holding a value, position, size and visibility flag, whose subclasses load
 * their assets and draw themselves, optionally updating each frame; a companion extension loads
 * textures from the HUD content folder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner
{
    public abstract class HudItem
    {

        public float Value { get; set; }

        public virtual Vector2 Position { get; set; }

        public short Location { get; set; }

        public bool OffWhenFocusLost { get; set; }

        public float Width { get; protected set; }
        public float Height { get; protected set; }
        public const float ItemSpacing = 20f;

        public bool Display { get; set; }

        public Color HudColor { get; set; }

        protected HudItem()
        {
            // Items start visible with a default blue tint.
            Display = true;
            HudColor = new Color(12, 144, 246);
        }

        public abstract void LoadContent(ContentManager contentManager, SpriteFont font);

        public virtual void Update(GameTime gameTime)
        { }

        public abstract void Draw(SpriteBatch spriteBatch, GameTime gameTime);
    }

    public static class ContentExtension
    {
        public static Texture2D Load(this ContentManager manager, string content)
        {
            // Prefixes the folder, so Load("bar") fetches the Texture2D asset HUD\bar.
            return manager.Load<Texture2D>(string.Format(@"HUD\{0}", content));
        }
    }
}
