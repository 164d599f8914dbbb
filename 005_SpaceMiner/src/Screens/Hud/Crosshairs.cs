/*
 * Abstract HUD crosshair that follows its owner's current tool and what the owner is aiming at.
 * Update fetches the tool; Owner must already be set. Draw skips everything when there is no tool.
 * Otherwise Draw fetches the targeted object and asks the tool how to handle it. When the tool
 * interacts, Draw passes any voxel name to SetVoxelType and may draw a pulsing X-button hint.
 * Otherwise it uses the tool's reticle colour. The chosen colour is stored in Color for
 * subclasses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Prilerel.Audio;
using Prilerel.Primitive;
using Prilerel.Primitive.Environments;

namespace SpaceMiner.Screens.Hud
{

    public abstract class Crosshairs : HudItem
    {
        public Crosshairs(string name) 
        {
            Name = name;
            OffWhenFocusLost = true;
            // (640, 360) is the centre of a 1280 by 720 screen.
            Position = new Vector2(640.0f, 360.0f);
        }

        public string Name { get; private set; }

        Texture2D _xButton;

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _xButton = contentManager.Load("X_Button");
        }

        protected PlayerToolBase Tool { get; private set; }
        protected IInteractive Item { get; private set; }

        protected Color Color { get; private set; }

        #region Public Properties

        public Player Owner { get; set; }

        #endregion

        public override void Update(GameTime gameTime)
        {
            Tool = Owner.GetTool();
        }

        protected void DrawIndicator(SpriteBatch spriteBatch, GameTime gameTime, Color color)
        {
            // Draws the hint 200 pixels above Position, centred on it. Its alpha follows
            // |sin(3t)|, so it pulses about once per second.
            spriteBatch.Draw(_xButton, Position + new Vector2(-(_xButton.Width / 2), -300.0f / 1.5f), color * (float)System.Math.Abs(System.Math.Sin(gameTime.TotalGameTime.TotalSeconds * 3.0)));
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (Tool == null)
                return;
            // The target is fetched again on every draw.
            Item = Owner.ObjectIntersect(false, InteractionType.XInteract);
            string voxel;
            Color color;
            bool useX;
            if(Tool.InteractsWith(Item, out voxel, out color, out useX))
            {
                if(voxel != null) SetVoxelType(voxel);
                if(useX) 
                    DrawIndicator(spriteBatch, gameTime, color);
            }
            else color = Tool.GetReticleColor();

            Color = color;
        }

        protected virtual void SetVoxelType(string text)
        {
        }

    }
}
