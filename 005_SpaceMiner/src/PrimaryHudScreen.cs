/*
 * Builds the main in-game HUD: the map, radiation readouts, clock, message box, vitals, warnings,
 * hot bar and subsystem displays, plus crosshairs that come and go. A CrosshairManager picks which
 * crosshairs apply to player one; the crosshairs item is added or removed only when the manager
 * reports a change, both at construction and before each base update. Update(gameTime, covered)
 * copies player and world values into the items, toggles a screen wiggle effect on high radiation,
 * and then runs the base update. ArrangeItems places items by their Location code or at fixed
 * pixel positions once content has loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.Screens;
using SpaceMiner.Screens.Hud;

namespace SpaceMiner
{
    public class PrimaryHudScreen : HudScreen
    {
        /// <summary>
        /// Keys for the item dictionary; the base class stores them by name, so renaming a member
        /// changes its key.
        /// </summary>
        enum HudItems
        {
            Map,
            LocalRadiation,
            IncomingRadiation,
            Vitals,
            CrossHairs,
            Warning,
            Hotbar,
            Clock,
            MessageBox,
            SubSystems,
            SubSytem
        }

        /// <summary>
        /// Location codes compared against HudItem.Location when ArrangeItems groups items into
        /// rows.
        /// </summary>
        const short Left = 1;
        const short Center = 2;
        const short Right = 3;

        private readonly CrosshairManager _crosshairManager;

        public PrimaryHudScreen(GameplayScreen screen)
            : base(screen.World)
        {
            Player p = Player.PlayerOne;
            Add(HudItems.Map, new MapItem(screen) { Location = Right });
            Add(HudItems.IncomingRadiation, new RadiationWave());
            Add(HudItems.LocalRadiation, new RadiationBar());
            Add(HudItems.Clock, new Clock());
            Add(HudItems.MessageBox, new HudMessageBox());
            Add(HudItems.Vitals, new VitalsItem { Location = Right });
            Add(HudItems.Warning, new HudWarning(p, screen.Viewport));
            Add(HudItems.Hotbar, new HotbarHud(Player.PlayerOne.HotItems));
            Add(HudItems.SubSytem, p.SubSystem);
            Add(HudItems.SubSystems, new SubSystemsItem(p.SubSystem));

            _crosshairManager = new CrosshairManager();
            _crosshairManager.Add(new PickCrosshairs());
            _crosshairManager.Add(new TargetCrosshairs());

            // Run here so the HUD has the right crosshairs before the first update.
            UpdateCrosshairs();
        }

        public override void LoadContent(ContentManager contentManager)
        {
            base.LoadContent(contentManager);
            _crosshairManager.LoadContent(contentManager, Font);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Syncing the crosshairs first means the base loop updates the current set of items.
            UpdateCrosshairs();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private void UpdateCrosshairs()
        {
            bool change;
            Crosshairs crosshairs = _crosshairManager.GetCrosshairs(Player.PlayerOne, out change);
            if (change)
            {
                // A null result means no crosshairs apply, so the item is dropped and is then
                // neither updated nor drawn.
                if (crosshairs != null)
                    Add(HudItems.CrossHairs, crosshairs);
                else
                    Remove(HudItems.CrossHairs);
            }
        }

        public override void Update(GameTime gameTime, bool covered)
        {
            Player p = Player.PlayerOne;
            // A direct cast, so this throws if the radiation bar is missing or of another type,
            // whereas vitals below uses a tolerant cast.
            var rad = (RadiationBar)Get(HudItems.LocalRadiation);
            rad.Value = p.RadLevel;
            if (p.RadLevel > 70f)
            {
                GameWorld.GAMEWORLD.doWigglePostProcess = true;
                // Noise grows linearly above the threshold: a radiation level of 90 gives (90 -
                // 70) / 2000 = 0.01.
                GameWorld.GAMEWORLD.noiseAmount = (p.RadLevel - 70f) / 2000;
            }
            else
            {
                GameWorld.GAMEWORLD.doWigglePostProcess = false;
            }

            var wave = (RadiationWave)Get(HudItems.IncomingRadiation);
            wave.Value = World.Radiation;


            var vitals = Get(HudItems.Vitals) as VitalsItem;
            if (vitals != null)
            {
                // Health is shown as a whole-number percentage of maximum hit points.
                vitals.Health = (int)((p.HitPoints / p.MaxHitPoints) * 100);
                vitals.Oxygen = (int)p.Oxygen;
                vitals.Battery = (int)p.BatteryLevel;
            }

            // Passes true for otherScreenHasFocus, so the base update always sees another screen
            // as focused here.
            Update(gameTime, true, covered);
        }

        protected override void ArrangeItems()
        {
            Rectangle viewBounds = ScreenManager.GraphicsDevice.Viewport.Bounds;
            // Negative inflation shrinks the rectangle by 80 on the left and right and by 20 on
            // the top and bottom, giving the margin all placements use.
            viewBounds.Inflate(-80, -20);
            Vector2 left = new Vector2(viewBounds.Left, viewBounds.Top);
            foreach (HudItem item in Items.Values.Where(x => x.Location == Left))
            {
                item.Position = left;
                // Left-located items form a row from the top-left corner with 9-pixel gaps.
                left.X += item.Width + 9;
            }

            HudItem vitals = Get(HudItems.Vitals);
            // Vitals sits 200 below the inset top, with its right edge 40 beyond the inset right
            // edge; the item must exist or this throws.
            vitals.Position = new Vector2(viewBounds.Right - vitals.Width + 40, viewBounds.Top + 200);

            List<HudItem> centered = Items.Values.Where(x => x.Location == Center).ToList();
            // Total row width excludes the trailing gap: items 100 and 50 wide give 109 + 59 - 9 =
            // 150.
            float width = centered.Sum(x => x.Width + 9) - 9;
            // Centres that width inside the inset bounds, so a 150-wide row in a 1120-wide area
            // starts 485 in from the left.
            Vector2 position = new Vector2(viewBounds.Left + (viewBounds.Width - width)/2, viewBounds.Y);
            foreach (HudItem item in centered)
            {
                item.Position = position;
                position.X += (item.Width + 9);
            }

            Get(HudItems.CrossHairs);
            // The hot bar and subsystems panel use fixed pixel positions that do not follow the
            // viewport size.
            Get(HudItems.Hotbar).Position = new Vector2(396, 630);

            HudItem subSystems = Get(HudItems.SubSystems);
            subSystems.Position = new Vector2(315, 590);
        }
    }
}
