using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SpaceMiner.GameObjects;
using Prilerel.Screens;
using Prilerel;

namespace SpaceMiner.Screens.Inventory
{
    /// <summary>
    /// The information screen displays, well, info. About whatever item is currently selected.
    /// </summary>
    /// <remarks>
    /// The information screen has a position, which is the top left of the background texture it draws to the screen.
    /// All elements are placed inside the background with 20 pixels of buffer between each.
    /// 
    /// Information Hierachy:
    /// -----Background-----
    /// [           20px
    /// [ [--]  [--Info--]
    /// [ [144] [__144___]
    /// [   20px
    /// [--Description--]
    /// [__304___________]
    /// [   20px
    /// </remarks>
    public class InformationScreen
    {
        //spacing between pieces
        private const int Gap = 20;

        //draw color
        public Color DrawColor { get; set; }

        //top-left position of background (x padding)
        public Vector2 Position { get; set; }

        //if the screen is active
        public bool Visible { get; set; }

        /// <summary>
        /// Null clears the text and the item box. Any other value rewraps both texts, so this
        /// setter needs LoadContent to have run first to set the bounds it wraps against.
        /// </summary>
        private BaseItem _item;
        public BaseItem Item
        {
            get { return _item; }
            set
            {
                _item = value;
                //null, clear out ui
                if (value == null)
                {
                    _description = null;
                    _information = null;
                    _itemBox.Item = null;
                    return;
                }
                //update info
                _description = WordWrapper.WrapText(_descriptionFont, ItemFactory.GetDescription(_item.Name), _descriptionBounds.Width);
                _information = WordWrapper.WrapText(_font, value.GetInformation(true), _infoBounds.Width);
                // The height of the info block includes one trailing Gap, so the description
                // starts a full gap below the last info line.
                _infoSize = _font.MeasureString(_information).Y + Gap;

                // The description starts at whichever is lower, its fixed slot under the 144px box
                // or the end of a long info block. For example, with Position.Y 0 the slot is at
                // 184, and an info block at 20 with a 200 height pushes it to 220.
                int yPos = (int)System.Math.Max(_descriptionBounds.Y, (_infoBounds.Y + _infoSize));

                _descriptionPosition = new Vector2(Position.X + Gap, yPos);
                _itemBox.Item = Item;
            }
        }

        //content, game info
        private float _scale = GlobalHelpers.GameScale;
        private readonly SpriteFont _font = GameFonts.SmallFont;
        private readonly SpriteFont _descriptionFont = GameFonts.SmallFont;
        private Texture2D _background;

        //items
        private ItemBox _itemBox;

        //item info
        private string _information;
        private Rectangle _infoBounds;
        private Vector2 _infomationPosition;
        private float _infoSize;

        //item desc
        private string _description;
        private Rectangle _descriptionBounds;
        private Vector2 _descriptionPosition;

        public InformationScreen()
        {
            DrawColor = Color.White;
        }

        public void LoadContent(ContentManager contentManager)
        {
            //load textures
            _background = StaticResources.InformationBackground;
            // All layout uses Position as it is now, so setting Position after LoadContent doesn't
            // move the boxes.
            int yPos = (int)Position.Y + Gap;

            const int boxSize = 144;
            Rectangle itemBounds = new Rectangle((int)Position.X + Gap, yPos, boxSize, boxSize);
            // The background width minus the box and three gaps (left edge, between, right edge).
            // A 352px background gives 352 - 144 - 60 = 148.
            int infoWidth = _background.Width - boxSize - (Gap * 3);
            _infoBounds = new Rectangle(itemBounds.Right + Gap, yPos, infoWidth, boxSize);
            _itemBox = new ItemBox(_scale) { Bounds = itemBounds };

            _infomationPosition = new Vector2(_infoBounds.X, _infoBounds.Y);

            yPos += boxSize + Gap;
            // The description is the full inner width and five gaps (100px) high. The height only
            // acts as a nominal slot, since the text is drawn at _descriptionPosition.
            _descriptionBounds = new Rectangle((int)Position.X + Gap, yPos, _background.Width - Gap * 2, Gap * 5);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The background position is scaled, but the inner elements are placed unscaled in
            // LoadContent.
            spriteBatch.Draw(_background, Position * _scale, _scale, DrawColor);
            if (Item == null) return;
            _itemBox.Draw(spriteBatch, 1f, gameTime);
            spriteBatch.DrawString(_font, _information, _infomationPosition, _scale, DrawColor);
            spriteBatch.DrawString(_descriptionFont, _description, _descriptionPosition, _scale, DrawColor);
        }
    }
}
