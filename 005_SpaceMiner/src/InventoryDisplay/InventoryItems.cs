/*
 * Draws inventory items in the sprite-batch UI. Plain items get an icon from the item sheet.
 * Stacks and multi-amount items also get a red/green fill bar for NormalizedAmount and a
 * right-aligned count. Items with model icons are rendered as a 3D voxel cube instead. The static
 * Draw turns a screen point, depth and size into a scale-rotate-translate matrix for
 * EffectsHelper. The instance Draw ends the caller's SpriteBatch around that 3D render and begins
 * it again afterwards.
 */
using System.Text;
using SpaceMiner.EffectVoxMap;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.InventoryDisplay
{
    public class InventoryItems
    {
        private readonly SpriteFont _font;
        /// <summary>
        /// Read from ItemFactory.ItemSheet when the object is constructed, so a sheet assigned
        /// later is not picked up.
        /// </summary>
        private Texture2D _itemSheet = ItemFactory.ItemSheet;

        /// <summary>
        /// Reused buffer, cleared before each count is written, so drawing the amount builds no new
        /// string.
        /// </summary>
        private readonly StringBuilder text = new StringBuilder();
        /// <summary>
        /// A fixed 20° tilt about X, applied last in both the default pose and the spinning pose.
        /// </summary>
        private static readonly Matrix RotX = Matrix.CreateRotationX(MathHelper.ToRadians(20));
        /// <summary>
        /// Still pose used when no GameTime is given: 30° about Y, then the tilt.
        /// </summary>
        private static readonly Matrix DefaultRot = Matrix.CreateRotationY(MathHelper.ToRadians(30)) * RotX;
        public float Scale { get; set; }
        public CameraOrthoGraphic Camera { get; set; }

        public InventoryItems(SpriteFont font)
        {
            _font = font;
            Scale = 1;
            Camera = new CameraOrthoGraphic();
        }
        public static void Draw(Camera camera, BaseItem item, Point screenPoint, float depth, float scale)
        {
            Draw(camera, item, screenPoint, depth, scale, null);
        }
        public static void Draw(Camera camera, BaseItem item, Point screenPoint, float depth, float scale, GameTime gameTime)
        {
            Matrix rot;
            float rotation = 0;
            // Without GameTime the cube stays still and rotation 0 goes to the renderer. With it,
            // the angle grows by 2 radians per second of total game time.
            if (gameTime == null)
                rot = DefaultRot;
            else
            {
                rotation = (float)gameTime.TotalGameTime.TotalSeconds * 2;
                rot = GetRotation(scale, rotation);
            }
            // Converts a 1280x720 screen point with y down into coordinates centred on the screen
            // with y up, and moves back by half the size. For example, point (700,300) at scale 20
            // gives x = 700-640-10 = 50 and y = 360-300-10 = 50.
            var x = screenPoint.X - 640f - scale * .5f;
            var y = 360f - screenPoint.Y - scale * .5f;
            var z = depth;
            var matrix = Matrix.CreateScale(scale) * rot * Matrix.CreateTranslation(x, y, z);
            // Only VoxelStackItem produces a render here; any other item type draws nothing on
            // this path.
            var stack = item as VoxelStackItem;
            if (stack != null)
            {
                // The voxel codex's Translucent table, indexed by the voxel type byte, chooses
                // between the glass and the opaque cube renderer.
                if (Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.Translucent[(byte)stack.VoxType])
                    EffectsHelper.RenderVoxelCubeGlass((Prilerel.Camera)camera, matrix, (byte)stack.VoxType,rotation);
                else
                    EffectsHelper.RenderVoxelCube((Prilerel.Camera)camera, matrix, (byte)stack.VoxType, rotation);
            }
        }

        /// <summary>
        /// Scales by 1.2, then moves so that the scaled centre on X and Z sits at the origin. It
        /// spins about Y, moves back, and tilts. For scale 20 the centre is 20*1.2/2 = 12, so the
        /// cube turns about its own middle. The +1 in Y in both translations adds up to a lift of
        /// 2.
        /// </summary>
        private static Matrix GetRotation(float scale, float rotation)
        {
            const float uiScale = 1.2f;
            Matrix rot = Matrix.CreateScale(uiScale);
            float center = scale * uiScale / 2;
            rot *= Matrix.CreateTranslation(-center, 1, -center);
            rot *= Matrix.CreateRotationY(rotation);
            rot *= Matrix.CreateTranslation(center, 1, center);
            rot *= RotX;
            return rot;
        }

        public void Draw(SpriteBatch spriteBatch, BaseItem item, Rectangle dstRect,float transitionAlpha)
        {
            Draw(spriteBatch,item,dstRect,transitionAlpha,true);
        }
        public void Draw(SpriteBatch spriteBatch, BaseItem item, Rectangle dstRect, float transitionAlpha, bool offsetImage)
        {
            Draw(spriteBatch, item, dstRect, transitionAlpha, offsetImage, 100, null);
        }
        public void Draw(SpriteBatch spriteBatch, BaseItem item,
            Rectangle dstRect,float transitionAlpha, bool offsetImage,float depth, GameTime gameTime)
        {
            if (item == null)
                return;
            Color itemColor = Color.White * transitionAlpha;
            Rectangle srcRect = ItemFactory.GetBounds(item.DrawName);
            //Resize and draw the item.
            bool noBarRoom = dstRect.Width > srcRect.Width + 4;
            // A NormalizedAmount of -1 means the item has no fill bar.
            if (item.NormalizedAmount != -1 && !noBarRoom)
            {
                //Draw backing first
                Rectangle backingRect = new Rectangle(dstRect.Right - 8 -1, dstRect.Top + 1, 8, dstRect.Height - 2);
                spriteBatch.Draw(StaticResources.Blank, backingRect, null, Scale, Color.Red * transitionAlpha);
                // The red part stays on top, and green covers the rest. For example, height 30
                // with amount 0.25 gives red = (int)22.5 = 22, so green starts 22 px down and is 8
                // px tall.
                int red = (int) (backingRect.Height*(1 - item.NormalizedAmount));
                backingRect.Y += red;
                backingRect.Height -= red;
                spriteBatch.Draw(StaticResources.Blank, backingRect, null, Scale, Color.Green * transitionAlpha);
            }
            // A single item that is not a voxel stack is drawn without offset, model or count.
            if (item.Amount == 1 && !(item is VoxelStackItem))
            {
                spriteBatch.Draw(_itemSheet, dstRect, srcRect,  Scale, itemColor);
            }
            else
            {
                // Ratio of the slot to the icon plus 4 px padding. For example, a 40-px slot with
                // a 36-px icon gives 1.0. It enlarges the 3D cube and shrinks its depth value
                // accordingly.
                float iconScale = dstRect.Width / (float)(srcRect.Width + 4);
                Vector2 offset = new Vector2();
                if(offsetImage)
                {
                    offset = ItemFactory.GetOffset(item.DrawName);
                    // The rectangle moves against the sheet offset, and the same offset is added
                    // back to the text's X so the count stays in place.
                    dstRect.Offset(-(int)offset.X,-(int)offset.Y);
                }
                if(!item.HasModelIcon)
                {
                    spriteBatch.Draw(_itemSheet, dstRect, srcRect, Scale, itemColor);
                }
                else
                {
                    // The 3D render runs between End and Begin. Begin() with no arguments restarts
                    // the batch with default settings, not with whatever settings the caller began
                    // with.
                    spriteBatch.End();
                    Draw(Camera, item, new Point(dstRect.Center.X - (int)(2 * Scale), dstRect.Center.Y - (int)(2 * Scale )),
                        depth / iconScale, 22 * Scale * iconScale,gameTime);
                    spriteBatch.Begin();
                }

                // Wide slots show the icon without a count.
                if (noBarRoom) return;

                text.Length = 0;
                text.AppendNumber(item.Amount);
                Vector2 fontOffset = _font.MeasureString(text);

                // Right-aligned with 4 px of padding and centred vertically in the slot; the whole
                // position is then multiplied by Scale.
                Vector2 location = new Vector2(dstRect.Right - fontOffset.X + offset.X - 4,
                    dstRect.Y + (dstRect.Height - fontOffset.Y) / 2) * Scale;
                spriteBatch.DrawShadowString(_font, text, location, Scale, itemColor, transitionAlpha);
            }
        }

        /// <summary>
        /// Drops only this instance's reference to the sheet; the shared texture itself is not
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            _itemSheet = null;
        }
    }
}
