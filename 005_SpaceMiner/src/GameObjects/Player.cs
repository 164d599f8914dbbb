/*
 * Models a player: equipment slots, the hotbar and backpack inventory, air, power, radiation and
 * hit points, plus saving and network sync. A PlayerController owns movement, position and camera,
 * and most position and direction members forward to it. Gear lives in a dictionary keyed by slot,
 * and the backpack in the storage slot is the main store, so PersonalStore, Tank and Battery are
 * lookups into that dictionary. On each Update the controller moves, and active players then take
 * radiation, breathe, update their tool and power the helmet light; HandleInput routes controls to
 * the subsystem, the hotbar and the tools. State goes to XML through Serialize and Deserialize and
 * to the network through Write and Read, and Read must take fields in the order Write puts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.Screens.Hud;
using SpaceMiner.Statistics;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Factories;
using Prilerel.GameObjects;
using Prilerel.Helpers;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.XNA;
using Prilerel.Primitive;
using Prilerel.Screens;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// State is split between this class, which owns inventory and vitals, and the
    /// PlayerController, which owns movement; PlayerOne holds the local player and is read by the
    /// radiation, bot and drawing code.
    /// </summary>
    public class Player : PlayerBase
    {
        #region Fields

        /// <summary>
        /// Besides maximum hit points, this constant is the radiation divisor, the default
        /// cleansing rate, the jetpack fuel rate, the armor wear multiplier and the duration of
        /// several HUD messages, so changing it changes all of these at once.
        /// </summary>
        private const float DEFAULT_HP = 10.0f;
        /// <summary>
        /// Element and attribute names used by Serialize and Deserialize; data saved under an old
        /// name is no longer found after a rename, and the reader falls back to its defaults.
        /// </summary>
        private const String XmlPlayer = "Player";
        private const String XmlEquipment = "Equipment";
        private const String XmlStorage = "Storage";
        private const String XmlHotbar = "Hotbar";
        private const String XmlRecipes = "Recipes";
        private const String XmlMaxHitPoints = "MaxHitPoints";
        private const String XmlHitPoints = "HitPoints";
        private const String XmlRadLevel = "RadLevel";
        private const String XmlLowAirWarning = "LowAirWarning";
        private const String XmlVeryLowAirWarning = "VeryLowAirWarning";
        private const String XmlRecipe = "Recipe";
        private const String XmlRecipeName = "Name";
        /// <summary>
        /// Names for the block of containers that SerializeContainments saves with the player and
        /// DeserializeContainments reads back.
        /// </summary>
        private const String ContainmentUnits = "ContainmentUnits";
        private const String ContainmentUnit = "ContainmentUnit";

        #endregion
        #region Properties

        /// <summary>
        /// Set when player data arrives, either from Deserialize with non-null input or from the
        /// network Read; nothing here clears it.
        /// </summary>
        public bool IsLoaded { get; private set; }
        /// <summary>
        /// The local player; ExposeRadiation, AddBot and DrawPlayer read its state even when they
        /// run on another instance.
        /// </summary>
        public static Player PlayerOne { get; set; }

        public PlayerController PlayerController { get { return _playerController; } }
        public SubSystem SubSystem { get; private set; }
        /// <summary>
        /// Update turns this off when the helmet lamp can no longer draw power, and ToggleLight
        /// only turns it on while the battery level is above zero.
        /// </summary>
        public bool LightOn { get; set; }

        public override Byte TeamId { get; set; }
        public Single MaxHitPoints { get; private set; }
        public Single HitPoints { get; private set; }
        public Single RadLevel { get; private set; }
        /// <summary>
        /// These overrides forward to the controller, which both constructors create and never
        /// replace.
        /// </summary>
        public override Vector3 PersonalDown { get { return _playerController.PersonalDown; } set { _playerController.PersonalDown = value; } }
        public override Vector3 PersonalForward { get { return _playerController.PersonalForward; } set { _playerController.PersonalForward = value; } }
        public override Vector3 Velocity { get { return _playerController.Velocity; } }
        /// <summary>
        /// Counts as grounded whenever the voxel at the feet is anything other than VoxelType.NONE.
        /// </summary>
        public override Boolean IsOnGround() 
        {
            return _playerController.FootVoxel != VoxelType.NONE;
        }
        public override Vector3 Position { get { return _playerController.Position; } set { _playerController.SetPosition(value); } }
        public PlayerViewState GatherViewState() { return _playerController.GatherViewState(); }
        public Boolean IsPlayerVoxel(Vector3i worldPosition) { return _playerController.IsPlayerVoxel(worldPosition); }

        public Hotbar HotItems { get; private set; }
        /// <summary>
        /// Resolves to whatever is in the storage slot, and to null if the slot is empty or holds
        /// gear that is not a Backpack; most inventory methods dereference it directly.
        /// </summary>
        public Backpack PersonalStore { get { Gear gear; _equipment.TryGetValue((Int32)GearType.Storage, out gear); return gear as Backpack; } }

        /// <summary>
        /// Reused buffer for GetExternalStorage, cleared at the start of each call.
        /// </summary>
        List<Containment> _externalStorage = new List<Containment>();
        /// <summary>
        /// Fills the buffer with the containers the grid reports in range of this player; with no
        /// grid the result is empty. Unsorted, the shared buffer itself is returned, so a caller
        /// that keeps it sees it cleared and refilled by the next call. Sorted, a new list ordered
        /// nearest first by squared distance is returned.
        /// </summary>
        public List<Containment> GetExternalStorage(Boolean sort)
        {
            _externalStorage.Clear();
            var grid = GameWorld.GetGrid();
            if (grid != null)
                grid.ContainmentInRange(this, _externalStorage);

            if (!sort)
                return _externalStorage;
            return _externalStorage.OrderBy(c => (c.RenderPosition - Position).LengthSquared()).ToList();
        }

        /// <summary>
        /// Oxygen and BatteryLevel report zero instead of failing when no tank or battery is
        /// equipped.
        /// </summary>
        public Single Oxygen { get { return Tank == null ? 0 : Tank.Amount; } }
        public Single BatteryLevel { get { return Battery == null ? 0 : Battery.PercentPower; } }
        public Tank Tank { get { Gear gear; _equipment.TryGetValue((Int32)GearType.Tank, out gear); return gear as Tank; } }
        public Battery Battery { get { Gear gear; _equipment.TryGetValue((Int32)GearType.Battery, out gear); return gear as Battery; } }
        public Single RadCleansing { get; private set; }
        public String LastCentriforgeMenu { get; set; }
        public String LastPackMenu { get; set; }
        public Int32 PlayerLevel { get; internal set; }

        /// <summary>
        /// Owns position, velocity, camera and orientation; created once in each constructor.
        /// </summary>
        private readonly PlayerController _playerController;
        /// <summary>
        /// These flags make each low-air sound play once per drop below its threshold;
        /// UpdateWarnings and Respawn rearm them, and both flags are saved and sent over the
        /// network.
        /// </summary>
        private Boolean _hasPlayedLowAirWarning;
        private Boolean _hasPlayedVeryLowAirWarning;
        /// <summary>
        /// Holds one gear per slot, keyed by the GearType value; equipping into an occupied slot
        /// replaces the previous gear.
        /// </summary>
        private readonly Dictionary<Int32, Gear> _equipment = new Dictionary<Int32, Gear>();
        /// <summary>
        /// Tool set through SetTool; while it is null, GetTool falls back to the equipped miner
        /// tool.
        /// </summary>
        private PlayerToolBase _activeTool;
        /// <summary>
        /// True while the camera is zoomed, which hides every tool from GetTool and GetMinerTool.
        /// </summary>
        private Boolean _ignoreTool;
        public VibrationController vibrate;
        public Single RadResist { get; private set; }
        /// <summary>
        /// Tracks thrust across calls so AdjustJetpackThrust can detect the call on which thrust
        /// stops.
        /// </summary>
        Boolean _jetpackOn;
        /// <summary>
        /// Lets Update post the start and end radiation messages once per change of state instead
        /// of every frame.
        /// </summary>
        Boolean _takingRadiation;
        public readonly PlayerLogger Logger = new PlayerLogger();
        /// <summary>
        /// Makes Setup do its placement only once per player.
        /// </summary>
        private Boolean _isSet;

        #endregion Properties

        /// <summary>
        /// Builds a new player tied to a network gamer, whose Tag is pointed back at this player. A
        /// game avatar is loaded only for XNA gamers whose gamertag differs from the local gamer's.
        /// Any gamer other than the handler's own is set to observer mode, even if IsLocalPlayer
        /// chose active mode.
        /// </summary>
        public Player(PrilerelNetworkGamer gamer, Boolean loadGameAvatar)
        {
            Gamer = gamer;
            if (Gamer != null)
                Gamer.Tag = this;

            if (loadGameAvatar)
            {
                var g = gamer as NetworkGamer_XNA;
                if (g != null && g.Gamertag != PrilerelNetworkHandler.NetworkHandler.ThisGamer.Gamertag)
                {
                    var g2 = g.XNAGamer as NetworkGamer;
                    if (g2 != null)
                        LoadGameAvatar(g2);
                }
            }
            ObservationMode = IsLocalPlayer ? ObserverMode.Active : ObserverMode.Observer;
            if (gamer != PrilerelNetworkHandler.NetworkHandler.ThisGamer)
                ObservationMode = ObserverMode.Observer;

            // Starting vitals are 4 of 10 hit points and radiation level 40 on a 0 to 100 scale;
            // Respawn and Deserialize overwrite them.
            TeamId = (Byte)1;
            LightOn = true;
            MaxHitPoints = DEFAULT_HP;
            HitPoints = 4f;
            RadLevel = 40f;
            RadCleansing = DEFAULT_HP;
            HotItems = new Hotbar();
            SubSystem = new SubSystem(this);
            // Spawn is scaled by 16 and offset by 8 on both horizontal axes, with height 0, so
            // Spawn 3 gives (56, 0, 56); Update later runs SetSpawnHeight to find a height to
            // stand at. The controller reports falls and jumps back through these two handlers.
            _playerController = new PlayerController(new Vector3i(GlobalHelpers.Spawn * 16 + 8, 0, GlobalHelpers.Spawn * 16 + 8))
                                    {
                                        FallDamageHandler = TakeFallDamage,
                                        JumpHandler = Logger.CountJumps
                                    };
            Camera = PlayerController.Camera;
            // Vibration is bound to the controlling player index, which must have a value at this
            // point or reading Value throws.
            vibrate = new VibrationController(GlobalHelpers.ControllingPlayer.Value);
        }
        /// <summary>
        /// Builds a remote player from a received message. It starts at the shared spawn point, and
        /// the rest of its state is filled in by UnpackMessage from the message buffer.
        /// </summary>
        public Player(PrilerelNetworkGamer gamer, NetworkMessage playerData)
        {
            Gamer = gamer;
            TeamId = (Byte)1;
            LightOn = true;
            MaxHitPoints = DEFAULT_HP;
            HitPoints = 4;
            RadLevel = 40;
            RadCleansing = DEFAULT_HP;
            HotItems = new Hotbar();
            SubSystem = new SubSystem(this);

            _playerController = new PlayerController(GlobalHelpers.SpawnPoint)
                                    {
                                        FallDamageHandler = TakeFallDamage,
                                        JumpHandler = Logger.CountJumps
                                    };
            Camera = PlayerController.Camera;
            UnpackMessage(playerData.Buffer);
        }

        /// <summary>
        /// Returns the live dictionary values, so equipping or unequipping while a caller
        /// enumerates them throws; Serialize copies them to an array first.
        /// </summary>
        public IEnumerable<Gear> GetEquipment()
        {
            return _equipment.Values;
        }
        /// <summary>
        /// This method and the three after it read from the backpack, so they need one equipped.
        /// </summary>
        public List<Battery> GetBatteries()
        {
            return PersonalStore.GetBatteries();
        }
        public List<Tank> GetTanks()
        {
            return PersonalStore.GetTanks();
        }
        public Single GetHoursOfAir()
        {
            return PersonalStore.TotalAir;
        }
        public Single GetTotalBattery()
        {
            return PersonalStore.TotalPower;
        }

        /// <summary>
        /// Returns the helmet light only while the light is on and a helmet is worn; otherwise it
        /// returns opaque black with radius 1. DrawPlayer passes both values to the model renderer.
        /// </summary>
        public Vector4 GetLightColor(out Single radius)
        {
            radius = 1f;
            if (LightOn)
            {
                var helmet = (Helmet)GetEquipedItem(GearType.Head);
                if (helmet != null)
                    return helmet.GetLightColor(out radius);
            }
            return new Vector4(0f, 0f, 0f, 1f);
        }

        /// <summary>
        /// The new state is on only if it was off and the battery has charge, so with a flat
        /// battery every toggle leaves the light off.
        /// </summary>
        public void ToggleLight()
        {
            LightOn = BatteryLevel > 0 && !LightOn;
            HudMessageBox.AddMessage(LightOn ? "Light On" : "Light Off", 20f);
        }

        /// <summary>
        /// Sums resistance over all equipped gear and raises the total to at least 3; pieces
        /// totaling 1.2 give 3, and 5.5 gives 5.5. ExposeRadiation divides by this value, so the
        /// floor limits its multiplier to 33 / 3 = 11.
        /// </summary>
        public void UpdateRadResistance()
        {
            Single rad = _equipment.Values.Sum(eq => eq.RadResistance);
            const int minSuit = 3;
            RadResist = rad < minSuit ? minSuit : rad;
        }
        /// <summary>
        /// Clears the HUD queue and queues a start-up sequence, with six empty entries placed ahead
        /// of the first text.
        /// </summary>
        public static void SpawnMessages()
        {
            HudMessageBox.ClearQueue();

            HudMessageBox.AddMessage("", DEFAULT_HP);
            HudMessageBox.AddMessage("", DEFAULT_HP);
            HudMessageBox.AddMessage("", DEFAULT_HP);
            HudMessageBox.AddMessage("", DEFAULT_HP);
            HudMessageBox.AddMessage("", DEFAULT_HP);
            HudMessageBox.AddMessage("", DEFAULT_HP);

            HudMessageBox.AddMessage("SYSTEM STARTING", DEFAULT_HP);
            HudMessageBox.AddMessage("Running configuration", 30f);
            HudMessageBox.AddMessage("Commit # 5489", 20f);
            HudMessageBox.AddMessage("Checking Network Connectivity", 30f);
            HudMessageBox.AddMessage(". . . . .", DEFAULT_HP);
            HudMessageBox.AddMessage("Checking Suit Integrity", 30f);
            HudMessageBox.AddMessage(". . . . .", DEFAULT_HP);
            HudMessageBox.AddMessage("Commencing subsystem check.", 30f);
            HudMessageBox.AddMessage("Check Complete, all subsystems reporting operational.", 20f);
            HudMessageBox.AddMessage("Startup Complete", 20f);
        }

        /// <summary>
        /// Only zeroes hit points; the full restore is done by the GameTime overload.
        /// </summary>
        public void Respawn()
        {
            HitPoints = 0;
        }
        /// <summary>
        /// Restores the player after death: full hit points, no radiation, droppable items dropped,
        /// tank filled, battery recharged and air warnings rearmed. DropItems runs first, so Tank
        /// and Battery read the slots after it has re-equipped the default kit. Looping and warning
        /// sounds are stopped before the calm music starts.
        /// </summary>
        public void Respawn(GameTime gameTime)
        {
            SpawnMessages();
            HitPoints = MaxHitPoints;
            RadLevel = 0f;
            DropItems();
            Tank.Fill();
            Battery.Recharge();
            _hasPlayedLowAirWarning = false;
            _hasPlayedVeryLowAirWarning = false;
            // The controller reset takes the frame time in seconds.
            Single dt = (Single)gameTime.ElapsedGameTime.TotalSeconds;
            PlayerController.ResetForRespawn(dt);
            SetTool(null);
            Equipinator2000.Add(this, "SRS Service Pistol", 1, true);

            AudioManager.StopSound(SoundType.radLevelWarning);
            AudioManager.StopSound(SoundType.miningPickaxeImpact);
            AudioManager.StopSound(SoundType.noAir);
            AudioManager.StopSound(SoundType.veryLowAirWarning);
            AudioManager.StopSound(SoundType.lowAirWaring);
            AudioManager.StopSound(SoundType.ambientEnvironment);
            AudioManager.PlayCue(SoundType.gameScreenMusic, GameEmotion.Calm.ToString(), true);
        }

        /// <summary>
        /// Empties the backpack and hotbar, re-equips the default kit, then empties the backpack
        /// again to catch anything that kit put there. Non-droppable items, including those nested
        /// at any depth in containers, are taken out and put back through AddToInventory.
        /// Everything else is dropped in front of the player as one batch.
        /// </summary>
        private void DropItems()
        {
            List<BaseItem> items = new List<BaseItem>();
            Storage[] storages = { PersonalStore, HotItems };
            foreach (Storage storage in storages)
            {
                items.AddRange(storage.RemoveAll());
            }

            Equipinator2000.DefaultEquip(this);
            items.AddRange(PersonalStore.RemoveAll());

            List<BaseItem> retainItems = items.Where(x => !x.Droppable).ToList();
            foreach (Containment c in items.OfType<Containment>())
            {
                CheckNonDrop(c, retainItems);
            }
            foreach (BaseItem item in retainItems)
            {
                items.Remove(item);
                AddToInventory(item);
            }
            Drop(items);
        }
        /// <summary>
        /// Moves non-droppable items from the container into the retain list, then recurses into
        /// child containers. The ToList snapshot is needed because Remove changes Items, which
        /// would otherwise still be under enumeration.
        /// </summary>
        private void CheckNonDrop(Containment containment, List<BaseItem> retainList)
        {
            foreach (var item in containment.Items.Where(x => !x.Droppable).ToList())
            {
                containment.Remove(item);
                retainList.Add(item);
            }
            foreach (var c in containment.Items.OfType<Containment>())
            {
                CheckNonDrop(c, retainList);
            }
        }
        /// <summary>
        /// Fixed slot order for Write and Read. Both walk these seven slots in this order, so
        /// reordering or adding entries changes the network layout on both sides.
        /// </summary>
        private static readonly GearType[] GearList = new[] { GearType.Storage, GearType.Tank, GearType.Head, GearType.Body, GearType.Battery, GearType.Tool, GearType.Feet };
        /// <summary>
        /// Backpacks take their own path through SetBackpack. Other gear is taken out of the
        /// inventory, given an owner, marked equipped and swapped into its slot. The replaced gear
        /// can go back to the inventory, which ignores null. Radiation resistance is recomputed
        /// once at the end, which is why the inner Unequip skips it. A tank rearms the air
        /// warnings, and only gear other than tanks and batteries refreshes the subsystem.
        /// </summary>
        public void Equip(Gear gear, Boolean addReplacedToInventory)
        {
            if (gear == null)
                return;

            var backpack = gear as Backpack;
            if (backpack != null)
            {
                BaseItem removed = SetBackpack(backpack);
                if (removed != null && addReplacedToInventory)
                    AddToInventory(removed);
                return;
            }

            RemoveFromInventory(gear);
            gear.SetOwner(this);
            gear.Equip(true);
            var replacedby = Unequip(gear.Type, false);
            if (addReplacedToInventory)
                AddToInventory(replacedby);

            _equipment[(Int32)gear.Type] = gear;
            if (gear is Tank)
                UpdateWarnings();

            UpdateRadResistance();
            if (!(gear is Tank || gear is Battery))
                SubSystem.UpdateItems();
            TutorialManager.Equipped(gear);
        }

        /// <summary>
        /// Rearms each air warning once remaining air rises above its threshold, 1.5 for the low
        /// warning and 1 for the very low one, the same values CheckLowAirWarnings uses.
        /// </summary>
        public void UpdateWarnings()
        {
            Single remainingAir = GetHoursOfAir();
            if (_hasPlayedLowAirWarning && remainingAir > 1.5f)
                _hasPlayedLowAirWarning = false;
            if (_hasPlayedVeryLowAirWarning && remainingAir > 1f)
                _hasPlayedVeryLowAirWarning = false;
        }

        public Gear Unequip(GearType gearType)
        {
            return Unequip(gearType, true);
        }
        /// <summary>
        /// Removes whatever gear is in the slot, marks it unequipped and returns it, or returns
        /// null for an empty slot. When asked, resistance is recomputed even if nothing was
        /// removed.
        /// </summary>
        private Gear Unequip(GearType gearType, Boolean updateRadResistance)
        {
            Gear gear;
            if (_equipment.TryGetValue((Int32)gearType, out gear))
            {
                _equipment.Remove((Int32)gear.Type);
                gear.Equip(false);
            }
            if (updateRadResistance)
                UpdateRadResistance();
            return gear;
        }
        /// <summary>
        /// Unequips only when this exact instance occupies its slot; gear of the same type that is
        /// not worn returns false and leaves the slot alone.
        /// </summary>
        public Boolean Unequip(Gear gear)
        {
            if (gear == null)
                return false;
            Gear remove;
            if (_equipment.TryGetValue((Int32)gear.Type, out remove) && gear == remove)
            {
                _equipment.Remove((Int32)gear.Type);
                gear.Equip(false);
                UpdateRadResistance();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Installs a new backpack and returns the old one for the caller to keep; with no previous
        /// pack the new one is simply equipped. If the new pack is inside the old one, the old pack
        /// goes into the new pack and null is returned, so it is not handed back twice. The old
        /// contents are copied into the new pack, and the list CopyFrom returns is dropped into the
        /// world.
        /// </summary>
        public BaseItem SetBackpack(Backpack storage)
        {
            if (storage == null)
                return null;

            Gear gear;
            _equipment.TryGetValue((Int32)GearType.Storage, out gear);
            var backpack = gear as Backpack;

            Boolean removeBackpack = true;
            if (backpack != null)
            {
                if (backpack.Contains(storage))
                {
                    storage.Add(backpack);

                    removeBackpack = false;
                }
                Drop((List<BaseItem>)storage.CopyFrom(backpack));
            }

            _equipment[(Int32)GearType.Storage] = storage;
            storage.SetOwner(this);
            return removeBackpack ? backpack : null;
        }

        public Boolean AddToInventory(BaseItem item) { return AddToInventory(item, true, true); }
        /// <summary>
        /// Tries the hotbar first, then the backpack, then nearby containers nearest first, and
        /// returns false only if all of them refuse. Pickup runs before placement, so an item that
        /// is refused has still been picked up. A successful placement clears the item's world
        /// position and sets its owner.
        /// </summary>
        internal Boolean AddToInventory(BaseItem item, Boolean addToHotbar, Boolean pickup)
        {
            if (item == null)
                return false;

            if (pickup)
                item.Pickup(this);

            if (addToHotbar && HotItems.Add(item))
                HotItems.Update(item);
            else if (!PersonalStore.Add(item))
            {
                if (!AddToExternalStorage(item))
                    return false;
            }
            ResetItem(item);
            return true;
        }

        private void ResetItem(BaseItem item)
        {
            // in case this is being picked up after it has been dropped within gamespace.
            item.Position = new Vector3i();
            item.SetOwner(this);
        }

        public Boolean RemoveFromInventory(BaseItem item) { return RemoveFromInventory(item, false); }
        /// <summary>
        /// The hotbar is tried before the backpack, and the search stops at the first success.
        /// Ownership is cleared only when something was removed, and without a backpack the result
        /// is false.
        /// </summary>
        public Boolean RemoveFromInventory(BaseItem item, Boolean specificItem)
        {
            if (PersonalStore == null)
                return false;

            var result = HotItems.Remove(item, specificItem) || PersonalStore.Remove(item, specificItem);
            if (result)
                item.SetOwner(null);
            return result;
        }
        /// <summary>
        /// Drops the selected hotbar item only if the hotbar actually removed it.
        /// </summary>
        public void DropCurrent()
        {
            var toDrop = HotItems.CurrentItem;
            if (HotItems.Remove(toDrop))
                Drop(toDrop);
        }

        /// <summary>
        /// The throw direction is Forward rotated about PersonalDown by the negated yaw plus a
        /// random offset in [-0.5, 0.5) radians, about 29 degrees either way, so dropped items
        /// scatter.
        /// </summary>
        public void Drop(BaseItem item)
        {
            var forward = Vector3.Transform(Vector3.Forward, Quaternion.CreateFromAxisAngle(PlayerController.PersonalDown, -PlayerController.Camera.RightLeftRotation + (Single)(GlobalHelpers.GlobalRandom.NextDouble() - 0.5)));
            GameWorld.GAMEWORLD.Drop(item, Position, forward);
        }

        /// <summary>
        /// Uses the same direction rule as the single-item overload, with one direction computed
        /// for the whole list.
        /// </summary>
        public void Drop(IEnumerable<BaseItem> items)
        {
            var forward = Vector3.Transform(Vector3.Forward, Quaternion.CreateFromAxisAngle(PlayerController.PersonalDown, -PlayerController.Camera.RightLeftRotation + (Single)(GlobalHelpers.GlobalRandom.NextDouble() - 0.5)));
            GameWorld.GAMEWORLD.DropList(items, Position, forward);
        }

        /// <summary>
        /// Offers the item to nearby containers nearest first and stops at the first one that
        /// accepts it.
        /// </summary>
        public Boolean AddToExternalStorage(BaseItem item)
        {
            var containers = GetExternalStorage(true);
            foreach (var cont in containers)
                if (cont.Add(item))
                    return true;
            return false;
        }
        /// <summary>
        /// Passes the frame time to the current tool; does nothing while zoomed or observing,
        /// because GetTool returns null then.
        /// </summary>
        public void Targeted(Single dt)
        {
            var tool = GetTool();
            if (tool != null)
                tool.Targeted(dt);
        }
        /// <summary>
        /// The selected hotbar item gets the input first, and if it reports handling it, it can
        /// also ask to be removed from the hotbar. Otherwise only primary input falls through to
        /// digging with the equipped miner tool, and secondary input is ignored.
        /// </summary>
        public void ActivateItem(GameTime gameTime, Single dt, Boolean isPrimary, PressState pressState)
        {
            var item = HotItems.CurrentItem;
            Boolean removeItem;
            if (item != null && item.Activate(this, gameTime, dt, isPrimary, pressState, out removeItem))
            {
                if (removeItem)
                    HotItems.Remove(item);
                return;
            }
            if (!isPrimary)
                return;

            var tool = GetMinerTool();
            if (tool != null)
                tool.Dig(dt, pressState);
        }
        /// <summary>
        /// Deselects the current item, moves the hotbar cursor, then selects the new item, so items
        /// that react to switching always see an off before the matching on.
        /// </summary>
        public void SwitchItem(Direction direction)
        {
            SwitchItem(HotItems.CurrentItem, false);
            switch (direction)
            {
                case Direction.Right: HotItems.Next(); break;
                case Direction.Left: HotItems.Previous(); break;
            }
            SwitchItem(HotItems.CurrentItem, true);
        }
        /// <summary>
        /// Only items that implement ISwitchSelect react.
        /// </summary>
        private void SwitchItem(BaseItem item, Boolean select)
        {
            var switchSelect = item as ISwitchSelect;
            if (switchSelect != null)
                switchSelect.Switch(select);
        }
        public void SetTool(PlayerToolBase tool)
        {
            _activeTool = tool;
        }
        /// <summary>
        /// Zoom and observer mode hide every tool; otherwise a tool set through SetTool takes
        /// priority over the equipped miner tool.
        /// </summary>
        public PlayerToolBase GetTool()
        {
            if (_ignoreTool || IsObserver)
                return null;
            return _activeTool ?? GetMinerTool();
        }
        private BasicMinerTool GetMinerTool()
        {
            return _ignoreTool ? null : GetEquipedItem(GearType.Tool) as BasicMinerTool;
        }
        public Gear GetEquipedItem(GearType gearType)
        {
            Gear gear;
            return _equipment.TryGetValue((Int32)gearType, out gear) ? gear : null;
        }

        /// <summary>
        /// Player options adjust the radiation first, then change = radiation / 10 * (33 /
        /// RadResist) * minutes. With radiation 5, RadResist 3 and one minute, change is 0.5 * 11 =
        /// 5.5. The result is clamped to 0 through 100, and only increases are logged.
        /// </summary>
        private void ExposeRadiation(Single radiation, Single time)
        {
            if(IsObserver)
                return; 
            
            PlayerOptions.AdjustRadation(ref radiation);

            Single change = (radiation / DEFAULT_HP) * (33f / RadResist) * time;
            // When PlayerOne's level is above 50 a tutorial is shown, and with near-zero ambient
            // radiation a level above 50 decays: change = -minutes * RadCleansing * min(1,
            // (RadLevel - 50) / 50). At level 70 with cleansing 10 that is -4 per minute, slowing
            // as the level nears 50; at 50 or below nothing decays here.
            if (PlayerOne.RadLevel > 50)
            {
                if (PlayerOne.RadLevel > 75) { GameWorld.ShowTutorial(TutorialTypes.FlyYouFool); }
                else { GameWorld.ShowTutorial(TutorialTypes.SeekShelter); }

                if (radiation < .01 && RadLevel > 50.05f) { change = -time * (RadCleansing * (Math.Min(1, Math.Max(RadLevel - 50, 0) / 50))); }
            }
            RadLevel = MathHelper.Clamp(RadLevel + change, 0, 100);
            if (change > 0)
                Logger.LogRads(change);
        }
        /// <summary>
        /// Player options adjust the change first, and a zero result is ignored. Hit points are
        /// clamped to 0 through MaxHitPoints; losses are logged, and losses greater than 2 play a
        /// pain sound. Any nonzero change that leaves hit points at zero logs a death, so further
        /// damage at zero logs again.
        /// </summary>
        private void ModifyHitPoints(Single change)
        {
            if (IsObserver)
                return;

            PlayerOptions.AdjustDamage(ref change);
            if (change == 0)
                return;
            HitPoints = MathHelper.Clamp(HitPoints + change, 0, MaxHitPoints);
            if (change < 0)
            {
                Logger.LogDamage(change);
                if (change < -2)
                    AudioManager.PlaySound(SoundType.genericPain);
            }
            if (HitPoints <= 0)
                Logger.DiedAgain();
        }

        /// <summary>
        /// Fuel used is elapsed minutes times 10, so a 1/60 second frame uses about 0.0028. The
        /// backpack receives the amount by reference and its result says whether thrust is
        /// available. Observers always get thrust without using fuel.
        /// </summary>
        public Boolean JetpackThrust(GameTime gameTime)
        {
            if (IsObserver)
                return true;
            Single used = (Single)gameTime.ElapsedGameTime.TotalMinutes * DEFAULT_HP;
            return PersonalStore.Thrust(ref used);
        }

        /// <summary>
        /// Uses air for the elapsed minutes after player options adjust them. When the backpack
        /// cannot supply it, the minutes are turned into seconds and taken as hit points, so each
        /// second without air costs one point before damage options apply. Otherwise the low-air
        /// warnings are checked.
        /// </summary>
        private void Breathe(GameTime gameTime)
        {
            if (IsObserver)
                return;

            Single elapsedTime = (Single)gameTime.ElapsedGameTime.TotalMinutes;
            PlayerOptions.AdjustAir(ref elapsedTime);
            if (!PersonalStore.Breathe(ref elapsedTime))
                ModifyHPNoAir(elapsedTime * 60);
            else
                CheckLowAirWarnings();
        }
        /// <summary>
        /// Checks the more urgent threshold first and stops the low sound when the very low one
        /// starts. At most one warning starts per call, and each plays once until it is rearmed.
        /// </summary>
        private void CheckLowAirWarnings()
        {
            if (!_hasPlayedVeryLowAirWarning && PersonalStore.TotalAir < 1f)
            {
                AudioManager.StopSound(SoundType.lowAirWaring);
                AudioManager.PlaySound(SoundType.veryLowAirWarning);
                _hasPlayedVeryLowAirWarning = true;
            }
            else if (!_hasPlayedLowAirWarning && PersonalStore.TotalAir < 1.5f)
            {
                AudioManager.PlaySound(SoundType.lowAirWaring);
                _hasPlayedLowAirWarning = true;
            }
        }
        /// <summary>
        /// Returns whether the backpack could supply the option-adjusted power; observers use no
        /// power and always succeed.
        /// </summary>
        public Boolean UsePower(Single power)
        {
            if (IsObserver)
                return true;

            PlayerOptions.AdjustPower(ref power);
            return PersonalStore.UsePower(power);
        }

        /// <summary>
        /// Hands the option-adjusted amount to each backpack battery in turn by reference, so each
        /// battery can change what remains for the next one.
        /// </summary>
        public void Consume(ref Single power)
        {
            if (IsObserver)
                return;

            PlayerOptions.AdjustCharge(ref power);
            foreach (Battery b in GetBatteries())
                b.Consume(ref power);
        }

        /// <summary>
        /// Once hit points are at zero, the no-air sound is stopped instead of replayed and no more
        /// damage is applied here.
        /// </summary>
        private void ModifyHPNoAir(Single hours)
        {
            if (HitPoints <= 0)
            {
                AudioManager.StopSound(SoundType.noAir);
                return;
            }
            AudioManager.PlaySound(SoundType.noAir);
            ModifyHitPoints(-hours);
        }

        /// <summary>
        /// Armor wear is applied through AdjustDamage before hit points drop.
        /// </summary>
        public void TakeDamage(Single damage)
        {
            if (IsObserver)
                return;

            damage = AdjustDamage(damage);
            ModifyHitPoints(-damage);
        }
        /// <summary>
        /// Each equipped Armor receives ten times the damage as wear, then radiation resistance is
        /// recomputed from all gear. The value returned equals the damage passed in.
        /// </summary>
        private Single AdjustDamage(Single damage)
        {
            List<Armor> armor = _equipment.Values.OfType<Armor>().ToList();

            foreach (Armor a in armor)
                a.SetDamage(damage * DEFAULT_HP);
            UpdateRadResistance();
            return damage;
        }

        /// <summary>
        /// Zooming turns off tools until ResetZoom, which in turn stops interaction and tool input
        /// in HandleInput.
        /// </summary>
        public void ZoomCamera(Int32 zoom)
        {
            PlayerController.Camera.Zoom(zoom);
            _ignoreTool = true;
        }
        public void ResetZoom()
        {
            PlayerController.Camera.ResetZoom();
            _ignoreTool = false;
        }

        /// <summary>
        /// Any thrust queues a short vibration of random strength between 0.5 and 1 for 0.1 and
        /// plays the jetpack cue. Returns true only on the first call after thrust stops, when the
        /// sound is stopped, so callers can react to the cutoff once. Queued vibration is cleared
        /// on every call.
        /// </summary>
        public Boolean AdjustJetpackThrust(Single speed, Single delta)
        {
            Boolean play = false;
            vibrate.StopAll();

            if (speed > 0 || delta > 0)
            {
                vibrate.Enqueue((float)GlobalHelpers.GlobalRandom.NextDouble() * .5f + .5f, .1f);
                AudioManager.PlayCue(SoundType.jumpPackCue, null, false);
                _jetpackOn = true;
            }
            else if (_jetpackOn)
            {
                _jetpackOn = false;
                AudioManager.StopSound(SoundType.jumpPackCue, true);
                play = true;
            }

            PlayerController.AdjustJetpackThrust(speed, delta);
            return play;
        }
        public void ApplyGravity(GravityShift shift)
        {
            PlayerController.ApplyGravity(shift);
        }


        /// <summary>
        /// Only voxel stack items count toward the block statistics; other items are ignored.
        /// </summary>
        public void UpdateBlocks(BaseItem item, Boolean removed)
        {
            var vType = item as VoxelStackItem;
            if (vType == null)
                return;

            if (removed)
                Logger.BlocksRemoved(item.VoxType);
            else
                Logger.BlocksAdded(item.VoxType);
        }


        /// <summary>
        /// The bot starts at the player's position, facing the camera yaw rotated about the world Y
        /// axis, and links back to the item that deployed it. It is counted on the local player's
        /// logger.
        /// </summary>
        public void AddBot(String commands, VoxelTypeItem[] types, BotItem botRemove)
        {
            Vector3 front = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(Camera.RightLeftRotation));
            var bot = new Bot(Position, front, commands, types, Gamer) { Item = botRemove };
            GameWorld.GAMEWORLD._bots.AddBot(bot);
            PlayerOne.Logger.CountBots();
        }

        /// <summary>
        /// Nothing happens without a controlling player. The subsystem always gets the input first.
        /// Inventory, interaction and tool input run only while GetTool returns a tool, so zoom and
        /// observer mode block them. Movement input runs last.
        /// </summary>
        public void HandleInput(GameTime gameTime, InputState inputState, PlayerIndex? controllingPlayer)
        {
            if (!controllingPlayer.HasValue)
                return;
            var playerIndex = controllingPlayer.Value;
            SubSystem.HandleInput(inputState, playerIndex, gameTime);
            if (GetTool() != null)
            {
                HandleInteractionInput(inputState, playerIndex, gameTime);
                HandleToolInput(inputState, playerIndex, gameTime);
            }
            PlayerController.HandleInput(gameTime, inputState, playerIndex);
        }

        /// <summary>
        /// The else-if chain handles at most one of these actions per frame, in this order of
        /// priority.
        /// </summary>
        protected void HandleInteractionInput(InputState input, PlayerIndex playerIndex, GameTime gameTime)
        {
            if (input.IsInventory(playerIndex))
            {
                AudioManager.PlaySound(SoundType.openInventory);
                GlobalHelpers.screenManager.AddScreen(new Screens.Inventory.InventoryScreen(this), playerIndex);
            }
            else if (input.IsInteract(playerIndex)) { ObjectIntersect(true, InteractionType.XInteract); }
            else if (input.IsTabLeft(playerIndex)) { SwitchItem(Direction.Left); AudioManager.PlaySound(SoundType.tabLeftOrRight); }
            else if (input.IsTabRight(playerIndex)) { SwitchItem(Direction.Right); AudioManager.PlaySound(SoundType.tabLeftOrRight); }
            else if (input.IsFlashlight(playerIndex)) { ToggleLight(); AudioManager.PlaySound(SoundType.toggleFlashlight); }
            else if (input.IsDrop(playerIndex)) { DropCurrent(); }
            // Tool targeting runs on every frame here, with the frame time in milliseconds, unlike
            // the minutes used for air and radiation.
            Targeted(gameTime.ElapsedGameTime.Milliseconds);
        }
        /// <summary>
        /// A trigger counts once it passes 0.1. Only when both triggers are idle is the mouse read,
        /// with the left button as primary and the right as secondary. Primary wins when both are
        /// active, and releasing primary stops the pickaxe impact sound.
        /// </summary>
        protected void HandleToolInput(InputState input, PlayerIndex playerIndex, GameTime gameTime)
        {
            PressState right = input.GetRightTriggerState(playerIndex, .1f);
            PressState left = input.GetLeftTriggerState(playerIndex, .1f);
            if (right == PressState.RawNone && left == PressState.RawNone)
            {
                right = input.GetLeftMouseState();
                left = input.GetRightMouseState();
            }
            if (right == PressState.JustBeenReleased)
                AudioManager.StopSound(SoundType.miningPickaxeImpact);

            if (right != PressState.RawNone)
                ActivateItem(gameTime, gameTime.ElapsedGameTime.Milliseconds, true, right);
            else if (left != PressState.RawNone)
                ActivateItem(gameTime, gameTime.ElapsedGameTime.Milliseconds, false, left);
        }

        /// <summary>
        /// Queues one of two scan message sets with even odds, applies the damage, then reports a
        /// severity band from the remaining hit points, with limits above 9, 7, 4, 2 and 0.1; 5 hit
        /// points falls in the moderate band.
        /// </summary>
        public void TakeFallDamage(Single damage)
        {
            if (IsObserver)
                return;

            if (GlobalHelpers.GlobalRandom.NextDouble() < .5)
            {
                HudMessageBox.AddMessage("High kinetic impact detected.", 20f);
                HudMessageBox.AddMessage("Begining physiological assessment.", 20f);
                HudMessageBox.AddMessage("Bioscan processing . . .", 20f);
                HudMessageBox.AddMessage("Bioscan complete.", 20f);
            }
            else
            {
                HudMessageBox.AddMessage("Bioscan irregular.", 20f);
                HudMessageBox.AddMessage("Scanning for damage.", 20f);
                HudMessageBox.AddMessage(". . .", DEFAULT_HP);
                HudMessageBox.AddMessage("Completed", 20f);
            }
            TakeDamage(damage);
            if (HitPoints > 9)
                HudMessageBox.AddMessage("Just a flesh wound. Walk it off.");
            else if (HitPoints > 7)
                HudMessageBox.AddMessage("Minimal inuries detected.");
            else if (HitPoints > 4)
            {
                HudMessageBox.AddMessage("Your injuries are moderate,");
                HudMessageBox.AddMessage("but could become serious over time.");
            }
            else if (HitPoints > 2)
            {
                HudMessageBox.AddMessage("You have sustained considerable injury,");
                HudMessageBox.AddMessage("Please seek immediate medical attention.");
            }
            else if (HitPoints > .1f)
            {
                HudMessageBox.AddMessage("Your injuries are grave.");
                HudMessageBox.AddMessage("You require desperate medical assistance NOW!");
            }
            else
            {
                HudMessageBox.AddMessage("You're mostly dead.");
                HudMessageBox.AddMessage("I suppose this is goodbye ...");
            }
        }

        /// <summary>
        /// Searches a 32 by 32 area of columns that starts at the player's cell and extends only
        /// toward positive X and Z. Each column is scanned outward from the current height, one
        /// step up then one step down, with heights clamped to 1 through 124, before the search
        /// moves sideways. The first spot that qualifies puts the player half a unit above it;
        /// false means none was found.
        /// </summary>
        public Boolean SetSpawnHeight()
        {
            // Truncation moves toward zero before the half is added, so X 100.7 becomes 100.5 and
            // -3.7 becomes -2.5.
            Single x = (Int32)Position.X + .5f;
            Single y;
            Single z = (Int32)Position.Z + .5f;
            Vector3 newPos;

            for (int xx = 0; xx < 32; xx++)
                for (int zz = 0; zz < 32; zz++)
                    for (int yy = 0; yy < 128; yy++)
                    {
                        y = Math.Min(124, (Int32)Position.Y + yy);
                        newPos = new Vector3(x + xx, y, z + zz);
                        if (SafeSpawn(newPos))
                        {
                            PlayerController.SetPosition(newPos + new Vector3(0, .5f, 0), true);
                            return true;
                        }
                        y = Math.Max(1, (Int32)Position.Y - yy);
                        newPos = new Vector3(x + xx, y, z + zz);
                        if (SafeSpawn(newPos))
                        {
                            PlayerController.SetPosition(newPos + new Vector3(0, .5f, 0), true);
                            return true;
                        }
                    }
            return false;
        }
        /// <summary>
        /// A spot qualifies when neither it, the voxel below it nor the one two below is an error
        /// voxel, when it and the voxel below are walkable, and when the voxel two below is not.
        /// </summary>
        private Boolean SafeSpawn(Vector3 pos)
        {
            if (GameWorld.GAMEWORLD.IsErrorVoxel(pos + new Vector3(0, -2f, 0)) ||
                GameWorld.GAMEWORLD.IsErrorVoxel(pos) ||
                GameWorld.GAMEWORLD.IsErrorVoxel(pos + Vector3.Down))
                return false;

            return GameWorld.GAMEWORLD.IsWalkable(pos) &&
                   GameWorld.GAMEWORLD.IsWalkable(pos + Vector3.Down) &&
                   !GameWorld.GAMEWORLD.IsWalkable(pos + new Vector3(0f, -2f, 0f));
        }

        /// <summary>
        /// Sums the amount of the named type across the backpack, the hotbar and every nearby
        /// container.
        /// </summary>
        public AvailableType AvailableTypes(String name)
        {
            Int32 amount = StorageList.Select(x => x.GetAvailableTypes(name)).Sum(s => s.Amount);
            return new AvailableType { Name = name, Amount = amount };
        }
        /// <summary>
        /// Builds a new list on every access: backpack, hotbar, then nearby containers nearest
        /// first.
        /// </summary>
        public List<Storage> StorageList
        {
            get
            {
                var list = new List<Storage>
                {
                    PersonalStore,
                    HotItems
                };
                foreach (var containment in GetExternalStorage(true))
                    list.Add(containment.Container);
                return list;
            }
        }

        #region PlayerBase Members
        /// <summary>
        /// Always reports success, even for observers, for whom TakeDamage does nothing.
        /// </summary>
        public override Boolean DoDamage(Single amount)
        {
            TakeDamage(amount);
            return true;
        }

        #endregion
        public void ResetHitpoints()
        {
            HitPoints = MaxHitPoints;
        }
        public void ResetRadLevel()
        {
            RadLevel = 0;
        }

        /// <summary>
        /// If bot items are queued in the factory, the first goes to the hotbar and the rest are
        /// discarded. Existing bots are then walked from last to first, so RemoveBot does not shift
        /// bots not yet visited. Each bot keeps a link to a matching BotItem that no earlier bot
        /// has claimed, and bots with no match or a duplicate id are removed. This walk only
        /// happens when the queue had items.
        /// </summary>
        public void ConnectBots(BotContainer bots)
        {
            if (ItemFactory.InventoryBots.Count > 0)
            {
                HotItems.Add(ItemFactory.InventoryBots.Dequeue());
                ItemFactory.InventoryBots.Clear();

                var bound = new List<Guid>(bots.BotCount);
                for (int i = bots.BotCount; i > 0; i--)
                {
                    var bot = bots.GetBot(i - 1);
                    BotItem item;
                    if (bot.BotId != null && !bound.Contains(bot.BotId.Value) && (item = FindBot(bot.BotId)) != null)
                    {
                        bot.Item = item;
                        bound.Add(bot.BotId.Value);
                    }
                    else
                        bots.RemoveBot(bot);
                }
            }

            // Single-player games and the host count as admin; an admin with placedBot set, no
            // bots and no bot in the hotbar gets a new BotItem.
            Boolean isAdmin = !PrilerelNetworkHandler.NetworkHandler.IsNetworkGame || PrilerelNetworkHandler.NetworkHandler.IsHost;

            if (isAdmin && GlobalHelpers.placedBot && bots.BotCount == 0 && !HotItems.HasBot)
                HotItems.Add(new BotItem());
        }
        /// <summary>
        /// Looks up the deployed id through the hotbar's own lookup first, then by scanning the
        /// hotbar and backpack slots for a matching DeployId.
        /// </summary>
        private BotItem FindBot(Guid? botId)
        {
            if (!botId.HasValue)
                return null;
            return HotItems.GetBot(botId.Value) ?? FindBot(botId.Value, HotItems) ?? FindBot(botId.Value, PersonalStore);
        }
        private BotItem FindBot(Guid botId, IStorage storage)
        {
            for (Int32 i = 0; i < storage.Size; i++)
            {
                var bot = storage.ItemAt(i) as BotItem;
                if (bot != null && bot.DeployId == botId)
                    return bot;
            }
            return null;
        }


        /// <summary>
        /// Writes the Player element with vitals, warning flags and version markers, then
        /// equipment, backpack, hotbar and the grid's containers for this player as siblings under
        /// element. The storage slot is skipped in Equipment because the backpack is written
        /// separately under Storage.
        /// </summary>
        public void Serialize(XElement element)
        {
            XElement subelement = new XElement(XmlPlayer,
                new XAttribute(XmlMaxHitPoints, MaxHitPoints),
                new XAttribute(XmlHitPoints, HitPoints),
                new XAttribute(XmlRadLevel, RadLevel),
                new XAttribute(XmlLowAirWarning, _hasPlayedLowAirWarning),
                new XAttribute(XmlVeryLowAirWarning, _hasPlayedVeryLowAirWarning),
                new XAttribute("Version", 3),
                new XAttribute("AssemblyVersion", RemapUtil.AssemblyVersion));
            element.Add(subelement);

            XElement equipment = new XElement(XmlEquipment);
            foreach (Gear gear in _equipment.Values.ToArray())
            {
                if (gear.Type != GearType.Storage)
                    equipment.Add(gear.Serialize());
            }
            element.Add(equipment);

            element.Add(PersonalStore.Serialize(XmlStorage));
            element.Add(HotItems.Serialize(XmlHotbar));
            element.Add(SerializeContainments());
        }
        /// <summary>
        /// Ignores null input. Vitals come from a Player child, or from the element itself if there
        /// is none, with full hit points and zero radiation as defaults. The backpack is installed
        /// before the other equipment, and a missing Equipment element equips the standard kit.
        /// Entries the factory cannot turn into Gear are skipped by Equip's null check. The
        /// hotbar's current item is then selected, so items that react to switching start on.
        /// </summary>
        public void Deserialize(XElement playerInfo)
        {
            if (playerInfo == null)
                return;
            IsLoaded = true;

            XElement element = (playerInfo.Element(XmlPlayer) ?? playerInfo);
            MaxHitPoints = element.GetFloatAttribute(XmlMaxHitPoints, DEFAULT_HP);
            HitPoints = element.GetFloatAttribute(XmlHitPoints, DEFAULT_HP);
            RadLevel = element.GetFloatAttribute(XmlRadLevel, 0f);
            _hasPlayedLowAirWarning = element.GetBoolAttribute(XmlLowAirWarning, false);
            _hasPlayedVeryLowAirWarning = element.GetBoolAttribute(XmlVeryLowAirWarning, false);

            var backpackElement = playerInfo.Element(XmlStorage);
            if (backpackElement != null)
            {
                var backpack = (ItemFactory.Create(backpackElement) as Backpack) ?? DefaultItems.DefaultBackpack;
                SetBackpack(backpack);
            }

            var equipmentElement = playerInfo.Element(XmlEquipment);
            if (equipmentElement == null)
                Equipinator2000.EquipStandard(this);
            else
            {
                foreach (XElement e in equipmentElement.Elements())
                {
                    var equipment = ItemFactory.Create(e) as Gear;
                    Equip(equipment, false);
                }
            }
            PersonalStore.Setup();

            var hotbar = playerInfo.Element(XmlHotbar);
            if (hotbar != null)
            {
                HotItems.Deserialize(hotbar);
                HotItems.SetOwner(this);
                SwitchItem(HotItems.CurrentItem, true);
            }
            DeserializeContainments(playerInfo);
        }
        /// <summary>
        /// Returns an empty ContainmentUnits element when there is no grid, so the saved layout
        /// keeps the same shape.
        /// </summary>
        private XElement SerializeContainments()
        {
            XElement element = new XElement(ContainmentUnits);
            var grid = GameWorld.GetGrid();
            if (grid != null)
            {
                IEnumerable<Containment> containments = grid.GetContainmentUnits(this);
                foreach (Containment containment in containments)
                {
                    element.Add(containment.Serialize(ContainmentUnit, true));
                }
            }
            return element;
        }
        /// <summary>
        /// When world item data exists, each container in that list with this player's UniqueId is
        /// replaced by the loaded unit with the same network id. Otherwise the loaded contents are
        /// copied into the grid's containers at the same position. Every loaded element must create
        /// a Containment, or the cast throws.
        /// </summary>
        private void DeserializeContainments(XElement element)
        {
            var containments = element.Element(ContainmentUnits);
            if (containments != null)
            {
                var units = new List<Containment>(20);
                foreach (var con in containments.Elements())
                    units.Add((Containment)ItemFactory.Create(con));

                var worldItems = WorldData.WorldItems;
                if (worldItems != null)
                    for (int i = 0; i < worldItems.Count; i++)
                    {
                        var c = worldItems[i] as Containment;
                        if (c != null && c.UniqueId == UniqueId)
                            foreach (var unit in units)
                                if (unit.NetworkId == c.NetworkId)
                                {
                                    worldItems[i] = unit;
                                    break;
                                }
                    }
                else
                {
                    var grid = GameWorld.GetGrid();
                    if (grid != null)
                    {
                        var worldContainments = grid.GetContainmentUnits(this);
                        foreach (var wc in worldContainments)
                            foreach (var unit in units)
                                if (unit.Position == wc.Position)
                                {
                                    wc.Container.Clear();
                                    wc.Container.CopyAndClear(unit.Container);
                                    break;
                                }
                    }
                }
            }
        }

        #region PlayerMetricsBase Methods

        public void Log() { }
        public void Output() { }

        #endregion
        #region SampleNetworkedPlayer<Player> Members

        /// <summary>
        /// Steps along the camera look vector from 0.4 to 8 units in 0.05 steps, about 152 samples,
        /// and tests each voxel only when the ray enters it. The first interactive object found is
        /// told about the player, with doAction passed through, and is returned.
        /// </summary>
        public IInteractive ObjectIntersect(Boolean doAction, InteractionType interaction)
        {
            SpaceMiner.GameWorld world = GameWorld.GAMEWORLD;
            Vector3i blockPosition = new Vector3i();
            for (Single dist = .4f; dist < 8f; dist += .05f)
            {
                var vector = new Vector3i(Camera.position + Camera.LookVector * dist);
                if (vector != blockPosition)
                {
                    blockPosition = vector;
                    var interactive = world.GetInteractive(vector);
                    if (interactive != null)
                    {
                        interactive.PlayerInteract(this, doAction);
                        return interactive;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Collects only the top-level items of the backpack and hotbar; equipped gear and the
        /// contents of nested containers are left out.
        /// </summary>
        public IEnumerable<BaseItem> GetItems()
        {
            var items = new List<BaseItem>(50);

            Storage[] storages = { PersonalStore, HotItems };
            foreach (Storage storage in storages)
                items.AddRange(storage.Items);
            return items;
        }

        /// <summary>
        /// Movement waits until the spawn location is set. While the respawn height is unset, each
        /// call searches for one; after that, the controller moves and the distance is logged.
        /// Observers stop here. Active players then take radiation, and above level 80 they lose
        /// (level - 80) / 20 hit points per second, so level 90 costs 0.5 per second. Breathing,
        /// the tool update and the helmet light follow; the light draws minutes * watts / 1000 and
        /// turns off when power runs out.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (PlayerController.SpawnLocationSet)
            {
                if (!PlayerController.RespawnHeightSet)
                    SetSpawnHeight();
                else
                {
                    PlayerController.Update(gameTime);
                    Logger.AddMetersWalked((Single)PlayerController.MoveDistance);
                }
            }

            if (IsObserver)
                return;

            TimeSpan duration = gameTime.ElapsedGameTime;
            Single minutes = (Single)duration.TotalMinutes;

            ExposeRadiation(GameWorld.GAMEWORLD.GetRadiation(this), minutes);
            Single damage = RadLevel - 80;
            if (damage > 0)
            {
                if (!_takingRadiation)
                    HudMessageBox.AddMessage("Started Taking Radiation Damage", 20f);
                _takingRadiation = true;
                Double change = damage / 20 * duration.TotalSeconds;
                ModifyHitPoints((Single)(-change));
            }
            else
            {
                if (_takingRadiation)
                    HudMessageBox.AddMessage("Personal Radiation Level Is Now \"SAFE\"", 20f);
                _takingRadiation = false;
            }

            Breathe(gameTime);
            PlayerToolBase tool = GetTool();
            if (tool != null)
                tool.Update(gameTime);
            if (LightOn)
            {
                var helmet = GetEquipedItem(GearType.Head) as Helmet;
                if (helmet != null)
                    LightOn = UsePower(minutes * helmet.Watts / 1000);
            }

            Double seconds = duration.TotalSeconds;
            Logger.AddSessionTime(seconds);
            Logger.AddTotalTime(seconds);
            Logger.AddCeilingTime(seconds);
            Logger.AddWallTime(seconds);
            base.Update(gameTime);
        }
        /// <summary>
        /// Draws the current tool; Setup is called only when there is a tool, and it does its work
        /// once.
        /// </summary>
        public void Draw(GameTime gameTime, Single brightness)
        {
            var tool = GetTool();
            if (tool == null) 
                return;
            tool.Draw(this, gameTime, brightness);
            Setup();
        }

        #region PlayerBase Members
        /// <summary>
        /// Lighting direction and lamp color come from the local player's camera and helmet, even
        /// when another player is drawn.
        /// </summary>
        public override void DrawPlayer(Camera camera, GameTime gameTime, Single ignore, Vector3 ignore2, Vector4 ingore4)
        {
            //Do not show local player as remote player unless it is a remote player who just signed on its name
            if (this != PlayerOne && !IsNetworkLoaded)
                return;

            Vector3 scOff = Vector3.Transform(new Vector3(0f, .1f, 0f), PlayerOne.PlayerController.Camera.cameraRotation);
            Vector3 forward = Vector3.Normalize(PlayerOne.PlayerController.Camera.LookVector + PlayerOne.PlayerController.PersonalDown * .2f);
            Single radius;
            Vector4 light = PlayerOne.GetLightColor(out radius);

            const Boolean useSimpleModel = true;
            Vector3 screenOffset = Vector3.Zero;
            var model = BaseModel.GetModel("NETWORKPLAYERS");
            if (useSimpleModel || avatarRenderer == null || avatarAnimation == null)
            {
                Vector3 adj = PersonalDown * .5f;
                Matrix rotation = DirectionCodeDecoder.GetRenderRotMatrix(Camera.LookVector, PersonalDown);
                // The model is drawn at 1/2.5 of its normal scale, turned to face the look
                // direction about PersonalDown, placed relative to the camera and shifted half a
                // unit along PersonalDown.
                Matrix transform = Matrix.CreateScale(model.ScaleNorm / 2.5f) * rotation * Matrix.CreateTranslation(Position - camera.position + adj);
                screenOffset = new Vector3(0f, 1f, 0f);

                model.Render(camera.viewMatrix,
                              camera.projectionMatrix,
                              transform,
                              GameWorld.GAMEWORLD.LightDir,
                              GameWorld.GAMEWORLD.SunLevel(Position),
                              1,
                              gameTime,
                              forward,
                              scOff,
                              light,
                              radius,
                              3f,
                              false,
                              GameWorld.GAMEWORLD.Brightness,
                              GameWorld.GAMEWORLD.LightLevel(Position));

            }
            else if (avatarRenderer != null && avatarAnimation != null)
            {
                Vector3 adj = PersonalDown * 1.5f;
                Matrix rotation = DirectionCodeDecoder.GetRenderRotMatrix(Camera.LookVector, PersonalDown);
                Matrix transform = Matrix.CreateScale(1.1f) * rotation * Matrix.CreateTranslation(Position - camera.position + adj);
                avatarRenderer.World = transform;
                avatarRenderer.View = camera.viewMatrix;
                avatarRenderer.Projection = camera.projectionMatrix;
                screenOffset = new Vector3(0f, .5f, 0f);

                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
                avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarAnimation.Expression);

            }

            // name color is based on distance
            Single dist = (Position - camera.position).LengthSquared();
            Vector3 spos = GameWorld.GAMEWORLD.graphicsDevice.Viewport.Project(Position - camera.position + screenOffset, camera.projectionMatrix, camera.viewMatrix, Matrix.Identity);
            // A projected depth below 1 keeps the name on screen; otherwise it is parked at
            // Offscreen.
            if (spos.Z < 1d)
            {
                screenPosition = new Vector2(spos.X, spos.Y);
                // Alpha is 1 up to a squared distance of 2000, falls to 0.5 at 4500 and to 0 at
                // 7000, which is about 45 and 84 units away.
                ScreenNameColor = Color.White * MathHelper.Clamp(1f - (((dist - 2000f) / 5000f)), 0, 1.0f);
            }

            else
                screenPosition = Offscreen;
        }

        /// <summary>
        /// The field order here is the wire format, and Read must match it exactly: ids, camera
        /// angles, position, hit points, the two warning flags as bytes, observer mode, seven gear
        /// slots in GearList order, the hotbar, then container items ending with an Int32 zero.
        /// </summary>
        protected override void Write(DynamicCustomBinaryBuffer buffer)
        {
            buffer.Write(UniqueId);
            buffer.Write(ItemId);
            buffer.Write(Camera.UpDownRotation);
            buffer.Write(Camera.RightLeftRotation);
            buffer.Write(Position);
            buffer.Write(HitPoints);
            buffer.Write(_hasPlayedLowAirWarning ? (Byte)1 : (Byte)0);
            buffer.Write(_hasPlayedVeryLowAirWarning ? (Byte)1 : (Byte)0);
            buffer.Write((Byte)ObservationMode);
            foreach (GearType type in GearList)
            {
                // GetEquipedItem returns null for an empty slot, which goes out as an empty item
                // id that Read unpacks to null.
                Gear gear = GetEquipedItem(type);
                if (gear != null)
                    gear.Pack(buffer);
                else
                    buffer.Write((short)0);
            }
            HotItems.Pack(buffer);

            var grid = GameWorld.GetGrid();
            if (grid != null)
            {
                IEnumerable<Containment> containments = grid.GetContainmentUnits(this);
                foreach (Containment containment in containments)
                {
                    containment.PackItems(buffer);
                }
            }
            buffer.Write(0);
        }

        /// <summary>
        /// Reads fields in the order Write writes them. Position goes through SetPositionOnInit,
        /// not the Position setter. Each unpacked gear is equipped without returning replaced gear
        /// to the inventory, and the backpack's gear slots and owner are refreshed before the
        /// hotbar is read.
        /// </summary>
        protected override void Read(DynamicCustomBinaryBuffer buffer)
        {
            IsLoaded = true;
            UniqueId = buffer.ReadInt32();
            ItemId = buffer.ReadInt32();
            Camera.UpDownRotation = buffer.ReadFloat();
            Camera.RightLeftRotation = buffer.ReadFloat();
            Vector3 worldPosition = buffer.ReadVector3();
            PlayerController.SetPositionOnInit(worldPosition);
            HitPoints = buffer.ReadFloat();
            _hasPlayedLowAirWarning = !(buffer.ReadByte() == 0);
            _hasPlayedVeryLowAirWarning = !(buffer.ReadByte() == 0);
            ObservationMode = (ObserverMode)buffer.ReadByte();

            for (int idx = 0; idx < GearList.Length; idx++)
            {
                var gear = ItemFactory.Unpack(buffer) as Gear;
                if (gear != null)
                    Equip(gear, false);
            }
            PersonalStore.GearSlots.Setup();
            PersonalStore.SetOwner(this);

            HotItems.UnPack(buffer);
            HotItems.SetOwner(this);

            LoadContainments(buffer);
        }

        private void LoadContainments(DynamicCustomBinaryBuffer buffer)
        {
            var grid = GameWorld.GetGrid();
            if (grid == null)
                return;
            var containments = grid.GetContainmentUnits(this).ToList();

            LoadContainments(containments, buffer);
        }

        /// <summary>
        /// Reads Int32 container ids until a zero and unpacks each container's items into the
        /// matching list entry; an id with no match ends the reading at once.
        /// </summary>
        public static void LoadContainments(List<Containment> containments, DynamicCustomBinaryBuffer buffer)
        {
            for (Int32 id = buffer.ReadInt32(); id != 0; id = buffer.ReadInt32())
            {
                var containment = GetContainment(containments, id);
                if (containment == null)
                    return;

                containment.UnpackItems(buffer, false);
            }
        }

        /// <summary>
        /// Linear search by network id; returns null when nothing matches.
        /// </summary>
        private static Containment GetContainment(List<Containment> containments, Int32 id)
        {
            foreach (var containment in containments)
                if (containment.NetworkId == id)
                    return containment;
            return null;
        }

        #endregion PlayerBase Members
        #region IRemappable Members

        /// <summary>
        /// Runs only when the saved version differs from the current assembly version, and then
        /// remaps hotbar, backpack and equipped items.
        /// </summary>
        public void Remap(String version)
        {
            if (version != RemapUtil.AssemblyVersion)
            {
                RemapUtil.RemapItems(HotItems.Items.ToList(), version);
                RemapUtil.RemapItems(PersonalStore.Items.ToList(), version);
                RemapUtil.RemapItems(GetEquipment().OfType<BaseItem>().ToList(), version);
            }
        }

        #endregion IRemappable Members

        public override BoundingBox AvatarBounds(Boolean tight) { return PlayerController.AvatarBounds(tight); }
        #endregion

        /// <summary>
        /// Runs once, after the game world exists. Backpack items flagged PlaceImmediately are
        /// collected first, so removing them does not disturb the enumeration of Items. Those that
        /// are also voxel type items are taken out and set into the world. Each one is placed one
        /// step along PersonalDown minus PersonalRight from the one before, starting from the
        /// player's position, at a truncated position with its face up.
        /// </summary>
        public void Setup()
        {
            var game = GameWorld.GAMEWORLD;
            if (game == null || _isSet)
                return;
            _isSet = true;

            var retainItems = new List<BaseItem>();
            foreach (var item in PersonalStore.Items)
            {
                var containment = item as Containment;
                if (containment != null && containment.PlaceImmediately)
                    retainItems.Add(item);
            }

            Vector3 playerPos = Position;
            foreach (var retainItem in retainItems)
            {
                var vstack = retainItem as VoxelTypeItem;
                if (vstack != null)
                {
                    PersonalStore.Remove(retainItem);
                    playerPos += PlayerController.PersonalDown - PlayerController.PersonalRight;
                    vstack.RenderPosition = playerPos.Truncate();
                    vstack.FaceNormal = Vector3.Up;
                    game.WorldItems.SetVoxel(vstack, Gamer);
                }
            }
        }
    }
}
