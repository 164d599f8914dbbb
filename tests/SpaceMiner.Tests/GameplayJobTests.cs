/*
 * Builds one new world through the New Game menu, with a fixed seed and in a fresh HOME, and runs
 * the shared game frame by frame until the gameplay screen is up. Every test of the class then
 * acts on that same world and on Player.PlayerOne. So gear, position, trial mode, the time factor
 * and open screens that a test changes are put back at its end or in a finally block, for the
 * tests after it. Helpers aim the camera straight down at a ground voxel, count what the player
 * carries, step the hotbar and the suit's subsystems, and feed keys to the player as a press
 * followed by a release.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.Screens.Menu;
using Prilerel.TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.IO;
using SpaceMiner.Statistics;
using Xunit;
using VoxelType = ZalbeTo.VoxelType;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// A new world as a player starts it (New Game, Start), run frame by frame in the shared game until
    /// the gameplay screen is up; the world is stopped after the class.
    /// </summary>
    public class NewWorldFixture : IDisposable
    {
        public readonly NorriraGame Game;
        /// <summary>
        /// The temporary HOME of this world; the save tests build their expected file paths under
        /// it.
        /// </summary>
        public readonly string Home;

        public NewWorldFixture(GameFixture game)
        {
            Game = game.Game;
            // HOME is replaced before StorageContainerIO.Initialize and before the world is
            // started, so the saves the tests look for are written under Home.
            Home = Directory.CreateTempSubdirectory("home").FullName;
            Environment.SetEnvironmentVariable("HOME", Home);
            StorageContainerIO.Initialize("Norrira");
            // The voxel properties as the game loads them (other tests put their own in place).
            XM_TerrainSystem.Norrira_TerrainSystem.LoadContent(Game, Game.Content, Game.GraphicsDevice);
            var menu = new NewGameMenu();
            GlobalHelpers.screenManager.AddScreen(menu, PlayerIndex.One);
            // The seed ItemJobTests' world has, as a player enters it: no nest of its terrain near the start.
            typeof(NewGameMenu).GetMethod("SetWorldSeed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { "91179" });
            menu.HandleClick(new Button(null, "Start"));
            // The wait is wall-clock time, up to 120 s; the ten frames after it run once the
            // gameplay screen is already in the list.
            Until(() => GlobalHelpers.screenManager.GetScreens().OfType<GameplayScreen>().Any(), 120);
            Frames(10);
        }

        /// <summary>
        /// Runs the frames back to back with no pause; a count of zero or less runs none.
        /// </summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// done is checked before each frame, with a 5 ms sleep between frames. The deadline is
        /// real time, not game time. The closing Assert checks done once more, so a condition first
        /// met on the last frame passes, and a timeout fails the test instead of returning quietly.
        /// </summary>
        public void Until(Func<bool> done, int seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < until)
            {
                Game.RunOneFrame();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>Quit's end, as ItemJobTests': the game resets to the main menu and drops the world.</summary>
        public void Dispose()
        {
            Game.ResetGame();
            Game.RunOneFrame();
        }
    }

    /// <summary>
    /// NewWorldFixture's constructor takes the GameFixture, which xUnit supplies as this
    /// collection's shared fixture.
    /// </summary>
    [Collection("Home")]
    public class GameplayJobTests : IClassFixture<NewWorldFixture>
    {
        readonly NewWorldFixture _world;

        public GameplayJobTests(NewWorldFixture world)
        {
            _world = world;
        }

        static Player Me { get { return Player.PlayerOne; } }

        /// <summary>
        /// The same GameTime is reused for every call: 10 minutes of total time and 16 ms elapsed,
        /// so the total never advances between calls.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.FromMinutes(10), TimeSpan.FromMilliseconds(16));

        /// <summary>The eye two voxels above a ground voxel next to the player, looking straight down at it.</summary>
        static Vector3i AimDownAtGround(int dx, int dz)
        {
            Vector3 p = Me.Position;
            int x = (int)Math.Floor(p.X) + dx, z = (int)Math.Floor(p.Z) + dz, y = 127;
            // Scans down from y = 127, so y ends on the highest solid voxel of the column at or
            // below that height.
            while (GameWorld.GAMEWORLD.world.VoxelAt(x, y, z) == 0)
                y--;
            Camera camera = Me.PlayerController.Camera;
            // A pitch of minus a quarter turn looks straight down.
            camera.UpDownRotation = -MathHelper.PiOver2;
            // The eye is at the middle of the column, 1.6 above the voxel's top face; a ground
            // voxel at y = 60 puts the eye at 62.6.
            camera.Update(new Vector3(x + 0.5f, y + 2.6f, z + 0.5f), Vector3.Down, Vector3.Forward);
            return new Vector3i(x, y, z);
        }

        static int Carried(string name)
        {
            // Sums the stacks of that name over both the hotbar and the backpack; null entries are
            // empty slots, and the result is 0 if none match.
            return Me.HotItems.Items.Concat(Me.PersonalStore.Items).Where(i => i != null && i.Name == name).Sum(i => i.Amount);
        }

        static void Select(string name)
        {
            // Steps at most nine times and stops as soon as the current item has that name; the
            // Assert fails the test if the name never came up.
            for (int i = 0; i < 9 && (Me.HotItems.CurrentItem == null || Me.HotItems.CurrentItem.Name != name); i++)
                Me.HotItems.Next();
            Assert.Equal(name, Me.HotItems.CurrentItem.Name);
        }

        [Fact]
        public void APlayerDroppedAboveTheGroundLandsOnItAndSpaceJumpsHimOffIt()
        {
            // Position is read only once the respawn height is set, so ground is where the player
            // stands.
            _world.Until(() => Me.PlayerController.RespawnHeightSet, 30);
            Vector3 ground = Me.Position;
            float hp = Me.HitPoints;
            Me.PlayerController.SetPosition(ground + new Vector3(0, 3, 0));
            _world.Frames(60);
            // Compared to one decimal place: after 60 frames the player is back at the ground's
            // height, and the 3-unit fall cost no hit points.
            Assert.Equal(ground.Y, Me.Position.Y, 1);
            Assert.Equal(hp, Me.HitPoints);

            Press(Keys.Space);
            float top = 0;
            // The highest Y over 30 frames is kept, since a single sample could miss the top of
            // the jump.
            for (int i = 0; i < 30; i++)
            {
                _world.Frames(1);
                top = Math.Max(top, Me.Position.Y);
            }
            Assert.True(top > ground.Y + 1);
        }

        [Fact]
        public void ThePickMinesTheAimedVoxelIntoTheInventoryButNotBedrock()
        {
            // The starter kit's tool is cast to BasicMinerTool; the cast throws if it is any other
            // type.
            var pick = (SpaceMiner.GameObjects.Items.BasicMinerTool)Me.GetEquipedItem(GearType.Tool);
            Vector3i target = AimDownAtGround(2, 0);
            var type = (VoxelType)GameWorld.GAMEWORLD.world.VoxelAt(target);
            string name = ItemFactory.GetName(type);
            int before = Carried(name);
            float battery = Me.BatteryLevel;
            pick.Targeted(16);
            // Digging repeats, up to 500 calls, until the aimed voxel is air.
            for (int i = 0; i < 500 && GameWorld.GAMEWORLD.world.VoxelAt(target) != 0; i++)
                pick.Dig(16, PressState.Pressed);
            Assert.Equal(0, GameWorld.GAMEWORLD.world.VoxelAt(target));
            Assert.Equal(before + 1, Carried(name));
            Assert.True(Me.BatteryLevel < battery);

            Vector3i rock = AimDownAtGround(-2, 0);
            // The SetVoxel command only takes effect in the world once FinalizeCommands runs.
            GameWorld.GAMEWORLD.world.SetVoxel(SetVoxelCommand.AllocateCommand(rock, (byte)VoxelType.BEDROCK));
            SetVoxelCommand.FinalizeCommands();
            pick.Targeted(16);
            // No stop condition here: all 500 calls are made, and the voxel must still be bedrock
            // afterwards.
            for (int i = 0; i < 500; i++)
                pick.Dig(16, PressState.Pressed);
            Assert.Equal((byte)VoxelType.BEDROCK, GameWorld.GAMEWORLD.world.VoxelAt(rock));
        }

        [Fact]
        public void KAndJSelectTheNextAndPreviousHotbarSlot()
        {
            var input = new InputState();
            int slot = Me.HotItems.CurrentIndex;
            input.Update(Frame, new KeyboardState(Keys.K), new MouseState());
            Me.HandleInput(Frame, input, PlayerIndex.One);
            Assert.NotEqual(slot, Me.HotItems.CurrentIndex);
            input.Update(Frame, new KeyboardState(Keys.J), new MouseState());
            Me.HandleInput(Frame, input, PlayerIndex.One);
            // The test only checks that K moves away from the slot and J returns to it, so it
            // holds for any hotbar of two or more slots.
            Assert.Equal(slot, Me.HotItems.CurrentIndex);
        }

        /// <summary>
        /// Shared by the helpers; Press always leaves it with no key down, so the next press is
        /// seen as a new one.
        /// </summary>
        static readonly InputState Input = new InputState();

        /// <summary>
        /// One full press and release: key down and HandleInput, then all keys up and HandleInput
        /// again, both at the same Frame time.
        /// </summary>
        static void Press(Keys key)
        {
            Input.Update(Frame, new KeyboardState(key), new MouseState());
            Me.HandleInput(Frame, Input, PlayerIndex.One);
            Input.Update(Frame, new KeyboardState(), new MouseState());
            Me.HandleInput(Frame, Input, PlayerIndex.One);
        }

        /// <summary>Wears the gear, then Down browses the suit's subsystems to it and Enter selects it.</summary>
        static void Select<T>(string gear) where T : Gear => Select<T>((Gear)ItemFactory.GetItem(gear));

        static void Select<T>(Gear gear) where T : Gear
        {
            // UpdateItems after Equip rebuilds the subsystem list so that it includes the new
            // gear.
            Me.Equip(gear, false);
            Me.SubSystem.UpdateItems();
            bool selected = false;
            // GetItem returns the subsystem under the cursor and whether it is selected. A
            // selected entry of another type is unselected with Enter; otherwise Down moves the
            // cursor on. At most nine steps are taken.
            for (int i = 0; i < 9 && !(Me.SubSystem.GetItem(out selected) is T); i++)
                Press(selected ? Keys.Enter : Keys.Down);
            // The loop leaves the cursor on a T; Enter selects it unless it is already selected.
            if (!selected)
                Press(Keys.Enter);
        }

        [Fact]
        public void WithNoGearThatHasASubsystemEnterAndUpSelectNothing()
        {
            // Only gear that has an interaction is taken off, and the finally block puts it back
            // so later tests still have their subsystems.
            var worn = Me.GetEquipment().Where(g => g.HasInteraction).ToList();
            worn.ForEach(g => Me.Unequip(g));
            Me.SubSystem.UpdateItems();
            try
            {
                Press(Keys.Enter);
                Press(Keys.Up);
                Assert.Null(Me.SubSystem.GetItem(out bool selected));
                Assert.False(selected);
            }
            finally
            {
                worn.ForEach(g => Me.Equip(g, false));
                Me.SubSystem.UpdateItems();
            }
        }

        [Fact]
        public void WithTheGravityBootsTheUpArrowMakesTheWallAheadTheFloor()
        {
            // A respawn kit has other boots.
            Select<SpaceMiner.GameObjects.Items.GravityBoots>(ItemNames.GravityBoots1);
            // Rotation is set to 0 so that PersonalForward, read next, is the direction Up acts
            // on.
            Me.PlayerController.Camera.RightLeftRotation = 0;
            Vector3 ahead = Me.PlayerController.PersonalForward;
            Press(Keys.Up);
            Assert.Equal(ahead, Me.PlayerController.PersonalDown);
            Press(Keys.Enter);
            // Normal gravity is restored so later tests walk on the real floor again.
            Me.ApplyGravity(GravityShift.Normal);
            Assert.Equal(Vector3.Down, Me.PlayerController.PersonalDown);
        }

        [Fact]
        public void WithTheHelmetRightAndLeftZoomTheMinimapAndUpTheViewThroughBinoculars()
        {
            Select<SpaceMiner.GameObjects.Items.Helmet>(DefaultItems.Helmet);
            Camera camera = Me.PlayerController.Camera;
            // M22 of a perspective projection is the cotangent of half the vertical field of view,
            // so a larger value means a narrower view; a 45° view gives about 2.41.
            float view = camera.projectionMatrix.M22;
            int map = Me.PlayerController.MiniMapSize;
            Press(Keys.Right);
            Assert.True(Me.PlayerController.MiniMapSize < map);
            Press(Keys.Left);
            // Two Lefts after one Right leave the minimap wider than it was at the start.
            Press(Keys.Left);
            int wider = Me.PlayerController.MiniMapSize;
            Assert.True(wider > map);

            Press(Keys.Up);
            Func<bool> binoculars = () => GlobalHelpers.screenManager.GetScreens().OfType<SpaceMiner.Screens.Binoculars>().Any();
            Assert.True(binoculars());
            Assert.True(camera.projectionMatrix.M22 > view); // a narrower view
            // While the view is zoomed the arrows leave the minimap alone.
            Press(Keys.Right);
            Assert.Equal(wider, Me.PlayerController.MiniMapSize);
            // Unselected, the helmet drops the zoom and the binoculars.
            Press(Keys.Enter);
            Assert.Equal(view, camera.projectionMatrix.M22);
            _world.Until(() => !binoculars(), 10);
            // The minimap size is restored for later tests.
            Me.PlayerController.MiniMapSize = map;

            // A helmet that allows no zoom refuses Up and opens no binoculars.
            var noZoom = new SpaceMiner.GameObjects.Items.Helmet("No Zoom", 0, 0, 0, SpaceMiner.GameObjects.Items.Helmet.HelmColor.MetalHallide, 12, 1);
            // The helmet is initialized before it is selected, as built here rather than taken
            // from ItemFactory.
            noZoom.Initialize();
            Select<SpaceMiner.GameObjects.Items.Helmet>(noZoom);
            Press(Keys.Up);
            Press(Keys.Down);
            _world.Frames(10);
            Assert.False(binoculars());
            // Puts the default helmet back on.
            Me.Equip((Gear)ItemFactory.GetItem(DefaultItems.Helmet), false);
        }

        [Fact]
        public void TildeHidesAndShowsTheHudAndEscapePausesTheGame()
        {
            // Single also asserts that exactly one gameplay screen is open.
            var screen = GlobalHelpers.screenManager.GetScreens().OfType<GameplayScreen>().Single();
            foreach (bool shown in new[] { false, true })
            {
                // The first tilde hides the HUD and the second shows it again. The release after
                // each press lets the next one count as a new press.
                Input.Update(Frame, new KeyboardState(Keys.OemTilde), new MouseState());
                screen.HandleInput(Frame, Input);
                Input.Update(Frame, new KeyboardState(), new MouseState());
                Assert.Equal(shown, screen.ShowHud);
            }
            Input.Update(Frame, new KeyboardState(Keys.Escape), new MouseState());
            screen.HandleInput(Frame, Input);
            Input.Update(Frame, new KeyboardState(), new MouseState());
            // Escape opened the pause menu; it is closed and frames are run so that later tests
            // find the gameplay screen on top.
            GlobalHelpers.screenManager.GetScreens().OfType<PauseMenu>().Single().ExitScreen();
            _world.Frames(10);
        }

        [Fact]
        public void AJetpackSuitLiftsThePlayerWhileLeftShiftIsHeldAndBurnsAir()
        {
            Select<SpaceMiner.GameObjects.Items.BodyArmor>("Prospector Mk. II");
            Vector3 start = Me.Position;
            float air = Me.GetHoursOfAir();
            for (int i = 0; i < 60; i++)
            {
                // Each of the 60 frames holds LeftShift and updates the controller directly,
                // without running the whole game.
                Input.Update(Frame, new KeyboardState(Keys.LeftShift), new MouseState());
                Me.HandleInput(Frame, Input, PlayerIndex.One);
                Me.PlayerController.Update(Frame);
            }
            Input.Update(Frame, new KeyboardState(), new MouseState());
            Assert.True(Me.Position.Y > start.Y + 1);
            Assert.True(Me.GetHoursOfAir() < air);
            // Returns the player to where he started.
            Me.PlayerController.SetPosition(start, true);
        }

        [Fact]
        public void ABlockFromTheHotbarIsPlacedWhereAimedAndLeavesTheHotbar()
        {
            var pick = (SpaceMiner.GameObjects.Items.BasicMinerTool)Me.GetEquipedItem(GearType.Tool);
            var item = ItemFactory.GetItem(VoxelType.GLASS);
            Assert.True(Me.HotItems.Add(item));
            Select(item.Name);
            int before = Carried(item.Name);
            // Aims at a ground voxel two cells south; the block goes into the air cell on its top
            // face, the face the downward eye sees.
            Vector3i ground = AimDownAtGround(0, 2);
            pick.Targeted(16);
            Me.ActivateItem(Frame, 16, false, PressState.JustBeenPressed);
            Assert.Equal((byte)VoxelType.GLASS, GameWorld.GAMEWORLD.world.VoxelAt(ground.X, ground.Y + 1, ground.Z));
            Assert.Equal(before - 1, Carried(item.Name));
        }

        [Fact]
        public void DayFollowsTheClockWhileAirRunsDownAndTheSunRaisesRadiation()
        {
            GameWorld world = GameWorld.GAMEWORLD;
            // Date gives midnight of the same day, when the light level must be the moon's
            // intensity.
            world.gameplayTime = world.gameplayTime.Date;
            _world.Frames(1);
            Assert.Equal(world.MOONINTENSITY, world.DayLightLevel());
            world.gameplayTime = world.gameplayTime.Date.AddHours(12);
            float air = Me.GetHoursOfAir(), rad = Me.RadLevel;
            // Thirty frames at noon: full daylight, air used up and radiation gained.
            _world.Frames(30);
            Assert.Equal(1, world.DayLightLevel());
            Assert.True(Me.GetHoursOfAir() < air);
            Assert.True(Me.RadLevel > rad);
        }

        [Fact]
        public void AtZeroHealthTheDeathScreenRespawnsThePlayerWithThePistol()
        {
            Me.Respawn();
            // The wait needs both the death screen and the player's hit points back above zero.
            _world.Until(() => GlobalHelpers.screenManager.GetScreens().OfType<DeathScreen>().Any() && Me.HitPoints > 0, 30);
            Assert.Equal(Me.MaxHitPoints, Me.HitPoints);
            Assert.Equal(0, Me.RadLevel);
            Assert.Equal(1, Carried("SRS Service Pistol"));
            // The respawn is reset and the death screen closed, so later tests play on in the
            // world.
            GameWorld.ResetRespawn();
            GlobalHelpers.screenManager.GetScreens().OfType<DeathScreen>().Single().ExitScreen();
            _world.Frames(10);
        }

        [Fact]
        public void SavingWritesNothingInTrialAndWritesTheWorldThatLoadsBackWhenPaid()
        {
            string world = GameWorld.GAMEWORLD.WorldName;
            // The path follows the storage device's layout: SavedGames/<title>/<display
            // name>/AllPlayers, with title and display name both Norrira, then the world's folder.
            string folder = Path.Combine(_world.Home, "SavedGames", "Norrira", "Norrira", "AllPlayers", world);
            Directory.Delete(folder, true);
            // This first save runs in trial mode, the state the finally block restores, and must
            // write no WorldInfo.xm.
            GameWorld.GAMEWORLD.Save(false);
            _world.Until(() => !GameWorld.GAMEWORLD.IsSaving, 30);
            Assert.False(File.Exists(Path.Combine(folder, "WorldInfo.xm")));
            try
            {
                Guide.SimulateTrialMode = false;
                // A marker value that must survive a round trip through the save file.
                Me.Logger.TimesJumped = 3;
                GameWorld.GAMEWORLD.Save(false);
                _world.Until(() => !GameWorld.GAMEWORLD.IsSaving, 30);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
            // A new Player object is loaded from the file, so the 3 can only come from what was
            // saved.
            var loaded = new Player(null, false);
            Assert.True(new PlayerIO(loaded).Load(world));
            Assert.Equal(3, loaded.Logger.TimesJumped);
            Assert.True(new WorldIO().Load(world));
            Assert.True(new BotIOList().Load(world));
            Assert.True(new AwardListIO().Load(world));
            Assert.True(new TutorialListIO().Load(world));
        }

        [Fact]
        public void AnEmptyTankSlotTakesAStoredTankToBreatheAndGoesOutInThePacketAsNoGear()
        {
            var slots = Me.PersonalStore.GearSlots;
            var tank = Me.Tank;
            tank.Fill();
            // Searches from index 2 to Size − 1 for an empty slot; slot 0 holds the tank, as the
            // later Assert shows. First throws if no slot is free.
            int free = Enumerable.Range(2, slots.Size - 2).First(i => slots.ItemAt(i) == null);
            // moved, as the inventory moves it, from the tank slot to a free one
            slots.Remove(tank);
            Me.Unequip(tank);
            slots.Add(tank, free);
            float hours = 0.5f;
            // Half an hour of air is drawn from the gear slots, by ref. The tank is expected to be
            // put back into slot 0 and become Me.Tank again.
            Assert.True(slots.Breathe(ref hours));
            Assert.True(tank.Time < tank.Capacity);
            Assert.Same(tank, Me.Tank);
            Assert.Same(tank, slots.ItemAt(0));
            tank.Fill();

            // and an empty slot goes out in the player's packet as no gear
            Me.Unequip(tank);
            Player copy;
            try
            {
                // The copy is unpacked from a full-update packet sent while no tank is worn; the
                // finally block puts the tank back on even if packing fails.
                copy = new Player(null, Me.PackMessage(Prilerel.Network.NetCode.PlayerFullUpdate));
            }
            finally
            {
                Me.Equip(tank, false);
            }
            Assert.Null(copy.Tank);
            Assert.Equal(Me.Battery.Name, copy.Battery.Name);
        }

        [Fact]
        public void AfterEachSixHundredSecondsOfPlayTheWorldAutosaves()
        {
            string file = Path.Combine(_world.Home, "SavedGames", "Norrira", "Norrira", "AllPlayers", GameWorld.GAMEWORLD.WorldName, "WorldInfo.xm");
            // Each update advances 0.1 s, so seconds * 10 updates make that many seconds; 601 s is
            // 6010 updates.
            var step = new GameTime(TimeSpan.FromMinutes(30), TimeSpan.FromSeconds(0.1));
            // Seconds of play with a full tank, up to a save; then whether that save wrote the world.
            Func<int, bool> play = seconds =>
            {
                File.Delete(file);
                Me.Tank.Fill();
                // The loop stops as soon as a save starts. SpinUntil then waits up to 30000 ms for
                // it to finish before the file is checked.
                for (int i = 0; i < seconds * 10 && !GameWorld.GAMEWORLD.IsSaving; i++)
                    GameWorld.GAMEWORLD.Update(step, true, false);
                Assert.True(SpinWait.SpinUntil(() => !GameWorld.GAMEWORLD.IsSaving, 30000));
                return File.Exists(file);
            };
            // At midnight with the clock stopped.
            GameWorld.GAMEWORLD.gameplayTime = GameWorld.GAMEWORLD.gameplayTime.Date;
            try
            {
                Guide.SimulateTrialMode = false;
                GameWorld.TIMEFACTOR = 0;
                // The first comes within 600 s, however long was played before; the next 600 s after it.
                Assert.True(play(601));
                Assert.False(play(595));
                Assert.True(play(6));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // The finally block restores trial mode and the time factor of 60, whatever the
                // Asserts did.
                GameWorld.TIMEFACTOR = 60;
            }
        }
    }
}
