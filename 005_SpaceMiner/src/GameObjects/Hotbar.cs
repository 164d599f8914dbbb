/*
 * Keeps the player's quick-select slots as an eight-slot storage plus a separate storage for bots,
 * with one selection index running across both. Indices below Size pick main slots and the rest
 * pick bots. Adding, removing or replacing the item at the selected index switches items that
 * implement ISwitchSelect on or off, so the selected item is told when it gains or loses the
 * selection. HotbarHud draws the two storages as separate blocks, highlights whichever holds the
 * selection and prints the selected item's name. Bots go into XML serialization under a child
 * element but are not written by Pack.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.IO;
using Prilerel.Screens;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens;
using SpaceMiner.InventoryDisplay;

namespace SpaceMiner.GameObjects
{
    public class Hotbar : Storage
    {
        /// <summary>
        /// Second storage holding only BotItems; its positions come after the main slots in
        /// CurrentIndex.
        /// </summary>
        public Storage Bots;

        public Hotbar()
            : this(1)
        {
            
        }

        protected Hotbar( int botSlots ) : base ( "Hotbar", 8 )
        {
            Bots = new Storage ("bots", botSlots);
        }

        public int  CurrentIndex { get; private set; }

        public bool HasBot
        {
            get { return Bots.Count > 0;  }
        }

        /// <summary>
        /// Counts the bots held, not the bot slots, so an empty bot slot is skipped when cycling.
        /// Example: Size 8 with one bot gives 9 positions, 0 to 8.
        /// </summary>
        protected int HotbarSize
        {
            get { return Size + Bots.Count;  }
        }

        public void Next()
        {
            // Wraps from the last position to 0. From 8 with one bot, 9 equals HotbarSize and the
            // index resets to 0.
            if ( ++ CurrentIndex == HotbarSize )
            {
                CurrentIndex = 0;
            }
        }

        public void Previous()
        {
            // Wraps from 0 to the last position, which is 8 when one bot is held.
            if ( -- CurrentIndex < 0  )
            {
                CurrentIndex = HotbarSize - 1;
            }
        }

        public BaseItem CurrentItem
        {
            get
            {
                // Positions from Size upward are bot positions: CurrentIndex 8 with Size 8 reads
                // bot 0.
                int storecount = CurrentIndex - Size;
                return storecount >= 0 ? Bots.ItemAt( storecount ) : ItemAt( CurrentIndex ) ;
            }
        }

        public override void SetOwner( Player player )
        {
          base.SetOwner( player );
          // Sets the owner on every item already held in both storages, not only on the hotbar
          // itself.
          SetOwner( this, player );
          SetOwner( Bots, player );
        }

        public BotItem GetBot( Guid botId ) 
        {
            foreach ( var item in Bots.Items )
            {
                BotItem bot = item as BotItem;
                if ( bot != null && bot.DeployId == botId )
                {
                    return bot;
                }
            }
            return null;
        }

        private void SetOwner( Storage storage, Player player )
        {
            for ( int i = 0; i < storage.Size; ++ i )
            {
                BaseItem item = storage.ItemAt( i );
                if ( item != null )
                {
                    item.SetOwner( player );
                }
            }
        }

        public override bool Add(BaseItem item)
        {
            // Bots go to the bot storage. Other items go to the main slots only when marked as
            // hotbar items, and null is refused.
            if (item is BotItem )
            {
                return Bots.Add( item );
            }
            return item != null && item.HotbarItem && base.Add(item);
        }

        public void Update( BaseItem item )
        {
            // Re-sends the select signal when the updated item sits in the selected slot.
            if ( IndexOf( item ) == CurrentIndex )
            {
                HandleSwitchSelect( item, true );
            }   
        }

        public override BaseItem Add( BaseItem item, int index )
        {
            BaseItem container = base.Add( item, index );
            // Replacing the selected slot switches off the item base.Add returned and switches on
            // the new one.
            if (index == CurrentIndex )
            {
                HandleSwitchSelect( container, false );
                HandleSwitchSelect( item, true );
            }
            return container;
        }

        public override bool Remove( BaseItem item )
        {
            // The index is read before removal, since afterwards the item is no longer in the
            // storage to be found.
            int index = IndexOf( item );
            // A miss in the main slots falls through to the bot storage.
            bool removed = base.Remove( item ) || Bots.Remove( item );
            if ( index == CurrentIndex )
            {
                HandleSwitchSelect( item, false );
            }
            return removed;
        }

        private void HandleSwitchSelect( BaseItem item, bool select )
        {
            ISwitchSelect switchSelect = item as ISwitchSelect;
            if ( switchSelect != null )
            {
                switchSelect.Switch( select );
            }
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            // Only the main slots are packed; the bot storage is not written here.
            ItemFactory.PackItems( buffer, StoreItems, 0 );
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            UnpackItems( buffer, 0 );
        }

        public override System.Xml.Linq.XElement Serialize( string elementName )
        {
            var element = base.Serialize( elementName );
            element.Add( Bots.Serialize( "botData" ) );
            return element;
        }

        public override void Deserialize( System.Xml.Linq.XElement element )
        {
            // The bot child is detached before base.Deserialize sees the element, and this removal
            // changes the caller's element.
            var botElem = element.Element( "botData" );
            if ( botElem != null )
            {
                botElem.Remove();
            }
            base.Deserialize( element );
            if ( botElem != null )
            {
                Bots.Deserialize( botElem );
            }
        }

    }

    /// <summary>
    /// Draws the hotbar: the main block, the bot block when any bot is held, the selection
    /// highlight on whichever block holds CurrentIndex, and the selected item's name in a box.
    /// </summary>
    public class HotbarHud : HudItem
    {
        private InventoryBlock    _hotbarInventory;
        private InventoryBlock    _hotbarBots;
        private readonly Hotbar   _hotbar;
        private SpriteFont _spriteFont;
        /// <summary>
        /// Fixed point the item name is centred on.
        /// </summary>
        private readonly Vector2  _itemDisplayPosition = new Vector2( 640, 700 );


        public HotbarHud( Hotbar hotbar )
        {
            _hotbar = hotbar;
            OffWhenFocusLost = true;
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager contentManager, SpriteFont font)
        {
            _spriteFont = font;

            InventoryItems itemDisplay = new InventoryItems( _spriteFont );

            _hotbarInventory = new InventoryBlock( null, _hotbar, itemDisplay )
            {
                Scale = 1.0f,
            };
            _hotbarInventory.Initialize( new Rectangle( 0, 0, 488, 40 ) );

            var bots = _hotbar.Bots;

            _hotbarBots = new InventoryBlock( null, bots, itemDisplay )
            {
                Scale = 1.0f,
            };
            // The bot block is 61 wide per bot slot, less 3; one slot gives 58.
            _hotbarBots.Initialize( new Rectangle( 0, 0, 61 * _hotbar.Bots.Size - 3, 40 ) );

            Width = _hotbarInventory.Bounds.Width;
            Height = _hotbarInventory.Bounds.Height;
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            int index = _hotbar.CurrentIndex - _hotbar.Size;
            var currentInventory = _hotbarInventory;
            // The selection belongs to exactly one block, and the other gets ScanIndex -1.
            if ( index < 0 )
            {
                _hotbarInventory.ScanIndex = _hotbar.CurrentIndex;
                _hotbarBots.ScanIndex = -1;
            }
            else
            {
                _hotbarInventory.ScanIndex = -1;
                _hotbarBots.ScanIndex = index;
                currentInventory = _hotbarBots;
            }
            _hotbarInventory.Draw(spriteBatch, _spriteFont, 1.0f, gameTime);
            if ( _hotbar.HasBot )
            {
                _hotbarBots.Draw( spriteBatch, _spriteFont, 1.0f, gameTime);
            }
            currentInventory.DrawSelected(spriteBatch, _spriteFont, 1.0f, gameTime);

            var item = _hotbar.CurrentItem;
            if ( item == null )
            {
                 return;
            }

            SpriteFont font = GameFonts.SmallFont;
            string       text     = item.Name;
            Vector2      textSize = font.MeasureString ( text );
            // Black box at 75% opacity, padded 5 pixels around the text. Example: a 100 by 20 name
            // gives a rectangle at 585, 685 sized 110 by 30.
            spriteBatch.Draw( PrilerelResources.Blank, new Rectangle( ( int ) ( _itemDisplayPosition.X - textSize.X / 2f - 5), 
                                                                     ( int ) ( _itemDisplayPosition.Y - textSize.Y / 2f - 5), 
                                                                            ( int ) textSize.X + 10, 
                                                                            ( int ) textSize.Y + 10), Color.Black * 0.75f );
            // An origin at half the text size centres the name on the display point.
            spriteBatch.DrawString( font, text, _itemDisplayPosition, HudColor, 0.0f, textSize / 2f, 1.0f, SpriteEffects.None, 0.0f );
        }

        public override Vector2 Position
        {
            get 
            {
                return base.Position;
            }

            set 
            {
                base.Position = value;

                // Both blocks are created in LoadContent, so Position must not be set before it
                // runs.
                _hotbarInventory.Bounds = new Rectangle( ( int ) value.X, 
                                                         ( int ) value.Y, 
                                                        _hotbarInventory.Bounds.Width, _hotbarInventory.Bounds.Height );

                // The bot block sits 540 pixels right of the main block and takes the main block's
                // height.
                _hotbarBots.Bounds = new Rectangle( ( int ) value.X + 540,
                                                    ( int ) value.Y,
                                                     _hotbarBots.Bounds.Width, _hotbarInventory.Bounds.Height );

            }
        }

    }
}
