using Prilerel;
using SpaceMiner;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Mobs;
using SpaceMiner.Networking.GameState;
using SpaceMiner.Screens.Hud;
using CaldeLix.WorldModel;
using ZalbeTo;
using Prilerel.Audio;
using SpaceMiner.Screens;
using Prilerel.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Prilerel.Primitive;

namespace SpaceMiner {
    public class NorriraGame : PrilerelGame {
        public NorriraGame() : base( "Norrira", "spaceminer") {
        }

        

        #region Base Sub-Class Overrides

       

        protected override void LoadResources() {
            //Initialize the game fonts
            GameFonts.Initialize<NorriRaFonts>(Content);

            //initialize the norrira assets
#if (IOS)
				GlobalHelpers.IsIOS = true;
#endif

            SkySphere.LoadContent(GraphicsDevice, Content);
            Aurora.LoadContent(GraphicsDevice, Content);
            Planet.LoadContent(GraphicsDevice, Content);
            GameModels.LoadContent(GraphicsDevice, Content);
            StaticResources.LoadContent(Content);
            ItemFactory.Initialize(Content);
            RecipeCodex.Initialize(Content);
            Norrira_TerrainSystem.LoadContent(this, Content, GraphicsDevice);

			// When the element stay has audio associated with it, have it add it for autostop
			AudioManager.AddStopScreenSound(SoundType.RotatedOxygen);
			AudioManager.AddStopScreenSound( SoundType.EquipWeapon );
			AudioManager.AddStopScreenSound( SoundType.ChargingButtonEyes );
			AudioManager.AddStopScreenSound( SoundType.DieButtonEyes );
			AudioManager.AddStopScreenSound( SoundType.GatherItem );
			AudioManager.AddStopScreenSound( SoundType.JetpackBLASTER );
			AudioManager.AddStopScreenSound( SoundType.JetpackSTUTTER );

            HudEffects.EffectsHelper = new HudEffects(this);

            NetworkGameState.Initialize();
        }

        public override void ResetGame() {
            GameWorld world = GameWorld.GAMEWORLD;
            if (world != null) world.StopWorld(false);
            base.ResetGame();
        }

        protected override void CleanupResources() {
            GlobalHelpers.SpawnHeight = 0;
            if (GameWorld.GAMEWORLD != null && GameWorld.GAMEWORLD.world != null) {
                GameWorld.GAMEWORLD._bots.StopSound();
                GameWorld.GAMEWORLD.StopWorld(true);
                GameWorld.GAMEWORLD.world = null;
                GameWorld.GAMEWORLD = null;
            }
            GameWorld.GAMEWORLD = null;

            LifeManager.StopLifeSystem();
            BulletSystem.Flush();
            NetworkGameState.NETWORKGameState.Reset();
        }

        #endregion
    }
}
