/*
 * Counts frames per second as a game component. Each Draw call adds one to a counter. Once more
 * than a second of game time has built up, Update moves that count into frameRate and starts a new
 * count. Dispose lets the base class run only when called with disposing true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner
{
    public class FrameRateCounter : DrawableGameComponent
    {
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        int frameRate = 0;
        int frameCounter = 0;

        public Vector2 Position { get; set; }
        public Vector2 Position2 { get; set; }
        public Color Color { get; set; }
        public Color Color2 { get; set; }

        TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(Game game, Vector2 position, Color color, Color color2, SpriteFont font)
            : base(game)
        {
            content = game.Content;
            this.Position = position;
            // Set once from the starting position, one pixel right and down; assigning Position
            // later does not move it.
            this.Position2 = new Vector2(Position.X + 1, Position.Y + 1);
            this.Color = color;
            this.Color2 = color2;
            this.spriteFont = font;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Replaces the font passed to the constructor with the one loaded here.
            spriteFont = content.Load<SpriteFont>("menufont");
        }

        protected override void UnloadContent()
        {
            // Unloads every asset loaded through the game's shared ContentManager, not only this
            // font.
            content.Unload();
        }

        // MonoGame's component finalizer unloads content too (XNA's did not): a counter dropped with
        // its gameplay screen must not unload the shared game content under the next game.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                base.Dispose(disposing);
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting rather than resetting keeps the overflow, so 1.03 s of elapsed time
                // leaves 0.03 s toward the next second.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }


        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Counting here ties the rate to draw calls rather than to updates.
            frameCounter++;
        }
    }
}
