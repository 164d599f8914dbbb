/*
 * Grants starting and reward items to a player. DefaultEquip makes sure the backpack and standard
 * gear slots hold the default items and repairs them. On a player's first equip it also adds
 * consumables scaled by difficulty and any enabled enhancements. PackageEquip hands out items by
 * player level, and higher levels also receive a StoreRite container holding bulk materials.
 * Grants by name go through Add, which looks the name up in ItemFactory and either sets a stack
 * amount or adds separate clones; enabled enhancement codes are kept in a static list that lasts
 * for the whole process.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using Prilerel;

namespace SpaceMiner.GameObjects
{
    public static class Equipinator2000
    {
        #region Public Methods
        
        /// <summary>
        /// First equip is detected by an empty storage slot. Only then are starter consumables and
        /// enhancements added, so calling this on an already equipped player only restores the
        /// default gear and backpack.
        /// </summary>
        public static void DefaultEquip(Player player)
        {
          
            var backpack=player.GetEquipedItem(GearType.Storage) as Backpack;

            bool firstEquip=backpack==null;
           // A missing or non-default backpack is swapped for the default one, and whatever
           // SetBackpack hands back is put into the new backpack.
           if (firstEquip || backpack.Name != DefaultItems.Backpack)
            {
                backpack = DefaultItems.DefaultBackpack;
                var toRemove=player.SetBackpack(backpack);
                if (toRemove != null) backpack.Add(toRemove);
            }

           EquipStandard(player);
              
            // Setup and Equip run on the backpack whether it was kept or replaced, after the
            // standard gear is in place.
            backpack.Setup();
            backpack.Equip(true);

            if (!firstEquip) return;
           int ammoMatch;
           // Starter count for each medical item by difficulty: Easy 3, Hard 1, any other mode 2.
           switch (PlayerOptions.Mode)
           {
               case "Easy":
                   ammoMatch = 3;
                   break;
               case "Hard":
                   ammoMatch = 1;
                   break;
               default:
                   ammoMatch = 2;
                   break;
           }
           Add(player, "Nanotech Rad", ammoMatch);
           Add(player, "Nanotech Med", ammoMatch);
            Add(player, "SRS Service Pistol");

            ApplyEnhancements(player);
        }

        public static void EquipStandard(Player player)
        {
            SetDefault(player, GearType.Tank);
            SetDefault(player, GearType.Head);
            SetDefault(player, GearType.Body);
            SetDefault(player, GearType.Battery);
            SetDefault(player, GearType.Tool);
            SetDefault(player, GearType.Feet);
        }

        /// <summary>
        /// Equips the default item for a slot when the slot is empty or holds an item with a
        /// different name. A new tank is filled first, and trial variants of boots and suit are
        /// used when GlobalHelpers.IsXboxTrial is set.
        /// </summary>
        private static void SetDefault(Player player, GearType gearType)
        {
            Gear equiped = player.GetEquipedItem(gearType);
            bool trial = GlobalHelpers.IsXboxTrial;
            switch (gearType)
            {
                case GearType.Battery:
                    if (equiped == null || equiped.Name != DefaultItems.Battery)
                        player.Equip(DefaultItems.DefaultBattery, true);
                    break;
                case GearType.Tank:
                    if (equiped == null || equiped.Name != DefaultItems.Tank)
                    {
                        var tank = DefaultItems.DefaultTank;
                        tank.Fill();
                        player.Equip(tank, true);
                    }
                    break;
                case GearType.Feet:
                    if (equiped == null || equiped.Name != DefaultItems.Boots)
                        player.Equip(trial?DefaultItems.TrialBoots:DefaultItems.DefaultBoots, true);
                    break;
                case GearType.Head:
                    if (equiped == null || equiped.Name != DefaultItems.Helmet)
                        player.Equip(DefaultItems.DefaultHelmet, true);
                    break;
                case GearType.Tool:
                    if (equiped == null || equiped.Name != DefaultItems.Pick)
                        player.Equip(DefaultItems.DefaulPick, true);
                    break;
                case GearType.Body:
                    if (equiped == null || equiped.Name != DefaultItems.Suit)
                        player.Equip(trial?DefaultItems.TrialSuit:DefaultItems.DefaultSuit, true);
                    break;
            }
            //Repair it
            equiped = player.GetEquipedItem(gearType);
            // The slot is read again so that whichever item ends up equipped, kept or new, gets
            // repaired. This relies on the slot being filled by this point.
            equiped.Repair();
        }

        private static void DebugEquip(Player player)
        {
            // Grants a fixed set of gear, materials and building parts through Add.
            Add(player, "Centriforge 4D Fabricator");
            Add(player, "Sundog HazardHood");
            Add(player, "SolAsylum HazardBoots");
            Add(player, "Dark Rise");
            Add(player, "Oblivion");
            Add(player, "Parhelion HazardSuit");
            Add(player, "High Endurium Ore", 100);
            Add(player, "Nanotech Rad", 50);
            Add(player, "StoreRite", 5);
            Add(player, "F13j Assault Rifle");
            Add(player, "RJ-45", 3);
            Add(player, "Dual Panel Door Frame", 100);
            Add(player, "Door Panel", 100);
            Add(player, "Signal Switch", 100);
        }

        public static void PackageEquip(Player player, Prilerel.IPlayerMod playerData)
        {
            // The package level is also stored on the player.
            int level = player.PlayerLevel = playerData.PlayerLevel;

            Containment send = null;
            // Level thresholds are strict and cumulative: level 3 gets the grants for levels above
            // 0, 1 and 2. From level 3 up a StoreRite container is created and marked
            // PlaceImmediately. Calls that pass send put items into it; at levels 1 and 2, send is
            // null, so those same items go straight to the inventory.
            if (level > 2)
            {
                send = ItemFactory.GetItem("StoreRite") as Containment;
                send.PlaceImmediately = true;
            }
            
            if (level > 0)
            {

                //Important stuff right away!
                bool isGordan = level > 5;
                // Level 6 and above switches to the alternate gear set. Below that, levels 3 to 5
                // get "Dark Rise" and levels 1 to 2 get "Prospector Mk. II".
                string gear = level > 2 ? "Dark Rise" : "Prospector Mk. II";

                Add(player, isGordan ? "Dok Zaius" : "Phoenix Helm");
                Add(player, isGordan ? "Oblivion" : gear);
                Add(player, isGordan ? "Gravity Boots" : "Air Gordan");
                Add(player, isGordan ? "SkyStrider Darkside" : "Outlander OpPack");
                Add(player, "Bigboy");

                Add(player, "Celrite+");
                Add(player, "LittleMan 7");

            }
            if (level > 1)
            {
                // These go to the inventory with hotbar false rather than into the container.
                Add(player, "Stasis Containment Unit", 2,false);
                Add(player, "Amdentium", 2,false);
                Add(player, "Copper Bar", 50, send);
                Add(player, "Aluminum Bar", 50, send);
                Add(player, "Endurium Bar", 7);
                Add(player, "Gold Bar", 7);
                Add(player, "Diamond", 7);
            }
            if (level > 2)
            {

                Add(player, "F13j Assault Rifle");

            }
            if (level > 3)
            {
                // Level 4 gets 100 of each building piece, and level 5 and above gets 1000, all
                // into the container.
                int amount = (level > 4) ? 1000 : 100;
                
                Add(player, "Wall Panel", amount, send);
                Add(player, "Grated Floor", amount, send);
                Add(player, "Lit Wall Panel", amount, send);
                Add(player, "Clear Glass", amount, send);
            }
            if (level > 4)
            {
                Add(player, "Stack Storage",2,false);
            }
            
            // The container is added to the inventory last, after it has been filled, and only
            // when it was created.
            if (send != null)
            {
                player.AddToInventory(send,false,false);
            }

        }

        /// <summary>
        /// The shorter overloads default to amount 1, hotbar true and no container.
        /// </summary>
        private static void Add(Player player, string itemName)
        {
            Add(player, itemName, 1);
        }


        private static void Add(Player player, string itemName, int amount)
        {

            Add(player, itemName, amount, true, null);
        }
        public static void Add(Player player, string itemName, int amount,bool hotbar)
        {

            Add(player, itemName, amount, hotbar, null);
        }

        private static void Add(Player player, string itemName, int amount, Containment containment)
        {
            Add(player, itemName, amount, true, containment);
            
        }

        public static void Add(Player player, string itemName, int amount, bool hotbar, Containment containment)
        {
            // A stackable item comes back from ItemFactory as one instance whose Amount is set to
            // the whole count, and the loop then runs once. For example, 1000 panels become a
            // single item of Amount 1000, not split at MaxStackSize. A non-stackable item loops
            // amount times, each pass adding a fresh CloneItem, so the factory instance itself is
            // never added.
            var item = ItemFactory.GetItem(itemName);
            if (item != null)
            {
                if (item.CanStack)
                {
                    item.Amount = amount;
                    amount = 1;
                }
                while (amount-- > 0)
                {
                    
                    var stackItem = item.CanStack ? item : item.CloneItem();
                    if (containment != null)
                    {
                        containment.Add(stackItem);
                    }
                    else
                    {
                        player.AddToInventory(stackItem, hotbar, false);
                    }
                }
            }
            else
            {
                // Unknown names are skipped, with a console note only while a debugger is
                // attached.
                if (System.Diagnostics.Debugger.IsAttached)
                    Console.WriteLine(string.Format("{0} doesn't exist", itemName));
            }
        }

        private static void AddBattery(Player player, string batteryName, bool empty)
        {
            // Returns without adding anything if the name does not give a Battery. When empty is
            // set, it calls Discharge with Power - 1 before adding the battery.
            var batteryItem = ItemFactory.GetItem(batteryName) as Battery;
            if (batteryItem == null) return;
            if (empty)
            {
                batteryItem.Discharge(batteryItem.Power - 1);
            }
            player.AddToInventory(batteryItem);
        }
        #endregion

        #region Enhancements

        /// <summary>
        /// Codes accepted by EnableEnhancement; ApplyEnhancements acts on each by exact string
        /// match.
        /// </summary>
        private static readonly List<string> EnhancementList = new List<string> { "05281976","08011970" };

        /// <summary>
        /// Static, so enabled codes persist for the life of the process.
        /// </summary>
        private static readonly List<string> _currentEnhancements = new List<string>();

        #region Public Methods

        /// <summary>
        /// Returns true only when a listed code is newly enabled. Unknown or repeated codes return
        /// false and change nothing.
        /// </summary>
        public static bool EnableEnhancement(string code)
        {
            bool success = false;
            if (EnhancementList.Contains(code) && !_currentEnhancements.Contains(code))
            {
                _currentEnhancements.Add(code);
                success = true;
            }
            return success;
        }

        #endregion

        #region Private Methods

        public static void ApplyEnhancements(Player player)
        {
            // Runs in the order codes were enabled: the first listed code grants the EquipBirthday
            // items and the second sets GameplayScreen.ShowHostiles. DefaultEquip calls this only
            // on first equip.
            foreach (var code in _currentEnhancements)
            {
                switch (code)
                {
                    case "05281976":
                        EquipBirthday(player);
                        break;
                    case "08011970":
                        GameplayScreen.ShowHostiles = true;
                        break;
                }
            }
        }

        private static void EquipBirthday(Player player)
        {
            // Adds a rifle and a fabricator, plus five containment units and ten StoreRite off the
            // hotbar.
            Add(player, "F13j Assault Rifle");
            
            Add(player, "Stasis Containment Unit", 5, false);
            Add(player, "StoreRite", 10, false);
            
            Add(player, "Centriforge 4D Fabricator");
        }
        #endregion


        #endregion
    }
}
