using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.Screens;
using VOXWorld = Prilerel.World.World;
using VoxelType = ZalbeTo.VoxelType;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.Screens;
using SpaceMiner.XM_TerrainSystem;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The item and machine jobs in a new world started as New Game → Start starts it (GameplayScreen through
    /// the LoadingScreen), with the player's starter kit.
    /// </summary>
    [Collection("Home")]
    public class ItemJobTests : IDisposable
    {
        readonly GameFixture _fixture;
        readonly string _home = Environment.GetEnvironmentVariable("HOME");
        readonly bool _tutorials = OptionsIO.Options.ShowTutorials;

        public ItemJobTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        public void Dispose()
        {
            // Save and Quit's end: the game resets to the main menu.
            _fixture.Game.ResetGame();
            _fixture.Game.RunOneFrame();
            Environment.SetEnvironmentVariable("HOME", _home);
            OptionsIO.Options.ShowTutorials = _tutorials;
        }

        /// <summary>New Game's Start: a new world named World01 with a fixed seed, run until the player is in it.</summary>
        GameWorld NewWorld()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("home").FullName);
            StorageContainerIO.Initialize("Norrira");
            // The voxel types as the game's start loads them (other tests set their own).
            Norrira_TerrainSystem.LoadContent(_fixture.Game, _fixture.Game.Content, _fixture.Game.GraphicsDevice);
            // The player has turned tutorials off in User Options.
            OptionsIO.Options.ShowTutorials = false;
            GlobalHelpers.worldName = "World01";
            GlobalHelpers.WorldSeed = 91179;
            GlobalHelpers.GlobalRandom = new Random(91179);
            GlobalHelpers.placedBot = false;
            GlobalHelpers.GamePlayTimeTemp = GlobalHelpers.StartTime;
            var screen = new GameplayScreen(GlobalHelpers.screenManager, PlayerIndex.One, true);
            LoadingScreen.LoadNew(screen);
            var clock = Stopwatch.StartNew();
            while (!GlobalHelpers.screenManager.GetScreens().Contains(screen) && clock.Elapsed < TimeSpan.FromMinutes(2))
                _fixture.Game.RunOneFrame();
            Assert.Contains(screen, GlobalHelpers.screenManager.GetScreens());
            return GameWorld.GAMEWORLD;
        }

        static TimeSpan _clock = TimeSpan.FromSeconds(10);

        /// <summary>The frame being run: 50 ms after the last.</summary>
        static GameTime Frame => new GameTime(_clock, TimeSpan.FromMilliseconds(50));

        static int _wheel;

        /// <summary>The game's input, which its screen manager reads.</summary>
        static InputState Input => (InputState)typeof(ScreenManager).GetField("_input", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GlobalHelpers.screenManager);

        /// <summary>
        /// One frame of the game's screens with these keys down and the mouse as given: moved by (dx, dy) from
        /// the window's centre where the game keeps it, its wheel turned by wheel notches.
        /// </summary>
        static void Send(Keys[] keys, bool left = false, int dx = 0, int dy = 0, int wheel = 0)
        {
            var center = (Point)typeof(InputState).GetField("MouseCenter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Input);
            _wheel += 120 * wheel;
            _clock += TimeSpan.FromMilliseconds(50);
            Input.Update(Frame, new KeyboardState(keys), new MouseState(center.X + dx, center.Y + dy, _wheel,
                left ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            GlobalHelpers.screenManager.Update(Frame, false);
        }

        /// <summary>Frames without input or drawing.</summary>
        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Send(new Keys[0]);
        }

        /// <summary>Frames until done holds or the seconds have passed: the life manager's thread does its work between them.</summary>
        static void Until(Func<bool> done, int seconds)
        {
            for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < seconds;)
                Frames(1);
        }

        /// <summary>One frame with the keys down, then frames with none, each drawn.</summary>
        static void Press(params Keys[] keys)
        {
            for (int i = 0; i < 10; i++)
            {
                Send(i == 0 ? keys : new Keys[0]);
                GlobalHelpers.screenManager.Draw(Frame);
            }
        }

        /// <summary>The air cell on the ground of column (x, z).</summary>
        static Vector3i Ground(int x, int z)
        {
            int y = 126;
            while (VOXWorld.WORLD.VoxelAt(x, y - 1, z) == 0)
                y--;
            return new Vector3i(x, y, z);
        }

        /// <summary>An item placed on the ground dx east of the player, as the P.I.C.K. places it.</summary>
        static T Place<T>(string name, int dx) where T : VoxelTypeItem
        {
            return Place((T)ItemFactory.GetItem(name), Ground((int)Player.PlayerOne.Position.X + dx, (int)Player.PlayerOne.Position.Z));
        }

        static T Place<T>(T item, Vector3i position) where T : VoxelTypeItem
        {
            item.Position = position;
            Assert.True(GameWorld.GAMEWORLD.WorldItems.SetVoxel(item, Player.PlayerOne.Gamer));
            Frames(3);
            Assert.Equal((byte)item.VoxType, VOXWorld.WORLD.VoxelAt(item.Position));
            return item;
        }

        static T Top<T>() where T : class { return GlobalHelpers.screenManager.GetScreens().Last() as T; }

        [Fact]
        public void TheMiniForgeAndAPlacedCentriforgeCraftFromTheIngredientsAndNotWithoutThem()
        {
            NewWorld();
            var player = Player.PlayerOne;
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Light Basalt", 20)));
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Copper Ore", 4)));
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Silicon", 4)));

            Press(Keys.I);
            Assert.NotNull(Top<SpaceMiner.Screens.Inventory.InventoryScreen>());
            Press(Keys.R);
            Assert.NotNull(Top<CraftingScreen>());
            Press(Keys.Left); // REFILL -> MACHINES: the Centriforge
            Press(Keys.Enter);
            Press(Keys.Enter);
            Assert.Equal(1, player.AvailableTypes("Centriforge 4D Fabricator").Amount);
            Assert.Equal(0, player.AvailableTypes("Basalt").Amount + player.AvailableTypes("Copper Ore").Amount + player.AvailableTypes("Silicon").Amount);

            Press(Keys.Enter);
            Press(Keys.Enter);
            Assert.Equal(1, player.AvailableTypes("Centriforge 4D Fabricator").Amount);
            Press(Keys.Escape);
            Press(Keys.Escape);

            // Placed, the Centriforge (processing power 1) makes a Steel Bar
            var forge = Place<Centriforge>("Centriforge 4D Fabricator", 2);
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Iron Ore", 2)));
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Dark Basalt", 1)));
            forge.PlayerInteract(player, true);
            Frames(2);
            var screen = Top<CraftingScreen>();
            for (int i = 0; i < 20 && screen.LastCategory != "BARS"; i++)
                Press(Keys.Right);
            Press(Keys.Enter);
            Press(Keys.Enter);
            Assert.Equal(1, player.AvailableTypes("Steel Bar").Amount);
            Assert.Equal(0, player.AvailableTypes("Iron Ore").Amount);
        }

        [Fact]
        public void AContainerTakesItemsAndGivesThemBackWhenPickedUp()
        {
            var world = NewWorld();
            var player = Player.PlayerOne;
            var unit = Place<Containment>("StoreRite", 2);
            Assert.Contains(unit, player.GetExternalStorage(true));
            Assert.True(player.StorageList.Last().Add(ItemFactory.GetItem("Iron Ore", 5)));
            Assert.Equal(5, player.AvailableTypes("Iron Ore").Amount);

            Assert.True(world.WorldItems.RemoveVoxel(unit.Position, player.Gamer));
            Frames(3);
            Assert.Equal(1, player.AvailableTypes("StoreRite").Amount);
            world.WorldItems.MaybePickupItem(player, world.gameplayTime.AddMinutes(10));
            Assert.Equal(5, player.AvailableTypes("Iron Ore").Amount);
        }

        [Fact]
        public void ASolarPanelChargesTheBatteriesOfAPlayerOnItsGridMoreByDayThanByNight()
        {
            var world = NewWorld();
            var player = Player.PlayerOne;
            var panel = Place<SolarPanel>("Class A Solar Array", 2);
            Func<int, float> charge = hour =>
            {
                world.gameplayTime = new DateTime(1, 1, 1, hour, 0, 0);
                player.GetBatteries().ForEach(b => b.Discharge(b.PowerAmount));
                world.WorldItems.PowerGrid.Update(world, new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(900)));
                return player.GetBatteries().Sum(b => b.PowerAmount);
            };
            float noon = charge(12), midnight = charge(0);
            Assert.True(noon > 0);
            Assert.Equal(noon / 2, midnight, 3);

            world.WorldItems.RemoveVoxel(panel.Position, player.Gamer);
            Frames(3);
            Assert.Equal(0, charge(12));
        }

        [Fact]
        public void PistolShotsHurtAHunterInTheirLineAndEnoughOfThemKillIt()
        {
            var world = NewWorld();
            var player = Player.PlayerOne;
            for (int i = 0; i < 9 && !(player.HotItems.CurrentItem is Pistol); i++)
            {
                Send(new Keys[0], wheel: 1);
                Frames(1);
            }
            Assert.IsType<Pistol>(player.HotItems.CurrentItem);

            var camera = player.PlayerController.Camera;
            LifeManager.LifeSystem.HostHandleSpawnRequest(0, camera.position + camera.LookVector * 5 - new Vector3(.5f, 1, .5f), player.UniqueId);
            var clock = Stopwatch.StartNew();
            EntityBase hunter = null;
            while (hunter == null && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
                Frames(1);
                GlobalHelpers.screenManager.Draw(Frame);
                hunter = world.AIRenderList.FirstOrDefault();
            }
            Assert.IsType<SpaceMiner.GameObjects.Mobs.HunterMob>(hunter);
            float health = hunter.Health;

            for (int shot = 0; shot < 40 && hunter.Health > 0; shot++)
            {
                float before = hunter.Health;
                // The player turns the mouse to look at the hunter's middle, then clicks.
                var box = hunter.Bounds();
                var to = (box.Min + box.Max) / 2 - camera.position;
                float scale = 0.0025f * player.PlayerController.Sensitivity;
                float yaw = (float)Math.Atan2(-to.X, -to.Z) - camera.RightLeftRotation;
                float pitch = (float)Math.Atan2(to.Y, new Vector2(to.X, to.Z).Length()) - camera.UpDownRotation;
                Send(new Keys[0], dx: (int)Math.Round(-yaw / scale), dy: (int)Math.Round(-pitch / scale));
                Frames(1);
                Send(new Keys[0], left: true);
                Frames(6);
                Until(() => hunter.Health < before, 10);
                if (shot == 0)
                    Assert.True(hunter.Health < health);
            }
            Assert.True(hunter.Health <= 0);
        }

        [Fact]
        public void ASwitchOpensAndClosesADoorThroughARelayPanel()
        {
            NewWorld();
            var player = Player.PlayerOne;
            int x = (int)player.Position.X + 3, z = (int)player.Position.Z + 3;
            int y = Enumerable.Range(x, 3).Max(i => Ground(i, z).Y) + 1;
            // switch, a door panel passing its signal on, the frame, and the frame's door of two panels above it
            var frame = (DoorFrame)ItemFactory.GetItem("Dual Panel Door Frame");
            frame.Direction = Vector3.Up;
            var doorSwitch = Place((Switch)ItemFactory.GetItem("Signal Switch"), new Vector3i(x, y, z));
            Place((VoxelTypeItem)ItemFactory.GetItem("Door Panel"), new Vector3i(x + 1, y, z));
            Place(frame, new Vector3i(x + 2, y, z));
            Place((VoxelTypeItem)ItemFactory.GetItem("Door Panel"), new Vector3i(x + 2, y + 1, z));
            Place((VoxelTypeItem)ItemFactory.GetItem("Door Panel"), new Vector3i(x + 2, y + 2, z));
            // X on the frame shows it, then each X lengthens it: two panels
            for (int i = 0; i < 3; i++)
                frame.PlayerInteract(player, true);
            Assert.Equal(2, frame.Size);
            Func<int> closed = () => Enumerable.Range(1, 2).Count(i => VOXWorld.WORLD.VoxelAt(x + 2, y + i, z) == (byte)VoxelType.DOOR_CLOSED1);

            Frames(100);
            doorSwitch.PlayerInteract(player, true);
            Frames(60);
            Assert.Equal(0, closed());
            Frames(40);
            doorSwitch.PlayerInteract(player, true);
            Frames(60);
            Assert.Equal(2, closed());
        }

        [Fact]
        public void TheInventoryShowsAnItemsInformationAndMovesItFromTheBackpackToTheHotbar()
        {
            NewWorld();
            var player = Player.PlayerOne;
            Assert.True(player.PersonalStore.Add(ItemFactory.GetItem("Iron Ore", 3)));
            Press(Keys.I);
            var inventory = Top<SpaceMiner.Screens.Inventory.InventoryScreen>();
            var information = (SpaceMiner.Screens.Inventory.InformationScreen)typeof(SpaceMiner.Screens.Inventory.InventoryScreen)
                .GetField("_information", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(inventory);
            Press(Keys.Right); // onto the first backpack slot
            Press(Keys.F2);
            Assert.True(information.Visible);
            Assert.Equal("Iron Ore", information.Item.Name);
            Press(Keys.Escape);
            Assert.False(information.Visible);

            Press(Keys.Enter);
            for (int i = 0; i < 3; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
            Assert.Equal(3, player.HotItems.GetAvailableTypes("Iron Ore").Amount);
            Assert.Equal(0, player.PersonalStore.GetAvailableTypes("Iron Ore").Amount);
        }

        [Fact]
        public void NanotechMedAndRadAreUsedFromTheHotbarWithTheRightButton()
        {
            NewWorld();
            var player = Player.PlayerOne;
            player.TakeDamage(3);
            Assert.True(player.HitPoints < player.MaxHitPoints && player.RadLevel > 0);
            foreach (var name in new[] { "Nanotech Med", "Nanotech Rad" })
            {
                for (int i = 0; i < 9 && player.HotItems.CurrentItem?.Name != name; i++)
                {
                    Send(new Keys[0], wheel: 1);
                    Frames(1);
                }
                int count = player.HotItems.GetAvailableTypes(name).Amount;
                Assert.True(count > 0);
                Send(new Keys[0]);
                Input.Update(Frame, new KeyboardState(), new MouseState(Input.CurrentMouseState.X, Input.CurrentMouseState.Y, _wheel,
                    ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released));
                GlobalHelpers.screenManager.Update(Frame, false);
                Frames(2);
                Assert.Equal(count - 1, player.HotItems.GetAvailableTypes(name).Amount);
            }
            Assert.Equal(player.MaxHitPoints, player.HitPoints);
            // Cleared; the open sky by day adds a trace again in the frames since.
            Assert.True(player.RadLevel < 0.1f);
        }

        [Fact]
        public void APlacedCentriforgeRepairsAWornPickForPartOfItsRecipe()
        {
            NewWorld();
            var player = Player.PlayerOne;
            var pick = player.GetEquipedItem(GearType.Tool);
            pick.SetDamage(50);
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Steel Bar", 2)));
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Copper Bar", 1)));
            var forge = Place<Centriforge>("Centriforge 4D Fabricator", 2);
            forge.PlayerInteract(player, true);
            Frames(2);
            Press(Keys.R);
            Assert.NotNull(Top<ItemFixScreen>());
            for (int i = 0; i < 3 && pick.Damage > 0; i++)
            {
                Press(Keys.Enter);
                Press(Keys.Down);
            }
            Assert.Equal(0, pick.Damage);
            Assert.Equal(1, player.AvailableTypes("Steel Bar").Amount);

            // Reclaim (its button clicked) takes a worn spare pick from the backpack for part of
            // its recipe: 75% of each material, less its 20% wear.
            var spare = ItemFactory.GetItem(pick.Name);
            spare.SetDamage(20);
            Assert.True(player.PersonalStore.Add(spare));
            var recipe = RecipeCodex.Codex.Properties[pick.Name];
            var before = recipe.Items.ToDictionary(m => m.Item, m => player.AvailableTypes(m.Item).Amount);
            var reclaim = (Prilerel.Screens.Menu.MouseButton)typeof(ItemFixScreen).GetField("_reclaimButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Top<ItemFixScreen>());
            var center = (Point)typeof(InputState).GetField("MouseCenter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Input);
            Send(new Keys[0], true, reclaim.Bounds.Center.X - center.X, reclaim.Bounds.Center.Y - center.Y);
            Frames(1);
            var list = (ScrollList)typeof(CentriforgeScreen).GetProperty("ItemList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Top<ItemFixScreen>());
            for (int i = 0; i < 30 && (list.SelectedItem as RepairEntry)?.Item != spare; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
            Assert.NotNull(Top<Prilerel.Screens.Menu.MessageBox>());
            Press(Keys.Enter); // Yes
            Assert.NotNull(Top<ItemFixScreen>());
            Assert.DoesNotContain(spare, player.GetItems());
            Assert.True(recipe.Items.Sum(m => (int)(m.Amount * 0.8f * 0.75f / recipe.Amount)) > 0);
            foreach (var mat in recipe.Items)
                Assert.Equal(before[mat.Item] + (int)(mat.Amount * 0.8f * 0.75f / recipe.Amount), player.AvailableTypes(mat.Item).Amount);
        }

        [Fact]
        public void TheBotDeployedFromItsItemWithTheTunnelProgramDigsTheTunnelItNames()
        {
            var world = NewWorld();
            var player = Player.PlayerOne;
            // The bot's item, as the hotbar gets it once the bot at its pilon has been taken.
            player.HotItems.Add(new BotItem());
            for (int i = 0; i < 9 && !(player.HotItems.CurrentItem is BotItem); i++)
            {
                Send(new Keys[0], wheel: 1);
                Frames(1);
            }
            Send(new Keys[0]);
            Input.Update(Frame, new KeyboardState(), new MouseState(Input.CurrentMouseState.X, Input.CurrentMouseState.Y, _wheel,
                ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released));
            GlobalHelpers.screenManager.Update(Frame, false);
            Frames(2);
            Assert.NotNull(Top<BotScreen>());
            Frames(10);
            Press(Keys.PageDown); // the first saved program: Tunnel
            Press(Keys.F5);
            Assert.Equal(1, world._bots.BotCount);
            var bot = world._bots.GetBot(0);
            // Tunnel: move down, then eleven times dig forward, dig up, move forward; then dig up.
            var start = bot.iPosition + new Vector3i(0, -1, 0);
            Func<int, int, Vector3i> at = (i, up) => start + new Vector3i((int)Math.Round(bot.facing.X) * i, up, (int)Math.Round(bot.facing.Z) * i);
            var cells = Enumerable.Range(0, 12).SelectMany(i => new[] { at(i, 0), at(i, 1) }).ToList();
            // Each voxel it digs goes into the player's storage.
            var dug = cells.Select(c => VOXWorld.WORLD.VoxelAt(c)).Where(v => v != 0).Select(v => ItemFactory.GetName((VoxelType)v)).ToList();
            Assert.NotEmpty(dug);
            var carried = dug.Distinct().ToDictionary(name => name, name => player.AvailableTypes(name).Amount);
            for (int i = 0; i < 2000 && bot.iPosition != at(11, 0); i++)
                Frames(1);
            Assert.Equal(at(11, 0), bot.iPosition);
            Frames(40);
            Assert.All(cells, c => Assert.Equal(0, VOXWorld.WORLD.VoxelAt(c)));
            foreach (var name in carried.Keys)
                Assert.Equal(carried[name] + dug.Count(n => n == name), player.AvailableTypes(name).Amount);
        }

        [Fact]
        public void APlacedLightDiskLightsTheAreaAroundIt()
        {
            NewWorld();
            var player = Player.PlayerOne;
            Func<int> red = () => (VOXWorld.WORLD.LightLevelAt(player.Position) >> 12) & 0xF;
            Assert.Equal(0, red());
            Place<LightDisk>("Red Light", 2);
            Assert.True(red() > 10);
        }

        [Fact]
        public void PlacedVenatorEggsHatchAHunterBesideThemWhileThePlayerIsNear()
        {
            NewWorld();
            // Placed as the P.I.C.K. places them (WorldItems.SetVoxel), the eggs are a nest of the life manager,
            // which tries to hatch a hunter every 5 to 10 s while a player is within 50 m (no nest of this
            // world's terrain is that near).
            var eggs = Place<VoxelStackItem>("Venator Eggs", 3);
            var nest = new Vector2(eggs.Position.X + .5f, eggs.Position.Z + .5f);
            EntityBase hunter = null;
            // the life manager's list of mobs, as the game's draw takes it
            Until(() => (hunter = LifeManager.LifeSystem.GetRenderList().FirstOrDefault(m => m.worldAvatar == null)) != null, 60);
            Assert.IsType<SpaceMiner.GameObjects.Mobs.HunterMob>(hunter);
            Assert.True(Vector2.Distance(nest, new Vector2(hunter.Position.X, hunter.Position.Z)) < 2.5f, hunter.Position + " hatched away from the nest " + eggs.Position);

            // Quitting leaves the player of this world out of the avatar list, where the next world's mobs would
            // be handed to him for ever.
            var player = Player.PlayerOne;
            _fixture.Game.ResetGame();
            _fixture.Game.RunOneFrame();
            var avatars = new WorldAvatarListSnapShot();
            WorldAvatarList.WorldAvatars.CopyList(avatars);
            Assert.DoesNotContain(player, Enumerable.Range(0, avatars.Length).Select(avatars.UnsafeAccess));
        }

        [Fact]
        public void TheBotWithTheTowerProgramBuildsItsTowerFromThePlayersStorage()
        {
            var world = NewWorld();
            var player = Player.PlayerOne;
            int basalt = player.PersonalStore.GetAvailableTypes("Light Basalt").Amount;
            Assert.True(player.PersonalStore.Add(ItemFactory.GetItem("Light Basalt", 30)));
            // Tower, expanded as Deploy expands it, run in the open air away from the player: each of its
            // seven rounds builds a ring of four Light Basalt, 2 by 2, one floor higher than the last.
            var tower = world.botPrograms["Tower"];
            var start = Ground((int)player.Position.X + 4, (int)player.Position.Z + 4) + new Vector3i(0, 12, 0);
            var bot = new Bot(start.asVector3(), Vector3.Forward, tower.BotCommands(), tower.types, player.Gamer);
            world._bots.AddBot(bot);
            for (int i = 0; i < 6000 && !bot.done; i++)
                Frames(1);
            Assert.True(bot.done);
            // Down one, then forward (-z); the ring turns left (-x).
            var corner = start + new Vector3i(0, -1, -1);
            for (int floor = 0; floor < 7; floor++)
                foreach (var cell in new[] { new Vector3i(0, floor, 0), new Vector3i(0, floor, -1), new Vector3i(-1, floor, -1), new Vector3i(-1, floor, 0) })
                    Assert.Equal((byte)VoxelType.LIGHT_BASALT, VOXWorld.WORLD.VoxelAt(corner + cell));
            Assert.Equal(0, VOXWorld.WORLD.VoxelAt(corner + new Vector3i(0, 7, 0)));
            Assert.Equal(basalt + 30 - 28, player.PersonalStore.GetAvailableTypes("Light Basalt").Amount);
        }

        [Fact]
        public void ABotMacroMayNotReachTheMacroBeingEditedThroughAnyMacroItNames()
        {
            var script = new SpaceMiner.GameObjects.BotScripts.BotScript();
            script.SetMacro('C', "mf");
            script.SetMacro('D', "A");
            // B = CD in macro A would expand for ever at Deploy: D, not only C, is looked into
            Assert.True(script.HasRecurrence("CD", 'A'));
            Assert.False(script.HasRecurrence("C", 'A'));
            // a script may use macros; only a macro that reaches itself is refused
            script.botScript = "C";
            Assert.Equal(SpaceMiner.GameObjects.BotScripts.BotScript.BotScriptError.None, script.Valid());
            script.SetMacro('A', "CD");
            script.botScript = "CA";
            Assert.Equal(SpaceMiner.GameObjects.BotScripts.BotScript.BotScriptError.Recurssion, script.Valid());
        }
    }
}
