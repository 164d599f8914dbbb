/*
 * Builds the in-game HUD for player one, keeps its items filled with live player and world values,
 * and lays them out on screen. The constructor registers every item under a HudItems key and
 * creates a CrosshairManager, which swaps the crosshair item in or out on each update. The
 * two-argument Update copies radiation, vitals and world radiation into their items, switches the
 * world's wiggle post-process, then runs the three-argument Update, which refreshes crosshairs
 * before the base update. ArrangeItems places items by their Location group or at fixed spots, and
 * DrawTexture hides focus-sensitive items while the screen is covered.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.Screens.Hud;

namespace SpaceMiner
{
    public class MinimalHudScreen : HudScreen
	{
		#region Fields

		/// <summary>
		/// Chooses which crosshair item occupies the HudItems.CrossHairs slot; its crosshairs get
		/// the screen font only in LoadContent.
		/// </summary>
		readonly CrosshairManager _crosshairManager;

		/// <summary>
		/// Compared against each item's Location in ArrangeItems; items marked Right are not placed
		/// by its loops, and among them only Vitals is positioned there.
		/// </summary>
		private const short Left = 1;
		private const short Center = 2;
		private const short Right = 3;

		/// <summary>
		/// Keys for Add, Get and Remove on the base screen; SubSytem and SubSystems are separate
		/// keys used for two different items.
		/// </summary>
		private enum HudItems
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

		#endregion

		#region Constructor and Deconstructor

		public MinimalHudScreen(GameplayScreen screen) : base(screen.World)
		{
			var player = Player.PlayerOne;

			Add(HudItems.Map, new MapItem(screen) { Location = Right });
			Add(HudItems.IncomingRadiation, new MinimalRadiationWave());
		    Add(HudItems.LocalRadiation, new MinimalRadiationBar());
		    Add(HudItems.Clock, new Screens.Hud.Clock());
		    Add(HudItems.MessageBox, new HudMessageBox());
		    Add(HudItems.Vitals, new MinimalVitalItem { Location = Right });
            Add(HudItems.Warning, new HudWarning(player, screen.Viewport));
            Add(HudItems.Hotbar, new HotbarHud(player.HotItems));
            // The player's SubSystem object is registered as a HUD item itself, and the next line
            // also wraps it in a SubSystemsItem under a different key.
            Add(HudItems.SubSytem, player.SubSystem);
		    Add(HudItems.SubSystems, new SubSystemsItem(player.SubSystem));

		    _crosshairManager = new CrosshairManager();
		    _crosshairManager.Add(new PickCrosshairs());
		    _crosshairManager.Add(new TargetCrosshairs());

		    // Run once here so the crosshair slot can be set before the first Update.
		    UpdateCrosshairs();
		}

		#endregion

		#region Methods

		public override void LoadContent(ContentManager contentManager)
		{
			base.LoadContent(contentManager);
		    _crosshairManager.LoadContent(contentManager, Font);
		}

		#region Virtual Methods

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
		    // Crosshairs are refreshed before base.Update runs, so the base update sees the
		    // current crosshair item.
		    UpdateCrosshairs();

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		private void UpdateCrosshairs()
		{
		    bool hidden;
		    var crosshairs = _crosshairManager.GetCrosshairs(Player.PlayerOne, out hidden);
		    // The slot changes only when the manager reports hidden: a returned crosshair is added
		    // under CrossHairs and a null one removes it; when hidden is false the slot is left
		    // untouched.
		    if (hidden)
		    {
		        if (crosshairs != null)
		        {
		            Add(HudItems.CrossHairs, crosshairs);
		        }
		        else
		        {
		            Remove(HudItems.CrossHairs);
		        }
		    }
		}

		protected override void ArrangeItems()
		{
			var viewport = ScreenManager.GraphicsDevice.Viewport.Bounds;
			// Shrinks the bounds by 80 px on each side and 20 px top and bottom; a 1280x720
			// viewport becomes left 80, top 20, width 1120, height 680.
			viewport.Inflate(-80, -20);

			var itemPos = new Vector2(viewport.Left, viewport.Top);
			foreach (var item in Items.Values.Where(x => x.Location == Left))
			{
				item.Position = itemPos;
				itemPos.X += item.Width + HudItem.ItemSpacing;
			}


			var vitals = Get(HudItems.Vitals);
			vitals.Position = new Vector2(viewport.Right - vitals.Width + 40, viewport.Top + 200);

			var center = Items.Values.Where(x => x.Location == Center).ToList();
			// Total width of the centre group is every width plus one spacing per item, minus the
			// trailing spacing, so n items get n-1 gaps; the group then starts at left + (width -
			// w) / 2.
			float w = center.Sum(x => x.Width + HudItem.ItemSpacing) - HudItem.ItemSpacing;
			itemPos = new Vector2(viewport.Left + (viewport.Width - w) / 2f, viewport.Y);
			foreach (var item in center)
			{
				item.Position = itemPos;
				itemPos.X += item.Width + HudItem.ItemSpacing;
			}

			var chair = Get(HudItems.CrossHairs);

		    var hotbar = Get(HudItems.Hotbar);
		    // Centres a 488-wide hotbar on a 1280-wide screen: x = (1280 - 488) / 2 = 396, at y
		    // 630.
		    hotbar.Position = new Vector2((1280 - 488) / 2, 630);

		    var subSys = Get(HudItems.SubSystems);
            // Same centring for a 650-wide item: x = 315, at y 590, just above the hotbar.
            subSys.Position = new Vector2((1280 - 650) / 2, 590);
		}

		public override void Update(GameTime gameTime, bool covered)
		{
			var player = Player.PlayerOne;

			var radiation = Get(HudItems.LocalRadiation);
			radiation.Value = player.RadLevel;

			// Above 70 the post-process is on and its noise grows with the amount over 70, divided
			// by 2000; at 70 or below it is switched off and noiseAmount keeps its last value.
			if (player.RadLevel > 70)
			{
			    GameWorld.GAMEWORLD.doWigglePostProcess = true;
			    GameWorld.GAMEWORLD.noiseAmount = (player.RadLevel - 70) / 2000;
			}
			else
			{
			    GameWorld.GAMEWORLD.doWigglePostProcess = false;
			}

			var radWave = Get(HudItems.IncomingRadiation);
			radWave.Value = World.Radiation;

			// Vitals is only filled when the stored item is a VitalsItem; otherwise the cast gives
			// null and the block is skipped.
			var vitals = Get(HudItems.Vitals) as VitalsItem;
			if (vitals != null)
			{
				vitals.Health = (int)(player.HitPoints / player.MaxHitPoints * 100);
				vitals.Oxygen = (int)player.Oxygen;
				vitals.Battery = (int)player.BatteryLevel;
			}

			// Hands over to the three-argument Update with otherScreenHasFocus set to true.
			Update(gameTime, true, covered);
		}

		public override void DrawTexture(GameTime gameTime, SpriteBatch spriteBatch, bool coveredByOtherScreen)
		{
			foreach (var item in Items.Values)
			{
				// While covered, items with OffWhenFocusLost set (HudMessageBox sets it) are
				// skipped; all others still draw.
				if (coveredByOtherScreen == false || item.OffWhenFocusLost == false)
				{
					item.Draw(spriteBatch, gameTime);
				}
			}
		}

		#endregion

		#endregion
	}
}
