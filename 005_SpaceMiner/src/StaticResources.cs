/*
 * Loads the game's shared menu, inventory, crafting, award and alien textures from a
 * ContentManager into static properties. It also installs the default dialog background and menu
 * manager, and triggers the static loads of BotEditButton and ParticleSystemManager. LoadContent
 * must run before any of these properties are read, because they hold null until then. It must
 * also run after PrilerelResources has loaded, because Blank is copied from there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.ParticleSystems;
using Prilerel.Network.Host;

namespace SpaceMiner
{
    /// <summary>
    /// Loads all game content for the entire game
    /// </summary>
    public static class StaticResources
    {

        #region NORRIRA

        #region FRAMES AND BUTTONS

        /// <summary>
        /// Every property has a private setter, so only LoadContent in this class assigns them.
        /// </summary>
        public static Texture2D ItemLightBackground { get; private set; }
        public static Texture2D ItemDarkBackground { get; private set; }
        public static Texture2D ItemSelect { get; private set; }
        public static Texture2D ItemScan { get; private set; }
        public static Texture2D ScrollBumpers { get; private set; }
        public static Texture2D Bumpers { get; private set; }
        #endregion

        #region INVENTORY
        public static Texture2D InventoryBackground { get; private set; }
        public static Texture2D InformationBackground { get; private set; }
        #endregion

        #region CRAFTING
        public static Texture2D CraftingBackground { get; private set; }
        public static Texture2D BotBackground { get; private set; }
        public static Texture2D CraftingGlow { get; private set; }
        public static Texture2D CraftingGlow2 { get; private set; }
        public static Texture2D CostBox { get; private set; }
        public static Texture2D NumberBox { get; private set; }
        #endregion

        #region MENU
        public static Texture2D MenuBackground { get; private set; }

        #endregion

        #region AWARDS
        public static Texture2D AwardBackplate { get; private set; }
        
        #endregion

        #region COMPUTER SCREEN
        public static Texture2D ComputerScreen { get; private set; }
        #endregion

        #region Dialogs And Banners
        public static Texture2D Dialog { get; private set; }
        #endregion

        #region AWARDS
        public static Texture2D GoldAward { get; private set; }
        public static Texture2D SilverAward { get; private set; }
        public static Texture2D BronzeAward { get; private set; }

        #endregion


        #endregion

        /// <summary>
        /// This is a second reference to the shared blank texture, set at the end of LoadContent.
        /// </summary>
        public static Texture2D Blank { get; private set; }

        /// <summary>
        /// The asset paths are relative to the ContentManager's root directory. ContentManager
        /// caches assets by name, so calling this again returns the same texture objects and does
        /// not load the files a second time.
        /// </summary>
        public static void LoadContent(ContentManager contentManager) {
            ItemLightBackground = contentManager.Load<Texture2D>(@"MenuTextures\Inventory\itemLight");
            ItemDarkBackground = contentManager.Load<Texture2D>(@"MenuTextures\Inventory\itemDark");
            ItemSelect = contentManager.Load<Texture2D>(@"MenuTextures\Inventory\itemSelect");
            // ItemScan is an alias for ItemSelect, so both properties refer to one texture object.
            ItemScan = ItemSelect;
            ScrollBumpers = contentManager.Load<Texture2D>(@"ButtonTextures\ltrt-scroll");
            Bumpers = contentManager.Load<Texture2D>(@"ButtonTextures\lbrb");
            InventoryBackground = contentManager.Load<Texture2D>(@"MenuTextures\Inventory\inventory");
            InformationBackground = contentManager.Load<Texture2D>(@"MenuTextures\Inventory\inventory-popup");
            CraftingBackground = contentManager.Load<Texture2D>(@"MenuTextures\Crafting\main-background");
            CraftingGlow = contentManager.Load<Texture2D>(@"MenuTextures\Crafting\highlight-column2b");
            CraftingGlow2 = contentManager.Load<Texture2D>(@"MenuTextures\Crafting\highlight-column1");
            NumberBox = contentManager.Load<Texture2D>(@"MenuTextures\Crafting\number-background");
            BotBackground = contentManager.Load<Texture2D>(@"BotScreen\Alien_Control_Panel");
            MenuBackground = contentManager.Load<Texture2D>(@"MenuTextures\Backgrounds\default");
            Dialog = contentManager.Load<Texture2D>(@"MenuTextures\Backgrounds\dialog");
            
            // The global look-and-feel hooks are replaced here, in the middle of the loads.
            // Screens that read them only see these values after LoadContent has run.
            LookAndFeel.DefaultDialog = new DefaultBackground();
            LookAndFeel.MenuManager = new XM_MenuManager();

            AwardBackplate = contentManager.Load<Texture2D>(@"MenuTextures\Backgrounds\award");
            ComputerScreen = contentManager.Load<Texture2D>(@"MenuTextures\Backgrounds\screen");
            GoldAward = contentManager.Load<Texture2D>(@"Awards\gold_plaque");
            SilverAward = contentManager.Load<Texture2D>(@"Awards\Silver_plaque");
            BronzeAward = contentManager.Load<Texture2D>(@"Awards\bronze_plaque");

            // The array is indexed by biome: 0 badlands, 1 craters, 2 plateaus, 3 sky islands.
            // Code that indexes it needs the same order.
            VenatorsByBiome = new Texture2D[4];
            VenatorsByBiome[0] = contentManager.Load<Texture2D>(@"Objects\Aliens\Alien1\alien-badlands");
            VenatorsByBiome[1] = contentManager.Load<Texture2D>(@"Objects\Aliens\Alien1\alien-craters");
            VenatorsByBiome[2] = contentManager.Load<Texture2D>(@"Objects\Aliens\Alien1\alien-plateaus");
            VenatorsByBiome[3] = contentManager.Load<Texture2D>(@"Objects\Aliens\Alien1\alien-skyislands");

            // These other types load their own static content through the same ContentManager.
            BotEditButton.Load(contentManager);
            ParticleSystemManager.StaticLoadContent(contentManager);
            // Takes the blank texture already loaded by PrilerelResources, so that loading must
            // come first.
            Blank = PrilerelResources.Blank;
        }

        /// <summary>
        /// Unlike the properties above, this is a public field, so any code can replace the array
        /// or its entries.
        /// </summary>
        public static Texture2D[] VenatorsByBiome;
    }
}
